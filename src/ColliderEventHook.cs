/*
 * Forwards Unity's physics collision and trigger messages to delegate slots on a component, so
 * code can react to another object's contacts without writing its own MonoBehaviour. The static
 * Attach methods find or add the component on a GameObject and store one callback in the matching
 * slot. The On* message methods run when Unity sends those messages to this component, and each
 * one forwards its argument only to a slot that is set. Each slot is assigned with "=", so a later
 * Attach call for the same event replaces the earlier callback instead of adding to it.
 */
using UnityEngine;

public class ColliderEventHook : MonoBehaviour
{
    /// <summary>
    /// Public fields: callers can also set, clear or combine delegates here directly. The Attach
    /// methods overwrite whatever is stored.
    /// </summary>
    public CollisionCallback CollisionEnter;
    public CollisionCallback CollisionStay;
    public CollisionCallback CollisionExit;

    public TriggerCallback TriggerEnter;
    public TriggerCallback TriggerStay;
    public TriggerCallback TriggerExit;

    public delegate void CollisionCallback(Collision collision);
    public delegate void TriggerCallback(Collider collider);

    /// <summary>
    /// Replaces any enter callback already stored, and passing null clears it. Returns the hook so
    /// the caller can change it later, or null when go is null, in which case nothing is attached.
    /// </summary>
    public static ColliderEventHook AttachCollisionEnterListener(GameObject go, CollisionCallback callback)
    {
        ColliderEventHook hook = GetOrCreateBubbleComp(go);
        if (hook != null)
        {
            hook.CollisionEnter = callback;
        }
        return hook;
    }

    public static ColliderEventHook AttachCollisionStayListener(GameObject go, CollisionCallback callback)
    {
        ColliderEventHook hook = GetOrCreateBubbleComp(go);
        if (hook != null)
        {
            hook.CollisionStay = callback;
        }
        return hook;
    }

    public static ColliderEventHook AttachCollisionExitListener(GameObject go, CollisionCallback callback)
    {
        ColliderEventHook hook = GetOrCreateBubbleComp(go);
        if (hook != null)
        {
            hook.CollisionExit = callback;
        }
        return hook;
    }

    public static ColliderEventHook AttachTriggerEnterListener(GameObject go, TriggerCallback callback)
    {
        ColliderEventHook hook = GetOrCreateBubbleComp(go);
        if (hook != null)
        {
            hook.TriggerEnter = callback;
        }
        return hook;
    }

    public static ColliderEventHook AttachTriggerStayListener(GameObject go, TriggerCallback callback)
    {
        ColliderEventHook hook = GetOrCreateBubbleComp(go);
        if (hook != null)
        {
            hook.TriggerStay = callback;
        }
        return hook;
    }

    public static ColliderEventHook AttachTriggerExitListener(GameObject go, TriggerCallback callback)
    {
        ColliderEventHook hook = GetOrCreateBubbleComp(go);
        if (hook != null)
        {
            hook.TriggerExit = callback;
        }
        return hook;
    }

    /// <summary>
    /// Reuses an existing ColliderEventHook so repeated Attach calls on one object share a
    /// component and its slots, such as enter and exit on one object. A component is added only
    /// when none is found.
    /// </summary>
    private static ColliderEventHook GetOrCreateBubbleComp(GameObject go)
    {
        if (go == null)
        {
            return null;
        }

        ColliderEventHook comp = go.GetComponent<ColliderEventHook>();
        if (comp == null)
        {
            comp = go.AddComponent<ColliderEventHook>();
        }
        return comp;
    }

    /// <summary>
    /// The null check lets unset slots be skipped, so a hook with only TriggerEnter set ignores
    /// collision messages.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (CollisionEnter != null)
        {
            CollisionEnter(collision);
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (CollisionStay != null)
        {
            CollisionStay(collision);
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (CollisionExit != null)
        {
            CollisionExit(collision);
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (TriggerEnter != null)
        {
            TriggerEnter(collider);
        }
    }

    void OnTriggerStay(Collider collider)
    {
        if (TriggerStay != null)
        {
            TriggerStay(collider);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (TriggerExit != null)
        {
            TriggerExit(collider);
        }
    }
}
