/*
 * Provides the item list passed through evaluation, the base for two-operand expressions, literal
 * constants including a three-state boolean, and a cancellation flag. ExpressionList3 flattens
 * nested item lists as they are added and tracks a position, a depth and a per-instance id.
 * BinaryExpression2 resolves both operands through FindItem or FindOwner and hands the pair to its
 * subclass. Literal ignores SetHeldObject, so its shared static instances keep their values. After
 * Cancel, CancelFlag throws QueryCancelledException from ThrowIfCancelled until Reset.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting {
	internal class ExpressionList3 : ResultList<IObjectHolder2>, IItemList, IList<IObjectHolder2>, ICollection<IObjectHolder2>, IEnumerable<IObjectHolder2>, System.Collections.IEnumerable
	{
		private int position;
		private int depth = 0;
		/// <summary>
		/// Takes the next value of a static counter at construction; GetLength returns it.
		/// </summary>
		private int id = nextId++;

		public ExpressionList3(int position)
		{
			this.position = position;
			this.depth = position;
		}

		/// <summary>
		/// Copies items through AddItem, so nested lists are flattened again, then takes the
		/// source's position and depth.
		/// </summary>
		protected ExpressionList3(IItemList source)
		{
			foreach (IObjectHolder2 item in source)
			{
				this.AddItem(item);
			}
			this.position = source.GetPosition();
			this.depth = source.GetDepth();
		}

		public int GetPosition()
		{
			int result = this.position;
			return result;
		}

		public int GetDepth()
		{
			int result = this.depth;
			return result;
		}

		public void TrimTo(int depth)
		{
			this.depth = depth;
		}

		protected virtual ExpressionList3 CloneList()
		{
			ExpressionList3 result = new ExpressionList3((IItemList)this);
			return result;
		}

		public IItemList Copy()
		{
			IItemList result = this.CloneList();
			return result;
		}

		/// <summary>
		/// An IItemList other than an ExpressionSet2 adds its items one by one with Add, which
		/// flattens one level of nesting; anything else is added as a single item.
		/// </summary>
		public virtual void AddItem(IObjectHolder2 item)
		{
			if (item is IItemList && !(item is ExpressionSet2))
			{
				foreach (IObjectHolder2 inner in (IItemList)item)
				{
					this.Add(inner);
				}
			}
			else
			{
				this.Add(item);
			}
		}

		public void RemoveItem(IObjectHolder2 item)
		{
			this.Insert(0, item);
		}

		/// <summary>
		/// Combines item hashes as 31 * hash + itemHash starting from 1, with null items counting
		/// 0. Two items with hashes 2 and 3 give 31 * (31 + 2) + 3 = 1026.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 1;
			using (RowEnumerator<IObjectHolder2> enumerator = this.Iterate())
			{
				while (enumerator.MoveNext())
				{
					object item = enumerator.Current;
					hash = 31 * hash + (item == null ? 0 : item.GetHashCode());
				}
			}
			return hash;
		}

		/// <summary>
		/// For values below hashPrime, squares the value modulo hashPrime. The residue is kept when
		/// the value is at most hashPrime / 2 and is mirrored as hashPrime minus the residue
		/// otherwise. Values at or above hashPrime pass unchanged, and 3 gives 9.
		/// </summary>
		private long Scramble(long value)
		{
			long result;
			if (value < hashPrime)
			{
				long residue = value * value % hashPrime;
				result = value <= hashPrime / 2L ? residue : hashPrime - residue;
			}
			else
			{
				result = value;
			}
			return result;
		}

		/// <summary>
		/// Adds the items through AddItem, then advances the position by a twice-scrambled form of
		/// the other list's position plus one million, cast to int.
		/// </summary>
		public void Append(IItemList other)
		{
			foreach (IObjectHolder2 item in other)
			{
				this.AddItem(item);
			}
			this.position += (int)this.Scramble(this.Scramble(other.GetPosition()) + 1000000L);
		}

		/// <summary>
		/// Returns the boxed hash code of the current items.
		/// </summary>
		public virtual object GetValue()
		{
			object result = this.GetHashCode();
			return result;
		}

		public int GetLength()
		{
			int result = this.id;
			return result;
		}

		private static int nextId = 0;

		private static long hashPrime = 4294967291L;
	}

	internal abstract class BinaryExpression2 : ValueExpression
	{
		private ILeafNode left;
		private ILeafNode right;
		/// <summary>
		/// Cached child list; SetLeft and SetRight clear it, and GetChildren rebuilds it on demand.
		/// </summary>
		private ResultList<ILeafNode> children;

		protected abstract IObjectHolder2 Combine(IObjectHolder2 leftValue, IObjectHolder2 rightValue);

		protected abstract IObjectHolder2 CombineAll(IObjectHolder2 leftValue, IObjectHolder2 rightValue);

		protected BinaryExpression2(string key, ITreeNode parent)
			: base(key, parent)
		{
		}

		internal void SetLeft(ILeafNode node)
		{
			this.left = node;
			this.children = null;
		}

		internal void SetRight(ILeafNode node)
		{
			this.right = node;
			this.children = null;
		}

		internal ILeafNode GetLeft()
		{
			ILeafNode result = this.left;
			return result;
		}

		internal ILeafNode GetRight()
		{
			ILeafNode result = this.right;
			return result;
		}

		/// <summary>
		/// Checks both sides, so a node used as both operands is replaced on each side.
		/// </summary>
		public override void Swap(ILeafNode oldNode, ILeafNode newNode)
		{
			if (this.left == oldNode)
			{
				this.SetLeft(newNode);
			}
			if (this.right == oldNode)
			{
				this.SetRight(newNode);
			}
		}

		public override bool IsRoot()
		{
			bool result = (this.left == null || this.left.IsRoot()) && (this.right == null || this.right.IsRoot());
			return result;
		}

		public override void Enter(IWriterCursor cursor)
		{
			if (this.left != null)
			{
				this.left.Enter(cursor);
			}
			if (this.right != null)
			{
				this.right.Enter(cursor);
			}
		}

		/// <summary>
		/// Null when neither operand is set; otherwise the left operand comes before the right.
		/// </summary>
		public override ResultList<ILeafNode> GetChildren()
		{
			if (this.children == null && (this.left != null || this.right != null))
			{
				this.children = new ResultList<ILeafNode>();
				if (this.left != null)
				{
					this.children.Add(this.left);
				}
				if (this.right != null)
				{
					this.children.Add(this.right);
				}
			}
			ResultList<ILeafNode> result = this.children;
			return result;
		}

		/// <summary>
		/// Both operands must be set. Each is resolved with FindItem, so a cached value is used
		/// instead of evaluating again.
		/// </summary>
		protected override IObjectHolder2 EvaluateCore(IItemList items)
		{
			Check.Assert(this.left != null && this.right != null);
			IObjectHolder2 result = this.Combine(this.left.FindItem(items), this.right.FindItem(items));
			return result;
		}

		public override IObjectHolder2 FindOwner(IItemList items)
		{
			Check.Assert(this.left != null && this.right != null);
			IObjectHolder2 result = this.CombineAll(this.left.FindOwner(items), this.right.FindOwner(items));
			return result;
		}
	}

	internal class Literal : ValueNode2
	{
		private string text;

		public Literal(object value, string text)
			: this(value, text, -99, false)
		{
		}

		public Literal(object value, string text, int count, bool flag)
			: base(value, count, flag)
		{
			this.text = text;
		}

		public virtual IObjectHolder2 Copy()
		{
			IObjectHolder2 result = new Literal(this.GetHeldObject(), this.text, this.GetHeldCount(), false);
			return result;
		}

		/// <summary>
		/// Ignored, so shared constants such as Null keep their value; ClearHeldObject is the path
		/// that stores a new value.
		/// </summary>
		public override void SetHeldObject(object value)
		{
		}

		public override void ClearHeldObject(object value)
		{
			base.SetHeldObject(value);
		}

		/// <summary>
		/// A null text falls back to the text of Null, which is "&lt;null&gt;".
		/// </summary>
		public override string ToString()
		{
			string result = this.text == null ? Null.ToString() : this.text;
			return result;
		}

		public static Literal One = new Literal((object)1, "1");

		public static Literal Null = new Literal(null, "<null>");

		public static Literal ZeroSmall = new Literal((object)0, "0", 11, false);

		public static Literal ZeroLarge = new Literal((object)0L, "0", 12, false);
	}

	internal class ThreeValuedBoolean : Literal
	{
		public static ThreeValuedBoolean And(IObjectHolder2 first, IObjectHolder2 second)
		{
			ThreeValuedBoolean result;
			if (first.Equals(True) || second.Equals(True))
			{
				result = True;
			}
			else if (first.Equals(False) && second.Equals(False))
			{
				result = False;
			}
			else
			{
				result = Unknown;
			}
			return result;
		}

		public static ThreeValuedBoolean Or(IObjectHolder2 first, IObjectHolder2 second)
		{
			ThreeValuedBoolean result;
			if (first.Equals(True) && second.Equals(True))
			{
				result = True;
			}
			else if (first.Equals(False) || second.Equals(False))
			{
				result = False;
			}
			else
			{
				result = Unknown;
			}
			return result;
		}

		private ThreeValuedBoolean()
			: base(null, null)
		{
		}

		private ThreeValuedBoolean(bool value)
			: base((object)value, value ? "true" : "false")
		{
		}

		public override string ToString()
		{
			object value = this.GetHeldObject();
			string result = value == null ? Literal.Null.ToString() : base.ToString();
			return result;
		}

		public override IObjectHolder2 Copy()
		{
			object value = this.GetHeldObject();
			IObjectHolder2 result = value == null ? new ThreeValuedBoolean() : new ThreeValuedBoolean((bool)value);
			return result;
		}

		/// <summary>
		/// Null, true and false get the distinct codes -2147483647, int.MaxValue and 0.
		/// </summary>
		public override int GetHashCode()
		{
			object value = this.GetHeldObject();
			int result = value == null ? -2147483647 : (bool)value ? int.MaxValue : 0;
			return result;
		}

		public static ThreeValuedBoolean True = new ThreeValuedBoolean(true);

		public static ThreeValuedBoolean False = new ThreeValuedBoolean(false);

		/// <summary>
		/// Holds null with null text, so ToString reports "&lt;null&gt;".
		/// </summary>
		public static ThreeValuedBoolean Unknown = new ThreeValuedBoolean();
	}

	internal class QueryCancelledException : Exception
	{
		public override string ToString()
		{
			string result = "Query cancelled";
			return result;
		}

		public QueryCancelledException()
		{
		}
	}

	internal class CancelFlag
	{
		private bool cancelled;

		public void Cancel()
		{
			this.cancelled = true;
		}

		/// <summary>
		/// Throws on every call after Cancel until Reset clears the flag.
		/// </summary>
		public void ThrowIfCancelled()
		{
			if (this.cancelled)
			{
				throw new QueryCancelledException();
			}
		}

		public void Reset()
		{
			this.cancelled = false;
		}

		public CancelFlag()
		{
		}
	}
}
