/*
 * Orders strings with the case-ignoring String.Compare overload, so two nulls compare equal and
 * null sorts first.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
#region Comparer support
    class CaseInsensitiveComparer : IComparer<String>
    {
        internal static byte[] collationTable;
        public int Compare(String x, String y)
        {
            var result = String.Compare(x, y, true);
            return result;
        }
    }
#endregion

}
