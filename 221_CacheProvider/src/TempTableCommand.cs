/*
 * Runs statements that target rows by key, either directly or through their key values. Prepare
 * validates the updated columns and calls PrepareTempTable, which may build keyQuery, a SELECT of
 * the table's key columns under the statement's condition. When keyQuery exists, Execute reads the
 * key rows and, if temp tables are supported, copies them into a #TEMP table and issues one UPDATE
 * from it. Otherwise it issues one filtered statement per key row with the key values as
 * parameters. Without keyQuery, the base direct execution runs. Subclasses replace HasResultTable,
 * CreateTempSource, BuildUpdateSql and BuildFilterSql.
 */
using System;

namespace CacheProvider {
	internal class TempTableCommand : ReadOnlyQueryCommand {
		/// <summary>
		/// Set only by PrepareTempTable and cleared after each keyed execution.
		/// </summary>
		private SqlStatement keyQuery;

		protected internal override CommandResult Execute() {
			CommandResult result;
			if (this.keyQuery != null) {
				result = this.ExecuteModification();
			} else {
				result = base.Execute();
			}
			return result;
		}

		protected internal override void Prepare() {
			this.u();
			bool changed = this.ApplyTransforms();
			if (changed) {
				this.t = this.g();
			}
			// Validation uses base.I, which ApplyTransforms fills when it is still null.
			TempTableCommand.ValidateUpdateColumns(this.N, this.c.uu(), base.I);
			this.PrepareTempTable();
		}

		protected internal override bool HasResultTable() {
			bool has = this.c != null && this.c.uu() != null && this.c.uu().F() != null;
			return has;
		}

		protected internal virtual string BuildUpdateSql(ExpressionList<ColumnNode> keys, ColumnDescriptor[] columns) {
			xKG builder = xKG.I();
			// The column list is the rendered keys followed by each result column as , [name]. The
			// same list is used on both sides of the UPDATE, whose source is the t.L()#TEMP table
			// that ExecuteViaTempTable fills.
			string list = builder.Sv(keys);
			ResponseTextWriter writer = new ResponseTextWriter(list);
			string table, sql;
			for (int i = 0; i < columns.Length; i++) {
				ColumnDescriptor column = columns[i];
				writer.Cl(", [").Cl(column.F()).Cl("]");
			}
			list = writer.ToString();
			writer.E(0);
			table = builder.SG(this.t);
			writer.Cl("UPDATE ").Cl(table).Cl(" (").Cl(list).Cl(") (SELECT ").Cl(list).Cl(" FROM ").Cl(this.t.L() + "#TEMP").Cl(")");
			sql = writer.ToString();
			return sql;
		}

		protected internal virtual string BuildFilterSql(ExpressionList<ColumnNode> keys) {
			UpdateStatement update = this.Dp().uu();
			xKG builder = xKG.I();
			// Renders the update part with the keys and no condition, because ExecuteRowByRow
			// appends its own WHERE for each key row.
			builder.n(update);
			builder.M(keys);
			builder.d(null);
			string sql = builder.R();
			return sql;
		}

		protected internal virtual SqlStatement CreateTempSource() {
			string tableName = this.t.L();
			IConnection table;
			ExpressionList<ColumnNode> keys;
			string column;
			SqlStatement query;
			if (StringUtil.pb(tableName)) {
				query = null;
			} else {
				// Key columns are those with JF(i) true whose name also passes x; if there are
				// none, no key query is built.
				table = base.I.Q(tableName.ToLower());
				keys = new ExpressionList<ColumnNode>();
				for (int i = 0; i < table.g(); i++) {
					if (table.JF(i)) {
						column = table.t(i);
						if (table.x(column)) {
							keys.Add(new Selector(column, column));
						}
					}
				}
				if (keys.t() == 0) {
					query = null;
				} else {
					query = this.BuildKeySelect(keys);
				}
			}
			return query;
		}

