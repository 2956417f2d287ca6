using System;
using System.Collections.Generic;

namespace rfo230H
{
	class AcD : Acu<AMJ, AMJ>
	{
		public AcD() : base(KeyComparer)
		{
		}

		private static QE KeyComparer = new QE();
		public sealed class QE : IComparer<AMJ>
		{
			public Int32 Compare(AMJ pLeft, AMJ pRight)
			{
				// A key with a fixed value sorts before the others and never compares equal, so
				// such keys are never found, and the ordering among them is not consistent.
				if (pLeft.rU() || pRight.rU())
				{
					return pLeft.rU() ? -1 : 1;
				}

				// Keys are ordered by ol() first and then by the name from oH().a().
				int languageCmp = AkL.O(pLeft.ol(), pRight.ol());
				if (languageCmp != 0)
				{
					return languageCmp;
				}

				return AkL.O(pLeft.oH().a(), pRight.oH().a());
			}
		}
	}
}
