/*
 * Wraps a JSON HTTP backend for a game client: login, balance and fee lookups, starting a game and
 * saving its score. One lazily created shared instance keeps the login token and the current game
 * id between calls. Login stores the token, GetAsync and PostAsync send it as a bearer header on
 * every request, and StartGame records the game id that SaveGameResult later sends. Public methods
 * turn exceptions into a failed result tuple instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

public class MySingleton
{
    private static MySingleton instance = null;
    /// <summary>
    /// Read from the environment on each access, so a changed variable applies to the next request;
    /// without it, the default address is used.
    /// </summary>
    private static string BACKEND_ADDRESS => Environment.GetEnvironmentVariable("BACKEND_ADDRESS") ?? "https://api.backend.example/api";
    private MySingleton() { }

    public static MySingleton Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MySingleton();
            }
            return instance;
        }
    }

    /// <summary>
    /// Null means logged out, as IsLoggedIn checks; only a successful Login sets it and Logout
    /// clears it.
    /// </summary>
    public string Jwt { get; private set; }
    public long StartedGameId { get; private set; }

    /// <summary>
    /// On success the tuple is (true, "SUCCESS"). If the server answers without success or without
    /// a token, it is (false, "FAILED TO LOGIN") and Jwt is unchanged. Any exception from the
    /// request or parsing gives (false, "TRY LATER").
    /// </summary>
    public async Task<(bool, string)> Login(string userName, string password)
    {
        var body = new LoginRequest(userName, password);
        var url = $"{BACKEND_ADDRESS}/auth/gamelogin";
        try
        {
            var response = await PostAsync<LoginRequest, LoginResponse>(body, url);
            if (response.Success && response.JwtToken != null)
            {
                Jwt = response.JwtToken;
                return (true, "SUCCESS");
            }
            else
            {
                return (false, "FAILED TO LOGIN");
            }
        }
        catch
        {
            return (false, "TRY LATER");
        }
    }

    public void Logout()
    {
        Jwt = null;
        StartedGameId = 0;
    }

    public bool IsLoggedIn()
    {
        return Jwt != null;
    }

    public async Task<(bool, decimal?)> GetBalance()
    {
        var url = $"{BACKEND_ADDRESS}/gamepool/balance";
        try
        {
            var response = await PostAsync<object, GetBalanceResponse>(new { }, url);
            if (response.Success && response.Balance != null)
            {
                // The backend amount is divided by one billion and rounded to two places. For
                // example, 1234567890 becomes 1.23456789, which rounds to 1.23.
                var balance = Math.Round(response.Balance.Value / 1_000_000_000, 2);

                return (true, balance);
            }
            return (false, null);
        }
        catch
        {
            return (false, null);
        }
    }

    public async Task<(bool, decimal?)> GetTokensRequiredForGameStart()
    {
        var url = $"{BACKEND_ADDRESS}/game/gamefee";
        try
        {
            var response = await GetAsync<GetTokensRequiredForGameStartResponse>(url);

            if (response.Success && response.Tokens != null)
            {
                // Uses the same scaling as GetBalance: 500000000 tokens become 0.5.
                var fee = Math.Round((decimal)response.Tokens / 1_000_000_000, 2);
                return (true, fee);
            }

            return (false, null);
        }
        catch
        {
            return (false, null);
        }
    }

    /// <summary>
    /// Returns (true, null) once StartedGameId is stored. Otherwise the second value is the
    /// server's message or "TRY LATER".
    /// </summary>
    public async Task<(bool, string)> StartGame()
    {
        if (IsLoggedIn())
        {
            var url = $"{BACKEND_ADDRESS}/game/start";
            try
            {
                var response = await GetAsync<StartGameResponse>(url);

                if (response.Success)
                {
                    if (response.StartedGameId != null)
                    {
                        StartedGameId = response.StartedGameId.Value;
                        return (true, null);
                    }
                }
                // Also reached when the server reports success but gives no game id; StartedGameId
                // then keeps its previous value.
                return (false, response.Message);
            }
            catch
            {
                return (false, "TRY LATER");
            }
        }
        else
        {
            return (false, "TRY LATER");
        }
    }

    /// <summary>
    /// Sends nothing when logged out. Exceptions are swallowed, so the caller never learns whether
    /// the save reached the server.
    /// </summary>
    public async Task SaveGameResult(long score)
    {
        if (IsLoggedIn())
        {
            // StartedGameId stays 0 until a start succeeds.
            var body = new SaveGameResultRequest(score, StartedGameId);
            var url = $"{BACKEND_ADDRESS}/game/save";
            try
            {
                await PostAsync<SaveGameResultRequest, object>(body, url);
            }
            catch
            {
            }
        }
    }


    /// <summary>
    /// Creates a client for this single request. The body is deserialized whatever the HTTP status,
    /// so an error response maps onto T as far as its fields match. Exceptions reach the public
    /// callers, which catch them.
    /// </summary>
    private async Task<T> GetAsync<T>(string uri)
    {
        try
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Jwt);

                using (var response = await httpClient.GetAsync(uri))
                {
                    string apiResponse = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<T>(apiResponse);
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <param name="uri">API url</param>
    private async Task<TOut> PostAsync<TIn, TOut>(TIn req, string uri)
    {
        try
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Jwt);

                var body = new StringContent(JsonConvert.SerializeObject(req), Encoding.UTF8, "application/json");
                using (var response = await httpClient.PostAsync(uri, body))
                {
                    string apiResponse = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<TOut>(apiResponse);
                }


            }
        }
        catch (Exception)
        {
            throw;
        }
    }

}
