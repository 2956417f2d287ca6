/*
 * Parses METAQUERY followed by one value, stored in ObjectName, plus any trailing group columns.
 * FormatName writes the value back as a string-literal token.
 */
using System;
using System.Data.SqlTypes;
using System.Security.Principal;
using SecureStorage;

namespace SecureStorage {
    internal class MetaQueryStatement : QueryBuilder
    {
        public string ObjectName;

        public MetaQueryStatement()
        {
        }

        public MetaQueryStatement(SqlTokenizer tokenizer)
        {
            ObjectName = tokenizer.NextValue();
            CollectGroupColumns(tokenizer);
        }

        public override string FormatName(IdentifierQuoter quoter)
        {
            // ObjectName is always rendered as a string token.
            string text = "METAQUERY " + SqlTokenizer.FormatToken(new Token(ObjectName, TokenKind.String), quoter);

            return text;
        }

        protected internal override QueryBuilder CreateEmpty()
        {
            QueryBuilder statement = new MetaQueryStatement();
            return statement;
        }
    }
}
