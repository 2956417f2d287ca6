using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Threading;
using System.Web;
namespace App.ConnectionMetadata {
	internal partial class CatalogMetadataProvider : ConnectionBase, IMetadataProvider, IMetadataSource {
		public static object SyncRoot = new object();
		private static long idCounter = 0L;
		public static uint defaultFlags = ProviderCapabilities.Tables | ProviderCapabilities.Views | ProviderCapabilities.Columns | ProviderCapabilities.Procedures | ProviderCapabilities.ProcedureParameters | ProviderCapabilities.Functions | ProviderCapabilities.FunctionParameters | ProviderCapabilities.Indexes | ProviderCapabilities.ForeignKeys;
		/// <summary>
		/// Get array of procedure parameters applicable to this particular connection.
		/// </summary>
		internal IMetadataProperty[] GetProcedureParameters(string  n, string @as, string  ba, ProcedureQueryOptions  bb) {
			DbSession  bc = CreateSession();
			// Marshal the input
			IdentifierFilter  bd = IdentifierFilter.Create(n, "CatalogName", bb.UsePatterns);
			IdentifierFilter  be = IdentifierFilter.Create(@as, "SchemaName", bb.UsePatterns);
			IdentifierFilter  bg = IdentifierFilter.Create(ba, "ProcedureName", bb.UsePatterns);
			IProcedureList  bh = new IProcedureList();
			HeaderList<IdentifierFilter> bi = new HeaderList<IdentifierFilter>();
			// There are three paths. With the schema provider off, the session is asked directly
			// using the raw inputs. If the provider lists "SPParameters", everything is fetched
			// and then filtered in memory. Otherwise only the literal parts are sent to the
			// session, and the remaining filter kinds are applied after the fetch.
			if (!this.GetBoolOption(ColumnType.UseSchemaProvider, false)) {
				bh.AddRange(bc.GetProcedureParameters(n, @as, ba));
			}
			else if (IndexOfName((string[])this.GetOption(ColumnType.SchemaProviderTables), "SPParameters") > -1) {
				// Session procedures are resolved against the state-based session and not the
				// schema-flagged one. Nothing is added if the procedure's ".rsb" file is missing.
				if (DataTypeMapper.IsSessionProcedure(ba)) {
					// The procedure belongs to the session: use the session's schema.
					RsbFileStore  bj = this.GetRsbFileStore();
					ResourceDocument  bk = bj.GetFile(ba + ".rsb");
					// if the proc doesn't exist in our session, do not try to SELECT from it.
					if (bk != null) {
						bh.AddRange(this.CreateSessionFromState().GetProcedureParameters(n, @as, ba));
					}
				}
				else {
					// All parameters are fetched unfiltered, so every non-empty input filter has
					// to be added below. Without them the caller would receive every procedure's
					// parameters.
					bh.AddRange(bc.GetProcedureParameters(null, null, null));
					if (bd.Kind != 0) {
						bi.Add(bd);
					} // Add input CATALOG_NAME to metadata.
					if (be.Kind != 0) {
						bi.Add(be);
					} // Add input SCHEMA_NAME to metadata.
					if (bg.Kind != 0) {
						bi.Add(bg);
					} // Add input PROCEDURE_NAME to metadata.
				}
			}
			else {
				string  bl = bd.Kind == 1 ? bd.Value : null;
				string  bn = be.Kind == 1 ? be.Value : null;
				string  bo = bg.Kind == 1 ? bg.Value : null;
				// If this is a query for all the procedures
				if (bo == null && bb.ExpandAll && this.GetBoolOption(ColumnType.ExpandAll, true)) {
					ProcedureParamRequest  bp = new ProcedureParamRequest();
					bp.Expand = this.GetBoolOption(ColumnType.ExpandAll, true);
					bp.IncludeSystem = bb.IncludeSystem;
					// Names are left unquoted because they are fed straight back into
					// GetProcedureParameters. Quoted names would no longer match.
					bp.QuoteNames = false;
					IEntityMetadata[] bq = this.ListProcedures(bl, bn, bo, bp);
					if (bq != null) {
						// Add the parameters of all of the returned procedures:
						foreach (IEntityMetadata br in bq) {
							bh.AddRange(bc.GetProcedureParameters(br.GetCatalog(), br.GetSchema(), br.GetName()));
						}
					}
				}
				else {
					bh.AddRange(bc.GetProcedureParameters(bl, bn, bo));
				}
				// Literal filters (Kind 1) were already passed to the session, so only the other
				// kinds are added here. Adding a Kind 1 filter again would only repeat the same
				// restriction.
				if (IsSpecialColumn(bd)) {
					bi.Add(bd);
				} // Add input CATALOG_NAME to metadata.
				if (IsSpecialColumn(be)) {
					bi.Add(be);
				} // Add input SCHEMA_NAME to metadata.
				if (IsSpecialColumn(bg)) {
					bi.Add(bg);
				} // Add input PROCEDURE_NAME to metadata.
			}
			// The three Direction filters are added in a fixed order with values "6", "5" and "3".
			// "5" and "6" are only added unless the request omits them, while "3" is always added.
			// "6" is further checked through IsSpecialColumn, although it is always built with
			// Kind 6.
			if (!bb.OmitResultColumns) {
				IdentifierFilter  bs = new IdentifierFilter(6, "6", null, "Direction");
				if (IsSpecialColumn(bs)) {
					bi.Add(bs);
				}
			}
			if (!bb.OmitOutputParameters) {
				/* Add an OUT Param column to the metadata.*/
				IdentifierFilter outparam = new IdentifierFilter(6, "5", null, "Direction");
				bi.Add(outparam);
			}
			/* Add a Direction column to the metadata. */
			IdentifierFilter  bv = new IdentifierFilter(6, "3", null, "Direction");
			bi.Add(bv);
			bh.ApplyFilters(bi);
			IMetadataProperty[]  bx = bh.ToArray();
			return bx;
		}
		/// <summary>
		/// Get array of functions applicable to this particular connection.
		/// </summary>
		internal IEntityMetadata[] GetFunctions(string  n, string @as, string  ba, FunctionRequest  bb) {
			DbSession  bc = CreateSession();
			// Marshal the input
			IdentifierFilter  bd = IdentifierFilter.Create(n, "CatalogName", bb.UsePatterns);
			IdentifierFilter  be = IdentifierFilter.Create(@as, "SchemaName", bb.UsePatterns);
			IdentifierFilter  bg = IdentifierFilter.Create(ba, "FunctionName", bb.UsePatterns);
			FunctionCollector bh = new FunctionCollector();
			HeaderList<IdentifierFilter> bi = new HeaderList<IdentifierFilter>();
			// This follows the same three paths as GetProcedureParameters, using the "Functions"
			// entry of the schema provider tables.
			if (!this.GetBoolOption(ColumnType.UseSchemaProvider, false)) {
				bh.AddRange(bc.GetProcedureDefinitions(n, @as, ba));
			}
			else if (IndexOfName((string[])this.GetOption(ColumnType.SchemaProviderTables), "Functions") > -1) {
				// Add a query that returns all of the functions available:
				bh.AddRange(bc.GetProcedureDefinitions(null, null, null));
				/* Add input parameter rows if defined. */
				if (bd.Kind != 0) {
					bi.Add(bd);
				} // Add input CATALOG_NAME to metadata.
				if (be.Kind != 0) {
					bi.Add(be);
				} // Add input SCHEMA_NAME to metadata.
				if (bg.Kind != 0) {
					bi.Add(bg);
				} // Add input FUNCTION_NAME to metadata.
			}
			else {
				string  bj = bd.Kind == 1 ? bd.Value : null;
				string  bk = be.Kind == 1 ? be.Value : null;
				// The function name is never sent to the session on this path. The definitions for
				// a whole catalog and schema are fetched, and the name filter added below narrows
				// them down.
				string  bl = null;
				if (bb.Expand) {
					// Expanding enumerates every catalog and schema pair from GetTablesInternal,
					// with one definition query per pair.
					ColumnInfo2[] bn = GetTablesInternal(n, @as);
					foreach (ColumnInfo2 bo in bn) {
						// Add the functions of every returned catalog and schema:
						bh.AddRange(bc.GetProcedureDefinitions(bo.GetCatalog(), bo.GetSchema(), bl));
					}
				}
				else {
					// Add only the functions for the given Catalog and SchemaName:
					bh.AddRange(bc.GetProcedureDefinitions(bj, bk, bl));
				}
				if (IsSpecialColumn(bd)) {
					bi.Add(bd);
				} // Add input CATALOG_NAME to metadata.
				if (IsSpecialColumn(be)) {
					bi.Add(be);
				} // Add input SCHEMA_NAME to metadata.
				// This filter is added unconditionally, even when its Kind is 0 or 1, because the
				// name was not passed to the session above.
				bi.Add(bg); // Add input FUNCTION_NAME to metadata.
			}
			// The Kind 1001 filter on FunctionName is added unless the request sets
			// OmitNameFilter.
			if (!bb.OmitNameFilter) {
				bi.Add(new IdentifierFilter(1001, null, null, "FunctionName"));
			}
			bh.ApplyFilters(bi);
			// Quoting happens after filtering, so filters compare against the unquoted names.
			if (bb.QuoteNames) {
				bh.QuoteNames();
			}
			IEntityMetadata[] bp = bh.ToArray();
			return bp;
		}
		/// <summary>
		/// Returns the parameters of the functions matching the given criteria.
		/// </summary>
		internal IMetadataProperty[] GetFunctionParameters(string  n, string @as, string  ba, FunctionParamRequest  bb) {
			DbSession  bc = CreateSession();
			// Marshal the input
			IdentifierFilter  bd = IdentifierFilter.Create(n, "CatalogName", bb.UsePatterns);
			IdentifierFilter  be = IdentifierFilter.Create(@as, "SchemaName", bb.UsePatterns);
			IdentifierFilter  bg = IdentifierFilter.Create(ba, "FunctionName", bb.UsePatterns);
			IProcedureList bh = new IProcedureList();
			HeaderList<IdentifierFilter> bi = new HeaderList<IdentifierFilter>();
			// This follows the same three paths, using the "FunctionParameters" provider table and
			// GetParameterSchema.
			if (!this.GetBoolOption(ColumnType.UseSchemaProvider, false)) {
				bh.AddRange(bc.GetParameterSchema(n, @as, ba));
			}
			else if (IndexOfName((string[])this.GetOption(ColumnType.SchemaProviderTables), "FunctionParameters") > -1) {
				// Add a query that returns all of the function parameters available:
				bh.AddRange(bc.GetParameterSchema(null, null, null));
				/* Add input parameter rows if defined. */
				if (bd.Kind != 0) {
					bi.Add(bd);
				} // Add input CATALOG_NAME to metadata.
				if (be.Kind != 0) {
					bi.Add(be);
				} // Add input SCHEMA_NAME to metadata.
				if (bg.Kind != 0) {
					bi.Add(bg);
				} // Add input FUNCTION_NAME to metadata.
			}
			else {
				string  bj = bd.Kind == 1 ? bd.Value : null;
				string  bk = be.Kind == 1 ? be.Value : null;
				string  bl = bg.Kind == 1 ? bg.Value : null;
				// If this is a query for all the functions
				if (bl == null && bb.ExpandAll && this.GetBoolOption(ColumnType.ExpandAll, true)) {
					// Function names for expansion come from GetFunctions with quoting off, so
					// they can be passed back to GetParameterSchema unchanged.
					FunctionRequest bn = new FunctionRequest();
					bn.Expand = this.GetBoolOption(ColumnType.ExpandAll, true);
					bn.OmitNameFilter = bb.OmitNameFilter;
					bn.QuoteNames = false;
					IEntityMetadata[] bo = this.GetFunctions(bj, bk, bl, bn);
					if (bo != null) {
						// Add the parameters of all of the returned functions:
						foreach (IEntityMetadata bp in bo) {
							bh.AddRange(bc.GetParameterSchema(bp.GetCatalog(), bp.GetSchema(), bp.GetName()));
						}
					}
				}
				else {
					// Add only the functions for the given Catalog and SchemaName:
					bh.AddRange(bc.GetParameterSchema(bj, bk, bl));
				} // Add input CATALOG_NAME, SCHEMA_NAME, and FUNCTION_NAME to the return metadata.               
				/* Add input parameter rows back if they are defined. */
				if (IsSpecialColumn(bd)) {
					bi.Add(bd);
				} // Add input CATALOG_NAME to metadata.
				if (IsSpecialColumn(be)) {
					bi.Add(be);
				} // Add input SCHEMA_NAME to metadata.
				if (IsSpecialColumn(bg)) {
					bi.Add(bg);
				} // Add input FUNCTION_NAME to metadata.            
			}
			// The ColumnType value "3" filter is applied on every path.
			IdentifierFilter colTypeDir = new IdentifierFilter(6, "3", null, "ColumnType");
			bi.Add(colTypeDir);
			bh.ApplyFilters(bi);
			IMetadataProperty[] br = bh.ToArray();
			return br;
		
		}
		internal IndexInfo[] GetTables(string  n, string @as, string  ba, IndexQueryOptions  bb) {
			IdentifierFilter  bc = IdentifierFilter.Create(n, "CatalogName", bb.UsePatterns);
			IdentifierFilter  bd = IdentifierFilter.Create(@as, "SchemaName", bb.UsePatterns);
			IdentifierFilter  be = IdentifierFilter.Create(ba, "TableName", bb.UsePatterns);
			string  bg = bc.Kind == 1 ? bc.Value : null;
			string  bh = bd.Kind == 1 ? bd.Value : null;
			string  bi = be.Kind == 1 ? be.Value : null;
			IndexInfoList bj = new IndexInfoList();
			HeaderList<IdentifierFilter> bk = new HeaderList<IdentifierFilter>();
			DbSession  bl = CreateSession();
			IndexInfo[] bn;
			// Without the schema provider the raw inputs go straight to the session, and no input
			// filters are added.
			if (!this.GetBoolOption(ColumnType.UseSchemaProvider, false)) {
				bn = bl.GetIndexes(n, @as, ba); // just the specified table, nothing special about these.
				// A null result from the session means it has no index data, so the indexes are
				// built from table metadata instead. An empty array is kept as it is.
				if (bn == null) {
					bn = MetadataHelper.BuildIndexes(this, n, @as, ba);
				}
				bj.AddRange(bn);
			}
			else {
				// With no literal table name and ExpandAll set, tables and views are enumerated
				// names-only and each one is queried separately.
				if (bi == null && bb.ExpandAll) {
					TableColumnRequest  bo = new TableColumnRequest();
					bo.Expand = this.GetBoolOption(ColumnType.ExpandAll, true);
					bo.IncludeSystem = bb.IncludeSystem;
					bo.QuoteNames = false;
					bo.NamesOnly = true;
					IMetadataTable[] bp = this.ListTables(n, @as, ba, bo);
					IMetadataTable[] bq = this.ListViews(n, @as, ba, bo);
					int  br = bp == null ? 0 : bp.Length;
					int  bs = bq == null ? 0 : bq.Length;
					int  bu = 0;
					int  bv = br + bs;
					while (bu < bv) {
						// A single index walks both arrays: positions below br are tables and the
						// rest are views. For example, with 3 tables and 2 views, bu = 4 reads
						// bq[1].
						IMetadataTable bx = bu < br ? bp[bu] : bq[bu - br];
						bn = bl.GetIndexes(bx.GetCatalog(), bx.GetSchema(), bx.GetName());
						if (bn == null) {
							bn = MetadataHelper.BuildIndexes(this, bx.GetCatalog(), bx.GetSchema(), bx.GetName());
						}
						bj.AddRange(bn);
						bu++;
					} // Add the indexes of each table to the return.
				}
				else { // A target table is specified.
					bn = bl.GetIndexes(bg, bh, bi);
					if (bn == null) {
						bn = MetadataHelper.BuildIndexes(this, bg, bh, bi);
					}
					bj.AddRange(bn);
				} // specified a table name
				if (IsSpecialColumn(bc)) {
					bk.Add(bc);
				}              // Add input CATALOG_NAME to metadata.
				if (IsSpecialColumn(bd)) {
					bk.Add(bd);
				}              // Add input SCHEMA_NAME to metadata.
				if (IsSpecialColumn(be)) {
					bk.Add(be);
				}               // Add input TABLE_NAME to metadata.
			}
			bj.ApplyFilters(bk);
			if (bb.QuoteNames) {
				bj.QuoteNames();
			}
			IndexInfo[] by = bj.ToArray();
			return by;
		}
		/// <summary>
		/// Returns the catalog and schema pairs meeting the given param
		/// criteria. They may be restricted by Catalog or SchemaName.
		/// </summary>
		private ColumnInfo2[] GetTablesInternal(string  n, string @as) {
			// Patterns are always enabled here, whatever the caller asked for.
			IdentifierFilter  ba = IdentifierFilter.Create(n, "CatalogName", true);
			IdentifierFilter  bb = IdentifierFilter.Create(@as, "SchemaName", true);
			string  bc = ba.Kind == 1 ? ba.Value : null;
			string  bd = bb.Kind == 1 ? bb.Value : null;
			CatalogSpec[] be = null;
			ColumnCollector  bg = new ColumnCollector();
			bool  bh = this.GetBoolOption(ColumnType.SupportsCatalogs, false);
			bool  bi = this.GetBoolOption(ColumnType.SupportsSchemas, false);
			// A missing catalog falls back to the Catalog option, then to the "catalog" option
			// when catalogs are supported, and otherwise to the connection's current catalog. The
			// schema follows the same order below.
			if (bc == null) {
				if (bh) {
					if (!KeywordValidator.IsNullOrEmpty(this.GetStringOption(GetOptionName(ColumnType.Catalog)))) {
						bc = this.GetStringOption(GetOptionName(ColumnType.Catalog));
					}
					else if (!KeywordValidator.IsNullOrEmpty(this.GetStringOption("catalog"))) {
						bc = this.GetStringOption("catalog");
					}
				}
				else {
					bc = this.GetCurrentCatalog();
				}
			}
			if (bd == null) {
				if (bi) {
					if (!KeywordValidator.IsNullOrEmpty(this.GetStringOption(GetOptionName(ColumnType.Schema)))) {
						bd = this.GetStringOption(GetOptionName(ColumnType.Schema));
					}
					else if (!KeywordValidator.IsNullOrEmpty(this.GetStringOption("schema"))) {
						bd = this.GetStringOption("schema");
					}
				}
				else {
					bd = this.GetCurrentSchema();
				}
			}
			try {
				// What gets enumerated depends on which of catalogs and schemas the connection
				// supports. A part that is not supported takes the resolved value or null.
				if (bh && bi) {
					if (bc != null) {
						be = new CatalogSpec[] { new CatalogSpec(bc, null) };
					}
					else {
						be = this.GetCatalogs();
					}

					// When catalogs are hidden and none came back, a single null catalog is
					// substituted so that schemas can still be listed. This check assumes
					// GetCatalogs returned an array.
					if (!options.IncludeCatalogs && be.Length == 0) {
						be = new CatalogSpec[] { new CatalogSpec(null, null) };
					}

					if (be != null && be.Length > 0) {
						if (bd == null) {
							foreach (CatalogSpec typ in be) {
								ColumnInfo2[] bk = this.GetSchemas(typ.GetName());
								if (bk != null) {
									foreach (ColumnInfo2 bl in bk) {
										bg.Add(bl);
									}
								}
							}
						}
						else {
							foreach (CatalogSpec typ in be) {
								bg.Add(new ColumnInfo2(typ.GetName(), bd, null));
							}
						}
					}
				}
				else if (bh && !bi) {
					if (bc == null) {
						be = this.GetCatalogs();
						for (int  bn = 0; be != null && bn < be.Length; bn++) {
							bg.Add(new ColumnInfo2(be[bn].GetName(), bd, null));
						}
					}
					else {
						bg.Add(new ColumnInfo2(bc, bd, null));
					}
				}
				else if (!bh && bi) {
					if (bd == null) {
						ColumnInfo2[] bk = this.GetSchemas(null);
						if (bk != null) {
							foreach (ColumnInfo2 bl in bk) {
								bg.Add(bl);
							}
						}
					}
					else {
						bg.Add(new ColumnInfo2(bc, bd, null));
					} // SchemaName explicitly provided.                
				}
				else {
					bg.Add(new ColumnInfo2(bc, bd, null));
				}

				/** User Defined View support **/
				if (!resultFilter.IsEmpty() && (!KeywordValidator.IsNullOrEmpty(this.GetUserViewsFile()))) {
					UserViewSet  bo = new UserViewSet(this, null);
					// The store property is read before the views file, so its source is added
					// first.
					if (this.GetProperty("UserDefinedViewsStore") != null) {
						object  bp = this.GetProperty("UserDefinedViewsStore");
						bo.AddSource(new UserViewsStoreSource(this, bp));
					}
					bo.AddSource(ViewLoader.Load(this, this.GetUserViewsFile()));
					if (bo.HasViews()) {
						ColumnInfo2[] bq = bo.GetViews();
						foreach (ColumnInfo2 bl in bq) {
							if (bg.IndexOf(bl.GetCatalog(), bl.GetSchema()) == -1)
								bg.Add(bl);
						}
					}
				}

				// The schema input filter is applied only when no schema was resolved. A resolved
				// schema has already narrowed the list.
				{
					/* Add input query metadata if defined */
					HeaderList<IdentifierFilter> br = new HeaderList<IdentifierFilter>();
					if (ba.Kind != 0)
						br.Add(ba);   // Add input CATALOG_NAME to metadata.
					if (bd == null && bb.Kind != 0)
						br.Add(bb);   // Add input SCHEMA_NAME to metadata.
					if (br.GetCount() > 0) {
						bg.ApplyFilters(br);                              // Add input query metadata if applicable.
					}
				}
			}
			catch (Exception em) {
				// Any failure is wrapped with the "ConnectionException" code, and the original is
				// kept as the inner exception.
				throw new ODataOperationException("ConnectionException", ExceptionFormatter.GetMessage(em), em);
			}
			ColumnInfo2[] bu = bg.ToArray();
			return bu;
		}		
		/// <summary>
		/// Return the session state, creating it when needed.
		/// </summary>
		/// <returns>
		/// Session state.
		/// </returns>
		private SessionState GetOrCreateState() {
			SessionState  n;
			// The state is created lazily and is not locked, so concurrent first calls may each
			// create one.
			if (this.state == null) {
				this.state = new SessionState(this);
			}
			n = this.state;
			return n;
		}
		/// <summary>
		/// Return a session with the schema flag set.
		/// </summary>
		private DbSession CreateSession() {
			DbSession  n = this.CreateSessionWithFlag(true);
			return n;
		}
		/// <summary>
		/// Create a session from the session state.
		/// </summary>
		/// <param name="n"> Flag to keep the schema flag. </param>
		private DbSession CreateSessionWithFlag(bool  n) {
			SessionState  @as = this.GetOrCreateState();
			long  ba = @as.Flags;
			// XOR the schema bitmask to remove it:
			if (!n) {
				// XOR removes SchemaFlag only if it is set in Flags. If it is not set, this adds
				// it instead.
				ba ^= SessionState.SchemaFlag;
			}
			DbSession  bb = @as.GetSession(ba);
			return bb;
		}
		/// <summary>
		/// Return a session for the active flags of the session state.
		/// </summary>
		private DbSession CreateSessionFromState() {
			DbSession  n;
			if (this.state == null) {
				this.state = new SessionState(this);
			}
			n = this.state.GetSession(this.state.ActiveFlags);
			return n;
		}
		/// <summary>
		/// Returns the columns of the given table that have a parent.
		/// </summary>
		/// <param name="n"> Catalog name.    </param>
		/// <param name="as"> Schema name.     </param>
		/// <param name="ba"> Table name.  </param>
		private EntityLink[] GetVisibleColumns(string  n, string @as, string  ba) {
			IMetadataTypeInfo  bb = this.GetColumns(n, @as, ba, true);
			IMetadataTypeInfo  bc = new IMetadataTypeInfo();
			foreach (EntityLink bd in bb.ToArray()) {
				if (bd.HasParent()) {
					bc.Add(bd);
				}
			}
			EntityLink[] be = bc.ToArray();
			return be;
		}
		/// <summary>
		/// Private helper method which returns the table names
		/// of the related tables.
		/// </summary>
		private TableInfo[] GetVisibleTables(string  n, string @as, string  ba) {
			// The empty instance is kept when GetColumns throws and ShouldSkipException returns
			// false. The method then returns no tables instead of failing.
			IMetadataTypeInfo  bb = new IMetadataTypeInfo();
			try {
				bb = this.GetColumns(n, @as, ba, true);
			}
			catch (Exception bc) {
				bool ch = CatalogMetadataProvider.ShouldSkipException(this, bc);
				if (ch) {
					throw;
				}
			}
			ResultCollector  bd = null;
			EntityProperties be = new EntityProperties();
			int  bg = 0;
			while (bg < bb.Count()) {
				EntityLink bh = bb.ItemAt(bg);
				if (!KeywordValidator.IsNullOrEmpty(bh.GetParentTable())) {
					if (bd == null)
						bd = new ResultCollector(); // Delay initialization in case there are no matching rows to return.
					bd.AddRange(MetadataHelper.CreateTableInfo(bh, be));
				}
				bg++;
			}
			// The shared EmptyTables is returned when no column has a parent table, so callers
			// should not modify the result.
			TableInfo[] bi = bd == null ? DataTypeMapper.EmptyTables : bd.ToArray();
			return bi;
		}
		private static bool HasAnyFeature(FeatureFlags n) {
			// PrimaryKeys is tested twice, and Procedures-related parameter flags are not
			// included.
			bool @as = n.Tables || n.Views || n.Columns || n.Procedures || n.Functions || n.Indexes || n.ForeignKeys || n.PrimaryKeys || n.PrimaryKeys || n.Catalogs || n.Schemas;
			return @as;
		}

