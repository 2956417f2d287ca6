using System;


namespace QueryRewriting
{
	/// 
	/// The base class for all sql statements that insert rows.
	/// 
	public class InsertStatement2 : DbObject
	{
		/// 
		/// The statement that supplies the rows, for INSERT ... SELECT or INSERT ... EXEC.
		/// 
		protected DbObject source;
		/// 
		/// The list of columns to insert; this list may be null if the statement
		/// was performed without a column list.
		/// 
		private ColumnCollection<NamedReference> insertColumns;
		/// 
		/// The condition of the statement.
		/// 
		private TableRef condition;
		/// 
		/// The RETURNING clause of the statement.
		/// 
		private ReturningClause returning;
		/// 
		///  Whether default values was specfied for the insert.
		/// 
		private bool defaultValues = false;
		/// 
		/// The rows of values in INSERT ... VALUES ..., ... clause
		/// 
		private ColumnCollection<SchemaNode[]> rows = new ColumnCollection<SchemaNode[]>();
		/// 
		/// The keyword of the statement.
		/// 
		protected string keyword = "INSERT";


		public override void Accept(ISchemaVisitor visitor)
		{
			// Visits the statement, its column list, the target table, then any SELECT or EXEC
			// source, in that order.
			visitor.IS(this);
			if (insertColumns != null)
			{
				using (var it = insertColumns.N())
				{
					while (it.MoveNext())
					{
						NamedReference column = it.Current;
						column.Accept(visitor);
					}
				}
			}
			visitor.IS(objectIdentifier);
			if (source != null)
			{
				source.Accept(visitor);
			}
		}

		public override ColumnCollection<NamedReference> GetDefinitionColumns()
		{
			if (insertColumns != null)
			{
				return insertColumns;
			}
			return base.GetDefinitionColumns();
		}


		public override void ApplyColumns(ColumnCollection<NamedReference> result)
		{
			insertColumns = result;
		}


		/// 
		/// Sets the rows of insert values.
		/// 
		/// @param values the rows of values
		/// 
		public void SetRows(ColumnCollection<SchemaNode[]> values)
		{
			rows = values;
		}


		/// 
		/// Gets the rows of insert values.
		/// 
		/// @return the rows of values
		/// 
		public ColumnCollection<SchemaNode[]> GetRows()
		{
			// With no VALUES rows but a column list, builds one row from the columns' referenced
			// values and stores it, so later calls return the same row.
			if (rows.j() == 0 && insertColumns != null)
			{
				// Backfill 
				SchemaNode[] row = new SchemaNode[insertColumns.j()];
				for (int i = 0; i < row.Length; i++)
				{
					row[i] = insertColumns.N(i).GetReferencedNode();
				}
				rows.Add(row);
			}
			return rows;
		}


		/// 
		/// Gets the command keyword.
		/// 
		/// @return the command
		/// 
		public string GetKeyword()
		{
			return this.keyword;
		}


		/// 
		/// Gets the RETURNING clause of this query.
		/// 
		/// @return the clause
		/// 
		public ReturningClause GetReturning()
		{
			return returning;
		}

		public InsertStatement2(SqlDialect dialect) : base(dialect)
		{
		}

		/// 
		/// Instantiates a new insert statement.
		/// 
		/// @param parser the parser to use
		/// @param dialect the dialect
		/// 
		public InsertStatement2(CommandTextSource parser, SqlDialect dialect) : base(dialect)
		{
			// First token included in parse...`insert' command
			parser.t();

			ParseIntoClause(parser);

			// Two tokens of lookahead tell "(columns)" apart from "(SELECT ...)".
			SqlToken[] lookahead = parser.t(2);

			// If it's INSERT INTO ... DEFAULT VALUES
			if (lookahead[0].x("DEFAULT"))
			{
				parser.t();
				parser.h("VALUES");
				this.defaultValues = true;
			}
			else
			{
				// A "(" not followed by SELECT opens a column list; otherwise the list is empty,
				// not null.
				if (lookahead[0].Equals(SqlToken.t) && !lookahead[1].x("SELECT"))
				{
					parser.F(SqlToken.t.K);
					this.insertColumns = QueryParser.D(parser, this);
					parser.F(SqlToken.m.K);
				}
				else
				{
					this.insertColumns = new ColumnCollection<NamedReference>();
				}
				lookahead = parser.t(2);
				if (lookahead[0].x("SELECT") || (lookahead[0].E == SqlToken.t.E && lookahead[1].x("SELECT")))
				{
					this.source = QueryParser.Ko(parser, dialect);
					// If a list of columns is specified, the number of elements in var table and
					// what is being selected must be equal.  If the list of variables is not
					// specified, we cannot check for.  For example: "INSERT INTO test SELECT  1"
					if (insertColumns.j() > 0 && source.GetDefinitionColumns().j() != insertColumns.j() && !((SourceItem) source).B())
					{
						throw parser.v(ErrorFactory2.j("SQL column count does not match."));
					}
				}
				else if (lookahead[0].x("EXEC"))
				{
					this.source = new ExecuteStatement(parser, dialect);
				}
				else
				{
					// RETURNING is read before VALUES, and only for the VALUES form.
					returning = QueryParser.Y(parser, this);

					// The values should be present, we must have a VALUES keyword if we don't have a 'parenthesized' sqlstmt.
					if (!parser.t().x("VALUES"))
					{
						throw parser.v(ErrorFactory2.j("Expected 'VALUES'. Found: {0}", parser.o()));
					}

							// Check for multiple values for a row
							for (; ;)
							{
								// Parses comma-separated rows until a token other than ','
								// follows.
								ValueList<SchemaNode> cols = new ValueList<SchemaNode>();
								ParseValueRow(parser, cols);
								rows.Add(cols.D(typeof(SchemaNode)));
								var acc = parser.N();
								// See if the user wants to insert multiple "rows"
								if (acc.x(","))
								{
									parser.t();
								}
								else
								{
									break;
								}
							}
							QueryParser.o(this, parser);
						}
					}
			}

