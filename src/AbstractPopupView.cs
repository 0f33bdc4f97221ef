/*
 * Popup base: Show activates the object and grows the content from zero to full scale over 0.25
 * seconds; Hide shrinks it away before deactivating.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractPopupView : MonoBehaviour
{
    [SerializeField]
    private GameObject content;

    public void Show()
    {
        base.gameObject.SetActive(true);
        // Resetting to zero first makes every Show start from nothing, even after a half-finished
        // tween.
        this.content.transform.localScale = Vector3.zero;
        this.content.transform.DOScale(1f, 0.25f).SetEase(Ease.OutExpo);
    }

    public void Hide()
    {
        this.content.transform.DOScale(0f, 0.01f).OnComplete(delegate
        {
            base.gameObject.SetActive(false);
        });
    }
}
