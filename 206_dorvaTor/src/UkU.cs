/*
 * Shared base for the MailChimp data operations. Its static strings describe the namespace and the
 * common inputs, and its instance methods send requests and turn replies into rows. H sends a
 * request with the item's credentials and returns the body, routing any failure through y, which
 * always throws. M maps the JSON reply to output columns via UPQ, and A writes to the item's log
 * file. Subclasses build a URL from V, call H, then pass its result to M.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using MelmeTro;
using dorvaTor.Mb160Q;
using dorvaTor;
using dorvaTor.Ma160Q;
using dorvaTor.Lh160Q;

namespace dorvaTor {
  internal class UkU {

    public static string I = "<ns prefix='mc' name='http://www.melmetro.com/ns?MailChimpOps/v1/' />";
    public static string L = "<input name=oauthaccesstoken"
                             + "            desc='The OAuth Access Token.' />";

    public static string k = "<input name=multiitemresponse"
                             + "            desc='Whether or not multiple items are returned (i.e. an array).' />";

    /// <summary>
    /// Common input list used by the get, add, update and delete descriptions, starting with the
    /// token and multi-item inputs.
    /// </summary>
    public static string W = L
                             + k
                             + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
                             + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
                             + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
                             + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
                             + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
                             + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
                             + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
                             + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
                             + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
                             + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
                             + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
                             + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
                             + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
                             + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
                             + "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"
                             + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>";
    public static string coq = "3.0";

    /// <summary>
    /// Base address with a {dc} placeholder that callers replace with the datacenter input,
    /// followed by the version in coq.
    /// </summary>
    public static string V = "https://{dc}.api.mailchimp.com/" + coq;

    private string extra = "";
    public UkU() { }
    
    public string H(Ugx item, string url, string postData, string method) {
      UkS objUkS = new UkS(item.oV()); // initialize an Http object
      string accessToken = item.oD("oauthaccesstoken");
      string apiKey = item.oD("apikey");

      // A missing token or a missing key throws before any request is sent.
      if (Uni.MB(accessToken) || Uni.MB(apiKey)) {
        throw new UgQ("MailChimp Error", "An OAuth Access Token and API Key are required for all requests to MailChimp.");
      }
      objUkS.r("oauth-token", accessToken);
      objUkS.v("apikey " + apiKey);

      try {
        // Method names are case-insensitive. POST, PATCH and DELETE set the body and log it at
        // level 3 first, while GET sends no body.
        method = method.ToUpper();
        if (method.Equals("GET")) {
          objUkS.k( url); // execute an HTTP GET
        }
        else if (method.Equals("POST")) {
          objUkS.H(postData);
          A(item, "Request: " + postData, 3);
          objUkS.x(url); // execute an HTTP POST
        }
        else if (method.Equals("PATCH")) {
          objUkS.H(postData);
          A(item, "Request: " + postData, 3);
          objUkS.I(url); // execute an HTTP PATCH
        }
        else if (method.Equals("DELETE")) {
          objUkS.H(postData);
          A(item, "Request: " + postData, 3);
          objUkS.g( url); // execute an HTTP DELETE
        }
        else {
          // Thrown inside the try, so the catch below handles an unknown method like a failed
          // request.
          throw new UgQ("MailChimp Error", "Invalid HTTP method: [" + method + "].");
        }

      }
      catch (UgQ ex) {
        string resp = "";
        string status = "500 - Unknown";

        try {
          // If there was an error returned from the server, we still want the response content,
          // and the response header values too.
          resp = objUkS.v();
          status = objUkS.s();

          A(item, "Error Response: " + resp, 3);
        }
        catch (UgQ ex2) {
          // If the error body or status cannot be read, both messages are joined into one
          // exception.
          throw new UgQ("MailChimp Error", ex.Message + " " + ex2.Message);
        }
        // y always throws, so a failed request never reaches the return below.
        y(resp, status);
      }
      finally {
        // Cleanup with p runs only when r reports false, on success and failure alike.
        if (!objUkS.r()) {
          objUkS.p(); // Make sure to clean up all resources
        }
      }

      // The body is read after the finally block has run.
      string retStr = objUkS.v();
			return retStr;
    }

    /// <summary>
    /// Turns an error reply into an exception and always throws. Unparsable text gives the status
    /// and raw body, and a reply with both error and error_message gives those two values. Anything
    /// else gives the status and body.
    /// </summary>
    public void y(string response, string status) {
      FB jsonObj = new FB();

      jsonObj = new FB(); // loading JSON-response into JSONObject
      jsonObj.x(true);

      try {
        jsonObj.l(response);
      }
      catch (Exception) {
        throw new UgQ("MailChimpException", "Server error: [" + status + " " + response + "]");
      }


      if (jsonObj.W("/json/error/") && jsonObj.W("/json/error_message/")) {
        jsonObj.g("/json/error/");
        string mc_error = jsonObj.l();
        jsonObj.g("/json/error_message/");
        string mc_error_msg = jsonObj.l();

        throw new UgQ("MailChimpException", "Server error: " + mc_error + ": " + mc_error_msg);
      }

      throw new UgQ("MailChimpException", "Server error: [" + status + " " + response + "]");
    }

    public void M(string response, Ugx item) {
      string operation = (item.oD("operation") != null) ? item.oD("operation").ToLower() : "";

      // A delete operation may return an empty body; any other operation needs content.
      if (operation != "mailchimpdelete" && Uni.MB(response)) {
        throw new UgQ("MailChimp Error", "There was a problem getting the response from MailChimp.  Response is null or empty.");
      }

      // When multiitemresponse is true, the lowercased xpath names the array that holds rows, so
      // members makes column keys start with /json/members/. Otherwise keys sit directly under
      // /json/.
      string arrName = Uni.l(item.oD("multiitemresponse"), false) ? item.oD("xpath").ToLower() : ""; // multi items has multiple rows
      UPQ objUPQ = new UPQ(item);
      UBF<string> arrKey = new UBF<string>(); // for results
      UBn oMaps = new UBn(); // for normal columns
      UBn oMapsAgg = new UBn(); // for aggregate columns (i.e count(1))

      arrKey.Add("/json/" + arrName); // set global key for results

      // merge columns and xpaths
      string[] columns = Uni.t(item.oD("columns"), true, ',');
      string[] xpaths = Uni.t(item.oD("columnxpaths"), true, ',');
      string[] aggregates = Uni.t(item.oD("aggregates"), true, ',');
      string[] aggXpaths = Uni.t(item.oD("aggregatexpaths"), true, ',');

      // Each column pairs with the xpath at the same index, so the counts must match.
      if (columns.Length != xpaths.Length || aggregates.Length != aggXpaths.Length) {
        // These arrays must be the same size.
        throw new UgQ("MailChimpException", "The number of columns must match the number of XPaths.");
      }

      // Offset of the first dot in a column name. It is found on the first name that has one and
      // then reused for every later column and aggregate, so t.id gives 1 and the stored name id.
      // While no dot is found it stays -1, which keeps whole names.
      int hasMargins = -1;
      for (int i = 0; i < columns.Length; i++) {
        if (hasMargins == -1) { // if no column margins are used, only need to do detect once
          hasMargins = columns[i].IndexOf(".");
        }
        // A name that ends at the prefix, such as t., is skipped together with its xpath.
        if ((columns[i].Substring(hasMargins + 1)).Equals("")) { // empty column
          continue;
        }

        oMaps.d("/json/" + (arrName.Equals("") ? "" : arrName + "/") + xpaths[i], columns[i].Substring(hasMargins + 1));
      }

      for (int i = 0; i < aggregates.Length; i++) {
        if (hasMargins == -1) { // if no column margins are used, only need to do detect once
          hasMargins = aggregates[i].IndexOf(".");
        }
        if ((aggregates[i].Substring(hasMargins + 1)).Equals("")) { // empty column
          continue;
        }
        oMapsAgg.d("/json/" + (arrName.Equals("") ? "" : arrName + "/") + aggXpaths[i], aggregates[i].Substring(hasMargins + 1));
      }


      // Aggregate mappings are handed over before u parses the response with the column map and
      // the row key.
      objUPQ.E(false);
      objUPQ.t(oMapsAgg);
      objUPQ.u(response, oMaps, arrKey, false);
    }

    /// <summary>
    /// Writes only when the logfile input is set; otherwise the message is dropped.
    /// </summary>
    public void A(Ugx item, string message, int level) {
      string strFile = item.oD("logfile");

      if (!Uni.MB(strFile)) {
        Udy.M(strFile).g(level, message);
      }
    }
  }
}
