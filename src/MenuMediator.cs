using strange.extensions.mediation.impl;

/// <summary>
/// Mediator paired with MenuView in MenuContext.
/// </summary>
public class MenuMediator : Mediator
{
}
