/*
 * Serves column lookups from a fixed array of EZo columns and builds field lists from column
 * metadata. On the first ex call, the instance groups the columns into Ka objects keyed by
 * lowercase table name. It then resolves each field by its table reference or the context table,
 * and by column name. The static methods work the other way round: they read column metadata for a
 * table with its hints, or turn an EZo array or a Ka into an ERF of EgT fields naming a table.
 */
using System;

namespace sx230X
{
    internal sealed class EYs : gU
    {
        private dop<string, Ka> schemasByTable;

        /// <summary>
        /// Columns given to the constructor. They are grouped into schemasByTable only once, at the
        /// first ex call, and the map is kept after that.
        /// </summary>
        private EZo[] columns;

        private bool useSimpleNames;

        public EYs(EZo[] columns)
        {
            this.columns = columns;
            useSimpleNames = false;
        }

        /// <summary>
        /// This flag only affects EgT fields, because every other field type already uses its m()
        /// name whenever Ba.ik returns false for that name.
        /// </summary>
        public void E(bool useSimpleNames)
        {
            this.useSimpleNames = useSimpleNames;
        }

        public override EZo ex(ERR contextTable, EvW field)
        {
            string sName;
            ERR tableRef;
            bool bUseSimpleName;

            if (schemasByTable == null)
            {
                this.schemasByTable = BuildSchemaMap(columns);
            }

            sName = null;
            tableRef = field.Tq();
            // A table reference whose E() name makes Ba.ik true counts as absent, so the context
            // table is used instead; for the chosen table, E() is tried before s().
            if (tableRef == null || Ba.ik(tableRef.E()))
            {
                tableRef = contextTable;
            }
            if (tableRef != null)
            {
                sName = tableRef.E();
                if (Ba.ik(sName))
                {
                    sName = tableRef.s();
                }
            }

            if (Ba.ik(sName))
            {
                // Columns with no table name are grouped under this same key in BuildSchemaMap, so
                // fields without a usable table reference find those columns.
                sName = "__no_table_ref_#evdefen";
            }

            // Lowercase.
            sName = sName.ToLower();

            // Determine the schema for the reference
            Ka schema = null;
            if (schemasByTable.ContainsKey(sName))
            {
                schema = schemasByTable.v(sName);
            }

            if (schema != null)
            {
                // Decide whether "simple" field names should be used
                bUseSimpleName = this.useSimpleNames;
                // Example: with the flag false, an EgT field looks up by its r() name, while a
                // field of any other type looks up by m(). With the flag true, all fields use m(),
                // subject to the check below.
                if (!bUseSimpleName && !(field is EgT))
                {
                    bUseSimpleName = true;
                }

                // Get column index
                int columnIndex;
                string sFieldName = field.m();
                // An m() name for which Ba.ik is true falls back to lookup by r(), even when
                // simple names are wanted.
                if (bUseSimpleName && !Ba.ik(sFieldName))
                {
                    columnIndex = schema.i(null, sFieldName);
                }
                else
                {
                    columnIndex = schema.i(field.r(), null);
                }

                // Return if valid
                if (columnIndex > -1)
                {
                    return schema.k(columnIndex);
                }
            }

            // Default return.
            return null;
        }

        public static EZo[] E(Ja metadata, string defaultTableName, EoZ<Txg> hints)
        {
            // convert Access table hints to fields names
            string table = null;
            // Takes TableName from the first hint that returns a non-null value; a hint returning
            // null does not stop the search.
            for (int tableHintIndex = 0; tableHintIndex < hints.lD(); tableHintIndex++)
            {
                if (table == null)
                    table = hints.BM(tableHintIndex).MA("TableName");
                else
                    break;
            }

            // The default table name is used when no hint named a table, or when the named value
            // makes Ba.ik true.
            if (Ba.ik(table)) table = defaultTableName;

            EoU columnReader = new EoU(metadata, null);
            EZo[] baseColumns = columnReader.E(table, hints, false);

            EZo[] resSchema = new EZo[baseColumns.Length];
            for (int i = 0; i < baseColumns.Length; i++)
            {
                EZo columnInfo = baseColumns[i];
                // Hints are read by column position; a column with no hint at its index has no
                // alias.
                string colNameAlias = i < hints.lD() ? hints.BM(i).MA("BaseColumnName") : null;
                // Without an alias there is no base column name; use the column name instead.
                if (colNameAlias == null)
                    colNameAlias = columnInfo.X();
                // Example: with three base columns and two hints, columns 0 and 1 read
                // BaseColumnName from hints 0 and 1, while column 2 uses its own X() name.
                resSchema[i] = dxW.L(i, columnInfo.b(), columnInfo.b(), colNameAlias, columnInfo.X(), columnInfo);
            }

            return resSchema;
        }

