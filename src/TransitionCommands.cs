/*
 * Scene transitions run as pairs of StrangeIoC commands that share an injected TransitionData. A
 * StartLoad command listens once for FinishTransitionInSignal, dispatches BeginLoadSceneSignal
 * with the data, and retains itself until that transition-in finishes. A Load command starts an
 * asynchronous scene load on the injected IRoutineRunner and passes the AsyncOperation and data to
 * LoadSceneSignal listeners. When the load is done it dispatches FinishLoadSceneSignal with the
 * same data and releases itself. WallView waits for that signal before it builds its eras.
 * MenuType picks the AR and 2D menu scenes; the VR menu scene is fixed.
 */
using System.Collections;
using strange.extensions.command.impl;
using Dalreto.RoutineRunner;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;

public class StartLoadARCommand : Command
{
    [Inject]
    public TransitionData TransitionData
    {
        get;
        set;
    }

    [Inject]
    public BeginLoadSceneSignal BeginLoadSceneSignal { get; set; }

    [Inject]
    public FinishTransitionInSignal FinishVRTransitionInSignal { get; set; }
    public override void Execute()
    {
        // The one-shot listener is added before the dispatch, so it is already in place when the
        // transition started by BeginLoadSceneSignal reports that it has finished.
        this.FinishVRTransitionInSignal.AddOnce(this.OnFinishTransition);
        this.BeginLoadSceneSignal.Dispatch(this.TransitionData);
        // Retain keeps the command from completing when Execute returns; it stays alive until
        // OnFinishTransition calls Release.
        this.Retain();
    }

    private void OnFinishTransition()
    {
        this.Release();
    }
}

public class LoadARCommand : Command
{
    [Inject]
    public TransitionData TransitionData
    {
        get;
        set;
    }

    [Inject]
    public IRoutineRunner RoutineRunner { get; set; }

    [Inject]
    public LoadSceneSignal LoadSceneSignal { get; set; }

    [Inject]
    public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }
    public override void Execute()
    {
        // A Command is not a MonoBehaviour, so the injected runner drives the coroutine; Retain
        // holds the command open until the coroutine's final Release.
        this.RoutineRunner.StartRoutine(this.StartLoadLevelASync());
        this.Retain();
    }

    IEnumerator StartLoadLevelASync()
    {
        AsyncOperation sceneAsync;

        // Hamsters loads "ARHamsters"; every other MenuType, Dinosaurs included, falls through to
        // "ARDinos".
        sceneAsync = SceneManager.LoadSceneAsync(this.TransitionData.MenuType == MenuLoadType.Hamsters ? "ARHamsters" : "ARDinos");

        // Listeners get the live AsyncOperation, so they can follow its progress while this
        // routine polls it.
        this.LoadSceneSignal.Dispatch(sceneAsync, this.TransitionData);

        // isDone is polled once per frame; yielding null resumes the routine on the next frame.
        while (!sceneAsync.isDone)
        {
            yield return null;
        }

        // FinishLoadSceneSignal fires only after the new scene has finished loading, so its
        // listeners (such as WallView) can rely on the scene's objects being present.
        this.FinishLoadSceneSignal.Dispatch(this.TransitionData);
        this.Release();
    }
}

public class StartLoadMenuCommand : Command
{
    [Inject]
    public TransitionData TransitionData
    {
        get;
        set;
    }

    [Inject]
    public BeginLoadSceneSignal BeginLoadSceneSignal { get; set; }

    [Inject]
    public FinishTransitionInSignal FinishVRTransitionInSignal { get; set; }
    public override void Execute()
    {
        // Same retain-until-transition-in pattern as StartLoadARCommand, for the 2D menus.
        this.FinishVRTransitionInSignal.AddOnce(this.OnFinishTransition);
        this.BeginLoadSceneSignal.Dispatch(this.TransitionData);
        this.Retain();
    }

    private void OnFinishTransition()
    {
        this.Release();
    }
}

public class LoadMenuCommand : Command
{
    [Inject]
    public TransitionData TransitionData
    {
        get;
        set;
    }

    [Inject]
    public IRoutineRunner RoutineRunner { get; set; }

    [Inject]
    public LoadSceneSignal LoadSceneSignal { get; set; }

    [Inject]
    public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }
    public override void Execute()
    {
        this.RoutineRunner.StartRoutine(this.StartLoadLevelASync());
        this.Retain();
    }

    IEnumerator StartLoadLevelASync()
    {
        // The mapping is the reverse of the AR command: Dinosaurs loads "Menu2D", and any other
        // MenuType loads "MenuHamsters".
        AsyncOperation sceneAsync = SceneManager.LoadSceneAsync(this.TransitionData.MenuType == MenuLoadType.Dinosaurs ? "Menu2D" : "MenuHamsters");

        this.LoadSceneSignal.Dispatch(sceneAsync, this.TransitionData);

        while (!sceneAsync.isDone)
        {
            yield return null;
        }

        this.FinishLoadSceneSignal.Dispatch(this.TransitionData);
        this.Release();
    }
}


public class StartLoadMenuVRCommands : Command
{
    [Inject]
    public TransitionData TransitionData
    {
        get;
        set;
    }

    [Inject]
    public BeginLoadSceneSignal BeginLoadSceneSignal { get; set; }
    [Inject]
    public FinishTransitionInSignal FinishVRTransitionInSignal { get; set; }
    public override void Execute()
    {
        // Same pattern again; the command ends only when FinishTransitionInSignal fires.
        this.FinishVRTransitionInSignal.AddOnce(this.OnFinishTransition);
        this.BeginLoadSceneSignal.Dispatch(this.TransitionData);
        this.Retain();
    }

    private void OnFinishTransition()
    {
        this.Release();
    }
}

public class LoadMenuVRCommands : Command
{
    [Inject]
    public TransitionData TransitionData
    {
        get;
        set;
    }

    [Inject]
    public IRoutineRunner RoutineRunner { get; set; }

    [Inject]
    public LoadSceneSignal LoadSceneSignal { get; set; }

    [Inject]
    public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }
    public override void Execute()
    {
        this.RoutineRunner.StartRoutine(this.StartLoadLevelASync());
        this.Retain();
    }

    IEnumerator StartLoadLevelASync()
    {
        // The VR menu ignores MenuType, but the TransitionData is still forwarded to both signals.
        AsyncOperation sceneAsync = SceneManager.LoadSceneAsync("MenuVR");

        this.LoadSceneSignal.Dispatch(sceneAsync, this.TransitionData);

        while (!sceneAsync.isDone)
        {
            yield return null;
        }

        this.FinishLoadSceneSignal.Dispatch(this.TransitionData);
        this.Release();
    }
}


public class StartLoadSafariDinoCommand : Command
{
    [Inject]
    public TransitionData TransitionData
    {
        get;
        set;
    }

    [Inject]
    public BeginLoadSceneSignal BeginLoadSceneSignal { get; set; }
    [Inject]
    public FinishTransitionInSignal FinishVRTransitionInSignal { get; set; }
    public override void Execute()
    {
        // Uses the same hook-then-dispatch order as the other StartLoad commands.
        this.FinishVRTransitionInSignal.AddOnce(this.OnFinishTransition);
        this.BeginLoadSceneSignal.Dispatch(this.TransitionData);
        this.Retain();
    }

    private void OnFinishTransition()
    {
        this.Release();
    }
}
