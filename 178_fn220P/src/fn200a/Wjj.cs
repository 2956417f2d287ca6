/*
 * Abstract list of Wnh items that also acts as a single Wnd, keeping per-position sort and null
 * order arrays for comparing two lists item by item. tP pads both arrays to ts() with 1s and then
 * runs tP on every child, so it should come before Fm, which reads the arrays up to index ts() -
 * 1. tr and h rebuild the list through FW into a fresh Wjk filled by tz.
 */
using System.Collections;
using System.Collections.Generic;
using fn200a;

namespace fn200a
{
	internal abstract class Wjj : Wny, WnQ, Wnd, WnL, Wjn, IList<Wnh>, ICollection<Wnh>, IEnumerable<Wnh>, IEnumerable, Wnh
	{
		public static Wjk S(bool unique, string name, Wnd parent, int[] sortOrders, int[] nullOrders)
		{
			return new Wjk(unique, name, parent, sortOrders, nullOrders);
		}

		/// <summary>
		/// Each construction hands the current instanceCounter to the base and then increments it,
		/// so instances get rising numbers in creation order.
		/// </summary>
		protected Wjj(string name, Wnd parent, bool unique, int[] sortOrders, int[] nullOrders) : base(Wjj.instanceCounter++)
		{
			this.parent = parent;
			this.unique = unique;
			this.name = name;
			this.sortOrders = sortOrders;
			this.nullOrders = nullOrders;
		}

		protected Wjj(string name, Wnd parent) : this(name, parent, false, null, null)
		{
		}

		protected Wjj(string name, Wnd parent, bool unique) : this(name, parent, unique, null, null)
		{
		}

		/// <summary>
		/// Returns orders unchanged when its length already reaches ts(). Otherwise a new array
		/// keeps the given entries and fills the rest with 1, so {-1} with ts() of 3 becomes {-1,
		/// 1, 1}, and null with ts() of 2 becomes {1, 1}.
		/// </summary>
		private int[] PadOrders(int[] orders)
		{
			if (orders == null || orders.Length < this.ts())
			{
				int[] array = new int[this.ts()];
				int num = 0;
				if (orders != null)
				{
					while (num < orders.Length)
					{
						array[num] = orders[num];
						num++;
					}
				}
				while (num < array.Length)
				{
					array[num] = 1;
					num++;
				}
				return array;
			}
			return orders;
		}

		protected bool S()
		{
			return this.unique;
		}

		protected int[] C()
		{
			return this.sortOrders;
		}

		protected int[] M()
		{
			return this.nullOrders;
		}

		public void tt(object b)
		{
		}

		/// <summary>
		/// Returns true once any child, read from the im() snapshot as a WnL, accepts the value; a
		/// null value or an empty list gives false.
		/// </summary>
		public bool tF(object value)
		{
			bool result;
			if (value == null)
			{
				result = false;
			}
			else
			{
				using (WXL<WnQ> wxl = this.im().X())
				{
					while (wxl.MoveNext())
					{
						Wnd wnd = wxl.Current;
						if (((WnL)wnd).tF(value))
						{
							return true;
						}
					}
				}
				result = false;
			}
			return result;
		}

		public bool tF(jBS<object> values)
		{
			bool result;
			if (values == null)
			{
				result = false;
			}
			else
			{
				using (WXL<object> wxl = values.X())
				{
					while (wxl.MoveNext())
					{
						object value = wxl.Current;
						if (this.tF(value))
						{
							return true;
						}
					}
				}
				result = false;
			}
			return result;
		}

		public virtual Wjn FW(bool unique)
		{
			return Wjj.S(unique, this.name, null, this.sortOrders, this.nullOrders);
		}

		public Wnd ia()
		{
			return this.parent;
		}

		/// <summary>
		/// Matches oldItem by reference and puts newItem at its index; a null oldItem appends
		/// instead, and an oldItem not in the list leaves it unchanged. The method returns right
		/// after Remove and U, so the enumerator never advances over the changed list.
		/// </summary>
		public virtual void Wk(WnQ oldItem, WnQ newItem)
		{
			if (oldItem == null)
			{
				this.Add(newItem);
				return;
			}
			int num = 0;
			using (WXL<Wnh> wxl = this.X())
			{
				while (wxl.MoveNext())
				{
					Wnh wnh = wxl.Current;
					if ((object)wnh == (object)oldItem)
					{
						this.Remove(oldItem);
						this.U(num, newItem);
						return;
					}
					num++;
				}
			}
		}

		public bool iW()
		{
			using (WXL<Wnh> wxl = this.X())
			{
				while (wxl.MoveNext())
				{
					if (!((Wnd)wxl.Current).iW())
					{
						return false;
					}
				}
			}
			return true;
		}

		public virtual bool iH()
		{
			return false;
		}

		public virtual bool @in()
		{
			return false;
		}

		public bool ig()
		{
			return false;
		}

		public bool iu()
		{
			return false;
		}

		public bool it()
		{
			return this.ia() != null && this.ia().it();
		}

		public bool iF()
		{
			return this.ia() != null && this.ia().iF();
		}

		public virtual bool ii()
		{
			return this.ia() != null && this.ia().ii();
		}

		public virtual void ti(WpE b)
		{
		}

		/// <summary>
		/// Padding comes first so that Fm can index both arrays for every position; each child then
		/// gets the same context.
		/// </summary>
		public void tP(WjS context)
		{
			this.sortOrders = this.PadOrders(this.sortOrders);
			this.nullOrders = this.PadOrders(this.nullOrders);
			using (WXL<Wnh> wxl = this.X())
			{
				while (wxl.MoveNext())
				{
					Wnh wnh = wxl.Current;
					((WnQ)wnh).tP(context);
				}
			}
		}

