// A plain stand-in for the game's token backend, not the real server: the routes that MySingleton calls,
// with the accounts and the game fee (in base units, 10^9 to a token) from accounts.json beside it.
// Listens on 127.0.0.1 (--urls, by default port 5080) and prints each request it answers.
using System.Collections.Concurrent;
using System.Text.Json;

// Login maps a fresh random token to the matched account in memory; later routes find the caller
// from the Bearer header, start deducts the fee under a lock and counts game ids up, and save just
// prints.
var Store = JsonSerializer.Deserialize<Store>( File.ReadAllText( Path.Combine( AppContext.BaseDirectory, "accounts.json" ) ), JsonSerializerOptions.Web );
var Tokens = new ConcurrentDictionary<string, Account>();
long LastGameId = 0;
Account Caller( HttpRequest Request ) => Tokens.GetValueOrDefault( Request.Headers.Authorization.ToString().Replace( "Bearer", "" ).Trim() );

var Builder = WebApplication.CreateBuilder( args );
Builder.Logging.ClearProviders();
var App = Builder.Build();
App.Use( async ( Context, Next ) =>
{
	await Next();
	Console.WriteLine( $"{Context.Request.Method} {Context.Request.Path} {Context.Response.StatusCode}" );
} );

App.MapPost( "/api/auth/gamelogin", ( LoginRequest Request ) =>
{
	var Found = Store.Accounts.FirstOrDefault( A => A.Name == Request.UserName && A.Password == Request.Password );
	if ( Found == null )
	{
		return Results.Json( new { success = false, message = "WRONG NAME OR PASSWORD" } );
	}
	var Token = Guid.NewGuid().ToString( "N" );
	Tokens[Token] = Found;
	return Results.Json( new { success = true, jwtToken = Token } );
} );

App.MapPost( "/api/gamepool/balance", ( HttpRequest Request ) => Caller( Request ) is Account Found
	? Results.Json( new { success = true, balance = Found.Balance } )
	: Results.Json( new { success = false } ) );

App.MapGet( "/api/game/gamefee", () => Results.Json( new { success = true, tokens = Store.Fee } ) );

App.MapGet( "/api/game/start", ( HttpRequest Request ) =>
{
	var Found = Caller( Request );
	if ( Found == null )
	{
		return Results.Json( new { success = false, message = "UNKNOWN TOKEN" } );
	}
	lock ( Found )
	{
		if ( Found.Balance < Store.Fee )
		{
			return Results.Json( new { success = false, message = "NOT ENOUGH TOKENS" } );
		}
		Found.Balance -= Store.Fee;
	}
	return Results.Json( new { success = true, startedGameId = Interlocked.Increment( ref LastGameId ) } );
} );

App.MapPost( "/api/game/save", ( HttpRequest Request, SaveRequest Save ) =>
{
	Console.WriteLine( $"saved score {Save.Score} for game {Save.StartedGameId} of {Caller( Request )?.Name}" );
	return Results.Json( new { success = true } );
} );

App.Run( App.Configuration["urls"] ?? "http://127.0.0.1:5080" );

record LoginRequest( string UserName, string Password );
record SaveRequest( long Score, long StartedGameId );
record Store( long Fee, List<Account> Accounts );
class Account
{
	public string Name { get; set; }
	public string Password { get; set; }
	public long Balance { get; set; }
}
