using UnityEngine;
using strange.extensions.context.impl;

namespace Dalreto.Framework
{
	/// <summary>
	/// Context whose commandBinder binds signals to commands.
	/// </summary>
	public class SignalContext : Context
	{
		public SignalContext(MonoBehaviour view) : base(view)
		{
		}
	}
}
