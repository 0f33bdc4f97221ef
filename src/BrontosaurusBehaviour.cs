using System;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class BrontosaurusBehaviour : MonoBehaviour {

    /// <summary>
    /// chance to roar instead of random crash
    /// </summary>
    [SerializeField, Range(0, 1)] private float roarChance;

    /// <summary>
    /// audioclips of crashes
    /// </summary>
    [SerializeField] private List<AudioClip> shortSoundClips;
    /// <summary>
    /// audiolips of roars
    /// </summary>
    [SerializeField] private List<AudioClip> soundClips;

    /// <summary>
    /// mouth source
    /// </summary>
    [SerializeField] private AudioSource mouthAudioSource;

    /// <summary>
    /// particles for front feet
    /// </summary>
    [SerializeField] private ParticleSystem[] frontFeetParticles;

    /// <summary>
    /// stomp audio clip when hitting the ground
    /// </summary>
    [SerializeField] private AudioClip stompAudioClip;


    /// <summary>
    /// footsteps front left
    /// </summary>
    [SerializeField] private FootTrigger frontLeftFootTrigger;
    /// <summary>
    /// footsteps front right
    /// </summary>
    [SerializeField] private FootTrigger frontRightFootTrigger;
    /// <summary>
    /// footsteps rear left
    /// </summary>
    [SerializeField] private FootTrigger rearLeftFootTrigger;
    /// <summary>
    /// footsteps rear right
    /// </summary>
    [SerializeField] private FootTrigger rearRightFootTrigger;

    /// <summary>
    /// helper for timer
    /// </summary>
    private float specialTimer;

    /// <summary>
    /// animator on self
    /// </summary>
    private Animator animator;

    // Use this for initialization
    void Start() {
        this.animator = this.GetComponent<Animator>();
    }


    /// <summary>
    /// select random sound from soundclips array
    /// </summary>
    private void MakeSound() {
        // Plays only when the roll falls below roarChance, otherwise nothing plays; with
        // roarChance 0.3 about three calls in ten make a roar.
        if (UnityEngine.Random.value < this.roarChance) {
            // Integer Random.Range excludes its max, so the index runs 0 to Count-1; an empty list
            // throws here.
            this.mouthAudioSource.clip = this.soundClips[UnityEngine.Random.Range(0, this.soundClips.Count)];
            this.mouthAudioSource.Play();
        }
    }

    /// <summary>
    /// select random sound from short soundclips array
    /// </summary>
    private void MakeShortSound() {
        // Crashes use the same roarChance roll as roars.
        if (UnityEngine.Random.value < this.roarChance) {
            this.mouthAudioSource.clip = this.shortSoundClips[UnityEngine.Random.Range(0, this.shortSoundClips.Count)];
            this.mouthAudioSource.Play();
        }
    }

    /// <summary>
    /// called when foot stomps on ground
    /// </summary>
    private void DoStomp() {
        // Stomps share the mouth source, so this replaces and cuts off any roar or crash still
        // playing.
        this.mouthAudioSource.clip = this.stompAudioClip;
        this.mouthAudioSource.Play();

        // Every front foot's particles play on each stomp, whichever foot landed.
        foreach (var ps in this.frontFeetParticles) {
            ps.Play();
        }
    }

    /// <summary>
    /// foot left front
    /// </summary>
    private void TriggerFrontLeftFoot() {
        this.frontLeftFootTrigger.Trigger();
    }
    /// <summary>
    /// foot right front
    /// </summary>
    private void TriggerFrontRightFoot() {
        this.frontRightFootTrigger.Trigger();
    }
    /// <summary>
    /// foot rear left
    /// </summary>
    private void TriggerRearLeftFoot() {
        this.rearLeftFootTrigger.Trigger();
    }
    /// <summary>
    /// foot rear right
    /// </summary>
    private void TriggerRearRightFoot() {
        this.rearRightFootTrigger.Trigger();
    }

}
