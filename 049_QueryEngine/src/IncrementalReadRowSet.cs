/*
 * Wraps a row set and, as rows are read forward, keeps the greatest value seen in the check column
 * named by options.CheckColumn, returned by GetLastValue. With hideCheckColumn set, that column is
 * removed from the column list and read indexes are shifted past it. When the check column is
 * compared as a string, is not hidden and key columns are given, each MoveNext also joins those
 * key columns' string values with ",," into a key returned by GetKeyString. The constructor
 * resolves key columns, then the check column, then its type, since the type lookup needs the
 * found index.
 */
namespace QueryEngine
{
	internal sealed class IncrementalReadRowSet : DbConnection2
	{
		private AlterOptions options;
		private DbConnection2 inner;
		private ColumnMetadata[] columns;
		private bool hideCheckColumn;
		private object lastValue;
		private string[] keyColumnNames;
		private int[] keyColumnIndexes;
		private TextBuilder keyBuilder;
		/// <summary>
		/// -1 means no column matched options.CheckColumn; MoveNext then tracks nothing.
		/// </summary>
		private int checkColumnIndex = -1;
		/// <summary>
		/// Type code used both to read the check value and to pick its comparison rule; stays 6
		/// when no column is found and string mode is off.
		/// </summary>
		private int checkColumnType = 6;
		private bool buildKey = false;

		public IncrementalReadRowSet(DbConnection2 inner, AlterOptions options, bool hideCheckColumn)
		{
			this.inner = inner;
			this.options = options;
			this.hideCheckColumn = hideCheckColumn;
			if (this.options.StringCheckColumn && !this.hideCheckColumn && options.KeyColumns != null && options.KeyColumns.Length > 0)
			{
				keyColumnNames = options.KeyColumns;
				keyColumnIndexes = new int[keyColumnNames.Length];
				keyBuilder = new TextBuilder();
				ResolveKeyColumns();
				buildKey = true;
			}
			FindCheckColumn();
			ResolveCheckType();
		}

		public bool MovePrevious()
		{
			return inner.MovePrevious();
		}

		public bool MoveNext()
		{
			// Only forward moves update tracking; MovePrevious and SeekRow pass straight through,
			// so lastValue and the key reflect only rows reached by MoveNext.
			bool hasRow = inner.MoveNext();
			if (checkColumnIndex > -1 && hasRow)
			{
				object value = inner.GetScaledValue(checkColumnIndex, checkColumnType);
				TrackValue(value);
			}
			if (buildKey && hasRow)
			{
				// Clearing first keeps the previous row's key out; with key values "7" and "abc"
				// the key becomes "7,,abc".
				keyBuilder.SetLength(0);
				for (int i = 0; i < keyColumnIndexes.Length; i++)
				{
					keyBuilder.Append((string)inner.GetScaledValue(keyColumnIndexes[i], 16));
					if (i < keyColumnIndexes.Length - 1)
					{
						keyBuilder.Append(",,");
					}
				}
			}
			return hasRow;
		}

		public bool SeekRow(int row)
		{
			return inner.SeekRow(row);
		}

		public void Dispose()
		{
			inner.Dispose();
		}

		public ColumnMetadata[] GetColumns()
		{
			if (this.columns == null)
			{
				if (hideCheckColumn)
				{
					ColumnMetadata[] all = inner.GetColumns();
					// The hidden column is assumed to have been found; otherwise this array has
					// the wrong size.
					ColumnMetadata[] visible = new ColumnMetadata[all.Length - 1];
					int count = 0;
					for (int i = 0; i < all.Length; i++)
					{
						// Every column except the check column is copied, in its original order.
						if (i != checkColumnIndex)
						{
							visible[count++] = all[i];
						}
					}
					this.columns = visible;
				}
				else
				{
					this.columns = inner.GetColumns();
				}
			}
			return this.columns;
		}

		public object GetValue(int index)
		{
			// With the check column at position 2, visible index 2 reads inner index 3 while
			// visible index 1 stays 1.
			if (hideCheckColumn && index >= checkColumnIndex)
			{
				index++;
			}
			return inner.GetValue(index);
		}

		public object GetScaledValue(int index, int dataType)
		{
			if (hideCheckColumn && index >= checkColumnIndex)
			{
				index++;
			}
			return inner.GetScaledValue(index, dataType);
		}

		public int GetColumnCount()
		{
			if (hideCheckColumn)
			{
				return inner.GetColumnCount() - 1;
			}
			return inner.GetColumnCount();
		}

