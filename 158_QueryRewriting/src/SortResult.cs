/*
 * Holds the output of an eager merge: the merged keys and rows as two collections aligned by
 * position.
 */
using System.Collections.Generic;
using EvdeFen.Sql;
namespace QueryRewriting
{
    internal class SortResult
    {
        internal readonly ICollection<IValueList> Keys;
        internal readonly ICollection<IRowList2> Values;
        internal SortResult(ICollection<IValueList> keys, ICollection<IRowList2> values)
        {
            Keys = keys;
            Values = values;
        }
    }
}
