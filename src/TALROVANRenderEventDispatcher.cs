using UnityEngine;

/// <summary>
/// Catch unity OnPreRender,OnPostRender event and Dispatch to event listener
/// This class is run multi camera render.
/// </summary>
[RequireComponent(typeof(Camera))]
public class TALROVANRenderEventDispatcher: MonoBehaviour
{
	[HideInInspector]
	public RenderEvent PreRender;

	[HideInInspector]
	public RenderEvent PostRender;

	[HideInInspector]
	public RenderEvent LatePostRender;

	[HideInInspector]
	public delegate void RenderEvent(TALROVANCamRig.EyeType eye,Transform anchor);

	public TALROVANCamRig.EyeType Eye=TALROVANCamRig.EyeType.unknown;

	private Transform myTransform;

	private void Start()
	{
		myTransform=transform;
	}

	private void OnPreRender()
	{

		// Null until a listener subscribes; invoking it then would throw.
		if(PreRender!=null)
		{
			PreRender (Eye,myTransform);
		}

	}

	private void OnPostRender()
	{

		if(PostRender!=null)
		{
			PostRender(Eye,myTransform);
		}

		// Always fires after PostRender in the same callback, so these listeners see PostRender's
		// work done.
		if(LatePostRender!=null)
		{
			LatePostRender(Eye,myTransform);
		}
	}
}
