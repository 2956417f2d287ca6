/*
 * Index node; arguments arrive in the order keyed, unique and are passed on in the base's order
 * unique, keyed, and descending is always false.
 */
using System;

namespace QueryEngine {
	internal sealed class RootSchemaNode : SchemaNode2 {
		public RootSchemaNode(NodeList<ColumnDefinition> columns, bool keyed, bool unique) : base(ColumnCategory.Index, columns, unique, keyed, false) {
		}
	}
}
