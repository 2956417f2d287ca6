/*
 * Copies query and connection settings onto an OFX request element. The _connection and _query
 * elements come from the LanguageService registered as "language.service". The query limit becomes
 * filter_maxrows, and connection settings are copied under the request's own key names, for
 * example fiurl to fi_url and ofxuser to user.
 */
namespace OfxStatements {
internal class OfxQueryAttributes {

  // OFX
  public static void CopyConnectionAttributes(OperationContext exe, ElementNode req) {
    LanguageService gsv = (LanguageService)exe.Ra("language.service");

    ElementNode con = gsv.Rt("_connection");
    ElementNode qry = gsv.Rt("_query");

    // SystemProps

    if (!AttributeUtil.kG(qry.GetAttr("limit"))) req.SetAttr("filter_maxrows", qry.GetAttr("limit"));

    // These are the common AdoOps parameters for OFX.
    if (!AttributeUtil.kG(con.GetAttr("applicationid"))) req.SetAttr("appid", con.GetAttr("applicationid"));
    // Each copy runs only when the connection value fails the AttributeUtil.kG test. When the test
    // passes, the request keeps what it already had, such as a value copied earlier from the
    // connection element.
    if (!AttributeUtil.kG(con.GetAttr("applicationversion"))) req.SetAttr("appversion", con.GetAttr("applicationversion"));
    if (!AttributeUtil.kG(con.GetAttr("fiurl"))) req.SetAttr("fi_url", con.GetAttr("fiurl"));
    if (!AttributeUtil.kG(con.GetAttr("fiid"))) req.SetAttr("fi_id", con.GetAttr("fiid"));
    if (!AttributeUtil.kG(con.GetAttr("fiorganizationname"))) req.SetAttr("fi_orgname", con.GetAttr("fiorganizationname"));
    if (!AttributeUtil.kG(con.GetAttr("ofxpassword"))) req.SetAttr("password", con.GetAttr("ofxpassword"));
    if (!AttributeUtil.kG(con.GetAttr("ofxuser"))) req.SetAttr("user", con.GetAttr("ofxuser"));
    if (!AttributeUtil.kG(con.GetAttr("ofxversion"))) req.SetAttr("ofxversion", con.GetAttr("ofxversion"));
    if (!AttributeUtil.kG(con.GetAttr("ClientUID"))) req.SetAttr("ClientUID", con.GetAttr("ClientUID"));
    if (!AttributeUtil.kG(con.GetAttr("ccnumber"))) req.SetAttr("ccnumber", con.GetAttr("ccnumber"));
    if (!AttributeUtil.kG(con.GetAttr("accountid"))) req.SetAttr("accountid", con.GetAttr("accountid"));
    if (!AttributeUtil.kG(con.GetAttr("accounttype"))) req.SetAttr("accounttype", con.GetAttr("accounttype"));
    if (!AttributeUtil.kG(con.GetAttr("bankid"))) req.SetAttr("bankid", con.GetAttr("bankid"));
    if (!AttributeUtil.kG(con.GetAttr("brokerid"))) req.SetAttr("brokerid", con.GetAttr("brokerid"));
    // OFXOPS specific system params.
    AttributeUtil.Hb(req, con);
    // After AttributeUtil.Hb has run, UseManagedSecurityAPI is written under the all-lower-case
    // key usemanagedsecurityapi.
    if (!AttributeUtil.kG(con.GetAttr("UseManagedSecurityAPI"))) {
      req.SetAttr("usemanagedsecurityapi", con.GetAttr("UseManagedSecurityAPI"));
    }
  }
}
}
