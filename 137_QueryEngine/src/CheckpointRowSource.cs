/*
 * Wraps another DataReader and passes its rows through while recording a checkpoint from one
 * sequence column and, optionally, the key values of each row. The constructor finds the sequence
 * column by matching options.evh and then chooses the type used to read it. When excludeSequence
 * is set, that column is hidden from GetColumns, FieldCount, GetValue and GetMappedValue by
 * shifting indexes. Tracking happens in HasRows: each call that reports a row folds the current
 * sequence value into checkpoint and, when enabled, feeds the row's key values to the checksum
 * builder. GetCheckpointValue and GetCheckpointText return the results.
 */
namespace QueryEngine
{
	internal class CheckpointRowSource : DataReader
	{
		/// <summary>
		/// Query definition
		/// </summary>
		private SyncOptions options;

		/// <summary>
		/// Result set
		/// </summary>
		private DataReader source;

		/// <summary>
		/// Reflected columns
		/// </summary>
		private IColumnInfo[] columns;

		/// <summary>
		/// Exclude sequence columns
		/// </summary>
		private bool excludeSequence;

		/// <summary>
		/// Last sequence value
		/// </summary>
		private object checkpoint;

		/// <summary>
		/// Key column name list
		/// </summary>
		private string[] keyColumns;

		/// <summary>
		/// List of column id of the keys
		/// </summary>
		private int[] keyIndexes;

		/// <summary>
		/// Checksum data
		/// </summary>
		private SqlBuilder checksum;

		/// <summary>
		/// Sequence column id
		/// </summary>
		private int sequenceIndex = -1;

		/// <summary>
		/// Sequence column type id
		/// </summary>
		private int sequenceType = 6;

		/// <summary>
		/// Should calculate checksum
		/// </summary>
		private bool calculateChecksum = false;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="source">precursor result set</param>
		public CheckpointRowSource(DataReader source, SyncOptions options, bool excludeSequence)
		{
			this.source = source;
			this.options = options;
			this.excludeSequence = excludeSequence;
			// Key collection needs options.evp, the sequence column kept in view, and at least one
			// name in options.evs; otherwise checksum stays null and GetCheckpointText returns
			// null.
			if (this.options.evp && !this.excludeSequence && options.evs != null && options.evs.Length > 0)
			{
				keyColumns = options.evs;
				keyIndexes = new int[keyColumns.Length];
				checksum = new SqlBuilder();
				ResolveKeyIndexes();
				calculateChecksum = true;
			}
			// FindSequenceColumn must run before ResolveSequenceType, because the latter reads
			// sequenceIndex to get the column's mm() type; with no match sequenceIndex stays -1
			// and no checkpoint is kept.
			this.FindSequenceColumn();
			ResolveSequenceType();
		}

		public bool Read()
		{
			bool result = source.Read();
			return result;
		}

		public bool HasRows()
		{
			bool result = source.HasRows();
			object value;
			if (sequenceIndex > -1 && result)
			{
				// The sequence value is read from the source at its own unshifted index, so hiding
				// the column from callers does not affect tracking.
				value = source.GetMappedValue(sequenceIndex, sequenceType);
				TrackMaximum(value);
			}
			if (calculateChecksum && result)
			{
				// Each key value is read as type 16 and cast to string, and the values are passed
				// in key order with ",," between them; keys A and B give A's value, ",,", then B's
				// value.
				checksum.W(0);
				for (int index = 0; index < keyIndexes.Length; index++)
				{
					checksum.Py((string)source.GetMappedValue(keyIndexes[index], 16));
					if (index < keyIndexes.Length - 1)
					{
						checksum.Py(",,");
					}
				}
			}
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
		}

		public IColumnInfo[] GetColumns()
		{
			IColumnInfo[] sourceColumns, reduced;
			int index, position;
			IColumnInfo[] result;
			if (columns == null)
			{
				if (excludeSequence)
				{
					sourceColumns = source.GetColumns();
					// Leaves out the sequence column, if it was found.
					reduced = new IColumnInfo[(sequenceIndex > -1) ? sourceColumns.Length - 1 : sourceColumns.Length];
					index = 0;
					position = 0;
					for (; index < sourceColumns.Length; index++)
					{
						if (index == sequenceIndex)
						{
							continue;
						}
						reduced[position++] = sourceColumns[index];
					}
					columns = reduced;
				}
				else
				{
					columns = source.GetColumns();
				}
			}
			result = columns;
			return result;
		}

		public object GetValue(int index)
		{
			object result;
			// Indexes at or past the hidden column are moved up by one to reach the source column;
			// with the sequence at index 2, caller index 2 reads source column 3.
			if (excludeSequence && sequenceIndex > -1 && index >= sequenceIndex)
			{
				index++;
			}
			result = source.GetValue(index);
			return result;
		}

		public object GetMappedValue(int index, int type)
		{
			object result;
			if (excludeSequence && sequenceIndex > -1 && index >= sequenceIndex)
			{
				index++;
			}
			result = source.GetMappedValue(index, type);
			return result;
		}

