/*
 * Passes each collection call through to a wrapped collection while keeping the largest value seen
 * in one column, picked by the configured column name. The constructor finds the column index,
 * then its type code. Each IsReadOnly call that returns true reads that column from the wrapped
 * collection and passes it to Track, which replaces the stored value only with a strictly greater
 * one. GetExtremum returns that value, null until a non-null value arrives.
 */
namespace QueryRewriting
{
	/// <summary>
	/// Wraps a row collection and keeps the highest value seen in a chosen column.
	/// </summary>
	internal class AggregateCursor : IItemCollection
	{
		private CacheOptions options;
		private IItemCollection inner;
		private ColumnInfo2[] columns;
		private object extremum;
		/// <summary>
		/// Stays -1 when no column matches; IsReadOnly then never tracks and the type code keeps
		/// its default.
		/// </summary>
		private int columnIndex = -1;
		private int columnType = 6;

		public AggregateCursor(IItemCollection inner, CacheOptions options)
		{
			this.inner = inner;
			this.options = options;
			// Must run before ResolveColumnType, which reads the index set here.
			FindColumn();
			ResolveColumnType();
		}

		public bool IsEmpty()
		{
			return inner.IsEmpty();
		}

		public bool IsReadOnly()
		{
			bool result = inner.IsReadOnly();
			if ((columnIndex > -1) && result)
			{
				object value = inner.GetItemPair(columnIndex, columnType);
				Track(value);
			}
			return result;
		}

		public bool ContainsIndex(int index)
		{
			return inner.ContainsIndex(index);
		}

		public void ClearItems()
		{
			inner.ClearItems();
		}

		public ColumnInfo2[] GetAllItems()
		{
			// Cached after the first call, so later changes in the wrapped collection are not
			// seen.
			if (columns == null)
			{
				columns = inner.GetAllItems();
			}
			return columns;
		}

		public object GetItemAt(int index)
		{
			return inner.GetItemAt(index);
		}

		public object GetItemPair(int index, int type)
		{
			return inner.GetItemPair(index, type);
		}

		public int GetItemCount()
		{
			return inner.GetItemCount();
		}

		public int GetItemCapacity()
		{
			return inner.GetItemCapacity();
		}

		public void AddItem(IMessageSink sink)
		{
			inner.AddItem(sink);
		}

		/// <summary>
		/// Returns the highest value seen so far in the tracked column.
		/// </summary>
		public object GetExtremum()
		{
			return extremum;
		}

		private void ResolveColumnType()
		{
			if (columnIndex > -1)
			{
				columnType = inner.GetAllItems()[columnIndex].GetSqlType();
			}
		}

		private void FindColumn()
		{
			ColumnInfo2[] all = inner.GetAllItems();
			// At each index the display name is tested before the plain name, and the first match
			// wins.
			for (int index = 0; index < all.Length; index++)
			{
				if (all[index].GetDisplayName() != null && StringUtil2.EqualsIgnoreCase(options.ColumnName, all[index].GetDisplayName()))
				{
					columnIndex = index;
					break;
				}
				if (StringUtil2.EqualsIgnoreCase(options.ColumnName, all[index].GetName()))
				{
					columnIndex = index;
					break;
				}
			}
		}

		private void Track(object value)
		{
			if (value == null)
			{
				return;
			}
			// Type 5 values are converted before any comparison, so the stored value and the new
			// one share a type.
			if (columnType == 5)
			{
				DateValue date = (DateValue)value;
				value = FallbackDateParser.FromDateTime(date.ToDateTime());
			}
			else if (value is System.DateTime)
			{
				value = new DateValue((System.DateTime)value);
			}
			if (extremum == null)
			{
				extremum = value;
			}
			else if (columnType == 6)
			{
				if (((DateValue)value).CompareTo((DateValue)extremum) > 0)
				{
					extremum = value;
				}
			}
			else if (columnType == 5)
			{
				if (((FallbackDateParser)value).CompareTo((FallbackDateParser)extremum) > 0)
				{
					extremum = value;
				}
			}
			else if (columnType == 12)
			{
				// Example: the values 3, 9 and 4, in that order, leave 9.
				if ((long)value > (long)extremum)
				{
					extremum = value;
				}
			}
			else if (columnType == 11)
			{
				if ((int)value > (int)extremum)
				{
					extremum = value;
				}
			}
			else if (columnType == 16)
			{
				string text = (string)value;
				string current = (string)extremum;
				// Hex strings compare only at equal length; strings that are neither both
				// hex-prefixed nor both numeric never replace the stored value.
				if (text.StartsWith("0x") && current.StartsWith("0x"))
				{
					if (text.Length == current.Length && text.CompareTo(current) > 0)
					{
						extremum = value;
					}
				}
				else if (StringUtil2.IsNumeric(text) && StringUtil2.IsNumeric(current))
				{
					if (StringUtil2.ParseLong(text, long.MinValue) > StringUtil2.ParseLong(current, long.MinValue))
					{
						extremum = value;
					}
				}
			}
		}
	}
}
