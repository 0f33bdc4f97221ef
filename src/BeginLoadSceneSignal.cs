/*
 * Strange signal with one TransitionData argument; TransitionMediator starts the visual transition
 * on it.
 */
using strange.extensions.signal.impl;

public class BeginLoadSceneSignal : Signal<TransitionData>
{
}
