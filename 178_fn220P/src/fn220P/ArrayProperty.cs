/*
 * Property for array values; the type is fixed to "array" at construction, and the property holds
 * the schema of its items.
 */
using System;

namespace fn220P
{
    internal class ArrayProperty : AbstractProperty, Iuz
    {
        protected internal Iuz items;

        public ArrayProperty()
        {
            this.type = "array";
        }

        /// <summary>
        /// Exact, case-sensitive match: null or "Array" return false.
        /// </summary>
        public static bool IsType(string value)
        {
            bool result = "array".Equals(value);
            return result;
        }

        public Iuz GetItems()
        {
            Iuz result = items;
            return result;
        }

        public void SetItems(Iuz value)
        {
            items = value;
        }
    }
}
