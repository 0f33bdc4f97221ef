using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class organises all audio.
/// 
/// Imagine T-rex has one ear. By one ear I mean I only have one audiofeed. We pretend that this ear is stereo, so we can have footsteps in 2D
/// Then the trex has a mouth where all sounds come out of. We can control which sound it makes by having a random list that might include
/// "RRROOOOOOAARRR" OR "RRAAAARRRRR!!!! RRARRRRR RRRR RR R!!" OR "ROOOAARRRRR"
/// and this can come from in front of the player, or to the one side in 3D
/// </summary>
public class AudioBehavior : MonoBehaviour
{
    /// <summary>
    /// Only ever set to false in Start and never read, so it has no effect on any source.
    /// </summary>
    private bool SpatialSounds;

    [Header(" ")]
    [Header("Settings for Footstep sounds")]
    public bool FootstepsAvailable;
    public bool createParticles;
    public GameObject ParticleSample;
    private ParticleSystem PS;
    [SerializeField]
    GameObject frontLeftFoot;
    [SerializeField]
    GameObject frontRightFoot;
    [SerializeField]
    GameObject rearLeftFoot;
    [SerializeField]
    GameObject rearRightFoot;
    /// <summary>
    /// The footstep, vocal and beat gains are passed into InitAudio but never applied to the
    /// AudioSource.
    /// </summary>
    float FootstepGain = 10;
    /// <summary>
    /// Must be negative, because a foot has to move backwards by more than this amount in one frame
    /// before its next forward move can count as a step. For example, at -0.1 a backward move of
    /// 0.05 in one frame does not arm the foot.
    /// </summary>
    [SerializeField]
    float resetDistance = -0.1f; //low velocities might not cause the direction of the foot to change sign, so this resets everything if the change is too small to notice
    [SerializeField]
    float FootstepFalloffNear = 1.0f;
    [SerializeField]
    float FootstepFalloffFar = 1000.0f;
    [SerializeField]
    float FootstepVolume = 0.5f;
    /// <summary>
    /// This is the minimum number of seconds between two sounds from the same foot. Each foot keeps
    /// its own timer, so different feet can still sound together.
    /// </summary>
    [SerializeField]
    float FootstepTimeOut = 0.5f;
    [SerializeField]
    List<AudioClip> footsteps;

    [Header("Settings for Vocal sounds")]
    [Header(" ")]
    public bool VocalSoundsAvailable;
    [SerializeField]
    float VocalVolume = 0.4f;
    float VocalGain = 10;
    [SerializeField]
    float VocalFalloffNear = 1.0f;
    [SerializeField]
    float VocalFalloffFar = 2000.0f;
    [SerializeField]
    List<AudioClip> randoms;
    [SerializeField]
    List<AudioClip> Roars;
    [SerializeField]
    List<AudioClip> Specials;
    [SerializeField]
    GameObject Mouth;

    [Header("Settings for Heartbeat sounds")]
    [Header(" ")]
    public bool BodySoundsAvailable;
    [SerializeField]
    GameObject BodyCentre;
    [SerializeField]
    float BreathingVolume = 0.4f;
    float BeatGain = 5;
    [SerializeField]
    float BeatFalloffNear = 1.0f;
    [SerializeField]
    float BeatFalloffFar = 100.0f; //The heartbeat can sound like it is coming from a point. This point is roughly in the middle of trex
    [SerializeField]
    AudioClip Heartbeat;
    [SerializeField]
    AudioClip BreathingLoop;
    [SerializeField]
    AudioClip Stomp;
    [SerializeField]
    float StompImpactVolume = 1f;
    GameObject StompRef;

