/*
 * Resolves a field to an EZo from the shared per-table Ka map, serving as the ZU resolver used
 * when typing expressions. The table key is the field's own table reference name, or else the
 * context table name, both lowercased. A column found by index is returned, and every miss returns
 * null.
 */
using System;

namespace sx230X
{
    internal sealed class EYZ : ZU
    {
        private dop<string, Ka> schemasByTable;

        /// <summary>
        /// Context table name.
        /// </summary>
        private string contextTableName;

        public EYZ(JN connection, EII tables, ERR contextTable, dop<string, Ka> schemasByTable)
            : base(connection, tables, null)
        {
            // Lowercased once here to match the lowercase map keys; it is null when no context
            // table is given.
            this.contextTableName = (contextTable != null ? contextTable.i().ToLower() : null);
            this.schemasByTable = schemasByTable;
        }

        public override EZo yc(EvW field)
        {
            string refTabName = contextTableName;
            ERR tableRef = field.Tq();

            if (tableRef != null)
            {
                refTabName = tableRef.i().ToLower();
            }

            if (!Ba.ik(refTabName) && schemasByTable.ContainsKey(refTabName))
            {
                Ka schema = schemasByTable.v(refTabName);
                // Determine index
                int colIndex;

                // Decide whether "simple" field names should be used
                if (field.Tx())
                {
                    colIndex = schema.i(null, field.m());
                }
                else
                {
                    colIndex = schema.i(field.r(), null);
                }

                // An index of -1 or below counts as not found.
                if (colIndex > -1)
                {
                    return schema.k(colIndex);
                }
            }
            return null;
        }
    }
}
