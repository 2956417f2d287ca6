/*
 * Holds four static string-to-integer lookup tables. None is assigned here, so each stays null
 * until other code sets it, and any lookup before then throws.
 */
using System;
using System.Collections.Generic;

namespace SapConnector
{
    sealed class KeywordTables
    {
        static internal System.Collections.Generic.Dictionary<String, Int32> ReservedWords;

        static internal System.Collections.Generic.Dictionary<String, Int32> TypeCodes;

        static internal System.Collections.Generic.Dictionary<String, Int32> ErrorCodes;

        static internal System.Collections.Generic.Dictionary<String, Int32> ColumnCodes;
    }
}
