/*
 * Finds middle values with median-of-medians selection. SelectNth splits the values into
 * less-than, equal and greater-than lists around a pivot, then recurses into the list that holds
 * the requested rank. PivotOf sorts each nine-value chunk outright and takes its middle, then
 * selects the middle of those results through Median, which calls SelectNth again. For an even
 * count, both middle values are combined with ValueMath.A, and the result is passed to ValueMath.U
 * with 2. All comparisons use each value's kE under the shared QueryContext.
 */
using System;
using System.Collections.Generic;

namespace Archiving {
    internal class MedianCalculator {
		public sealed class ValueComparer : IComparer<IValue> {
			private QueryContext context;
			public ValueComparer(QueryContext a) {
				context = a;
            }

            public int Compare(IValue a, IValue c) {
                return a.kE(c, context);
            }
        }
		
		/// <summary>
		/// Chunk size for pivot selection; a list shorter than this is sorted directly.
		/// </summary>
		private static int GroupSize = 9;
		private ValueComparer comparer;
		private QueryContext context;
		
		public MedianCalculator(QueryContext a) {
			comparer = new ValueComparer(a);
            context = a;
		} 
		
        private IValue SortedMedian(ItemList2<IValue> a) {
            int c = a.GetLength();
			IValue[] d = a.ToTypedArray(typeof(IValue));
			Array.Sort(d, comparer);
            // For c = 5 only index 2 is used; for c = 4, indices 2 and 1 are used. An empty list
            // throws IndexOutOfRangeException here.
            IValue g = d[c / 2];
			IValue h, j;
            if (c % 2 == 1) {
                j = g;
            } else {
				h = d[c / 2 - 1];
                j = ValueMath.U(ValueMath.A(h, g, context), 2L);
            }
			return j;
        }
		
		private IValue PivotOf(ItemList2<IValue> a) {
			int c = a.GetLength();
			if (c < GroupSize) return SortedMedian(a);
			
			ItemList2<ItemList2<IValue>> d = Chunk(a, GroupSize);
			ItemList2<IValue> g = new ItemList2<IValue>();
			foreach (ItemList2<IValue> h in d) {
				g.Add(SortedMedian(h));
			}
			
			return Median(g);
		}
		
		private ItemList2<ItemList2<IValue>> Chunk(ItemList2<IValue> a, int c) {
            ItemList2<ItemList2<IValue>> d = new ItemList2<ItemList2<IValue>>();
            // Example: 20 values in chunks of 9 give lists of 9, 9 and 2, so the last chunk may be
            // short.
            for (int g = 0; g < a.GetLength(); g += c) {
                ItemList2<IValue> h = new ItemList2<IValue>();
                for (int j = 0; j < c; j++) {
                    int m = g + j;
                    if (m < a.GetLength()) { 
                        h.Add(a.GetItem(m));
                    }
                }
                d.Add(h);
            }
            return d;
        }
		
		private IValue SelectNth(ItemList2<IValue> a, int c) {
			if (a.GetLength() == 1) {
				return a.GetItem(0);
			}
			
			IValue d = PivotOf(a);
			ItemList2<IValue> g = new ItemList2<IValue>();
			ItemList2<IValue> h = new ItemList2<IValue>();
			ItemList2<IValue> j = new ItemList2<IValue>();
			foreach (IValue m in a) {					
				int n = m.kE(d, context);
				if (n < 0) {
					g.Add(m);
				} else if (n > 0) {
					h.Add(m);
				} else {
					j.Add(m);
				}
			}
			
			int o = g.GetLength();
			// Example: with 3 smaller and 2 equal values, rank 2 recurses into the smaller list,
			// rank 4 returns an equal value, and rank 6 recurses into the greater list at rank 1.
			if (c < o) {
				return this.SelectNth(g, c);
			}
			
			int p = j.GetLength();
			if (c < o + p) {
				return j.GetItem(0);
			}
			
			return this.SelectNth(h, c - o - p);
		}
		
		private IValue Normalize(IValue a, int c) {
            // Combines the value through ValueMath.A with a zero constant, a decimal zero when c
            // is 7 and a double zero otherwise.
            IValue b = ValueMath.A(new ConstantValue(c == 7 ? (object)new decimal(0) : (object)0d), a, context);
			return b;
        }
		
        private IValue Median(ItemList2<IValue> a) {
            int c = a.GetLength();
            IValue d = this.SelectNth(a, c / 2);
            IValue g, h, j;
            if (c % 2 == 1) {
                j = d;
            } else {
                g = this.SelectNth(a, c / 2 - 1);
                h = ValueMath.U(ValueMath.A(g, d, context), 2L);
                j = h;
            }
            return j;
        }

        /// <summary>
        /// Selects the same middle rank or ranks as Median, but passes each selected value, and for
        /// even counts the combined result, through Normalize with c.
        /// </summary>
        public IValue Percentile(ItemList2<IValue> a, int c) {
            int d = a.GetLength();
            IValue g = this.SelectNth(a, d / 2);
            g = this.Normalize(g, c);
            IValue h, j, m;
            if (d % 2 == 1) {
                m = g;
            } else {
                h = this.SelectNth(a, d / 2 - 1);
                h = this.Normalize(h, c);
                j = ValueMath.U(ValueMath.A(h, g, context), 2L);
                j = this.Normalize(j, c);
                m = j;
            }
            return m;
        }
    }
}
