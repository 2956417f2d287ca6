/*
 * Parses and represents an ALTER TABLE statement: the table name, a flag set from
 * IdentifierParser.X, and one action object. Parsing first offers the dialect options a chance to
 * read the action. Only when they return nothing does ParseAction read one of the ADD, DROP, ALTER
 * or RENAME forms. Clone builds a blank instance and CopyFrom copies the base state, the flag and
 * the shared action.
 */
using System;

namespace DataProvider
{
	/// <summary>
	/// ALTER TABLE statement.
	/// </summary>
	internal class RenameOperation : CacheScope
    {
		/// <summary>
		/// The parsed alteration: whatever the dialect's aa returned, or the AddColumnAction,
		/// DropColumnAction, AlterColumnAction, ColumnObject or TableObject built by ParseAction.
		/// </summary>
		private AlterAction            action;
        private bool                    ifExists = false;
        public RenameOperation(DialectOptions theTableProvider) : base(theTableProvider)
        { }
        /// <summary>
        /// Builds a statement without parsing and without dialect options; the table and its name
        /// stay unset.
        /// </summary>
        public RenameOperation(bool pSignifyIfExists, AlterAction pAction) : base(null)
        {
			this.ifExists = pSignifyIfExists;
            this.action = pAction;
        }

		/// <summary>
		/// Constructor.  Parses the statement from the tokenizer.
		/// </summary>
        public RenameOperation(IdentifierInput pTokenizer, DialectOptions theTableProvider) : base(theTableProvider)
		{
			// TABLE must be the next token, so the tokenizer is expected to stand just after
			// ALTER.
			pTokenizer.RequireToken("TABLE");
			
			ifExists = IdentifierParser.X(pTokenizer);

			// Element 2 of the returned array becomes the table name, and elements 0 and 1 are
			// passed as the first two TableRef arguments.
			string[] lTableParts = IdentifierParser.H(pTokenizer, database);

			tableName = lTableParts[2];
			table = new TableRef(lTableParts[0], lTableParts[1], tableName, tableName);

			if (null != theTableProvider) 
			{
				// The dialect may parse the action itself; a null result, or null dialect options,
				// fall back to the generic ParseAction.
				this.action = (AlterAction)theTableProvider.aa(pTokenizer);
			}

			if (null == this.action) 
			{
				this.action = ParseAction(pTokenizer);
			}
		}

		public override void Accept(IVisitor pGenerator)
		{
		}

		/// <summary>
		/// This hides the base method instead of overriding it, so it answers with ifExists only
		/// when called through a RenameOperation reference; a call through CacheScope reaches the
		/// base version.
		/// </summary>
		public new bool IsSelectable()
		{
			bool lRetVal = ifExists;

			return lRetVal;
		}

		public AlterAction GetAction()
		{
			AlterAction lRetVal = action;

			return lRetVal;
		}

        /// <summary>
		/// Returns a copy of this object.
		/// </summary>
		public override object Clone()
		{
			// A blank instance with no dialect options; CopyFrom then fills the dialect options
			// and everything else from this statement.
			RenameOperation lRetVal = new RenameOperation(null);

			lRetVal.CopyFrom(this);

			return lRetVal;
		}

		/// <summary>Copies the state of another statement into this one.
		/// </summary>
        protected override void CopyFrom(CacheScope pOther)
        {
            base.CopyFrom(pOther);

            // The cast throws InvalidCastException if pOther is not a RenameOperation; the action
            // object is shared with it, not cloned.
            RenameOperation lOther = (RenameOperation)pOther;
            this.ifExists = lOther.ifExists;
            this.action = lOther.action;
        }

