/*
 * Command that loads the scene named Menu, replacing the current scene.
 */
using strange.extensions.command.impl;
using strange.extensions.command.api;
using UnityEngine.SceneManagement;

public class LoadMenuSceneCommand : Command
{
	public override void Execute()
	{
		SceneManager.LoadScene("Menu");
	}
}
