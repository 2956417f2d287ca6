/*
 * Keeps two iyF lists, names and values, read by position: F and N return the entry at an index or
 * an empty string when it is out of range, u counts names, V clears both, and Clone copies
 * shallowly.
 */
using System;
namespace draleRex
{
    internal sealed class iLL : System.ICloneable
    {
        private iyF names = new iyF();
        private iyF values = new iyF();

        public iLL()
        {
        }

        public string F(int index)
        {
            string result;
            // Bounds come from names.q(): if it returns 3, indexes 0 to 2 are read, and -1 or 3
            // give "".
            if (index > -1 && index < names.q())
                result = names.k(index);
            else
                result = "";
            return result;
        }

        public string N(int index)
        {
            string result;
            if (index > -1 && index < this.values.q())
                result = this.values.k(index);
            else
                result = "";
            return result;
        }

        public int u()
        {
            int count = names.q();
            return count;
        }

        public void V()
        {
            names.A();
            this.values.A();
        }

        public Object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }
}
