using System;
using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

  /// <summary>
  /// Implementation of CQuickBooksExecute language service.
  /// </summary>
  class CQuickBooksExecute : WWj, lhk, lWR {

    #region Implementation of lhk

    /// <summary>
    /// Performs the <b>Execute</b> operation.
    /// </summary>
    public void LO(lty s) {

      K = s;
      // Set easier to use variables.
      X = s.Yt();
      lGD.nA(s.YR(), X, false);

      // Add auth and filter meta data to the connection.
      WWm.n(s, X);

      // Add custom input attribute values to the connection so that QueryInfoAttributes 
      // can be governed by the properties provided by the user.
      WWm.G(s, X);

      string qbOperationName = s.YC("operationname");
      this.j.Clear();
      ((lti)s).BY(WWj.b.o(qbOperationName), X, this);

      bool pushTitleColumns = true;
      if (!lGD.BI(X.SA("pushtitlecolumns")))
        pushTitleColumns = lGD.r(X.SA("pushtitlecolumns"), true);
      PushRows(pushTitleColumns);
    }
    
    public void PushRows(bool pushTitleColumns) { 

      // push the reply rows to the output
      for (int i = 0; i < this.j.r(); i++) {

        lxF p = ((lxF)this.j.h(i));
        string rowType = p.E("qb:rowtype");
        // Title rows are only pushed if requested.
        if (rowType.Equals("TitleData") && !pushTitleColumns) 
          continue;

        K.OR("id", "" + (i + 1));
        K.OR("rowtype", rowType);
        
        for (int j = 0; j < p.J("column_value"); j++) {

          K.OR("ColumnValue" + (j + 1), p.I("qb:column_value", j + 1));

        }

        K.Yp();

      }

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

    public void LA(lUl rs) {
      lxF ROW = ((lUW)rs).y();
      this.j.Add(ROW);
    }

    #endregion Implementation of lhk
  }

  #endregion ServiceOperation

}
