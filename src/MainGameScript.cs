/// <summary>
/// Runs one round of a two-button rhythm game. After StartTheGame and a 2 second delay, a
/// self-restarting coroutine spawns red or blue circles at random intervals. Z and X presses are
/// checked against the circles in CirclesNowList. A hit raises the score and spawns a coin. A wrong
/// press, or a circle escaping, spends one of 20 misses. Every press recomputes the difficulty,
/// which sets both the circle speed and the spawn interval. When the misses run out, all coroutines
/// stop and the ending screen replaces the game screen.
/// </summary>
public class MainGameScript : UnityEngine.MonoBehaviour
{
	public int ScoreNow;
	public TMPro.TMP_Text ScoreText;
	public UnityEngine.Animator BlueButtonAnimLink;
	public UnityEngine.Animator BlueDrumAnimLink;
	public UnityEngine.Animator RedButtonAnimLink;
	public UnityEngine.Animator RedDrumAnimLink;
	public UnityEngine.Animator BackgroundTopAnimLink;
	public UnityEngine.Animator CheckerAnimLink;
	public UnityEngine.Animator FrogAnimLink;
	public UnityEngine.Animator LeftUIAnimLink;
	public UnityEngine.GameObject CircleCatcherObject;
	public UnityEngine.Transform CircleEscapedTransform;
	/// <summary>
	/// A press hits only a circle whose DistanceToCatcherNow is at most this value.
	/// </summary>
	public float MarginOfErrorDistance;
	/// <summary>
	/// Circles add themselves in their Start and are not removed here when they are destroyed, so
	/// the list can hold destroyed entries.
	/// </summary>
	public System.Collections.Generic.List<CircleScript> CirclesNowList;
	public float StandardSpeed;
	public float SpeedNow;
	public float StandardSpawnSpeed;
	public float CurrentSpawnSpeed;
	public float BackgroundAnimSpeedNow;
	public UnityEngine.Transform SpawnPoint;
	public UnityEngine.GameObject BlueCirclePrefab;
	public UnityEngine.GameObject RedCirclePrefab;
	public UnityEngine.Transform CoinSpawnPoint;
	public UnityEngine.GameObject CoinPrefab;
	public float CoinSpeedNow;
	public UnityEngine.Transform CoinFinishTransform;
	public UnityEngine.GameObject MissObjects;
	public UnityEngine.Animator MissTextAnim;
	public TMPro.TMP_Text MissTextLink;
	/// <summary>
	/// The number of misses left. It starts at 20, and the game ends when it reaches 0.
	/// </summary>
	public int MissesNow;
	public bool IsStarted;
	public UnityEngine.GameObject GameScreenObject;
	public UnityEngine.GameObject EndingScreenObject;
	public float CurrentDifficulty;
	public UnityEngine.AudioSource MusicAudioSourceLink;
	public System.Collections.Generic.List<UnityEngine.AudioClip> MusicClipList;
	public UnityEngine.GameObject ClickSoundPrefab;
	public UnityEngine.GameObject MissSoundPrefab;
	public float TimeScaleNow;
	private void Start()
	{
		MissesNow = 20;
		RandomSong();
		DifficultyCalculator();
	}
	public void RandomSong()
	{
		// The integer overload excludes the upper bound, so the result is 1 to 5. It selects the
		// clip at that 1-based position, and no clip is set if the list holds fewer entries than
		// that.
		int RandomInt = UnityEngine.Random.Range( 1, 6 );
		int i = 1;
		foreach ( UnityEngine.AudioClip MusicClip in MusicClipList )
		{
			if ( i == RandomInt )
			{
				MusicAudioSourceLink.clip = MusicClip;
				MusicAudioSourceLink.Play();
			}
			i++;
		}
	}
	private void Update()
	{
		if ( IsStarted )
		{
			if ( UnityEngine.Input.GetKeyDown( UnityEngine.KeyCode.Z ) )
			{
				PressButton( "Red" );
			}
			if ( UnityEngine.Input.GetKeyDown( UnityEngine.KeyCode.X ) )
			{
				PressButton( "Blue" );
			}
		}
	}
	public void StartTheGame()
	{
		StartCoroutine( StartTheGameCounter() );
	}
	public System.Collections.IEnumerator StartTheGameCounter()
	{
		// Input and spawning begin only after this 2 second delay, because Update checks
		// IsStarted.
		yield return new UnityEngine.WaitForSeconds( 2f );
		IsStarted = true;
		StartCoroutine( SpawnCounter() );
	}
	public void SpawnCoin()
	{
		CoinScript NewCoinScript = UnityEngine.GameObject.Instantiate( CoinPrefab, CoinSpawnPoint ).GetComponent( typeof( CoinScript ) ) as CoinScript;
		NewCoinScript.MainLink = this;
		FrogAnimLink.SetTrigger( "Spit" );
	}
	/// <summary>
	/// Two factors combine here. A score of 30 gives Multi 0.1 and AdditionalMulti 1.4, so the
	/// difficulty is 1.1 × 1.4 = 1.54. The speed becomes 1.54 × StandardSpeed, and the spawn
	/// interval is StandardSpawnSpeed / 1.54. At a score of 0 the difficulty is 1.2, and above 120
	/// it caps at 4/3 × 1.5 = 2.
	/// </summary>
	public void DifficultyCalculator()
	{
		float AdditionalMulti = 1;
		if ( ScoreNow <= 10 )
		{
			AdditionalMulti = 1.2f;
		}
		if ( ScoreNow > 10 && ScoreNow <= 20 )
		{
			AdditionalMulti = 1.3f;
		}
		if ( ScoreNow > 20 && ScoreNow <= 50 )
		{
			AdditionalMulti = 1.4f;
		}
		if ( ScoreNow > 50 && ScoreNow <= 120 )
		{
			AdditionalMulti = 1.45f;
		}
		if ( ScoreNow > 120 )
		{
			AdditionalMulti = 1.5f;
		}
		float Multi = 0;
		if ( ScoreNow <= 100 )
		{
			Multi = ScoreNow / 300f;
		}
		else
		{
			Multi = 1f / 3f;
		}
		CurrentDifficulty = 1 + Multi;
		CurrentDifficulty *= AdditionalMulti;
		SpeedNow = CurrentDifficulty * StandardSpeed;
		CurrentSpawnSpeed = StandardSpawnSpeed / CurrentDifficulty;
	}
	public System.Collections.IEnumerator SpawnCounter()
	{
		float MIN = CurrentSpawnSpeed;
		// With a CurrentSpawnSpeed of 0.5, the wait is between 0.5 and 1.25 seconds. Both bounds
		// are read once, before the wait.
		float MAX = CurrentSpawnSpeed * 2.5f;
		float RandomTime = UnityEngine.Random.Range( MIN, MAX );
		yield return new UnityEngine.WaitForSeconds( RandomTime );
		// The integer range yields 1 or 2, giving red and blue about equal odds.
		if ( UnityEngine.Random.Range( 1, 3 ) == 1 )
		{
			SpawnCircle( "Red" );
		}
		else
		{
			SpawnCircle( "Blue" );
		}
		// The loop restarts itself after every spawn and stops only through StopAllCoroutines in
		// AddMiss.
		StartCoroutine( SpawnCounter() );
	}
	public void SpawnCircle( string Color )
	{
		UnityEngine.GameObject CirclePrefabNow = null;
		if ( Color == "Blue" )
		{
			CirclePrefabNow = BlueCirclePrefab;
		}
		else
		{
			// Any colour string other than "Blue" produces a red circle.
			CirclePrefabNow = RedCirclePrefab;
		}
		UnityEngine.GameObject NewCircle = UnityEngine.GameObject.Instantiate( CirclePrefabNow, SpawnPoint );
		// Spawned at the SpawnPoint and then moved to its parent, which keeps the world position
		// but stops the circle from following SpawnPoint.
		NewCircle.transform.parent = SpawnPoint.parent;
		( NewCircle.GetComponent( typeof( CircleScript ) ) as CircleScript ).MainLink = this;
	}
	public void PressButton( string Color )
	{
		if ( IsStarted )
		{
			if ( Color == "Blue" )
			{
				BlueButtonAnimLink.SetTrigger( "Click" );
				BlueDrumAnimLink.SetTrigger( "Click" );
			}
			else
			{
				RedButtonAnimLink.SetTrigger( "Click" );
				RedDrumAnimLink.SetTrigger( "Click" );
			}
			bool Clicked = false;
			// Only the first listed circle that is live, in range and of the matching colour is
			// hit. The Clicked flag stops any later match from also scoring.
			foreach ( CircleScript CircleScriptNow in CirclesNowList )
			{
				if ( !Clicked )
				{
					if ( CircleScriptNow.DistanceToCatcherNow <= MarginOfErrorDistance && Color == CircleScriptNow.ColorName && !CircleScriptNow.Killed )
					{
						CircleScriptNow.CircleClickedCorrectly();
						ScoreNow++;
						ScoreText.text = ScoreNow.ToString();
						SpawnCoin();
						Clicked = true;
						BackgroundTopAnimLink.SetTrigger( "Blue" );
						CheckerAnimLink.SetTrigger( "Blue" );
						LeftUIAnimLink.SetTrigger( "Click" );
						StartCoroutine( CreateClickSound( true ) );
					}
				}
			}
			if ( !Clicked )
			{
				StartCoroutine( CreateClickSound( false ) );
				// On a wrong press, the earliest-listed circle that still exists and is not Killed
				// is marked as missed, regardless of its distance or colour.
				foreach ( CircleScript CircleScriptNow in CirclesNowList )
				{
					if ( CircleScriptNow != null )
					{
						if ( !CircleScriptNow.Killed )
						{
							CircleScriptNow.CircleClickedInCorrectly();
							break;
						}
					}
				}
				AddMiss();
				BackgroundTopAnimLink.SetTrigger( "Red" );
				CheckerAnimLink.SetTrigger( "Red" );
			}
			// Runs after every press, hit or miss. Misses from escaped circles do not trigger it.
			DifficultyCalculator();
		}
	}
	public System.Collections.IEnumerator CreateClickSound( bool Hit )
	{
		if ( Hit )
		{
			UnityEngine.GameObject NewClickSound = UnityEngine.GameObject.Instantiate( ClickSoundPrefab, gameObject.transform );
			yield return new UnityEngine.WaitForSeconds( 1f );
			UnityEngine.GameObject.Destroy( NewClickSound );
		}
		else
		{
			UnityEngine.GameObject NewClickSound = UnityEngine.GameObject.Instantiate( MissSoundPrefab, gameObject.transform );
			yield return new UnityEngine.WaitForSeconds( 1f );
			UnityEngine.GameObject.Destroy( NewClickSound );
		}
	}
	public void AddMiss()
	{
		if ( MissesNow > 0 )
		{
			MissesNow -= 1;
			// Clones the template miss object in place and moves it to the template's parent, then
			// destroys it 2 seconds later.
			UnityEngine.GameObject NewMissObject = UnityEngine.GameObject.Instantiate( MissObjects, MissObjects.transform );
			NewMissObject.transform.localPosition = UnityEngine.Vector3.zero;
			NewMissObject.transform.localScale = UnityEngine.Vector3.one;
			NewMissObject.SetActive( true );
			NewMissObject.transform.parent = MissObjects.transform.parent;
			MissTextAnim.SetTrigger( "Click" );
			MissTextLink.text = MissesNow.ToString();
			// The hue scales with the misses left. With 20 left it is 5 × 20 / 100 × 0.4 = 0.4,
			// with 10 left it is 0.2, and with none left it reaches 0, which is red in HSV.
			float HueNow = 5 * MissesNow;
			HueNow = HueNow / 100;
			HueNow *= 0.4f;
			MissTextLink.color = UnityEngine.Color.HSVToRGB( HueNow, 1f, 1f );
			StartCoroutine( DestroyAfterTime( 2, NewMissObject ) );
		}
		if ( MissesNow <= 0 )
		{
			IsStarted = false;
			// Stops the spawn loop and every pending sound or miss-object cleanup on this
			// component. EndGame is started afterwards so that its own coroutine survives.
			StopAllCoroutines();
			EndGame();
		}
	}
	public System.Collections.IEnumerator DestroyAfterTime( int TimeTo, UnityEngine.GameObject ObjectTo )
	{
		yield return new UnityEngine.WaitForSeconds( TimeTo );
		UnityEngine.GameObject.Destroy( ObjectTo );
	}
	public void EndGame()
	{
		StartCoroutine( EndGameCounter() );
	}
	public System.Collections.IEnumerator EndGameCounter()
	{
		// Uses the Animator on this same object. After its exit animation has played for 1 second,
		// the game screen is swapped for the ending screen.
		var BackgroundCanvasAnimLink = gameObject.GetComponent( typeof( UnityEngine.Animator ) ) as UnityEngine.Animator;
		BackgroundCanvasAnimLink.Play( "Exit" );
		yield return new UnityEngine.WaitForSeconds( 1f );
		EndingScreenObject.SetActive( true );
		GameScreenObject.SetActive( false );
	}
}
