using System;
using System.Web;
using MelmeTro;


namespace dwo230R {
  /// <summary>
  /// Operation that refreshes an OAuth access token; the host name and realm both come from the
  /// siteURL input and must be non-empty before any request is built.
  /// </summary>
  class QNj : RSBOperation, Qx {

    ///<summary>
    /// Refreshes the OAuth access token with the refresh token, the client id and the realm of the site.
    ///</summary>
    public void Exec(RSBContext context) {
      jcd _data = QBT.W(context);

      try {
        _data.yW("refresh");

        string sHostName;
        sHostName = QBT.U(context.GetInput("siteURL"));
        string realm;
        realm = QBT.X(context, context.GetInput("siteURL"));
        if (KK.aG(sHostName)) {
          throw new RSBException("SharePoint Exception", "Retrieving SharePoint host name failed.");
        }
        if (KK.aG(realm)) {
          throw new RSBException("SharePoint Exception", "Retrieving SharePoint realm failed.");
        }
        // The realm is formatted into the token endpoint, so the refresh goes to the endpoint of
        // the site's own realm.
        _data.U(KK.Ch(QBT.T, new String[] {realm}));

        jNy extraParams;

        // Prepare request parameters for the refresh call.
        extraParams = new jNy();
        // The client id is sent qualified by the realm, as "id@realm"; an id of "abc" and a realm
        // of "r1" give "abc@r1".
        extraParams.W("client_id", context.GetInput("client_id") + "@" + realm);
        // The resource is the prefix, the host name and the realm joined, "prefix/host@realm", so
        // the token is issued for this site's host.
        extraParams.W("resource", QBT.u + "/" + sHostName + "@" + realm);
        _data.KU(extraParams);
        _data.nb(context.GetInput("oauthrefreshtoken"));
        // Perform the call to refresh the token.
        jcB.T(_data, context, true, 0);
        QBT.b(context, _data);
      }
      catch (RSBException cause) {
        // A failure is first reported through the localized message collector, using the response
        // error text; only if that reporting itself throws does the original RSBException
        // propagate.
        try {
          string errorMessage;
          Gj messages;
          errorMessage = _data.Dl();
          messages = new Gj(context);
          messages.UE(this);
          messages.W(errorMessage);
        }
        catch (Exception) {
          throw cause;
        }
      }
    }

    ///<summary>
    /// Process any server errors.
    ///</summary>
    public void jt(RSBContext context) {
      string error;
      error = context.GetOutputItem().GetAttr("message");
      // Any server-side error message on the output item becomes a 500 exception, so no output row
      // is produced on a server fault.
      throw QNQ.E("500", error, new object[] {});
    }

    public void jx(BmU<RSBItem> parameter0) {
    }
    /// <summary>
    /// Provide any additional information about the RSBOperation class, Exec method or data to present along with any errors.
    /// </summary>
    public String Info() {
      string retStr = "";
      return retStr;
    }
  }
}
