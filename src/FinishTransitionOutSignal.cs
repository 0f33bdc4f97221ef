/*
 * Parameterless Strange signal the mediator dispatches after the overlay's fade-out callback.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class FinishTransitionOutSignal : Signal
{

}
