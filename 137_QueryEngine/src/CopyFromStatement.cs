/*
 * COPY ... FROM STDIN statement for a table with an optional column list. Its SQL text is built
 * once in the constructor and returned by ToString.
 */
using System;
using System.Web;
using System.Security.Cryptography;
namespace QueryEngine {
    internal
    class CopyFromStatement: DbObject {
        private string copySource;

        private string copyOptions;

        private string text;

        private NodeList<Expression> columns;

        public CopyFromStatement(TableInfo table, NodeList<Expression> columns, string copySource, string copyOptions, EmptyDialect dialect): base(dialect) {
            Table = table;
            this.columns = columns;
            this.copySource = copySource;
            this.copyOptions = copyOptions;
            // The text is fixed here, so it reflects only the values passed at construction.
            this.text = BuildText();
        }

        public override void Accept(IVisitor visitor) {
        }

        /// <summary>
        /// The clone shares the table, column list and strings, and rebuilds the same text.
        /// </summary>
        public override object Clone() {
            object result = new CopyFromStatement(Table, columns, copySource, copyOptions, Dialect);
            return result;
        }
        private string BuildText() {
            SqlBuilder builder = new SqlBuilder();
            builder.Append("COPY ").Append(Table.Quote('"'));
            // The column list is written only when it is non-empty and its first item is not a
            // projection clause. Names are joined with a comma and a space, without quoting.
            // Example: columns a and b with options CSV give COPY, then the quoted table name,
            // then (a, b) FROM STDIN WITH CSV.
            if (columns != null) {
                if (columns.Count() > 0) {
                    if (!((object)columns.ItemAt(0) is ProjectionClause)) {
                        builder.Append("(");
                        for (int i = 0; i < columns.Count(); i++) {
                            Expression column = columns.ItemAt(i);
                            builder.Append(column.ColumnName());
                            if (i != columns.Count() - 1) {
                                builder.Append(", ");
                            }
                        }
                        builder.Append(")");
                    }
                }
            }
            // Options are appended as given, and a null option string adds nothing after WITH.
            builder.Append(" FROM STDIN WITH " + copyOptions);
            string result = builder.ToString();
            return result;
        }

        public override NodeList<Expression> GetColumns() {
            NodeList<Expression> result = columns;
            return result;
        }

        public override string ToString() {
            string result = this.text;
            return result;
        }
    }
}
