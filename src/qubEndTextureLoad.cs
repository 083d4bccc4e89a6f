/*
 * Decodes the bytes of the Resources text asset qubEnd as an image, uses it as the shared
 * material's main texture, then removes itself.
 */
using UnityEngine;

public class qubEndTextureLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
		TextAsset text = Resources.Load("qubEnd", typeof(TextAsset)) as TextAsset;
		
		Texture2D fullTexture = new Texture2D(2048, 2048, TextureFormat.RGBA4444, false);
		fullTexture.LoadImage(text.bytes);
		
		this.renderer.sharedMaterial.mainTexture = fullTexture;
		Destroy(this);
	}
}
