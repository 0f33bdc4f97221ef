using UnityEngine;

/// <summary>
/// Source of the head rotation TALROVANCamRig applies to its pivot each frame (gyroscope,
/// Cardboard head or touch drag).
/// </summary>
public interface IMotionProvider
{
    /// <summary> True when the output should be read in FixedUpdate rather than Update. </summary>
    bool RequiresFixedUpdate { get; }

    /// <summary> Starts the provider for the given head pivot. </summary>
    void SetIdentity(Transform headPivot);

    /// <summary> Stops the provider when the rig switches to another one. </summary>
    void Disable();

    /// <summary> The rotation for this frame. </summary>
    Quaternion UpdateOutput();

    /// <summary> Draws the provider's debug information, called from OnGUI in debug mode. </summary>
    void OnDebugGUI();
}
