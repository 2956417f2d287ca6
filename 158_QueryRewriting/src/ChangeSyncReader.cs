/*
 * Wraps a result reader and appends sync bookkeeping columns whose values it supplies itself; all
 * other values come from the inner reader. GetColumns builds the extended column list once, along
 * with an ordinal map that sends ordinary columns back to the inner reader. The index fields it
 * sets tell GetConvertedValue which ordinals are synthetic. Navigation, row count, hashing and
 * Close pass straight through, and GetColumns has to run before GetValue or GetConvertedValue,
 * since columns and ordinalMap are only built there.
 */
namespace QueryRewriting
{
	using System;
	internal class ChangeSyncReader : DataReaderWrapper
	{
		private DataReaderWrapper inner;
		/// <summary>
		/// Built lazily by GetColumns and dropped by Close, so the next GetColumns call rebuilds
		/// it.
		/// </summary>
		private ColumnDescriptor[] columns;
		/// <summary>
		/// Maps each outer ordinal to an inner one; synthetic slots map to themselves but are
		/// answered before the map is consulted.
		/// </summary>
		private int[] ordinalMap;
		/// <summary>
		/// Each synthetic index stays -1 when its column is not added, so it can never equal a real
		/// ordinal passed in.
		/// </summary>
		private int activeIndex;
		private int startIndex;
		private int endIndex;
		private int operationIndex;
		private int versionIndex;
		private int timestampOrdinal;
		private bool includeOperation;
		private readonly bool useTimestampColumn = false;
		private bool logChanges;
		private System.String version;
		
		public ChangeSyncReader(DataReaderWrapper reader, bool includeOperation, System.String timestampColumn, bool caseSensitive, bool useTimestampColumn, bool logChanges)
		{
			this.inner = reader;
			this.activeIndex = -1;
			this.startIndex = -1;
			this.endIndex = -1;
			this.operationIndex = -1;
			this.versionIndex = -1;
			this.timestampOrdinal = -1;
			this.includeOperation = includeOperation;
			this.useTimestampColumn = useTimestampColumn;
			this.logChanges = logChanges;
			// The search runs over the inner reader's columns, so this is an inner ordinal, or -1
			// when no column matched.
			this.timestampOrdinal = ChangeSyncReader.FindColumnIndex(this.inner.GetColumns(), timestampColumn, caseSensitive);
		}
		
		public bool MovePrevious()
		{
			bool result = this.inner.MovePrevious();
			return result;
		}
		
		public bool MoveNext()
		{
			bool result = this.inner.MoveNext();
			return result;
		}
		
		public bool MoveTo(int row)
		{
			bool result = this.inner.MoveTo(row);
			return result;
		}
		
		public void Close()
		{
			this.inner.Close();
			this.columns = null;
		}
		
