// Stand-in for NGUI 2.x tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenRotation)
// and Spin: each frame a tween moves its factor from 0 to 1 over its duration (after its delay) and
// applies from..to; Once stops at the end and calls eventReceiver.callWhenFinished, Loop starts over,
// PingPong turns back. Enabling a tween starts it (its delay counts again) from where it stands.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method;
	public Style style;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public GameObject eventReceiver;
	public string callWhenFinished;

	float factor, sentido = 1f, inicio;
	bool empezado;

	void OnEnable () { empezado = false; }

	void Update ()
	{
		if (!empezado) { empezado = true; inicio = Time.time + delay; }
		if (Time.time < inicio) return;
		float dt = Mathf.Min (Time.deltaTime, Time.time - inicio);
		factor += sentido * (duration > 0f ? dt / duration : 1f);
		if (style == Style.Loop) {
			if (factor > 1f || factor < 0f) factor -= Mathf.Floor (factor);
		} else if (style == Style.PingPong) {
			if (factor > 1f) { factor = 2f - factor; sentido = -sentido; }
			else if (factor < 0f) { factor = -factor; sentido = -sentido; }
		} else if (sentido > 0f ? factor >= 1f : factor <= 0f) {
			factor = Mathf.Clamp01 (factor);
			Sample ();
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty (callWhenFinished))
				eventReceiver.SendMessage (callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			return;
		}
		Sample ();
	}

	void Sample ()
	{
		float f = Mathf.Clamp01 (factor);
		if (method == Method.EaseIn) f = 1f - Mathf.Cos (f * Mathf.PI * 0.5f);
		else if (method == Method.EaseOut) f = Mathf.Sin (f * Mathf.PI * 0.5f);
		else if (method == Method.EaseInOut) f = f - Mathf.Sin (f * Mathf.PI * 2f) / (Mathf.PI * 2f);
		OnUpdate (f);
	}

	protected abstract void OnUpdate (float f);

	/// <summary>Plays towards "to" (forward) or back towards "from".</summary>
	public void Play (bool forward)
	{
		sentido = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction, applied at once; the delay counts again.</summary>
	public void Reset ()
	{
		empezado = false;
		factor = sentido > 0f ? 0f : 1f;
		Sample ();
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate (float f)
	{
		UIWidget w = GetComponentInChildren<UIWidget> ();
		if (w != null) w.alpha = Mathf.Lerp (from, to, f);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate (float f) { transform.localPosition = Vector3.Lerp (from, to, f); }
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void OnUpdate (float f) { transform.localScale = Vector3.Lerp (from, to, f); }
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate (float f) { transform.localRotation = Quaternion.Euler (Vector3.Lerp (from, to, f)); }
}

/// <summary>Turns its object around its own axes.</summary>
public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3 (0f, 0.1f, 0f);
	void Update () { transform.Rotate (rotationsPerSecond * 360f * Time.deltaTime); }
}
