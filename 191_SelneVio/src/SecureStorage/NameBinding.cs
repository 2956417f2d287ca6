/*
 * Pairs a name token with its ColumnSource. Name starts as the token text, and QueryParser.Resolve
 * rewrites it while Token keeps the original.
 */
using System.Data.SqlTypes;

namespace SecureStorage {
    internal class NameBinding
    {
        public Token Token;

        public string Name;

        public ColumnSource Source;

        public NameBinding(Token token, ColumnSource source)
        {
            Token = token;
            Name = token.Text;
            Source = source;
        }
    }
}
