using strange.extensions.mediation.impl;

/// <summary>
/// The 2D menu's card carousel.
/// </summary>
public class CarousselView : View
{
}
