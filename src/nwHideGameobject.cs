/*
 * Gives UI events or other scripts a public method that deactivates this GameObject.
 */
using UnityEngine;

public class nwHideGameobject : MonoBehaviour
{
	public void hide()
	{
		gameObject.SetActive(false);
	}
}
