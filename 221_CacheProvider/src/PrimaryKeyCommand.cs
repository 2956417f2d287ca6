/*
 * A TempTableCommand variant keyed on the V() part. Prepare skips the update-column validation.
 * Because CreateTempSource returns null, PrepareTempTable always takes the pF rewrite and key
 * validation path, unless V().P() exists or NativeKeyUpdates is set.
 */
namespace CacheProvider {
	internal sealed class PrimaryKeyCommand : TempTableCommand {
		protected internal override void Prepare() {
			this.u();
			bool changed = this.ApplyTransforms();
			if (changed) {
				this.t = this.g();
			}
			this.PrepareTempTable();
		}

		protected internal override bool HasResultTable() {
			bool has = this.c != null && this.c.V() != null && this.c.V().P() != null;
			return has;
		}

		protected internal override SqlStatement CreateTempSource() {
			SqlStatement query = null;
			return query;
		}

		protected internal override string BuildUpdateSql(ExpressionList<ColumnNode> keys, ColumnDescriptor[] columns) {
			string sql = null;
			return sql;
		}

		protected internal override string BuildFilterSql(ExpressionList<ColumnNode> keys) {
			string sql = null;
			return sql;
		}
	}
}
