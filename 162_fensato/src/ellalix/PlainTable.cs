/*
 * Describes an ordinary table, whose source name is just its table name.
 */
namespace ellalix
{
    internal sealed class PlainTable
        : CqlTable
    {
        public PlainTable(string schema, string tableName)
            : base(schema, tableName)
        {
        }

        public override string GetSourceName() {
            return tableName;
        }
    }
}
