// Stand-in for Unity's engine (UnityEngine): ParticleSystem (emits nothing).
using System;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play() { playing = true; }
	}
}
