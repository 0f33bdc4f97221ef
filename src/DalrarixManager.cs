/*
 * Shows a series of video clips on a child screen placed between the viewer rig and a target,
 * follows each clip with a voice clip, and shows fading world-space captions. Start loads the Dino
 * asset for the active scene, sets up audio and the media player, and schedules the first clip
 * after 4 seconds. Update starts later clips when the viewer, far enough from the target, looks
 * toward it after a quiet break. StartVideo loads a clip, and StartPlaying waits for the player
 * callbacks before revealing the screen with a shader fade. Update ends each clip at a precomputed
 * time, then plays its audio and places captions, while the transition callbacks set a flag that
 * halts all of this.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DalrarixManager : MonoBehaviour, ITransitionEventListener
{
    // Dino and its info
    private Dino CurrentDino;

    // Mediaplayer
    private MediaPlayerCtrl mediacontrol;

    // Lists for aufio and viedio
    private string[] videolist;
    private string [] videolistRandom;
    private AudioClip[] Audiolist;

    private AudioClip[] AudiolistRandom;

    // Current video    
    private string CurrentVideo;

    // Boolean: video is playing
    private bool IsPlaying = false;

    // Screen and renderer
    private Transform videoScreen;
    private Renderer ScreenRenderer;

    /// <summary>
    /// When true, the object is moved onto the rig-to-target line at start and again before each
    /// clip is shown.
    /// </summary>
    [SerializeField] private Boolean DalrarixMovable = true;
    public float BreakPeriod = 5f;
    /// <summary>
    /// Compared in Update as 1 - dot(toTarget, rig.forward) &lt; 2 * TriggerDistance; the default
    /// 0.1 needs a dot above 0.8.
    /// </summary>
    [SerializeField][Range (0.004f, 0.2f)] private float TriggerDistance = 0.1f;

    private Material mat;

    // Text settings
    public float textDistance = 15f;
    public float textHeight = 15f;
    public float textHeightName = 3f;
    private float f01;

    [SerializeField][Range (0.004f, 0.04f)] private float namescale = 0.017f;
    private float currenttime;
    private float currenttime2;

    // Interruption
    private int InterruptionCount = 0;
    /// <summary>
    /// Length value of the current clip from VideoLengths; divided by 15 it gives the clip's run
    /// time in seconds.
    /// </summary>
    private float videoL = 3f;
    /// <summary>
    /// Seconds of silence gathered since the last clip ended; Update compares it with BreakPeriod.
    /// </summary>
    private float waittime;

    // audio containers
    private AudioSource source;

    // Target
    public Transform dinoTarget;
    private Transform rig;

    // Distance
    [Range (0.1f, 0.9f)][SerializeField] private float Freekdistance = 0.5f;
    private float yHeight;

    /// <summary>
    /// Last random indices, kept so the next pick can redraw instead of repeating.
    /// </summary>
    private int previousVideo;
    private int previousAudio;

    private string name;
    private string age;
    private string location;
    private string family;

    [SerializeField][Range (3, 230)]
    private float DalrarixScale;

    private Transform TextObject;
    private Transform titel;
    private Transform ondertitel;
    private TextMesh myText;
    private TextMesh myText2;
    [SerializeField][Range (0.01f, 0.8f)] private float textDistanceName;
    [Range (0.01f, 0.3f)][SerializeField] private float myScale;

    private float fadeProgression = 1;

    public Material overrideMaterial;
    private float endtime;
    public Boolean EnableInEditor;

    private CanvasScaler CS;

    private GameObject WorldText;
    private bool isInterupted;

    /// <summary>
    /// Maps a video file name to its boxed int length value, which StartVideo casts back to int.
    /// </summary>
    private Hashtable VideoLengths;

    /// <summary>
    /// Seconds StartPlaying waits for a ready callback before giving up on showing the screen.
    /// </summary>
    private float maxWaitTime = 2f;
    private float fadeFloat;
    private bool isVideoReady;
    private float waitingForVideo;
    private bool waitedTooLong;
    /// <summary>
    /// Kept so a new caption can kill the previous caption's fade-out before it hides the text.
    /// </summary>
    private Tweener textFadeOut, textFadeOut2;

    // Use this for initialization
    private void Start() {
        GameObject dinoTextObject = GameObject.Find ("DinoText");
        if (dinoTextObject != null) dinoTextObject.SetActive (false);

        // The rig is the "EyeOffsetZ" object if it exists, otherwise the main camera.
        if (rig == null) {
            GameObject eyeOffset = GameObject.Find ("EyeOffsetZ");
            if (eyeOffset != null) rig = eyeOffset.transform;
        }
        if (rig == null) {
            rig = Camera.main.transform;
        }

        // The object's own starting height, reused so placement never changes its vertical
        // position.
        this.yHeight = this.transform.position.y;

        this.CurrentDino = this.FindDino();

        // FindDino must return an asset for the active scene; with none, these reads fail on null.
        name = this.CurrentDino.Name;
        age = this.CurrentDino.Age + " miljoen jaar geleden";
        location = this.CurrentDino.Location;
        family = "familie : " + this.CurrentDino.Family;

        // Index 0 of each list is the first clip; later clips are drawn at random from index 1
        // onward for video and index 2 onward for audio.
        this.videolist = this.CurrentDino.SortedVideos;
        this.Audiolist = this.CurrentDino.SortedVoiceClips;

        // Must run after Audiolist is set, because InitAudio reads Audiolist[0].
        this.InitAudio(4, 20, 0.3f);
        source.clip = this.Audiolist[0];

        if (this.DalrarixMovable) {
            // Puts the object at rig + (target - rig) * Freekdistance, keeps its own height and
            // turns it only around Y to face the rig.
            this.transform.position = this.rig.position + (this.dinoTarget.position - this.rig.position) * this.Freekdistance;
            this.transform.position = new Vector3(transform.position.x, yHeight, transform.position.z);
            this.transform.LookAt(this.rig);
            this.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        }

        InterruptionCount = 0;

        videoScreen = this.transform.FindChild("Video Projector");
        this.videoScreen.transform.localScale = new Vector3(DalrarixScale, DalrarixScale, DalrarixScale);

        ScreenRenderer = this.videoScreen.gameObject.GetComponent<Renderer>();
        mat = ScreenRenderer.material;
        // _Cut at 0 keeps the screen hidden until StartPlaying tweens it open.
        mat.SetFloat ("_Cut", 0.0f);

        mediacontrol = this.videoScreen.gameObject.GetComponent<MediaPlayerCtrl>();
        // Autoplay is off so that StartPlaying decides when to call Play after a ready callback.
        mediacontrol.m_bAutoPlay = false;
        mediacontrol.OnVideoError += OnMediaPlayerError;
        mediacontrol.OnReady += OnMediaPlayerReady;
        mediacontrol.OnEnd += OnMediaPlayerEnd;
        mediacontrol.OnVideoFirstFrameReady += OnMediaPlayerFirstFrame;

        SetVideoLengths();

        // Screen stays hidden and inactive until PlayFirstVideo activates it.
        ScreenRenderer.enabled = false;
        this.videoScreen.gameObject.SetActive(false);

        // One caption instance is created here and reused by every place3DText call.
        WorldText = (GameObject)Instantiate(Resources.Load("Prefabs/WorldText"));

        // Update only starts clips once InterruptionCount is above 0, so this delayed call is the
        // only way the first clip starts.
        Invoke("PlayFirstVideo", 4);

    }

    private void SetVideoLengths () {
        VideoLengths = new Hashtable();
        // Keys must match the video names exactly, because StartVideo casts the looked-up entry
        // straight to int.
        VideoLengths["blij dat je dit ook meemaakt.mp4"] = 62; 
        VideoLengths["daar.mp4"] = 108;
        VideoLengths["hij komt onze kant op.mp4"] = 157;
        VideoLengths["hij komt.mp4"] = 143;
        VideoLengths ["houd je gedeist.mp4"] = 105;
        VideoLengths ["ik zie er een in de verte.mp4"] = 58;
        VideoLengths ["ja ik zie er een.mp4"] = 108;
        VideoLengths ["jongens daar komt ie.mp4"] = 149;
        VideoLengths ["kan gewoon niet wachten.mp4"] = 93;
        VideoLengths ["kijk hoe groot ie is.mp4"] = 103;
        VideoLengths ["kom maar jongen niet bang zijn.mp4"] = 131;
        VideoLengths ["moet je die tanden zien.mp4"] = 136;
        VideoLengths ["moet je kijken.mp4"] = 107;
        VideoLengths ["moet je zien.mp4"] = 102;
        VideoLengths ["nee pas op slechte adem.mp4"] = 157;
        VideoLengths ["niet te dichtbij.mp4"] = 118;
        VideoLengths ["nog nooit gezien.mp4"] = 159;
        VideoLengths ["rustig blijven.mp4"] = 186;
        VideoLengths ["stil je maakt em aan het schrikven.mp4"] = 120;
        VideoLengths ["waar ben ik nu.mp4"] = 136;
        VideoLengths ["wat een enorm beest.mp4"] = 110;
        VideoLengths ["wat een geluid.mp4"] = 138;
        VideoLengths ["wat is dit prachtig.mp4"] = 107;
        VideoLengths ["wat mooi.mp4"] = 85;
        VideoLengths ["wow jongens zo spannend zo bijzonder.mp4"] = 79;
        VideoLengths ["wow zie je dat wijsvinger.mp4"] = 91;
        VideoLengths ["wow zie je dat.mp4"] = 89;
        VideoLengths ["zo die stinkt.mp4"] = 110;
    }

    private void PlayFirstVideo() {
        if (isInterupted)
            return;

        // An empty first name skips the first clip, and without a first clip InterruptionCount
        // stays 0.
        if (CurrentDino.SortedVideos[0].Length != 0) {
            CurrentVideo = CurrentDino.SortedVideos[0];
            videoScreen.gameObject.SetActive(true);
            StartVideo(CurrentVideo);
        }
    }

    // Fade
    public void StartFadeIn() {
        // Update, StartVideo, StartPlaying and PlayFirstVideo all return early once this flag is
        // set.
        isInterupted = true;
    }

    public void EndFadeIn() {
        if (IsPlaying && mediacontrol != null) {
            this.mediacontrol.Stop();
            this.mediacontrol.UnLoad();
        }

        if (this.mat != null) {
            // Kills pending _Cut tweens without completing them, so they cannot change the
            // material after the transition.
            this.mat.DOKill(false);
        }
    }

    public void StartFadeOut() {
    }

    public void EndFadeOut() {
    }

    //-----
    // Text placement ( actually not a 3D text but worldspace UI text has weird effect due to being quite small.)
    //-----

    void place3DText(String myTitel, String myOndertitel, float myDistance, float myHeight, float myScaling, bool BetweenDino) {

        // Set and activate the text
        WorldText.SetActive(true);
        // Detached from any parent so the world position and scale set below are absolute.
        TextObject = WorldText.transform;
        TextObject.parent = null;
        // The scale is multiplied by 20, so namescale 0.017 gives a scale of 0.34.
        TextObject.transform.localScale = new Vector3(myScaling * 20, myScaling * 20, myScaling * 20);

        titel = TextObject.FindChild("Titel");
        ondertitel = TextObject.FindChild("OnderTitel");

        myText = ((titel.transform).GetComponent<TextMesh>());
        myText.text = myTitel; //var
        myText2 = ((ondertitel.transform).GetComponent<TextMesh>());
        myText2.text = myOndertitel; //var

        // Both lines start fully transparent and fade in from here.
        myText.color = new Color(1, 1, 1, 0);

        // Fades in over 5 s. The fade-out starts at 8 s and ends at 15 s, so the two never
        // overlap. After that the text object is hidden. A caption placed sooner stops the last
        // one's fade-out first, so that does not fade or hide the new text.
        if (textFadeOut != null) { textFadeOut.Kill(); textFadeOut2.Kill(); }
        DOTween.To(() => myText.color, x => myText.color = x, new Color(1, 1, 1, 1), 5)
            .SetDelay(0.1f);

        textFadeOut = DOTween.To(() => myText.color, x => myText.color = x, new Color(1, 1, 1, 0), 7)
            .SetDelay(8f);


        myText2.color = new Color(1, 1, 1, 0);

        DOTween.To(() => myText2.color, y => myText2.color = y, new Color(1, 1, 1, 1), 5)
            .SetDelay(0.1f);

        textFadeOut2 = DOTween.To(() => myText2.color, y => myText2.color = y, new Color(1, 1, 1, 0), 7)
            .SetDelay(8).OnComplete(() => WorldText.SetActive(false));


        if (BetweenDino == true) {
            // Name captions sit on the rig-to-target line at fraction myDistance.
            TextObject.position = rig.position + (dinoTarget.position - rig.position) * myDistance;
        } else {
            // Other captions sit myDistance ahead along the rig's local forward axis.
            TextObject.position = rig.transform.TransformPoint(0, 0, 1 * myDistance);
        }

        TextObject.LookAt(rig);
        // Yaw only, so the text stays upright while facing the rig, and its height is set relative
        // to the rig.
        TextObject.eulerAngles = new Vector3(0, TextObject.transform.eulerAngles.y, 0);
        TextObject.position = new Vector3(TextObject.transform.position.x, rig.position.y + myHeight, TextObject.transform.position.z);
    }

    void StartVideo(String vid) {
        if (isInterupted)
            return;

        if (!IsPlaying) {
            // The length is looked up by CurrentVideo, not by vid, so callers set CurrentVideo
            // first.
            videoL = 1f * (int)VideoLengths[CurrentVideo];
            // Example: a value of 62 gives 62 / 15 + 2 ≈ 6.13 s until Update ends the clip.
            endtime = Time.time + (videoL / 15 + 2);
            mediacontrol.Load(vid);
            isVideoReady = false;
            IsPlaying = true;
            // IsPlaying is already true, so Update will not start another clip while this one
            // loads.
            StartCoroutine(StartPlaying());
        }
    }

    private IEnumerator StartPlaying () {
        waitingForVideo = 0f;
        // Polls once per frame until a ready callback arrives, a transition starts, or more than
        // maxWaitTime seconds pass.
        while (!isVideoReady && !isInterupted && !waitedTooLong) {
            waitingForVideo += Time.deltaTime;
            if (waitingForVideo > maxWaitTime) {
                waitedTooLong = true;
            }
            yield return null;
        }

        // Cleared so the next clip's wait starts fresh.
        if (waitedTooLong) {
            waitedTooLong = false;
            waitingForVideo = 0f;
        }

        // After a timeout the screen stays hidden, but IsPlaying stays true, so Update still ends
        // the clip at endtime and plays its audio.
        if (isVideoReady && !isInterupted) {
            IsPlaying = true;
            mat.SetFloat("_Cut", 0.0f);
            if (DalrarixMovable) {
                this.transform.position = this.rig.position + (this.dinoTarget.position - this.rig.position) * this.Freekdistance;
                this.transform.position = new Vector3(transform.position.x, yHeight, transform.position.z);
                this.transform.LookAt(this.rig);
                this.transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
            }
            mediacontrol.Play();
            // Opens the screen after 0.75 s; the second tween closes it videoL / 15 - 2 s after
            // the tweens start, which is 2.13 s for a value of 62.
            mat.DOFloat(45f, "_Cut", 0.5f).SetDelay(0.75f);
            mat.DOFloat(0f, "_Cut", 0.75f).SetDelay(videoL / 15 - 2);
            ScreenRenderer.enabled = true;
        }
    }

    private Dino FindDino()
    {
        var items = Resources.LoadAll<Dino>(string.Empty);
        // Returns the first Dino asset whose EnviromentScene equals the active scene's name, or
        // null if there is none.
        return items.FirstOrDefault(d => d.EnviromentScene == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    private void InitAudio(float near, float far, float volume)
    {
        var audio = transform.gameObject.AddComponent<AudioSource>();
        audio.playOnAwake = false;
        audio.rolloffMode = AudioRolloffMode.Linear;
        audio.maxDistance = far;
        audio.minDistance = near;
        // spatialBlend 0 makes the source fully 2D, so the distances set above do not change its
        // volume.
        audio.spatialBlend = 0f;
        audio.dopplerLevel = 0f;
        audio.volume = volume;
        source = transform.gameObject.GetComponent<AudioSource>();
        source.clip = Audiolist[0];
    }

    private void Update() {
        // While a transition is running, no timing, triggering or ending happens.
        if (isInterupted)
            return;
        // Updatye height for Y used for hovering and placement.
        this.yHeight = this.transform.position.y;

        // break period
        if ((source != null) && !source.isPlaying && (Time.deltaTime < 0.1f))
            waittime += Time.deltaTime;

        // Trigger check
        if (InterruptionCount > 0
            && waittime > BreakPeriod 
            && !IsPlaying
            && Vector3.Distance(rig.position, dinoTarget.position) > 12 )
        {

            // Reached only after the first clip ended, a silence longer than BreakPeriod, with no
            // clip running and the rig more than 12 units from the target.
            var normDinoVector = (dinoTarget.position - rig.position).normalized;
            // dota between normDinoVector and the actual right
            var dotright = Mathf.Abs (Vector3.Dot (normDinoVector, rig.right));
            // dot between norm and forward
            var dotforward = Vector3.Dot(normDinoVector, rig.forward);

            // Example: with TriggerDistance 0.1, a forward dot of 0.85 gives 0.15 < 0.2, so the
            // clip triggers.
            if (1 - dotforward < TriggerDistance *  2 )
            {
                // Hides the screen and resets the cut before the next clip loads.
                this.ScreenRenderer.enabled = false;
                mat.SetFloat("_Cut", 0.0f);
                int videoCount = this.videolist.Count();
                // The upper bound is exclusive, so picks run from 1 to videoCount-1 and videoCount must
                // be at least 2. Up to five redraws avoid repeating the last clip.
                int videoIndex = UnityEngine.Random.Range (1, videoCount);
                if (videoCount > 1) {
                    int limit = 0;
                    while (videoIndex == previousVideo && limit < 5) {
                        limit++;
                        videoIndex = UnityEngine.Random.Range(1, videoCount);
                    }
                }
                previousVideo = videoIndex;
                CurrentVideo = this.videolist[videoIndex];


                var audioCount = this.Audiolist.Count();
                // Voice picks run from 2 to audioCount-1. Index 1 is kept for the first
                // interruption below.
                int audioIndex = UnityEngine.Random.Range(2, audioCount);
                if (audioCount > 1) {
                    int limit = 0;
                    while (audioIndex == previousAudio && limit < 5) {
                        limit++;
                        audioIndex = UnityEngine.Random.Range(2, audioCount);
                    }
                }
                previousAudio = audioIndex;
                AudioClip selectedAudio = Audiolist[audioIndex];
                // For the first random clip the voice is always index 1, whatever was drawn.
                if (InterruptionCount == 1) {
                    selectedAudio = Audiolist[1];
                }
                source.clip = selectedAudio;

                // CurrentVideo was set above, which StartVideo needs for the length lookup.
                StartVideo (CurrentVideo);
            }
        }


        // Unload en stop video and audio, then place 3d text
        if( IsPlaying && Time.time > endtime)
        {
            // Ends the clip even if it never became ready, so the audio and captions still follow.
            IsPlaying = false;
            ScreenRenderer.enabled = false;
            mediacontrol.UnLoad();


            // The voice clip plays after the video; waittime only grows once this audio has
            // stopped.
            if ((source != null) && !source.isPlaying)
                source.Play();

            // The first clip ends with the location and age caption in front of the rig, and the
            // second ends with the name and family caption toward the target.
            if (InterruptionCount == 0)
                place3DText(location, age, textDistance, textHeight, myScale, false);

            if (InterruptionCount == 1)
                place3DText(name, family, textDistanceName, textHeightName, namescale, true);

            // Resetting waittime makes the BreakPeriod count start again from the end of this
            // audio.
            InterruptionCount++;
            waittime = 0f;
        }

    }

    void OnMediaPlayerError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorExtra) {
        // StartPlaying polls isVideoReady: ready and first-frame callbacks set it, while error and
        // end callbacks clear it.
        isVideoReady = false;
    }

    void OnMediaPlayerReady() {
        isVideoReady = true;
    }
    void OnMediaPlayerFirstFrame()
    {
        isVideoReady = true;
    }
    void OnMediaPlayerEnd() {
        isVideoReady = false;
    }

}
