// Stand-in for iTween (a tweening plug-in): MoveTo really moves the object over its time (scaled, or
// unscaled with ignoretimescale) and then sends its oncomplete message; Stop ends the object's tweens.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 from, to;
	float duration, elapsed;
	bool local, ignoreTimeScale;
	string onComplete;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, new Hashtable { { "position", position }, { "time", time } });
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		var tween = target.AddComponent<iTween>();
		tween.local = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.ignoreTimeScale = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
		tween.to = (Vector3)args["position"];
		tween.from = tween.local ? target.transform.localPosition : target.transform.position;
		tween.duration = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween.onComplete = args.ContainsKey("oncomplete") ? (string)args["oncomplete"] : null;
	}

	public static void Stop(GameObject target)
	{
		foreach (var tween in target.GetComponents<iTween>()) { tween.enabled = false; Destroy(tween); }
	}

	/// <summary>One easing step of a value towards its target.</summary>
	public static float FloatUpdate(float currentValue, float targetValue, float speed)
	{
		return currentValue + (targetValue - currentValue) * Mathf.Clamp01(speed * Time.deltaTime);
	}

	void Update()
	{
		elapsed += ignoreTimeScale ? Engine.FrameTime : Time.deltaTime;
		float t = duration <= 0 ? 1f : Mathf.Clamp01(elapsed / duration);
		Vector3 p = Vector3.Lerp(from, to, t);
		if (local) transform.localPosition = p; else transform.position = p;
		if (t < 1f) return;
		enabled = false;
		Destroy(this);
		if (onComplete != null) gameObject.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}
}
