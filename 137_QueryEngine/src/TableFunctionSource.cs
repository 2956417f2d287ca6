/*
 * Base for row sources that read from a DataReader cursor opened by a subclass. SetContext stores
 * the context, closes any old cursor and lets the subclass describe its schema. It then loads the
 * columns once and builds an all-null empty row of the same width. Resolve opens the cursor lazily
 * and returns one row read field by field, or the empty row when there is no cursor or no rows.
 * Reset and each new SetContext close the cursor so the next Resolve reopens it.
 */
namespace QueryEngine
{
	internal abstract class TableFunctionSource : IJoinRowSet, IDeferrable, ExpressionNode2, IExpression, IObjectCollection, IValueNode
	{
		protected TableFunctionSource(string name, IExpression parent) : base(name, parent)
		{
		}

		
		private void Prepare(IQueryContext queryContext)
		{
			CloseCursor();
			DescribeSchema(queryContext);
		}

		
		private void EnsureCursor(IRow row)
		{
			bool f = cursor == null;
			if (f)
			{
				cursor = this.OpenCursor(row);
			}
		}

		protected void CloseCursor()
		{
			bool a = cursor != null;
			if (a)
			{
				cursor.Close();
			}
			
			cursor = null;
		}

		
		/// <summary>
		/// Columns and the empty row are built once and kept across later SetContext calls; three
		/// columns give an empty row of three RowFlags.Null nodes.
		/// </summary>
		private void EnsureColumns()
		{
			bool f = columns == null;
			if (f)
			{
				columns = LoadColumns();
			}

			f = emptyRow == null;
			if (f)
			{
				emptyRow = new EmptyRow(GetName(), context);
				for (int a = 0; a < columns.Length; ++a)
				{
					emptyRow.AddNode(RowFlags.Null);
				}
			}
		}

		
		private SumFunctionName ReadRow()
		{
			SumFunctionName row = new SumFunctionName(GetName(), null, context);
			for (int f = 0; f < cursor.FieldCount(); ++f)
			{
				IValueNode value = ReadValue(cursor, f);
				row.AddNode(value);
			}

			return row;
		}

		
		protected IJoinRowSet ExecuteBase(IRow row)
		{
			IJoinRowSet result = (IJoinRowSet)base.Resolve(row);

			return result;
		}

		
		protected IExpression[] GetBaseKeys()
		{
			IExpression[] keys = base.GetPath();

			return keys;
		}

		
		protected IColumnInfo[] GetColumns()
		{
			IColumnInfo[] value = columns;

			return value;
		}

		
		/// <summary>
		/// DescribeSchema, inside Prepare, runs before EnsureColumns, so a subclass's LoadColumns
		/// can rely on what the schema step stored.
		/// </summary>
		public override void SetContext(IQueryContext queryContext)
		{
			context = queryContext;
			base.SetContext(queryContext);
			Prepare(queryContext);
			EnsureColumns();
		}

		
		/// <summary>
		/// When the cursor reports no rows it is closed, so the next call reopens it through
		/// EnsureCursor.
		/// </summary>
		public override IValueNode Resolve(IRow row)
		{
			this.EnsureCursor(row);
			bool f = cursor == null;
			IValueNode result;
			if (f)
			{
				result = emptyRow;
			}
			else
			{
				f = cursor.HasRows();
				if (!f)
				{
					CloseCursor();
					result = emptyRow;
				}
				else
				{
					result = ReadRow();
				}
			}

			return result;
		}

		
		public override void Reset()
		{
			CloseCursor();
			base.Reset();
		}

		
		public override IExpression[] GetPath()
		{
			int a = columns.Length;
			IExpression[] f = new IExpression[a];
			while (a > 0)
			{
				f[--a] = this;
			}

			return f;
		}

		
		/// <summary>
		/// An index outside the loaded columns gets a placeholder definition named by GetText(), or
		/// empty when that is null. A valid index copies the stored column under the new ordinal.
		/// </summary>
		public override IColumnInfo GetRange(int ordinal, int index)
		{
			bool o = index < 0 || index >= columns.Length;
			if (o)
			{
				string h = GetText();
				if (h == null)
				{
					h = "";
				}

				IColumnInfo m = new ColumnDefinition3(ordinal, "", "", h, h, GetName(), GetTitle(), 13, 0, this.CountItems(), 0, 0, false, false, false, true, true, false, false, null, null, null);
				return m;
			}

			{
				IColumnInfo column = columns[index];
				IColumnInfo m = ColumnDefinition3.FromColumn(ordinal, column.GetTableName(), column.GetBaseTableName(), column.GetColumnName(), column.GetBaseColumnName(), column);
				return m;
			}
		}

		/// <summary>
		/// Subclass hooks: DescribeSchema runs during SetContext, LoadColumns once after it,
		/// OpenCursor on the first Resolve after any close, and ReadValue once per field of each
		/// row.
		/// </summary>
		protected abstract void DescribeSchema(IQueryContext queryContext);

		protected abstract DataReader OpenCursor(IRow row);

		protected abstract IColumnInfo[] LoadColumns();

		protected abstract IValueNode ReadValue(DataReader reader, int index);

		private DataReader cursor;
		private INullMarker emptyRow;
		private IColumnInfo[] columns;
		private IQueryContext context;
	}
}
