using System;
using System.Text;
using System.Globalization;

namespace Buffering
{
	/// <summary>
	/// Executes commands against the data source.
	/// </summary>
	internal class CommandExecutor
	{
		/// <summary>
		/// Command type value for text commands.
		/// </summary>
		private const int CommandTypeText = 1;

		/// <summary>
		/// Command type value for stored procedures.
		/// </summary>
		private const int CommandTypeStoredProcedure = 4;

        /// <summary>
        /// Underlying command.
        /// </summary>
        CommandDefinition command = null;
        /// <summary>
        /// Underlying connection.
        /// </summary>
        Connection connection = null;

		/// <summary>
		/// A counter for mapped input names.
		/// </summary>
		int mappedNameIndex = 0;

		int timeout = 60;

		/// <summary>
		/// Type of command executed.
		/// </summary>
		int commandType = 1; // Default is CommandType.Text;

		/// <summary>
		/// The name of the table returned.
		/// </summary>
		string targetTable = null;

        /// <summary>
        /// Creates a new instance of the command executor.
        /// </summary>
        public CommandExecutor()
        {
		}

		/// <summary>
		/// Sets the command to execute.
		/// </summary>
        public void SetCommand(CommandDefinition state)
        {
            command = state;
		}

		/// <summary>
		/// Sets the command type.
		/// </summary>
		public void SetCommandType(int iType)
		{
			commandType = iType;
            // Changing the command type discards the current command, so SetCommand must be called
            // again after this.
            command = null;
		}

        /// <summary>
        /// Sets the connection handle for the command.
        /// </summary>
        public void SetConnection(Connection state)
        {
            connection = state;
        }

        /// <summary>
        /// Executes the Command object against the provided data.
        /// </summary>
		public IQueryResult ExecuteStatement(int iRowFetchSize, ItemList<ParameterValue> paramsIn, int[] affectedRows)
		{
			CheckState();
			connection.awe = Fhw.M();
			bool bExec = false;

			// check to see if we are readonly and have a valid query type
			if (connection.H("readonly", false) && !connection.Pt())
			{
				// Only a command with one of these four parts passes the read-only check; every
				// other kind is rejected here.
				bool bCheck = (command.M() != null || command.E() != null || command.b() != null || command.ux() != null);

				if (!bCheck)
					throw ErrorFactory.G("ExecuteException", "The read-only datasource supports only SELECT queries.");
			}

			targetTable = GetTableName();
			// Reset first so create and drop report zero; a stored-procedure run later sets -1.
			affectedRows[0] = 0;
			bool bGetSchemaOnly = false;

			// Bit 8 of the fetch size asks for the schema only; other bits are still passed on as
			// the fetch size.
			if ((iRowFetchSize & 8) != 0)
				bGetSchemaOnly = true;


			if (command.c() != null)
			{
				CreateTable(); //CREATE
				return new mw();
			}
			else if (command.J() != null)
			{
				DropTable(); //DROP
				return new mw();
			}
			else if (command.N() && !AppConfig.G.G("SPResultsIncludeSchema", false))
				bExec = true;


			if( bExec )
			{
				ItemList<DataRow> localFlds = GetData(bGetSchemaOnly, iRowFetchSize, paramsIn);
				affectedRows[0] = -1;
				string proc = GetResourceName();
                return new GZ(proc, GetOutputParameters(proc), localFlds, connection);
			}

			return ExecuteQuery(bGetSchemaOnly, iRowFetchSize, paramsIn, affectedRows);
		}

		/// <summary>
		/// Handles the 'CREATE TABLE' SQL command.
		/// </summary>
		private void CreateTable()
		{
			// sys_tables.rsd is the resource file used for DDL.
			// It holds POST (CREATE TABLE) and DELETE (DROP TABLE)
			string resourceName = "sys_tables.rsd";

			string resourcepath = PathUtil.t(connection.k(), resourceName);

			//If the resource file is not present then return unsupported operation.
			if (!new RsdFileReader(resourcepath).p() && !connection.QO().r(resourceName))
				throw ErrorFactory.G("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");

			TableInfo2 createInfo = command.c();
			ArgumentMap createMap = new ArgumentMap();
			createMap.k("table", createInfo.R);
			createMap.k("query", command.x());

			bool supportDDL = AppConfig.G.q("SupportDDL");
			// If 'SupportDDL' property is not set, then we have to check whether POST (create table) is supported
			// and whether the table already exists.
			if (!supportDDL)
			{
				// to check whether POST ( Create Table) is supported
				DataRow fie = connection.t(resourceName, true).Y(0);
				string value = fie.gB("info:methods");

				if (value == null || value.ToLower().Contains("post") == false)
					throw ErrorFactory.G("ExecuteException", "The query cannot be executed: [CREATE TABLE] is not supported.");

				// to check whether table already exists
				ItemList<DataRow> fieldCollection = connection.I(TableKind.Table, createInfo.R);
				if (fieldCollection.p() > 0)
				{
					if(createInfo.bbs == false)
						throw ErrorFactory.G("ExecuteException", "The table [{0}] already exists.", createInfo.R);
					return;
				}
			}

			// to Execute the Query
			TableDefinition db = null;
			if (AppConfig.w != null && AppConfig.w.ContainsKey(resourceName))
				db = (TableDefinition)FTw.b(AppConfig.w.d(resourceName));

			if (db == null)
				connection.N(resourceName, createMap, 1, UpdateAction.Default);
			else
				connection.Y(db, createMap, 1, UpdateAction.Default);
		}