		protected internal void PrepareTempTable() {
			// No key query is built when HasResultTable holds or NativeKeyUpdates is set. With no
			// key query, a pF rewrite runs (re-set through DT when it changes c), and ValidateKeys
			// then checks the keys.
			bool skip = this.HasResultTable() || ConnectorRegistry.ProviderSettings.j(SettingKey.NativeKeyUpdates, false);
			if (!skip) {
				this.keyQuery = this.CreateTempSource();
				if (this.keyQuery == null) {
					if (new pF(base.I, this.g(), true).P(this.c)) {
						this.DT(this.c);
					}
					TempTableCommand.ValidateKeys(this.c.uu(), base.I);
				}
			}
		}

		private CommandResult ExecuteStatement(SqlStatement query, EntityList<xqx> parameters) {
			KeyNode statement = query.Y();
			query = SqlStatement.Q(xKG.I().Sa(statement));
			IPipeline pipeline = this.N.V();
			// The statement is re-rendered from its parsed form and run with the same Dv() and
			// Dr() values as a direct query.
			xqt prepared = new xqt(query, this.Dv());
			CommandResult result = pipeline.e(prepared, parameters, this.Dr());
			return result;
		}

		private static void ValidateKeys(KeyNode statement, LookupTable<string, IConnection> tables) {
			bool hasUpdateSource, hasInsertSource;
			IConnection table;
			int keyCount;
			bool allKeysUsed;
			string column;
			bool skip = statement == null || tables == null;
			if (!skip) {
				// An UPDATE with F() or an INSERT with P() returns before the key checks, and
				// statements of any other type are never checked.
				hasUpdateSource = statement is UpdateStatement && ((UpdateStatement)statement).F() != null;
				hasInsertSource = statement is InsertStatement && ((InsertStatement)statement).P() != null;
				if (hasUpdateSource || hasInsertSource) {
					return;
				}
				if (statement is UpdateStatement || statement is InsertStatement) {
					table = tables.Q(statement.W().ToLower());
					// Error 405 is thrown when there is no Ti() condition, no key column, or a key
					// column for which x fails, for example key columns id and region where x is
					// false for region.
					if (statement.Ti() != null) {
						keyCount = 0;
						allKeysUsed = true;
						for (int i = 0; i < table.g(); i++) {
							if (table.JF(i)) {
								keyCount++;
								column = table.t(i);
								if (!table.x(column)) {
									allKeysUsed = false;
									break;
								}
							}
						}
						if (keyCount == 0 || !allKeysUsed) {
							throw ProviderErrors.O(405);
						}
					} else {
						throw ProviderErrors.O(405);
					}
				}
			}
		}

		private static void ValidateUpdateColumns(ConnectionContext context, UpdateStatement update, LookupTable<string, IConnection> tables) {
			IConnection table;
			bool skip = update == null || tables == null;
			if (!skip) {
				if (update.F() != null) {
					return;
				}
				table = tables.Q(update.W().ToLower());
				if (table != null) {
					// Each updated column is checked against the table by CommandBase.x; an
					// unknown table skips the check.
					using (EntityCursor<ColumnNode> cursor = update.TU().j()) {
						while (cursor.MoveNext()) {
							CommandBase.x(context, cursor.Current, table);
						}
					}
				}
			}
		}

		private SqlStatement BuildKeySelect(ExpressionList<ColumnNode> keys) {
			xKG builder;
			IndexNode filter;
			string condition;
			ResponseTextWriter writer;
			SqlStatement query;
			if (keys.t() == 0) {
				throw new Exception("There is no PK to use by update, delete or upsert operation");
			}
			builder = xKG.I();
			filter = this.Dp().Y().Ti();
			condition = null;
			if (filter != null) {
				// A condition that MatchesIndex accepts makes this return null, so no key query is
				// used; otherwise the condition text is reused in the key SELECT.
				if (this.MatchesIndex(filter, keys)) {
					return null;
				}
				condition = builder.SS(filter);
			}
			writer = new ResponseTextWriter();
			writer.Cl("SELECT ").Cl(builder.Sv(keys)).Cl(" FROM ").Cl(this.t.O('[', ']'));
			if (condition != null) {
				writer.Cl(" WHERE ").Cl(condition);
			}
			query = SqlStatement.Q(writer.ToString());
			return query;
		}

