// Stand-in for Unity's engine (UnityEngine): Animator parameters and current states.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string stateName;

		public bool IsName(string name) { return stateName == name; }
	}

	// No state machine: a layer stays in "idle" until Play names another state.
	public class Animator : Behaviour
	{
		public float speed = 1f;

		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<int, string> layerStates = new Dictionary<int, string>();

		public void SetFloat(string name, float value) { floats[name] = value; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		/// <summary>
		/// The trigger stays set until SetBool clears it, unlike Unity, where the transition that
		/// uses a trigger resets it.
		/// </summary>
		public void SetTrigger(string name) { bools[name] = true; }

		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }

		public void Play(string stateName, int layer = -1) { layerStates[layer < 0 ? 0 : layer] = stateName; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string state;
			return new AnimatorStateInfo { stateName = layerStates.TryGetValue(layerIndex, out state) ? state : "idle" };
		}
	}
}