		/// <summary>
		/// Handles the 'DROP TABLE' SQL command.
		/// </summary>
		private void DropTable()
		{
			// sys_tables.rsd is the resource file used for DDL.
			// It holds POST (CREATE TABLE) and DELETE (DROP TABLE)
			string resourceName = "sys_tables.rsd";

			string resourcepath = PathUtil.t(connection.k(), resourceName);

			//If the resource file is not present then return unsupported operation.
			if (!new RsdFileReader(resourcepath).p() && !connection.QO().r(resourceName))
				throw ErrorFactory.G("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");

			TableInfo dropInfo = command.J();
			ArgumentMap deleteMap = new ArgumentMap();
			deleteMap.k("table", ((ITableSource)dropInfo).R);
			deleteMap.k("query", command.x());

			bool supportDDL = AppConfig.G.q("SupportDDL");
			// If 'SupportDDL' property is not set, then we have to check whether DELETE (DROP Table) is supported
			// and whether the table exists.
			if (!supportDDL)
			{
				// to check whether DELETE ( Drop Table) is supported
				DataRow fie = connection.t(resourceName, true).Y(0);
				string value = fie.gB("info:methods");

				if (value == null || value.ToLower().Contains("delete") == false)
					throw ErrorFactory.G("ExecuteException", "The query cannot be executed: [DROP TABLE] is not supported.");

				ItemList<DataRow> fieldCollection = connection.I(TableKind.Table, ((ITableSource)dropInfo).R);
				if (fieldCollection.p() <= 0)
				{
					if(dropInfo.R == false)
						throw ErrorFactory.G("ExecuteException", "The table [{0}] does not exist.", ((ITableSource)dropInfo).R);
					return;
				}
			}

			// to Execute the Query
			TableDefinition db = null;
			if (AppConfig.w != null && AppConfig.w.ContainsKey(resourceName))
				db = (TableDefinition)FTw.b(AppConfig.w.d(resourceName));

			if (db == null)
				connection.N(resourceName, deleteMap, 3, UpdateAction.Default);
			else
				connection.Y(db, deleteMap, 3, UpdateAction.Default);
		}

		/// <summary>
		/// Gets the data using the rest of the query, but does not try to get the schema.
		/// </summary>
		private ItemList<DataRow> GetData(bool bGetSchemaOnly, int iRowFetchSize, ItemList<ParameterValue> paramsIn)
		{
			// Mapped input names restart at 1 for each fetch, so keys read mappedname1,
			// mappedname2 and so on.
			mappedNameIndex = 1;
			// Get the resource and output shape
			connection.PW();
			UpdateAction action = UpdateAction.Default;
			// Stored procedures are looked up by procedure name; every other command uses the
			// table taken from the statement.
			string resourceName = (commandType == CommandTypeStoredProcedure ? GetResourceName() : targetTable);

			if (GQ.N(resourceName))
				resourceName = GQ.u(resourceName);

			bool inputHasSchema = commandType == CommandTypeText && command.uN() == null;
			bool[] hasTable = new bool[1];
			string resourcePath = connection.p(resourceName, inputHasSchema, hasTable);

			ArgumentMap fieldValues = new ArgumentMap();
			int type = 0;

			if (commandType != CommandTypeStoredProcedure && !command.N())
			{
				if (command.u() == CommandDefinition.SW.Unknown)
					throw ErrorFactory.G("ConnectionException", "Invalid statement for the command type specified.");

				if (hasTable[0])
					fieldValues.k("Table", resourceName);

				bool include = true;

				if (command.u() == CommandDefinition.SW.Update)
					type = 2;
				else if (command.u() == CommandDefinition.SW.Insert || command.u() == CommandDefinition.SW.Replace)
					type = 1;
				else if (command.u() == CommandDefinition.SW.Delete)
					type = 3;
				else if (command.u() == CommandDefinition.SW.Upsert)
					type = 4;
				else if (command.u() == CommandDefinition.SW.InsertSelect)
				{
					// INSERT ... SELECT and TRUNCATE keep the insert or delete action but send no
					// bound column values.
					type = 1;
					include = false;
				}
				else if (command.u() == CommandDefinition.SW.Truncate)
				{
					type = 3;
					include = false;
				}

				if (command.Q != null && include)
					AddBindFieldValues(fieldValues, command.Q, paramsIn, type);
			}
			else
			{
				if (command.uN() != null)
				{
					ItemList<ParameterValue> newParams = new ItemList<ParameterValue>();
					using (RowEnumerator<ParameterInfo> paramIt = command.uN().baz.N())
					{
						while (paramIt.MoveNext())
						{
							ParameterInfo param = paramIt.Current;
							String pName = param.D;
							Object pValue = param.bbm.E;
							if (pName.StartsWith("@"))
							{
								pName = FXe.b(pName, 1);
							}
							if (param.bbm.V())
							{
								// set parameter value to the bound value
								ParameterValue paramValue = ParameterBinder.M(paramsIn, param.bbm.E);
								if (paramValue == null)
								{
									throw ErrorFactory.G("CommandException", "Unable to bind the parameter: {0}.", param.bbm.E);
								}
								pValue = paramValue.P;
							}

							newParams.Add(new ParameterValue(pName, pValue));
						}
					}
					paramsIn = newParams;
				}
				ItemList<DataRow> resourceFlds = connection.px(resourceName);
				using (RowEnumerator<ParameterValue> paramIt2 = paramsIn.N())
				{
					while (paramIt2.MoveNext())
					{
						ParameterValue param = paramIt2.Current;
						String index = param.s;
						if(index != null && index.Length > 0){
							// The index may still have the @ if the query is not prepared. If we find '@' we should remove it and try and convert to int

							if(index.StartsWith("@")){
								index = FXe.b(index, 1);
							}
							// For Integer based indexes that are out of range, we should just pass the name
							int colIndex = -1;
							// Only names that start with a digit 1-9 count as ordinals; when the
							// ordinal is out of range or fails to parse, the name is left as it
							// is.
							if( index.Length > 0 && index[0] >= '1' && index[0] <= '9')
							{
								try {
								colIndex = int.Parse(index);
								// The ordinal indexes the argument list directly, so "1" names the
								// second argument row, not the first.
								if(colIndex < resourceFlds.p()){
									param.s = resourceFlds.Y(colIndex).gB("info:name");
								}
								} catch (Exception) {}
							}
						}
					}
				}

				fieldValues = FormatParametersForCall(paramsIn);
			}

			if (commandType == CommandTypeStoredProcedure)
			{
				// we cannot modify 'sys_call.rsd' to expose its schema as it is shared across all resources,
				// hence allowing it to take precedence over 'sys_procedures.rsd' if it exists in Datasrc project.
				// So only if 'sys_call.rsd' is present then we should use it.
				string resourceCall = "sys_call.rsd";
				// sys_call.rsd is used when it exists either as a file or in the connection's
				// store; otherwise the path from the table lookup stays.
				bool isValid = PathUtil.Yg(PathUtil.t(connection.k(), resourceCall)) || connection.QO().r(resourceCall);
				if (isValid)
				{
					resourcePath = PathUtil.t(connection.k(), resourceCall);
				}
			}

			ItemList<DataRow> fields;

			if (connection.awx)
				fields = new ItemList<DataRow>();
			else
			{
				TableDefinition db = null;

				if (AppConfig.w != null && AppConfig.w.ContainsKey(resourcePath))
					db = (TableDefinition)FTw.b(AppConfig.w.d(resourcePath));

				if (db == null)
					fields = connection.N(resourcePath, fieldValues, type, action);
				else
					fields = connection.Y(db, fieldValues, type, action);

				// Give the user the option to exchange identity values from the last returned row.
				if (fields.p() > 0 && action != UpdateAction.None && (type == 0 || type == 4))
				{
					DataRow fie = fields.Y(fields.p() - 1);
					connection.v(fie, fieldValues, resourcePath, connection.avy);
				}

				connection.xO(iRowFetchSize, fields.p());

				// if only the schema is required, make sure that we are only getting one record
				if (bGetSchemaOnly && fields.p() > 1)
				{
					ItemList<DataRow> firstField = new ItemList<DataRow>();
					firstField.Add(fields.Y(0));
					fields = firstField;
				}
			}


            return fields;
		}


