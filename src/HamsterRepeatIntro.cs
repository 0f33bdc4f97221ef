using UnityEngine;

/// <summary>
/// Triggers HamsterTalk component to repeat the "hi" sound every X seconds
/// </summary>
public class HamsterRepeatIntro : MonoBehaviour {
    [SerializeField] float repeatInterval = 13f;

    void Start()
    {
        // The first call comes after one interval, not at start: at 13 s, 26 s and so on.
        InvokeRepeating("Play", repeatInterval, repeatInterval);
    }

    void Play()
    {
        // Looked up on every call, so a hamster added later is found.
        HamsterTalk hamsterTalk = GetComponentInChildren<HamsterTalk>();
        if(hamsterTalk != null)
        {
            hamsterTalk.PlaySpecial();
        }
    }
}
