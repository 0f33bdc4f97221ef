using strange.extensions.mediation.impl;

/// <summary>
/// Mediator paired with OverallView in MenuContext.
/// </summary>
public class OverallMediator : Mediator
{
}
