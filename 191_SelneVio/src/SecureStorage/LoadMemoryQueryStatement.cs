/*
 * Parses LOADMEMORYQUERY followed by one value, which is stored in MemoryName. Any trailing group
 * columns are then read through CollectGroupColumns. FormatName writes the value back as a
 * string-literal token.
 */
using System;
using System.Data.SqlTypes;
using System.Security.Principal;
using SecureStorage;

namespace SecureStorage {
    internal class LoadMemoryQueryStatement : QueryBuilder
    {
        public string MemoryName;

        public LoadMemoryQueryStatement()
        {
        }

        public LoadMemoryQueryStatement(SqlTokenizer tokenizer)
        {
            MemoryName = tokenizer.NextValue();
            CollectGroupColumns(tokenizer);
        }

        public override string FormatName(IdentifierQuoter quoter)
        {
            // MemoryName is always rendered as a string token, however it was written in the
            // input.
            string text = "LOADMEMORYQUERY " + SqlTokenizer.FormatToken(new Token(MemoryName, TokenKind.String), quoter);

            return text;
        }

        protected internal override QueryBuilder CreateEmpty()
        {
            QueryBuilder statement = new LoadMemoryQueryStatement();
            return statement;
        }
    }
}
