/*
 * Spawns the chosen hamster prefab as a child of the tracked target. When the target shows, the
 * handler registers itself with a HamsterSelector found in the scene; when it hides, it releases
 * that selector and removes the hamster. It holds at most one hamster, and showing another shrinks
 * the old one away first.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class HamsterTrackableEventHandler : DinoTrackableEventHandler
{
    [SerializeField]
    private GameObject[] hamsterPrefabs;

    private GameObject hamsterGO;

    [SerializeField]
    private float hamsterScale = 1.5f;

    public void ShowHamster(int idx)
    {
        this.ClearCurrentHamster();
        this.hamsterGO = UnityEngine.Object.Instantiate<GameObject>(this.hamsterPrefabs[idx]);
        this.hamsterGO.transform.parent = base.transform;
        this.hamsterGO.transform.localPosition = Vector3.zero;
        this.hamsterGO.transform.localRotation = Quaternion.identity;
        // Keeps the prefab's own scale and grows from zero to that scale times hamsterScale, so a
        // prefab scale of 1 ends at 1.5.
        Vector3 localScale = this.hamsterGO.transform.localScale;
        this.hamsterGO.transform.localScale = Vector3.zero;
        this.hamsterGO.transform.DOScale(localScale * this.hamsterScale, 0.5f).SetEase(Ease.InBounce);
    }

    protected override void ShowDino()
    {
        base.ShowDino();
        HamsterSelector hamsterSelector = UnityEngine.Object.FindObjectOfType<HamsterSelector>();
        if (hamsterSelector != null)
        {
            hamsterSelector.SetCurrentTrackableEventHandler(this);
        }
    }

    protected override void HideDino()
    {
        this.ClearCurrentHamster();
        HamsterSelector hamsterSelector = UnityEngine.Object.FindObjectOfType<HamsterSelector>();
        if (hamsterSelector != null)
        {
            hamsterSelector.ReleaseCurrentTrackableEventHandler(this);
        }
    }

    private void ClearCurrentHamster()
    {
        if (this.hamsterGO != null)
        {
            // The local copy lets the tween destroy the old object after hamsterGO has been
            // cleared and possibly replaced.
            GameObject refGO = this.hamsterGO;
            refGO.transform.DOScale(0f, 0.5f).OnComplete(delegate
            {
                UnityEngine.Object.Destroy(refGO);
            });
            this.hamsterGO = null;
        }
    }
}
