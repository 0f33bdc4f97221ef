using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves a photo of the screen, named for hamster or dino mode, into the persistent data folder.
/// </summary>
public class ARShareHandler : MonoBehaviour
{
    public bool isHamsterMode;

    public void Open()
    {
        string fileName = (this.isHamsterMode ? "Hamster_" : "Dino_") + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
        ScreenCapture.CaptureScreenshot(Path.Combine(Application.persistentDataPath, fileName));
    }
}
