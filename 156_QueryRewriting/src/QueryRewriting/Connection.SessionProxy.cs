/*
 * Wraps a connection's schema-metadata calls so that each result is logged, timed and rewritten
 * according to the owning connection's settings held in r. Most query methods log a start message
 * at level 2 and fetch the raw array from the object returned by Clone(). When the settings
 * require it, they null catalog or schema fields, upper-case identifiers through StringUtil2.Cy,
 * and rebuild only the entries that changed. Completion is logged with the result count (0 for a
 * null array) and the gap between two ArrayCopier.E() readings; an exception is logged and then
 * rethrown unchanged. The IResolver members and GetRestrictions only forward to inner objects,
 * with no logging or rewriting.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Transactions;
using System.Data.Sql;
namespace QueryRewriting
{
    internal partial class Connection : ConnectionBase, IConnectionHost, IOptionSetter
    {
        internal sealed partial class SessionProxy : DelegatingConnection2, IResolver
        {
            /// <summary>
            /// Returns the CatalogInfo array from Clone(), emptied when catalog output is turned
            /// off. The settings are reloaded on r.OptionFlags before they are read, whereas the
            /// other rewriting methods here read r.GetSettingsCache(). A null inner result is
            /// returned as null and logged as 0 results.
            /// </summary>
            public override CatalogInfo[] GetSchemas()
        {
            // Start messages use level 2. Completion messages use level 1, except this method's
            // success message and the warning in GetForeignKeys.
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing catalog query", new Object[] {
                                        }), new Object[] {
                    });
            // start and end both come from ArrayCopier.E(), and the success message reports their
            // difference as milliseconds. On the failure path the end reading is never taken, so
            // error messages carry no duration.
            long start = ArrayCopier.E();
            try {
                CatalogInfo[] catalogs = Clone().GetSchemas();
                if (catalogs != null) {
                    // LoadSettings(r) runs before the flags are read, so ReturnCatalog reflects
                    // what r currently holds. A null inner result skips this load entirely.
                    r.OptionFlags.LoadSettings(r);
                    ChangeNotifier settings = r.OptionFlags;
                    // With ReturnCatalog off, any non-null result, whatever its length, becomes an
                    // empty array rather than null. Callers then see zero rows and the log shows 0
                    // results.
                    if (!settings.ReturnCatalog) {
                        catalogs = new CatalogInfo[0];
                    }
                }

                long end = ArrayCopier.E();
                // The success message joins the executed text, a space and the outcome through
                // StringUtil2.gB with a "{0}{1}{2}" pattern. The count is reported as 0 when the
                // result is null.
                r.LogMessage(2, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  catalog query", new Object[] {
                                }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        catalogs != null ? catalogs.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return catalogs;
            }
            catch (Exception ex) {
                // Failures are logged at level 1 with the text from StringUtil2.xq(ex), using the
                // same three-part join as the success message.
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  catalog query", new Object[] {
                                }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                // throw; rethrows the same exception object with its original stack trace, so
                // logging never swallows or replaces a failure.
                throw;
            }
        }

        /// <summary>
        /// Returns SessionInfo entries whose name and value fields are nulled or upper-cased
        /// according to the settings. A null pattern appears as &lt;NULL&gt; only in log messages;
        /// the inner call receives the original null.
        /// </summary>
        public override SessionInfo[] GetTables(String pattern)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing schema query: [{0}]", new Object[] {
                                        pattern == null ? "<NULL>" : pattern
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                SessionInfo[] schemas = Clone().GetTables(pattern);
                if (schemas != null) {
                    ChangeNotifier settings = r.GetSettingsCache();
                    // By De Morgan this is UpperCaseIdentifiers || !ReturnCatalog ||
                    // !ReturnSchema. When none of these holds (no upper-casing, and both catalog
                    // and schema returned), the inner array is returned untouched.
                    if (!(!settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema)) {
                        // Unlike the other rewriting methods, this one builds a new array, so the
                        // array from the inner call is not written to. Unchanged entries are
                        // copied over by reference.
                        SessionInfo[] mapped = new SessionInfo[schemas.Length];
                        for (int i = 0; i < schemas.Length; i++) {
                            SessionInfo item = schemas[i];
                            String name = item.GetName();
                            String value = item.GetValue();
                            bool changed = false;
                            // The name field follows ReturnCatalog and the value field follows
                            // ReturnSchema. A field that is already null does not mark the entry
                            // as changed.
                            if (! settings.ReturnCatalog && name != null) {
                                name = null;
                                changed = true;
                            }

                            if (! settings.ReturnSchema && value != null) {
                                value = null;
                                changed = true;
                            }

                            // Upper-casing marks every entry as changed, so with this setting on
                            // each entry is rebuilt even if its strings were already upper case.
                            // Cy runs after nulling, so a nulled field reaches Cy as null.
                            if (settings.UpperCaseIdentifiers) {
                                name = StringUtil2.Cy(name);
                                value = StringUtil2.Cy(value);
                                changed = true;
                            }

                            // Example: with ReturnCatalog off, ReturnSchema on and no
                            // upper-casing, an entry ("A", "B") becomes WithNameValue(item, null,
                            // "B"). An entry (null, "B") is kept as the same object.
                            if (changed)
                                mapped[i] = SessionInfo.WithNameValue(item, name, value);
                            else mapped[i] = item;

                        }

                        // Reassigning the local makes both the logged count and the return value
                        // use the rewritten array, whose length always equals the inner array's.
                        schemas = mapped;
                    }

                }

                long end = ArrayCopier.E();
                // Success here is logged at level 1, one step below the level 2 start message.
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  schema query: [{0}]", new Object[] {
                                                pattern == null ? "<NULL>" : pattern
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        schemas != null ? schemas.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return schemas;
            }
            catch (Exception ex) {
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  schema query: [{0}]", new Object[] {
                                                pattern == null ? "<NULL>" : pattern
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                throw;
            }
        }

        /// <summary>
        /// Unlike its neighbours, this method takes its result from ReadTables rather than Clone()
        /// and applies no catalog, schema or case rewriting of its own. The types filter is passed
        /// straight through.
        /// </summary>
        public override TableInfo[] GetViews(String catalog, String schema, String table, String[] types)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing table schema query: [{0}]", new Object[] {
                                        table == null ? "<NULL>" : table
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                // Errors from ReadTables are caught, logged at level 1 and rethrown, the same way
                // inner-call failures are handled elsewhere.
                TableInfo[] tables = ReadTables(catalog, schema, table, types);
                long end = ArrayCopier.E();
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  table schema query: Table: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        tables != null ? tables.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return tables;
            }
            catch (Exception ex) {
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  table schema query: Table: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                throw;
            }
        }

        /// <summary>
        /// Returns ColumnInfo2 entries with catalog and schema nulled or identifiers upper-cased
        /// according to the settings. It can also renumber ordinals so that each run of columns
        /// from the same table starts at 0. Entries are replaced in place in the array returned by
        /// the inner call.
        /// </summary>
        public override ColumnInfo2[] GetProcedures(String catalog, String schema, String table, String column)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing column schema query: [{0}]", new Object[] {
                                        table == null ? "<NULL>" : table
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                // A null result skips all the rewriting below and is logged as 0 results.
                ColumnInfo2[] columns = Clone().GetProcedures(catalog, schema, table, column);
                ChangeNotifier settings = r.GetSettingsCache();
                // Renumbering is on when the string array stored under option key 109 contains
                // "Columns", as found by Connection.IndexOfName. This read and cast run even when
                // the inner result is null. If the option holds something other than a String[],
                // the cast throws, and the failure is logged and rethrown.
                bool renumber = Connection.IndexOfName((String[])r.GetOption((OptionKey)109), "Columns") > - 1;
                // The loop is skipped when the inner result is null, or when no mapping is
                // configured and renumbering is off. Renumbering alone is enough to enter it.
                if (columns != null && !(! settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema && !renumber)) {
                    // position is the ordinal within the current run of same-table entries. It
                    // changes only when renumbering is on.
                    int position = 0;
                    // The array is known to be non-null once the loop is entered.
                    for (int i = 0; i < columns.Length; i++) {
                        ColumnInfo2 item = columns[i];
                        String catalogName = item.c();
                        String schemaName = item.k();
                        String tableName = item.Y();
                        String columnName = item.J();
                        int ordinal = item.S();
                        bool changed = false;
                        if (! settings.ReturnCatalog && catalogName != null) {
                            catalogName = null;
                            changed = true;
                        }

                        if (! settings.ReturnSchema && schemaName != null) {
                            schemaName = null;
                            changed = true;
                        }

                        if (settings.UpperCaseIdentifiers) {
                            catalogName = StringUtil2.Cy(catalogName);
                            schemaName = StringUtil2.Cy(schemaName);
                            tableName = StringUtil2.Cy(tableName);
                            columnName = StringUtil2.Cy(columnName);
                            changed = true;
                        }

                        if (renumber) {
                            // The first entry has no predecessor, so position stays 0 for it. For
                            // later entries, columns[i - 1] may already have been replaced by this
                            // loop, so it holds the rewritten entry rather than the inner result's
                            // original.
                            if (i > 0) {
                                ColumnInfo2 previous = columns[i - 1];
                                // The run restarts at 0 unless table, schema and catalog all match
                                // the previous entry according to StringUtil2.uQ. Only adjacent
                                // entries are compared, so a table whose columns reappear after
                                // another table's starts again at 0.
                                if (!(StringUtil2.uQ(tableName, previous.Y()) && (StringUtil2.uQ(schemaName, previous.k()) && StringUtil2.uQ(catalogName, previous.c())))) position = 0;

                            }

                            // Example: inner ordinals 1, 2, 3 for table T followed by 1, 2 for
                            // table U become 0, 1, 2 and 0, 1. Every entry is marked changed
                            // because each ordinal differs from position. Entries already numbered
                            // from 0 stay unchanged unless another rule applies.
                            if (ordinal != position) {
                                ordinal = position;
                                changed = true;
                            }

                            // position advances after each entry whether or not its ordinal was
                            // rewritten, so the next entry of the same table gets the next number.
                            position++;
                        }

                        // The rebuild passes tableName twice and columnName twice and copies every
                        // other field from the original entry, so only the names and the ordinal
                        // can differ.
                        if (changed)
                            columns[i] = ColumnInfo2.A(item, ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, item.m(), item.X(), item.l(), item.H(), item.U(), item.R(), item.G(), item.O(), item.Z(), item.Si(), item.SS(), item.Sc(), item.Sk(), item.SY());

                    }

                }

                long end = ArrayCopier.E();
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  column schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        columns != null ? columns.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return columns;
            }
            catch (Exception ex) {
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  column schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                throw;
            }
        }

        /// <summary>
        /// Returns ProcedureInfo entries with the catalog and schema fields nulled, or the three
        /// name fields upper-cased, according to the settings. The inner array is rewritten in
        /// place.
        /// </summary>
        public override ProcedureInfo[] GetIndexes(String catalog, String schema, String table)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing procedure schema query: [{0}]", new Object[] {
                                        table == null ? "<NULL>" : table
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                // catalog, schema and table go to the inner call as given; only table appears in
                // the log text.
                ProcedureInfo[] items = Clone().GetIndexes(catalog, schema, table);
                if (items != null) {
                    ChangeNotifier settings = r.GetSettingsCache();
                    // Uses the same test as GetTables: rewriting runs only when upper-casing is on
                    // or when catalog or schema output is off.
                    if (!(!settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema)) {
                        for (int i = 0; i < items.Length; i++) {
                            ProcedureInfo item = items[i];
                            String catalogName = item.R();
                            String schemaName = item.p();
                            String name = item.W();
                            bool changed = false;
                            if (! settings.ReturnCatalog && catalogName != null) {
                                catalogName = null;
                                changed = true;
                            }

                            if (! settings.ReturnSchema && schemaName != null) {
                                schemaName = null;
                                changed = true;
                            }

                            if (settings.UpperCaseIdentifiers) {
                                catalogName = StringUtil2.Cy(catalogName);
                                schemaName = StringUtil2.Cy(schemaName);
                                name = StringUtil2.Cy(name);
                                changed = true;
                            }

                            // Unchanged entries keep their original object. Changed ones are
                            // rebuilt with ProcedureInfo.t, which carries U, J and k over from the
                            // original.
                            if (changed)
                                items[i] = ProcedureInfo.t(item, catalogName, schemaName, name, item.U(), item.J(), item.k());

                        }

                    }

                }

                long end = ArrayCopier.E();
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        items != null ? items.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return items;
            }
            catch (Exception ex) {
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                throw;
            }
        }

        /// <summary>
        /// Returns ProcedureParameterInfo entries rewritten in place. Besides the catalog, schema
        /// and case rules, it can change the type value read from W().
        /// </summary>
        public override ProcedureParameterInfo[] GetColumns(String catalog, String schema, String table)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing procedure parameters schema query: [{0}]", new Object[] {
                                        table == null ? "<NULL>" : table
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                ProcedureParameterInfo[] parameters = Clone().GetColumns(catalog, schema, table);
                if (parameters != null) {
                    ChangeNotifier settings = r.GetSettingsCache();
                    // MapResultColumnsAsOutParameters alone is enough to enter the loop, even when
                    // no name rewriting is configured.
                    if (!(!settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema && !settings.MapResultColumnsAsOutParameters)) {
                        for (int i = 0; i < parameters.Length; i++) {
                            ProcedureParameterInfo parameter = parameters[i];
                            String catalogName = parameter.c();
                            String schemaName = parameter.l();
                            String procedureName = parameter.N();
                            String parameterName = parameter.X();
                            int columnType = parameter.W();
                            bool changed = false;
                            if (! settings.ReturnCatalog && catalogName != null) {
                                catalogName = null;
                                changed = true;
                            }

                            if (! settings.ReturnSchema && schemaName != null) {
                                schemaName = null;
                                changed = true;
                            }

                            // With MapResultColumnsAsOutParameters on, a type value of exactly 3
                            // becomes 4 and any other value is kept. The entry is marked changed
                            // only when this swap happens or another rule applies.
                            if (settings.MapResultColumnsAsOutParameters && columnType == 3) {
                                columnType = 4;
                                changed = true;
                            }

                            if (settings.UpperCaseIdentifiers) {
                                catalogName = StringUtil2.Cy(catalogName);
                                schemaName = StringUtil2.Cy(schemaName);
                                procedureName = StringUtil2.Cy(procedureName);
                                parameterName = StringUtil2.Cy(parameterName);
                                changed = true;
                            }

                            // The rebuilt entry takes the possibly remapped columnType in place of
                            // W(). The values from t and k lead the argument list unchanged.
                            if (changed)
                                parameters[i] = ProcedureParameterInfo.Q(parameter, parameter.t(), parameter.k(), catalogName, schemaName, procedureName, parameterName, columnType, parameter.E(), parameter.m(), parameter.ut(), parameter.uk(), parameter.uc(), parameter.ul(), parameter.uN(), parameter.uD());

                        }

                    }

                }

                long end = ArrayCopier.E();
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure parameters schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        parameters != null ? parameters.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return parameters;
            }
            catch (Exception ex) {
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure parameters schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                throw;
            }
        }

        /// <summary>
        /// Applies the same rewriting as GetIndexes to the inner GetKeys result, but rebuilds
        /// entries through ProcedureInfo.a, which also carries F over from the original. Its log
        /// messages use the same text as GetIndexes.
        /// </summary>
        public override ProcedureInfo[] GetKeys(String catalog, String schema, String table)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing procedure schema query: [{0}]", new Object[] {
                                        table == null ? "<NULL>" : table
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                ProcedureInfo[] items = Clone().GetKeys(catalog, schema, table);
                if (items != null) {
                    ChangeNotifier settings = r.GetSettingsCache();
                    if (!(!settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema)) {
                        for (int i = 0; i < items.Length; i++) {
                            ProcedureInfo item = items[i];
                            String catalogName = item.R();
                            String schemaName = item.p();
                            String name = item.W();
                            bool changed = false;
                            if (! settings.ReturnCatalog && catalogName != null) {
                                catalogName = null;
                                changed = true;
                            }

                            if (! settings.ReturnSchema && schemaName != null) {
                                schemaName = null;
                                changed = true;
                            }

                            if (settings.UpperCaseIdentifiers) {
                                catalogName = StringUtil2.Cy(catalogName);
                                schemaName = StringUtil2.Cy(schemaName);
                                name = StringUtil2.Cy(name);
                                changed = true;
                            }

                            // Only the catalog, schema and name values can differ from the
                            // original; F, U, J and k are copied as they are.
                            if (changed)
                                items[i] = ProcedureInfo.a(item, catalogName, schemaName, name, item.F(), item.U(), item.J(), item.k());

                        }

                    }

                }

                long end = ArrayCopier.E();
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        items != null ? items.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return items;
            }
            catch (Exception ex) {
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                throw;
            }
        }

        /// <summary>
        /// Applies the same catalog, schema and case rules as GetColumns, without the type
        /// remapping. Entries are rebuilt through ProcedureParameterInfo.x, with W() passed through
        /// unchanged and D() included.
        /// </summary>
        public override ProcedureParameterInfo[] GetParameters(String catalog, String schema, String table)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing procedure parameters schema query: [{0}]", new Object[] {
                                        table == null ? "<NULL>" : table
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                ProcedureParameterInfo[] parameters = Clone().GetParameters(catalog, schema, table);
                if (parameters != null) {
                    ChangeNotifier settings = r.GetSettingsCache();
                    if (!(!settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema)) {
                        for (int i = 0; i < parameters.Length; i++) {
                            ProcedureParameterInfo parameter = parameters[i];
                            String catalogName = parameter.c();
                            String schemaName = parameter.l();
                            String procedureName = parameter.N();
                            String parameterName = parameter.X();
                            bool changed = false;
                            if (! settings.ReturnCatalog && catalogName != null) {
                                catalogName = null;
                                changed = true;
                            }

                            if (! settings.ReturnSchema && schemaName != null) {
                                schemaName = null;
                                changed = true;
                            }

                            if (settings.UpperCaseIdentifiers) {
                                catalogName = StringUtil2.Cy(catalogName);
                                schemaName = StringUtil2.Cy(schemaName);
                                procedureName = StringUtil2.Cy(procedureName);
                                parameterName = StringUtil2.Cy(parameterName);
                                changed = true;
                            }

                            // Only the four name values are replaced; all other fields, including
                            // those from D() and W(), come from the original entry.
                            if (changed)
                                parameters[i] = ProcedureParameterInfo.x(parameter, parameter.t(), parameter.k(), catalogName, schemaName, procedureName, parameter.D(), parameterName, parameter.W(), parameter.E(), parameter.m(), parameter.ut(), parameter.uk(), parameter.uc(), parameter.ul(), parameter.uN(), parameter.uD());

                        }

                    }

                }

                long end = ArrayCopier.E();
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure parameters schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        parameters != null ? parameters.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return parameters;
            }
            catch (Exception ex) {
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed procedure parameters schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
                throw;
            }
        }

        /// <summary>
        /// Rewrites ExtendedConnectionOptions entries in place. The alias follows ReturnCatalog and
        /// the host follows ReturnSchema, and upper-casing covers alias, host, path, fragment and
        /// scheme.
        /// </summary>
        public override ExtendedConnectionOptions[] GetForeignKeys(String catalog, String schema, String table)
        {
            r.LogMessage(2, LogCategory.MetaSchema, LogMessages.Format("Executing indexes schema query: [{0}]", new Object[] {
                                        table == null ? "<NULL>" : table
                                                    }), new Object[] {
                    });
            long start = ArrayCopier.E();
            try {
                ExtendedConnectionOptions[] keys = Clone().GetForeignKeys(catalog, schema, table);
                if (keys != null) {
                    ChangeNotifier settings = r.GetSettingsCache();
                    if (!(!settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema)) {
                        for (int i = 0; i < keys.Length; i++) {
                            ExtendedConnectionOptions key = keys[i];
                            String alias = key.GetAlias();
                            String host = key.GetHost();
                            String path = key.GetPath();
                            String fragment = key.GetFragment();
                            String scheme = key.GetScheme();
                            bool changed = false;
                            // Only alias and host can be nulled. Path, fragment and scheme are
                            // never nulled here, only upper-cased.
                            if (! settings.ReturnCatalog && alias != null) {
                                alias = null;
                                changed = true;
                            }

                            if (! settings.ReturnSchema && host != null) {
                                host = null;
                                changed = true;
                            }

                            // Upper-casing marks every entry as changed, so all entries are
                            // rebuilt when it is on, and any field that is already null is passed
                            // to Cy as null.
                            if (settings.UpperCaseIdentifiers) {
                                alias = StringUtil2.Cy(alias);
                                host = StringUtil2.Cy(host);
                                path = StringUtil2.Cy(path);
                                fragment = StringUtil2.Cy(fragment);
                                scheme = StringUtil2.Cy(scheme);
                                changed = true;
                            }

                            // IsSecure, IsCompressed, GetRetries, GetEncoding and GetPoolSize are
                            // copied from the original entry unchanged.
                            if (changed)
                                keys[i] = ExtendedConnectionOptions.CloneWith(key, alias, host, path, scheme, fragment, key.IsSecure(), key.IsCompressed(), key.GetRetries(), key.GetEncoding(), key.GetPoolSize());

                        }

                    }

                }

                long end = ArrayCopier.E();
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  indexes schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Success: {0} results ({1} ms)", new Object[] {
                                        keys != null ? keys.Length : 0
                                        , end - start
                                                    }))})
                , new Object[] {
                    });
                return keys;
            }
            catch (Exception ex) {
				// An exception that ExceptionConverter.IsProtocolError accepts is logged at level
				// 2 as a warning rather than at level 1 as an error. This changes only the log
				// entry.
				if(ExceptionConverter.IsProtocolError(ex)) {
                    r.LogMessage(2, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                (LogMessages.Format("Executed  indexes schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Warning: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
				}else{
                r.LogMessage(1, LogCategory.MetaSchema, StringUtil2.gB(("{0}{1}{2}"), new String[] {
                    (LogMessages.Format("Executed  indexes schema query: [{0}]", new Object[] {
                                                table == null ? "<NULL>" : table
                                            }))
                , " "
                , (LogMessages.Format("Error: {0}", new Object[] {
                                        StringUtil2.xq(ex)
                                                    }))})
                , new Object[] {
                    });
				}
                // Both branches reach this rethrow, so a protocol error still propagates to the
                // caller like any other failure.
                throw;
            }
        }

        /// <summary>
        /// Forwards to innerLayer only when it implements IResolver, and otherwise returns null. A
        /// null innerLayer fails the is test, so it also yields null rather than throwing.
        /// </summary>
        public IItemCollection ResolveFirst(String name)
        {
            if (innerLayer is IResolver) return ((IResolver)innerLayer).ResolveFirst(name);
            else return null;
        }

        /// <summary>
        /// Follows the same forwarding rule as ResolveFirst, applied to ResolveSecond.
        /// </summary>
        public IItemCollection ResolveSecond(String name)
        {
            if (innerLayer is IResolver) return ((IResolver)innerLayer).ResolveSecond(name);
            else return null;
        }

        /// <summary>
        /// When innerLayer is not an IResolver the call does nothing, so the caller gets no signal
        /// that nothing was disposed.
        /// </summary>
        public void ResolveDispose(String name)
        {
            if (innerLayer is IResolver) ((IResolver)innerLayer).ResolveDispose(name);

        }

        /// <summary>
        /// Passes the call straight through with no logging, timing, exception handling or
        /// rewriting, so the result is exactly what the inner call returns.
        /// </summary>
        public override ConnectionOptions2[] GetRestrictions(String catalog, String schema, String table, int kind)
        {
            ConnectionOptions2[] restrictions = Clone().GetRestrictions(catalog, schema, table, kind);
            return restrictions;
        }

        }
    }
}
