/*
 * Sends one prepared request and passes its outcome to a request source. WriteResponse makes a
 * JSON response writer, registers this object as the writer's sink, and signs the request with a
 * token built from the verb, link and date. It then runs the query and assembles one response row.
 * That row is the first batch the writer delivered, or a row rebuilt from key bindings for deletes
 * (replacing any batch), or an empty row. The row is stamped with status, request charge and
 * timestamp.
 */
using CosmosDb.Metadata;
namespace CosmosDb.Metadata {
 internal class RestRequestHandler : IRequestItem, IResponseSink {
 private int requestIndex;
 private RequestContext context;
 private ConnectionProperties request;
 private ConnectionProperties response;
 private readonly ResultList<ColumnInfo> columns;
 private si errorCollector;
 private OperationKind operation;
 private KeyIndex bindings;
 private string httpMethod;
 private string resourceLink;
 private ConnectionHandle connection;
 private bool continueOnError;
 private readonly bool isAsync;
 public RestRequestHandler(int index, RequestContext requestContext, ConnectionProperties properties, OperationKind kind, string link, KeyIndex keyBindings, string verb, bool ignoreErrors, bool asyncCall) {
this.context = requestContext;
requestIndex = index;
request = properties;
operation = kind;
this.bindings = keyBindings;
httpMethod = verb;
resourceLink = link;
continueOnError = ignoreErrors;
connection = (ConnectionHandle) requestContext.rN("connection");
columns = connection.Gy().s();
isAsync = asyncCall;
}
 public void WriteResponse(IRequestSource source) {
 JsonResponseWriter writer = new JsonResponseWriter(this.context);
 writer.k.s("/json");
 writer.k.q(false);
 KeyIndex elements = new KeyIndex();
 int position = 0;
 // The elementname and elementpath lists are read in parallel, so each path is paired with the
 // name at the same position.
 while (position < request.rv ("elementname")) {
 string elementName = request.Up("elementname", position);
 elements.l(request.Up("elementpath", position), elementName);
 position++;
}
 writer.k.hG(elements);
 writer.BindSink(this);
 errorCollector = new si(request);
 writer.k.z(errorCollector);
 // The HTTPTestFile setting chooses between parsing a fixed timestamp string and DateParser.c().
 // The same string is signed into the token and also sent as x-ms-date.
 string date = ConnectionStringUtil.cI(connection.dv("HTTPTestFile")) ? DateParser.c().x() : DateParser.m("1970-01-01T00:00:00", "yyyy-MM-dd'T'HH:mm:ss", true).x();
 request.UN("token", DocumentDbBase.BuildAuthorizationToken(request, httpMethod , resourceLink , "docs", date));
 request.UN("x-ms-date", date);
 long timestamp = DateParser.i().lv();
 QueryRequest queryRequest = new QueryRequest(this.context , (RequestSettings) writer);
 // A failure is held back rather than thrown at once. This lets the source still receive a row
 // carrying the status, and the failure is rethrown afterwards only when errors are not ignored.
 ConnectorException failure = null;
 try {
 queryRequest.Execute(request);
}
 catch (ConnectorException ex) {
 failure = ex;
}
 if (operation == OperationKind.Delete) {
 FillFromBindings();
}
 if (response == null) {
 response = this.context.et();
 response.rI(true);
}
 // The error collector's error is preferred over the caught exception when building status fields.
 DocumentDbBase.CopyStatusFields(response , errorCollector.u() == null ? failure : errorCollector.u(), columns);
 response.UN("RequestCharge", queryRequest.GetRequestCharge());
 response.UN("ExecutedTimestamp", string.Concat(timestamp));
 source.Xb(response);
 if (failure != null && !continueOnError) {
 throw failure;
}
}
 private void FillFromBindings() {
 response = this.context.et();
 response.rI(true);
 KeyIndex keys = (KeyIndex) response.op();
 ConnectionHelper.ik(keys , this.bindings);
 ConnectionHelper.D(keys , (RowBuffer) response.oN() , this.bindings);
}
 /// <summary>
 /// Only the first batch is kept; later batches are ignored.
 /// </summary>
 public void SetResponse(ConnectionProperties properties) {
 if (response == null) {
 response = properties;
}
}
 public string GetIndexText() {
 string result = string.Concat(requestIndex);
 return result;
}
 public bool IsAsyncCall() {
 bool result = isAsync;
 return result;
}
}
}
