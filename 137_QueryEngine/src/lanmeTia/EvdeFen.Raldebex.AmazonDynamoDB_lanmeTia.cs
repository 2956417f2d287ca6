/*
 * Builds IN filters from reader results and renders them as SQL text or as rows of string-typed
 * values. Mal reads one column and collects every non-null value of every row into a Man typed by
 * that column. Mag reads a fixed number of columns into an MaU of tuples; it supports only the row
 * form, and its SQL text form throws. Both render each value through the context's rr(false).XW.
 */
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Web;
using Microsoft.Win32;
namespace lanmeTia 
{
    /* 
    * IN on a single column
    */
    internal class Mal : MYl
    {
        internal Mal
        (
            kHX owner,
            string name,
            MrV target,
            bool flag,
            MYJ source,
            MIk context
        )
            : base(owner, name, target, flag, true, source, context)
        {
        }

        protected override MpZ h(kHX owner, string name, MrV target, bool flag, MYJ source, MIk context)
        {
            var copy = new Mal(owner, name, target, flag, source, context);
            return copy;
        }

        /// <summary>
        /// Any row count is accepted, unlike Mar; only the column count is checked.
        /// </summary>
        protected override bool rh(JpZ reader)
        {
            bool supported = reader.nn() == 1;
            return supported;
        }

        protected override MrF rX(JpZ reader)
        {
            Mkw[] columns = reader.ng();
            var dataType = columns[0].S();
            var values = new Man(dataType, D());

            // Null raw values are dropped and duplicates collapse in the set, so three rows "a",
            // null and "a" give one value.
            while (reader.nV())
            {
                var raw = reader.nk(0);
                if (raw != null)
                {
                    var value = new MrY(raw, dataType, D().ii());
                    values.v(value);
                }
            }

            MrF result = values;
            return result;
        }

        /// <summary>
        /// v and N are the public entry points; subclasses change the output by overriding Ph and
        /// PQ.
        /// </summary>
        public string v()
        {
            string text = Ph();
            return text;
        }

        public kFI<kFI<kIa>> N()
        {
            kFI<kFI<kIa>> rows = PQ();
            return rows;
        }

        /// <summary>
        /// Returns null for an empty set. Otherwise it returns one single-item row per non-empty
        /// value, in the set's sorted order.
        /// </summary>
        protected virtual kFI<kFI<kIa>> PQ()
        {
            var values = (Man)K();
            if (values.q() == 0)
            {
                return null;
            }

            var rows = new kFI<kFI<kIa>>();

            foreach (var value in values.Keys)
            {
                if (value.aY())
                {
                    continue;
                }

                var text = D().rr(false).XW(value.aP());
                var row = new kFI<kIa>();
                row.Add(new kHb(new kHH(kHe.String, text)));
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// For example, the values it's and x give IN ('it''s', 'x'), because each single quote is
        /// doubled. Empty values are skipped, and null is returned when the set has no entries or
        /// only empty ones.
        /// </summary>
        protected virtual string Ph()
        {
            var values = (Man)K();
            if (values.q() == 0)
            {
                return null;
            }

            var builder = new oqF();
            builder.Ps("IN (");
            var any = false;
            foreach (var value in values.Keys)
            {
                if (value.aY())
                {
                    continue;
                }

                if (any)
                {
                    builder.Ps(", ");
                }

                var text = D().rr(false).XW(value.aP());
                if (text != null)
                {
                    builder.Ps("'").Ps(text.Replace("'", "''")).Ps("'");
                }

                any = true;
            }

            if (!any)
            {
                return null;
            }
            
            builder.Ps(")");
            var sql = builder.ToString();
            return sql;
        }
    }

    /*
     * IN on a tuple of N columns
     */
    internal class Mag : Mal
    {
        /// <summary>
        /// Number of reader columns each tuple must have. rh rejects readers with any other column
        /// count, and h carries the number into copies.
        /// </summary>
        private int columnCount;

        internal Mag
        (
            kHX owner,
            string name,
            MrV target,
            bool flag,
            MYJ source,
            MIk context,
            int count
        )
            : base(owner, name, target, flag, source, context)
        {
            columnCount = count;
        }

        protected override MpZ h(kHX owner, string name, MrV target, bool flag, MYJ source, MIk context)
        {
            var copy = new Mag(owner, name, target, flag, source, context, columnCount);
            return copy;
        }

        protected override bool rh(JpZ reader)
        {
            bool supported = reader.nn() == columnCount;
            return supported;
        }

        protected override MrF rX(JpZ reader)
        {
            var values = new MaU(D());
            values.TX(reader, D());
            MrF result = values;
            return result;
        }

        /// <summary>
        /// Mag has no SQL text form, so calling v() on it throws kDF.
        /// </summary>
        protected override string Ph()
        {
            throw new kDF("Method not supported");
        }

        /// <summary>
        /// Each tuple becomes one row with one entry per item, in tuple order. Empty items become a
        /// Null "NULL" entry instead of text, so every row keeps the tuple's width.
        /// </summary>
        protected override kFI<kFI<kIa>> PQ()
        {
            var values = (MaU)K();
            if (values.q() == 0)
            {
                return null;
            }

            var rows = new kFI<kFI<kIa>>();
            foreach (Mpp tuple in values.Keys)
            {
                var row = new kFI<kIa>();
                using (var items = tuple.U())
                {
                    while (items.MoveNext())
                    {
                        MrF item = items.Current;
                        if (item.aY())
                        {
                            row.Add(new kHb(new kHH(kHe.Null, "NULL")));
                        }
                        else
                        {
                            var text = D().rr(false).XW(item.aP());
                            row.Add(new kHb(new kHH(kHe.String, text)));
                        }
                    }
                }

                rows.Add(row);
            }

            return rows;
        }
    }
}
