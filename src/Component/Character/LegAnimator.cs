/*
 * Declares an empty class whose only member is a parameterless public constructor.
 */
namespace Game.Component.Character
{
	public class LegAnimator
	{
		public LegAnimator()
		{
		}
	}
}
