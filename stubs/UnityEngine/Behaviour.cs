// Stand-in for UnityEngine.Behaviour and MonoBehaviour (Unity engine, not available here): enabled state,
// Invoke timers and coroutines, run by the frame loop (Host).
using System;
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool enabledValue = true;
		internal bool awoken, started, engineEnabled;

		internal override void ResetEngineState(GameObject go)
		{
			base.ResetEngineState(go);
			awoken = started = engineEnabled = false;
		}

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (gameObject != null) Host.Refresh(gameObject);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvoke(this, methodName); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
		public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }
	}
}
