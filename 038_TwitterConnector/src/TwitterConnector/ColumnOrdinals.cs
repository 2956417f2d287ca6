/*
 * Fixes name, value and type ordinals at 0, 1 and 2.
 */
namespace TwitterConnector
{
    internal sealed class ColumnOrdinals : pj
    {
        static ColumnOrdinals()
        {
            NameOrdinal = 0;
            ValueOrdinal = 1;
            TypeOrdinal = 2;
        }
    }
}
