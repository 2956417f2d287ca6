/*
 * Turns a parsed SQL statement into the parts a document request needs: HTTP verb, select and
 * group-by entries, filter clauses, a target value, a resource id and, for inserts, a JSON body.
 * ResolveHttpMethod dispatches on the operation to the select, insert or update/delete
 * preparation. Each of these walks the columns or the WHERE tree and fills shared fields that
 * callers read back through the getters. SetCollectionName, SetAliasName and the other setters
 * must come before ResolveHttpMethod, because the preparation compares against them.
 */
using System;
using CosmosDb.Metadata;
namespace CosmosDb.Metadata {
 internal class SqlRequestBuilder {
 /// <summary>
 /// Pairs a key (an alias, a column name or "*") with its parsed column. Used for both the select
 /// list and the group-by list.
 /// </summary>
 public sealed class ExpressionEntry {
 private string key;
 private ColumnNode record;
 public ExpressionEntry(string entryKey, ColumnNode entryRecord) {
 key = entryKey;
 record = entryRecord;
}
 public string GetKey() {
 string result = key;
 return result;
}
 public ColumnNode GetRecord() {
 ColumnNode result = record;
 return result;
}
}
 /// <summary>
 /// Holds the value matched for the collectionName column together with that column's metadata. For
 /// raw-JSON inserts, the value is instead one read from the JSON body.
 /// </summary>
 public sealed class TargetEntry {
 private string path;
 private ColumnInfo filter;
 public TargetEntry(string entryPath, ColumnInfo entryFilter) {
 path = entryPath;
 filter = entryFilter;
}
 public string GetPath() {
 string result = path;
 return result;
}
 public ColumnInfo GetFilter() {
 ColumnInfo result = filter;
 return result;
}
}
 private ValueList<SqlRequestBuilder.ExpressionEntry> selectList = new ValueList<SqlRequestBuilder.ExpressionEntry>();
 private ValueList<FilterClause> predicates = new ValueList<FilterClause>();
 private ValueList<SqlRequestBuilder.ExpressionEntry> groupByList = new ValueList<SqlRequestBuilder.ExpressionEntry>();
 private QueryContext query;
 private OperationKind operation;
 /// <summary>
 /// Set only by PrepareSelect when it chooses POST, which also clears resourceId.
 /// </summary>
 private bool isWriteRequest = false;
 private bool hasWildcard = false;
 /// <summary>
 /// Set when the collectionName column is matched more than once; PrepareSelect then drops the
 /// target filter.
 /// </summary>
 private bool hasMultipleTargets = false;
 private SchemaCatalog catalog;
 private string httpMethod;
 private int topCount;
 private string resourceId;
 private string queryPath;
 private string collectionName;
 private SqlRequestBuilder.TargetEntry targetFilter;
 private string aliasName;
 private string nextToken;
 private bool isAggregate;
 private bool hasNestedSelect;
 private bool isFlatResult;
 private bool isRawJsonDoc;
 private string jsonDataSource;
 /// <summary>
 /// Filled only for deletes: the name of each matched id or target column maps to its filter value.
 /// </summary>
 private KeyIndex bindings = new KeyIndex();
 private bool useRid = true;
 public SqlRequestBuilder(QueryContext queryContext, OperationKind kind, SchemaCatalog schemaCatalog) {
 query = queryContext;
 operation = kind;
 catalog = schemaCatalog;
 // Raw-JSON mode depends on the catalog holding a JsonData entry and on that entry's
 // OTHER:IsRawJsonDoc value. It changes how selects, filters and insert paths are handled.
 isRawJsonDoc = schemaCatalog.n("JsonData") && ConnectionStringUtil.jx(schemaCatalog.Qb("JsonData", "OTHER:IsRawJsonDoc"), false);
}
 public bool IsAggregateQuery() {
 bool result = isAggregate;
 return result;
}
 public SqlRequestBuilder.TargetEntry GetTargetFilter() {
 SqlRequestBuilder.TargetEntry result = targetFilter;
 return result;
}
 public ValueList<SqlRequestBuilder.ExpressionEntry> GetSelectList() {
 ValueList<SqlRequestBuilder.ExpressionEntry> result = selectList;
 return result;
}
 public ValueList<SqlRequestBuilder.ExpressionEntry> GetGroupByList() {
 ValueList<SqlRequestBuilder.ExpressionEntry> result = groupByList;
 return result;
}
 public string GetResourceId() {
 string result = resourceId;
 return result;
}
 public ValueList<FilterClause> GetPredicateList() {
 ValueList<FilterClause> result = this.predicates;
 return result;
}
 public int GetTopCount() {
 // Reports -1 whenever no target filter exists, whatever count was stored.
 int result = targetFilter == null ? -1 : topCount;
 return result;
}
 private void PrepareSelect() {
 topCount = ((DocumentSource) query).x();
 RBH<ColumnNode> columns = query.Cb();
 ColumnNode column;
 RBA<ColumnNode> enumerator = columns.x();
 try {
 while (enumerator.MoveNext()) {
 column = enumerator.Current;
 // A wildcard column whose m() matches the query's H() becomes a single "*" entry. Every other
 // column goes through RegisterSelectColumn.
 if ((column is RGR) && ConnectionStringUtil.jA(query.H() , column.m())) {
 hasWildcard = true;
 selectList.Add(new SqlRequestBuilder.ExpressionEntry("*" , column));
 }
 else {
 RegisterSelectColumn(column);
}
}
}
 finally {
 if (enumerator != null) {
 ((System.IDisposable) enumerator).Dispose();
}
}
 // The WHERE clause is parsed here as a side effect of this condition, and only when Ct() is
 // non-null. That call fills predicates, resourceId and targetFilter before they are tested
 // further along the same expression.
 if (!((query.Ct() == null || !ParseFilterExpression(query.Ct() , RQC.None, RQC.None) || !ConnectionStringUtil.cI(resourceId) || this.predicates.u() <= 0) && (hasWildcard && topCount <= 0 && !query.H().Contains(".")) && !(query is DocumentSource))) {
 isWriteRequest = true;
 resourceId = null;
 httpMethod = "POST";
}
 else {
 httpMethod = "GET";
}
 // With aggregates or repeated target matches, the target filter is discarded. Otherwise, when a
 // target exists, predicates on the collectionName column are removed, because that value already
 // sits in the target.
 if (hasMultipleTargets || isAggregate) {
 targetFilter = null;
}
 else {
 if (targetFilter != null) {
 int index = 0;
 while (index < this.predicates.u()) {
 FilterClause clause = this.predicates.R(index);
 if (ConnectionStringUtil.jA(clause.m() , collectionName)) {
 this.predicates.s(index);
}
 index++;
 }
}
}
 this.CollectGroupBy();
}
 /// <summary>
 /// Each GROUP BY expression goes through AddGroupByColumn, which throws for anything but a plain
 /// column.
 /// </summary>
 private void CollectGroupBy() {
 DocumentSource source = (DocumentSource) query;
 ExpressionNode expression;
 RBA<ExpressionNode> enumerator = source.ar().x();
 try {
 while (enumerator.MoveNext()) {
 expression = enumerator.Current;
 AddGroupByColumn(expression);
 hasNestedSelect = true;
}
}
 finally {
 if (enumerator != null) {
 ((System.IDisposable) enumerator).Dispose();
}
}
}
 /// <summary>
 /// Writes the inserted columns to a sink and keeps the text as queryPath. AppendInsertColumns may
 /// set the target along the way. Raw-JSON inserts replace the target with a value read from
 /// queryPath through the _rid entry's partition path. Otherwise, if no target was found, one with
 /// a null value may be added, depending on collectionName.
 /// </summary>
 private void PrepareInsert() {
 StringBuilderSink sink = new StringBuilderSink();
 AppendInsertColumns(null , null , sink);
 ColumnInfo columnInfo = catalog.n(collectionName) ? catalog.q(collectionName) :new ColumnInfo(collectionName , collectionName);
 queryPath = sink.ToString();
 if (isRawJsonDoc) {
 string path = DocumentDbBase.QueryJsonValue(collectionName , catalog.Qb("_rid" , "OTHER:PARTITIONPATH") , queryPath);
 targetFilter = new SqlRequestBuilder.TargetEntry(path , columnInfo);
}
 else {
 if (targetFilter == null && !ConnectionStringUtil.cI(collectionName)) {
 targetFilter = new SqlRequestBuilder.TargetEntry(null , columnInfo);
}
}
}
 /// <summary>
 /// Parses the WHERE clause for the resource id and target. An update then marks the request as a
 /// wildcard, while a delete selects _rid and the collectionName column.
 /// </summary>
 private void PrepareModify() {
 if (query.Ct() != null) {
 ParseFilterExpression(query.Ct() , RQC.None, RQC.None);
 // Rejects the statement, with the message asking for the _rid, according to collectionName and
 // the resourceId left by the parse.
 if (!ConnectionStringUtil.cI(collectionName) && ConnectionStringUtil.cI(resourceId)) {
 throw ErrorMessageFactory.CreateException("500", "UPDATE/DELETE operations can be performed by specifying at least the document _rid.", new object[0]);
}
}
 if (operation == OperationKind.Update) {
 hasWildcard = true;
}
 else {
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(collectionName , new IdentifierNode("_rid")));
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(collectionName , new IdentifierNode(collectionName)));
}
}
 /// <summary>
 /// Returns true only when every argument is an identifier or a parameter; an empty argument list
 /// also gives true.
 /// </summary>
 private bool HasSimpleArguments(ColumnKey function) {
 ExpressionNode argument;
 RBA<ExpressionNode> enumerator = function.W().x();
 try {
 while (enumerator.MoveNext()) {
 argument = enumerator.Current;
 if (!(argument is IdentifierNode) && !(argument is ParameterNode)) {
 return false;
}
}
}
 finally {
 if (enumerator != null) {
 ((System.IDisposable) enumerator).Dispose();
}
}
 return true;
}
 /// <summary>
 /// Produces the left-hand text of an expr(...) filter from its arguments. Only parameter and
 /// identifier arguments contribute; other kinds are skipped.
 /// </summary>
 private string BuildExpressionText(BinaryNode node) {
 ColumnKey function = (ColumnKey) node.j();
 StringAccumulator text = new StringAccumulator();
 ExpressionNode argument;
 string parameterValue, identifierName, result;
 RBA<ExpressionNode> enumerator = function.W().x();
 try {
 while (enumerator.MoveNext()) {
 argument = enumerator.Current;
 if (argument is ParameterNode) {
 ParameterNode parameter = (ParameterNode) argument;
 parameterValue = parameter.m();
 text.ep(" ").ep(parameterValue);
}
 else if (argument is IdentifierNode) {
 IdentifierNode identifier = (IdentifierNode) argument;
 identifierName = identifier.R();
 text.UK(0, identifierName);
}
}
}
 finally {
 if (enumerator != null) {
 ((System.IDisposable) enumerator).Dispose();
}
}
 result = text.ToString();
 return result;
}
 /// <summary>
 /// Builds the value text for IN filters by joining the operand's values, with ", " between them.
 /// </summary>
 private string JoinValues(AA values) {
 StringAccumulator text = new StringAccumulator();
 if (values.Xa().Ce() > 0) {
 string value;
 PathEnumerator<string> enumerator = values.Xa().i();
 try {
 while (enumerator.MoveNext()) {
 value = enumerator.Current;
 if (text.H() != 0) {
 text.ep(", ");
}
 text.ep(value);
}
}
 finally {
 if (enumerator != null) {
 enumerator.Dispose();
}
}
}
 string result = text.ToString();
 return result;
}
 /// <summary>
 /// Emits one JSON value for each assigned column of an INSERT or UPDATE. With a sink, it writes
 /// path, value and kind. Without one, it builds a DocumentNode, removes any existing node at that
 /// path and adds the new one under json. Only parameter values are accepted; a read-only column or
 /// any other expression raises a 500 error. A column matching collectionName sets the target or
 /// marks multiple targets.
 /// </summary>
 public void AppendInsertColumns(ValueList<DocumentNode> nodes, ValueList<DocumentNode> existingNodes, StringBuilderSink sink) {
 ColumnNode column;
 string columnName;
 ColumnInfo columnInfo;
 string fieldName;
 ExpressionNode valueExpression;
 string path;
 ParameterNode parameter;
 string value;
 DocumentNode node;
 RBA<ColumnNode> enumerator = query.Cb().x();
 try {
 while (enumerator.MoveNext()) {
 column = enumerator.Current;
 columnName = column.R();
 // Names are looked up in lower case. In raw-JSON mode, the lookup runs even when the catalog does
 // not report the name.
 columnInfo = catalog.n(columnName.ToLower()) || isRawJsonDoc ? catalog.q(columnName.ToLower()) : null;
 fieldName = columnInfo != null ? columnInfo.W() : columnName;
 if (columnInfo != null && columnInfo.z()) {
 throw ErrorMessageFactory.CreateException("500", "Column [{0}] could not be inserted/updated. This column is read-only.", new object[] { columnName });
}
 valueExpression = column.ap();
 if (fieldName.Contains(DocumentDbBase.PathSeparator.ToString())) {
 fieldName = DocumentDbBase.BuildJsonPathExpression(fieldName , "/");
}
 // Normal columns are written under their field, so a column city gives /json/city. Raw-JSON
 // documents write to /json itself.
 path = "/json";
 if (!isRawJsonDoc) {
 path = path + "/" + fieldName;
}
 if (valueExpression is ParameterNode) {
 parameter = (ParameterNode) valueExpression;
 // A parameter whose type is RGF.Null yields a null value, which GetValueKind maps to h whatever
 // the column type.
 value = parameter.ad().i() == RGF.Null ? null : parameter.m();
 // Values with type code 6 are reparsed and then written using the escaped aliasName as the
 // format.
 if (columnInfo != null && columnInfo.j() == 6) {
 value = DateParser.A(value).W(DocumentDbBase.EscapeDateTimeFormat(aliasName) , true);
}
 // The first value for the collectionName column becomes the target; any later value only sets
 // hasMultipleTargets.
 if (ConnectionStringUtil.jA(collectionName , columnName)) {
 if (targetFilter == null) {
 targetFilter = new SqlRequestBuilder.TargetEntry(value , columnInfo);
}
 else {
 hasMultipleTargets = true;
}
}
 if (sink == null) {
 node = new DocumentNode();
 node.Name = fieldName;
 node.Path = path;
 node.Value = ConnectionStringUtil.wP(value , isFlatResult);
 node.Position = this.GetNodeType(columnInfo , value);
 NodeTreeHelper.PruneByPath(existingNodes , node.Path);
 NodeTreeHelper.AddAtPath(nodes, node, new string[] { "json" });
}
 else {
 sink.f(path, value, GetValueKind(columnInfo , value));
}
}
 else {
 throw ErrorMessageFactory.CreateException("500", "Currently we support inserting only value expressions.", new object[0]);
}
}
}
 finally {
 if (enumerator != null) {
 ((System.IDisposable) enumerator).Dispose();
}
}
}
 /// <summary>
 /// Checks null first, then the column's raw-JSON flag, then its type code. Codes 2, 7, 8, 10, 11,
 /// 12 and 15 share kind w, and 3 gives o. Any other code, and any column without metadata, falls
 /// to alf.
 /// </summary>
 private int GetValueKind(ColumnInfo columnInfo, string value) {
 if (value == null) {
 return KindTable<JsonValueKind>.h;
}
 if (columnInfo != null) {
 if (ConnectionStringUtil.jx(columnInfo.JM("OTHER:IsRawJsonDoc") , false)) {
 return sv.I;
}
 int dataType = columnInfo.j();
 switch (dataType) {
 case 2:
 case 7:
 case 8:
 case 10:
 case 11:
 case 12:
 case 15:
 return KindTable<JsonValueKind>.w;
 case 3:
 return KindTable<JsonValueKind>.o;
 default:
 return KindTable<JsonValueKind>.alf;
}
}
return KindTable<JsonValueKind>.alf;
}
 /// <summary>
 /// The bracket and brace tests run before the column type is consulted, so they decide the code
 /// first. After that, the type codes follow the same grouping as GetValueKind, giving 3, 4 or 2,
 /// and 2 when there is no metadata.
 /// </summary>
 private int GetNodeType(ColumnInfo columnInfo, string value) {
 if (ConnectionStringUtil.Xs(value , "[", true) && ConnectionStringUtil.XX(value , "]", true)) {
 return 1;
}
 if (ConnectionStringUtil.Xs(value , "{", true) && ConnectionStringUtil.XX(value , "}", true)) {
 return 0;
}
 if (columnInfo != null) {
 int dataType = columnInfo.j();
 switch (dataType) {
 case 2:
 case 7:
 case 8:
 case 10:
 case 11:
 case 12:
 case 15:
 return 3;
 case 3:
 return 4;
 default:
 return 2;
}
}
return 2;
}
 /// <summary>
 /// Recursively turns each supported comparison into a FilterClause tagged with its own connector
 /// and its parent's, capturing the resource id and target value along the way. Returns true only
 /// when the given subtree was fully converted.
 /// </summary>
 public bool ParseFilterExpression(ExpressionNode expression, RQC connector, RQC parentConnector) {
 if (expression is Rtx) {
 Rtx logical = (Rtx) expression;
 RQC logicalOperator = logical.E();
 bool leftParsed = ParseFilterExpression(logical.B() , RQC.None, logicalOperator);
 bool rightParsed = false;
 // The right side of an AND is always parsed, while the right side of an OR is parsed only after
 // the left side succeeds. For example, a = 1 OR b LIKE 'x' gives true then false, so the OR
 // returns false.
 if (logicalOperator == RQC.And || (leftParsed && logicalOperator == RQC.Or)) {
 rightParsed = ParseFilterExpression(logical.x() , logicalOperator , parentConnector);
}
 return rightParsed && leftParsed;
}
 if (expression is RtL) {
 ParseFilterExpression((expression as RtL).f() , connector , parentConnector);
}

 else {
 BinaryNode binary = (BinaryNode) expression;
 RmB comparison = binary.k();
 // NOT LIKE, NOT IN, LIKE and IS (unless marked PREDICT TRUE) skip clause building and end in
 // false.
 if (comparison != RmB.NotLike && comparison != RmB.NotIn && !(comparison == RmB.Is && !(binary.V() != null && binary.V().Equals("PREDICT TRUE"))) && comparison != RmB.Like) {
 AA column = new AA();
 AA operand = new AA();
 try {
 if (ConnectionHelper.E(binary, column, operand, catalog , comparison, DocumentDbBase.InternalNamePrefix)) {
 string filterValue = operand.w;
 string idColumn = useRid ? "_rid" : "id";
 bool isIdColumn = ConnectionStringUtil.jA(column.w , idColumn);
 // In raw-JSON mode only the id column can be filtered; any other comparison is left unconverted.
 if (isRawJsonDoc && !isIdColumn) {
 return false;
}
 // IN values are joined into one string, so an IN on the id column does not set resourceId.
 if (comparison == RmB.In) {
 filterValue = JoinValues(operand);
}
 else if (isIdColumn) {
 resourceId = filterValue;
 if (operation == OperationKind.Delete) {
 bindings.l(column.XC().W() , filterValue);
}
}
 if (ConnectionStringUtil.jA(collectionName , column.w)) {
 // Only equality is accepted on the collectionName column; any other operator raises a 500 error.
 if (comparison != RmB.Equal) {
 throw ErrorMessageFactory.CreateException("500", "Filter not supported. Please check the submitted fields.", new object[0]);
}
 if (targetFilter == null) {
 targetFilter = new SqlRequestBuilder.TargetEntry(filterValue , column.F);
 if (operation == OperationKind.Delete) {
 bindings.l(column.XC().W() , filterValue);
}
}
 else {
 hasMultipleTargets = true;
}
}
 predicates.Add(new FilterClause(column.w , filterValue , comparison , column.F , connector , parentConnector));
 return true;
}
 // When the column helper declines, a function on the left may still be handled. expr(...) becomes
 // a raw expression clause. A known built-in becomes BUILTIN: text, with an empty value for
 // PREDICT TRUE.
 if (binary.j() is ColumnKey) {
 ColumnKey function = (ColumnKey) binary.j();
 string rightValue;
 if (ConnectionStringUtil.jA(function.R() , "expr")) {
 string expressionText = BuildExpressionText(binary);
 rightValue = ((ParameterNode) binary.g()).m();
 predicates.Add(new FilterClause(expressionText , rightValue , comparison , column.F , connector , parentConnector));
 return true;
}
 if (DocumentDbBase.BuildFunctionCategories().ContainsKey(function.R().ToLower())) {
 string culture = "C";
 PartitionKeyRef partitionKey = query.CM();
 // The partition key's f() replaces the default culture "C" only when it differs from B().
 if (!ConnectionStringUtil.jA(partitionKey.f() , partitionKey.B())) {
 culture = partitionKey.f();
}
 string functionText = "BUILTIN:" + SelectQueryBuilder.BuildFunctionCall(function , "", false, catalog , culture , true, new KeyIndex(), new KeyIndex());
 rightValue = binary.V() != null && binary.V().Equals("PREDICT TRUE") ? "" : ((ParameterNode) binary.g()).m();
 predicates.Add(new FilterClause(functionText , rightValue , comparison , null));
 return true;
}
}
 else {
 throw ErrorMessageFactory.CreateException("500", "Filter not supported. Please check the submitted fields.", new object[0]);
}
} catch (ConnectorException ex) {
 string message = ConnectionStringUtil.PY(ex);
 if (message.StartsWith("Unrecognized column")) {
 ExpressionNode left = ((BinaryNode) expression).j();
 ExpressionNode right = ((BinaryNode) expression).g();
 string leftText = left is IdentifierNode ? ((IdentifierNode) left).R() : left.ad().Y("");
 string rightValue = right is IdentifierNode ? ((IdentifierNode) right).R() : right.ad().Y("");
 predicates.Add(new FilterClause(leftText , rightValue , comparison , null, connector , parentConnector));
 return true;
}
}
}
}
 return false;
}
 /// <summary>
 /// Returns true for plain columns, listed built-in functions, and udf., COUNT, COUNT_BIG, MAX, MIN
 /// or SUM calls whose arguments are all simple. RJL, RQO and RtD columns give false and are not
 /// listed, and in raw-JSON mode so do function columns.
 /// </summary>
 public bool RegisterSelectColumn(ColumnNode column) {
 if (column is ColumnKey) {
 if (isRawJsonDoc) {
 return false;
}
 bool isAggregateFunction = false;
 string functionName = column.R();
 string alias = column.E();
 if (DocumentDbBase.BuildFunctionCategories().ContainsKey(functionName.ToLower())) {
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(alias , column));
 return true;
}
 // udf. calls are listed but do not set isAggregate, unlike COUNT, COUNT_BIG, MAX, MIN and SUM.
 if (ConnectionStringUtil.Xs(functionName.ToLower() , "udf.", true)) {
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(alias , column));
 isAggregateFunction = true;
}
 if (ConnectionStringUtil.jA("COUNT", functionName) || ConnectionStringUtil.jA("COUNT_BIG", functionName)) {
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(alias , column));
 isAggregate = isAggregateFunction = true;
}
 if (ConnectionStringUtil.jA("MAX", functionName)) {
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(alias , column));
 isAggregate = isAggregateFunction = true;
}
 if (ConnectionStringUtil.jA("MIN", functionName)) {
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(alias , column));
 isAggregate = isAggregateFunction = true;
}
 if (ConnectionStringUtil.jA("SUM", functionName)) {
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(alias , column));
 isAggregate = isAggregateFunction = true;
}
 // When they reach these checks, AVG, COUNT_DISTINCT, STDEV, STDEVP and VAR are not listed and
 // give false.
 if (ConnectionStringUtil.jA("AVG", functionName)) {
 isAggregateFunction = false;
}
 if (ConnectionStringUtil.jA("COUNT_DISTINCT", functionName)) {
 isAggregateFunction = false;
}
 if (ConnectionStringUtil.jA("STDEV", functionName)) {
 isAggregateFunction = false;
}
 if (ConnectionStringUtil.jA("STDEVP", functionName)) {
 isAggregateFunction = false;
}
 if (ConnectionStringUtil.jA("VAR", functionName)) {
 isAggregateFunction = false;
}
 return isAggregateFunction && this.HasSimpleArguments((ColumnKey) column);
}

 else if (column is RJL) {
return false;
}

