/*
 * Builds the text of INSERT, SET-clause and UPDATE statements from fixed keywords and parts of the
 * parsed statement. BuildInsert turns each column/value entry into one field of a single-quoted
 * JSON document that follows VALUE. The type code of each field comes from the value itself or
 * from the column metadata given to the constructor. A failure on any entry is held in the exc
 * field until every entry has been read, and then it is thrown.
 */
using System;

namespace QueryEngine {
    internal class DmlStatementBuilder : TextHelper {
        public DmlStatementBuilder(SqlDialect tableAccessor, ColumnMetadataCollection cdList) : base(tableAccessor) { columns = cdList; }
        public override string BuildInsert() {
            SqlBuilder init = new SqlBuilder();
            /*INSERT INTO*/
            init.Py(((UnaryExpression)y).I()).Py(" INTO ");

            /*table name*/
            if (r.C() > 0) {
                init.Py(r.ToString()).Py(" ");
            }

            ExpressionBuilder tmp = new ExpressionBuilder();
            tmp.B('\'');
            tmp.M(false);

            /*String with { KEY : VALUE }*/
            IExpressionEnumerator<Expression> entries = y.fJ().fr();
            try {
                while (entries.MoveNext()) {
                    Expression entry = entries.Current;

                    try {
                        MarkerStyle value = entry.fG().fr();
                        String initialVal = value.Q(null);
                        int typeOfVal = DynamoDbHelper.GetMappedCode(value.U());
                        // Values whose mapped code is dgr or dgt keep that code. Any other value
                        // takes its type from the matching Insert column metadata, so a typed
                        // column wins over the literal's own kind. When no column matches, the
                        // value's own code stays.
                        if (typeOfVal != TypeMap<TypeKind>.dgr && typeOfVal != TypeMap<TypeKind>.dgt) {
                            IColumnInfo curDoc = (IColumnInfo)DynamoDbHelper.FindAttribute(columns, entry.e(), OperationType.Insert).Q(1);
                            if (curDoc != null) {
                                typeOfVal = DbUtilities.MapTypeCode(curDoc.mm(), TypeMap<TypeKind>.k);
                            }
                        }
                        // Each field is keyed as $json.<column name>, so a column named price
                        // becomes $json.price. The field carries the raw value text and the type
                        // code chosen above.
                        tmp.Y("$json." + entry.e(), initialVal, typeOfVal);
                    } catch (CdcException ey) {
                        // Only the last failed entry is kept, and that entry is left out of the
                        // document. The remaining entries are still read, then the kept failure is thrown.
                        exc = ey;
                    }
                }
            } finally {
                entries?.Dispose();
            }
            // exc is cleared before the throw, so a later BuildInsert on this builder does not
            // rethrow an old failure.
            if (exc != null) {
                CdcException failed = exc;
                exc = null;
                throw failed;
            }

            init.Py(" VALUE ");
            init.Py(StringUtil.wq(tmp.ToString(), false));

            return init.ToString();
        }
        /// <summary>
        /// Each entry starts with ' SET ', and entries after the first are preceded by an extra
        /// space. With names and values as Dk and VC return them, entries a = 1 and b give ' SET a
        /// = 1  SET b'. An entry without a value gets only its name, and a null list yields an
        /// empty string.
        /// </summary>
        public override string BuildSetClause(NodeList<Expression> set) {
            SqlBuilder set_build = new SqlBuilder();
            if (set != null) {
                IExpressionEnumerator<Expression> entries = set.fr();
                try {
                    while (entries.MoveNext()) {
                        Expression entry = entries.Current;
                        if (set_build.C() > 0) {
                            set_build.Py(" ");
                        }
                        if (entry.fG() != null) {
                            set_build.Py(" SET ").Py(base.Dk(entry)).Py(" = ").Py(VC(entry.fG()));
                        } else {
                            set_build.Py(" SET ").Py(base.Dk(entry));
                        }
                    }
                } finally {
                    entries?.Dispose();
                }
            }

            return set_build.ToString();
        }
        public override string BuildUpdate() {
            SqlBuilder Update = new SqlBuilder();

            /*UPDATE <table_name>*/
            Update.Py("UPDATE ").Py(r.ToString());
            /*SET ... <column_name> = <expression> ...*/
            Update.Py(esu.ToString());
            /*FROM <fl.fn>*/
            if (N.C() > 0) {
                Update.Py(" FROM ").Py(N);
            }
            /*WHERE <condition>*/
            if (m.C() > 0) {
                Update.Py(" WHERE ").Py(m);
            }

            return Update.ToString();
        }

        /// <summary>
        /// Column metadata, used only to look up the type of each inserted column.
        /// </summary>
        private ColumnMetadataCollection columns;
        private CdcException exc = null;
    }
}
