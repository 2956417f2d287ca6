/*
 * Parses and represents an INSERT-style statement: a target table, an optional column list, and a
 * row source. The row source is DEFAULT VALUES, a SELECT, an EXEC procedure call, or one or more
 * VALUES rows. The parsing constructor calls ParseInto for the table and ParseValueRow for each
 * row. Each parsed value is also written back into the matching column entry, so columns and rows
 * stay aligned by position. Extra conditions build up in extras through MergeExtras, and CopyFrom
 * clones every non-null part through GetValue.
 */
using System;

namespace QueryEngine
{
	internal class InsertBase : IQueryNode
	{
		public InsertBase(SqlDialect2 dialect)	: base(dialect)
		{
		}

		/// <summary>
		/// Calls VisitHint with this node, then visits each column, then the target table, in that
		/// order.
		/// </summary>
		public override void Accept(IVisitor visitor)
		{
			visitor.VisitHint(this);
			if (this.columns != null)
			{
				using (ItemSequence<ColumnBase> iEnumerator = this.columns.GetItemEnumerator())
				{
					while (iEnumerator.MoveNext())
					{
						iEnumerator.Current.Accept(visitor);
					}
				}
			}
			visitor.VisitRequest(this.table);
		}

		/// <summary>
		/// Falls back to the base class's columns until a column list has been set.
		/// </summary>
		public override ColumnList<ColumnBase> GetColumns()
		{
			ColumnList<ColumnBase> result;
			if (this.columns != null)
			{
				result = this.columns;
			}
			else
			{
				result = base.GetColumns();
			}
			return result;
		}

		public override void SetColumns(ColumnList<ColumnBase> columns)
		{
			this.columns = columns;
		}

		public void SetRows(ColumnList<ExpressionBase[]> rows)
		{
			this.rows = rows;
		}

		/// <summary>
		/// When no rows were parsed but a column list exists, builds one row from each column's
		/// parent expression and stores it in rows, so later calls return that same row. Example:
		/// columns (a, b) with no rows yield one row of two expressions.
		/// </summary>
		public ColumnList<ExpressionBase[]> GetAliases()
		{
			if (this.rows.GetCount() == 0 && this.columns != null)
			{
				ExpressionBase[] array = new ExpressionBase[this.columns.GetCount()];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = this.columns.GetItemAt(i).GetParent();
				}
				this.rows.Add(array);
			}
			return this.rows;
		}

		public string GetKeyword()
		{
			return this.keyword;
		}

		public TableFilter2 GetExecCall()
		{
			return this.filter;
		}

		public InsertBase(TokenReader reader, SqlDialect2 dialect)	: base(dialect)
		{
			// Skips the leading keyword; ParseInto then reads the target table.
			reader.ReadToken();
			this.ParseInto(reader);
			SqlToken token = reader.PeekToken();
			// DEFAULT VALUES consumes both keywords and sets useDefaults, leaving columns null and
			// rows empty.
			if (token.TextEquals("DEFAULT"))
			{
				reader.ReadToken();
				reader.Consume("VALUES");
				this.useDefaults = true;
			}
			else
			{
				// A leading parenthesis means an explicit column list. Otherwise the list stays
				// empty, which turns off the count checks in ParseValueRow.
				if (token.Equals(SqlToken.OpenParen))
				{
					reader.Prepend(SqlToken.OpenParen.text);
					this.columns = NodeParser.ParseColumnList(reader, this);
					reader.Prepend(SqlToken.CloseParen.text);
				}
				else
				{
					this.columns = new ColumnList<ColumnBase>();
				}
				SqlToken token2 = reader.PeekToken();
				if (token2.TextEquals("SELECT"))
				{
					this.source = NodeParser.ParseSelect(reader, dialect);
					// The mismatch error is raised only when columns were listed, the SELECT's
					// column count differs, and the source reports it is not valid. Example:
					// INSERT INTO t (a, b) SELECT x FROM s fails only if that source is not valid.
					if (this.columns.GetCount() > 0 && this.source.GetColumns().GetCount() != this.columns.GetCount() && !((ColumnSource)this.source).IsValid())
					{
						throw reader.CreateError(ErrorFactory2.FormatMessage("SQL column count does not match.", new object[0]));
					}
				}
				else if (token2.TextEquals("EXEC"))
				{
					this.source = new ProcedureCall(reader, dialect);
				}
				else
				{
					this.filter = NodeParser.ParseFilter(reader, this);
					if (!reader.ReadToken().TextEquals("VALUES"))
					{
						throw reader.CreateError(ErrorFactory2.FormatMessage("Expected 'VALUES'. Found: {0}", new object[]
						{
							reader.ReadSymbol()
						}));
					}
					// Reads comma-separated rows. Each row becomes an ExpressionBase array
					// appended to rows, and the loop ends at the first row not followed by a
					// comma.
					for (;;)
					{
						TypedList<ExpressionBase> values = new TypedList<ExpressionBase>();
						this.ParseValueRow(reader, values);
						this.rows.Add((ExpressionBase[])values.ToTypedArray(typeof(ExpressionBase)));
						SqlToken token3 = reader.PeekToken();
						if (!token3.TextEquals(","))
						{
							break;
						}
						reader.ReadToken();
					}
					NodeParser.ParseTail(this, reader);
				}
			}
		}

