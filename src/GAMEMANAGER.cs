using UnityEngine;

/// <summary>
/// Added to "_GAME" by nwMAIN in every level; nwGUI calls it to retry or go on.
/// </summary>
public class GAMEMANAGER : MonoBehaviour {

	/// <summary>
	/// The level the loaded scene stands for: the intro scene "lvl1_start" is the first level,
	/// LVL_S_00, which MENU.LOAD_LEVEL loads as that scene; its results and its place in
	/// galaxy_history are LVL_S_00's.
	/// </summary>
	public static string levelName
	{
		get { return Application.loadedLevelName == "lvl1_start" ? "LVL_S_00" : Application.loadedLevelName; }
	}

	public void reloadLevel()
	{
		Application.LoadLevel(Application.loadedLevelName);
	}

	/// <summary>
	/// Loads the level after the current one in galaxy_history ('&'-separated scene names) and
	/// keeps the current one as previousLevel; after the galaxy's last level it returns to the
	/// galaxy selection.
	/// </summary>
	public void nextLevel()
	{
		string[] history_levels = PlayerPrefs.GetString("galaxy_history", string.Empty).Split('&');
		int level_index = System.Array.FindIndex(history_levels, str => str.Trim().ToLower() == levelName.ToLower());
		PlayerPrefs.SetString("previousLevel", Application.loadedLevelName);
		if (level_index >= 0 && level_index + 1 < history_levels.Length)
		{
			Application.LoadLevel(history_levels[level_index + 1].Trim());
			return;
		}
		PlayerPrefs.SetInt("menu", 1);
		Application.LoadLevel("MAIN");
	}
}
