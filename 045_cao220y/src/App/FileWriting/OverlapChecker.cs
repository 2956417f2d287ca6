/*
 * Overlaps returns false when the comparer's dp check on both ranges' yX values fails; otherwise
 * it returns true if RangeMath.Ay holds either way round.
 */
namespace App.FileWriting
{
	using System;

	internal sealed class OverlapChecker : IRangeRelation
	{
		public bool Overlaps(Range first, Range second)
		{
			bool firstMeetsSecond;
			bool secondMeetsFirst;
			bool result;
			
			bool boundsMatch = this.comparer.dp(first.yX(), second.yX());
			if (!boundsMatch)
			{
				result = false;
			}
			else
			{
				firstMeetsSecond = RangeMath.Ay(first.k(), second.R());
				secondMeetsFirst = RangeMath.Ay(second.k(), first.R());
				// The two Ay calls swap their arguments, so this branch answers the same if first
				// and second trade places.
				result = firstMeetsSecond ? true : secondMeetsFirst;
			}
			return result;
		}

		private BoundsComparer comparer = new BoundsComparer();
	}
}
