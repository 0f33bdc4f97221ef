using Dalreto.Application;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class AppFlowTests : EngineTest
{
	[Fact]
	public void BootMakesOneSharedContextAndCapsTheFrameRate()
	{
		Host.Boot();

		Assert.Equal("Start", SceneManager.GetActiveScene().name);
		Assert.Equal(40, Application.targetFrameRate);
		Assert.IsType<ApplicationContext>(Context.firstContext);
		// The menu context of the start scene sees the application's signals as the same instances.
		var menuView = Object.FindObjectOfType<TransitionMediator>();
		Assert.Same(Context.firstContext.injectionBinder.GetInstance<LoadSceneSignal>(), menuView.LoadSceneSignal);

		Host.Make("SecondRoot").AddComponent<ApplicationRoot>().gameObject.SetActive(true);
		Engine.Frame();
		Assert.Single(Object.FindObjectsOfType<ApplicationRoot>());
	}
}
