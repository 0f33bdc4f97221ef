using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class InputHelper
{
    /// <summary>
    /// Turns every EventSystem component and every Button on or off together, so UI input is blocked
    /// or restored as one.
    /// </summary>
    public static void SetEventSystemState(bool state)
    {
        // First find all event systems
        var eventSystems = Object.FindObjectsOfType<EventSystem>();
        foreach (var es in eventSystems)
            es.enabled = state;

        // Then set al buttons to interactable
        var buttons = Object.FindObjectsOfType<Button>();
        foreach (var b in buttons)
            b.interactable = state;
    }
}
