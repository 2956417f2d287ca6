using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

  /// <summary>
  /// Implementation of CQuickBooksExecuteBatch language service.
  /// </summary>
  class CQuickBooksExecuteBatch : WWj, lhk {

    #region Implementation of lhk

    /// <summary>
    /// Performs the <b>ExecuteBatch</b> operation.
    /// </summary>
    public void LO(lty s) {

      K = s;
      // Set easier to use variables.
      X = s.Yt();
      lGD.nA(s.YR(), X, false);

      // Add auth and filter meta data to the connection.
      WWm.n(s, X);

      // Add custom input attribute values to the conn so that QueryInfoAttributes 
      // can be governed by the properties provided by the user.
      WWm.G(s, X);

      string qbOperationName = s.YC("operationname");
      this.j.Clear();
      ((lti)s).ON(WWj.b.o(qbOperationName), X);
      
    }

    /// <summary>
    /// Gets the schema associated with this operation.
    /// </summary>
    /// <returns>The schema.</returns>
    public string Am() {
      lNb sb = new lNb();

      sb.SN("<rsb:info                     desc='Executes a stored procedure.'>");
      sb.SN("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      sb.SN("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.SN("<output name='id'             desc='Id of the returned entity.' />");
      sb.SN("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.SN("</rsb:info>");

      string schema = sb.ToString();

      return schema;
    }

    #endregion Implementation of lhk
  }

  #endregion ServiceOperation

}
