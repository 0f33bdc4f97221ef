/*
 * Connects the load signals to TransitionView. BeginLoadSceneSignal starts the view's transition,
 * using the hamster container when MenuType is Hamsters, and FinishLoadSceneSignal stops it. The
 * view's two completion signals are dispatched again as FinishTransitionIn and
 * FinishTransitionOut. OnRegister and OnRemove add and remove the same four listeners.
 */
using strange.extensions.mediation.impl;
using Dalreto.RoutineRunner;

public class TransitionMediator : Mediator
{
    [Inject]
    public TransitionView View { get; set; }

    [Inject]
    public BeginLoadSceneSignal BeginLoadSceneSignal { get; set; }

    [Inject]
    public LoadSceneSignal LoadSceneSignal { get; set; }

    [Inject]
    public FinishLoadSceneSignal FinishLoadSceneSignal { get; set; }
    
    [Inject]
    public FinishTransitionInSignal FinishTransitionInSignal { get; set; }

    [Inject]
    public FinishTransitionOutSignal FinishTransitionOutSignal { get; set; }

    [Inject]
    public IRoutineRunner RoutineRunner { get; set; }

    public override void OnRegister()
    {
        base.OnRegister();

        BeginLoadSceneSignal.AddListener(OnBeginLoadVRDino);
        FinishLoadSceneSignal.AddListener(OnFinishLoadVRDino);
        View.TransitionInFinishedSignal.AddListener(OnTransitionInFinished);
        View.TransitionOutFinishedSignal.AddListener(OnTransitionOutFinished);
    }

    void OnBeginLoadVRDino(TransitionData data)
    {
        // isHamsterScene is true only for MenuLoadType.Hamsters; every other menu type shows the
        // dino container.
        View.StartLoadTransition(data.LoadType, data.MenuType == MenuLoadType.Hamsters);
        FinishLoadSceneSignal.RemoveListener(OnFinishLoadVRDino);
    }

    void OnFinishLoadVRDino(TransitionData transitionData)
    {
        View.StopLoadTransition();
    }

    void OnTransitionInFinished()
    {
        FinishTransitionInSignal.Dispatch();
    }

    void OnTransitionOutFinished()
    {
        // The view is told to finish first, starting the overlay's unlock-and-destroy wait, then
        // listeners are notified.
        View.FinishTransitionOut();
        FinishTransitionOutSignal.Dispatch();
    }

    public override void OnRemove()
    {
        base.OnRemove();

        BeginLoadSceneSignal.RemoveListener(OnBeginLoadVRDino);
        FinishLoadSceneSignal.RemoveListener(OnFinishLoadVRDino);
        View.TransitionInFinishedSignal.RemoveListener(OnTransitionInFinished);
        View.TransitionOutFinishedSignal.RemoveListener(OnTransitionOutFinished);
    }
}
