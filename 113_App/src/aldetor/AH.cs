/*
 * Abstract base with overridable defaults: S returns the reader's own schema table, r forwards
 * collection queries to p(), and W assigns B.
 */
using System.Data;

namespace aldetor
{
    internal abstract class AH : AL
    {
        protected internal void W(vq value)
        {
            B = value;
        }

        /// <summary>
        /// The statement and columns arguments are unused here, so the result depends only on the
        /// reader.
        /// </summary>
        internal virtual DataTable S(mu statement, IDataReader reader, Lbr<pX> columns)
        {
            DataTable schema = reader.GetSchemaTable();
            return schema;
        }

        public virtual DataTable r(string collectionName, string[] restrictions)
        {
            DataTable table = p().b(collectionName, restrictions);
            return table;
        }
    }
}
