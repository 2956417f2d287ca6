/*
 * Base for row-shaped values: an ordered list of child expressions with a name, an optional parent
 * relation, a sort direction and two weight arrays. Matching, source checks and IsAllTrue fold
 * over the children and stop at the first child that decides the answer, while the outer, inner
 * and nesting checks defer to the parent. CompareRows needs a weight and an alt weight for each
 * compared column, which ApplyOptions ensures by padding both arrays. Map and visit build a fresh
 * RowSet through CreateSet and flatten each child's result into it.
 */
using System.Collections;
using System.Collections.Generic;
namespace QueryEngine
{
	internal abstract class RowValueBase : ExpressionList2, ColumnRef2, IRelation, IMatcher, IRowCollection, IList<IValue>, ICollection<IValue>, IEnumerable<IValue>, IEnumerable, IValue
	{
		/// <summary>
		/// Used by CreateSet and NextCombination to build copies that carry the same name and
		/// weight arrays.
		/// </summary>
		public static RowSet Create(bool descending, string name, IRelation parent, int[] weights, int[] altWeights)
		{
			RowSet result = new RowSet(descending, name, parent, weights, altWeights);
			return result;
		}

		private IRelation parent;
		private bool descending;
		private string name;
		private int[] weights;
		private int[] altWeights;
		/// <summary>
		/// Incremented by each construction, since every constructor chains to the one below,
		/// giving a running number for the base list.
		/// </summary>
		private static int instanceCounter = 0;
		private int position = -1;

		protected RowValueBase(string name, IRelation parent, bool descending, int[] weights, int[] altWeights) : base(instanceCounter++)
		{
			this.parent = parent;
			this.descending = descending;
			this.name = name;
			this.weights = weights;
			this.altWeights = altWeights;
		}

		protected RowValueBase(string name, IRelation parent) : this(name, parent, false, null, null)
		{
		}

		protected RowValueBase(string name, IRelation parent, bool descending) : this(name, parent, descending, null, null)
		{
		}

		/// <summary>
		/// Returns the array itself when it has at least one entry per child. Otherwise it copies
		/// the entries into a new array sized to the child count and fills the rest with 1; for
		/// example, {3} with three children gives {3, 1, 1}, and null gives {1, 1, 1}.
		/// </summary>
		private int[] NormalizeWeights(int[] values)
		{
			if (values != null && values.Length >= CountItems())
			{
				return values;
			}
			int[] result = new int[CountItems()];
			int index = 0;
			if (values != null)
			{
				for (; index < values.Length; index++)
				{
					result[index] = values[index];
				}
			}
			for (; index < result.Length; index++)
			{
				result[index] = 1;
			}
			return result;
		}

		protected bool IsDescending()
		{
			return descending;
		}

		protected int[] GetWeights()
		{
			return weights;
		}

		protected int[] GetAltWeights()
		{
			return altWeights;
		}

		public void Accept(object value)
		{
		}

