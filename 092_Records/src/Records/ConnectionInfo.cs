/*
 * Holder for a host, user name and region, all left null.
 */
using System;
using System.Xml.Xsl;
namespace Records {
  sealed class ConnectionInfo {
    public String Host;
    public String UserName;
    public String Region;
    public ConnectionInfo () {
    }
  }
}
