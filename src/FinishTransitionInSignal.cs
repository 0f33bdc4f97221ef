/*
 * Parameterless Strange signal the mediator dispatches when the transition's fade-in phase ends.
 */
using strange.extensions.signal.impl;

public class FinishTransitionInSignal : Signal
{
}
