/*
 * Builds a SOAP GetAttachment request for Exchange Web Services, sends it, and maps the
 * FileAttachment elements of the reply into ews-prefixed output columns. Ke fills RequestTemplate
 * with the server version, an AttachmentIds block, an optional AttachmentShape and the
 * impersonation header, then passes the text to http.yv before sending. A reply without the text
 * NoError becomes a Gbs error of the form ExchangeError [code]. So does a reply carrying an
 * s:Fault that reaches the catch block. The error is handed to GJX.J and rethrown wrapped in Gsr.
 * GetBodyType maps the BodyType input onto the Best, HTML or Text values that the shape element
 * takes.
 */
using System;

namespace ceo150x {
  internal class GJI : IP {
    private Gbr context;

    /// <summary>
    /// Prefix for the one response message; the error fields and every attachment column below are
    /// built by appending to it, so changing it moves all of them.
    /// </summary>
    private static string ResponsePath = "/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage";
    /// <summary>
    /// {0} gets "true" or "false" from includeMimeContent and {1} gets Best, HTML or Text from
    /// GetBodyType.
    /// </summary>
    private static string AttachmentShapeTemplate = "<AttachmentShape>\r\n  <IncludeMimeContent>{0}</IncludeMimeContent>\r\n  <BodyType>{1}</BodyType>\r\n</AttachmentShape>\r\n";
    /// <summary>
    /// Slots: {0} server version, {1} the AttachmentIds block, {2} the optional shape, {3} the
    /// impersonation text placed inside soap:Header; the array built in Ke must keep this order.
    /// </summary>
    private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\nxmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\nxmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\nxmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{3}  </soap:Header>\r\n  <soap:Body>\r\n    <GetAttachment xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n    xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n      {1}      {2}    </GetAttachment>\r\n  </soap:Body>\r\n</soap:Envelope>";

    public void Ke(Gbr input) {
      this.context = input;
      It http = new It();
      GHX parser = new GHX(input);
      parser.I("ews");
      Grn columns = new Grn();
      GJX.W(input, http);
      string version, impersonation;
      string[] attachmentIds;
      string idElements, attachmentIdsXml;
      bool includeMimeContent;
      string bodyType, attachmentShape, response;
      Gra<GQs> errors;
      if (Gss.l()) {
        Gss.PB(input, null);
        http.yM("UsePlatformHTTPClient=true");
      }

      // string.Equals is ordinal and case-sensitive, so only the exact value Exchange_Online is
      // swapped for GJX.yX; any other platform text goes into RequestServerVersion as given.
      version = this.context.mw("platform").Equals("Exchange_Online") ? GJX.yX : this.context.mw("platform");
      impersonation = GJX.r(this.context.mw("ImpersonationUser"), this.context.mw("ImpersonationType"));
      attachmentIds = Gss.I(this.context.mw("AttachmentIDs"), false, ';');
      idElements = "";
      // Each entry of attachmentIds adds one <t:AttachmentId Id="..."/> line; an empty array still
      // yields an empty AttachmentIds element.
      foreach (string id in attachmentIds) {
        idElements = idElements + "<t:AttachmentId Id=\"" + id + "\"/>\r\n";
      }

      attachmentIdsXml = "<AttachmentIds>\r\n" + idElements + "</AttachmentIds>\r\n";
      includeMimeContent = Gss.PP(this.context.mw("IncludeMimeContent"), false);
      bodyType = this.context.mw("BodyType");
      attachmentShape = "";
      // The shape is sent only when MIME content is wanted or a body type was given; with
      // IncludeMimeContent false and no BodyType, slot {2} stays empty and the element is left
      // out.
      if (includeMimeContent || !Gss.VT(bodyType)) {
        attachmentShape = Gss.PC(AttachmentShapeTemplate, new string[] { includeMimeContent ? "true" : "false", GetBodyType(bodyType) });
      }

      http.yv(Gss.PC(RequestTemplate, new string[] { version, attachmentIdsXml, attachmentShape, impersonation }));
      try {
        http.yJ(http.VG());
        response = Gss.jp(http.VV());
        // A plain substring test over the whole reply, so the error branch runs only when NoError
        // appears nowhere in it.
        if (response.IndexOf("NoError") < 0) {
          columns.y(ResponsePath + "/ResponseCode", "ResponseCode");
          columns.y(ResponsePath + "/MessageText", "MessageText");
          parser.I("");
          parser.p(columns, ResponsePath, false);
          parser.g(response);
          errors = parser.g();
          // Thrown inside the try, so the catch below receives it as well and it ends up wrapped
          // in Gsr.
          throw new Gbs("ExchangeError [" + errors.l(0).GetAttr("ResponseCode") + "]", errors.l(0).GetAttr("MessageText"));
        }

        GJX.u(this.context, http);
        // The first two columns read the message's class and code; the rest read fields of each
        // FileAttachment, which is the row path passed to parser.p.
        columns.y(ResponsePath + "@ResponseClass", "ResponseClass");
        columns.y(ResponsePath + "/ResponseCode", "ResponseCode");
        columns.y(ResponsePath + "/Attachments/FileAttachment/AttachmentId@Id", "AttachmentId");
        columns.y(ResponsePath + "/Attachments/FileAttachment/Name", "Name");
        columns.y(ResponsePath + "/Attachments/FileAttachment/ContentType", "ContentType");
        columns.y(ResponsePath + "/Attachments/FileAttachment/ContentId", "ContentId");
        columns.y(ResponsePath + "/Attachments/FileAttachment/ContentLocation", "ContentLocation");
        columns.y(ResponsePath + "/Attachments/FileAttachment/Size", "Size");
        columns.y(ResponsePath + "/Attachments/FileAttachment/LastModifiedTime", "LastModifiedTime");
        columns.y(ResponsePath + "/Attachments/FileAttachment/IsInline", "IsInline");
        columns.y(ResponsePath + "/Attachments/FileAttachment/IsContactPhoto", "IsContactPhoto");
        columns.y(ResponsePath + "/Attachments/FileAttachment/Content", "Content");
        parser.p(columns, ResponsePath + "/Attachments/FileAttachment", false);
        parser.g(response);
        parser.o();
      } catch (Exception ex) {
        // The reply is read again here because the failure may have come from the send itself;
        // only if it holds an s:Fault is ex replaced by the fault's code and text, otherwise the
        // original exception is kept.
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

    /// <summary>
    /// Empty or "best" gives Best, "html" gives HTML, and any other text falls through to Text, so
    /// "plain" is sent as Text.
    /// </summary>
    private string GetBodyType(string bodyType) {
      string type = "";
      string result;
      if (Gss.VT(bodyType)) {
        type = "Best";
      } else if (GXQ.g(bodyType, "best")) {
        type = "Best";
      } else if (GXQ.g(bodyType, "html")) {
        type = "HTML";
      } else {
        type = "Text";
      }

      result = type;
      return result;
    }

    /// <summary>
    /// Returns an empty string, so this operation supplies no descriptor text.
    /// </summary>
    public string Xe() {
      string info = "";
      return info;
    }
  }
}