        public static ERh E(EZo[] objs, ERR tableRef, bool bUseSimpleName, EII itable)
        {
            if (objs != null && objs.Length > 0)
            {
                EIZ<EvW> fields = new EIZ<EvW>();
                for (int i = 0; i < objs.Length; i++)
                {
                    EZo obj = objs[i];
                    // This condition equals !bUseSimpleName || obj.UU(). With simple names, only
                    // columns whose UU() is true are kept; otherwise all columns are kept.
                    if (!bUseSimpleName || bUseSimpleName && obj.UU())
                    {
                        ERR schemaRef = null;
                        EvW sourceField = null;
                        string sourceName = obj.TM();
                        // With an EII, the column's b() table is looked up so the field can be
                        // qualified with that table's E() name, and its TM() source name is
                        // resolved through itable.t. Without one, fields are unqualified and named
                        // by X().
                        if (itable != null)
                        {
                            if (!Ba.ik(obj.b()))
                            {
                                ERR schemaTable = itable.SN(obj.b());
                                if (schemaTable != null)
                                {
                                    schemaRef = new ERR(schemaTable.E());
                                }
                            }
                            if (!Ba.ik(sourceName))
                            {
                                sourceField = itable.t(obj.b(), sourceName);
                            }
                        }

                        EgT fieldExpr;
                        if (sourceField != null)
                        {
                            // A resolved source field yields an EgT carrying both the source
                            // field's r() name and the TM() name; otherwise only X() is used.
                            fieldExpr = new EgT(schemaRef, sourceField.r(), sourceName);
                        }
                        else
                        {
                            fieldExpr = new EgT(schemaRef, obj.X());
                        }

                        fields.Add(fieldExpr);
                    }
                }

                // tableRef is dereferenced here, so it must not be null when the array is
                // non-empty. An array whose columns are all filtered out still yields an ERF with
                // no fields.
                string stableName = tableRef.E();
                return new ERF(fields, null, null, null, null, false, new ERR(stableName), null, false, null, null, false, null);
            }

            // A null or empty array throws instead of returning an empty field list.
            throw Zo.Y("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
        }

        public static ERY b(Ka schema, string tableName, bool bUseSimpleName)
        {
            return b(schema, tableName, bUseSimpleName, null);
        }

        public static ERY b(Ka schema, string tableName, bool bUseSimpleName, EII itable)
        {
            // This uses the same field-building steps as the EZo[] overload, driven by the Ka's
            // per-index accessors; when schema.Y() is true it throws instead.
            if (!schema.Y())
            {
                EIZ<EvW> fields = new EIZ<EvW>();
                for (int i = 0; i < schema.a(); i++)
                {
                    if (!bUseSimpleName || bUseSimpleName && schema.ks(i))
                    {
                        ERR schemaRef = null;
                        EvW sourceField = null;
                        string sourceName = schema.f(i);
                        if (itable != null)
                        {
                            if (!Ba.ik(schema.X(i)))
                            {
                                ERR schemaTable = itable.SN(schema.X(i));
                                if (schemaTable != null)
                                {
                                    schemaRef = new ERR(schemaTable.E());
                                }
                            }
                            if (!Ba.ik(sourceName))
                            {
                                sourceField = itable.t(schema.X(i), sourceName);
                            }
                        }

                        EgT fieldExpr;
                        if (sourceField != null)
                        {
                            fieldExpr = new EgT(schemaRef, sourceField.r(), sourceName);
                        }
                        else
                        {
                            fieldExpr = new EgT(schemaRef, schema.i(i));
                        }

                        fields.Add(fieldExpr);
                    }
                }

                ERF tableExpr = new ERF(fields, null, null, null, null, false, new ERR(tableName), null, false, null, null, false, null);
                return new ERY(tableExpr);
            }

            throw Zo.Y("MetadataSchemaMgr", "Unable to get schema.", new object[0]);
        }

        private static dop<string, Ka> BuildSchemaMap(EZo[] columns)
        {
            // A null array yields an empty map, so every later ex lookup returns null.
            dop<string, Ka> ret = new dop<string, Ka>();

            if (columns == null)
                return ret;

            for (int i = 0; i < columns.Length; i++)
            {
                EZo column = columns[i];
                string sName = column.TU();
                string sRef = Ba.ik(sName) ? "__no_table_ref_#evdefen" : sName.ToLower();

                Ka schema;
                if (ret.ContainsKey(sRef))
                {
                    schema = ret.v(sRef);
                }
                else
                {
                    schema = new Ka();
                    ret.yJ(sRef, schema);

                    // Map internal names to the same Ka
                    string internalName = column.SM("InternalTableName");
                    // Lowercase.
                    if (!Ba.ik(internalName))
                    {
                        internalName = internalName.ToLower();
                        ret.yJ(internalName, schema);
                    }
                }

                schema.Y(column);
            }

            return ret;
        }

    }
}
