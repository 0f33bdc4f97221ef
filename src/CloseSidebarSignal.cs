using strange.extensions.signal.impl;

/// <summary>
/// Fired to close the sidebar; carries no data.
/// </summary>
public class CloseSidebarSignal : Signal
{
}
