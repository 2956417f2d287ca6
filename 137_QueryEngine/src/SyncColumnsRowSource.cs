/*
 * Wraps a DataReader and adds bookkeeping columns after the source columns: _cdatasync_active,
 * _cdatasync_start and _cdatasync_end always, plus _cdatasync_operation and _cdatasync_version
 * when hasOperation is set outside purge mode. GetColumns must run before any values are read,
 * because it builds columnMap and the indexes of the added columns that GetMappedValue tests
 * against. Until then those indexes are -1, columnMap is null and FieldCount is 0. GetMappedValue
 * supplies fixed values for the added columns and forwards every other index through columnMap.
 */
namespace QueryEngine
{
	internal sealed class SyncColumnsRowSource : DataReader
	{
		private DataReader source;

		private IColumnInfo[] columns;

		private string firstVisibleName;

		private int[] columnMap;

		private int activeIndex;

		private int startIndex;

		private int endIndex;

		private int operationIndex;

		private int versionIndex;

		private int sequenceIndex;

		/// <summary>
		/// Is operation present
		/// </summary>
		private bool hasOperation;

		/// <summary>
		/// Is purging activated? Only valid when in purge mode.
		/// </summary>
		private bool purgeMode = false;

		/// <summary>
		/// Default constructor for Change Data
		/// </summary>
		public SyncColumnsRowSource(DataReader source, bool hasOperation, string sequenceColumn, bool caseSensitive, bool purgeMode)
		{
			this.source = source;
			activeIndex = -1;
			startIndex = -1;
			endIndex = -1;
			operationIndex = -1;
			versionIndex = -1;
			sequenceIndex = -1;
			this.hasOperation = hasOperation;
			this.purgeMode = purgeMode;
			// The sequence column is located once, through IndexOfColumn with the given case
			// sensitivity, and is read only in purge mode.
			sequenceIndex = IndexOfColumn(this.source.GetColumns(), sequenceColumn, caseSensitive);
		}

		/// <summary>
		/// Gets the first column name
		/// </summary>
		/// <returns>The first column name, null otherwise.</returns>
		public string FindFirstVisibleName()
		{
			IColumnInfo[] current;
			int index;
			string result;
			// Uses the cached schema when there is one, else the source's; the first column whose
			// Xy() is true supplies firstVisibleName from its mf().
			current = columns;
			if (current == null)
			{
				current = source.GetColumns();
			}
			for (index = 0; index < current.Length; index++)
			{
				if (current[index].Xy())
				{
					firstVisibleName = current[index].mf();
					// Clearing the cache forces the next GetColumns call to rebuild the schema and
					// columnMap. When no column qualifies, the name stored earlier is returned,
					// which is null at first.
					columns = null;
					break;
				}
			}
			result = firstVisibleName;
			return result;
		}

		public bool Read()
		{
			bool result = source.Read();
			return result;
		}

		public bool HasRows()
		{
			bool result = source.HasRows();
			return result;
		}

		public bool IsNull(int index)
		{
			bool result = source.IsNull(index);
			return result;
		}

		public void Close()
		{
			source.Close();
			columns = null;
		}

