using strange.extensions.mediation.impl;

/// <summary>
/// Mediator paired with ContentView in MenuContext.
/// </summary>
public class ContentMediator : Mediator
{
}
