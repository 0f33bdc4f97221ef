/*
 * Drives a hamster picker: a panel that fades in and slides from the right, a row of portrait
 * buttons and an optional scan hint. Tapping a portrait picks a hamster by its index in the
 * serialized array and shows it on the current tracked handler and on any active gesture poser.
 * The tapped portrait is then animated into the first slot. orderedPortraits keeps the on-screen
 * slot order, and tapBusy blocks taps until a swap ends. Handlers register and release themselves,
 * which turns the buttons and the hint on or off.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HamsterSelector : MonoBehaviour {

    [SerializeField] private RectTransform[] portraits;
    [SerializeField] private RectTransform scanHintContainer;
    [SerializeField] private int maxHamsters = 3;
    private Vector2 selectorIdentPos;
    private Vector2 hintIdentPos;
    private int currentHamsterIdx;

    private HamsterTrackableEventHandler currentTrackableEventHandler;
    private CanvasGroup uiSelectorGroup;
    private RectTransform uiGroupRect;
    private bool tapBusy;
    /// <summary>
    /// Slot order on screen, where index 0 is the top slot. Entries are swapped when a swap
    /// animation completes, while portraits keeps its serialized order.
    /// </summary>
    private RectTransform[] orderedPortraits;


    private void Start()
    {
        uiSelectorGroup = GetComponentInChildren<CanvasGroup>();
        uiSelectorGroup.alpha = 0;

        uiGroupRect = uiSelectorGroup.GetComponent<RectTransform>();
        selectorIdentPos = uiGroupRect.anchoredPosition;
        // The panel starts 300 units right of its layout position. ShowUI slides it back in, and
        // HideUI sends it out to the same offset.
        uiGroupRect.anchoredPosition += new Vector2(300, 0);
        SetButtons(false);
        if (scanHintContainer != null)
            hintIdentPos = scanHintContainer.anchoredPosition;

        orderedPortraits = new RectTransform[portraits.Length];
        for (int i = 0; i < portraits.Length; i++)
        {
            orderedPortraits[i] = portraits[i];
        }
        // currentHamsterIdx starts at 0, so the first portrait already holds the top slot and is
        // not tappable.
        portraits[0].GetComponentInChildren<Button>().enabled = false;
    }

    public void ShowUI(bool isFrontFacingCam)
    {
        uiSelectorGroup.DOFade(1, 0.5f).SetDelay(2f);
        uiGroupRect.DOAnchorPos(selectorIdentPos, 0.5f).SetEase(Ease.InQuad).SetDelay(2f);

        // With the front camera, buttons turn on at once and the hint is hidden. Otherwise buttons
        // stay non-interactive until SetCurrentHamster finds an active handler.
        if (isFrontFacingCam)
        {
            SetCurrentHamster();
            SetButtons(true);
            if(scanHintContainer != null)
                scanHintContainer.gameObject.SetActive(false);
        }
        else
        {
            if (scanHintContainer != null)
            {
                Vector2 initHintPos = hintIdentPos;
                // The hint is put 500 below its place at Start and then tweened back up to it.
                scanHintContainer.anchoredPosition = initHintPos - new Vector2(0, 500);
                scanHintContainer.DOAnchorPos(initHintPos, 1f).SetDelay(2f);
            }
        }
    }

    public void HideUI()
    {
        uiSelectorGroup.DOFade(0, 0.5f);
        uiGroupRect.DOAnchorPos(selectorIdentPos + new Vector2(300, 0), 0.5f).SetEase(Ease.InQuad).SetEase(Ease.InOutQuad);
        if (scanHintContainer != null)
        {
            // Moves 500 down from wherever the hint is now, not from hintIdentPos.
            scanHintContainer.DOAnchorPos(scanHintContainer.anchoredPosition - new Vector2(0, 500), 1f).SetEase(Ease.InOutQuad);
        }
    }

    public void OnPortraitTap(RectTransform sender)
    {
        if (tapBusy) return;
        // The index in portraits selects the hamster. The slot is looked up separately in
        // orderedPortraits because swaps reorder the slots.
        int tapIdx = Array.IndexOf(portraits, sender);
        if (tapIdx != -1)
        {
            currentHamsterIdx = tapIdx;
            SetCurrentHamster();
            SwapButtons(Array.IndexOf(orderedPortraits, sender));
        }
    }

    private void SwapButtons(int tapIdx)
    {
        tapBusy = true;
        float swapDuration = 0.4f;
        float xOffset = 75;
        RectTransform top = orderedPortraits[0];
        RectTransform tapped = orderedPortraits[tapIdx];
        Vector2 posTop = top.anchoredPosition;
        Vector2 posTapped = tapped.anchoredPosition;
        Vector2 sizeTop = top.sizeDelta;
        Vector2 sizeTapped = tapped.sizeDelta;
        // The top portrait passes through this point, the midpoint shifted 75 left. For example,
        // top at (0,0) and tapped at (0,-200) give a pivot of (-75,-100).
        Vector2 pivotPos = (posTop+posTapped)/2 - new Vector2(xOffset,0);


        // The top portrait shrinks during the first half, while the tapped one grows during the
        // second half after its delay.
        top.DOSizeDelta(sizeTapped, swapDuration / 2).SetEase(Ease.OutQuad);
        top.DOAnchorPos(pivotPos, swapDuration / 2).OnComplete(() =>
        {
            top.DOAnchorPos(posTapped, swapDuration / 2);
        });

        tapped.DOSizeDelta(sizeTop, swapDuration / 2).SetDelay(swapDuration / 2).SetEase(Ease.InQuad);
        // Both portraits arrive at 0.4s. This callback commits the new slot order, disables the
        // new top button and frees tapping.
        tapped.DOAnchorPos(posTop, swapDuration).SetEase(Ease.InOutQuad).OnComplete(() =>
        {
            orderedPortraits[tapIdx] = top;
            orderedPortraits[0] = tapped;
            tapped.GetComponentInChildren<Button>().enabled = false;
            top.GetComponentInChildren<Button>().enabled = true;
            tapBusy = false;
        });
    }

    public void SetCurrentTrackableEventHandler(HamsterTrackableEventHandler sender)
    {
        // A repeat registration by the same handler does nothing.
        if (currentTrackableEventHandler == sender)
            return;

        currentTrackableEventHandler = sender;
        SetCurrentHamster();

        if (scanHintContainer != null)
        {
            scanHintContainer.gameObject.SetActive(false);
        }
    }

    public void ReleaseCurrentTrackableEventHandler(HamsterTrackableEventHandler sender)
    {
        // A release from any handler that is not current is ignored.
        if(sender == currentTrackableEventHandler)
        {
            currentTrackableEventHandler = null;
            SetButtons(false);

            if (scanHintContainer != null)
            {
                scanHintContainer.gameObject.SetActive(true);
            }
        }
    }

    private void SetCurrentHamster()
    {
        if (currentTrackableEventHandler != null && currentTrackableEventHandler.gameObject.activeInHierarchy)
        {
            currentTrackableEventHandler.ShowHamster(currentHamsterIdx);
            SetButtons(true);
        }

        // The poser is searched in the scene on every call.
        HamsterGesturePoser gesturePoser = FindObjectOfType(typeof(HamsterGesturePoser)) as HamsterGesturePoser;
        if(gesturePoser != null && gesturePoser.enabled && gesturePoser.gameObject.activeInHierarchy)
        {
            gesturePoser.ShowHamster(currentHamsterIdx);
        }
    }

    private void SetButtons(bool state)
    {
        // Passing true includes inactive buttons, so their state is also set.
        foreach (Button b in GetComponentsInChildren<Button>(true))
        {
            b.interactable = state;
        }
    }
}
