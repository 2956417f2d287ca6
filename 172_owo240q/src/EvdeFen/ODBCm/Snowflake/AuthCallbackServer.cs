/*
 * Runs a small local HTTP listener that waits for a browser redirect carrying an authentication
 * token and answers it with a status page. The constructor registers this object as the listener
 * of its HttpServer, which then calls allocReceived with raw request bytes. allocReceived pulls
 * the token out through GetToken, stores it in userToken, replies with an HTML page built by
 * SuccessPageHtml and clears the waiting flag. Callers call start, watch getWaitForResponse, then
 * read getToken or getException, and end with stop or closeServer.
 */
using System;
using System.Text;

namespace EvdeFen.ODBCm.Snowflake {
  sealed class AuthCallbackServer : IHttpServerListener, ICallbackServer {
    /// <summary>
    /// Owned by this instance and created once in the constructor; every port, CORS and send call
    /// is delegated to it.
    /// </summary>
    private HttpServer http = null;
    /// <summary>
    /// Waiting flag reported by getWaitForResponse; set by start and cleared by stop, by a GET or
    /// POST reply, or by a failed request.
    /// </summary>
    private bool authInProgress = false;
    /// <summary>
    /// Becomes true after the first OPTIONS request and stays true, so every later request only
    /// records an exception.
    /// </summary>
    private bool optionsReceived = false;
    private String sessionId = "";
    private String redirectUrl = "";
    /// <summary>
    /// Stays null until a GET or POST arrives; may also stay null if no token is found in that
    /// request.
    /// </summary>
    private String userToken = null;
    private Exception exception = null;
    
    /// <summary>
    /// Passing this as the listener is what routes incoming data to allocReceived; the server gets
    /// 3 threads, a 65536-byte buffer and CORS enabled.
    /// </summary>
    public AuthCallbackServer() {
      http = new HttpServer(this);
      http.setServerThreads(3);
      http.setBufferSize(65536);
      http.setEnableCors(true);
    }
    
    public void setWaitForResponse(bool waitForResponse) {
      this.authInProgress = waitForResponse;
    }

    public bool getWaitForResponse() {
      bool wait = this.authInProgress;
      return wait;
    }
    
    public void start() {
      // The flag is raised before the server starts, so a fast request that clears it is not
      // overwritten afterwards.
      setWaitForResponse(true);
      http.start(true);
    }
    
    public void stop() {
      // Clearing the flag first releases anyone waiting on getWaitForResponse even if stopping the
      // server throws.
      setWaitForResponse(false);
      http.stop();
    }

    public String getToken() {
      String token = userToken;
      return token;
    }

    public Exception getException() {
      Exception ex = exception;
      return ex;
    }

    public void closeServer() {
      http.closeServer();
    }
    
    public int getClientPort() {
      int port = http.getPort();
      return port;
    }

    public bool isClosed() {
      bool closed = http.isClosed();
      return closed;
    }
    
    public String getCorsDomain(String host) {
      String trustedHost = http.getCorsDomain(host);
      return trustedHost;
    }

    
    /// <summary>
    /// This and the other empty handlers satisfy the listener interface; this server only needs
    /// allocReceived.
    /// </summary>
    public void clientOpen(String connectionId, int ID, String station) { }

    public void clientLockedTables(String connectionId, int ID, bool[] tables) { }

