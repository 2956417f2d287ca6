/*
 * Tests a connection by running Initialize and then one fixed GET search for usa through
 * BingSearchCommand with limit 1. Nothing catches exceptions from either step, so they reach the
 * caller, and the rows returned are ignored.
 */
namespace QueryEngine {
internal class TestConnectionCommand :  ConnectorBase,IValueReader {
public void Execute(IHostContext context) {
  Initialize(context, true);
  Request.SetParameter("requesttype", "GET");
  Request.SetParameter("limit", "1");
  Request.SetParameter("url", "https://api.cognitive.microsoft.com/bing/v5.0/search?q=usa");
  context.Execute(new BingSearchCommand(), Request);
}

public string GetDescription() {
  SqlBuilder info = new SqlBuilder();
  info.eW("<rsb:info                     desc='Executes a request against Bing.'>");
  info.eW("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
  info.eW("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
  info.eW("</rsb:info>");
  return info.ToString();
}
}
}
