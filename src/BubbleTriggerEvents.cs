using UnityEngine;

// 
// When all else fails and you can't relate your object from the collison
// this script slaps on any object and pushes the trigger event to 
// it's parent...
// 

public class BubbleTriggerEvents : MonoBehaviour
{
	/// <summary>
	/// The default of 1 notifies only the direct parent. A negative value notifies every ancestor,
	/// and zero notifies none.
	/// </summary>
	public int levels = 1;
	
	void OnTriggerEnter ( Collider collider ) { BubbleEvent("OnTriggerEnter", collider); }
	void OnTriggerStay ( Collider collider ) { BubbleEvent("OnTriggerStay", collider); }
	void OnTriggerExit ( Collider collider ) { BubbleEvent("OnTriggerExit", collider); }
	
	void BubbleEvent ( string methodName, Collider collider)
	{
		// An object without a parent sends nothing.
		if (transform.parent != null)
		{
			// if not set do it to the root object...
			if (levels < 0) 
			{
				// SendMessageUpwards also reaches every ancestor of the parent.
				transform.parent.gameObject.SendMessageUpwards(methodName, collider, SendMessageOptions.DontRequireReceiver);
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
					ancestor.SendMessage(methodName, collider, SendMessageOptions.DontRequireReceiver);
					ancestor = ancestor.parent;
				}
			}
		}		
	}
}
