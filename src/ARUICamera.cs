using UnityEngine;

public class ARUICamera : MonoBehaviour {
    /// <summary>
    /// A secondary camera which renders UI popups that should not be visible in AR
    /// </summary>
    [SerializeField]
    private Camera uiCamera;

    /// <summary>
    /// The primary AR camera
    /// </summary>
    [SerializeField]
    private Camera arCamera;

    /// <summary>
    /// Used to prevent multiple syncing operations, this is done only once
    /// </summary>
    private bool sync;

    private void Update() {
        // The projection is copied only on the first Update, so later changes to the AR camera's
        // projection are not followed.
        if (!sync) {
            uiCamera.projectionMatrix = arCamera.projectionMatrix;
            sync = true;
        }
    }
}
