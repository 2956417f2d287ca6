/*
 * Stores values as strings in a RowValues and reads them back as text, ints or lengths, giving ""
 * or 0 instead of failing on bad indexes. AddInt stores the decimal text of the number, so GetInt
 * can parse it back.
 */
using System;
namespace QueryRewriting
{
    internal class ObjectList
    {
        /// <summary>
        /// Out-of-range indexes and null entries both give "", which GetInt and GetLength rely on.
        /// </summary>
        public string GetString(int index)
        {
            if (index < 0 || index >= items.p())
            {
                return "";
            }
            if (items.F(index) == null)
            {
                return "";
            }
            return items.F(index).ToString();
        }

        public int AddInt(int value)
        {
            items.p(string.Concat(value));
            return 0;
        }

        public int AddString(string value)
        {
            items.p(value);
            return 0;
        }

        public int Count()
        {
            return items.p();
        }

        public void Clear()
        {
            items.R(0);
        }

        /// <summary>
        /// Any parse failure gives 0. This includes the "" returned for a bad index and text such
        /// as "12a".
        /// </summary>
        public int GetInt(int index)
        {
            try
            {
                return Int32.Parse(this.GetString(index));
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        public int GetLength(int index)
        {
            return this.GetString(index).Length;
        }

        public override string ToString()
        {
            // Passes "[", each item's text with "," between items, and "]" to the builder in that
            // order.
            TextBuilder builder = new TextBuilder("[");
            if (items.p() > 0)
            {
                builder.Md(items.F(0).ToString());
                for (int index = 1; index < items.p(); index++)
                {
                    builder.Md(",");
                    builder.Md(items.F(index).ToString());
                }
            }
            builder.Md("]");
            return builder.ToString();
        }

        private RowValues items = new RowValues();
    }
}
