/*
 * Parses a FROM statement whose leading token was already peeked: it reads the table name, then
 * the condition, then hands the remaining clauses to a temporary SelectStatement2 and keeps that
 * object's columns, projection and filter. The relation methods can later replace or extend the
 * condition.
 */
namespace QueryRewriting
{
	/// 
	/// This class is used for parsing/storing FROM statements.
	/// 
	public class FromStatement : DbObject
	{
		private TableRef condition;
		protected SchemaNode projection;
		protected SchemaNode filter;
		protected ColumnCollection<OrderItem> columns = new ColumnCollection<OrderItem>();


		public FromStatement(CommandTextSource parser, SqlDialect dialect) : base(dialect)
		{
			// skip the FROM keyword.
			parser.t();
			parser.F("FROM");

			// The table name must come first; an end of statement or a WHERE in its place throws
			// before the condition is read.
			ParseTableName(parser);


			this.condition = QueryParser.B(parser, this);
			SelectStatement2 selectList = new SelectStatement2(GetContext());
			QueryParser.KG(selectList, parser);
			int posIdx = parser.Rd();
			// The dialect gets the first chance at the trailing clauses. Comparing the positions
			// afterwards shows whether it consumed anything, and only if it consumed nothing does
			// the generic VF parse run, so the two never read the same text.
			if (dialect != null)
			{
				dialect.t(parser, selectList);
			}
			if (parser.Rd() == posIdx)
			{
				QueryParser.VF(selectList, parser);
			}
			this.columns = selectList.RH();
			projection = ((SourceItem) selectList).q();
			filter = selectList.j();
		}

		public FromStatement(SqlDialect dialect) : base(dialect)
		{
		}

		/// 
		/// @return the clone of this object
		/// 
		public override object Clone()
		{
			// A null dialect is enough here because CopyFrom overwrites the fields from the
			// original, cloning each non-null part.
			FromStatement copy = new FromStatement(null);
			copy.CopyFrom(this);
			return copy;
		}



		/// 
		/// @param original the original object
		/// 
		protected override void CopyFrom(DbObject original)
		{
			base.CopyFrom(original);
			FromStatement orig = (FromStatement) original;
			this.condition = (orig.condition == null) ? null : ((TableRef) orig.condition.Clone());
			this.columns = (orig.columns == null) ? null : ((ColumnCollection<OrderItem>) orig.columns.Clone());
			projection = (orig.projection == null) ? null : ((SchemaNode) orig.projection.Clone());
			filter = (orig.filter == null) ? null : ((SchemaNode) orig.filter.Clone());
		}

		public override void Accept(ISchemaVisitor visitor)
		{
			if (objectIdentifier != null)
			{
				objectIdentifier.Accept(visitor);
			}
			if (this.condition != null)
			{
				this.condition.Accept(visitor);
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

		/// <summary>
		/// The relation is joined with AND to any existing condition, so condition c and relation r
		/// become c AND r; with no condition, r becomes it. AddRelation replaces the condition
		/// outright instead.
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

		public ColumnCollection<OrderItem> GetColumns()
		{
			return this.columns;
		}


		public SchemaNode GetProjection()
		{
			return projection;
		}


		public SchemaNode GetFilter()
		{
			return filter;
		}


		/// 
		/// Parses the table name after the FROM keyword.
		/// 
		/// @param parser the parser
		/// 
		private void ParseTableName(CommandTextSource parser)
		{
			SqlToken tok = parser.N();
			if (tok.N())
			{
				throw parser.v(ErrorFactory2.j("Expected table name but statement ended prematurely."));
			}
			if (tok.x("WHERE"))
			{
				throw parser.v(ErrorFactory2.j("Expected table name before WHERE keyword."));
			}
			MappingSpec resolver;
			resolver = QueryParser.Kj(parser, GetContext());

			// Check table name
			objectName = resolver.M();
			objectIdentifier = MappingSpec.j(resolver.j(), resolver.L(), objectName).v();
		}
	}
}
