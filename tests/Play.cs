using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine is one global state, as Unity's is: no test runs beside another.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Drives the example's scenes through the stand-in's frames at a fixed deltaTime.
static class Play
{
	public static void Reset()
	{
		Example.RealTime = false;
		MySingleton.Instance.Logout();
		File.Delete( "PlayerPrefs.json" );
		SceneManager.LoadScene( "Menu" );
		Example.Settle();
	}

	// Frames go on while a server answers too, so the bound is in real time.
	public static void Until( Func<bool> Done )
	{
		var Clock = System.Diagnostics.Stopwatch.StartNew();
		while ( !Done() && Clock.Elapsed.TotalSeconds < 20 )
		{
			Engine.Frame( 1 / 60f );
		}
		Assert.True( Done() );
	}

	public static bool Shows( string Text ) => GameObject.FindObjectsOfType<TMPro.TMP_Text>().Any( Shown => Shown.text == Text );

	public static MainGameScript Start()
	{
		Example.Command( "play" );
		Example.Command( "wait 2.1" );
		return GameObject.FindObjectOfType<MainGameScript>();
	}

	// A circle spawned in the last frame reads as at the catcher until its first Update (CircleScript sets
	// DistanceToCatcherNow there alone), so a key goes in only when no such circle is there.
	public static void Press( string Key )
	{
		Until( () => GameObject.FindObjectsOfType<CircleScript>().All( Circle => Circle.DistanceToCatcherNow > 0 ) );
		Example.Command( Key );
	}

	// Waits for the leading circle to come near the catcher and presses its colour's key.
	public static CircleScript Hit( MainGameScript Main )
	{
		Until( () => Main.CirclesNowList.Any( Circle => Circle.DistanceToCatcherNow < 0.4f ) );
		var Circle = Main.CirclesNowList.First( Circle => Circle.DistanceToCatcherNow < 0.4f );
		Press( Circle.ColorName == "Red" ? "z" : "x" );
		return Circle;
	}

	// Twenty presses with no circle near are twenty misses.
	public static GameOverScreenScript ToGameOver( MainGameScript Main )
	{
		for ( int Count = 0; Count < 20; Count++ )
		{
			Press( "z" );
		}
		Until( () => Main.EndingScreenObject.activeInHierarchy );
		Engine.Frame( 1 / 60f );
		return Main.EndingScreenObject.GetComponent( typeof( GameOverScreenScript ) ) as GameOverScreenScript;
	}
}
