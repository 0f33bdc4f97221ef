/*
 * An empty StrangeIoC mediator for the wall.
 */
using strange.extensions.mediation.impl;

public class WallMediator : Mediator
{
}
