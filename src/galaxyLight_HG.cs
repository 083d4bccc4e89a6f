/*
 * Sets the scene ambient colour at start and re-applies it while tweakInView is on. It disables
 * itself 0.1 s into the level.
 */
using UnityEngine;

[ExecuteInEditMode]
public class galaxyLight_HG : MonoBehaviour {

	public Color ambientLight;
	public bool tweakInView;

	private void Start () {
		tweakInView = false;
		RenderSettings.ambientLight = ambientLight;
	}

	private void Update () {
		
		if (tweakInView)
		{
			RenderSettings.ambientLight = ambientLight;
		}

		if (Time.timeSinceLevelLoad > 0.1f)
		{
			this.enabled = false;
		}
	}
}
