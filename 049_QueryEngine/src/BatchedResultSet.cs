using System;

namespace QueryEngine
{
	internal sealed class BatchedResultSet : DataReaderBase, IBatchAdvancer
	{
		/// <summary>
		/// The reader that we're using to return results to the
		/// caller of this result set.
		/// </summary>
		private ReaderBase resultsReader;

		/// <summary>
		/// The current zero-based index into the current batch of rows
		/// </summary>
		private int batchIndex = -1;

		/// <summary>
		/// The current batch of rows that we're iterating over.
		/// It holds both the schema rows and the data rows
		/// of the underlying results.
		/// </summary>
		private TypedList<ColumnSpec2> batchRows;

		/// <summary>
		/// The statement that these results were derived from
		/// </summary>
		private SqlText statement;

		/// <summary>
		/// the columns that we got back from the statement
		/// </summary>
		private ColumnCollection2 columnCollection;

		/// <summary>
		/// the schema that we got back from this statement
		/// </summary>
		private QueryField schemaField;

		/// <summary>
		/// The constructor ... just keeps the reader and the statement
		/// </summary>
		/// <param name="settings">The connection we're operating over</param>
		/// <param name="reader">The list of result sets that this statement gave back to us</param>
		/// <param name="sqlText">The statement that created these results</param>
		public BatchedResultSet(IConnectionSettings settings, ReaderBase reader, SqlText sqlText)
			: base(settings, null)
		{
			resultsReader = reader;
			statement = sqlText;
		}

		/// <summary>
		/// This class has to iterate through the reader in a different way,
		/// so it has its own start
		/// </summary>
		public void Start()
		{
			// The first batch must be loaded before CreateResultSet, which reads from batchRows.
			this.UpdateBatchPosition();
			schemaField = ResolveSchemaField(statement);
			inner = CreateResultSet();
			if (inner != null)
			{
				Columns = inner.GetColumns();
			}
		}

		/// <summary>
		/// This class has to iterate through the reader in a different way,
		/// so it has its own move to the next result set
		/// </summary>
		/// <returns>true if there are more result sets</returns>
		public bool AdvanceBatch()
		{
			bool advanced;
			if (inner != null)
			{
				inner.Dispose();
				inner = null;
				Columns = null;
			}
			this.UpdateBatchPosition();
			if (batchRows == null)
			{
				advanced = false;
			}
			else
			{
				inner = CreateResultSet();
				// Not null-checked, unlike Start, since CreateResultSet always returns a result
				// set.
				Columns = inner.GetColumns();
				advanced = true;
			}
			return advanced;
		}

		/// <summary>
		/// Checks to see if the result set underneath us
		/// is an empty result set.
		/// </summary>
		/// <returns>true if it is</returns>
		public bool IsPlainBatch()
		{
			bool isEmpty;
			if (inner == null || !(inner is EmptyResultSet))
			{
				isEmpty = false;
			}
			else
			{
				isEmpty = true;
			}
			return isEmpty;
		}

		/// <summary>
		/// Calls previous on the underlying result set.
		/// </summary>
		/// <returns>true if it moves</returns>
		public override bool MovePrevious()
		{
			bool moved = base.MovePrevious();
			return moved;
		}

		/// <summary>
		/// You know ... pretty standard.  The trick to making this work
		/// is that we have to go through all the inner result sets, and not
		/// only return values, but replace the underlying result set.
		/// </summary>
		/// <returns>true if we actually move into a result set that contains stuff</returns>
		public override bool MoveNext()
		{
			if (inner == null)
			{
				return false;
			}
			if (inner.MoveNext())
			{
				return true;
			}
			// Unread rows left in the current batch start the next result set.
			if (batchRows != null && batchIndex < batchRows.CountItems())
			{
				return false;
			}
			while (resultsReader.HasMoreResults())
			{
				TypedList<ColumnSpec2> rows = resultsReader.NextResults();
				// Empty batches are skipped; the loop keeps pulling until a batch has rows or the
				// reader runs out.
				if (rows.CountItems() > 0)
				{
					ResetBatch(rows);
					// A batch that starts with schema rows begins a new result set, so row
					// iteration stops and the caller must call AdvanceBatch to reach it.
					if (rows.GetAt(0).GetAttribute("@isschema") != null)
					{
						return false;
					}
					// Continuation batches reuse the columns of the current set and are read from
					// batchIndex 0, which ResetBatch just set.
					inner = new ResultSetBuilder (Context, null).BuildKeyedResult(columnCollection, ReadDataRows(), schemaField);
					if (inner.MoveNext())
					{
						return true;
					}
				}
			}
			if (inner != null)
			{
				inner.Dispose();
				inner = null;
			}
			return false;
		}

		/// <summary>
		/// Moves to the given row of the current result set.
		/// </summary>
		/// <param name="row">the row to move to</param>
		/// <returns>true if it moves</returns>
		public override bool SeekRow(int row)
		{
			bool moved = base.SeekRow(row);
			return moved;
		}

