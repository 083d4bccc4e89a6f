/*
 * Applies the current galaxy theme to a freshly loaded level in one pass, then removes itself.
 * Start reads the theme index from the main script and picks the matching galaxyThemeIngame entry.
 * It pushes that entry's colours and materials into the GUI, the character and the level meshes.
 * It also stores the level material on the main script with alpha zero.
 */
using UnityEngine;

public class galaxyThemeManager : MonoBehaviour {

	public enum galaxyTheme {
		HELLOWORLD,
		HIGHGROUNDS,
		EARTH,
		TRON,
		CORE
	}

	/// <summary>
	/// Used directly as an index into themes and guiScript.galaxyWinStuff, so both arrays must
	/// follow the galaxyTheme enum order.
	/// </summary>
	[System.NonSerialized] public int GTI = (int)galaxyTheme.HIGHGROUNDS;
	
	//Script reference
	private nwGUI guiScript;
	private nwCharacter charScript;

	private GameObject LEVEL;

	public galaxyThemeIngame[] themes;

	private nwMAIN mainScript;
	
	
	// Use this for initialization
	private void Start () {
		
		mainScript = GameObject.Find("_MAIN SCRIPT").GetComponent(typeof(nwMAIN)) as nwMAIN;
		GTI = (int)mainScript.currentTheme;

		LEVEL = GameObject.Find("LEVEL MAIN");

		//Perform the INGAME theme
		RenderSettings.ambientLight = themes[GTI].ambientLight;
		
		if (Application.loadedLevelName == "LVL_J_00")
		{
			RenderSettings.ambientLight = new Color(0.3372549f, 0.41960785f, 0.654902f);
		}
		
		guiScript = GameObject.Find("USER INTERFACE").GetComponent(typeof(nwGUI)) as nwGUI;
		charScript = GameObject.Find("CHARACTER_SYSTEM").GetComponent(typeof(nwCharacter)) as nwCharacter;

		guiScript.galaxyWinStuff[GTI].SetActive(true);
		guiScript.rotationHighlighter.uniColor = themes[GTI].arrowColor;
		guiScript.rotationHighlighter.activeColor = themes[GTI].arrowColorHighlight;
		guiScript.rotationHighlighter.initColors();
		guiScript.ingameTimer.color = themes[GTI].timerColor;
		guiScript.ingameTimer.alpha = 0f;

		charScript.characterBodyMaterial = themes[GTI].characterBody; 
		charScript.characterFaceMaterial = themes[GTI].characterFace; 
		mainScript.charMaterials = new Material[] {themes[GTI].characterBody, themes[GTI].characterFace};

		// Must be set before the recursiveFix calls below, which compare against it and assign it.
		globalMaterial = themes[GTI].levelMaterial;

		// recursiveFix walks the children of the transform it is given, so LEVEL's direct children
		// are never re-materialled themselves.
		for (int c = 0; c < LEVEL.transform.childCount; c++)
		{
			recursiveFix(LEVEL.transform.GetChild(c));
		}

		string objToCheck = "LVL_S_04";
		// Outside debug scenes, the object looked up is the scene name with every lowercase "c"
		// removed, e.g. "LVL_A_01c" becomes "LVL_A_01".
		if (!Application.loadedLevelName.ToLower().Contains("debug")) objToCheck = Application.loadedLevelName.Replace("c", string.Empty);
		
		Transform levelNameMainChild = null;
		if (GameObject.Find(objToCheck) != null) levelNameMainChild = GameObject.Find(objToCheck).transform;
		
		if (levelNameMainChild != null)
		{
			var meshFilter = levelNameMainChild.GetComponent(typeof(MeshFilter)) as MeshFilter;
			// The collider is added from the rendered mesh only when the object has none, so an
			// existing collider is kept.
			if ((meshFilter != null)&&(levelNameMainChild.gameObject.GetComponent(typeof(MeshCollider)) == null))
			{
				MeshCollider mC = levelNameMainChild.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
				mC.sharedMesh = meshFilter.mesh;
			}
			
			var mR = levelNameMainChild.GetComponent(typeof(Renderer)) as Renderer;
			
			if (mR != null)
			{
				// The path is "AO/" plus the scene name plus "Ambient_Occlusion". If no such
				// resource exists, the theme material is applied without it.
				var tN = Resources.Load("AO/"+Application.loadedLevelName+"Ambient_Occlusion") as Texture;
				mR.material = themes[GTI].levelMaterial;

				if (tN != null) mR.material.SetTexture("_AO", tN);
			}
		}

		mainScript.LEVEL_MATERIAL = themes[GTI].levelMaterial;
		mainScript.LEVEL_MATERIAL.SetFloat("_Alpha", 0f);

		guiScript = null;
		charScript = null;
		System.GC.Collect();
		
		// Setup is one-shot; the configured scene stays after the component is gone.
		Destroy(this);
	}

	private Material globalMaterial;

	/// <summary>
	/// Depth-first: a child's descendants are processed before the child itself. A renderer gets
	/// the shared theme material if its shader matches the theme's or its object name contains the
	/// scene name.
	/// </summary>
	private void recursiveFix(Transform TT)
	{
		for (int c = 0; c < TT.childCount; c++)
		{
			var CTT = TT.GetChild(c);
			
			if (CTT.childCount > 0) recursiveFix(CTT);
			
			MeshRenderer MR = CTT.gameObject.GetComponent(typeof(MeshRenderer)) as MeshRenderer;
			
			if (MR != null)
			{
				if ((MR.material.shader == globalMaterial.shader)||(CTT.gameObject.name.Contains(Application.loadedLevelName)))
				{
					MR.sharedMaterial = globalMaterial;
				}
			}
		}
	}
}

[System.Serializable]
public class galaxyThemeIngame {

	public galaxyThemeManager.galaxyTheme theme;

	public Material characterBody;
	public Material characterFace;

	public Material levelMaterial;

	public Color ambientLight;
	public Color arrowColor;
	public Color arrowColorHighlight;
	public Color timerColor;


}
