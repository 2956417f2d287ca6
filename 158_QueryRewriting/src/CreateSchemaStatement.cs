namespace QueryRewriting
{
	/// 
	/// The sql statement that creates a schema.
	/// 
	public class CreateSchemaStatement : DbObject
	{
		/// 
		/// Ignore existing schema on creation.
		/// 
		private bool ifNotExists = false;
		/// 
		/// The name of the schema to create.
		/// 
		private string schemaName = "";

		public CreateSchemaStatement(SqlDialect dialect) : base(dialect)
		{
		}

		/// 
		/// Instantiates a new create schema statement.
		/// 
		/// @param parser the parser to use for reading schema definitions
		/// @param dialect the dialect
		/// 
		public CreateSchemaStatement(CommandTextSource parser, SqlDialect dialect) : base(dialect)
		{
			// Don't need next token since we've already peeked at it.
			parser.t();

			// Skip over SCHEMA keyword
			parser.F("SCHEMA");

			SqlToken currTok = parser.N();
			// IF must be followed by NOT EXISTS; the clause sets ifNotExists.
			if (currTok.x("IF"))
			{
				parser.t();
				parser.F("NOT");
				parser.F("EXISTS");

				ifNotExists = true;
				currTok = parser.N();
			}
			// An end-of-statement token where the name should be is an error rather than an empty
			// schema name.
			if (currTok.N())
			{
				throw parser.v(ErrorFactory2.j("Expected schema name but statement ended prematurely."));
			}
			this.schemaName = currTok.K;

			// Skip name of schema.
			parser.t();
		}


		/// 
		/// @return true if the schema should be created only if it doesn't
		/// exist
		/// 
		public bool HasIfNotExists()
		{
			return ifNotExists;
		}

		/// 
		/// Gets the name of the schema to be created.
		/// 
		/// @return the name of the schema to be created by this statement
		/// 
		public string GetColumnNames()
		{
			return this.schemaName;
		}

		public override void Accept(ISchemaVisitor visitor)
		{
		}


		/// 
		/// @return a deep copy of this object
		/// 
		public override object Clone()
		{
			// Built with no parser, so every field is filled in by CopyFrom.
			CreateSchemaStatement t = new CreateSchemaStatement(null);
			t.CopyFrom(this);
			return t;
		}

		/// 
		/// @param original the original object
		/// 
		protected override void CopyFrom(DbObject original)
		{
			base.CopyFrom(original);
			CreateSchemaStatement v = (CreateSchemaStatement) original;
			ifNotExists = v.ifNotExists;
			this.schemaName = v.schemaName;
		}
	}
}
