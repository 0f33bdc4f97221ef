using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts as a fresh app session on a fresh engine: no objects, time 0, empty prefs, no scenes.</summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		Engine.Reset();
		// The game's own statics last a whole session (process).
		typeof(IntroView).GetField("firstTimeThisSession", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
		typeof(BuildDetails).GetField("isLoaded", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		typeof(PerformanceBenchmark).GetProperty("AverageFPSScore").SetValue(null, 0f);
		ScreenHelper.OverrideOrigionalScreenSizes(-1, -1, -1);
	}

	/// <summary>A left click (or one-finger tap) at a screen point: down for one frame, then up.</summary>
	protected static void Tap(float x, float y)
	{
		Engine.SetMousePosition(new Vector3(x, y, 0f));
		Engine.PressMouse(0);
		Engine.Frame();
		Engine.ReleaseMouse(0);
		Engine.Frame();
	}
}
