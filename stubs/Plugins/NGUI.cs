// Working replacement of the NGUI interface kit (global namespace): widgets with colour and alpha,
// labels, sprites, textures, panels, tweens that move their value over time and switch themselves
// off at the end (sending the scene's finish message), a grid that lays out its children, a panel
// the finger drags, a spring that moves a panel to its target, anchors and press feedback. Only what the game's scripts call.
using System.Linq;
using UnityEngine;

/// <summary>Unscaled frame time: the UI keeps moving while the game is paused.</summary>
public static class RealTime
{
	public static float deltaTime => Time.unscaledDeltaTime;
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get => color.a; set => color.a = value; }
	public int width { get; set; } = 100;
}

public class UILabel : UIWidget
{
	public string text { get; set; } = "";
}

public class UISprite : UIWidget
{
	public string spriteName { get; set; } = "";
}

public class UITexture : UIWidget
{
	Material mat;
	public Texture mainTexture { get; set; }
	public Material material => mat ??= new Material("UITexture");
}

public class UIPanel : MonoBehaviour
{
	public float alpha { get; set; } = 1f;
}

public abstract class UITweener : MonoBehaviour
{
	internal float factor;
	internal GameObject eventReceiver;
	internal string callWhenFinished;
	public float duration { get; set; } = 1f;
	protected abstract void Sample(float t);

	/// <summary>Back to the start value.</summary>
	public void Reset() { factor = 0f; Sample(0f); }
	public void Play() => enabled = true;

	void Update()
	{
		factor = duration > 0f ? Mathf.Clamp01(factor + RealTime.deltaTime / duration) : 1f;
		Sample(factor);
		if (factor < 1f) return;
		enabled = false;
		if (eventReceiver != null) Engine.Broadcast(eventReceiver, callWhenFinished);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float t) => transform.localPosition = Vector3.Lerp(from, to, t);
}

public class TweenScale : UITweener
{
	internal Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Sample(float t) => transform.localScale = Vector3.Lerp(from, to, t);
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	public float alpha { get; private set; } = 1f;
	protected override void Sample(float t)
	{
		alpha = Mathf.Lerp(from, to, t);
		if (GetComponent<UIWidget>() is UIWidget w) w.alpha = alpha;
		if (GetComponent<UIPanel>() is UIPanel p) p.alpha = alpha;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;
	protected override void Sample(float t)
	{
		Color c = Color.Lerp(from, to, t);
		if (GetComponent<UIWidget>() is UIWidget w) w.color = c;
		if (GetComponent<Light>() is Light l) l.color = c;
	}
}

public class UIGrid : MonoBehaviour
{
	internal int maxPerLine;
	public float cellWidth { get; set; } = 200f;
	public float cellHeight { get; set; } = 200f;

	/// <summary>Lays the active children out in rows of cells, sorted by name.</summary>
	public void Reposition()
	{
		Transform[] kids = Enumerable.Range(0, transform.childCount).Select(i => transform.GetChild(i))
			.Where(t => t.gameObject.activeSelf).OrderBy(t => t.name, System.StringComparer.Ordinal).ToArray();
		for (int i = 0; i < kids.Length; i++)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			kids[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, kids[i].localPosition.z);
		}
	}
}

/// <summary>A finger dragged across the screen moves the panel sideways (a pixel a unit); letting go after
/// a move raises onDragFinished.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();
	public OnDragFinished onDragFinished;
	public float momentumAmount { get; set; } = 35f;
	float lastX;
	bool down, moved;

	void Update()
	{
		float x = Input.mousePosition.x;
		if (Input.GetMouseButtonDown(0)) { down = true; moved = false; }
		else if (down && x != lastX)
		{
			transform.localPosition += new Vector3(x - lastX, 0f, 0f);
			moved = true;
			if (GetComponent<SpringPanel>() is SpringPanel s) s.enabled = false;
		}
		lastX = x;
		if (!Input.GetMouseButtonUp(0) || !down) return;
		down = false;
		if (moved) onDragFinished?.Invoke();
	}
}

/// <summary>Moves its object toward the target, then switches itself off.</summary>
public class SpringPanel : MonoBehaviour
{
	public Vector3 target;
	internal float strength = 10f;

	void Update()
	{
		transform.localPosition = Vector3.Lerp(transform.localPosition, target, strength * RealTime.deltaTime);
		if (Vector3.Distance(transform.localPosition, target) < 1f) { transform.localPosition = target; enabled = false; }
	}
}

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera { get; set; }
	public Vector2 relativeOffset { get; set; }
}

public class UIStretch : MonoBehaviour
{
	public Camera uiCamera { get; set; }
}

public class UIButtonColor : MonoBehaviour
{
	internal Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
	Color? start;
	UIWidget Target => GetComponent<UIWidget>();
	public Color defaultColor => start ??= Target != null ? Target.color : Color.white;

	public void OnPress(bool isPressed)
	{
		if (!enabled || Target == null) return;
		Color d = defaultColor;
		Target.color = isPressed ? pressed : d;
	}
}

public class UIButtonScale : MonoBehaviour
{
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	Vector3? start;

	void OnPress(bool isPressed)
	{
		if (!enabled) return;
		start ??= transform.localScale;
		transform.localScale = isPressed ? Vector3.Scale(start.Value, pressed) : start.Value;
	}
}
