/*
 * Represents one name-resolution scope: a kind, a table name, its column list and a link to an
 * enclosing scope. A column reference is matched first by qualifier against the table name and
 * then by name through the list. The bool overload of d walks outward through enclosing scopes
 * until a match is found or the chain ends. Fields are readonly, and hE builds a new scope that
 * shares the same column list and outer link.
 */
using System;

namespace dno230Y
{
    public sealed class AmJ : Acy
    {
        private readonly AmK kind;

        private readonly string tableName;

        private readonly ARI<Amh> columns;

        private readonly AmJ outer;

        public AmJ(AmK scopeKind, string name, ARI<Amh> columnList, AmJ outerScope)
        {
            kind = scopeKind;
            tableName = name;
            columns = columnList;
            outer = outerScope;
        }

        public AmK W()
        {
            AmK result = kind;
            return result;
        }

        public string v()
        {
            string result = tableName;
            return result;
        }

        public AmJ q()
        {
            AmJ result = outer;
            return result;
        }

        public ARI<Amh> n()
        {
            ARI<Amh> result = columns;
            return result;
        }

        /// <summary>
        /// Scans the list and returns the first column whose l matches name under wn.er, or null
        /// when none does or the list is empty; the finally block disposes the enumerator even if a
        /// comparison throws.
        /// </summary>
        public Amh d(string name)
        {
            ARK<Amh> enumerator = columns.a();
            Amh result = null;
            try
            {
                while (enumerator.MoveNext())
                {
                    Amh column = enumerator.Current;
                    if (wn.er(name, column.l))
                    {
                        result = column;
                        break;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
            return result;
        }

        public Amh e(AmA column)
        {
            AuR table = column.Bo();
            string qualifier = "";
            Amh found;
            if (table != null)
            {
                qualifier = table.O();
            }
            found = null;
            // A qualified reference is only searched here when its qualifier matches this scope's
            // table name, so a different qualifier yields null even if a column of that name
            // exists.
            if (!wn.sT(qualifier))
            {
                if (wn.er(qualifier, tableName))
                {
                    found = d(column.W());
                }
            }
            else
            {
                found = d(column.W());
            }
            Amh result = found;
            return result;
        }

        public bool d(AmA column, bool searchOuter)
        {
            Amh found = e(column);
            bool result;
            // Stops when the column is found, when outward search is off, or at the outermost
            // scope. For example, a column missing here but present two scopes out is found after
            // two delegations, and a name found nowhere makes the last scope return false.
            if (found != null | !searchOuter | outer == null)
            {
                result = found != null;
            }
            else
            {
                result = outer.d(column, searchOuter);
            }
            return result;
        }

        public object hE()
        {
            object result = new AmJ(kind, tableName, columns, outer);
            return result;
        }

        public AuR d()
        {
            AuR result = AuR.l(tableName);
            return result;
        }
    }
}
