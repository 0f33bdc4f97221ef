using strange.extensions.context.impl;

namespace Dalreto.Framework.FSM
{
	/// <summary>
	/// Context view at the root of the application.
	/// </summary>
	public class StateMachineRoot : ContextView
	{
	}
}
