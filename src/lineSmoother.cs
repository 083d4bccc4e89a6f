/*
 * Builds a densely sampled LineRenderer path from positions. Each time it is enabled, it fades in,
 * holds, fades out and deactivates the object.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(LineRenderer))]
public class lineSmoother : MonoBehaviour {

	private LineRenderer LR;
	public Vector3[] positions;
	
	private float alphaSetTime;
	
	private Color A = new Color(0f, 0f, 255f, 0f);
	private Color B = new Color(0f, 255f, 255f, 0f);

	void Start () {
		
		LR = GetComponent(typeof(LineRenderer)) as LineRenderer;

		int velikost = 0;
		Vector3 previousPoint = positions[0];
		
		foreach (Vector3 mP in positions)
		{

			// Each segment gets its rounded length times three steps, plus one, so a segment of
			// length 2 gives 7 points.
			int VEL = Mathf.RoundToInt(Vector3.Distance(mP, previousPoint))*3;
			for (int c = 0; c <= VEL; c++)
			{
				LR.SetPosition(velikost+1, Vector3.Lerp(previousPoint, mP, (c+0.1f)/VEL));
				velikost++;
			}
			
			previousPoint = mP;
		}

	}

	void OnEnable(){
		StartCoroutine(OnEnableNW());
	}

	private float targetAlpha = 0.5f;

	/// <summary>
	/// The line aims for alpha 0.5 for 5 s, then fades toward zero for 2 s before deactivation.
	/// </summary>
	IEnumerator OnEnableNW() {
		targetAlpha = 0.5f;
		yield return new WaitForSeconds(5f);
		targetAlpha = 0f;
		yield return new WaitForSeconds(2f);
		this.gameObject.SetActive(false);
	} 

	private void FixedUpdate () {
		
		if (Time.time-alphaSetTime > -2f)
		{
			A.a = Mathf.Lerp(A.a, targetAlpha, Time.deltaTime*5f);
			B.a = Mathf.Lerp(B.a, targetAlpha, Time.deltaTime*5f);
			
			LR.SetColors(A, B);
		}
	}
}
