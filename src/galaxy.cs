/*
 * Serializable record for one galaxy: its name, menu and level-select textures, availability state
 * and hidden flag.
 */
using UnityEngine;

[System.Serializable]
public class Galaxy
{
	public static Galaxy currentGalaxy;
	
	public string galaxyName;
	public Texture2D galaxyTexture;
	public Texture2D levelSelectBGTexture;
	public GALAXY_STATE galaxyState;
	
	public bool hideGalaxy;
	
	public enum GALAXY_STATE
	{
		AVAILABLE,
		LOCKED,
		STORE_ITEM,
		COMING_SOON,
		PREVIEW
	}
}
