/*
 * Orders two table names using String.CompareTo, and both arguments must be strings.
 */
namespace QueryRewriting {
	using System;
	using System.Collections;

	sealed class TableNameComparer : IComparer {
		public int Compare(object obj1, object obj2) {
			string comparison1 = (string)obj1;
			string comparison2 = (string)obj2;
			return comparison1.CompareTo(comparison2);
		}
	}
}
