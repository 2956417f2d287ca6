/*
 * Renders SQL fragments for one dialect: table and column renames, column definitions, primary key
 * lists and quoted identifiers. Identifier quoting takes two steps: RenderConcat doubles each
 * occurrence of the quote character, then quoteTemplate applies the identifier pattern. The
 * rendering methods build names through QuoteIdentifier or QuoteQualifiedName. Methods that do not
 * recognize their input return null or defer to the base class.
 */
namespace QueryEngine
{
    using System;
    internal class SqliteDialect2 : SqlDialect2
    {
        // Fields
        private static ReplacementTemplate quoteTemplate = new ReplacementTemplate("\"{0}\"", "@{0}", false, true, false, false, false);

        // Methods
        public virtual string RenderExpr(IQueryNode node) {
            // Only an ALTER whose spec is a ColumnCondition is handled. It produces RENAME TABLE
            // old TO new with both names qualified and quoted, and the old name is left out if the
            // statement has no table. Anything else returns null.
            if (node is AlterTableStatement2) {
                AlterTableStatement2 alter = (AlterTableStatement2)node;
                QueryNode spec = alter.GetSpec();
                if (spec is ColumnCondition) {
                    ColumnCondition rename = (ColumnCondition)spec;
                    TextBuilder builder = new TextBuilder();
                    builder.Append("RENAME TABLE ");
                    if (node.GetTable() != null) {
                        builder.Append(this.QuoteQualifiedName(node.GetTable()));
                    }
                    builder.Append(" TO ");
                    builder.Append(this.QuoteQualifiedName(rename.GetTarget()));
                    return builder.ToString();
                }
            }
            return null;
        }

        public override string RenderJoin(ColumnDefinition2 column) {
            TextBuilder builder = new TextBuilder();
            builder.Append(this.QuoteIdentifier(column.Name));
            builder.Append(" ").Append(ColumnTypeFormatter.Format(column.DataType, column.Size, column.Scale));
            // A primary key column is written NOT NULL even if it is marked nullable. IDENTITY is
            // emitted without the spec's text whenever IdentitySpec is non-empty, while
            // DefaultValue is appended verbatim, e.g. DEFAULT 0.
            if (!column.IsNullable || column.IsPrimaryKey) {
                builder.Append(" NOT NULL");
            }
            if (column.IsUnique) {
                builder.Append(" UNIQUE");
            }
            if (!StringUtil.IsNullOrEmpty(column.IdentitySpec)) {
                builder.Append(" IDENTITY");
            }
            if (!StringUtil.IsNullOrEmpty(column.DefaultValue)) {
                builder.Append(" DEFAULT ").Append(column.DefaultValue);
            }
            return builder.ToString();
        }

        public override string RenderList(ColumnList<ColumnDefinition2> columns) {
            TextBuilder builder = new TextBuilder();
            ItemSequence<ColumnDefinition2> enumerator = columns.Enumerate();
            try {
                while (enumerator.MoveNext()) {
                    ColumnDefinition2 current = enumerator.Current;
                    // Only primary key columns are listed, comma-separated in declaration order.
                    // If there are none, the builder stays empty and the base rendering is used.
                    // Key columns a and b give PRIMARY KEY( followed by both quoted names and a
                    // closing parenthesis.
                    if (current.IsPrimaryKey) {
                        if (builder.GetLength() > 0) {
                            builder.Append(", ");
                        }
                        builder.Append(this.QuoteIdentifier(current.Name));
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            if (builder.GetLength() <= 0) {
                return base.RenderList(columns);
            }
            builder.Insert(0, "PRIMARY KEY(");
            builder.Append(")");
            return builder.ToString();
        }

        public override string RenderAlterAction(QueryNodeBase action) {
            if (action is QueryNode) {
                QueryNode node = (QueryNode)action;
                if (ActionKind.Rename == node.GetKind()) {
                    TextBuilder builder = new TextBuilder();
                    builder.Append(" RENAME ");
                    // A node of kind Rename is cast to RenameColumnSpec, so any other node type
                    // with that kind raises InvalidCastException. The output begins with a space:
                    // RENAME, the quoted old name, TO, and the quoted new name.
                    RenameColumnSpec spec = (RenameColumnSpec)action;
                    builder.Append(this.QuoteIdentifier(spec.GetOldColumn().GetName()));
                    builder.Append(" TO ");
                    builder.Append(this.QuoteIdentifier(spec.GetNewColumn().GetName()));
                    return builder.ToString();
                }
            }
            return null;
        }

        public override string RenderConcat(string value, string openQuote, string closeQuote) {
            // Null or empty values return unchanged, as does any value when either quote string is
            // empty. A null quote switches both quotes to a double quote.
            if (StringUtil.IsNullOrEmpty(value)) {
                return value;
            }
            if (((openQuote != null) && (0 == openQuote.Length)) || ((closeQuote != null) && (0 == closeQuote.Length))) {
                return value;
            }
            if ((openQuote == null) || (null == closeQuote)) {
                openQuote = "\"";
                closeQuote = "\"";
            }
            // Only the first character of closeQuote is escaped, by doubling it, and the value is
            // not wrapped. Example: a"b with a double-quote closer becomes a""b.
            char ch2 = closeQuote[0];
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < value.Length; i++) {
                char ch3 = value[i];
                if (ch3 == ch2) {
                    builder.Append(ch3);
                }
                builder.Append(ch3);
            }
            return builder.ToString();
        }

        public override ReplacementTemplate GetFormat() {
            return quoteTemplate;
        }

        private string QuoteQualifiedName(QueryField name) {
            TypedList<string> parts = new TypedList<string>();
            string[] strArray = name.GetNameParts();
            for (int i = 0; i < strArray.Length; i++) {
                string str;
                if (strArray[i] != null) {
                    str = this.QuoteIdentifier(strArray[i]);
                    // Non-null parts at indices 0 to 2 are appended in order, and any part at
                    // index 3 or later is inserted at position i - 3, ahead of the others.
                    // Example: parts a, b, c, d join in the order d, a, b, c, separated by the Dot
                    // token's text. Null parts are dropped, which shifts later insert positions.
                    if (i < 3) {
                        parts.Add(str);
                    } else {
                        parts.InsertAt((i - 3), str);
                    }
                }
            }
            return StringUtil.JoinList(SqlToken.Dot.text, parts);
        }

        private string QuoteIdentifier(string identifier) {
            // Escapes embedded double quotes first, then applies quoteTemplate to the escaped
            // text.
            return quoteTemplate.Apply(this.RenderConcat(identifier, "\"", "\""));
        }
    }
}
