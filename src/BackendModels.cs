/// <summary>
/// Request and response shapes for backend calls. The requests are built from typed credentials or
/// from a score and a started game id. Each response pairs a Success flag with an optional value or
/// message.
/// </summary>
public class LoginRequest
{
	public LoginRequest( string userName, string password )
	{
		UserName = userName;
		Password = password;
	}
	public string UserName { get; set; }
	public string Password { get; set; }
}
public class LoginResponse
{
	public bool Success { get; set; }
	public string JwtToken { get; set; }
	public string Message { get; set; }
}
public class StartGameResponse
{
	public bool Success { get; set; }
	/// <summary>
	/// Nullable, because no game id is expected when starting fails.
	/// </summary>
	public long? StartedGameId { get; set; }
	public string Message { get; set; }
}
public class SaveGameResultRequest
{
	public SaveGameResultRequest( long score, long startedGameId )
	{
		Score = score;
		StartedGameId = startedGameId;
	}
	public long Score { get; set; }
	public long StartedGameId { get; set; }
}
public class GetBalanceResponse
{
	public bool Success { get; set; }
	public decimal? Balance { get; set; }
}
public class GetTokensRequiredForGameStartResponse
{
	public bool Success { get; set; }
	/// <summary>
	/// Nullable, like Balance above, because a failed response may carry no amount.
	/// </summary>
	public System.Numerics.BigInteger? Tokens { get; set; }
}
