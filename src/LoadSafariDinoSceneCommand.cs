/*
 * Loads the chosen dino's environment scene asynchronously, publishes the AsyncOperation right
 * away, polls it each frame on the injected routine runner, then dispatches FinishLoadSceneSignal.
 */
using System.Collections;
using strange.extensions.command.impl;
using UnityEngine.SceneManagement;
using Dalreto.RoutineRunner;
using UnityEngine;

public class LoadSafariDinoSceneCommand : Command
{
    [Inject]
    public TransitionData TransitionData { get; set; }

    [Inject]
    public IRoutineRunner RoutineRunner { get; set; }

    [Inject]
    public LoadSceneSignal LoadSceneSignal { get; set; }

    [Inject]
    public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }
    
    public override void Execute()
    {
        RoutineRunner.StartRoutine(StartLoadLevelASync());
        // Retain keeps the command alive after Execute returns; the coroutine calls Release only
        // after the finish signal.
        Retain();
    }

    IEnumerator StartLoadLevelASync()
    {
        // Dino must be non-null here, so TransitionData built with the menu-only constructor
        // cannot drive this command.
        var operation = SceneManager.LoadSceneAsync(TransitionData.Dino.EnviromentScene);
        LoadSceneSignal.Dispatch(operation, TransitionData);

        while (!operation.isDone)
        {
            yield return null;
        }
        FinishLoadSceneSignal.Dispatch(TransitionData);
        Release();
    }
}
