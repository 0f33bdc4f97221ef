using strange.extensions.command.impl;
using strange.extensions.command.api;

/// <summary>
/// Bound command with no effect when run.
/// </summary>
public class CloseSidebarCommand : Command
{
	public override void Execute()
	{
	}
}