		public int GetAffectedRows()
		{
			return inner.GetAffectedRows();
		}

		public void SetWarnings(IStateSink sink)
		{
			inner.SetWarnings(sink);
		}

		public object GetLastValue()
		{
			return lastValue;
		}

		public string GetKeyString()
		{
			if (keyBuilder == null)
			{
				return null;
			}
			return keyBuilder.ToString();
		}

		/// <summary>
		/// String mode forces type 16 whatever the column's own type; otherwise the found column's
		/// GetPrecision value becomes the type code.
		/// </summary>
		private void ResolveCheckType()
		{
			if (this.options.StringCheckColumn)
			{
				checkColumnType = 16;
			}
			else if (checkColumnIndex > -1)
			{
				checkColumnType = inner.GetColumns()[checkColumnIndex].GetPrecision();
			}
		}

		/// <summary>
		/// For each column the table name is tested before the display name, ignoring case, and the
		/// first column matching either ends the search, so an earlier column wins over a later
		/// exact display-name match.
		/// </summary>
		private void FindCheckColumn()
		{
			ColumnMetadata[] all = inner.GetColumns();
			for (int i = 0; i < all.Length; i++)
			{
				if (all[i].GetTableName() != null && StringUtil.EqualsIgnoreCase(this.options.CheckColumn, all[i].GetTableName()))
				{
					checkColumnIndex = i;
					break;
				}
				if (StringUtil.EqualsIgnoreCase(this.options.CheckColumn, all[i].GetDisplayName()))
				{
					checkColumnIndex = i;
					break;
				}
			}
		}

		/// <summary>
		/// Null values are ignored and the first non-null one becomes the baseline; after that a
		/// value replaces it only when it compares greater under the rule for checkColumnType. Type
		/// codes not listed keep the first value.
		/// </summary>
		private void TrackValue(object value)
		{
			if (value == null)
			{
				return;
			}
			if (lastValue == null)
			{
				lastValue = value;
			}
			else if (checkColumnType == 6 || checkColumnType == 5)
			{
				if (((DateTimeValue)value).CompareTo((DateTimeValue)lastValue) > 0)
				{
					lastValue = value;
				}
			}
			else if (checkColumnType == 12)
			{
				if ((long)value > (long)lastValue)
				{
					lastValue = value;
				}
			}
			else if (checkColumnType == 11)
			{
				if ((int)value > (int)lastValue)
				{
					lastValue = value;
				}
			}
			else if (checkColumnType == 16)
			{
				string current = (string)value;
				string previous = (string)lastValue;
				// Two 0x strings are compared only when their lengths match, so "0x0A" can replace
				// "0x09" but "0x0100" can never replace "0x09".
				if (current.StartsWith("0x") && previous.StartsWith("0x"))
				{
					if (current.Length == previous.Length && current.CompareTo(previous) > 0)
					{
						lastValue = value;
					}
				}
				else if (current.StartsWith("mysql_cdc") && previous.StartsWith("mysql_cdc"))
				{
					// Both strings are split into fields; the second field is compared as text
					// first and, when equal, the third field as an integer with 0 as fallback, so
					// a third field of "120" beats "95".
					string[] previousParts = CdcResultSet.SplitFields(previous);
					string[] currentParts = CdcResultSet.SplitFields(current);
					int comparison = currentParts[1].CompareTo(previousParts[1]);
					if (comparison == 0)
					{
						int previousPosition = StringUtil.ToInt(previousParts[2], 0);
						int currentPosition = StringUtil.ToInt(currentParts[2], 0);
						if (currentPosition > previousPosition)
						{
							lastValue = value;
						}
					}
					else if (comparison > 0)
					{
						lastValue = value;
					}
				}
				else if (StringUtil.IsNumeric(current) && StringUtil.IsNumeric(previous))
				{
					if (StringUtil.ToLong(current, long.MinValue) > StringUtil.ToLong(previous, long.MinValue))
					{
						lastValue = value;
					}
				}
			}
		}

		/// <summary>
		/// Each key name maps to the first column with that display name, ignoring case; a name
		/// with no match leaves its slot at 0, the first column.
		/// </summary>
		private void ResolveKeyColumns()
		{
			ColumnMetadata[] all = inner.GetColumns();
			for (int i = 0; i < keyColumnNames.Length; i++)
			{
				for (int j = 0; j < all.Length; j++)
				{
					if (StringUtil.EqualsIgnoreCase(keyColumnNames[i], all[j].GetDisplayName()))
					{
						keyColumnIndexes[i] = j;
						break;
					}
				}
			}
		}
	}
}
