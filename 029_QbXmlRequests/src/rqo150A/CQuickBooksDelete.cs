using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

  /// <summary>
  /// Implementation of CQuickBooksDelete language service.
  /// </summary>  
  class CQuickBooksDelete : WWj, lhk, lWR {

    #region Implementation of lhk

    /// <summary>
    /// Performs the <b>Delete</b> operation.
    /// </summary>
    public void LO(lty s) {

      // set easier to use variables
      if (lGD.BI(s.YC("id"))) throw new lGW("The Id must be specified to perform a delete.");
      T(s);
      WWm.G(s, X);

      string qbOperationName = "";
      if (dby.Equals("KnownList") || dby.Equals("KnownTransaction")) {
        qbOperationName = "qbDelete" + dbx;
        // set the Id so we can get the list Id, or TxnId
        X.HS("id", s.YC("id"));
      }
      else if (dby.Equals("List") || dby.Equals("Transaction")) {
        qbOperationName = "qbDelete";
        if (dby.Equals("List"))
          X.HS("objecttype", "List");
        else
          X.HS("objecttype", "Txn");
        X.HS("objectname", dbx);
      }
      else if (dby.Equals("LineItem")) {
        qbOperationName = "qbUpdate" + dbx;
        // we need to delete the line item by setting the TxnLineId field to a blank value
        x(s.YC("id"));
        h(s, "DELETE");
      }

      if (lGD.BI(qbOperationName)) 
        throw new lGW("The ObjectType must be KnownList, KnownTransaction, LineItem, List, or Transaction.");

      this.j.Clear();
      ((lti)s).BY(WWj.b.o(qbOperationName), X, this);

      // return the Id of the deleted object
      s.OR("id", s.YC("id"));

      s.Yp();
    }

    /// <summary>
    /// Gets the schema associated with this operation.
    /// </summary>
    /// <returns>The schema.</returns>
    public string Am() {
      lNb sb = new lNb();

      sb.SN("<rsb:info                     desc='Deletes a single entity, transaction, or line item from QuickBooks.'>");
      sb.SN("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
      sb.SN("<input name='id'              desc='The Id of the object if performing a get operation.' required='true' />");
      sb.SN("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
      sb.SN("<input name='conn'            desc='The connection property.' />");
      sb.SN("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.SN("<output name='id'             desc='Id of the returned entity.' />");
      sb.SN("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.SN("</rsb:info>");

      string schema = sb.ToString();

      return schema;
    }

    /// <summary>
    /// Receives a row from a request and stores it.
    /// </summary>
    /// <param name="rs"/>
    public void LA(lUl rs) {
      lxF ROW = ((lUW)rs).y();
      this.j.Add(ROW);
    }

    #endregion Implementation of lhk
  }

  #endregion ServiceOperation
}
