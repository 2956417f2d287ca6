/*
 * Serves metadata and query requests for one connection by delegating to the XSZ held in
 * connectionStore, keyed on the database name from clb.f() and the connection name from clb.N().
 * Table, view, index and column lists come straight from the store, while J, tC and tV, tR and tM
 * run statements through a DZ command that ExecuteStatement builds. Queries against
 * INFORMATION_SCHEMA do not go to the store as queries; GetSchemaRows and GetSchemaColumns build
 * rows and column descriptions from store metadata plus many fixed values. Most failures are
 * rethrown as XSF with a numeric code, and GetSchemaRows calls clb.y, clb.f and clb.l while it
 * walks databases, so the order of calls on clb matters.
 */
using System;

namespace rno150J
{
	/// <summary>
	/// The remote object server implementation of the QuickBooksOnline connection type.
	/// </summary>
	internal sealed class XZG : XZp
	{
		/// <summary>
		/// Set once by the constructor; every store lookup and every connection used to execute a
		/// statement below goes through it.
		/// </summary>
		private XSZ connectionStore;

		public XZG(XSZ a)
		{
			this.connectionStore = a;
		}

		/// <summary>
		/// Lists the fields of lpQuery as an XSb of XSi descriptions: eO fetches the column rows,
		/// XZY.H gets them with the key ColumnName and fills sortedRows, and each row of sortedRows
		/// goes through BuildMetaColumn with no table override. lpDatabaseName is not read. Any
		/// exception, including an XSF from eO, is replaced by an XSF with code 4 and a fixed
		/// message, so callers see only that message.
		/// </summary>
		public override Object tL(String lpQuery, String lpDatabaseName, Int32 lpSupportLevel)
		{
			try
			{
				XAZ columnRows = this.eO(lpQuery, null);

				// The rows are copied into an XCW array because XZY.H takes one; the cast throws
				// if a row is not an XCW.
				XCW[] covRow = new XCW[columnRows.c()];
				int i = 0;
				while (i < columnRows.c())
				{
					covRow[i] = (XCW)columnRows.K(i);
					i++;
				}

				XAZ sortedRows = new XAZ();
				XZY.H(covRow, "ColumnName", null, sortedRows);

				XSi[] covColumns = new XSi[sortedRows.c()];
				i = 0;
				// The loop reads sortedRows, not columnRows, so what XZY.H puts into sortedRows
				// decides the output order.
				while (i < sortedRows.c())
				{
					XCW sortedRow = (XCW)sortedRows.K(i);
					covColumns[i] = BuildMetaColumn(sortedRow, null, lpSupportLevel);
					i++;
				}

				return new XSb(covColumns);
			}
			catch (Exception)
			{
				throw new XSF(4, XSY.p("Cannot list fields for table"));
			}
		}

