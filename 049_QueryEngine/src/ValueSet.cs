/*
 * A set of IValue keys built on an ordered map, with a shared sentinel as every entry's value.
 * Keys are ordered by ValueComparer. The set is itself an IValue that counts as null when empty
 * and compares equal to anything. When the value type is 16, values are stored and looked up by
 * their formatted string, so AddValue and ContainsValue must convert in the same way.
 */
using System.Collections.Generic;
namespace QueryEngine
{
	internal class ValueSet : ComparableOrderedMap<IValue, object>, IValue
	{
		public sealed class ValueComparer : System.Collections.Generic.IComparer<IValue>
		{
			private ComparerSource comparerSource;

			public ValueComparer(ComparerSource comparerSource)
			{
				this.comparerSource = comparerSource;
			}

			/// <summary>
			/// Nulls sort before every non-null value, and two nulls are equal. Only when both
			/// values are non-null is CompareValues used, with the stored comparer source.
			/// </summary>
			public int Compare(IValue left, IValue right)
			{
				int result = left.IsNull() ? (right.IsNull() ? 0 : -2147483647) : (right.IsNull() ? 2147483647 : left.CompareValues(right, this.comparerSource));
				return result;
			}
		}

		private int valueType;

		/// <summary>
		/// The shared value stored for every key; only the keys matter.
		/// </summary>
		private static object Present = new object();

		private ComparerSource comparerSource;

		public ValueSet(int valueType, ComparerSource comparerSource) : base(new ValueSet.ValueComparer(comparerSource))
		{
			this.valueType = valueType;
			this.comparerSource = comparerSource;
		}

		/// <summary>
		/// For value type 16, a non-null value is replaced by a ValueNode of its formatted text
		/// before the lookup, matching how AddValue stores it.
		/// </summary>
		public virtual bool ContainsValue(IValue value)
		{
			if (this.valueType == 16 && !value.IsNull())
			{
				value = new ValueNode(this.comparerSource.GetFormatter(false).Format(value.GetValue()));
			}
			bool result = this.ContainsKey(value);
			return result;
		}

		/// <summary>
		/// A value already present is ignored, so the first equal value stays as the key.
		/// </summary>
		public void AddValue(IValue value)
		{
			bool flag = this.ContainsValue(value);
			if (!flag)
			{
				if (this.valueType == 16 && !value.IsNull())
				{
					value = new ValueNode(this.comparerSource.GetFormatter(false).Format(value.GetValue()));
				}
				this.SetValue(value, ValueSet.Present);
			}
		}

		public object GetValue()
		{
			object result = null;
			return result;
		}

		public void ReplaceValue(object value)
		{
		}

		public void SetConvertedValue(object value)
		{
		}

		/// <summary>
		/// An empty set counts as null, and that is how BuildValueRows and BuildSqlText detect an
		/// empty result.
		/// </summary>
		public bool IsNull()
		{
			bool result = this.GetCount() == 0;
			return result;
		}

		public int CompareValues(IValue other, ComparerSource comparerSource)
		{
			int result = 0;
			return result;
		}

		public int GetTypeCode()
		{
			int result = ValueBase.DataTypeKind.Empty.GetCode();
			return result;
		}

		public int GetFormatCode()
		{
			int result = -99;
			return result;
		}
	}
}
