/*
 * Shows a gaze-driven card button that starts at zero scale and grows to its authored scale while
 * it or its parent has focus. It shrinks after a delay once focus is gone. GazeListener signals
 * and parent calls set the focus flags, and Update polls them every frame. Show and Hide start a
 * tween only when isShowing changes.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using DG.Tweening;

public class WallCardButton : MonoBehaviour
{
    public readonly Signal GazeInSignal = new Signal();

    [SerializeField] float tweenDuration = 0.35f;
    float tweenDelay = 0.25f;

    GazeListener gazeListener;

    bool parentHasFocus;
    bool isFocused;

    Vector3 defaultScale;
    bool isShowing;

    Tweener buttonTween;
    Tweener cardTween;

    void Start()
    {
        // The authored scale is read before it is zeroed below; in the reverse order Show would
        // tween to zero.
        defaultScale = transform.localScale;

        gazeListener = GetComponent<GazeListener>();
        gazeListener.TakeFocusSignal.AddListener(OnTakeFocus);
        gazeListener.GazeOutSignal.AddListener(OnGazeOut);
        gazeListener.GazeInSignal.AddListener(OnGazeIn);
        transform.localScale = Vector3.zero;
    }

    public void OnParentHasFocus()
    {
        parentHasFocus = true;
    }

    public void OnParentLostFocus()
    {
        parentHasFocus = false;
    }

    void OnGazeIn()
    {
        GazeInSignal.Dispatch();
    }

    void OnTakeFocus()
    {
        isFocused = true;
    }

    void OnGazeOut()
    {
        isFocused = false;
    }

    void Update()
    {
        // Any gaze fill above zero shows the card before TakeFocus fires.
        bool focused = parentHasFocus || isFocused || gazeListener.FocusPercentage > 0;

        if (focused)
        {
            Show();
        }
        else
        {
            Hide();
        }    
    }

    void Show()
    {
        if (!isShowing)
        {
            isShowing = true;

            if (buttonTween != null)
            {
                // Killing the tween in flight keeps a show and a hide from running at once.
                buttonTween.Kill();
            }
            buttonTween = transform.DOScale(defaultScale, 0.2f).SetEase(Ease.InOutQuad);
        }
    }

    void Hide()
    {
        if (isShowing)
        {
            isShowing = false;

            if (buttonTween != null)
            {
                buttonTween.Kill();
            }
            // With the defaults, the card is fully hidden 0.25 + 0.35 = 0.6 s after focus ends.
            buttonTween = transform.DOScale(Vector3.zero, tweenDuration).SetEase(Ease.InOutQuad).SetDelay(tweenDelay);
        }
    }
}
