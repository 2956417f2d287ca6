/*
 * Rewrites a parsed query tree for the target store. Column references become their stored path
 * names, WHERE comparisons are adjusted to the column metadata, and table references become quoted
 * table names or table-plus-index names. Visit records the statement's operation type before the
 * base class walks the tree and calls the three Rewrite overloads. During the walk a
 * SecondaryIndexName comparison sets the index name, and comparisons on indexed columns are
 * tallied per index. Callers read these results through GetIndexName, GetIndexCounts and
 * GetIndexMatchCount once the walk is done.
 */
using System;

namespace QueryEngine {
    class ExpressionRewriter : QueryTreeRewriter {
        public ExpressionRewriter(TableList tableList, ColumnMetadataCollection columnList, char separatorChar, bool indexLookup, string tableName) { tables = tableList; columns = columnList; separator = separatorChar; useIndexes = indexLookup; indexName = tableName; realNames = new SyncHashtable<string, int>(); }
        /// <summary>
        /// statementType must be set before the walk, because every FindAttribute call and the
        /// Insert naming choice in the Rewrite overloads read it.
        /// </summary>
        public bool Visit(CommandParameter statement) { statementType = statement.p(); return base.VisitNode(statement); }
        protected override CaptureFilter Rewrite(CaptureFilter expr) {
            // Only comparisons met in the Where stage are changed here. Every other filter goes
            // straight to the base rewrite.
            if (currentStage == ExecutionMode.Where && expr is ComparisonNode) {
                ComparisonNode elocal = (ComparisonNode)expr;
                // The fX test on H() orders the two operands. The side whose e() name is looked up
                // in the column metadata becomes left, and the side whose value is read becomes
                // right.
                Expression left = (Expression)(elocal.H().fX() ? elocal.I() : elocal.H());
                Expr right = elocal.H().fX() ? elocal.H() : elocal.I();
                
                MarkerStyle rightL = right.fr();

                IColumnInfo doc = (IColumnInfo)DynamoDbHelper.FindAttribute(columns, left.e(), statementType).Q(1);
                // The index tally runs only when index use is on, the column is known, the
                // indexName check holds and the column has an other:index value.
                if (useIndexes && doc != null && StringUtil.wF(indexName) && StringUtil.wF(doc.cD("other:index")) == false) {
                    existCount++;
                    // Each comma-separated index name on the column has its count raised by one. A
                    // column with 'idxA,idxB' followed by one with 'idxA' leaves idxA at 2 and
                    // idxB at 1, and existCount at 2.
                    string[] indexList = StringUtil.wo(doc.cD("other:index"), ",");
                    for (int i = 0; i < indexList.Length; ++i) {
                        string indexKey = indexList[i];
                        if (!realNames.ContainsKey(indexKey)) {
                            realNames.Put(indexKey, 1);
                        } else {
                            int tmp = realNames.Get(indexKey);
                            realNames.Put(indexKey, ++tmp);
                        }
                    }
                } else if (StringUtil.Ay(left.e(), "SecondaryIndexName")) {
                    indexName = rightL.Q("");
                    return null;
                }

                // For a NULL literal, IS is widened with OR <column> IS MISSING and IS NOT is
                // narrowed with AND <column> IS NOT MISSING. The extra condition comes from a
                // throwaway SELECT that is parsed only for its condition part. Any other operator
                // against NULL falls through to the base rewrite.
                if (rightL != null && rightL.U() == DataKind.Null) {
                    if (elocal.Q() == CompareOp.Is) {
                        CommandParameter temp = CommandParameter.A("select * from dummy where " + left.e() + " IS MISSING");
                        return new BinaryNode(expr, LogicalOperator.Or, temp.S().fw());
                    } else if (elocal.Q() == CompareOp.IsNot) {
                        CommandParameter temp2 = CommandParameter.A("select * from dummy where " + left.e() + " IS NOT MISSING");
                        return new BinaryNode(expr, LogicalOperator.And, temp2.S().fw());
                    }
                } else {
                    // When the literal's kind differs from the kind mapped from the column's
                    // other:dynamodatatype, the comparison is rebuilt. The new comparison keeps
                    // the same operator and value text but types the constant as the schema kind,
                    // and the rebuilt node still goes through the base rewrite.
                    if (doc != null) {
                        int docType = DynamoTypeMapper.GetDynamoTypeCode(doc.cD("other:dynamodatatype"));
                        DataKind schemaType = DynamoDbHelper.MapTypeCode(docType);
                        if (rightL != null && rightL.U() != schemaType) {
                            return base.Rewrite(new ComparisonNode(left, elocal.Q(), new BoolConstant(schemaType, rightL.Q(null))));
                        }
                    }
                }
            }

            return base.Rewrite(expr);
        }

