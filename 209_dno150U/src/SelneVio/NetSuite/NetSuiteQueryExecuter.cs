using System;
using System.Windows.Forms;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using dno150U;

namespace SelneVio.NetSuite
{
	/// <summary>
	/// Provides utilities to retrieve data from a DataProvider for NetSuite.
	/// </summary>
	public class NetSuiteQueryExecuter
	{
		const Char CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR = ';';
		const Char CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS = '=';

		public event EventHandler<DataRowChangeEventArgs> GetRecord;
		public event EventHandler<DataTableClearEventArgs> GetSchema;
		public event EventHandler QueryFinished;

		NetSuiteConnectionStringBuilder connString = new NetSuiteConnectionStringBuilder();
		string _persistString = string.Empty;
		bool _executeCreateSchemaTableSuccess = false;
		Tc _connectionObj = new Tc("Excel Add-In");

		static NetSuiteQueryExecuter()
		{
			PcY.M("en");
		}

		/// <summary>
		/// Execute a parameterized select query.
		/// <param name="queryString">the SQL string to execute</param>
		/// <param name="paramNames">set of names of prepared parameters</param>
		/// <param name="paramValues">set of values of prepared parameters</param>
		/// <remarks>The order of parameters is determined by the queryString</remarks>
		/// </summary>
		public DataTable DoSelect(string queryString, string[] paramNames, string[] paramValues)
		{
			sK dataReader = null;

			try
			{
				// Fails before any query is built if the license is invalid; CheckLicense shows a
				// message box and then throws.
				CheckLicense();

				var parameterList = new List<TD>(); // Create the parameter list to be passed to query processor
				// Parameters are passed only when both arrays are non-null and of equal length;
				// otherwise the query runs with no parameters at all.
				if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length)
				{
					for (int i = 0; i < paramNames.Length; i++)
					{
						TD parameter = new TD(paramNames[i], paramValues[i]);
						parameterList.Add(parameter);
					}
				}

				dataReader = ExecuteQuery(queryString, parameterList, false);
				return GetTable(dataReader);
			}
			finally
			{
				// The reader is released even when reading or the license check throws.
				if (dataReader != null)
					dataReader.pD();
			}
		}

		/// <summary>
		/// Execute a parameterized insert query.
		/// <param name="insertString">the insert query</param>
		/// <param name="paramNames">set of names of prepared parameters</param>
		/// <param name="paramValues">set of values of prepared parameters</param>
		/// <remarks>The order of parameters is determined by the insertString</remarks>
		/// </summary>
		public int DoInsert(string insertString, string[] paramNames, string[] paramValues)
		{
			// Free editions cannot insert; the check throws before anything is sent.
			if (IsFreeVersion())
				// Until a license is needed for an INSERT, disable the ability in the trial version.
				throw gb.y("QueryException", "Ability to insert rows is not available in the trial version. A full license is required to enable inserts.");

			int rowsRetrieved = ExecuteNonQuery(insertString, paramNames, paramValues);

			return rowsRetrieved;
		}

		/// <summary>
		/// Execute a parameterized delete query.
		/// <param name="deleteString">the delete query</param>
		/// <param name="paramNames">set of names of prepared parameters</param>
		/// <param name="paramValues">set of values of prepared parameters</param>
		/// <remarks>The order of parameters is determined by the deleteString</remarks>
		/// </summary>
		public int DoDelete(string deleteString, string[] paramNames, string[] paramValues)
		{
			// Free editions cannot delete; the check throws before anything is sent.
			if (IsFreeVersion())
				// Until a license is needed for a DELETE, disable the ability in the trial version.
				throw gb.y("QueryException", "Ability to delete rows is not available in the trial version. A full license is required to enable deletes.");

			int rowsRetrieved = ExecuteNonQuery(deleteString, paramNames, paramValues);

			return rowsRetrieved;
		}

