/*
 * Implements the Sqlite operations. SqliteOp adds type codes, connection-string building and
 * driver selection to DbOpsBase; each subclass describes its inputs and outputs in Ao and does the
 * work in io. Each io follows the same path: build the connection string, which also applies
 * drivertype; choose gRU when the native driver is in use or gRI otherwise; pass provider,
 * connection string and credentials through k; set options; then make one final call.
 * SqliteInsertFeed keeps state across calls: io stores the item, the record map and an operation,
 * passes itself to H, and iz adds each insert count to insertedRows.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using MelmeTro;

namespace deo150k
{
	/// <summary>
	/// A subclass of DbOpsBase representing basic Sqlite operations.
	/// </summary>
	internal class SqliteOp : DbOpsBase
	{
		/// <summary>
		/// Set once by the static constructor: true only when the System.Data.SQLite connection
		/// type can be loaded by name, since Type.GetType returns null for a type it cannot find.
		/// </summary>
		private static bool nativeAvailable = false;

		static SqliteOp()
		{
			nativeAvailable = System.Type.GetType("System.Data.SQLite.SQLiteConnection,System.Data.SQLite") != null;
		}


		/// <summary>
		/// Compares the type name through gMg.l against four names: String gives 1, Integer 2,
		/// Double 3 and Blob 7. Any other name throws goB with the name, which ends the operation;
		/// dbKind is not used.
		/// </summary>
		protected internal override int ResolveParamType(int dbKind, string typeName)
		{
			int retVal;
			if (gMg.l(typeName, "String"))
			{
				retVal = 1;
			}
			else if (gMg.l(typeName, "Integer"))
			{
				retVal = 2;
			}
			else if (gMg.l(typeName, "Double"))
			{
				retVal = 3;
			}
			else if (gMg.l(typeName, "Blob"))
			{
				retVal = 7;
			}
			else {
				throw new goB("SqliteOps doesn't support the '" + typeName + "' parameter type.");
			}

			return retVal;
		}


		/// <summary>
		/// Calls ApplyDriverType first so that UseNative reflects this item's drivertype. A
		/// non-empty database path takes priority over conn. With the native driver it becomes a
		/// Data Source with the full path, synchronous=normal and WAL journal mode; otherwise it
		/// becomes a Version=3,uri=file: string. For example, data.db under current directory /app
		/// gives Data Source=/app/data.db;synchronous=normal;journal mode=WAL;.
		/// </summary>
		protected internal string GetConnectionString(gBB item)
		{
			ApplyDriverType(item);
			string database = item.yu(GetDatabase(item));
			string result2;
			if (database != null && !database.Equals(""))
			{
				if (UseNative())
				{
					result2 = "Data Source=" + System.IO.Path.GetFullPath(database) + ";synchronous=normal;journal mode=WAL;";
				}
				else
				{
					result2 = "Version=3,uri=file:" + System.IO.Path.GetFullPath(database);
				}
			}
			else
			{
				// Without a database, conn is required, and a null result from GetConn throws goB.
				string url = GetConn(item);
				if ((url == null))
				{
					throw new goB("Please provide database or dburl.");
				}
				// For the native driver, a conn in the Version=3,uri=file: form is rewritten to
				// Data Source=. The two settings are appended only when absent, so values the user
				// supplies are kept. For example, Version=3,uri=file:a.db becomes Data
				// Source=a.db;synchronous=normal;;journal mode=WAL;. For the managed driver, conn
				// is used unchanged.
				if (UseNative())
				{
					if (url.StartsWith("Version=3,uri=file:"))
					{
						url = url.Replace("Version=3,uri=file:", "Data Source=");
					}

					if (!url.Contains("synchronous"))
					{
						url += ";synchronous=normal;";
					}

					if (!url.Contains("journal mode"))
					{
						url += ";journal mode=WAL;";
					}
				}

				result2 = url;
			}

			return result2;
		}


		/// <summary>
		/// Adds the drivertype input, whose allowed values come from DriverTypes, after the
		/// standard inputs; the driver input is included, and conn and user are not required.
		/// </summary>
		protected internal string ConnectionInputsWithDriverType(string prefix, string defaultDriver, bool connRequired, bool userRequired)
		{
			string config = ConnectionInputs(prefix, defaultDriver, connRequired, userRequired);
			config += "<input name=drivertype desc='The driver type of .NET operations.' values='" + DriverTypes.Native + "," + DriverTypes.Managed + "," + DriverTypes.Either + "'/>";
			return config;
		}


		/// <summary>
		/// The comparison is exact and case-sensitive: Native forces the native driver, Managed
		/// forces the managed one, and Either or any other value leaves useNative as it was.
		/// Because useNative is an instance field, the choice carries over to later calls on the
		/// same object.
		/// </summary>
		protected internal void ApplyDriverType(gBB item)
		{
			string driverType = gos.hc(item.yg("drivertype"));
			if (driverType.Equals(DriverTypes.Native))
			{
				useNative = true;
			}
			else if (driverType.Equals(DriverTypes.Managed))
			{
				useNative = false;
			}
		}

		/// <summary>
		/// Starts from whether System.Data.SQLite was found, so Either or an absent drivertype uses
		/// native when available and managed otherwise. Choosing Native still selects gRU even when
		/// the library was not found.
		/// </summary>
		private bool useNative = nativeAvailable;

		protected internal bool UseNative()
		{
			bool _retVal_ = useNative;
			return _retVal_;
		}
	}

	/// <summary>
	/// Subclass of SqliteOp that deletes records in Sqlite.
	/// </summary>
	internal class SqliteDelete : SqliteOp, LY
	{
		/// <summary>
		/// Declares database as required and the conn inputs as optional; outputs are the
		/// rowsdeleted count and the table.
		/// </summary>
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Deletes the specified record from a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/><input name=rec:* desc='The record attributes that will be used for searching.' default=''/>" + NamespaceDecl("sqlite", "SqliteOps", "") + OutputDecl("sqlite", "rowsdeleted", "The number of rows deleted.") + OutputDecl("sqlite", "table", "The table affected by the delete.") + "</rsb:info>";
			return _retVal_;
		}

		/// <summary>
		/// The rec:* values, trimmed and keyed by lowercased name, go to S together with the
		/// rectype:* codes keyed the same way, so a type applies to the record attribute of the
		/// same name regardless of case. The 4 passed to the constructor and to GetRecTypes is the
		/// database kind used throughout these operations.
		/// </summary>
		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			op.n(GetTimeout(item));
			op.m(GetColumnMap(item));
			op.S(GetRecValues(item), GetRecTypes(4, item));
			op.U(item, GetTable(item));
		}
	}


	/// <summary>
	/// Subclass of SqliteOp that inserts a record from a feed.
	/// </summary>
	internal class SqliteInsertFeed : SqliteOp, LY, NI
	{
		/// <summary>
		/// Declares feed and rec:* as required; here the rec:* values name source feed fields
		/// rather than literal values.
		/// </summary>
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Inserts data from another MelmeTro feed into a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=feed desc='The URL to the source feed.' required=true/> <input name=rec:* desc='Attributes of the record that will be inserted. Values are the names of the source feed atttibutes.' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/>" + NamespaceDecl("sqlite", "SqliteOps", "") + OutputDecl("sqlite", "rowsinserted", "The number of rows inserted.") + OutputDecl("sqlite", "table", "The table affected by the insert.") + "</rsb:info>";
			return _retVal_;
		}

		/// <summary>
		/// These fields carry state from io into iz, and each call to io replaces them.
		/// </summary>
		private gRe insertOp = null;
		private string tableName = "";
		gBB currentItem = null;
		gsU recMap = null;
		int insertedRows = 0;

		/// <summary>
		/// The connection string is built first, so a missing database and conn throws before any
		/// state is stored.
		/// </summary>
		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			currentItem = item;
			recMap = GetRecValues(item);
			insertOp = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			insertOp.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			insertOp.l(false);
			insertOp.X(false);
			insertOp.n(GetTimeout(item));
			insertOp.m(GetColumnMap(item));
			tableName = GetTable(item);
			((gBD)(object)item).H(GetFeed(item), item.yL(), this, item.yL());
			// The reported table name is the value returned by insertOp.C().a, not the raw input,
			// and the message uses its lowercase form.
			string x = insertOp.C().a(tableName);
			item.Ai("table", x);
			item.Ai("rowsinserted", "" + insertedRows);
			item.Ad("Inserted in table: " + x.ToLower(), " New record was added.");
		}


		/// <summary>
		/// In each rec:* entry the key is the table column and the value names the feed field to
		/// copy; for example, rec:title=headline copies the feed's headline value into column
		/// title. A missing field throws goB, and a null recMap (no rec:* given) means nothing is
		/// inserted.
		/// </summary>
		public void iz(gKs feedItem)
		{
			if (recMap != null)
			{
				gsU row = new gsU();
				gsI iter = recMap.Y();
				while (iter.yQ())
				{
					string inField = (string)iter.yE();
					string outField = (string)recMap.F(inField);
					string value = (string)feedItem.vN(outField);
					if (value == null)
					{
						throw new goB("The feed field '" + outField + "' can't be found.");
					}

					row.F(inField, value);
				}

				// V is called on the shared operation before each row is set, with no type table,
				// and then J's count is added to the running total.
				insertOp.V();
				insertOp.S(row, null);
				insertedRows += insertOp.J(currentItem, tableName);
			}
		}
	}


	/// <summary>
	/// Subclass of SqliteOp that inserts a record.
	/// </summary>
	internal class SqliteInsert : SqliteOp, LY
	{
		/// <summary>
		/// Offers rectype:* with the four type names that ResolveParamType accepts.
		/// </summary>
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Inserts a record into a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=rec:* desc='Attributes of the record that will be inserted. Values are the names of the source feed atttibutes.' required=true/>" + RecTypeInput("String,Integer,Double,Blob", "String") + "<input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/>" + NamespaceDecl("sqlite", "SqliteOps", "") + OutputDecl("sqlite", "rowsinserted", "The number of rows inserted.") + OutputDecl("sqlite", "table", "The table affected by the insert.") + "</rsb:info>";
			return _retVal_;
		}

		/// <summary>
		/// Same setup as SqliteDelete but ends with J; the value J returns is not used here.
		/// </summary>
		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			op.n(GetTimeout(item));
			op.m(GetColumnMap(item));
			op.S(GetRecValues(item), GetRecTypes(4, item));
			op.J(item, GetTable(item));
		}
	}


	/// <summary>
	/// Subclass of SqliteOp that lists table columns.
	/// </summary>
	internal class SqliteListColumns : SqliteOp, LY
	{
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Lists the columns of a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + "<input name=table desc='Table (or view) to delete the record from.' required=true/>" + NamespaceDecl("sqlite", "SqliteOps", "") + OutputDecl("sqlite", "columnname", "The name of the column.") + OutputDecl("sqlite", "datatype", "The data type of the column.") + "</rsb:info>";
			return _retVal_;
		}

		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			// Uses xg with the name QueryColumns and an argument array whose third slot is the
			// table and whose last slot is a label; the other slots are null. No timeout or column
			// map is set for this operation.
			op.xg(item, "QueryColumns", new object[] { null, null, GetTable(item), null, "Column" });
		}
	}


	/// <summary>
	/// Subclass of SqliteOp that lists tables.
	/// </summary>
	internal class SqliteListTables : SqliteOp, LY
	{
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Lists the tables in the database.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + NamespaceDecl("sqlite", "SqliteOps", "") + OutputDecl("sqlite", "name", "The name of the table.") + "</rsb:info>";
			return _retVal_;
		}

		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			// Same pattern as the column listing, with a TABLE filter in the fourth slot and no
			// table argument.
			op.xg(item, "QueryTables", new object[] { null, null, null, new string[] { "TABLE" }, "Table" });
		}
	}


	/// <summary>
	/// Subclass of SqliteOp that lists views.
	/// </summary>
	internal class SqliteListViews : SqliteOp, LY
	{
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Lists the views in the database.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + NamespaceDecl("sqlite", "SqliteOps", "") + OutputDecl("sqlite", "name", "The name of the view.") + "</rsb:info>";
			return _retVal_;
		}

		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			// Same as the table listing except for the VIEW filter and the View label.
			op.xg(item, "QueryViews", new object[] { null, null, null, new string[] { "VIEW" }, "View" });
		}
	}


	/// <summary>
	/// Subclass of SqliteOp that executes input/output SQL statements.
	/// </summary>
	internal class SqliteExecute : SqliteOp, LY
	{
		/// <summary>
		/// Declares the numbered paramname, paramvalue and paramtype inputs, and wildcard outputs
		/// under the sqlite and sqliteblob prefixes.
		/// </summary>
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Executes a query against the database.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + "<input name=query desc='The SQL query string.' required=true/><input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' /><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' /><input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' /><input name='returnrows' desc='Indicates whether this SQL statement returns rows. For instance, SELECT queries or a stored proecedure can return rows, but an update will not. This attribute defaults to AUTO.' values='AUTO,YES,NO' default='AUTO' /><input name='paramname#' desc='Parameter names in the SQL statement.' required='false' /><input name='paramvalue#' desc='Parameter values in the SQL statement.' required='false' /><input name='bloboutpath' desc='The directory to output BLOB data files.' />" + ParamTypeInput("String,Integer,Double,Blob", "String") + NamespaceDecl("sqlite", "SqliteOps", "") + WildcardOutput("sqlite", "Output varies based upon the query.") + WildcardOutput("sqliteblob", "The path of blob data file.") + "</rsb:info>";
			return _retVal_;
		}

		/// <summary>
		/// Sets the timeout, paging, returnrows code and blob path before binding parameters, so
		/// all of them are in place when ij runs.
		/// </summary>
		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			op.n(GetTimeout(item));
			op.Y(GetFromRow(item));
			op.F(GetMaxRows(item));
			op.S(GetReturnRows(item));
			op.T(GetBlobOutPath(item));
			string[] names = GetParamNames(item);
			string[] vals = GetParamValues(item);
			// Names and values must have the same count or goB is thrown; types may be fewer.
			if (names.Length != vals.Length)
			{
				throw new goB("The number of param name and values are not match.");
			}

			int[] types = GetParamTypes(item, 4);
			// Indexes that have a paramtype pass the value through O with the type code and bind
			// it with a; past the end of the types, O(name, value) is used with no type. For
			// example, two names, two values and one paramtype give index 0 typed and index 1
			// untyped.
			for (int i = (0); i < vals.Length; i++)
			{
				string rname = null;
				if (i < names.Length)
				{
					rname = names[i];
				}

				string rval = vals[i];
				if ((i < types.Length))
				{
					int rtype = types[i];
					object rval2 = op.O(item, rval, rtype);
					op.a(rname, rval2, rtype);
				}
				else
				{
					op.O(rname, rval);
				}
			}

			// The result is set to Success and rowseffected is written only after ij returns; if
			// ij throws, neither is set.
			int rows = op.ij(item, GetQuery(item));
			item.Ai("result", "Success");
			item.Ai("rowseffected", "" + rows);
			item.yA();
		}
	}


	/// <summary> 
	/// Subclass of SqliteOp that executes SQL statements.
	/// </summary>
	internal class SqliteQuery : SqliteOp, LY
	{
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Executes a query against the database.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + "<input name=query desc='The SQL query string.' required=true/><input name=enforceparameterizedquery desc='Enforce the parameterized verification for the SQL statement.' source='enforce_paramaterized_query_global' /><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' /><input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' /><input name='returnrows' desc='Indicates whether this SQL statement returns rows. For instance, SELECT queries or a stored proecedure can return rows, but an update will not. This attribute defaults to AUTO.' values='AUTO,YES,NO' default='AUTO' /><input name='paramname#' desc='Parameter names in the SQL statement.' required='false' /><input name='paramvalue#' desc='Parameter values in the SQL statement.' required='false' /><input name='bloboutpath' desc='The directory to output BLOB data files.' />" + ParamTypeInput("String,Integer,Double,Blob", "String") + NamespaceDecl("sqlite", "SqliteOps", "") + WildcardOutput("sqlite", "Output varies based upon the query.") + WildcardOutput("sqliteblob", "The path of blob data file.") + "</rsb:info>";
			return _retVal_;
		}

		/// <summary>
		/// Same setup and parameter binding as SqliteExecute, but ends with X and writes no result
		/// attributes itself.
		/// </summary>
		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			op.n(GetTimeout(item));
			op.Y(GetFromRow(item));
			op.F(GetMaxRows(item));
			op.S(GetReturnRows(item));
			op.T(GetBlobOutPath(item));
			string[] names = GetParamNames(item);
			string[] vals = GetParamValues(item);
			if (names.Length != vals.Length)
			{
				throw new goB("The number of param name and values are not match.");
			}

			int[] types = GetParamTypes(item, 4);
			for (int i = (0); i < vals.Length; i++)
			{
				string rname = null;
				if (i < names.Length)
				{
					rname = names[i];
				}

				string rval = vals[i];
				if ((i < types.Length))
				{
					int rtype = types[i];
					object rval2 = op.O(item, rval, rtype);
					op.a(rname, rval2, rtype);
				}
				else
				{
					op.O(rname, rval);
				}
			}

			op.X(item, GetQuery(item));
		}
	}


	/// <summary>
	/// Subclass of SqliteOp that selects a record from a table or view.
	/// </summary>
	internal class SqliteSelect : SqliteOp, LY
	{
		/// <summary>
		/// Declares op:* with the comparison operators as allowed values and = as the default.
		/// </summary>
		public string Ao()
		{
			string _retVal_ = "<rsb:info desc='Selects a record from a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>" + ConnectionInputsWithDriverType("sqlite", "", false, false) + "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=cols desc='The columns that will constitute the result. These can be comma separated. Default (*) includes all columns.' default='*' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/><input name='fromrow' desc='Number of rows to skip from start.' required='false' default='0' /><input name='maxrows' desc='Maximum number of rows to return from the database. Set to -1 to get all results.' required='false' default='-1' /><input name=rec:* desc='The record attributes that will be used for searching.' default=''/><input name=op:* desc='The operator used to filter rows as per criteria specified using rec:*.' values='=, <>, >, <, >=, <=, LIKE' default='='/><input name=sort desc='The columns used to sort the result preceded with +/- for ascending or descending. These can be comma separated.'/><input name='bloboutpath' desc='The directory to output BLOB data files.' />" + NamespaceDecl("sqlite", "SqliteOps", "") + WildcardOutput("sqlite", "Output varies based upon the query.") + WildcardOutput("sqliteblob", "The path of blob data file.") + "</rsb:info>";
			return _retVal_;
		}

		public void io(gBB item)
		{
			string connectionString = GetConnectionString(item);
			gRe op = (UseNative()) ? (gRe)new gRU(4) : new gRI(4);
			op.k(GetProvider(item), connectionString, GetUser(item), GetPassword(item));
			op.n(GetTimeout(item));
			op.m(GetColumnMap(item));
			op.Y(GetFromRow(item));
			op.F(GetMaxRows(item));
			// The rec:* and op:* tables are both keyed by lowercased column name, so each op:col
			// applies to the rec:col of the same name; GetOperators returns null when no op:* is
			// given.
			op.K(GetRecValues(item), GetOperators(item), null);
			op.T(GetBlobOutPath(item));
			// 0 is the code that GetReturnRows produces for yes.
			op.S(0);
			// The cols and sort lists come from GetCsvList, so each is empty when its attribute is
			// absent; the * default for cols is declared only in Ao.
			op.a(item, GetTable(item), GetColumns(item), GetSortColumns(item));
		}
	}



}