		/// <summary>
		/// Null never matches; otherwise the result is true as soon as any child, cast to IMatcher,
		/// accepts the value.
		/// </summary>
		public bool Matches(object value)
		{
			if (value == null)
			{
				return false;
			}
			using (Cursor2<ColumnRef2> children = GetChildren().CreateEnumerator())
			{
				while (children.MoveNext())
				{
					IRelation child = children.Current;
					if (((IMatcher)child).Matches(value))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Null or empty lists give false.
		/// </summary>
		public bool MatchesAny(TypedList<object> values)
		{
			if (values == null)
			{
				return false;
			}
			using (Cursor2<object> items = values.CreateEnumerator())
			{
				while (items.MoveNext())
				{
					if (Matches(items.Current))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The copy has no parent and shares this value's weight array references.
		/// </summary>
		public virtual IRowCollection CreateSet(bool descending)
		{
			IRowCollection result = Create(descending, name, null, weights, altWeights);
			return result;
		}

		public IRelation GetParent()
		{
			return parent;
		}

		/// <summary>
		/// A null oldChild appends newChild. Otherwise oldChild is found by reference and newChild
		/// takes its index; if oldChild is absent, nothing changes.
		/// </summary>
		public virtual void ReplaceChild(ColumnRef2 oldChild, ColumnRef2 newChild)
		{
			if (oldChild == null)
			{
				Add(newChild);
				return;
			}
			int index = 0;
			using (Cursor2<IValue> items = CreateEnumerator())
			{
				while (items.MoveNext())
				{
					IValue item = items.Current;
					if (ReferenceEquals(item, oldChild))
					{
						Remove(oldChild);
						InsertAt(index, (IValue)newChild);
						return;
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Rows with no children give true.
		/// </summary>
		public bool AllSourcesValid()
		{
			using (Cursor2<IValue> items = CreateEnumerator())
			{
				while (items.MoveNext())
				{
					if (!((IRelation)items.Current).AllSourcesValid())
					{
						return false;
					}
				}
			}
			return true;
		}

		public virtual bool IsLiteral()
		{
			return false;
		}

		public virtual bool IsConstant()
		{
			return false;
		}

		public bool IsAggregate()
		{
			return false;
		}

		public bool IsDistinct()
		{
			return false;
		}

		public bool ParentIsOuter()
		{
			return GetParent() != null && GetParent().ParentIsOuter();
		}

		public bool ParentIsInner()
		{
			return GetParent() != null && GetParent().ParentIsInner();
		}

		public virtual bool HasNestedRows()
		{
			return GetParent() != null && GetParent().HasNestedRows();
		}

		public virtual void Prepare(IRowPlan plan)
		{
		}

		/// <summary>
		/// Padding comes before the children are visited, so that later CompareRows calls can index
		/// one weight per column.
		/// </summary>
		public virtual void ApplyOptions(ExecutionContext context)
		{
			weights = NormalizeWeights(weights);
			altWeights = NormalizeWeights(altWeights);
			using (Cursor2<IValue> items = CreateEnumerator())
			{
				while (items.MoveNext())
				{
					((ColumnRef2)items.Current).ApplyOptions(context);
				}
			}
		}

		public virtual IValue MapChildren(IRowVisitor visitor)
		{
			IRowCollection result = CreateSet(descending);
			using (Cursor2<IValue> items = CreateEnumerator())
			{
				while (items.MoveNext())
				{
					IValue mapped = ((ColumnRef2)items.Current).MapChildren(visitor);
					result.AddFlattened(mapped);
				}
			}
			return result;
		}

		public virtual IValue Visit(IRowVisitor visitor)
		{
			return this;
		}

		/// <summary>
		/// Unlike MapChildren, the result is always ascending, whatever this row's direction.
		/// </summary>
		public IValue VisitChildren(IRowVisitor visitor)
		{
			IRowCollection result = CreateSet(false);
			using (Cursor2<IValue> items = CreateEnumerator())
			{
				while (items.MoveNext())
				{
					result.AddFlattened(((ColumnRef2)items.Current).Visit(visitor));
				}
			}
			return result;
		}

		public void OnChanged(object value)
		{
		}

		public void Observe(object value)
		{
		}

		/// <summary>
		/// An empty row counts as all true.
		/// </summary>
		public bool IsAllTrue()
		{
			using (Cursor2<IValue> items = CreateEnumerator())
			{
				while (items.MoveNext())
				{
					if (!items.Current.IsAllTrue())
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Subclasses can return 0 here to skip straight to comparing the children.
		/// </summary>
		protected virtual int CompareHash(IValue other)
		{
			return GetHashCode().CompareTo(other.GetHashCode());
		}

		/// <summary>
		/// A null other gives int.MaxValue, and the same instance gives 0. Otherwise hash order
		/// decides, and only equal hashes fall back to comparing the children pairwise at each of
		/// this row's indexes.
		/// </summary>
		public virtual int Compare(IValue other, ComparerSource comparer)
		{
			if (other == null)
			{
				return int.MaxValue;
			}
			if (ReferenceEquals(this, other))
			{
				return 0;
			}
			int difference = CompareHash(other);
			if (difference != 0)
			{
				return difference;
			}
			IRowCollection otherRow = (IRowCollection)other;
			for (int index = 0; index < CountItems(); index++)
			{
				int result = GetAt(index).Compare(otherRow.GetAt(index), comparer);
				if (result != 0)
				{
					return result;
				}
			}
			return 0;
		}

		/// <summary>
		/// The first nonzero child result is scaled by that column's weight, and again by its alt
		/// weight when either side IsAllTrue; -1 with weight 2 and alt weight 3 gives -6. If every
		/// shared column ties, descending rows return 0 and ascending rows order by length, so {a}
		/// against {a, b} gives -1.
		/// </summary>
		public virtual int CompareRows(IRowCollection other, ComparerSource comparer)
		{
			if (other == null)
			{
				return int.MaxValue;
			}
			if (ReferenceEquals(this, other))
			{
				return 0;
			}
			for (int index = 0; index < CountItems() && index < other.GetCount(); index++)
			{
				IValue left = GetAt(index);
				IValue right = other.GetAt(index);
				int result = left.Compare(right, comparer);
				if (result != 0)
				{
					result *= weights[index];
					if (right.IsAllTrue() || left.IsAllTrue())
					{
						result *= altWeights[index];
					}
					return result;
				}
			}
			return descending ? 0 : GetCount() - other.GetCount();
		}

		public int AllocateKey()
		{
			return ValueBase.DataTypeKind.Empty.GetCode();
		}

		public int SentinelValue()
		{
			return -99;
		}

		/// <summary>
		/// Each item is cast to ColumnRef2, so any other item type throws here.
		/// </summary>
		public TypedList<ColumnRef2> GetChildren()
		{
			TypedList<ColumnRef2> children = new TypedList<ColumnRef2>();
			using (Cursor2<IValue> items = CreateEnumerator())
			{
				while (items.MoveNext())
				{
					children.Add((ColumnRef2)items.Current);
				}
			}
			return children;
		}

		public string GetText()
		{
			return null;
		}

		public string GetAlias()
		{
			return null;
		}

		public int GetPosition()
		{
			return position;
		}

		public virtual void SetPosition(int value)
		{
			position = value;
		}

		public void SetIndex(int value)
		{
		}

		public int MaxOrder()
		{
			return int.MaxValue;
		}

		/// <summary>
		/// An in-range index asks that child with index 0. Any other index describes the whole row,
		/// with an empty alias because GetAlias returns null.
		/// </summary>
		public virtual ColumnMetadata Describe(int ordinal, int index)
		{
			if (index >= 0 && index < CountItems())
			{
				return ((ColumnRef2)GetAt(index)).Describe(ordinal, 0);
			}
			string alias = GetAlias();
			if (alias == null)
			{
				alias = "";
			}
			return new ExtendedDescriptor(ordinal, "", "", alias, alias, GetName(), GetText(), 13, 0, CountItems(), 0, 0, false, false, false, true, true, false, false, null, null, null);
		}

		public string GetName()
		{
			return name;
		}

		public virtual IRelation[] GetAllSources()
		{
			TypedList<IRelation> sources = new TypedList<IRelation>();
			using (Cursor2<ColumnRef2> children = GetChildren().CreateEnumerator())
			{
				while (children.MoveNext())
				{
					IRelation child = children.Current;
					foreach (IRelation source in child.GetAllSources())
					{
						sources.Add(source);
					}
				}
			}
			return (IRelation[])sources.ToTypedArray(typeof(IRelation));
		}

		/// <summary>
		/// False when StringUtil.Qn rejects the names; otherwise AliasedExpression.AreEqual
		/// decides.
		/// </summary>
		public bool IsEquivalent(IRelation other, ExecutionContext context)
		{
			if (!StringUtil.Qn(GetName(), other.GetName()))
			{
				return false;
			}
			return AliasedExpression.AreEqual(this, other, context);
		}

		public void Attach(IValue value)
		{
		}

		public IValue GetDefault()
		{
			return null;
		}

		public virtual bool IsExpanded()
		{
			return false;
		}

		public bool IsCorrelated()
		{
			return false;
		}

		/// <summary>
		/// Stored unpadded; a later ApplyOptions pads arrays that are too short.
		/// </summary>
		public void SetWeights(int[] weights, int[] altWeights)
		{
			this.weights = weights;
			this.altWeights = altWeights;
		}

		public virtual void Bind(IRowPlan plan)
		{
		}

		public virtual void Refresh()
		{
		}
	}
}
