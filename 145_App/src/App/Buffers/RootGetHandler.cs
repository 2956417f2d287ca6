using System.Data.Odbc;
namespace App.Buffers {
/// <summary>Executes the http request for Live mode.</summary>
internal class RootGetHandler : GeneratorBase {
  /// <summary>Execute the http request.</summary>
  /// <param name="p_oStatement">Contains query information.</param>
  /// <param name="p_oResponse">Contains headers, status, and other response info.</param>
  /// <param name="p_oConnection">Current connection.</param>
  public void Execute(IRequestContext p_oStatement, IRequestTarget p_oResponse, RequestContext p_oConnection) {
    // The service root is listed with an empty path, and every value is read from under /json.
    IHttpUrl oInstance = RestDataService.CreateRestClient(p_oStatement, "", true);
    SqlSyntax oConnPath = new SqlSyntax(p_oConnection.GetRequest());
    oConnPath.I("/json");
    HttpRequestSender oConn = new HttpRequestSender(oInstance, oConnPath);
    oConn.SetListener(new ErrorHandler());
    oConn.Send("GET");
  }
}
}
