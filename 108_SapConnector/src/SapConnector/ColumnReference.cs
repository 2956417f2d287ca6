/*
 * Pairs an upper-cased qualified column key with the name its result column is given.
 */
namespace SapConnector
{
    internal class ColumnReference
    {
        internal string Key;
        internal string ColumnName;
    }
}
