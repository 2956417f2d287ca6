/*
 * Orders wJm items for sorting: items with isFirst set come before items without it, and items
 * with the same flag are ordered by their lowercased names through DK.pp. Any pair that is not two
 * wJm objects compares as 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJm : System.Collections.IComparer
    {
        private readonly bool isFirst;
        private readonly string name;

        public int Compare(object x, object y)
        {
            if (x is wJm && y is wJm)
            {
                wJm left = (wJm)x, right = (wJm)y;
                if (left.isFirst && !right.isFirst)
                {
                    return -1;
                }
                else if (!left.isFirst && right.isFirst)
                {
                    return 1;
                }
                else
                {
                    // Both names are lowercased before DK.pp, so names that differ only in case
                    // compare as the same text.
                    string leftName = left.P().ToLower(), rightName = right.P().ToLower();
                    return DK.pp(leftName, rightName);
                }
            }
            else
            {
                return 0;
            }
        }

        public string P()
        {
            string result = name;
            return result;
        }
    }
}
