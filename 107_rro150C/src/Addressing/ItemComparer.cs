/*
 * Orders feed items by a list of attributes, each with its own comparison type and direction. The
 * first attribute that tells two items apart decides the order, and later attributes only break
 * ties. The three constructor arrays are read at the same index, so types and ascending need at
 * least as many entries as vars.
 */
using System;
using System.Collections;
using Addressing;

namespace Addressing {
	internal class ItemComparer : IComparer {
		public const int Date = 1;
		public const int Text = 2;
		public const int TextNoCase = 3;
		public const int Numeric = 4;

		private string[] vars;
		private bool[] ascending;
		private int[] types;
		public ItemComparer(string[] inVars, bool[] inAscending, int[] inTypes) {
			vars = inVars;
			ascending = inAscending;
			types = inTypes;
		}

		/// <summary>
		/// A FeedException raised while reading attributes is reported as "less than" instead of
		/// propagating out of the sort.
		/// </summary>
		public int Compare(object o1, object o2) {
			try {
			return this.compareInternal(o1, o2);
			} catch (FeedException) {
				return -1;
			}
		}

		private int compareInternal(object o1, object o2) {
			int result = 0;

			if (o1 != null && o2 != null) {
				for (int i = 0; i < vars.Length; i++) {
					String op1 = ((FeedItem)o1).GetAttr(vars[i]);
					String op2 = ((FeedItem)o2).GetAttr(vars[i]);

					if (op1 != null && op2 != null) {
						switch (types[i]) {
							// Values that fail DateTime.TryParse sort before parseable ones, and
							// two unparseable values tie; Numeric applies the same rule with
							// float.TryParse.
							case Date :
								System.DateTime dt1, dt2;
								bool op1IsDate = System.DateTime.TryParse(op1, out dt1);
								bool op2IsDate = System.DateTime.TryParse(op2, out dt2 );
								if ( op1IsDate && op2IsDate ) {
									result = System.DateTime.Compare(dt1, dt2);
								} else if ( !op2IsDate && !op1IsDate ){
									result = 0;
								} else {
									result = ( !op1IsDate ? -1 : 1 );
								}
								break;
							case Text :
								result = op1.CompareTo(op2);
								break;
							case TextNoCase :
								result = op1.ToLower().CompareTo(op2.ToLower());
								break;
							case Numeric :
								float r1, r2;
								bool op1IsNumber = float.TryParse( op1, out r1 );
								bool op2IsNumber = float.TryParse( op2, out r2 );
								if (op1IsNumber && op2IsNumber) {
									if (r1 > r2) {
										result = 1;
									} else if (r1 == r2) {
										result = 0;
									} else {
										result = -1;
									}
								} else if ( !op2IsNumber && !op1IsNumber ) {
									result = 0;
								} else {
									result = ( !op1IsNumber ? -1 : 1);
								}
								break;
						}
					} else {
						// A missing attribute sorts before a present one, and two missing
						// attributes tie.
						if (op1 == null && op2 == null) {
							result = 0;
						} else {
							result = (op1 == null ? -1 : 1);
						}
					}

					// Descending negates the result after all type rules, so in a descending key
					// the missing or unparseable values come last.
					if (!ascending[i]) {
						result = result * -1;
					}

					if (result != 0) {
						break;
					}

				}
			} else {
				if (o1 == null && o2 == null) {
					result = 0;
				} else {
					result = (o1 == null ? -1 : 1);
				}
			}

			return result;
		}

	}
}
