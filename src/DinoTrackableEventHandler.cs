/*
 * Shows or hides one dino model as Vuforia reports its image target found or lost. A found status
 * starts a 1.5-second confirmation coroutine that wobbles the ARTarget in the meantime. Only if
 * the target is still found afterwards does the handler register the card with CardUnlocker;
 * unless that call reports a new unlock, it then reveals the dino, plays the tutorial fade and
 * notifies the ARTarget. A lost status cancels any pending confirmation and hides the dino at
 * once.
 */
using System.Collections;
using UnityEngine;
using Vuforia;

public class DinoTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    [SerializeField]
    private Dino dino;
    /// <summary>
    /// The animated dino object: the FreerangeFollower's GameObject, otherwise the
    /// SpecialBehavior's, otherwise null.
    /// </summary>
    private GameObject dinoGameObject;
    private FreerangeFollower freeRangeFollower;
    private TrackableBehaviour trackableBehaviour;
    private FootPlacement footPlacement;
    private ARTarget arTarget;
    private CardUnlocker cardUnlocker;
    /// <summary>
    /// Latest status from Vuforia; the coroutine reads it again after its wait.
    /// </summary>
    private TrackableBehaviour.Status currentStatus;

    protected virtual void Awake()
    {
        arTarget = FindObjectOfType<ARTarget>();
        cardUnlocker = FindObjectOfType<CardUnlocker>();

        footPlacement = gameObject.GetComponentInChildren<FootPlacement>();
        freeRangeFollower = gameObject.GetComponentInChildren<FreerangeFollower>();

        trackableBehaviour = GetComponent<TrackableBehaviour>();

        if (freeRangeFollower != null)
        {
            dinoGameObject = freeRangeFollower.gameObject;
        }
        else
        {
            var specialBehavior = gameObject.GetComponentInChildren<SpecialBehavior>();

            if (specialBehavior != null)
            {
                dinoGameObject = specialBehavior.gameObject;
            }
        }

        if (trackableBehaviour != null)
        {
            // Registration makes Vuforia call OnTrackableStateChanged on this handler.
            trackableBehaviour.RegisterTrackableEventHandler(this);
        }
    }

    public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus)
    {
        currentStatus = newStatus;

        if (TestCurrentState())
        {
            // Stopping and then starting restarts the 1.5-second wait, so repeated found events
            // reset the timer instead of running two confirmations. The string form is needed
            // because StopCoroutine by name only stops coroutines that were started by name.
            StopCoroutine("HandleTrackingFoundDelayed");
            StartCoroutine("HandleTrackingFoundDelayed");
        }
        else
        {
            StopCoroutine("HandleTrackingFoundDelayed");
            OnTrackingLost();
        }
    }

    private bool TestCurrentState()
    {
        return currentStatus == TrackableBehaviour.Status.DETECTED || currentStatus == TrackableBehaviour.Status.TRACKED || currentStatus == TrackableBehaviour.Status.EXTENDED_TRACKED;
    }

    private IEnumerator HandleTrackingFoundDelayed()
    {
        if (arTarget != null)
        {
            arTarget.ToggleWobble(true);
        }

        yield return new WaitForSeconds(1.5f);

        // If the target was lost during the wait, the dino stays hidden; OnTrackingLost has
        // already turned the wobble off.
        if (TestCurrentState())
        {
            OnTrackingFound();

            if (arTarget != null)
            {
                arTarget.ToggleWobble(false);
            }
        }
    }

    private void OnTrackingFound()
    {
        if (cardUnlocker != null)
        {
            // A true result means the card was just unlocked and is being revealed, so the dino is
            // not shown and the target is not told it was found.
            bool newlyUnlocked = cardUnlocker.RegisterCard(dino);
            if (newlyUnlocked) return;
        }

        ShowDino();
        ShowTutorial();

        if (arTarget != null)
        {
            arTarget.OnTargetFound();
        }
    }

    private void OnTrackingLost()
    {
        if (arTarget != null)
        {
            arTarget.ToggleWobble(false);
            arTarget.OnTargetLost();
        }

        HideDino();
    }

    protected virtual void ShowDino()
    {
        SetVisible(true);

        if (freeRangeFollower != null)
        {
            freeRangeFollower.enabled = true;
        }

        if (footPlacement != null)
        {
            // Both foot flags are reset to false on every reveal.
            footPlacement.FootDownLeft = false;
            footPlacement.FootDownRight = false;
        }
    }

    protected virtual void HideDino()
    {
        SetVisible(false);

        if (freeRangeFollower != null)
        {
            freeRangeFollower.enabled = false;
        }
    }

    private void SetVisible(bool value)
    {
        if (dinoGameObject != null)
        {
            dinoGameObject.SetActive(value);
        }

        // Passing true includes renderers on inactive children, so every renderer under the target
        // is toggled.
        var renderers = GetComponentsInChildren<Renderer>(true);
        foreach (var renderer in renderers)
        {
            renderer.enabled = value;
        }
    }

    private void ShowTutorial()
    {
        var tutorial = FindObjectOfType<UITutorialFade>();
        if (tutorial != null)
        {
            tutorial.Play();
        }
    }
}
