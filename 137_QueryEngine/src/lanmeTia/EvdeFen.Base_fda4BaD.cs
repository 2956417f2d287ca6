/*
 * Stores MrF values as the keys of a sorted map whose stored values are all one shared marker
 * object, so it acts as a sorted set that is itself an MrF. JY orders the keys with empty values
 * first. With value type 16, each non-empty key is replaced before lookup or insert by a new MrY
 * built from the context's rr(false).XW text of that key. MaU passes type -99 to skip that step,
 * and fills itself with one MpF tuple per reader row.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
namespace lanmeTia 
{
    /*
    * Sorted set of values that is itself a value
    */
    internal class Man : MFg<MrF, object>, MrF
    {
        private int valueType;
        private MIk context;

        public Man(int type, MIk context) : base(new JY(context))
        {
            valueType = type;
            this.context = context;
        }

        public virtual bool cV(MrF key)
        {
            if (valueType == 16 && !key.aY())
            {
                key = new MrY(context.rr(false).XW(key.aP()));
            }

            bool found = ContainsKey(key);
            return found;
        }

        private static object marker = new object();

        /// <summary>
        /// Duplicates are ignored: cV checks the converted key, and only a missing key is converted
        /// again and stored with the marker through TF.
        /// </summary>
        public void v(MrF key)
        {
            if (!cV(key))
            {
                if (valueType == 16 && !key.aY())
                {
                    key = new MrY(context.rr(false).XW(key.aP()));
                }
                TF(key, marker);
            }
        }

        public object aP()
        {
            return null;
        }

        public void JJ(object value)
        {
        }

        public void Jd(object value)
        {
        }

        /// <summary>
        /// True when q() returns 0, so a set with no entries counts as an empty value when JY
        /// compares it.
        /// </summary>
        public bool aY()
        {
            bool empty = q() == 0;
            return empty;
        }

        public int Ve(MrF other, MIk comparisonContext)
        {
            int result = 0;
            return result;
        }

        public int aZ()
        {
            int result = Mrt.xh.X.G();
            return result;
        }

        public int rF()
        {
            return -99;
        }

        /* 
        * Comparer for the values of Man
        */
        public sealed class JY : IComparer<MrF>
        {
            private MIk context;

            public JY(MIk context)
            {
                this.context = context;
            }

            public int Compare(MrF left, MrF right)
            {
                // Both empty gives 0, only left empty gives -Int32.MaxValue, and only right empty
                // gives Int32.MaxValue; otherwise left.Ve decides. Unlike Int32.MinValue,
                // -Int32.MaxValue can be negated without overflow.
                int result = left.aY() ? right.aY() ? 0 : -Int32.MaxValue : right.aY() ? Int32.MaxValue : left.Ve(right, context);
                return result;
            }
        }
    }

    /*
     * Man holding tuples of values.
     */
    internal sealed class MaU : Man
    {
        public MaU(MIk context) : base(-99, context)
        {
        }

        /*
        * Just checks the key for presence
        */
        public override bool cV(MrF key)
        {
            bool found = ContainsKey(key);
            return found;
        }

        /*
        * Iterate over the records and add each one as a tuple
        */
        public void TX(JpZ reader, MIk context)
        {
            // Each row becomes one MpF holding one MrY per column, in column order and typed by
            // that column's S(); equal tuples are added only once.
            Mkw[] columns = reader.ng();
            while (reader.nV())
            {
                var tuple = new MpF();
                var index = 0;
                while (index < columns.Length)
                {
                    object val = reader.nk(index);
                    tuple.dg(new MrY(val, columns[index].S(), context.ii()));
                    index++;
                }

                v(tuple);
            }
        }
    }
}
