/*
 * Holds one entry of a query's join list: its alias, table, schema, name token and join condition,
 * which QueryParser.Resolve rewrites and resolves.
 */
using System;
using System.Data.SqlTypes;

namespace SecureStorage {
    internal class ColumnSpec
    {
        public string Alias = "";

        public string TableName = "";

        public string Schema = "";

        public Token NameToken = Token.Null;

        public Predicate Condition = null;

        public ColumnSpec()
        {
        }
    }
}
