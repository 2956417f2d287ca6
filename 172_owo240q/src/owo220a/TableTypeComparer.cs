using System;
using owo4d9;
using ysH;

namespace owo220a
{
    /// <summary>
    /// TableType Comparator
    /// 
    /// A table type that is treated as null is listed before one that is not. Otherwise alphabetical sorting is applied.
    /// </summary>
    internal class TableTypeComparer : System.Collections.IComparer
    {
        private readonly bool treatAsNull;

        private readonly string tableName;

        /// <summary>
        /// Compare the 2 tables.
        /// </summary>
        /// <param name="a">Object a.</param>
        /// <param name="b">Object b.</param>
        /// <returns>Int value to list the objects alphabetically.</returns>
        public int Compare(object a, object b)
        {
            int compareReturn;

            if (!((a is TableTypeComparer) && (b is TableTypeComparer)))
            {
                // if any of the objects is not a TableTypeComparer they are treated as having the same rank
                compareReturn = 0;
            }
            else
            {
                TableTypeComparer x = (TableTypeComparer) a;
                TableTypeComparer y = (TableTypeComparer) b;
                if (x.treatAsNull && !y.treatAsNull)
                {
                    // if the table type is treated as null and the other is not then the first one should be listed as lower
                    compareReturn = -1;
                }
                else if (!x.treatAsNull && y.treatAsNull)
                {
                    // if the other table type is treated as null and the first is not then the first one should be listed as higher
                    compareReturn = 1;
                }
                else
                {
                    // Else compare the TableTypes
                    string str1 = x.GetTableName().ToLower();
                    string str2 = y.GetTableName().ToLower();

                    compareReturn = IF.sD(str1, str2);
                }
            }

            return compareReturn;
        }

        /// <summary>
        /// Get's the Object TableName.
        /// </summary>
        /// <returns>TableName.</returns>
        public string GetTableName()
        {
            return tableName;
        }
    }
}
