using strange.extensions.mediation.impl;

/// <summary>
/// The 2D menu's content panel.
/// </summary>
public class ContentView : View
{
}
