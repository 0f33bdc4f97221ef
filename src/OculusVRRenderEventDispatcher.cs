/*
 * Raises PreRender and PostRender for a camera drawn twice per frame, guessing the eye from
 * whether OnPreRender already ran this frame and passing the matching sibling anchor; it can also
 * draw a debug cube after the left eye.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Camera))]
public class OculusVRRenderEventDispatcher : MonoBehaviour
{
	//if TRUE then draws a cube in front of LEFT eye
	public bool DebugIdentifyEyes;
    public bool flipRenderOrder;

    private Transform leftAnchor;
    private Transform rightAnchor;

	//incase you cannot rely on OnPreRender / OnPostRender from inheriting from MonoBehavior, use these events instead.
	[HideInInspector]
	public RenderEvent PreRender;
	[HideInInspector]
	public RenderEvent PostRender;
	[HideInInspector]
	public delegate void RenderEvent(bool isLeft, Transform anchor);

	int frameCount;
	bool isLeft;
	Mesh debugCube;
	Material debugMat;

	void Start()
	{
        Transform currentParent = transform.parent;

        if (currentParent != null)
        {
            // Siblings are matched by name, so a later match overwrites an earlier one and an
            // anchor stays null if no name fits.
            foreach (Transform child in currentParent)
            {
                if (child.name.Contains("Left")) leftAnchor = child;
                else if (child.name.Contains("Right")) rightAnchor = child;
            }
        }
	}

	void OnPreRender()
	{
		int currentFC = Time.frameCount;
		// The first call in a frame sees an older frameCount and reports left, and the second
		// reports right: in frame 10, the first call gives true and stores 10, and the next gives
		// false. flipRenderOrder swaps this.
		if (!flipRenderOrder)
		{
			//should only write TRUE to isLeft once per frame
			isLeft = !(frameCount == currentFC);
		}
		else
		{
			isLeft = frameCount == currentFC;
		}


		frameCount = currentFC;

		if(PreRender!=null) PreRender(isLeft, isLeft ? leftAnchor : rightAnchor);
	}

	void OnPostRender()
	{
		if (DebugIdentifyEyes)
		{
			if (debugCube == null)
			{
				// Creates a temporary cube once only to borrow its mesh and material, then
				// destroys the object.
				GameObject debugGO = GameObject.CreatePrimitive(PrimitiveType.Cube);
				debugCube = debugGO.GetComponent<MeshFilter>().sharedMesh;
				debugMat = debugGO.GetComponent<MeshRenderer>().sharedMaterial;
				Destroy(debugGO);
			}

            if(isLeft)
            {
				debugMat.SetPass(0);
				Graphics.DrawMeshNow(debugCube, Matrix4x4.TRS(Camera.main.transform.position + new Vector3(0f, 0f, 5f), Quaternion.identity, Vector3.one));
			}
		}

        if (PostRender != null) PostRender(isLeft, isLeft ? leftAnchor : rightAnchor);
	}

}
