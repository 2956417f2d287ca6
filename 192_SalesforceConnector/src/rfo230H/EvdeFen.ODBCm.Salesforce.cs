/*
 * Builds ordered rows of values that also act as expression trees, with constant and three-state
 * boolean values and a cancellation flag. AMR holds the list together with an integer key, and AMo
 * layers expressions on top of it: Ky and Kw evaluate each child against a row and gather the
 * results into a new AMM made by bP. Rows compare position by position, and Pl scales the first
 * difference by per-position weight arrays that Ko pads first, so Ko must run before any weighted
 * comparison. AMI evaluates two operands and hands both results to subclass hooks. AMM turns rows
 * that hold AQc items into one row per variant through repeated bl calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace rfo230H
{
	/// <summary>
	/// Ordered list of values with an integer key, a settable current key and a per-instance
	/// serial; adding through bN flattens one level of nested AsZ rows.
	/// </summary>
	internal class AMR : IcB<Asc>, AsZ, IList<Asc>, ICollection<Asc>, IEnumerable<Asc>, IEnumerable
	{
		/// <summary>
		/// Shared by AMR and every subclass; each construction takes the next value as its serial.
		/// </summary>
		private static int instanceCounter;

		private static long modulus;

		private int key;

		private int currentKey = 0;

		/// <summary>
		/// Set in a field initializer, so a copy made through the protected constructor gets a
		/// fresh serial rather than the source's.
		/// </summary>
		private int serial = AMR.instanceCounter++;

		static AMR()
		{
			AMR.instanceCounter = 0;
			AMR.modulus = 4294967291L;
		}

		public AMR(int key)
		{
			this.key = key;
			this.currentKey = key;
		}

		/// <summary>
		/// Copies by re-adding each item through bN, so any item that is itself an AsZ is flattened
		/// into this list; then both keys are taken from the source.
		/// </summary>
		protected AMR(AsZ source)
		{
			foreach (Asc item in source)
			{
				this.bN(item);
			}
			this.key = source.UU();
			this.currentKey = source.Uw();
		}

		public int UU()
		{
			int value = this.key;
			return value;
		}

		public int Uw()
		{
			int value = this.currentKey;
			return value;
		}

		public void bA(int value)
		{
			this.currentKey = value;
		}

		/// <summary>
		/// Virtual, so Uy returns whatever copy the runtime type's override builds; this version
		/// yields a plain AMR.
		/// </summary>
		protected virtual AMR Ui()
		{
			AMR copy = new AMR(this);
			return copy;
		}

		public AsZ Uy()
		{
			AsZ copy = this.Ui();
			return copy;
		}

		/// <summary>
		/// Only one level is flattened: items of a nested AsZ go through Add, not bN, so an AsZ
		/// inside them is added whole.
		/// </summary>
		public virtual void bN(Asc value)
		{
			if (!(value is AsZ))
			{
				this.Add(value);
			}
			else
			{
				foreach (Asc item in (AsZ)value)
				{
					this.Add(item);
				}
			}
		}

		public void bs(Asc value)
		{
			this.W(0, value);
		}

		/// <summary>
		/// Order-sensitive hash that starts at 1 and folds each item as 31*hash + itemHash, with
		/// null adding 0. For item hashes 2 then 3 it gives 31*1+2=33, then 31*33+3=1026; in the
		/// reverse order it gives 34, then 1056.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 1;
			xxt<Asc> enumerator = this.a();
			try
			{
				while (enumerator.MoveNext())
				{
					object item = enumerator.Current;
					hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return hash;
		}

		/// <summary>
		/// Squares the value modulo the modulus field and returns the complement for inputs above
		/// half the modulus; inputs at or above the modulus pass through unchanged. For example, 5
		/// gives 25 because it lies in the lower half.
		/// </summary>
		private long Permute(long value)
		{
			long residue;
			long result;
			if (value >= AMR.modulus)
			{
				result = value;
			}
			else
			{
				residue = value * value % AMR.modulus;
				result = (value <= AMR.modulus / 2L ? residue : AMR.modulus - residue);
			}
			return result;
		}

		public void bm(AsZ other)
		{
			foreach (Asc item in other)
			{
				this.bN(item);
			}
			// Mixes the other row's key into this one: Permute is applied, 1000000 is added,
			// Permute is applied again, and the cast to int keeps only the low 32 bits before the
			// addition. With other.UU() = 2 the inner Permute gives 4, so the outer one receives
			// 1000004.
			this.key = this.key + (int)this.Permute(this.Permute((long)other.UU()) + (long)1000000);
		}

		public object rf()
		{
			// Boxes the same order-sensitive hash that GetHashCode computes, so rows holding equal
			// items in the same order give equal values.
			object hash = this.GetHashCode();
			return hash;
		}

		public int Uo()
		{
			int value = this.serial;
			return value;
		}
	}

	/// <summary>
	/// Abstract two-operand node; evaluation runs both operands on the row and passes their results
	/// to Pg on the Ky path or PH on the Kw path.
	/// </summary>
	internal abstract class AMI : AsV
	{
		private Asg left;

		private Asg right;

		/// <summary>
		/// Lazily built list of the non-null operands; reset to null whenever an operand changes so
		/// rr rebuilds it.
		/// </summary>
		private IcB<Asg> children;

		protected AMI(string name, Asf parent) : base(name, parent)
		{
		}

		internal void F(Asg operand)
		{
			this.left = operand;
			this.children = null;
		}

		internal void n(Asg operand)
		{
			this.right = operand;
			this.children = null;
		}

		internal Asg UQ()
		{
			Asg operand = this.left;
			return operand;
		}

		internal Asg UT()
		{
			Asg operand = this.right;
			return operand;
		}

		/// <summary>
		/// Operands are matched by reference; if the same node is both operands, both are replaced.
		/// </summary>
		public override void PN(Asg oldOperand, Asg newOperand)
		{
			if (this.left == oldOperand)
			{
				this.F(newOperand);
			}
			if (this.right == oldOperand)
			{
				this.n(newOperand);
			}
		}

		/// <summary>
		/// A missing operand counts as passing; only operands that are present are asked.
		/// </summary>
		public override bool rU()
		{
			bool result = (this.left == null || this.left.rU()) && (this.right == null || this.right.rU());
			return result;
		}

		public override void Ko(AQu context)
		{
			if (this.left != null)
			{
				this.left.Ko(context);
			}
			if (this.right != null)
			{
				this.right.Ko(context);
			}
		}

		/// <summary>
		/// With both operands null no list is built and null is returned, so callers must handle a
		/// null result; otherwise left comes before right.
		/// </summary>
		public override IcB<Asg> rr()
		{
			IcB<Asg> result;
			if (this.children == null)
			{
				if (this.left != null || this.right != null)
				{
					this.children = new IcB<Asg>();
					if (this.left != null)
					{
						this.children.Add(this.left);
					}
					if (this.right != null)
					{
						this.children.Add(this.right);
					}
				}
				result = this.children;
			}
			else
			{
				result = this.children;
			}
			return result;
		}

		protected override Asc bd(AsZ row)
		{
			// Both operands are dereferenced right after this line, so each must have been set
			// through F and n before evaluation.
			AssertHelper.L(this.left != null && this.right != null);
			Asc result = this.Pg(this.left.Ky(row), this.right.Ky(row));
			return result;
		}

		public override Asc Kw(AsZ row)
		{
			AssertHelper.L(this.left != null && this.right != null);
			Asc result = this.PH(this.left.Kw(row), this.right.Kw(row));
			return result;
		}

		protected abstract Asc Pg(Asc leftValue, Asc rightValue);

		protected abstract Asc PH(Asc leftValue, Asc rightValue);
	}

	/// <summary>
	/// Constant value paired with fixed display text; the static fields are shared instances for 1,
	/// null and two zeros built with type codes 11 and 12.
	/// </summary>
	internal class AMA : Asn
	{
		public static AMA A;

		public static AMA c;

		public static AMA k;

		public static AMA T;

		private string displayText;

		static AMA()
		{
			AMA.A = new AMA(1, "1");
			AMA.c = new AMA(null, "<null>");
			AMA.k = new AMA(0, "0", 11, false);
			AMA.T = new AMA(0L, "0", 12, false);
		}

		/// <summary>
		/// Defaults the type code to -99, the same code rH returns for rows, and sets the flag to
		/// false.
		/// </summary>
		public AMA(object value, string text) : this(value, text, -99, false)
		{
		}

		public AMA(object value, string text, int typeCode, bool flag) : base(value, typeCode, flag)
		{
			this.displayText = text;
		}

		public virtual Asc UQ()
		{
			Asc copy = new AMA(this.rf(), this.displayText, this.rH(), false);
			return copy;
		}

		/// <summary>
		/// Ignored on this type; Kl is the only path here that reaches the base KH.
		/// </summary>
		public override void KH(object value)
		{
		}

		public override void Kl(object value)
		{
			base.KH(value);
		}

		public override string ToString()
		{
			// Falls back to the null sentinel's text "<null>"; the sentinel has its own text set,
			// so this does not recurse.
			string text = (this.displayText == null ? AMA.c.ToString() : this.displayText);
			return text;
		}
	}

	/// <summary>
	/// Three-state boolean constant: r holds true, o holds false and F holds no value, shown as
	/// "&lt;null&gt;".
	/// </summary>
	internal class AMx : AMA
	{
		public static AMx r;

		public static AMx o;

		public static AMx F;

		static AMx()
		{
			AMx.r = new AMx(true);
			AMx.o = new AMx(false);
			AMx.F = new AMx();
		}

		private AMx() : base(null, null)
		{
		}

		private AMx(bool value) : base(value, (value ? "true" : "false"))
		{
		}

		/// <summary>
		/// Three-valued OR: r if either side equals r, o only when both equal o, otherwise F. For
		/// example, Y(o, F) is F and Y(F, r) is r.
		/// </summary>
		public static AMx Y(Asc left, Asc right)
		{
			AMx result;
			if (!left.Equals(AMx.r) && !right.Equals(AMx.r))
			{
				result = (!left.Equals(AMx.o) || !right.Equals(AMx.o) ? AMx.F : AMx.o);
			}
			else
			{
				result = AMx.r;
			}
			return result;
		}

		/// <summary>
		/// Three-valued AND: r only when both equal r, o if either equals o, otherwise F. For
		/// example, M(o, F) is o and M(r, F) is F.
		/// </summary>
		public static AMx M(Asc left, Asc right)
		{
			AMx result;
			if (!left.Equals(AMx.r) || !right.Equals(AMx.r))
			{
				result = (!left.Equals(AMx.o) && !right.Equals(AMx.o) ? AMx.F : AMx.o);
			}
			else
			{
				result = AMx.r;
			}
			return result;
		}

		/// <summary>
		/// Fixed hash per state: int.MaxValue for true, 0 for false and -2147483647 for no value.
		/// </summary>
		public override int GetHashCode()
		{
			object value = this.rf();
			int hash = (value == null ? -2147483647 : ((bool)value ? 2147483647 : 0));
			return hash;
		}

		public override string ToString()
		{
			string text = (this.rf() != null ? base.ToString() : AMA.c.ToString());
			return text;
		}

		public override Asc UQ()
		{
			object value = this.rf();
			// The no-value state is copied through the private parameterless constructor, so the
			// copy also has null value and null text.
			Asc copy = (value != null ? new AMx((bool)value) : new AMx());
			return copy;
		}
	}

	internal class AMy : Exception
	{
		public AMy()
		{
		}
	}

	internal class AMB
	{
		private bool cancelled;

		public AMB()
		{
		}

		public void C()
		{
			this.cancelled = true;
		}

		public void I()
		{
			if (this.cancelled)
			{
				throw new AMy();
			}
		}

		public void a()
		{
			this.cancelled = false;
		}
	}

	/// <summary>
	/// Abstract row that is both a list of child expressions and a value; evaluating it fills a new
	/// AMM from bP with each child's result, and comparisons walk the items position by position.
	/// </summary>
	internal abstract class AMo : AMR, Asg, Asf, AsW, AMH, IList<Asc>, ICollection<Asc>, IEnumerable<Asc>, IEnumerable, Asc
	{
		/// <summary>
		/// Separate from AMR's counter; its value becomes the row's key, so rows built later get
		/// larger keys, and Pl uses the keys to break ties.
		/// </summary>
		private static int instanceCount;

		private Asf parent;

		private bool ignoreOrder;

		private string name;

		/// <summary>
		/// Per-position multipliers that Pl applies to a nonzero comparison; stays null until Ko
		/// pads it unless a caller supplies it.
		/// </summary>
		private int[] weights;

		/// <summary>
		/// Extra per-position multipliers that Pl applies when either compared value reports rP.
		/// </summary>
		private int[] nullWeights;

		/// <summary>
		/// Starts at -1 and changes only through KU.
		/// </summary>
		private int position;

		public static AMM L(bool ignoreOrder, string name, Asf parent, int[] weights, int[] nullWeights)
		{
			AMM row = new AMM(ignoreOrder, name, parent, weights, nullWeights);
			return row;
		}

		/// <summary>
		/// The key is read before the counter is incremented, so the first row gets key 0.
		/// </summary>
		protected AMo(string name, Asf parent, bool ignoreOrder, int[] weights, int[] nullWeights) : base(AMo.instanceCount)
		{
			this.position = -1;
			AMo.instanceCount = AMo.instanceCount + 1;
			this.parent = parent;
			this.ignoreOrder = ignoreOrder;
			this.name = name;
			this.weights = weights;
			this.nullWeights = nullWeights;
		}

		protected AMo(string name, Asf parent) : this(name, parent, false, null, null)
		{
		}

		protected AMo(string name, Asf parent, bool ignoreOrder) : this(name, parent, ignoreOrder, null, null)
		{
		}

		/// <summary>
		/// Returns source itself when it already has Kw() entries or more; otherwise copies it into
		/// a new array of Kw() entries and fills the rest with 1. A null source gives all ones, and
		/// {2} with three positions gives {2,1,1}.
		/// </summary>
		private int[] ExpandWeights(int[] source)
		{
			int[] expanded;
			int index;
			int[] result;
			if (source != null && source.Length >= this.Kw())
			{
				result = source;
			}
			else
			{
				expanded = new int[this.Kw()];
				index = 0;
				if (source != null)
				{
					while (index < source.Length)
					{
						expanded[index] = source[index];
						index++;
					}
				}
				while (index < expanded.Length)
				{
					expanded[index] = 1;
					index++;
				}
				result = expanded;
			}
			return result;
		}

		protected bool e()
		{
			bool value = this.ignoreOrder;
			return value;
		}

		protected int[] M()
		{
			int[] value = this.weights;
			return value;
		}

		protected int[] a()
		{
			int[] value = this.nullWeights;
			return value;
		}

		public void bf(bool value)
		{
			this.ignoreOrder = value;
		}

		public void KX(object value)
		{
		}

		/// <summary>
		/// A null value never matches; otherwise this is true as soon as any child from rr reports
		/// a match, so an empty row gives false.
		/// </summary>
		public bool KK(object value)
		{
			if (value == null)
			{
				return false;
			}
			xxt<Asg> enumerator = this.rr().a();
			try
			{
				while (enumerator.MoveNext())
				{
					Asf child = enumerator.Current;
					if (((AsW)child).KK(value))
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return false;
		}

		public bool KK(IcB<object> values)
		{
			if (values == null)
			{
				return false;
			}
			xxt<object> enumerator = values.a();
			try
			{
				while (enumerator.MoveNext())
				{
					object value = enumerator.Current;
					if (this.KK(value))
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// The new row has no parent but keeps this row's name and the same weight array objects,
		/// passed by reference.
		/// </summary>
		public virtual AMH bP(bool ignoreOrder)
		{
			AMH row = AMo.L(ignoreOrder, this.name, null, this.weights, this.nullWeights);
			return row;
		}

		public Asf rb()
		{
			Asf value = this.parent;
			return value;
		}

		/// <summary>
		/// A null oldChild appends newChild. Otherwise oldChild is located by reference while its
		/// position is counted, then removed, and that position is passed with newChild to W; if it
		/// is not found, nothing changes.
		/// </summary>
		public virtual void PN(Asg oldChild, Asg newChild)
		{
			if (oldChild != null)
			{
				int index = 0;
				xxt<Asc> enumerator = base.a();
				try
				{
					while (enumerator.MoveNext())
					{
						if ((object)enumerator.Current != (object)oldChild)
						{
							index++;
						}
						else
						{
							this.Remove(oldChild);
							this.W(index, (Asc)newChild);
							return;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				return;
			}
			else
			{
				this.Add(newChild);
				return;
			}
		}

		/// <summary>
		/// An empty row returns true.
		/// </summary>
		public bool rU()
		{
			xxt<Asc> enumerator = base.a();
			try
			{
				while (enumerator.MoveNext())
				{
					if (!((Asf)enumerator.Current).rU())
					{
						return false;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return true;
		}

		public virtual bool ro()
		{
			bool result = false;
			return result;
		}

		public virtual bool ry()
		{
			bool result = false;
			return result;
		}

		public bool rw()
		{
			bool result = false;
			return result;
		}

		public bool ri()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// These four checks defer to the parent and are false for a row without one; AMM overrides
		/// rJ and rc.
		/// </summary>
		public bool rQ()
		{
			bool result = this.rb() != null && this.rb().rQ();
			return result;
		}

		public bool rT()
		{
			bool result = this.rb() != null && this.rb().rT();
			return result;
		}

		public virtual bool rJ()
		{
			bool result = this.rb() != null && this.rb().rJ();
			return result;
		}

		public virtual bool rc()
		{
			bool result = this.rb() != null && this.rb().rc();
			return result;
		}

		public virtual void Kb(AQR rows)
		{
		}

		public virtual void Ko(AQu context)
		{
			// Pl indexes both arrays at every compared position, so this padding must happen
			// before any weighted comparison.
			this.weights = this.ExpandWeights(this.weights);
			this.nullWeights = this.ExpandWeights(this.nullWeights);
			xxt<Asc> enumerator = base.a();
			try
			{
				while (enumerator.MoveNext())
				{
					((Asg)enumerator.Current).Ko(context);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		public virtual Asc Ky(AsZ row)
		{
			// Results are added through bN, so a child result that is itself an AsZ is flattened
			// into the new row.
			AMH result = this.bP(this.ignoreOrder);
			xxt<Asc> enumerator = base.a();
			try
			{
				while (enumerator.MoveNext())
				{
					Asc child = enumerator.Current;
					result.bN(((Asg)child).Ky(row));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			Asc value = result;
			return value;
		}

		public virtual Asc Kw(AsZ row)
		{
			Asc value = this;
			return value;
		}

		/// <summary>
		/// Same as Ky except that each child is evaluated with Kw and the new row always has
		/// ignoreOrder false.
		/// </summary>
		public Asc R(AsZ row)
		{
			AMH result = this.bP(false);
			xxt<Asc> enumerator = base.a();
			try
			{
				while (enumerator.MoveNext())
				{
					Asc child = enumerator.Current;
					result.bN(((Asg)child).Kw(row));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			Asc value = result;
			return value;
		}

		public void KH(object value)
		{
		}

		public void Kl(object value)
		{
		}

		/// <summary>
		/// True only when every item reports rP; an empty row returns true.
		/// </summary>
		public bool rP()
		{
			xxt<Asc> enumerator = base.a();
			try
			{
				while (enumerator.MoveNext())
				{
					if (!enumerator.Current.rP())
					{
						return false;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return true;
		}

		protected virtual int bg(Asc other)
		{
			// CompareTo on ints yields only -1, 0 or 1, so this serves as a quick pre-check before
			// the element walk.
			int difference = this.GetHashCode().CompareTo(other.GetHashCode());
			return difference;
		}

		/// <summary>
		/// A null other gives int.MaxValue and the same reference gives 0. Unless context.wX() is
		/// true, differing hash codes decide the order first; otherwise, or when the hashes match,
		/// items are compared pairwise up to this row's Kw() and the first nonzero result wins.
		/// other is cast to AMH and must hold at least as many items.
		/// </summary>
		public virtual int Pd(Asc other, AQu context)
		{
			int difference;
			AMH otherRow;
			int index;
			Asc value;
			Asc otherValue;
			int comparison;
			int result;
			if (other == null)
			{
				result = 2147483647;
			}
			else if ((object)this != (object)other)
			{
				if (!context.wX() && (difference = this.bg(other)) != 0)
				{
					result = difference;
				}
				else
				{
					otherRow = (AMH)other;
					index = 0;
					while (index < this.Kw())
					{
						value = this.lZ(index);
						otherValue = otherRow.lZ(index);
						comparison = value.Pd(otherValue, context);
						if (comparison != 0)
						{
							return comparison;
						}
						index++;
					}
					result = 0;
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Compares pairwise like Pd but without the hash pre-check. The first nonzero result is
		/// multiplied by that position's weight and, if either value reports rP, by its null weight
		/// too, so -1 with weight 2 and null weight 3 becomes -6. Rows equal at every position tie
		/// at 0 when ignoreOrder is set; otherwise the difference of their UU keys decides.
		/// </summary>
		public virtual int Pl(AMH other, AQu context)
		{
			int index;
			Asc value;
			Asc otherValue;
			int comparison;
			int result;
			if (other == null)
			{
				result = 2147483647;
			}
			else if ((object)this != (object)other)
			{
				index = 0;
				while (index < this.Kw())
				{
					value = this.lZ(index);
					otherValue = other.lZ(index);
					comparison = value.Pd(otherValue, context);
					if (comparison != 0)
					{
						comparison = comparison * this.weights[index];
						if (otherValue.rP() || value.rP())
						{
							comparison = comparison * this.nullWeights[index];
						}
						return comparison;
					}
					index++;
				}
				result = (this.ignoreOrder ? 0 : this.UU() - other.UU());
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public int rg()
		{
			int value = AsP.cw.Q.t();
			return value;
		}

		public int rH()
		{
			// The same -99 code that AMA uses by default.
			int value = -99;
			return value;
		}

		/// <summary>
		/// Builds a fresh list on each call; every item must be an Asg or the cast throws.
		/// </summary>
		public IcB<Asg> rr()
		{
			IcB<Asg> children = new IcB<Asg>();
			xxt<Asc> enumerator = base.a();
			try
			{
				while (enumerator.MoveNext())
				{
					children.Add((Asg)enumerator.Current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return children;
		}

		public string rv()
		{
			string value = null;
			return value;
		}

		public string rE()
		{
			string value = null;
			return value;
		}

		public int Ud()
		{
			int value = this.position;
			return value;
		}

		public virtual void KU(int value)
		{
			this.position = value;
		}

		public void Kr(int value)
		{
		}

		public int rZ()
		{
			int value = 2147483647;
			return value;
		}

		/// <summary>
		/// An index outside 0..Kw()-1 describes the whole row as one column built from its name and
		/// item count; a valid index asks that item for its column with sub-index 0.
		/// </summary>
		public virtual IZf Ps(int ordinal, int index)
		{
			string label;
			IZf column;
			if (index < 0 || index >= this.Kw())
			{
				// rE returns null on this class, so the label ends up empty.
				label = this.rE();
				if (label == null)
				{
					label = "";
				}
				column = new ARt(ordinal, "", "", label, label, this.rK(), this.rv(), 13, 0, this.Kw(), 0, 0, false, false, false, true, true, false, false, null, null, null);
			}
			else
			{
				column = ((Asg)this.lZ(index)).Ps(ordinal, 0);
			}
			return column;
		}

		public string rK()
		{
			string value = this.name;
			return value;
		}

		/// <summary>
		/// Concatenates the UN results of every child in child order.
		/// </summary>
		public virtual Asf[] UN()
		{
			IcB<Asf> sources = new IcB<Asf>();
			xxt<Asg> enumerator = this.rr().a();
			try
			{
				while (enumerator.MoveNext())
				{
					Asf[] childSources = enumerator.Current.UN();
					for (int i = 0; i < childSources.Length; i++)
					{
						sources.Add(childSources[i]);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			Asf[] result = sources.q(typeof(Asf));
			return result;
		}

		/// <summary>
		/// The names are compared first through Ec.IC, and Ask.j runs only when that passes.
		/// </summary>
		public bool Pm(Asf other, AQu context)
		{
			bool result;
			if (!Ec.IC(this.rK(), other.rK()))
			{
				result = false;
			}
			else
			{
				result = Ask.j(this, other, context);
			}
			return result;
		}

		public void Ki(Asc value)
		{
		}

		public Asc Us()
		{
			Asc value = null;
			return value;
		}

		public virtual bool UA()
		{
			bool result = false;
			return result;
		}

		public bool Uf()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Stores the arrays as given; they are padded only on the next Ko.
		/// </summary>
		public void C(int[] weights, int[] nullWeights)
		{
			this.weights = weights;
			this.nullWeights = nullWeights;
		}

		public virtual void bH(AQR rows)
		{
		}

		public virtual void Um()
		{
		}
	}

	/// <summary>
	/// Row bound to an AQu context that controls its equality and hashing.
	/// </summary>
	internal class AMu : AMo
	{
		public static string A = "ROWVALUE";

		private AQu context;

		public AMu(string name, Asf parent, AQu context) : base(name, parent)
		{
			this.context = context;
		}

		public AMu(AQu context) : this("", null, context)
		{
		}

		/// <summary>
		/// When there is a parent, the position is recorded there and this row's own position stays
		/// unchanged.
		/// </summary>
		public override void KU(int value)
		{
			if (this.rb() == null)
			{
				base.KU(value);
			}
			else
			{
				this.rb().KU(value);
			}
		}

		/// <summary>
		/// Equal when Pd under the stored context returns 0; other is cast to Asc first.
		/// </summary>
		public override bool Equals(object other)
		{
			bool result = this.Pd((Asc)other, this.context) == 0;
			return result;
		}

		public override int GetHashCode()
		{
			int result;
			// When wX() is true, string values are lowercased before hashing, so rows whose
			// strings differ only in letter case hash the same. Each item's rf() value is hashed
			// rather than the item, and null items are skipped instead of being folded in as 0 as
			// the base hash does.
			if (!this.context.wX())
			{
				result = base.GetHashCode();
			}
			else
			{
				int hash = 1;
				xxt<Asc> enumerator = ((IcB<Asc>)this).a();
				try
				{
					while (enumerator.MoveNext())
					{
						Asc item = enumerator.Current;
						if (item != null)
						{
							object value = item.rf();
							if (value is string)
							{
								value = ((string)value).ToLower();
							}
							hash = 31 * hash + (value == null ? 0 : value.GetHashCode());
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
				result = hash;
			}
			return result;
		}
	}

	/// <summary>
	/// A row that is always created without a parent.
	/// </summary>
	internal sealed class AMt : AMu, AME, AsZ, IList<Asc>, ICollection<Asc>, IEnumerable<Asc>, IEnumerable, Asc
	{
		public AMt(string name, AQu context) : base(name, null, context)
		{
		}
	}

	internal sealed class AMD : AMo
	{
		public AMD(string name, Asf parent) : base(name, parent)
		{
		}
	}

	/// <summary>
	/// Row that may hold AQc items, each offering several variants; bl walks the variant indexes
	/// and yields one row per index.
	/// </summary>
	internal class AMM : AMo, AMs, AMH, IList<Asc>, ICollection<Asc>, IEnumerable<Asc>, IEnumerable, Asc
	{
		/// <summary>
		/// Set once any AQc is added or an Agu replaces a child, and never cleared.
		/// </summary>
		private bool hasExpandable;

		/// <summary>
		/// Largest wi() seen among the added AQc items.
		/// </summary>
		private int variantCount = 0;

		/// <summary>
		/// Next variant index bl will produce; reset to 0 by bl(false).
		/// </summary>
		private int variantIndex = 0;

		public AMM(bool ignoreOrder, string name, Asf parent, int[] weights, int[] nullWeights) : base(name, parent, ignoreOrder, weights, nullWeights)
		{
		}

		protected AMM(string name, Asf parent) : base(name, parent)
		{
		}

		/// <summary>
		/// Only the value passed in is tested for AQc, not the items it may be flattened into.
		/// </summary>
		public override void bN(Asc value)
		{
			base.bN(value);
			if (value is AQc)
			{
				this.hasExpandable = true;
				AQc expandable = (AQc)value;
				int count = expandable.wi();
				if (this.variantCount < count)
				{
					this.variantCount = count;
				}
			}
		}

		public override void PN(Asg oldChild, Asg newChild)
		{
			base.PN(oldChild, newChild);
			this.hasExpandable = (this.hasExpandable || newChild is Agu);
		}

		public override bool rJ()
		{
			bool result = this.hasExpandable;
			return result;
		}

		/// <summary>
		/// Always false here, unlike the base version, which defers to the parent.
		/// </summary>
		public override bool rc()
		{
			bool result = false;
			return result;
		}

		/// <summary>
		/// Variant iterator: call with false to start and with true for each next row, and null
		/// means there are no more. Without expandable items, bl(true) returns this row and
		/// bl(false) returns null.
		/// </summary>
		public AMs bl(bool next)
		{
			AMs result;
			if (!this.rJ())
			{
				result = (next ? this : null);
			}
			else
			{
				if (!next)
				{
					this.variantIndex = 0;
				}
				if (this.variantIndex < this.variantCount)
				{
					// With a single variant the row itself is returned unchanged; with more, a
					// fresh row sharing name, parent and weights is filled for each variant, with
					// each AQc replaced by its od(variantIndex) value.
					bool copy = this.variantCount > 1;
					AMM target = (copy ? AMo.L(this.e(), this.rK(), this.rb(), this.M(), this.a()) : this);
					AMM row;
					do
					{
						row = target;
						if (copy)
						{
							row.Clear();
						}
						xxt<Asc> enumerator = ((IcB<Asc>)this).a();
						try
						{
							while (enumerator.MoveNext())
							{
								Asc item = enumerator.Current;
								Asc value = item;
								if (item is AQc)
								{
									AQc expandable = (AQc)item;
									value = expandable.od(this.variantIndex);
									if (expandable.wQ())
									{
										// An item reporting wQ() discards this variant; the loop
										// moves on to the next index until a row is built or the
										// variants run out.
										row = null;
										break;
									}
								}
								if (copy)
								{
									row.bN(value);
								}
							}
						}
						finally
						{
							if (enumerator != null)
							{
								((IDisposable)enumerator).Dispose();
							}
						}
						// Advanced even for discarded variants. With three variants, bl(false)
						// yields variant 0, two bl(true) calls yield 1 and 2, and the next call
						// returns null.
						this.variantIndex++;
					}
					while (this.variantIndex < this.variantCount && row == null);
					result = row;
				}
				else
				{
					result = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Runs only for rows with expandable items. For each row in rows.yy() that holds an AQc
		/// whose wQ() is true, rows.rN(row).yQ() is called once and scanning of that row stops.
		/// </summary>
		public override void bH(AQR rows)
		{
			if (rows != null && this.rJ())
			{
				IEnumerator<AMs> enumerator = rows.yy().GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						AMs row = enumerator.Current;
						IEnumerator<Asc> values = row.GetEnumerator();
						try
						{
							while (values.MoveNext())
							{
								Asc value = values.Current;
								if (!(value is AQc) || !((AQc)value).wQ())
								{
									continue;
								}
								rows.rN(row).yQ();
								break;
							}
						}
						finally
						{
							if (values != null)
							{
								values.Dispose();
							}
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						enumerator.Dispose();
					}
				}
			}
		}
	}

	/// <summary>
	/// Order-free AMM row with no name, parent or weights.
	/// </summary>
	internal class BrareTec : AMM
	{
		public BrareTec() : base(true, "", null, null, null)
		{
		}

		/// <summary>
		/// Ignores weights and key order: the result comes from Pd, and because bg returns 0, Pd
		/// always compares the items pairwise.
		/// </summary>
		public override int Pl(AMH other, AQu context)
		{
			int result = this.Pd(other, context);
			return result;
		}

		protected override int bg(Asc other)
		{
			int result = 0;
			return result;
		}

		public override void bN(Asc value)
		{
			// Nested BrareTec rows are added as single items rather than flattened, so grouping
			// structure is kept.
			if (value is BrareTec)
			{
				this.Add(value);
			}
			else
			{
				base.bN(value);
			}
		}
	}
}