else if (column is RQO) {
return false;
}
 else if (column is RtD) {
return false;
}
 else if (column is IdentifierNode) {
 IdentifierNode identifier = (IdentifierNode) column;
 // In raw-JSON mode, a JsonData column replaces the whole list with one "*" entry and records its
 // alias. Once a wildcard is set, later columns are not added.
 if (isRawJsonDoc) {
 catalog.q(identifier.R());
 if (ConnectionStringUtil.jA(column.R() , "JsonData")) {
 selectList.Clear();
 selectList.Add(new SqlRequestBuilder.ExpressionEntry("*", column));
 hasWildcard = true;
 jsonDataSource = column.E();
}
 if (hasWildcard) {
 return true;
}
}
 selectList.Add(new SqlRequestBuilder.ExpressionEntry(identifier.R() , column));
 return true;
}
return false;
}
 public bool IsWriteRequest() {
 bool result = isWriteRequest;
 return result;
}
 /// <summary>
 /// Any operation other than select, insert or update is treated as a delete. For a select,
 /// PrepareSelect sets the verb itself.
 /// </summary>
 public void ResolveHttpMethod() {
 if (operation == OperationKind.Select) {
 PrepareSelect();
}
 else if (operation == OperationKind.Insert) {
 this.PrepareInsert();
 httpMethod = "POST";
}
 else if (operation == OperationKind.Update) {
 PrepareModify();
 httpMethod = "PUT";
}

 else {
 PrepareModify();
 httpMethod = "DELETE";
}
}
 public string GetHttpMethod() {
 string result = httpMethod;
 return result;
}
 public bool HasWildcard() {
 bool result = hasWildcard;
 return result;
}
 public string GetQueryPath() {
 string result = queryPath;
 return result;
}
 public void SetCollectionName(string name) {
 collectionName = name;
}
 public void SetTargetFilter(string path, ColumnInfo filter) {
 targetFilter = new SqlRequestBuilder.TargetEntry(path , filter);
}
 public void SetAliasName(string alias) {
 aliasName = alias;
}
 public bool NeedsDefaultTarget() {
 bool result = !ConnectionStringUtil.cI(collectionName) && targetFilter == null;
 return result;
}
 public bool AddGroupByColumn(ExpressionNode expression) {
 // Raw-JSON mode rejects every GROUP BY column, not only computed ones.
 if (expression is IdentifierNode && !isRawJsonDoc) {
 groupByList.Add(new SqlRequestBuilder.ExpressionEntry((expression as IdentifierNode).R() , (ColumnNode) expression));
 return true;
}

else {
throw ErrorMessageFactory.CreateException("500", "Currently only normal columns are allowed in GROUP BY clause.", new object[0]);
}
}
 public bool HasNestedSelect() {
 bool result = hasNestedSelect;
 return result;
}
 public void SetIsFlatResult(bool value) {
 isFlatResult = value;
}
 public KeyIndex GetBindings() {
 KeyIndex result = bindings;
 return result;
}
 public bool IsRawJsonDoc() {
 bool result = isRawJsonDoc;
 return result;
}
 public string GetJsonDataSource() {
 string result = ConnectionStringUtil.ji(jsonDataSource, "JsonData");
 return result;
}
 /// <summary>
 /// Clears per-query state so the builder can be reused. Catalog, operation, collectionName,
 /// aliasName, nextToken, useRid, isFlatResult and raw-JSON mode survive. The query is nulled, so
 /// SetRequestContext must supply a new one before ResolveHttpMethod runs again.
 /// </summary>
 public void Reset() {
 selectList.Clear();
 this.predicates.Clear();
 groupByList.Clear();
 query = null;
 isWriteRequest = false;
 hasWildcard = false;
 hasMultipleTargets = true;
 httpMethod = null;
 topCount = -1;
 resourceId = null;
 queryPath = null;
 targetFilter = null;
 isAggregate = false;
 hasNestedSelect = false;
 bindings = new KeyIndex();
}
 public void SetRequestContext(QueryContext queryContext) {
 query = queryContext;
}
 public string GetNextToken() {
 string result = nextToken;
 return result;
}
 public void SetNextToken(string token) {
 nextToken = token;
}
 public void SetUseRid(bool value) {
 useRid = value;
}
}
}
