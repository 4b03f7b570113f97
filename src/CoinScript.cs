/// <summary>
/// Slides a coin rightward at the game's coin speed each frame and destroys it once it comes within
/// 0.1 units of the finish transform.
/// </summary>
public class CoinScript : UnityEngine.MonoBehaviour
{
	public MainGameScript MainLink;
	public UnityEngine.GameObject CoinObjectLink;
	private void Start()
	{
	}
	private void Update()
	{
		// Unlike circles, coins move in the positive x direction.
		CoinObjectLink.transform.position = new UnityEngine.Vector3( CoinObjectLink.transform.position.x + ( MainLink.CoinSpeedNow * UnityEngine.Time.deltaTime ), CoinObjectLink.transform.position.y, CoinObjectLink.transform.position.z );
		if ( UnityEngine.Vector3.Distance( MainLink.CoinFinishTransform.position, CoinObjectLink.transform.position ) <= 0.1f )
		{
			UnityEngine.GameObject.Destroy( CoinObjectLink );
		}
	}
}
