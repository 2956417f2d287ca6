/*
 * Routes SQL metadata queries, transactions and statement execution to one of several backend
 * data-access objects, chosen by matching the connection's provider name. BDataAccessProxy reads
 * every property from an incoming connection and picks a backend. It gives that backend a
 * ForwardedDataConnection holding a fixed subset of options, then forwards calls, filling a
 * default schema and trimming catalog or schema names from results. DataAccessPool builds and
 * connects backends the same way, caching them under a key made from provider and properties.
 * DbMultipleResultSet walks the results of one executed DbCommand, and DataAccessMessages holds
 * the message texts used for errors and logs.
 */
using System;
using System.IO;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using EvdeFen.Sql;
using System.Windows.Forms;
using System.Data;
using System.Drawing.Design;
using Microsoft.Win32;

namespace mivavik170B
{
	/// <summary>
	/// SetConnection must run before most members, since they call EnsureDataAccess and throw while
	/// no backend exists; the four flags and the backend it sets are reused by every later metadata
	/// call.
	/// </summary>
	internal class BDataAccessProxy : global::EvdeFen.Sql.IDataAccess, global::EvdeFen.Sql.IDataNode
	{
		/// <summary>
		/// Schema to use when a metadata caller passes null; only the DE and Dg branches of
		/// SetConnection set it, every other branch leaves it null.
		/// </summary>
		private string defaultSchema;
		/// <summary>
		/// When false, GetCatalogs returns an empty array and catalog names are cleared from
		/// metadata results.
		/// </summary>
		private bool supportsCatalogs;
		/// <summary>
		/// When false, GetSchemas returns an empty array and schema names are cleared from metadata
		/// results.
		/// </summary>
		private bool supportsSchemas;
		/// <summary>
		/// Backend chosen by SetConnection; it is replaced, not reused, each time a new connection
		/// is set.
		/// </summary>
		private global::EvdeFen.Sql.IDataAccess dataAccess = null;
		public BDataAccessProxy()
		{
		}

		/// <summary>
		/// Guard used by members that cannot give a neutral answer without a backend; the getters
		/// that return null or false skip it.
		/// </summary>
		private void EnsureDataAccess()
		{
			if (dataAccess == null)
			{
				throw new HY("RealDbDataAccessProxy", "Unknown DataAccess type.");
			}
		}

		/// <summary>
		/// Rewrites the array in place and returns that same array, so the caller's array holds the
		/// new objects. For example keepCatalog false and keepSchema true yields entries whose
		/// catalog is null but whose schema and other fields are copied.
		/// </summary>
		private global::EvdeFen.Sql.TableInfo[] StripTableNames(global::EvdeFen.Sql.TableInfo[] tables, bool keepCatalog, bool keepSchema)
		{
			// A null array passes through, and when both names are kept no copies are made at all.
			if (tables != null && !(keepCatalog && keepSchema))
			{
				for (int j = 0; j < tables.Length; j++)
				{
					global::EvdeFen.Sql.TableInfo tableInfo = tables[j];
					// Each entry is rebuilt, not edited, because only the constructor takes the
					// catalog and schema; every other field is copied across unchanged.
					tables[j] = new global::EvdeFen.Sql.TableInfo(keepCatalog ? tableInfo.GetCatalogName() : null, keepSchema ? tableInfo.GetSchemaName() : null, tableInfo.GetTableName(), tableInfo.GetTableType(), tableInfo.GetProperties(), tableInfo.GetRemark(), tableInfo.GetIsHidden(), tableInfo.GetExtraInfo());
				}
			}
			return tables;
		}

		/// <summary>
		/// Same in-place rule as StripTableNames, applied to procedure descriptions.
		/// </summary>
		private global::EvdeFen.Sql.SpInfo[] StripProcedureNames(global::EvdeFen.Sql.SpInfo[] procedures, bool keepCatalog, bool keepSchema)
		{
			if (procedures != null && !(keepCatalog && keepSchema))
			{
				for (int i = 0; i < procedures.Length; i++)
				{
					global::EvdeFen.Sql.SpInfo spInfo = procedures[i];
					procedures[i] = new global::EvdeFen.Sql.SpInfo(keepCatalog ? spInfo.GetCatalogName() : null, keepSchema ? spInfo.GetSchemaName() : null, spInfo.GetProcedureName(), spInfo.GetProcedureType(), spInfo.GetDescription(), spInfo.GetExtraInfo());
				}
			}
			return procedures;
		}

