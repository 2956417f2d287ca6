/*
 * Rewrites a query tree so that table and column names go through a NameMapper, and catalog and
 * schema qualifiers are cleared unless the matching fixed flag was set. Column references and
 * wildcards are rebuilt with stripped qualifiers. Each table source is stripped before the base
 * walker rewrites its parts. Name definitions are translated through MapNameParts.
 */
namespace QueryRewriting {
	internal class NameMappingRewriter : SqlTreeRewriter {
		protected internal NameMapper nameMapper = null;
		private bool fixedCatalog = false;
		private bool fixedSchema = false;
		public NameMappingRewriter(NameMapper md, bool znFixedCatalog, bool znFixedSchema) {
			nameMapper = md;
			fixedCatalog = znFixedCatalog;
			fixedSchema = znFixedSchema;
		}
		protected override Expression2 RewriteExpression(Expression2 item) {
			// WildcardExpression is tested first because a wildcard also converts to
			// ColumnReference. Both branches always build a new node, so the base walker counts
			// every such reference as changed.
			if (item is WildcardExpression) {
				ColumnReference select = (WildcardExpression)item;
				return new WildcardExpression(StripQualifiers(select.TB()));
			} else if (item is ColumnReference) {
				ColumnReference aggAct = (ColumnReference)item;
				if (aggAct.A()) {
					return new ColumnReference(StripQualifiers(aggAct.TB()), aggAct.F(), aggAct.t(), aggAct.TM());
				} else {
					return new ColumnReference(StripQualifiers(aggAct.TB()), aggAct.F(), aggAct.TM());
				}
			} else {
				return base.RewriteExpression(item);
			}
		}
		protected override SelectQuery RewriteTableSource(SelectQuery item) {
			return base.RewriteTableSource(this.StripQualifiers(item));
		}
		protected override global::ColumnDefinition RewriteTableName(global::ColumnDefinition item) {
			if (!StringUtil2.CZ(item.g)) {
				int temp = NameMapper.Ms(item.g);
				bool hasSchema = NameMapper.MQ(temp);
				if (NameMapper.MX(temp)) {
					string[] pair = this.MapNameParts(item.g, item.M, null, item.M, hasSchema);
					item.g = pair[0];
					item.M = pair[2];
					item.I = "";
				} else {
					string tableName = item.M;
					string columnName = item.I;
					string[] pair = this.MapNameParts(item.g, tableName, tableName, columnName, hasSchema);
					item.g = pair[0];
					item.M = pair[1];
					item.I = pair[2];
				}
			}
			return base.RewriteTableName(item);
		}
		/// <summary>
		/// Each name goes through StringUtil2.uB with -1 to get the int IDs that nameMapper.dd
		/// takes. NameMapper.p turns the result into the array that RewriteTableName reads.
		/// </summary>
		protected virtual string[] MapNameParts(string schemaName, string tableName, string aliasTableName, string displayColName, bool catalogAtTop) {
			int tableNameID = StringUtil2.uB(tableName, -1);
			int aliasTableNameID = StringUtil2.uB(aliasTableName, -1);
			int displayColNameID = StringUtil2.uB(displayColName, -1);
			MappedName temp = nameMapper.dd(schemaName, tableNameID, aliasTableNameID, displayColNameID, catalogAtTop);
			string[] ret = NameMapper.p(temp, tableNameID, aliasTableNameID, displayColNameID);
			return ret;
		}
		private SelectQuery StripQualifiers(SelectQuery value) {
			if (value != null) {
				string aTmp = value.GetCatalog();
				string tTmp = value.GetSchema();
				if (!this.fixedCatalog) {
					aTmp = null;
				}
				if (!this.fixedSchema) {
					tTmp = null;
				}
				// Example: with only fixedSchema set, the catalog becomes null and the schema is
				// kept before uQ is consulted. If no rebuild happens, the same instance returns,
				// which the base walker reads as no change.
				if (!StringUtil2.uQ(aTmp, value.GetCatalog()) || !StringUtil2.uQ(tTmp, value.GetSchema())) {
					return SelectQuery.StartQualified(aTmp, tTmp, value.GetName()).N(value.GetAlias()).E(value.GetWhere()).G(value.GetParent()).H(value.GetNestedSource()).m(value.GetSource()).W(value.GetModifiers()).t(value.GetOrdering()).S();
				}
			}
			return value;
		}
	}
}
