/*
 * Sets up a portal. Awake resizes its box collider, takes the audio source of the first child and
 * fills a table of Euler angles for each facing direction. Start then publishes the angles for
 * portalDirection in FACING_DIRECTION.
 */
using UnityEngine;
using System.Collections.Generic;

public class nwPortal : MonoBehaviour {

	// Declarations
	public enum direction {
		left, right, up, down, front, back }

	public nwPortal destinationPortal;
	public direction portalDirection;
	public Vector3 rotationOffset;

	/// <summary>
	/// Keyed by facing direction; each value is a set of Euler angles in degrees.
	/// </summary>
	Dictionary<direction, Vector3> FACING = new Dictionary<direction, Vector3> ();

	[System.NonSerialized]
	public Vector3 FACING_DIRECTION;

	[System.NonSerialized]
	public AudioSource audioS;


	void Awake () {
		
		//Setting Collider Size
		BoxCollider c = collider as BoxCollider;
		c.size = new Vector3 (0.25f, 0.33f, 0.25f);
		
		//Assigning Sound
		audioS = transform.GetChild(0).audio;
		
		//Facing Directions
		FACING [direction.down] = new Vector3 (180, 0, 0);
		FACING [direction.up] = new Vector3 (0, 0, 0);
		FACING [direction.left] = new Vector3 (0, 0, 90);
		FACING [direction.right] = new Vector3 (0, 0, -90);
		FACING [direction.front] = new Vector3 (-90, 0, 0);
		FACING [direction.back] = new Vector3 (90, 0, 0);
	}

	void Start () {
		// This runs in Start, after Awake has filled an entry for all six enum values.
		FACING_DIRECTION = FACING [portalDirection];
	}
}
