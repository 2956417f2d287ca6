using System.Data.Odbc;
namespace App.Buffers {
/// <summary>Executes the http request for Live mode.</summary>
internal class ErpIntegrationFinderHandler : FinderQueryHandler {
  /// <summary>Execute the http request.</summary>
  /// <param name="p_oStatement">Contains query information.</param>
  /// <param name="p_oResponse">Contains headers, status, and other response info.</param>
  /// <param name="p_oConnection">Current connection.</param>
  public override void Execute(IRequestContext p_oStatement, IRequestTarget p_oResponse, RequestContext p_oConnection) {
    // The erpintegrations table is read in one request of up to 500 rows, without paging or
    // follow-ups.
    if (StringHelper.si(p_oResponse.t().F(), "erpintegrations")) {
       IRowSource oEventArgs = p_oConnection.GetRequest();
       // Rows are only fetched when no next page is requested.
       if (StringHelper.Uh(oEventArgs.Hu("rows@next"))) {
         string sExistingSchemaName = oEventArgs.Hu("SchemaName");
         string sExistingTableName = p_oResponse.t().F();
         IBindingSet oColumns = QueryFactory.W(oEventArgs, p_oStatement.Ez(), sExistingSchemaName, sExistingTableName);
         IQueryResult oTableDb = QueryFactory.g(p_oStatement, p_oStatement.Ez(), sExistingSchemaName, sExistingTableName, true, true);
         QueryBuilder oRequest = RestDataService.CreateRestDataSource(p_oResponse.t(), oColumns, oTableDb, p_oResponse.J());
         oRequest.AddParameter("limit", "500");
         oRequest.F();
         IHttpUrl oSliceRequest = RestDataService.CreateRestClient(p_oStatement, StringHelper.bg(oRequest.L(), "+", "%20"), true);
         HttpRequestSender oConn = new HttpRequestSender(oSliceRequest, RestDataService.CreateSqlQueryWithFilter(oEventArgs, this, oTableDb.yd(RestDataService.RelativeXPathAnnotation), false, null));
         oConn.SetListener(new ErrorHandler());
         oConn.Get();
       }
    } else {
      base.Execute(p_oStatement, p_oResponse, p_oConnection);
    }
  }
}
}
