using UnityEngine;
using Vuforia;

/// <summary>
/// While enabled the AR camera uses continuous autofocus; disabled, it goes back to normal focus.
/// </summary>
public class ARCameraFocus : MonoBehaviour
{
    private void OnEnable()
    {
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);
    }

    private void OnDisable()
    {
        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
    }
}
