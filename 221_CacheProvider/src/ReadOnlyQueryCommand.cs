/*
 * Runs a non-SELECT statement and reports its affected-row count. Prepare applies the transforms.
 * Execute refuses to run on a readonly connection unless N.B() allows it, sends either blb or c to
 * the pipeline, tells the cache store which table was touched, and returns the rows and count.
 * PrepareResult then stores a CacheCommandTrace for the command on N.
 */
using System;

namespace CacheProvider {
	internal class ReadOnlyQueryCommand : CommandBase {
		private int affectedRows = 0;

		protected internal override CommandResult Execute() {
			IPipeline pipeline;
			CommandResult result;
			xqt statement;
			CommandResult output;
			bool allowed = !this.N.c("readonly", false) || this.N.B();
			if (!allowed) {
				throw ExceptionFactory.S("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
			}
			pipeline = this.N.V();
			if (this.blb != null) {
				result = pipeline.e(this.blb, this.e, this.B);
			} else {
				// Without blb, t is recomputed from g() before the statement is built, so
				// NotifyCacheChanged uses the current target.
				this.t = this.g();
				statement = new xqt(this.c, this.D);
				result = pipeline.e(statement, this.e, this.B);
			}
			this.affectedRows = result == null ? 0 : result.sN();
			this.NotifyCacheChanged();
			try {
				output = new RowCountResult(result == null ? new EntityList<ConnectionSettings>() : this.ReadRows(result),
					this.affectedRows);
			} finally {
				try {
					result.sb();
				} catch (Exception) {
				}
			}
			return output;
		}

		protected internal override void Prepare() {
			this.u();
			bool changed = this.ApplyTransforms();
			if (changed) {
				this.t = this.g();
			}
		}

		protected internal override void CheckRowLimit() {
			base.CheckRowLimit();
		}

		protected internal override CommandResult PrepareResult(CommandResult result) {
			result = base.PrepareResult(result);
			CacheCommandTrace trace = new CacheCommandTrace(this.N, this.t.L(), this.c);
			ji info;
			EntityList<ConnectionSettings> rows;
			ConnectionSettings[] stored;
			// When HasResultTable holds and a LastResultInfo entry exists, the rows stored under
			// it replace the result rows and the affected count is kept.
			bool collect = this.HasResultTable() && result is RowCountResult;
			if (collect) {
				info = this.N.k();
				if (info.n("LastResultInfo")) {
					rows = new EntityList<ConnectionSettings>();
					stored = this.N.k().P("LastResultInfo");
					if (stored != null) {
						for (int i = 0; i < stored.Length; i++) {
							rows.Add(stored[i]);
						}
					}
					result = new RowCountResult(rows, result.sN());
				}
			}
			if (result is RowCountResult) {
				trace.d(new RowCountResult((RowCountResult)result));
			}
			this.N.W(trace);
			return result;
		}

		public override bool ApplyTransforms() {
			bool rewritten, changed;
			bool hasTables = !(null == base.I);
			if (!hasTables) {
				// base.I is filled from N.W only while it is still null.
				base.I = this.N.W(this.g(), null, null);
			}
			rewritten = new pp(this.N).P(this.c);
			if (rewritten) {
				this.DT(this.c);
			}
			changed = base.ApplyTransforms();
			return changed;
		}

		/// <summary>
		/// Subclasses override this to test their own statement part; in TempTableCommand a true
		/// value stops the key-query path.
		/// </summary>
		protected internal virtual bool HasResultTable() {
			bool has = this.c != null && this.c.n() != null && this.c.n().g() != null;
			return has;
		}

		private EntityList<ConnectionSettings> ReadRows(CommandResult result) {
			EntityList<ConnectionSettings> rows;
			ConnectionSettings row;
			object value;
			string name, text;
			// xYr results already hold their rows. Other results are read to the end, with each
			// value stored as text under the column's F() name and null kept as null.
			if (result is xYr) {
				rows = ((xYr)result).F();
			} else {
				rows = new EntityList<ConnectionSettings>();
				while (result.so()) {
					row = xUo.I();
					ColumnDescriptor[] columns = result.sU();
					for (int i = 0; i < columns.Length; i++) {
						ColumnDescriptor column = columns[i];
						value = result.se(column.E());
						name = column.F();
						text = null;
						if (value != null) {
							text = value.ToString();
						}
						row.mq(name, text);
					}
					rows.Add(row);
				}
			}
			return rows;
		}

		private void NotifyCacheChanged() {
			CacheSession session = this.N.xF();
			// Reports table t.L() to the cache store; without a store nothing happens.
			if (session.bko != null) {
				session.bko.L(this.t.L());
			}
		}
	}
}