		public override TableRef GetRelation()
		{
			return this.condition;
		}

		public override void AddRelation(TableRef relation)
		{
			this.condition = relation;
		}

		public override void RemoveRelation(TableRef relation)
		{
			if (this.condition == null)
			{
				this.condition = relation;
			}
			else
			{
				this.condition = new LogicalExpression(this.condition, LogicalOperator.AND, relation);
			}
		}

		/// 
		/// @return the clone of this object
		/// 
		public override object Clone()
		{
			InsertStatement2 t = new InsertStatement2(null);
			t.CopyFrom(this);
			return t;
		}



		/// 
		/// @param original the original object
		/// 
		protected override void CopyFrom(DbObject original)
		{
			base.CopyFrom(original);
			InsertStatement2 v = (InsertStatement2) original;

			this.keyword = v.keyword;
			// The source is cast to SourceItem, so cloning relies on it being one.
			source = (v.source == null) ? null : (SourceItem) v.source.Clone();
			insertColumns = (v.insertColumns == null) ? null : ((ColumnCollection<NamedReference>) v.insertColumns.Clone());
			rows = (v.rows == null) ? null : ((ColumnCollection<SchemaNode[]>) v.rows.Clone());
			defaultValues = v.defaultValues;
			this.condition = (v.condition == null) ? null : ((TableRef) v.condition.Clone());
			returning = (v.returning == null) ? null : ((ReturningClause) v.returning.Clone());
		}


		/// 
		/// Parses the INTO keyword and the table name.
		/// 
		public virtual void ParseIntoClause(CommandTextSource parser)
		{
			// Grab the table name
			parser.F("INTO");
			MappingSpec resolver;
			resolver = QueryParser.Kj(parser, context);

			// Must have found something
			if (StringUtil.uu(resolver.M()))
			{
				throw parser.v(ErrorFactory2.j("Expected table name but statement ended prematurely."));
			}
			// Otherwise, pick up the table that we just parsed.
			objectName = resolver.M();
			objectIdentifier = MappingSpec.j(resolver.j(), resolver.L(), objectName).v();
		}


		/// 
		/// Parses one parenthesized row of values.
		/// 
		private void ParseValueRow(CommandTextSource parser, ValueList<SchemaNode> cols)
		{
			if (!parser.t().x("("))
			{
				throw parser.v(ErrorFactory2.j("Expected '('. Found: {0}", parser.o()));
			}

			int index;

			for (index = 0; ; )
			{
				 // With columns listed, a row can hold no more values than columns; the check
				 // after the loop rejects fewer.
				 if (insertColumns.j() > 0 && index >= insertColumns.j())
				{
					throw parser.v(ErrorFactory2.j("VALUES clause does not match with columns list."));
				}
				SchemaNode item = QueryParser.P(parser, this);
				if (item == null)
				{
					throw parser.v(ErrorFactory2.j("Expected value but statement ended prematurely."));
				}
				// A bare name in VALUES is taken as a string literal.
				if (item is NamedExpression)
				{
					item = new RowMatch(LiteralKind.STRING, ((NamedExpression) item).GetName());
				}
				cols.Add(item);
				if (insertColumns.j() > 0)
				{
					// Each listed column is replaced by a copy holding its value, so later rows
					// overwrite earlier values.
					NamedExpression sym = (NamedExpression) insertColumns.N(index);
					sym = new NamedExpression(sym.GetName(), item);
					insertColumns.N(index, sym);
				}
				index++;

				// Done, if there is another token, then repeat.  If not, gobble up the
				// close paren.
				if (parser.N().x(","))
				{
					parser.t();
				}
				else
				{
					break;
				}
			}
			parser.F(SqlToken.m.K);
			if (insertColumns.j() > 0 && index < insertColumns.j())
			{
				throw parser.v(ErrorFactory2.j("VALUES clause does not match with columns list."));
			}
		}


		/// 
		/// Gets the from clause, which will be null if the statement was not of the
		/// form "INSERT INTO tbl (...) SELECT ..".
		/// 
		/// @return the from clause
		/// 
		public SourceItem GetSource()
		{
			// The cast requires the source to be a SourceItem.
			return (SourceItem) source;
		}


		/// 
		/// Sets the from clause.
		/// 
		/// @param item the new from clause
		/// 
		public void SetSource(SourceItem item)
		{
			this.source = item;
		}



		/// 
		/// To see whether insert query has DEFAULT VALUES
		/// 
		/// @return bool true if the Insert query is using default clause.
		/// 
		public bool GetExpressions()
		{
			return this.defaultValues;
		}

	}

	public class PlainInsertStatement : InsertStatement2
	{
		public PlainInsertStatement(SqlDialect dialect) : base(dialect)
		{
			keyword = "INSERT";
		}

		public PlainInsertStatement(CommandTextSource parser, SqlDialect dialect) : base(parser, dialect)
		{
			keyword = "INSERT";
		}

		public override object Clone()
		{
			PlainInsertStatement copy = new PlainInsertStatement(null);
			copy.CopyFrom(this);
			return copy;
		}
	}

}
