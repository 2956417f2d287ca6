/*
 * Wraps a Record as a key for OrderedTable, ordered through a KeyOrder, and caches a version and a
 * hash code. KeyComparer orders constant records by value and all other records by name and then
 * field alias, ignoring case.
 */
using System.Collections.Generic;

namespace QueryEngine
{
	internal class SortKey : ValueHolder<Record>
	{
		private bool adjusted;

		private KeyOrder keyOrder;

		/// <summary>
		/// -1 means not yet computed. Constant keys never fill it, so they all hash to -1.
		/// </summary>
		private int hashCode = -1;

		/// <summary>
		/// int.MinValue marks an unset version. TryResolveVersion and SetVersion fill it only once.
		/// </summary>
		private int version = int.MinValue;

		public SortKey(Record record, KeyOrder order) : base(record)
		{
			keyOrder = order;
		}

		/// <summary>
		/// Returns true once a version is known. Otherwise it takes the precision of the column the
		/// assumption finds for the record, or returns false and leaves the version unset.
		/// </summary>
		public bool TryResolveVersion(Assumption assumption)
		{
			Record record;
			bool resolved;
			if (version != int.MinValue)
			{
				resolved = true;
			}
			else
			{
				record = GetValue();
				ColumnMetadata column = assumption.FindColumn(record);
				resolved = column == null;
				if (!resolved)
				{
					version = column.GetPrecision();
					resolved = true;
				}
				else
				{
					resolved = false;
				}
			}
			return resolved;
		}

		public int GetVersion()
		{
			return version;
		}

		/// <summary>
		/// When the value differs from the record's format code, the record also gets its value
		/// converted to that code.
		/// </summary>
		public void SetVersion(int value, ComparerSource source)
		{
			if (version == int.MinValue && value != int.MinValue)
			{
				version = value;
				Record record = GetValue();
				bool same = value == record.GetFormatCode();
				if (!same)
				{
					IValue converted = ValueBase.ConvertToCode(record, value, source);
					record.SetConvertedValue(converted.GetValue());
				}
			}
		}

		/// <summary>
		/// Runs once per key. For position 7 and offset 2, the held record is replaced by a clone
		/// at position 5, and later calls do nothing.
		/// </summary>
		public void Adjust(int offset)
		{
			if (!adjusted)
			{
				adjusted = true;
				Record original = GetValue();
				Record copy = original.Clone();
				copy.SetPosition(copy.GetPosition() - offset);
				SetValue(copy);
			}
		}

		public string GetLabel()
		{
			string label = GetValue().GetField().GetAlias();
			return label;
		}

		public bool HasNoData()
		{
			bool result = GetValue().IsConstant();
			return result;
		}

		public int CompareTo(SortKey other)
		{
			int result = keyOrder.Compare(this, other);
			return result;
		}

		public override int GetHashCode()
		{
			int result;
			bool cached = hashCode != -1;
			if (!cached)
			{
				cached = HasNoData();
				if (!cached)
				{
					// Lower-casing keeps equal hashes for keys that KeyComparer, ignoring case,
					// finds equal by name and alias.
					hashCode = (GetValue().GetField().GetAlias() + GetValue().GetName()).ToLower().GetHashCode();
				}
			}
			result = hashCode;
			return result;
		}

		public override bool Equals(object other)
		{
			// Equal when both keys are constant or both are not, and the key order finds no difference.
			SortKey key = other as SortKey;
			bool equal = this == other || (key != null && HasNoData() == key.HasNoData() && CompareTo(key) == 0);
			return equal;
		}

		public sealed class KeyComparer : KeyOrder, System.Collections.Generic.IComparer<SortKey>
		{
			private ComparerSource comparerSource;

			public KeyComparer(ComparerSource source)
			{
				comparerSource = source;
			}

			/// <summary>
			/// The same reference gives 0, and two constants compare by value. Otherwise names
			/// decide first and field aliases break ties; names x and X, for example, fall through
			/// to the aliases.
			/// </summary>
			public int Compare(SortKey first, SortKey second)
			{
				Record left, right;
				int nameOrder, result;
				bool differ = first != second;
				if (!differ)
				{
					result = 0;
				}
				else
				{
					left = first.GetValue();
					right = second.GetValue();
					differ = !left.IsConstant() || !right.IsConstant();
					if (!differ)
					{
						result = left.CompareValues(right, comparerSource);
					}
					else
					{
						nameOrder = IdentifierComparer.CompareIgnoreCase(left.GetName(), right.GetName());
						differ = nameOrder == 0;
						if (!differ)
						{
							result = nameOrder;
						}
						else
						{
							result = IdentifierComparer.CompareIgnoreCase(left.GetField().GetAlias(), right.GetField().GetAlias());
						}
					}
				}
				return result;
			}
		}
	}
}
