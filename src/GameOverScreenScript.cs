/// <summary>
/// Fills in the game-over screen from the finished game's score, activates one score-tier object
/// and saves the result to the backend. Returning to the menu is ignored until 0.4 seconds after
/// the save call has completed.
/// </summary>
public class GameOverScreenScript : UnityEngine.MonoBehaviour
{
	public MainGameScript MainLink;
	public TMPro.TMP_Text ScoreTextLink;
	public System.Collections.Generic.List<UnityEngine.GameObject> ListOfScoreObjects;
	public bool AllowPress;
	private void Start()
	{
		UpdateData();
		UpdateTheServer();
	}
	private void Update()
	{
	}
	public async void UpdateTheServer()
	{
		// AllowPress stays false until this await completes, so the player cannot leave before the
		// save finishes.
		await MySingleton.Instance.SaveGameResult( MainLink.ScoreNow );
		StartCoroutine( WaitToBeAbleToClick() );
	}
	public System.Collections.IEnumerator WaitToBeAbleToClick()
	{
		yield return new UnityEngine.WaitForSeconds( 0.4f );
		AllowPress = true;
	}
	public void ExitBackToMenu()
	{
		if ( AllowPress )
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene( "Menu" );
		}
	}
	/// <summary>
	/// Tiers are matched by object name. For example, a score of 120 falls in the over 100 and up
	/// to 150 band and activates the object named "150". Any score of 50 or below, including zero,
	/// picks "50", and anything above 200 picks "250".
	/// </summary>
	public void UpdateData()
	{
		ScoreTextLink.text = MainLink.ScoreNow.ToString();
		foreach ( UnityEngine.GameObject ScoreText in ListOfScoreObjects )
		{
			if ( MainLink.ScoreNow <= 50 && ScoreText.name == "50" )
			{
				ScoreText.SetActive( true );
			}
			if ( MainLink.ScoreNow > 50 && MainLink.ScoreNow <= 100 && ScoreText.name == "100" )
			{
				ScoreText.SetActive( true );
			}
			if ( MainLink.ScoreNow > 100 && MainLink.ScoreNow <= 150 && ScoreText.name == "150" )
			{
				ScoreText.SetActive( true );
			}
			if ( MainLink.ScoreNow > 150 && MainLink.ScoreNow <= 200 && ScoreText.name == "200" )
			{
				ScoreText.SetActive( true );
			}
			if ( MainLink.ScoreNow > 200 && ScoreText.name == "250" )
			{
				ScoreText.SetActive( true );
			}
		}
	}
}
