// The start: does Unity's part for the scripts of src/. Builds the Menu and Game scenes as the editor
// would have wired them, runs the frames, turns typed commands into key presses and button clicks, and
// prints what the screen shows.
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Example
{
	/// <summary>
	/// Printed when a command throws, which covers an unknown word, a missing argument and a screen
	/// that lacks the panel the command needs.
	/// </summary>
	const string Commands = "commands: login NAME PASSWORD, logout, fee, start, play, z, x, red, blue, wait SECONDS, menu";
	// Frames come at 60 a second; in real time unless a test turns it off.
	public static bool RealTime = true;

	/// <summary>
	/// Registers both builders before Main or any test loads a scene, because SceneManager looks a
	/// builder up by its name at the end of a frame.
	/// </summary>
	static Example()
	{
		SceneManager.Scenes["Menu"] = BuildMenu;
		SceneManager.Scenes["Game"] = BuildGame;
	}

	static void Main()
	{
		// LoadScene only records the name, and the menu is built at the end of the first frame
		// that Settle runs.
		SceneManager.LoadScene( "Menu" );
		Settle();
		string Line;
		while ( ( Line = Console.ReadLine() ) != null )
		{
			Command( Line );
		}
	}

	/// <summary>
	/// Turns one typed line into input on the current screen and then settles it. An empty line
	/// fails on Words[0], a missing argument fails on Words[1], and a panel absent from the scene
	/// fails on the null from Find; each of these failures prints the command list.
	/// </summary>
	public static void Command( string Line )
	{
		var Words = Line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		try
		{
			switch ( Words[0] )
			{
				case "login":
					var Panel = Find<BackendConnect>();
					Panel.LoginInputLink.text = Words[1];
					Panel.PasswordInputLink.text = Words[2];
					Panel.LoginButton();
					break;
				case "logout":
					Find<BackendConnect>().LogoutButton();
					break;
				case "fee":
					Console.WriteLine( "fee: " + Await( MySingleton.Instance.GetTokensRequiredForGameStart() ) );
					break;
				case "start":
					Console.WriteLine( $"start: {Await( MySingleton.Instance.StartGame() )}, game {MySingleton.Instance.StartedGameId}" );
					break;
				case "play":
					// The first frame destroys the menu and builds the game, and the second runs
					// Start on the game's scripts, so the round is started only after both.
					SceneManager.LoadScene( "Game" );
					Frame();
					Frame();
					Find<MainGameScript>().StartTheGame();
					break;
				case "z":
					// The key counts as down only during the next frame, which Settle runs.
					Engine.Press( KeyCode.Z );
					break;
				case "x":
					Engine.Press( KeyCode.X );
					break;
				case "red":
					Find<MainGameScript>().PressButton( "Red" );
					break;
				case "blue":
					Find<MainGameScript>().PressButton( "Blue" );
					break;
				case "wait":
					// Seconds become frames at 60 a second, cut to a whole number: wait 0.4 runs
					// 24 frames, and zero or a negative value runs none.
					for ( int Count = (int)( float.Parse( Words[1], CultureInfo.InvariantCulture ) * 60 ); Count > 0; Count-- )
					{
						Frame();
					}
					break;
				case "menu":
					Find<GameOverScreenScript>().ExitBackToMenu();
					break;
				default:
					throw new ArgumentException( Line );
			}
		}
		catch ( Exception )
		{
			// An unknown command, or one that this screen doesn't have.
			Console.WriteLine( Commands );
			// Returning here skips Settle, so no frames run and nothing is printed but the list.
			return;
		}
		Settle();
	}

	// Runs the frames that a click or a key press needs, waits while the login panel waits, and prints the screen.
	public static void Settle()
	{
		// The first frame delivers a pressed key or builds a scene that a command loaded; the
		// second runs Start for the scripts of a newly built scene.
		Frame();
		Frame();
		// In the game scene Find gives null and the comparison is false, and a WaitingForLogin
		// entry that was never set counts as false, so the loop spins only while a login is
		// pending.
		while ( Find<BackendConnect>()?.LoginAnimLink.Bools.GetValueOrDefault( "WaitingForLogin" ) == true )
		{
			Frame();
		}
		// FindObjectsOfType skips inactive objects, so hidden texts such as the error message and
		// the unearned ranks are not printed.
		foreach ( var Text in GameObject.FindObjectsOfType<TMP_Text>() )
		{
			Console.WriteLine( $"{Text.gameObject.name}: {Text.text}" );
		}
		// Prefab circles sit under the inactive Prefabs object, so only spawned circles are
		// listed.
		foreach ( var Circle in GameObject.FindObjectsOfType<CircleScript>() )
		{
			Console.WriteLine( $"circle {Circle.ColorName}: {Vector3.Distance( Circle.transform.position, Circle.MainLink.CircleCatcherObject.transform.position ):0.00}" );
		}
	}

	/// <summary>
	/// Runs frames instead of blocking, because continuations posted to the engine's
	/// synchronization context run only inside Engine.Frame; waiting on Result here could wait
	/// forever.
	/// </summary>
	public static T Await<T>( Task<T> Task )
	{
		while ( !Task.IsCompleted )
		{
			Frame();
		}
		return Task.Result;
	}

	static void Frame()
	{
		Engine.Frame( 1 / 60f );
		Thread.Sleep( RealTime ? 16 : 0 );
	}

	static T Find<T>() where T : Component => GameObject.FindObjectOfType<T>();

	/// <summary>
	/// With a null parent the object is a root, and the position is set after parenting, so it is
	/// local to the parent.
	/// </summary>
	static GameObject Make( string Name, GameObject Parent, float X = 0, float Y = 0 )
	{
		var Made = new GameObject( Name );
		Made.transform.parent = Parent?.transform;
		Made.transform.localPosition = new Vector3( X, Y, 0 );
		return Made;
	}

	static T Add<T>( string Name, GameObject Parent, float X = 0, float Y = 0 ) where T : Component, new() => Make( Name, Parent, X, Y ).AddComponent<T>();

	static TMP_Text Text( string Name, GameObject Parent, string Shown = "" )
	{
		var Made = Add<TMP_Text>( Name, Parent );
		Made.text = Shown;
		return Made;
	}

	static void BuildMenu()
	{
		var Canvas = Make( "Canvas", null );
		var Panel = Make( "LoginPanel", Canvas );
		var Backend = Panel.AddComponent<BackendConnect>();
		Backend.LoginAnimLink = Panel.AddComponent<Animator>();
		Backend.LoginInputLink = Add<TMP_InputField>( "Login", Panel );
		Backend.PasswordInputLink = Add<TMP_InputField>( "Password", Panel );
		Backend.NicknameTextLink = Text( "Nickname", Panel );
		Backend.BalanceTextLink = Text( "Balance", Panel );
		// The error message is built inactive, so neither Find nor Settle sees its text until it
		// is activated.
		var ErrorMessage = Make( "ErrorMessage", Canvas );
		ErrorMessage.AddComponent<Animator>();
		Text( "Text", ErrorMessage );
		ErrorMessage.SetActive( false );
		Backend.ExampleErrorMessage = ErrorMessage;
	}

	/// <summary>
	/// The template sits under the inactive Prefabs object and never starts; ThisGameObject and
	/// AnimLink point into it, and Instantiate remaps them to the copy's own object and Animator.
	/// </summary>
	static GameObject Circle( string Colour, GameObject Prefabs )
	{
		var Made = Make( Colour + "Circle", Prefabs );
		var Script = Made.AddComponent<CircleScript>();
		Script.ColorName = Colour;
		Script.ThisGameObject = Made;
		Script.AnimLink = Made.AddComponent<Animator>();
		return Made;
	}

	static GameObject Sound( string Name, GameObject Prefabs )
	{
		var Made = Make( Name, Prefabs );
		Made.AddComponent<AudioSource>().clip = new AudioClip( Name );
		return Made;
	}

	// A circle runs from x 9.6 to the catcher at 0 in about two seconds, and escapes at -2.
	static void BuildGame()
	{
		var Canvas = Make( "BackgroundCanvas", null );
		Canvas.AddComponent<Animator>();
		var Main = Canvas.AddComponent<MainGameScript>();
		var Screen = Make( "GameScreen", Canvas );
		var Prefabs = Make( "Prefabs", Canvas );
		// An inactive parent keeps the templates below out of FindObjectsOfType and stops the
		// engine from running their scripts.
		Prefabs.SetActive( false );
		Main.GameScreenObject = Screen;
		Main.BlueButtonAnimLink = Add<Animator>( "BlueButton", Screen );
		Main.BlueDrumAnimLink = Add<Animator>( "BlueDrum", Screen );
		Main.RedButtonAnimLink = Add<Animator>( "RedButton", Screen );
		Main.RedDrumAnimLink = Add<Animator>( "RedDrum", Screen );
		Main.BackgroundTopAnimLink = Add<Animator>( "BackgroundTop", Screen );
		Main.CheckerAnimLink = Add<Animator>( "Checker", Screen );
		Main.FrogAnimLink = Add<Animator>( "Frog", Screen );
		Main.LeftUIAnimLink = Add<Animator>( "LeftUI", Screen );
		Main.CircleCatcherObject = Make( "Catcher", Screen );
		Main.CircleEscapedTransform = Make( "Escape", Screen, -2 ).transform;
		Main.SpawnPoint = Make( "SpawnPoint", Screen, 9.6f ).transform;
		Main.CirclesNowList = new();
		Main.RedCirclePrefab = Circle( "Red", Prefabs );
		Main.BlueCirclePrefab = Circle( "Blue", Prefabs );
		Main.CoinPrefab = Make( "Coin", Prefabs );
		// The coin's link points at its own object, so each copy made by Instantiate gets a link
		// to itself.
		Main.CoinPrefab.AddComponent<CoinScript>().CoinObjectLink = Main.CoinPrefab;
		Main.CoinSpawnPoint = Make( "CoinSpawn", Screen, 0, 2 ).transform;
		Main.CoinFinishTransform = Make( "CoinFinish", Screen, 3, 2 ).transform;
		Main.MissObjects = Make( "MissMark", Screen, 0, -2 );
		Main.MissObjects.SetActive( false );
		Main.MissTextLink = Text( "Misses", Screen, "20" );
		Main.MissTextAnim = Main.MissTextLink.gameObject.AddComponent<Animator>();
		Main.ScoreText = Text( "Score", Screen, "0" );
		Main.ClickSoundPrefab = Sound( "Hit", Prefabs );
		Main.MissSoundPrefab = Sound( "Miss", Prefabs );
		Main.MusicAudioSourceLink = Canvas.AddComponent<AudioSource>();
		Main.MusicClipList = Enumerable.Range( 1, 5 ).Select( Number => new AudioClip( "Song" + Number ) ).ToList();
		Main.StandardSpeed = 4;
		Main.StandardSpawnSpeed = 1;
		Main.CoinSpeedNow = 6;
		Main.MarginOfErrorDistance = 0.8f;
		Main.BackgroundAnimSpeedNow = 1;
		var Clouds = Add<AnimationSpeed>( "Clouds", Canvas );
		Clouds.gameObject.AddComponent<Animator>();
		Clouds.RandomSpeed = true;
		Clouds.MinSpeed = 0.5f;
		Clouds.MaxSpeed = 1.5f;
		var Hills = Add<AnimationSpeed>( "Hills", Canvas );
		Hills.AnimLink = Hills.gameObject.AddComponent<Animator>();
		Hills.MainGameLink = Main;
		var Ending = Make( "EndingScreen", Canvas );
		var GameOver = Ending.AddComponent<GameOverScreenScript>();
		GameOver.MainLink = Main;
		GameOver.ScoreTextLink = Text( "FinalScore", Ending );
		GameOver.ListOfScoreObjects = new();
		// Each rank text is named by its number and starts hidden, and the game-over screen that
		// holds them starts inactive too.
		foreach ( var Rank in new[] { "50", "100", "150", "200", "250" } )
		{
			var RankObject = Text( Rank, Ending, "rank " + Rank ).gameObject;
			RankObject.SetActive( false );
			GameOver.ListOfScoreObjects.Add( RankObject );
		}
		Ending.SetActive( false );
		Main.EndingScreenObject = Ending;
	}
}
