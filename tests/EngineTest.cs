using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine: no objects, time 0, empty prefs, no scenes.</summary>
public abstract class EngineTest
{
	protected EngineTest()
	{
		Engine.Reset();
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
