/*
 * Blanks this camera's output each frame by swapping out its position and culling mask before
 * rendering and restoring both afterward.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class BypassRenderMainCam : MonoBehaviour 
{
    Camera cam;
    Vector3 identityPos;
    int identityMask;

    void Start() 
    {
        cam = GetComponent<Camera>();
    }

    void OnPreRender()
    {
        identityPos = cam.transform.position;
        identityMask = cam.cullingMask;
        cam.transform.position = new Vector3(100000, 0, 0);
        // A zero mask matches no layers, so nothing gets drawn.
        cam.cullingMask = 0;
    }

    void OnPostRender()
    {
        cam.transform.position = identityPos;
        cam.cullingMask = identityMask;
    }
}
