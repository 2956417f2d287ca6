/*
 * Registered MySQL prototype that quotes identifiers in backticks; CreateInstance builds a new one
 * for each lookup.
 */
namespace QueryEngine
{
    /// <summary>
    /// MySQL dialect: identifiers in backticks.
    /// </summary>
    internal sealed class MySqlDialect2 : IDialect
    {
        public MySqlDialect2() : base(null)
        {
            // A clone of the shared quoter, so changing case flags here leaves
            // Quoter.BacktickQuoted untouched.
            writer.SetIdentifierFormat(Quoter.BacktickQuoted.Clone());
        }

        public override string GetDialectName()
        {
            string name = "MySQL";
            return name;
        }

        public override IDialect CreateInstance()
        {
            IDialect dialect = new MySqlDialect2();
            return dialect;
        }
    }
}