		private AlterAction ParseAction(IdentifierInput pTokenizer)
		{
            bool        hasIfNotExists = false;
            bool        hasColumnKeyword = false;
            bool        hasIfExists = false;
            bool        hasAdd;
            Token          lNextToken;
            ColumnSpec      lNewClm;
            ColumnSpec      lClm;
            var columns = new Collection<ColumnSpec>();
            AlterAction        lLocalRetVal;
            Collection<ColumnDefinition>         lNextClms;
            string      lNewName;
            string      lOldName;

            // The first token picks the form. Any token other than ADD, DROP, ALTER or RENAME
            // raises an Unrecognized keyword error, and that token stays unconsumed because it was
            // only peeked.
            lNextToken = pTokenizer.PeekToken();
            hasAdd = lNextToken.Equals("ADD");
            if (hasAdd)
            {
                pTokenizer.ReadToken();

                lNextToken = pTokenizer.PeekToken();
                if (lNextToken.Equals("COLUMN"))
                {
                    pTokenizer.ReadToken();

                    lNextToken = pTokenizer.PeekToken();
                    hasColumnKeyword = true;
                }

                // IF NOT EXISTS allows exactly one column spec. Without it, an opening parenthesis
                // selects a list parsed by IdentifierParser.I, and anything else a single spec.
                // Example: ADD COLUMN IF NOT EXISTS followed by one column gives an
                // AddColumnAction with one spec and both flags true.
                if (lNextToken.Equals("IF"))
                {
                    pTokenizer.ReadToken();
                    pTokenizer.RequireToken("NOT");
                    pTokenizer.RequireToken("EXISTS");

                    hasIfNotExists = true;

                    lNewClm = IdentifierParser.s(pTokenizer, this.database);
                    columns.Add(lNewClm);
                }
                else if (lNextToken.Equals(Token.OpenParenToken))
                {
                    IdentifierParser.I(pTokenizer, columns, this.database);
                }
                else
                {
                    lNewClm = IdentifierParser.s(pTokenizer, this.database);
                    columns.Add(lNewClm);
                }

                lLocalRetVal = new AddColumnAction(columns, hasColumnKeyword, hasIfNotExists);
            }
            else if (lNextToken.Equals("DROP"))
            {
                pTokenizer.ReadToken();
                pTokenizer.RequireToken("COLUMN");
                hasIfExists = IdentifierParser.X(pTokenizer);

                lNextToken = pTokenizer.PeekToken();
                // Parenthesised and bare lists are both read by IdentifierParser.B; only the
                // parenthesised form then requires a closing parenthesis.
                if (lNextToken.Equals(Token.OpenParenToken))
                {
                    pTokenizer.ReadToken();
                    lNextClms = IdentifierParser.B(pTokenizer, this);
                    pTokenizer.RequireToken(Token.CloseParenToken.Text);
                }
                else
                {
                    lNextClms = IdentifierParser.B(pTokenizer, this);
                }

                // Each dropped column becomes a ColumnSpec carrying only its name in bai.
                foreach (ColumnDefinition col in lNextClms)
                {
                    lClm = new ColumnSpec();
                    lClm.bai = col.GetName();
                    columns.Add(lClm);
                }

                lLocalRetVal = new DropColumnAction(columns, hasIfExists);
            }
            else if (lNextToken.Equals("ALTER"))
            {
                pTokenizer.ReadToken();
                pTokenizer.RequireToken("COLUMN");
                lClm = IdentifierParser.s(pTokenizer, this.database);
                columns.Add(lClm);
                lLocalRetVal = new AlterColumnAction(columns);
            }
            else if (lNextToken.Equals("RENAME"))
            {
                pTokenizer.ReadToken();
                lNextToken = pTokenizer.PeekToken();
                // RENAME COLUMN old TO new builds a ColumnObject from the two raw token texts.
                // Plain RENAME TO new builds a TableObject whose new table name is taken from a
                // single token.
                if (lNextToken.Equals("COLUMN"))
                {
                    pTokenizer.RequireToken("COLUMN");
                    lOldName = pTokenizer.ReadToken().Text;
                    pTokenizer.RequireToken("TO");
                    lNewName = pTokenizer.ReadToken().Text;

                    lLocalRetVal = new ColumnObject(new SourceMapping(lOldName), new SourceMapping(lNewName));
                }
                else
                {
                    pTokenizer.RequireToken("TO");
                    lNewName = pTokenizer.ReadToken().Text;
                    lLocalRetVal = new TableObject(new TableRef(lNewName));
                }
            }
            else
            {
                throw pTokenizer.CreateError(ErrorFactory2.M("Unrecognized keyword: {0}", lNextToken.Text));
            }

            return lLocalRetVal;
        }
    }
}
