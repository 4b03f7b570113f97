/// <summary>
/// Sets the playback speed of an Animator once at start, using either a random speed between
/// MinSpeed and MaxSpeed or the game's shared background speed, and finds the Animator on the same
/// object when none is assigned.
/// </summary>
public class AnimationSpeed : UnityEngine.MonoBehaviour
{
	public UnityEngine.Animator AnimLink;
	public MainGameScript MainGameLink;
	public bool RandomSpeed;
	public float MinSpeed;
	public float MaxSpeed;
	public float SpeedNow;
	private void Start()
	{
		// Drawn even when RandomSpeed is off, so SpeedNow always holds a value in the MinSpeed to
		// MaxSpeed range.
		SpeedNow = UnityEngine.Random.Range( MinSpeed, MaxSpeed );
		if ( AnimLink == null )
		{
			AnimLink = gameObject.GetComponent( typeof( UnityEngine.Animator ) ) as UnityEngine.Animator;
		}
		if ( !RandomSpeed )
		{
			AnimLink.speed = MainGameLink.BackgroundAnimSpeedNow;
		}
		else
		{
			AnimLink.speed = SpeedNow;
		}
	}
	private void Update()
	{
	}
}
