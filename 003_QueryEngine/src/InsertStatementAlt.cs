/*
 * An InsertStatement variant whose two constructors set the keyword field to "INSERT" after the
 * base constructor has run.
 */
namespace QueryEngine
{
    internal class InsertStatementAlt : InsertStatement
    {
        internal static char[] separatorChars;
        public InsertStatementAlt(IQueryTranslator b) : base(b)
        {
            this.keyword = "INSERT";
        }

        public InsertStatementAlt(AggregateFormatter b, IQueryTranslator c) : base(b, c)
        {
            this.keyword = "INSERT";
        }
    }
}
