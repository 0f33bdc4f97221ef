/*
 * Drives a talking character that fires animator triggers and plays a voice clip from a 3D audio
 * source on the mouth object. A special starts in three ways: once after a delay at start, when
 * the camera looks almost straight at the trigger object after specialTimer seconds without
 * talking, and on a random timer while the animator is in idle or run. Each frame, Update runs the
 * random check before the talking and look checks. Start sets up the audio source and animator
 * that PlaySpecial uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HamsterTalk : MonoBehaviour
{
	[SerializeField]
	private bool StartsTalking;

	[SerializeField]
	private List<AudioClip> VoiceClips;

	[SerializeField]
	private List<string> Triggers;
	public bool RandomizeAudioClips = true;

	[SerializeField]
	private GameObject Mouth;

	[Range(0f, 30f), SerializeField]
	private float specialTimer;

	private Animator animator;

	[SerializeField]
	private Transform CameraPointer;

	[SerializeField]
	private Transform TriggerObject;

	[SerializeField]
	private float direction;

	private float dot;

	private float lastSpecialTime;

	private AudioSource source;

	private bool talking;

	private string triggerstring;

	private int currentClipCount;

	private bool firsttime;

	private string oldstring;
	public bool PlayRandomSpecials;

	[SerializeField]
	private float randomSpecialMinTime = 5f;

	[SerializeField]
	private float randomSpecialMaxTime = 15f;

	[SerializeField]
	private float StartsTalkingDelay = 1.5f;

	[SerializeField]
	private float VocalVolume = 0.4f;

	private float VocalGain = 10f;

	[SerializeField]
	private float VocalFalloffNear = 1f;

	[SerializeField]
	private float VocalFalloffFar = 2000f;

	[SerializeField]
	private float VoicePitch = 1f;

	[Range(0f, 0.1f), SerializeField]
	private float TriggerDistance = 1f;

	private float specialAnimDuration = 5f;

	private bool animPlaying_Special;

	private float lastSpecialTimestamp;

	private float currentRandowSpecialWaitTime;

	/// <summary>
	/// True only while the voice plays and the special window set by PlaySpecial has already been
	/// released.
	/// </summary>
	public bool IsBusy
	{
		get
		{
			return this.source != null && this.source.isPlaying && !this.animPlaying_Special;
		}
	}

	private IEnumerator Start()
	{
		this.SetupNextRandomSpecial();
		if (this.Mouth == null)
		{
			this.Mouth = base.gameObject;
		}
		AudioListener.volume = 1f;
		this.InitAudio(this.Mouth, this.VocalFalloffNear, this.VocalFalloffFar, this.VocalGain, this.VocalVolume);
		if (this.CameraPointer == null)
		{
			GameObject camGO = GameObject.Find("Camera");
			if (camGO != null)
			{
				this.CameraPointer = camGO.transform;
			}
		}
		if (this.CameraPointer == null)
		{
			this.CameraPointer = Camera.main.transform;
		}
		this.animator = base.GetComponent<Animator>();
		// Time.time is never negative, so this puts the last special at or before now. At
		// Time.time 2 it becomes -6, and the look check sees 8 seconds elapsed.
		this.lastSpecialTime = Time.time * -3f;
		if (this.StartsTalking)
		{
			yield return new WaitForSeconds(this.StartsTalkingDelay);
			this.PlaySpecial();
			this.firsttime = true;
		}
		yield break;
	}

	public void PlaySpecial()
	{
		this.animator.SetTrigger("Talking");
		this.oldstring = this.triggerstring;
		if (this.Triggers != null && this.Triggers.Count != 0)
		{
			for (int i = 0; i < this.Triggers.Count; i++)
			{
				string trigger = this.Triggers[i];
				// Takes the first non-empty trigger that differs from the previous one. The
				// shuffle afterward changes which trigger comes first on the next call.
				if (!string.IsNullOrEmpty(trigger) && trigger != this.oldstring)
				{
					this.triggerstring = trigger;
					break;
				}
			}
			this.Triggers.Shuffle<string>();
		}
		if (string.IsNullOrEmpty(this.triggerstring))
		{
			this.triggerstring = "wow";
		}
		this.animator.SetTrigger(this.triggerstring);
		if (this.VoiceClips != null && this.VoiceClips.Count > 0)
		{
			if (this.RandomizeAudioClips)
			{
				this.VoiceClips.Shuffle<AudioClip>();
			}
			// The index wraps, so with 3 clips it goes 0, 1, 2, 0. When clips are reshuffled on
			// each call, it steps through a new order every time.
			AudioClip audioClip = this.VoiceClips[this.currentClipCount];
			this.currentClipCount++;
			if (this.currentClipCount == this.VoiceClips.Count)
			{
				this.currentClipCount = 0;
			}
			this.source = this.Mouth.GetComponent<AudioSource>();
			// A clip that is already playing is not interrupted. A null clip returns before the
			// special flag is set.
			if (!this.source.isPlaying && this.VoiceClips.Count > 0)
			{
				if (this.source.clip != audioClip)
				{
					this.source.clip = audioClip;
				}
				if (this.source.clip == null)
				{
					return;
				}
				this.source.Play();
				this.talking = true;
			}
		}
		else
		{
			this.talking = false;
		}
		this.animPlaying_Special = true;
		// After specialAnimDuration seconds (5), ReleaseSpecialAnim clears the flag that IsBusy
		// checks.
		base.Invoke("ReleaseSpecialAnim", this.specialAnimDuration);
	}

	private void ReleaseSpecialAnim()
	{
		this.animPlaying_Special = false;
	}

	private void InitAudio(GameObject mouth, float near, float far, float gain, float volume)
	{
		AudioSource audioSource = mouth.AddComponent<AudioSource>();
		audioSource.rolloffMode = AudioRolloffMode.Linear;
		audioSource.maxDistance = far;
		audioSource.minDistance = near;
		audioSource.spatialBlend = 1f;
		audioSource.dopplerLevel = 0f;
		audioSource.volume = volume;
		audioSource.pitch = this.VoicePitch;
	}

	private void Update()
	{
		this.UpdateRandomSpecial();
		this.UpdateIsTalking();
	}

	private void UpdateIsTalking()
	{
		// StopTalking fires on every frame the source is silent, not just once.
		if (this.source != null && !this.source.isPlaying && this.animator != null)
		{
			this.talking = false;
			this.animator.SetTrigger("StopTalking");
		}
		if (this.talking)
		{
			// Talking frames push the last special forward, so the look special below fires only
			// once specialTimer seconds have passed without talking.
			this.lastSpecialTime = Time.time;
		}
		if (this.TriggerObject != null && this.CameraPointer != null)
		{
			Vector3 toTrigger = (this.TriggerObject.position - this.CameraPointer.position).normalized;
			this.direction = Mathf.Abs(Vector3.Dot(toTrigger, this.CameraPointer.right));
			this.dot = Vector3.Dot(toTrigger, this.CameraPointer.forward);
			// 1 - dot is small when the camera faces the trigger. With TriggerDistance 0.05 the
			// dot must exceed 0.95, which is about 18 degrees off forward.
			if (1f - this.dot < this.TriggerDistance && Time.time - this.lastSpecialTime > this.specialTimer)
			{
				this.PlaySpecial();
				this.lastSpecialTime = Time.time;
			}
		}
	}

	private void UpdateRandomSpecial()
	{
		if (!this.PlayRandomSpecials || this.CheckIsBusy())
		{
			return;
		}
		// Unscaled real time is used, and it keeps counting while the animator is busy, so an
		// overdue special fires as soon as the animator is back in idle or run.
		if (Time.realtimeSinceStartup - this.lastSpecialTimestamp > this.currentRandowSpecialWaitTime)
		{
			this.SetupNextRandomSpecial();
			this.PlaySpecial();
		}
	}

	private bool CheckIsBusy()
	{
		return this.animator != null && !(this.animator.GetCurrentAnimatorStateInfo(0).IsName("idle") || this.animator.GetCurrentAnimatorStateInfo(0).IsName("run"));
	}

	private void SetupNextRandomSpecial()
	{
		// Picks the next wait, by default between 5 and 15 seconds, counted from now.
		this.currentRandowSpecialWaitTime = UnityEngine.Random.Range(this.randomSpecialMinTime, this.randomSpecialMaxTime);
		this.lastSpecialTimestamp = Time.realtimeSinceStartup;
	}
}
