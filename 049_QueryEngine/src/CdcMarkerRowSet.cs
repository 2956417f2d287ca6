/*
 * Wraps another row set and appends three synthetic columns, _cdatasync_active, _cdatasync_start
 * and _cdatasync_end, after its columns. Hidden source columns are rebuilt as plain descriptors.
 * Navigation, disposal, affected-row counts and warnings go straight to the wrapped row set. The
 * column array is built on the first GetColumns call and cached until Dispose or
 * FindFirstRegularName clears it. A read at the position equal to the wrapped column count returns
 * false instead of a value.
 */
namespace QueryEngine
{
	internal sealed class CdcMarkerRowSet : DbConnection2
	{
		private DbConnection2 inner;
		private ColumnMetadata[] columns;
		/// <summary>
		/// Set by FindFirstRegularName to the display name of the first hidden column found; keeps
		/// its earlier value when no hidden column exists.
		/// </summary>
		public string matchedName;

		public CdcMarkerRowSet(DbConnection2 inner)
		{
			this.inner = inner;
		}

		/// <summary>
		/// Scans the cached columns if built, otherwise the wrapped row set's columns, and stops at
		/// the first column whose IsHidden is true; clearing the cache there forces the next
		/// GetColumns to rebuild it.
		/// </summary>
		public string FindFirstRegularName()
		{
			ColumnMetadata[] current = columns;
			if (current == null)
			{
				current = inner.GetColumns();
			}
			for (int i = 0; i < current.Length; i++)
			{
				if (current[i].IsHidden())
				{
					matchedName = current[i].GetDisplayName();
					columns = null;
					break;
				}
			}
			return matchedName;
		}

		public bool MovePrevious()
		{
			return inner.MovePrevious();
		}

		public bool MoveNext()
		{
			return inner.MoveNext();
		}

		public bool SeekRow(int row)
		{
			return inner.SeekRow(row);
		}

		public void Dispose()
		{
			inner.Dispose();
			columns = null;
		}

		public ColumnMetadata[] GetColumns()
		{
			if (columns == null)
			{
				ColumnMetadata[] source = inner.GetColumns();
				int count = source.Length;
				// Holds every source column plus three extra slots for the synthetic columns
				// placed after the loop.
				ColumnMetadata[] result = new ColumnMetadata[count + 3];
				int index = 0;
				for (int i = 0; i < source.Length; i++)
				{
					// A hidden column is replaced by a new descriptor that keeps its display name,
					// precision, scale, lengths and store index, with empty name parts and every
					// flag false.
					if (source[i].IsHidden())
					{
						result[i] = new ExtendedDescriptor(index, "", "", "", "", source[i].GetDisplayName(), source[i].GetDisplayName(), source[i].GetPrecision(), source[i].GetScale(), source[i].GetMaxLength(), source[i].GetFieldSize(), source[i].GetStoreIndex(), false, false, false, false, false, false, false, null, null, null);
						index++;
					}
					else
					{
						result[index] = source[index];
						index++;
					}
				}
				// index equals the source count after the loop, so the synthetic columns take the
				// next ordinals: with 4 source columns, active gets 4, start 5 and end 6.
				ExtendedDescriptor active = new ExtendedDescriptor(index, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
				ExtendedDescriptor start = new ExtendedDescriptor(index + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
				ExtendedDescriptor end = new ExtendedDescriptor(index + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
				result[index] = active;
				result[index + 1] = start;
				result[index + 2] = end;
				columns = result;
			}
			return columns;
		}

		public object GetValue(int index)
		{
			// Only the single index equal to the wrapped column count is answered here with false;
			// every other index goes to the wrapped row set.
			if (index == inner.GetColumnCount())
			{
				return false;
			}
			return inner.GetValue(index);
		}

		public object GetScaledValue(int index, int dataType)
		{
			if (index == inner.GetColumnCount())
			{
				return false;
			}
			return inner.GetScaledValue(index, dataType);
		}

		public int GetColumnCount()
		{
			// Reports one more column than the wrapped row set, matching the one extra position
			// GetValue answers.
			return inner.GetColumnCount() + 1;
		}

		public int GetAffectedRows()
		{
			return inner.GetAffectedRows();
		}

		public void SetWarnings(IStateSink sink)
		{
			inner.SetWarnings(sink);
		}
	}
}
