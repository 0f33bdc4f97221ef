using strange.extensions.mediation.impl;

/// <summary>
/// Mediator paired with CarousselView in MenuContext.
/// </summary>
public class CarousselMediator : Mediator
{
}