    float specialTimer;
    float oldPos1; float pos1;
    float oldPos2; float pos2;
    float oldPos3; float pos3;
    float oldPos4; float pos4;
    bool stepArmed1; bool stepArmed2; bool stepArmed3; bool stepArmed4;
    float deltaX1;
    float deltaX2;
    float deltaX3;
    float deltaX4;
    float prevTime;
    /// <summary>
    /// One timer per foot, in the same order as the armed flags: front right, front left, rear
    /// left, rear right.
    /// </summary>
    float nextFootStepSound; //We hear the footstep and vocal sounds based on our own settings for our character. T-rex has fast footsteps so the sound is throttled, because you cannot hear a sound it two are played in succession
    float nextFootStepSound2;
    float nextFootStepSound3;
    float nextFootStepSound4;
    GameObject specialRef;
    /// <summary>
    /// All audio sources are added here, so Footstep, Roar, Special and Impact expect Start to have
    /// run for the matching feature flag.
    /// </summary>
    private void Start()
    {
        if(ParticleSample != null)
            PS = ParticleSample.GetComponent<ParticleSystem>();
        SpatialSounds = false;
        // With no mouth or body object assigned, sources go on this object.
        if (Mouth == null)
            Mouth = this.gameObject;
        if (BodyCentre == null)
            BodyCentre = this.gameObject;
        // This sets the global listener volume, which affects every sound in the scene and not
        // just this creature.
        AudioListener.volume = 1;
        stepArmed2 = false;
        stepArmed2 = false;
        stepArmed2 = false;
        stepArmed2 = false;
        // Starting the timers at the current time means no foot can sound until FootstepTimeOut
        // has passed.
        nextFootStepSound = Time.time;
        nextFootStepSound2 = Time.time;
        nextFootStepSound3 = Time.time;
        nextFootStepSound4 = Time.time;
        if (FootstepsAvailable)
        {
            if (frontLeftFoot != null)
                InitAudio(frontLeftFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);//Set up the audio source for the front of the left foot
            if (frontRightFoot != null)
                InitAudio(frontRightFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);
            if (rearLeftFoot != null)
                InitAudio(rearLeftFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);
            if (rearRightFoot != null)
                InitAudio(rearRightFoot, FootstepFalloffNear, FootstepFalloffFar, FootstepGain, FootstepVolume);
        }
        if (VocalSoundsAvailable)
        {
            InitAudio(Mouth, VocalFalloffNear, VocalFalloffFar, VocalGain, VocalVolume); //Each source has properties that are configurable for each character
            // A separate child source lets specials play over a roar or random call without
            // stopping it, since those calls reuse the mouth source's clip.
            specialRef = new GameObject("specialRef");//A reference object at the mouth is used for the special sounds
            specialRef.transform.parent = Mouth.transform;
            specialRef.transform.position = Mouth.transform.position;
            InitAudio(specialRef, VocalFalloffNear, VocalFalloffFar, VocalGain, VocalVolume);
        }
        if (BodySoundsAvailable)
        {
            if (Heartbeat != null)
            {
                // The heartbeat's far falloff is half of BeatFalloffFar, so with 100 it fades to
                // silence at 50 units.
                AudioSource a = InitAudio(BodyCentre, BeatFalloffNear, BeatFalloffFar*.5f, BeatGain,0.8f);
                a.clip = Heartbeat;
                a.loop = true;
                a.Play();
            }
            if (Stomp != null) //The Stomp sound is one shot only, hence the reference object
            {
                StompRef = new GameObject("StompRef");
                StompRef.transform.parent = this.transform;
                StompRef.transform.position = this.transform.position;
                // The stomp uses twice the beat falloff distances, so with the defaults it carries
                // from 2 to 200 units.
                InitAudio(StompRef, BeatFalloffNear * 2, BeatFalloffFar * 2, BeatGain, StompImpactVolume);
            }
            if (BreathingLoop != null)
            {
                GameObject g = new GameObject("BreathingRef");
                g.transform.parent = Mouth.transform;
                g.transform.position = Mouth.transform.position;
                InitAudio(g, BeatFalloffNear, BeatFalloffFar, BeatGain, BreathingVolume);
                AudioSource a = g.GetComponent<AudioSource>();
                a.clip = BreathingLoop;
                a.loop = true;
                a.Play();
            }
        }
    }
    /// <summary>
    /// Every source is fully 3D with linear falloff between near and far, and doppler is turned off
    /// so that fast limbs do not bend the pitch. Each call adds a new AudioSource, so calling it
    /// twice on one object leaves a second source that GetComponent will not pick; it returns the
    /// source it added.
    /// </summary>
    AudioSource InitAudio(GameObject source,float near,float far,float gain,float volume)
    {
        AudioSource a = source.AddComponent<AudioSource>();
        a.rolloffMode = AudioRolloffMode.Linear;
        a.maxDistance = far;
        a.minDistance = near;
        a.spatialBlend = 1f;
        a.dopplerLevel = 0;
        a.volume = volume;
        return a;
    }   


