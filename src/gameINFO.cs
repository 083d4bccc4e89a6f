/*
 * Publishes the build's payment model, platform and version to PlayerPrefs on Awake.
 */
using UnityEngine;

public class gameINFO : MonoBehaviour {

	public enum paymentModel{
		PREMIUM,
		FREEMIUM
	};

	public paymentModel payModel = paymentModel.PREMIUM;

	public enum targetPlatform{
		GOOGLE,
		IOS,
		AMAZON
	};

	public targetPlatform targetEnv = targetPlatform.GOOGLE;

	public float gameVer = 1.035f;
	
	private void Awake () {
		
		PlayerPrefs.SetInt("paymodel", (payModel == paymentModel.FREEMIUM ? 1 : 0));
		PlayerPrefs.SetString("targetPlatform", targetEnv.ToString().ToLower());
		PlayerPrefs.SetFloat("gameVer", gameVer);
		// With the field defaults this stores "?p=GOOGLE&v=1.035"; the platform keeps the enum's
		// upper case here.
		PlayerPrefs.SetString("crashStr", "?p="+targetEnv+"&v="+gameVer);

	}
}