		public Wnh tr(Wnu context)
		{
			Wjn wjn = this.FW(this.unique);
			using (WXL<Wnh> wxl = this.X())
			{
				while (wxl.MoveNext())
				{
					Wnh wnh = wxl.Current;
					Wnh wnh2 = ((WnQ)wnh).tr(context);
					wjn.tz(wnh2);
				}
			}
			return wjn;
		}

		public Wnh tO(Wnu context)
		{
			return this;
		}

		/// <summary>
		/// Unlike tr, this always builds a non-unique copy, holding each child's tO result.
		/// </summary>
		public Wnh h(Wnu context)
		{
			Wjn wjn = this.FW(false);
			using (WXL<Wnh> wxl = this.X())
			{
				while (wxl.MoveNext())
				{
					Wnh wnh = wxl.Current;
					wjn.tz(((WnQ)wnh).tO(context));
				}
			}
			return wjn;
		}

		public void tn(object b)
		{
		}

		public void tg(object b)
		{
		}

		public bool Fj()
		{
			using (WXL<Wnh> wxl = this.X())
			{
				while (wxl.MoveNext())
				{
					Wnh wnh = wxl.Current;
					if (!wnh.Fj())
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A null other ranks as int.MaxValue; otherwise the difference of hash codes decides.
		/// </summary>
		public virtual int tu(Wnh other)
		{
			return (other == null) ? int.MaxValue : (this.GetHashCode() - other.GetHashCode());
		}

		/// <summary>
		/// Returns the first nonzero child result multiplied by sortOrders[i], and also by
		/// nullOrders[i] when both items report Fj false. For example, a result of 3 with
		/// sortOrders[i] of -1 gives -3, and with nullOrders[i] of -1 and both Fj false it gives 3.
		/// other must hold at least ts() items. When all items tie, a unique list returns 0 and a
		/// non-unique one returns the ij() difference.
		/// </summary>
		public int Fm(Wjn other)
		{
			if (other == null)
			{
				return int.MaxValue;
			}
			if ((object)this == (object)other)
			{
				return 0;
			}
			for (int i = 0; i < this.ts(); i++)
			{
				Wnh wnh = this.gj(i);
				Wnh y = other.gj(i);
				int num = wnh.tu(y);
				if (num != 0)
				{
					num *= this.sortOrders[i];
					if (!y.Fj() && !wnh.Fj())
					{
						num *= this.nullOrders[i];
					}
					return num;
				}
			}
			return this.unique ? 0 : (this.ij() - other.ij());
		}

		public int Fz()
		{
			return Wna.tY.L.y();
		}

		public int ix()
		{
			return -99;
		}

		/// <summary>
		/// Every item must be a WnQ, since each one is cast while it is copied.
		/// </summary>
		public jBS<WnQ> im()
		{
			jBS<WnQ> jBS = new jBS<WnQ>();
			using (WXL<Wnh> wxl = this.X())
			{
				while (wxl.MoveNext())
				{
					Wnh item = wxl.Current;
					jBS.Add((WnQ)item);
				}
			}
			return jBS;
		}

		public string ib()
		{
			return null;
		}

		public string @is()
		{
			return null;
		}

		public int ir()
		{
			return this.position;
		}

		public void ts(int position)
		{
			this.position = position;
		}

		public void tb(int b)
		{
		}

		public int iP()
		{
			return int.MaxValue;
		}

		/// <summary>
		/// An index outside 0..ts()-1 yields a jQF built from id(), ib() and is(), with a null is()
		/// replaced by an empty string. A valid index defers to that child's Wq with index 0.
		/// </summary>
		public jXC Wq(int ordinal, int index)
		{
			if (index < 0 || index >= this.ts())
			{
				string text = this.@is();
				if (text == null)
				{
					text = "";
				}
				return new jQF(ordinal, "", "", text, text, this.id(), this.ib(), 13, 0, this.ts(), 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
			return ((WnQ)this.gj(index)).Wq(ordinal, 0);
		}

		public string id()
		{
			return this.name;
		}

		public Wnd[] iO()
		{
			jBS<Wnd> jBS = new jBS<Wnd>();
			int num = 0;
			using (WXL<WnQ> wxl = this.im().X())
			{
				while (wxl.MoveNext())
				{
					Wnd wnd = wxl.Current;
					Wnd[] array = wnd.iO();
					foreach (Wnd item in array)
					{
						jBS.Add(item);
					}
					num += array.Length;
				}
			}
			return jBS.ud(typeof(Wnd));
		}

		public bool tY(Wnd other)
		{
			return FO.mj(this.id(), other.id()) && WnX.v(this, other);
		}

		public void tc(Wnh b)
		{
		}

		public Wnh iY()
		{
			return null;
		}

		public virtual bool ic()
		{
			return false;
		}

		public bool iE()
		{
			return false;
		}

		/// <summary>
		/// Sets both arrays without padding, so unless tP runs afterward they must be at least ts()
		/// long for Fm.
		/// </summary>
		public void G(int[] sortOrders, int[] nullOrders)
		{
			this.sortOrders = sortOrders;
			this.nullOrders = nullOrders;
		}

		public virtual void FH(WpE b)
		{
		}

		private static int instanceCounter = 0;

		/// <summary>
		/// May be null, as in copies made by FW; it, iF and ii check for this.
		/// </summary>
		private Wnd parent;

		private bool unique;

		private string name;

		private int[] sortOrders;

		private int[] nullOrders;

		private int position = -1;
	}
}
