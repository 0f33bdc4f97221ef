/*
 * Each frame, finds which GazeListener this object's forward gaze is on and keeps at most one
 * listener focused. It checks physics colliders along the ray from this transform first, then UI
 * raycasts at the screen centre. When the hit changes it calls LooseFocus on the old listener
 * before TakeFocus on the new one, and when nothing is hit the old one loses focus. Locked freezes
 * all of this, and SetLockState sets it on every active caster.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GazeCaster : MonoBehaviour
{
    public bool Locked = false;

    private GazeListener previousListener;

    public static void SetLockState(bool state)
    {
        GazeCaster[] casters = FindObjectsOfType<GazeCaster>();

        foreach (GazeCaster caster in casters)
        {
            caster.Locked = state;
        }
    }


    public GazeListener CurrentListener
    {
        get
        {
            return previousListener;
        }
    }

    public void Update()
    {
        if (Locked)
            return;

        GazeListener foundListener = Cast3DRaycast();

        if (foundListener == null)
        {
            foundListener = Cast2DRaycast();
        }

        // Losing the hit clears focus once, and while the same listener stays hit neither method
        // is called again.
        if (foundListener == null && previousListener != null)
        {
            previousListener.LooseFocus();
            previousListener = null;
            return;
        }

        if (foundListener != null && previousListener != foundListener)
        {
            if (previousListener != null)
                previousListener.LooseFocus();

            previousListener = foundListener;
            foundListener.TakeFocus();
        }

    }

    // ------------------------------------

    private GazeListener Cast3DRaycast()
    {
        Ray ray = new Ray(transform.position, transform.forward);

        RaycastHit[] hits = Physics.RaycastAll(ray);

        if (hits.Length > 0)
        {
            // RaycastAll returns hits in no set order, so they are sorted nearest first;
            // non-interactable listeners are skipped and farther hits are tried.
            System.Array.Sort(hits, delegate (RaycastHit a, RaycastHit b) { return a.distance.CompareTo(b.distance); });

            foreach (RaycastHit hit in hits)
            {
                // GetComponentInParent lets a collider on a child object count for the listener
                // above it, unlike the UI path, which checks only the hit object itself.
                GazeListener foundGazeListener = hit.transform.GetComponentInParent<GazeListener>();

                if (foundGazeListener != null)
                {
                    if (foundGazeListener.Interactable)
                        return foundGazeListener;
                }

            }
        }

        return null;
    }

    private GazeListener Cast2DRaycast()
    {
        if (EventSystem.current == null)
            return null;

        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = new Vector2(Screen.width / 2, Screen.height / 2);

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, results);

        if (results.Count > 0)
        {
            results.Sort(delegate (RaycastResult a, RaycastResult b) { return a.distance.CompareTo(b.distance); });

            foreach (RaycastResult hit in results)
            {
                GazeListener foundGazeListener = hit.gameObject.GetComponent<GazeListener>();

                if (foundGazeListener != null)
                {
                    if (foundGazeListener.Interactable)
                        return foundGazeListener;
                }
            }
        }

        return null;
    }

}