		public IColumnInfo[] GetColumns()
		{
			IColumnInfo[] sourceColumns;
			int columnCount;
			int mapCount;
			IColumnInfo[] extended;
			int position;
			int index;
			ColumnDefinition3 active;
			ColumnDefinition3 start;
			ColumnDefinition3 end;
			ColumnDefinition3 operation;
			ColumnDefinition3 version;
			IColumnInfo[] result;
			if (columns == null)
			{
				sourceColumns = source.GetColumns();
				// Example: four source columns give an array of nine with the operation and
				// version columns, or seven without them.
				if (hasOperation && !purgeMode)
				{
					// The array is sized for five extra columns when hasOperation is set outside
					// purge mode.
					columnCount = sourceColumns.Length + 5;
					mapCount = sourceColumns.Length + 5;
				}
				else
				{
					columnCount = sourceColumns.Length + 3;
					mapCount = sourceColumns.Length + 3;
				}
				extended = new IColumnInfo[columnCount];
				columnMap = new int[mapCount];
				position = 0;
				for (index = 0; index < sourceColumns.Length; index++)
				{
					// Key columns are copied as fresh definitions with every flag false.
					if (sourceColumns[index].Xy())
					{
						// The copy uses mf() for both name fields and keeps mm(), mX(), mr(), mv()
						// and mG(); the other schema fields become empty strings or null.
						extended[index] = new ColumnDefinition3(position, "", "", "", "", sourceColumns[index].mf(), sourceColumns[index].mf(), sourceColumns[index].mm(), sourceColumns[index].mX(), sourceColumns[index].mr(), sourceColumns[index].mv(), sourceColumns[index].mG(), false, false, false, false, false, false, false, null, null, null);
						columnMap[index] = position;
						position++;
					}
					else
					{
						// position advances once per source column, so it always equals index here
						// and every other column is reused unchanged at the same index.
						extended[position] = sourceColumns[position];
						columnMap[index] = position;
						position++;
					}
				}
				// With four source columns the added columns take index 4 (active), 5 (start) and
				// 6 (end), and in operation mode also 7 (operation) and 8 (version); the same
				// numbers go into the index fields and into columnMap.
				active = new ColumnDefinition3(position, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				start = new ColumnDefinition3(position + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
				end = new ColumnDefinition3(position + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
				extended[position] = active;
				activeIndex = position;
				columnMap[activeIndex] = position;
				extended[position + 1] = start;
				startIndex = position + 1;
				columnMap[startIndex] = position + 1;
				extended[position + 2] = end;
				endIndex = position + 2;
				columnMap[endIndex] = position + 2;
				columns = extended;
				if (hasOperation && !purgeMode)
				{
					operation = new ColumnDefinition3(position + 3, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					version = new ColumnDefinition3(position + 4, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
					extended[position + 3] = operation;
					operationIndex = position + 3;
					columnMap[operationIndex] = position + 3;
					extended[position + 4] = version;
					versionIndex = position + 4;
					columnMap[versionIndex] = position + 4;
					columns = extended;
				}
			}
			result = columns;
			return result;
		}

		public object GetValue(int index)
		{
			object result;
			// An index equal to the source's FieldCount returns false directly; every other index
			// goes through GetMappedValue with the column's mm() type, which needs columns to be
			// built already.
			if (index == source.FieldCount())
			{
				result = false;
			}
			else
			{
				result = GetMappedValue(index, columns[index].mm());
			}
			return result;
		}

		public object GetMappedValue(int index, int type)
		{
			object result;
			if (purgeMode)
			{
				// In purge mode active reads true, start reads the source's sequence column with
				// the requested type, and end reads null.
				if (index == activeIndex)
				{
					result = true;
				}
				else
				{
					if (index == startIndex)
					{
						result = source.GetMappedValue(sequenceIndex, type);
					}
					else
					{
						if (index == endIndex)
						{
							result = null;
						}
						else
						{
							result = source.GetMappedValue(columnMap[index], type);
						}
					}
				}
			}
			else
			{
				// Outside purge mode active is true, start comes from TimeValueBox.M(), end is
				// null, operation is the literal "I" and version is null; without hasOperation,
				// operationIndex and versionIndex stay -1, so those branches are never reached.
				if (index == activeIndex)
				{
					result = true;
				}
				else
				{
					if (index == startIndex)
					{
						result = TimeValueBox.M();
					}
					else
					{
						if (index == endIndex)
						{
							result = null;
						}
						else
						{
							if (index == operationIndex)
							{
								result = "I";
							}
							else
							{
								if (index == versionIndex)
								{
									result = null;
								}
								else
								{
									result = source.GetMappedValue(columnMap[index], type);
								}
							}
						}
					}
				}
			}
			return result;
		}

		public int FieldCount()
		{
			int result;
			// Reports the width of the built schema, so the count stays 0 until GetColumns has
			// run.
			if (columns != null)
			{
				result = columns.Length;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public int RowCount()
		{
			int result = source.RowCount();
			return result;
		}

		public void ApplyFilter(IVisitor2 visitor)
		{
			source.ApplyFilter(visitor);
		}

		/// <summary>
		/// Determines if two strings are equal given a case sensitivity
		/// </summary>
		/// <remarks>
		/// Determines if two strings are equal given a case sensitivity
		/// </remarks>
		/// <param name="strA">first string</param>
		/// <param name="strB">second string</param>
		/// <param name="caseSensitive">is case sensitive or not</param>
		/// <returns>True if the strings match, false otherwise</returns>
		public static bool NamesEqual(string strA, string strB, bool caseSensitive)
		{
			bool result;
			if (caseSensitive)
			{
				// In case-sensitive mode, string.Equals decides, two nulls count as equal, and a
				// null against a string counts as unequal; otherwise StringUtil.Ay decides.
				result = strA == null ? strB == null : strA.Equals(strB);
			}
			else
			{
				result = StringUtil.Ay(strA, strB);
			}
			return result;
		}

		/// <summary>
		/// Gets the index of the target column label.
		/// </summary>
		/// <remarks>
		/// Gets the index of the target column label.
		/// </remarks>
		/// <param name="columns">Column definitions</param>
		/// <param name="target">Target column name</param>
		/// <param name="caseSensitive">Case sensitivity in search</param>
		/// <returns>if found, column index, otherwise -1</returns>
		public static int IndexOfColumn(IColumnInfo[] columns, string target, bool caseSensitive)
		{
			int index = 0;
			IColumnInfo column;
			IColumnInfo[] list = columns;
			for (int position = 0; position < list.Length; position++)
			{
				column = list[position];
				// A column with a non-null mu() is judged on mu() alone and its mf() is never
				// tried; the first matching position is returned, or -1 when none matches.
				if (column.mu() != null)
				{
					if (NamesEqual(target, column.mu(), caseSensitive))
					{
						return index;
					}
				}
				else
				{
					if (NamesEqual(target, column.mf(), caseSensitive))
					{
						return index;
					}
				}
				index++;
			}
			return -1;
		}
	}
}
