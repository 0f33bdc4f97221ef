/*
 * Context view whose Awake creates the MenuContext for the menu scene.
 */
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.context.api;

public class MenuRoot : ContextView
{
	private void Awake()
	{
		this.context = new MenuContext(this);
	}
}