		/// <summary>
		/// Pretty standard.  Releases everything to do with this
		/// class so that it can't be used anymore.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Figures out what index we are into the current batch of rows.
		/// </summary>
		private void UpdateBatchPosition()
		{
			if (batchRows == null)
			{
				batchRows = resultsReader.NextResults();
				batchIndex = 0;
			}
			else
			{
				// A fresh batch is pulled only once the current one is used up; a partly read
				// batch keeps its position.
				if (batchIndex >= batchRows.CountItems())
				{
					if (!resultsReader.HasMoreResults())
					{
						batchRows = null;
					}
					else
					{
						batchRows = resultsReader.NextResults();
						batchIndex = 0;
					}
				}
			}
		}

		/// <summary>
		/// Figures out what's in the next result set.
		/// </summary>
		/// <returns>the next result set.</returns>
		private DbConnection2 CreateResultSet()
		{
			TypedList<ColumnSpec2> schemaRows = ReadSchemaRows();
			TypedList<ColumnSpec2> dataRows = ReadDataRows();
			ResultSetBuilder builder = new ResultSetBuilder (Context, null);
			if (schemaRows == null)
			{
				columnCollection = resultsReader.GetColumnCollection();
				// With no schema rows and no reader columns, the rows are exposed as plain objects
				// with no row limit, which is what -1 sets.
				if (columnCollection.IsEmpty())
				{
					ObjectResultSet objects = new ObjectResultSet (Context, null, dataRows);
					objects.SetMaxRows(-1);
					DbConnection2 result = objects;
					return result;
				}
				return builder.BuildKeyedResult(columnCollection, dataRows, schemaField);
			}
			else
			{
				ColumnMetadata[] columns = TableRefResolver.BuildColumns(Context, schemaField.GetColumnName(), schemaRows);
				columnCollection = new ColumnCollection2 (columns);
				return builder.BuildTableResult(statement, columnCollection, dataRows, schemaField);
			}
		}

		/// <summary>
		/// Takes the batch of rows we should be using
		/// and releases the current result set
		/// </summary>
		/// <param name="rows">the batch of rows we should be doing the work on</param>
		private void ResetBatch(TypedList<ColumnSpec2> rows)
		{
			batchRows = rows;
			batchIndex = 0;
			if (inner != null)
			{
				try
				{
					inner.Dispose();
				}
				catch (System.Exception) {}
				finally
				{
					inner = null;
				}
			}
		}

		/// <summary>
		/// Gets the rows that contain the schema of the next result set
		/// </summary>
		/// <returns>the schema rows</returns>
		private TypedList<ColumnSpec2> ReadSchemaRows()
		{
			TypedList<ColumnSpec2> schemaRows = null;
			while (batchIndex < batchRows.CountItems())
			{
				ColumnSpec2 row = batchRows.GetAt(batchIndex);
				if (row.GetAttribute("@isschema") != null)
				{
					if (schemaRows == null)
					{
						schemaRows = new TypedList<ColumnSpec2>();
					}
					// A row marked "@start" opens a new schema group, so collection stops at it
					// unless it is the first row collected.
					if (row.GetAttribute("@start") != null)
					{
						if (schemaRows.CountItems() > 0)
						{
							break;
						}
					}
					schemaRows.Add(row);
				}
				else
				{
					break;
				}
				batchIndex++;
			}
			TypedList<ColumnSpec2> result = schemaRows;
			return result;
		}

		/// <summary>
		/// Gets the rows that contain the actual
		/// results of the next result set
		/// </summary>
		/// <returns>the data rows</returns>
		private TypedList<ColumnSpec2> ReadDataRows()
		{
			TypedList<ColumnSpec2> dataRows = new TypedList<ColumnSpec2>();
			while (batchIndex < batchRows.CountItems())
			{
				ColumnSpec2 row = batchRows.GetAt(batchIndex);
				if (row.GetAttribute("@isschema") != null)
				{
					break;
				}
				dataRows.Add(row);
				batchIndex++;
			}
			TypedList<ColumnSpec2> result = dataRows;
			return result;
		}

		/// <summary>
		/// Gets the schema/owner name from the
		/// statement
		/// </summary>
		/// <param name="sqlText">the statement that might have it</param>
		/// <returns>something resembling a schema object</returns>
		private static QueryField ResolveSchemaField(SqlText sqlText)
		{
			QueryField parsed;
			if (sqlText.GetSelectNode() != null)
			{
				return sqlText.GetSelectNode().GetReturnField();
			}
			if (sqlText.GetCallNode() != null)
			{
				return sqlText.GetCallNode().GetReturnField();
			}
			try
			{
				parsed = ColumnRefHelper.ParseField(new TokenReader (sqlText.GetText()));
			}
			catch (System.Exception)
			{
				// If the text cannot be parsed, a placeholder field stands in so the builders
				// still receive a non-null schema field.
				QueryField dummy = new QueryField ("DUMMY");
				return dummy;
			}
			QueryField field = new QueryField (parsed.GetSchemaName(), parsed.GetTableName(), parsed.GetColumnName());
			return field;
		}
	}
}