		/// <summary>
		/// Format the parameters that are passed directly to a method or Query.
		/// </summary>
		private ArgumentMap FormatParametersForCall(ItemList<ParameterValue> paramsIn)
		{
			ArgumentMap newMap = new ArgumentMap();
			for (int i = 0; i < paramsIn.p(); i++)
			{
				ParameterValue param = paramsIn.Y(i);
				// Parameters with no name or a null value are left out of the call entirely, not
				// sent as empty.
				if (param.s == null || param.P == null)
				{
					continue;
				}
				newMap.k(param.s, PathUtil.r(param.P, connection.PN()));
			}
			return newMap;
		}

		/// <summary>
		/// Adds the values of the statement's columns and WHERE clause to the field values,
		/// checking read-only and key columns against the table schema.
		/// </summary>
        private void AddBindFieldValues(ArgumentMap fieldValues, ITableSource dao, ItemList<ParameterValue> paramsIn, int queryType)
		{
			bool supports = dao is Sk && ((Sk)dao).H() != null;
			bool hasWhereClause = dao is SU && ((SU)dao).c() != null;
			bool hasSetClause = dao is pS && ((pS)dao).H() != null;
			// Any of these clauses makes the statement bypass column binding altogether.
			if (supports || hasWhereClause || hasSetClause)
				return;

			// colMap is a mapping of column names the user sees and modified names the driver uses internally
			FhS<string, ItemList<DataRow>> colMap = new FhS<string, ItemList<DataRow>>() ;
			FhS<string, ItemList<DataRow>> colSchemaMap = new FhS<string, ItemList<DataRow>>() ;
			bool flexibleSchema = AppConfig.G.q("flexibleschema");
			bool getSchemaOnlyNFC = AppConfig.G.q("getschemainops");

            if (!getSchemaOnlyNFC)
            {
                try
                {
                    colMap.k(dao.R.ToLower(), connection.A(dao.R, GX.SJ.None, false, false));
                    colSchemaMap.k(dao.R.ToLower(), connection.mA(dao.R));

                    if (dao.bbe.p() > 0)
                    {
                        using (RowEnumerator<SJ> entTableIt = dao.bbe.N())
                        {
                            while (entTableIt.MoveNext())
                            {
                                SJ entityTable = entTableIt.Current;
                                colMap.k(entityTable.D.ToLower(), connection.A(entityTable.D, GX.SJ.None, false, false));
                                colSchemaMap.k(entityTable.D.ToLower(), connection.mA(entityTable.D));
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // ignore exceptions , if flexibleschema property is enabled.
                    if (!flexibleSchema)
                        throw exc;
                }

            }

			// Check that we are not trying to update a ReadOnly column
			if (dao.baz != null && queryType != 0)
			{
				using (RowEnumerator<ParameterInfo> columnIt = dao.baz.N())
				{
					while (columnIt.MoveNext())
					{
						ParameterInfo column = columnIt.Current;
						if (queryType == 2 && !flexibleSchema)
						{
							CheckReadOnlyColumn(column, colMap.d(dao.R.ToLower()));
						}

						if (column.bbm.E != null && column.O == pU.Value)
						{
							AddQueryResourceToFields(fieldValues, column.D, false, column.bbm, paramsIn, colMap, colSchemaMap, true);
						}
					}
				}
			}

			// Check to see if it supports update without key.
			bool supportsUpdateWithoutKeyInEntity = AppConfig.G.q("AllowUpdateWithoutKey");

			// Add any data in the where clause to the field values.
			if (dao.bbb != null)
			{
				if (queryType == 2 || queryType == 3)
				{
					string nonKeyProperty = "AllowNonKeyColumnInWhereClause";
					// Non-key WHERE columns are dropped unless AllowNonKeyColumnInWhereClause is
					// set and true; an empty setting counts as unset.
					bool skipNonKeyColumns = AppConfig.G.J(nonKeyProperty).Equals("") || !AppConfig.G.q(nonKeyProperty);
					FhS<string, int> keyValueCount = new FhS<string, int>();
					AddQueryFieldValues(fieldValues, dao.bbb, paramsIn, colMap, colSchemaMap, skipNonKeyColumns, keyValueCount);

					if (!flexibleSchema)
					{
						ItemList<DataRow> queryColumns = colMap.d(dao.R.ToLower());

						// Get count of Primary Key columns for the current table.
						int primaryKeyCount = 0;
						using (RowEnumerator<DataRow> colIt = queryColumns.N())
						{
							while (colIt.MoveNext())
							{
								DataRow colHashTable = colIt.Current;
								if (PathUtil.G(colHashTable.gB("IsKey"), false))
									primaryKeyCount++;
							}
						}

						// Updates and deletes must name every key column at least once (distinct
						// names are counted), unless AllowUpdateWithoutKey is set; otherwise error
						// 405 is thrown.
						if (!supportsUpdateWithoutKeyInEntity && !(keyValueCount.u() != 0 && keyValueCount.u() == primaryKeyCount))
							throw ma.d(405);
					}
				}
				else
					AddQueryFieldValues(fieldValues, dao.bbb, paramsIn, colMap, colSchemaMap);
			}
			else if(!supportsUpdateWithoutKeyInEntity && (queryType == 2 || queryType == 3))
				throw ma.d(405);
		}

		/// <summary>
		/// Throws if the given column is read-only and read-only columns may not be updated.
		/// </summary>
        private void CheckReadOnlyColumn(ParameterInfo column, ItemList<DataRow> columns)
        {
            bool allowReadOnlyColumns = connection.H("allowreadonlycolumnsinupdate", false);

            using (RowEnumerator<DataRow> queryColIt = columns.N())
            {
                while (queryColIt.MoveNext())
                {
                    DataRow queryCol = queryColIt.Current;
                    string colName = queryCol.gB("ColumnName");
                    string readOnly = queryCol.gB("ISREADONLY");
                    bool isReadOnly = false;
                    if (readOnly != null && readOnly.Length > 0)
                        isReadOnly = FpT.J(readOnly);

                    if (PathUtil.N(column.D, colName))
                    {
                        if (isReadOnly && !allowReadOnlyColumns)
                        {
                            throw ErrorFactory.G("ReadOnlyException", "Column [{0}] could not be updated. This column is read-only.", column.D);
                        }
                        break;
                    }
                }
            }
        }


		/// <summary>
		/// Similar to the other signatures.
		/// </summary>
        private void AddQueryFieldValues(ArgumentMap fieldValues, pa dao, ItemList<ParameterValue> paramsIn, FhS<string, ItemList<DataRow>> colMap, FhS<string, ItemList<DataRow>> colSchemaMap)
		{
			AddQueryFieldValues(fieldValues, dao, paramsIn, colMap, colSchemaMap, false, null);
		}

        private void AddQueryFieldValues(ArgumentMap fieldValues, pa dao, ItemList<ParameterValue> paramsIn, FhS<string, ItemList<DataRow>> colMap, FhS<string, ItemList<DataRow>> colSchemaMap, bool skipNonKeyColumns, FhS<string, int> keyValueCount)
		{
			bool flexibleSchema = AppConfig.G.q("flexibleschema");


            if (dao is pp)
            {
                pp expression = (pp)dao;

                // Only comparisons against a column are handled.
                if (!(expression.bbt.R == Sl.Column && expression.s == null))
                    return;

                if (expression.bbt.V())
                {
                    ParameterValue bind = FindParameter(paramsIn, expression.bbt.E);
                    if (bind == null)
                    {
                        throw ErrorFactory.G("CommandException", "Unable to bind the parameter: {0}.", expression.bbt.E);
                    }
                    if (bind.P == null)
                    {
                        // A bound value of null turns the operand into SR.k; numbers and booleans
                        // keep their literal kind, and everything else becomes a string.
                        expression.bbt = SR.k;
                    }
                    else if (ParameterBinder.x(bind.P))
                    {
                        expression.bbt = new SR("" + bind.P, Sl.Number);
                    }
                    else if (bind.P is bool)
                    {
                        expression.bbt = new SR("" + bind.P, Sl.Boolean);
                    }
                    else
                        expression.bbt = new SR("" + bind.P, true, Sl.String);
                }

                // Count the key columns used in the WHERE clause.
                if (!flexibleSchema && keyValueCount != null)
                {
                    ItemList<DataRow> queryColumns = colMap.d(this.command.Q.R.ToLower());
                    bool isKey = false;
                    using (RowEnumerator<DataRow> queryColIt = queryColumns.N())
                    {
                        while (queryColIt.MoveNext())
                        {
                            DataRow queryCol = queryColIt.Current;
                            string colName = GQ.w(queryCol);
                            if (expression.bbt.Equals(colName))
                            {
                                isKey = GQ.cu(queryCol);
                                if (isKey)
                                {
                                    keyValueCount.k(colName.ToLower(), 1);
                                }
                                break;
                            }
                        }
                    }

                    // The skip applies only while the key count is being kept, so with
                    // flexibleschema on every column is still added.
                    if (skipNonKeyColumns && !isKey)
                        return;
                }

                if (expression.bbt.R == Sl.Column)
                    AddQueryResourceToFields(fieldValues, expression.bbt.E, expression.bbt.u, expression.bbu, paramsIn, colMap, colSchemaMap, false);
            }
            else
            {
                pl compFilter = (pl)dao;
                AddQueryFieldValues(fieldValues, compFilter.i, paramsIn, colMap, colSchemaMap, skipNonKeyColumns, keyValueCount);
                AddQueryFieldValues(fieldValues, compFilter.t, paramsIn, colMap, colSchemaMap, skipNonKeyColumns, keyValueCount);
            }
		}

        private void AddQueryResourceToFields(ArgumentMap fieldValues, string resourceCol, bool shouldStrip, SR va, ItemList<ParameterValue> paramsIn, FhS<string, ItemList<DataRow>> colMap, FhS<string, ItemList<DataRow>> colSchemaMap, bool tryRemove)
		{
			String tableName = command.Q.R.ToLower();
			bool flexibleSchema = AppConfig.G.q("flexibleschema");
			string colNameFollowingSQL = null;
			ItemList<DataRow> tblQCols = null;
			ItemList<DataRow> allQCols = null;
			if (!flexibleSchema)
			{
				tblQCols = colMap.d(tableName);
				allQCols = colSchemaMap.d(tableName);
				int pos = resourceCol.IndexOf('.');
				// A dotted name is either cut to its parent when hierarchy columns are enabled, or
				// read as table.column, with the table resolved through the statement's aliases.
				if (pos > -1 )
				{
					if (shouldStrip && AppConfig.G.G("SupportHierarchyColumns", false))
						resourceCol = resourceCol.ToLower().Substring(0, pos);
					else
					{
						tableName = resourceCol.ToLower().Substring(0, pos);

						// see if the table name is an alias
						Fha aliasIt = command.Q.h.A();
						while (aliasIt.iW())
						{
							string table = (string)aliasIt.ia();
							if (FXe.u(table, tableName))
							{
								tableName = command.Q.h.d(table).ToLower();
								break;
							}
						}

						tblQCols = colMap.d(tableName);
						allQCols = colSchemaMap.d(tableName);

					}
				}
				GQ.k(resourceCol, tblQCols, allQCols, tableName);
			}

			
			colNameFollowingSQL = resourceCol;
			if (AppConfig.G.q("UseInternalName"))
			{
				ItemList<DataRow> queryLevelCols = connection.xK(tableName, GX.SJ.QueryLevel);
				String normalColName = StripColumnIndex(resourceCol);
				using (RowEnumerator<DataRow> col_it = queryLevelCols.N())
				{
					while (col_it.MoveNext())
					{
						DataRow col = col_it.Current;
						if (PathUtil.N(normalColName, GQ.w(col)))
						{
							colNameFollowingSQL = col.gB("InternalColumnName");
							if (colNameFollowingSQL == null || colNameFollowingSQL.Length <= 0)
								colNameFollowingSQL = resourceCol;
							break; // found match;
						}
					}
				}
			}
			if (va.V())
			{
				ParameterValue paramBind = FindParameter(paramsIn, va.E);// For Prepared statements
				// The first bound value for a column wins; a later duplicate is ignored in this
				// path.
				if (paramBind != null && paramBind.P != null && !fieldValues.ContainsKey(resourceCol))
				{
					AddFieldValue(fieldValues, colNameFollowingSQL, PathUtil.r(paramBind.P, connection.PN()), tryRemove);
				}
			} 
			else if(va.R != Sl.Null)
			{
				if (!flexibleSchema)
				{
					va.E = FormatColumnValue(tblQCols, resourceCol, va.E);
				}
				AddFieldValue(fieldValues, colNameFollowingSQL, va.E, tryRemove);
			}
		}

       

		/// <summary>
		/// Formats numeric values according to the data type of the column.
		/// </summary>
        private string FormatColumnValue(ItemList<DataRow> columns, string colName, string colVal)
        {
            // Null, empty or schema-less input passes through unchanged; numbers that fail to
            // parse are also kept as written.
            if(colVal == null || colVal.Length <= 0 || columns == null || columns.p() <= 0)
                return colVal;

            string dataType = GetColumnSchemaValue(columns, colName, "SystemDataType");
            string value = colVal;

            if ("double".Equals(dataType))
            {
                try
                {
                    double nValue = double.Parse(value);
                    value = PathUtil.r(nValue, connection.PN());
                }
                catch (Exception)
                {
                }
            }
            else if ("decimal".Equals(dataType))
            {
                try
                {
                    decimal nValue = Decimal.Parse(value);
                    value = PathUtil.r(nValue, connection.PN());
                }
                catch (Exception)
                {
                }
            }

            return value;
        }

        private string GetColumnSchemaValue(ItemList<DataRow> fields, string name, string property)
        {
            try
            {
                int attributeSeperator = name.IndexOf('.');
                if (attributeSeperator > -1)
                {
                    name = FXe.b(name, attributeSeperator + 1);
                }
                using (RowEnumerator<DataRow> fieldIt = fields.N())
                {
                    while (fieldIt.MoveNext())
                    {
                        DataRow field = fieldIt.Current;
                        string fieldName = GQ.w(field);
                        if (FXe.u(name, fieldName))
                        {
                            return field.gB(property);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // An empty string means no matching column or property was found, and any error is
            // treated the same way.
            return "";
        }

        /// <summary>
        /// This method will add the resource param names and values to the field values.
        /// </summary>
        private void AddFieldValue(ArgumentMap fieldValues, string paramName, string value, bool tryRemove)
		{
			string name = AppConfig.G.q("flexibleschema") ? paramName : StripColumnIndex(paramName);
			if (AppConfig.G.q("UseMappedInput"))
			{
				// Under UseMappedInput, each value goes under a generated key and the real name is
				// recorded under "map:" plus that key, so repeated columns never collide.
				fieldValues.k("map:mappedname" + mappedNameIndex, name);
				name = "mappedname" + mappedNameIndex++;
			}
			// When duplicates are allowed, a second value changes the entry into a list that holds
			// both the old and the new value.
			if (fieldValues.ContainsKey(name) && tryRemove)
			{	
				Object obj = fieldValues.b(name);
				if (obj is ItemList<string>)
				{
					// just update our vector before updating the hash
					((ItemList<string>)obj).Add(value);
				}
				else
				{
					// create the vector object and remove it from the map
					string temp = (string)obj;
					fieldValues.c(name);

					ItemList<string> newVec = new ItemList<string>();
					newVec.Add(temp);
					newVec.Add(value);
					fieldValues.k(name, newVec);
				}
			} 
			else
			{		
				fieldValues.k(name, value);
			}
		}

		private string StripColumnIndex(string paramName)
		{
			string field;
			if(paramName.Contains("#"))
			{
				// Anything from '#' onward is dropped, so "Name#2" becomes "Name".
				field = FXe.x(paramName, 0, paramName.IndexOf('#'));
			} else
			{
				field = paramName;
			}


			return field;
		}
		// Find a parameter based on name in our list.
		private ParameterValue FindParameter(ItemList<ParameterValue> p, string paramName)
		{
			ParameterValue param = ParameterBinder.M(p, paramName);
			return param;
		}

		/// <summary>
		/// Determines whether the statement is handled with schema results.
		/// </summary>
		public bool HasSchemaResults()
		{
			bool bOut;

			if (connection.QL())
				bOut = false;
			else if (PathUtil.YT(AppConfig.G.J("ResultsIncludeSchema")) || 
				AppConfig.G.J("ResultsIncludeSchema").ToLower().Equals("false"))
				bOut = true;
			else if (command.Q == null)
				bOut = false;
			else if (command.Q.R.Equals(""))
			{
				if ((command.M() != null && (command.M().baz.Y(0).D.ToUpper().Equals("SCOPE_IDENTITY") || command.M().baz.Y(0).D.ToUpper().Equals("_LAST_")))
					|| AppConfig.G.J("ResultsIncludeSchema").ToLower().Equals("columnsonly"))
					bOut = true;
				else
					bOut = false;
			}
			else if (command.M() != null && command.M().bbf)
				bOut = true;
			else
			{
				Gd sot = GQ.x(connection.k(), connection.QO(), command.Q.R);
				if (sot == Gd.Table)
					bOut = true;
				else
					bOut = false;
			}

			return bOut;
		}
	
		/// <summary>
		/// Determines whether statements require processing.
		/// </summary>
		public bool ProcessesStatements()
		{
			return AppConfig.G.G("RequiresStatementProcessing", true);
		}

		/// <summary>
		/// Executes the query and builds the result.
		/// </summary>
		private IQueryResult ExecuteQuery(bool bGetSchemaOnly, int iRowFetchSize, ItemList<ParameterValue> paramsIn, int[] affectedRows)
		{
			IQueryResult fdc = null;

            if (!HasSchemaResults())
			{
				if (iRowFetchSize == 2 && command.M() != null)
				{
					FhS<string, ItemList<DataRow>> tableSchemas = new FhS<string, ItemList<DataRow>>();
					if (targetTable != null && targetTable.Length > 0)
					{
                        tableSchemas.k(targetTable.ToLower(), connection.xx(targetTable, 0));
						if (command.M() != null && command.M().bbe.p() > 0)
						{
							// alias(es)
							using (RowEnumerator<SJ> it = command.M().bbe.N())
							{
								while (it.MoveNext())
								{
									SJ table = it.Current;
									tableSchemas.k(table.D.ToLower(), connection.xx(table.D, 0));
								}
							}
						}
					}
					fdc = new me(new ItemList<DataRow>(), tableSchemas, command.Q, connection);
				}
				else
				{
					ItemList<DataRow> flds = GetData(bGetSchemaOnly, iRowFetchSize, paramsIn);
					// A first row carrying "@isnonquery" marks a piped non-query; its
					// "affectedrows" value becomes the reported count.
					if(flds.p() > 0 && flds.Y(0).gB("@isnonquery") != null){
						// its a piped query from a child (select) process
						connection.xw(targetTable, flds);
						affectedRows[0] = FpT.F(flds.Y(0).gB("affectedrows"));
						fdc = new mw(affectedRows[0]);
					} else {
						if (iRowFetchSize == 2)
							flds = RemoveNonSchemaFields(flds);

						fdc = new mU(flds, command, connection);
						fdc.M = connection.f;
					}
				}
			}
			else
			{
				if (command.M() != null || command.ux() != null)
				{
					ItemList<DataRow> headerFields = new ItemList<DataRow>();
					ItemList<DataRow> flds = new ItemList<DataRow>();
					FhS<string, ItemList<DataRow>> tableSchemas = new FhS<string, ItemList<DataRow>>();
					if (targetTable != null && targetTable.Length > 0)
					{
						headerFields = connection.xx(targetTable, 0);
						tableSchemas.k(targetTable.ToLower(), headerFields);
						if (command.M() != null && command.M().bbe.p() > 0)
						{
							// alias(es)
							using (RowEnumerator<SJ> it = command.M().bbe.N())
							{
								while (it.MoveNext())
								{
									SJ table = it.Current;
									tableSchemas.k(table.D.ToLower(), connection.xx(table.D, 0));
								}
							}
						}
					}

					// A lone SCOPE_IDENTITY select with no table is answered from the connection's
					// stored identity rows; with none stored, an empty result is returned.
					if (targetTable.Equals("") && command.M() != null && command.M().baz.p() == 1 && command.M().baz.Y(0) is SO && command.M().baz.Y(0).D.ToUpper().Equals("SCOPE_IDENTITY"))
					{
						flds = connection.Pg();
						if (flds == null)
							return new mw();
					}
					else if(command.ux() != null){

						flds = GetData(bGetSchemaOnly, iRowFetchSize, paramsIn);

						SF deleter = command.ux();
						if (flds.p() > 0)
						{
							string deleteByStr = flds.Y(0).gB("DELETEBY");
							if (deleteByStr != null && deleteByStr.Length > 0)
							{
								string[] names = PathUtil.k(deleteByStr, true, ',');
								foreach(string name in names)
								{
									deleter.baz.Add(new ParameterInfo(name));
								}
							}
						}
					} else {

						// Skipped when only the schema is requested (fetch size 2) and header
						// columns are already known, since the header alone answers that request.
						if (!(iRowFetchSize == 2 && headerFields.p() != 0))
						{
							// verify that the '*' star is involved, and then resolve column indexes to column names
							if (command.M() != null && command.M().baz.p() == 1)
							{
								ParameterInfo inserter = command.M().baz.Y(0);
								if (inserter.D != null && inserter.D.Equals("*"))
								{
									using (RowEnumerator<SX> it = command.M().bbd.N())
									{
										while (it.MoveNext())
										{
											SX col = it.Current;
											if (col.D != null && col.D.R == Sl.Number)
											{
												// Star-select ordinals are 1-based, so ordinal 1
												// maps to headerFields[0]; 0, negatives or numbers
												// past the header count throw.
												int val = PathUtil.k(col.D.E, 0);
												if (val > 0 && val <= headerFields.p())
												{
													col.P = headerFields.Y(val - 1).gB("columnname");
												}
												else
													throw ErrorFactory.G("ExecuteException", "Index out of range: The index must be between 1 and {0}.", headerFields.p());
											}
										}
									}
								}
							}


							// check to see if the input columns are known
							if (command.M().bbf)
							{
								flds = connection.md(targetTable);

								if (flds != null && flds.p() > 0)
								{
									bool missingColumn = false;
									DataRow firstInputHF = flds.Y(0);

		                            using (RowEnumerator<ParameterInfo> insertcolIt = command.M().baz.N())
		                            {
		                                while (insertcolIt.MoveNext())
		                                {
		                                    ParameterInfo insertcol = insertcolIt.Current;
											if (firstInputHF.gB(insertcol.D) == null)
											{
												missingColumn = true;
												break;
											}
										}
									}

									if (missingColumn)
									{
										// The flag is cleared before GetData runs again, so the
										// rebuilt WHERE clause is used once and this branch does
										// not repeat for the same command.
										command.M().bbf = false;	// turn it off so that it does not repeat itself
										// The key query is built from every column the header
										// schema marks as a key, with values taken from the first
										// returned row, so the re-fetch targets that row by its
										// key.
										CommandDefinition keyQuery = BuildKeyQuery(targetTable, headerFields, firstInputHF);

										// Only the WHERE clause of the generated SELECT is copied;
										// the columns and table of the current command stay as
										// they are.
										command.M().bbb = keyQuery.M().bbb;

										flds = GetData(bGetSchemaOnly, iRowFetchSize, paramsIn);
									}
								}
							}
							else if (command.M().R.Equals(""))
							{
								flds = new ItemList<DataRow>();
								DataRow fie = GS.t();
	                            fie.nz("X", "X");
	                            flds.Add(fie);
							}
							else
							{
								flds = GetData(bGetSchemaOnly, iRowFetchSize, paramsIn);
							}
						}
					}

					fdc = new me(flds, tableSchemas, command.Q, connection);
					fdc.M = connection.f;
				}
				else
				{
					ItemList<DataRow> fields = GetData(bGetSchemaOnly, iRowFetchSize, paramsIn);
                    if (connection.avm != null) connection.avm.l(targetTable);
                    connection.xw(targetTable, fields);
                    affectedRows[0] = 1;
                    // The affected count stays 1 unless one of these clauses is present, in which
                    // case it is read from successful entries in LastResultInfo.
                    if ((command.V() != null && command.V().H() != null) 
                        || (command.l() != null && command.l().H() != null)
                        || (command.F() != null && command.F().c() != null)
                        || (command.S() != null && command.S().H() != null))
                    {
                        aQ[] arr_hr = new aQ[1];
                        arr_hr[0] = new aT(connection);
                        connection.avq.d(arr_hr);
                        pk resultReader = new pk(connection.avq.r());
                        DataRow[] countRows = resultReader.t("LastResultInfo", "Success = 1", "Count(*) AS count", false);
						if (countRows != null && countRows.Length > 0)
							affectedRows[0] = PathUtil.k(countRows[0].gB("count"), 1);
                        // This runs only after the count has been read from the reader built on
                        // avq.
                        connection.avq.N();
                    }
					fdc = new mw(affectedRows[0]);
				}
			}

			return fdc;
        }



		/// <summary>
		/// Keeps the leading schema rows of an output and drops the rest.
		/// </summary>
        private ItemList<DataRow> RemoveNonSchemaFields(ItemList<DataRow> fields)
		{
			ItemList<DataRow> output = new ItemList<DataRow>();

            using (RowEnumerator<DataRow> it = fields.N())
            {
                while (it.MoveNext())
				{
                    DataRow field = it.Current;
					// Only the leading run of rows marked "@isschema" is kept; the first unmarked
					// row ends the copy.
					if (field.gB("@isschema") != null)
                        output.Add(field);
					else
						break;
				}
			}

			return output;
		}

		/// <summary>
		/// Given the metadata from the table and the values already provided,
		/// construct an sql statement that will correctly
		/// query the table.
		/// </summary>
		/// <param name="tableName">Table name for which information is being requested.</param>
		/// <param name="cols">Collection of HashTable objects - metadata of columns of the table.</param>
		/// <param name="row">Current row of the table for which column metadata information is required.
		/// This will be used in the WHERE clause.</param>
		/// <returns>A command that represents a SQL select query.</returns>
        private CommandDefinition BuildKeyQuery(string tableName, ItemList<DataRow> cols, DataRow row)
		{
			System.Text.StringBuilder bob = new System.Text.StringBuilder();
			bob.Append("SELECT * FROM [").Append(EscapeIdentifier(tableName)).Append("] WHERE ");
			bool first = true;
            using (RowEnumerator<DataRow> it = cols.N())
            {
                while (it.MoveNext())
				{
                    DataRow col = it.Current;
					if (GQ.cu(col))
					{
						if (!first)
							bob.Append(" AND ");

						string name = GQ.w(col);
						bob.Append("[").Append(EscapeIdentifier(name)).Append("] = ");

						Type t = ParameterBinder.q(col.gB("systemdatatype"));
						string value = row.gB(name);
						long number;

						// Only int or long columns whose value parses as an invariant-culture
						// integer are written unquoted; for example 42 becomes "= 42", while "4a2"
						// or a string column becomes "= '4a2'".
						if (t != null && (t == typeof(int) || t == typeof(long)) && long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
							bob.Append(value);
						else
							bob.Append("'").Append(EscapeLiteral(value)).Append("'");
						first = false;
					}
				}
			}

			if (first)
				throw ErrorFactory.G("ExecuteException", "Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", tableName);

			CommandDefinition recordIdZoomer = CommandDefinition.t(bob.ToString());

			return recordIdZoomer;
        }

		/// <summary>
		/// Doubling ']' keeps a name inside the brackets; "a]b" becomes "a]]b".
		/// </summary>
		private static string EscapeIdentifier(string name)
		{
			return name == null ? null : name.Replace("]", "]]");
		}

		private static string EscapeLiteral(string value)
		{
			// Doubling the quote keeps a value inside its literal; "O'Neil" becomes "O''Neil".
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Retrieves the metadata information of the output params, if any, provided in this procedure or function.
		/// </summary>
		/// <param name="resourceName">Procedure / function name for which metadata information is required.</param>
		/// <returns>A vector of hashtable objects containing metadata of the procedure / function output params, if any.
		/// </returns>
        private ItemList<DataRow> GetOutputParameters(string resourceName)
		{
            ItemList<DataRow> results = new ItemList<DataRow>();

			ItemList<DataRow> argsCols = connection.px(resourceName);
			int index = 0;

            using (RowEnumerator<DataRow> it = argsCols.N())
            {
                while (it.MoveNext())
				{
                    DataRow col = it.Current;
					String varType = col.gB("info:type");

                    if (FXe.u(varType, "output"))
                    {
                        string colName = col.gB("info:name");

                        // if the output column is a star, no output columns are returned
                        if (colName.Equals("*"))
                        {
                            results = new ItemList<DataRow>();
                            break;
                        }
                        // strip off # column info signifier
                        if (colName.EndsWith("#"))
                        {
                            colName = FXe.x(colName, 0, colName.Length - 1);
                        }

                        String colSize = col.gB("info:columnsize");
                        // Output parameters with no declared size default to 2000.
                        if (colSize == null || colSize.Length <= 0)
                            colSize = "2000";

                        DataRow metadata = GQ.B(connection.Qg(), connection.QR(), resourceName, colName, colSize, index++, "string", false, true, null, "", "", "");

					
						results.Add(metadata);
                    }
				}
			}

			return results;
		}

		/// <summary>
		/// Gets the table name of the table being selected.
		/// </summary>
		string GetTableName()
		{
			string name;

            if (connection.Pt())
            {
                if (command.Q != null)
                {
                    name = command.Q.R;
                }
                else
                {
                    name = "";
                }
            }
            else if (commandType == CommandTypeText || command.uN() != null)
            {
                name = command.Q.R;
            }
            else if (command.uA() != null)
            {
                name = command.Q.R;
            }
            else
            {
                name = "";
            }

			return name;
		}

        /// <summary>
        /// Determines the resource name associated with the request.
        /// </summary>
        /// <returns></returns>
        private string GetResourceName()
        {
            string name;

            if (command.uN() != null)
            {
                name = command.uN().R;
            }
            else if (command.uA() != null)
            {
                name = command.uA().S();
            }
            else
            {
                name = command.x();
            }

            return name;
        }

        /// <summary>
        /// Checks the command to see if it's in a valid state for execution.
        /// </summary>
        void CheckState()
        {
            // The connection must be set and open before anything runs; error codes 240 and 201
            // tell these two cases apart.
            if (connection == null)
                throw ma.d(240);
            if (!connection.AP())
                throw ma.d(201);
        }

	}
}
