/*
 * Strange signal that carries a CameraMode value to its listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class ChangeCameraSignal : Signal<CameraMode>
{
    public ChangeCameraSignal () { }

}
