/*
 * Drives the Game scene through Play's helpers: a round with one hit and some misses, a round lost
 * to twenty misses followed by the way back to the menu, and the difficulty bands checked on a
 * bare MainGameScript. Each test begins with Play.Reset, on the menu and logged out.
 */
using UnityEngine;
using Xunit;

public class GameTests
{
	public GameTests() => Play.Reset();

	[Fact]
	public void RoundHitsAndMisses()
	{
		var Main = Play.Start();
		Assert.True( Main.IsStarted );
		var Circle = Play.Hit( Main );
		Assert.True( Circle.Killed );
		Assert.Equal( "1", Main.ScoreText.text );
		Assert.Single( GameObject.FindObjectsOfType<CoinScript>() );
		Assert.Contains( "Spit", Main.FrogAnimLink.Triggers );
		Assert.Contains( GameObject.FindObjectsOfType<AudioSource>(), Source => Source.clip.name == "Hit" );

		// Hit pressed z for a red circle, so the other key is a wrong press and counts as a miss.
		Play.Press( Circle.ColorName == "Red" ? "x" : "z" );
		Assert.Equal( "19", Main.MissTextLink.text );
		Assert.Equal( 1, Main.ScoreNow );
		Assert.Contains( GameObject.FindObjectsOfType<AudioSource>(), Source => Source.clip.name == "Miss" );

		// Waits for a circle to run past the catcher uncaught, which costs the second miss.
		Play.Until( () => Main.MissesNow == 18 );
		// A destroyed circle compares equal to null, yet its Killed field can still be read.
		Assert.Contains( Main.CirclesNowList, Escaped => Escaped == null && !Escaped.Killed );
		Assert.Equal( "18", Main.MissTextLink.text );
		Assert.True( Main.MissTextLink.color.g > Main.MissTextLink.color.r );
	}

	[Fact]
	public void GameOverShowsRankAndGoesBackToMenu()
	{
		var Main = Play.Start();
		var GameOver = Play.ToGameOver( Main );
		Assert.Equal( 1f, Main.MissTextLink.color.r );
		Assert.Equal( 0f, Main.MissTextLink.color.g );
		Assert.False( Main.GameScreenObject.activeInHierarchy );
		Assert.Equal( "0", GameOver.ScoreTextLink.text );
		Assert.Equal( "50", Assert.Single( GameOver.ListOfScoreObjects, Rank => Rank.activeInHierarchy ).name );

		Example.Command( "menu" );
		Assert.Null( GameObject.FindObjectOfType<BackendConnect>() );
		// The first menu command has not brought the menu back by the time Settle returns; after
		// 0.4 seconds of frames, a second one does.
		Example.Command( "wait 0.4" );
		Example.Command( "menu" );
		Assert.NotNull( GameObject.FindObjectOfType<BackendConnect>() );
	}

	[Theory]
	[InlineData( 10, 1.24f )]
	[InlineData( 11, 1.3f * 311 / 300 )]
	[InlineData( 21, 1.4f * 321 / 300 )]
	[InlineData( 51, 1.45f * 351 / 300 )]
	[InlineData( 101, 1.45f * 4 / 3 )]
	[InlineData( 121, 1.5f * 4 / 3 )]
	[InlineData( 251, 2f )]
	public void DifficultyFollowsScoreBands( int Score, float Difficulty )
	{
		// The object is made inactive so that the engine never runs Start or Update on it, and the
		// method under test is called directly.
		var Main = new GameObject( "Main" ).AddComponent<MainGameScript>();
		Main.gameObject.SetActive( false );
		Main.StandardSpeed = 4;
		Main.StandardSpawnSpeed = 1;
		Main.ScoreNow = Score;
		Main.DifficultyCalculator();
		// The last argument makes xUnit round both values to four decimals before comparing them.
		Assert.Equal( Difficulty, Main.CurrentDifficulty, 4 );
		Assert.Equal( Difficulty * 4, Main.SpeedNow, 4 );
		Assert.Equal( 1 / Difficulty, Main.CurrentSpawnSpeed, 4 );
	}
}
