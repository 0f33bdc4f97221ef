using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Vuforia;

using DG.Tweening;

/// <summary>
/// special walking behaviour for hamster
/// </summary>
public class HamsterARWalker : MonoBehaviour {
    /// <summary>
    /// object which is toggled on or off depending on state
    /// </summary>
    [SerializeField] private Transform hideObject;

    /// <summary>
    /// which layers a raycast is mask for
    /// </summary>
    [SerializeField] private LayerMask raycastMask;

    /// <summary>
    /// camera to use as base for raycast origin
    /// </summary>
    private Camera cam;


    /// <summary>
    /// initial scale of the hideObject
    /// </summary>
    private Vector3 hideObjectIdentScale;

    /// <summary>
    /// main flag for walking
    /// </summary>
    private bool isWalking;

    /// <summary>
    /// the talker component
    /// </summary>
    private HamsterTalk talkComp;

    /// <summary>
    /// the navmesh agent
    /// </summary>
    private NavMeshAgent navAgent;

    /// <summary>
    /// the animator for walking and special animation
    /// </summary>
    private Animator animator;


    /// <summary>
    ///  random thing for play
    /// </summary>
    private float randomAnimTime;


    /// <summary>
    /// minimal time to wait between random specials
    /// </summary>
    [SerializeField]
    private LayerMask rndSpecialWaitMin = 5;
    /// <summary>
    /// maximum time to wait between random specials
    /// </summary>
    [SerializeField]
    private LayerMask rndSpecialWaitMax = 10;

    /// <summary>
    /// last movement timestamp. used for random anim triggering
    /// </summary>
    private float lastMovementTimestamp = -1;
	
	// Use this for initialization
	void Start () {
        // Scale is read before any tween touches it, so StopWalking can pop hideObject back to its
        // original size.
        if (this.hideObject != null) {
            this.hideObjectIdentScale = this.hideObject.localScale;
        }
        this.talkComp = this.GetComponentInChildren<HamsterTalk>();
        this.navAgent = this.GetComponentInChildren<NavMeshAgent>();
        this.animator = this.GetComponentInChildren<Animator>();
        // Agent starts disabled so the hamster stays put until the first tap; StartWalking enables
        // it before setting a destination.
        this.navAgent.enabled = false;
        // The LayerMask fields convert to int, so the int Random.Range is used and its max is
        // excluded: 5 and 10 give a whole 5 to 9 seconds.
        this.randomAnimTime = UnityEngine.Random.Range(this.rndSpecialWaitMin, this.rndSpecialWaitMax);
    }
	
	// Update is called once per frame
	void Update () {

        // init cam
        if (this.cam == null) {
            // Retried each frame until a camera is found; one under VuforiaBehaviour wins over
            // Camera.main.
            var vuBehavior = FindObjectOfType<VuforiaBehaviour>();
            if (vuBehavior != null) {
                this.cam = vuBehavior.GetComponentInChildren<Camera>();
            }
            if (this.cam == null) {
                this.cam = Camera.main;
            }
        }

        // Taps are ignored while the animator plays anything but idle or run.
        if (!this.CheckIsBusy() && this.cam != null && Input.GetMouseButtonUp(0)) {
            RaycastHit hit;
            if (Physics.Raycast(this.cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, this.raycastMask)) {
                if (this.isWalking) {

                    // go to new point
                    if (this.navAgent != null) {
                        this.navAgent.enabled = true;
                        this.navAgent.SetDestination(hit.point);
                    }
                } else {
                    // didn't walk -> start walking to touched point
                    this.StartWalking(hit.point);
                }
            }
        }

        // begin timestamp if nothing happend
        if (this.lastMovementTimestamp == -1 && !this.isWalking && !this.CheckIsBusy()) {
            // -1 marks the idle timer as not running; it starts on the first free, non-walking
            // frame.
            this.lastMovementTimestamp = Time.realtimeSinceStartup;
        }
        // check if idle and randomAnimTime passed
        if (!this.CheckIsBusy() && !this.isWalking && this.lastMovementTimestamp != -1 && Time.realtimeSinceStartup - this.lastMovementTimestamp > this.randomAnimTime) {
            // Real time ignores Time.timeScale. Timestamp 12 and randomAnimTime 7 fire on the
            // first frame after 19; a new wait is rolled and the timer restarts once free again.
            this.randomAnimTime = UnityEngine.Random.Range(this.rndSpecialWaitMin, this.rndSpecialWaitMax);
            this.lastMovementTimestamp = -1;
            this.talkComp.PlaySpecial();
        }

        // busy (sonst style click) -> don't walk
        if (this.isWalking && this.CheckIsBusy()) {
            // An animation other than idle or run cancels the walk.
            this.StopWalking();
        }

        // walking & reached dest -> special
        if (this.isWalking && 
            this.navAgent != null && 
            Vector3.Distance(this.navAgent.destination, this.navAgent.transform.position) <= this.navAgent.stoppingDistance) {

            // Arrival means within stoppingDistance of the destination; the special follows after
            // a delay.
            this.StopWalking();
            this.StartCoroutine(this.FireSpecialAnimation());
        }
	}

    /// <summary>
    /// check busy state on animator
    /// </summary>
    /// <returns>true if animator playes anything other than idle or run</returns>
    private bool CheckIsBusy() {
        // Only layer 0 is checked; with no animator the hamster is never busy.
        return this.animator != null && (
            !(this.animator.GetCurrentAnimatorStateInfo(0).IsName("idle"))
            &&
            !(this.animator.GetCurrentAnimatorStateInfo(0).IsName("run"))
        );
    }

    /// <summary>
    /// starts walking process
    /// </summary>
    /// <param name="point">point to walk to</param>
    private void StartWalking(Vector3 point) {
        // clear stuff
        this.StopAllCoroutines();

        // start walking
        this.isWalking = true;
        this.lastMovementTimestamp = -1;

        // anim for hide object pop
        if (this.hideObject != null) {
            // Kill first so the shrink doesn't fight a restore tween still running from
            // StopWalking.
            this.hideObject.DOKill();
            this.hideObject.DOScale(Vector3.zero, 0.25f);
        }

        // select point to walk to
        if (this.navAgent != null) {
            this.navAgent.enabled = true;
            this.navAgent.SetDestination(point);
        }

        // update animator
        if (this.animator != null) {
            this.animator.SetBool("run", true);
        }
    }
    /// <summary>
    /// stops walking
    /// </summary>
    private void StopWalking() {
        // delocate target
        this.isWalking = false;

        // anim for hide object pop
        if (this.hideObject != null) {
            this.hideObject.DOKill();
            this.hideObject.DOScale(this.hideObjectIdentScale, 0.5f);
        }

        // set back to current position
        if (this.navAgent != null) {
            // The agent stays enabled; aiming at its own position halts it in place.
            this.navAgent.SetDestination(this.navAgent.transform.position);
        }

        // update animator
        if (this.animator != null) {
            this.animator.SetBool("run", false);
        }
    }
    /// <summary>
    /// wait a couple secs and then fire the animations from the talkcomp
    /// </summary>
    /// <returns>ienumerator to run</returns>
    private IEnumerator FireSpecialAnimation() {
        // small delay
        yield return new WaitForSeconds(2);

        // Reached only if no StartWalking ran in the 2 s, since it stops all coroutines.
        if (this.talkComp != null) {
            this.talkComp.PlaySpecial();
        }
    }
}
