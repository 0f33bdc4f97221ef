/*
 * Carries a started scene load's AsyncOperation with its TransitionData, dispatched before the
 * load completes.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class LoadSceneSignal : Signal<AsyncOperation, TransitionData>
{

}
