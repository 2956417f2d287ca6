namespace QueryRewriting
{
	/// 
	/// The base class for all sql statements that may create a database table.
	/// 
	public class CreateTableStatement2 : DbObject
	{
		/// 
		/// Ignore not exist on table creation.
		/// 
		private bool ifNotExists = false;
		/// 
		/// The type of "table" being created.  Allowed values are "TABLE",
		/// "VIEW", "LOCAL VIEW" and "DERIVED VIEW".
		/// 
		private string tableType = "TABLE";

		public CreateTableStatement2(SqlDialect dialect) : base(dialect)
		{
		}

		/// 
		/// @return true if the table should be created only if it doesn't
		/// exist
		/// 
		public bool GetContext()
		{
			return this.ifNotExists;
		}

		public override void Accept(ISchemaVisitor visitor)
		{
		}

		/// 
		/// Instantiates a new create table statement.
		/// 
		/// @param parser the parser to use for reading table definitions
		/// @param dialect the dialect
		/// 
		public CreateTableStatement2(CommandTextSource parser, SqlDialect dialect) : base(dialect)
		{
			// Don't need next token since we've already peeked at it.
			parser.t();

			SqlToken currTok = parser.N();
			// The leading keyword picks the table type; LOCAL and DERIVED must be followed by
			// VIEW, and anything else must itself be VIEW or parsing fails.
			if (currTok.x("TABLE"))
			{
				parser.t(); // Skip the 'TABLE' keyword
				this.tableType = "TABLE";
			}
			else if (currTok.x("LOCAL"))
			{
				parser.t(); // Skip the 'LOCAL' keyword
				parser.F("VIEW");
				this.tableType = "LOCAL VIEW";
			}
			else if (currTok.x("DERIVED"))
			{
				parser.t(); // Skip the 'DERIVED' keyword
				parser.F("VIEW");
				this.tableType = "DERIVED VIEW";
			}
			else // VIEW
			{
				parser.F("VIEW");
				this.tableType = "VIEW";
			}
			ParseTableName(parser);
		}

		/// 
		/// @return a deep copy of this object
		/// 
		public override object Clone()
		{
			CreateTableStatement2 t = new CreateTableStatement2(null);
			t.CopyFrom(this);
			return t;
		}

		/// 
		/// Gets the type of "table" to be created.
		/// 
		/// @return the type of "table" being created.  Allowed values are
		/// "TABLE", "VIEW", "LOCAL VIEW" and "DERIVED VIEW".
		/// 
		public string GetColumnNames()
		{
			return this.tableType;
		}

		/// 
		/// @param original the original object
		/// 
		protected override void CopyFrom(DbObject original)
		{
			base.CopyFrom(original);
			CreateTableStatement2 v = (CreateTableStatement2) original;
			this.ifNotExists = v.ifNotExists;
			tableType = v.tableType;
		}

		/// 
		/// Parses the optional IF NOT EXISTS clause and the table name.
		/// 
		/// @param parser the parser
		/// 
		private void ParseTableName(CommandTextSource parser)
		{
			SqlToken currTok = parser.N();
			// IF NOT EXISTS is accepted here and stored as ifNotExists; it must come before the table
			// name.
			if (currTok.x("IF"))
			{
				parser.t();
				parser.F("NOT");
				parser.F("EXISTS");

				this.ifNotExists = true;
				currTok = parser.N();
			}
			// An end-of-statement token where the name should be ends parsing with an error.
			if (currTok.N())
			{
				throw parser.v(ErrorFactory2.j("Expected table name but statement ended prematurely."));
			}

			// Pick up the table name.
			MappingSpec resolver;
			resolver = QueryParser.Kj(parser, base.GetContext());

			objectName = resolver.M();
			objectIdentifier = MappingSpec.j(resolver.j(), resolver.L(), objectName).v();
		}
	}
}