		/// <summary>
		/// Same in-place rule as StripTableNames; ordinal, type, size and flag fields are carried
		/// over, and only catalog and schema may be cleared.
		/// </summary>
		private global::EvdeFen.Sql.ColumnInfo[] StripColumnNames(global::EvdeFen.Sql.ColumnInfo[] columns, bool keepCatalog, bool keepSchema)
		{
			if (columns != null && !(keepCatalog && keepSchema))
			{
				for (int i = 0; i < columns.Length; i++)
				{
					global::EvdeFen.Sql.ColumnInfo columnInfo = columns[i];
					columns[i] = new global::EvdeFen.Sql.ColumnInfo(columnInfo.GetOrdinal(), columnInfo.GetId(), keepCatalog ? columnInfo.GetCatalogName() : null, keepSchema ? columnInfo.GetSchemaName() : null, columnInfo.GetTableName(), columnInfo.GetTableAlias(), columnInfo.GetColumnName(), columnInfo.GetColumnAlias(), columnInfo.GetDataType(), columnInfo.GetBinaryDataType(), columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(), columnInfo.GetDataTypeName(), columnInfo.GetIsDbGenerated(), columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), columnInfo.GetIsNullable(), columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(), columnInfo.GetDescription(), columnInfo.GetReference(), columnInfo.GetExtraInfo());
				}
			}
			return columns;
		}

		/// <summary>
		/// Same in-place rule as StripTableNames, applied to procedure parameter descriptions.
		/// </summary>
		private global::EvdeFen.Sql.SpParameterInfo[] StripParameterNames(global::EvdeFen.Sql.SpParameterInfo[] parameters, bool keepCatalog, bool keepSchema)
		{
			if (parameters != null && !(keepCatalog && keepSchema))
			{
				for (int i = 0; i < parameters.Length; i++)
				{
					global::EvdeFen.Sql.SpParameterInfo spParameterInfo = parameters[i];
					parameters[i] = new global::EvdeFen.Sql.SpParameterInfo(spParameterInfo.GetOrdinal(), spParameterInfo.GetId(), keepCatalog ? spParameterInfo.GetCatalogName() : null, keepSchema ? spParameterInfo.GetSchemaName() : null, spParameterInfo.GetProcedureName(), spParameterInfo.GetParameterName(), spParameterInfo.GetParamType(), spParameterInfo.GetDataType(), spParameterInfo.GetColumnSize(), spParameterInfo.GetPrecision(), spParameterInfo.GetScale(), spParameterInfo.GetIsNullable(), spParameterInfo.GetDataTypeName(), spParameterInfo.GetDescription(), spParameterInfo.GetExtraInfo());
				}
			}
			return parameters;
		}

		/// <summary>
		/// Chooses the default schema for the Dg backend. An explicit schema is used first, else
		/// the user or userid property; then any user or userid entry found inside a nested
		/// connection string replaces that choice. Unquoted results are upper-cased and quoted ones
		/// have the quotes removed.
		/// </summary>
		private string ResolveDb2Schema(string connectionString, wgM<string, string> properties, string schema)
		{
			// The property fallback runs only when no schema came in; a user key is preferred over
			// userid when both exist.
			if (schema == null)
			{
				if (properties.ContainsKey((object)"user"))
				{
					schema = properties.y("user");
				}
				else if (properties.ContainsKey((object)"userid"))
				{
					schema = properties.y("userid");
				}
			}
			// This scan is not gated on schema being null, so a nested user entry overrides both
			// the explicit schema and the property fallback.
			wTA keys = VD.ux<string, string>(properties);
			while (keys.rH())
			{
				string text = (string)keys.rQ();
				if (VD.Z(text, "connectionstring"))
				{
					try
					{
						// Any failure while parsing the nested value is rethrown below as HY
						// tagged with the backend name, which stops SetConnection before a backend
						// is assigned.
						wuw connectionProperties = kA.cH(properties.y(text));
						wTA innerKeys = connectionProperties.A();
						while (innerKeys.rH())
						{
							string text2 = (string)innerKeys.rQ();
							// If several matching keys are present, the one met last in the
							// enumeration wins.
							if (VD.vG(text2, "user") || VD.vG(text2, "userid"))
							{
								schema = (string)connectionProperties.C(text2);
							}
						}
					}
					catch (global::System.Exception ex)
					{
						throw new HY("DB2DataAccess", VD.lk(ex));
					}
				}
			}
			// A null schema stays null, so GetTables and the other metadata calls then pass the
			// caller's null on unchanged.
			if (schema != null)
			{
				// A quoted name keeps its case. For "Ab" wrapped in quotes the length is 4, so
				// wuo.F is called with indices 1 and 3, just inside the quotes.
				if (schema.StartsWith("\"") && schema.EndsWith("\""))
				{
					// A value made only of two quote marks, or a single quote mark that both
					// starts and ends the string, is kept as it is.
					if (schema.Length > 2)
					{
						schema = wuo.F(schema, 1, schema.Length - 1);
					}
				}
				else
				{
					// Unquoted names are upper-cased, so scott becomes SCOTT.
					schema = schema.ToUpper();
				}
			}
			return schema;
		}

