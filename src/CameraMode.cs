/// <summary>
/// How TALROVANCamRig renders: split-screen VR with head tracking, or a single 360 view turned by
/// touch drag.
/// </summary>
public enum CameraMode
{
    CamVR,
    Cam360
}
