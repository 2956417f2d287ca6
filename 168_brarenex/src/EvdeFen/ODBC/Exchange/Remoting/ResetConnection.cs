using System.Security.Cryptography;
using Microsoft.VisualBasic;

using EvdeFen.ODBC.Internal;
using EvdeFen.ODBC.Exchange;
using EvdeFen.ODBC.Exchange.Utilities;

using System.Web;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml.XPath;
using EvdeFen.ODBC.Exchange.Remoting;

namespace EvdeFen.ODBC.Exchange.Remoting {
  /// <summary>
  /// Force close the alive http clients.
  /// </summary>
  class ResetConnection : EvdeFen.ODBC.Ob {

    /// <summary>
    /// Get the Protocol Description
    /// </summary>
    /// <returns>The description of this protocol.</returns>
    public string GetProtocolDescription() {
      string ret = "<rsb:info desc='Close the alive http connections.'>" +
          "<input name='connectionid' desc='The connection id.' required='true' />" +
          "</rsb:info>";

      return ret;
    }

    /// <summary>
    /// Force delete the connection identified by the connection id.
    /// </summary>
    /// <param name="info">The exchange remoting protocol.</param>
	public void oP(EvdeFen.ODBC.Exchange.RemotingProtocolInfo info) {
      // Closes the kept-alive HTTP connections registered under the given connection id; no
      // request is sent to the server.
      HttpUtils.CloseAliveConnection(info.GetInputParameter("connectionid"));
    }
  }
}
