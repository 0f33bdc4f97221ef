using UnityEngine;
using Vuforia;

/// <summary>
/// Shows itself and logs the error when the AR camera it was given fails to initialize.
/// </summary>
public class ARErrorHandler : MonoBehaviour
{
    public void Initialize(GameObject arCamera)
    {
        arCamera.GetComponent<VuforiaBehaviour>().RegisterVuforiaInitErrorCallback(this.OnInitError);
    }

    private void OnInitError(VuforiaUnity.InitError error)
    {
        base.gameObject.SetActive(true);
        Debug.LogError("AR camera init error: " + error);
    }
}
