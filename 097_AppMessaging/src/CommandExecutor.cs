/*
 * Runs a parsed command against a data connection and wraps the outcome in a result object.
 * ExecuteReader checks the connection, resolves the target table name into shared per-call state,
 * and then dispatches. CREATE TABLE and DROP TABLE each send one request to "sys_tables.rsd".
 * Procedure calls go through ExecuteSP. Everything else goes through Execute, which picks plain
 * rows, schema-carrying rows or a non-query count. ExecuteSP turns the command's columns, WHERE
 * tree and bound parameters into a QueryParameters constraint set, then runs a schema file or a
 * registered operation. Several helpers change the parsed command in place, so later readers of
 * that command see the rewritten form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.Common;

namespace App.Messaging
{
    internal class CommandExecutor
    {
        /// <summary>
        /// Parsed command read by every execution path; SetExecutionMode sets it back to null, so
        /// SetCommand must be called after any mode change.
        /// </summary>
        private CommandDefinition command;
        /// <summary>
        /// Target of every request; CheckConnection throws when this is still null or not open at
        /// the start of ExecuteReader.
        /// </summary>
        private DataConnection connection = null;
        private int prepared = 60;
        /// <summary>
        /// Execution mode, 1 by default. Mode 1 lets GetTable use the source table and changes how
        /// the schema file is resolved. Mode 4 makes ExecuteSP use the procedure name, skip
        /// statement-type mapping and prefer "sys_call.rsd".
        /// </summary>
        private int nScrollOption = 1;
        /// <summary>
        /// Table name resolved by GetTable at the start of each ExecuteReader call and then read by
        /// ExecuteSP, Execute and the last-result bookkeeping, so it is per-call state shared
        /// across those methods.
        /// </summary>
        private string sTable = null;
        private int rowRecordsetType = 1;
        public CommandExecutor() {
        }

        public void SetCommand(CommandDefinition command)
        {
            this.command = command;
        }
        public int GetExecutionMode()
        {
            return nScrollOption;
        }
        /// <summary>
        /// Changing the mode also drops the current command, because GetTable and ExecuteSP read
        /// the same command differently per mode; ExecuteReader with no command set fails on the
        /// first command access.
        /// </summary>
        public void SetExecutionMode(int executionMode)
        {
            nScrollOption = executionMode;
            command = null;
        }
        public void SetConnection(DataConnection connection)
        {
            this.connection = connection;
        }
        /// <summary>
        /// eOption is a bit set whose 8 bit hides all but the first row, and nAffectedRows is a
        /// one-element array used as an out value. CREATE and DROP return a NonQueryResult with no
        /// count. A procedure call returns a ProcedureResult and reports -1. Anything else is
        /// handed to Execute, which fills the count itself.
        /// </summary>
        public ConnectionOwner ExecuteReader(int eOption, ResultList<QueryParam> cpArray, int[] nAffectedRows)
        {
            CheckConnection();

            // Stamped before the read-only check and dispatch, so the recorded start covers the
            // whole call.
            connection.queryStartTicks = TimeProvider.GetTicks();

            // Outside passthrough mode, a read-only source accepts only commands with a SELECT
            // part, so an UPDATE or INSERT is rejected here before any request is sent.
            if (connection.GetBoolProperty("readonly", false) && !connection.IsQueryPassthrough() && command.GetSelect() == null)
            {
                throw ConnectionErrors.Create("ExecuteException", "The read-only datasource supports only SELECT queries.");
            }

            // Resolved before dispatch because ExecuteSP and Execute both read sTable instead of
            // asking the command again.
            sTable = GetTable();
            // Reset first so the CREATE and DROP early returns leave 0 in the caller's slot.
            nAffectedRows[0] = 0;
            bool bHideSchemaRow = false;
            // Example: eOption 10 (binary 1010) has the 8 bit set and hides extra rows; eOption 2
            // does not.
            if ((eOption & 8) != 0)
            {
                bHideSchemaRow = true;
            }

            if (command.GetCreateTable() != null)
            {
                DoCreateTable();
                return new NonQueryResult();
            } else if (command.GetDropTable() != null)
            {
                DoDropTable();
                return new NonQueryResult();
            }
            else if (command.IsProcedureCall() && !GlobalConfig.DefaultSettings.GetBool("SPResultsIncludeSchema", false))
            {
                // Reached only while SPResultsIncludeSchema is off; with it on, procedure calls
                // fall through to Execute and its schema handling.
                ResultList<AttributeBag> resultRows = ExecuteSP(bHideSchemaRow, eOption, cpArray);
                // -1 marks that a procedure result carries no affected-row count.
                nAffectedRows[0] = -1;
                string sProcName = GetProcedureName();

                // The output column list comes from the procedure's parameter metadata, not from
                // the returned rows, so an empty row set still has columns.
                return new ProcedureResult(sProcName, GetOutputColumns(sProcName), resultRows, connection);
            } else {
                return Execute(bHideSchemaRow, eOption, cpArray, nAffectedRows);
            }
        }

        /// <summary>
        /// Requires the first info row of "sys_tables.rsd" to list "post" among its methods,
        /// case-insensitively. An existing table is accepted silently only with IF NOT EXISTS,
        /// otherwise it throws. A missing table is created by one request carrying the table name
        /// as its only constraint.
        /// </summary>
        private void DoCreateTable()
        {
            string path = "sys_tables.rsd";
            // Assumes the table-info query returns at least one row; GetAt(0) is read without a
            // size check.
            AttributeBag firstRow = connection.QueryTableInfo(path, true).GetAt(0);
            String methods = firstRow.GetAttr("info:methods");
            // Example: "GET,POST" lowercases to "get,post", which contains "post"; a null or "GET"
            // value throws.
            if (methods == null || !methods.ToLower().Contains("post"))
            {
                throw ConnectionErrors.Create("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");
            }

            CreateTableSpec create = command.GetCreateTable();
            ResultList<AttributeBag> existTableRow = connection.GetSchema(RequestType.Tables, create.TableName);
            // A non-empty schema lookup for the name is taken as proof that the table already
            // exists.
            if (existTableRow.Size() > 0)
            {
                if (!create.IfNotExists)
                {
                    throw ConnectionErrors.Create("ExecuteException", "The table [{0}] already exists.", (object)create.TableName);
                }
            } else {
                QueryParameters constraints = new QueryParameters();
                constraints.Set("table", create.TableName);
                // Operation code 1 is the same value ExecuteSP assigns to INSERT statements.
                connection.ExecuteRequest(path, constraints, 1, CommandKind.Standard);
            }
        }

        /// <summary>
        /// Mirrors DoCreateTable. The "delete" method must appear in the info row. A missing table
        /// is accepted only with IF EXISTS. An existing table is removed by one request using
        /// operation code 3, the value ExecuteSP assigns to DELETE.
        /// </summary>
        private void DoDropTable()
        {
            string path = "sys_tables.rsd";
            AttributeBag firstRow = connection.QueryTableInfo(path, true).GetAt(0);
            String methods = firstRow.GetAttr("info:methods");
            if (methods == null || !methods.ToLower().Contains("delete"))
            {
                throw ConnectionErrors.Create("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");
            }

            DropTableSpec drop = command.GetDropTable();
            ResultList<AttributeBag> existTableRow = connection.GetSchema(RequestType.Tables, drop.TableName);
            // An empty lookup means the table is absent; with IF EXISTS this ends quietly with no
            // request.
            if (existTableRow.Size() <= 0)
            {
                if (!drop.IfExists)
                {
                    throw ConnectionErrors.Create("ExecuteException", "The table [{0}] does not exist.", (object)drop.TableName);
                }
            }
            else
            {
                QueryParameters pConstraints = new QueryParameters();
                pConstraints.Set("table", drop.TableName);
                connection.ExecuteRequest(path, pConstraints, 3, CommandKind.Standard);
            }
        }

        /// <summary>
        /// Builds a constraint set and runs it against a resolved schema file or a registered
        /// operation. DML statements outside mode 4 take their constraints from SET/VALUES columns
        /// and the WHERE tree. Procedure calls and mode 4 take them from EXEC arguments or the
        /// bound parameters. Paging state is stored on the connection when the operation code is 0
        /// or 4, and bHideSchemaRow trims the result to its first row.
        /// </summary>
        private ResultList<AttributeBag> ExecuteSP(bool bHideSchemaRow, int eOption, ResultList<QueryParam> cpArray)
        {
            DataConnection pConn = this.connection;
            // Cleared first so that the paging state set further down reflects only this request.
            pConn.ClearPendingPage();

            CommandKind eOption2 = CommandKind.Standard;
            // Mode 4 targets the procedure name from the command; other modes target the table
            // resolved by GetTable.
            String sSP = nScrollOption == 4 ? GetProcedureName() : sTable;
            // Quoted names are unquoted before file resolution, so a quoted name and a bare name
            // resolve to the same schema file.
            if (Capabilities.IsQuoted(sSP))
            {
                sSP = Capabilities.Unquote(sSP);
            }

            // One-element array that ResolveSchemaFile fills as an out flag; when set, the DML
            // branch adds the table name as a "Table" constraint.
            bool[] bDBOperation = new bool[1];
            // The second argument is true only in mode 1 for commands that are not EXEC.
            string sSPFile = pConn.ResolveSchemaFile(sSP, nScrollOption == 1 && command.GetExec() == null, bDBOperation);

            ResultList<AttributeBag> rowset = null;

            QueryParameters pConstraints = new QueryParameters();
            // Stays 0 for procedure calls, mode 4 and any statement type not mapped below; 0 also
            // disables column-value constraints in CalculateSpecialSP.
            int nOperation = 0;
            if (nScrollOption != 4 && !command.IsProcedureCall())
            {
                // A command that parsed to an unknown statement type cannot be mapped to an
                // operation and is rejected before any request.
                if (command.GetStatementType() == CommandDefinition.StatementType.Unknown)
                {
                    throw ConnectionErrors.Create("ConnectionException", "Invalid statement for the command type specified.");
                }

                if (bDBOperation[0])
                {
                    pConstraints.Set("Table", sSP);
                }

                // Mapping: Update is 2, Insert and InsertSelect are 1, Delete is 3, Upsert is 4.
                // CalculateSpecialSP and the paging check below read these codes.
                if (command.GetStatementType() == CommandDefinition.StatementType.Update)
                {
                    nOperation = 2;
                }
                else if (command.GetStatementType() == CommandDefinition.StatementType.Insert || command.GetStatementType() == CommandDefinition.StatementType.InsertSelect)
                {
                    nOperation = 1;
                }
                else if (command.GetStatementType() == CommandDefinition.StatementType.Delete)
                {
                    nOperation = 3;
                }
                else if (command.GetStatementType() == CommandDefinition.StatementType.Upsert)
                {
                    nOperation = 4;
                }

                // Column and WHERE constraints are added only when the command has a source clause
                // to read them from.
                if (command.Source != null)
                {
                    CalculateSpecialSP(pConstraints, command.Source, cpArray, nOperation);
                }
            }
            else
            {
                // EXEC arguments replace the caller's parameter list. Each argument becomes a
                // QueryParam named without its leading "@". An argument whose value is a parameter
                // reference takes that parameter's bound value. Example: arguments a = 5 and b = a
                // reference bound to 7 give ("a", "5") and ("b", 7).
                if (command.GetExec() != null)
                {
                    ResultList<QueryParam> pCPArray = new ResultList<QueryParam>();

                    // Preprocess.
                    Enumerator<ColumnSpec> enu = command.GetExec().Columns.Iterate();
                    // The enumerator is disposed in finally, so a bind failure thrown inside the
                    // loop still releases it.
                    try
                    {
                        while (enu.MoveNext())
                        {
                            ColumnSpec param = enu.Current;
                            string pName = param.Name;
                            Object pValue = param.Value.Text;
                            
                            // Only one leading "@" is removed, so "@@x" becomes "@x".
                            if (pName.StartsWith("@"))
                                pName = StringHelper.Substring(pName, 1);

                            if (param.Value.IsParameter())
                            {
                                // "[" ... "]", binding parameter.
                                QueryParam pBoundParam = DataTypes.FindParameter(cpArray, param.Value.Text);
                                // A reference with no matching bound parameter stops execution
                                // instead of sending an empty value.
                                if (pBoundParam == null)
                                {
                                    throw ConnectionErrors.Create("CommandException", "Unable to bind the parameter: {0}.", param.Value.Text);
                                }

                                pValue = pBoundParam.Value;
                            }

                            pCPArray.Add(new QueryParam(pName, pValue));
                        }
                    }
                    finally
                    {
                        if (enu != null)
                        {
                            ((System.IDisposable)enu).Dispose();
                        }
                    }

                    // From here on, cpArray is the rebuilt list, so the rewrite loop and the
                    // constraint conversion see the EXEC arguments.
                    cpArray = pCPArray;
                }

                // The procedure's parameter metadata in declared order; the loop below uses it to
                // turn numeric names into real parameter names.
                ResultList<AttributeBag> spParamsOfDbs = pConn.GetStoredProcedures(sSP);

                // Rewrite parameters.
                foreach (QueryParam eachParam in cpArray)
                {
                    string sParamName = eachParam.Name;
                    if (sParamName == null || sParamName.Length <= 0)
                        continue;

                    if (sParamName.StartsWith("@"))
                        sParamName = StringHelper.Substring(sParamName, 1);

                    // A name starting with 1-9 is treated as a position. For example "@2" becomes
                    // "2" and is renamed to the info:name of the third metadata row. An index at
                    // or past the row count leaves the name as is. A name like "2x" fails
                    // int.Parse and the exception is swallowed. The rename changes the QueryParam
                    // objects themselves.
                    if (sParamName.Length > 0 && sParamName[0] >= '1' && sParamName[0] <= '9')
                    {
                        try
                        {
                            int nIndex = int.Parse(sParamName);
                            if (nIndex < spParamsOfDbs.Size())
                            {
                                eachParam.Name = spParamsOfDbs.GetAt(nIndex).GetAttr("info:name");
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }

                // Replaces the constraint set with one entry per named, non-null parameter,
                // formatted with the connection culture.
                pConstraints = CalculateSpecialSP(cpArray);
            }
            
            // In mode 4 a "sys_call.rsd" file in the data folder, or a resource of that name,
            // takes precedence over the file resolved earlier.
            if (nScrollOption == 4)
            {
                string file = "sys_call.rsd";
                if (FormatHelpers.FileExists(FormatHelpers.CombinePath(pConn.GetDataFolder(), file)) || pConn.GetSchemaProvider().HasResource(file))
                {
                    sSPFile = FormatHelpers.CombinePath(pConn.GetDataFolder(), file);
                }
            }

            if (!connection.IsPooled)
            {
                rowset = new ResultList<AttributeBag>();
                return rowset;
            }

            IOperation operation = null;
            // The resolved file path is the registry key; a registered entry creates an IOperation
            // that runs in place of the file request.
            if (GlobalConfig.ProviderRegistry != null && GlobalConfig.ProviderRegistry.ContainsKey(sSPFile))
            {
                operation = (IOperation)ProviderFactory.CreateInstance(GlobalConfig.ProviderRegistry.Get(sSPFile));
            }

            if (operation == null)
            {
                rowset = pConn.ExecuteRequest(sSPFile, pConstraints, nOperation, eOption2);
            } else {
                rowset = pConn.ExecuteCommand(operation, pConstraints, nOperation, eOption2);
            }
            // Only non-empty results for operation codes 0 and 4 store paging state, and the last
            // row is handed to SetNextPage with the same constraints and file so a later page can
            // continue from it.
            if (rowset.Size() > 0 && eOption2 != 0 && (nOperation == 0 || nOperation == 4))
            {
                AttributeBag finalOne = rowset.GetAt(rowset.Size() - 1);
                pConn.SetNextPage(finalOne, pConstraints, sSPFile, pConn.RequestContextInstance);
            }

            // Progress is logged with the full row count before any trimming below.
            pConn.LogPageProgress(eOption, rowset.Size());
            // With the hide flag a result of, say, 5 rows is cut down to its first row; a
            // single-row result is left alone.
            if (bHideSchemaRow && rowset.Size() > 1)
            {
                rowset = new ResultList<AttributeBag> {
                rowset.GetAt(0)
            };
            }

            return rowset;
        }

        /// <summary>
        /// Converts parameters into constraints in list order. An entry with a null name or a null
        /// value is skipped. Each value is formatted with the connection culture, so a parameter
        /// ("id", 5) becomes the constraint id set to the formatted text of 5.
        /// </summary>
        private QueryParameters CalculateSpecialSP(ResultList<QueryParam> cpArray)
        {
            QueryParameters pAddedConstraints = new QueryParameters();
            int nCount = 0;
            while (nCount < cpArray.Size())
            {
                QueryParam pCP = cpArray.GetAt(nCount);
                if (pCP.Name != null && pCP.Value != null)
                {
                    pAddedConstraints.Set(pCP.Name, FormatHelpers.FormatValue(pCP.Value, connection.GetCulture()));
                }

                ++nCount;
            }

            return pAddedConstraints;
        }

        /// <summary>
        /// Fills pConstraints for a DML source. Column metadata and key-column metadata are loaded
        /// for the main table and each joined table, keyed by lowercased name. SET/VALUES columns
        /// are then added as constraints. The WHERE tree is added last, and for update and delete
        /// it must cover every key column unless AllowUpdateWithoutKey is set. eCmdType carries the
        /// codes assigned in ExecuteSP.
        /// </summary>
        private void CalculateSpecialSP(QueryParameters pConstraints, ICommandSource pCmdOpConstraints, ResultList<QueryParam> cpArray, int eCmdType)
        {
            // INSERT, UPDATE or DELETE driven by a subquery adds no constraints at all.
            bool bIsDoInsert = pCmdOpConstraints is InsertSpec && ((InsertSpec)pCmdOpConstraints).GetSubquery() != null;
            bool bIsDoUpdate = pCmdOpConstraints is UpdateSpec && ((UpdateSpec)pCmdOpConstraints).GetSubquery() != null;
            bool bIsDoDelete = pCmdOpConstraints is DeleteSpec && ((DeleteSpec)pCmdOpConstraints).GetSubquery() != null;
            if (bIsDoInsert || bIsDoUpdate || bIsDoDelete)
            {
                return;
            }

            LookupMap<string, ResultList<AttributeBag>> pTable2ColArr = new LookupMap<string, ResultList<AttributeBag>>();
            LookupMap<string, ResultList<AttributeBag>> pTable2KeyColArr = new LookupMap<string, ResultList<AttributeBag>>();

            // With flexibleschema on, metadata lookup failures are swallowed, and the read-only
            // column check and key-count check below are skipped.
            bool bFlexible = GlobalConfig.DefaultSettings.IsTrue("flexibleschema");
            try
            {
                pTable2ColArr.Put(pCmdOpConstraints.TableName.ToLower(), connection.QueryColumns(pCmdOpConstraints.TableName, SchemaLoader.ColumnFilter.All, false, false));
                pTable2KeyColArr.Put(pCmdOpConstraints.TableName.ToLower(), connection.GetProcedureColumns(pCmdOpConstraints.TableName));

                if (pCmdOpConstraints.Joins.Size() > 0)
                {
                    foreach (JoinSpec pAppendInsertCol in pCmdOpConstraints.Joins)
                    {
                        pTable2ColArr.Put(pAppendInsertCol.TableName.ToLower(), connection.QueryColumns(pAppendInsertCol.TableName, SchemaLoader.ColumnFilter.All, false, false));
                        pTable2KeyColArr.Put(pAppendInsertCol.TableName.ToLower(), connection.GetProcedureColumns(pAppendInsertCol.TableName));
                    }
                }
            }
            catch (System.Exception except)
            {
                if (!bFlexible)
                {
                    throw except;
                }
            }

            // Code 0 (an unmapped statement) adds no column values, even when columns are present.
            if (pCmdOpConstraints.Columns != null && eCmdType != 0)
            {
                foreach (ColumnSpec updateCol in pCmdOpConstraints.Columns)
                {
                    // The read-only check applies to updates only and needs the main table's
                    // metadata loaded above.
                    if (eCmdType == 2 && !bFlexible)
                    {
                        CalculateColumn(updateCol, pTable2ColArr.Get(pCmdOpConstraints.TableName.ToLower()));
                    }

                    // Only plain columns with literal text are added. The final true lets a column
                    // that repeats collect all of its values into a list.
                    if (updateCol.Value.Text != null && updateCol.Kind == ColumnKind.Plain)
                    {
                        CalculateColumnConstraint(pConstraints, updateCol.Name, false, updateCol.Value, cpArray, pTable2ColArr, pTable2KeyColArr, true);
                    }
                }
            }

            ConfigSource connLocal = GlobalConfig.DefaultSettings;
            String sAllowUpdateWithoutKey = "AllowUpdateWithoutKey";
            bool bAllowUpdateWithoutKey = connLocal.IsTrue( sAllowUpdateWithoutKey);
            if (pCmdOpConstraints.Where != null)
            {
                if (eCmdType == 2 || eCmdType == 3)
                {
                    string sAllowPKInWhere = "AllowNonKeyColumnInWhereClause";
                    // Key-only mode is on when AllowNonKeyColumnInWhereClause is empty or not
                    // true. Example: an empty setting enables it, and CalculateCDB then drops
                    // WHERE comparisons on non-key columns.
                    bool eOption2 = connLocal.GetValue( sAllowPKInWhere).Equals("") || !connLocal.IsTrue( sAllowPKInWhere);

                    LookupMap<string, int> whereMatchArr = new LookupMap<string, int>();
                    // whereMatchArr collects the lowercased names of key columns compared in the
                    // WHERE tree, each once, for the count check below.
                    CalculateCDB(pConstraints, pCmdOpConstraints.Where, cpArray, pTable2ColArr, pTable2KeyColArr, eOption2, whereMatchArr);

                    if (!bFlexible)
                    {
                        ResultList<AttributeBag> columns = pTable2ColArr.Get(pCmdOpConstraints.TableName.ToLower());
                        int nKeyColCount = 0;
                        foreach (AttributeBag column in columns)
                        {
                            if (FormatHelpers.ParseBool(column.GetAttr("IsKey"), false))
                                ++nKeyColCount;
                        }

                        if (!bAllowUpdateWithoutKey)
                        {
                            // Example: a table with key columns id and region and WHERE id = 1
                            // yields one match against two keys and throws the 405 error; WHERE id
                            // = 1 AND region = 'x' passes.
                            if (whereMatchArr.Size() == 0 || whereMatchArr.Size() != nKeyColCount)
                            {
                                throw ErrorFactory.Create(405);
                            }
                        }
                    }
                }
                else
                {
                    // Insert and upsert WHERE clauses add every column comparison, with no key
                    // filtering and no match tracking.
                    CalculateColumn(pConstraints, pCmdOpConstraints.Where, cpArray, pTable2ColArr, pTable2KeyColArr);
                }
            } else {
                // An update or delete with no WHERE clause is refused unless AllowUpdateWithoutKey
                // is true.
                if (!bAllowUpdateWithoutKey && (eCmdType == 2 || eCmdType == 3))
                {
                    throw ErrorFactory.Create(405);
                }
            }
        }

        // The function is for updateonly.
        private void CalculateColumn(ColumnSpec spec, ResultList<AttributeBag> columns)
        {
            bool bAllowUpdatingReadonlyColumns = connection.GetBoolProperty("allowreadonlycolumnsinupdate", false);
            foreach (AttributeBag column in columns)
            {
                String sColumnName = column.GetAttr("ColumnName");
                String sReadOnly = column.GetAttr("ISREADONLY");
                bool bReadOnly = false;
                if (sReadOnly != null && sReadOnly.Length > 0)
                {
                    bReadOnly = ValueConverter.ToBoolean(sReadOnly);
                }

                if (FormatHelpers.EqualsIgnoreCase(spec.Name, sColumnName))
                {
                    if (bReadOnly && !bAllowUpdatingReadonlyColumns)
                    {
                        throw ConnectionErrors.Create("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", spec.Name);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// WHERE handling without key filtering and without match tracking, used outside update and
        /// delete.
        /// </summary>
        private void CalculateColumn(QueryParameters pConstraints, IColumnSource spec, ResultList<QueryParam> cpArray, LookupMap<string, ResultList<AttributeBag>> pTable2ColArr, LookupMap<string, ResultList<AttributeBag>> pTable2KeyColArr)
        {
            CalculateCDB(pConstraints, spec, cpArray, pTable2ColArr, pTable2KeyColArr, false, null);
        }

        /// <summary>
        /// Walks the WHERE tree depth-first. A ComparisonSpec is a leaf that may add one
        /// constraint; any other node is cast to LogicalSpec and both operands are visited, left
        /// first. With bCDB set, comparisons on non-key columns are dropped. whereMatchArr, when
        /// given, records the key columns that were seen.
        /// </summary>
        private void CalculateCDB(QueryParameters pConstraints, IColumnSource spec, ResultList<QueryParam> cpArray, LookupMap<string, ResultList<AttributeBag>> pTable2ColArr, 
            LookupMap<string, ResultList<AttributeBag>> pTable2KeyColArr, bool bCDB, LookupMap<string, int> whereMatchArr)
        {
            bool bFlexible = GlobalConfig.DefaultSettings.IsTrue("flexibleschema");
            if (spec is ComparisonSpec)
            {
                ComparisonSpec assignment = (ComparisonSpec)spec;
                // Only comparisons whose left side is a column reference with no function applied
                // produce constraints; all other comparisons are passed over.
                if (assignment.Left.Kind == ValueKind.Column && assignment.Function == null)
                {
                    // A bound parameter on the left is replaced by a literal: Number for numeric
                    // values, Boolean for bool, a quoted String otherwise, and KeyInfo.Null for
                    // null. Example: a left-hand parameter bound to 5 becomes a Number literal,
                    // fails the Column check below, and adds no constraint.
                    if (assignment.Left.IsParameter())
                    {
                        QueryParam parametric = FindParameter(cpArray, assignment.Left.Text);
                        if (parametric == null)
                        {
                            throw ConnectionErrors.Create("CommandException", "Unable to bind the parameter: {0}.", assignment.Left.Text);
                        }
                        if (parametric.Value == null)
                        {
                            // A parameter on the left is replaced by its value in place, which
                            // changes the parsed command for later use.
                            assignment.Left = KeyInfo.Null;
                        }
                        else if (DataTypes.IsNumeric(parametric.Value))
                        {
                            assignment.Left = new KeyInfo(string.Concat(parametric.Value), ValueKind.Number);
                        }
                        else if (parametric.Value is bool)
                        {
                            assignment.Left = new KeyInfo(string.Concat(parametric.Value), ValueKind.Boolean);
                        }
                        else
                            assignment.Left = new KeyInfo(string.Concat(parametric.Value), true, ValueKind.String);
                    }

                    // Key tracking runs only with a fixed schema and a match map, that is, for
                    // update and delete WHERE clauses.
                    if (!bFlexible && whereMatchArr != null)
                    {
                        ResultList<AttributeBag> pTableCols = pTable2ColArr.Get(command.Source.TableName.ToLower());

                        bool bIsKey = false;
                        foreach (AttributeBag pColOfTable in pTableCols)
                        {
                            String sColOfTable = Capabilities.GetColumnName(pColOfTable);
                            if (assignment.Left.Equals(sColOfTable))
                            {
                                bIsKey = Capabilities.IsKeyColumn(pColOfTable);
                                if (bIsKey)
                                {
                                    whereMatchArr.Put(sColOfTable.ToLower(), 1);
                                }
                                break;
                            }
                        }

                        // In key-only mode a comparison on a non-key column, or on a column
                        // missing from the metadata, stops here without a constraint.
                        if (bCDB && !bIsKey)
                        {
                            return;
                        }
                    }

                    if (assignment.Left.Kind == ValueKind.Column)
                    {
                        // Passes false for the set flag, so a column that repeats in the WHERE
                        // clause takes the single-value branch of AddConstraint.
                        CalculateColumnConstraint(pConstraints, assignment.Left.Text, assignment.Left.IsQuoted, assignment.Right, cpArray, pTable2ColArr, pTable2KeyColArr, false);
                    }
                }

                return;
            }

            // The logical operator is not examined; both operands contribute constraints in
            // left-then-right order.
            LogicalSpec andSetOp = (LogicalSpec)spec;
            CalculateCDB(pConstraints, andSetOp.Left, cpArray, pTable2ColArr, pTable2KeyColArr, bCDB, whereMatchArr);
            CalculateCDB(pConstraints, andSetOp.Right, cpArray, pTable2ColArr, pTable2KeyColArr, bCDB, whereMatchArr);
        }

        /// <summary>
        /// Validates the left column against table metadata, maps it to an internal name when
        /// configured, and adds the right-hand value. A bound parameter is formatted with the
        /// connection culture. A literal is normalized to the column type unless flexibleschema is
        /// on. A null literal or an unbound or null parameter adds nothing.
        /// </summary>
        private void CalculateColumnConstraint(QueryParameters pConstraints, string sColLeftName, bool bColLeftIsParam, KeyInfo colRights, ResultList<QueryParam> cpArray, LookupMap<string, ResultList<AttributeBag>> pTable2ColArr, 
            LookupMap<string, ResultList<AttributeBag>> pTable2KeyColArr, bool bSetOp)
        {
            // Defaults to the command's main table; a dotted column name can redirect the lookup
            // to a joined table below.
            string sTableName = command.Source.TableName.ToLower();

            bool bFlexible = GlobalConfig.DefaultSettings.IsTrue("flexibleschema");
            ResultList<AttributeBag> columns = null;
            ResultList<AttributeBag> columnKeys = null;
            if (!bFlexible)
            {
                columns = pTable2ColArr.Get(sTableName);
                columnKeys = pTable2KeyColArr.Get(sTableName);

                int nDotIndex = sColLeftName.IndexOf('.');
                if (nDotIndex > -1)
                {
                    // With the flag set and SupportHierarchyColumns on, only the part before the
                    // first dot is kept, lowercased: "Address.City" becomes "address", and the
                    // table stays the main one.
                    if (bColLeftIsParam && GlobalConfig.DefaultSettings.GetBool("SupportHierarchyColumns", false))
                    {
                        sColLeftName = sColLeftName.ToLower().Substring(0, nDotIndex);
                    }
                    else
                    {
                        // The prefix before the dot is taken as a table name or alias. Example:
                        // with alias "o" for Orders, "o.Price" looks up metadata under "orders". A
                        // prefix that matches no alias is used directly as the table name.
                        sTableName = sColLeftName.ToLower().Substring(0, nDotIndex);
                        KeyEnumerator tableAliasEnumerator = command.Source.TableAliases.Keys();
                        while (tableAliasEnumerator.HasMoreElements())
                        {
                            string sAlias = (string)tableAliasEnumerator.NextElement();
                            string refedTable = command.Source.TableAliases.Get(sAlias);
                            // This matches the alias against the prefix and takes the alias
                            // target, so metadata keyed by the table name is found.
                            if (StringHelper.EqualsIgnoreCase(sAlias, sTableName))
                            {
                                sTableName = refedTable.ToLower();
                                break;
                            }
                        }

                        columns = pTable2ColArr.Get(sTableName);
                        columnKeys = pTable2KeyColArr.Get(sTableName);
                    }
                }

                // The column is checked against the metadata of the table chosen above, which may
                // be a joined table.
                Capabilities.ValidateColumn(sColLeftName, columns, columnKeys, sTableName);
            }

            string sCombinedName = sColLeftName;
            // With UseInternalName, the "#" suffix is stripped before matching. Example: "Name#2"
            // matches a column named Name and is replaced by its InternalColumnName when that
            // value is non-empty.
            if (GlobalConfig.DefaultSettings.IsTrue("UseInternalName"))
            {
                ResultList<AttributeBag> t2Table = this.connection.GetColumnsByType( sTableName, SchemaLoader.ColumnFilter.Internal);
                string sColLeftWithoutTableName = StripSuffix(sColLeftName);
                foreach (AttributeBag eachCol in t2Table)
                {
                    if (FormatHelpers.EqualsIgnoreCase(sColLeftWithoutTableName, Capabilities.GetColumnName(eachCol)))
                    {
                        sCombinedName = eachCol.GetAttr("InternalColumnName");
                        if (sCombinedName == null || sCombinedName.Length <= 0)
                        {
                            sCombinedName = sColLeftName;
                        }

                        break;
                    }
                }
            }

            // Combine left operator(column) with right operator(constants).
            QueryParam p;
            // The presence check uses the unmapped left name while AddConstraint stores under the
            // mapped, suffix-stripped key.
            if (colRights.IsParameter())
            {
                p = FindParameter(cpArray, colRights.Text);
                if (p != null && p.Value != null && !pConstraints.ContainsKey(sColLeftName))
                {
                    AddConstraint(pConstraints, sCombinedName, FormatHelpers.FormatValue(p.Value, connection.GetCulture()), bSetOp);
                }
            } else {
                // The normalized text is written back into colRights, so the parsed command keeps
                // the reformatted literal.
                if (colRights.Kind != ValueKind.Null)
                {
                    if (!bFlexible)
                        colRights.Text = NormalizeValue(columns, sColLeftName, colRights.Text);
                    AddConstraint(pConstraints, sCombinedName, colRights.Text, bSetOp);
                }
            }
        }

        /// <summary>
        /// Reformats numeric literals by column type. Example: "1.50" for a column whose
        /// SystemDataType is "double" is parsed and formatted again with the connection culture.
        /// Text that fails to parse is kept as is. Empty text, missing metadata and other types are
        /// returned unchanged.
        /// </summary>
        private string NormalizeValue(ResultList<AttributeBag> columns, string sColumnName, string sOriValue)
        {
            string sNewValue;
            if (sOriValue == null || sOriValue.Length <= 0 || columns == null || columns.Size() <= 0)
                return sOriValue;

            string sDataType = GetColumnInfo(columns, sColumnName, "SystemDataType");
            sNewValue = sOriValue;
            if ("double".Equals(sDataType))
            {
                try
                {
                    double fValue = System.Double.Parse(sNewValue);
                    sNewValue = FormatHelpers.FormatValue(fValue, connection.GetCulture());
                }
                catch (System.Exception e)
                {
                    // Ignore it.
                }
            } else if ("decimal".Equals(sDataType))
            {
                try
                {
                    decimal fValue = System.Decimal.Parse(sNewValue);
                    sNewValue = FormatHelpers.FormatValue(fValue, connection.GetCulture());
                }
                catch (System.Exception e)
                {
                    // Ignore it.
                }
            }

            return sNewValue;
        }

        /// <summary>
        /// Strips everything up to the first dot, so "o.Price" becomes "Price", then returns the
        /// named attribute of the first case-insensitive match. That attribute may itself be null.
        /// No match, or any exception while searching, yields "".
        /// </summary>
        private string GetColumnInfo(ResultList<AttributeBag> columns, string sColumnName, string sColInfoName)
        {
            string sReturn;
            try
            {
                int nIndexOfTableName = sColumnName.IndexOf('.');
                if (nIndexOfTableName > -1)
                {
                    sColumnName = StringHelper.Substring(sColumnName, nIndexOfTableName + 1);
                }

                foreach (AttributeBag column in columns)
                {
                    String sColName = Capabilities.GetColumnName(column);
                    if (StringHelper.EqualsIgnoreCase(sColumnName, sColName))
                    {
                        sReturn = column.GetAttr(sColInfoName);
                        return sReturn;
                    }
                }
            }
            catch (System.Exception ignore) {
            }

            sReturn = "";
            return sReturn;
        }

        /// <summary>
        /// The key has its "#" suffix stripped unless flexibleschema is on. With bSetOp and an
        /// existing key, values accumulate: setting "Tag" to "a" and then "b" stores a list ["a",
        /// "b"], and a third "c" is appended to it. Without bSetOp the key is simply set to the new
        /// text.
        /// </summary>
        private void AddConstraint(QueryParameters pConstraints, string t2Column, string strColRight, bool bSetOp)
        {
            string key = GlobalConfig.DefaultSettings.IsTrue("flexibleschema") ? t2Column : StripSuffix(t2Column);
            if (pConstraints.ContainsKey(key) && bSetOp)
            {
                object apartFromRealValue = pConstraints.Get(key);
                if (apartFromRealValue is ResultList<string>)
                {
                    ((ResultList<string>)apartFromRealValue).Add(strColRight);
                }
                else
                {
                    string assignment = (string)apartFromRealValue;
                    pConstraints.Remove(key);

                    ResultList<string> values = new ResultList<string>();
                    values.Add(assignment);
                    values.Add(strColRight);

                    pConstraints.Set(key, values);
                }
            } else
            {
                pConstraints.Set(key, strColRight);
            }
        }

        /// <summary>
        /// Cuts at the first "#": "Name#2" becomes "Name", "a#b#c" becomes "a", "#x" becomes "",
        /// and text without "#" is returned unchanged.
        /// </summary>
        private string StripSuffix(string sString)
        {
            string strVal;
            if (sString.Contains("#"))
            {
                strVal = StringHelper.Substring(sString, 0, sString.IndexOf('#'));
            } else
            {
                strVal = sString;
            }

            return strVal;
        }

        /// <summary>
        /// Thin wrapper so the constraint helpers share one parameter lookup.
        /// </summary>
        private QueryParam FindParameter(ResultList<QueryParam> cpArray, string strFormattedName)
        {
            QueryParam cps = DataTypes.FindParameter(cpArray, strFormattedName);
            return cps;
        }

        /// <summary>
        /// Checks in order, and the first rule that applies decides. An offline connection gives
        /// false. An empty ResultsIncludeSchema setting, or one equal to "false", gives true. A
        /// command without a source gives false. A source with an empty table name gives true only
        /// for a SCOPE_IDENTITY or _LAST_ first column or the "columnsonly" setting. Otherwise the
        /// result is true only when the source names a table-kind procedure.
        /// </summary>
        public bool ShouldIncludeSchema()
        {
            if (connection.IsOffline())
            {
                return false;
            }

            if (FormatHelpers.IsNullOrEmpty(GlobalConfig.DefaultSettings.GetValue("ResultsIncludeSchema")) || GlobalConfig.DefaultSettings.GetValue("ResultsIncludeSchema").ToLower().Equals("false"))
            {
                return true;
            }

            if (command.Source == null)
            {
                return false;
            }

            if (command.Source.TableName.Equals(""))
            {
                // Reads the first select column without a size check, so a SELECT with an empty
                // table name needs at least one column here.
                if ((command.GetSelect() != null && (command.GetSelect().Columns.GetAt(0).Name.ToUpper().Equals("SCOPE_IDENTITY")
                    || command.GetSelect().Columns.GetAt(0).Name.ToUpper().Equals("_LAST_"))) || GlobalConfig.DefaultSettings.GetValue("ResultsIncludeSchema").ToLower().Equals("columnsonly"))
                {
                    return true;
                }

                return false;
            }

            // Resolved from the data folder and the schema provider; any kind other than Table
            // gives false.
            ProcedureKind type = Capabilities.GetProcedureKind(connection.GetDataFolder(), connection.GetSchemaProvider(), command.Source.TableName);
            if (type == ProcedureKind.Table)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the RequiresStatementProcessing setting; true when it is not set.
        /// </summary>
        public bool RequiresStatementProcessing()
        {
            bool flag = GlobalConfig.DefaultSettings.GetBool("RequiresStatementProcessing", true);
            return flag;
        }



        private ConnectionOwner Execute(bool bHideSchemaRow, int eOption, ResultList<QueryParam> cpArray, int[] nAffectedRows)
        {
            ConnectionOwner outrs;
            if (!ShouldIncludeSchema())
            {
                ResultList<AttributeBag> result = ExecuteSP(bHideSchemaRow, eOption, cpArray);
                if (result.Size() > 0 && result.GetAt(0).GetAttr("@isnonquery") != null)
                {
                    // Non-query rows are kept on the connection under sTable, and the count is
                    // read from the first row's "affectedrows" attribute.
                    connection.SetLastResults(sTable, result);
                    nAffectedRows[0] = ValueConverter.ToInt32(result.GetAt(0).GetAttr("affectedrows"));
                    outrs = new NonQueryResult(nAffectedRows[0]);
                }
                else
                {
                    // eOption 2 keeps only the leading schema rows; see GetSchemaRows.
                    if (eOption == 2)
                    {
                        result = GetSchemaRows(result);
                    }

                    outrs = new QueryResult(result, command, connection);
                    outrs.PendingPage = connection.PendingPage;
                }
            }
            else
            {
                if (command.GetSelect() != null || command.GetDelete() != null)
                {
                    ResultList<AttributeBag> columnInfoResult = new ResultList<AttributeBag>();
                    ResultList<AttributeBag> rowset = new ResultList<AttributeBag>();

                    LookupMap<string, ResultList<AttributeBag>> info = new LookupMap<string, ResultList<AttributeBag>>();
                    // Column metadata is gathered for the main table and each joined table, keyed
                    // by lowercased name. With an empty sTable the map stays empty and
                    // columnInfoResult has zero rows.
                    if (sTable != null && sTable.Length > 0)
                    {
                        columnInfoResult = connection.GetColumnsByMode(sTable, 0);
                        info.Put(sTable.ToLower(), columnInfoResult);

                        if (command.GetSelect() != null && command.GetSelect().Joins.Size() > 0)
                        {
                            foreach (JoinSpec selCol in command.GetSelect().Joins)
                            {
                                info.Put(selCol.TableName.ToLower(), connection.GetColumnsByMode(selCol.TableName, 0));
                            }
                        }
                    }

                    // A lone SCOPE_IDENTITY function column with no table reads the connection's
                    // last result rows instead of querying; when there are none, an empty
                    // NonQueryResult is returned.
                    if (this.sTable.Equals("") && command.GetSelect() != null && command.GetSelect().Columns.Size() == 1
                        && command.GetSelect().Columns.GetAt(0) is FunctionColumn && command.GetSelect().Columns.GetAt(0).Name.ToUpper().Equals("SCOPE_IDENTITY"))
                    {
                        rowset = connection.GetLastResultRows();
                        if (rowset == null)
                        {
                            return new NonQueryResult();
                        }
                    }
                    else if (command.GetDelete() != null)
                    {
                        // A DELETE runs its request first; the first row's DELETEBY value, a
                        // comma-separated list such as "id,region", is appended as columns to the
                        // delete command itself.
                        rowset = ExecuteSP(bHideSchemaRow, eOption, cpArray);

                        DeleteCommand deleteAgainstDataSource = command.GetDelete();
                        if (rowset.Size() > 0)
                        {
                            string result2 = rowset.GetAt(0).GetAttr("DELETEBY");
                            if (result2 != null && result2.Length > 0)
                            {
                                string[] deletedBy = FormatHelpers.Split(result2, true, ',');
                                for (int nIndex = 0; nIndex < deletedBy.Length; ++nIndex)
                                {
                                    string col = deletedBy[nIndex];
                                    deleteAgainstDataSource.Columns.Add(new ColumnSpec(col));
                                }
                            }
                        }
                    }
                    else if (eOption != 2 || columnInfoResult.Size() == 0)
                    {
                        if (command.GetSelect() != null && command.GetSelect().Columns.Size() == 1)
                        {
                            ColumnSpec column = command.GetSelect().Columns.GetAt(0);
                            // For SELECT * with a numeric ORDER BY, the position is mapped to a
                            // column name. Example: ORDER BY 2 takes the columnname of the second
                            // metadata row. 0, unparsable text (which parses to 0) or a number
                            // above the column count throws.
                            if (column.Name != null && column.Name.Equals("*"))
                            {
                                foreach (OrderSpec selectColumn in command.GetSelect().OrderBy)
                                {
                                    if (selectColumn.Value != null && selectColumn.Value.Kind == ValueKind.Number)
                                    {
                                        int columnOrdinal = FormatHelpers.ParseInt(selectColumn.Value.Text, 0);
                                        if (columnOrdinal > 0 && columnOrdinal <= columnInfoResult.Size())
                                        {
                                            selectColumn.ColumnName = columnInfoResult.GetAt(columnOrdinal - 1).GetAttr("columnname");
                                        }
                                        else
                                        {
                                            throw ConnectionErrors.Create("ExecuteException", "Index out of range: The index must be between 1 and {0}.", (object)columnInfoResult.Size());
                                        }
                                    }
                                }
                            }
                        }

                        // A last-result query answers from the rows stored for sTable. When the
                        // first stored row lacks any selected column, the flag is cleared and the
                        // command's WHERE clause is replaced with key-equality conditions built
                        // from that row, then a real query runs.
                        if (command.GetSelect().UseLastResult)
                        {
                            rowset = connection.LogLastResults(sTable);
                            if (rowset != null && rowset.Size() > 0)
                            {
                                bool shouldDoRealQuery = false;
                                AttributeBag values = rowset.GetAt(0);
                                foreach (ColumnSpec qc in command.GetSelect().Columns)
                                {
                                    if (values.GetAttr(qc.Name) == null)
                                    {
                                        shouldDoRealQuery = true;
                                        break;
                                    }
                                }

                                if (shouldDoRealQuery)
                                {
                                    command.GetSelect().UseLastResult = false;
                                    // BuildKeyQuery is parsed into a full command only to take its
                                    // WHERE tree; its other clauses are not used.
                                    CommandDefinition doRealQuery = BuildKeyQuery(sTable, columnInfoResult, values);
                                    command.GetSelect().Where = doRealQuery.GetSelect().Where;

                                    // Update rowset now.
                                    rowset = ExecuteSP(bHideSchemaRow, eOption, cpArray);
                                }
                            }
                        } else if (command.GetSelect().TableName.Equals(""))
                        {
                            rowset = new ResultList<AttributeBag>();
                            AttributeBag constRow = RowFactory.Create();
                            constRow.SetAttr("X", "X");
                            rowset.Add(constRow);
                        }
                        else
                        {
                            rowset = ExecuteSP(bHideSchemaRow, eOption, cpArray);
                        }
                    }

                    // The result pairs the rows with the metadata map, so its column types come
                    // from the tables rather than from the row contents.
                    outrs = new SchemaResult(rowset, info, command.Source, connection);
                    outrs.PendingPage = connection.PendingPage;
                }
                else
                {
                    // Other statements report exactly one affected row whatever the data source
                    // returned, after the cache entry for sTable is invalidated and the rows are
                    // stored as last results.
                    ResultList<AttributeBag> rowset = ExecuteSP(bHideSchemaRow, eOption, cpArray);
                    if (connection.QueryCache != null)
                        connection.QueryCache.Invalidate(this.sTable);
                    connection.SetLastResults(sTable, rowset);

                    nAffectedRows[0] = 1;
                    outrs = new NonQueryResult(nAffectedRows[0]);
                }
            }

            return outrs;
        }

        private ResultList<AttributeBag> GetSchemaRows(ResultList<AttributeBag> result)
        {
            ResultList<AttributeBag> rowsetSchema = new ResultList<AttributeBag>();

            Enumerator<AttributeBag> enu = result.Iterate();
            try
            {
                while (enu.MoveNext())
                {
                    AttributeBag row = enu.Current;
                    if (row.GetAttr("@isschema") != null)
                    {
                        rowsetSchema.Add(row);
                    }
                    else
                        break;
                }
            }
            finally
            {
                if (enu != null)
                {
                    ((System.IDisposable)enu).Dispose();
                }
            }

            return rowsetSchema;
        }

        /// <summary>
        /// Builds "SELECT * FROM [t] WHERE [k] = v AND ..." from key columns. int and long values
        /// are not quoted. Other values are quoted, with quotes doubled, so O'Neil becomes
        /// 'O''Neil'. With no key columns, it throws.
        /// </summary>
        private CommandDefinition BuildKeyQuery(string sTable, ResultList<AttributeBag> columnInfoResults, AttributeBag columnResult)
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder insert = sb.Append("SELECT * FROM [").Append(sTable).Append("] WHERE ");

            bool bIsFirst = true;
            foreach (AttributeBag columnInfo in columnInfoResults)
            {
                if (Capabilities.IsKeyColumn(columnInfo))
                {
                    if (!bIsFirst)
                    {
                        insert.Append(" AND ");
                    }

                    String sColumnName = Capabilities.GetColumnName(columnInfo);
                    insert.Append("[").Append(sColumnName).Append("] = ");

                    // Only int and long system types are written unquoted; an unresolved type
                    // falls to the quoted form.
                    Type type = DataTypes.ResolveType(columnInfo.GetAttr("systemdatatype"));
                    if (type != null && (type == typeof(int) || type == typeof(long)))
                    {
                        insert.Append(columnResult.GetAttr(sColumnName));
                    }
                    else
                        insert.Append("'").Append(EscapeLiteral(columnResult.GetAttr(sColumnName))).Append("'");

                    bIsFirst = false;
                }
            }

            if (bIsFirst)
            {
                throw ConnectionErrors.Create("ExecuteException", "Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", (object)sTable);
            }

            // The generated text is parsed again so its WHERE tree can be attached to another
            // command.
            CommandDefinition dc = CommandDefinition.Parse(insert.ToString());
            return dc;
        }

        /// <summary>
        /// A null value stays null; StringBuilder.Append writes nothing for a null string, so the
        /// literal becomes ''.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds column rows from the procedure's parameters whose info:type is "output",
        /// case-insensitively, numbered from 0 in metadata order and typed as string. An output
        /// named "*" makes the whole result an empty list at once. A trailing "#" is trimmed, so
        /// "total#" becomes "total", and a missing size defaults to 2000.
        /// </summary>
        private ResultList<AttributeBag> GetOutputColumns(string sTable)
        {
            ResultList<AttributeBag> rowset = new ResultList<AttributeBag>();
            
            ResultList<AttributeBag> resultTemp = connection.GetStoredProcedures(sTable);
            int nOrdinalPosition = 0;

            Enumerator<AttributeBag> enum2 = resultTemp.Iterate();
            try
            {
                while (enum2.MoveNext()) {
                    AttributeBag param = enum2.Current;
                    
                    String strParameterType = param.GetAttr("info:type");
                    if (StringHelper.EqualsIgnoreCase(strParameterType, "output"))
                    {
                        string sColName = param.GetAttr("info:name");
                        if (sColName.Equals("*"))
                        {
                            return new ResultList<AttributeBag>();
                        }

                        if (sColName.EndsWith("#"))
                        {
                            sColName = StringHelper.Substring(sColName, 0, sColName.Length - 1);
                        }

                        String strParameterLength = param.GetAttr("info:columnsize");
                        if (strParameterLength == null || strParameterLength.Length <= 0)
                        {
                            strParameterLength = "2000";
                        }

                        rowset.Add(Capabilities.CreateColumnRow(connection.GetCatalogName(), connection.GetSchemaName(), sTable, sColName, strParameterLength, nOrdinalPosition++, "string", false, true, null, "", "", ""));
                    }
                }
            }
            finally
            {
                if (enum2 != null)
                {
                    ((System.IDisposable)enum2).Dispose();
                }
            }

            return rowset;
        }

        /// <summary>
        /// Passthrough takes the source table, or "" when there is no source. Mode 1, an EXEC
        /// command or a CALL command takes the source table name, which requires a source. Any
        /// other case gives "".
        /// </summary>
        private string GetTable()
        {
            string strTable;
            if (connection.IsQueryPassthrough())
            {
                if (command.Source != null)
                {
                    strTable = command.Source.TableName;
                }
                else
                {
                    strTable = "";
                }
            }
            else if (nScrollOption == 1 || command.GetExec() != null)
            {
                strTable = command.Source.TableName;
            }
            else if (command.GetCall() != null)
            {
                strTable = command.Source.TableName;
            }
            else
            {
                strTable = "";
            }

            return strTable;
        }

        /// <summary>
        /// Priority order: the EXEC target name, then the CALL procedure name, then the raw command
        /// text.
        /// </summary>
        private string GetProcedureName()
        {
            string strProcName;
            if (command.GetExec() != null)
            {
                strProcName = command.GetExec().TableName;
            }
            else if (command.GetCall() != null)
            {
                strProcName = command.GetCall().GetProcedureName();
            }
            else
            {
                strProcName = command.GetCommandText();
            }

            return strProcName;
        }
        /// <summary>
        /// The null check comes first, so a connection that was never set reports error 240 rather
        /// than failing on IsOpen.
        /// </summary>
        private void CheckConnection()
        {
            if (connection == null)
            {
                throw ErrorFactory.Create(240);
            }
            if (!connection.IsOpen())
            {
                throw ErrorFactory.Create(201);
            }
        }
    }
}
