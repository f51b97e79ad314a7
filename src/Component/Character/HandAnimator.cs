/*
 * Declares an empty class whose only member is a parameterless public constructor.
 */
using UnityEngine;

namespace Game.Component.Character
{
	public class HandAnimator
	{
		public HandAnimator()
		{
		}
	}
}
