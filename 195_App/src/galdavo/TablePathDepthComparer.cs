/*
 * Orders tables by how many path segments the resolver returns for them, with fewer segments first
 * and a null array counting as zero. Tables with equal counts are ordered by xF.xG on their names.
 */
using ck230g;
using System.Collections;

namespace galdavo
{
	internal sealed class TablePathDepthComparer : IComparer
	{
		private dOn resolver;

		internal TablePathDepthComparer(dOn tableResolver)
		{
			resolver = tableResolver;
		}

		public int Compare(object x, object y)
		{
			blK left = (blK)x;
			blK right = (blK)y;
			try
			{
				string[] leftSegments = resolver.VC(left.A());
				string[] rightSegments = resolver.VC(right.A());
				int leftLength = leftSegments == null ? 0 : leftSegments.Length;
				int rightLength = rightSegments == null ? 0 : rightSegments.Length;
				if (leftLength < rightLength)
				{
					return -1;
				}
				if (leftLength == rightLength)
				{
					return xF.xG(left.A(), right.A());
				}
				return 1;
			}
			catch (Fm)
			{
				return 0;
			}
		}
		
	}
}