		/// <summary>
		/// Returns the session's resource file store.
		/// </summary>
		private RsbFileStore GetRsbFileStore() {
			RsbFileStore  n;
			if (this.rsbStore == null) {
				this.rsbStore = new RsbFileStore(this, null);
			}
			n = this.rsbStore;
			return n;
		}
		public OptionsReader LoadDefaultOptions() {
			OptionsReader  n;
			try {
				// Options that cannot be parsed give an empty reader, so a bad options string
				// never stops startup.
				n = OptionsReader.Parse(this.GetOtherOptions(), null, null);
			}
			catch (Exception) { // eat the exception
				n = new OptionsReader();
			}
			OptionsReader  ba = n;
			return ba;
		}
		/// <summary>
		/// Checks for the existence of the resource schema for the procedure. 
		/// </summary>
		private ResourceDocument FindRsdFile(string  n, string @as, string  ba) {
			if (ba == null) {
				return null;
			}
			RsbFileStore  bb = this.GetRsbFileStore();
			ResourceDocument  bc = bb.GetFile(ba + ".rsd");
			// No metadata file, return null.
			if (bc == null) {
				return null;
			}
			// Only the first row is checked. A file with no rows counts as absent.
			HeaderList<ChangeResponse> bd = bb.ReadRows(bc);
			if (bd.GetCount() <= 0) {
				return null;
			}
			// otherwise, check that the metadata matches the input catalog/schema
			ChangeResponse be = bd.Get(0);
			string  bg = be.GetValue("other:catalog");
			// Catalog and schema are compared only when both sides are non-null, so a missing
			// value on either side matches anything. The name must always match, ignoring case.
			if (n != null && bg != null && !KeywordValidator.EqualsIgnoreCase(n, bg)) {
				return null;
			}
			string  bh = be.GetValue("other:schema");
			if (@as != null && bh != null && !KeywordValidator.EqualsIgnoreCase(@as, bh)) {
				return null;
			}
			string  bi = be.GetValue("info:name"); // Names are case-insensitive..
			if (!KeywordValidator.EqualsIgnoreCase(ba, bi)) {
				return null;
			}
			return bc;
		}
		private static IMetadataTypeInfo CloneColumns(IMetadataTypeInfo  n) {
			List<EntityLink> @as = new List<EntityLink>();
			if (n != null) {
				for (int  ba = 0;
						ba < n.Count();
						ba++) {
					EntityLink  bb = n.Get(ba);
					// Each copy takes its loop position as the ordinal. The fixed flags and the
					// zero argument are set the same way for every column, regardless of the
					// source.
					EntityLink  bc = EntityLink.Create(bb, ba, bb.GetName(), bb.GetDataType(), bb.GetTypeName(), bb.GetLength(), bb.GetPrecision(), bb.GetScale(), bb.GetRadix(), 0, bb.GetDefault(), bb.GetDescription(), bb.GetCatalog(), false, false, false, true, false, false, false, bb.GetAnnotations(), null);
					@as.Add(bc);
				}
			}
			IMetadataTypeInfo  bd = new IMetadataTypeInfo(@as.ToArray());
			return bd;
		}
		/// <summary>
		/// Adds a pair of values to a cache.  A NULL value indicates that we want to remove the key
		/// from the cache.
		/// </summary>
		private static void SetNormalizedOption(EntityProperties n, string  @as, string  ba) {
			// Keys are lowercased, so keys differing only in case share one entry. A null @as
			// throws here.
			string  bb = @as.ToLower();
			// Handle removal case.
			if (ba == null) {
				if (n.ContainsKey(bb)) {
					n.Remove(bb);
				}
			}
			else {
				n.Set(bb, ba);
			}
		}
		internal static string NextSequenceId() {
			// Interlocked makes the ids unique across threads. They start at "1".
			return System.Threading.Interlocked.Increment(ref idCounter) + "";
		}
		private static object SecondaryLock = new object();
		private static int IndexOfName(string[] n, string @as) {
			if (n != null) {
				for (int  ba = 0;
						ba < n.Length;
						ba++) {
					if (KeywordValidator.EqualsIgnoreCase(n[ba], @as)) {
						return ba;
					}
				}
			}
			return -1;
		}
		private static bool IsSpecialColumn(IdentifierFilter n) {
			bool @as = n.Kind == 4 || n.Kind == 2 || n.Kind == 3 || n.Kind == 5 || n.Kind == 6;
			return @as;
		}
		private static object StoreLock = new object();
		private static bool Initialized = false;
		/// <summary>
		/// Returns true when the exception is to be passed on to the caller; otherwise it is logged.
		/// </summary>
		private static bool ShouldSkipException(CatalogMetadataProvider n, Exception @as) {
			if (@as is MetadataLookupException) {
				return true;
			}
			else if (n.GetBoolOption("ReportMetadataExceptions", false)) {
				return true;
			}
			n.Log(1, LogCategory.Exceptions, ExceptionFormatter.GetMessage(@as));
			return false;
		}
		internal sealed partial class SchemaReader : MetadataQueryBase, IMetadataQuery {
			private CatalogMetadataProvider owner;
			public SchemaReader(DbSession n, CatalogMetadataProvider @as) : base(@as, n) {
				owner = @as;
			}
			public override CatalogSpec[] QueryCatalogs() {
				owner.Log(2, LogCategory.Schema, MessageFormatter.Format("Executing catalog query"));
				long  start = Clock.CurrentMillis();
				CatalogSpec[] catalogs;
				try {
					catalogs = this.GetBaseQuery().QueryCatalogs();
					if (catalogs != null) {
						// The options are reloaded on each query before IncludeCatalogs is read.
						// When catalogs are hidden, an empty array is returned so that the count
						// is logged as 0.
						owner.options.Load(owner);
						if (!owner.options.IncludeCatalogs) {
							catalogs = new CatalogSpec[0];
						}
					}
					long  end = Clock.CurrentMillis();
					string  result = MessageFormatter.Format("Success: {0} results ({1} ms)", catalogs == null ? 0 : catalogs.Length, end - start);
					owner.Log(2, LogCategory.Schema, KeywordValidator.FormatText("{0}{1}{2}", new string[] { MessageFormatter.Format("Executed  catalog query"), " ", result }));
				}
				catch (Exception ex) {
					string  error = MessageFormatter.Format("Error: {0}", KeywordValidator.GetErrorMessage(ex));
					owner.Log(1, LogCategory.Schema, KeywordValidator.FormatText("{0}{1}{2}", new string[] { MessageFormatter.Format("Executed  catalog query"), " ", error }));
					throw;
				}
				return catalogs;
			}
			public override ColumnInfo2[] QuerySchemas(string n) {
				string  catalogText = n == null ? "<NULL>" : n;
				owner.Log(2, LogCategory.Schema, MessageFormatter.Format("Executing schema query: [{0}]", catalogText));
				long  start = Clock.CurrentMillis();
				ColumnInfo2[] schemas;
				try {
					schemas = this.GetBaseQuery().QuerySchemas(n);
					if (schemas != null) {
						ProviderOptions  opts = owner.GetProviderOptions();
						// A copy is made only when some adjustment could apply. Unchanged entries
						// keep the original instance.
						if (opts.NormalizeNames || !opts.IncludeCatalogs || !opts.IncludeSchemas) {
							ColumnInfo2[] adjusted = new ColumnInfo2[schemas.Length];
							for (int  idx = 0; idx < schemas.Length; idx++) {
								ColumnInfo2  schema = schemas[idx];
								string  catalog = schema.GetCatalog();
								string  schemaName = schema.GetSchema();
								bool  changed = false;
								// Drop the parts that are not to be reported:
								if (!opts.IncludeCatalogs && catalog != null) {
									catalog = null;
									changed = true;
								}
								if (!opts.IncludeSchemas && schemaName != null) {
									schemaName = null;
									changed = true;
								}
								// Normalizing marks every entry as changed, even when the case
								// already matches.
								if (opts.NormalizeNames) {
									catalog = KeywordValidator.NormalizeCase(catalog);
									schemaName = KeywordValidator.NormalizeCase(schemaName);
									changed = true;
								}
								adjusted[idx] = changed ? ColumnInfo2.WithNames(schema, catalog, schemaName) : schema;
							}
							schemas = adjusted;
						}
					}
					long  end = Clock.CurrentMillis();
					string  result = MessageFormatter.Format("Success: {0} results ({1} ms)", schemas == null ? 0 : schemas.Length, end - start);
					// The success line is logged at level 1, while the start line uses level 2.
					// The catalog query logs its success at level 2.
					owner.Log(1, LogCategory.Schema, KeywordValidator.FormatText("{0}{1}{2}", new string[] { MessageFormatter.Format("Executed  schema query: [{0}]", catalogText), " ", result }));
				}
				catch (Exception ex) {
					string  error = MessageFormatter.Format("Error: {0}", KeywordValidator.GetErrorMessage(ex));
					owner.Log(1, LogCategory.Schema, KeywordValidator.FormatText("{0}{1}{2}", new string[] { MessageFormatter.Format("Executed  schema query: [{0}]", catalogText), " ", error }));
					throw;
				}
				return schemas;
			}
			public override IMetadataTable[] QueryTableSchemas(string n, string @as, string ba, string[] bb) {
				string  tableText = ba == null ? "<NULL>" : ba;
				owner.Log(2, LogCategory.Schema, MessageFormatter.Format("Executing table schema query: [{0}]", tableText));
				long  start = Clock.CurrentMillis();
				IMetadataTable[] tables;
				try {
					tables = CollectTablesAndViews(n, @as, ba, bb);
					long  end = Clock.CurrentMillis();
					string  result = MessageFormatter.Format("Success: {0} results ({1} ms)", tables == null ? 0 : tables.Length, end - start);
					owner.Log(1, LogCategory.Schema, KeywordValidator.FormatText("{0}{1}{2}", new string[] { MessageFormatter.Format("Executed  table schema query: Table: [{0}]", tableText), " ", result }));
				}
				catch (Exception ex) {
					string  error = MessageFormatter.Format("Error: {0}", KeywordValidator.GetErrorMessage(ex));
					owner.Log(1, LogCategory.Schema, KeywordValidator.FormatText("{0}{1}{2}", new string[] { MessageFormatter.Format("Executed  table schema query: Table: [{0}]", tableText), " ", error }));
					throw;
				}
				return tables;
			}
		}
	}
}