		private bool MatchesIndex(IndexNode filter, ExpressionList<ColumnNode> keys) {
			// Names are compared lowercased; the result is true only when every key name appears
			// among the condition's columns and keys.t() equals byName.M().
			EntityList<ColumnNode> filterColumns = xUt.g(filter);
			LookupTable<string, ColumnNode> byName = new LookupTable<string, ColumnNode>();
			using (EntityEnumerator<ColumnNode> enumerator = filterColumns.g()) {
				while (enumerator.MoveNext()) {
					ColumnNode column = enumerator.Current;
					string name = column.u();
					byName.I(name.ToLower(), column);
				}
			}
			using (EntityCursor<ColumnNode> cursor = keys.j()) {
				while (cursor.MoveNext()) {
					ColumnNode key = cursor.Current;
					if (!byName.ContainsKey(key.u().ToLower())) {
						return false;
					}
				}
			}
			bool matches = keys.t() == byName.M();
			return matches;
		}

		private ColumnDescriptor[] SelectColumns(ExpressionList<ColumnNode> keys, ColumnDescriptor[] columns) {
			EntityList<ColumnDescriptor> selected = new EntityList<ColumnDescriptor>();
			for (int i = 0; i < columns.Length; i++) {
				ColumnDescriptor column = columns[i];
				// Keeps, in their original order, the columns with HS() true and the columns named
				// by a key.
				if (column.HS()) {
					selected.Add(column);
				} else if (keys != null) {
					using (EntityCursor<ColumnNode> cursor = keys.j()) {
						while (cursor.MoveNext()) {
							string name = cursor.Current.u();
							if (TextUtil.k(name, column.F())) {
								selected.Add(column);
								break;
							}
						}
					}
				}
			}
			ColumnDescriptor[] result = selected.d(typeof(ColumnDescriptor));
			return result;
		}

		private ConnectionSettings AddKeyValues(ExpressionList<ColumnNode> keys, ConnectionSettings row) {
			SchemaContext schema;
			ColumnNode key;
			TypedValue value;
			string text, name;
			if (keys != null) {
				schema = this.N.W();
				using (EntityCursor<ColumnNode> cursor = keys.j()) {
					while (cursor.MoveNext()) {
						key = cursor.Current;
						value = key.x();
						// A null literal, or formatted text that is null, is stored as the text
						// NULL.
						text = value == null ? "NULL" : schema.u(value.GetRaw());
						name = StringUtil.pW(key.u());
						row.mq(name, text == null ? "NULL" : text);
					}
				}
			}
			return row;
		}

		private ExpressionList<ColumnNode> GetUnmatchedColumns(ExpressionList<ColumnNode> keys, ColumnDescriptor[] columns) {
			ExpressionList<ColumnNode> unmatched;
			ColumnNode key;
			string name;
			bool found;
			ExpressionList<ColumnNode> result;
			// Returns the statement's columns that are not among the key result columns, or null
			// when there are none; for example, columns id and name against key column id give
			// name.
			if (keys == null) {
				result = null;
			} else {
				unmatched = new ExpressionList<ColumnNode>();
				using (EntityCursor<ColumnNode> cursor = keys.j()) {
					while (cursor.MoveNext()) {
						key = cursor.Current;
						name = key.u();
						found = false;
						for (int i = 0; i < columns.Length; i++) {
							found = TextUtil.k(name, columns[i].F());
							if (found) {
								break;
							}
						}
						if (!found) {
							unmatched.Add(key);
						}
					}
				}
				result = unmatched.t() == 0 ? null : unmatched;
			}
			return result;
		}

