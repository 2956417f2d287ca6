/*
 * Rewrites query expression nodes so that a column whose definition has an "other:bsonpath"
 * attribute is referenced by a dotted field path, and table references are qualified with the
 * catalog and a default schema. CO(Document) handles group, wildcard and column nodes. It sends
 * any table part through CO(QueryShape) before delegating to the base rewrite, and it takes column
 * definitions from the mapping cursor.
 */
namespace ApiScript.Translation {
    using System;

    /**
     * Rewrites column and table references so that they address the BSON paths of the fields.
     */
    internal sealed class BsonPathRewriter : RequestBuilder {
        private readonly string catalog;
        private readonly string schema;
        private readonly Cursor mapping;

        public BsonPathRewriter(Cursor mapping, string catalog, string schema) {
            this.catalog = catalog;
            this.mapping = mapping;
            this.schema = schema;
        }

        /**
         * Replaces a column that has a BSON path by a reference to that path.
         */
        protected override Document CO(Document node) {
            QueryShape table;
            Document rewritten;
            ColumnDefinition column;
            string bsonPath, path;
            ValueWrapper wrapper;
            Document result;
            // Group expressions go to the base rewrite without any column lookup.
            if (node is GroupExpression) {
                result = base.CO(node);
            } else if (node is WildcardExpression) {
                if (node.RN() != null) {
                    table = CO(node.RN());
                    rewritten = new WildcardExpression(table);
                    rewritten.o(node.b());
                    result = base.CO(rewritten);
                } else {
                    result = base.CO(node);
                }
            } else {
                // The definition found for node.K() is used right away, so every non-group,
                // non-wildcard node must have one in mapping.
                column = this.mapping.n(node.K());
                if (column.Wx("other:bsonpath") != null) {
                    bsonPath = column.Wx("other:bsonpath");
                    path = ToFieldPath(bsonPath);
                    if (node.RM() != null) {
                        rewritten = new ColumnReference(path, node.RM());
                    } else {
                        rewritten = new ColumnReference(path, node.n());
                    }
                    wrapper = new ValueWrapper(column);
                    // The replacement is returned without calling base.CO, so it is not rewritten
                    // further; the wrapped column definition travels with it.
                    rewritten.o(wrapper);
                    result = rewritten;
                } else if (node.RN() != null) {
                    table = CO(node.RN());
                    // The column is rebuilt around the qualified table, passing on its other
                    // parts, before the base rewrite runs.
                    rewritten = new ColumnReference(table, node.K(), node.n(), node.RM(), node.j());
                    rewritten.o(node.b());
                    result = base.CO(rewritten);
                } else {
                    result = base.CO(node);
                }
            }
            return result;
        }

        /**
         * Qualifies a table reference with the catalog and the default schema.
         */
        protected override QueryShape CO(QueryShape table) {
            Hzk state = bfl.A();
            QueryShape result;
            // In Native projection mode the table is kept as written. Otherwise it is rebuilt with
            // the catalog and, when table.n() is null, with the rewriter's schema.
            if (state != null && state.A == ProjectionMode.Native) {
                result = table;
            } else {
                result = QueryShape.d(table.K(), table.n() != null ? table.n() : schema, this.catalog).r(table.E()).d();
            }
            return result;
        }

        /**
         * Turns a BSON path into a dotted field path without the "$" segments.
         */
        private static string ToFieldPath(string bsonPath) {
            object[] parts = new object[0];
            try {
                parts = StringHelper.kT(bsonPath, '.');
            } catch (Exception) {
                // An unparsable path yields an empty field path.
            }
            PathBuilder builder = new PathBuilder();
            for (int i = 0; i < parts.Length; i++) {
                object part = parts[i];
                // Segments equal to "$" are dropped and a "." goes only between kept segments. So
                // parts "$", "a", "b" give "a.b", and zero parts give an empty string.
                if (!part.Equals("$")) {
                    if (builder.c() > 0) {
                        builder.MN(".");
                    }
                    builder.MN(part);
                }
            }
            return builder.ToString();
        }
    }
}
