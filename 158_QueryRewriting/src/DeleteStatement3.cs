namespace QueryRewriting
{
	/// 
	/// The base class for a SQLStatement that performs a delete operation.
	/// 
	public class DeleteStatement3 : DbObject
	{
		/// 
		/// The statement given after WHERE EXISTS, if any.
		/// 
		private SourceItem source;
		/// 
		/// The boolean expression by which to delete the rows.
		/// 
		private TableRef condition;
		/// 
		/// The RETURNING clause of this statement.
		/// 
		private ReturningClause returning;


		/// <summary>
		/// Visits the target table identifier and then the WHERE condition; the WHERE EXISTS
		/// statement is walked last and only when one was parsed.
		/// </summary>
		public override void Accept(ISchemaVisitor visitor)
		{
			visitor.IS(objectIdentifier);
			visitor.IS(condition);
			if (source != null)
			{
				source.Accept(visitor);
			}
		}


		/// 
		/// Gets the RETURNING clause of this delete statement.
		/// 
		/// @return the clause
		/// 
		public ReturningClause CollectNames()
		{
			return returning;
		}

		public override TableRef GetRelation()
		{
			return condition;
		}

		public override void AddRelation(TableRef relation)
		{
			this.condition = relation;
		}

		/// <summary>
		/// Despite the name, this adds a relation: with no existing condition it becomes the
		/// condition, otherwise it is ANDed onto the current one, so repeated calls narrow the
		/// delete.
		/// </summary>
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

		public DeleteStatement3(SqlDialect dialect) : base(dialect)
		{
		}

		/// 
		/// Instantiates a new delete statement.
		/// 
		/// @param parser the parser
		/// @param dialect the dialect
		/// 
		public DeleteStatement3(CommandTextSource parser, SqlDialect dialect) : base(dialect)
		{
			// Skip over DELETE keyword
			parser.h("DELETE");
			// Parse everything up to WHERE...
			ParseTarget(parser);

			// After the where keyword, is there an EXISTS keyword?
			int idx = parser.Rd();
			// Both tokens are consumed here, so on any other input the position saved just before
			// must be restored before the condition is parsed.
			if (parser.t().x("WHERE") && parser.t().x("EXISTS"))
			{
				source = QueryParser.Ko(parser, dialect);
			}
			else
			{
				// Put back where keyword...
				parser.Im(idx);
				// ... and parse the Expression.
				this.condition = QueryParser.B(parser, this);
				// Runs after the condition so that trailing clauses are read from where the
				// expression ended.
				QueryParser.o(this, parser);
			}
		}


		/// 
		/// Gets the statement given after WHERE EXISTS.
		/// 
		/// @return the statement or null if none was specified
		/// 
		public SourceItem GetSource()
		{
			return source;
		}
		/// 
		/// Sets the statement given after WHERE EXISTS.
		/// 
		/// @param item the statement
		/// 
		public void SetSource(SourceItem item)
		{
			source = item;
		}
		/// 
		/// @return the clone of this object
		/// 
		public override object Clone()
		{
			// The dialect-only constructor does no parsing; all state comes from CopyFrom.
			DeleteStatement3 t = new DeleteStatement3(null);
			t.CopyFrom(this);
			return t;
		}

		/// 
		/// @param original the original object
		/// 
		protected override void CopyFrom(DbObject original)
		{
			base.CopyFrom(original);
			DeleteStatement3 t = (DeleteStatement3) original;
			// Each child is cloned so that rewriting the copy never changes the original statement
			// tree.
			source = (t.source == null) ? null : ((SourceItem) t.source.Clone());
			condition = (t.condition == null) ? null : ((TableRef) t.condition.Clone());
			returning = (t.returning == null) ? null : ((ReturningClause) t.returning.Clone());
		}


		/// 
		/// Parses everything up to WHERE keyword.
		/// 
		/// @param parser the parser
		/// 
		private void ParseTarget(CommandTextSource parser)
		{
			// Parse FROM keyword
			SqlToken rec = parser.N();
			// FROM is optional after DELETE; when present it is consumed before the table name is
			// read.
			if (rec.x("FROM"))
			{
				parser.F("FROM");
			}

			// Parse table name -- this table must exist
			MappingSpec resolver;
			resolver = QueryParser.Kj(parser, context);

			// Must have found something
			if (StringUtil.uu(resolver.M()))
			{
				// An empty resolved name means the text ended before a table name, so parsing
				// stops here.
				throw parser.v(ErrorFactory2.j("Expected table name but statement ended prematurely."));
			}
			// Otherwise, pick up the table that we just parsed.
			objectName = resolver.M();
			objectIdentifier = MappingSpec.j(resolver.j(), resolver.L(), objectName).v();

			// RETURNING is read right after the table name, before the WHERE clause.
			returning = QueryParser.Y(parser, this);
		}
	}
}
