/*
 * Runs a get-or-search request against QuickBooks for one object type and entity name. LO first
 * picks a qbXML operation name from the object type and from whether an id was given. It then
 * copies paid and active statuses and the filters from the query info into the request properties
 * X. After validation it records the query's hash code, clears the row buffer j and sends the
 * request with this instance as receiver, so LA collects each reply row. The object type then
 * decides how the collected rows are handled, and line items are re-requested while a next-page
 * value is returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

	/// <summary>
	/// Implementation of CQuickBooksgetobject language service.
	/// </summary>  
	class CQuickBooksGetObject : WWj, lhk, lWR {

		#region Implementation of lhk      

		/// <summary>
		/// Performs the <b>Get Object</b> operation.
		/// </summary>
		public void LO(lty s) {

      // set easier to use variables
      T(s);
      WWm.G(s,X);

      string qbOperationName = "";
      // Known types build the operation name by adding dbx: with no id and dbx 'Invoice' the call
      // is qbSearchInvoice, and with an id it is qbGetInvoice.
      if (dby.Equals("KnownList") || dby.Equals("KnownTransaction")) {
        if (lGD.BI(s.YC("id")))
          qbOperationName = "qbSearch" + dbx;
        else
          qbOperationName = "qbGet" + dbx;
      } else if (dby.Equals("List") || dby.Equals("Transaction")) {

        // Generic List and Transaction objects use the shared qbSearchEntities or qbGet
        // operations. The entity name therefore travels in objectname and specialquerytype rather
        // than in the operation name, and a querytype input is required.
        if (lGD.BI(s.YC("id")))
          qbOperationName = "qbSearchEntities";
        else
          qbOperationName = "qbGet";

        if (dby.Equals("Transaction"))
          X.HS("objecttype", "Txn");
        else
          X.HS("objecttype", "List");
        X.HS("specialquerytype", dbx);
        X.HS("objectname", dbx);
        // For the query objects, we must have a query type
        if (lGD.BI(K.YC("querytype")))
          throw new lGW("A query type must be specified if the object type is " + dby + ".");
        X.HS("querytype", K.YC("querytype"));
      }
      else if (dby.Equals("LineItem")) {
        qbOperationName = "qbSearch" + dbx;

        // LineItem Case
        string infotype = this.W();
        if (!lGD.BI(s.YC("id"))) {
          qbOperationName = "qbGet" + dbx;
          // An id of the form 'key|suffix' is split at the bar: '80000001|12' sends id '80000001'
          // and stores '12' in g. An id without a bar sets only the id.
          string[] key = lGD.SF(s.YC("id"), "|");
          X.HS("id", key[0]);
          if (key.Length > 1)
            g = key[1];
        }
        else if (!lGD.BI(s.YC(infotype + "id"))) {
          // Without an id, a value in the input whose name is W()'s result followed by 'id' still
          // turns the search into a get.
          qbOperationName = "qbGet" + dbx;
          X.HS("id", s.YC(infotype + "id"));
        }
      }
      else if (dby.Equals("OtherCollection")) {
        qbOperationName = "qbSearchEntities";
        X.HS("specialquerytype", dbx);
        X.HS("objectname", dbx);
        // For the query objects, we must have a query type
        if (lGD.BI(K.YC("querytype")))
          throw new lGW("A query type must be specified if the object type is " + dby + ".");
        X.HS("querytype", K.YC("querytype"));
        // For other collections, the listtype input becomes the objecttype sent with the request.
        X.HS("objecttype", K.YC("listtype"));


        string infotype = this.W();
        if (!lGD.BI(s.YC("id"))) {
          qbOperationName = "qbGet";
          string[] key = lGD.SF(s.YC("id"), "|");
          X.HS("id", key[0]);
          if (key.Length > 1)
            g = key[1];

          string version = X.SA(""); // seed this with any version

          // Craft a request!
          string rq = "<?xml version=\"1.0\" ?><?qbxml version=\"" + version + "\"?><QBXML><QBXMLMsgsRq onError=\"stopOnError\"><" +
            dbx + "QueryRq><" + X.SA("listtype") + "ID>" + System.Security.SecurityElement.Escape(key[0]) + "</" + X.SA("listtype") + "ID></" + dbx + "QueryRq></QBXMLMsgsRq></QBXML>";
          // The key is escaped with SecurityElement.Escape, so characters such as & or < in it
          // cannot break the raw request XML. The query element is named from dbx and the ID
          // element from the listtype property.
          X.HS("rawxml", rq);
        }
        else if (!lGD.BI(s.YC(infotype + "id"))) {
          qbOperationName = "qbGet";
          X.HS("id", s.YC(infotype + "id"));
        }
      }

      // Paid status defaults to ALL. The ispaid input is compared lower-cased, so 'True', 'T' or
      // '1' gives PAID, 'false', 'f' or '0' gives UNPAID, and any other text such as 'yes' leaves
      // ALL.
      X.HS("PaidStatus", "ALL");
      if (!lGD.BI(s.YC("ispaid"))) {
        string isPaid = s.YC("ispaid").ToLower();
        if (isPaid.Equals("1") || isPaid.Equals("t") || isPaid.Equals("true"))
          X.HS("PaidStatus", "PAID");
        else if (isPaid.Equals("0") || isPaid.Equals("f") || isPaid.Equals("false"))
          X.HS("PaidStatus", "UNPAID");
      }
      // Active status follows the same rule as paid status, giving ACTIVE or INACTIVE and leaving
      // ALL for unrecognised text.
      X.HS("ActiveStatus", "ALL");
      if (!lGD.BI(s.YC("isactive"))) {
        string isPaid = s.YC("isactive").ToLower();
        if (isPaid.Equals("1") || isPaid.Equals("t") || isPaid.Equals("true"))
          X.HS("ActiveStatus", "ACTIVE");
        else if (isPaid.Equals("0") || isPaid.Equals("f") || isPaid.Equals("false"))
          X.HS("ActiveStatus", "INACTIVE");
      }

      // Collect the selected columns of the query.
      lkj service = (lkj)s.Yz("language.service");
      lUl conn = service.YY("_connection");
      lUl qi = service.YY("_query");
      // Columns chosen in the query info are forwarded unchanged as the includeretelements
      // property.
      string qbColumns = qi.SA("QBSelectedColumns");
      X.HS("includeretelements", qbColumns);

      X.HS("customFieldMode", conn.SA(WWm.L));  // tell the client what custom field pseudocolumn mode we are using.

      if (lGD.BI(conn.SA("SupportEnhancedSQL")) || !lGD.r(conn.SA("SupportEnhancedSQL"), false)) { 
        qi.SA("QBValidateQuery");
      }


      // If either StartModified/EndModified or StartTxn/EndTxn are set, then the request should use
      // modified or txn dates
      string qbStartModDate = qi.SA("QBStartModifiedDate");
      string qbEndModDate = qi.SA("QBEndModifiedDate");
      string qbStartTxnDate = qi.SA("QBStartTxnDate");
      string qbEndTxnDate = qi.SA("QBEndTxnDate");

      // Throws only when both date pairs carry a value. StartModified with EndTxn fails, while
      // StartModified with EndModified, or either pair alone, passes.
      if (!(lGD.BI(qbStartModDate) && lGD.BI(qbEndModDate)) && !(lGD.BI(qbStartTxnDate) && lGD.BI(qbEndTxnDate)))
        throw new lGW("QuickBooks only allows either TimeModified or Date to be specified in this query.");

      if (!lGD.BI(qbStartModDate))
        X.HS("startmodifieddate", qbStartModDate);

      if (!lGD.BI(qbEndModDate))
        X.HS("endmodifieddate", qbEndModDate);

      if (!lGD.BI(qbStartTxnDate))
        X.HS("starttxndate", qbStartTxnDate);

      if (!lGD.BI(qbEndTxnDate))
        X.HS("endtxndate", qbEndTxnDate);

      if (!lGD.BI(qi.SA("QBNameMatchType")))
        X.HS("namematchtype", qi.SA("QBNameMatchType"));

      if (!lGD.BI(qi.SA("QBReferenceNumberMatchType")))
        X.HS("referencenumbermatchtype", qi.SA("QBReferenceNumberMatchType"));

      if (!lGD.BI(qi.SA("QBReferenceNumber")))
        X.HS("referencenumber", qi.SA("QBReferenceNumber"));

      // If the total balance is specified, use it for the filter. If not, use the MaxBalance/MinBalance method.
      if (!lGD.BI(qi.SA("QBTotalBalance")))
        X.HS("totalbalance", qi.SA("QBTotalBalance"));
      else if (!lGD.BI(qi.SA("QBMaxBalance")))
        X.HS("maxbalance", qi.SA("QBMaxBalance"));
      else if (!lGD.BI(qi.SA("QBMinBalance")))
        X.HS("minbalance", qi.SA("QBMinBalance"));

      if (!lGD.BI(qi.SA("QBName")))
        X.HS("name", qi.SA("QBName"));

      if (!lGD.BI(qi.SA("QBEntity")))
        X.HS("entity", qi.SA("QBEntity"));

      if (!lGD.BI(qi.SA("QBItem")))
        X.HS("item", qi.SA("QBItem"));

      if (!lGD.BI(qi.SA("QBAccount")))
        X.HS("account", qi.SA("QBAccount"));

      if (!lGD.BI(qi.SA("QBClass")))
        X.HS("class", qi.SA("QBClass"));

      if (!lGD.BI(qi.SA("QBEntityMatchType")))
        X.HS("entitytype", qi.SA("QBEntityMatchType"));

      if (!lGD.BI(qi.SA("QBAccountMatchType")))
        X.HS("accounttype", qi.SA("QBAccountMatchType"));

      if (!lGD.BI(qi.SA("QBClassMatchType")))
        X.HS("classtype", qi.SA("QBClassMatchType"));

      if (!lGD.BI(qi.SA("QBItemMatchType")))
        X.HS("itemtype", qi.SA("QBItemMatchType"));

      // The entity name is compared lower-cased, so 'Transaction' and 'TRANSACTION' both turn line
      // items off.
      if (X.SA("entityname").ToLower().Equals("transaction"))
        // Check for transactions as we don't support line items and complicates our logic elsewhere
        X.HS("includelineitems", "false");

      // This check runs after the filters are copied. An object type outside the handled branches
      // leaves the operation name empty and ends here, before any request is sent.
      if (lGD.BI(qbOperationName))
        throw new lGW("The ObjectType must be KnownList, KnownTransaction, LineItem, List, or Transaction.");

      this.l(X);

      this.N = K.Yt();
      // This step runs only when the pseudocolumns input contains a '*' somewhere in its text.
      if (!lGD.BI(s.YC("pseudocolumns")) && s.YC("pseudocolumns").IndexOf('*') != -1) {
        WWm.D(this.N, K);
      }


      D(this);

      // An entry keyed by the query hash code is added only when that key is missing, so a
      // repeated query keeps its first connection hash code. The query hash is then sent as
      // connectionguid.
      if (!WWj.L.ContainsKey(qi.SA("_hashcode"))) {
        WWj.L.D(qi.SA("_hashcode"), conn.SA("_hashcode"));
      }

      X.HS("connectionguid", qi.SA("_hashcode"));

      // j is cleared right before sending, so it holds only the rows LA receives for this request.
      this.j.Clear();
      ((lti)s).BY(WWj.b.o(qbOperationName), X, this);

      // dbz is lower-cased and prefixed, so 'InvoiceLine' becomes 'qb:invoiceline'; an empty value
      // stays empty.
      if (!lGD.BI(dbz))
        dbz = "qb:" + dbz.ToLower();

      // if doing a list, and we request with no search criteria, returns everything
      if (dby.Equals("List") || dby.Equals("Transaction") || dby.Equals("KnownList") || dby.Equals("KnownTransaction")) {
        if (this.m.r() < 1)
          M();
        else
          I();
      } else if (dby.Equals("LineItem")) {

        // U returns the next-page value. While that value is non-empty, the same operation is
        // re-sent with rows@next set and j cleared, and the loop stops once U returns an empty
        // value.
        string rows = U(dbz, false); // get the rows@next
        while (!lGD.BI(rows)) {
          X.HS("rows@next", rows);
          this.j.Clear();
          ((lti)s).BY(WWj.b.o(qbOperationName), X, this);
          rows = U(dbz, false);
        }
                  
      } else if (dby.Equals("OtherCollection")) {
        E(dbz);
      }

		}

    /// <summary>
    /// Gets the schema associated with this operation.
    /// </summary>
    /// <returns>The schema.</returns>
    public string Am() {
      lNb sb = new lNb();

      sb.SN("<rsb:info                     desc='Searches for an entity in QuickBooks given an objecttype, entityname, and .'>");
      sb.SN("<input name='entityname'      desc='The name of the entity being searched for.' required='true' />");
      sb.SN("<input name='objecttype'      desc='The type of object. For instance, KnownTransaction, KnownList, LineItem, List, Transaction, or OtherCollection.' value='KnownList, KnownTransaction, LineItem, List, Transaction, OtherCollection, IPPTransaction, IPPEntity' required='true' />");
      sb.SN("<input name='id'              desc='The Id of the object if performing a get operation.' />");
      sb.SN("<input name='linekey'         desc='The line item key if the object type requires it.' />");
      sb.SN("<input name='querytype'       desc='The type of query to use. Required if the object type is List or Transaction.' />");
      sb.SN("<input name='conn'            desc='The connection property.' />");
      sb.SN("<input name='*'               desc='Inputs may vary for various operations.' />");
      sb.SN("<output name='id'             desc='Id of the returned entity.' />");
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
      // Stores y() of the row. This needs rs to be an lUW, because any other type makes the cast
      // throw.
      lxF ROW = ((lUW)rs).y();
      this.j.Add(ROW);
    }

    #endregion Implementation of lhk
  }

  #endregion ServiceOperation

}
