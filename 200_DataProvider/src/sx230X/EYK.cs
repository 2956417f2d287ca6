/*
 * Resolves a referenced field to an EZo column description for gU callers. ex dispatches on the
 * field's runtime type. EgE, EvI and ERx values get a column with index -1 and empty names, typed
 * either from the literal's type code or by converting the expression with gh and evaluating it
 * against the EYZ resolver. Any other field is looked up in the per-table Ka map that the
 * constructor receives and shares with that resolver.
 */
using System;

namespace sx230X
{
    internal sealed class EYK : gU
    {
        private EII tables;
        private ERR defaultTable;
        private dop<string, Ka> schemasByTable;

        private gh converter;

        private Zl resolver;

        private bool forceGetSchemaError;

        public EYK(JN connection, EII tableSource, dop<string, Ka> schemas, bool bForceGetSchemaError)
        {
            tables = tableSource;
            schemasByTable = schemas;
            converter = new gh();
            defaultTable = tableSource.lF();
            // The resolver gets the same connection, table source, default table and map, so
            // column references inside expressions resolve against the same lowercase keys that
            // GetTableColumn uses.
            resolver = new EYZ(connection, tableSource, defaultTable, schemas);
            forceGetSchemaError = bForceGetSchemaError;
        }

        public override EZo ex(ERR contextTable, EvW field)
        {
            // The type checks run in this order and the first match wins; a field matching none of
            // them falls through to a table column lookup.
            if (field is EgE)
            {
                return GetFunctionColumn((EgE)field);
            }
            if (field is EvI)
            {
                return GetLiteralColumn((EvI)field);
            }
            if (field is ERx)
            {
                return GetExpressionColumn((ERx)field);
            }

            return GetTableColumn(contextTable, field);
        }

        private EZo GetLiteralColumn(EvI literal)
        {
            EpY type = literal.TR();
            // Precision comes from the type code alone, and scale comes from the type code
            // together with that precision.
            int precision = gQ.a(type.a());
            int scale = gQ.h(type.a(), precision);
            int size = gQ.Q(type.a());
            return new EZo(-1, "", "", null, null, literal.r(), literal.m(), type.a(), 0, precision, scale, size, false, false, false, true, true, false, false, null, null, null);
        }

        private EZo GetExpressionColumn(ERx expr)
        {
            ETd converted = (ETd)converter.wF(expr);
            EIo typeInfo = converted.wV(resolver);
            return new EZo(-1, "", "", null, null, expr.r(), expr.m(), typeInfo.L, 0, typeInfo.e, typeInfo.i, typeInfo.w, false, false, false, true, true, false, false, null, null, null);
        }

        private EZo GetFunctionColumn(EgE fn)
        {
            Qs converted = (Qs)converter.wF(fn);
            EIo typeInfo = converted.wV(resolver);
            return new EZo(-1, "", "", null, null, fn.r(), fn.m(), typeInfo.L, 0, typeInfo.e, typeInfo.i, typeInfo.w, false, false, false, true, true, false, false, null, null, null);
        }

        private EZo GetTableColumn(ERR contextTable, EvW field)
        {
            ERR table;
            // The table is chosen in order of precedence: the field's own table reference, then
            // the context table, then the default table taken from tableSource.lF() in the
            // constructor. The first two are looked up again through tables.SN by their E() name.
            if (field.Tq() != null)
            {
                // SN returns null for an unknown table; null is then returned below.
                table = tables.SN(field.Tq().E());
            }
            else if (contextTable != null)
            {
                table = tables.SN(contextTable.E());
            }
            else
            {
                table = defaultTable;
            }

            if (table == null)
            {
                return null;
            }

            string sName = table.i();
            // The key is the table's i() name in lowercase, the same form EYZ uses for its
            // lookups.
            string tableKey = sName.ToLower();

            if (schemasByTable.ContainsKey(tableKey))
            {
                Ka schema = schemasByTable.v(tableKey);
                string columnName = field.r();
                if (schema != null && schema.h(columnName))
                {
                    EZo columnInfo = schema.k(columnName);

                    // When tables.lH() is true, a new EZo with index -1 and several fixed flags is
                    // built from the stored column's values instead of returning the stored one.
                    if (tables != null && tables.lH())
                    {
                        return new EZo(-1, columnInfo.i(), columnInfo.f(), columnInfo.b(), columnInfo.X(), columnInfo.v(),
                                       0, columnInfo.n(), columnInfo.W(), columnInfo.d(), false, false, false, true,
                                       false, false, false, columnInfo.Uf(), columnInfo.Ub(), dxx.v(columnInfo));
                    }

                    return columnInfo;
                }

                // The placeholder is produced only when the table's key is in the map but the
                // column is not; a table missing from the map still returns null whatever the flag
                // says.
                if (forceGetSchemaError)
                {
                    return new EZo(-1, "", "", sName, columnName, 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
                }
            }

            return null;
        }
    }
}