    /// <summary>
    /// Empty payloads are ignored, and an OPTIONS request gets no reply here; it only sets
    /// optionsReceived.
    /// </summary>
    public void allocReceived(String connectionId, byte[] data, bool isFinal) {
      try { 
        if (data.Length > 0) {
          String request = Encoding.UTF8.GetString(data);

          if (!optionsReceived) { // check if options
            if (request.StartsWith("OPTIONS ")) {
              optionsReceived = true;
            }

            // GET and POST are handled the same way: each extracts the token and sends a page
            // whether or not one was found.
            if (request.StartsWith("GET ") || request.StartsWith("POST ")) {
              userToken = this.GetToken(request);

              String body = null;
              // The response is assembled by hand; the blank line added with Content-Length
              // separates the headers from the HTML body.
              String httpOkResponse = "HTTP/1.1 200 OK\r\nContent-Type: text/html\r\n";
              if (!StringUtil.isNullOrEmpty(userToken)) {
                body = SuccessPageHtml("Authorization Successful!","You may now close this window.");
              } else {
                body = SuccessPageHtml("Authorization Failed!","Please check your user and connection details and try again.<br>If issues persist, please contact support@vendor.example.<br><br>You may now close this window.");
              }
              httpOkResponse = httpOkResponse + "Content-Length: " + body.Length + "\r\n\r\n";
              httpOkResponse = httpOkResponse + body;
              http.send(connectionId, httpOkResponse);
              // Clearing the flag after the send lets a waiting caller read userToken once the
              // browser has been answered.
              authInProgress = false;
              
            }

          } else {
            // Reached for any request after an OPTIONS; the request gets no reply and the failure
            // is left for getException.
            exception = new ProviderException("CoreException", "Un-supported CORS request.");
          }

          
        }
      } catch (Exception ex) {
        // On failure, waiting ends and the client gets a plain "ERROR:" line with the message in
        // place of an HTTP response.
        authInProgress = false;
        http.send(connectionId, "ERROR:" + ex.Message);
      }
    }

    public void fileOpen(String connectionId, int ID, String alias) { }

    public void fileClose(String connectionId, int ID, String alias) { }

    public void allocLogin(String connectionId) { }

    public void execRequest(String connectionId, String sql) { }

    public void allocReceivedFile(String connectionId, byte[] data, String virtualPath, String physicalPath, String contentType, bool[] isFinal) { }

    public void rowsRequested(String connectionId, String query, String cols, int[] rowIndexes, String[] datatypes, String[] versions, String[] mappings) { }


    /// <summary>
    /// Tries the header-based reader first and returns its result whenever it does not throw, even
    /// if that result is null; the query-string parsing below runs only after an exception.
    /// </summary>
    private String GetToken(String request) {
      String token = null;
      try {
        HttpRequestReader client = new HttpRequestReader();
        client.setUrl(request);
        client.setEnableCorsPreflight(true);
        client.setLocation("/json/token");
        token = client.getReadAll();
        return token;
      } catch (Exception) { 
        // ignore exception - no token in header
      }

      // Check for token in url request - Legacy behaviour
      if (request.StartsWith("POST ")) {
        // Takes the span from just after "POST " to the next space, which is the request target,
        // then splits it on "&" into name=value pairs.
        String[] tokens = StringUtil.split(StringHelper.substring(request, "POST ".Length, request.IndexOf(' ',"POST ".Length)), true, "&" );
        for (int x = 0; x < tokens.Length; x ++) {
          String[] nameValue = StringUtil.split(tokens[x], true, "=" );  
          // Only a pair with exactly one "=" and a name matching "token" in any case counts; the
          // first match wins.
          if (nameValue.Length == 2 && StringUtil.equalsIgnoreCase(nameValue[0], "token")) { // Include token=<token> in URL
            token = nameValue[1];
            break;
          }
        }
      } else if (request.StartsWith("GET ")) {
        
        // For "GET /cb?token=abc&x=1 HTTP/1.1", '?' is at index 7, so the span runs from index 8
        // to the space before HTTP, giving "token=abc&x=1" and the token "abc".
        int queryStartIdx = request.IndexOf('?');
        // The space search starts at the '?' position, so the space after "GET" is skipped and the
        // target's end is found.
        String[] tokens = StringUtil.split(StringHelper.substring(request, request.IndexOf('?')+ 1, request.IndexOf(' ',queryStartIdx)), true, "&" );
        for (int x = 0; x < tokens.Length; x ++) {
          String[] nameValue = StringUtil.split(tokens[x], true, "=" );  
          if (nameValue.Length == 2 && StringUtil.equalsIgnoreCase(nameValue[0], "token")) { // Include token=<token> in URL
            token = nameValue[1];
            break;
          }
        }
      }
     

      // Null when neither the reader nor the query string supplied a token; allocReceived then
      // sends the failure page.
      return token;
    }
    
