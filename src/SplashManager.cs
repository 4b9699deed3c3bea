/*
 * Loads the Opening scene after splashTime frames have passed; the default of 300 is five seconds
 * at 60 fps. Awake first makes one static call into an Android Java plugin.
 */
using UnityEngine;

public class SplashManager : MonoBehaviour
{
	private int count;

	public int splashTime = 300;

	private static AndroidJavaObject m_plugin = null;

	void Awake(){
		m_plugin = new AndroidJavaClass("jp.weldelio.CallCAReward.Plugin");

		if ( m_plugin != null ) {
			m_plugin.CallStatic("callCAReawrd", "YOUR_CA_REWARD_APP_KEY", "YOUR_CA_REWARD_CID", "1", 1, "1");
		} 
	}

	void Start()
	{
		Screen.fullScreen = false;
	}
	
	void Update()
	{
		count ++;
		if(count >= splashTime) {
			Application.LoadLevel("Opening");
		}
	}
}
