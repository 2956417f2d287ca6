using System;

namespace QueryEngine
{
	/// <summary>
	/// Sql class modeling a procedure.  Represented in the object model as the
	/// Execute clause, in the SQL parse tree as the execute_clause.
	/// <BR>
	/// Extends {@link ISqlExpression}
	/// </summary>
	internal class CallStatement : ISqlExpression {


        /// <summary>
        /// CTOR.
        /// <p>
        /// @param parser
        ///          the parsing strand containing the execute SQL fragment.
        /// @param connection
        ///          reference to this <code>SQL</code> object's underlying
        ///          database connection.
        /// </summary>
        public CallStatement(AggregateFormatter parser, IQueryTranslator connection) : base(connection) {
			parser.Advance() ;
			ParseProcedureName(parser);
			SqlToken token=parser.Peek();
            if (token.Equals(SqlToken.OpenParen.Text))
            {
	            parser.Advance() ;
	            ParseParameters(parser) ;
            }
		}

		private CallStatement(IQueryTranslator connection) : base(connection){ }

		private void ParseProcedureName(AggregateFormatter parser) {
			string[] parts=ParameterKind.ParseQualifiedName(parser) ;
            // A missing or empty name part raises an error here.
            if (parts[2] == null || 0==parts[2].Length)
            {
                 throw parser.Error(ErrorFactory2.Create("Expected stored procedure name but statement ended prematurely.")) ;
            }

			// The procedure name is kept in tableName, and also serves as the table's alias.
			tableName=parts[2] ;
			table = new TableReference2( parts[0], parts[1], tableName, tableName );
		}

        private void ParseParameters(AggregateFormatter parser)
        {
			while(true) {
				SqlExpression parameter=ParameterKind.ParseExpression(parser , this);
                if (!ParameterKind.IsParameter(parameter))
                {
                     throw parser.Error(ErrorFactory2.Create("Expected '?' but found: {0}." ,parser.LastToken().Text)) ; 
                }

				SqlToken token=parser.Peek();
                if (token.Equals(","))
                {
                    parser.Advance();
                }
                else
                {
                    break;
                }
			}
			parser.Expect(SqlToken.CloseParen.Text);
		}

        public override void Accept(IVisitor visitor)
        {
		}

		public string GetProcedureName() {
			return this.tableName ;
		}

		public override object Clone() {
			// The null connection is restored by CopyFrom from the source statement.
			CallStatement copy=new CallStatement( (IQueryTranslator)null) ;
			copy.CopyFrom(this) ;
			return copy ;
		}

		protected override void CopyFrom(ISqlExpression other) {
			base.CopyFrom(other) ;
		}
	}
	
}
