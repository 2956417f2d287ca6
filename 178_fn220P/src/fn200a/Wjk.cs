/*
 * Wjj that records whether any item is a WBj and keeps the largest WBj.Pg() among them as the
 * count. Fn steps through expansion indices below that count and returns one list per index, with
 * each WBj replaced by its il value. FH acts on rows that hold a WBj whose Pu is true.
 */
using System.Collections;
using System.Collections.Generic;

namespace fn200a
{
	internal class Wjk : Wjj, WjB, Wjn, IList<Wnh>, ICollection<Wnh>, IEnumerable<Wnh>, IEnumerable, Wnh
	{
		public Wjk(bool unique, string name, Wnd parent, int[] sortOrders, int[] nullOrders) : base(name, parent, unique, sortOrders, nullOrders)
		{
		}

		protected Wjk(string name, Wnd parent) : base(name, parent)
		{
		}

		/// <summary>
		/// expansionCount keeps the largest Pg of the added WBj items, so items with 2 and 3 give
		/// 3.
		/// </summary>
		public override void tz(Wnh item)
		{
			base.tz(item);
			if (item is WBj)
			{
				this.hasExpansion = true;
				WBj wbj = (WBj)item;
				int num = wbj.Pg();
				if (this.expansionCount < num)
				{
					this.expansionCount = num;
				}
			}
		}

		public override void Wk(WnQ oldItem, WnQ newItem)
		{
			base.Wk(oldItem, newItem);
			// hasExpansion only ever turns on here, when the replacement is a WSn.
			this.hasExpansion = (this.hasExpansion || newItem is WSn);
		}

		public override bool ii()
		{
			return this.hasExpansion;
		}

		/// <summary>
		/// Without expansion, reset returns this once and otherwise null. With more than one index,
		/// each result is a fresh copy that is cleared before each refill; with one index, this
		/// itself is returned. An index where a WBj reports Pu is skipped, so with a count of 3 and
		/// index 0 skipped, the call returns the list for index 1 and leaves expansionIndex at 2.
		/// </summary>
		public WjB Fn(bool reset)
		{
			if (!this.ii())
			{
				return reset ? this : null;
			}
			if (reset)
			{
				this.expansionIndex = 0;
			}
			if (this.expansionIndex >= this.expansionCount)
			{
				return null;
			}
			bool flag = this.expansionCount > 1;
			Wjk wjk = flag ? Wjj.S(this.S(), this.id(), this.ia(), this.C(), this.M()) : this;
			Wjk wjk2;
			do
			{
				wjk2 = wjk;
				if (flag)
				{
					wjk2.Clear();
				}
				using (WXL<Wnh> wxl = this.X())
				{
					while (wxl.MoveNext())
					{
						Wnh wnh = wxl.Current;
						Wnh wnh2 = wnh;
						if (wnh is WBj)
						{
							WBj wbj = (WBj)wnh;
							wnh2 = wbj.il(this.expansionIndex);
							if (wbj.Pu())
							{
								wjk2 = null;
								break;
							}
						}
						if (flag)
						{
							wjk2.tz(wnh2);
						}
					}
				}
				this.expansionIndex++;
			}
			while (this.expansionIndex < this.expansionCount && wjk2 == null);
			return wjk2;
		}

		public override void FH(WpE rows)
		{
			if (rows != null && this.ii())
			{
				using (IEnumerator<WjB> enumerator = rows.sO().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						WjB wjB = enumerator.Current;
						using (IEnumerator<Wnh> enumerator2 = wjB.GetEnumerator())
						{
							while (enumerator2.MoveNext())
							{
								Wnh wnh = enumerator2.Current;
								// Only the first such item in a row counts, so sE runs at most
								// once per row.
								if (wnh is WBj && ((WBj)wnh).Pu())
								{
									rows.FO(wjB).sE();
									break;
								}
							}
						}
					}
				}
			}
		}

		private bool hasExpansion;

		private int expansionCount = 0;

		private int expansionIndex = 0;
	}
}
