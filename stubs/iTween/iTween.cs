// Stand-in for iTween (iTween plug-in, not available here): MoveTo moves a GameObject in a straight line to
// "position" at "speed" units a second (no easing), in local space with "islocal", facing its
// way with "orienttopath", then sends "oncomplete" to "oncompletetarget" (the moved object by default). The
// move is run by this component on the moved object; a new MoveTo there replaces the running one. Pause and
// Resume hold and release every move. PathLength adds up the distances from point to point.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 from, to;
	float duration, elapsed;
	bool isLocal, orientToPath, running;
	string onComplete;
	GameObject onCompleteTarget;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		var tween = target.GetComponent<iTween>() ?? target.AddComponent<iTween>();
		tween.isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		tween.orientToPath = args.ContainsKey("orienttopath") && (bool)args["orienttopath"];
		tween.from = tween.isLocal ? target.transform.localPosition : target.transform.position;
		tween.to = (Vector3)args["position"];
		tween.duration = Vector3.Distance(tween.from, tween.to) / (float)args["speed"];
		tween.onComplete = args["oncomplete"] as string;
		tween.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
		tween.elapsed = 0f;
		tween.running = true;
		tween.enabled = true;
	}

	public static void Pause() { foreach (var t in FindObjectsOfType<iTween>()) t.enabled = false; }
	public static void Resume() { foreach (var t in FindObjectsOfType<iTween>()) t.enabled = true; }

	/// <summary>Sum of the distances from each point to the next.</summary>
	public static float PathLength(Transform[] path)
	{
		float length = 0f;
		for (int i = 1; i < path.Length; i++)
			length += Vector3.Distance(path[i - 1].position, path[i].position);
		return length;
	}

	void Update()
	{
		if (!running) return;
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		Vector3 before = transform.position;
		if (isLocal) transform.localPosition = Vector3.Lerp(from, to, t);
		else transform.position = Vector3.Lerp(from, to, t);
		if (orientToPath && transform.position != before) transform.rotation = Quaternion.LookRotation(transform.position - before);
		if (t < 1f) return;
		running = false;
		if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null)
			onCompleteTarget.SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
	}
}
