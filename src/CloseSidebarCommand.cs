using strange.extensions.command.impl;
using strange.extensions.command.api;

/// <summary>
/// Command with no effect when run; no context binds it.
/// </summary>
public class CloseSidebarCommand : Command
{
	public override void Execute()
	{
	}
}
