using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ARTarget : MonoBehaviour {
    /// <summary>
    /// Seconds after the animation out phase is complete
    /// to wait before fading in the borders
    /// </summary>
    [SerializeField]
    private float displayTargetDelay;

    /// <summary>
    /// The animation curve used for moving the panels
    /// </summary>
    [SerializeField]
    private AnimationCurve animationCurve;

    /// <summary>
    /// List of UI panels
    /// </summary>
    private readonly List<RectTransform> borders = new List<RectTransform>();

    /// <summary>
    /// Container for the center icon
    /// </summary>
    private RectTransform icon;

    /// <summary>
    /// Bool for recording whether the borders have been shown at least once
    /// </summary>
    private bool initialised;

    /// <summary>
    /// All the original positions of the panels, used to calculate
    /// the required positions for the center transition effect
    /// </summary>
    private readonly Dictionary<RectTransform, Vector3> originalPositions = new Dictionary<RectTransform, Vector3>();

    /// <summary>
    /// Wobble repeater for the target indicator
    /// </summary>
    private Tweener wobbleTween; // Controls the tweening of target indicator

    private void Awake() {
        // assign UI elements
        foreach (RectTransform child in transform) {
            if (child.name == "r_Icon") {
                icon = child;
            }
            else {
                borders.Add(child);
            }

            // Every child, including the icon, gets an entry here, because MoveIn and MoveOut
            // index this dictionary directly and throw on a missing key.
            originalPositions.Add(child, child.localPosition);
        }

        // hide the required panels for start transition
        borders.ForEach(n => { n.gameObject.SetActive(false); });
        icon.gameObject.SetActive(false);
    }

    public void OnTransitionDone() {
        // Called every time the user is returned back to AR scanning state. This just adds the borders/icons back to view
        StartCoroutine(FadeIn());
    }

    public void TransitionOut() {
        // called to hide the border/icon from view
        icon.gameObject.SetActive(false);
        borders.ForEach(n => { MoveOut(n, 0.7f); });
    }

    /// <summary>
    /// Tweening the borders out over half the delay parks them off-screen and transparent, so after
    /// the wait they can be activated and slid in from outside. With the borders still inactive
    /// during that first half, the move is not seen.
    /// </summary>
    private IEnumerator FadeIn() {
        // Positions our borders and icon container glow effect then coroutine tweens them into view
        borders.ForEach(n => { MoveOut(n, displayTargetDelay / 2); });

        yield return new WaitForSeconds(displayTargetDelay);

        borders.ForEach(n => { n.gameObject.SetActive(true); });
        icon.gameObject.SetActive(true);

        borders.ForEach(n => { MoveIn(n, 0.7f); });
        initialised = true;
    }

    /// <summary>
    /// Used with Vuforia ImageTarget tracker (TARGETFOUND)
    /// hides target indicator borders and icon container glow effect from view
    /// 0.7f (secs) is used as target indicator speed of animation
    /// </summary>
    public void OnTargetFound() {
        if (icon == null) {
            return;
        }

        // When a target is found before FadeIn has run, the pending coroutine and tweens are
        // cancelled and the borders are activated so MoveOut can animate them. Marking initialised
        // lets a later OnTargetLost bring them back.
        if (!initialised) {
            borders.ForEach(n => { n.gameObject.SetActive(true); });
            borders.ForEach(n => { n.DOKill(false); });
            StopAllCoroutines();
            initialised = true;
        }

        icon.gameObject.SetActive(false);
        borders.ForEach(n => { MoveOut(n, 0.7f); });
    }


    /// <summary>
    /// Used with Vuforia ImageTarget tracker (TARGETLOST)
    /// shows target indicator borders and icon container glow effect into view
    /// 0.7f (secs) is used as target indicator speed of animation
    /// </summary>
    public void OnTargetLost() {
        if (icon == null) {
            return;
        }

        // Before the borders have been shown once, losing a target must not pop them in ahead of
        // the start transition.
        if (!initialised) {
            return;
        }

        icon.gameObject.SetActive(true);
        borders.ForEach(n => { MoveIn(n, 0.7f); });
    }


    private void MoveIn(RectTransform n, float speed) {
        n.DOKill(false);
        n.DOLocalMove(originalPositions[n], speed).SetEase(animationCurve);

        Image img = n.GetComponent<Image>();
        img.DOKill(false);
        // The fade takes a third of the move time, so a 0.7 s move fades in about 0.23 s.
        img.DOFade(0.75f, speed / 3);
    }

    private void MoveOut(RectTransform n, float speed) {
        n.DOKill(false);
        // The normalized local offset times the screen width pushes each panel outward along its
        // own direction, well past the edge. A panel at (100, 0) goes to (Screen.width, 0), but
        // one at the exact centre has a zero vector and stays put.
        n.DOLocalMove(originalPositions[n].normalized * Screen.width, speed);

        Image img = n.GetComponent<Image>();
        img.DOKill(false);
        img.DOFade(0, speed / 3);
    }

    /// <summary>
    /// Toggle target indicator panel wobble by tweening the gameobject scale (wobble)
    /// </summary>
    /// <param name="doWobble">true to wobble, false to reset the scale</param>
    public void ToggleWobble(bool doWobble) {
        // Killing the running loop first keeps two scale tweens from fighting when this is called
        // twice in a row.
        if (wobbleTween != null) {
            wobbleTween.Kill();
        }

        if (doWobble) {
            wobbleTween = transform.DOScale(.9f, 0.11f).SetLoops(-1, LoopType.Yoyo);
        }
        else {
            // Killing the loop leaves the scale wherever the yoyo stopped, so it is reset here.
            transform.localScale = Vector3.one;
        }
    }
}
