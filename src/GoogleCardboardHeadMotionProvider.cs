/*
 * Passes on the scene's CardboardHead rotation as the head pivot rotation. SetIdentity and
 * UpdateOutput each look up the head lazily. Until a head exists, the output is identity and
 * recentring is skipped.
 */
using UnityEngine;

public class GoogleCardboardHeadMotionProvider : IMotionProvider
{
	private CardboardHead cardboardHead;

	public bool RequiresFixedUpdate
	{
		get
		{
			return false;
		}
	}
	
	public void SetIdentity(Transform headPivot)
	{
		if(cardboardHead == null)
		{
			cardboardHead = GameObject.FindObjectOfType<CardboardHead>();
		}

		if(cardboardHead != null)
		{
			// Copies the pivot's current rotation onto the head before asking the SDK to recenter.
			cardboardHead.transform.rotation = headPivot.rotation;
			Cardboard.SDK.Recenter();
		}
	}
	
	public void Disable()
	{
	}

	public Quaternion UpdateOutput()
	{
		if(cardboardHead == null)
		{
			cardboardHead = GameObject.FindObjectOfType<CardboardHead>();
		}

		return cardboardHead == null ? Quaternion.identity : cardboardHead.transform.rotation;
	}
	
	public void OnDebugGUI()
	{
	}
}
