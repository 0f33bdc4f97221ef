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
}
