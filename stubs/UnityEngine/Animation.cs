// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and WrapMode (Unity engine, not
// available here): no curves are evaluated; a playing state's time advances each frame by deltaTime,
// a Once (or Default) state stops and rewinds at the clip's end, Loop, PingPong and ClampForever keep playing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default, Once, ClampForever }

	public sealed class AnimationClip : Object
	{
		/// <summary>Seconds. Settable here: the stand-in has no curves to measure it from.</summary>
		public float length { get; set; }
	}

	public sealed class AnimationState
	{
		internal string name;
		internal AnimationClip clip;
		public bool enabled { get; set; }
		public float time { get; set; }
		public float weight { get; set; }
		public WrapMode wrapMode { get; set; }
		float length { get { return clip.length; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public sealed class Animation : Behaviour
	{
		List<AnimationState> engineStates = new List<AnimationState>();

		public AnimationClip clip { get; set; }

		public AnimationState this[string name] { get { return engineStates.Find(s => s.name == name); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			engineStates.RemoveAll(s => s.name == newName);
			engineStates.Add(new AnimationState { name = newName, clip = clip });
		}

		public bool IsPlaying(string name)
		{
			var s = this[name];
			return s != null && s.enabled;
		}

		public bool Play(string name)
		{
			var state = this[name];
			if (state == null)
			{
				Debug.LogError("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (var s in engineStates)
				if (s != state) { s.enabled = false; s.time = 0f; }
			state.enabled = true;
			return true;
		}

		public void Stop(string name)
		{
			var s = this[name];
			if (s != null) { s.enabled = false; s.time = 0f; }
		}

		/// <summary>Poses the object at the states' current times: nothing to pose without curves.</summary>
		public void Sample() { }

		void Update()
		{
			foreach (var s in engineStates)
			{
				if (!s.enabled) continue;
				s.time += Time.deltaTime;
				if ((s.wrapMode == WrapMode.Once || s.wrapMode == WrapMode.Default) && s.normalizedTime >= 1f)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}

		internal override void ResetEngineState(GameObject go)
		{
			base.ResetEngineState(go);
			var old = engineStates;
			engineStates = new List<AnimationState>();
			foreach (var s in old)
				engineStates.Add(new AnimationState { name = s.name, clip = s.clip, enabled = s.enabled, time = s.time, weight = s.weight, wrapMode = s.wrapMode });
		}
	}
}
