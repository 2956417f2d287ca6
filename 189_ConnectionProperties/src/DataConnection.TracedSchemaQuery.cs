/*
 * Wraps schema-metadata reads for a DataConnection and rewrites the names they return. Procedure,
 * procedure-parameter and index reads go to an inner reader, are timed with Clock.a() and are
 * reported to the owner's YM method. Their names are then rewritten from the connection settings:
 * catalog and schema are cleared and names pass through StringUtil2.MX. CollectTables merges
 * database rows with tables and views named in the Tables and Views settings. HandlerChain
 * forwards selection calls to a list of writers in order. ConnectionLifecycle builds one layered
 * reader chain per flags value and keeps them in a map that is locked while chains are created or
 * closed.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties
{
    internal partial class DataConnection : BaseConnection, ConnectionHandle, IIndexWriter
    {
        internal sealed partial class TracedSchemaQuery : DelegatingConnection, IItemLookup
        {
            /// <summary>
            /// Reads procedure rows from the reader returned by Clone() and adjusts their names to
            /// the connection settings. It returns the same array. A message goes to owner.YM at
            /// level 2 before the read and at level 1 after it, carrying either the row count and
            /// elapsed time or the exception text. A null inner result is returned as null and
            /// reported as 0 results. Exceptions are reported and then rethrown unchanged.
            /// </summary>
            public override ProcedureInfo[] GetTokensFirst(string catalog, string schema, string procedure)
            {
                // A null procedure argument appears as the literal text <NULL> only in the
                // message; the argument itself is passed on to the inner read as given.
                this.owner.YM(2, LogCategory.Dv, Formatter.D("Executing procedure schema query: [{0}]", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure
                }), new object[0]);
                // Read before the try. The reported elapsed value is the second Clock.a() reading
                // minus this one, so it covers the inner read and the rewriting loop; the message
                // text labels it ms.
                long startTime = Clock.a();
                ProcedureInfo[] results;
                try
                {
                    // The inner read receives the caller's catalog, schema and procedure filters
                    // exactly as given; the settings below change only what comes back, not what
                    // is asked for.
                    results = this.Clone().GetTokensFirst(catalog, schema, procedure);
                    if (results != null)
                    {
                        DataConnection.ConnectionSettings settings = this.owner.GetSettings();
                        // With UpperCaseIdentifiers off and ReturnCatalog and ReturnSchema both
                        // on, no row can change, so the loop is skipped and rows come back
                        // untouched.
                        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
                        {
                            int i = 0;
                            int count = results.Length;
                            while (i < count)
                            {
                                ProcedureInfo info = results[i];
                                string catalogName = info.N();
                                string schemaName = info.Q();
                                string procedureName = info.m();
                                bool changed = false;
                                // A catalog that is already null does not set changed, so clearing
                                // an absent value never forces a rebuild.
                                bool apply = !settings.ReturnCatalog && catalogName != null;
                                if (apply)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                apply = !settings.ReturnSchema && schemaName != null;
                                if (apply)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                // MX is applied to all three names whenever the setting is on,
                                // including names just cleared to null. changed is set whatever MX
                                // returns, so every row is rebuilt in this mode.
                                apply = settings.UpperCaseIdentifiers;
                                if (apply)
                                {
                                    catalogName = StringUtil2.MX(catalogName);
                                    schemaName = StringUtil2.MX(schemaName);
                                    procedureName = StringUtil2.MX(procedureName);
                                    changed = true;
                                }
                                // Worked case: ReturnCatalog off, ReturnSchema on,
                                // UpperCaseIdentifiers off. A row (sales, dbo, GetOrders) becomes
                                // (null, dbo, GetOrders) and is rebuilt. A row whose catalog is
                                // already null leaves changed false and keeps its original object.
                                apply = changed;
                                if (apply)
                                {
                                    // The replacement is built from the original row, the new
                                    // names, and F(), r() and e() copied across. It is written
                                    // into the inner reader's array in place, so the caller
                                    // receives that same array instance with some elements
                                    // swapped.
                                    results[i] = ProcedureInfo.s(info, catalogName, schemaName, procedureName, info.F(), info.r(), info.e());
                                }
                                i++;
                            }
                        }
                    }
                    // The completion message is three parts joined by StringUtil2.oY through the
                    // {0}{1}{2} pattern: the formatted query text, a single space, then the
                    // outcome text.
                    long endTime = Clock.a();
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string resultMessage = "Success: {0} results ({1} ms)";
                    // A null result is reported as 0 results; the elapsed value is endTime minus
                    // startTime from the two Clock.a() readings.
                    args = new object[]
                    {
                        (results == null) ? 0 : results.Length,
                        endTime - startTime
                    };
                    parts[lastPart] = Formatter.D(resultMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                }
                catch (Exception ex)
                {
                    // The failure message repeats the query text and appends the text from
                    // StringUtil2.IY(ex) at level 1; no result is produced on this path.
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string errorMessage = "Error: {0}";
                    args = new object[]
                    {
                        StringUtil2.IY(ex)
                    };
                    parts[lastPart] = Formatter.D(errorMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                    // A bare throw rethrows the caught exception with its original stack trace, so
                    // the reporting here does not change what the caller catches.
                    throw;
                }
                return results;
            }

            /// <summary>
            /// Same timing, reporting and renaming flow as GetTokensFirst, applied to procedure
            /// parameter rows. The parameter name is rewritten too, and a direction value is
            /// remapped when MapResultColumnsAsOutParameters is on.
            /// </summary>
            public override ProcedureParameterInfo[] GetTokensLast(string catalog, string schema, string procedure)
            {
                this.owner.YM(2, LogCategory.Dv, Formatter.D("Executing procedure parameters schema query: [{0}]", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure
                }), new object[0]);
                long startTime = Clock.a();
                ProcedureParameterInfo[] results;
                try
                {
                    results = this.Clone().GetTokensLast(catalog, schema, procedure);
                    if (results != null)
                    {
                        DataConnection.ConnectionSettings settings = this.owner.GetSettings();
                        // MapResultColumnsAsOutParameters is part of this gate because the loop
                        // can change direction even when every name setting is at its pass-through
                        // value; without it the remapping would never run in that case.
                        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema || settings.MapResultColumnsAsOutParameters)
                        {
                            int i = 0;
                            while (i < results.Length)
                            {
                                ProcedureParameterInfo parameter = results[i];
                                string catalogName = parameter.k();
                                string schemaName = parameter.w();
                                string procedureName = parameter.N();
                                string parameterName = parameter.r();
                                // The direction is carried as a plain int from i() and goes back
                                // into the rebuild unchanged unless the step below alters it.
                                int direction = parameter.i();
                                bool changed = false;
                                bool apply = !settings.ReturnCatalog && catalogName != null;
                                if (apply)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                apply = !settings.ReturnSchema && schemaName != null;
                                if (apply)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                // Only rows whose direction equals 6 are rewritten, to 4, and only
                                // with the setting on; other directions pass through. A row with
                                // direction 6 and no other edit is still rebuilt because changed
                                // is set.
                                apply = settings.MapResultColumnsAsOutParameters && direction == 6;
                                if (apply)
                                {
                                    direction = 4;
                                    changed = true;
                                }
                                apply = settings.UpperCaseIdentifiers;
                                if (apply)
                                {
                                    catalogName = StringUtil2.MX(catalogName);
                                    schemaName = StringUtil2.MX(schemaName);
                                    procedureName = StringUtil2.MX(procedureName);
                                    parameterName = StringUtil2.MX(parameterName);
                                    changed = true;
                                }
                                apply = changed;
                                if (apply)
                                {
                                    // J receives the original row, its j() and H() values, the
                                    // four possibly rewritten names, the possibly remapped
                                    // direction, then the remaining fields copied unchanged. Keep
                                    // argument positions aligned with J when editing.
                                    results[i] = ProcedureParameterInfo.J(parameter, parameter.j(), parameter.H(), catalogName, schemaName, procedureName, parameterName, direction, parameter.a(), parameter.e(), parameter.S(), parameter.l(), parameter.z(), parameter.Hj(), parameter.HH(), parameter.Hk());
                                }
                                i++;
                            }
                        }
                    }
                    long endTime = Clock.a();
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure parameters schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string resultMessage = "Success: {0} results ({1} ms)";
                    args = new object[]
                    {
                        (results == null) ? 0 : results.Length,
                        endTime - startTime
                    };
                    parts[lastPart] = Formatter.D(resultMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                }
                catch (Exception ex)
                {
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure parameters schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string errorMessage = "Error: {0}";
                    args = new object[]
                    {
                        StringUtil2.IY(ex)
                    };
                    parts[lastPart] = Formatter.D(errorMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                    throw;
                }
                return results;
            }

            /// <summary>
            /// Mirrors GetTokensFirst step for step but reads through the inner GetTokensAlt. The
            /// only difference is the rebuild, which goes through ProcedureInfo.T.
            /// </summary>
            public override ProcedureInfo[] GetTokensAlt(string catalog, string schema, string procedure)
            {
                this.owner.YM(2, LogCategory.Dv, Formatter.D("Executing procedure schema query: [{0}]", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure
                }), new object[0]);
                long startTime = Clock.a();
                ProcedureInfo[] results;
                try
                {
                    results = this.Clone().GetTokensAlt(catalog, schema, procedure);
                    if (results != null)
                    {
                        DataConnection.ConnectionSettings settings = this.owner.GetSettings();
                        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
                        {
                            int i = 0;
                            int count = results.Length;
                            while (i < count)
                            {
                                ProcedureInfo info = results[i];
                                string catalogName = info.N();
                                string schemaName = info.Q();
                                string procedureName = info.m();
                                bool changed = false;
                                bool apply = !settings.ReturnCatalog && catalogName != null;
                                if (apply)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                apply = !settings.ReturnSchema && schemaName != null;
                                if (apply)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                apply = settings.UpperCaseIdentifiers;
                                if (apply)
                                {
                                    catalogName = StringUtil2.MX(catalogName);
                                    schemaName = StringUtil2.MX(schemaName);
                                    procedureName = StringUtil2.MX(procedureName);
                                    changed = true;
                                }
                                apply = changed;
                                if (apply)
                                {
                                    // T also takes info.D(), placed between the procedure name and
                                    // F(), which the s factory in GetTokensFirst is not given.
                                    results[i] = ProcedureInfo.T(info, catalogName, schemaName, procedureName, info.D(), info.F(), info.r(), info.e());
                                }
                                i++;
                            }
                        }
                    }
                    long endTime = Clock.a();
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string resultMessage = "Success: {0} results ({1} ms)";
                    args = new object[]
                    {
                        (results == null) ? 0 : results.Length,
                        endTime - startTime
                    };
                    parts[lastPart] = Formatter.D(resultMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                }
                catch (Exception ex)
                {
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string errorMessage = "Error: {0}";
                    args = new object[]
                    {
                        StringUtil2.IY(ex)
                    };
                    parts[lastPart] = Formatter.D(errorMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                    throw;
                }
                return results;
            }

            /// <summary>
            /// Parameter counterpart of GetTokensAlt: it reads through the inner GetTokensAltLast
            /// and rewrites catalog, schema, procedure and parameter names under the same settings.
            /// Neither its gate nor its loop looks at MapResultColumnsAsOutParameters, so the
            /// direction stays as i() returned it.
            /// </summary>
            public override ProcedureParameterInfo[] GetTokensAltLast(string catalog, string schema, string procedure)
            {
                this.owner.YM(2, LogCategory.Dv, Formatter.D("Executing procedure parameters schema query: [{0}]", new object[]
                {
                    (procedure == null) ? "<NULL>" : procedure
                }), new object[0]);
                long startTime = Clock.a();
                ProcedureParameterInfo[] results;
                try
                {
                    results = this.Clone().GetTokensAltLast(catalog, schema, procedure);
                    if (results != null)
                    {
                        DataConnection.ConnectionSettings settings = this.owner.GetSettings();
                        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
                        {
                            int i = 0;
                            while (i < results.Length)
                            {
                                ProcedureParameterInfo parameter = results[i];
                                string catalogName = parameter.k();
                                string schemaName = parameter.w();
                                string procedureName = parameter.N();
                                string parameterName = parameter.r();
                                bool changed = false;
                                bool apply = !settings.ReturnCatalog && catalogName != null;
                                if (apply)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                apply = !settings.ReturnSchema && schemaName != null;
                                if (apply)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                apply = settings.UpperCaseIdentifiers;
                                if (apply)
                                {
                                    catalogName = StringUtil2.MX(catalogName);
                                    schemaName = StringUtil2.MX(schemaName);
                                    procedureName = StringUtil2.MX(procedureName);
                                    parameterName = StringUtil2.MX(parameterName);
                                    changed = true;
                                }
                                apply = changed;
                                if (apply)
                                {
                                    // N takes parameter.G() between the procedure name and the
                                    // parameter name, a field J in GetTokensLast is not given; the
                                    // direction is passed straight from parameter.i().
                                    results[i] = ProcedureParameterInfo.N(parameter, parameter.j(), parameter.H(), catalogName, schemaName, procedureName, parameter.G(), parameterName, parameter.i(), parameter.a(), parameter.e(), parameter.S(), parameter.l(), parameter.z(), parameter.Hj(), parameter.HH(), parameter.Hk());
                                }
                                i++;
                            }
                        }
                    }
                    long endTime = Clock.a();
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure parameters schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string resultMessage = "Success: {0} results ({1} ms)";
                    args = new object[]
                    {
                        (results == null) ? 0 : results.Length,
                        endTime - startTime
                    };
                    parts[lastPart] = Formatter.D(resultMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                }
                catch (Exception ex)
                {
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed procedure parameters schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (procedure == null) ? "<NULL>" : procedure
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string errorMessage = "Error: {0}";
                    args = new object[]
                    {
                        StringUtil2.IY(ex)
                    };
                    parts[lastPart] = Formatter.D(errorMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                    throw;
                }
                return results;
            }

            /// <summary>
            /// Index counterpart of the procedure reads; its messages are keyed by table name. Five
            /// names per row can be rewritten: catalog, schema, table, index and column. A cLt
            /// exception is reported at level 2 with Warning wording, other exceptions at level 1
            /// with Error wording, and both are rethrown.
            /// </summary>
            public override IndexInfo2[] GetTokensQuad(string catalog, string schema, string table)
            {
                this.owner.YM(2, LogCategory.Dv, Formatter.D("Executing indexes schema query: [{0}]", new object[]
                {
                    (table == null) ? "<NULL>" : table
                }), new object[0]);
                long startTime = Clock.a();
                IndexInfo2[] results;
                try
                {
                    results = this.Clone().GetTokensQuad(catalog, schema, table);
                    if (results != null)
                    {
                        DataConnection.ConnectionSettings settings = this.owner.GetSettings();
                        if (settings.UpperCaseIdentifiers || !settings.ReturnCatalog || !settings.ReturnSchema)
                        {
                            int i = 0;
                            while (i < results.Length)
                            {
                                IndexInfo2 index = results[i];
                                string catalogName = index.a();
                                string schemaName = index.r();
                                string tableName = index.p();
                                string indexName = index.B();
                                string columnName = index.V();
                                bool changed = false;
                                bool apply = !settings.ReturnCatalog && catalogName != null;
                                if (apply)
                                {
                                    catalogName = null;
                                    changed = true;
                                }
                                apply = !settings.ReturnSchema && schemaName != null;
                                if (apply)
                                {
                                    schemaName = null;
                                    changed = true;
                                }
                                apply = settings.UpperCaseIdentifiers;
                                if (apply)
                                {
                                    catalogName = StringUtil2.MX(catalogName);
                                    schemaName = StringUtil2.MX(schemaName);
                                    tableName = StringUtil2.MX(tableName);
                                    indexName = StringUtil2.MX(indexName);
                                    columnName = StringUtil2.MX(columnName);
                                    changed = true;
                                }
                                apply = changed;
                                if (apply)
                                {
                                    // Arguments run catalog, schema, table, column, index, then
                                    // five copied fields. columnName comes before indexName here
                                    // although indexName was read first, from B(), and columnName
                                    // second, from V().
                                    results[i] = IndexInfo2.H(index, catalogName, schemaName, tableName, columnName, indexName, index.o(), index.S(), index.C(), index.Q(), index.F());
                                }
                                i++;
                            }
                        }
                    }
                    long endTime = Clock.a();
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed  indexes schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (table == null) ? "<NULL>" : table
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string resultMessage = "Success: {0} results ({1} ms)";
                    args = new object[]
                    {
                        (results == null) ? 0 : results.Length,
                        endTime - startTime
                    };
                    parts[lastPart] = Formatter.D(resultMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                }
                catch (cLt ex)
                {
                    // This catch must stay ahead of the Exception catch: C# rejects a clause that
                    // follows one already handling its base type. Without that order this level 2
                    // warning branch could not exist.
                    DataConnection connection = this.owner;
                    int level = 2;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed  indexes schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (table == null) ? "<NULL>" : table
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string warningMessage = "Warning: {0}";
                    args = new object[]
                    {
                        StringUtil2.IY(ex)
                    };
                    parts[lastPart] = Formatter.D(warningMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                    throw;
                }
                catch (Exception ex)
                {
                    // Every other exception is reported at level 1 with the Error wording and
                    // rethrown with its original stack trace.
                    DataConnection connection = this.owner;
                    int level = 1;
                    LogCategory category = LogCategory.Dv;
                    string format = "{0}{1}{2}";
                    string[] parts = new string[3];
                    int firstPart = 0;
                    string queryMessage = "Executed  indexes schema query: [{0}]";
                    object[] args = new object[]
                    {
                        (table == null) ? "<NULL>" : table
                    };
                    parts[firstPart] = Formatter.D(queryMessage, args);
                    parts[1] = " ";
                    int lastPart = 2;
                    string errorMessage = "Error: {0}";
                    args = new object[]
                    {
                        StringUtil2.IY(ex)
                    };
                    parts[lastPart] = Formatter.D(errorMessage, args);
                    connection.YM(level, category, StringUtil2.oY(format, parts), new object[0]);
                    throw;
                }
                return results;
            }

            /// <summary>
            /// Forwards the lookup when innerHandler implements IItemLookup; otherwise it returns
            /// null without raising, so null means either not found or lookup not supported.
            /// </summary>
            public QueryResult FindItem(string name)
            {
                QueryResult result;
                if (this.innerHandler is IItemLookup)
                {
                    result = ((IItemLookup)this.innerHandler).FindItem(name);
                }
                else
                {
                    result = null;
                }
                return result;
            }

            /// <summary>
            /// Same forwarding rule as FindItem; a non-IItemLookup inner handler yields null.
            /// </summary>
            public QueryResult FindItemByName(string name)
            {
                QueryResult result;
                if (this.innerHandler is IItemLookup)
                {
                    result = ((IItemLookup)this.innerHandler).FindItemByName(name);
                }
                else
                {
                    result = null;
                }
                return result;
            }

            /// <summary>
            /// Forwarded only when innerHandler implements IItemLookup; otherwise the call silently
            /// does nothing.
            /// </summary>
            public void RemoveItem(string name)
            {
                bool isLookup = this.innerHandler is IItemLookup;
                if (isLookup)
                {
                    ((IItemLookup)this.innerHandler).RemoveItem(name);
                }
            }

            /// <summary>
            /// Foreign-key rows come back exactly as the inner reader produced them. No messages,
            /// no timing, and none of the catalog, schema or uppercase settings, unlike the
            /// procedure and index reads.
            /// </summary>
            public override ForeignKeyInfo[] GetTokensIndexed(string catalog, string schema, string table, int kind)
            {
                ForeignKeyInfo[] result = this.Clone().GetTokensIndexed(catalog, schema, table, kind);
                return result;
            }

            /// <summary>
            /// Builds the table list for a request from database rows and the tables and views
            /// named in the Tables and Views settings, then rewrites names and types from the
            /// settings. When ReturnViewsAsTables calls for it, views come from a recursive call
            /// and are appended. The returned array comes from result.a().
            /// </summary>
            private TableInfo[] CollectTables(string catalog, string schema, string table, string[] types)
            {
                // ConnectionInfo is loaded before any of its settings are read; this repeats on
                // every call, including the recursive one below.
                this.owner.ConnectionInfo.Load(this.owner);
                DataConnection.ConnectionSettings settings = this.owner.ConnectionInfo;
                // A null typeSet means no type filter, so both configured lists are used;
                // otherwise a list is used only when the set has the key TABLE or VIEW.
                IDictionary<string, string> typeSet = StringUtil2.MT(types);
                string tableList = null;
                string viewList = null;
                bool condition = typeSet == null;
                if (condition)
                {
                    tableList = settings.Tables;
                    viewList = settings.Views;
                }
                else
                {
                    condition = typeSet.ContainsKey("TABLE");
                    bool found = condition;
                    if (found)
                    {
                        tableList = settings.Tables;
                    }
                    condition = typeSet.ContainsKey("VIEW");
                    found = condition;
                    if (found)
                    {
                        viewList = settings.Views;
                    }
                }
                MetadataTables result = new MetadataTables();
                ITokenReader reader = this.Clone();
                // When StringUtil2.Ak is true for both lists, no configured merging runs and the
                // else branch reads with the caller's own types. Otherwise each list is handled on
                // its own below.
                condition = StringUtil2.Ak(tableList) && StringUtil2.Ak(viewList);
                if (!condition)
                {
                    condition = StringUtil2.Ak(tableList);
                    if (!condition)
                    {
                        // This database read replaces the caller's types with the dialect's fI()
                        // value but keeps the caller's catalog, schema and table filters.
                        MetadataTables tables = new MetadataTables(reader.GetTokensMatching(catalog, schema, table, this.owner.GetDialect().fI()));
                        MetadataTables configuredTables = new MetadataTables();
                        // True only when the list holds a * entry. configuredTables receives one
                        // row for each other entry that passes the catalog and schema filters.
                        bool includeAllTables = this.AddConfiguredTables(tableList, configuredTables, true, catalog, schema);
                        condition = includeAllTables;
                        if (condition)
                        {
                            // With *, the whole fetched set goes to result.X first, so the loop
                            // below must not pass those rows again.
                            result.X(tables);
                        }
                        RowEnumerator<TableInfo> tableEnumerator = configuredTables.e().e();
                        try
                        {
                            while (tableEnumerator.MoveNext())
                            {
                                TableInfo configuredTable = tableEnumerator.Current;
                                // Each configured row is matched against the fetched set by
                                // catalog, schema and name; -1 means no match.
                                int tableIndex = tables.m(configuredTable.y(), configuredTable.r(), configuredTable.j());
                                condition = tableIndex > -1;
                                if (condition)
                                {
                                    // Worked case: Tables is A,Missing, the fetch holds A and B,
                                    // and tables.m finds A. includeAll is false, so the fetched A
                                    // row goes to result.t, B is never passed, and Missing goes in
                                    // as its configured row. With *,Missing, A and B go through
                                    // result.X, A is skipped here, and Missing is still added.
                                    condition = !includeAllTables;
                                    if (condition)
                                    {
                                        result.t(tables.i(tableIndex));
                                    }
                                }
                                else
                                {
                                    // A configured name with no fetched match is still passed on.
                                    // It is the row built by AddConfiguredTables, with null or
                                    // false in its other fields.
                                    result.t(configuredTable);
                                }
                            }
                        }
                        finally
                        {
                            // Disposed in finally so the enumerator is released even if tables.m
                            // or result.t throws partway through.
                            condition = tableEnumerator != null;
                            if (condition)
                            {
                                ((IDisposable)tableEnumerator).Dispose();
                            }
                        }
                    }
                    condition = StringUtil2.Ak(viewList);
                    if (!condition)
                    {
                        // Views follow the same merge as tables: they are read with the dialect's
                        // fL() type list and matched against configuredViews. The * rule and the
                        // fallback to the configured row are identical.
                        MetadataTables views = new MetadataTables(reader.GetTokensMatching(catalog, schema, table, this.owner.GetDialect().fL()));
                        MetadataTables configuredViews = new MetadataTables();
                        bool includeAllViews = this.AddConfiguredTables(viewList, configuredViews, false, catalog, schema);
                        condition = includeAllViews;
                        if (condition)
                        {
                            result.X(views);
                        }
                        RowEnumerator<TableInfo> viewEnumerator = configuredViews.e().e();
                        try
                        {
                            while (viewEnumerator.MoveNext())
                            {
                                TableInfo configuredView = viewEnumerator.Current;
                                int viewIndex = views.m(configuredView.y(), configuredView.r(), configuredView.j());
                                condition = viewIndex > -1;
                                if (condition)
                                {
                                    condition = !includeAllViews;
                                    if (condition)
                                    {
                                        result.t(views.i(viewIndex));
                                    }
                                }
                                else
                                {
                                    result.t(configuredView);
                                }
                            }
                        }
                        finally
                        {
                            condition = viewEnumerator != null;
                            if (condition)
                            {
                                ((IDisposable)viewEnumerator).Dispose();
                            }
                        }
                    }
                }
                else
                {
                    // Neither list applies, so the caller's types reach the inner read unchanged
                    // and its rows go to result.S.
                    result.S(reader.GetTokensMatching(catalog, schema, table, types));
                }
                // The rewrite loop is skipped only when all four settings are at pass-through
                // values: no uppercasing, catalog and schema returned, views not relabelled.
                condition = (!settings.UpperCaseIdentifiers && settings.ReturnCatalog && settings.ReturnSchema && !settings.ReturnViewsAsTables);
                if (!condition)
                {
                    int i = 0;
                    // The count is taken once and rows are replaced by position through result.V.
                    // Rows appended later by the recursive call are not visited here; that call
                    // runs its own loop on them.
                    int count = result.w();
                    while (i < count)
                    {
                        TableInfo current = result.i(i);
                        string catalogName = current.y();
                        string schemaName = current.r();
                        string tableName = current.j();
                        string tableType = current.k();
                        bool changed = false;
                        condition = (!settings.ReturnCatalog && catalogName != null);
                        if (condition)
                        {
                            catalogName = null;
                            changed = true;
                        }
                        condition = (!settings.ReturnSchema && schemaName != null);
                        if (condition)
                        {
                            schemaName = null;
                            changed = true;
                        }
                        condition = settings.UpperCaseIdentifiers;
                        if (condition)
                        {
                            catalogName = StringUtil2.MX(catalogName);
                            schemaName = StringUtil2.MX(schemaName);
                            tableName = StringUtil2.MX(tableName);
                            changed = true;
                        }
                        // With ReturnViewsAsTables on, a row for which StringUtil2.gF(fL(),
                        // tableType) is true gets the type TABLE. The row is then rebuilt, keeping
                        // its e(), V() and X() values.
                        condition = (settings.ReturnViewsAsTables && StringUtil2.gF(this.owner.GetDialect().fL(), tableType));
                        if (condition)
                        {
                            tableType = "TABLE";
                            changed = true;
                        }
                        condition = changed;
                        if (condition)
                        {
                            TableInfo updated = TableInfo.e(current, catalogName, schemaName, tableName, tableType, current.e(), current.V(), current.X());
                            result.V(i, updated);
                        }
                        i++;
                    }
                }
                // With ReturnViewsAsTables, views are fetched by a recursive call that passes fL()
                // as the type list, and the rows are appended. This happens when there is no type
                // filter or the filter names TABLE, and the first read did not already return
                // views. The recursive call builds its type set from
                // fL(), so it recurses again whenever that set contains "TABLE".
                bool addViewsAsTables = false;
                condition = settings.ReturnViewsAsTables;
                if (condition)
                {
                    condition = typeSet != null;
                    if (condition)
                    {
                        addViewsAsTables = typeSet.ContainsKey("TABLE");
                    }
                    else
                    {
                        addViewsAsTables = true;
                    }
                    // && binds tighter than ||, so viewsRead is true when a views list was used,
                    // or when no list was used and the pass-through read had no type filter or
                    // asked for VIEW. Example: types null and Ak true for both lists gives
                    // viewsRead true, so no recursive call is made.
                    bool viewsRead = !StringUtil2.Ak(viewList) || StringUtil2.Ak(tableList) && (typeSet == null || typeSet.ContainsKey("VIEW"));
                    addViewsAsTables = addViewsAsTables && !viewsRead;
                }
                condition = addViewsAsTables;
                if (condition)
                {
                    // The recursive call reloads ConnectionInfo and applies the same settings to
                    // its own rows before they reach result.S here.
                    result.S(this.CollectTables(catalog, schema, table, this.owner.GetDialect().fL()));
                }
                return result.a();
            }

            /// <summary>
            /// Turns a configured list into rows added to target and returns true when the list
            /// holds a * entry. The list is split into entries by StringUtil2.g with a comma
            /// argument. Entries whose catalog or schema conflicts with the effective filters are
            /// dropped; a missing catalog or schema is filled from those filters. isTable picks
            /// TABLE or VIEW as the row type.
            /// </summary>
            private bool AddConfiguredTables(string list, MetadataTables target, bool isTable, string catalog, string schema)
            {
                // When StringUtil2.Ak is true for the list, target is left untouched and false is
                // returned, so the caller adds nothing and skips the * merge.
                bool condition = StringUtil2.Ak(list);
                bool result;
                if (condition)
                {
                    result = false;
                }
                else
                {
                    // All three options default to false when unset. They decide whether the
                    // caller's catalog and schema replace the connection defaults and how a
                    // qualified entry is interpreted.
                    bool shiftQualifier = this.owner.GetBoolOptionOrDefault(ConfigOption.ShiftQualifiedNames, false);
                    bool useRequestedCatalog = this.owner.GetBoolOptionOrDefault(ConfigOption.UseRequestedCatalog, false);
                    bool useRequestedSchema = this.owner.GetBoolOptionOrDefault(ConfigOption.UseRequestedSchema, false);
                    string defaultCatalogName = this.owner.qZ();
                    string defaultSchemaName = this.owner.MO();
                    // The requested catalog is used only when UseRequestedCatalog is on and Ak is
                    // false for it; otherwise owner.qZ() supplies it. The schema follows the same
                    // rule, using owner.MO().
                    string catalogFilter = (useRequestedCatalog && !StringUtil2.Ak(catalog)) ? catalog : defaultCatalogName;
                    string schemaFilter = (useRequestedSchema && !StringUtil2.Ak(schema)) ? schema : defaultSchemaName;
                    bool includeAll = false;
                    string[] entries = StringUtil2.g(list, true, ',', true, true);
                    for (int i = 0; i < entries.Length; i++)
                    {
                        string entry = entries[i];
                        // Compared with Equals, so only an entry equal to * sets includeAll. The
                        // loop continues, and the other entries are still added.
                        condition = entry.Equals("*");
                        if (condition)
                        {
                            includeAll = true;
                        }
                        else
                        {
                            // Each other entry is parsed by Ucw.k over a Tokenizer; N(), Q() and
                            // m() of the result supply entryCatalog, entrySchema and the name.
                            Tokenizer tokenizer = new Tokenizer(entry);
                            FilterBuilder name = Ucw.k(tokenizer);
                            string entryCatalog = name.N();
                            string entrySchema = name.Q();
                            // ShiftQualifiedNames reinterprets the parsed parts. Worked case with
                            // entryCatalog null and entrySchema sales: with UseRequestedCatalog
                            // on, sales becomes the catalog and the schema is cleared. With only
                            // UseRequestedSchema on, the catalog is cleared and sales stays the
                            // schema. UseRequestedCatalog wins when both are on.
                            condition = (shiftQualifier && useRequestedCatalog);
                            if (condition)
                            {
                                entryCatalog = entrySchema;
                                entrySchema = null;
                            }
                            else
                            {
                                condition = (shiftQualifier && useRequestedSchema);
                                if (condition)
                                {
                                    entryCatalog = null;
                                }
                            }
                            // An entry is dropped when a non-null part differs, by StringUtil2.gM,
                            // from a filter for which Ak is false. A null part, or a filter for
                            // which Ak is true, never causes a drop. Example: with catalogFilter
                            // main, an entry with a null catalog part is kept and gets main below.
                            condition = ((entryCatalog != null && !StringUtil2.Ak(catalogFilter) && !StringUtil2.gM(entryCatalog, catalogFilter)) || (entrySchema != null && !StringUtil2.Ak(schemaFilter) && !StringUtil2.gM(entrySchema, schemaFilter)));
                            if (!condition)
                            {
                                entryCatalog = ((entryCatalog == null) ? catalogFilter : entryCatalog);
                                entrySchema = ((entrySchema == null) ? schemaFilter : entrySchema);
                                // Only the name goes through MX here, under
                                // ConnectionInfo.UpperCaseIdentifiers. The catalog and schema are
                                // handled by the rewrite loop in CollectTables, which that setting
                                // also turns on.
                                string item = this.owner.ConnectionInfo.UpperCaseIdentifiers ? StringUtil2.MX(name.m()) : name.m();
                                // The row carries the resolved catalog, schema and name, plus
                                // TABLE or VIEW from isTable, with null or false in every
                                // remaining field.
                                target.t(new TableInfo(entryCatalog, entrySchema, item, isTable ? "TABLE" : "VIEW", null, null, false, null));
                            }
                        }
                    }
                    result = includeAll;
                }
                return result;
            }
        }

        /// <summary>
        /// Forwards each ISelectionWriter call to the writers in the list's enumeration order, so
        /// one object stands in for several. A null list turns every method into a no-op. An
        /// exception from a writer ends the pass, leaving later writers uncalled, and propagates
        /// after the enumerator is disposed.
        /// </summary>
        internal sealed class HandlerChain : ISelectionWriter
        {
            /// <summary>
            /// The list reference is stored as given, not copied, and may be null.
            /// </summary>
            public HandlerChain(ElementList<ISelectionWriter> writers)
            {
                this.writers = writers;
            }

            /// <summary>
            /// Each writer receives the same TableInfo instance in turn; the enumerator from
            /// writers.e() is disposed in finally even if a writer throws.
            /// </summary>
            public void SelectItem(TableInfo table)
            {
                bool hasWriters = this.writers != null;
                if (hasWriters)
                {
                    RowEnumerator<ISelectionWriter> enumerator = this.writers.e();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ISelectionWriter writer = enumerator.Current;
                            writer.SelectItem(table);
                        }
                    }
                    finally
                    {
                        bool hasEnumerator = enumerator != null;
                        if (hasEnumerator)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            /// <summary>
            /// The same name and columns array are passed to every writer, so a writer that
            /// modifies the array changes what later writers receive.
            /// </summary>
            public void SelectItems(FilterBuilder name, ColumnInfo[] columns)
            {
                bool hasWriters = this.writers != null;
                if (hasWriters)
                {
                    RowEnumerator<ISelectionWriter> enumerator = this.writers.e();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ISelectionWriter writer = enumerator.Current;
                            writer.SelectItems(name, columns);
                        }
                    }
                    finally
                    {
                        bool hasEnumerator = enumerator != null;
                        if (hasEnumerator)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            /// <summary>
            /// There is no rollback: if a writer throws midway, the writers before it have already
            /// been cleared.
            /// </summary>
            public void ClearSelection()
            {
                bool hasWriters = this.writers != null;
                if (hasWriters)
                {
                    RowEnumerator<ISelectionWriter> enumerator = this.writers.e();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ISelectionWriter writer = enumerator.Current;
                            writer.ClearSelection();
                        }
                    }
                    finally
                    {
                        bool hasEnumerator = enumerator != null;
                        if (hasEnumerator)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            public void ApplySelection()
            {
                bool hasWriters = this.writers != null;
                if (hasWriters)
                {
                    RowEnumerator<ISelectionWriter> enumerator = this.writers.e();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ISelectionWriter writer = enumerator.Current;
                            writer.ApplySelection();
                        }
                    }
                    finally
                    {
                        bool hasEnumerator = enumerator != null;
                        if (hasEnumerator)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            public void SelectAll(FilterBuilder name)
            {
                bool hasWriters = this.writers != null;
                if (hasWriters)
                {
                    RowEnumerator<ISelectionWriter> enumerator = this.writers.e();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            ISelectionWriter writer = enumerator.Current;
                            writer.SelectAll(name);
                        }
                    }
                    finally
                    {
                        bool hasEnumerator = enumerator != null;
                        if (hasEnumerator)
                        {
                            ((IDisposable)enumerator).Dispose();
                        }
                    }
                }
            }

            private readonly ElementList<ISelectionWriter> writers;
        }

        internal sealed partial class ConnectionLifecycle
        {
            /// <summary>
            /// connection must be assigned first because both flag computations read options from
            /// it. Both flag sets are computed once and kept readonly, so later option changes do
            /// not alter them.
            /// </summary>
            public ConnectionLifecycle(DataConnection connection)
            {
                this.connection = connection;
                this.BaseFlags = this.ComputeBaseFlags();
                this.CachedFlags = this.ComputeCachedFlags();
            }

            /// <summary>
            /// Returns the chain for a flags value, building it on first request and reusing it
            /// afterwards. The first readers.t check runs without the lock. Only on null is the
            /// lock taken and the check repeated, so only a thread that still sees null inside the
            /// lock calls CreateReader.
            /// </summary>
            public ITokenReader GetReader(long flags)
            {
                ITokenReader reader = this.readers.t(flags);
                bool missing = reader == null;
                if (missing)
                {
                    bool lockTaken = false;
                    ConnectionProperties2<long, ITokenReader> lockTarget = null;
                    try
                    {
                        // The readers map is the lock object, shared with CloseAll. lockTaken
                        // records whether Enter acquired it, so the finally exits only a lock
                        // actually held.
                        System.Threading.Monitor.Enter(lockTarget = this.readers, ref lockTaken);
                        reader = this.readers.t(flags);
                        missing = (reader == null);
                        if (missing)
                        {
                            // CreateReader runs under the lock, so other callers that miss the
                            // cache wait for it. If it throws, readers.w is not reached and the
                            // exception propagates once the lock is released.
                            reader = this.CreateReader(flags);
                            this.readers.w(flags, reader);
                        }
                    }
                    finally
                    {
                        missing = !lockTaken;
                        if (!missing)
                        {
                            System.Threading.Monitor.Exit(lockTarget);
                        }
                    }
                }
                return reader;
            }

            /// <summary>
            /// Walks the keys from readers.k() under the lock GetReader uses. It calls CloseWriter
            /// on each reader implementing IWriterCloser and passes each key to readers.F; other
            /// readers are not closed. A throwing CloseWriter ends the loop, and the exception
            /// propagates after the lock is released.
            /// </summary>
            public void CloseAll()
            {
                ConnectionProperties2<long, ITokenReader> lockTarget = null;
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(lockTarget = this.readers, ref lockTaken);
                    IBoxedSource keys = this.readers.k();
                    bool isCloser;
                    while (keys.HasValue())
                    {
                        long key = (long)keys.GetBoxed();
                        ITokenReader reader = this.readers.t(key);
                        isCloser = (reader is IWriterCloser);
                        if (isCloser)
                        {
                            ((IWriterCloser)reader).CloseWriter();
                        }
                        this.readers.F(key);
                    }
                }
                finally
                {
                    bool notTaken = !lockTaken;
                    if (!notTaken)
                    {
                        System.Threading.Monitor.Exit(lockTarget);
                    }
                }
            }

            /// <summary>
            /// Builds a chain bottom-up from connection.Mq(), adding one wrapper per flag bit in
            /// the order FlagTwo, FlagFour, FlagEight, FlagSixteen. Each wrapper takes the previous
            /// reader, so TracedSchemaQuery sits nearest the base and DocumentSource is outermost
            /// when present. Reordering these blocks changes which layer sees calls first.
            /// </summary>
            private ITokenReader CreateReader(long flags)
            {
                ITokenReader reader = this.connection.Mq();
                bool enabled = (flags & DataConnection.ConnectionLifecycle.FlagTwo) > 0L;
                if (enabled)
                {
                    reader = new DataConnection.TracedSchemaQuery(reader, this.connection);
                }
                enabled = ((flags & DataConnection.ConnectionLifecycle.FlagFour) > 0L);
                if (enabled)
                {
                    reader = new IHandlerWrapper(this.connection, reader);
                    try
                    {
                        // The IHandlerWrapper layer makes one ReadToken call as soon as it is
                        // built, so a failure surfaces here, and GetReader caches no chain for
                        // these flags.
                        reader.ReadToken();
                    }
                    catch (Exception ex)
                    {
                        // The text from StringUtil2.IY goes to connection.YM at level 1. A plain
                        // Exception with that text is thrown, with the original as InnerException,
                        // so callers see Exception rather than the original type.
                        string message = StringUtil2.IY(ex);
                        this.connection.YM(1, LogCategory.Dv, message, new object[0]);
                        throw new Exception(message, ex);
                    }
                }
                enabled = ((flags & DataConnection.ConnectionLifecycle.FlagEight) > 0L);
                if (enabled)
                {
                    // ctj receives a fresh opener from CreatePathOpener; it is null when
                    // PathOpenerType is unset.
                    reader = new ctj(this.connection, reader, this.CreatePathOpener());
                }
                enabled = ((flags & DataConnection.ConnectionLifecycle.FlagSixteen) > 0L);
                if (enabled)
                {
                    reader = new DocumentSource(this.connection, reader);
                    // UserDefinedViewsStore is read twice through connection.p, and a
                    // UserDefinedViewsSource is attached only when it is non-null. The loader for
                    // GetUserViewsFile() is attached whenever this layer is built.
                    enabled = (this.connection.p("UserDefinedViewsStore") != null);
                    if (enabled)
                    {
                        object store = this.connection.p("UserDefinedViewsStore");
                        ((DocumentSource)reader).D(new UserDefinedViewsSource(this.connection, store));
                    }
                    ((DocumentSource)reader).D(ViewDefinitionLoader.G(this.connection, this.connection.GetUserViewsFile()));
                }
                return reader;
            }

            /// <summary>
            /// FlagTwo is always set, FlagEight when PathOpenerType holds a type, and FlagSixteen
            /// when Ak is false for the user views file. FlagFour is never set here, so
            /// GetReader(BaseFlags) never adds the IHandlerWrapper layer.
            /// </summary>
            private long ComputeBaseFlags()
            {
                long flags = DataConnection.ConnectionLifecycle.FlagTwo;
                // The option must hold a Type or null; any other object makes this cast throw
                // InvalidCastException, here and in the two other places that read it.
                Type type = (Type)this.connection.GetOption(ConfigOption.PathOpenerType);
                bool enabled = type != null;
                if (enabled)
                {
                    flags |= DataConnection.ConnectionLifecycle.FlagEight;
                }
                enabled = !StringUtil2.Ak(this.connection.GetUserViewsFile());
                if (enabled)
                {
                    flags |= DataConnection.ConnectionLifecycle.FlagSixteen;
                }
                return flags;
            }

            /// <summary>
            /// Same bits as ComputeBaseFlags, plus FlagFour. It is set when DatabaseFlags.l() is
            /// false or ForceMetadataCache is on, and HasAnyFeature also reports a feature in
            /// IHandlerWrapper.w(connection).
            /// </summary>
            private long ComputeCachedFlags()
            {
                long flags = DataConnection.ConnectionLifecycle.FlagTwo;
                // Example: with l() true and ForceMetadataCache false, the features are never read
                // and FlagFour stays clear. With ForceMetadataCache true, the feature check alone
                // decides.
                bool enabled = !this.connection.DatabaseFlags.l() || this.connection.JZ("ForceMetadataCache", false);
                if (enabled)
                {
                    FeatureFlags features = IHandlerWrapper.w(this.connection);
                    enabled = DataConnection.HasAnyFeature(features);
                    if (enabled)
                    {
                        flags |= DataConnection.ConnectionLifecycle.FlagFour;
                    }
                }
                Type type = (Type)this.connection.GetOption(ConfigOption.PathOpenerType);
                enabled = (type != null);
                if (enabled)
                {
                    flags |= DataConnection.ConnectionLifecycle.FlagEight;
                }
                enabled = !StringUtil2.Ak(this.connection.GetUserViewsFile());
                if (enabled)
                {
                    flags |= DataConnection.ConnectionLifecycle.FlagSixteen;
                }
                return flags;
            }

            /// <summary>
            /// Returns null when PathOpenerType is unset. Otherwise it creates an instance of that
            /// type and passes it the connection through Lx before returning it.
            /// </summary>
            private IPathOpener CreatePathOpener()
            {
                Type type = (Type)this.connection.GetOption(ConfigOption.PathOpenerType);
                // Activator.CreateInstance needs a parameterless constructor on the type and
                // throws without one; the cast requires the type to implement IPathOpener.
                IPathOpener opener = (type == null) ? null : ((IPathOpener)Activator.CreateInstance(type));
                bool created = type != null;
                if (created)
                {
                    opener.Lx(this.connection);
                }
                return opener;
            }

            public readonly long BaseFlags;

            public readonly long CachedFlags;

            private DataConnection connection;

            /// <summary>
            /// Holds one chain per flags value and also serves as the lock for GetReader and
            /// CloseAll; replacing it would let those two methods lock different objects.
            /// </summary>
            private ConnectionProperties2<long, ITokenReader> readers = new ConnectionProperties2<long, ITokenReader>();
        }
    }
}
