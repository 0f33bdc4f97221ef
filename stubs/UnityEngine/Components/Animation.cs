// Stand-in for Unity's engine (UnityEngine): legacy Animation, its states and clips.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4 }

	public sealed class AnimationClip : Object
	{
		public AnimationClip() { }

		public float length { get; internal set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class AnimationState
	{
		internal bool playing;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			wrapMode = clip.wrapMode;
		}

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float time { get; set; }
		public float length { get { return clip.length; } }
	}

	// Playing states advance with time; Once/Default states stop (and rewind) at their end.
	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;

		List<AnimationState> states = new List<AnimationState>();

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

		public bool isPlaying { get { return states.Exists(s => s.playing); } }

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(newName, clip));
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null) return false;
			// With no layers here, every other state stops and rewinds, while Unity's default Play
			// stops only the states on the same layer.
			foreach (AnimationState s in states)
				if (s != state) { s.playing = false; s.time = 0f; }
			state.playing = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states) { s.playing = false; s.time = 0f; }
		}

		public void Rewind()
		{
			foreach (AnimationState s in states) s.time = 0f;
		}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		void OnEnable()
		{
			if (playAutomatically) Play();
		}

		void Update()
		{
			foreach (AnimationState s in states)
			{
				if (!s.playing) continue;
				s.time += Time.deltaTime * s.speed;
				bool once = s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once;
				if (once && (s.time >= s.length || s.time < 0f)) { s.playing = false; s.time = 0f; }
			}
		}
	}
}
