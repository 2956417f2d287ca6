/*
 * Answers metadata, transaction and table-definition requests for a connection by running named
 * schema scripts and reading their result rows, and uses an inner provider either as a fallback or
 * as a second source merged into the results. Most requests follow the same path: ResolveScript
 * looks up a script such as sys_transaction, sys_tables or sys_indexes, an FPS object is filled
 * with the caller's filters, QueryRecords runs the script, and each returned row becomes an info
 * object. GetItemOptions sends CREATE, DROP and ALTER TABLE statements to sys_tables, and sends
 * other statements to sys_data.rsd or sys_call.rsd. The instance keeps a cached verb mask in
 * supportedVerbs and a re-entry flag, generatingSchemaFiles, for schema-file generation in
 * GetProcedures and Close. All instances share the static COProperties list used by BuildColumns.
 */
namespace QueryRewriting {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using EvdeFen.Sql;
	
	/// <summary>
	/// Provides metadata, transaction and table definition operations through schema scripts,
	/// falling back to an inner provider.
	/// </summary>
	internal class MetadataConnection : ProviderBase2 {
		/// <summary>
		/// Shared by all instances and filled once by InitColumnPropertyNames; BuildColumns passes
		/// it to its ValueReader, whereas every other ValueReader in this class is built with null.
		/// </summary>
		private static string[] COProperties;
		/// <summary>
		/// Set while GetProcedures or Close generate schema files and reset in their finally
		/// blocks; a nested call made while it is set skips generation instead of starting it
		/// again.
		/// </summary>
		private bool generatingSchemaFiles = false;
		/// <summary>
		/// -1 means not yet parsed; GetItemOptions fills it from the first data script whose loader
		/// exposes a methods attribute and reuses the value for later CheckUpdatability calls,
		/// whatever script those calls resolve.
		/// </summary>
		private int supportedVerbs = -1;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public MetadataConnection(IConnectionHost host, IQuerySource source) : base((ConnectionBase)(object)host, source) {
		}
		
		/// <summary>
		/// Resolves the location of a schema script, or null when the script does not exist.
		/// </summary>
		private string ResolveScript(string name) {
			// The lookup name is the script name plus .rsd, so "sys_tables" is resolved as
			// "sys_tables.rsd" through the builder; the returned location combines the resolved
			// file's L with that same file name through uX.
			string fileName = name + ".rsd";
			ObjectInfo file = this.GetBuilder().ResolveFile(fileName);
			// The null returned here is what lets each caller choose between the script path and
			// the inner provider or an error.
			if (file == null) {
				return null;
			}
			return StringUtil2.uX(file.L, fileName);
		}
		
		/// <summary>
		/// With sys_transaction, sends Verb GETAUTOCOMMIT and passes the first row's autocommit
		/// value to uD with true as the fallback argument; without the script the inner provider
		/// answers. With neither, or when the result is null or ra() is not above zero, the method
		/// returns true.
		/// </summary>
		public override bool IsOpen() {
			string sys_transaction = this.ResolveScript("sys_transaction");
			if (!StringUtil2.CZ(sys_transaction)) {
				// Use the sys_transaction script if it is defined in the schema.
				FPS aevalue = new FPS();
				aevalue.b("Verb", "GETAUTOCOMMIT");
				ResultList<ResultRow> rs = this.QueryRecords(null, null, null, 0, sys_transaction, aevalue, 0, (ActionKind)1);
				// Both the null check and the ra() test run before LB(0), so an empty or missing
				// result falls through to the final return instead of reading a row that is not
				// there.
				if (rs != null && rs.ra() > 0) {
					return StringUtil2.uD(rs.LB(0).Br("autocommit"), true);
				}
			} else {
				if (this.InnerProvider != null) {
					return this.InnerProvider.IsOpen();
				}
			}
			return true;
		}
		
		/// <summary>
		/// With sys_transaction, sends Verb SETAUTOCOMMIT and AutoCommit as the text "true" or
		/// "false" taken from enabled, and discards the result; otherwise SetReadOnly is forwarded,
		/// and with no inner provider nothing happens.
		/// </summary>
		public override void SetReadOnly(System.Boolean enabled) {
			string sys_transaction = this.ResolveScript("sys_transaction");
			if (!StringUtil2.CZ(sys_transaction)) {
				// Use the sys_transaction script if it is defined in the schema.
				FPS aevalue = new FPS();
				aevalue.b("Verb", "SETAUTOCOMMIT");
				aevalue.b("AutoCommit", enabled ? "true" : "false");
				this.QueryRecords(null, null, null, 0, sys_transaction, aevalue, 0, (ActionKind)1);
			} else {
				if (this.InnerProvider != null) {
					this.InnerProvider.SetReadOnly(enabled);
				}
			}
		}
		
		/// <summary>
		/// With sys_transaction, sends Verb BEGIN and ignores the result; without the script it
		/// calls Rollback on the inner provider, and with neither it does nothing. The script path
		/// and the forwarded call differ, so a change to one does not carry over to the other.
		/// </summary>
		public override void Rollback() {
			string sys_transaction = this.ResolveScript("sys_transaction");
			if (!StringUtil2.CZ(sys_transaction)) {
				// Use the sys_transaction script if it is defined in the schema.
				FPS aevalue = new FPS();
				aevalue.b("Verb", "BEGIN");
				this.QueryRecords(null, null, null, 0, sys_transaction, aevalue, 0, (ActionKind)1);
			} else {
				if (this.InnerProvider != null) {
					this.InnerProvider.Rollback();
				}
			}
		}
		
		/// <summary>
		/// Same pattern with Verb COMMIT on the script path and Lock on the inner provider.
		/// </summary>
		public override void Lock() {
			string sys_transaction = this.ResolveScript("sys_transaction");
			if (!StringUtil2.CZ(sys_transaction)) {
				// Use the sys_transaction script if it is defined in the schema.
				FPS aevalue = new FPS();
				aevalue.b("Verb", "COMMIT");
				this.QueryRecords(null, null, null, 0, sys_transaction, aevalue, 0, (ActionKind)1);
			} else {
				if (this.InnerProvider != null) {
					this.InnerProvider.Lock();
				}
			}
		}
		
		/// <summary>
		/// Same pattern with Verb ROLLBACK on the script path and Unlock on the inner provider.
		/// </summary>
		public override void Unlock() {
			string sys_transaction = this.ResolveScript("sys_transaction");
			if (!StringUtil2.CZ(sys_transaction)) {
				// Use the sys_transaction script if it is defined in the schema.
				FPS aevalue = new FPS();
				aevalue.b("Verb", "ROLLBACK");
				this.QueryRecords(null, null, null, 0, sys_transaction, aevalue, 0, (ActionKind)1);
			} else {
				if (this.InnerProvider != null) {
					this.InnerProvider.Unlock();
				}
			}
		}
		
		/// <summary>
		/// Gets the transaction-isolation level of this connection.
		/// </summary>
		public override int GetVersion() {
			// No script is consulted here; the value comes only from the inner provider, and -1 is
			// returned when there is none.
			if (this.InnerProvider != null) {
				return this.InnerProvider.GetVersion();
			} else {
				return -1;
			}
		}
		
		/// <summary>
		/// Only the script path checks the level; without sys_transaction the level goes to the
		/// inner provider unchecked, and with neither the call does nothing.
		/// </summary>
		public override void SetLevel(int level) {
			string sys_transaction = this.ResolveScript("sys_transaction");
			if (!StringUtil2.CZ(sys_transaction)) {
				// Use the sys_transaction script if it is defined in the schema.
				FPS aevalue = new FPS();
				aevalue.b("Verb", "SETISOLATIONLEVEL");
				// Maps System.Data.IsolationLevel values to the text the script receives:
				// Unspecified shares the REPEATABLE READ branch, and any other value, such as
				// Snapshot or Chaos, throws with code 10 before the script runs.
				switch (level) {
				
				case (int)IsolationLevel.ReadUncommitted:
					aevalue.b("IsolationLevel", "READ UNCOMMITTED");
					break;
				case (int)IsolationLevel.Unspecified:
				case (int)IsolationLevel.RepeatableRead:
					aevalue.b("IsolationLevel", "REPEATABLE READ");
					break;
				case (int)IsolationLevel.ReadCommitted:
					aevalue.b("IsolationLevel", "READ COMMITTED");
					break;
				case (int)IsolationLevel.Serializable:
					aevalue.b("IsolationLevel", "SERIALIZABLE");
					break;
				default:
					throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "Feature is not supported.", new object[0]);
				}
				this.QueryRecords(null, null, null, 0, sys_transaction, aevalue, 0, (ActionKind)1);
			} else {
				if (this.InnerProvider != null) {
					this.InnerProvider.SetLevel(level);
				}
			}
		}
		
		/// <summary>
		/// Does nothing.
		/// </summary>
		public override void Commit() {}
		
