/*
 * Tree rewriter that, in the parameterize phase, replaces literal result columns with @-prefixed
 * parameter references and appends the matching typed values to the caller's parameter collection,
 * so that collection grows as a side effect. New parameter names are checked against every name
 * already present so they stay unique. Separately, field references whose column names carry an
 * object suffix are rebuilt with the stripped name.
 */
using System;

namespace QueryEngine {
	internal sealed class ParameterRewriter : SqlTreeRewriter {
		private DataConnection canvasHandler;
		private DataValueCollection parameters;
		/// <summary>
		/// Every name taken so far, seeded from the passed collection. NextParameterName reads it,
		/// and each new name is added to it, so no two parameters share a name.
		/// </summary>
		private TypedList<string> parameterNames;
		public ParameterRewriter(DataConnection canvas, DataValueCollection parameters) {
			this.canvasHandler = canvas;
			this.parameters = parameters;
			this.parameterNames = new TypedList<string>();
			if (this.parameters != null) {
				for (int index = 0; index < this.parameters.GetCount(); index++) {
					this.parameterNames.Add(this.parameters.GetItem(index).GetName());
				}
			}
		}

		protected override QueryField Rewrite(QueryField expression) {
			string cons = expression.GetColumnName();
			if (!StringUtil.IsNullOrEmpty(cons)) {
				string tagname = SchemaHelper.StripObjectSuffix(cons);
				// Rebuild only when stripping changed the name. The alias follows the new name
				// only if it was just the old column name, so a distinct alias is kept.
				if (!StringUtil.EqualsIgnoreCase(cons, tagname)) {
					string refname = expression.GetAlias();
					if (StringUtil.EqualsIgnoreCase(cons, refname)) refname = tagname;
					return new QueryField(expression.GetSchemaName(), expression.GetTableName(), tagname, refname, expression.GetTableRef(), expression.GetParentField(), expression.GetNestedQuery(), expression.GetGroupSpec());
				}
			}
			return base.Rewrite(expression);
		}

		protected override ColumnBase Rewrite(ColumnBase expression) {
			ColumnCollection2 columns = null;
			if (currentPhase == ResolveMode.Parameterize) {
				if (expression is ResultColumn && !expression.HasSubquery() && this.parameters != null) {
					ColumnMeta meta = expression.GetMeta();
					var kind = meta.GetValueKind();
					// Null literals stay inline, and no parameter is created for them.
					if (kind == ValueKind.Null) {
						return expression;
					}
					// For example, with param0 and param1 already taken, this yields param2.
					string paramName = NextParameterName("param", this.parameterNames, 0);
					ResultColumn replacement;
					if (expression.HasExplicitAlias()) {
						replacement = new ResultColumn(expression.GetTable(), expression.GetColumnName(), expression.GetAlias(), new ColumnRef("@" + paramName));
					} else {
						replacement = new ResultColumn(expression.GetTable(), expression.GetColumnName(), new ColumnRef("@" + paramName));
					}
					parameterNames.Add(paramName);
					DataValue value;
					if (kind == ValueKind.Boolean) {
						value = new DataValue(paramName, 3, meta.GetBoolean(false));
					} else if (kind == ValueKind.Number) {
						value = new DataValue(paramName, 8, meta.GetDouble(0.0));
					} else if (kind == ValueKind.String) {
						// String values get type code 16 unless the connection reports a type for
						// this column on the current node's table (suffix stripped). Codes 5 and 6
						// take a date-time value instead of a string.
						int sqlType = 16;
						if (columns == null) {
							string dsn = SchemaHelper.StripObjectSuffix(currentNode.GetTableName());
							columns = canvasHandler.GetColumns(default(string), null, dsn);
						}
						String columnName = expression.GetColumnName();
						if (columns.ContainsColumn(columnName)) {
							sqlType = columns.GetDataTypeByName(columnName);
						}
						if (sqlType == 5 || sqlType == 6)
							value = new DataValue(paramName, sqlType, meta.GetDateTime(DateTimeValue.GetDefault()));
						else
							value = new DataValue(paramName, sqlType, meta.GetString("" /* String.Empty */));
					} else {
						value = new DataValue(paramName, meta.GetValue());
					}
					parameters.Add(value);
					return replacement;
				}
			}
			return base.Rewrite(expression);
		}
		private static String NextParameterName(String prefix, TypedList<string> coll, int no) {
			while (coll.Contains(prefix + no)) {
				no++;
			}
			return prefix + no;
		}
	}
}
