/*
 * Each frame copies the device gyroscope's gravity and attitude onto optional child transforms
 * named "gravity" and "attitude", found once in Start.
 */
using UnityEngine;

public class DebugGyroGizmo : MonoBehaviour
{
    private Transform gravity;
    private Transform attitude;

    void Start()
    {
        gravity = transform.Find("gravity");
        attitude = transform.Find("attitude");
    }
    
    void Update()
    {
        if (gravity != null) gravity.localRotation = Quaternion.Euler(Input.gyro.gravity);
        if (attitude != null) attitude.localRotation = Input.gyro.attitude;
    }
}
