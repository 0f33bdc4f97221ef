/*
 * Extension method that tests whether a component is of type T.
 */
using UnityEngine;
namespace DG.Tweening
{
	public static class DOTweenAnimationExtensions
	{
		public static bool IsSameOrSubclassOf<T>(this Component t)
		{
			return t is T;
		}
	}
}
