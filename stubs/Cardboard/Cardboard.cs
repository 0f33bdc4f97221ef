// Stand-in for Google Cardboard (head-tracking SDK, a device): the SDK component and the tracked head.
using UnityEngine;

public class Cardboard : MonoBehaviour
{
    private static Cardboard sdk;

    // Host side: how often the head tracking was recentered.
    public int RecenterCount { get; private set; }

    // The scene's Cardboard component, created when there is none.
    public static Cardboard SDK
    {
        get
        {
            if (sdk == null)
            {
                sdk = FindObjectOfType<Cardboard>();
            }
            if (sdk == null)
            {
                sdk = new GameObject("Cardboard").AddComponent<Cardboard>();
            }
            return sdk;
        }
    }

    public void Recenter()
    {
        RecenterCount++;
    }

    public static void ResetState()
    {
        sdk = null;
    }
}

// The tracked head: its transform rotation is the head pose; the host sets it as the device turns.
public class CardboardHead : MonoBehaviour
{
}
