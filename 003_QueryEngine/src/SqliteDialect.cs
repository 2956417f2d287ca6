/*
 * Registered Sqlite prototype, also the fallback for unknown names, quoting identifiers in square
 * brackets.
 */
namespace QueryEngine
{
    /// <summary>
    /// Sqlite dialect: identifiers in square brackets.
    /// </summary>
    internal sealed class SqliteDialect : IDialect
    {
        public SqliteDialect() : base(null)
        {
            // A clone of the shared quoter, so later case changes on this dialect leave
            // Quoter.BracketQuoted untouched.
            writer.SetIdentifierFormat(Quoter.BracketQuoted.Clone());
        }

        public override string GetDialectName()
        {
            string name = "Sqlite";
            return name;
        }

        public override IDialect CreateInstance()
        {
            IDialect dialect = new SqliteDialect();
            return dialect;
        }
    }
}