		/// <summary>
		/// Fetch all catalogs from the inner provider and the sys_catalogs script.
		/// </summary>
		public override CatalogInfo[] GetSchemas() {
			// Inner-provider catalogs come first and sys_catalogs rows are appended after them.
			// When sys_catalogs does not resolve the method throws, even if the inner provider
			// already returned catalogs.
			ResultList<CatalogInfo> result = new ResultList<CatalogInfo>();
			// get the parent database object metadata
			if (this.InnerProvider != null) {
				CatalogInfo[] cats = this.InnerProvider.GetSchemas();
				if (cats != null) {
					foreach (CatalogInfo cat in cats) {
						result.Add(cat);
					}
				}
			}
			
			string sys_catalogs = ResolveScript("sys_catalogs");
			if (!StringUtil2.CZ(sys_catalogs)) {
				ResultList<ResultRow> rs = this.QueryRecords(null, null, null, 0, sys_catalogs, null, 0, (ActionKind)4);
				if (rs != null) {
					// Built with no property names; the value its Y returns for each row is cast
					// to ResultList<string> and stored on the CatalogInfo next to BaseCatalogName.
					ValueReader app = new ValueReader(null);
					using (RowEnumerator<ResultRow> rows = rs.c()) {
						while (rows.MoveNext()) {
							ResultRow aevalue = rows.Current;
							string cname = aevalue.Br("BaseCatalogName");
							ResultList<string> ext = (ResultList<string>)app.Y(aevalue);
							result.Add(new CatalogInfo(cname, ext));
						}
					}
				}
			} else {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "Invalid object name '{0}'.", new object[] { "sys_catalogs.rsd" });
			}
			// make a by-copy
			return result.Y(typeof(CatalogInfo));
		}
		
		
		/// <summary>
		/// Fetch all schemas in a catalog from the inner provider and the sys_schemas script.
		/// </summary>
		public override SessionInfo[] GetTables(string cname) {
			// Follows the GetSchemas order: inner-provider schemas first, then sys_schemas rows,
			// and an error when sys_schemas does not resolve. The extended list here comes from
			// GetExtendedProperties rather than from a ValueReader.
			ResultList<SessionInfo> result = new ResultList<SessionInfo>();
			// get the parent database object metadata
			if (this.InnerProvider != null) {
				SessionInfo[] schs = this.InnerProvider.GetTables(cname);
				if (schs != null) {
					foreach (SessionInfo sch in schs) {
						result.Add(sch);
					}
				}
			}
			
			string sys_schemas = ResolveScript("sys_schemas");
			if (!StringUtil2.CZ(sys_schemas)) {
				FPS aevalue = new FPS();
				// A null cname leaves CatalogName out of the FPS entirely, so the script receives
				// no catalog input at all rather than a null value.
				if (cname != null) {
					aevalue.b("CatalogName", cname);
				}
				ResultList<ResultRow> rs = this.QueryRecords(null, null, null, 0, sys_schemas, aevalue, 0, (ActionKind)4);
				if (rs != null) {
					using (RowEnumerator<ResultRow> rows = rs.c()) {
						while (rows.MoveNext()) {
							ResultRow aevalue1 = rows.Current;
							ResultList<string> ext = GetExtendedProperties(aevalue1);
							result.Add(new SessionInfo(aevalue1.Br("BaseCatalogName"), aevalue1.Br("BaseSchemaName"), ext));
						}
					}
				}
			} else {
				throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "Invalid object name '{0}'.", new object[] { "sys_schemas.rsd" });
			}
			// make a by-copy
			return result.Y(typeof(SessionInfo));
		}
		
		
		/// <summary>
		/// Fetch the tables through the sys_tables script or the inner provider.
		/// </summary>
		public override TableInfo[] GetViews(string cat, string sch, string table, string[] tableTypes) {
			// When uQ(MetadataSources, "User") is true the script is skipped. A null from
			// GetTableList (no sys_tables script) also falls back to the inner provider, and with
			// no inner provider the result is an empty array rather than null. A non-null array
			// from the script is returned as is, even when it is empty.
			string src = this.Connection.rx("MetadataSources");
			TableInfo[] rtables = StringUtil2.uQ(src, "User") ? null : this.GetTableList(cat, sch, table, tableTypes);
			if (rtables != null) {
				return rtables;
			} else {
				if (this.InnerProvider != null) {
					return this.InnerProvider.GetViews(cat, sch, table, tableTypes);
				} else {
					return new TableInfo[] {};
				}
			}
		}
		
		
		/// <summary>
		/// Given a catalog, schema, and table, find its columns and store them in a collection.
		/// </summary>
		public override ColumnInfo2[] GetProcedures(string cat, string sch, string table, string procname) {
			// Columns come from sys_tablecolumns through GetTableColumns unless
			// uQ(MetadataSources, "User") is true. The inner provider is asked only when that
			// gives null, and procname reaches only the inner provider.
			string src = this.Connection.rx("MetadataSources");
			ColumnInfo2[] rc = StringUtil2.uQ(src, "User") ? null : this.GetTableColumns(cat, sch, table);
			
			if (null == rc) {
				if (this.InnerProvider != null) {
					rc = this.InnerProvider.GetProcedures(cat, sch, table, procname);
				}
			}
			
			// The flag guard keeps generation from starting again inside itself. The finally block
			// resets the flag even when generation throws.
			if (!this.generatingSchemaFiles) {
				bool aeturnValue = false;
				try {
					this.generatingSchemaFiles = true;
					string generateschemafiles = this.Connection.rx("GenerateSchemaFiles");
					bool ignore = this.Connection.Po("_ignore_generateschemafiles", false);
					// Runs only when um matches OnUse against the GenerateSchemaFiles setting and
					// _ignore_generateschemafiles is false; the OnStart value is handled in Close
					// instead.
					if (StringUtil2.um("OnUse", generateschemafiles) && !ignore) {
						bool alreadybegan = this.GetSchemaFile().X() == null;
						if (!alreadybegan) {
							this.GetSchemaFile().I();
							aeturnValue = true;
						}
						
						// Make the files for the tables.
						string odcat = null;
						string odsch = null;
						string odtable = null;
						// A file is requested each time a column's table, schema or catalog fails
						// the uQ test against the previous column. A null rc iterates an empty
						// array, so no files are made.
						foreach (ColumnInfo2 col in rc ?? new ColumnInfo2[] {}) {
							if (!StringUtil2.uQ(odtable, col.Y()) || !StringUtil2.uQ(odsch, col.k()) || !StringUtil2.uQ(odcat, col.c())) {
								this.CreateSchemaFile(col.c(), col.k(), col.Y());
								odcat = col.c();
								odsch = col.k();
								odtable = col.Y();
							}
						}
					}
				} finally {
					if (aeturnValue) {
						this.GetSchemaFile().b();
					}
					this.generatingSchemaFiles = false;
				}
			}
			// A null from both sources becomes an empty array, so this method never returns null.
			return rc ?? new ColumnInfo2[] {};
		}
		
		/// <summary>
		/// Only the inner provider is consulted, and null, not an empty array, is returned when
		/// there is none.
		/// </summary>
		public override ConnectionDescriptor2[] GetTriggers(string catalog, string schema, string tableName) {
			if (this.InnerProvider != null) {
				return this.InnerProvider.GetTriggers(catalog, schema, tableName);
			}
			return null;
		}
		
		/// <summary>
		/// Same as GetTriggers: inner provider only, and null when there is none.
		/// </summary>
		public override ConnectionOptions2[] GetRestrictions(string catalog, string schema, string tableName, int accessMask) {
			ConnectionOptions2[] metadata = null;
			// get the parent database object metadata
			if (this.InnerProvider != null) {
				metadata = this.InnerProvider.GetRestrictions(catalog, schema, tableName, accessMask);
			}
			return metadata;
		}
		
		///<summary>
		///Get metadata about the indexes on the given table through the sys_indexes script.
		///</summary>
		public override ExtendedConnectionOptions[] GetForeignKeys(string catalog, string schema, string table) {
			// Reads index rows from sys_indexes with no inner-provider fallback, so an unresolved
			// script or uQ(MetadataSources, "User") being true throws with code 10.
			ResultList<ExtendedConnectionOptions> rc = new ResultList<ExtendedConnectionOptions>();
			string src = this.Connection.rx("MetadataSources");
			string get_indexes = StringUtil2.uQ(src, "User") ? null : this.ResolveScript("sys_indexes");
			if (StringUtil2.CZ(get_indexes)) {
				throw ExceptionConverter.CreateFromRecord(new ErrorRecord((ErrorCode)10, 0, "Get_indexes is not supported."));
			}
			
			ResultList<ResultRow> reader = null;
			FPS h = new FPS();
			if (catalog != null) {
				h.b("CatalogName", catalog);
			}
			if (schema != null) {
				h.b("SchemaName", schema);
			}
			if (table != null) {
				h.b("TableName", table);
			}
			try {
				reader = this.QueryRecords(null, null, null, 0, get_indexes, h, 0, (ActionKind)1);
			} catch (LogException ex) {
				// When OptionKey 30 is on and the failure's error code is "404", the exception is
				// wrapped again with its message plus a case-sensitivity hint and exception.code
				// 404; any other LogException is rethrown unchanged. The same block recurs in the
				// other script lookups below.
				bool quoted = this.Connection.PQ((OptionKey)30, false);
				if (quoted && StringUtil2.uQ("404", ExceptionConverter.GetErrorCode(null, ex))) {
					throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithMessage(
							ex.GetMessage() +
								"\r\n" +
								MessageFormatter2.I(
								"Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.",
								new object[] { DriverMetadata.ProductName })
								).WithProperty("exception.code", "404").Complete());
				} else {
					throw;
				}
			}
			// Either option lets a row's BaseCatalogName replace the starting catalog, but only
			// OptionKey 167 lets BaseSchemaName replace the schema.
			bool useBaseName = this.Connection.cN((OptionKey)167);
			bool useSchema = this.Connection.cN((OptionKey)166);
			Hashtable indexCount = new Hashtable();
			int indexCounter = 0;
			using (RowEnumerator<ResultRow> rows = reader.c()) {
				while (rows.MoveNext()) {
					ResultRow retrow = rows.Current;
					// Both values are read again from oa() and oB() for every row, so a
					// replacement taken from one row does not carry over to the next.
					string baseCatalogName = this.Connection.oa();
					string baseSchemaName = this.Connection.oB();
					if (useBaseName || useSchema) {
						if (retrow.Br("BaseCatalogName") != null) {
							baseCatalogName = retrow.Br("BaseCatalogName");
						}
						if (useBaseName && retrow.Br("BaseSchemaName") != null) {
							baseSchemaName = retrow.Br("BaseSchemaName");
						}
					}
					// table is the method parameter, so a TableName taken from one row stays in
					// effect for later rows that have none.
					if (retrow.Br("TableName") != null) {
						table = retrow.Br("TableName");
					}
					string colName = retrow.Br("ColumnName");
					string idxName = retrow.Br("IndexName");
					// IndexType goes through uB with 3 as its fallback, and isUnique is forced
					// true for key columns whatever IsUnique says.
					int type = StringUtil2.uB(retrow.Br("IndexType"), 3);
					bool isKey = StringUtil2.uD(retrow.Br("IsKey"), false);
					bool isUnique = isKey || StringUtil2.uD(retrow.Br("IsUnique"), false);
					// When CZ flags IndexName, a name is built from catalog, schema, table and
					// PRIMARYKEY for keys, or the column name otherwise. As a result, all key
					// columns of one table share one generated index name.
					if (StringUtil2.CZ(idxName)) {
						idxName = ColumnMapRewriter.m(baseCatalogName, baseSchemaName, table, isKey ? "PRIMARYKEY" : colName);
					}
					// indexCount keeps the last ordinal given to each index name, so columns of
					// one index are numbered in row order. For example, rows PK(a), PK(b), IX(c)
					// get ordinals 0, 1, 0.
					if (indexCount.ContainsKey(idxName)) {
						indexCounter = (int)indexCount[idxName] + 1;
					} else {
						indexCounter = 0;
					}
					// A null IndexSortOrder is stored as "A".
					string sortOrder = retrow.Br("IndexSortOrder");
					if (sortOrder == null) {
						sortOrder = "A";
					}
					
					indexCount[idxName] = indexCounter;
					// The catalog goes through ResolveDefault and the schema through the base
					// ResolveFlavorOrDefault before being stored.
					rc.Add(new ExtendedConnectionOptions(this.ResolveDefault(baseCatalogName), base.ResolveFlavorOrDefault(baseSchemaName), table, idxName, colName, 
							isUnique, isKey, type, sortOrder, indexCounter, null));
				}
			}
			// make a by-copy
			return rc.Y(typeof(ExtendedConnectionOptions));
		}
		
		
		/// <summary>
		/// Lists procedures. sys_sps rows come first when the script resolves and
		/// uQ(MetadataSources, "User") is false, and every inner-provider procedure is appended
		/// after them with no de-duplication. An unresolved script is not an error here.
		/// </summary>
		public override ProcedureInfo[] GetIndexes(string cat, string sch, string proc) {
			ResultList<ProcedureInfo> result = new ResultList<ProcedureInfo>();
			string src = this.Connection.rx("MetadataSources");
			string sys_sps = StringUtil2.uQ(src, "User") ? null : this.ResolveScript("sys_sps");
			if (!StringUtil2.CZ(sys_sps)) {
				ResultList<ResultRow> reader = null;
				FPS h = new FPS();
				if (cat != null) {
					h.b("CatalogName", cat);
				}
				if (sch != null) {
					h.b("SchemaName", sch);
				}
				if (proc != null) {
					h.b("ProcedureName", proc);
				}
				try {
					reader = this.QueryRecords(null, null, null, 0, sys_sps, h, 0, (ActionKind)1);
				} catch (LogException ex) {
					bool quoted = this.Connection.PQ((OptionKey)30, false);
					if (quoted && StringUtil2.uQ("404", ExceptionConverter.GetErrorCode(null, ex))) {
						throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithMessage(
							ex.GetMessage() +
								"\r\n" +
								MessageFormatter2.I(
								"Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.",
								new object[] { DriverMetadata.ProductName })
								).WithProperty("exception.code", "404").Complete());
					}
					throw;
				}
				ValueReader app = new ValueReader(null);
				using (RowEnumerator<ResultRow> rows = reader.c()) {
					while (rows.MoveNext()) {
						ResultRow retrow = rows.Current;
						string cname = retrow.Br("BaseCatalogName");
						string sname = retrow.Br("BaseSchemaName");
						string pqname = retrow.Br("ProcedureName");
						string procType = retrow.Br("ProcedureType");
						// When CZ flags ProcedureType, the row is reported as PROCEDURE.
						if (StringUtil2.CZ(procType)) {
							procType = "PROCEDURE";
						}
						string descr = retrow.Br("Description");
						
						// A row is kept when the filter or the row's value is null; otherwise the
						// two names must pass StringHelper.F. This applies the filters to rows the
						// script returns from outside the requested catalog or schema.
						bool okcat = (cat == null || cname == null || (cat == null) || StringHelper.F(cat, cname));
						bool oksch = (sch == null || sname == null || (sch == null) || StringHelper.F(sch, sname));
						
						if (okcat && oksch) {
							ResultList<string> ext = (ResultList<string>)app.Y(retrow);
							result.Add(new ProcedureInfo(this.ResolveDefault(cname), base.ResolveFlavorOrDefault(sname), pqname, procType, descr, (IList<string>)ext));
						}
					}
				}
			}
			if (this.InnerProvider != null) {
				ProcedureInfo[] bnj_procedures = this.InnerProvider.GetIndexes(cat, sch, proc);
				if (bnj_procedures != null) {
					foreach (ProcedureInfo procedure in bnj_procedures) {
						result.Add(procedure);
					}
				}
			}
			// make a by-copy
			return result.Y(typeof(ProcedureInfo));
		}
		
		/// <summary>
		/// Returns procedure parameters. Without sys_spparams, or when uQ(MetadataSources, "User")
		/// is true, only the inner provider answers, or an empty array is returned when there is
		/// none. When the script is used, its rows are the whole result and no inner-provider rows
		/// are merged in.
		/// </summary>
		public override ProcedureParameterInfo[] GetColumns(string cat, string sch, string proc) {
			string src = this.Connection.rx("MetadataSources");
			string sys_spparams = StringUtil2.uQ(src, "User") ? null : this.ResolveScript("sys_spparams");
			if (StringUtil2.CZ(sys_spparams)) {
				if (this.InnerProvider != null) {
					return this.InnerProvider.GetColumns(cat, sch, proc);
				}
				return new ProcedureParameterInfo[] {};
			}
			else {
				FPS aevalue = new FPS();
				
				if (proc != null) {
					aevalue.b("ProcedureName", proc);
				}
				if (cat != null) {
					aevalue.b("CatalogName", cat);
				}
				if (sch != null) {
					aevalue.b("SchemaName", sch);
				}
				
				ResultList<ResultRow> reader = null;
				try {
					reader = this.QueryRecords(null, null, null, 0, sys_spparams, aevalue, 0, (ActionKind)1);
				} catch (LogException ex) {
					bool quoted = this.Connection.PQ((OptionKey)30, false);
					if (quoted && StringUtil2.uQ("404", ExceptionConverter.GetErrorCode(null, ex))) {
						throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithMessage(
							ex.GetMessage() +
								"\r\n" +
								MessageFormatter2.I(
								"Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.",
								new object[] { DriverMetadata.ProductName })
								).WithProperty("exception.code", "404").Complete());
					}
					throw;
				}
				
				// pos numbers parameters across the whole result and is not reset per procedure,
				// so rows p1.a, p1.b and p2.x get 0, 1 and 2. Rows skipped by the CZ check on
				// ProcedureName take no position.
				int pos = 0;
				ResultList<ProcedureParameterInfo> namedResult = new ResultList<ProcedureParameterInfo>();
				ValueReader app = new ValueReader(null);
				
				using (RowEnumerator<ResultRow> rows = reader.c()) {
					while (rows.MoveNext()) {
						ResultRow aevalue1 = rows.Current;
						string cname = aevalue1.Br("BaseCatalogName");
						string sname = aevalue1.Br("BaseSchemaName");
						string procedure = aevalue1.Br("ProcedureName");
						if (!StringUtil2.CZ(procedure)) {
							string pname = aevalue1.Br("ParameterName");
							string direction = aevalue1.Br("Direction");
							string type = aevalue1.Br("DataTypeName");
							string size = aevalue1.Br("ColumnSize");
							// When CZ flags ColumnSize, "2000" is passed to TypeMapper.t in its
							// place.
							if (StringUtil2.CZ(size)) {
								size = "2000";
							}
							string scale = aevalue1.Br("NumericScale");
							string descr = aevalue1.Br("Description");
							// uD is given true as the fallback for IsNullable and false for
							// IsRequired and IsSensitive.
							bool isNull = StringUtil2.uD(aevalue1.Br("IsNullable"), true);
							bool isRequired = StringUtil2.uD(aevalue1.Br("IsRequired"), false);
							bool isSensitive = StringUtil2.uD(aevalue1.Br("IsSensitive"), false);
							
							ResultList<string> ext = (ResultList<string>)app.Y(aevalue1);
							namedResult.Add(TypeMapper.t(this.ResolveDefault(cname), base.ResolveFlavorOrDefault(sname), procedure, pname, direction, isNull, isRequired, isSensitive, type, size, scale,
											descr, pos++, ext));
						}
					}
				}
				return namedResult.Y(typeof(ProcedureParameterInfo));
			}
		}
		
		
		/// <summary>
		/// Lists functions in the same way as GetIndexes: sys_functions rows pass the same catalog
		/// and schema filter, every row is typed FUNCTION, and the inner provider's functions are
		/// appended after them.
		/// </summary>
		public override ProcedureInfo[] GetKeys(string cat, string sch, string func) {
			ResultList<ProcedureInfo> result = new ResultList<ProcedureInfo>();
			string src = this.Connection.rx("MetadataSources");
			string sys_functions = StringUtil2.uQ(src, "User") ? null : this.ResolveScript("sys_functions");
			if (!StringUtil2.CZ(sys_functions)) {
				ResultList<ResultRow> reader = null;
				FPS h = new FPS();
				if (cat != null) {
					h.b("CatalogName", cat);
				}
				if (sch != null) {
					h.b("SchemaName", sch);
				}
				if (func != null) {
					h.b("FunctionName", func);
				}
				try {
					reader = this.QueryRecords(null, null, null, 0, sys_functions, h, 0, (ActionKind)1);
				} catch (LogException ex) {
					bool quoted = this.Connection.PQ((OptionKey)30, false);
					if (quoted && StringUtil2.uQ("404", ExceptionConverter.GetErrorCode(null, ex))) {
						throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithMessage(
							ex.GetMessage() +
								"\r\n" +
								MessageFormatter2.I(
								"Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.",
								new object[] { DriverMetadata.ProductName })
								).WithProperty("exception.code", "404").Complete());
					}
					throw;
				}
				ValueReader app = new ValueReader(null);
				using (RowEnumerator<ResultRow> rows = reader.c()) {
					while (rows.MoveNext()) {
						ResultRow retrow = rows.Current;
						string cname = retrow.Br("BaseCatalogName");
						string sname = retrow.Br("BaseSchemaName");
						string pqname = retrow.Br("FunctionName");
						string descr = retrow.Br("Description");
						
						bool okcat = (cat == null || cname == null || StringHelper.F(cat, cname));
						bool oksch = (sch == null || sname == null || StringHelper.F(sch, sname));
						
						if (okcat && oksch) {
							ResultList<string> ext = (ResultList<string>)app.Y(retrow);
							result.Add(new ProcedureInfo(this.ResolveDefault(cname), base.ResolveFlavorOrDefault(sname), pqname, "FUNCTION", descr, (IList<string>)ext));
						}
					}
				}
			}
			if (this.InnerProvider != null) {
				ProcedureInfo[] bnj_functions = this.InnerProvider.GetKeys(cat, sch, func);
				if (bnj_functions != null) {
					foreach (ProcedureInfo function in bnj_functions) {
						result.Add(function);
					}
				}
			}
			return result.Y(typeof(ProcedureInfo));
		}
		
		/// <summary>
		/// Function parameters, following the GetColumns flow but reading FunctionName and sending
		/// it as the FunctionName input. The inner provider is used only when the script is not.
		/// </summary>
		public override ProcedureParameterInfo[] GetParameters(string cat, string sch, string func) {
			string src = this.Connection.rx("MetadataSources");
			string sys_functionparameters = StringUtil2.uQ(src, "User") ? null : this.ResolveScript("sys_functionparameters");
			if (!StringUtil2.CZ(sys_functionparameters)) {
				ResultList<ResultRow> reader = null;
				FPS h = new FPS();
				if (cat != null) {
					h.b("CatalogName", cat);
				}
				if (sch != null) {
					h.b("SchemaName", sch);
				}
				if (func != null) {
					h.b("FunctionName", func);
				}
				try {
					reader = this.QueryRecords(null, null, null, 0, sys_functionparameters, h, 0, (ActionKind)1);
				} catch (LogException ex) {
					bool quoted = this.Connection.PQ((OptionKey)30, false);
					if (quoted && StringUtil2.uQ("404", ExceptionConverter.GetErrorCode(null, ex))) {
						throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithMessage(
							ex.GetMessage() +
								"\r\n" +
								MessageFormatter2.I(
								"Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.",
								new object[] { DriverMetadata.ProductName })
								).WithProperty("exception.code", "404").Complete());
					}
					throw;
				}
				
				int pos = 0;
				ResultList<ProcedureParameterInfo> namedResult = new ResultList<ProcedureParameterInfo>();
				ValueReader app = new ValueReader(null);
				using (RowEnumerator<ResultRow> rows = reader.c()) {
					while (rows.MoveNext()) {
						ResultRow retrow = rows.Current;
						string cname = retrow.Br("BaseCatalogName");
						string sname = retrow.Br("BaseSchemaName");
						string pqname = retrow.Br("FunctionName");
						if (!StringUtil2.CZ(pqname)) {
							string pname = retrow.Br("ParameterName");
							string direction = retrow.Br("Direction");
							string datatype = retrow.Br("DataTypeName");
							string columnsize = retrow.Br("ColumnSize");
							if (StringUtil2.CZ(columnsize)) {
								columnsize = "2000";
							}
							string scale = retrow.Br("NumericScale");
							string descr = retrow.Br("Description");
							bool isNull = StringUtil2.uD(retrow.Br("IsNullable"), true);
							bool isRequired = StringUtil2.uD(retrow.Br("IsRequired"), false);
							bool isSensitive = StringUtil2.uD(retrow.Br("IsSensitive"), false);
							
							ResultList<string> ext = (ResultList<string>)app.Y(retrow);
							namedResult.Add(TypeMapper.t(this.ResolveDefault(cname), base.ResolveFlavorOrDefault(sname), pqname, pname, direction, isNull, isRequired, 
									isSensitive, datatype, columnsize, scale,
									descr, pos++, ext));
						}
					}
				}
				return namedResult.Y(typeof(ProcedureParameterInfo));
			} else {
				if (this.InnerProvider != null) {
					return this.InnerProvider.GetParameters(cat, sch, func);
				}
				return new ProcedureParameterInfo[] {};
			}
		}
		
		/// <summary>
		/// Sends statements for which R(), Si() or SU() is non-null to CreateTable, DropTable or
		/// AlterTable. Everything else runs through a data or call script via the base
		/// CreateCommandReader. A null result from any branch, such as a table helper that found no
		/// sys_tables script, is retried on the inner provider.
		/// </summary>
		public override IItemCollection GetItemOptions(CacheRequest command, BindParameterList query, int type) {
			IItemCollection result = null;
			
			ConnectionSource aeturnValue = command.GetWorkspaceOptions();
			ICommandText rquery = aeturnValue.q();
			
			int flags = type;
			
			// ColumnMapRewriter.F is applied to rquery only when HasBitTwo is false for the flags
			// and bg() is false.
			if (!CacheFlagTests.HasBitTwo(flags) && !this.Connection.bg()) {
				ColumnMapRewriter.F(rquery, query, this.Connection.yg());
			}
			if (rquery.R() != null) {
				result = this.CreateTable(aeturnValue);
			} else if (rquery.Si() != null) {
				result = this.DropTable(aeturnValue);
			} else if (rquery.SU() != null) {
				result = this.AlterTable(aeturnValue);
			} else {
				int kind = aeturnValue.W();
				string table = ProviderBase2.GetProcedureName(aeturnValue, kind);
				
				table	= NameNormalizer.b(table) ? TypeMapper.m(table) : table;
				
				// Kind 1 without J() on the query selects sys_data.rsd, and every other case
				// selects sys_call.rsd. Both names are joined to the QJ() folder directly rather
				// than resolved through ResolveScript.
				bool insertBuiltin = (kind == 1) && (!rquery.J());
				string get_file;
				if (insertBuiltin) {
					get_file = StringUtil2.X(this.Connection.QJ(), "sys_data.rsd");
				} else {
					get_file = StringUtil2.X(this.Connection.QJ(), "sys_call.rsd");
				}
				FPS aevalue;
				// When ML returns true the script gets an empty FPS, and none of the validation or
				// parameter steps below run.
				if (ColumnMapRewriter.ML(this.Connection, aeturnValue)) {
					aevalue = new FPS();
				} else {
					// Kind 4 or J() commands build parameters from the statement, including the
					// list from a ConnectedCacheRequest whose D() is a
					// ProcedureParameterCollection. Other commands need the data script to resolve
					// and are checked against its verbs.
					if (aeturnValue.W() == 4 || rquery.J()) {
						ParameterList alter = null;
						if ((Object)command is ConnectedCacheRequest) {
							ConnectedCacheRequest statementComm = (ConnectedCacheRequest)(Object)command;
							QueryExecutor2 connectionMan = statementComm.D();
							if (connectionMan != null && (Object)connectionMan is ProcedureParameterCollection) {
								alter = ((ProcedureParameterCollection)(Object) connectionMan).c();
							}
						}
						// ValidateStoredProcedureParameters defaults to true. When it is on,
						// FindRecords must locate the script through the file-system, embedded or
						// repository flags, or the name is rejected as not a valid stored
						// procedure.
						if (this.Connection.Po("ValidateStoredProcedureParameters", true)) {
							int props = ScriptRepository.FlagFileSystem | ScriptRepository.FlagEmbedded | ScriptRepository.FlagRepository;
							if (this.FindRecords(get_file, props) == null) {
								throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "<{0}> is not a valid stored procedure.", new object[] { table });
							}
						}
						aevalue = this.BuildParameters(aeturnValue, query, alter);
					} else {
						ObjectInfo proc = this.GetBuilder().ResolveFile(get_file);
						if (proc == null) {
							throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "<{0}> is not a valid table.", new object[] { table });
						}
						
						// OptionKey 130 decides whether the statement's own parameters are built
						// into the FPS. When it is off, the script receives only the Table entry
						// added below.
						if (this.Connection.PQ((OptionKey)130, false)) {
							aevalue = new StatementParameterBuilder(this.Connection).BuildParameters(aeturnValue, query);
						} else {
							aevalue = new FPS();
						}
						
						// The script's methods attribute is copied into a row under rsb:methods
						// and parsed by ParseHttpVerbs. If the loader or its attribute is missing,
						// supportedVerbs stays -1, CheckUpdatability is skipped, and parsing is
						// tried again on the next call.
						if (this.supportedVerbs == -1) {
							ScriptRepository hMan = this.GetBuilder();
							ObjectInfo sys_file = hMan.ResolveFile(get_file);
							ScriptRecord hP = hMan.CreateLoader(sys_file);
							if (hP != null && hP.ez().c() != null) {
								ResultRow methods = RowFactory.CreateRow();
								methods.sf("rsb:methods", hP.ez().c().P);
								this.supportedVerbs = this.ParseHttpVerbs(methods.Br("rsb:methods"));
								
								this.CheckUpdatability(aeturnValue.q(), this.supportedVerbs);
							}
						} else {
							this.CheckUpdatability(aeturnValue.q(), this.supportedVerbs);
						}
					}
				}
				// The name adjusted by NameNormalizer and TypeMapper is added to whatever
				// parameters were built above.
				if (aevalue != null) {
					aevalue.b("Table", table);
				}
				result = base.CreateCommandReader(command, aeturnValue, query, type, get_file, aevalue);
			}
			// Any null result, including one from the table helpers, is retried on the inner
			// provider, and null is returned when there is none.
			if (result == null) {
				if (this.InnerProvider != null) {
					result = this.InnerProvider.GetItemOptions(command, query, type);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Attempts a stub connection to the catalog, simply to test the connection.
		/// </summary>
		public override void Open() {
			// Opens the inner provider first. When OptionKey 175 holds a type, NG is called with
			// it, and the IKeyProvider2 result is handed to az on a fresh request context.
			// Otherwise sys_connect must resolve and is run, or an error with exception.code 600
			// is raised.
			if (this.InnerProvider != null) {
				this.InnerProvider.Open();
			}
			
			Type T = (Type)this.Connection.sj((OptionKey)175);
			
			IKeyProvider2 ix = (T == null) ? null : (IKeyProvider2)StringUtil2.NG(T);
			if (ix != null) {
				RequestContext connectionListener = this.GetBuilder().Execute(null, null);
				connectionListener.az(ix);
			} else {
				string get_file = ResolveScript("sys_connect");
				if (!StringUtil2.CZ(get_file)) {
					QueryRecords(null, null, null, 0, get_file, null, 0, (ActionKind)4);
				} else {
					throw ExceptionConverter.WrapRecord(new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithResource(MessageFormatter2.a, "This provider does not support testing connections.").WithProperty("exception.code", "600").Complete());
				}
			}
		}
		
		/// <summary>
		/// Initialize any direct session settings, if necessary.
		/// </summary>
		public override void Close() {
			// Forwards Close to the inner provider first. When OptionKey 179 is set, it then runs
			// sys_connect.rsd if D accepts the path built from QJ() or the flavor's f knows the
			// name.
			if (this.InnerProvider != null) {
				this.InnerProvider.Close();
			}
			if (this.Connection.cN((OptionKey)179)) {
				string nameSys_connect = "sys_connect.rsd";
				// Invoke the script if it is specified in the schema.
				if (StringUtil2.D(StringUtil2.X(this.Connection.QJ(), nameSys_connect))
				        || this.GetFlavor().f(nameSys_connect)) {
					string sys_connect = StringUtil2.X(this.Connection.QJ(), nameSys_connect);
					QueryRecords(null, null, null, 0, sys_connect, null, 0, (ActionKind)4);
				}
			}
			
			// Make the files on connect.
			if (!this.generatingSchemaFiles) {
				bool aeturnValue = false;
				try {
					this.generatingSchemaFiles = true;
					string generateschemafiles = this.Connection.rx("GenerateSchemaFiles");
					bool ignore = this.Connection.Po("_ignore_generateschemafiles", false);
					if (StringUtil2.um("OnStart", generateschemafiles) && !ignore) {
						bool alreadybegan = this.GetSchemaFile().X() == null;
						if (!alreadybegan) {
							this.GetSchemaFile().I();
							aeturnValue = true;
						}
						this.CreateSchemaFiles(null, null);
					}
				} finally {
					if (aeturnValue) {
						this.GetSchemaFile().b();
					}
					this.generatingSchemaFiles = false;
				}
			}
		}
		
		/// <summary>
		/// Releases the connection.
		/// </summary>
		public override void Begin() {
			// The inner provider's Begin runs first. sys_disconnect, if it resolves, is then run
			// with an empty FPS, and any exception from resolving or running it is logged under
			// InfoConnect and swallowed, so this call does not fail on it.
			if (this.InnerProvider != null) {
				this.InnerProvider.Begin();
			}
			
			try {
				// Invoke the script if it is specified in the schema.
				string get_file = ResolveScript("sys_disconnect");
				if (!StringUtil2.CZ(get_file)) {
					FPS props = new FPS();
					QueryRecords(null, null, null, 0, get_file, props, 0, (ActionKind)3);
				}
			} catch (Exception ignored) {
				this.Connection.dh(0, LogCategory.InfoConnect, ExceptionText.c(ignored), new object[0]);
			}
		}
		
		protected override IItemCollection CreateCommandReader(CacheRequest command, ConnectionSource query, BindParameterList rawQuery, System.Int32 type, 
							System.String table, FPS aevalue) {
			// Only passes its arguments to the base implementation and returns its result.
			IItemCollection result = base.CreateCommandReader(command, query, rawQuery, type, table, aevalue);
			return result;
		}
		
		
		/// <summary>
		/// Builds the column metadata of a table from the rows returned by a columns script.
		/// </summary>
		/// <param name="table">
		/// The table name used when a row does not name its table.
		/// </param>
		/// <param name="includePrivate">
		/// Whether hidden columns are included.
		/// </param>
		public ColumnInfo2[] BuildColumns(System.String table, ResultList<ResultRow> rs, bool includePrivate) {
			// Get column info.
			ResultList<ColumnInfo2> rc = new ResultList<ColumnInfo2>();
			// Visible columns go to rc, numbered in row order. Hidden ones wait in this list and
			// are appended after the loop with ordinals following the visible ones. With rows a, h
			// (hidden) and b, the result is a=0, b=1, h=2.
			ResultList<ColumnInfo2> hidden = new ResultList<ColumnInfo2>();
			int currentOrd = 0;
			bool useBaseName = this.Connection.cN((OptionKey)167);
			bool useSchema = this.Connection.cN((OptionKey)166);
			// Normalizeschema defaults to false. When it is set, a row whose Normalized value
			// passes the CZ check and for which uD(value, true) is false is hidden.
			bool normalize = this.Connection.Po("Normalizeschema", false);
			// These starting names are read once before the loop, so a BaseCatalogName or
			// BaseSchemaName taken from one row carries over to later rows that have none.
			string baseCatalogName = this.Connection.oa();
			string baseSchemaName = this.Connection.oB();
			bool uCase = this.Connection.Qu();
			InitColumnPropertyNames();
			ValueReader app = new ValueReader(COProperties);
			
			MetadataReaderBase bMan = this.Connection.bs();
			
			for (int i = 0; i < rs.ra(); ++i) {
				ResultRow retrow = rs.LB(i);
				rs.F(i, null);
				string dataTypeName = retrow.Br("DataTypeName");
				// SystemDataType is used only when CZ flags DataTypeName.
				string sysType = StringUtil2.CZ(dataTypeName) ? retrow.Br("SystemDataType") : dataTypeName;
				string refs = retrow.Br("References");
				bool hasRefs = !StringUtil2.CZ(refs);
				bool isKey = StringUtil2.uD(retrow.Br("IsKey"), false);
				bool isReadOnly = StringUtil2.uD(retrow.Br("IsReadOnly"), false);
				bool isDBGenerated = StringUtil2.uD(retrow.Br("IsDBGenerated"), false);
				bool isAutoIncrement = StringUtil2.uD(retrow.Br("IsAutoIncrement"), false);
				// Scale is looked for under NumericScale, then decimal_digits, then scale, and
				// precision under NumericPrecision, then precision; the first non-null value wins.
				string scaleStr = retrow.Br("NumericScale");
				if (scaleStr == null) {
					scaleStr = retrow.Br("NumericScale");
				}
				if (scaleStr == null) {
					scaleStr = retrow.Br("decimal_digits");
				}
				if (scaleStr == null) {
					scaleStr = retrow.Br("scale");
				}
				string precStr = retrow.Br("NumericPrecision");
				if (precStr == null) {
					precStr = retrow.Br("precision");
				}
				
				int dbType;
				int len;
				int prec;
				int scale;
				
				// A null from FilterIgnoredTypes means the column is built as "string": the size
				// comes from QueryRowsFlagged and ResolveColumnIndex on the original type,
				// precision and scale are zeroed, and dbType is set to 16 only after those calls.
				string typeName = this.FilterIgnoredTypes(sysType);
				string sizeString = retrow.Br("ColumnSize");
				// longvarchar columns use DefaultLongVarCharColumnSize. Otherwise a null
				// ColumnSize gives -1, and any other value goes through uB with -1 as its
				// fallback.
				int maxlen = StringUtil2.uQ("longvarchar", sysType) ? DefaultLongVarCharColumnSize :
					sizeString == null ? -1 :
					StringUtil2.uB(sizeString, -1);
				
				TypeDescriptor meta;
				if (typeName == null) {
					dbType = TypeMapper.W(sysType);
					try {
						// Key and reference columns pass true as the last argument, and any
						// failure is converted with error code 10.
						meta = bMan.QueryRowsFlagged(dbType, maxlen, precStr, scaleStr, ((isKey) || (hasRefs)));
					} catch (Exception ex) {
						throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)10);
					}
					prec = 0;
					scale = 0;
					typeName = "string";
					len = bMan.ResolveColumnIndex(dbType, meta.S, meta.e, typeName, ((isKey) || (hasRefs)));
					dbType = 16;
				}
				else {
					dbType = TypeMapper.W(typeName);
					try {
						meta = bMan.QueryRowsFlagged(dbType, maxlen, precStr, scaleStr, ((isKey) || (hasRefs)));
					} catch (Exception ex) {
						throw ExceptionConverter.ConvertWithContext(ex, (ErrorCode)10);
					}
					len = meta.S;
					prec = meta.I;
					scale = meta.e;
				}
				
				string nullstr = retrow.Br("IsNullable");
				if (nullstr == null) {
					nullstr = retrow.Br("is_nullable");
				}
				
				// The uD fallback for nullability is !isKey. IsOwnedByDB falls back to isReadOnly
				// for key columns and to false for others.
				bool isNull = StringUtil2.uD(nullstr, (!isKey));
				bool ownUpDelDBGen = StringUtil2.uD(retrow.Br("IsOwnedByDB"), isKey ? isReadOnly : false);
				bool isHidden = StringUtil2.uD(retrow.Br("IsHidden"), false);
				
				// Columns marked as not normalized are hidden when the schema is normalized.
				if (!isHidden && normalize) {
					string normStr = retrow.Br("Normalized");
					if (!StringUtil2.CZ(normStr) && !StringUtil2.uD(normStr, true)) {
						isHidden = true;
					}
				}
				
				// With includePrivate false, hidden columns are dropped before an ordinal or a
				// ColumnInfo2 is made for them.
				if (!includePrivate && isHidden) {
					continue;
				}

				if (useBaseName || useSchema) {
					if (retrow.Br("BaseCatalogName") != null) {
						baseCatalogName = retrow.Br("BaseCatalogName");
					}
					if (useBaseName && retrow.Br("BaseSchemaName") != null) {
						baseSchemaName = retrow.Br("BaseSchemaName");
					}
				}
				
				string tableName = retrow.Br("TableName");
				if (tableName == null) {
					tableName = table;
				}
				string colName = retrow.Br("ColumnName");
				
				// When Qu() is true, the names are upper-cased. The catalog and schema variables
				// persist across rows, so once upper-cased they stay that way.
				if (uCase) {
					if (baseCatalogName != null) {
						baseCatalogName = baseCatalogName.ToUpper();
					}
					if (baseSchemaName != null) {
						baseSchemaName = baseSchemaName.ToUpper();
					}
					if (tableName != null) {
						tableName = tableName.ToUpper();
					}
					if (colName != null) {
						colName = colName.ToUpper();
					}
				}
				
				// Hidden columns take no ordinal here; they are built with 0 and renumbered after
				// the loop.
				int ord = isHidden ? currentOrd : currentOrd++;
				
				string descr = retrow.Br("Description");
				ResultList<string> ext = (ResultList<string>)app.Y(retrow);
				ColumnInfo2 hmca;
				if (!isHidden) {
					hmca = new ColumnInfo2(ord, baseCatalogName, baseSchemaName, tableName, colName, dbType,
						TypeMapper.p(typeName), len, prec,
						scale, isDBGenerated, ownUpDelDBGen, isHidden, isNull, isReadOnly, isKey, isAutoIncrement,
						descr, refs, (IList<string>)ext);
					rc.Add(hmca);
				}
				else {
					hmca = new ColumnInfo2(0, baseCatalogName, baseSchemaName, tableName, colName, dbType,
							TypeMapper.p(typeName), len, prec,
							scale, isDBGenerated, ownUpDelDBGen, isHidden, isNull, isReadOnly, isKey, isAutoIncrement,
							descr, refs, (IList<string>)ext);
					hidden.Add(hmca);
				}
			}
			// Each hidden column is rebuilt through ColumnInfo2.A with the next ordinal and its
			// other values copied. With three visible columns (0 to 2), two hidden ones become 3
			// and 4.
			using (RowEnumerator<ColumnInfo2> hiddenColumns = hidden.c()) {
				while (hiddenColumns.MoveNext()) {
					ColumnInfo2 hmca = hiddenColumns.Current;
					ColumnInfo2 cmca = ColumnInfo2.A(hmca, currentOrd++, hmca.c(), hmca.k(), hmca.Y(), hmca.GetTypeName(), hmca.J(), hmca.GetDisplayName(), hmca.m(),
						hmca.X(), hmca.l(), hmca.H(), hmca.U(), hmca.R(), hmca.G(), hmca.O(), hmca.Z(), hmca.Si(), hmca.SS(),
						hmca.Sc(), hmca.Sk(), hmca.SY());
					rc.Add(cmca);
				}
			}
			
			// make a by-copy
			return rc.Y(typeof(ColumnInfo2));
		}
		
		/// <summary>
		/// Given a catalog, schema and table, runs the sys_tablecolumns script and returns the column metadata.
		/// </summary>
		private ColumnInfo2[] GetTableColumns(System.String cat, System.String sch, System.String table) {
			// Returns null only when sys_tablecolumns does not resolve, and that null is what
			// makes GetProcedures ask the inner provider. When bZ() is true the script is not run,
			// and the freshly created rs goes to BuildColumns unchanged.
			ResultList<ResultRow> rs = new ResultList<ResultRow>();
			string retrieveColumns = this.ResolveScript("sys_tablecolumns");
			
			if (!StringUtil2.CZ(retrieveColumns)) {
				FPS h = new FPS();
				if (table != null) {
					h.b("TableName", table);
				}
				if (cat != null) {
					h.b("CatalogName", cat);
				}
				if (sch != null) {
					h.b("SchemaName", sch);
				}
				
				if ((rs == null || rs.ra() < 1) && !this.Connection.bZ()) {
					try {
						rs = this.QueryRecords(null, null, null, 0, retrieveColumns, h, 0, (ActionKind)1);
					} catch (LogException ex) {
						bool quoted = this.Connection.PQ((OptionKey)30, false);
						if (quoted && StringUtil2.uQ("404", ExceptionConverter.GetErrorCode(null, ex))) {
							throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithMessage(
								ex.GetMessage() +
									"\r\n" +
									MessageFormatter2.I(
									"Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.",
									new object[] { DriverMetadata.ProductName })
									).WithProperty("exception.code", "404").Complete());
						} else {
							throw;
						}
					}
				}
				// includePrivate is true here, so hidden columns are returned, placed after the
				// visible ones.
				return BuildColumns(table, rs, true);
			}
			return null;
		}
		
		private TableInfo[] GetTableList(System.String cat, System.String sch, System.String table, System.String[] tableTypes) {
			// Returns null when sys_tables does not resolve, which lets GetViews fall back to the
			// inner provider.
			string retrieveTables = this.ResolveScript("sys_tables");
			if (!StringUtil2.CZ(retrieveTables)) {
				FPS h = new FPS();
				if (cat != null) {
					h.b("CatalogName", cat);
				}
				if (sch != null) {
					h.b("SchemaName", sch);
				}
				if (table != null) {
					h.b("TableName", table);
				}
				if (tableTypes != null) {
					// TableType is passed as a new List<string> copy of tableTypes.
					h.b("TableType", new List<string>(tableTypes));
				}
				
				ResultList<ResultRow> rs = null;
				ResultList<TableInfo> tables = new ResultList<TableInfo>();
				if (rs == null || rs.ra() < 1) {
					try {
						rs = this.QueryRecords(null, null, null, 0, retrieveTables, h, 0, (ActionKind)1);
					} catch (LogException ex) {
						bool quoted = this.Connection.PQ((OptionKey)30, false);
						if (quoted && StringUtil2.uQ("404", ExceptionConverter.GetErrorCode(null, ex))) {
							throw ExceptionConverter.WrapWithRecord(ex, new ErrorRecord.ErrorRecordBuilder().WithSource((ErrorCode)10).WithMessage(
								ex.GetMessage() +
									"\r\n" +
									MessageFormatter2.I(
									"Hint: {0} identifiers are case-sensitive. Please make sure that the catalog, schema, table and procedure names are spelled in the correct case.",
									new object[] { DriverMetadata.ProductName })
									).WithProperty("exception.code", "404").Complete());
						}
						throw;
					}
				}
				// Names from OptionKey 122 are stored lower-cased, and a row's table matches when
				// Cf(tname) is among them.
				FPS mustbe_deleted = new FPS();
				string[] deleteTables = this.Connection.ch((OptionKey)122);
				foreach (string del in deleteTables) {
					mustbe_deleted.b(del.ToLower(), true);
				}
				ValueReader app = new ValueReader(null);
				using (RowEnumerator<ResultRow> rows = rs.c()) {
					while (rows.MoveNext()) {
						ResultRow retrow = rows.Current;
						string ttype = retrow.Br("TableType");
						// With tableTypes given, a row is skipped when CZ(ttype) is true or
						// uo(tableTypes, ttype) is false. With null tableTypes, no row is skipped
						// on type.
						if (tableTypes != null) {
							if (StringUtil2.CZ(ttype) || !StringUtil2.uo(tableTypes, ttype)) {
								continue;
							}
						}
						string cname = retrow.Br("BaseCatalogName");
						string sname = retrow.Br("BaseSchemaName");
						string tname = retrow.Br("TableName");
						string descr = retrow.Br("Description");
						bool isHidden = StringUtil2.uD(retrow.Br("IsHidden"), false);
						
						bool okcat = (cat == null || cname == null || StringHelper.F(cat, cname));
						bool oksch = (sch == null || sname == null || StringHelper.F(sch, sname));
						
						if (okcat && oksch) {
							bool supportDel = StringUtil2.uD(retrow.Br("SupportGetDeleted"), true);
							if (supportDel) {
								string tname_check = StringUtil2.Cf(tname);
								if (mustbe_deleted.ContainsKey(tname_check)) {
									supportDel = false;
								}
							}
							// SupportGetDeleted is written back to the row before the ValueReader
							// reads it, so the extended list carries the adjusted value.
							retrow.sf("SupportGetDeleted", supportDel ? "true" : "false");
							ResultList<string> ext = (ResultList<string>)app.Y(retrow);
							tables.Add(new TableInfo(this.ResolveDefault(cname), base.ResolveFlavorOrDefault(sname), tname, ttype, null, descr, isHidden, ext));
						}
					}
				}
				// make a by-copy
				return tables.Y(typeof(TableInfo));
			}
			return null;
		}
		
		/// <summary>
		/// Returns null when sys_tables does not resolve, which sends GetItemOptions to the inner
		/// provider. The table name, the query text and the per-column lists go into the FPS for
		/// the script.
		/// </summary>
		private IItemCollection CreateTable(ConnectionSource command) {
			ICommandText query = command.q();
			string get_file;
			get_file = ResolveScript("sys_tables");
			if (StringUtil2.CZ(get_file)) {
				return null;
			}
			AliasDeclaration table = query.R();
			FPS props = new FPS();
			props.b("table", table.W());
			props.b("query", query.k());
			AddColumnProperties(props, table.Y(), false);
			bool ignoreCL = false;
			// When sd("create") is true, both the verb check and the existence check are skipped.
			if (this.Connection.sd("create")) {
				ignoreCL = true;
			}
			if (!ignoreCL) {
				// The first info row's info:methods must contain post in any case. An existing
				// table then yields an empty column result when S() is true on the declaration,
				// and throws otherwise.
				ResultRow methods = this.LoadInfoRecords(get_file, true).LB(0);
				string verbs = methods.Br("info:methods");
				if (verbs == null || !(verbs.ToLower().Contains("post"))) {
					throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "The query cannot be executed: [CREATE TABLE] is not supported.", new object[0]);
				}

				TableList table2 = this.Connection.N(null, null, table.W());
				if (table2.t() > 0) {
					if (table.S()) {
						return new ResultSetBuilder(this.Connection, null).CreateFromColumns(new ColumnInfo2[] {}, new ColumnList<RowValues>()).GetResult();
					} else {
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "The table [{0}] already exists.", new object[] { table.W() });
					}
				}
			}
			
			// A temporary ConnectedCacheRequest wraps the query for the script run and is released
			// in finally whether or not the script throws; success returns CreateSizedResult(0).
			CacheRequest stm = new ConnectedCacheRequest(this.Connection, new ConnectionSource(query, 1, null, null));
			try {
				this.QueryRecords(stm, stm.GetWorkspaceOptions(), null, 0, get_file, props, 1, (ActionKind)2);
				return new ResultSetBuilder(this.Connection, null).CreateSizedResult(0).GetResult();
			} finally {
				stm.ReleaseNode();
			}
		}
	
		/// <summary>
		/// Follows the CreateTable flow with sd("drop") and the delete verb, and the opposite
		/// existence rule: a missing table returns CreateSizedResult(-1) when S() is true and
		/// throws otherwise. Unlike CreateTable, it looks up the table by its parsed catalog,
		/// schema and name.
		/// </summary>
		private IItemCollection DropTable(ConnectionSource command) {
			ICommandText query = command.q();
			string get_file;
			get_file = ResolveScript("sys_tables");
			if (StringUtil2.CZ(get_file)) {
				return null;
			}
			
			ViewRequest table = query.Si();
			FPS props = new FPS();
			props.b("table", table.W());
			props.b("query", query.k());
			
			bool ignoreCL = false;
			if (this.Connection.sd("drop")) {
				ignoreCL = true;
			}
			if (!ignoreCL) {
				ResultRow methods = this.LoadInfoRecords(get_file, true).LB(0);
				string verbs = methods.Br("info:methods");
				if (verbs == null || !(verbs.ToLower().Contains("delete"))) {
					throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "The query cannot be executed: [DROP TABLE] is not supported.", new object[0]);
				}
				
				SelectQuery ti = table.Tv();
				TableList table2 = this.Connection.N(ti.GetCatalog(), ti.GetSchema(), ti.GetName());
				if (table2.t() <= 0) {
					if (table.S()) {
						return new ResultSetBuilder(this.Connection, null).CreateSizedResult(-1).GetResult();
					} else {
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "The table [{0}] does not exist.", new object[] { table.W() });
					}
				}
			}
			
			CacheRequest stm = new ConnectedCacheRequest(this.Connection, new ConnectionSource(query, 1, null, null));
			try {
				this.QueryRecords(stm, stm.GetWorkspaceOptions(), null, 0, get_file, props, 3, (ActionKind)2);
				return new ResultSetBuilder(this.Connection, null).CreateSizedResult(0).GetResult();
			} finally {
				stm.ReleaseNode();
			}
		}
	
		/// <summary>
		/// Builds the sys_tables.rsd path from QJ() and continues when StringUtil2.q accepts it or
		/// the flavor's f knows the name. The verb check and the script run both use the bare file
		/// name, and the verb required is merge.
		/// </summary>
		private IItemCollection AlterTable(ConnectionSource command) {
			ICommandText query = command.q();
			string nameSys_tables = "sys_tables.rsd";
			string get_file = StringUtil2.X(this.Connection.QJ(), nameSys_tables);
			if (!StringUtil2.q(new ConfigPath(get_file)) && !this.GetFlavor().f(nameSys_tables)) {
				return null;
			}
			
			FieldDeclaration table = query.SU();
			FPS props = new FPS();
			props.b("table", table.W());
			props.b("query", query.k());
			DeclarationTarget asef	= table.N();
			// No alteroption is set for any operation other than Add, Modify or Drop, and for Drop
			// isDrop is true in the call below.
			switch (asef.N()) {
			
			case QjE.Add:
				props.b("alteroption", "ADD COLUMN");
				break;
			case QjE.Modify:
				props.b("alteroption", "ALTER COLUMN");
				break;
			case QjE.Drop:
				props.b("alteroption", "DROP COLUMN");
				break;
			}
			AddColumnProperties(props, asef.t(), (asef.N() == QjE.Drop));
			
			bool ignoreCL = false;
			if (this.Connection.sd("alter")) {
				ignoreCL = true;
			}
			if (!ignoreCL) {
				ResultRow methods = this.LoadInfoRecords(nameSys_tables, true).LB(0);
				string verbs = methods.Br("info:methods");
				if (verbs == null || !(verbs.ToLower().Contains("merge"))) {
					throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "The query cannot be executed: [ALTER TABLE] is not supported.", new object[0]);
				}
				
				SelectQuery ti = table.Tv();
				TableList table2 = this.Connection.N(ti.GetCatalog(), ti.GetSchema(), ti.GetName());
				if (table2.t() <= 0) {
					if (table.U()) {
						return new ResultSetBuilder(this.Connection, null).CreateFromColumns(new ColumnInfo2[] {}, new ColumnList<RowValues>()).GetResult();
					} else {
						throw SqlExceptionFactory.CreateExceptionForInstance((ErrorCode)10, "The table [{0}] does not exist.", new object[] { table.W() });
					}
				}
			}
			
			CacheRequest stm = new ConnectedCacheRequest(this.Connection, new ConnectionSource(query, 1, null, null));
			try {
				this.QueryRecords(stm, stm.GetWorkspaceOptions(), null, 0, nameSys_tables, props, 2, (ActionKind)2);
				return new ResultSetBuilder(this.Connection, null).CreateSizedResult(0).GetResult();
			} finally {
				stm.ReleaseNode();
			}
		}
	
		/// <summary>
		/// Builds nine parallel lists with one entry per column in declaration order, so index i of
		/// every list describes the same column; the two flags are stored as the text "true" or
		/// "false". Null columns add none of these keys.
		/// </summary>
		private static void AddColumnProperties(FPS props, ExpressionList<ColumnDefinition> columns, bool isDrop) {
			if (columns != null) {
				ResultList<string> columnname = new ResultList<string>();
				ResultList<string> datatype = new ResultList<string>();
				ResultList<string> rsbdatatype = new ResultList<string>();
				ResultList<string> iskey = new ResultList<string>();
				ResultList<string> columnsize = new ResultList<string>();
				ResultList<string> scale = new ResultList<string>();
				ResultList<string> isnullable = new ResultList<string>();
				ResultList<string> columndefault = new ResultList<string>();
				ResultList<string> autoincrement = new ResultList<string>();
				using (ListEnumerator<ColumnDefinition> items = columns.c()) {
					while (items.MoveNext()) {
						ColumnDefinition column = items.Current;
						columnname.Add(column.D);
						datatype.Add(column.g);
						rsbdatatype.Add(column.ceh);
						iskey.Add(column.cef ? "true" : "false");
						columnsize.Add(column.M);
						scale.Add(column.I);
						isnullable.Add(column.cee ? "true" : "false");
						columndefault.Add(column.A);
						autoincrement.Add(column.b);
					}
				}
				
				props.b("columnname", columnname);
				props.b("datatype", datatype);
				props.b("rsbdatatype", rsbdatatype);
				props.b("iskey", iskey);
				props.b("columnsize", columnsize);
				props.b("scale", scale);
				props.b("isnullable", isnullable);
				props.b("columndefault", columndefault);
				props.b("autoincrement", autoincrement);
				
			}
		}
		
		/// <summary>
		/// Flattens a row into alternating name and value entries, skipping names whose sh(name, 0)
		/// is null. Names A and B with values 1 and null give [A, 1].
		/// </summary>
		private static ResultList<string> GetExtendedProperties(ResultRow dsRow) {
			string[] pnames = dsRow.xj();
			ResultList<string> csEx = new ResultList<string>();
			foreach (string pname in pnames) {
				if (dsRow.sh(pname, 0) != null) {
					csEx.Add(pname);
					csEx.Add(dsRow.sh(pname, 0));
				}
			}
			return csEx;
		}
		
		/// <summary>
		/// Fills the shared list the first time it runs and leaves it unchanged on later calls.
		/// </summary>
		private static void InitColumnPropertyNames() {
			if (COProperties == null) {
				COProperties = new string[] {"IsKey",
					"IsReadOnly", "IsDBGenerated", "IsAutoIncrement", "NumericScale", "ColumnSize", 
					"IsNullable", "TableName", "IsOwnedByDB",
					"IsHidden", "ColumnName", "BaseCatalogName", "BaseSchemaName", "Description", "References", "DataTypeName",
					"decimal_digits", "scale"
				};
			}
		}
		
		/// <summary>
		/// Writes one schema file, the table name plus .rsd in the QJ() folder, by running
		/// CreateSchema.rsb with TableName, FileName and the optional schema and catalog inputs. A
		/// script failure is logged, not thrown, so one table cannot stop GetProcedures or
		/// CreateSchemaFiles.
		/// </summary>
		private void CreateSchemaFile(string catS, string schS, string tableS) {
			this.Connection.m(TraceFlags.CreateSchema, "CREATE SCHEMA");
			string schSScriptName = "CreateSchema";
			string schSScriptNameXML = tableS + ".rsd";
			
			try {
				// A TypeMapper.W result of 2 ends the method without writing, and any exception
				// from that check is ignored so generation goes on.
				QQn cMan = TypeMapper.W(this.Connection.QJ(), this.GetFlavor(), tableS);
				if (cMan == (QQn)2) {
					return;
				}
			} catch (Exception) {
				// ignored
			}
			FPS props = new FPS();
			string writeAt = "FileName";
			string fSLoc = this.Connection.QJ();
			
			if (!StringUtil2.D(fSLoc)) {
				StringUtil2.t(fSLoc);
			}
			
			props.b("TableName", tableS);
			props.b(writeAt, StringUtil2.X(fSLoc, schSScriptNameXML));
			// OptionKeys 167 and 166 decide whether schema and catalog are passed. A value flagged
			// by CZ is replaced with the connection's schema or catalog setting, and is still left
			// out when that setting is also flagged.
			if (this.Connection.cN((OptionKey)167)) {
				if (StringUtil2.CZ(schS)) {
					schS = this.Connection.rx("schema");
				}
				if (!StringUtil2.CZ(schS)) {
					props.b("SchemaName", schS);
				}
			}
			if (this.Connection.cN((OptionKey)166)) {
				if (StringUtil2.CZ(catS)) {
					catS = this.Connection.rx("catalog");
				}
				if (!StringUtil2.CZ(catS)) {
					props.b("CatalogName", catS);
				}
			}
			try {
				// Invoke the script if it is specified in the schema.
				QueryRecords(null, null, null, 0, schSScriptName + ".rsb", props, 1, (ActionKind)2);
			} catch (Exception ex) {
				this.Connection.dh(0, LogCategory.InfoConnect, StringUtil2.xq(ex), new object[0]);
			}
		}
		
		/// <summary>
		/// Lists tables through Connection.D and views through Connection.I. A failure in either is
		/// logged and leaves an empty list, so the other can still produce files. Only entries
		/// whose type matches TABLE or VIEW through um get a file.
		/// </summary>
		private void CreateSchemaFiles(string cat, string sch) {
			TableList t = new TableList();
			TableList v = new TableList();
			
			try {
				t = this.Connection.D(cat, sch, null, false);
			} catch (Exception ex) {
				this.Connection.yj().dd(0, LogCategory.InfoGeneral, ex);
			}
			try {
				v = this.Connection.I(cat, sch, null, false);
			} catch (Exception ex) {
				this.Connection.yj().dd(0, LogCategory.InfoGeneral, ex);
			}
			
			int i = 0;
			while (i < t.t()) {
				TableInfo table = t.TableAt(i);
				
				if (StringUtil2.um("TABLE", table.Y())) {
					this.CreateSchemaFile(table.W(), table.b(), table.E());
				}
				i++;
			}
			
			i = 0;
			while (i < v.t()) {
				TableInfo view = v.TableAt(i);
				
				if (StringUtil2.um("VIEW", view.Y())) {
					this.CreateSchemaFile(view.W(), view.b(), view.E());
				}
				i++;
			}
		}
	}
}
