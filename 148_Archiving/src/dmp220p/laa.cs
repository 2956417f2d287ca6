/*
 * Orders hNY items by their ColumnName value read through Ig, and uO gives that same value as the
 * item's text.
 */
using System;

namespace dmp220p
{
    internal class laa : Op<hNY>
    {
        public override int hm(hNY left, hNY right)
        {
            // A null on either side counts as equal instead of throwing.
            if (left == null || right == null)
                return 0;
            // With one key the loop compares once; more keys would break ties in array order.
            string[] keys = new string[] { "ColumnName" };
            int index, result = 0;
            try
            {
                for (index = 0; index < keys.Length; index++)
                {
                    string leftValue = left.Ig(keys[index]);
                    string rightValue = right.Ig(keys[index]);
                    result = leftValue.CompareTo(rightValue);
                    if (result != 0) { break; }
                }
            }
            catch (uI)
            {
            }

            // If Ig throws uI, the last finished comparison, or 0, is returned.
            return result;
        }
        protected internal override string uO(hNY item)
        {
            try
            {
                return item.Ig("ColumnName");
            }
            catch (uI)
            {
                // A uI from Ig yields an empty string instead of an exception.
                return "";
            }
        }
    }
}
