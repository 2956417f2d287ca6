/*
 * The standard query command. Prepare rewrites c and attaches column metadata from a WrappedStage,
 * and ApplyTransforms evaluates a constant Ti() condition and applies settings and table-reference
 * rewrites. ExecuteQuery sends c through the pipeline. PrepareResult optionally wraps the result
 * for the cache and records it in a CacheCommandTrace kept on N.
 */
using System;

namespace CacheProvider {
	internal class ProviderCommand : CommandBase2 {
		protected internal override void Prepare() {
			base.Prepare();
			IPipeline stage;
			ColumnDescriptor[] columns;
			WrappedStage wrapped;
			Scope scope;
			// When none of these six statement parts is present, no rewriting or column lookup
			// happens.
			bool plain = this.c.M() == null && this.c.n() == null && this.c.uu() == null && this.c.V() == null && this.c.uC() == null && this.c.uL() == null;
			if (!plain) {
				new pp(this.N).P(this.c);
				stage = this.N.V();
				columns = null;
				// Walks the stage chain through DZ() to the first WrappedStage, where a fresh
				// WrappedStage bound to N looks up columns for the scope; any error leaves columns
				// null, and pj still receives them.
				while (stage != null) {
					if (stage is WrappedStage) {
						try {
							wrapped = new WrappedStage(null);
							wrapped.Dq(this.N);
							scope = this.c.Y().Tb();
							if (scope != null) {
								columns = wrapped.A(scope.g(), scope.Y(), scope.L());
							}
						} catch (Exception) {
						}
						break;
					}
					stage = stage.DZ();
				}
				new pj(columns).P(this.c);
			}
		}

		protected internal override void CheckRowLimit() {
			base.CheckRowLimit();
			// Statements with GG() entries need join support; otherwise error 402 is thrown.
			bool allowed = this.c.M() == null || this.c.M().GG().t() <= 0 || ConnectorRegistry.ProviderSettings.n(SettingKey.SupportsJoins);
			if (!allowed) {
				throw ProviderErrors.O(402);
			}
		}

		protected internal override void Finish() {
			base.Finish();
		}

		protected internal override CommandResult PrepareResult(CommandResult result) {
			result = base.PrepareResult(result);
			CacheSession session = this.N.xF();
			CacheCommandTrace trace;
			string table;
			// Caching needs both the autocache option and CacheEnabled; a SelectQuery for which
			// xmb.a is true is left unwrapped.
			bool skip = !this.N.c("autocache", false) || !this.CacheEnabled;
			if (!skip) {
				skip = !(this.c.Y() is SelectQuery) || !xmb.a((SelectQuery)this.c.M());
				if (skip) {
					result = this.WrapWithCache(session.bkn, result);
				}
			}
			trace = this.N.L();
			// One trace is kept on N. It is created only on first use and named after t.L() when t
			// is set.
			if (trace == null) {
				table = this.t == null ? null : this.t.L();
				trace = new CacheCommandTrace(this.N, table, this.c);
				this.N.W(trace);
			}
			trace.a(result);
			return result;
		}

		protected internal override CommandResult ExecuteQuery() {
			IPipeline pipeline = this.N.V();
			xqt statement = new xqt(this.c, this.Dv());
			int limit = this.Dr();
			CommandResult result = pipeline.e(statement, this.e, limit);
			return result;
		}

		public override bool ApplyTransforms() {
			base.ApplyTransforms();
			bool changed = false;
			TypedValue value;
			xKG builder;
			SettingValues settings;
			KeyNode previous;
			SqlStatement rewritten;
			bool skip = this.c.M() == null;
			if (!skip) {
				xmL.V(this.c.M());
			}
			skip = this.c.M() == null;
			if (!skip) {
				xmL.P(this.c.M().TU());
			}
			// EvaluateConstantWhere defaults to on. A boolean false condition sets B to 2, while a
			// condition equal to true is dropped by re-rendering the select without it.
			skip = !ConnectorRegistry.ProviderSettings.j(SettingKey.EvaluateConstantWhere, true) || this.c.M() == null || this.c.M().Ti() == null || !this.c.M().Ti().HasValue();
			if (!skip) {
				value = this.c.M().Ti().ResolveValue();
				skip = value.GetKind() != ValueKind.Boolean || value.GetBool(true);
				if (!skip) {
					this.B = 2;
				} else {
					skip = !value.Equals(true);
					if (!skip) {
						builder = xKG.I();
						builder.B(this.c.M());
						builder.d(null);
						this.DT(SqlStatement.Q(builder.R()));
						changed = true;
					}
				}
			}
			settings = CommandBase.S();
			skip = settings == null;
			if (!skip) {
				previous = this.c.Y();
				// A failure while applying the settings is logged as a warning at level 2 and not
				// rethrown; it counts as a change only if c.Y() is afterwards a different object.
				try {
					this.c.k(settings);
				} catch (Exception ex) {
					ConnectionContext context = this.N;
					string format = "Warning: {0}";
					object[] args = new object[1] {
						StringUtil.gW(ex)
					};
					context.vH(StringFormatter.V(format, args), 2);
				}
				skip = previous == this.c.Y();
				if (!skip) {
					changed = true;
				}
			}
			// c is rewritten by jU.P only when RewriteTableReferences is on and t has a name, and
			// only a result that is not equal replaces it.
			skip = !ConnectorRegistry.ProviderSettings.j(SettingKey.RewriteTableReferences, false) || this.t == null || StringUtil.pb(this.t.L());
			if (!skip) {
				rewritten = jU.P(this.c, this);
				skip = rewritten.Equals(this.c);
				if (!skip) {
					changed = true;
					this.DT(rewritten);
				}
			}
			// The subclasses' Prepare methods recompute t from g() when this is true.
			return changed;
		}
	}
}