    // Update is called once per frame
    void Update()
    {
        if (FootstepsAvailable)
        {
            //WE WANT TO PLAY FOOTSTEPS
            if (frontRightFoot != null)
            {
                // The foot's x position is measured in the body's local space, so moving the whole
                // body does not count as a step. A step fires on the first frame of forward motion
                // after the foot has been armed by a backward move.
                oldPos1 = pos1;
                // This needs BodyCentre, which is only assigned in Start.
                pos1 = BodyCentre.transform.InverseTransformPoint(frontRightFoot.transform.position).x;
                deltaX1 = pos1 - oldPos1;
                if (deltaX1 < resetDistance) //Move backwards before thinking about playing a footstep should not cause footsteps but we could also have a delay
                    stepArmed1 = true;
                if (stepArmed1 && deltaX1 > 0 && (Time.time - nextFootStepSound > this.FootstepTimeOut))
                {
                    stepArmed1 = false;
                    Footstep(frontRightFoot);
                    nextFootStepSound = Time.time;
                }
            }
            if (frontLeftFoot != null)
            {
                oldPos2 = pos2;
                pos2 = BodyCentre.transform.InverseTransformPoint(frontLeftFoot.transform.position).x;
                deltaX2 = pos2 - oldPos2;
                if (deltaX2 < resetDistance) //Move backwards before thinking about playing a footstep should not cause footsteps but we could also have a delay
                    stepArmed2 = true;
                if (stepArmed2 && deltaX2 > 0 && (Time.time - nextFootStepSound2 > this.FootstepTimeOut))
                {
                    stepArmed2 = false;
                    Footstep(frontLeftFoot);
                    nextFootStepSound2 = Time.time;
                }
            }
            if (rearLeftFoot != null)
            {
                oldPos3 = pos3;
                pos3 = BodyCentre.transform.InverseTransformPoint(rearLeftFoot.transform.position).x;
                deltaX3 = pos3 - oldPos3;
                if (deltaX3 < resetDistance) //Move backwards before thinking about playing a footstep should not cause footsteps but we could also have a delay
                    stepArmed3 = true;
                if (stepArmed3 && deltaX3 > 0 && (Time.time - nextFootStepSound3 > this.FootstepTimeOut))
                {
                    stepArmed3 = false;
                    Footstep(rearLeftFoot);
                    nextFootStepSound3 = Time.time;
                }
            }
            if (rearRightFoot != null)
            {
                oldPos4 = pos4;
                pos4 = BodyCentre.transform.InverseTransformPoint(rearRightFoot.transform.position).x;
                deltaX4 = pos4 - oldPos4;
                if (deltaX4 < resetDistance) //Move backwards before thinking about playing a footstep should not cause footsteps but we could also have a delay
                    stepArmed4 = true;
                if (stepArmed4 && deltaX4 > 0 && (Time.time - nextFootStepSound4 > this.FootstepTimeOut))
                {
                    stepArmed4 = false;
                    Footstep(rearRightFoot);
                    nextFootStepSound4 = Time.time;
                }
            }
        }
    }


    void Footstep(GameObject foot)
    {
        // The particle path requires ParticleSample to have a ParticleSystem and the foot to have
        // at least one child. The child marks where the dust appears.
        if (createParticles)
        {
            Transform t = foot.transform.GetChild(0);
            ParticleSample.transform.position = t.position;
            PS.Play();
        }
        if (footsteps.Count != 0)
        {
            // This needs the source added by InitAudio. That only exists when FootstepsAvailable
            // was true in Start.
            AudioSource a = foot.GetComponent<AudioSource>();
            AudioClip c = footsteps[Random.Range(0, footsteps.Count)];
            if (c == null)
                return;
            a.PlayOneShot(c, FootstepVolume);
        }
    }
    void Roar() //Call this from a script which keeps track of whether a game action has taken place so a roar is in context
    {
        if (VocalSoundsAvailable)
        {
            if (Roars.Count != 0)
            {
                AudioClip c = Roars[Random.Range(0, Roars.Count)];

                if (Roars.Count > 0)
                {
                    AudioSource a = Mouth.GetComponent<AudioSource>();
                    // If the same clip comes up again, one more random pick is made. With a single
                    // clip, or an unlucky second draw, the clip can still repeat.
                    if (a.clip != c)
                        a.clip = c;
                    else
                        a.clip = Roars[Random.Range(0, Roars.Count)]; //We don't want roars to repeat if possible
                    if (a.clip == null)
                        return;
                    // Play restarts the mouth source, which cuts off any roar or random call
                    // already playing.
                    a.Play();
                }
            }
        }
    }
    void Special()
    {
        if (VocalSoundsAvailable)
        {

            if (Specials.Count > 0)
            {
                AudioClip c = Specials[Random.Range(0, Specials.Count)];
                AudioSource a = specialRef.GetComponent<AudioSource>();
                if (a.clip != c)
                    a.clip = c;
                else
                    a.clip = Specials[Random.Range(0, Specials.Count)];
                if (a.clip == null)
                    return;
                // PlayOneShot lets several specials overlap on the one source.
                a.PlayOneShot(a.clip, VocalVolume);
            }
        }
    }
    void RandomSound()
    {
        if (VocalSoundsAvailable)
        {
            if (randoms == null)
                return;
            if (randoms.Count == 0)
                return;
            AudioClip R = randoms[Random.Range(0, randoms.Count)];
            if (randoms.Count > 0)
            {
                AudioSource mouth = Mouth.GetComponent<AudioSource>();
    
                AudioClip c = R;
                if (mouth.clip != c)
                    mouth.clip = c;
                else
                    mouth.clip = randoms[Random.Range(0, randoms.Count)];
                if (mouth.clip == null)
                    return;
                mouth.Play();
            }
        }
        
    }
    /// <summary>
    /// This always spawns particles at the front left foot's first child. StompRef only exists
    /// when a Stomp clip was set at Start; without one no stomp sound plays.
    /// </summary>
    void Impact()
    {
        if (BodySoundsAvailable)
        {
            if (createParticles)
            {
                Transform t = frontLeftFoot.transform.GetChild(0);
                ParticleSample.transform.position = t.position;
                PS.Play();
            }
            if (StompRef == null)
                return;
            AudioSource s = StompRef.GetComponent<AudioSource>();
            s.clip = Stomp;
            if (s.clip == null)
                return;
            s.Play();
        }
    }
}
