/*
 * Adds a cache-aware execution path on top of CommandBase. Execute first checks for a schema-only
 * case, then tries the cache store in the session from N, and otherwise either builds a one-row
 * result or hands off to the subclass's ExecuteQuery. WrapWithCache is the write side: it
 * registers a cache table for a fresh result and wraps the result so that rows and the final
 * status reach the cache. CacheEnabled, set through SetCacheEnabled, gates the cache read here and
 * the cache wrap in ProviderCommand.PrepareResult.
 */
using System;

namespace CacheProvider {
	internal abstract class CommandBase2 : CommandBase {
		protected internal bool CacheEnabled = true;

		protected internal abstract CommandResult ExecuteQuery();

		public void SetCacheEnabled(bool enabled) {
			this.CacheEnabled = enabled;
		}

		protected internal override void Validate() {
			// A null N throws error 240 and a false N.F() throws error 201, checked in that order
			// so F is never called on null.
			bool valid = !(this.N == null);
			if (!valid) {
				throw ProviderErrors.O(240);
			}
			valid = this.N.F();
			if (!valid) {
				throw ProviderErrors.O(201);
			}
		}

		protected internal override CommandResult Execute() {
			SqlStatement source;
			EntityList<ConnectionSettings> rows;
			ConnectionSettings row;
			CommandResult result;
			// Two cases give an empty row list carrying only the resolved statement, so no query
			// runs: flag value 2 on B when AllowSchemaOnlyExecution is off, and a true T.
			bool proceed = !CacheFlagHelper.HasFlagValue2(this.B) || ConnectorRegistry.ProviderSettings.j(SettingKey.AllowSchemaOnlyExecution, false);
			if (!proceed) {
				source = this.GetSource();
				result = new xYr(new EntityList<ConnectionSettings>(), source.Y(), this.N, this);
			} else {
				proceed = !this.T;
				if (!proceed) {
					source = this.GetSource();
					result = new xYr(new EntityList<ConnectionSettings>(), source.Y(), this.N, this);
				} else {
					// A cache failure is logged at level 1 through vH, and execution falls through
					// to the normal query path instead of failing.
					if (this.CacheEnabled && this.IsCacheAvailable()) {
						try {
							return this.LoadFromCache();
						} catch (Exception ex) {
							ConnectionContext context = this.N;
							string format = "Cache failed: {0}";
							object[] args = new object[1] {
								StringUtil.gW(ex)
							};
							context.vH(StringFormatter.V(format, args), 1);
						}
					}
					// Without SupportsTablelessSelect, a select part whose W() is empty gets one
					// made-up row with column X set to X, with the source resolved in the Disable
					// mode.
					proceed = ConnectorRegistry.ProviderSettings.j(SettingKey.SupportsTablelessSelect, false) || this.c.M() == null || !this.c.M().W().Equals("");
					if (!proceed) {
						rows = new EntityList<ConnectionSettings>();
						row = xUo.I();
						row.mq("X", "X");
						rows.Add(row);
						source = this.ResolveSource("Disable");
						result = new xYr(rows, source.Y(), this.N, this);
					} else {
						result = this.ExecuteQuery();
					}
				}
			}
			return result;
		}

		protected internal CommandResult WrapWithCache(CacheConnection cache, CommandResult result) {
			string table;
			SqlStatement query;
			ColumnDescriptor[] columns;
			bool dropExisting, flagB, flagC;
			CommandResult wrapped;
			// With no cache, no select part or a blank W(), the result is returned unwrapped.
			bool skip = cache == null || this.c.M() == null || StringUtil.pb(this.c.M().W());
			if (!skip) {
				table = xYY.E(this.c.M().W());
				query = SqlStatement.Q("SELECT * FROM [" + table + "]");
				query = jU.V(query, result);
				columns = result.sU();
				// Copies each result column's schema onto the same position in the rewritten
				// query's column list, so that query must have at least as many columns as the
				// result.
				for (int i = 0; i < columns.Length; i++) {
					ColumnNode column = query.M().TU().Y(i);
					ColumnSchemaRow schemaRow = new ColumnSchemaRow(columns[i]);
					column.S(schemaRow);
				}
				dropExisting = cache.k().x();
				flagB = cache.k().I();
				flagC = cache.k().n();
				// The existing table is removed before F registers the new one, using the flags
				// read once from cache.k().
				if (dropExisting) {
					cache.O(table);
				}
				cache.F(table, query.Y(), result.sU(), flagC, flagB, null);
				try {
					// Each row read goes to cache.n and the end status to cache.E; if building the
					// wrapper throws, E(false) is signalled and the plain result is returned.
					wrapped = new xYN(result, r => cache.n(r), status => cache.E(status));
				} catch (Exception) {
					cache.E(false);
					wrapped = result;
				}
			} else {
				wrapped = result;
			}
			return wrapped;
		}

		protected internal CommandResult LoadFromCache() {
			CacheSession session = this.N.xF();
			jb store = session.bko;
			CommandResult result = store.E(this);
			return result;
		}

		protected internal SqlStatement GetSource() {
			SqlStatement source = this.ResolveSource(null);
			return source;
		}

		/// <summary>
		/// Dy() runs first, and the column list is taken from c before any jU.P rewrite. When the
		/// first column has no k() value and the scope (t, or an empty Scope) has an L() value, a
		/// parser built with the given mode rewrites the statement part in place.
		/// </summary>
		protected internal SqlStatement ResolveSource(string mode) {
			this.Dy();
			SqlStatement source = this.c;
			ExpressionList<ColumnNode> columns = this.c.Y().TU();
			Scope scope;
			xFW rules;
			StatementParser parser;
			bool skip = this.c.M() == null || !this.c.M().d();
			if (!skip) {
				source = jU.P(this.c, this);
			}
			skip = columns.t() <= 0 || columns.Y(0).k() != null;
			if (!skip) {
				scope = this.t;
				if (scope == null) {
					scope = new Scope("");
				}
				if (scope.L() != null) {
					rules = new xFW(this.N);
					rules.F(mode);
					rules.t(this.c, base.I);
					parser = new StatementParser(this.N, rules, scope.g(), scope.Y(), scope.L(), base.I);
					source.Y().Tb(parser);
				}
			}
			return source;
		}

		protected internal bool IsCacheAvailable() {
			bool offline = this.N.c("offline", false);
			CacheSession session = this.N.xF();
			// The cache is used only with a store present, not offline, no HasFlagValue2 flag on
			// B, and a select part with no GG() entries.
			bool available = session.bko != null && !offline && !CacheFlagHelper.HasFlagValue2(this.B)
				&& this.c.M() != null && !(this.c.M().GG().t() > 0);
			return available;
		}
	}
}