		/// <summary>
		/// Execute a parameterized update query.
		/// <param name="updateString">the update query</param>
		/// <param name="paramNames">set of names of prepared parameters</param>
		/// <param name="paramValues">set of values of prepared parameters</param>
		/// <remarks>The order of parameters is determined by the updateString</remarks>
		/// </summary>
		public int DoUpdate(string updateString, string[] paramNames, string[] paramValues)
		{
			// Free editions cannot update; the check throws before anything is sent.
			if (IsFreeVersion())
				// Until a license is needed for a UPDATE, disable the ability in the trial version.
				throw gb.y("QueryException", "Ability to update rows is not available in the trial version. A full license is required to enable updates.");

			int rowsRetrieved = ExecuteNonQuery(updateString, paramNames, paramValues);

			return rowsRetrieved;
		}

		/// <summary>
		/// Execute a stored procedure.
		/// <param name="storedProcedure">the stored procedure to execute</param>
		/// <param name="paramNames">set of names of prepared parameters</param>
		/// <param name="paramValues">set of values of prepared parameters</param>
		/// <remarks>The order of parameters is determined by the storedProcedure</remarks>
		/// </summary>
		public DataTable DoStoredProcedure(string storedProcedure, string[] paramNames, string[] paramValues)
		{
			sK dataReader = null;

			try
			{
				CheckLicense();

				var parameterList = new List<TD>(); // Create the parameter list to be passed to the sql command
				// Same rule as in DoSelect: mismatched or null arrays mean the procedure is called
				// with no parameters.
				if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length)
				{
					for (int i = 0; i < paramNames.Length; i++)
					{
						TD parameter = new TD(paramNames[i], paramValues[i]);
						parameterList.Add(parameter);
					}
				}

				dataReader = ExecuteQuery(storedProcedure, parameterList, true);

				return GetTable(dataReader);
			}
			catch
			{
				throw;
			}
			finally
			{
				if (null != dataReader)
					dataReader.pD();
			}
		}

		/// <summary>
		/// Tests connections through the data provider
		/// <exception cref="DbException">
		/// Any exception that occurs during the connection process
		/// </exception>
		/// </summary>
		public void TestConnection()
		{
			// Testing requires an already open connection; it is not opened here.
			if (!_connectionObj.Tz())
				throw gb.y("QueryException", "Connection could not be tested: Connection not open.");
			_connectionObj.ud();

			// Save a record of the current connection parameters
			// This ensures that if they are never saved to the worbook
			// that they will not be lost, and will instead just revert
			// back to the default.  This also guarantees that the
			// close dialog settings will remain between opening and
			// closing the dialog and do not have to explicitly be saved.
			_persistString = GetPersistFromConnection();
		}

		/// <summary>
		/// Gets all extended parameters added to the previous result set.
		/// </summary>
		public Hashtable GetLastResult()
		{
			Hashtable lastResultTable = new Hashtable();
			List<string> uniqueColumns = new List<string>();

			List<PbT> result = (List<PbT>)_connectionObj.ll(null);

			// A null or empty result gives an empty table rather than an exception.
			if (result == null || result.Count == 0)
			{
				return lastResultTable;
			}


			// Only the final entry of the result list is read; earlier entries are ignored.
			PbT lastResult = result[result.Count - 1];
			foreach (string column in lastResult.Ga())
			{
				var columnName = string.Empty;
				string col = column;
				columnName = col;

				// Only the part after the first colon is kept, so "a:Id" and "b:Id" both map to
				// "Id" and are listed once.
				if (col.Contains(":"))
				{
					columnName = col.Substring(col.IndexOf(":") + 1);
				}

				if (!uniqueColumns.Contains(columnName))
				{
					uniqueColumns.Add(columnName);
				}
			}

			//Construct lastResultTable
			foreach (var columnName in uniqueColumns)
			{
				// A column that occurs more than once in the last result is added once per
				// occurrence with a 1-based "#n" suffix, e.g. "Id#1" and "Id#2"; a single
				// occurrence keeps the bare name.
				if (lastResult.aV(columnName) > 1)
					for (int i = 1; i <= lastResult.aV(columnName); i++)
					{
						lastResultTable.Add(columnName + "#" + i, lastResult.iJ(columnName, i));
					}
				else
					lastResultTable.Add(columnName, lastResult.Gz(columnName));
			}

			return lastResultTable;
		}

		/// <summary>
		/// Retrieves a table that contains schema information for the table specified in the first restriction
		/// of the restrictions list.
		/// <param name="collection">the schema table type</param>
		/// <param name="restrictions">restrictions</param>
		/// <returns>
		/// A DataTable that contains schema information
		/// </returns>
		///<remarks>If the COLUMNS collection is requested, then the column descriptions for the table identified in the first restriction
		///will be returned</remarks>
		/// </summary>
		public DataTable GetSchemaTable(string collection, string[] restrictions)
		{
			PHn<PbT> result = null;
			var schemaTable = new DataTable();
			var tableName = string.Empty;
			if (collection.ToUpper() == "TABLES" || collection.ToUpper() == "VIEWS")
			{
				result = collection.ToUpper() == "TABLES" ? _connectionObj.yW(null) : _connectionObj.yt(null);

				schemaTable.Columns.Add("TableName");

				using (PHb<PbT> enumerator = result.X())
				{
					while (enumerator.MoveNext())
					{
						var row = enumerator.Current;
						var scRow = schemaTable.NewRow();

						scRow["TableName"] = row.Gz("TableName");
						schemaTable.Rows.Add(scRow);
					}
				}
			}
			else if (collection.ToUpper() == "COLUMNS")
			{
				// The COLUMNS collection needs at least one restriction; the first one is the
				// table name.
				tableName = restrictions[0];
				result = _connectionObj.yN(tableName);

				schemaTable.Columns.Add("ColumnName");
				schemaTable.Columns.Add("IsKey", Type.GetType("System.Boolean"));
				schemaTable.Columns.Add("ColumnSize");
				schemaTable.Columns.Add("DataType");
				schemaTable.Columns.Add("IsReadOnly", Type.GetType("System.Boolean"));
				schemaTable.Columns.Add("Description");

				using (PHb<PbT> enumerator = result.X())
				{
					while (enumerator.MoveNext())
					{
						var row = enumerator.Current;
						var scRow = schemaTable.NewRow();

						scRow["ColumnName"] = row.Gz("ColumnName");
						// Flags arrive as text and are true only for "TRUE" in any case; anything
						// else, including empty, is false.
						scRow["IsKey"] = row.Gz("IsKey").ToUpper() == "TRUE";
						scRow["ColumnSize"] = row.Gz("ColumnSize");
						scRow["DataType"] = row.Gz("DataType");
						scRow["IsReadOnly"] = row.Gz("IsReadOnly").ToUpper() == "TRUE";
						scRow["Description"] = row.Gz("Description");

						schemaTable.Rows.Add(scRow);
					}
				}
			}
			// Refreshes the persisted settings, since listing schema can change properties on the
			// connection.
			_persistString = GetPersistFromConnection();
			return schemaTable;
		}

		/// <summary>
		/// Retrieves a connection string builder
		/// <returns>
		/// Returns a DbConnectionStringBuilder
		/// </returns>
		/// </summary>
		public System.Data.Common.DbConnectionStringBuilder GetStringBuilder()
		{
			DbConnectionStringBuilder connStringBuilder = new NetSuiteConnectionStringBuilder();

			return connStringBuilder;
		}

		/// <summary>
		/// Executes a nonquery, deals with parameterized SQL queries
		/// <exception cref="DbException">
		/// Any exception that occurs while running the query
		/// </exception>
		/// </summary>
		int ExecuteNonQuery(string queryString, string[] paramNames, string[] paramValues)
		{
			sK reader = null;
			try
			{
				var parameterList = new List<TD>(); // Create the parameter list to be passed to the sql command
				// Same rule as in DoSelect: mismatched or null arrays mean the statement runs with
				// no parameters.
				if (paramNames != null && paramValues != null && paramNames.Length == paramValues.Length)
				{
					for (int i = 0; i < paramValues.Length; i++)
					{
						TD parameter = new TD(paramNames[i], paramValues[i]);
						parameterList.Add(parameter);
					}
				}

				reader = ExecuteQuery(queryString, parameterList, false);

				// Store current connection properties to memory if anything changed in the back stage
				_persistString = GetPersistFromConnection();

				// The row count depends on the reader kind; one kind reports a count, the other
				// only success, which becomes 1 or 0, and any other kind yields 0.
				if (reader is sU)
				{
					return (reader as sU).pt();
				}
				else if (reader is vg)
				{
					return (reader as vg).pi() ? 1 : 0;
				}
				return 0;
			}
			catch
			{
				throw;
			}
			finally
			{
				if (reader != null)
					reader.pD();
			}
		}

		/// <summary>
		/// Executes a query and returns an SqlDataReader, deals witsh prameterized queries
		/// <exception cref="DbException">
		/// Any exception that occurs while running the query
		/// </exception>
		/// </summary>
		sK ExecuteQuery(string sql, List<TD> parameterList, bool isStoredProcedure)
		{
			var s = new gH();
			s.b = new Tn();

			// Pass the connection object to the command to prevent needing to specify propeties in connection string
			s.awo = _connectionObj;
			s.b.A(_connectionObj);

			s.Y((PHn<TD>)parameterList);
			// Command type is set on both the command and the request holder and must stay in
			// agreement.
			s.b.I(sZ.k((isStoredProcedure) ? CommandType.StoredProcedure : CommandType.Text));
			s.awp = sZ.k((isStoredProcedure) ? CommandType.StoredProcedure : CommandType.Text);
			s.x = sZ.e(CommandBehavior.Default);

			sK reader = s.n(mX.f(sql));

			// Store current connection properties to memory if anything changed in the query schema properties
			_persistString = GetPersistFromConnection();

			return reader;
		}

		DataTable GetTable(sK set)
		{
			DataTable schemaTable = set.iz();
			DataTable dataTable = new DataTable();

			var columns = new List<string>();

			foreach (DataRow row in schemaTable.Rows)
			{
				var columnName = row["ColumnName"] as string;
				// Setting the ColumnName to an empty string causes it to default to Column1, Column2, etc.
				string uniqueColumnName = columnName;
				int num = 1;

				// A repeated column name gets a numeric suffix starting at 2, so two "Name"
				// columns become "Name" and "Name2"; a third becomes "Name3".
				while (dataTable.Columns.Contains(uniqueColumnName))
					uniqueColumnName = "" + columnName + ++num;

				DataColumn column = new DataColumn(uniqueColumnName);
				columns.Add(uniqueColumnName);

				var type = row["DataType"] as Type;

				// DateTime, TimeSpan and Guid columns are typed as object because the row loop
				// below stores them as strings or doubles rather than their own type.
				if (type == typeof(DateTime) ||
					type == typeof(TimeSpan) ||
					type == typeof(Guid))
					column.DataType = typeof(object);
				else
					column.DataType = type;

				dataTable.Columns.Add(column);
			}

			// Listeners get the schema table before any data row is read.
			if (GetSchema != null)
				GetSchema(this, new DataTableClearEventArgs(schemaTable));

			while (set.pb())
			{
				var row = dataTable.NewRow();

				for (int i = 0; i < columns.Count; i++)
				{
					var obj = set.pN(i);
					if (obj != null && obj.GetType().Equals(typeof(DateTime)))
					{
						var dateValue = (DateTime)obj;
						// A DateTime before year 1900 is stored as text rather than an OLE
						// Automation date; later dates become a double via ToOADate, e.g. noon on
						// 2 Jan 1900 gives 3.5.
						if (dateValue.Year < 1900)
						{
							row[i] = obj.ToString();
						}
						else
						{
							row[i] = dateValue.ToOADate();
						}
					}
					else if (obj != null && obj.GetType().Equals(typeof(TimeSpan)))
					{
						row[i] = obj.ToString();
					}
					else if (obj != null && obj.GetType().Equals(typeof(Guid)))
					{
						row[i] = obj.ToString();
					}
					else
						row[i] = obj ?? DBNull.Value;

				}

				dataTable.Rows.Add(row);

				// Each row is reported after it is added, so a handler sees it in the table.
				if (GetRecord != null)
					GetRecord(this, new DataRowChangeEventArgs(row, DataRowAction.Add));
			}

			// Moves the first key column to position 0 so it leads the output.
			if ((dataTable.PrimaryKey != null) && (dataTable.PrimaryKey.Length > 0))
				dataTable.PrimaryKey[0].SetOrdinal(0);

			if (QueryFinished != null)
				QueryFinished(this, new EventArgs());

			// The license is checked again after reading, so an expiry found here throws away the
			// data already read.
			CheckLicense();

			return dataTable;
		}

		/// <summary>
		/// Gets the connection string holding all persisted connection string properties
		/// <returns>
		/// Returns the persisted connection string as a string
		/// </returns>
		/// </summary>
		public String GetPersistString()
		{
			return _persistString;
		}


		/// <summary>
		/// Gets the array of connection properties to be encrypted.
		/// <returns>
		/// Returns the names of the connection properties to be encrypted
		/// </returns>
		/// </summary>
		public String[] GetEncryptProperties()
		{
			String[] result = new string[] { "FirewallPassword", "Password", "ProxyPassword" };
			return result;
		}


		/// <summary>
		/// Sets the connection string to use, typically used to refresh a connection and keep pivot tables and other objects updated (in latest Excel releases: anything XLC)
		/// <param name="connectionString">the connection string to set</param>
		/// </summary>
		public void SetConnectionString(string connnectionString, string persistString)
		{
			// Only updates the builder and persist string; the open connection is not changed
			// until Open runs again.
			connString.ConnectionString = connnectionString;
			_persistString = persistString;
		}

		/// <summary>
		/// Determines whether the connection is open.
		/// <returns>
		/// true if the connection is open; otherwise, false.
		/// </returns>
		/// </summary>
		public bool IsOpen()
		{
			return _connectionObj.Tz();
		}

		/// <summary>
		/// Closes the connection
		/// <exception cref="ArgumentException">
		/// Failed to close the connection
		/// </exception>
		/// </summary>
		public void Close()
		{

			try
			{
				_connectionObj.TH();
			}
			catch (Exception e)
			{
				throw sq.L(e);
			}
		}

		/// <summary>
		/// Opens the connection
		/// <exception cref="ArgumentException">
		/// Failed to open the connection
		/// </exception>
		/// </summary>
		public void Open()
		{
			try
			{
				CheckLicense();

				_connectionObj.r("AccountId", connString.AccountId);
				_connectionObj.r("AggregateColumnMode", connString.AggregateColumnMode);
				_connectionObj.r("AutoCache", connString.AutoCache.ToString());
				_connectionObj.r("CacheConnection", connString.CacheConnection);
				_connectionObj.r("CacheLocation", connString.CacheLocation);
				_connectionObj.r("CacheMetadata", connString.CacheMetadata.ToString());
				_connectionObj.r("FirewallPassword", connString.FirewallPassword);
				_connectionObj.r("FirewallPort", connString.FirewallPort);
				_connectionObj.r("FirewallServer", connString.FirewallServer);
				_connectionObj.r("FirewallType", connString.FirewallType);
				_connectionObj.r("FirewallUser", connString.FirewallUser);
				_connectionObj.r("IncludeChildTables", connString.IncludeChildTables.ToString());
				_connectionObj.r("IncludeCustomFieldColumns", connString.IncludeCustomFieldColumns.ToString());
				_connectionObj.r("IncludeCustomListTables", connString.IncludeCustomListTables.ToString());
				_connectionObj.r("IncludeCustomRecordTables", connString.IncludeCustomRecordTables.ToString());
				_connectionObj.r("IncludeReferenceColumns", connString.IncludeReferenceColumns);
				_connectionObj.r("Location", connString.Location);
				_connectionObj.r("Logfile", connString.Logfile);
				_connectionObj.r("LogoutUnknownSessions", connString.LogoutUnknownSessions.ToString());
				_connectionObj.r("MaximumConcurrentSessions", connString.MaximumConcurrentSessions);
				_connectionObj.r("MaxLogFileSize", connString.MaxLogFileSize);
				_connectionObj.r("NetsuiteMetadataFolder", connString.NetsuiteMetadataFolder);
				_connectionObj.r("Offline", connString.Offline.ToString());
				_connectionObj.r("Other", connString.Other);
				_connectionObj.r("Pagesize", connString.Pagesize);
				_connectionObj.r("Password", connString.Password);
				_connectionObj.r("ProxyAuthScheme", connString.ProxyAuthScheme);
				_connectionObj.r("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
				_connectionObj.r("ProxyPassword", connString.ProxyPassword);
				_connectionObj.r("ProxyPort", connString.ProxyPort);
				_connectionObj.r("ProxyServer", connString.ProxyServer);
				_connectionObj.r("ProxySSLType", connString.ProxySSLType);
				_connectionObj.r("ProxyUser", connString.ProxyUser);
				_connectionObj.r("QueryCache", connString.QueryCache);
				_connectionObj.r("Readonly", connString.Readonly.ToString());
				_connectionObj.r("RequestMemorizedTransactions", connString.RequestMemorizedTransactions.ToString());
				_connectionObj.r("RoleId", connString.RoleId);
				_connectionObj.r("SSLCert", connString.SSLCert);
				_connectionObj.r("Tables", connString.Tables);
				_connectionObj.r("Timeout", connString.Timeout);
				_connectionObj.r("UseAsyncServices", connString.UseAsyncServices.ToString());
				_connectionObj.r("User", connString.User);
				_connectionObj.r("UseSandbox", connString.UseSandbox.ToString());
				_connectionObj.r("UseSessions", connString.UseSessions.ToString());
				_connectionObj.r("UseUpserts", connString.UseUpserts.ToString());
				_connectionObj.r("Verbosity", connString.Verbosity);
				_connectionObj.r("Version", connString.Version);
				_connectionObj.r("WebServiceHost", connString.WebServiceHost);
				// Persisted "_persist" settings are applied after the builder's properties, so the
				// same key set here wins; values are trimmed and a missing value stays null.
				if (!String.IsNullOrEmpty(_persistString))
				{
					var optionsHash = sZ.d(_persistString);
					var keys = optionsHash.e();
					while (keys.Gl())
					{
						var csKey = keys.GF() as String;
						if (!string.IsNullOrEmpty(csKey) && csKey.StartsWith("_persist"))
						{
							var value = optionsHash.H(csKey) as String;
							if (value != null)
								value = value.Trim();
							_connectionObj.r(csKey, value);
						}
					}
				}
				// All properties must be set before this call opens the connection.
				_connectionObj.awg();
			}
			catch (ArgumentException)
			{
				throw;
			}
			catch (DbException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw sq.L(e);
			}
		}

		public static Attribute GetMyBrowsableAttribute()
		{
			Attribute atr = new MyBrowsableAttribute();
			return atr;
		}


		// This function will get all persisted values from connection and
		// return them in the form of a connection string
		string GetPersistFromConnection()
		{
			// Get a list of all persisted properties, and create a new connection
			// string using just those keys.
			StringBuilder persistString = new StringBuilder();

			using (PHb<string> result = _connectionObj.TK().X())
			{
				while (result.MoveNext())
				{
					string attribute = result.Current;
					// Only attributes starting with "_persist" are written, as key=value pairs
					// each ending in ';', e.g. "_persistA=1;_persistB=x;".
					if (!string.IsNullOrEmpty(attribute) && attribute.StartsWith("_persist"))
						persistString.Append(attribute + CONNECTION_ATTR_PERSIST_HASHTABLE_EQUALS + sZ.o(_connectionObj.U(attribute)) + CONNECTION_ATTR_PERSIST_HASHTABLE_SEPARATOR);
				}
			}

			return persistString.ToString();
		}

		/// <summary>
		/// Opens a form used to create a New Database Schema Element table such as a Procedure or Function
		/// </summary>
		public bool OpenCreateSchemaForm()
		{
			var form = new sF();

			// Without registered prefixes there is nothing to offer, so the form is not shown.
			if (PvD.a == null)
				return false;

			foreach (var procPrefix in PvD.a) // Must have entries to add input forms to
			{
				if (!Pcg.IY(_connectionObj.ui()))
				{
					var procedureName = sA.U(_connectionObj.ui()).Y(procPrefix.ToUpper());
					if (!Pcg.IY(procedureName))
						form.v(sL.P("EvdeFen Excel Add-In for NetSuite 2015", procedureName, "NetSuite"));
				}
				else
				{
					form.v(sL.P("EvdeFen Excel Add-In for NetSuite 2015", sA.e().Y(procPrefix.ToUpper()), "NetSuite"));
				}
			}

			// Add the event handler for if they click OK button.
			form.C(form_DefineTable);

			// Reset before showing the dialog; only a successful OK handler sets it to true.
			_executeCreateSchemaTableSuccess = false;

			form.ShowDialog();

			return _executeCreateSchemaTableSuccess;
		}

		/// <summary>
		/// Indicates the external ability to create SPs
		/// </summary>
		public static bool HaveCreateSchemaProcedure()
		{
			return ((PvD.a != null) && (PvD.a.Length > 0));
		}

		/// <summary>
		/// Indicates the external ability to update Views
		/// </summary>
		public static bool CanUpdateView()
		{
			return (PvD.G.j("CanUpdateView", false));
		}

		/// <summary>
		/// Indicates the identifier opening quote for the provider
		/// </summary>
		public static string GetIdentifierOpenQuote()
		{
			return PvD.G.e("IdentifierOpenQuote", "[");
		}


		/// <summary>
		/// Indicates the identifier closing quote for the provider
		/// </summary>
		public static string GetIdentifierCloseQuote()
		{
			return PvD.G.e("IdentifierCloseQuote", "]");
		}

		/// <summary>
		/// Function to allow user creation of database element
		/// Within the QP this allows subclasses to run their own
		/// database prepare for creation of a table, function, or
		/// stored procedure.
		/// </summary>
		void form_DefineTable(object sender, sc e)
		{
			try
			{
				var parameters = new List<TD>();
				foreach (var paramName in e.A().Keys)
					parameters.Add(new TD(paramName, e.A()[paramName]));

				// Definitions run as stored procedures; on failure the message goes back to the
				// form instead of being thrown.
				ExecuteQuery(e.H(), parameters, true);
				e.v(true);
				_executeCreateSchemaTableSuccess = true;
			}
			catch (Exception ex)
			{
				e.o(ex.Message);
			}
		}

		/// <summary>
		/// Returns trial status
		/// <returns>
		/// Returns true if this is a trial version
		/// </returns>
		/// </summary>
		public static bool IsTrialVersion()
		{
			bool isTrialVersion = false;
			bool isFreeVersion = false;

			CheckLicense(ref isTrialVersion, ref isFreeVersion);
			return isTrialVersion;
		}

		/// <summary>
		/// Returns Free version status
		/// <returns>
		/// Returns true if this is a Free version
		/// </returns>
		/// </summary>
		public static bool IsFreeVersion()
		{
			bool isTrialVersion = false;
			bool isFreeVersion = false;

			CheckLicense(ref isTrialVersion, ref isFreeVersion);
			return isFreeVersion;
		}

		/// <summary>
		/// Performs license verification without output variables
		/// </summary>
		static void CheckLicense()
		{
			bool isTrialVersion = false;
			bool isFreeVersion = false;
			CheckLicense(ref isTrialVersion, ref isFreeVersion);
		}

		/// <summary>
		/// Determines license type
		/// </summary>
		static void CheckLicense(ref bool isTrialVersion, ref bool isFreeVersion)
		{
			int iDays;
			string sErrorMessage = "";

			if (!Us.g(out sErrorMessage, out iDays))
			{
				if (String.IsNullOrEmpty(sErrorMessage))
					sErrorMessage = gb.d("The license for this product has already expired or is not valid");

				MessageBox.Show(sErrorMessage, gb.d("{0} Excel Add-In"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				throw gb.y("LicenseException:", sErrorMessage);
			}

			// A remaining period of 1 to 30 days counts as trial; 0, negative or over 30 does not.
			if (iDays > 0 && iDays <= 30)
				isTrialVersion = true;
			else
				isTrialVersion = false;

			// The edition is read from the message text returned by the license check, which on
			// success may be empty.
			var edition = UT.I(sErrorMessage);

			if ("FREE".Equals(edition))
				isFreeVersion = true;
			else
				isFreeVersion = false;
		}
	}
}
