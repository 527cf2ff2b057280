/*
 * Rounds to the given digits with halves going away from zero: 2.5 becomes 3 and -2.5 becomes -3.
 */
using System;

namespace Aid.AgriBusNavi
{
	public static class MathUtility
	{		
		public static double ToRound(this float value, int digits) => ToRound((double)value, digits);

		public static double ToRound(this double value, int digits)
		{
			return Math.Round(value, digits, MidpointRounding.AwayFromZero);
		}
	}
}
