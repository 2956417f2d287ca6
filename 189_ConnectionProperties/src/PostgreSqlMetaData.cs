/*
 * Supplies the PostgreSQL-specific side of a DatabaseMetaDataBase subclass. Requests for catalogs,
 * schemas, routines, columns and keys are answered by SQL against pg_catalog and
 * information_schema, or by GetSchema calls on ayk, and the resulting ResultRow is handed to
 * inherited converters (X, c, j, V, l, B, N, k) that build the info arrays. MapNativeTypeCode,
 * ReadColumnSchema, BuildColumnInfo, CoerceValue and ReadFieldValue share one set of integer type
 * codes, and the same numbers appear as h values in BuildTypeDefinitions. InitializeConnection
 * sets the field a from ayk.Database and sets bbn from a(). The field a is then used as the single
 * catalog, the default catalog and schema, and the catalog of every foreign key row, so
 * InitializeConnection must run before those methods. Table synchronisation builds either a merge
 * statement or an UPDATE followed by an INSERT, depending on bbn.
 */
using System;
using System.Data;
using System.Data.Common;
using ConnectionProperties;

namespace ConnectionProperties {
		internal class PostgreSqlMetaData: DatabaseMetaDataBase {
				/// <summary>
				/// Starts from the base options, then overrides f with the two names "database" and
				/// "server" and sets K to true. The same object is stored in axg and returned, so
				/// later reads of axg see these overrides.
				/// </summary>
				public override ConnectionOptions2 GetConnectionOptions() {
						axg = base.GetConnectionOptions();
						axg.f = new string[] { "database", "server" };
						axg.K = true;
						return axg;
				}
				/// <summary>
				/// The command is wrapped once in a ResultMetadata. When axl is set, axl.qI sees
				/// that wrapper before ayi.qY turns it into the returned text, so any change qI
				/// makes is included in the output.
				/// </summary>
				public override string RenderStatement(CommandContext value) {
						var filter = new ResultMetadata(value);
						string output;
						if ((axl != null)) {
								axl.qI(filter);
						}
						output = ayi.qY(filter);
						return output;
				}

				#region Metadata Methods
				public override string GetDataAccessName() {
						string name = "OfficialPostgreSQLDataAccess";
						return name;
				}

