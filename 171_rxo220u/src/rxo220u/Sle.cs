/*
 * Comparer that places Sle items with first set ahead of those without, and otherwise orders them
 * by lower-cased name through pO.bP. It returns 0 whenever either argument is not an Sle.
 */
using System;
using System.Collections;

namespace rxo220u
{
	internal class Sle : IComparer
	{
		private readonly bool first;

		private readonly string name;

		public int Compare(object x, object y)
		{
			if (x is Sle && y is Sle)
			{
				Sle left = (Sle)x;
				Sle right = (Sle)y;
				int result;
				if (left.first && !right.first)
				{
					result = -1;
				}
				else if (!left.first && right.first)
				{
					result = 1;
				}
				else
				{
					string leftName = left.G().ToLower();
					string rightName = right.G().ToLower();
					result = pO.bP(leftName, rightName);
				}
				return result;
			}
			return 0;
		}

		public string G()
		{
			return this.name;
		}
	}
}
