namespace QueryEngine
{
	using System;

	/// <summary>
	/// Object for working with multiple result sets.
	/// </summary>
	internal class MultipleResultSetStatement : IRowSet, IHasMore
	{
		/// <summary>
		/// The source statment we're wrapping.
		/// </summary>
		private CompositeStatement statement;
		/// <summary>
		/// The underlying result set. Class is a wrapper.
		/// </summary>
		private IRowSet rowSet;

		/// <summary>
		/// Initialize a <c>MultipleResultSet</c> object. This constructor should not be called externally
		/// and is only available within the scope of this library.
		/// </summary>
		public MultipleResultSetStatement(CompositeStatement a, IRowSet b)
		{
			statement = a;
			this.rowSet = b;
		}
		/// <summary>
		/// <para>Moves to the next result set of the query.</para>
		/// </summary>
		/// <returns>True if there is another result</returns>
		public bool HasMore()
		{
			try
			{
				// The previous result set is dropped first, so after a false return or an
				// exception the row accessors report no rows.
				rowSet = null;

				// A false pre-evaluation ends the sequence instead of raising an error.
				if (!statement.PreEvaluate())
				{
					// not open yet
					return false;
				}

				QueryStatement csr = statement.CurrentStatement();
				if (null == csr)
				{
					throw new MetadataException("EvdeFenStatement", ErrorFactory.G("No statement to execute.", new object[0]));
				}

				// get the raw IResultSet of the current position
				IRowSet iirrs = csr.ExecuteWithParameters(statement.GetParameters());

				// A null result from the current statement also ends the sequence.
				if (null == iirrs)
				{
					return false;
				}

				rowSet = iirrs;
				return true;
			}
			catch (Exception gj)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(gj));
			}
		}

		/// <summary>
		/// <para>Always false.</para>
		/// </summary>
		/// <returns>False</returns>
		public bool HasPrevious()
		{
			bool retVal = false;
			return retVal;
		}

		/// <summary>
		/// <para>Iterates to the rows of this RowSet.</para>
		/// <para>Must be called once before <c>getRow</c>.</para>
		/// </summary>
		/// <returns>True if record pointer ready to retrieve a row of data</returns>
		public bool HasRows()
		{
			try
			{
				if (null != rowSet)
				{
					return rowSet.HasRows();
				}
			}
			catch (Exception t3)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(t3));
			}

			// Without a current result set this reports no rows rather than throwing.
			return false;
		}

		/// <summary>
		/// <para>Tries to roll the cursor forward one row.</para>
		/// </summary>
		/// <returns>True if the cursor moved</returns>
		public bool IsAtEnd()
		{
			try
			{
				if (null != rowSet)
				{
					return rowSet.IsAtEnd();
				}
			}
			catch (Exception t4)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(t4));
			}

			return false;
		}

		/// <summary>
		/// <para>Tries to change the cursor direction using a seek.</para>
		/// <para>You can iterate the rowset back or forward in the rowset calling the function repeatedly.</para>
		/// <para>Positions the cursor pointing exactly at the cursor position requested.</para>
		/// </summary>
		/// <returns>True if the cursor moved</returns>
		public bool MoveToIndex(int offset)
		{
			try
			{
				if (null != rowSet)
				{
					return rowSet.MoveToIndex(offset);
				}
			}
			catch (Exception ejn)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(ejn));
			}

			return false;
		}

		/// <summary>
		/// <para>Closes this RowSet.</para>
		/// <para>WARNING: If you don't close a result set,
		/// and the driver is using a C-based connection, the connection may leak until the script terminates.</para>
		/// </summary>
		public void Reset()
		{
			try
			{
				if (null != rowSet)
				{
					rowSet.Reset();
				}
			}
			catch (Exception gu)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(gu));
			}
		}

		/// <summary>
		/// <para>Returns result set metadata.</para>
		/// </summary>
		/// <returns>The result set metadata</returns>
		public ColumnInfo[] GetColumns()
		{
			try
			{
				if (null != rowSet)
				{
					return rowSet.GetColumns();
				}
			}
			catch (Exception arf)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(arf));
			}

			// Null signals that there is no current result set.
			return null;
		}

		/// <summary>
		/// <para>Reads a column as an object.</para>
		/// </summary>
		/// <returns>The object at the column requested</returns>
		public Object GetValue(int colNum)
		{
			try
			{
				// Unlike the accessors above there is no null check here, so with no current
				// result set the resulting exception is wrapped as MetadataException.
				return this.rowSet.GetValue(colNum);
			}
			catch (Exception ll)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(ll));
			}
		}

		/// <summary>
		/// <para>Read a column as an object.</para>
		/// </summary>
		/// <returns>The object at the column requested</returns>
		public Object GetValueAt(int colNum, int type)
		{
			try
			{
				return this.rowSet.GetValueAt(colNum, type);
			}
			catch (Exception jf)
			{
				throw new MetadataException("MultipleResultSet", ExceptionMapper.n(jf));
			}
		}

		/// <summary>
		/// <para>Gets the number of rows in the current RowSet.</para>
		/// </summary>
		/// <returns>The row count, or 0 when there is no current RowSet</returns>
		public int GetRowCount()
		{
			int count;

			if (null != rowSet)
			{
				count = rowSet.GetRowCount();
			}
			else
			{
				count = 0;
			}

			return count;
		}

		/// <summary>
		/// <para>Gets the number of columns in the current RowSet.</para>
		/// </summary>
		/// <returns>The column count, or -1 when there is no current RowSet</returns>
		public int GetColumnCount()
		{
			int cursor;

			if (null != rowSet)
			{
				cursor = rowSet.GetColumnCount();
			}
			else
			{
				// -1 here, unlike the 0 row count, marks that no result set is current.
				cursor = -1;
			}

			return cursor;
		}

		/// <summary>
		/// <para>Applies formatting option to columns.</para>
		/// </summary>
		public void Accept(ICompletable fmt)
		{

			// No null check: calling this with no current result set throws a
			// NullReferenceException, which is not wrapped.
			this.rowSet.Accept(fmt);
		}

		/// <summary>
		/// Get the source cursor.
		/// </summary>
		public IRowSet GetResultSet()
		{
			IRowSet result = this.rowSet;
			return result;
		}
	}
}
