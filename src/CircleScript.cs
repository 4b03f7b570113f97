/// <summary>
/// Moves a note circle leftward each frame at the game's current speed and tracks its distance to
/// the catcher, which MainGameScript reads when a button is pressed. A circle that reaches the
/// escape point unhit counts as a miss and is removed. A hit or wrong press marks it Killed, plays
/// an animation and destroys it shortly afterwards.
/// </summary>
public class CircleScript : UnityEngine.MonoBehaviour
{
	public UnityEngine.GameObject ThisGameObject;
	public string ColorName;
	public MainGameScript MainLink;
	public float DistanceToCatcherNow;
	public float DistanceToEscapeNow;
	public UnityEngine.Animator AnimLink;
	/// <summary>
	/// Once set, press handling skips this circle and reaching the escape point no longer counts a
	/// miss, which covers the 0.2 second delay before it is destroyed.
	/// </summary>
	public bool Killed;
	private void Start()
	{
		MainLink.CirclesNowList.Add( this );
		Killed = false;
	}
	private void Update()
	{
		// Measured before this frame's movement, so a press uses the distance from the start of
		// the frame.
		DistanceToCatcherNow = UnityEngine.Vector3.Distance( ThisGameObject.transform.position, MainLink.CircleCatcherObject.transform.position );
		ThisGameObject.transform.position = new UnityEngine.Vector3( ThisGameObject.transform.position.x - ( MainLink.SpeedNow * UnityEngine.Time.deltaTime ), ThisGameObject.transform.position.y, ThisGameObject.transform.position.z );
		DistanceToEscapeNow = UnityEngine.Vector3.Distance( ThisGameObject.transform.position, MainLink.CircleEscapedTransform.position );
		// The 0.1 tolerance allows for the step-wise movement, which rarely lands exactly on the
		// escape point.
		if ( DistanceToEscapeNow <= 0.1f && !Killed )
		{
			MainLink.AddMiss();
			UnityEngine.GameObject.Destroy( ThisGameObject );
		}
	}
	public void CircleClickedCorrectly()
	{
		Killed = true;
		if ( AnimLink != null )
		{
			AnimLink.Play( "Hit" );
		}
		StartCoroutine( TimeToDestroy() );
	}
	public void CircleClickedInCorrectly()
	{
		Killed = true;
		if ( AnimLink != null )
		{
			AnimLink.Play( "Miss" );
		}
		StartCoroutine( TimeToDestroy() );
	}
	public System.Collections.IEnumerator TimeToDestroy()
	{
		yield return new UnityEngine.WaitForSeconds( 0.2f );
		UnityEngine.GameObject.Destroy( ThisGameObject );
	}
}
