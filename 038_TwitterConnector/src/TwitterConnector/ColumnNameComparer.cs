/*
 * Orders info rows by their COLUMN_NAME value and reads that value for a single row. Both members
 * catch ConnectionException and fall back to a neutral result, 0 or an empty string.
 */
using System;

namespace TwitterConnector
{
    internal class ColumnNameComparer : ComparerBase<IInfoRow>
    {
        public override int Compare(IInfoRow left, IInfoRow right)
        {
            // A null on either side makes the pair equal rather than sorting nulls first or last.
            bool flag = left == null || right == null;
            int result;
            if (flag)
            {
                result = 0;
            }
            else
            {
                // Key columns are compared in array order and the first non-zero result decides;
                // with one entry the loop runs once.
                string[] array = new string[]
                {
                    "COLUMN_NAME"
                };
                int num = 0;
                try
                {
                    int i = 0;
                    while (i < array.Length)
                    {
                        string b = left.BH(array[i]);
                        string b2 = right.BH(array[i]);
                        // string.CompareTo is culture-sensitive; "Id" against "Name" gives a
                        // negative value, so the left row sorts first.
                        num = b.CompareTo(b2);
                        bool flag2 = num != 0;
                        if (flag2)
                        {
                            break;
                        }
                        i++;
                    }
                }
                catch (ConnectionException)
                {
                }
                // If reading threw, num is still 0 and the rows count as equal.
                result = num;
            }
            return result;
        }

        protected internal override string ReadColumnName(IInfoRow row)
        {
            string result;
            try
            {
                result = row.BH("COLUMN_NAME");
            }
            catch (ConnectionException)
            {
                result = "";
            }
            return result;
        }
    }
}
