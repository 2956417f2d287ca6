using System;

namespace DataProvider
{
	/// <summary>
	/// A statement that runs a stored procedure with an optional list of parameters.
	/// </summary>
	internal class CallStatement : CacheScope
    {
		/// <summary>
		/// Constructor.  Parses the statement from the tokenizer.
		/// </summary>
		public CallStatement(IdentifierInput pTokenizer, DialectOptions theTableProvider) : base(theTableProvider)
		{
			// The first token is consumed unchecked, and the procedure name follows it.
			pTokenizer.ReadToken();
			ParseProcedureName(pTokenizer);

			Token lTok = pTokenizer.PeekToken();
			// The argument list is optional. Without "(" the call has no parameters.
			if (lTok.Equals(Token.OpenParenToken.Text))
			{
				pTokenizer.ReadToken();
				this.ParseArguments(pTokenizer);
			}
		}

		private CallStatement(DialectOptions theTableProvider) : base(theTableProvider)
		{
		}

		/// <summary>
		/// Set the name of the stored procedure in this statement object.
		/// </summary>
		private void ParseProcedureName(IdentifierInput pTokenizer)
		{
			string[] lSpParts = IdentifierParser.H(pTokenizer, this.database);

			if (lSpParts[2] == null || 0 == lSpParts[2].Length)
			{
				throw pTokenizer.CreateError(ErrorFactory2.M("Expected stored procedure name but statement ended prematurely."));
			}

			// The procedure name is stored as the table name and used as both name and alias of
			// the TableRef. GetProcedureName reads it back.
			tableName = lSpParts[2];
			this.table = new TableRef(lSpParts[0], lSpParts[1], this.tableName, this.tableName);
		}

		/// <summary>
		/// Parses the comma separated parameter list up to the closing parenthesis.
		/// </summary>
		private void ParseArguments(IdentifierInput pTokenizer)
		{
			while(true)
			{
				TableSource e = IdentifierParser.f(pTokenizer, this);

				// A term for which j is true is skipped without error. Any other term must be a
				// BindingExpression or parsing fails.
				if (false == IdentifierParser.j(e))
				{
					if (e is BindingExpression)
					{
						this.parameters.Add((BindingExpression) e);
					}
					else
					{
						throw pTokenizer.CreateError(ErrorFactory2.M("Expected '?' but found: {0}.", pTokenizer.ReadRawToken().Text));
					}
				}

				Token lTok = pTokenizer.PeekToken();
				
				// The loop stops at the first token that is not a comma, and a ")" is then
				// required.
				if (lTok.Equals(","))
				{
					pTokenizer.ReadToken();
					continue;
				}

				break;
			}

			pTokenizer.RequireToken(Token.CloseParenToken.Text);
		}

		public override void Accept(IVisitor pGenerator)
		{
		}

		/// <summary>Get the stored procedure name.
		/// </summary>
		public string GetProcedureName()
		{
			string lRetVal = this.tableName;

			return lRetVal;
		}

        /// <summary>
		/// Returns a copy of this object.
		/// </summary>
		public override object Clone()
		{
			// The null provider is replaced by the source's in CopyFrom. The parameter objects are
			// shared with the source.
			CallStatement lRetVal = new CallStatement(null);

			lRetVal.CopyFrom(this);

			return lRetVal;
		}

		/// <summary>Copies the state of another statement into this one.
		/// </summary>
        protected override void CopyFrom(CacheScope pOther)
        {
            base.CopyFrom(pOther);
        }
    }
}
