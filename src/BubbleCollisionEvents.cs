using UnityEngine;

// 
// When all else fails and you can't relate your object from the collison
// this script slaps on any object and pushes the collision event to 
// it's parent...
// 

public class BubbleCollisionEvents : MonoBehaviour
{
	/// <summary>
	/// A negative value notifies the parent and every ancestor. Zero notifies none, and N notifies
	/// the nearest N ancestors.
	/// </summary>
	public int levels = -1;
	
	void OnCollisionEnter (Collision collision)
	{ 
		BubbleEvent("OnCollisionEnter", collision);
	} 
	
	void OnCollisionStay (Collision collision)
	{
		BubbleEvent("OnCollisionStay", collision);
	} 

	void OnCollisionExit (Collision collision)
	{
		BubbleEvent("OnCollisionExit", collision);
	}
	
	void BubbleEvent (string methodName, Collision collision)
	{
		// An object without a parent sends nothing.
		if (transform.parent != null)
		{
			// if not set do it to the root object...
			if (levels < 0) 
			{
				// SendMessageUpwards also reaches every ancestor of the parent.
				transform.parent.gameObject.SendMessageUpwards(methodName, collision, SendMessageOptions.DontRequireReceiver);
			}
			
			// if levels
			else
			{
				Transform ancestor = transform.parent;
				int levelsLeft = levels;
				
				// With the pre-decrement, levels = 2 reaches the parent and the grandparent. The
				// loop stops early at the root.
				while (--levelsLeft > -1 && ancestor != null)
				{
					// Every component on that object with the method receives it. A missing
					// receiver raises no error.
					ancestor.SendMessage(methodName, collision, SendMessageOptions.DontRequireReceiver);
					ancestor = ancestor.parent;
				}
			}
		}		
	}
}
