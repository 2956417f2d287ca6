/*
 * Fetches a CSRF token and session cookies with one request and records them for later calls. It
 * first clears any X-CSRF-Token header from cvb, then sends a request to the url with the token
 * header set to Fetch. It keeps the first response header whose name starts with the token header
 * name and joins all cookies into one name=value string. The results go to the context as a
 * success flag plus values, and to the connection through xP, before context.Ga ends the
 * operation.
 */
using System;


namespace App.Connector.Metadata {
/// <summary>
/// 
/// Retrieve the CSRF token to embed in subsequent requests.
/// 
/// <input name="url" type="String" required="False">The URL to fetch the token from.</input>
/// <input name="tokenheader" type="String" required="False">The token header to send. Default -- X-CSRF-Token.</input>
/// </summary>
internal class CsrfTokenConnector : FeedBase, IOperation {

    public string GetDefaultString() {                                                         
        string result = "";
        return result;
    }

    public void Execute(ConnectionContext context) {                   
        string tokenHeaderLine = "";
        string token = "";
        string cookie = "";
        string url = context.RM("url");
        // As the input description states, the header defaults to X-CSRF-Token when no tokenheader
        // input is given.
        string tokenHeader = StringHelper.Ov(context.RM("tokenheader")) ? "X-CSRF-Token" : context.RM("tokenheader");

        ((ContextAccess)(object)context.GC()).g(true);
            
        DataConnectionBase connection = (DataConnectionBase)context.oC("connection");

        r(context);

        TableSource query = (TableSource)context.oC("query");

        if ((StringHelper.Ov(url))) {
            url = connection.CC("url");
        }

        int headerIndex = 0;

        // Only the first header named exactly X-CSRF-Token is cleared, so an older token is not
        // sent with the fetch; its name and value slots are set to null, not removed.
        while (headerIndex < cvb.oj("header:name")) {

            if (cvb.an("header:name", headerIndex).Equals("X-CSRF-Token")) {

                cvb.CY("header:name", null, headerIndex);
                cvb.CY("header:value", null, headerIndex);

                break;
            }

            headerIndex++;
        }

        HttpRequest request = new HttpRequest(cvb);

        request.Je(url);
        // The token header is sent with the value Fetch to request a new token.
        request.Q(tokenHeader, "Fetch");
        request.t().F("JSESSIONID");

        HttpRequestMessage response = new HttpRequestMessage(request);

        response.f();

        ResultRow headers = response.b();
        ResultRow cookies = response.s();

        ColumnIterator names = headers.J();
        // Header names are matched by prefix, ignoring case, and only the first match is kept, so
        // X-CSRF-Token also matches a header named x-csrf-token-extra.
        while (names.nx()) {
            string name = (string)names.nl();
            if ((name.ToLower().StartsWith(tokenHeader.ToLower()))) {
                tokenHeaderLine = (tokenHeader + ": " + headers.A(name).ToString());
                token = headers.A(name).ToString();
                    
            break;
            }
        }

        names = cookies.J();
        while (names.nx()) {
            string name = (string)names.nl();
            string value = cookies.A(name).ToString();

            // Cookie attributes after the first semicolon are dropped, so abc; Path=/ becomes abc,
            // and the pairs are joined with a semicolon and a space.
            int separator = value.IndexOf(";");

            if ((separator > -1)) {
                value = value.Substring(0, separator);
            }

            if ((StringHelper.Ov(cookie)) == false) {
                cookie = (cookie + "; ");
            }

            cookie = (cookie + name + "=" + value);
        }
        
        ConnectionValidator.X(cookie, cvb);

        // Either a token line or any cookie counts as success.
        if ((StringHelper.Ov(tokenHeaderLine)) == false || (StringHelper.Ov(cookie)) == false) {
            context.TP("success", "True");
            context.TP("", tokenHeaderLine);
            context.TP("", cookie);
            connection.xP("", token);
            connection.xP("", cookie);
        }
        else {
            context.TP("success", "False");
        }

        context.Ga();
    }
}
}