		private CommandResult ExecuteModification() {
			CommandResult keys = null;
			try {
				// keys.sb() and the clearing of keyQuery run even on failure, so a second Execute
				// without Prepare takes the base path.
				keys = this.ExecuteStatement(this.keyQuery, this.e);
				return ConnectorRegistry.ProviderSettings.n(SettingKey.SupportsTempTables) ? this.ExecuteViaTempTable(keys) : this.ExecuteRowByRow(keys);
			} finally {
				if (keys != null) {
					keys.sb();
				}
				this.keyQuery = null;
			}
		}

		private CommandResult ExecuteViaTempTable(CommandResult keys) {
			ji store = this.N.k();
			ColumnDescriptor[] columns;
			ExpressionList<ColumnNode> extraKeys;
			ColumnDescriptor[] tempColumns;
			string tempTable;
			SchemaContext schema;
			ConnectionSettings template, row;
			object value;
			string text, name, sql;
			CommandResult result;
			try {
				columns = keys.sU();
				extraKeys = this.GetUnmatchedColumns(this.Dp().Y().TU(), columns);
				tempColumns = this.SelectColumns(extraKeys, this.N.U(this.t.g(), this.t.Y(), this.t.L()));
				tempTable = this.t.L() + "#TEMP";
				// The temp table holds the key columns plus the extra columns chosen by
				// SelectColumns. Each row starts from a template that already holds the extra key
				// values and then gets each key value formatted by schema.u.
				store.F(tempTable, tempColumns);
				schema = this.N.W();
				template = this.AddKeyValues(extraKeys, xUo.I());
				while (keys.so()) {
					row = xUo.I(template);
					for (int i = 0; i < keys.si(); i++) {
						value = keys.se(i);
						text = schema.u(value);
						name = StringUtil.pW(columns[i].F());
						row.mq(name, text);
					}
					store.n(tempTable, row);
				}
				sql = this.BuildUpdateSql(extraKeys, columns);
				result = this.ExecuteStatement(SqlStatement.Q(sql), null);
			} finally {
				// store.L() runs whether or not the UPDATE succeeds.
				store.L();
			}
			return result;
		}

		private CommandResult ExecuteRowByRow(CommandResult keys) {
			ColumnDescriptor[] columns = keys.sU();
			ExpressionList<ColumnNode> extraKeys = this.GetUnmatchedColumns(this.Dp().Y().TU(), columns);
			string baseSql = this.BuildFilterSql(extraKeys);
			int total = 0;
			EntityList<xqx> parameters = this.e;
			while (keys.so()) {
				ResponseTextWriter writer = new ResponseTextWriter(baseSql).Cl(" WHERE ");
				EntityList<xqx> rowParameters = new EntityList<xqx>();
				// Each row starts from a copy of the command's parameters, and new ones are
				// numbered from their count plus one. For example, 2 existing parameters and key
				// values 5 and null give [id]=@3 and [code] IS NULL, with no parameter for the
				// null.
				int next = parameters.d() + 1;
				using (EntityEnumerator<xqx> enumerator = parameters.g()) {
					while (enumerator.MoveNext()) {
						rowParameters.Add(enumerator.Current);
					}
				}
				for (int i = 0; i < keys.si(); i++) {
					object value = keys.se(i);
					if (i > 0) {
						writer.Cl(" AND");
					}
					writer.Cl("[").Cl(columns[i].F()).Cl("]");
					if (value == null) {
						writer.Cl(" IS NULL");
					} else {
						string parameterName = (next++).ToString();
						rowParameters.Add(new xqx(parameterName, columns[i].W(), value));
						writer.Cl("=").Cl("@" + parameterName);
					}
				}
				string sql = writer.ToString();
				CommandResult result = this.ExecuteStatement(SqlStatement.Q(sql), rowParameters);
				// The returned count is the affected rows summed over all per-row statements.
				total += result.sN();
			}
			return new RowCountResult(total);
		}
	}
}
