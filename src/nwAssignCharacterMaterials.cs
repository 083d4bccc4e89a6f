/*
 * Replaces the renderer's materials with the given array once, then removes itself.
 */
using UnityEngine;

public class nwAssignCharacterMaterials : MonoBehaviour {

	public Material[] materials;
	public Renderer meshRender;
	void Start () {
		meshRender.materials = materials;
		Destroy(this);
	}
}