		public override Expression GetExtras()
		{
			return this.extras;
		}

		public override void SetExtras(Expression extras)
		{
			this.extras = extras;
		}

		/// <summary>
		/// Example: with extras A, merging B gives A AND B; merging C next gives (A AND B) AND C.
		/// </summary>
		public override void MergeExtras(Expression extras)
		{
			if (this.extras == null)
			{
				this.extras = extras;
			}
			else
			{
				this.extras = new BinaryExpression(this.extras, Connective.And, extras);
			}
		}

		public override object GetValue()
		{
			object obj = new InsertBase(null);
			((InsertBase)obj).CopyFrom(this);
			return obj;
		}

		protected override void CopyFrom(IQueryNode other)
		{
			base.CopyFrom(other);
			InsertBase insert = (InsertBase)other;
			this.keyword = insert.keyword;
			// Each part is cloned only when present, so null parts stay null in the copy.
			this.source = ((insert.source == null) ? null : ((ColumnSource)insert.source.GetValue()));
			this.columns = ((insert.columns == null) ? null : ((ColumnList<ColumnBase>)insert.columns.GetValue()));
			this.rows = ((insert.rows == null) ? null : ((ColumnList<ExpressionBase[]>)insert.rows.GetValue()));
			this.useDefaults = insert.useDefaults;
			this.extras = ((insert.extras == null) ? null : ((Expression)insert.extras.GetValue()));
			this.filter = ((insert.filter == null) ? null : ((TableFilter2)insert.filter.GetValue()));
		}

		/// <summary>
		/// Prepends INTO before reading the table reference and fails on an empty name. The
		/// reference's column name is stored as the schema and passed twice to the new QueryField,
		/// together with the reference's schema and table names.
		/// </summary>
		public virtual void ParseInto(TokenReader reader)
		{
			reader.Prepend("INTO");
			QueryField field = NodeParser.ParseTableReference(reader, this.dialect);
			if (StringUtil.IsNullOrEmpty(field.GetColumnName()))
			{
				throw reader.CreateError(ErrorFactory2.FormatMessage("Expected table name but statement ended prematurely.", new object[0]));
			}
			this.schema = field.GetColumnName();
			this.table = new QueryField(field.GetSchemaName(), field.GetTableName(), this.schema, this.schema);
		}

		/// <summary>
		/// Requires an opening parenthesis, then reads comma-separated expressions. With a column
		/// list, a value past its length, or a row shorter than it, raises the mismatch error.
		/// Example: columns (a, b) with (1, 2, 3) fails on the third value, and (1) fails after the
		/// loop.
		/// </summary>
		private void ParseValueRow(TokenReader reader, TypedList<ExpressionBase> values)
		{
			if (!reader.ReadToken().TextEquals("("))
			{
				throw reader.CreateError(ErrorFactory2.FormatMessage("Expected '('. Found: {0}", new object[]
				{
					reader.ReadSymbol()
				}));
			}
			int num = 0;
			for (;;)
			{
				if (this.columns.GetCount() > 0 && num >= this.columns.GetCount())
				{
					throw reader.CreateError(ErrorFactory2.FormatMessage("VALUES clause does not match with columns list.", new object[0]));
				}
				ExpressionBase value = NodeParser.ParseExpression(reader, this);
				if (value == null)
				{
					throw reader.CreateError(ErrorFactory2.FormatMessage("Expected value but statement ended prematurely.", new object[0]));
				}
				// A ResultColumn value is replaced by a string ColumnRef of its alias.
				if (value is ResultColumn)
				{
					value = new ColumnRef(ValueKind2.String, ((ResultColumn)value).GetAlias());
				}
				values.Add(value);
				// Replaces the matching column entry with a ResultColumn of the same alias that
				// holds this value, so the last row's values end up in columns.
				if (this.columns.GetCount() > 0)
				{
					ResultColumn column = (ResultColumn)this.columns.GetItemAt(num);
					column = new ResultColumn(column.GetAlias(), value);
					this.columns.SetItemAt(num, column);
				}
				num++;
				if (!reader.PeekToken().TextEquals(","))
				{
					break;
				}
				reader.ReadToken();
			}
			reader.Prepend(SqlToken.CloseParen.text);
			if (this.columns.GetCount() > 0 && num < this.columns.GetCount())
			{
				throw reader.CreateError(ErrorFactory2.FormatMessage("VALUES clause does not match with columns list.", new object[0]));
			}
		}

		public ColumnSource GetSource()
		{
			return (ColumnSource)this.source;
		}

		public void SetSource(ColumnSource source)
		{
			this.source = source;
		}

		public bool GetUseDefaults()
		{
			return this.useDefaults;
		}

		protected IQueryNode source;

		private ColumnList<ColumnBase> columns;

		private Expression extras;

		private TableFilter2 filter;

		/// <summary>
		/// Subclasses set this to name the statement; GetKeyword returns it.
		/// </summary>
		protected string keyword = "INSERT";

		private bool useDefaults = false;

		/// <summary>
		/// Starts empty so the parse loop and GetAliases can add rows directly.
		/// </summary>
		private ColumnList<ExpressionBase[]> rows = new ColumnList<ExpressionBase[]>();
	}
}
