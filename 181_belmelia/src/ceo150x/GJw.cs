/*
 * Sends a SOAP GetItem request for one or more item ids and maps the requested fields of each
 * returned item into outputs. Ke fixes the shape to IdOnly with FilterHtmlContent and
 * ConvertHtmlCodePageToUTF8 set to true. It takes the MIME flag and body type from its inputs,
 * adds AdditionalProperties when GJX.J supplies any, and lists the ids through BuildItemIds.
 * Fieldname columns fall into three sets: _Aggregate fields, fields whose path carries a # marker,
 * and plain fields, each passed to a different parser call before the reply is parsed. Failures
 * become ExchangeError Gbs values or s:Fault messages, reported through GJX.J and rethrown inside
 * Gsr.
 */
using System;

namespace ceo150x {
  internal class GJw : IP {
    private Gbr context;

    private static string ResponsePath = "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage";
    /// <summary>
    /// Slots: {0} version, {1} base shape, {2} MIME flag, {3} body type, {4} and {5} the two fixed
    /// HTML settings, {6} AdditionalProperties, {7} item id lines, {8} impersonation text; the
    /// array in Ke keeps this order.
    /// </summary>
    private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{8}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetItem>\r\n      <m:ItemShape>\r\n        <t:BaseShape>{1}</t:BaseShape>\r\n        <t:IncludeMimeContent>{2}</t:IncludeMimeContent>\r\n        <t:BodyType>{3}</t:BodyType>\r\n        <t:FilterHtmlContent>{4}</t:FilterHtmlContent>\r\n        <t:ConvertHtmlCodePageToUTF8>{5}</t:ConvertHtmlCodePageToUTF8>\r\n{6}      </m:ItemShape>\r\n      <m:ItemIds>\r\n{7}      </m:ItemIds>\r\n    </m:GetItem>\r\n  </soap:Body>\r\n</soap:Envelope>";
    private static string AdditionalPropertiesTemplate = "        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n";
    /// <summary>
    /// One line per id, all placed inside m:ItemIds.
    /// </summary>
    private static string ItemIdTemplate = "        <t:ItemId Id=\"{0}\" />\r\n";

