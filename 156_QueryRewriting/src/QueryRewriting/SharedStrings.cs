/*
 * Holds a private static string array, exceptColumns, that starts empty.
 */
using System;
using System.Data.Common;

namespace QueryRewriting
{
    class SharedStrings
    {
		static String[] exceptColumns = {};
    }
}
