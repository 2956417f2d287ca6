/*
 * Tests a connection. After K runs with the request, an empty 'accesstoken' value is rejected.
 * Then 'jsonPath', 'url' (D plus 'groups') and 'requesttype' GET are passed through Ry, and yb
 * runs a new HttpRequestOperation with them. If that returns, 'success' is set to 'true' and xb is
 * called. Any exception inside the try block is rethrown as a TestConnectionException whose text
 * carries the original message.
 */
using System;

namespace YouTubeAnalytics
{
  #region ConnectionTestOperation
  internal class ConnectionTestOperation : YouTubeOperationBase, ICommand
  {
    #region ICommand Members
    
    public void Execute(CommandRequest request) {
      this.K(request);

        // This check sits before the try block, so a missing token gives its own message and is
        // not wrapped as 'Connection failed'.
        if (StringHelper.Uf(this.p.bS("accesstoken"))) {
            throw ExceptionFactory.I("TestConnectionException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
        }

        try
        {
            this.p.Ry("jsonPath", "/json/items");
            this.p.Ry("url", YouTubeOperationBase.D + "groups");
            this.p.Ry("requesttype", "GET");
            // Success is reported only if yb returns without throwing. Any exception jumps to the
            // catch block and skips the 'success' output.
            this.P.yb(new HttpRequestOperation(), this.p);
            this.P.yH("success", "true");
            this.P.xb();
        }
        catch (System.Exception ex)
        {
            string errorName = "TestConnectionException";
            string errorFormat = "Connection failed: {0}";
            object[] args = new object[1];
            args[0] = ex.Message;

            throw ExceptionFactory.I(errorName, errorFormat, args);
        }
    }
    
    /// <summary>
    /// Returns an rsb:info block that declares a single output, 'success'.
    /// </summary>
    public string GetDescription()
        {
        TextBuilder description = new TextBuilder();

            description.ix("<rsb:info                     desc='Test the connection to Google Analytics.'>");
            description.ix("<output name='success'        desc='Whether the test was successful or not.' />");
            description.ix("</rsb:info>");

        string result = description.ToString();
        return result;
        }
    #endregion
  }
  #endregion
}
