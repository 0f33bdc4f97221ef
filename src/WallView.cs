/*
 * Builds and navigates a horizontal wall of dino cards grouped by era. Start sets up the camera
 * and templates, then waits once for FinishLoadSceneSignal, whose TransitionData can choose the
 * starting era. Initialization loads every Era asset, copies card poses from layout templates, and
 * spawns one WallCardView per dino. It also creates gaze buttons that step to an era relative to
 * the current one. FocusEra is the single entry point for changing eras: it updates every card and
 * the timeline, hides the navigation while cards move, and shows it again once all have arrived. A
 * swoosh sound follows the card in front of the viewer while it moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Dalreto.RoutineRunner;
using Random = UnityEngine.Random;
using Vuforia;

public class WallView : View
{
    [Inject]
    public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }

    [SerializeField]
    private bool useArrowButtons = false;
    [SerializeField]
    private AudioSource cardsCenterNotification;
    [SerializeField]
    private AudioSource cardsMovementSwoosh; // Movement sound that will follow the focused card after animset
    [SerializeField]
    private GameObject carousselCardPrefab; // Prefab of the dino card
    [SerializeField]
    private TimelineView timelineView;
    [SerializeField]
    private Transform eraContainerTemplate; // Template for eras
    [SerializeField]
    private GameObject eraGroupBtnTemplate; // Button that will allow to instantly move to a certain era (one btn per era)
    [SerializeField]
    private GazeListener nextButton;
    [SerializeField]
    private GazeListener previousButton;

    /// <summary>
    /// Applied to a TALROVANCamRig in Start only when one exists in the scene.
    /// </summary>
    [SerializeField]
    private float TALROVAN_FOVOverride = 60;
    [SerializeField]
    private float TALROVAN_ClippingDistanceOverride = 300;
    /// <summary>
    /// When true, gazing at nextButton moves to the previous era and previousButton to the next.
    /// </summary>
    [SerializeField]
    private bool invertArrowButtons = true;
    [SerializeField]
    private float eraGroupOffset = 20; // Horizontal offset between eras
    [SerializeField]
    private float eraAnimationDelay = 0.5f; // Delay before animating each era focus
    [SerializeField]
    private float cardAnimationDelay = 0.015f; // Delay between each card animation

    private List<WallCardView> cards = new List<WallCardView>();
    private Era[] eras;
    /// <summary>
    /// Index into eras of the era in focus; it is passed to each card as FocusEraIndex.
    /// </summary>
    private int currentEraIdx;
    private int maxEraCount; // Track the maximum era focus
    private GazeButtonAnimator[] eraGroupsButtons = null;
    private GazeButtonAnimator nextBtnAnimator = null;
    private GazeButtonAnimator prevBtnAnimator = null;
    private Transform gazeCasterTransform = null;
    /// <summary>
    /// Local x scale of the first card in the first layout template; each card's ZoomScale is
    /// measured against it.
    /// </summary>
    private float cardZoomScale;

    #region <= UNITY FUNCTIONS =>

    protected override void Start()
    {
        base.Start();

        // Camera overrides are only applied when an TALROVANCamRig is in the scene.
        var talrovan = FindObjectOfType<TALROVANCamRig>();
        if (talrovan != null)
        {
            talrovan.fieldOfViewVR = TALROVAN_FOVOverride;
            talrovan.farClipPlane = TALROVAN_ClippingDistanceOverride;
            Debug.LogWarning("FYI: TALROVANCamRig FieldOfView override set to: " + TALROVAN_FOVOverride + " and clipping distance set to: " + TALROVAN_ClippingDistanceOverride + " from \'" + "WallView" + "\'.", gameObject);
        }

        var caster = FindObjectOfType<GazeCaster>();
        if (caster != null) this.gazeCasterTransform = caster.transform;

        eraContainerTemplate.gameObject.SetActive(false);
        eraGroupBtnTemplate.gameObject.SetActive(false);

        // Initialization waits for the scene load to finish and reads the TransitionData it
        // carries. AddOnce means it runs only once.
        this.FinishLoadSceneSignal.AddOnce(this.LoadErasAndInitialize);
    }

    #endregion

    public Dino GetFocusedDino()
    {
        if (this.eras == null)
        {
            return null;
        }
        // With several dinos, the lower middle index is used: 4 dinos give (3)/2 = 1, and 5 give
        // 2.
        Era era = this.eras[this.currentEraIdx];

        if (era == null || era.dinos == null || era.dinos.Count == 0)
        {
            return null;
        }
        else if (era.dinos.Count == 1)
        {
            return era.dinos[0];
        }
        // We take the middle one
        return era.dinos[Mathf.FloorToInt((era.dinos.Count - 1) / 2)];
    }

    private void LoadErasAndInitialize(TransitionData transitionData)
    {
        // Loads every Era asset under Resources. The order of this array sets each era's index and
        // so its horizontal position on the wall.
        this.eras = Resources.LoadAll<Era>(String.Empty);
        if (this.eras != null)
        {
            // The order matters: the payload sets currentEraIdx before the timeline and cards read
            // it, and buttons need maxEraCount, which is set while the cards are built.
            this.InitializeTransitionPayload(transitionData);
            this.InitializeTimelineView();
            this.InitializeListeners();
            this.InitializeCards();
            this.InitializeGroupButtons();
            this.UpdateNavigationButtonsVisibility(false);
        }
        else
        {
            Debug.LogError("WallView.Start: ERAS NULL!");
        }
    }

    private void InitializeTransitionPayload(TransitionData transitionData)
    {
        if (transitionData != null && transitionData.Dino != null)
        {
            // Dinos are matched by asset name. If no era holds a dino with that name,
            // currentEraIdx keeps its default.
            int eraIndex = Array.FindIndex(this.eras, (Era item) => (item.dinos != null && item.dinos.FindIndex((Dino subItem) => subItem.name == transitionData.Dino.name) != -1));

            // Focus the era that holds the dino of the transition
            if (eraIndex != -1)
            {
                this.currentEraIdx = eraIndex;
            }
        }
        else if (transitionData == null)
        {
            Debug.LogError("InitializeTransitionPayload: TransitionData null!");
        }
    }

    private void InitializeTimelineView()
    {
        if (this.timelineView != null)
        {
            this.timelineView.InitializeEras(this.eraGroupOffset, this.eraAnimationDelay, this.cardAnimationDelay, this.currentEraIdx, this.eras);
        }
    }


    private void InitializeListeners()
    {
        if (nextButton != null)
        {
            if (invertArrowButtons)
            {
                nextButton.GazeInSignal.AddListener(MovePrev);
            }
            else
            {
                nextButton.GazeInSignal.AddListener(MoveNext);
            }
            nextBtnAnimator = nextButton.GetComponent<GazeButtonAnimator>();
        }

        if (previousButton != null)
        {
            if (invertArrowButtons)
            {
                previousButton.GazeInSignal.AddListener(MoveNext);
            }
            else
            {
                previousButton.GazeInSignal.AddListener(MovePrev);
            }
            prevBtnAnimator = previousButton.GetComponent<GazeButtonAnimator>();
        }

        // With arrow buttons turned off, the listeners and animators stay wired up, but both
        // objects are disabled.
        if (!this.useArrowButtons)
        {
            nextButton.gameObject.SetActive(false);
            previousButton.gameObject.SetActive(false);
        }
    }


    private void InitializeCards()
    {
        if (eraContainerTemplate == null)
        {
            Debug.LogError("Please add 'AraContainerTemplate'");
            return;
        }

        // Each child of the template is one layout, and each of its children gives one card slot's
        // world position, scale and rotation.
        int eraCardsLength = eraContainerTemplate.childCount;
        var cardsPos = new Vector3[eraCardsLength][];
        var cardsScale = new float[eraCardsLength][];
        var cardsRot = new Quaternion[eraCardsLength][];
        for (int i = 0; i < eraCardsLength; i++)
        {
            Transform layout = eraContainerTemplate.GetChild(i);
            int card_Length = layout.childCount;
            cardsPos[i] = new Vector3[card_Length];
            cardsScale[i] = new float[card_Length];
            cardsRot[i] = new Quaternion[card_Length];
            for (int j = 0; j < card_Length; j++)
            {
                Transform card = layout.GetChild(j);
                if (i == 0 && j == 0)
                {
                    this.cardZoomScale = card.localScale.x;
                }
                cardsPos[i][j] = card.position;
                cardsScale[i][j] = card.localScale.x;
                cardsRot[i][j] = card.rotation;
            }
        }


        eraContainerTemplate.gameObject.SetActive(true);

        maxEraCount = this.eras.Length;

        for (int era_Index = 0; era_Index < maxEraCount; era_Index++)
        {
            Era era = eras[era_Index];
            int dinoCount = era.dinos.Count;
            // An era uses the first layout whose slot count equals its dino count. For example, an
            // era with 3 dinos takes the first layout with exactly 3 children; an era with no
            // match gets no cards.
            int layoutIndex = Array.FindIndex(cardsPos, (Vector3[] item) => item.Length == dinoCount);

            if (layoutIndex == -1)
            {
                Debug.LogError("Template not found for: " + dinoCount + " units");
                continue;
            }

            var layoutPositions = cardsPos[layoutIndex];
            var layoutScales = cardsScale[layoutIndex];
            var layoutRotations = cardsRot[layoutIndex];

            for (int dino_Index = 0; dino_Index < dinoCount; dino_Index++)
            {
                Dino dino = era.dinos[dino_Index];

                GameObject clone = Instantiate(carousselCardPrefab);
                clone.name = dino.Name + "Card";
                clone.transform.parent = this.transform;
                clone.transform.position = layoutPositions[dino_Index];
                // Rescales uniformly so the clone's x scale equals the slot's. For example, a
                // prefab x of 2 and a slot scale of 0.5 multiply every axis by 0.25.
                clone.transform.localScale *= layoutScales[dino_Index] / clone.transform.localScale.x;
                clone.transform.rotation = layoutRotations[dino_Index];

                WallCardView cardObj = clone.GetComponent<WallCardView>();
                cardObj.Dino = dino;
                cardObj.MyEraIndex = era_Index;
                cardObj.MyCardIndex = dino_Index;
                // These values must be set here because WallCardView.Start reads them to place the
                // card at its era offset.
                cardObj.FocusEraIndex = currentEraIdx;
                cardObj.SiblingCardCount = dinoCount;
                cardObj.EraGroupOffset = this.eraGroupOffset;
                cardObj.EraAnimationDelay = this.eraAnimationDelay;
                cardObj.CardAnimationDelay = this.cardAnimationDelay;
                // The card multiplies its spawn scale by this when zoomed, so a zoomed card
                // reaches the size of the first template card.
                cardObj.ZoomScale = (cardZoomScale / clone.transform.localScale.x);
                cards.Add(cardObj);
            }
        }

        eraContainerTemplate.gameObject.SetActive(false);
    }


    private void InitializeGroupButtons()
    {
        if (eraGroupBtnTemplate == null)
        {
            Debug.LogError("Please add 'Era Group Btn Template'");
            return;
        }

        // One slot for each relative step from -maxEraCount to +maxEraCount. The middle slot (step
        // 0) is skipped and left null.
        int buttonCount = (maxEraCount * 2) + 1;
        this.eraGroupsButtons = new GazeButtonAnimator[buttonCount];

        eraGroupBtnTemplate.SetActive(true);
        float centerOffset = -maxEraCount * eraGroupOffset;
        for (int i = 0; i < buttonCount; i++)
        {
            if (i == maxEraCount)
            {
                continue;
            }

            // Slot i sits at (i - maxEraCount) * eraGroupOffset from the template. For example,
            // with 3 eras slot 0 is at -60 and slot 6 at +60, matching where cards that many eras
            // away sit.
            GameObject uiEraTmpl = Instantiate(eraGroupBtnTemplate, eraGroupBtnTemplate.transform.position + new Vector3(centerOffset + i * eraGroupOffset, 0, 0), eraGroupBtnTemplate.transform.rotation);

            int idx = i - maxEraCount;
            uiEraTmpl.name = $"EraGroup_{idx}";

            GazeListener eraGroupBtnGazeListener = uiEraTmpl.GetComponent<GazeListener>();
            this.eraGroupsButtons[i] = uiEraTmpl.GetComponent<GazeButtonAnimator>();
            if (eraGroupBtnGazeListener == null)
            {
                Debug.LogError("Plase add a GazeListener to the 'Era Group Btn Template'");
                return;
            }
            // idx is a fresh local in each pass, so each lambda keeps its own step. The step is
            // relative: MoveToEra adds it to currentEraIdx.
            eraGroupBtnGazeListener.GazeInSignal.AddListener(() => MoveToEra(idx));

            // Invert the button and text on btn for the second half of the bt
            if (uiEraTmpl.transform.position.x > 0f)
            {
                var scale = uiEraTmpl.transform.localScale;
                uiEraTmpl.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
            }
        }

        eraGroupBtnTemplate.SetActive(false);
    }

    private void MoveToEra(int idx)
    {
        this.FocusEra(idx + this.currentEraIdx);
    }

    private void MoveNext()
    {
        this.FocusEra(this.currentEraIdx + 1);
    }

    private void MovePrev()
    {
        this.FocusEra(this.currentEraIdx - 1);
    }
    // Method to focus on the given era
    private void FocusEra(int newEraIdx)
    {
        // Out-of-range targets are ignored, so stepping past the first or last era does nothing.
        if (newEraIdx < 0)
        {
            return;
        }

        if (newEraIdx >= this.maxEraCount)
        {
            return;
        }

        this.currentEraIdx = newEraIdx;
        foreach (var card in cards)
        {
            card.SetEraFocus(this.currentEraIdx);
        }
        if (this.timelineView != null)
        {
            this.timelineView.SetEraFocus(newEraIdx);
        }
        StartCoroutine(WaitForCardsMovement());
        StartCoroutine(AttachWooshAudioToCard());
        // Buttons are hidden while cards travel; WaitForCardsMovement shows them again once every
        // card has reached its slot.
        UpdateNavigationButtonsVisibility(true);
    }

    private IEnumerator WaitForCardsMovement()
    {
        // The wait gives every card's staggered delay time to begin before arrival is checked.
        yield return new WaitForSeconds(0.5f);
        while (true)
        {
            bool allReached = true;
            foreach (WallCardView card in cards)
            {
                if (!card.IsTargetReached)
                {
                    allReached = false;
                    break;
                }
            }
            if (allReached)
            {
                break;
            }
            yield return null;
        }
        UpdateNavigationButtonsVisibility(false);
    }

    private void UpdateNavigationButtonsVisibility(bool forceHide)
    {
        for (int i = 0; i < this.eraGroupsButtons.Length; i++)
        {
            if (this.eraGroupsButtons[i] == null)
            {
                continue;
            }

            int idx = i - this.maxEraCount;
            // A relative button shows only when it lands on an existing era. For example, with 3
            // eras and currentEraIdx 0, steps 1 and 2 show and -1 to -3 stay hidden.
            if (forceHide || idx < -this.currentEraIdx || idx >= (this.maxEraCount - this.currentEraIdx))
            {
                this.eraGroupsButtons[i].Hide();
            }
            else
            {
                this.eraGroupsButtons[i].Show();
            }
        }
        // Show/hide navigation buttons
        if (forceHide)
        {
            nextBtnAnimator.Hide();
            prevBtnAnimator.Hide();
        }
        else
        {
            nextBtnAnimator.Show();
            prevBtnAnimator.Show();
        }
    }

    private IEnumerator AttachWooshAudioToCard()
    {
        if (gazeCasterTransform == null)
        {
            Debug.LogError("gazeCasterTransform not found");
            yield break;
        }

        Vector3 forward = gazeCasterTransform.forward;
        Vector3 center = gazeCasterTransform.position;

        float closestDot = float.MaxValue;
        int closestCardIdx = -1;

        for (int i = 0; i < cards.Count; i++)
        {
            // The dot product is most negative for the card most directly ahead of the caster, so
            // the smallest value marks the card the viewer is facing.
            float dot = Vector3.Dot(forward, (center - cards[i].transform.position).normalized);
            if (dot < closestDot)
            {
                closestDot = dot;
                closestCardIdx = i;
            }
        }

        if (closestCardIdx == -1)
        {
            yield break;
        }

        WallCardView card = cards[closestCardIdx];

        // Waits for that card's staggered delay to end before the swoosh starts, then moves the
        // sound with the card until it stops.
        while (!card.IsMoving)
        {
            yield return null;
        }
        cardsMovementSwoosh.Play(); // Play the sound effect
        while (card.IsMoving)
        {
            cardsMovementSwoosh.transform.position = card.transform.position;
            yield return null;
        }

        if (cardsCenterNotification != null)
        {
            cardsCenterNotification.Play();
        }
    }
}