		/// <summary>
		/// Chooses the default schema for the DE backend. It follows the same steps as
		/// ResolveDb2Schema, but its fallback keys are user and user id with a space, and parse
		/// errors are tagged OracleDataAccess.
		/// </summary>
		private string ResolveOracleSchema(string connectionString, wgM<string, string> properties, string schema)
		{
			if (schema == null)
			{
				if (properties.ContainsKey((object)"user"))
				{
					schema = properties.y("user");
				}
				else if (properties.ContainsKey((object)"user id"))
				{
					schema = properties.y("user id");
				}
			}
			// As in ResolveDb2Schema, a user entry inside a nested connection string replaces any
			// schema chosen so far.
			wTA keys = VD.ux<string, string>(properties);
			while (keys.rH())
			{
				string text = (string)keys.rQ();
				if (VD.Z(text, "connectionstring"))
				{
					try
					{
						wuw connectionProperties = kA.cH(properties.y(text));
						wTA innerKeys = connectionProperties.A();
						while (innerKeys.rH())
						{
							string text2 = (string)innerKeys.rQ();
							if (VD.vG(text2, "user") || VD.vG(text2, "user id"))
							{
								schema = (string)connectionProperties.C(text2);
							}
						}
					}
					catch (global::System.Exception ex)
					{
						throw new HY("OracleDataAccess", VD.lk(ex));
					}
				}
			}
			if (schema != null)
			{
				if (schema.StartsWith("\"") && schema.EndsWith("\""))
				{
					if (schema.Length > 2)
					{
						schema = wuo.F(schema, 1, schema.Length - 1);
					}
				}
				else
				{
					schema = schema.ToUpper();
				}
			}
			return schema;
		}

		/// <summary>
		/// Only the Dk, DV and VA backends receive RESET statements; ExecuteQuery answers for the
		/// rest itself.
		/// </summary>
		private bool SupportsReset()
		{
			if (dataAccess is Dk || dataAccess is DV || dataAccess is VA)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Names are lower-cased before storing, which matches the lower-casing in
		/// ForwardedDataConnection.GetConnectionProperty, so DateTimeStringFormat is stored and
		/// found as datetimestringformat.
		/// </summary>
		private static void SetOption(wuw options, string name, string value)
		{
			string text = name.ToLower();
			// A null value removes any earlier entry, so an option missing from the source
			// connection is not forwarded at all.
			if (value == null)
			{
				if (options.ContainsKey((object)text))
				{
					options.h(text);
				}
			}
			else
			{
				// A non-null value is written under the lower-cased name, replacing any earlier
				// value for it.
				options.w(text, value);
			}
		}

		/// <summary>
		/// Returns null rather than throwing when no connection has been set; GetAutoCommit and
		/// GetParent follow the same rule.
		/// </summary>
		public global::EvdeFen.Sql.DbOption GetDbOption()
		{
			if (dataAccess == null)
			{
				return null;
			}
			return dataAccess.GetDbOption();
		}

		public bool GetAutoCommit()
		{
			if (dataAccess == null)
			{
				return false;
			}
			return dataAccess.GetAutoCommit();
		}

		public void SetAutoCommit(bool value)
		{
			EnsureDataAccess();
			dataAccess.SetAutoCommit(value);
		}

		/// <summary>
		/// Fills in defaultSchema for a null schema but, unlike the other metadata calls, returns
		/// the backend's index list without clearing any names.
		/// </summary>
		public global::EvdeFen.Sql.IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			EnsureDataAccess();
			// An explicit schema, even an empty one, is passed through untouched; only null is
			// replaced.
			if (schema == null && defaultSchema != null)
			{
				schema = defaultSchema;
			}
			return dataAccess.GetIndexes(catalog, schema, table);
		}

		public void BeginTransaction()
		{
			EnsureDataAccess();
			dataAccess.BeginTransaction();
		}

		public void CommitTransaction()
		{
			EnsureDataAccess();
			dataAccess.CommitTransaction();
		}

		public void RollbackTransaction()
		{
			EnsureDataAccess();
			dataAccess.RollbackTransaction();
		}

		public int GetIsolationLevel()
		{
			EnsureDataAccess();
			return dataAccess.GetIsolationLevel();
		}

		public void SetIsolationLevel(int value)
		{
			EnsureDataAccess();
			dataAccess.SetIsolationLevel(value);
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Backends flagged without catalog support report no catalogs at all, even though the
		/// backend is not asked.
		/// </summary>
		public string[] GetCatalogs()
		{
			EnsureDataAccess();
			if (!supportsCatalogs)
			{
				return new string[0];
			}
			return dataAccess.GetCatalogs();
		}

		/// <summary>
		/// Returns an empty array, not null, when schemas are unsupported, so callers can iterate
		/// without a null check.
		/// </summary>
		public global::EvdeFen.Sql.SchemaInfo[] GetSchemas(string catalog)
		{
			EnsureDataAccess();
			if (!supportsSchemas)
			{
				return new global::EvdeFen.Sql.SchemaInfo[0];
			}
			return dataAccess.GetSchemas(catalog);
		}

		/// <summary>
		/// Default schema first, then names trimmed by the current support flags; with both flags
		/// true the backend's array comes back unchanged.
		/// </summary>
		public global::EvdeFen.Sql.TableInfo[] GetTables(string catalog, string schema, string table)
		{
			EnsureDataAccess();
			if (schema == null && defaultSchema != null)
			{
				schema = defaultSchema;
			}
			// The strip helpers accept a null array, so a null from the backend is returned as
			// null.
			return StripTableNames(dataAccess.GetTables(catalog, schema, table), supportsCatalogs, supportsSchemas);
		}

		public global::EvdeFen.Sql.TableInfo[] GetViews(string catalog, string schema, string table)
		{
			EnsureDataAccess();
			if (schema == null && defaultSchema != null)
			{
				schema = defaultSchema;
			}
			return StripTableNames(dataAccess.GetViews(catalog, schema, table), supportsCatalogs, supportsSchemas);
		}

		public global::EvdeFen.Sql.ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			EnsureDataAccess();
			if (schema == null && defaultSchema != null)
			{
				schema = defaultSchema;
			}
			return StripColumnNames(dataAccess.GetColumns(catalog, schema, table), supportsCatalogs, supportsSchemas);
		}

