/*
 * Turns a filter condition into a ProjectionNode that bounds which key level and names the
 * condition allows. Resolve walks the condition tree: equality or IN comparisons on
 * parent-reference or key columns become bounded nodes, And and Or merges combine their children's
 * nodes, and anything else becomes an unbounded node carrying the condition. Initialize must run
 * before the getters, because they all read the node it stores.
 */
namespace App.Counters {
    internal class ProjectionResolver {
        private ProjectionNode current;

        private SchemaRegistry registry;

        private KeyIndex<string, ColumnInfo2> tables;

        private SchemaSource schema;

        public ProjectionResolver(SchemaRegistry registry, KeyIndex<string, ColumnInfo2> tables) {
            this.registry = registry;
            this.tables = tables;
        }

        public ProjectionNode GetCurrentNode() {
            ProjectionNode result = this.current;
            return result;
        }

        public bool HasPosition() {
            bool result = this.current.isBounded;
            return result;
        }

        public int GetPosition() {
            int result = this.current.position;
            return result;
        }

        public string[] GetNames() {
            string[] result = this.current.GetNames();
            return result;
        }

        public ColumnValue GetSource() {
            ColumnValue result = this.current.source;
            return result;
        }

        public void Initialize(SchemaSource schema, ColumnValue condition) {
            this.schema = schema;
            this.current = Resolve(condition);
        }

        private ProjectionNode Resolve(ColumnValue value) {
            if (value is EqualityCriteria) {
                EqualityCriteria criteria = (EqualityCriteria) value;
                ColumnBinding column = null;
                ColumnValue operand = null;
                bool columnOnLeft = true;
                // The column may be on either side of the comparison; a comparison without a
                // column operand stays unbounded.
                if (criteria.k() is ColumnBinding && criteria.o() != null) {
                    column = (ColumnBinding) criteria.k();
                    operand = criteria.o();
                } else if (criteria.o() is ColumnBinding && criteria.k() != null) {
                    column = (ColumnBinding) criteria.o();
                    operand = criteria.k();
                    columnOnLeft = false;
                } else {
                    return ProjectionNode.FromSource(value);
                }

                // IN is accepted only with the column on the left, while equality is accepted
                // either way.
                bool supported = criteria.m() == ComparisonOperator.Equal || columnOnLeft && criteria.m() == ComparisonOperator.In;
                if (!supported) {
                    return ProjectionNode.FromSource(value);
                }

                string columnName = column.y();
                TableReference table = ResolveTable(column.cf());
                ColumnInfo2 info = FindField(table);
                if (info == null) {
                    return ProjectionNode.FromSource(value);
                }
                if (!info.t(columnName)) {
                    return ProjectionNode.FromSource(value);
                }

                // A parent reference bounds the level above the key depth. For example, depth 2
                // gives position 1, while a key column gives 2.
                int depth = registry.CountRootKeys(table.S());
                ColumnDefinition definition = info.F(columnName);
                ProjectionNode node;
                if (CouchbaseContext.IsParentReference(definition)) {
                    node = ProjectionNode.FromExclusiveIndex(depth);
                } else if (CouchbaseContext.IsKeyColumn(definition)) {
                    node = ProjectionNode.FromIndex(depth);
                } else {
                    return ProjectionNode.FromSource(value);
                }

                if (operand is ArrayExpression) {
                    ArrayExpression array = (ArrayExpression) operand;
                    ColumnValue[] items = array.g();
                    for (int index = 0; index < items.Length; index++) {
                        ColumnValue item = items[index];
                        ExpressionInfo literal = item.cY();
                        // One null or non-literal item leaves the whole IN comparison unbounded
                        // rather than dropping that item.
                        if (literal == null || literal.F() == ValueKind.Null) {
                            return ProjectionNode.FromSource(value);
                        }
                        string name = literal.L("");
                        node.AddName(name);
                    }
                } else {
                    ExpressionInfo literal = operand.cY();
                    if (literal == null || literal.F() == ValueKind.Null) {
                        return ProjectionNode.FromSource(value);
                    }
                    string name = literal.L("");
                    node.AddName(name);
                }
                return node;
            } else if (value is IMergeNode) {
                IMergeNode merge = (IMergeNode) value;
                // Both children are resolved first, and the result reuses the left node, so the
                // right node's state is merged into it.
                ProjectionNode left = Resolve(merge.E());
                ProjectionNode right = Resolve(merge.L());
                if (merge.C() == MergeKind.And) {
                    left.UnionWith(right, merge);
                } else {
                    left.IntersectWith(right, merge);
                }
                return left;
            }

            return ProjectionNode.FromSource(value);
        }

        private TableReference ResolveTable(TableReference table) {
            TableReference result = CouchbaseContext.ResolveTableOrDefault(schema, table);
            return result;
        }

        protected internal ColumnInfo2 FindField(TableReference table) {
            if (table.LK()) {
                return null;
            }

            // The key passed to tables.r is lower-cased, so entries in tables need lower-case keys
            // to match.
            var result = tables.r(table.S().ToLower());

            return result;
        }
    }
}
