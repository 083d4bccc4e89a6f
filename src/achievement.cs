/*
 * Serializable data record holding an achievement's name, full name and description.
 */
using UnityEngine;

[System.Serializable]
public class achievement
{
		public string name,
				full_name,
				description;
}
