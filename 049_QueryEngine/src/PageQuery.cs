/*
 * Column node built from a column reference or expression and tied to a relation, using the
 * constant marker and a shared empty field; the internal constructor reuses the name as alias.
 */
using System;

using QueryEngine;

namespace QueryEngine
{
	internal class PageQuery: ColumnNode {
		internal PageQuery(ColumnRef column, IRelation relation, String name):
			this(column, relation, name, name) {
		}

		protected PageQuery(ExpressionBase expression, IRelation relation, String name, String alias):
			base(expression, expression, name, EmptyField, alias, ColumnNodeBase.ConstantMarker, relation) {
		}

		protected PageQuery(PageQuery source):
			base((Record)source) {
		}

		protected override ColumnNodeBase CloneEmpty() {
			ColumnNodeBase result = new PageQuery(this);
			return (result);
		}

		private static QueryField EmptyField = new QueryField(ColumnNodeBase.ConstantMarker);
	}
}
