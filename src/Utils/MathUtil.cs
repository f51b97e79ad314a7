using UnityEngine;

namespace Game.Utils
{
	/// <summary>
	/// GetCurveValue maps any value to a triangle wave of period 4 between -1 and 1: for example,
	/// 2.5 gives -0.5.
	/// </summary>
	public class MathUtil
	{
		public MathUtil () {}

		/**
		 *	0-1-2-3-0
		 *	
		 */
		public static float GetCurveValue (float val)
		{
			val %= 4;
			if (val <= 1) return val;
			if (val <= 2) return 2 - val;
			if (val <= 3) return -val + 2;
			return val - 4;
		}
	}
}
