/*
 * Provides the INSERT form of SqlKeywordStatement. The base constructor parses the statement
 * first, then Keyword is set so that FormatName prints INSERT. CreateEmpty returns a blank
 * InsertStatement.
 */
using System.Data.SqlTypes;
using SecureStorage;

namespace SecureStorage {
    internal class InsertStatement : SqlKeywordStatement
    {
        public InsertStatement()
        {
            this.Keyword = "INSERT";
        }

        public InsertStatement(SqlTokenizer tokenizer) : base(tokenizer)
        {
            this.Keyword = "INSERT";
        }

        protected internal override QueryBuilder CreateEmpty()
        {
            QueryBuilder statement = new InsertStatement();
            return statement;
        }
    }
}
