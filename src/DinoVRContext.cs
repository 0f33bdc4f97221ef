/*
 * Scene context for a dino VR scene. It injects the Dino whose environment scene matches the
 * active scene, runs InitializeDinoSafariCommand on FinishLoadSceneSignal, and binds the VR menu
 * and transition views to their mediators.
 */
using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using Dalreto.Framework;
using UnityEngine.SceneManagement;
using Dalreto.RoutineRunner;


public class DinoVRContext : SignalContext
{

    public DinoVRContext(DinoVRRoot dinoVRRoot) : base(dinoVRRoot)
    {

    }

    protected override void mapBindings()
    {
        base.mapBindings();

        injectionBinder.Bind<Dino>().ToValue( FindDino() );

        commandBinder.Bind<FinishLoadSceneSignal>().To<InitializeDinoSafariCommand>();            

        mediationBinder.Bind<VRMenuView>().To<VRMenuMediator>();
        mediationBinder.Bind<TransitionView>().To<TransitionMediator>();
    }

    private Dino FindDino()
    {
        Dino[] dinos = Resources.LoadAll<Dino>(string.Empty);
        // FirstOrDefault yields null when no Dino's EnviromentScene equals the active scene's
        // name.
        return dinos.FirstOrDefault(d => d.EnviromentScene == SceneManager.GetActiveScene().name);
    }
}
