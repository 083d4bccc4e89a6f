/*
 * Keeps a persistent object that loads the eye image into a static texture three seconds after
 * start, choosing the HD or SD resource by screen size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class eyeTextureBuffer : MonoBehaviour
{
public static Texture2D eyeTexture = null;
public static bool HD;
public bool _HD;
void Start () {
DontDestroyOnLoad(this.gameObject);
	// The coroutine reads HD only after its three-second wait, and by then the lines below have
	// set it.
	loadTex();
	HD = _HD;
	float DPI = 200;
	if(Screen.dpi > 100) {
	DPI = Screen.dpi;
	};
	float SRES = 800;
	if(Screen.width > 300) SRES = Screen.width;
	// HD also applies above five inches of width or at 1024 by 768 on either axis, e.g. 1080 px at
	// 200 DPI is 5.4 inches.
	if((SRES/DPI) > 5f || Screen.width > 1023 || Screen.height > 767) {
	HD = true;
	};
}
	public void loadTex() {
					StartCoroutine(loadEyeTex());
	}
  public IEnumerator loadEyeTex() {
  yield return new WaitForSeconds(3);
	string eyes = "eyesSD";
	if(HD) eyes = "eyes";
	
			ResourceRequest req  = (Resources.LoadAsync(eyes));
			yield return req;
		
			eyeTexture = new Texture2D(1024, 1024, TextureFormat.RGBA4444, true);
			eyeTexture.filterMode = FilterMode.Bilinear;
			eyeTexture.anisoLevel = 1;
			eyeTexture.mipMapBias = -1.2f;
			eyeTexture.LoadImage((req.asset as TextAsset).bytes);
	}
}
