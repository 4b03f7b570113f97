/*
 * Runs the backend as a separate dotnet process on port 5081, once for the whole test class
 * through an xUnit class fixture, and sets BACKEND_ADDRESS to it. The tests drive the menu and the
 * game through Example.Command. Each test's constructor calls Play.Reset first, so every test
 * begins logged out on the menu with no stored prefs. The server's printed lines are gathered in
 * Output, which a test polls to see that a score reached the server.
 */
using System.Diagnostics;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Starts the backend stand-in on 127.0.0.1 and points MySingleton at it.
public class Server : IDisposable
{
	public const string Address = "http://127.0.0.1:5081/api";
	public readonly List<string> Output = new();
	readonly Process Process;

	public Server()
	{
		// Finds the backend build by putting stubs/Backend/bin in place of tests/bin in this test
		// build's path, so both must be built into matching configuration and framework folders.
		var Start = new ProcessStartInfo( "dotnet", AppContext.BaseDirectory.Replace( "tests/bin", "stubs/Backend/bin" ) + "Backend.dll --urls http://127.0.0.1:5081" ) { RedirectStandardOutput = true };
		Process = Process.Start( Start );
		// Lines arrive on another thread, so every writer and reader locks Output.
		Process.OutputDataReceived += ( _, Line ) =>
		{
			lock ( Output )
			{
				Output.Add( Line.Data );
			}
		};
		Process.BeginOutputReadLine();
		Environment.SetEnvironmentVariable( "BACKEND_ADDRESS", Address );
		// Polls the port up to 300 times, 100 ms apart, for about 30 seconds; if the port never
		// opens, the constructor returns anyway and the tests fail on their first request.
		for ( int Count = 0; Count < 300; Count++ )
		{
			try
			{
				new TcpClient( "127.0.0.1", 5081 ).Dispose();
				return;
			}
			catch ( SocketException )
			{
				Thread.Sleep( 100 );
			}
		}
	}

	public void Dispose() => Process.Kill();
}

public class BackendTests : IClassFixture<Server>
{
	readonly Server Server;

	public BackendTests( Server Server )
	{
		this.Server = Server;
		Play.Reset();
	}

	[Fact]
	public void LoginShowsNicknameAndBalanceAndIsRemembered()
	{
		Example.Command( "login alice wonderland" );
		Assert.True( Play.Shows( "alice" ) && Play.Shows( "2.57" ) );
		Assert.Equal( "wonderland", PlayerPrefs.GetString( "Password" ) );

		// After the logout, the rebuilt menu must log in again by itself from the login stored in
		// PlayerPrefs.
		MySingleton.Instance.Logout();
		SceneManager.LoadScene( "Menu" );
		Example.Settle();
		Assert.True( MySingleton.Instance.IsLoggedIn() );
		Assert.True( Play.Shows( "alice" ) && Play.Shows( "2.57" ) );

		// Banker's rounding: 1_005_000_000 base units are 1.00.
		Example.Command( "login bob builder" );
		Assert.True( Play.Shows( "1.00" ) );
	}

	[Fact]
	public void LogoutForgetsTokenGameAndLogin()
	{
		Example.Command( "login carol singer" );
		Example.Command( "start" );
		Example.Command( "logout" );
		Assert.False( MySingleton.Instance.IsLoggedIn() );
		Assert.Equal( 0, MySingleton.Instance.StartedGameId );
		Assert.Equal( "", PlayerPrefs.GetString( "Nickname" ) );
		Assert.Equal( "", GameObject.FindObjectOfType<BackendConnect>().PasswordInputLink.text );
	}

	[Fact]
	public void FeeIsScaledToTokens()
	{
		Assert.Equal( ( true, 1.5m ), Example.Await( MySingleton.Instance.GetTokensRequiredForGameStart() ) );
	}

	[Fact]
	public void StartTakesTheFeeOrRefuses()
	{
		Example.Command( "login carol singer" );
		Assert.Equal( ( true, null ), Example.Await( MySingleton.Instance.StartGame() ) );
		var First = MySingleton.Instance.StartedGameId;
		Example.Await( MySingleton.Instance.StartGame() );
		Assert.NotEqual( First, MySingleton.Instance.StartedGameId );

		Example.Command( "login bob builder" );
		Assert.Equal( ( false, "NOT ENOUGH TOKENS" ), Example.Await( MySingleton.Instance.StartGame() ) );
	}

	[Fact]
	public void GameOverSavesScoreUnderStartedGame()
	{
		Example.Command( "login carol singer" );
		Example.Command( "start" );
		var Main = Play.Start();
		Play.Hit( Main );
		Play.ToGameOver( Main );
		// The server prints the save line on its own thread after it answers, so the check polls
		// Output under its lock while frames run.
		Play.Until( () =>
		{
			lock ( Server.Output )
			{
				return Server.Output.Contains( $"saved score 1 for game {MySingleton.Instance.StartedGameId} of carol" );
			}
		} );
	}

	[Fact]
	public void ErrorPaths()
	{
		Example.Command( "login alice wrong" );
		Assert.True( Play.Shows( "FAILED TO LOGIN" ) );
		Assert.Equal( ( false, "TRY LATER" ), Example.Await( MySingleton.Instance.StartGame() ) );

		Example.Command( "login carol singer" );
		// The server does not listen on this port, so each request from here on fails, and finally
		// restores the real address for the tests that follow.
		Environment.SetEnvironmentVariable( "BACKEND_ADDRESS", "http://127.0.0.1:1/api" );
		try
		{
			// The save fails, yet the game-over screen goes back to the menu, whose login can't reach the server.
			var GameOver = Play.ToGameOver( Play.Start() );
			Play.Until( () => GameOver.AllowPress );
			Example.Command( "menu" );
			Assert.True( Play.Shows( "TRY LATER" ) );
		}
		finally
		{
			Environment.SetEnvironmentVariable( "BACKEND_ADDRESS", Server.Address );
		}
	}
}
