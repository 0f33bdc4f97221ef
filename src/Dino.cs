/*
 * Holds one dinosaur's authored data as a ScriptableObject, exposed through read-only properties,
 * plus an unlock flag kept in PlayerPrefs.
 */
using UnityEngine;
 
/// <summary>
/// Dino data.
/// </summary>
public class Dino : ScriptableObject
{
    [SerializeField]
    private string dinoName;

    [SerializeField]
    private bool unlockedByDefault;

    [SerializeField]
    private bool primarySnapTarget;

    [SerializeField]
    private string enviromentScene;

    [SerializeField]
    private Sprite cardSprite;

    [SerializeField]
    private Texture nameSprite;

    [SerializeField]
    private int age;

    [SerializeField]
    private string location;

    [SerializeField]
    private string family;

    [SerializeField]
    private AudioClip signatureSound;

    [SerializeField]
    private AudioClip[] sortedVoiceClips;

    [SerializeField]
    private string[] sortedVideos;

    public string Name { get { return dinoName; } }

    public bool PrimarySnapTarget { get { return primarySnapTarget; } }

    public string EnviromentScene { get { return enviromentScene; } }

    public Sprite CardSprite { get { return cardSprite; }  }

    public Texture NameSprite { get { return nameSprite; } }

    public int Age { get { return age; } }

    public string Family { get { return family; } }

    public string Location { get { return location; } }

    public AudioClip[] SortedVoiceClips { get { return sortedVoiceClips; } }

    public AudioClip SignatureSound { get { return signatureSound; } }

    public string[] SortedVideos { get { return sortedVideos; } }

    public bool IsUnlocked
    {
        // The key is "unlocked_" plus the name, so a dino named Rex uses unlocked_Rex.
        // unlockedByDefault makes the getter true whatever is stored, and dinos with the same name
        // share one flag.
        get { return (PlayerPrefs.GetInt("unlocked_" + dinoName, 0) == 1) || unlockedByDefault; }
        // Setting false writes 0, but it does not relock a dino that is unlocked by default.
        set { PlayerPrefs.SetInt("unlocked_" + dinoName, value ? 1 : 0); }
    }
}
