/*
 * Fades in the first child CanvasGroup after 2.5 seconds, then fades it out and deactivates it
 * once mouse button 0 is released.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class HamsterTutorial : MonoBehaviour
{
    private CanvasGroup group;

    private RectTransform rect;

    private void Start()
    {
        this.group = base.GetComponentInChildren<CanvasGroup>();
        this.rect = this.group.GetComponent<RectTransform>();
        this.group.alpha = 0f;
        this.group.DOFade(1f, 1f).SetEase(Ease.InQuad).SetDelay(2.5f);
        base.StartCoroutine(this.WaitForTap());
    }

    private IEnumerator WaitForTap()
    {
        // Polls once per frame, and a release during the 2.5-second delay before the fade-in also
        // counts.
        while (!Input.GetMouseButtonUp(0))
        {
            yield return null;
        }
        this.group.DOFade(0f, 1f).SetEase(Ease.OutQuad).OnComplete(delegate
        {
            base.gameObject.SetActive(false);
        });
    }
}