		/// <summary>
		/// Returns the store's table rows for the current database and connection; the criteria and
		/// lpCatalog are not read. CheckDatabaseName runs outside the try, so its 'No database
		/// selected' XSF reaches the caller unchanged, while store errors are wrapped with code 2.
		/// RL, ed and eO follow the same pattern.
		/// </summary>
		protected internal override XAZ eP(MG mgTablesCriteria, String lpCatalog)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);
			try
			{
				String connectionName = this.clb.N();
				return this.connectionStore.eP(databaseName, connectionName);
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}
		}

		/// <summary>
		/// Same as eP but for views, passing null as the third argument to connectionStore.r.
		/// </summary>
		protected internal override XAZ RL(MG mgViewsCriteria)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);
			try
			{
				String connectionName = this.clb.N();
				return this.connectionStore.r(databaseName, connectionName, null);
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}
		}

		/// <summary>
		/// Always returns a new empty list; lpTable and the criteria are ignored.
		/// </summary>
		protected internal override XAZ eY(String lpTable, MG mgColumns)
		{
			XAZ retval = new XAZ();
			return retval;
		}

		protected internal override XAZ ed(String lpTable, MG mgIndexInfo)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);
			// A name rejected by CheckTableName fails with 'cannot be found' before the store is
			// called.
			CheckTableName(lpTable);

			try
			{
				String connectionName = this.clb.N();
				return this.connectionStore.y(databaseName, lpTable, connectionName);
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}
		}

		/// <summary>
		/// lpQuery is treated as a table name here: CheckTableName checks it and it goes to
		/// connectionStore.o as the table whose column rows are wanted. tL and the COLUMNS and
		/// STATISTICS branches of GetSchemaRows rely on this.
		/// </summary>
		protected internal override XAZ eO(String lpQuery, MG mgStatistics)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);
			CheckTableName(lpQuery);

			try
			{
				String connectionName = this.clb.N();
				return this.connectionStore.o(databaseName, lpQuery, connectionName);
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}
		}

		/// <summary>
		/// Returns three slots: database name, XSi column array and result. When the schema of
		/// qtSchemaTable matches INFORMATION_SCHEMA under XFY.i, the result is the XAZ from
		/// GetSchemaRows. Otherwise it is the He from ExecuteQuery. A null schema takes the execute
		/// branch. In the schema branch qtSchemaTable must be a YY, since it is cast to YY twice.
		/// </summary>
		protected internal override Object[] J(String lpQuery, XZO qtSchemaTable, XFU<HK> tablesPS, Int32 lpSupportLevel)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);

			Object result = null;
			String schemaName = qtSchemaTable.T;

			XSi[] metaColumns = null;
			if (schemaName != null && XFY.i(schemaName, "INFORMATION_SCHEMA"))
			{
				String schemaTableName = qtSchemaTable.O;

				result = GetSchemaRows(schemaName, schemaTableName,
					((YY)qtSchemaTable).u, ((YY)qtSchemaTable).o,
					qtSchemaTable.bbx, this.clb.X());

				metaColumns = GetSchemaColumns(schemaTableName, ((YY)qtSchemaTable).u, lpSupportLevel);
				// Taken after GetSchemaRows has run, which calls methods on clb; it is the same
				// clb.X() value passed there as actualSchema.
				databaseName = this.clb.X();
			}
			else
			{
				result = this.ExecuteQuery(lpQuery, tablesPS);

				// The He is returned unread in the third slot; only its schema table is used to
				// describe the columns.
				metaColumns = GetResultColumns((He)result, lpSupportLevel);
			}

			return new Object[] { databaseName, metaColumns, result };
		}

		/// <summary>
		/// Runs the procedure whose name comes from mgProcedureResultSetMetaData.j(), with the
		/// values from its S() list, then reads the result rows into strings. lpProcedureName is
		/// not read. The three-slot shape matches J, but here the third slot holds an XAZ of XSO
		/// rows, not the He.
		/// </summary>
		protected internal override Object[] tC(String lpProcedureName, XZi mgProcedureResultSetMetaData, Int32 lpSupportLevel)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);
			String procedureName = mgProcedureResultSetMetaData.j();
			if (procedureName == null)
			{
				throw new XSF(4, XSY.p("The procedure name cannot be null."));
			}

			He result = this.ExecuteProcedure(procedureName, mgProcedureResultSetMetaData.S());

			// Column descriptions must exist before ReadRows, which relies on their order and data
			// types to format each value by position.
			XSi[] metaColumns = GetResultColumns(result, lpSupportLevel);

			XAZ rows = ReadRows(metaColumns, result, lpSupportLevel);

			return new Object[] { databaseName, metaColumns, rows };
		}

		/// <summary>
		/// tV, tR and tM all run lpQuery through ExecuteQuery and return result.eV(). Their
		/// metadata arguments are ignored.
		/// </summary>
		protected internal override Int32 tV(String lpQuery, XZT mgParameterMetaData, XFU<HK> tablesPS)
		{
			He result = this.ExecuteQuery(lpQuery, tablesPS);

			return result.eV();
		}

		/// <summary>
		/// Same as tV; mgMembers is not read.
		/// </summary>
		protected internal override Int32 tR(String lpQuery, XZb mgMembers, XFU<HK> tablesPS)
		{
			He result = this.ExecuteQuery(lpQuery, tablesPS);

			return result.eV();
		}

		/// <summary>
		/// Same as tV; mgCompatibility is not read.
		/// </summary>
		protected internal override Int32 tM(String lpQuery, XZU mgCompatibility, XFU<HK> tablesPS)
		{
			He result = this.ExecuteQuery(lpQuery, tablesPS);

			return result.eV();
		}

		/// <summary>
		/// Always returns a new empty list.
		/// </summary>
		protected internal override XAZ RC(MG mgKeywords)
		{
			XAZ retval = new XAZ();
			return retval;
		}

		/// <summary>
		/// Always returns a new empty list.
		/// </summary>
		protected internal override XAZ RV(MG mgCatalogs)
		{
			XAZ retval = new XAZ();
			return retval;
		}

		/// <summary>
		/// Builds the statement with MD.b and wraps any failure as XSF code 2, then runs it with
		/// type 1. ExecuteProcedure uses type 4 on the same path.
		/// </summary>
		private He ExecuteQuery(String lpQuery, XFU<HK> tablesPS)
		{
			MD statement = null;
			try
			{
				statement = MD.b(lpQuery);
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}
			return this.ExecuteStatement(statement, 1, tablesPS);
		}

		/// <summary>
		/// Gets the connection from the store for the current database and connection name, sets up
		/// an HH with that connection, lpType and the statement, and hands it to a DZ command that
		/// runs the statement. A null connection is reported as 'not open' before any command is
		/// built.
		/// </summary>
		private He ExecuteStatement(MD lpStmt, int lpType, XFU<HK> tablesParametersList)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);
			DX connection = this.connectionStore.eY(databaseName, this.clb.N());
			if (connection == null)
			{
				throw new XSF(2, XSY.p("The connection is not open."));
			}
			HH statementInfo = new HH();
			statementInfo.b(connection);

			statementInfo.l(lpType);
			statementInfo.G(lpStmt);

			DZ command = new DZ(connection);
			command.ayt = statementInfo;
			command.t = statementInfo.u();
			command.ayw = 0;
			// Parameters are added only when the list is non-null and X() is above zero, so an
			// empty list behaves like no list.
			if (tablesParametersList != null && tablesParametersList.X() > 0)
			{
				command.K(tablesParametersList);
			}

			// Only the call to p is wrapped. An exception while setting up the HH or the command,
			// or while adding parameters, propagates as thrown.
			try
			{
				return command.p(lpStmt);
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}
		}

		/// <summary>
		/// Gets the procedure's parameter rows through connection.QZ, keeps the names of rows whose
		/// direction is IN, and requires the caller to supply exactly that many values. Values pair
		/// with IN names by position, so storedProcedureParametersOrder must follow the order of
		/// the rows QZ returns.
		/// </summary>
		private He ExecuteProcedure(String lpQuery, XAZ storedProcedureParametersOrder)
		{
			String databaseName = this.clb.f();
			CheckDatabaseName(databaseName);
			DX connection = this.connectionStore.eY(databaseName, this.clb.N());
			if (connection == null)
			{
				throw new XSF(2, XSY.p("The connection is not open."));
			}
			System.Collections.Generic.IList<XCW> procedureParameters = null;
			try
			{
				procedureParameters = connection.QZ(lpQuery);
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}

			int inputCount = 0;
			XFW<String> inputNames = new XFW<String>();
			if (procedureParameters != null)
			{
				// A row that throws XeW while its direction or parametername is read is skipped.
				// It counts neither as an input nor as an error. The test is case-sensitive, so a
				// direction of 'in' is not counted.
				foreach (XCW parameterRow in procedureParameters)
				{
					try
					{
						String direction = parameterRow.LP("direction");
						if ("IN".Equals(direction))
						{
							inputNames.Add(parameterRow.LP("parametername"));
						}
					}
					catch (XeW)
					{
						// do nothing
					}
				}
			}
			inputCount = inputNames.b();

			// A null list counts as zero values. A procedure with two IN parameters called with
			// three values fails here with code 2.
			int givenCount = storedProcedureParametersOrder == null ? 0 : storedProcedureParametersOrder.c();

			if (inputCount != givenCount)
			{
				throw new XSF(2, XSY.p("The number of parameters specified is not valid."));
			}

			XFU<HK> parameters = new XFU<HK>();
			int i = 0;
			while (i < inputCount)
			{
				String parameterName = inputNames.G(i);

				// Only names for which XUG.DB is false and that start with @ become parameters.
				// Other names still use up their value's position. For IN names @id and code with
				// values "5" and "x", only HK(XFY.A("@id", 1), "5") is added and "x" is dropped.
				// The value cast throws if an entry is not a String.
				if (!XUG.DB(parameterName) && parameterName.StartsWith("@"))
				{
					String parameterValue = (String)storedProcedureParametersOrder.K(i);

					parameters.Add(new HK(XFY.A(parameterName, 1), parameterValue));
				}
				i++;
			}

			// The statement is built from the procedure name itself and run with type 4. Unlike
			// ExecuteQuery, an MD.b failure here is not wrapped.
			MD statement = MD.b(lpQuery);

			return this.ExecuteStatement(statement, 4, parameters);
		}

		/// <summary>
		/// Describes the columns of an INFORMATION_SCHEMA table. pWX.w supplies the table's XSi
		/// array, and filterArguments chooses which columns to return and under what names. A null
		/// list, or one with a * entry, returns every table column, each passed through XSi.u.
		/// Otherwise there is one XSi per filter argument, in filter order. lpSupportLevel is not
		/// read.
		/// </summary>
		private static XSi[] GetSchemaColumns(String lpTableName, XFU<YZ> filterArguments, Int32 lpSupportLevel)
		{
			XSi[] covMetaColumns = null;
			XSi[] tableColumns = pWX.w(lpTableName);

			if (tableColumns == null)
			{
				throw new XSF(2, XSY.p("The table '{0}' cannot be found.", lpTableName));
			}

			if (filterArguments != null)
			{
				int i;
				for (i = 0; i < filterArguments.X(); i++)
				{
					String lpFilterArgument = filterArguments.v(i).C;
					// A * anywhere in the list discards all other entries. Filters [*, TABLE_NAME]
					// return every column, not two.
					if (lpFilterArgument.Equals("*"))
					{
						// wild cards so return the normal columns
						filterArguments = null;
						break;
					}
				}
			}

			if (filterArguments == null)
			{
				covMetaColumns = new XSi[tableColumns.Length];
				for (int i = 0; i < tableColumns.Length; i++)
				{
					covMetaColumns[i] = XSi.u(tableColumns[i]);
				}
			}
			else
			{
				covMetaColumns = new XSi[filterArguments.X()];
				for (int i = 0; i < filterArguments.X(); i++)
				{
					YZ filterArgument = filterArguments.v(i);
					XSi retMeta = null;
					if (filterArgument.o == MX.bbx)
					{
						// return the aliased column name
						retMeta = new XSi(filterArgument.i, "", "", filterArgument.i, "", 83, 15, 253, 1, 0);
					}
					else
					{
						// The column lookup uses XFY.i, but the rename test below uses exact
						// Equals against the alias i. When the two differ, XSi.r gets the alias in
						// both name positions.
						String sourceColumnName = filterArgument.C;
						retMeta = FindColumn(tableColumns, sourceColumnName);
						if (retMeta != null && sourceColumnName != null && !sourceColumnName.Equals(filterArgument.i))
						{
							retMeta = XSi.r(retMeta, filterArgument.i, filterArgument.i);
						}
					}
					// An unknown source column aborts the whole request with code 2, naming both
					// the column and the table.
					if (retMeta == null)
					{
						throw new XSF(2, XSY.p("The column '{0}' cannot be found in table '{1}'.", filterArgument.C, lpTableName));
					}
					covMetaColumns[i] = XSi.u(retMeta);
				}
			}

			return covMetaColumns;
		}

		/// <summary>
		/// Linear scan that returns the first column whose Q() matches under XFY.i, or null when
		/// none does. GetSchemaColumns turns a null result into an XSF.
		/// </summary>
		private static XSi FindColumn(XSi[] metaColumns, String lpSourceColumnName)
		{
			for (int i = 0; i < metaColumns.Length; i++)
			{
				XSi retColumn = metaColumns[i];
				if (XFY.i(lpSourceColumnName, retColumn.Q()))
				{
					return retColumn;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds one XSi per row of the schema DataTable from a.en(), reading ADO.NET schema
		/// columns by name. A null table yields an empty array. The direct casts on ColumnSize and
		/// the Boolean flag columns throw if a value is DBNull, while NumericScale falls back to 0.
		/// </summary>
		private static XSi[] GetResultColumns(He a, Int32 lpSupportLevel)
		{
			XSi[] resultColumns;
			
			System.Data.DataTable schemaTable = a.en();
			int filterColumnCount = schemaTable == null ? 0 : schemaTable.Rows.Count;

			resultColumns = new XSi[filterColumnCount];
			int i = 0;
			while (i < filterColumnCount)
			{
				System.Data.DataRow schemaRow = schemaTable.Rows[i];
				String retTableName = schemaRow["TableName"] as String;
				String retBaseTableName = schemaRow["BaseTableName"] as String;
				String retColumnName = schemaRow["ColumnName"] as String;
				String retBaseColumnName = schemaRow["BaseColumnName"] as String;
				Int32 retColumnSize = (Int32)schemaRow["ColumnSize"];
				Int32 retDataType = XSv.Q(schemaRow["DataType"].ToString());
				Boolean isNullable = (Boolean)schemaRow["AllowDBNull"];
				Boolean isUnique = (Boolean)schemaRow["IsUnique"];
				Boolean isIdentity = (Boolean)schemaRow["IsAutoIncrement"];
				Boolean isKey = (Boolean)schemaRow["IsKey"];

				// A non-nullable key column that is unique and auto-increment gets 0x1 | 0x2 | 0x4
				// | 0x200 = 0x207. A nullable, non-key, non-unique, non-identity column gets 0.
				Int32 formattedTypeFlag = 0;
				if (!isNullable)
				{
					formattedTypeFlag |= 0x00000001;
				}
				if (isKey)
				{
					formattedTypeFlag |= 0x00000002;
				}
				if (isUnique)
				{
					formattedTypeFlag |= 0x00000004;
				}
				if (isIdentity)
				{
					formattedTypeFlag |= 0x00000200;
				}

				Int32 retScale = 0;
				// Any failure reading NumericScale, whether DBNull or a non-Int32 value, is
				// swallowed and leaves the scale at 0.
				try
				{
					retScale = (Int32)schemaRow["NumericScale"];
				}
				catch (Exception)
				{
				}

				// The column name fills both the first and the fourth argument, the same layout
				// BuildMetaColumn uses.
				resultColumns[i] = new XSi(
					retColumnName,
					retTableName,
					retBaseTableName,
					retColumnName,
					retBaseColumnName,
					lpSupportLevel,
					retColumnSize,
					retDataType,
					formattedTypeFlag,
					retScale);

				i++;
			}

			return resultColumns;
		}

		/// <summary>
		/// Calls eh() on the wrapper until it returns false and turns each record into an XSO keyed
		/// by column name. Values are read by position i, so foundMetaColumns must be in
		/// result-column order. Any exception aborts with code 2, and rows built so far are
		/// discarded.
		/// </summary>
		private static XAZ ReadRows(XSi[] foundMetaColumns, He wrapper, Int32 lpSupportLevel)
		{
			XAZ covRows = new XAZ();

			// build the rows
			try
			{
				XSO row = null;
				while (wrapper.eh())
				{
					row = new XSO();
					for (int i = 0; i < foundMetaColumns.Length; i++)
					{
						XSi columnMeta = foundMetaColumns[i];
						String columnName = columnMeta.y();
						Int32 columnDataType = columnMeta.f();
						Object columnData = wrapper.hn(i);
						String retColData = null;

						// Both formatters get a null fallback, so null, DBNull and values
						// Convert.ToDateTime rejects are stored as null strings.
						switch (columnDataType)
						{
							case 7: // date
							case 10: // date
							case 11: // date
							case 12: // date
								{
									retColData = FormatDate(columnData, null);
								}
								break;
							default:
								{
									retColData = FormatValue(columnData, null);
								}
								break;
						}
						row.en(columnName, retColData);
					}

					covRows.Add(row);
				}
			}
			catch (Exception ex)
			{
				throw new XSF(2, XTv.c(ex));
			}
			return covRows;
		}

		/// <summary>
		/// Throws XSF code 2 'No database selected' when XUG.DB is true for the name. Callers run
		/// it before any store access.
		/// </summary>
		private static void CheckDatabaseName(String dbName)
		{
			if (XUG.DB(dbName))
			{
				throw new XSF(2, XSY.p("No database selected."));
			}
		}

		/// <summary>
		/// Throws XSF code 2 with the table name in the message when XUG.DB is true for it.
		/// </summary>
		private static void CheckTableName(String lpTable)
		{
			if (XUG.DB(lpTable))
			{
				throw new XSF(2, XSY.p("The table '{0}' cannot be found.", lpTable));
			}
		}

		/// <summary>
		/// Returns d for null, DBNull or any value Convert.ToDateTime throws on. Otherwise it
		/// formats with a fixed 24-hour pattern.
		/// </summary>
		private static String FormatDate(Object a, String d)
		{
			if (a == null)
			{
				return d;
			}
			else if (a == System.DBNull.Value)
			{
				return d;
			}
			try
			{
				return Convert.ToDateTime(a).ToString("yyyy-MM-dd HH:mm:ss");
			}
			catch (Exception)
			{
				return d;
			}
		}

		/// <summary>
		/// null and DBNull map to d. Any other value uses its own ToString, so numbers follow the
		/// current culture.
		/// </summary>
		private static String FormatValue(Object a, String d)
		{
			if (a == null)
			{
				return d;
			}
			else if (a == System.DBNull.Value)
			{
				return d;
			}

			return a.ToString();
		}

		/// <summary>
		/// Sets TABLE_SCHEMA to dbName, then adds one entry per filter argument so aliases resolve
		/// on the row. An ordinary argument copies the value of source column C under alias i when
		/// the two names differ: C = TABLE_NAME with i = T adds T holding the table name. An
		/// argument whose o is MX.bbx, with a non-null alias, stores filterArgument.K.F under the
		/// alias. The row is changed in place and also returned.
		/// </summary>
		private XCW ApplyFilterArguments(String dbName, XCW nextRow, XFU<YZ> filterArguments)
		{
			nextRow.en("TABLE_SCHEMA", dbName);
			int j = 0;
			while (filterArguments != null && j < filterArguments.X())
			{
				YZ filterArgument = filterArguments.v(j);
				if (filterArgument.o != MX.bbx || filterArgument.i == null)
				{
					if (!filterArgument.C.Equals(filterArgument.i))
					{
						nextRow.en(filterArgument.i, nextRow.LP(filterArgument.C));
					}
				}
				else
				{
					nextRow.en(filterArgument.i, filterArgument.K.F);
				}
				j++;
			}
			return nextRow;
		}

		/// <summary>
		/// Keeps the first row for each combination of uniqueFields values. A later row whose
		/// values all equal a kept key is passed to retRows.Q; otherwise its key is recorded. Each
		/// row is compared with every kept key. With uniqueFields [TABLE_NAME] and rows A, B, A,
		/// only the third row goes to Q.
		/// </summary>
		private void RemoveDuplicates(XAZ retRows, XFU<MS> uniqueFields)
		{
			if (uniqueFields.X() == 0)
			{
				// dont do any further uniqueness checks if no fiels are required
				return;
			}

			XAZ alreadyAdded = new XAZ();
			for (int i = 0; i < retRows.c(); i++)
			{
				XCW nextRow = (XCW)retRows.K(i);

				//extract the columns which are required to be unqiue
				string[] nextPrints = new String[uniqueFields.X()];
				for (int j = 0; j < uniqueFields.X(); j++)
				{
					MS uniqueField = uniqueFields.v(j);
					nextPrints[j] = nextRow.LP(uniqueField.F);
				}

				// check for a match
				bool needRemove = false;
				for (int j = 0; j < alreadyAdded.c(); j++)
				{
					String[] nextAdded = (String[])alreadyAdded.K(j);
					bool isMatch = true;
					for (int m = 0; m < nextAdded.Length; m++)
					{
						if (!nextAdded[m].Equals(nextPrints[m]))
						{
							isMatch = false;
							break;
						}
					}
					if (isMatch)
					{
						needRemove = true;
						break;
					}
				}
				if (needRemove)
				{
					// i-- passes the current index and then steps back one, so the loop's
					// increment examines the same index again.
					retRows.Q(i--);
				}
				else
				{
					alreadyAdded.Add(nextPrints);
				}
			}
		}

		/// <summary>
		/// Builds INFORMATION_SCHEMA rows for TABLES, VIEWS, COLUMNS, STATISTICS or SCHEMATA,
		/// chosen by XFY.i on tableSchemaType. Any other name yields an empty list. Rows are kept
		/// only when XZY.X accepts them for lpStmt on a name column. XeW is rethrown as code 1;
		/// other exceptions pass through unchanged.
		/// </summary>
		private XAZ GetSchemaRows(String schemaOrCatalog, String tableSchemaType, XFU<YZ> filterArguments, MG lpStmt, XFU<MS> uniqueFields, String actualSchema)
		{
			XAZ retRows = new XAZ();
			try
			{
				if (XFY.i(tableSchemaType, "TABLES"))
				{
					// J calls this method only after the same XFY.i test on the schema has passed,
					// so from J this branch is the one taken.
					if (XFY.i(schemaOrCatalog, "INFORMATION_SCHEMA"))
					{
						String[] dbList;
						// With no actualSchema, every name from clb.r() is walked; otherwise only
						// that one.
						if (XUG.DB(actualSchema))
						{
							dbList = this.clb.r();
						}
						else
						{
							dbList = new String[] { actualSchema };
						}

						for (int j = 0; j < dbList.Length; j++)
						{
							// Per the comment below, eP reads what these calls set, so they must
							// come before eP in every pass. clb.l is called with
							// INFORMATION_SCHEMA only after the loop.
							this.clb.y(dbList[j]);
							this.clb.f(this.connectionStore.m(dbList[j]).i());
							//eP accesses the schema set above and extracts tables from it
							XAZ getTableMeta = this.eP(null, "TABLES");
							for (int i = 0; i < getTableMeta.c(); i++)
							{
								// BuildTableRow gets clb.f() as its fallback schema, and
								// ApplyFilterArguments then overwrites TABLE_SCHEMA with the
								// loop's database name.
								XCW nextRow = BuildTableRow((XCW)getTableMeta.K(i), this.clb.f(), this.clb.i());
								this.ApplyFilterArguments(dbList[j], nextRow, filterArguments);
								//now filter them out if we have that set
								if (XZY.X(lpStmt, nextRow, "TABLE_NAME"))
								{
									retRows.Add(nextRow);
								}
							}
						}
						//do the unique checks.
						this.RemoveDuplicates(retRows, uniqueFields);

						this.clb.l("INFORMATION_SCHEMA");
					}
					else
					{
						// Without the catalog match, only the current database is read and no
						// duplicate check runs.
						XAZ getTableMeta = this.eP(null, "TABLES");
						for (int i = 0; i < getTableMeta.c(); i++)
						{
							XCW nextRow = BuildTableRow((XCW)getTableMeta.K(i), this.clb.f(), this.clb.i());
							this.ApplyFilterArguments(actualSchema, nextRow, filterArguments);
							//now filter them out if we have that set
							if (XZY.X(lpStmt, nextRow, "TABLE_NAME"))
							{
								retRows.Add(nextRow);
							}
						}
					}
				}
				else if (XFY.i(tableSchemaType, "VIEWS"))
				{
					if (XFY.i(schemaOrCatalog, "INFORMATION_SCHEMA"))
					{
						String[] dbList;
						if (XUG.DB(actualSchema))
						{
							dbList = this.clb.r();
						}
						else
						{
							dbList = new String[] { actualSchema };
						}

						for (int j = 0; j < dbList.Length; j++)
						{
							this.clb.y(dbList[j]);
							this.clb.f(this.connectionStore.m(dbList[j]).i());

							//RL accesses the schema set above and extracts views from it
							XAZ getViewsMeta = this.RL(null);
							for (int i = 0; i < getViewsMeta.c(); i++)
							{
								XCW nextRow = BuildViewRow((XCW)getViewsMeta.K(i), this.clb.f());
								this.ApplyFilterArguments(dbList[j], nextRow, filterArguments);
								//now filter them out if we have that set
								if (XZY.X(lpStmt, nextRow, "TABLE_NAME"))
								{
									retRows.Add(nextRow);
								}
							}
						}
						//do the unique checks.
						this.RemoveDuplicates(retRows, uniqueFields);

						this.clb.l("INFORMATION_SCHEMA");
					}
					else
					{
						XAZ getViewsMeta = this.RL(null);
						for (int i = 0; i < getViewsMeta.c(); i++)
						{
							XCW nextRow = (XCW)getViewsMeta.K(i);
							nextRow = BuildViewRow(nextRow, this.clb.f());
							this.ApplyFilterArguments(actualSchema, nextRow, filterArguments);
							//now filter them out if we have that set
							if (XZY.X(lpStmt, nextRow, "TABLE_NAME"))
							{
								retRows.Add(nextRow);
							}
						}
					}
				}
				else if (XFY.i(tableSchemaType, "COLUMNS"))
				{
					// Column rows are gathered for every table, and for views too when RL returns
					// any: each name is passed to eO. A row whose TableName read throws passes a
					// null name to eO.
					XAZ getTableMeta = this.eP(null, "TABLES");

					// now make sure we have the tables we are working with
					XAZ getTables = this.RL(null);
					if (getTables != null && getTables.c() > 0)
					{
						getTableMeta.u(getTables);
					}

					for (int i = 0; i < getTableMeta.c(); i++)
					{
						XCW nextRow = (XCW)getTableMeta.K(i);
						String tableName;
						try
						{
							tableName = XUG.Ci(nextRow.LP("TableName"), "");
						}
						catch (Exception)
						{
							tableName = null;
						}
						XAZ getColumnMeta = this.eO(tableName, lpStmt);
						for (int j = 0; j < getColumnMeta.c(); j++)
						{
							XCW columnMetaRow = (XCW)getColumnMeta.K(j);
							//build a row for the schema
							XCW retSchemaRow = BuildColumnRow(columnMetaRow, j, this.clb.f());
							this.ApplyFilterArguments(actualSchema, retSchemaRow, filterArguments);
							//now filter them out if we have that set
							if (XZY.X(lpStmt, retSchemaRow, "COLUMN_NAME"))
							{
								retRows.Add(retSchemaRow);
							}
						}
					}
				}
				else if (XFY.i(tableSchemaType, "STATISTICS"))
				{
					// Only key columns are reported: each column row whose IsKey, upper-cased,
					// equals TRUE becomes a row. TABLE_SCHEM is tried when pWe.E is true for the
					// TABLE_SCHEMA value.
					String tableNamePattern = XZY.Q(lpStmt, "TABLE_NAME", this);
					String schemaPattern = XZY.Q(lpStmt, "TABLE_SCHEMA", this);

					if (pWe.E(schemaPattern))
					{
						schemaPattern = XZY.Q(lpStmt, "TABLE_SCHEM", this);
					}

					String[] nextTables;

					// When pWe.E is true for the table pattern, every table from eP is listed.
					// Otherwise the pattern is used as one literal table name.
					if (pWe.E(tableNamePattern))
					{
						XAZ getTableMeta = this.eP(null, "TABLES");
						nextTables = new String[getTableMeta.c()];
						for (int j = 0; j < getTableMeta.c(); j++)
						{
							XCW nextRow = (XCW)getTableMeta.K(j);
							nextTables[j] = nextRow.LP("TableName");
						}
					}
					else
					{
						nextTables = new String[] { tableNamePattern };
					}

					for (int i = 0; i < nextTables.Length; i++)
					{
						//get the metadata for the columns
						XAZ getColumnMeta = this.eO(nextTables[i], lpStmt);

						//get the indexes for the columns
						XAZ getIndexMeta = this.ed(nextTables[i], null);

						// Counts key columns per table and restarts for each table. Key columns id
						// and code with no matching index row get SEQ_IN_INDEX 1 and 2 and
						// INDEX_NAME PRIMARY.
						int keyOrder = 0;
						for (int j = 0; j < getColumnMeta.c(); j++)
						{
							XCW columnMetaRow = (XCW)getColumnMeta.K(j);
							String isKey = columnMetaRow.LP("IsKey");
							isKey = isKey == null ? "" : isKey.ToUpper();
							if (isKey.Equals("TRUE"))
							{
								keyOrder++;
								XCW retSchemaRow = YA.f();
								retSchemaRow.en("TABLE_CATALOG", "def");
								retSchemaRow.en("TABLE_CAT", "def");
								retSchemaRow.en("TABLE_SCHEMA", schemaPattern);
								retSchemaRow.en("TABLE_SCHEM", schemaPattern);
								retSchemaRow.en("TABLE_NAME", columnMetaRow.LP("TableName"));
								String columnName = columnMetaRow.LP("ColumnName");
								retSchemaRow.en("COLUMN_NAME", columnName);
								Boolean hasAdded = false;
								if (getIndexMeta != null && getIndexMeta.c() > 0)
								{
									for (int k = 0; k < getIndexMeta.c(); k++)
									{
										XCW indexMetaRow = (XCW)getIndexMeta.K(k);
										// The first index row whose column_name matches supplies
										// the index name and sequence; later matches for the same
										// column are ignored.
										if (XFY.i(columnName, indexMetaRow.LP("column_name")))
										{
											// this is an index
											retSchemaRow.en("INDEX_NAME", indexMetaRow.LP("key_name"));
											retSchemaRow.en("PK_NAME", indexMetaRow.LP("key_name"));
											retSchemaRow.en("SEQ_IN_INDEX", indexMetaRow.LP("seq_in_index"));
											retSchemaRow.en("ORDINAL_POSITION", indexMetaRow.LP("seq_in_index"));
											retSchemaRow.en("KEY_SEQ", indexMetaRow.LP("seq_in_index"));
											hasAdded = true;
											break;
										}
									}
								}
								if (!hasAdded)
								{
									retSchemaRow.en("SEQ_IN_INDEX", keyOrder.ToString());
									retSchemaRow.en("ORDINAL_POSITION", keyOrder.ToString());
									retSchemaRow.en("KEY_SEQ", keyOrder.ToString());
									retSchemaRow.en("INDEX_NAME", "PRIMARY");
									retSchemaRow.en("PK_NAME", "PRIMARY");
								}
								retRows.Add(retSchemaRow);
							}
						}
					}
				}
				else if (XFY.i(tableSchemaType, "SCHEMATA"))
				{
					// One row per name from clb.r(), with the character set name and collation
					// taken from XSe.K(33), filtered on SCHEMA_NAME.
					String[] schemaList = this.clb.r();
					XSe charSet = XSe.K(33);
					for (int j = 0; j < schemaList.Length; j++)
					{
						XCW nextRow = YA.f();
						nextRow.en("CATALOG_NAME", "def");
						nextRow.en("SCHEMA_NAME", schemaList[j]);
						nextRow.en("DEFAULT_CHARACTER_SET_NAME", charSet.p());
						nextRow.en("DEFAULT_COLLATION_NAME", charSet.E());

						//now filter them out if we have that set
						if (XZY.X(lpStmt, nextRow, "SCHEMA_NAME"))
						{
							retRows.Add(nextRow);
						}
					}
				}
			}
			catch (XeW ex)
			{
				throw new XSF(1, XTv.c(ex));
			}
			return retRows;
		}

		/// <summary>
		/// Maps a store table row to a TABLES row. Only TABLE_SCHEMA, TABLE_NAME and CREATE_TIME
		/// come from the inputs; every other column is a fixed string. A SchemaName that throws or
		/// comes back empty from XUG.Ci falls back to actualSchema. CREATE_TIME is lpSchema.T().
		/// </summary>
		private static XCW BuildTableRow(XCW row, String actualSchema, XSH lpSchema)
		{
			XCW retTables = YA.f();

			retTables.en("TABLE_CATALOG", "def");
			String nextDb;
			try
			{
				nextDb = XUG.Ci(row.LP("SchemaName"), "");
			}
			catch (Exception)
			{
				nextDb = "";
			}
			if ("".Equals(nextDb))
			{
				nextDb = actualSchema;
			}
			retTables.en("TABLE_SCHEMA", nextDb);
			retTables.en("TABLE_NAME", XUG.Ci(row.LP("TableName"), ""));
			retTables.en("TABLE_TYPE", "BASE TABLE");
			retTables.en("ENGINE", "MEMORY");
			retTables.en("VERSION", "10");
			retTables.en("ROW_FORMAT", "Fixed");
			retTables.en("TABLE_ROWS", "0");
			retTables.en("AVG_ROW_LENGTH", "4096");
			retTables.en("DATA_LENGTH", "0");
			retTables.en("MAX_DATA_LENGTH", "16384");
			retTables.en("INDEX_LENGTH", "0");
			retTables.en("DATA_FREE", "0");
			retTables.en("CREATE_TIME", lpSchema.T());
			retTables.en("TABLE_COLLATION", "utf8_general_ci");
			retTables.en("CREATE_OPTIONS", "");
			retTables.en("TABLE_COMMENT", "");
			return retTables;
		}

		/// <summary>
		/// Same mapping for VIEWS, but unlike BuildTableRow a failure reading SchemaName is not
		/// caught here, so it propagates to GetSchemaRows.
		/// </summary>
		private static XCW BuildViewRow(XCW nextView, String actualSchema)
		{
			XCW retView = YA.f();
			retView.en("TABLE_CATALOG", "def");
			String nextDb = XUG.Ci(nextView.LP("SchemaName"), "");
			if ("".Equals(nextDb))
			{
				nextDb = actualSchema;
			}
			retView.en("TABLE_SCHEMA", nextDb);
			retView.en("TABLE_NAME", XUG.Ci(nextView.LP("TableName"), ""));
			retView.en("TABLE_TYPE", "VIEW");
			retView.en("VIEW_DEFINITION", "");
			retView.en("CHECK_OPTION", "NONE");
			retView.en("IS_UPDATABLE", "NO");
			retView.en("DEFINER", "");
			retView.en("SECURITY_TYPE", "");
			retView.en("CHARACTER_SET_CLIENT", "utf8");
			retView.en("COLLATION_CONNECTION", "utf8_general_ci");
			return retView;
		}

		/// <summary>
		/// Builds a COLUMNS row. IsNullable and IsKey default to false and ColumnSize to 0, which
		/// fills both character lengths. After XSv.E, the two slots of numericStuff supply
		/// NUMERIC_PRECISION and NUMERIC_SCALE, and a slot equal to -1 leaves that entry off the
		/// row.
		/// </summary>
		private static XCW BuildColumnRow(XCW row, Int32 position, String actualSchema)
		{
			XCW retSchemaRow = YA.f();
			retSchemaRow.en("TABLE_CATALOG", "def");
			retSchemaRow.en("TABLE_SCHEMA", actualSchema);
			retSchemaRow.en("TABLE_NAME", XUG.Ci(row.LP("TableName"), ""));
			retSchemaRow.en("COLUMN_NAME", XUG.Ci(row.LP("ColumnName"), ""));
			retSchemaRow.en("ORDINAL_POSITION", (position + 1).ToString());
			Boolean isNullable = XUG.Ce(row.LP("IsNullable"), false);
			if (isNullable)
			{
				retSchemaRow.en("IS_NULLABLE", "YES");
			}
			else
			{
				retSchemaRow.en("IS_NULLABLE", "NO");
			}
			String colType = XUG.Ci(row.LP("DataType"), "");
			Int32[] numericStuff = new Int32[2];
			String dataType = XSv.E(colType, numericStuff);
			retSchemaRow.en("DATA_TYPE", dataType);
			Int32 columnSize = XUG.p(row.LP("ColumnSize"), 0);
			retSchemaRow.en("CHARACTER_MAXIMUM_LENGTH", columnSize.ToString());
			retSchemaRow.en("CHARACTER_OCTET_LENGTH", columnSize.ToString());
			if (numericStuff[0] != -1)
			{
				retSchemaRow.en("NUMERIC_PRECISION", numericStuff[0].ToString());
			}
			if (numericStuff[1] != -1)
			{
				retSchemaRow.en("NUMERIC_SCALE", numericStuff[1].ToString());
			}
			retSchemaRow.en("CHARACTER_SET_NAME", "utf8");
			retSchemaRow.en("COLLATION_NAME", "utf8_general_ci");
			retSchemaRow.en("COLUMN_TYPE", XSv.j(colType, columnSize, false));
			Boolean isKey = XUG.Ce(row.LP("IsKey"), false);
			if (isKey)
			{
				retSchemaRow.en("COLUMN_KEY", "PRI");
			}
			else
			{
				retSchemaRow.en("COLUMN_KEY", "");
			}
			retSchemaRow.en("EXTRA", "");
			retSchemaRow.en("PRIVILEGES", "");
			retSchemaRow.en("COLUMN_COMMENT", "");
			return retSchemaRow;
		}

		/// <summary>
		/// Turns a store column row into an XSi. When XUG.DB(lpTable) is false, lpTable replaces
		/// the column name; tL passes null, so no replacement happens there. For type codes 15, 253
		/// and 254 the size is multiplied by XSe.K(lpSupportLevel).w() when that object is
		/// non-null: a size of 10 with w() of 3 becomes 30. Key columns get 0x2, 0x4 and 0x200
		/// together, the scale is always 5, and any exception becomes XSF code 4.
		/// </summary>
		private XSi BuildMetaColumn(XCW row, String lpTable, Int32 lpSupportLevel)
		{
			XSi metaColumn = null;
			try
			{
				String tableName = XUG.Ci(row.LP("TableName"), "");
				String baseTableName = tableName;
				String colName = XUG.Ci(row.LP("ColumnName"), "");
				String baseColumnName = colName;
				if (!XUG.DB(lpTable))
				{
					colName = lpTable;
				}
				Int32 colSize = XUG.p(row.LP("ColumnSize"), 0);
				Int32 colType = XSv.Q(XUG.Ci(row.LP("DataType"), ""));

				switch (colType)
				{
					case 15:
					case 253:
					case 254:
						{
							XSe charSet = XSe.K(lpSupportLevel);
							if (charSet != null)
							{
								colSize *= charSet.w();
							}
						}
						break;
				}

				Int32 colOption = 0;
				Boolean isNullable = XUG.Ce(row.LP("IsNullable"), false);
				if (!isNullable)
				{
					colOption |= 0x00000001;
				}
				Boolean isKeyColumn = XUG.Ce(row.LP("IsKey"), false);
				if (isKeyColumn)
				{
					colOption |= 0x00000002;
					colOption |= 0x00000004;
					colOption |= 0x00000200;
				}

				Int32 colScale = 5;

				metaColumn = new XSi(colName, tableName, baseTableName,
						colName, baseColumnName, lpSupportLevel, colSize,
						colType, colOption, colScale);
			}
			catch (Exception ex)
			{
				throw new XSF(4, XUG.Wx(ex));
			}
			return metaColumn;
		}

	}
}