    public void Ke(Gbr input) {
      context = input;
      It http = new It();
      GHX parser = new GHX(context);
      Grn columns = new Grn();
      GJX.W(context, http);
      string folderName, baseShape, includeMimeContent, bodyType, filterHtmlContent, convertCodePage, version, impersonation, itemId, itemIds, additionalProperties, response;
      Gra<GQs> errors;
      int fieldCount;
      Grn aggregateColumns, indexedColumns;
      int index;
      string fieldName, xpath;
      if (Gss.l()) {
        Gss.PB(context, null);
        http.yM("UsePlatformHTTPClient=true");
      }

      folderName = context.mw("foldername");
      baseShape = "IdOnly";
      // When Gss.VT holds for includemimecontent, "true" is sent; otherwise the input text goes
      // into IncludeMimeContent unchanged.
      includeMimeContent = Gss.VT(context.mw("includemimecontent")) ? "true" : context.mw("includemimecontent");
      bodyType = Gss.PY(context.mw("bodytype"), "Text");
      filterHtmlContent = "true";
      convertCodePage = "true";
      // Ordinal comparison: only the exact text Exchange_Online is replaced by GJX.yX.
      version = context.mw("platform").Equals("Exchange_Online") ? GJX.yX : context.mw("platform");
      impersonation = GJX.r(context.mw("ImpersonationUser"), context.mw("ImpersonationType"));
      itemId = context.mw("itemid");
      itemIds = BuildItemIds(itemId);
      additionalProperties = "";
      additionalProperties = GJX.J(context);
      if (!Gss.VT(additionalProperties)) {
        additionalProperties = Gss.PC(AdditionalPropertiesTemplate, new string[] { additionalProperties });
      }

      http.yv(Gss.PC(RequestTemplate, new string[] { version, baseShape, includeMimeContent, bodyType, filterHtmlContent, convertCodePage, additionalProperties, itemIds, impersonation }));
      try {
        http.yJ(http.VG());
        response = Gss.jp(http.VV());
        // This runs before the NoError check, so GJX.d sees error replies for Calendar and Tasks
        // folders too.
        if (Gss.Po(folderName, "Calendar") || Gss.Po(folderName, "Tasks")) {
          GJX.d(context, folderName, response);
        }

        // Substring test over the whole reply; the thrown Gbs is caught below and wrapped in Gsr.
        if (response.IndexOf("NoError") < 0) {
          columns.y(ResponsePath + "/ResponseCode", "ResponseCode");
          columns.y(ResponsePath + "/MessageText", "MessageText");
          parser.I("");
          parser.p(columns, ResponsePath, false);
          parser.g(response);
          errors = parser.g();
          throw new Gbs("ExchangeError [" + errors.l(0).GetAttr("ResponseCode") + "]", errors.l(0).GetAttr("MessageText"));
        }

        GJX.u(context, http);
        fieldCount = context.mN("fieldname");
        columns = new Grn();
        aggregateColumns = new Grn();
        indexedColumns = new Grn();
        parser = new GHX(context);
        // The _Aggregate test comes first, so a field matching both rules goes to the aggregate
        // set with its # left in place. Otherwise a # in the path marks an indexed column and is
        // removed.
        for (index = 0; index < fieldCount; index = index + 1) {
          fieldName = context.XH("fieldname", index);
          xpath = context.XH("fieldotherxpath", index).Replace("{key}", "");
          if (fieldName.IndexOf("_Aggregate") > -1) {
            xpath = xpath.Replace("_Aggregate", "");
            aggregateColumns.y(ResponsePath + xpath, "ews:" + fieldName);
          } else if (xpath.IndexOf("#") > -1) {
            xpath = xpath.Replace("#", "");
            indexedColumns.y(ResponsePath + xpath, "ews:" + fieldName);
          } else {
            columns.y(ResponsePath + xpath, "ews:" + fieldName);
          }
        }

        // The indexed and aggregate sets go to separate parser calls ahead of the plain columns,
        // whose row path is ResponsePath plus GJX.I of the folder name.
        parser.y(indexedColumns);
        parser.p(aggregateColumns);
        parser.t(false);
        parser.p(columns, ResponsePath + GJX.I(folderName), false);
        parser.g(response);
        parser.o();
      } catch (Exception ex) {
        // Re-reads the reply; only an s:Fault in it replaces ex with the fault code and string.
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

        GJX.J(context, http, ex);
        throw new Gsr(ex);
      }
    }

    /// <summary>
    /// Parentheses and single quotes are stripped before splitting on commas, so "('A1','B2')"
    /// becomes "A1,B2" and each piece gets its own ItemId line.
    /// </summary>
    private string BuildItemIds(string itemId) {
      string itemIds = "";
      string[] ids = Gss.I(itemId.Replace("(", "").Replace(")", "").Replace("'", ""), true, ',');
      for (int index = 0; index < ids.Length; index = index + 1) {
        itemIds = itemIds + Gss.PC(ItemIdTemplate, new string[] { ids[index] });
      }

      string result = itemIds;
      return result;
    }

    public string Xe() {
      string info = this.GetInfo();
      return info;
    }

    /// <summary>
    /// Descriptor listing inputs such as foldername, platform and the numbered field entries, and
    /// the itemid and itemchangekey outputs.
    /// </summary>
    protected internal virtual string GetInfo() {
      string info = "<rsb:info desc='Finds a single Item on an Exchange Instance. Returns more information than FindItem'>" + GtK.x(GJX.ccl) + GJX.ccn + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=traversal  \t\t        desc='Defines whether the search finds items in folders or the folders' dumpsters. This attribute is required.' default='Shallow'/><input name=select                desc='The columns to be selected.'/><input name=foldername            desc='The folder to search for items.'/><input name=platform              desc='The Exchange platform to use for the request.'/><input name=limit                 desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><input name=filter                desc='The filter to send with the request. Used to limit the results to specific conditions.'/><input name=fieldname#            desc='The names of the columns to be returned.'/><input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/><input name=fielduri#             desc='The Exchange-specific URI for the column.'/><output name=itemid               desc='The ID of the item.' /><output name=itemchangekey        desc='The ChangeKey of the item.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
      return info;
    }
  }
}
