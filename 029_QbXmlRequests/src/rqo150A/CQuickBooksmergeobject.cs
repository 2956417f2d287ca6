using System;
using System.Windows.Forms;
using System.Management;
using System.Web;

namespace rqo150A {
  #region ServiceOperation

  /// <summary>
  /// Implementation of CQuickBooksmergeobject language service.
  /// </summary>
  class CQuickBooksMergeObject : WWj, lhk, lWR {

    #region Implementation of lhk

    /// <summary>
    /// Performs the <b>Merge Object</b> operation.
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
      string userName = X.SA("user");
      string qbXmlVersion = X.SA("");

      string mergeType = s.YC("Type");
      string idToMerge = s.YC("MergeFromId");
      string nameToMerge = s.YC("MergeFromName");
      string idAfterMerge = s.YC("MergeToId");
      string nameAfterMerge = s.YC("MergeToName");
      bool forceOverwriteShipToAddr = lGD.r(s.YC("OverwriteDuplicateShipToAddr"), false);

      if (lGD.BI(idToMerge) && lGD.BI(nameToMerge)) {
        throw new lGW("Either the MergeFromId or MergeFromName must be specified.");
      }
      if (lGD.BI(idAfterMerge) && lGD.BI(nameAfterMerge)) {
        throw new lGW("Either the MergeToId or MergeToName must be specified.");
      }

      ljQ fromid = FindListObject(mergeType, idToMerge, nameToMerge);
      ljQ toid = FindListObject(mergeType, idAfterMerge, nameAfterMerge);

      lNb p = new lNb();
      p.SN("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
      p.SN("<?qbxml version=\"" + qbXmlVersion + "\"?>");
      p.SN("<QBXML><QBXMLMsgsRq onError=\"stopOnError\"><ListMergeRq>");
      p.SN("<ListMergeType>" + mergeType + "</ListMergeType>");
      p.SN("<MergeFrom><ListID>" + fromid.J("id") + "</ListID><EditSequence>" + fromid.J("editsequence") + "</EditSequence></MergeFrom>");
      p.SN("<MergeTo><ListID>" + toid.J("id") + "</ListID><EditSequence>" + toid.J("editsequence") + "</EditSequence></MergeTo>");
      if (lGD.h(lNl.s(qbXmlVersion, ".")[0], 0) > 8) {
        p.SN("<SameShipAddrOk>" + (forceOverwriteShipToAddr ? "1" : "0") + "</SameShipAddrOk>");
      }
      p.SN("</ListMergeRq></QBXMLMsgsRq></QBXML>");
      X.HS("rawxml", p.ToString());

      this.j.Clear();
      try {
        ((lti)s).BY(new WDo(), X, this);
        s.OR("success", "True");
      } catch (Exception e) {
        s.OR("success", "False");
        s.OR("errormessage", e.GetBaseException().Message);
      }
      s.Yp();

    }

    /// <summary>
    /// Gets the Accounts, Customers, or Vendors given their id or name
    /// </summary>
    /// <param name="objectType">The type of object to get (account, customer, or vendor).</param>
    /// <param name="id">The Id of the account, customer, or vendor to get the editsequence and guid of.</param>
    /// <param name="name">The name of the account, customer, or vendor to get the editsequence and guid of.</param>
    /// <returns>A table with id, and editsequence keys.</returns>
    private ljQ FindListObject(string objectType, string id, string name) {

      ljQ r = new ljQ();

      lUl p = K.Yt();
      lGD.nA(X, p, false);

      if (!lGD.BI(id)) p.HS("id", id);
      if (!lGD.BI(name)) p.HS("name", name);

      string r_id = "";
      string r_seq = "";

      lUl[] results = null;
      if (objectType.ToLower().Equals("account")) results = ((lti)K).Ot(new WDm(), p);
      else if (objectType.ToLower().Equals("customer")) results = ((lti)K).Ot(new WQR(), p);
      else if (objectType.ToLower().Equals("vendor")) results = ((lti)K).Ot(new WQs(), p);

      if (results == null || results.Length == 0)
        throw new lGW("Could not find " + objectType + " with " + (lGD.BI(id) ? "Name '" + name + "'." : "Id '" + id + "'."));

      foreach (lUl q in results) {
        r_id = q.SA("qb:id");
        r_seq = q.SA("qb:editsequence");
      }

      r.D("id", r_id);
      r.D("editsequence", r_seq);

      return r;

    }

    /// <summary>
    /// Gets the schema associated with this operation.
    /// </summary>
    /// <returns>The schema.</returns>
    public string Am() {
      lNb sb = new lNb();

      sb.SN("<rsb:info title='ListMerge' description='Merge two Accounts, Customers, or Vendors. Requires QBXML Version 7.0 or higher.' >");
      sb.SN("<input name='Type'                           required='true'      desc='The type of the object to be merged.' values='Account,Customer,Vendor'  />");
      sb.SN("<input name='MergeFromId'                    required='false'     desc='The Id of the object to be merged into another object. Either the name or Id must be specified for the From object.'  />");
      sb.SN("<input name='MergeFromName'                  required='false'     desc='The name of the object to be merged into another object. Either the name or Id must be specified for the From object.'  />");
      sb.SN("<input name='MergeToId'                      required='false'     desc='The Id of the object into which another object is merged. Either the name or Id must be specified for the To object.'  />");
      sb.SN("<input name='MergeToName'                    required='false'     desc='The name of the object into which another object is merged. Either the name or Id must be specified for the To object.'  />");
      sb.SN("<input name='OverwriteDuplicateShipToAddr'   required='false'     desc='If set to true, shipping addresses with the same name will be overwritten with the addresses in the object you are merging to.'  />");
      sb.SN("<output name='Success'       desc='Whether the two objects were successfully merged.'  />");
      sb.SN("<output name='ErrorMessage'  desc='The error message if there is a failure.'  />");

      sb.SN("</rsb:info>");

      string schema = sb.ToString();

      return schema;
    }

    /// <summary>
    /// Inserts a <see cref="lUl"/> object instance from a request or 
    /// query into the <see cref="ljh"/> of data rows for this 
    /// class instance.
    /// </summary>
    /// <param name="rs">The received row.</param>
    public void LA(lUl rs) {
      lxF ROW = ((lUW)rs).y();
      this.j.Add(ROW);
    }

    #endregion Implementation of lhk
  }

  #endregion ServiceOperation
}
