using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

  /// <summary>
  /// Implementation of CQuickBooksgetdeletedobject language service.
  /// </summary>
  class CQuickBooksGetDeletedObject : WWj, lhk, lWR {

    #region Implementation of lhk

    /// <summary>
    /// Performs the <b>Get Deleted Object</b> operation.
    /// </summary>
    public void LO(lty s) {

      // set easier to use variables
      T(s);
      WWm.G(s, X);

      string qbOperationName = "";
      string specialObjectType = "";
      lPy q = ((lti)s).M();
      // We need to check for start and end modified time. QuickBooks requires it for these operations.
      lxF _query = q.x("_query");
      if (!lGD.BI(_query.E("QBStartModifiedDate")))
        X.HS("startmodifieddate", _query.E("QBStartModifiedDate"));
      if (!lGD.BI(_query.E("QBEndModifiedDate")))
        X.HS("endmodifieddate", _query.E("QBEndModifiedDate"));

      if (dby.Equals("KnownList") || dby.Equals("List")) {
        qbOperationName = "qbSearchDeletedEntities";
      }
      else if (dby.Equals("KnownTransaction") || dby.Equals("Transaction")) {
        qbOperationName = "qbSearchDeletedTransactions";
      }
      else if (dby.Equals("LineItem") || dby.Equals("OtherCollection")) {
        string listType = s.YC("listtype");
        if (listType != null && listType.Equals("List")) {
          specialObjectType = "KnownList";
          qbOperationName = "qbSearchDeletedEntities";
        }
        else {
          specialObjectType = "KnownTransaction";
          qbOperationName = "qbSearchDeletedTransactions";
        }
      }

      // A paged request continues with the object lookup.
      if (!lGD.BI(s.YC("rows@next"))) {
        PushObjectRows(s, specialObjectType);
        return;
      }

      if (lGD.BI(qbOperationName)) throw new lGW("The object type must be KnownList, KnownTransaction, LineItem, List, or Transaction.");

      X.HS("querytype", dbx);
      X.HS("txntype", dbx);

      this.j.Clear();
      ((lti)s).BY(WWj.b.o(qbOperationName), X, this);

      for (int i = 0; i < this.j.r(); i++) {

        lUl RESULT = (lUl)this.j.h(i);

        string id = "";
        if (qbOperationName.Equals("qbSearchDeletedEntities")) {
          if (!lGD.BI(RESULT.SA("qb:listid")))
            id = RESULT.SA("qb:listid");
        } else if (qbOperationName.Equals("qbSearchDeletedTransactions")) {
          if (!lGD.BI(RESULT.SA("qb:txnid")))
            id = RESULT.SA("qb:txnid");
        }

        // If we are searching for a lineitem, we can't provide them info type and id
        if (dby.Equals("LineItem")) {
          
          string infotype = this.W();
          s.OR("deleteby", infotype + "id");
          s.OR(infotype + "id", id);

        } else {

          s.OR("id", id);
        }
        

        s.Yp();

      }
 
      // The line item treatment is different.
      if (dby.Equals("LineItem"))
      {
        PushObjectRows(s, specialObjectType);
      }
    }

    /// <summary>
    /// Helper method to get all of the objects for the specified entity.
    /// </summary>
    /// <param name="s"></param>
    /// <param name="specialObjectType"></param>
    private void PushObjectRows(lty s, string specialObjectType) {

      lUl paymentDisplayRq = s.Yt();
      lGD.nA(s.YR(), paymentDisplayRq, false);
      paymentDisplayRq.HS("objecttype", specialObjectType);
      paymentDisplayRq.SS("outputitem");

      // time to send and wait for the getreport
      this.j.Clear();
      ((lti)s).BY(new CQuickBooksGetObject(), paymentDisplayRq, this);

      for (int i = 0; i < this.j.r(); i++) {

        // populate the results
        lUl RESULT = (lUl)this.j.h(i);

        string deleteInfoType = this.W();
        s.OR("deleteby", deleteInfoType + "id");
        s.OR(deleteInfoType + "id", RESULT.SA("qb:id"));
        if (!lGD.BI(RESULT.SA("rows@next")))
          s.OR("rows@next", RESULT.SA("rows@next"));

        s.Yp();
      }
    }

    /// <summary>
    /// Gets the schema associated with this operation.
    /// </summary>
    /// <returns>The schema.</returns>
    public string Am() {
      lNb sb = new lNb();

      sb.SN("<rsb:info                            desc='Gets the deleted rows from the specified table in QuickBooks.'>");
      sb.SN("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
      sb.SN("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection' required='true' />");
      sb.SN("<input name='listtype'        desc='The type of list. For instance, Txn or List.' value='Txn, List' />");
      sb.SN("<input name='conn'            desc='The connection property.' />");
      sb.SN("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.SN("<output name='*'              desc='Entities may be returned with many values.' />");
      sb.SN("</rsb:info>");

      string schema = sb.ToString();

      return schema;
    }

    /// <summary>
    /// Receives a row from a request or query. 
    /// </summary>
    /// <param name="rs"></param>
    public void LA(lUl rs) {
      this.j.Add(rs);

    }

    #endregion Implementation of lhk
  }

  #endregion ServiceOperation
}
