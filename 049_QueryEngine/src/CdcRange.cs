/*
 * Carries a table's schema, name and first and last transaction ids.
 */
namespace QueryEngine
{
    internal class CdcRange
    {
        public string Schema;
        public string Table;
        public string BeginXid;
        public string EndXid;
    }
}