		public ColumnDescriptor[] GetColumns()
		{
			ColumnDescriptor[] result;
			if (this.columns == null)
			{
				ColumnDescriptor[] source = this.inner.GetColumns();
				int columnCount;
				int mapCount;
				// Three extra slots when logging (operation, version, start), five when operation
				// columns are added without a timestamp column (active, start, end, operation,
				// version), otherwise three (active, start, end).
				if (this.logChanges)
				{
					columnCount = source.Length + 3;
					mapCount = source.Length + 3;
				}
				else
				{
					if (this.includeOperation && !this.useTimestampColumn)
					{
						columnCount = source.Length + 5;
						mapCount = source.Length + 5;
					}
					else
					{
						columnCount = source.Length + 3;
						mapCount = source.Length + 3;
					}
				}
				ColumnDescriptor[] extended = new ColumnDescriptor[columnCount];
				this.ordinalMap = new int[mapCount];
				int next = 0;
				for (int i = 0; i < source.Length; i++)
				{
					// A signed column is replaced by a descriptor built from the original's native
					// type name (used for both name slots), size, precision, scale, flags and
					// offset, with the other name fields empty.
					if (source[i].IsSigned())
					{
						extended[i] = new ErrorInfo(next, "", "", "", "", source[i].GetNativeTypeName(), source[i].GetNativeTypeName(), source[i].GetColumnSize(), source[i].GetPrecision(), source[i].GetScale(), source[i].GetFlags(), source[i].GetOffset(), false, false, false, false, false, false, false, null, null, null);
						this.ordinalMap[i] = next;
						next++;
					}
					else
					{
						// next rises with i on both branches, so next equals i here and each
						// source column keeps its position.
						extended[next] = source[next];
						this.ordinalMap[i] = next;
						next++;
					}
				}
				// Example: four source columns, no logging, includeOperation true and no timestamp
				// column give active 4, start 5, end 6, operation 7 and version 8 in a nine-column
				// list.
				if (!this.logChanges)
				{
					ColumnDescriptor active = new ErrorInfo(next, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
					ColumnDescriptor start = new ErrorInfo(next + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
					ColumnDescriptor end = new ErrorInfo(next + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
					extended[next] = active;
					this.activeIndex = next;
					this.ordinalMap[this.activeIndex] = next;
					extended[next + 1] = start;
					this.startIndex = next + 1;
					this.ordinalMap[this.startIndex] = next + 1;
					extended[next + 2] = end;
					this.endIndex = next + 2;
					this.ordinalMap[this.endIndex] = next + 2;
					this.columns = extended;
				}
				else
				{
					// Logging adds operation, version and start, with or without a timestamp
					// column.
					if (this.logChanges)
					{
						// With four source columns this gives operation 4, version 5 and start 6
						// in a seven-column list, while activeIndex and endIndex stay -1.
						ColumnDescriptor operation = new ErrorInfo(next, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
						ColumnDescriptor versionColumn = new ErrorInfo(next + 1, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
						ColumnDescriptor start = new ErrorInfo(next + 2, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
						extended[next] = operation;
						this.operationIndex = next;
						this.ordinalMap[this.operationIndex] = next;
						extended[next + 1] = versionColumn;
						this.versionIndex = next + 1;
						this.ordinalMap[this.versionIndex] = next + 1;
						extended[next + 2] = start;
						this.startIndex = next + 2;
						this.ordinalMap[this.startIndex] = next + 2;
						this.columns = extended;
					}
				}
				// Only the non-logging layout that reserved five slots gets operation and version,
				// placed after end at next + 3 and next + 4.
				if (this.includeOperation && !this.useTimestampColumn && !this.logChanges)
				{
					ColumnDescriptor operation = new ErrorInfo(next + 3, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					ColumnDescriptor versionColumn = new ErrorInfo(next + 4, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					extended[next + 3] = operation;
					this.operationIndex = next + 3;
					this.ordinalMap[this.operationIndex] = next + 3;
					extended[next + 4] = versionColumn;
					this.versionIndex = next + 4;
					this.ordinalMap[this.versionIndex] = next + 4;
					this.columns = extended;
				}
				result = this.columns;
			}
			else
			{
				result = this.columns;
			}
			return result;
		}
		
		/// <summary>
		/// An ordinal equal to the inner column count, the first appended slot, returns false
		/// without a lookup; any other ordinal goes through GetConvertedValue with the column's
		/// GetColumnSize value as the type code.
		/// </summary>
		public System.Object GetValue(int ordinal)
		{
			System.Object result;
			if (ordinal == this.inner.GetColumnCount())
			{
				result = false;
			}
			else
			{
				result = this.GetConvertedValue(ordinal, this.columns[ordinal].GetColumnSize());
			}
			return result;
		}
		
		/// <summary>
		/// Synthetic ordinals are answered first: active gives true, end gives null, operation
		/// gives "I" and version gives the version field. The two branches differ only in start,
		/// which is read from the inner reader at timestampOrdinal when a timestamp column is used
		/// and is DateTimeParameterValue.Now() otherwise. Every other ordinal goes through
		/// ordinalMap to the inner reader.
		/// </summary>
		public System.Object GetConvertedValue(int ordinal, int typeCode)
		{
			System.Object result;
			if (this.useTimestampColumn)
			{
				if (ordinal == this.activeIndex)
				{
					result = true;
				}
				else
				{
					if (ordinal == this.startIndex)
					{
						result = this.inner.GetConvertedValue(this.timestampOrdinal, typeCode);
					}
					else
					{
						if (ordinal == this.endIndex)
						{
							result = null;
						}
						else if (ordinal == this.operationIndex)
						{
							result = "I";
						}
						else if (ordinal == this.versionIndex)
						{
							result = this.version;
						}
						else
						{
							result = this.inner.GetConvertedValue(this.ordinalMap[ordinal], typeCode);
						}
					}
				}
			}
			else
			{
				if (ordinal == this.activeIndex)
				{
					result = true;
				}
				else
				{
					if (ordinal == this.startIndex)
					{
						result = DateTimeParameterValue.Now();
					}
					else
					{
						if (ordinal == this.endIndex)
						{
							result = null;
						}
						else
						{
							if (ordinal == this.operationIndex)
							{
								result = "I";
							}
							else
							{
								if (ordinal == this.versionIndex)
								{
									result = this.version;
								}
								else
								{
									result = this.inner.GetConvertedValue(this.ordinalMap[ordinal], typeCode);
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns 0 until GetColumns has built the list, and again after Close.
		/// </summary>
		public int GetColumnCount()
		{
			int result;
			if (this.columns != null)
			{
				result = this.columns.Length;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		public int GetRowCount()
		{
			int result = this.inner.GetRowCount();
			return result;
		}
		
		public void AddToHash(IHashSink sink)
		{
			this.inner.AddToHash(sink);
		}
		
		/// <summary>
		/// The case-sensitive comparison treats two nulls as equal and a null against a string as
		/// unequal; otherwise StringUtil.EqualsIgnoreCase decides.
		/// </summary>
		public static bool NamesEqual(System.String left, System.String right, bool caseSensitive)
		{
			bool result;
			if (caseSensitive)
			{
				result = ((left == null) ? (right == null) : left.Equals(right));
			}
			else
			{
				result = StringUtil.EqualsIgnoreCase(left, right);
			}
			return result;
		}
		
		/// <summary>
		/// Matches on the base column name, or on the native type name when the base name is null.
		/// It returns the first matching position, or -1 when none matches or the array is empty.
		/// Example: "ts" against base names "id" and "TS" gives 1 case-insensitively and -1
		/// case-sensitively.
		/// </summary>
		public static int FindColumnIndex(ColumnDescriptor[] columns, System.String name, bool caseSensitive)
		{
			int index = 0;
			ColumnDescriptor[] candidates = columns;
			int result;
			for (int i = 0; i < candidates.Length; i++)
			{
				ColumnDescriptor column = candidates[i];
				if (column.GetBaseColumnName() != null)
				{
					if (ChangeSyncReader.NamesEqual(name, column.GetBaseColumnName(), caseSensitive))
					{
						result = index;
						return result;
					}
				}
				else
				{
					if (ChangeSyncReader.NamesEqual(name, column.GetNativeTypeName(), caseSensitive))
					{
						result = index;
						return result;
					}
				}
				index++;
			}
			result = -1;
			return result;
		}
	}
}
