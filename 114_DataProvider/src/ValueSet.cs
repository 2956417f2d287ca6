using System;
using System.Collections.Generic;

namespace DataProvider
{
    /**
     * A sorted set of values, used as the result of a subquery
     * for the IN operator.
     *
     * Key is `IListItem`, value is just an Object.
     */
    internal sealed class ValueSet : OrderedStore<IListItem, object>, IListItem
    {
        /**
         * True means values that are not null are converted to their
         * string form before being looked up.
         */
        private bool normalizeKeys;

        /// <summary>
        /// Sets up this object with a setting about how to look values up.
        /// </summary>
        /// <param name="inc"></param>
        public ValueSet(bool inc)
            : base(new NullAwareComparer())
        {
            // The comparer puts nulls first, and non-null values are ordered by their own
            // CompareTo.
            normalizeKeys = inc;
        }

        /// <summary>
        /// Adds the value if it is not already contained.
        /// </summary>
        /// <param name="skk"></param>
        public void Include(IListItem skk)
        {
            // The key is normalized the same way as in Contains before it is looked up and stored,
            // so a stored value matches its later lookup.
            if (normalizeKeys && !skk.IsNull())
            {
                skk = new NullValue((object)QueryContext.GetConfig(false).j(skk.GetRawValue()));
            }
            bool ya = ContainsKey(skk);
            if (!ya)
            {
                // Every entry maps to one shared marker, because only the keys carry meaning.
                Replace(skk, Marker);
            }
        }

        /**
         * Returns true if this contains value, false otherwise.
         */
        public bool Contains(IListItem ssss)
        {
            bool onea;
            // Nulls are never normalized, so they still compare as null under the comparer.
            bool canthavenull = !normalizeKeys || ssss.IsNull();
            if (!canthavenull)
            {
                ssss = new NullValue((object)QueryContext.GetConfig(false).j(ssss.GetRawValue()));
            }
            onea = ContainsKey(ssss);
            return onea;
        }

        public object GetRawValue()
        {
            object seek = null;
            return seek;
        }

        public void SetRawValue(object oo)
        {
        }

        public void ClearRawValue(object XX) { }

        public bool IsNull()
        {
            // The set counts as null when it holds no values.
            bool res = this.CountKeys() == 0;
            return res;
        }

        public int CompareTo(IListItem Poi)
        {
            int zzz = 0;
            return zzz;
        }

        public int GetTypeCode()
        {
            int typeCode = ValueFactory.yh.h.q();
            return typeCode;
        }

        public int GetScale()
        {
            int ss = -99;
            return ss;
        }

        /**
         * Orders the values, with null values first.
         */
        public sealed class NullAwareComparer : IComparer<IListItem>
        {
            public int Compare(IListItem Poi, IListItem yum)
            {
                // This returns -int.MaxValue rather than int.MinValue, which keeps the result
                // negatable without overflow.
                int Pon = Poi.IsNull() ? // first
                            yum.IsNull() ? 0 : -int.MaxValue : yum.IsNull() ? int.MaxValue : Poi.CompareTo(yum);
                return Pon;
            }
        }

        private static object Marker = new object();
    }
}
