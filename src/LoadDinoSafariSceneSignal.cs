/*
 * Strange signal whose listeners receive one TransitionData argument per dispatch.
 */
using strange.extensions.signal.impl;

public class LoadDinoSafariSceneSignal : Signal<TransitionData>
{
}
