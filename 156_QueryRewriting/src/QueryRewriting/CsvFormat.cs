/*
 * QuoteMode selects which ends of a field the writers trim.
 */
using EvdeFen.Sql;

namespace QueryRewriting
{
    class CsvFormat
    {
        internal enum QuoteMode
        {
            None = 0,
            Both = 1,
            Left = 2,
            Right = 3
        }
    }
}
