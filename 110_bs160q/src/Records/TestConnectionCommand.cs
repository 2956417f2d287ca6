/*
 * Checks a connection by having PagedRequestHandler send a GET to the sheets path under BaseUrl,
 * with an empty jsonPath and no isById flag.
 */
namespace Records
{
  internal class TestConnectionCommand : SmartsheetOperationBase
	, IOperation
  {
    public void RequestSheets(IOperationContext operationContext)
    {
      Initialize(operationContext);
      requestAttributes.SetAttr("requesttype", "GET");
      requestAttributes.SetAttr("url", BaseUrl + "sheets");
      requestAttributes.SetAttr("jsonPath", "");

      operationContext.wH(new PagedRequestHandler(), requestAttributes);
    }
    public string DescribeTestConnection()
    {
      string description = "";
      return description;
    }
  }
}
