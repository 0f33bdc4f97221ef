/*
 * Menu scene context. It binds the sidebar and card signals as single instances, so every mediator
 * and command that injects one gets the same object. It also pairs each menu view type with the
 * mediator that is created when that view registers.
 */
using Dalreto.Framework;
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.command.api;
using strange.extensions.mediation.api;

public class MenuContext : LazyContext
{
	public MenuContext(ContextView view) : base(view)
	{
	}

	protected override void mapBindings()
	{
		base.mapBindings();

		this.injectionBinder.Bind<OpenSidebarSignal>().ToSingleton();
		this.injectionBinder.Bind<CloseSidebarSignal>().ToSingleton();
		this.injectionBinder.Bind<CardClickedSignal>().ToSingleton();

		this.mediationBinder.Bind<MenuView>().To<MenuMediator>();
		this.mediationBinder.Bind<CarousselView>().To<CarousselMediator>();
		this.mediationBinder.Bind<CardView>().To<CardMediator>();
		this.mediationBinder.Bind<OverallView>().To<OverallMediator>();
		this.mediationBinder.Bind<ContentView>().To<ContentMediator>();
		this.mediationBinder.Bind<TransitionView>().To<TransitionMediator>();
		this.mediationBinder.Bind<WallView>().To<WallMediator>();
		this.mediationBinder.Bind<WallCardView>().To<WallCardMediator>();
	}
}
