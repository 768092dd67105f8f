// Stand-in for UnityEngine's Animator, AnimatorStateInfo and AvatarIKGoal (Unity engine, not available here):
// there is no controller or avatar; it keeps the parameters, speed, and the IK goals and weights as they are set
// during OnAnimatorIK (set anywhere else, Unity ignores them, and so does this), and the current state is the one
// the host's part names with Play. No transitions run, so a trigger stays set and IsInTransition is false.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot, RightFoot }

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public bool IsName(string name) { return stateName != null && (name == stateName || name == "Base Layer." + stateName); }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, float> engineFloats = new Dictionary<string, float>();
		Dictionary<string, bool> engineBools = new Dictionary<string, bool>();
		Vector3[] ikPositions = new Vector3[2];
		float[] ikPositionWeights = new float[2], ikRotationWeights = new float[2];
		string state;
		internal bool inIKPass;

		public float speed { get; set; } = 1f;
		public float leftFeetBottomHeight { get { return 0f; } }
		public float rightFeetBottomHeight { get { return 0f; } }

		public float GetFloat(string name) { float v; return engineFloats.TryGetValue(name, out v) ? v : 0f; }
		public void SetFloat(string name, float value) { engineFloats[name] = value; }
		/// <summary>Moves the value toward the target, covering about 63% of the gap every dampTime seconds.</summary>
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(name);
			float k = dampTime > 0f ? 1f - (float)Math.Exp(-deltaTime / dampTime) : 1f;
			engineFloats[name] = current + (value - current) * k;
		}
		public bool GetBool(string name) { bool v; return engineBools.TryGetValue(name, out v) && v; }
		public void SetBool(string name, bool value) { engineBools[name] = value; }
		public void SetTrigger(string name) { engineBools[name] = true; }

		/// <summary>Enters the named state (the host's part stands in for the controller).</summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { state = stateName; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { stateName = state }; }
		public bool IsInTransition(int layerIndex) { return false; }

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { if (inIKPass) ikPositions[(int)goal] = goalPosition; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { if (inIKPass) ikPositionWeights[(int)goal] = value; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { if (inIKPass) ikRotationWeights[(int)goal] = value; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { return ikPositions[(int)goal]; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { return ikPositionWeights[(int)goal]; }
		public float GetIKRotationWeight(AvatarIKGoal goal) { return ikRotationWeights[(int)goal]; }

		internal override void ResetEngineState(GameObject go)
		{
			base.ResetEngineState(go);
			engineFloats = new Dictionary<string, float>(engineFloats);
			engineBools = new Dictionary<string, bool>(engineBools);
		}
	}
}
