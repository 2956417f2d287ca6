/*
 * Parses MEMORYQUERY name value. The name is read as an identifier into defaultKind and keyword,
 * the next value goes into Value, and trailing group columns are collected. FormatName renders the
 * name as an identifier and the value as a string literal.
 */
using SecureStorage;
using System;

namespace SecureStorage {
    internal class MemoryQueryStatement : QueryBuilder
    {
        public string Value;

        internal static byte[] cachedBytes;

        public MemoryQueryStatement() : base()
        {
        }

        /// <summary>
        /// Builds an unquoted identifier token for the name, so Resolve will strip any schema
        /// prefix from it.
        /// </summary>
        public MemoryQueryStatement(string name, string value) : base()
        {
            this.defaultKind = new Token(name, false, TokenKind.Identifier);
            this.keyword = name;
            this.Value = value;
        }

        public MemoryQueryStatement(SqlTokenizer tokenizer) : base()
        {
            this.defaultKind = tokenizer.ReadIdentifier();
            this.keyword = this.defaultKind.Text;
            this.Value = tokenizer.NextValue();
            this.CollectGroupColumns(tokenizer);
        }

        public override string FormatName(IdentifierQuoter quoter)
        {
            return string.Concat(new string[] { "MEMORYQUERY ", SqlTokenizer.FormatToken(new Token(this.keyword, TokenKind.Identifier), quoter), " ", SqlTokenizer.FormatToken(new Token(this.Value, TokenKind.String), quoter) });
        }

        /// <summary>
        /// Unlike the other statement types, the empty copy keeps the name and the value.
        /// </summary>
        protected internal override QueryBuilder CreateEmpty()
        {
            return new MemoryQueryStatement(this.keyword, this.Value);
        }
    }
}