        /// <summary>
        /// A column reference is replaced by a table-less ColumnExpression named by its stored
        /// path. With metadata, Insert uses other:fullpath and other statements use other:apiname.
        /// Without metadata, the name is built from the path by AppendPath.
        /// </summary>
        protected override Expression Rewrite(Expression c) {
            string docRealName = null;
            if (c is ColumnExpression) {
                Expr cR = c.fG();
                IColumnInfo doc = (IColumnInfo)DynamoDbHelper.FindAttribute(columns, c.e(), statementType).Q(1);

                if (doc != null) {
                    if (statementType == OperationType.Insert) {
                        docRealName = doc.cD("other:fullpath");
                    } else {
                        docRealName = doc.cD("other:apiname");
                    }
                } else {
                    SqlBuilder real = new SqlBuilder();
                    SqlBuilder api = new SqlBuilder();
                    // AppendPath writes plain segments to its second argument and quoted segments
                    // to its third. So Insert gets the unquoted path (api) and other statements
                    // get the quoted one (real).
                    ProjectionBuilder.AppendPath(c.e(), api, real, separator);

                    if (statementType == OperationType.Insert) {
                        docRealName = api.ToString();
                    } else {
                        docRealName = real.ToString();
                    }
                }

                // Only a column that carries a value is checked for a tagged wrapper. Unwrapping
                // is tried only on text that starts and ends as an object, or as an array of
                // objects.
                if (c.fG() != null) {
                    MarkerStyle temp = c.Q();
                    if (temp != null) {
                        string docValue = temp.Q("").Trim();
                        /* Remove outer element of JSON value. 
                           "{\"String\":\"string1\"}"
                           "[1, 2, 3]"

                           Tagged name, a case-sensitive string used as the name of an attribute for attributes with non-scalar values such as
                           { "B": "dGhpcyB0ZXh0IGlzIGJhc2U2NC1lbmNvZGVk" } or
                           { "BS": ["U3Vubnk=", "UmFpbnk=", "U25vd3k="] } or
                           { "BOOL": true } or
                           { "NULL": true } or
                           { "L": [ { "S": "Cookies" }, { "S": "Coffee" }, { "N", "3.14159" }] } or
                           { "M": { "Name": {"S": "Joe"}, "Age": {"N": "35"}}
                           { "N": "123.45" } or
                           { "NS": ["42.2", "-19", "7.5", "3.14"] } or
                           { "S": "Hello" } or
                           { "SS": ["Giraffe", "Hippo" ,"Zebra"] }
                           */
                        if ((docValue.StartsWith("[{") && docValue.EndsWith("}]")) || (docValue.StartsWith("{") && docValue.EndsWith("}"))) {
                            // The check of whether the value is a tagged object holds only when
                            // the EvdefenJson path parses. Any parse failure leaves the value
                            // unchanged.
                            try {
                                JsonTokenReader jPos = new JsonTokenReader();
                                jPos.F(true);
                                jPos.e(docValue);
                                jPos.H();
                                if (jPos.n("/json/EvdefenJson")) {
                                    // For {"S":"Hello"} no inner brace or bracket follows index 0,
                                    // so nTagIndex stays 0 and the value is kept. For
                                    // {"M":{"Name":...}} the cut starts at the inner '{'.
                                    int nTagIndex = 0;
                                    char[] parts = docValue.ToCharArray();
                                    // Skip the first index considering that it starts with { or [
                                    for (int i = 1; i < parts.Length; ++i) {
                                        if (parts[i] == '{' || parts[i] == '[') {
                                            nTagIndex = i;
                                            break;
                                        }
                                    }
                                    // The text is cut from the first inner brace or bracket after
                                    // index 0 up to the final character. The result is rewritten
                                    // as a single-quoted JSON string constant. With no inner brace
                                    // or bracket the value is left as it is.
                                    if (nTagIndex > 0) {
                                        docValue = LikeMatcher.R(docValue, nTagIndex, docValue.Length - 1);
                                        ExpressionBuilder tag = new ExpressionBuilder();
                                        tag.M(false);
                                        tag.B('\'');
                                        tag.V(true);
                                        tag.O("/json", docValue);
                                        cR = new BoolConstant(DataKind.String, tag.ToString());
                                    }
                                }
                            } catch (Exception) {
                            }
                        }
                    }
                }
                return new ColumnExpression((TableInfo)null, docRealName, (string)null, cR, false);
            } else if (c is AggregateTerm && StringUtil.Ay(c.e(), "document")) {
                // SELECT document() returns all keys of the row as a single JSON document
                return new ProjectionClause(c.fv());
            } else {
                return c;
            }
        }
        /// <summary>
        /// A table reference that fails either the IV or the IN check becomes a quoted name. When
        /// the indexName check passes, the result is "table"&lt;sep&gt;"index": Orders, '.' and
        /// ByDate give "Orders"."ByDate". Otherwise the result is the quoted API name resolved from
        /// the table list.
        /// </summary>
        protected override TableInfo Rewrite(TableInfo v) {
            if (!v.IV() || !v.IN()) {
                if (!StringUtil.wF(indexName)) {
                    return new TableInfo(("\"" + v.A() + "\"" + separator + "\"" + indexName + "\""));
                } else {
                    return new TableInfo("\"" + new NestedTableName(tables, separator).Parse(v.A()).GetApiName() + "\"");
                }
            }
            return base.Rewrite(v);
        }
        public static ReplParamTemplate ParameterFormat = new ReplParamTemplate("{0}", "@{0}", true, false, false, false, false, true);

        /// <summary>
        /// These three getters are meant to be read after the walk. They return the index name, the
        /// per-index comparison counts and the number of comparisons counted.
        /// </summary>
        public string GetIndexName() { return indexName; }
        public SyncHashtable<string, int> GetIndexCounts() { return realNames; }
        public int GetIndexMatchCount() { return existCount; }
        /// <summary>
        /// Starts as the constructor's tableName argument and may be replaced by the value of a
        /// SecondaryIndexName comparison during the walk.
        /// </summary>
        private string indexName;
        private bool useIndexes;
        private int existCount = 0;
        private readonly TableList tables;
        private readonly ColumnMetadataCollection columns;
        private readonly char separator;
        private OperationType statementType;
        private SyncHashtable<string, int> realNames;
    }
}
