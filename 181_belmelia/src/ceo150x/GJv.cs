/*
 * Sends a SOAP FindItem request and turns the reply into paging values plus one output per
 * requested field. Ke chooses the parent folder ids, optional AdditionalProperties, a Restriction
 * holding the filter text and either an IndexedPageItemView or a CalendarView. It then fills the
 * nine slots of RequestTemplate. A filter is turned into a CalendarView only when
 * IsCalendarViewFilter finds one start bound, one end bound and the recurring test. In that case
 * BuildCalendarView lifts the two dates out of the filter, and the restriction and sort order are
 * dropped. After a reply containing NoError, the RootFolder paging attributes are parsed first; a
 * new GHX then parses the fieldname columns, with _Aggregate fields kept in a separate set.
 */
using System;

namespace ceo150x {
  internal class GJv : IP {
    private Gbr context;

    private static string ResponsePath = "/Envelope/Body/FindItemResponse/ResponseMessages/FindItemResponseMessage";
    /// <summary>
    /// Every column in this file is addressed below RootFolder, so both parsing passes build on
    /// this path.
    /// </summary>
    private static string RootFolderPath = string.Concat(ResponsePath, "/RootFolder");
    /// <summary>
    /// Slots: {0} version, {1} traversal, {2} base shape, {3} AdditionalProperties, {4} view, {5}
    /// restriction, {6} sort order, {7} parent folder ids, {8} impersonation text; the array in Ke
    /// keeps this order.
    /// </summary>
    private static string RequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{8}  </soap:Header>\r\n  <soap:Body>\r\n    <m:FindItem Traversal=\"{1}\">\r\n      <m:ItemShape>\r\n        <t:BaseShape>{2}</t:BaseShape>\r\n{3}      </m:ItemShape>\r\n{4}{5}{6}      <m:ParentFolderIds>\r\n{7}      </m:ParentFolderIds>\r\n    </m:FindItem>\r\n  </soap:Body>\r\n</soap:Envelope>";
    private static string RestrictionTemplate = "      <m:Restriction>{0}</m:Restriction>\r\n";
    private static string AdditionalPropertiesTemplate = "        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n";
    /// <summary>
    /// The quoted keys are contained in the comparison patterns below, so any filter that passes
    /// IsCalendarViewFilter also contains both keys.
    /// </summary>
    private static string CalendarStartKey = "\"calendar:start\"";
    private static string CalendarEndKey = "\"calendar:end\"";
    /// <summary>
    /// These patterns are all lowercase because they are matched against the lowercased filter.
    /// </summary>
    private static string StartGreaterThan = "<t:isgreaterthan><t:fielduri fielduri=\"calendar:start\"";
    private static string EndLessThan = "<t:islessthan><t:fielduri fielduri=\"calendar:end\"";
    private static string StartGreaterThanOrEqual = "<t:isgreaterthanorequalto><t:fielduri fielduri=\"calendar:start\"";
    private static string EndLessThanOrEqual = "<t:islessthanorequalto><t:fielduri fielduri=\"calendar:end\"";
    private static string RecurringCondition = "<t:isequalto><t:fielduri fielduri=\"calendar:isrecurring\" /><t:fielduriorconstant><t:constant value=\"true\" /></t:fielduriorconstant></t:isequalto>";

