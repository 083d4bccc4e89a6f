// The player's typed commands (DESIGN.md): wait, key, tap, drag, press, send, show, prefs.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

static class Commands
{
	/// <summary>
	/// One simulated step lasts a thirtieth of a second, and every command below advances the
	/// engine by whole steps of this length.
	/// </summary>
	const float Frame = 1f / 30f;

	/// <summary>
	/// Invariant culture makes "0.5" parse the same whatever the machine's locale; text that is not
	/// a number throws a FormatException.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>
	/// a[0] names the command and the rest are its arguments; the returned text is empty for
	/// commands that print nothing, such as wait, key, tap and drag.
	/// </summary>
	internal static string Run(params string[] a)
	{
		var o = new StringBuilder();
		switch (a[0])
		{
			case "wait": Engine.Run(F(a[1]), Frame); break;
			case "key": Input.PressKey(Enum.Parse<KeyCode>(a[1], true)); Engine.Step(Frame); break;
			case "tap": Tap(new Vector3(F(a[1]), F(a[2]), 0)); break;
			case "drag": Drag(new Vector3(F(a[1]), F(a[2]), 0), new Vector3(F(a[3]), F(a[4]), 0)); break;
			case "press": Touch(Find(a[1]), o); break;
			case "send":
				GameObject go = Find(a[1]);
				if (go == null) { o.AppendLine("no object " + a[1]); break; }
				// The fourth word becomes an int when it can, else a float, else stays a string:
				// "3" sends 3, "0.5" sends 0.5f, "on" sends "on"; with fewer than four words no
				// argument is sent.
				object arg = a.Length < 4 ? null : int.TryParse(a[3], out int i) ? i : float.TryParse(a[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : (object)a[3];
				Engine.Broadcast(go, a[2], arg == null ? new object[0] : new[] { arg });
				Engine.Step(Frame);
				break;
			case "show": Show(o); break;
			case "prefs":
				// Ordinal ordering keeps the listing in the same order on every machine, whatever
				// its culture.
				foreach (var p in PlayerPrefs.prefs.OrderBy(p => p.Key, StringComparer.Ordinal)) o.AppendLine(p.Key + " = " + p.Value);
				break;
			default: o.AppendLine("? " + string.Join(" ", a)); break;
		}
		return o.ToString();
	}

	/// <summary>The active object of that name (a space typed as '_'); "NAME#N" is the N-th of several (e.g. the cards of a list).</summary>
	static GameObject Find(string name)
	{
		string[] p = name.Split('#');
		// "NAME#N" skips the first N-1 matches, so "CARD#2" returns the second active CARD; past
		// the last match the result is null.
		return Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy && (g.name == p[0] || g.name.Replace(' ', '_') == p[0])).Skip(p.Length > 1 ? int.Parse(p[1]) - 1 : 0).FirstOrDefault();
	}

	internal static void Tap(Vector3 p)
	{
		Input.Mouse(p, true); Engine.Step(Frame);
		Input.Mouse(p, false); Engine.Step(Frame);
	}

	internal static void Drag(Vector3 from, Vector3 to)
	{
		Input.Mouse(from, true); Engine.Step(Frame);
		// Ten held moves at 10%, 20% … 100% of the way, so with the press and the release a drag
		// spans twelve steps.
		for (int i = 1; i <= 10; i++) { Input.Mouse(Vector3.Lerp(from, to, i / 10f), true); Engine.Step(Frame); }
		Input.Mouse(to, false); Engine.Step(Frame);
	}

	/// <summary>The UI touch: OnPress(true), then OnPress(false) and OnClick on the named object.</summary>
	static void Touch(GameObject go, StringBuilder o)
	{
		if (go == null) { o.AppendLine("no object to press"); return; }
		Engine.Broadcast(go, "OnPress", true); Engine.Step(Frame);
		// The release and the click are sent in the same step, with no step between them.
		Engine.Broadcast(go, "OnPress", false);
		Engine.Broadcast(go, "OnClick"); Engine.Step(Frame);
	}

	static void Show(StringBuilder o)
	{
		o.AppendLine("scene " + Application.loadedLevelName + ", time " + Time.timeSinceLevelLoad.ToString("F1"));
		foreach (GameObject g in Engine.objects.Where(g => !g.destroyed && g.activeInHierarchy))
			foreach (Component c in g.components)
			{
				if (c is UILabel l && l.enabled && l.text.Length > 0) o.AppendLine("label " + g.name + ": " + l.text.Replace("\n", " / "));
				else if (c is UISprite s && s.enabled && s.spriteName.Length > 0) o.AppendLine("sprite " + g.name + ": " + s.spriteName);
			}
		GameObject ch = GameObject.Find("CHARACTER_SYSTEM");
		if (ch != null) o.AppendLine("character at " + ch.transform.position);
	}
}
