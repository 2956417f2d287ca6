/*
 * Tracks a set of result columns and row filters. Columns can be added from a CYE, a CsG or a bare
 * name. Each column's ordinal is stored in ordinals under both its exact and lower-cased name,
 * while columnIndex keeps the lower-cased mapping and columnList keeps the CYE objects in order. V
 * resolves a name to its ordinal, and the first filter supplies column names when no column was
 * ever added.
 */
using System;
using iv;

namespace dds220b
{
    internal class CBR
    {
        private CMd metadata;
        private qd columnList;
        private CER<OYL> filters;
        private OTf columnIndex;
        /// <summary>
        /// Holds two keys per column, so ContainsKey checks reject a new name that matches an
        /// existing one exactly or after lower-casing.
        /// </summary>
        private ORv<string, int> ordinals;

        public CBR(CMd metadata, CER<CYE> columns)
        {
            this.metadata = metadata;
            ordinals = new ORv<string, int>();
            filters = new CER<OYL>();
            if (columns != null)
            {
                OTn<CYE> enumerator = columns.W();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        CYE column = enumerator.Current;
                        y(column);
                    }
                }
                finally
                {
                    if (enumerator != null) ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Zero until the first column is added, because columnIndex is created lazily.
        /// </summary>
        public int W()
        {
            int count = columnIndex != null ? columnIndex.TX() : 0;
            return count;
        }

        /// <summary>
        /// Returns false and changes nothing for a duplicate. Example: after "Id" is added, adding
        /// "id" fails because "id" is already a key, and "ID" fails on its lower-cased form.
        /// </summary>
        public bool y(CYE column)
        {
            string name = column.h();
            if (ordinals.ContainsKey(name))
            {
                return false;
            }
            string lowerName = name.ToLower();
            if (ordinals.ContainsKey(lowerName))
            {
                return false;
            }
            // The ordinal is read from columnList.a() before the new column is appended, and is 0
            // while no list exists.
            int ordinal = columnList != null ? columnList.a() : 0;
            ordinals.qH(name, ordinal);
            ordinals.qH(lowerName, ordinal);
            if (columnIndex == null)
            {
                columnIndex = new OTf();
            }
            if (columnList == null)
            {
                columnList = new qd();
            }
            columnIndex.W(lowerName, (object)ordinal);
            columnList.e(column);
            ((Pw<CYE>)columnList).i();
            return true;
        }

        /// <summary>
        /// Same as y, except the column comes from a CsG name and is stored as a new CYE built from
        /// that name twice.
        /// </summary>
        public bool i(CsG column)
        {
            string name = column.y();
            if (ordinals.ContainsKey(name))
            {
                return false;
            }
            string lowerName = name.ToLower();
            if (ordinals.ContainsKey(lowerName))
            {
                return false;
            }
            int ordinal = columnList != null ? columnList.a() : 0;
            ordinals.qH(name, ordinal);
            ordinals.qH(lowerName, ordinal);
            if (columnIndex == null)
            {
                columnIndex = new OTf();
            }
            if (columnList == null)
            {
                columnList = new qd();
            }
            columnIndex.W(lowerName, (object)ordinal);
            columnList.e(new CYE(name, name));
            ((Pw<CYE>)columnList).i();
            return true;
        }

        /// <summary>
        /// Same as y, for a bare column name.
        /// </summary>
        public bool l(string name)
        {
            if (ordinals.ContainsKey(name))
            {
                return false;
            }
            string lowerName = name.ToLower();
            if (ordinals.ContainsKey(lowerName))
            {
                return false;
            }
            int ordinal = columnList != null ? columnList.a() : 0;
            ordinals.qH(name, ordinal);
            ordinals.qH(lowerName, ordinal);
            if (columnIndex == null)
            {
                columnIndex = new OTf();
            }
            if (columnList == null)
            {
                columnList = new qd();
            }
            columnIndex.W(lowerName, (object)ordinal);
            columnList.e(new CYE(name, name));
            ((Pw<CYE>)columnList).i();
            return true;
        }

        /// <summary>
        /// Example: with "Id" stored, V("ID") misses the exact key, then finds "id" and returns its
        /// ordinal. An unknown name returns -1.
        /// </summary>
        public int V(string name)
        {
            int ordinal;
            if (ordinals.ContainsKey(name))
            {
                ordinal = ordinals.j(name);
            }
            else
            {
                string lowerName = name.ToLower();
                if (ordinals.ContainsKey(lowerName))
                {
                    ordinal = ordinals.j(lowerName);
                }
                else
                {
                    ordinal = -1;
                }
            }
            return ordinal;
        }

        public OTf B()
        {
            return columnIndex;
        }

        public CMd x()
        {
            return this.metadata;
        }

        /// <summary>
        /// Returns the added columns. If none were ever added, it builds CYE objects from the names
        /// given by the first filter's TO(), or returns an empty array when there are no filters.
        /// </summary>
        public CYE[] e()
        {
            if (columnList != null)
            {
                return columnList.i();
            }
            CER<CYE> fromFilter = new CER<CYE>();
            if (filters.kH() > 0)
            {
                string[] names = filters.uE(0).TO();
                for (int index = 0; index < names.Length; index++)
                {
                    string name = names[index];
                    CYE column = new CYE(name, name);
                    fromFilter.Add(column);
                }
            }
            return fromFilter.Q(typeof(CYE));
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the stored filters.
        /// </summary>
        public CER<OYL> R()
        {
            CER<OYL> result = new CER<OYL>();
            OTn<OYL> enumerator = filters.W();
            try
            {
                while (enumerator.MoveNext())
                {
                    OYL filter = enumerator.Current;
                    result.Add(filter);
                }
            }
            finally
            {
                if (enumerator != null) ((IDisposable)enumerator).Dispose();
            }
            return result;
        }

        public void M(OYL filter)
        {
            filters.Add(filter);
        }

        /// <summary>
        /// Wraps value and the current columnIndex in an OYJ inside an OYH filter and appends it.
        /// columnIndex is null if no column has been added yet.
        /// </summary>
        public void R(OTv value)
        {
            OYL filter = new OYH(new OPn("", new OYJ(false, columnIndex, value, null)), true);
            this.M(filter);
        }

        public void g()
        {
            filters.Clear();
        }
    }
}
