using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

  /// <summary>
  /// Implementation of CQuickBooksTestConnection language service.
  /// </summary>  
  class CQuickBooksTestConnection : WWj, lhk {

    #region Implementation of lhk

    /// <summary>
    /// Performs the <b>Test Connection</b> operation.
    /// </summary>
    public void LO(lty s) {

      X = s.Yt();
      
      WWm.n(s, X);

      // Add custom input attribute values to the connection.
      WWm.G(s, X);

      ((lti)s).ON(new WkW(), X);
    }

    /// <summary>
    /// Gets the schema associated with this operation.
    /// </summary>
    /// <returns>The schema.</returns>
    public string Am() {
      lNb sb = new lNb();

      sb.SN("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
      sb.SN("<output name='success'        desc='Whether the test was successful or not.' />");
      sb.SN("</rsb:info>");

      string schema = sb.ToString();

      return schema;
    }

    #endregion Implementation of lhk
  }

  #endregion ServiceOperation
}
