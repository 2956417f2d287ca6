/*
 * Parses and re-renders a GETDELETED FROM table [WHERE condition] statement. QueryParser.Build
 * consumes the GETDELETED keyword first, and the constructor then reads FROM, the table and an
 * optional WHERE clause. The table token and its text go into the inherited defaultKind and
 * keyword fields, and the condition goes into whereCondition. FormatName rebuilds the statement
 * text from those fields.
 */
using System;
using System.Data.SqlTypes;
using System.Security.Principal;
using SecureStorage;

namespace SecureStorage {
    internal class GetDeletedStatement : QueryBuilder
    {

        public GetDeletedStatement()
        {
        }

        /// <summary>
        /// The order matters: FROM must come before the table name, and WHERE can only follow the
        /// table.
        /// </summary>
        public GetDeletedStatement(SqlTokenizer tokenizer)
        {
            tokenizer.ExpectKeyword("FROM");
            ReadTable(tokenizer);
            ReadWhere(tokenizer);
        }

        /// <summary>
        /// WHERE can be omitted only when nothing follows the table; any other trailing token fails
        /// the WHERE keyword check.
        /// </summary>
        private void ReadWhere(SqlTokenizer tokenizer)
        {
            Token token = tokenizer.PeekToken();

            if (token.IsEmpty())
            {
                return;
            }

            tokenizer.ExpectKeyword("WHERE");
            this.whereCondition = ParseCriteria(tokenizer);
        }

        private void ReadTable(SqlTokenizer tokenizer)
        {
            // The token is peeked rather than read, so that an empty input or a misplaced WHERE
            // can be reported before anything is consumed.
            Token token = tokenizer.PeekToken();

            if (token.IsEmpty())
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Expected table name but statement ended prematurely."));
            }

            if (token.Equals("WHERE"))
            {
                throw tokenizer.CreateError(ErrorFactory.Format("Expected table name before WHERE keyword."));
            }

            // The table token is kept so that Resolve can tell whether the name was quoted before
            // it strips a schema prefix.
            defaultKind = token;
            keyword = token.Text;
            tokenizer.ReadToken();
        }

        /// <summary>
        /// Returns a blank instance with no table or condition.
        /// </summary>
        protected internal override QueryBuilder CreateEmpty()
        {
            QueryBuilder statement = new GetDeletedStatement();
            return statement;
        }

        public override string FormatName(IdentifierQuoter quoter)
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            builder.Append("GETDELETED FROM ").Append(quoter.QuoteIdentifier(keyword));
            if (whereCondition != null)
            {
                builder.Append(" WHERE ");
                whereCondition.AppendTo(builder, quoter);
            }

            string text = builder.ToString();
            return text;
        }
    }
}
