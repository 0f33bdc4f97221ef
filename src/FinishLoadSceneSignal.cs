/*
 * Strange signal dispatched with TransitionData once the dino scene load completes.
 */
using strange.extensions.signal.impl;

public class FinishLoadSceneSignal : Signal<TransitionData>
{

}
