/*
 * Command that dispatches the injected, singleton-bound OpenSidebarSignal with no arguments.
 */
using strange.extensions.command.impl;
using strange.extensions.command.api;

public class OpenSidebarCommand : Command
{
	[Inject]
	public OpenSidebarSignal OpenSidebarSignal { get; set; }

	public override void Execute()
	{
		this.OpenSidebarSignal.Dispatch();
	}
}
