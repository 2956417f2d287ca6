/*
 * Adapts the shared data access layer to Databricks by overriding how it writes CREATE/ALTER TABLE
 * SQL, UPDATE ... WHERE EXISTS statements, temporary delete tables, column alterations and the
 * provider's type list. SyncTables is the main flow: it rebuilds qualified target and source
 * names, then picks BuildUpsertSql or BuildMergeSql by the sync options and runs the resulting
 * statements one after another. Both builders produce an update pass (MERGE) and an insert pass
 * (INSERT), and their names go through xx. CreateOptions keeps the options it returns in the
 * inherited axe field, so later reads of axe see the w flag it sets.
 */
using System;
using System.Runtime.CompilerServices;

namespace DataProviders {
	///<summary>
	///<para>The implementation of the Databricks data access provider on the ODBCm connection mode.</para>
	///</summary>
	internal class DatabricksDataAccess : DataAccessBase {
		///<summary>
		///<para>Creates a new instance of DatabricksDataAccess class.</para>
		///</summary>
		/// <exclude/>
		public DatabricksDataAccess(ConnectionProperties properties) : base(properties) {}
		///<summary>
		///<para>Applies the custom options of the connection.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		protected internal override void ApplyCustomOptions(bool enabled) {
				// Only delegates to the base; unlike the CDS provider, it does not replace axe
				// with fresh options afterwards.
				base.ApplyCustomOptions(enabled);
			}
		///<summary>
		///<para>Creates the connection options.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public override ConnectionOptions CreateOptions() {
				// The options are stored in axe as well as returned, so the object the caller gets
				// and the inherited field are the same instance.
				axe = base.CreateOptions();
				axe.w = true;
				ConnectionOptions result = axe;
				return result;
			}
		///<summary>
		///<para>Indicates whether the given query is supported.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		protected internal override bool SupportsTransactions(string query) {
				// Returns false for every query; the query text is not inspected.
				bool result = false;
				return result;
			}
		///<summary>
		///<para>Builds the SQL statement for creating or altering a table.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public override string GetCreateTableSql(CommandParameters parameters) {
				// Stays null unless one of the branches below builds a statement; in the
				// non-RowSet path a null result falls back to the base builder.
				string result = null;
				if (parameters is RowSet rowSet) {
					string tableType = rowSet.G();
					// A TEMP or TEMPORARY table type (as matched by QO) is replaced with an empty
					// string before the command is built.
					if (KeywordValidator.QO(tableType, "TEMP") || KeywordValidator.QO(tableType, "TEMPORARY")) {
						rowSet.r("");
					}
					ExecuteCommand command = new ExecuteCommand(parameters);
					if (((ProviderBase)this).o != null) {
						((ProviderBase)this).o.ya(command);
					}
					// The dialect is given the table from Ma so that GetPrimaryKeyClause can fold
					// the table name into the generated constraint name.
					ConstraintDialect dialect = new ConstraintDialect(ayg);
					dialect.SetTable(parameters.Ma());
					ColumnNamer namer = ColumnNamer.i(dialect);
					namer.r(ayg);
					result = namer.OF(parameters);
				}
				else {
					if (parameters is CommandWrapper wrapper) {
						if (wrapper.B().l() == ColumnActionKind.AddColumn) {
							string text = wrapper.ToString();
							string text2 = text.ToUpper();
                            // The search runs on an upper-cased copy so " add " in any letter case
                            // is found, while the pieces are cut from the original text at that
                            // same offset.
                            int num = text2.IndexOf(" ADD ");
                            // A match at index 0 is not accepted, so text that starts with " ADD "
                            // keeps the base statement.
                            if (num > 0) {
								int start = text2.IndexOf(" ADD ");
								// start + 5 is just past the five characters of " ADD ", so the
								// text after the keyword is wrapped as "COLUMN (" ... ")".
								result = SqlFormatter.A(text, 0, start + 5) + "COLUMN (" + SqlFormatter.U(text, start + 5) + ")";
							}
						}
					}

					if (result == null) {
						result = base.GetCreateTableSql(parameters);
					}
				}

				return result;
			}
		///<summary>
		///<para>Creates a temporary table for deleted rows.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public override Mid CreateTempDeleteTable(Mid table, string query, ItemList<string> keys) {
				// The temporary name is "t_temp_delete_" followed by whatever F derives from the
				// table's raw text, alias and table name; the rendered name keeps the same raw
				// text and alias as the source table.
				var text = "t_temp_delete_" + F(table.GetRawText(), table.GetAliasName(), table.GetTableName());
				var tempTable = Mid.ForQualified(table.GetRawText(), table.GetAliasName(), text).Render();
				nc(tempTable, true);
				b(tempTable, query, null, false);
				Mid result = tempTable;
				return result;
			}
		///<summary>
		///<para>Builds an UPDATE statement that sets a column for the rows present in a source table.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public override string BuildUpdateWhereExists(Mid table, string column, string source, ItemList<string> keys) {
				// keyList and condition are built in the same pass so that the key order matches
				// in the SELECT list and the join predicate.
				SqlStringBuilder keyList = new SqlStringBuilder();
				SqlStringBuilder condition = new SqlStringBuilder();
				int num = 0;
				// For keys [id, region] this yields "id, region" and "D.id = S.id AND D.region =
				// S.region", giving UPDATE t AS D SET col = ... WHERE EXISTS (SELECT id, region
				// FROM src AS S WHERE D.id = S.id AND D.region = S.region).
				while (num < keys.CountItems()) {
					string text = keys.GetItemAt(num);
					if (num > 0) {
						keyList.SL(", ");
						condition.SL(" AND ");
					}
					keyList.SL(text);
					condition.SL("D.").SL(text).SL(" = S.").SL(text);
					num++;
				}
				SqlStringBuilder statement = new SqlStringBuilder().SL("UPDATE ").SL(this.oq(table)).SL(" AS D SET ").SL(column).SL(" = ").SL(Jb(true, 3, 0)).SL(" WHERE EXISTS (SELECT ").SL(keyList.ToString()).SL(" FROM ").SL(source).SL(" AS S WHERE ").SL(condition).SL(")");
				string result = statement.ToString();
				return result;
			}
		///<summary>
		///<para>Indicates if the provider name matches for this connection mode.</para>
		///</summary>
		public static bool IsDatabricksName(string name) {
				// True only when uh(name) is false and Qn matches name against "databricks" or
				// "System.Data.CData.Databricks".
				bool matches = (!KeywordValidator.uh(name)) && (KeywordValidator.Qn(name, "databricks") || KeywordValidator.Qn(name, "System.Data.CData.Databricks"));
				return matches;
			}
		///<summary>
		///<para>Updates a target table based on values in a source table</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public override void SyncTables(Mid source, Mid target, ColumnOptions options) {
				// Each of the three name parts of both tables is passed through W before
				// Mid.ForQualified rebuilds and renders the qualified name.
				string text = W(target.GetTableName());
				var targetTable = Mid.ForQualified(W(target.GetRawText()), W(target.GetAliasName()), text).Render();
				string text2 = W(source.GetTableName());
				var sourceTable = Mid.ForQualified(W(source.GetRawText()), W(source.GetAliasName()), text2).Render();
				string[] keys = options.beb;
				string sql = "";
				// When both J and k are set, the upsert builders are used: the MERGE pass runs
				// first and the INSERT pass second, each as its own Statement command.
				if (options.J && options.k) {
					sql = BuildUpsertSql(targetTable, sourceTable, keys, false);
					W(new CommandExecution(new ExecuteCommand(sql, (CommandParameters)null, CommandType.Statement), 1), (CommandSink)null, 0);
					sql = BuildUpsertSql(targetTable, sourceTable, keys, true);
					W(new CommandExecution(new ExecuteCommand(sql, (CommandParameters)null, CommandType.Statement), 1), (CommandSink)null, 0);
				}
				else if (!options.K(4)) {
					sql = BuildMergeSql(targetTable, sourceTable, keys, false);
					W(new CommandExecution(new ExecuteCommand(sql, (CommandParameters)null, CommandType.Statement), 1), (CommandSink)null, 0);
				}
				else {
					// The MERGE runs before the INSERT, so it only touches rows already in the
					// target and not the rows the INSERT copies in.
					sql = BuildMergeSql(targetTable, sourceTable, keys, false);
					W(new CommandExecution(new ExecuteCommand(sql, (CommandParameters)null, CommandType.Statement), 1), (CommandSink)null, 0);
					sql = BuildMergeSql(targetTable, sourceTable, keys, true);
					W(new CommandExecution(new ExecuteCommand(sql, (CommandParameters)null, CommandType.Statement), 1), (CommandSink)null, 0);
				}
			}
		///<summary>
		///<para>Gets the name of the data access component that matches the connection mode.</para>
		///</summary>
		public override string DataAccessTypeName() {
				string name = "CDATADatabricksDataAccess";
				return name;
			}
		///<summary>
		///<para>Gets the list of data types for the data provider.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		protected internal override ColumnTypeList GetTypeMappings() {
				// Entries are added in a fixed order, and the list keeps that order.
				ColumnTypeList types = new ColumnTypeList();
				ColumnTypeInfo varchar = new ColumnTypeInfo();
				// VARCHAR and STRING both have n set to int.MaxValue; STRING is the only entry
				// that also sets I.
				varchar.h = "VARCHAR";
				varchar.J = 16;
				varchar.n = int.MaxValue;
				varchar.beh = "VARCHAR";
				varchar.G = "length";
				varchar.p = "VARCHAR";
				varchar.x = false;
				varchar.v = true;
				varchar.N = null;
				varchar.k = null;
				types.Add((object)varchar);
				ColumnTypeInfo stringType = new ColumnTypeInfo();
				stringType.h = "STRING";
				stringType.I = 16;
				stringType.J = 23;
				stringType.n = int.MaxValue;
				stringType.beh = "CHAR";
				stringType.G = "length";
				stringType.p = "CHAR";
				stringType.x = false;
				stringType.v = true;
				stringType.N = null;
				stringType.k = null;
				types.Add((object)stringType);
				ColumnTypeInfo bit = new ColumnTypeInfo();
				bit.h = "BIT";
				bit.J = 3;
				bit.n = 1;
				bit.beh = "BIT";
				bit.G = null;
				bit.p = "BIT";
				bit.x = true;
				bit.v = true;
				bit.N = null;
				bit.k = null;
				types.Add((object)bit);
				ColumnTypeInfo binary = new ColumnTypeInfo();
				binary.h = "BINARY";
				binary.J = 1;
				binary.n = int.MaxValue;
				binary.beh = "BINARY";
				binary.G = null;
				binary.p = "BINARY";
				binary.x = true;
				binary.v = true;
				binary.N = null;
				binary.k = null;
				types.Add((object)binary);
				ColumnTypeInfo varbinary = new ColumnTypeInfo();
				// This entry shares h and beh "BINARY" with the previous one and differs only in
				// p, which is "VARBINARY".
				varbinary.h = "BINARY";
				varbinary.J = 1;
				varbinary.n = int.MaxValue;
				varbinary.beh = "BINARY";
				varbinary.G = null;
				varbinary.p = "VARBINARY";
				varbinary.x = true;
				varbinary.v = true;
				varbinary.N = null;
				varbinary.k = null;
				types.Add((object)varbinary);
				ColumnTypeInfo bigint = new ColumnTypeInfo();
				bigint.h = "BIGINT";
				bigint.J = 12;
				bigint.n = 19;
				bigint.beh = "BIGINT";
				bigint.G = null;
				bigint.p = "BIGINT";
				bigint.x = true;
				bigint.v = true;
				bigint.N = null;
				bigint.k = null;
				types.Add((object)bigint);
				ColumnTypeInfo integer = new ColumnTypeInfo();
				integer.h = "INTEGER";
				integer.J = 11;
				integer.n = 10;
				integer.beh = "INTEGER";
				integer.G = null;
				integer.p = "INTEGER";
				integer.x = true;
				integer.v = true;
				integer.N = null;
				integer.k = null;
				types.Add((object)integer);
				ColumnTypeInfo smallint = new ColumnTypeInfo();
				smallint.h = "SMALLINT";
				smallint.J = 10;
				smallint.n = 5;
				smallint.beh = "SMALLINT";
				smallint.G = null;
				smallint.p = "SMALLINT";
				smallint.x = true;
				smallint.v = true;
				smallint.N = null;
				smallint.k = null;
				types.Add((object)smallint);
				ColumnTypeInfo floatType = new ColumnTypeInfo();
				floatType.h = "FLOAT";
				floatType.J = 15;
				floatType.n = 24;
				floatType.beh = "FLOAT";
				floatType.G = null;
				floatType.p = "FLOAT";
				floatType.x = true;
				floatType.v = true;
				floatType.N = null;
				floatType.k = null;
				types.Add((object)floatType);
				ColumnTypeInfo doubleType = new ColumnTypeInfo();
				doubleType.h = "DOUBLE";
				doubleType.J = 8;
				doubleType.n = 53;
				doubleType.beh = "DOUBLE";
				doubleType.G = null;
				doubleType.p = "DOUBLE";
				doubleType.x = true;
				doubleType.v = true;
				doubleType.N = null;
				doubleType.k = null;
				types.Add((object)doubleType);
				ColumnTypeInfo decimalType = new ColumnTypeInfo();
				decimalType.h = "DECIMAL";
				decimalType.J = 7;
				decimalType.n = 38;
				// The only entry whose beh is a composite format string; its two placeholders line
				// up with "precision, scale" in G, and N and k hold "38" and "0".
				decimalType.beh = "DECIMAL({0},{1})";
				decimalType.G = "precision, scale";
				decimalType.p = "DECIMAL";
				decimalType.x = true;
				decimalType.v = false;
				decimalType.N = "38";
				decimalType.k = "0";
				types.Add((object)decimalType);
				ColumnTypeInfo date = new ColumnTypeInfo();
				date.h = "DATE";
				date.J = 5;
				date.n = 3;
				date.beh = "DATE";
				date.G = null;
				date.p = "DATE";
				date.x = true;
				date.v = true;
				date.N = null;
				date.k = null;
				types.Add((object)date);
				ColumnTypeInfo time = new ColumnTypeInfo();
				time.h = "TIME";
				time.J = 17;
				time.n = 5;
				time.beh = "TIME";
				time.G = null;
				time.p = "TIME";
				time.x = true;
				time.v = true;
				time.N = null;
				time.k = null;
				types.Add((object)time);
				ColumnTypeInfo timestamp = new ColumnTypeInfo();
				timestamp.h = "TIMESTAMP";
				timestamp.J = 6;
				timestamp.n = 8;
				timestamp.beh = "TIMESTAMP";
				timestamp.G = null;
				timestamp.p = "TIMESTAMP";
				timestamp.x = true;
				timestamp.v = true;
				timestamp.N = null;
				timestamp.k = null;
				types.Add((object)timestamp);
				ColumnTypeInfo uuid = new ColumnTypeInfo();
				uuid.h = "UUID";
				uuid.J = 9;
				uuid.n = 16;
				uuid.beh = "UUID";
				uuid.G = null;
				uuid.p = "UUID";
				// UUID is the only entry with both x and v false.
				uuid.x = false;
				uuid.v = false;
				uuid.N = null;
				uuid.k = null;
				types.Add((object)uuid);
				ColumnTypeList result = types;
				return result;
			}
		///<summary>
		///<para>Builds SQL statements for altering table column.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public override WriteResult ApplyColumnAlteration(IBlockReader reader, Mid table, ColumnOptions options) {
				// All bit changes below are made on the object returned by options.W(), and that
				// object is what the base method receives.
				ColumnOptions alteration = options.W();
				WriteResult result;
				// Under flag 1, size and data type changes are stripped and each one is logged.
				// For example, V = 48 (32 | 16) becomes 16 after "&= -33" and 0 after "&= -17",
				// because -33 and -17 are the two's-complement inverses of 32 and 16.
				if (alteration.K(1)) {
					if (alteration.s(32)) {
						alteration.V &= -33;
						s(ProviderBase.aww, LogLevel.j.nb(nx()), "The column data type alteration is disabled.", new object[0]);
					}

					if (alteration.s(16)) {
						alteration.V &= -17;
						s(ProviderBase.aww, LogLevel.j.nb(nx()), "The column size alteration is disabled.", new object[0]);
					}
				}

				// When bdy is 0 and the key array is non-empty, bdy is set to 1 on the options
				// object passed in, not on alteration.
				if (options.bdy == 0 && options.beb != null && options.beb.Length != 0) {
					options.bdy = 1;
				}

				result = base.ApplyColumnAlteration(reader, table, alteration);
				return result;
			}
		///<summary>
		///<para>Builds the MERGE or INSERT statement that syncs the target table with the source table.</para>
		///</summary>
		/// <exclude/>
		protected internal string BuildMergeSql(Mid target, Mid source, string[] keys, bool insertOnly) {
				string text = oq(ProviderBase.aq(target, axl));
				string text2 = oq(ProviderBase.aq(source, axl));
				string result;
				// The insert-only form copies every column with SELECT *, so the source and target
				// column order must match.
				if (insertOnly) {
					result = "INSERT INTO " + text + " SELECT * FROM " + text2;
				}
				else {
					SqlStringBuilder builder = new SqlStringBuilder();
					// With keys [id] this gives MERGE INTO T AS A USING S AS B ON (A.id = B.id AND
					// A._cdatasync_active = true) WHEN MATCHED THEN UPDATE SET A._cdatasync_active
					// = False, A._cdatasync_end = B._cdatasync_start; with each name passed
					// through xx.
					builder.SL("MERGE INTO ").SL(text).SL(" AS A USING ").SL(text2).SL(" AS B ON (");
					int num = 0;
					while (num < keys.Length) {
						if (num != 0) {
							builder.SL(" AND ");
						}

						builder.SL("A.").SL(this.xx(keys[num])).SL(" = ").SL("B.")
							.SL(this.xx(keys[num]));
						num++;
					}

					// Only target rows still marked active are matched, so rows already closed
					// keep their end value, and a matched row is closed at the start time of its
					// source row.
					builder.SL(" AND A.").SL(this.xx("_cdatasync_active")).SL(" = true) WHEN MATCHED THEN UPDATE SET A.")
						.SL(this.xx("_cdatasync_active"))
						.SL(" = False, A.")
						.SL(this.xx("_cdatasync_end"))
						.SL(" = B.")
						.SL(this.xx("_cdatasync_start"))
						.SL(";");
					result = builder.ToString();
				}

				return result;
			}
		///<summary>
		///<para>Builds the INSERT or MERGE statement that applies the latest source rows to the target table.</para>
		///</summary>
		/// <exclude/>
		protected internal string BuildUpsertSql(Mid target, Mid source, string[] keys, bool insertOnly) {
			// The column list comes from the target table, and both branches select these columns
			// from the source, so every target column must exist in the source.
			ColumnInfo[] columns = M(target.GetRawText(), target.GetAliasName(), target.GetTableName(), null);
			string text = oq(ProviderBase.aq(target, axl));
			string text2 = oq(ProviderBase.aq(source, axl));
			SqlStringBuilder builder = new SqlStringBuilder();
			string result;
			if (insertOnly) {
				// The names in the INSERT list and the SELECT list come from the same columns
				// array in the same order, so the values line up with their columns.
				builder.SL("INSERT INTO " + text + " (");
				for (int i = 0; i < columns.Length; i++) {
					builder.SL(this.xx(columns[i].Vt()));
					if (i != columns.Length - 1) {
						builder.SL(", ");
					}
					else {
						builder.SL(")");
					}
				}

				builder.SL(" SELECT ");
				for (int j = 0; j < columns.Length; j++) {
					builder.SL("`A`.");
					builder.SL(this.xx(columns[j].Vt()));
					if (j != columns.Length - 1) {
						builder.SL(", ");
					}
				}

				builder.SL(" FROM " + text2 + " AS `A` ");
				// Derived table B holds, for each key combination, the largest _cdatasync_start in
				// the source, exposed as T. Joining the source to it on the keys narrows the rows
				// to the latest version per key.
				builder.SL("INNER JOIN (SELECT ");
				foreach (string key in keys) {
					builder.SL(this.xx(key)).SL(", ");
				}

				builder.SL("max(" + this.xx("_cdatasync_start") + ") AS `T` FROM " + text2 + " GROUP BY ");
				for (int k = 0; k < keys.Length; k++) {
					if (k != 0) {
						builder.SL(", ");
					}

					builder.SL(this.xx(keys[k]));
				}

				builder.SL(") AS `B` ");
				builder.SL("ON ");
				for (int l = 0; l < keys.Length; l++) {
					if (l != 0) {
						builder.SL(" AND ");
					}

					builder.SL("`A`.").SL(this.xx(keys[l])).SL(" = ")
						.SL("`B`.")
						.SL(this.xx(keys[l]));
				}

				builder.SL("").SL(this.xx("_cdatasync_start")).SL("");
				result = builder.ToString();
			}
			else {
				// The MERGE source is derived table C: source rows joined to the per-key maximum
				// of _cdatasync_start and filtered to rows whose start equals that maximum.
				builder.SL("MERGE INTO ").SL(text).SL(" AS A USING (SELECT ");
				for (int m = 0; m < columns.Length; m++) {
					builder.SL("`A`.");
					builder.SL(this.xx(columns[m].Vt()));
					if (m != columns.Length - 1) {
						builder.SL(", ");
					}
				}

				builder.SL(" FROM ").SL(text2).SL(" AS `A` INNER JOIN (SELECT ");
				foreach (string key in keys) {
					builder.SL(this.xx(key)).SL(", ");
				}

				builder.SL(" MAX(`_cdatasync_start`) AS `T` FROM ")
					.SL(text2)
					.SL(" GROUP BY ");
				for (int n = 0; n < keys.Length; n++) {
					if (n != 0) {
						builder.SL(", ");
					}

					builder.SL(this.xx(keys[n]));
				}

				builder.SL(") AS `B` ON ");
				for (int num = 0; num < keys.Length; num++) {
					if (num != 0) {
						builder.SL(" AND ");
					}

					builder.SL("`A`.").SL(this.xx(keys[num])).SL("")
						.SL(this.xx(keys[num]));
				}

				builder.SL(" WHERE `A`.`_cdatasync_start` = `B`.`T`)")
					.SL(" AS `C` ON (");
				foreach (string key in keys) {
					builder.SL("`A`.").SL(this.xx(key)).SL("")
						.SL(this.xx(key))
						.SL(" AND ");
				}

				// As in BuildMergeSql, only active target rows match, and a match closes the row
				// by setting _cdatasync_active to False.
				builder.SL("`A`.").SL(this.xx("_cdatasync_active")).SL(" = true) WHEN MATCHED THEN UPDATE SET `A`.")
					.SL(this.xx("_cdatasync_active"))
					.SL(" = False, `A`.")
					.SL(this.xx("_cdatasync_end"))
					.SL("")
					.SL(this.xx("_cdatasync_start"))
					.SL(";");
				result = builder.ToString();
			}

			return result;
		}
	}
}
