/*
 * Fades targetW in and out once. The fade starts after blingDelay seconds, or at once when
 * starbling is called: alpha rises at speed per second, then falls at half that rate. With speed 8
 * the rise takes 0.125 s and the fall 0.25 s. With destroyAfter set, the object is destroyed when
 * alpha reaches zero.
 */
using UnityEngine;

public class nwStarBling : MonoBehaviour {
	public float speed = 8.0f;
	public UIWidget targetW;
	float nAlpha;
	
	public float blingDelay;
	public bool destroyAfter;
	
	int bling;
	
	void Awake(){
		if(targetW != null){
			targetW.alpha = 0.0f;
		}
	}
	
	public void starbling(){
		bling = 1;
	}
	
	
	void Update(){
		if(bling == 0){
			blingDelay -= Time.deltaTime;
			if(blingDelay <= 0.0f){
				bling = 1;
			}
		}
		
		if(bling == 1){
			nAlpha += speed * Time.deltaTime;
			if(nAlpha >= 1.0f){
				bling = 2;
			}
		}else if (bling == 2){
			nAlpha -= speed * Time.deltaTime * 0.5f;
			if(nAlpha < 0.0f) nAlpha = 0.0f;
			
			if(nAlpha <= 0.0f && destroyAfter){
				Destroy(targetW);
				Destroy(gameObject);
			}
		}
		
		float a = Mathf.Clamp01(nAlpha);
		
		targetW.color =  new Color(a,a,a,a);
		
	}
}
