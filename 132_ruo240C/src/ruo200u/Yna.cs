/*
 * Keeps a list of strings in a WQz and offers index-safe access: out-of-range reads give "" or 0,
 * and out-of-range removals do nothing. Most mutators return 0 as a status. ToString renders the
 * entries as "[a,b,c]".
 */
using System;
using System.Text;
namespace ruo200u
{
    internal sealed class Yna
    {
        private WQz items = new WQz();
        /// <summary>
        /// Returns "" for an index outside 0 to H()-1 and also for a null entry; otherwise returns
        /// the entry's ToString.
        /// </summary>
        public string v(int index)
        {
            string result;
            bool check = index >= 0 && index < this.items.i();
            if (!check)
            {
                result = "";
            }
            else
            {
                check = !(this.items.Y(index) == null);
                if (!check)
                {
                    result = "";
                }
                else
                {
                    result = this.items.Y(index).ToString();
                }

            }

            return result;
        }
        public int T(string value)
        {
            this.items.W(value);
            int result = 0;
            return result;
        }
        public int W(int size)
        {
            this.items.M(size);
            int result = 0;
            return result;
        }
        public int M(int index, string value)
        {
            this.items.e(value, index);
            int result = 0;
            return result;
        }
        public int H()
        {
            int count = this.items.i();
            return count;
        }
        /// <summary>
        /// Same as W(0).
        /// </summary>
        public void v()
        {
            this.items.M(0);
        }
        /// <summary>
        /// Any parse failure gives 0, including the "" that v returns for a missing entry. So "12"
        /// gives 12, while "x" and an out-of-range index both give 0.
        /// </summary>
        public int Y(int index)
        {
            try
            {
                return int.Parse(v(index));
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        public int q(string value)
        {
            int position = this.items.IndexOf(value);
            return position;
        }
        /// <summary>
        /// Indexes outside 0 to H()-1 are ignored.
        /// </summary>
        public int a(int index)
        {
            int result;
            bool outOfRange = index < 0 || !(index < this.items.i());
            if (!outOfRange)
            {
                this.items.a(index);
            }

            result = 0;
            return result;
        }
        /// <summary>
        /// The cast to string[] relies on ToArray(typeof(string)) returning that array type.
        /// </summary>
        public string[] q()
        {
            string[] values = (string[])this.items.ToArray(typeof (string));
            return values;
        }
        public override string ToString()
        {
            StringBuilder text = new StringBuilder("[");
            for (int index = 0; index < this.items.i(); index++)
            {
                if (index > 0)
                {
                    text.Append(",");
                }
                text.Append(this.items.Y(index).ToString());
            }
            text.Append("]");
            return text.ToString();
        }
    }
}
