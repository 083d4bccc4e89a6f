/*
 * Drives one galaxy card in the menu. Its property setters push values straight into the progress
 * label and the image material, and a click opens that galaxy's level list.
 */
using UnityEngine;

public class galaxyInstance : MonoBehaviour {

	public GameObject previewTag;
	[System.NonSerialized] public Galaxy GALAXY;
	public MENU menuScript;
	public GameObject GalaxyImage;
	public GameObject Medal;
	public GameObject ProgressBar;
	[System.NonSerialized] public string galaxy_name;
	public GameObject lockedImg;
	public GameObject priceTag;
	public GameObject lockedObject;
	public UILabel progressText;
	public UILabel itemText;
	[System.NonSerialized] public int levelsTotal = 48;

	private int _galaxyProgress;
	public int galaxyProgress{
		set{
			// Each level is worth three points, so with 48 levels and 37 earned the label reads
			// "37/144".
			progressText.text = value.ToString()+"/"+(levelsTotal*3).ToString();
			_galaxyProgress = value;
		}
		get{
			return _galaxyProgress;
		}
	}

	private bool _locked;
	public bool isLocked{
		set{
			_locked = value;
		}
		get{
			return _locked;
		}
	}

	private Texture2D _galaxyTexture;
	public Texture2D galaxyTexture{
		set{
			GalaxyImage.renderer.material.mainTexture = value;
			_galaxyTexture = value;
		}
		get{
			return _galaxyTexture;
		}
	}

	private void OnClick(){
		// Clicks count only when the card is within 0.2 world units of x = 0, so off-centre cards
		// ignore taps.
		if (Mathf.Abs(this.transform.position.x) < 0.2f) menuScript.SHOW_LEVELS(GALAXY);
	}

	private Color _refColor;
	public Color reflectionColorTint{
		set{
			GalaxyImage.renderer.material.SetColor("_RefColor", value);
			_refColor = value;
		}
		get{
			return _refColor;
		}
	}
}
