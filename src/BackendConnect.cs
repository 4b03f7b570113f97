/// <summary>
/// Drives the login panel. On start it refills the fields from PlayerPrefs and logs in
/// automatically when both a saved nickname and password exist. LoginButton sends the credentials
/// through MySingleton, saves them on success and then fetches the balance. Failures show a timed
/// message cloned from a template object. LoginButtonPressable stops a second login from starting
/// while one is still awaiting a result, and LogoutButton clears the saved and typed credentials.
/// </summary>
public class BackendConnect : UnityEngine.MonoBehaviour
{
	public TMPro.TMP_InputField LoginInputLink;
	public TMPro.TMP_InputField PasswordInputLink;
	public TMPro.TMP_Text BalanceTextLink;
	public TMPro.TMP_Text NicknameTextLink;
	/// <summary>
	/// Cleared while a login is in flight and set again after it finishes, whether it succeeded or
	/// failed.
	/// </summary>
	private bool LoginButtonPressable;
	public bool IsLoggedIn;
	public UnityEngine.Animator LoginAnimLink;
	public bool FirstTimeLogin;
	public UnityEngine.GameObject ExampleErrorMessage;
	private void Start()
	{
		LoginButtonPressable = true;
		LoginInputLink.text = UnityEngine.PlayerPrefs.GetString( "Nickname" );
		PasswordInputLink.text = UnityEngine.PlayerPrefs.GetString( "Password" );
		if ( UnityEngine.PlayerPrefs.GetString( "Nickname" ) != "" && UnityEngine.PlayerPrefs.GetString( "Password" ) != "" )
		{
			LoginButton();
			// LoginButton returns to this caller at its first pending await, so this flag is
			// already set when the awaited login result is handled.
			FirstTimeLogin = true;
		}
	}
	private void Update()
	{
	}
	public async void LogoutButton()
	{
		MySingleton.Instance.Logout();
		IsLoggedIn = false;
		UnityEngine.PlayerPrefs.SetString( "Nickname", "" );
		UnityEngine.PlayerPrefs.SetString( "Password", "" );
		LoginInputLink.text = "";
		PasswordInputLink.text = "";
		UnityEngine.Debug.Log( "LOGOUT - SUCCESS" );
	}
	public void SendErrorMessage( float ShowTime, string MessageString )
	{
		StartCoroutine( ErrorMessageCount( ShowTime, MessageString ) );
	}
	public System.Collections.IEnumerator ErrorMessageCount( float ShowTime, string MessageString )
	{
		// The clone is created as a child of the template and then moved to the template's parent,
		// so it sits beside the template rather than inside it.
		UnityEngine.GameObject NewMessage = UnityEngine.GameObject.Instantiate( ExampleErrorMessage, ExampleErrorMessage.transform );
		NewMessage.transform.parent = ExampleErrorMessage.transform.parent;
		UnityEngine.Animator NewMessageAnimLink = NewMessage.GetComponent( typeof( UnityEngine.Animator ) ) as UnityEngine.Animator;
		( NewMessage.transform.Find( "Text" ).GetComponent( typeof( TMPro.TMP_Text ) ) as TMPro.TMP_Text ).text = MessageString;
		NewMessage.SetActive( true );
		// With a ShowTime of 1.5, the exit animation starts 1.9 seconds after the message appears,
		// and the message is destroyed 1 second after that.
		yield return new UnityEngine.WaitForSeconds( 0.4f );
		yield return new UnityEngine.WaitForSeconds( ShowTime );
		NewMessageAnimLink.SetBool( "Exit", true );
		yield return new UnityEngine.WaitForSeconds( 1 );
		UnityEngine.GameObject.Destroy( NewMessage );
	}
	public async void LoginButton()
	{
		if ( LoginButtonPressable )
		{
			LoginButtonPressable = false;
			LoginAnimLink.SetBool( "WaitingForLogin", true );
			( bool LoginResult, string LoginMessage ) = await MySingleton.Instance.Login( LoginInputLink.text, PasswordInputLink.text );
			if ( FirstTimeLogin )
			{
				// Plays the logged-in animation state after an automatic start-up login, whatever
				// the result, and only once.
				LoginAnimLink.Play( "Logged" );
				FirstTimeLogin = false;
			}
			if ( LoginResult )
			{
				UnityEngine.PlayerPrefs.SetString( "Nickname", LoginInputLink.text );
				UnityEngine.PlayerPrefs.SetString( "Password", PasswordInputLink.text );
				UnityEngine.Debug.Log( "LOGIN - SUCCESS" );
				IsLoggedIn = true;
				NicknameTextLink.text = UnityEngine.PlayerPrefs.GetString( "Nickname" );
				( bool BalanceResult, decimal? Balance ) = await MySingleton.Instance.GetBalance();
				if ( BalanceResult )
				{
					// A null Balance with a success flag would show as an empty string here.
					BalanceTextLink.text = Balance.ToString();
					UnityEngine.Debug.Log( "BALANCE - " + Balance.ToString() );
				}
				else
				{
					UnityEngine.Debug.Log( "BALANCE - FAIL" );
					SendErrorMessage( 1.5f, "FAILED TO LOAD BALANCE" );
				}
			}
			else
			{
				UnityEngine.Debug.Log( "LOGIN - FAIL" );
				SendErrorMessage( 1f, LoginMessage );
			}
			// Reached on both the success and the failure path, so the spinner state and the press
			// guard are always reset.
			LoginAnimLink.SetBool( "WaitingForLogin", false );
			LoginButtonPressable = true;
		}
	}
}
