/*
 * Builds the application-wide Strange context. It registers the scene-loading signals as
 * cross-context singletons, so contexts in later scenes inject the same instances, and binds each
 * signal to its commands. Every Load…SceneSignal runs a start command and then a load command in
 * sequence. FinishLoadSceneSignal sets the frame rate, and FinishTransitionOutSignal starts the AR
 * initialisation.
 */
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using Dalreto.Framework;

namespace Dalreto.Application
{
	public class ApplicationContext : SignalContext
	{
        public ApplicationContext(ApplicationRoot view) : base(view){}

		public override void Launch()
		{
			base.Launch();
        }

        protected override void mapBindings()
		{
			base.mapBindings();

            // A single coroutine runner, shared across contexts.
            injectionBinder.Bind<RoutineRunner.IRoutineRunner>().To<RoutineRunner.CoroutineUtility>().ToSingleton().CrossContext();          

            injectionBinder.Bind<LoadDinoSafariSceneSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LoadVRMenuSceneSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LoadMenuSceneSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LoadARSceneSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<BeginLoadSceneSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FinishTransitionInSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<LoadSceneSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FinishLoadSceneSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<FinishTransitionOutSignal>().ToSingleton().CrossContext();

            commandBinder.Bind<FinishLoadSceneSignal>().To<ChangeTargetFrameRateCommand>();
            commandBinder.Bind<FinishTransitionOutSignal>().To<InitializeARCommand>();

            // InSequence runs the start command before the load command, and the signal's payload
            // is injected into both.
            commandBinder.Bind<LoadDinoSafariSceneSignal>()
                .InSequence()
                .To<StartLoadSafariDinoCommand>()
                .To<LoadSafariDinoSceneCommand>();

            commandBinder.Bind<LoadVRMenuSceneSignal>()
                .InSequence()
                .To<StartLoadMenuVRCommands>()
                .To<LoadMenuVRCommands>();

            commandBinder.Bind<LoadMenuSceneSignal>()
                .InSequence()
                .To<StartLoadMenuCommand>()
                .To<LoadMenuCommand>();

            commandBinder.Bind<LoadARSceneSignal>()
                .InSequence()
                .To<StartLoadARCommand>()
                .To<LoadARCommand>();


		}

	}
}
