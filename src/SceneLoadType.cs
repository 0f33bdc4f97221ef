/// <summary>
/// Which scene a transition loads and how: the AR scene (with or without the presenter), the 2D or VR
/// menu, or a dino's safari in 360 or VR mode, each normally or as the tutorial.
/// </summary>
public enum SceneLoadType
{
    AR,
    ARNoDalrarix,
    ToMenu2DNormal,
    ToMenu2DTutorial,
    ToMenuVRNormal,
    ToMenuVRTutorial,
    ToSafari360,
    ToSafari360Tutorial,
    ToSafariVR,
    ToSafariVRTutorial
}
