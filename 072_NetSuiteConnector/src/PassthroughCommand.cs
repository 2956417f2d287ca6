/*
 * Prepares the request state through Initialize, then hands the request and RequestRecord to the
 * shared CookieCache through its r method. GetDescription returns null.
 */
namespace NetSuiteConnector
{
  internal class PassthroughCommand : NetSuiteQueryProcessor, IConnectorCommand
  {
    public PassthroughCommand()
    {
    }

    public void Execute(RequestContext request)
    {
      this.Initialize(request);
      NetSuiteQueryProcessor.CookieCache.r(request, this.RequestRecord);
    }

    public string GetDescription()
    {
      return null;
    }
  }
}
