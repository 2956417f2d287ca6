using System.Data.Odbc;
namespace App.Buffers {
/// <summary>Executes the http request for Live mode.</summary>
internal class ResourceItemUpdateHandler : GeneratorBase, IItemHandler {
  /// <summary>Execute the http request.</summary>
  /// <param name="p_oStatement">Contains query information.</param>
  /// <param name="p_oResponse">Contains headers, status, and other response info.</param>
  /// <param name="p_oConnection">Current connection.</param>
  public void Execute(IRequestContext p_oStatement, IRequestTarget p_oResponse, RequestContext p_oConnection) {
    IRowSource oEventArgs = p_oConnection.GetRequest();

    // Build the request.
    string oRes = p_oResponse.tX().dr().h();
    string sSchemaName = StringHelper.sN(oRes, p_oStatement.Mk());
    IQueryResult oTableDb = QueryFactory.g(p_oStatement, p_oStatement.Ez(), sSchemaName, p_oResponse.tX().F(), true, false);
    IBindingSet oColumns = QueryFactory.W(oEventArgs, p_oStatement.Ez(), sSchemaName, p_oResponse.tX().F());
    QueryBuilder oRequest = RestDataService.CreateRestDataSource(p_oResponse.t(), oColumns, oTableDb, p_oResponse.J());
    oRequest.F();

    // Create request.
    IHttpUrl oSliceRequest = RestDataService.CreateRestClient(p_oStatement, StringHelper.bg(oRequest.L(), "+", "%20"), true);
    // The resource item media type goes with the PATCH body.
    oSliceRequest.x("application/vnd.oracle.adf.resourceitem+json");

    HttpPostCall oConn = new HttpPostCall(oSliceRequest, RestDataService.CreateSqlQueryWithFilter(oEventArgs, this, "/json/", false, null));
    oConn.SetListener(new ErrorHandler());
    oConn.SetBody(RestDataService.BuildUpdatePayload("/json/", oRequest.J(), p_oStatement, sSchemaName, "update"));
    oConn.Patch();

    // Rows are added only after Patch returns, since CollectRows fills m_oRows while the response
    // is read.
    RestDataService.AddRowsToStatement(oEventArgs, m_oRows, m_oRowHeaders);
  }

  /// <summary>This is called after the http response is fully received. We extract
  /// the data from the response and keep the row for the statement.</summary>
  /// <param name="p_oEventArgs">Wrapper for the Response object.</param>
  public void CollectRows(IRowSource p_oEventArgs) {
    // Headers come from the first response row; later rows reuse them.
    if (m_oRowHeaders == null) {
      m_oRowHeaders = (ColumnMap)p_oEventArgs.fG().fN();
    }
    m_oRows.Add((IRowValues)p_oEventArgs.fG().fi());
  }


  private ResultList<IRowValues> m_oRows = new ResultList<IRowValues>();
  private ColumnMap m_oRowHeaders = null;
}
}
