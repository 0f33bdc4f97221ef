using strange.extensions.mediation.impl;

/// <summary>
/// The 2D menu's overview panel.
/// </summary>
public class OverallView : View
{
}
