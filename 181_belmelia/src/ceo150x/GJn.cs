/*
 * Sends a SOAP GetFolder request for the single id given as folderid and returns one value picked
 * from the reply by a path from the caller. Ke fills RequestTemplate with the server version, the
 * traversal, the fixed IdOnly shape, the folder id and the impersonation header, then sends it. A
 * reply lacking NoError, or one carrying an s:Fault when the catch runs, becomes an ExchangeError
 * [code] Gbs that goes to GJX.J and is rethrown inside Gsr. Xe returns the descriptor text built
 * by the overridable GetInfo.
 */
using System;

namespace ceo150x {
  internal class GJn : IP {
    private Gbr context;

    private static string ResponsePath = "/Envelope/Body/GetFolderResponse/ResponseMessages/GetFolderResponseMessage";
    /// <summary>
    /// Slots: {0} version, {1} traversal, {2} base shape, {3} folder id, {4} impersonation text
    /// inside soap:Header; the array in Ke follows this order.
    /// </summary>
    private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n  xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{4}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetFolder Traversal=\"{1}\" >\r\n      <m:FolderShape>\r\n        <t:BaseShape>{2}</t:BaseShape>\r\n      </m:FolderShape>\r\n      <m:FolderIds>\r\n        <t:FolderId Id=\"{3}\" />\r\n      </m:FolderIds>\r\n    </m:GetFolder>\r\n  </soap:Body>\r\n</soap:Envelope>";

    public void Ke(Gbr input) {
      this.context = input;
      It http = new It();
      GHX parser = new GHX(input);
      parser.I("ews");
      Grn columns = new Grn();
      GJX.W(input, http);
      string traversal, baseShape, folderId, version, impersonation, response;
      Gra<GQs> errors;
      if (Gss.l()) {
        Gss.PB(input, null);
        http.yM("UsePlatformHTTPClient=true");
      }

      traversal = Gss.PY(this.context.mw("traversal"), "Shallow");
      // The shape is fixed at IdOnly, so the request asks only for the folder's identifiers.
      baseShape = "IdOnly";
      folderId = this.context.mw("folderid");
      // Ordinal comparison: only the exact text Exchange_Online maps to GJX.yX, other values are
      // sent as the version unchanged.
      version = this.context.mw("platform").Equals("Exchange_Online") ? GJX.yX : this.context.mw("platform");
      impersonation = GJX.r(this.context.mw("ImpersonationUser"), this.context.mw("ImpersonationType"));
      http.yv(Gss.PC(RequestTemplate, new string[] { version, traversal, baseShape, folderId, impersonation }));
      try {
        http.yJ(http.VG());
        response = Gss.jp(http.VV());
        // Substring test over the whole reply; the message's ResponseCode and MessageText are
        // pulled out only when NoError is absent.
        if (response.IndexOf("NoError") < 0) {
          columns.y(ResponsePath + "/ResponseCode", "ResponseCode");
          columns.y(ResponsePath + "/MessageText", "MessageText");
          parser.I("");
          parser.p(columns, ResponsePath, false);
          parser.g(response);
          errors = parser.g();
          // This Gbs is raised inside the try, so the catch below also handles it and wraps it in
          // Gsr.
          throw new Gbs("ExchangeError [" + errors.l(0).GetAttr("ResponseCode") + "]", errors.l(0).GetAttr("MessageText"));
        }

        GJX.u(this.context, http);
        // A fresh Grn is used so the error columns added above do not mix with the single success
        // column.
        columns = new Grn();
        // The fieldotherxpath input is appended to ResponsePath, for example "/Folders/Folder"
        // makes the full path end in GetFolderResponseMessage/Folders/Folder, and whatever it
        // points at is always output as ews:FolderChangeKey.
        columns.y(ResponsePath + this.context.mw("fieldotherxpath"), "ews:FolderChangeKey");
        parser.p(columns, ResponsePath, false);
        parser.g(response);
        parser.o();
      } catch (Exception ex) {
        // The reply is read again since the failure may have happened during the send; only a
        // reply with an s:Fault replaces ex with the fault code and string.
        response = Gss.jp(http.VV());
        if (!Gss.VT(response) && response.IndexOf("<s:Fault>") > -1) {
          columns.y(GJX.w + "/faultcode", "ResponseCode");
          columns.y(GJX.w + "/faultstring", "MessageText");
          parser.I("");
          parser.p(columns, GJX.w, false);
          parser.g(response);
          errors = parser.g();
          ex = new Gbs("ExchangeError [" + errors.l(0).GetAttr("ResponseCode") + "]", errors.l(0).GetAttr("MessageText"));
        }

        GJX.J(this.context, http, ex);
        throw new Gsr(ex);
      }
    }

    public string Xe() {
      string info = this.GetInfo();
      return info;
    }

    protected internal virtual string GetInfo() {
      // Descriptor listing the inputs this operation reads, such as traversal, folderid, platform
      // and fieldotherxpath#, and its folderchangekey output.
      string info = "<rsb:info desc='Gets the specified Folder on an Exchange Instance.'>" + GtK.x(GJX.ccl) + GJX.ccn + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=traversal  \t\t        desc='Defines whether the search finds items in folders or the folders' dumpsters. This attribute is required.' default='Shallow'/><input name=select                desc='The columns to be selected.'/><input name=folderid              desc='The folder to search for items.'/><input name=platform              desc='The Exchange platform to use for the request.'/><input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/><output name=folderchangekey      desc='The ChangeKey of the Folder.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
      return info;
    }
  }
}