		public global::EvdeFen.Sql.SpInfo[] GetProcedures(string catalog, string schema, string table)
		{
			EnsureDataAccess();
			if (schema == null && defaultSchema != null)
			{
				schema = defaultSchema;
			}
			return StripProcedureNames(dataAccess.GetProcedures(catalog, schema, table), supportsCatalogs, supportsSchemas);
		}

		public global::EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			EnsureDataAccess();
			if (schema == null && defaultSchema != null)
			{
				schema = defaultSchema;
			}
			return StripParameterNames(dataAccess.GetProcedureParameters(catalog, schema, procedure), supportsCatalogs, supportsSchemas);
		}

		public global::EvdeFen.Sql.IResultSet PrepareQuery(global::EvdeFen.Sql.SQLQuery query)
		{
			EnsureDataAccess();
			return dataAccess.PrepareQuery(query);
		}

		/// <summary>
		/// Adds no timeout or parameter handling of its own; apart from RESET every query goes
		/// straight to the backend.
		/// </summary>
		public global::EvdeFen.Sql.IResultSet ExecuteQuery(global::EvdeFen.Sql.SQLQuery query, global::EvdeFen.Sql.QueryParameterCollection parameters, int queryTimeout)
		{
			EnsureDataAccess();
			// RESET is answered locally with new Ds(0) when the backend is not Dk, DV or VA, so
			// that backend never sees the statement.
			if (query.GetQuery().GetStatementType() == global::EvdeFen.Sql.StatementType.RESET && !SupportsReset())
			{
				return new Ds(0);
			}
			return dataAccess.ExecuteQuery(query, parameters, queryTimeout);
		}

		public void TestConnection()
		{
			EnsureDataAccess();
			dataAccess.TestConnection();
		}

		public void Connect()
		{
			EnsureDataAccess();
			dataAccess.Connect();
		}

		public void Disconnect()
		{
			EnsureDataAccess();
			dataAccess.Disconnect();
		}

		public global::EvdeFen.Sql.IDataAccess GetNext()
		{
			EnsureDataAccess();
			return dataAccess.GetNext();
		}

		/// <summary>
		/// Without a backend the parent is dropped silently; a backend created by a later
		/// SetConnection does not receive it.
		/// </summary>
		public void SetParent(global::EvdeFen.Sql.IDataNode parent)
		{
			if (dataAccess != null)
			{
				dataAccess.SetParent(parent);
			}
		}

		public global::EvdeFen.Sql.IDataNode GetParent()
		{
			if (dataAccess == null)
			{
				return null;
			}
			return dataAccess.GetParent();
		}

		/// <summary>
		/// Builds a new backend from the connection's properties. Any existing backend is
		/// disconnected first, with errors ignored. The provider name, schema and connection string
		/// are picked out while all properties are copied, then the first matching provider test
		/// decides the backend type and the two support flags.
		/// </summary>
		public void SetConnection(global::EvdeFen.Sql.IDataConnection connection)
		{
			// Disconnect failures are swallowed so a broken old backend cannot block switching to
			// the new connection.
			if (dataAccess != null)
			{
				try
				{
					dataAccess.Disconnect();
				}
				catch (global::System.Exception)
				{
				}
			}
			string text = null;
			string text2 = null;
			string text3 = null;
			wgM<string, string> properties = new wgM<string, string>();
			// The enumerator is disposed in the finally block even if reading a property throws
			// part way through.
			wgD<string> names = connection.ListConnectionPropertyNames();
			wuH<string> enumerator = names.u();
			try
			{
				while (enumerator.MoveNext())
				{
					string obj = enumerator.Current;
					string connectionProperty = connection.GetConnectionProperty(obj);
					// Every property is kept under its VD.vA form of the name, giving the schema
					// resolvers access to keys such as user and connectionstring.
					properties.R(VD.vA(obj), connectionProperty);
					// If more than one name matches the same test, the last one read wins for
					// provider name, schema or connection string.
					if (VD.vG(obj, "providername"))
					{
						text = connectionProperty;
					}
					else if (VD.vG(obj, "schema"))
					{
						text2 = connectionProperty;
					}
					else if (VD.vG(obj, "connectionstring"))
					{
						text3 = connectionProperty;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((global::System.IDisposable)enumerator).Dispose();
				}
			}
			wuw options = new wuw();
			// Cleared here so a default schema from a previous DE or Dg connection does not carry
			// over to another backend type.
			defaultSchema = null;
			// Branch order matters: the first provider test that accepts the name decides the
			// backend, so a name accepted by two tests always gets the earlier one.
			if (DA.n(text))
			{
				supportsCatalogs = true;
				supportsSchemas = true;
				dataAccess = new DA();
			}
			else if (DE.n(text))
			{
				supportsCatalogs = false;
				supportsSchemas = true;
				defaultSchema = ResolveOracleSchema(text3, properties, text2);
				dataAccess = new DE();
			}
			else if (DJ.R(text))
			{
				supportsCatalogs = false;
				supportsSchemas = false;
				dataAccess = new DJ();
			}
			else if (Dk.q(text))
			{
				supportsCatalogs = false;
				supportsSchemas = true;
				dataAccess = new Dk();
			}
			else if (Dx.D(text))
			{
				supportsCatalogs = true;
				supportsSchemas = true;
				dataAccess = new Dx();
			}
			else if (Dg.v(text))
			{
				supportsCatalogs = false;
				supportsSchemas = true;
				defaultSchema = this.ResolveDb2Schema(text3, properties, text2);
				dataAccess = new Dg();
			}
			else if (Dw.L(text))
			{
				supportsCatalogs = false;
				supportsSchemas = false;
				dataAccess = new Dw();
			}
			else if (DC.J(text))
			{
				supportsCatalogs = true;
				supportsSchemas = true;
				dataAccess = new DC();
			}
			else if (text.StartsWith("System.Data.CData."))
			{
				supportsCatalogs = true;
				supportsSchemas = true;
				dataAccess = new VA();
			}
			else
			{
				// Any provider name no test recognises falls back to DV, which receives the
				// provider name itself.
				supportsCatalogs = true;
				supportsSchemas = true;
				dataAccess = new DV(text);
			}
			// Only these eight settings reach the backend; any other property of the source
			// connection is not forwarded.
			SetOption(options, "convertdatetimetogmt", connection.GetConnectionProperty("convertdatetimetogmt"));
			SetOption(options, "DateTimeStringFormat", connection.GetConnectionProperty("DateTimeStringFormat"));
			SetOption(options, "BooleanAsBit", connection.GetConnectionProperty("BooleanAsBit"));
			SetOption(options, "QueryPassthrough", connection.GetConnectionProperty(xC.e));
			SetOption(options, "ignoretypeerrors", connection.GetConnectionProperty("ignoretypeerrors"));
			SetOption(options, "providername", text);
			SetOption(options, "connectionstring", text3);
			SetOption(options, "commandtimeout", connection.GetConnectionProperty("commandtimeout"));
			// The backend gets a fresh ForwardedDataConnection over the options map, sharing the
			// source connection's logger.
			dataAccess.SetConnection(new ForwardedDataConnection(options, connection.GetLogger()));
		}
	}

	/// <summary>
	/// Read-only connection given to backends: it answers property lookups from a fixed options map
	/// and a logger, while its metadata and function-lookup methods throw or return null.
	/// </summary>
	internal class ForwardedDataConnection : global::EvdeFen.Sql.IDataConnection
	{
		private global::EvdeFen.Sql.ILogger logger;
		private ow dateTimeSettings;
		/// <summary>
		/// The initial empty map is always replaced by the constructor's argument, which is stored
		/// as given.
		/// </summary>
		private wuw properties = new wuw();
		public ForwardedDataConnection(wuw value, global::EvdeFen.Sql.ILogger connectionLogger)
		{
			properties = value;
			logger = connectionLogger;
		}

		public string GetCatalogName()
		{
			return null;
		}

		public string GetSchemaName()
		{
			return null;
		}

		public wgD<string> ListConnectionPropertyNames()
		{
			return null;
		}

		/// <summary>
		/// The name is lower-cased before lookup, so entries must have been stored under lower-case
		/// names to be found.
		/// </summary>
		public string GetConnectionProperty(string value)
		{
			return (string)properties.C(value.ToLower());
		}

		public void SetConnectionProperty(string value, string value0)
		{
			throw new global::System.Exception("Not implemented");
		}

		/// <summary>
		/// These metadata methods always throw, so a backend that asks its connection for metadata
		/// gets an exception.
		/// </summary>
		public global::EvdeFen.Sql.TableInfo[] GetTables(string value, string value0, string value1)
		{
			throw new global::System.Exception("Not implemented");
		}

		public global::EvdeFen.Sql.TableInfo[] GetViews(string value, string value0, string value1)
		{
			throw new global::System.Exception("Not implemented");
		}

		public global::EvdeFen.Sql.ColumnInfo[] GetColumns(string value, string value0, string value1)
		{
			throw new global::System.Exception("Not implemented");
		}

		public global::EvdeFen.Sql.SpInfo[] GetProcedures(string value, string value0, string value1)
		{
			throw new global::System.Exception("Not implemented");
		}

		public global::EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(string value, string value0, string value1)
		{
			throw new global::System.Exception("Not implemented");
		}

		public void RegisterFunction(global::EvdeFen.Sql.IFunction value)
		{
		}

		public global::EvdeFen.Sql.IFunction ResolveFunction(string value)
		{
			throw new global::System.Exception("Not implemented");
		}

		public global::EvdeFen.Sql.IFunctionResolver GetFunctionResolver()
		{
			return null;
		}

		public global::EvdeFen.Sql.ILogger GetLogger()
		{
			return logger;
		}

		/// <summary>
		/// Built on first call and cached; later calls return the same object, so it reflects the
		/// properties present at that first call.
		/// </summary>
		public ow GetDateTimeSettings()
		{
			// No lock guards this check, so two threads reaching it together can each build a
			// settings object.
			if (this.dateTimeSettings == null)
			{
				this.dateTimeSettings = ow.S.m();
				// The GMT flag here comes from the global gwV.r configuration, not from this
				// connection's properties.
				this.dateTimeSettings.i(gwV.r.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.UseGMTForDates, false));
				// The same convertdatetimetogmt value is passed to both q and m.
				this.dateTimeSettings.q(ReadBoolean("convertdatetimetogmt", false));
				this.dateTimeSettings.m(ReadBoolean("convertdatetimetogmt", false));
				try
				{
					// Any failure in ow.YW("Current") or YC is ignored and the remaining settings
					// still apply.
					this.dateTimeSettings.YC(ow.YW("Current"));
				}
				catch (global::System.Exception)
				{
				}
				string text = GetConnectionProperty("DateTimeStringFormat");
				// When VD.vQ accepts the configured value, the fallback pattern gives millisecond
				// precision and a numeric offset such as +02:00.
				if (VD.vQ(text))
				{
					text = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
				}
				this.dateTimeSettings.G(text);
				this.dateTimeSettings.P(new string[0]);
				this.dateTimeSettings.X(default(ow.WK));
				this.dateTimeSettings.YY(ReadBoolean("BooleanAsBit", false));
			}
			return this.dateTimeSettings;
		}

		/// <summary>
		/// Any exception from the lookup or the conversion yields the supplied default, so a
		/// malformed flag never stops settings from being built.
		/// </summary>
		private bool ReadBoolean(string value, bool value0)
		{
			try
			{
				return VD.R(GetConnectionProperty(value), value0);
			}
			catch (global::System.Exception)
			{
				return value0;
			}
		}
	}

	/// <summary>
	/// Cache of connected backends shared by callers that name the same provider and properties;
	/// one lock on the map guards lookup, creation and teardown.
	/// </summary>
	internal class DataAccessPool
	{
		protected internal global::EvdeFen.Sql.ILogger logger;
		private wgM<string, global::EvdeFen.Sql.IDataAccess> dataAccesses = new wgM<string, global::EvdeFen.Sql.IDataAccess>();
		public DataAccessPool(global::EvdeFen.Sql.ILogger value)
		{
			this.logger = value;
		}

		/// <summary>
		/// Returns the cached backend for the key or creates, connects and caches a new one. For a
		/// new entry the same properties object given here is the one Create may add to.
		/// </summary>
		public global::EvdeFen.Sql.IDataAccess GetOrCreate(string providerName, wuw properties)
		{
			string key = BuildKey(providerName, properties);
			global::EvdeFen.Sql.IDataAccess dataAccess;
			// The lock is held through Create and Connect, so concurrent callers wait while a slow
			// connection opens.
			lock (this.dataAccesses)
			{
				if (this.dataAccesses.ContainsKey((object)key))
				{
					dataAccess = this.dataAccesses.y(key);
				}
				else
				{
					// If Connect throws, the exception leaves the lock and nothing is cached, so
					// the next call tries again.
					dataAccess = this.Create(providerName, properties);
					dataAccess.Connect();
					// Stored only after a successful Connect, so every cached backend has been
					// connected at least once.
					this.dataAccesses.R(key, dataAccess);
				}
			}
			return dataAccess;
		}

		/// <summary>
		/// Same provider tests and order as BDataAccessProxy.SetConnection, but no support flags or
		/// default schema are set. Being virtual, a subclass can replace how backends are chosen.
		/// </summary>
		public virtual global::EvdeFen.Sql.IDataAccess Create(string providerName, wuw properties)
		{
			global::EvdeFen.Sql.IDataAccess dataAccess = null;
			if (DA.n(providerName))
			{
				dataAccess = new DA();
			}
			else if (DE.n(providerName))
			{
				// For DE the caller's properties object gains StoresUpperCaseIdentifiers=true when
				// it lacks that key; the change is visible to the caller and to the forwarded
				// connection.
				if (!properties.ContainsKey((object)"StoresUpperCaseIdentifiers"))
				{
					properties.w("StoresUpperCaseIdentifiers", "true");
				}
				dataAccess = new DE(providerName);
			}
			else if (DJ.R(providerName))
			{
				dataAccess = new DJ();
			}
			else if (Dk.q(providerName))
			{
				dataAccess = new Dk();
			}
			else if (Dx.D(providerName))
			{
				dataAccess = new Dx();
			}
			else if (Dg.v(providerName))
			{
				dataAccess = new Dg();
			}
			else if (Dw.L(providerName))
			{
				dataAccess = new Dw();
			}
			else if (DC.J(providerName))
			{
				dataAccess = new DC();
			}
			else if (providerName.StartsWith("System.Data.CData."))
			{
				dataAccess = new VA();
			}
			else
			{
				dataAccess = new DV(providerName);
			}
			// The properties are handed on without the lower-casing SetOption applies, and the
			// pool's logger is used.
			dataAccess.SetConnection(new ForwardedDataConnection(properties, this.logger));
			return dataAccess;
		}

		/// <summary>
		/// Disconnects every cached backend, ignoring individual failures, so one bad backend does
		/// not stop the others from closing.
		/// </summary>
		public void DisconnectAll()
		{
			lock (this.dataAccesses)
			{
				wTA keys = this.dataAccesses.m();
				while (keys.rH())
				{
					string key = (string)keys.rQ();
					global::EvdeFen.Sql.IDataAccess dataAccess = this.dataAccesses.y(key);
					try
					{
						dataAccess.Disconnect();
					}
					catch (global::System.Exception)
					{
					}
				}
				// Clearing after the loop means the next GetOrCreate for any key creates and
				// connects a new backend.
				this.dataAccesses.Clear();
			}
		}

		/// <summary>
		/// The key starts with the provider name, when VD.vQ does not accept it, followed by each
		/// property written as name='value'; in the order VD.lm returns. With provider P and one
		/// property host=x the pieces are P, a separator and host='x'; before VD.vJ is applied.
		/// </summary>
		private static string BuildKey(string providerName, wuw properties)
		{
			wuq builder = new wuq();
			if (!VD.vQ(providerName))
			{
				builder.rp(providerName);
			}
			wuq propertyBuilder = new wuq();
			if (properties != null)
			{
				wgD<string> names = new wgD<string>();
				wTA keys = properties.A();
				while (keys.rH())
				{
					names.Add((string)keys.rQ());
				}
				// The names are gathered first and passed through VD.lm so the key does not depend
				// on the map's own enumeration order.
				string[] sortedNames = VD.lm(names.T());
				foreach (string name in sortedNames)
				{
					// Values are not escaped, so a quote inside a value becomes part of the key
					// text as it is.
					propertyBuilder.rp(name).rp("='").rp((string)properties.C(name)).rp("';");
				}
			}
			// The separator is added only when both parts are non-empty, so a key with no provider
			// name has no leading separator.
			if (propertyBuilder.C() > 0)
			{
				if (builder.C() > 0)
				{
					builder.rp(";");
				}
				builder.rp(propertyBuilder.ToString());
			}
			// The final string goes through VD.vJ, and that result is the pool key.
			return VD.vJ(builder.ToString());
		}
	}

	/// <summary>
	/// Runs the command at construction and exposes its results one at a time; navigation and
	/// metadata go to the DM wrapper for the current result, and Close also disconnects the owning
	/// data access.
	/// </summary>
	internal class DbMultipleResultSet : global::EvdeFen.Sql.IResultSet, global::EvdeFen.Sql.IMultipleResultSet
	{
		private Vf dataAccess;
		private global::System.Data.Common.DbDataReader reader = null;
		private DM current = null;
		/// <summary>
		/// Starts at -1 and is set only by the constructor, when the first result has no columns.
		/// </summary>
		private int rowsAffected = -1;
		/// <summary>
		/// Passed through DM.J each time a new DM wraps a result; nothing in this class changes it
		/// from true.
		/// </summary>
		private bool resultOption = true;
		protected internal global::System.Data.Common.DbCommand command = null;
		/// <summary>
		/// The reader is opened here, so command errors are thrown by the constructor rather than
		/// by the first Next.
		/// </summary>
		public DbMultipleResultSet(global::System.Data.Common.DbCommand dbCommand, Vf value)
		{
			command = dbCommand;
			dataAccess = value;
			global::System.Data.Common.DbDataReader dataReader = command.ExecuteReader();
			reader = dataReader;
			// A first result with columns gets a DM wrapper; otherwise it is treated as a
			// statement result and only its affected-row count is kept.
			if (dataReader.FieldCount > 0)
			{
				current = new DM((global::System.Data.IDataReader)dataReader, -1, dataAccess);
				current.J(resultOption);
			}
			else
			{
				// With no current wrapper, Next, Previous and Absolute return false and
				// GetMetadata returns null.
				rowsAffected = dataReader.RecordsAffected;
			}
		}

		/// <summary>
		/// Provider exceptions are wrapped in HY tagged RealMultipleResultSet; Next, Absolute and
		/// GetMetadata use the same wrapping.
		/// </summary>
		public bool Previous()
		{
			try
			{
				if (current != null)
				{
					return current.Previous();
				}
			}
			catch (global::System.Exception ex)
			{
				throw new HY("RealMultipleResultSet", wMN.oS(ex));
			}
			return false;
		}

		public bool Next()
		{
			try
			{
				if (current != null)
				{
					return current.Next();
				}
			}
			catch (global::System.Exception ex)
			{
				throw new HY("RealMultipleResultSet", wMN.oS(ex));
			}
			return false;
		}

		public bool Absolute(int value)
		{
			try
			{
				if (current != null)
				{
					return current.Absolute(value);
				}
			}
			catch (global::System.Exception ex)
			{
				throw new HY("RealMultipleResultSet", wMN.oS(ex));
			}
			return false;
		}

		/// <summary>
		/// Closes the current wrapper, then the reader, then disconnects the data access given to
		/// the constructor, so the result set ends that connection's use.
		/// </summary>
		public void Close()
		{
			if (current != null)
			{
				current.Close();
			}
			reader.Close();
			try
			{
				// Only the disconnect step wraps its errors, in HY tagged CacheResultSet; a
				// failure from either close call propagates unwrapped.
				dataAccess.Disconnect();
			}
			catch (global::System.Exception ex)
			{
				throw new HY("CacheResultSet", wMN.oS(ex));
			}
		}

		public global::EvdeFen.Sql.ColumnInfo[] GetMetadata()
		{
			try
			{
				if (current != null)
				{
					return current.GetMetadata();
				}
			}
			catch (global::System.Exception ex)
			{
				throw new HY("RealMultipleResultSet", wMN.oS(ex));
			}
			return null;
		}

		/// <summary>
		/// Both GetValue overloads use current directly, so they need a row-bearing result to be
		/// current.
		/// </summary>
		public object GetValue(int value)
		{
			return current.GetValue(value);
		}

		public object GetValue(int value, int value0)
		{
			return current.GetValue(value, value0);
		}

		public int GetColumnCount()
		{
			if (current != null)
			{
				return current.GetColumnCount();
			}
			return 0;
		}

		/// <summary>
		/// Uses the wrapper's count while one exists, else the value captured by the constructor,
		/// which is -1 when the first result had columns.
		/// </summary>
		public int GetRowsAffected()
		{
			if (current != null)
			{
				return current.GetRowsAffected();
			}
			return rowsAffected;
		}

		public void AddNextPageWatcher(global::EvdeFen.Sql.INextPageWatcher value)
		{
		}

		/// <summary>
		/// Moves the shared reader to its next result and wraps it, whether or not it has columns;
		/// returns false and drops the wrapper once results run out.
		/// </summary>
		public bool NextResult()
		{
			if (reader != null && reader.NextResult())
			{
				current = new DM((global::System.Data.IDataReader)reader, -1, dataAccess);
				current.J(resultOption);
			}
			else
			{
				current = null;
			}
			return current != null;
		}
	}

	/// <summary>
	/// Message table for data-access errors and logs. Each key maps to text equal to itself, and
	/// lookups fall back to the key when nothing matches.
	/// </summary>
	internal class DataAccessMessages : wu
	{
		/// <summary>
		/// Keys are the composite-format templates themselves, so {0}, {1} and {2} placeholders
		/// must stay in step between key and text.
		/// </summary>
		private wgM<string, string> messages = null;
		protected internal DataAccessMessages()
		{
			messages = new wgM<string, string>();
			messages.R("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
			messages.R("The IDataConnection must be set.", "The IDataConnection must be set.");
			messages.R("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
			messages.R("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
			messages.R("The query string is empty.", "The query string is empty.");
			messages.R("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
			messages.R("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
			messages.R("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
			messages.R("'{0}' operation is not supported in '{1}' database.", "'{0}' operation is not supported in '{1}' database.");
			messages.R("The create '{0}' temp table operation failed.", "The create '{0}' temp table operation failed.");
			messages.R("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
			messages.R("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
			messages.R("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
			messages.R("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
			messages.R("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
			messages.R("Started transaction", "Started transaction");
			messages.R("Ended transaction", "Ended transaction");
			messages.R("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");
			messages.R("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
			messages.R("Column name '{0}' does not match the name '{1}' found in the cache.", "Column name '{0}' does not match the name '{1}' found in the cache.");
			messages.R("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
			messages.R("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
			messages.R("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");
			messages.R("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
		}

		/// <summary>
		/// Returns s unchanged unless x equals HC.Q and the table has s; so an unknown key, or any
		/// other x, still yields usable text.
		/// </summary>
		public string z(string x, string s)
		{
			string result = s;
			// For x equal to HC.Q the stored text replaces s; because each value matches its key,
			// known keys currently come back unchanged.
			if (x.Equals(HC.Q))
			{
				string text = messages.y(s);
				if (text != null)
				{
					result = text;
				}
			}
			return result;
		}

		public static string Format(string value, params object[] i)
		{
			return HC.Y(Instance, value, i);
		}

		/// <summary>
		/// The name gets DataAccess appended before HC.e builds the exception, so Oracle becomes
		/// OracleDataAccess.
		/// </summary>
		public static HY CreateException(string value, string value0, params object[] i)
		{
			return HC.e(Instance, ToDataAccessName(value), value0, i);
		}

		private static string ToDataAccessName(string value)
		{
			return value + "DataAccess";
		}

		/// <summary>
		/// Single shared table used by Format and CreateException; the table is filled once, when
		/// this instance is constructed.
		/// </summary>
		public static DataAccessMessages Instance = new DataAccessMessages();
	}
}
