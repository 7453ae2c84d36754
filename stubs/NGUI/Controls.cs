// Stand-in for NGUI 2.x layout and input scripts: UIRoot, UIAnchor (with the project's own switch
// `desactivar`), UIInput, UIGrid, UITextList, UIDraggablePanel, UIButtonMessage and UIButtonTween.
// The host sends OnClick/OnPress/OnSubmit to the touched object, as NGUI's event system does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>Height of the interface in its own units; 0 is the screen's height.</summary>
	public int manualHeight;
}

/// <summary>Each frame puts its object at a side of the screen, in the units of the UIRoot above it.</summary>
public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
	public Side side = Side.Center;
	public Vector2 relativeOffset;
	/// <summary>The project's own switch: once set, the anchor leaves its object where the game puts it.</summary>
	public bool desactivar;

	void Update ()
	{
		if (desactivar) return;
		UIRoot root = null;
		for (Transform t = transform; t != null && root == null; t = t.parent) root = t.GetComponent<UIRoot> ();
		float h = root != null && root.manualHeight > 0 ? root.manualHeight : Screen.height;
		float w = h * Screen.width / Screen.height;
		string s = side.ToString ();
		float x = s.EndsWith ("Left") ? 0f : s.EndsWith ("Right") ? 1f : 0.5f;
		float y = s.StartsWith ("Bottom") ? 0f : s.StartsWith ("Top") ? 1f : 0.5f;
		transform.localPosition = new Vector3 ((x - 0.5f + relativeOffset.x) * w, (y - 0.5f + relativeOffset.y) * h, transform.localPosition.z);
	}
}

/// <summary>A text field: keeps its text and shows it in its label. The host types by setting
/// text and sends OnSubmit to the object.</summary>
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public bool selected;
	string texto = "";
	public string text {
		get { return texto; }
		set { texto = value; if (label != null) label.text = value; }
	}
}

/// <summary>Lays its children out in cells, row after row (or column after column).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public Arrangement arrangement;
	public int maxPerLine;
	public float cellWidth = 200f, cellHeight = 200f;
	public bool sorted, hideInactive = true;
	public bool repositionNow;

	void Start () { Reposition (); }
	void Update () { if (repositionNow) { repositionNow = false; Reposition (); } }

	public void Reposition ()
	{
		IEnumerable<Transform> hijos = transform.Cast<Transform> ().Where (t => !hideInactive || t.gameObject.activeSelf);
		if (sorted) hijos = hijos.OrderBy (t => t.name, System.StringComparer.Ordinal);
		int x = 0, y = 0;
		foreach (Transform t in hijos) {
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3 (cellWidth * x, -cellHeight * y, t.localPosition.z)
				: new Vector3 (cellWidth * y, -cellHeight * x, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; y++; }
		}
	}
}

/// <summary>Keeps the last lines added and shows them in its label, one a line.</summary>
public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	public int maxEntries = 50;
	public List<string> lines = new List<string> ();

	public void Add (string text)
	{
		lines.Add (text);
		if (lines.Count > maxEntries) lines.RemoveAt (0);
		Mostrar ();
	}
	public void Clear () { lines.Clear (); Mostrar (); }
	void Mostrar () { if (textLabel != null) textLabel.text = string.Join ("\n", lines); }
}

/// <summary>A scrolled panel: its object moves by MoveRelative and goes back to where it woke by
/// ResetPosition. The host drags by MoveRelative and ends the drag with Press(false).</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished ();
	public OnDragFinished onDragFinished;
	Vector3 inicio;

	void Awake () { inicio = transform.localPosition; }
	public void ResetPosition () { transform.localPosition = inicio; }
	public void MoveRelative (Vector3 relative) { transform.localPosition += relative; }
	public void Press (bool pressed) { if (!pressed && onDragFinished != null) onDragFinished (); }
}

/// <summary>On its trigger, sends functionName (with this object) to the target, or to its own object.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }
	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick () { if (enabled && trigger == Trigger.OnClick) Send (); }
	void OnPress (bool pressed) { if (enabled && trigger == (pressed ? Trigger.OnPress : Trigger.OnRelease)) Send (); }

	void Send ()
	{
		if (string.IsNullOrEmpty (functionName)) return;
		(target != null ? target : gameObject).SendMessage (functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>On click, plays the tweens of its group on the target (or its own object).</summary>
public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren, resetOnPlay;

	void OnClick () { if (enabled) Play (true); }

	public void Play (bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		foreach (UITweener t in includeChildren ? go.GetComponentsInChildren<UITweener> (true) : go.GetComponents<UITweener> ())
			if (t.tweenGroup == tweenGroup) {
				if (resetOnPlay) t.Reset ();
				t.Play (forward);
			}
	}
}
