/*
 * Pairs a transaction's original index with an OfxDate made by OfxDate.T from its date text, so
 * keys can be sorted by date while GetOrdinal still returns the original index.
 */
using System;

namespace OfxRequests {
	class TransactionSortKey:IComparable {
		private int ordinal;
		private OfxDate date;

		public TransactionSortKey(int c, String d) {
			this.ordinal = c;
			this.date=OfxDate.T(d);
		}

        public int CompareTo(Object c) {
            try {
                return CompareDates(c);
            } catch(OfxException) {
                // An OfxException while comparing reports this key as less than the other.
                return(-1);
            }
		}

		private int CompareDates(Object c) {
            int result = 0;
			if(c != null) {
				OfxDate other=((TransactionSortKey)c).GetDate();
				if(this.date!=null && other!=null) {
					result = this.date.d(other);
				}
			}
			return result;
		}

		public int GetOrdinal() {
			return ordinal;
		}
		
		public OfxDate GetDate() {
			return this.date;
		}
	}
}
