using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finding children by name, setting layers on a hierarchy and finding scene objects by interface.
/// Child searches go depth first: a child is checked, then its own children, then its next sibling.
/// </summary>
public static class GameObjectExtention
{
    /// <summary>
    /// The first child named name, or null. recursive also searches grandchildren and below;
    /// exactMatch false accepts any name that contains name (so "Pelvis" finds "Bip01 Pelvis");
    /// includeInactive false skips inactive children together with everything below them. The
    /// object itself is not checked.
    /// </summary>
    public static GameObject SearchChild(this GameObject gameObject, string name, bool recursive = true, bool exactMatch = true, bool includeInactive = true)
    {
        Transform child = gameObject.transform.SearchChild(name, recursive, exactMatch, includeInactive);
        return child != null ? child.gameObject : null;
    }

    /// <summary> As the GameObject version, giving the child's Transform. </summary>
    public static Transform SearchChild(this Transform transform, string name, bool recursive = true, bool exactMatch = true, bool includeInactive = true)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!includeInactive && !child.gameObject.activeSelf)
            {
                continue;
            }
            if (NameMatches(child.name, name, exactMatch))
            {
                return child;
            }
            if (recursive)
            {
                Transform found = child.SearchChild(name, true, exactMatch, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Every child matching name, in depth-first order, with the same flags as SearchChild; an empty
    /// array when none matches.
    /// </summary>
    public static Transform[] SearchChildren(this Transform transform, string name, bool recursive = true, bool exactMatch = true, bool includeInactive = true)
    {
        List<Transform> found = new List<Transform>();
        CollectChildren(transform, name, recursive, exactMatch, includeInactive, found);
        return found.ToArray();
    }

    /// <summary>
    /// Puts gameObject and everything below it on layer. includeInactive false leaves inactive
    /// children, and everything below them, on their own layers.
    /// </summary>
    public static void SetLayerRecursive(this GameObject gameObject, int layer, bool includeInactive)
    {
        gameObject.layer = layer;
        Transform transform = gameObject.transform;
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (includeInactive || child.activeSelf)
            {
                child.SetLayerRecursive(layer, includeInactive);
            }
        }
    }

    /// <summary>
    /// Every MonoBehaviour of the loaded scenes (active objects only, as FindObjectsOfType gives them)
    /// that implements T.
    /// </summary>
    public static T[] FindObjectsByInterface<T>() where T : class
    {
        List<T> found = new List<T>();
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            T target = behaviour as T;
            if (target != null)
            {
                found.Add(target);
            }
        }
        return found.ToArray();
    }

    private static void CollectChildren(Transform transform, string name, bool recursive, bool exactMatch, bool includeInactive, List<Transform> found)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!includeInactive && !child.gameObject.activeSelf)
            {
                continue;
            }
            if (NameMatches(child.name, name, exactMatch))
            {
                found.Add(child);
            }
            if (recursive)
            {
                CollectChildren(child, name, true, exactMatch, includeInactive, found);
            }
        }
    }

    private static bool NameMatches(string childName, string name, bool exactMatch)
    {
        return exactMatch ? childName == name : childName.Contains(name);
    }
}