		public int FieldCount()
		{
			int result = source.FieldCount();
			if (excludeSequence && sequenceIndex > -1)
			{
				result--;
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
		/// Gets the last sequence
		/// </summary>
		/// <returns>If available, last sequence, null otherwise.</returns>
		public object GetCheckpointValue()
		{
			object result = this.checkpoint;
			return result;
		}

		public string GetCheckpointText()
		{
			string result;
			if (checksum == null)
			{
				result = null;
			}
			else
			{
				result = checksum.ToString();
			}
			return result;
		}

		/// <summary>
		/// Calculate the sequence column information
		/// </summary>
		private void ResolveSequenceType()
		{
			if (options.evp)
			{
				// With options.evp the sequence is always read as type 16, which TrackMaximum
				// handles as a string, whatever the column's own type.
				sequenceType = 16;
			}
			else
			{
				if (sequenceIndex > -1)
				{
					sequenceType = source.GetColumns()[sequenceIndex].mm();
				}
			}
		}

		/// <summary>
		/// Gets the unique ID column name
		/// </summary>
		private void FindSequenceColumn()
		{
			IColumnInfo[] sourceColumns = source.GetColumns();
			for (int index = 0; index < sourceColumns.Length; index++)
			{
				// A column matches on mu() when that value is non-null and passes StringUtil.Ay;
				// otherwise, including when mu() is non-null but does not match, mf() is tried.
				// The first match wins.
				if (sourceColumns[index].mu() != null && StringUtil.Ay(options.evh, sourceColumns[index].mu()))
				{
					sequenceIndex = index;
					break;
				}
				else
				{
					if (StringUtil.Ay(options.evh, sourceColumns[index].mf()))
					{
						sequenceIndex = index;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Keeps the maximum value according to the inside data type.
		/// </summary>
		/// <param name="value"></param>
		private void TrackMaximum(object value)
		{
			string current, previous;
			string[] previousParts, currentParts;
			int comparison, previousPosition, currentPosition;
			if (value == null)
			{
			}
			else
			{
				if (value is System.DateTime)
				{
					// DateTime values are boxed as TimeValueBox before they are stored, so the
					// type 5 and 6 branch can cast both sides to TimeValueBox.
					value = new TimeValueBox((System.DateTime)value);
				}
				// The first non-null value is stored as it is; null values are ignored throughout,
				// and for a sequenceType other than 5, 6, 11, 12 and 16 the first value is never
				// replaced.
				if (this.checkpoint == null)
				{
					this.checkpoint = value;
				}
				else
				{
					if (sequenceType == 6 || sequenceType == 5)
					{
						if (((TimeValueBox)value).W((TimeValueBox)this.checkpoint) > 0)
						{
							this.checkpoint = value;
						}
					}
					else
					{
						if (sequenceType == 12)
						{
							if (((long)value) > ((long)this.checkpoint))
							{
								this.checkpoint = value;
							}
						}
						else
						{
							if (sequenceType == 11)
							{
								if (((int)value) > ((int)this.checkpoint))
								{
									this.checkpoint = value;
								}
							}
							else
							{
								if (sequenceType == 16)
								{
									current = (string)value;
									previous = (string)this.checkpoint;
									// Two "0x" values are compared only when their lengths are
									// equal, and the later-sorting one wins; a value of a
									// different length leaves the checkpoint unchanged.
									if (current.StartsWith("0x") && previous.StartsWith("0x"))
									{
										if (current.Length == previous.Length && current.CompareTo(previous) > 0)
										{
											this.checkpoint = value;
										}
									}
									else
									{
										// Cursor strings with this prefix are split by
										// CdcResultSet.SplitCursor; element 1 is compared as text,
										// and on a tie element 2 is read through StringUtil.Aq
										// with fallback 0 and compared as an int.
										if (current.StartsWith("mysql_cdc") && previous.StartsWith("mysql_cdc"))
										{
											previousParts = CdcResultSet.SplitCursor(previous);
											currentParts = CdcResultSet.SplitCursor(current);
											comparison = currentParts[1].CompareTo(previousParts[1]);
											if (comparison == 0)
											{
												previousPosition = StringUtil.Aq(previousParts[2], 0);
												currentPosition = StringUtil.Aq(currentParts[2], 0);
												if (currentPosition > previousPosition)
												{
													this.checkpoint = value;
												}
											}
											else
											{
												if (comparison > 0)
												{
													this.checkpoint = value;
												}
											}
										}
										else
										{
											// Any other pair is compared only when both strings
											// pass StringUtil.jQ, using the long values from
											// StringUtil.At with long.MinValue as fallback;
											// otherwise the checkpoint stays as it is.
											if (StringUtil.jQ(current) && StringUtil.jQ(previous))
											{
												if (StringUtil.At(current, long.MinValue) > StringUtil.At(previous, long.MinValue))
												{
													this.checkpoint = value;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines the column id of the columns defined as uniquely identifying the result set.
		/// </summary>
		private void ResolveKeyIndexes()
		{
			// Each key name is matched against mf() of the source columns; a name with no match
			// keeps the array's default 0, so column 0 is read for that key.
			IColumnInfo[] sourceColumns = source.GetColumns();
			for (int key = 0; key < keyColumns.Length; key++)
			{
				for (int index = 0; index < sourceColumns.Length; index++)
				{
					if (StringUtil.Ay(keyColumns[key], sourceColumns[index].mf()))
					{
						keyIndexes[key] = index;
						break;
					}
				}
			}
		}
	}
}
