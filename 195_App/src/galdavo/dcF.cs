/*
 * Orders dJu objects by the string each yields for dOu.x, compared with xF.xG; if either lookup
 * throws Fm, the two count as equal.
 */
using System.Collections;


namespace galdavo {
	internal sealed class dcF : IComparer {
		public int Compare(object x, object y) {
			dJu left = (dJu)(x);
			dJu right = (dJu)(y);
			try {
				string leftName = left.WG((dOu.x));
				string rightName = right.WG((dOu.x));
				return xF.xG(leftName, rightName);
			} catch (Fm) {
				return 0;
			}
		}
	}
}