    public void Ke(Gbr input) {
      context = input;
      It http = new It();
      GHX parser = new GHX(context);
      Grn columns = new Grn();
      GJX.W(context, http);
      string traversal, baseShape, folderName, parentFolderId, folderIds, version, filter, additionalProperties, restriction, sortOrder, view, impersonation;
      int pageSize, limit, offset;
      string response;
      Gra<GQs> errors;
      int fieldCount;
      Grn aggregateColumns;
      int index;
      string fieldName, xpath;
      if (Gss.l()) {
        Gss.PB(context, null);
        http.yM("UsePlatformHTTPClient=true");
      }

      traversal = Gss.PY(context.mw("traversal"), "Shallow");
      baseShape = "IdOnly";
      folderName = context.mw("foldername");
      parentFolderId = context.mw("parentfolderid");
      folderIds = "";
      version = context.mw("platform").Equals("Exchange_Online") ? GJX.yX : context.mw("platform");
      filter = context.mw("filter");
      additionalProperties = "";
      restriction = "";
      sortOrder = Gss.PY(context.mw("sortorder"), "");
      view = "";
      // parentfolderid takes precedence over foldername; with neither given, "*" is passed to
      // GJX.y instead.
      if (!Gss.VT(parentFolderId)) {
        folderIds = GJX.y(parentFolderId, false);
      } else if (!Gss.VT(folderName)) {
        folderIds = GJX.y(folderName, true);
      } else {
        folderIds = GJX.y("*", true);
      }

      impersonation = GJX.r(context.mw("ImpersonationUser"), context.mw("ImpersonationType"));
      // If pagesize or limit come out as -1 or 0, the view builders omit MaxEntriesReturned,
      // because they only write it for values above zero.
      pageSize = Gss.z(context.mw("pagesize"), -1);
      limit = Gss.z(context.mw("limit"), -1);
      offset = Gss.z(context.mw("nextpage"), 0);
      additionalProperties = GJX.J(context);
      if (!Gss.VT(additionalProperties)) {
        additionalProperties = Gss.PC(AdditionalPropertiesTemplate, new string[] { additionalProperties });
      }

      if (!Gss.VT(filter)) {
        // The filter text is placed inside m:Restriction as given, without any conversion.
        restriction = Gss.PC(RestrictionTemplate, new string[] { filter });
      }

      // For a calendar-style filter the dates travel in the CalendarView element, so the
      // restriction and the sort order are cleared and paging by offset is not used.
      if (!Gss.VT(filter) && IsCalendarViewFilter(filter)) {
        // The filter is lowercased so the lowercase keys used by BuildCalendarView can be found by
        // IndexOf.
        filter = Gss.VL(filter).ToLower();
        view = BuildCalendarView(limit, filter);
        restriction = "";
        sortOrder = "";
      } else {
        view = BuildPageView(offset, pageSize);
      }

      http.yv(Gss.PC(RequestTemplate, new string[] { version, traversal, baseShape, additionalProperties, view, restriction, sortOrder, folderIds, impersonation }));
      try {
        http.yJ(http.VG());
        response = Gss.jp(http.VV());
        // Substring test over the whole reply; when NoError is missing, the first message's code
        // and text become a Gbs that the catch below wraps in Gsr.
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
        // First pass: three paging attributes of RootFolder, read before the per-field pass.
        columns.y(RootFolderPath + "@TotalItemsInView", "TotalItemsInView");
        columns.y(RootFolderPath + "@IncludesLastItemInRange", "IncludesLastItemInRange");
        columns.y(RootFolderPath + "@IndexedPagingOffset", "IndexedPagingOffset");
        parser.p(columns, RootFolderPath, false);
        parser.g(response);
        parser.o();
        fieldCount = context.mN("fieldname");
        columns = new Grn();
        aggregateColumns = new Grn();
        parser = new GHX(context);
        // One column per fieldname entry, paired with fieldotherxpath at the same index; the {key}
        // marker is removed from each path.
        for (index = 0; index < fieldCount; index = index + 1) {
          fieldName = context.XH("fieldname", index);
          xpath = context.XH("fieldotherxpath", index).Replace("{key}", "");
          // A fieldname containing _Aggregate goes to the aggregate set with _Aggregate also cut
          // from its path, for example "/Items/X_Aggregate" becomes "/Items/X" under RootFolder.
          if (fieldName.IndexOf("_Aggregate") > -1) {
            xpath = xpath.Replace("_Aggregate", "");
            aggregateColumns.y(RootFolderPath + xpath, "ews:" + fieldName);
          } else {
            columns.y(RootFolderPath + xpath, "ews:" + fieldName);
          }
        }

        parser.p(aggregateColumns);
        // The row path for plain columns is RootFolder plus whatever GJX.I returns for the folder
        // name.
        parser.p(columns, RootFolderPath + GJX.I(folderName), false);
        parser.g(response);
        parser.o();
      } catch (Exception ex) {
        // Re-reads the reply; only an s:Fault in it replaces ex with the fault code and string
        // before the GJX.J call and the Gsr wrap.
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
    /// Called only from Ke after IsCalendarViewFilter passed, with the already lowercased filter.
    /// </summary>
    private string BuildCalendarView(int limit, string filter) {
      string view = "";
      string maxEntries = "";
      string valueEnd = "\" /></t:fielduriorconstant>";
      string valueStart = "value=\"";
      string template, startDate, endDate, result;
      int startIndex, endIndex;
      // limit, not pagesize, caps a calendar view; with limit 10 the prefix is
      // MaxEntriesReturned="10" followed by a space.
      if (limit > 0) {
        maxEntries = "MaxEntriesReturned=\"" + limit + "\" ";
      }
      template = "      <m:CalendarView {0}StartDate=\"{1}\" EndDate=\"{2}\" />\r\n";
      // Each offset lands just past its quoted key; "calendar:start" in quotes is 16 characters,
      // so a key found at 40 gives 56.
      startIndex = filter.IndexOf(CalendarStartKey) + CalendarStartKey.Length;
      endIndex = filter.IndexOf(CalendarEndKey) + CalendarEndKey.Length;
      startDate = GXQ.c(filter, startIndex);
      // The offsets used here point just past value=" and at the following closing text, so the
      // value between them is taken as the date.
      startDate = GXQ.J(startDate, startDate.IndexOf(valueStart) + valueStart.Length, startDate.IndexOf(valueEnd));
      endDate = GXQ.c(filter, endIndex);
      endDate = GXQ.J(endDate, endDate.IndexOf(valueStart) + valueStart.Length, endDate.IndexOf(valueEnd));
      // The dates were lowercased with the filter, so they are uppercased again before going into
      // StartDate and EndDate.
      view = Gss.PC(template, new string[] { maxEntries, startDate.ToUpper(), endDate.ToUpper() });
      result = view;
      return result;
    }

    /// <summary>
    /// With pageSize 50 and offset 100 this yields MaxEntriesReturned="50" Offset="100"
    /// BasePoint="Beginning"; with pageSize -1 only Offset and BasePoint are written.
    /// </summary>
    private string BuildPageView(int offset, int pageSize) {
      string view = "";
      string maxEntries = "";
      string template;
      string result;
      if (pageSize > 0) {
        maxEntries = "MaxEntriesReturned=\"" + pageSize + "\" ";
      }
      template = "      <m:IndexedPageItemView {0}Offset=\"" + offset + "\" BasePoint=\"Beginning\"/>\r\n";
      view = Gss.PC(template, new string[] { maxEntries });
      result = view;
      return result;
    }

    private bool IsCalendarViewFilter(string filter) {
      filter = Gss.VL(filter).ToLower();
      bool matches = true;
      // The XOR requires exactly one of the strict or inclusive start comparisons and exactly one
      // of the end comparisons. The recurring condition must also be present. A filter with both
      // isgreaterthan and isgreaterthanorequalto on calendar:start is therefore not a calendar
      // view.
      matches = matches && (filter.IndexOf(StartGreaterThan) > -1 ^ filter.IndexOf(StartGreaterThanOrEqual) > -1) && (filter.IndexOf(EndLessThan) > -1 ^ filter.IndexOf(EndLessThanOrEqual) > -1) && filter.IndexOf(RecurringCondition) > -1;
      bool result = matches;
      return result;
    }

    public string Xe() {
      return GetInfo();
    }

    /// <summary>
    /// Descriptor listing inputs such as traversal, foldername, limit, filter and the numbered
    /// field entries, and the itemid, itemchangekey and nextpage outputs.
    /// </summary>
    protected internal virtual string GetInfo() {
      string info = "<rsb:info desc='Finds the specified Items on an Exchange Instance.'>" + GtK.x(GJX.ccl) + GJX.ccn + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=traversal  \t\t        desc='Defines whether the search finds items in folders or the folders' dumpsters. This attribute is required.' default='Shallow'/><input name=select                desc='The columns to be selected.'/><input name=foldername            desc='The folder to search for items.'/><input name=platform              desc='The Exchange platform to use for the request.'/><input name=limit                 desc='The maximum number of results for the service to return per request. Default -1 means get all.' default='-1' /><input name=filter                desc='The filter to send with the request. Used to limit the results to specific conditions.'/><input name=fieldname#            desc='The names of the columns to be returned.'/><input name=fieldotherxpath#      desc='The XPath of the column for the request/response.'/><input name=fieldotherindex#      desc='The index used to distinguished IndexedFields.'/><input name=fielduri#             desc='The Exchange-specific URI for the column.'/><output name=itemid               desc='The ID of the item.' /><output name=itemchangekey        desc='The ChangeKey of the item.' /><output name=nextpage             desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
      return info;
    }
  }
}
