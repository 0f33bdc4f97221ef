using strange.extensions.context.impl;

namespace Dalreto.Framework
{
	/// <summary>
	/// Signal context for scenes whose views register as they wake.
	/// </summary>
	public class LazyContext : SignalContext
	{
		public LazyContext(ContextView view) : base(view)
		{
		}
	}
}
