/*
 * Creates a view from a URL, taking the list and web URL from its "/"-separated parts. A missing
 * URL, or one with fewer than four parts, throws before any request is made. A ServiceException
 * from createView is printed and ends the command, and an AppException is rethrown after the
 * connection is destroyed.
 */
using System;

namespace rxo220u {
  class Sfn : Command {
    public void run(Connection con) {
      SharePointListConnection conn = new SharePointListConnection(this);
      SharePointHelper.addConnectionProperties(con, conn);
      if (Util.isGlue()) {
        Util.fixProxies(con, null);
        conn.config("UsePlatformHTTPClient=true");
      }

      // Reads the current "HttpCookies" setting and, when it is set, writes it back in name=value
      // form.
      string cookies = conn.config("HttpCookies");
      if (!Util.isNull(cookies)) {
        conn.config("HttpCookies=" + cookies);
      }

      String url = con.getString("url");
      String list = Util.coalesce(con.getString("list"), "");

      string webURL = "";
      if (!Util.isNull(url)) {
        String[] parts = Util.split(url, true, "/");
        if (parts.Length < 4) {
          throw ExceptionFactory.createException("SharePointException", "Invalid URL: {0}", url);
        }

        // Example: parts ending P, Q, R, S give web URL R, the second from the end, and list P,
        // the fourth from the end, unless "list" was supplied.
        if (list == "") {
          list = parts[parts.Length - 4];
        }

        webURL = parts[parts.Length - 2];
      }
      else {
        throw ExceptionFactory.createException("SharePointException", "URL is null or empty.");
      }

      try {
        conn.setList(list);
        conn.createView(webURL, url);
      }
      catch (ServiceException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        SharePointHelper.printException(con, e);
        return;
      }
      catch (AppException e) {
        SharePointHelper.destroyConnection(con, conn, e);
        throw;
      }

      SharePointHelper.releaseConnection(con, conn);

      con.set("result", "Success");
      con.ready();
    }

    /// <summary>
    /// The usage text comes from getServiceUsage, which a subclass can override; here it is "".
    /// </summary>
    public string getUsageString() {
      string usageString = getServiceUsage();
      return usageString;
    }

    protected internal virtual string getServiceUsage() {
      String usageString = "";
      return usageString;
    }

    protected internal virtual string getViewUsage() {
      String usageString = "";
      return usageString;
    }
  }
}
