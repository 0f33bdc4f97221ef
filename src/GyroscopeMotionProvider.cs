/*
 * Turns the device gyroscope attitude into a pivot rotation on each UpdateOutput call. SetIdentity
 * switches the gyro on only where it is supported, and Disable switches it off.
 */
using UnityEngine;

public class GyroscopeMotionProvider : IMotionProvider {

	public bool RequiresFixedUpdate
	{
		get
		{
			return true;
		}
	}

	public void SetIdentity(Transform headPivot)
	{
		Input.compensateSensors = true;
		// An interval of 0.005 s asks for 200 updates per second.
		Input.gyro.updateInterval = 0.005f;
		Input.gyro.enabled = SystemInfo.supportsGyroscope;
	}

	public void Disable()
	{
		Input.gyro.enabled = false;
	}

	public Quaternion UpdateOutput()
	{
		Gyroscope gr = Input.gyro;
		Quaternion rot = Quaternion.Euler(90f, 180f, 0f);
		Quaternion gyro = new Quaternion(gr.attitude.x, gr.attitude.y, gr.attitude.z, gr.attitude.w);
		// A unit quaternion with w 0 and z 1 is a 180° turn about Z, applied after the attitude.
		Quaternion halfTurnZ = new Quaternion(0.0f, 0.0f, 1.0f, 0.0f);
		return rot*gyro*halfTurnZ;
	}

	public void OnDebugGUI()
	{
	}
}