    /// <summary>
    /// Builds a fixed page around two texts; header and body go in as raw HTML, so the failure
    /// message's br tags render as line breaks.
    /// </summary>
    private static String SuccessPageHtml(String header, String body) {
      var sb = new StringBuilder();
      sb.Append("");
      sb.Append("<head>\n");
      sb.Append("\t<title>External Authentication status</title>\n");
      sb.Append("</head>\n");
      sb.Append("\n");
      sb.Append("<body style='margin: 0px; padding: 0px;'>\n");
      sb.Append(
          "  <table style=\n");
      sb.Append(
          "  'background-image: background-repeat: repeat-x; height:100%;' bgcolor=\"whitesmoke\"  width=\"100%\" summary=''>\n");
      sb.Append("    <tr>\n");
      sb.Append(
          "      <td align='center' valign=top>\n");
      sb.Append("");
      sb.Append(
          "        <table width='700' border='0' cellpadding='0' cellspacing='0' style=\n");
      sb.Append(
          "        'border:1px solid gainsboro;' summary=''>\n");
      sb.Append("          <tr>\n");
      sb.Append(
          "            <td valign='top' align='center' colspan=\"3\" bgcolor=\"white\">\n");
      sb.Append(
          "              <table width='100%' border='0' cellspacing='0' cellpadding='0' summary='' style='height:62px;'>\n");
      sb.Append("                <tr>\n");
      sb.Append(
          "                  <td align='left' valign='middle' bgcolor='#FFFFFF' style=\n");
      sb.Append(
          "                  'color: #e3e3e3; font-family: Helvetica, sans-serif; font-size: 12px; letter-spacing: 0px; padding-left: 20px;'>\n");
      sb.Append("");
      sb.Append("\n");
      sb.Append(
          "                  <td align='right' valign='middle' bgcolor='#FFFFFF' style=\n");
      sb.Append("");
      sb.Append("");
      sb.Append("              </table>\n");
      sb.Append("");
      sb.Append("");
      sb.Append("\n");
      sb.Append("          <tr>\n");
      sb.Append(
          "            <td valign='top' align='center' style=\n");
      sb.Append(
          "            'border-top:1px solid gainsboro; padding:0px;' bgcolor=\"white\">\n");
      sb.Append("\n");
      sb.Append("\n");
      sb.Append("\n");
      sb.Append(
          "<table style='background-color:#00A0FF; border-top: solid 1px gainsboro; border-bottom: solid 1px gainsboro; width:100%;'>\n");
      sb.Append("<tr>\n");
      sb.Append("\t<td width=10%></td>\n");
      sb.Append("\t<td width=80%>\n");
      sb.Append("\t<center>\n");
      sb.Append("");
      sb.Append(
          "\t<p style=\"padding: 0px; margin: 0px; color:white; font-size: 28px; letter-spacing: -0px; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; \">\n");
      // The header text appears in large white type inside the blue banner.
      sb.Append("       " + header + "\n");
      sb.Append("\t</p>\n");
      sb.Append("\t<div style='border-bottom:1px solid black;margin:10px 0;'></div>\n");
      sb.Append("\t<br>\n");
      sb.Append(
          "\t<p style=\"font-size: 16px; line-height:1.5em; margin-bottom:1em; font-family: 'Segoe UI', Helvetica, Verdana, sans-serif!important; color:white;\">\n");
      // The body text appears below the divider in the smaller paragraph style.
      sb.Append("\t\t" + body + "\n");
      sb.Append("\t</p>\n");
      sb.Append("\t<br>\t\t\t\n");
      sb.Append("\t</center>\n");
      sb.Append("");
      sb.Append("");
      sb.Append("\t<td width=10%></td>\n");
      sb.Append("");
      sb.Append("</table>\n");
      sb.Append("");
      sb.Append("");
      sb.Append("        </table>\n");
      sb.Append("\n");
      sb.Append(
          "        <table width=\"670\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\" summary=''>\n");
      sb.Append("          <tr>\n");
      sb.Append(
          "            <td width=\"615\" height=\"5\" style='padding-top:10px;'><span style=\n");
      sb.Append(
          "            \"font-family: 'Segoe UI', Arial, Verdana, Tahoma; font-size: 16px; color: black; line-height: 18px; font-size: 7pt;\">\n");
      sb.Append("");
      sb.Append("");
      sb.Append("");
      sb.Append("");
      sb.Append("");
      sb.Append("");
      sb.Append("");
      sb.Append("");
      sb.Append("");
      sb.Append("        </table>\n");
      sb.Append("");
      sb.Append("");
      sb.Append("  </table>\n");
      sb.Append("</body>\n");
      sb.Append("");
      return sb.ToString();
    }

  }
}
