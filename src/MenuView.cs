using strange.extensions.mediation.impl;

/// <summary>
/// The 2D menu's root view.
/// </summary>
public class MenuView : View
{
}