				/// <summary>
				/// There is always exactly one catalog, named by the field a, so the result is a
				/// one-element array whose second CatalogInfo argument is null. No query is sent.
				/// </summary>
				public override CatalogInfo[] GetCatalogs() {
						this.xI();
						this.e("Invoking getCatalogs()", DatabaseMetaDataBase.s);
						this.e(("Single Catalog:" + a), DatabaseMetaDataBase.s);
						CatalogInfo[] catalogs;
						catalogs = new CatalogInfo[1];
						catalogs[0] = new CatalogInfo(a, null);
						return catalogs;
				}
				/// <summary>
				/// The SQL has no WHERE clause, so every row of information_schema.schemata comes
				/// back, aliased as TABLE_CATALOG and TABLE_SCHEMA. The catalog argument only
				/// reaches X together with those rows.
				/// </summary>
				public override SchemaInfo[] GetSchemas(string catalog) {
						this.xI();
						this.e(StringUtil2.oY("Invoking getSchemas({0})", catalog), DatabaseMetaDataBase.s);
						SchemaInfo[] output_row;
						output_row = X(y("select catalog_name as TABLE_CATALOG, schema_name as TABLE_SCHEMA from information_schema.schemata", (ParameterCollection)null), catalog);
						return output_row;
				}
				/// <summary>
				/// Lists every function in pg_proc with its namespace as specific_schema. The
				/// description comes through the left joins, so functions without one still appear
				/// with a null REMARKS. specific_catalog is always NULL and routine_type is always
				/// the literal 'Function'.
				/// </summary>
				public override ProcedureInfo[] GetProcedures(string catalog, string schema, string name) {
						this.xI();
						this.e(StringUtil2.oY("Invoking getProcedures({0}, {1})", catalog, schema), DatabaseMetaDataBase.s);
						string query = "SELECT NULL AS specific_catalog, n.nspname AS specific_schema, p.proname AS specific_name, d.description AS REMARKS, 'Function' AS routine_type  FROM pg_catalog.pg_namespace n, pg_catalog.pg_proc p  LEFT JOIN pg_catalog.pg_description d ON (p.oid=d.objoid)  LEFT JOIN pg_catalog.pg_class c ON (d.classoid=c.oid AND c.relname='pg_proc')  LEFT JOIN pg_catalog.pg_namespace pn ON (c.relnamespace=pn.oid AND pn.nspname='pg_catalog')  WHERE p.pronamespace=n.oid ";
						// The schema filter is added only for a non-empty schema and uses LIKE, so
						// % and _ in the argument act as wildcards: "pub%" matches "public". The
						// name argument is not part of the SQL; it only reaches c.
						if ((!(string.IsNullOrEmpty(schema)))) {
								query += " AND n.nspname LIKE \'" + Tn(schema) + "\' ";
						}
						query += " ORDER BY specific_schema, specific_name ";
						ResultRow row = y(query, (ParameterCollection)null);
						ProcedureInfo[] output_row;
						output_row = c(row, catalog, schema, name);
						return output_row;
				}
				/// <summary>
				/// Reads one row per routine parameter from information_schema.parameters, joined
				/// to routines so that routine_name comes back under the alias specific_name. The
				/// rows go to j, which builds the ProcedureParameterInfo entries.
				/// </summary>
				public override ProcedureParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
						this.xI();
						this.e(StringUtil2.oY("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), DatabaseMetaDataBase.s);
						string sql = "select information_schema.PARAMETERS.ordinal_position as ordinal_position, information_schema.PARAMETERS.specific_catalog as specific_catalog, information_schema.PARAMETERS.specific_schema as specific_schema, information_schema.PARAMETERS.parameter_mode as parameter_mode, information_schema.PARAMETERS.parameter_name as parameter_name, information_schema.PARAMETERS.data_type as data_type, information_schema.routines.routine_name as specific_name from information_schema.PARAMETERS LEFT OUTER JOIN information_schema.routines ON information_schema.PARAMETERS.specific_name = information_schema.routines.specific_name Where information_schema.PARAMETERS.specific_catalog = @catalog";
						var parameters = new ParameterCollection();
						// @catalog is bound to the field a rather than to the catalog argument;
						// the argument itself only goes to j.
						parameters.Add(new Use("catalog", a));
						// The schema and procedure filters are appended only when StringUtil2.Ak
						// is false for them. They are bound as parameters and compared with LIKE,
						// so wildcard characters in the values still take effect.
						if ((!(StringUtil2.Ak(schema)))) {
								sql += " AND information_schema.PARAMETERS.specific_schema LIKE @schema ";
								parameters.Add(new Use("schema", schema));
						}
						if ((!(StringUtil2.Ak(procedure)))) {
								sql += " AND information_schema.routines.routine_name LIKE @procedure ";
								parameters.Add(new Use("procedure", procedure));
						}
						ResultRow rs = y(sql, parameters);
						ProcedureParameterInfo[] output_row;
						output_row = j(rs, catalog, schema, procedure);
						return output_row;
				}

				/// <summary>
				/// Always returns an empty array and sends no query, whatever the arguments.
				/// </summary>
				public override ProcedureInfo[] GetNestedProcedures(string catalog, string schema, string name) {
						ProcedureInfo[] output_row = new ProcedureInfo[0];
						return output_row;
				}
				/// <summary>
				/// Always returns an empty array and sends no query, whatever the arguments.
				/// </summary>
				public override ProcedureParameterInfo[] GetNestedProcedureParameters(string catalog, string schema, string procedure) {
						ProcedureParameterInfo[] output_row = new ProcedureParameterInfo[0];
						return output_row;
				}

				public override ColumnInfo[] GetColumns(string catalog, string schema, string name, string column) {
						this.xI();
						this.e(StringUtil2.oY("Invoking getColumns({0}, {1}, {2})", catalog, schema, name), DatabaseMetaDataBase.awy);
						// The key column list is fetched first so that V can combine it with the
						// column rows. GetTablePrimaryKeys returns an empty list without querying
						// when name is empty.
						ElementList<string> types = this.GetTablePrimaryKeys(catalog, schema, name);
						// The restriction array carries catalog, schema and name in that order.
						// The column argument is not among them, so every column of the matching
						// tables is returned.
						ResultRow row = new ResultRow(ayk.GetSchema("Columns", new string[3] { catalog, schema, name }));
						ColumnInfo[] output_row = this.V(row, types, catalog, schema, name);
						return output_row;
				}

				public override PrimaryKeyInfo[] GetPrimaryKeys(string catalog, string schema, string name) {
						this.xI();
						this.e(StringUtil2.oY("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, name), DatabaseMetaDataBase.s);
						// condition collects the optional schema and table filters. Each filter is
						// preceded by " WHERE " or " AND ", chosen by condition.k(), and its value
						// is passed through Tn and placed between single quotes.
						var condition = new SqlBuilder();
						if ((!(StringUtil2.Ak(schema)))) {
								if ((condition.k() > 0)) {
										condition.Av(" AND ");
								} else {
										condition.Av(" WHERE ");
								}
								condition.Av("n.nspname='").Av(Tn(schema)).Av("'");
						}
						if ((!(StringUtil2.Ak(name)))) {
								if ((condition.k() > 0)) {
										condition.Av(" AND ");
								} else {
										condition.Av(" WHERE ");
								}
								condition.Av("ct.relname='").Av(Tn(name)).Av("'");
						}
						var sql = new SqlBuilder();
						sql.Av("SELECT ");
						sql.Av("       result.TABLE_CAT, ");
						sql.Av("       result.TABLE_SCHEM, ");
						sql.Av("       result.TABLE_NAME, ");
						sql.Av("       result.COLUMN_NAME, ");
						sql.Av("       result.KEY_SEQ, ");
						sql.Av("       result.PK_NAME ");
						sql.Av("FROM ");
						sql.Av(" (");
						// TABLE_CAT is the field a written as a quoted literal, so every row
						// reports the database name as its catalog.
						sql.Av("SELECT '").Av(a).Av("' AS TABLE_CAT, n.nspname AS TABLE_SCHEM, ");
						sql.Av("  ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME, ");
						// _pg_expandarray turns each element of indkey into a row (x, n), where x
						// is the attribute number and n its 1-based position. For an index key "3
						// 1", attribute 1 comes back with n = 2, and that n becomes KEY_SEQ.
						sql.Av("  (information_schema._pg_expandarray(i.indkey)).n AS KEY_SEQ, ci.relname AS PK_NAME, ");
						sql.Av("  information_schema._pg_expandarray(i.indkey) AS KEYS, a.attnum AS A_ATTNUM ");
						sql.Av("FROM pg_catalog.pg_class ct ");
						sql.Av("  JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid) ");
						sql.Av("  JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid) ");
						sql.Av("  JOIN pg_catalog.pg_index i ON ( a.attrelid = i.indrelid) ");
						sql.Av("  JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) ");
						sql.Av(condition);
						// The primary-key test is joined to whatever condition produced, using AND
						// or WHERE according to the same k() check, so the inner query has exactly
						// one WHERE.
						if ((condition.k() > 0)) {
								sql.Av(" AND i.indisprimary ");
						} else {
								sql.Av(" WHERE i.indisprimary ");
						}
						sql.Av(" ) result ");
						sql.Av(" where ");
						// The inner join pairs every column of the table with every expanded key
						// element. This outer filter keeps only the pairs where the column's
						// attnum equals the key element, giving one row per key column.
						sql.Av(" result.A_ATTNUM = (result.KEYS).x ");
						sql.Av(" ORDER BY result.table_name, result.pk_name, result.key_seq");
						ResultRow rs = y(sql.ToString(), new ParameterCollection());
						PrimaryKeyInfo[] output_row = l(rs, catalog, schema);
						return output_row;
				}

				public override ForeignKeyInfo[] GetForeignKeys(string p_catalog, string schema, string name, int direction) {
						this.xI();
						this.e(StringUtil2.oY("Invoking getForeignKeys({0}, {1}, {2}, {3})", p_catalog, schema, name, (direction + "")), DatabaseMetaDataBase.s);
						var sql = new SqlBuilder();
						// 32 is the number of key positions probed when pg_settings returns
						// nothing usable. Otherwise max.a("setting") replaces it when max.u() is
						// true.
						int keys_number = 32;
						ResultRow max = y("SELECT setting FROM pg_catalog.pg_settings WHERE name='max_index_keys'", new ParameterCollection());
						if ((max.u())) {
								keys_number = max.a("setting");
						}
						// generate_series(1, keys_number) yields the positions pos.n used to index
						// conkey and confkey, so a key over three columns produces three rows with
						// KEY_SEQ 1 to 3. The update and delete CASEs map the pg_constraint action
						// letters to integers, with 'r' and 'p' both giving 1 and any other letter
						// giving NULL. DEFERRABILITY is 5 for deferrable and initially deferred, 6
						// for deferrable only, and 7 otherwise.
						sql.Av("SELECT NULL::text AS PKTABLE_CAT, pkn.nspname AS PKTABLE_SCHEM, pkc.relname AS PKTABLE_NAME, pka.attname AS PKCOLUMN_NAME, NULL::text AS FKTABLE_CAT, fkn.nspname AS FKTABLE_SCHEM, fkc.relname AS FKTABLE_NAME, fka.attname AS FKCOLUMN_NAME, pos.n AS KEY_SEQ, CASE con.confupdtype  WHEN 'c' THEN 0 WHEN 'n' THEN 2 WHEN 'd' THEN 4 WHEN 'r' THEN 1 WHEN 'p' THEN 1 WHEN 'a' THEN 3 ELSE NULL END AS UPDATE_RULE, CASE con.confdeltype  WHEN 'c' THEN 0 WHEN 'n' THEN 2 WHEN 'd' THEN 4 WHEN 'r' THEN 1 WHEN 'p' THEN 1 WHEN 'a' THEN 3 ELSE NULL END AS DELETE_RULE, con.conname AS FK_NAME, pkic.relname AS PK_NAME, CASE  WHEN con.condeferrable AND con.condeferred THEN 5 WHEN con.condeferrable THEN 6 ELSE 7 END AS DEFERRABILITY  FROM  pg_catalog.pg_namespace pkn, pg_catalog.pg_class pkc, pg_catalog.pg_attribute pka,  pg_catalog.pg_namespace fkn, pg_catalog.pg_class fkc, pg_catalog.pg_attribute fka,  pg_catalog.pg_constraint con,  pg_catalog.generate_series(1, ").Av((object)(keys_number)).Av(") pos(n),  pg_catalog.pg_class pkic");
						// When xs().O is below 9, pg_depend is added to the FROM list; the join
						// condition added further down uses it to link the constraint to its
						// index.
						if ((this.xs().O < 9)) {
								sql.Av(", pg_catalog.pg_depend dep ");
						}
						sql.Av(" WHERE pkn.oid = pkc.relnamespace AND pkc.oid = pka.attrelid AND pka.attnum = con.confkey[pos.n] AND con.confrelid = pkc.oid  AND fkn.oid = fkc.relnamespace AND fkc.oid = fka.attrelid AND fka.attnum = con.conkey[pos.n] AND con.conrelid = fkc.oid  AND con.contype = 'f' ");
						// Below 11 only relkind 'i' is accepted for the key's index; from 11 on,
						// relkind 'I' is accepted as well.
						if ((this.xs().O < 11)) {
								sql.Av("AND pkic.relkind = 'i' ");
						} else {
								sql.Av("AND (pkic.relkind = 'i' OR pkic.relkind = 'I')");
						}
						// The index behind the constraint is found through the pg_depend row in
						// the older branch and through con.conindid in the newer one. Each join
						// must match the FROM list chosen earlier.
						if ((this.xs().O < 9)) {
								sql.Av(" AND con.oid = dep.objid AND pkic.oid = dep.refobjid AND dep.classid = 'pg_constraint'::regclass::oid AND dep.refclassid = 'pg_class'::regclass::oid ");
						} else {
								sql.Av(" AND pkic.oid = con.conindid ");
						}
						// Direction 2 filters on the referenced (primary key) table and orders by
						// the referencing table. For example, name "orders" returns the foreign
						// keys in other tables that point at orders. Any other direction filters
						// on the referencing table and orders by the referenced one.
						if ((direction == 2)) {
								if ((!(StringUtil2.Ak(schema)))) {
										sql.Av(" AND pkn.nspname = '").Av(Tn(schema)).Av("'");
								}
								if ((!(StringUtil2.Ak(name)))) {
										sql.Av(" AND pkc.relname = '").Av(Tn(name)).Av("'");
								}
								sql.Av(" ORDER BY fkn.nspname,fkc.relname,con.conname,pos.n");
						} else {
								if ((!(StringUtil2.Ak(schema)))) {
										sql.Av(" AND fkn.nspname = '").Av(Tn(schema)).Av("'");
								}
								if ((!(StringUtil2.Ak(name)))) {
										sql.Av(" AND fkc.relname = '").Av(Tn(name)).Av("'");
								}
								sql.Av(" ORDER BY pkn.nspname,pkc.relname, con.conname,pos.n");
						}
						ResultRow rs = y(sql.ToString(), new ParameterCollection());
						ForeignKeyInfo[] output_row = this.B(rs, p_catalog, schema);
						return output_row;
				}

				protected internal override TableInfo[] GetTables(string catalog, string schema, string name, bool isTable) {
						// The fourth restriction selects base tables or views, so a single call
						// never returns both kinds.
						ResultRow rs = new ResultRow(ayk.GetSchema("Tables", new string[4] { catalog, schema, name, ((isTable) ? "BASE TABLE" : "VIEW") }));
						TableInfo[] tables = this.N(rs, catalog, schema, isTable);
						return tables;
				}

				internal override ElementList<string> GetTablePrimaryKeys(string catalog, string schema, string name) {
						// The log call comes before the empty-name check, so it is written even
						// when no query follows. xI is only reached when a name is present.
						this.e(StringUtil2.oY("Invoking getPrimaryKeys({0}, {1}, {2})", catalog, schema, name), DatabaseMetaDataBase.s);
						var types = new ElementList<string>();
						// An empty name returns an empty list without touching the database.
						if ((StringUtil2.Ak(name))) {
								return types;
						}
						this.xI();
						// "(n.nspname=@schema or @schema is null)" makes a null schema match every
						// namespace, while the table name must match exactly, because it is
						// compared with = rather than LIKE.
						var sql = "SELECT n.nspname AS TABLE_SCHEM,   ct.relname AS TABLE_NAME, a.attname AS COLUMN_NAME,   (i.keys).n AS KEY_SEQ, ci.relname AS PK_NAME FROM pg_catalog.pg_class ct   JOIN pg_catalog.pg_attribute a ON (ct.oid = a.attrelid)   JOIN pg_catalog.pg_namespace n ON (ct.relnamespace = n.oid)   JOIN (SELECT i.indexrelid, i.indrelid, i.indisprimary,              information_schema._pg_expandarray(i.indkey) AS keys         FROM pg_catalog.pg_index i) i     ON (a.attnum = (i.keys).x AND a.attrelid = i.indrelid)   JOIN pg_catalog.pg_class ci ON (ci.oid = i.indexrelid) WHERE true " + " AND (n.nspname=@schema or @schema is null) " + " AND ct.relname = @table " + " AND i.indisprimary " + " ORDER BY table_name, pk_name, key_seq";
						ResultRow rs = null;
						var columns = new ParameterCollection();
						columns.Add(new Use("schema", schema));
						columns.Add(new Use("table", name));
						try {
								rs = y(sql, columns);
						} catch (Exception e) {
								throw new ProviderException("GetPrimaryKeysMetaData", ExceptionHelper.u(e));
						} finally {
								if ((!(rs == null))) {
										rs.y();
								}
						}
						// k turns the rows into the list of key column names that GetColumns
						// passes on to V.
						ElementList<string> output_row = k(rs, catalog, schema, name);
						return output_row;
				}

				/// <summary>
				/// The result of StringUtil2.gM on the type name and "timestamp". ReadColumnSchema
				/// calls it only for type code 6, to decide whether to add the IsLocalDateTime
				/// property.
				/// </summary>
				protected internal override bool IsTimestampType(string types) {
						bool result = StringUtil2.gM(types, "timestamp");
						return result;
				}

				public override void ExecuteTableSync(FilterBuilder source, FilterBuilder target, CacheOptions rule) {
						// Each part of the target name is passed through C and then reassembled
						// with FilterBuilder.V(...).G(). The merge and update-insert builders
						// therefore see the processed name, while source is used as given.
						var defInsertTableText = C(target.m());
						var defTableName = FilterBuilder.V(C(target.N()), C(target.Q()), defInsertTableText).G();
						string query;
						// bbn, set in InitializeConnection from a(), picks a single merge
						// statement. Otherwise the UPDATE and INSERT pair is built, and the chosen
						// text is sent as one command.
						if ((bbn)) {
								query = BuildMergeStatement(source, defTableName, rule);
						} else {
								query = BuildUpdateThenInsertStatement(source, defTableName, rule);
						}
						this.e(new CommandRequest(new ResultMetadata(query, (CommandContext)null, ColumnKind.W), 1), (ParameterCollection)null, 0);
				}
				/// <summary>
				/// Builds the target name the same way as ExecuteTableSync, optionally drops that
				/// table, then recreates it from the source's definition. The processed target name
				/// is returned, not source.
				/// </summary>
				public override FilterBuilder CreateTableLike(FilterBuilder source, FilterBuilder target, bool drop, CacheOptions rule) {
						var defInsertTableText = C(target.m());
						var defTableName = FilterBuilder.V(C(target.N()), C(target.Q()), defInsertTableText).G();
						var quoteTableName = xE(defTableName);
						var quoteSourceTable = xE(source);
						string sql;
						if ((drop)) {
								// IF EXISTS means a missing target raises no error. The drop runs
								// as its own command before the CREATE.
								var sql1 = "DROP TABLE IF EXISTS {0};\n";
								sql = StringUtil2.oY(sql1, quoteTableName);
								this.e(new CommandRequest(new ResultMetadata(sql, (CommandContext)null, ColumnKind.W), 1), (ParameterCollection)null, 0);
						}
						// LIKE ... INCLUDING ALL copies the source's columns together with its
						// defaults, constraints and indexes, but no rows.
						var sql2 = "CREATE TABLE {0} ( LIKE {1} INCLUDING ALL);";
						sql = StringUtil2.oY(sql2, quoteTableName, quoteSourceTable);
						this.e(new CommandRequest(new ResultMetadata(sql, (CommandContext)null, ColumnKind.W), 1), (ParameterCollection)null, 0);
						FilterBuilder result = defTableName;
						return result;
				}

				#endregion
				
				#region Option Methods
				
				public override string GetProductName() {
						string name = "OfficialPostgreSQL";
						return name;
				}

				/// <summary>
				/// Always returns IdentifierQuoter.X(""), whatever the table, column and properties
				/// passed.
				/// </summary>
				protected internal override IdentifierQuoter GetTableAlias(string table, string column, ConnectionProperties2<string, string> connection_properties) {
						IdentifierQuoter output_row = IdentifierQuoter.X("");
						return output_row;
				}
				#endregion
				
				#region Connection Methods
				protected internal override void InitializeConnection(bool rebuild) {
						// The base initialisation runs first. The database name and bbn are only
						// refreshed when axx is true.
						base.InitializeConnection(rebuild);
						if ((axx)) {
								a = ayk.Database;
								// An empty database name is rejected through Td here, because a is
								// later used as the catalog name in queries and results.
								if ((StringUtil2.Ak(a))) {
										throw Td("The database name is empty.");
								}
								bbn = a();
						}
				}
				#endregion
				
				#region Virtual Methods
				protected internal override TypeConverterFactory CreateTypeConverter() {
						// Every call builds a new factory for this instance, with both flags true.
						var result = new TypeConverterFactory(this, true, true);
						return result;
				}
				protected internal override string GetDefaultCatalog(ResultRow rs) {
						// rs is not read. The catalog default is always the database name held in
						// a.
						string result = (a);
						return result;
				}

				protected internal override string GetDefaultSchema(ResultRow rs) {
						// rs is not read. The schema default is also the database name in a, not a
						// PostgreSQL namespace read from the server.
						string result = (a);
						return result;
				}

				public override void SetCommandTimeout(DbCommand stmt, int timeout) {
						// The value is written straight to DbCommand.CommandTimeout, which ADO.NET
						// measures in seconds.
						stmt.CommandTimeout = timeout;
				}

				/// <summary>
				/// Host and port are required and produce a ProviderException when null or empty.
				/// Database, userid and password are appended only when non-empty. For example,
				/// host "db1", port "5432" and userid "app" give
				/// "Host=db1;Port=5432;UserName=app;". Keys always appear in this fixed order.
				/// </summary>
				protected internal override string BuildConnectionString(ConnectionProperties2<string, string> prop) {
						var buf = new SqlBuilder();
						string host = prop.t("host");
						if (host == null || host.Length <= 0) {
								throw new ProviderException("PostgreSQL", "You must provide a server to connect.");
						}
						buf.Av("Host=").Av(host).Av(";");
						string port = prop.t("port");
						if (port == null || port.Length <= 0) {
								throw new ProviderException("PostgreSQL", "To connect please provide a value for port.");
						}
						buf.Av("Port=").Av(port).Av(";");
						string db = prop.t("database");
						if (db != null && db.Length > 0) {
								buf.Av("Database=").Av(db).Av(";");
						}
						string user = prop.t("userid");
						if (user != null && user.Length > 0) {
								buf.Av("UserName=").Av((user + ";"));
						}
						string pass = prop.t("password");
						if (pass != null && pass.Length > 0) {
								buf.Av("Password=").Av(pass).Av(";");
						}
						string result = buf.ToString();
						return result;
				}

				protected internal override ProcedureParameterInfo CreateProcedureParameterInfo(ResultRow rs, string p_catalog, string t_schema, string t_procedure) {
						// When one of ROUTINE_NAME and SPECIFIC_NAME is empty, each takes the
						// other's value, so both are filled whenever at least one is present.
						string routine_schema = rs.o("ROUTINE_NAME");
						string specific_name = rs.o("SPECIFIC_NAME");
						if ((StringUtil2.Ak(routine_schema))) {
								routine_schema = specific_name;
						}
						if ((StringUtil2.Ak(specific_name))) {
								specific_name = routine_schema;
						}
						string schema = (rs.G("specific_schema", t_schema));
						string name = rs.o("parameter_name");
						int columnType = this.MapNativeTypeCode(rs.o("data_type"));
						// The nested rs.y calls use each inner result as the outer call's second
						// argument: datetime_precision is tried first, then numeric_precision,
						// then character_maximum_length, and 2000 is used when none supplies a
						// value.
						int precision = rs.y("datetime_precision", rs.y("numeric_precision", rs.y("character_maximum_length", 2000)));
						// Type code 3 is the code CoerceValue treats as boolean, and its precision
						// is fixed at 1.
						if ((columnType == 3)) {
								precision = 1;
						}
						int direction = w(rs.o("parameter_mode"));
						// The parameter's full name is built as
						// "[catalog].[schema].[routine].[@name]", for example
						// "[db].[public].[f].[@x]".
						ProcedureParameterInfo result = new ProcedureParameterInfo(rs.a("ordinal_position"), StringUtil2.oY("[{0}].[{1}].[{2}].[@{3}]", p_catalog, schema, routine_schema, name), p_catalog, schema, routine_schema, specific_name, name, direction, columnType, precision, TypeHelper.G(columnType, precision), rs.a("numeric_scale"), false, false, DatabaseMetaDataBase.TG(columnType), null, null);
						return result;
				}

				protected internal override ElementList<ColumnDefinition> ReadColumnSchema(IDataReader result, CommandContext metadataCache) {
						var output_row = new ElementList<ColumnDefinition>();
						var columns = result.GetSchemaTable();
						// A reader without a schema table yields an empty list rather than an
						// error.
						if ((columns == null)) {
								return output_row;
						}
						// One ColumnDefinition is built per result field, reading schema row i.
						// The output order and count therefore follow the reader's fields.
						int field_count = result.FieldCount;
						bool has_type_name = columns.Columns.Contains("DataTypeName");
						for (int i = 0; (i < field_count); i++) {
								var row = columns.Rows[i];
								string catalog = null;
								// Reading a column that a DataRow's table does not have throws, so
								// BaseCatalogName is read inside a try block and stays null when
								// it is missing.
								try {
										catalog = (row["BaseCatalogName"] as string);
								} catch (Exception) {
								}

								string schema = (row["BaseSchemaName"] as string);
								string table = null;
								string base_table = null;
								// Table names from metadataCache are used only when its WL().i()
								// equals the field count. This keeps index i aligned with the
								// cached entry.
								if (((!(metadataCache == null)) && (!(metadataCache.WL() == null)) && (metadataCache.WL().i() == field_count))) {
										var qualified_name = DatabaseMetaDataBase.eq(metadataCache, i);
										if ((!(qualified_name == null))) {
												table = qualified_name.m();
												base_table = qualified_name.D();
										}
								}
								// Without a cached name, BaseTableName is tried and then
								// TableName, and base_table simply copies the result.
								if ((table == null)) {
										try {
												table = (row["BaseTableName"] as string);

										} catch {
												try {
														table = (row["TableName"] as string);

												} catch {
												}
										}
										base_table = table;
								}
								string column = (row["ColumnName"] as string);
								bool primary_key = false;
								if ((columns.Columns.IndexOf("IsKey") > -1)) {
										primary_key = (DatabaseMetaDataBase.el(row["IsKey"], false));
								}
								// 16 is the fallback code when neither DataType nor DataTypeName
								// gives a type.
								int column_type = 16;
								if ((System.DBNull.Value.Equals(row["DataType"]))) {
										if (((has_type_name) && (!(System.DBNull.Value.Equals(row["DataTypeName"]))))) {
												column_type = this.MapNativeTypeCode((string)(row["DataTypeName"]));
										} else {
												column_type = 16;
										}
								} else {
										Type clzz = (Type)(row["DataType"]);
										column_type = this.xd(clzz);
										// A CLR type mapped to code 6 is refined by the provider's
										// type name when one is present. For example, DataTypeName
										// "int8" turns it into 12 through MapNativeTypeCode.
										if (((column_type == 6) && (has_type_name) && (!(System.DBNull.Value.Equals(row["DataTypeName"]))))) {
												column_type = this.MapNativeTypeCode((string)(row["DataTypeName"]));
										}
								}
								string type = ExtensionColumnFactory.KI(column_type);
								// Code 9 is always labelled "UUID", overriding the name that
								// ExtensionColumnFactory.KI gives.
								if ((column_type == 9)) {
										type = "UUID";
								}
								// properties holds alternating keys and values: SystemDataType and
								// the type name, optionally IsLocalDateTime and "true", then
								// RealDbExtendDataType and the Jf result.
								var properties = new ElementList<string>();
								properties.Add("SystemDataType");
								properties.Add(type);
								if (((column_type == 6) && (IsTimestampType(type)))) {
										properties.Add("IsLocalDateTime");
										properties.Add("true");
								}
								properties.Add("RealDbExtendDataType");
								properties.Add((this.Jf(type, column_type) + ""));
								// Each optional schema column is read only when IndexOf finds it.
								// Otherwise the ordinal falls back to i, the sizes to 0,
								// IsNullable to the opposite of primary_key, and IsReadOnly and
								// IsAutoIncrement to false.
								output_row.Add(new ColumnDefinition((((columns.Columns.IndexOf("Ordinal") > -1)) ? (DatabaseMetaDataBase.t(row["Ordinal"], i)) : (i)), catalog, schema, table, base_table, column, column, column_type, 0, (((columns.Columns.IndexOf("ColumnSize") > -1)) ? (DatabaseMetaDataBase.t(row["ColumnSize"], 0)) : (0)), (((columns.Columns.IndexOf("NumericPrecision") > -1)) ? (DatabaseMetaDataBase.t(row["NumericPrecision"], 0)) : (0)), (((columns.Columns.IndexOf("NumericScale") > -1)) ? (DatabaseMetaDataBase.t(row["NumericScale"], 0)) : (0)), false, false, false, (((columns.Columns.IndexOf("IsNullable") > -1)) ? (DatabaseMetaDataBase.el(row["IsNullable"], (!(primary_key)))) : ((!(primary_key)))), (((columns.Columns.IndexOf("IsReadOnly") > -1)) ? (DatabaseMetaDataBase.el(row["IsReadOnly"], false)) : false), primary_key, (((columns.Columns.IndexOf("IsAutoIncrement") > -1)) ? (DatabaseMetaDataBase.el(row["IsAutoIncrement"], false)) : false), null, null, properties));
						}
						return output_row;
				}

				protected internal override ColumnInfo BuildColumnInfo(ResultRow rs, ElementList<string> table_types, string cat, string sch, string tab) {
						ColumnInfo column__0 = base.BuildColumnInfo(rs, table_types, cat, sch, tab);
						// The value from e() is lowered by one when positive, so 3 becomes 2 and 0
						// stays 0. A new ColumnInfo is then built from it and the base result.
						int column_back_number = column__0.e();
						if ((column_back_number > 0)) {
								column_back_number--;
						}
						var column = new ColumnInfo(column_back_number, column__0);
						bool is_numeric;
						// A default beginning with "nextval(" counts both as numeric and as
						// auto-increment. A serial column with default
						// nextval('t_id_seq'::regclass) therefore gets code 7 and the
						// auto-increment flag.
						is_numeric = (StringUtil2.gM(rs.o("data_type"), "numeric") || StringUtil2.gM(rs.o("data_type"), "money") || StringUtil2.t(rs.o("column_default"), "nextval(", true));
						bool columnType;
						columnType = StringUtil2.gM(rs.o("data_type"), "uuid");
						bool columnType_2;
						columnType_2 = StringUtil2.gM(rs.o("data_type"), "bool");
						bool is_auto_increment;
						is_auto_increment = StringUtil2.t(rs.o("column_default"), "nextval(", true);
						string dataType;
						dataType = column.UU();

						if ((((is_numeric == true)) || (((columnType == true)) || (((columnType_2 == true)) || (((is_auto_increment == true))))))) {
								int columnType_3;
								// The checks have a fixed precedence: numeric, money or a sequence
								// default gives 7, otherwise uuid gives 9, and otherwise bool
								// gives 3.
								if (((is_numeric == true) || (is_auto_increment == true))) {
										columnType_3 = 7;
								} else {
										if ((columnType == true)) {
												columnType_3 = 9;
										} else {
												if ((columnType_2 == true)) {
														columnType_3 = 3;
												} else {
														return column;
												}
										}
								}

								// The rebuilt property list holds only SystemDataType and the
								// column's data type name, in place of whatever properties the
								// earlier ColumnInfo carried.
								var conn = new ElementList<string>();
								conn.Add("SystemDataType");
								conn.Add(dataType);
								if (((columnType_3 == 6) && (IsTimestampType(dataType)))) {
										conn.Add("IsLocalDateTime");
										conn.Add("true");
								}
								// All other values are copied from column through its getters.
								// Only the type code, the auto-increment flag and the property
								// list change.
								var result = new ColumnInfo(column.e(), column.N(), column.k(), column.m(), column.l(), columnType_3, 0, column.t(), column.w(), column.Ue(), column.UN(), column.Uq(), column.UJ(), column.UO(), column.Uc(), column.Uv(), is_auto_increment, column.Ug(), column.Um(), conn);

								return result;

						}
						return column;
				}

				protected internal override ForeignKeyInfo CreateForeignKeyInfo(ResultRow row, string pk_catalog, string fk_catalog) {
						// Both catalog positions are filled from a, so the NULL catalog columns of
						// the query and the pk_catalog and fk_catalog arguments never reach the
						// result.
						var result = new ForeignKeyInfo(row.w("KEY_SEQ"), a, row.o("PKTABLE_SCHEM"), row.o("PKTABLE_NAME"), row.o("PKCOLUMN_NAME"), a, row.o("FKTABLE_SCHEM"), row.o("FKTABLE_NAME"), row.o("FKCOLUMN_NAME"), row.o("PK_NAME"), row.o("FK_NAME"), row.a("DEFERRABILITY"), null);
						return result;
				}

				protected internal override string BuildMaxValueQuery(string alias, string schema, string name, string catalog) {
						// The column inside MAX is wrapped in double quotes, while the output
						// alias is not. With alias id the text becomes SELECT MAX("id") AS id FROM
						// followed by the quoted table name.
						var sql = "SELECT MAX(\"{0}\") AS {1} FROM {2}";
						string output_row = StringUtil2.oY(sql, alias, alias, xE(FilterBuilder.V(schema, name, catalog).G()));
						return output_row;
				}

				protected internal override IQueryExecutor CreateMetaDataFactory() {
						// The cast throws InvalidCastException if the base factory is not a
						// SchemaFactory. a(false) is applied before the factory is returned.
						var sql_statement = ((SchemaFactory)(object)base.CreateMetaDataFactory());
						sql_statement.a(false);
						IQueryExecutor result = sql_statement;
						return result;
				}

				public override object CoerceValue(object val, int column_type, int type) {
						object result;
						// For boolean code 3, a non-bool value becomes val.Equals(1), which is
						// true only for a boxed Int32 equal to 1. A boxed long 1 or the string "1"
						// gives false.
						if ((((column_type == 3)) && (!(val is bool)))) {
								result = val.Equals(1);
						} else {
								result = base.CoerceValue(val, column_type, type);
						}
						return result;
				}

				protected internal override object ReadFieldValue(IDataReader result, int index, int type) {
						object value;
						// Type code 6 values are read through X together with axi. All other codes
						// use the base reader.
						if ((type == 6)) {
								value=X(result, index, axi);
						} else {
								value=base.ReadFieldValue(result, index, type);
						}
						return value;
				}

				protected internal override int MapNativeTypeCode(string type) {
						int result;
						
						// The names are tested with StringUtil2.gV in this order and the first
						// match wins. Each returned code equals the h of the matching entry in
						// BuildTypeDefinitions, for example int4 gives 11 as integer does.
						if (StringUtil2.gV(type, "int2")) {
								result = 10;
						} else if (StringUtil2.gV(type, "int4")) {
								result = 11;
						} else if (StringUtil2.gV(type, "int8")) {
								result = 12;
						} else if (StringUtil2.gV(type, "float4")) {
								result = 15;
						} else if (StringUtil2.gV(type, "float8")) {
								result = 8;
						} else if (StringUtil2.gV(type, "bytea")) {
								result = 1;
						} else {
							result = base.MapNativeTypeCode(type);
						}
						return result;
				}
				
				protected internal override ColumnTypeMappings BuildTypeDefinitions() {
						var types = new ColumnTypeMappings();
						// varchar and char both have q 10485760, while the text and bytea entries
						// use int.MaxValue.
						var varchar_type = new ColumnTypeMapping();
						varchar_type.T = "varchar";
						varchar_type.h = 16;
						varchar_type.q = 10485760;
						varchar_type.f = "varchar({0})";
						varchar_type.k = "length";
						varchar_type.b = "VARCHAR";
						varchar_type.J = false;
						varchar_type.v = true;
						varchar_type.Y = null;
						varchar_type.j = null;
						types.Add(varchar_type);
						// text shares h 16 with varchar and is added after it, so the list holds
						// two entries for code 16 in that order.
						var text_type = new ColumnTypeMapping();
						text_type.T = "text";
						text_type.h = 16;
						text_type.q = int.MaxValue;
						text_type.f = "text";
						text_type.k = null;
						text_type.b = "VARCHAR";
						text_type.J = true;
						text_type.v = true;
						text_type.Y = null;
						text_type.j = null;
						types.Add(text_type);
						var char_type = new ColumnTypeMapping();
						char_type.T = "char";
						char_type.h = 23;
						char_type.q = 10485760;
						char_type.f = "char({0})";
						char_type.k = "length";
						char_type.b = "CHAR";
						char_type.J = false;
						char_type.v = true;
						char_type.Y = null;
						char_type.j = null;
						types.Add(char_type);
						// This second text entry shares h 23 with char and is the only entry that
						// also sets D, to 16.
						var char_text_type = new ColumnTypeMapping();
						char_text_type.T = "text";
						char_text_type.D = 16;
						char_text_type.h = 23;
						char_text_type.q = int.MaxValue;
						char_text_type.f = "text";
						char_text_type.k = null;
						char_text_type.b = "CHAR";
						char_text_type.J = true;
						char_text_type.v = true;
						char_text_type.Y = null;
						char_text_type.j = null;
						types.Add(char_text_type);
						var boolean_type = new ColumnTypeMapping();
						boolean_type.T = "boolean";
						boolean_type.h = 3;
						boolean_type.q = 5;
						boolean_type.f = "boolean";
						boolean_type.k = null;
						boolean_type.b = "BIT";
						boolean_type.J = true;
						boolean_type.v = true;
						boolean_type.Y = null;
						boolean_type.j = null;
						types.Add(boolean_type);
						// bytea is listed twice under code 1, differing only in b: BINARY here and
						// VARBINARY next.
						var binary_type = new ColumnTypeMapping();
						binary_type.T = "bytea";
						binary_type.h = 1;
						binary_type.q = int.MaxValue;
						binary_type.f = "bytea";
						binary_type.k = null;
						binary_type.b = "BINARY";
						binary_type.J = true;
						binary_type.v = true;
						binary_type.Y = null;
						binary_type.j = null;
						types.Add(binary_type);
						var varbinary_type = new ColumnTypeMapping();
						varbinary_type.T = "bytea";
						varbinary_type.h = 1;
						varbinary_type.q = int.MaxValue;
						varbinary_type.f = "bytea";
						varbinary_type.k = null;
						varbinary_type.b = "VARBINARY";
						varbinary_type.J = true;
						varbinary_type.v = true;
						varbinary_type.Y = null;
						varbinary_type.j = null;
						types.Add(varbinary_type);
						var bigint_type = new ColumnTypeMapping();
						bigint_type.T = "bigint";
						bigint_type.h = 12;
						bigint_type.q = 19;
						bigint_type.f = "bigint";
						bigint_type.k = null;
						bigint_type.b = "BIGINT";
						bigint_type.J = true;
						bigint_type.v = true;
						bigint_type.Y = null;
						bigint_type.j = null;
						types.Add(bigint_type);
						var integer_type = new ColumnTypeMapping();
						integer_type.T = "integer";
						integer_type.h = 11;
						integer_type.q = 10;
						integer_type.f = "integer";
						integer_type.k = null;
						integer_type.b = "INTEGER";
						integer_type.J = true;
						integer_type.v = true;
						integer_type.Y = null;
						integer_type.j = null;
						types.Add(integer_type);
						var smallint_type = new ColumnTypeMapping();
						smallint_type.T = "smallint";
						smallint_type.h = 10;
						smallint_type.q = 5;
						smallint_type.f = "smallint";
						smallint_type.k = null;
						smallint_type.b = "SMALLINT";
						smallint_type.J = true;
						smallint_type.v = true;
						smallint_type.Y = null;
						smallint_type.j = null;
						types.Add(smallint_type);
						// Both float entries use T "float". This one has q 24 and the template
						// "float({0})" filled from precision, while the double entry below uses
						// code 8, q 53 and no template argument.
						var float_type = new ColumnTypeMapping();
						float_type.T = "float";
						float_type.h = 15;
						float_type.q = 24;
						float_type.f = "float({0})";
						float_type.k = "precision";
						float_type.b = "FLOAT";
						float_type.J = true;
						float_type.v = true;
						float_type.Y = null;
						float_type.j = null;
						types.Add(float_type);
						var double_type = new ColumnTypeMapping();
						double_type.T = "float";
						double_type.h = 8;
						double_type.q = 53;
						double_type.f = "float";
						double_type.k = null;
						double_type.b = "DOUBLE";
						double_type.J = true;
						double_type.v = true;
						double_type.Y = null;
						double_type.j = null;
						types.Add(double_type);
						// decimal is the only entry with v false and with Y and j set, to "38" and
						// "0". Its template "decimal({0}, {1})" is filled from precision and
						// scale.
						var decimal_type = new ColumnTypeMapping();
						decimal_type.T = "decimal";
						decimal_type.h = 7;
						decimal_type.q = 38;
						decimal_type.f = "decimal({0}, {1})";
						decimal_type.k = "precision, scale";
						decimal_type.b = "DECIMAL";
						decimal_type.J = true;
						decimal_type.v = false;
						decimal_type.Y = "38";
						decimal_type.j = "0";
						types.Add(decimal_type);
						var date_type = new ColumnTypeMapping();
						date_type.T = "date";
						date_type.h = 5;
						date_type.q = 3;
						date_type.f = "date";
						date_type.k = null;
						date_type.b = "DATE";
						date_type.J = true;
						date_type.v = true;
						date_type.Y = null;
						date_type.j = null;
						types.Add(date_type);
						var time_type = new ColumnTypeMapping();
						time_type.T = "time";
						time_type.h = 17;
						time_type.q = 5;
						time_type.f = "time";
						time_type.k = null;
						time_type.b = "TIME";
						time_type.J = true;
						time_type.v = true;
						time_type.Y = null;
						time_type.j = null;
						types.Add(time_type);
						// Code 6 is the code that ReadFieldValue and the IsLocalDateTime property
						// handle specially.
						var timestamp_type = new ColumnTypeMapping();
						timestamp_type.T = "timestamp";
						timestamp_type.h = 6;
						timestamp_type.q = 8;
						timestamp_type.f = "timestamp";
						timestamp_type.k = null;
						timestamp_type.b = "TIMESTAMP";
						timestamp_type.J = true;
						timestamp_type.v = true;
						timestamp_type.Y = null;
						timestamp_type.j = null;
						types.Add(timestamp_type);
						ColumnTypeMappings result = types;
						return result;
				}
				
				#endregion

				#region Private Utility Methods
				private string BuildMergeStatement(FilterBuilder source, FilterBuilder target, CacheOptions rule) {
						// GetColumns also runs the primary key query for the target, so the column
						// order here is the order the catalog returns.
						var columns = GetColumns(target.N(), target.Q(), target.m(), null);
						var col_names = new ElementList<string>();
						var key_index = new ElementList<int>();
						// Now build a list of columns and keys.
						int i = 0;
						int i_count = columns.Length;
						for (; (i < i_count); i++) {
								var col = columns[i];
								col_names.Add(col.l());
								// Records the position of each column that TempTableHelper.p
								// reports for the rule. With columns id, name, qty and only id
								// matching, keys becomes [0].
								if ((TempTableHelper.p(col, rule))) {
										key_index.Add(i);
								}
						}
						var keys = new int[key_index.fs()];
						i = 0;
						for (; (i < keys.Length); i++) {
								keys[i] = key_index.Kf(i);
						}
						// ayi.h receives the quoted target and source names, the names of all
						// columns, and the key positions as indexes into that name list.
						string output_row = ayi.h(xE(target), xE(source), col_names, keys);
						return output_row;
				}

				/// <summary>
				/// The UPDATE text comes before the INSERT. The INSERT skips key values already
				/// present in the target, so rows updated by the first statement are not inserted
				/// again.
				/// </summary>
				private string BuildUpdateThenInsertStatement(FilterBuilder source, FilterBuilder target, CacheOptions rule) {
						var columns = GetColumns(target.N(), target.Q(), target.m(), null);
						string table_update_sql = BuildUpdateStatement(columns, source, target, rule);
						string insert_remaining_sql = this.BuildInsertStatement(columns, source, target, rule);
						string output_row = (table_update_sql + insert_remaining_sql);
						return output_row;
				}

				/// <summary>
				/// Every column, keys included, is assigned from the source alias B. The WHERE
				/// clause joins A and B on each column that TempTableHelper.p selects, for example
				/// "A.id=B.id AND A.code=B.code" with the names passed through Tw.
				/// </summary>
				private string BuildUpdateStatement(ColumnInfo[] columns, FilterBuilder source, FilterBuilder target, CacheOptions rule) {
						var update_stmt = new SqlBuilder();
						var where_stmt = new SqlBuilder();
						update_stmt.Av("UPDATE ").Av(xE(target)).Av(" AS A");
						update_stmt.Av(" SET ");
						int len = columns.Length;
						for (int i = 0; (i < len); i++) {
								var column = columns[i];
								string name = column.l();
								if ((i != 0)) {
										update_stmt.Av(",");
								}
								// The SET targets are left unqualified, while the source side uses
								// the alias B.
								update_stmt.Av(Tw(name)).Av("=").Av(("B." + Tw(name)));
								if ((TempTableHelper.p(column, rule))) {
										if ((where_stmt.k() > 0)) {
												where_stmt.Av(" AND ");
										}
										where_stmt.Av(("A." + Tw(name))).Av("=");
										where_stmt.Av(("B." + Tw(name)));
								}
						}
						// The FROM clause has to follow the SET list and come before WHERE, which
						// is why where_stmt is collected separately and added last.
						update_stmt.Av(" FROM ").Av(xE(source)).Av(" AS B");
						update_stmt.Av(" WHERE ").Av(where_stmt.ToString()).Av(";");
						string result = update_stmt.ToString();
						return result;
				}

				/// <summary>
				/// Builds INSERT INTO target (columns) SELECT the same columns FROM source, keeping
				/// the two column lists in the same order so values line up by position.
				/// </summary>
				private string BuildInsertStatement(ColumnInfo[] columns, FilterBuilder source, FilterBuilder target, CacheOptions rule) {
						var insert_stmt = new SqlBuilder();
						var select_stmt = new SqlBuilder();
						var where_stmt = new SqlBuilder();
						insert_stmt.Av("INSERT INTO ").Av(xE(target));
						insert_stmt.Av(" (");
						select_stmt.Av("SELECT ");
						int len = columns.Length;
						for (int i = 0; (i < len); i++) {
								var column = columns[i];
								string name = column.l();
								if ((i != 0)) {
										insert_stmt.Av(",");
										select_stmt.Av(",");
								}
								insert_stmt.Av(Tw(name));
								select_stmt.Av(Tw(name));
								// Each selected key column gets its own NOT IN test against the
								// target's values for that column, joined with AND.
								if ((TempTableHelper.p(column, rule))) {
										if ((where_stmt.k() > 0)) {
												where_stmt.Av(" AND ");
										}
										where_stmt.Av(Tw(name)).Av(" NOT IN ");
										where_stmt.Av(" (SELECT ").Av(Tw(name)).Av(" FROM ").Av(xE(target)).Av(")");
								}
						}
						select_stmt.Av(" FROM ").Av(xE(source));
						select_stmt.Av(" WHERE ").Av(where_stmt.ToString());
						insert_stmt.Av(") ");
						// The SELECT is added only after the column list is closed with ") ". The
						// statement ends without a semicolon.
						insert_stmt.Av(select_stmt.ToString());
						string result = insert_stmt.ToString();
						return result;
				}
				#endregion
		}
} // namespace ConnectionProperties
