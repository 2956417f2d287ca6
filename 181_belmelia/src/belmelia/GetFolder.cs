/*
 * Builds Exchange Web Services SOAP requests from fixed string templates for four operations:
 * GetFolder, GetItem, GetUserOofSettings and MoveItem. Each Wf stores the query in the field c,
 * calls X(), fills a template with parameters read through c.OO, sends it with new
 * Qx().A(request), and requires the reply's content type to contain "xml". GetFolder, GetItem and
 * the OOF call then search the body for "NoError" and throw OW or HQK built from the reply's
 * ResponseCode and MessageText. In each catch block a reply containing "<s:Fault>" is re-parsed
 * into an OW, and every exception leaves wrapped in Bd. request.K() runs in every finally block.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows.Forms.Design;
using System.Xml.Serialization;

namespace belmelia
{
    /// <summary>
    /// Sends one GetFolder request for the folder id in the "folderid" parameter. The returned
    /// folder elements are then parsed with this object passed to the parser through sP.
    /// </summary>
    internal class GetFolderFunction : Avv, Yl, Az
    {
        /// <summary>
        /// Placeholders: {0} version, {1} traversal, {2} base shape, {3} AdditionalProperties
        /// block, {4} escaped folder id, {5} header lines. {3} and {5} start at column zero, so
        /// inserted text must carry its own indentation and trailing CRLF.
        /// </summary>
        private const string GetFolderRequestTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n  xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n  xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{5}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetFolder Traversal=\"{1}\" >\r\n      <m:FolderShape>\r\n        <t:BaseShape>{2}</t:BaseShape>\r\n{3}      </m:FolderShape>\r\n      <m:FolderIds>\r\n        <t:FolderId Id=\"{4}\" />\r\n      </m:FolderIds>\r\n    </m:GetFolder>\r\n  </soap:Body>\r\n</soap:Envelope>";

        public void Wf(QQU query)
        {
            // Later steps read their parameters through c, and i(query) also gets the query, so
            // this assignment has to come first.
            c = query;
            IH parser = new IH(query);
            parser.s(true);
            QOF columns = new QOF();
            X();
            // When rH.o() is true, rH.pX runs and S gets "UsePlatformHTTPClient=true". This
            // happens before QI is constructed from S below.
            bool check = !rH.o();
            if (!check)
            {
                rH.pX(query, null);
                S.qp("UsePlatformHTTPClient=true");
            }
            string traversal = F();
            // The base shape is fixed at IdOnly, so any further folder fields reach the request
            // only through the AdditionalProperties block.
            string baseShape = "IdOnly";
            // SecurityElement.Escape replaces &, <, >, " and ' with entities because the id lands
            // inside an attribute. For example, a"b becomes a&quot;b.
            string folderId = SecurityElement.Escape(c.OO("folderid"));
            string version = e();
            string header = b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));
            string additionalProperties = i(query);
            // When rH.Le reports false for the value from i(query), it is wrapped in an
            // AdditionalProperties element with 8-space indentation and CRLF endings to fit slot
            // {3}. Otherwise it is passed through unchanged.
            check = rH.Le(additionalProperties);
            if (!check)
            {
                additionalProperties = rH.py("        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n", new string[] { additionalProperties });
            }
            QI request = new QI(S);
            // The array order maps straight onto the template indices (version to {0} through
            // header to {5}). Reordering the array moves values into the wrong elements without
            // any error.
            request.r(rH.py(GetFolderRequestTemplate, new string[] { version, traversal, baseShape, additionalProperties, folderId, header }));
            // Starts as "" so the catch block can tell whether a body was received before the
            // failure.
            string response = "";
            try
            {
                response = new Qx().A(request);
                string contentType = request.D();
                // The test is case-insensitive through ToLower. "text/xml; charset=utf-8" passes,
                // while "text/html" throws through dY.k with code "500" and the content type
                // inserted into the message.
                check = !contentType.ToLower().Contains("xml");
                if (!check)
                {
                    parser.o(contentType);
                }
                else
                {
                    string errorCode = "500";
                    string errorFormat = "Invalid XML markup. Expected xml, but instead found [{0}].";
                    throw dY.k(errorCode, errorFormat, new object[] { contentType });
                }
                // Success is a plain substring search for "NoError" anywhere in the body, not a
                // parsed ResponseCode.
                check = response.IndexOf("NoError") >= 0;
                if (!check)
                {
                    // On the error path, two columns are mapped under the response message element
                    // and the first parsed row supplies the code and text.
                    columns.F(ResponseMessagePath + "/ResponseCode", "ResponseCode");
                    columns.F(ResponseMessagePath + "/MessageText", "MessageText");
                    parser.A("");
                    parser.D(columns, ResponseMessagePath, false);
                    parser.X(response);
                    HBv<QdM> rows = parser.u();
                    // Only the exact text "Id is malformed." becomes HQK. Any other text becomes
                    // OW, titled for example "ExchangeError [ErrorFolderNotFound]", with the
                    // message text as its second argument.
                    check = !rH.Dm(rows.gm(0).BI("MessageText"), "Id is malformed.");
                    if (!check)
                    {
                        throw new HQK("Id is malformed.");
                    }
                    throw new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                }
                // Five element names under Folders are registered as repeating paths: Folder,
                // SearchFolder, ContactsFolder, TasksFolder and CalendarFolder. Folder elements
                // with any other name produce no rows.
                string foldersPath = ResponseMessagePath + "/Folders";
                HBv<string> folderPaths = new HBv<string>();
                folderPaths.Add(foldersPath + "/Folder");
                folderPaths.Add(foldersPath + "/SearchFolder");
                folderPaths.Add(foldersPath + "/ContactsFolder");
                folderPaths.Add(foldersPath + "/TasksFolder");
                folderPaths.Add(foldersPath + "/CalendarFolder");
                parser.q(null, folderPaths, true);
                // This object is handed to the parser before X(response) parses the body.
                parser.sP(this);
                parser.X(response);
                parser.q();
            }
            catch (System.Exception error)
            {
                // check is false only when rH.Le reports false and the body contains the literal
                // text "<s:Fault>". Only then are faultcode and faultstring read and error
                // replaced. HQK and OW thrown inside the try block also arrive here, so callers
                // receive them wrapped in Bd.
                check = rH.Le(response) || !(response.IndexOf("<s:Fault>") > -1);
                if (!check)
                {
                    columns.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
                    columns.F("/Envelope/Body/Fault/faultstring", "MessageText");
                    parser.A("");
                    parser.D(columns, "/Envelope/Body/Fault", false);
                    parser.X(response);
                    HBv<QdM> rows = parser.u();
                    error = new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                }
                throw new Bd(error);
            }
            finally
            {
                // Runs after success and after every throw, including the dY.k and Bd paths.
                request.K();
            }
        }

        /// <summary>
        /// Returns an empty string here and in the GetItem and OOF classes, whereas
        /// MoveItemFunction.WI returns null.
        /// </summary>
        public string WI()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Builds ecf only while it is null, from query.mI().mE() plus ez.k with the query's
        /// "tablename". Later calls reuse the first table's column set, but query.mW() is called
        /// every time.
        /// </summary>
        public void fy(QQU query)
        {
            bool hasColumns = !(ecf == null);
            if (!hasColumns)
            {
                ecf = (QOF)query.mI().mE();
                ez.k(ecf, ez.sT(query, query.mT().BI("tablename")), "other:internalname");
            }
            query.mW();
        }

        public void fl(HBv<QdM> rows)
        {
        }

        public GetFolderFunction()
        {
        }

        /// <summary>
        /// This static prefix is shared by the error-column paths and the five folder element paths
        /// above.
        /// </summary>
        private static string ResponseMessagePath = "/Envelope/Body/GetFolderResponse/ResponseMessages/GetFolderResponseMessage";
    }

    /// <summary>
    /// Sends GetItem for one or more item ids. Attendee tables, the Calendar and Tasks folders, and
    /// the 2007 server version each get their own handling.
    /// </summary>
    internal class GetItemFunction : Avv, Yl, Az
    {
        /// <summary>
        /// Placeholders: {0} version, {1} base shape, {2} MIME flag, {3} body type, {4}
        /// FilterHtmlContent, {5} ConvertHtmlCodePageToUTF8, {6} AdditionalProperties, {7} ItemId
        /// lines, {8} header.
        /// </summary>
        private const string GetItemWithHtmlOptionsTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{8}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetItem>\r\n      <m:ItemShape>\r\n        <t:BaseShape>{1}</t:BaseShape>\r\n        <t:IncludeMimeContent>{2}</t:IncludeMimeContent>\r\n        <t:BodyType>{3}</t:BodyType>\r\n        <t:FilterHtmlContent>{4}</t:FilterHtmlContent>\r\n        <t:ConvertHtmlCodePageToUTF8>{5}</t:ConvertHtmlCodePageToUTF8>\r\n{6}      </m:ItemShape>\r\n      <m:ItemIds>\r\n{7}      </m:ItemIds>\r\n    </m:GetItem>\r\n  </soap:Body>\r\n</soap:Envelope>";

        /// <summary>
        /// Same as the template above but without the two HTML options, so the indices shift: {4}
        /// properties, {5} ItemId lines, {6} header.
        /// </summary>
        private const string GetItemTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{6}  </soap:Header>\r\n  <soap:Body>\r\n    <m:GetItem>\r\n      <m:ItemShape>\r\n        <t:BaseShape>{1}</t:BaseShape>\r\n        <t:IncludeMimeContent>{2}</t:IncludeMimeContent>\r\n        <t:BodyType>{3}</t:BodyType>\r\n{4}      </m:ItemShape>\r\n      <m:ItemIds>\r\n{5}      </m:ItemIds>\r\n    </m:GetItem>\r\n  </soap:Body>\r\n</soap:Envelope>";

        public void Wf(QQU query)
        {
            c = query;
            IH parser = new IH(c);
            QOF columns = new QOF();
            X();
            bool check = !rH.o();
            if (!check)
            {
                rH.pX(c, null);
                S.qp("UsePlatformHTTPClient=true");
            }
            string folderName = c.OO("foldername");
            string baseShape = "IdOnly";
            // When rH.Le reports the parameter, "true" is used. Otherwise the value goes into the
            // XML as given, without escaping.
            string includeMimeContent = rH.Le(c.OO("includemimecontent")) ? "true" : c.OO("includemimecontent");
            string bodyType = rH.Do(c.OO("bodytype"), "Best");
            string filterHtmlContent = "true";
            string convertHtmlCodePage = "true";
            string version = e();
            string header = b(c.OO("ImpersonationUser"), c.OO("ImpersonationType"));
            string itemId = c.OO("itemid");
            string itemIdRows = BuildItemIdRows(itemId);
            string additionalProperties;
            // The two attendee tables skip i(c) and request only the item id plus the matching
            // attendee list.
            check = rH.Dm(c.OO("tablename"), "calendar_optionalattendees") || rH.Dm(c.OO("tablename"), "calendar_requiredattendees");
            if (!check)
            {
                additionalProperties = i(c);
                check = rH.Le(additionalProperties);
                if (!check)
                {
                    additionalProperties = rH.py("        <t:AdditionalProperties>\r\n{0}        </t:AdditionalProperties>\r\n", new string[] { additionalProperties });
                }
            }
            else
            {
                // "iona" occurs in calendar_optionalattendees but not in
                // calendar_requiredattendees, so it selects OptionalAttendees. This block uses
                // bare \n line endings instead of CRLF.
                string attendeeField = c.OO("tablename").Contains("iona") ? "OptionalAttendees" : "RequiredAttendees";
                additionalProperties = "        <t:AdditionalProperties>\n          <t:FieldURI FieldURI=\"item:ItemId\" />\n          <t:FieldURI FieldURI=\"calendar:" + attendeeField + "\" />\n        </t:AdditionalProperties>\n";
            }
            QI request = new QI(S);
            // A version containing "2007", such as "Exchange2007_SP1", gets the shorter template.
            // "Exchange2010" gets the one with the HTML options. The argument array must follow
            // the chosen template's index order.
            check = version.Contains("2007");
            if (!check)
            {
                request.r(rH.py(GetItemWithHtmlOptionsTemplate, new string[] { version, baseShape, includeMimeContent, bodyType, filterHtmlContent, convertHtmlCodePage, additionalProperties, itemIdRows, header }));
            }
            else
            {
                request.r(rH.py(GetItemTemplate, new string[] { version, baseShape, includeMimeContent, bodyType, additionalProperties, itemIdRows, header }));
            }
            string response = "";
            try
            {
                response = new Qx().A(request);
                string contentType = request.D();
                check = !contentType.ToLower().Contains("xml");
                if (!check)
                {
                    parser.o(contentType);
                }
                else
                {
                    string errorCode = "500";
                    string errorFormat = "Invalid XML markup. Expected xml, but instead found [{0}].";
                    throw dY.k(errorCode, errorFormat, new object[] { contentType });
                }
                // When isAttendeesTable evaluates true, the raw body is stored as the "response"
                // parameter and c.mW() is called. The method returns before the NoError check, so
                // an error reply is not raised here. The finally block still runs.
                check = !rH.DF(c.OO("isAttendeesTable"), false);
                if (!check)
                {
                    c.gC("response", response);
                    c.mW();
                    return;
                }
                // For a folder name matching "Calendar" or "Tasks", G(c, folderName, response)
                // runs before the NoError check, so it also sees error replies.
                check = !rH.Dm(folderName, "Calendar") && !rH.Dm(folderName, "Tasks");
                if (!check)
                {
                    G(c, folderName, response);
                }
                check = response.IndexOf("NoError") >= 0;
                if (!check)
                {
                    columns.F("/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/ResponseCode", "ResponseCode");
                    columns.F("/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage/MessageText", "MessageText");
                    parser.A("");
                    parser.D(columns, "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage", false);
                    parser.X(response);
                    HBv<QdM> rows = parser.u();
                    check = !rH.Dm(rows.gm(0).BI("MessageText"), "Id is malformed.");
                    if (!check)
                    {
                        throw new HQK("Id is malformed.");
                    }
                    throw new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                }
                // A new parser is built for the result rows. From here on, the catch block also
                // works with this instance.
                parser = new IH(c);
                parser.s(true);
                parser.L(true);
                parser.c(true);
                parser.G(G("/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage"));
                // An optional subrepeatelement is appended to the response message path. The
                // repeating path below instead appends L(folderName).
                check = rH.Le(c.OO("subrepeatelement"));
                if (!check)
                {
                    parser.e("/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage" + c.OO("subrepeatelement"));
                }
                parser.D(null, "/Envelope/Body/GetItemResponse/ResponseMessages/GetItemResponseMessage" + L(folderName), true);
                parser.sP(this);
                parser.X(response);
                parser.q();
            }
            catch (System.Exception error)
            {
                check = rH.Le(response) || !(response.IndexOf("<s:Fault>") > -1);
                if (!check)
                {
                    columns.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
                    columns.F("/Envelope/Body/Fault/faultstring", "MessageText");
                    parser.A("");
                    parser.D(columns, "/Envelope/Body/Fault", false);
                    parser.X(response);
                    HBv<QdM> rows = parser.u();
                    error = new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                }
                throw new Bd(error);
            }
            finally
            {
                request.K();
            }
        }

        /// <summary>
        /// Strips every "(", ")" and "'" from the whole string, splits it on commas with rH.CF, and
        /// escapes each id into its own ItemId line. For example, "('AAA','BBB')" becomes "AAA,BBB"
        /// and then two lines. Ids that contain those characters lose them. Empty input gives "",
        /// which leaves ItemIds empty.
        /// </summary>
        private string BuildItemIdRows(string itemIds)
        {
            string rows = "";
            bool isEmpty = rH.Le(itemIds);
            if (!isEmpty)
            {
                string[] ids = rH.CF(itemIds.Replace("(", "").Replace(")", "").Replace("'", ""), true, ',');
                int index = 0;
                while (index < ids.Length)
                {
                    rows += rH.py("        <t:ItemId Id=\"{0}\" />\r\n", new string[] { SecurityElement.Escape(ids[index]) });
                    index++;
                }
            }
            return rows;
        }

        public string WI()
        {
            string result = "";
            return result;
        }

        public void fy(QQU query)
        {
            bool hasColumns = !(ecf == null);
            if (!hasColumns)
            {
                ecf = (QOF)query.mI().mE();
                ez.k(ecf, ez.sT(query, query.mT().BI("tablename")), "other:internalname");
            }
            query.mW();
        }

        public void fl(HBv<QdM> rows)
        {
        }

        public GetItemFunction()
        {
        }
    }

    /// <summary>
    /// Reads the out-of-office settings of the mailbox named by the "OofUser" parameter and returns
    /// them as one row.
    /// </summary>
    internal class GetOofSettingsFunction : Avv, Yl
    {
        /// <summary>
        /// {0} is the escaped mailbox address and {1} the complete header block, including its
        /// soap:Header tags. Unlike the other templates, this one carries no RequestServerVersion.
        /// </summary>
        private const string GetUserOofSettingsTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" \r\n               xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" \r\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n{1}  <soap:Body>\r\n    <m:GetUserOofSettingsRequest>\r\n      <t:Mailbox>\r\n        <t:Address>{0}</t:Address>\r\n      </t:Mailbox>\r\n    </m:GetUserOofSettingsRequest>\r\n  </soap:Body>\r\n</soap:Envelope>";

        public void Wf(QQU query)
        {
            c = query;
            IH parser = new IH(query);
            parser.A("ews");
            parser.s(true);
            QOF columns = new QOF();
            X();
            bool check = !rH.o();
            if (!check)
            {
                rH.pX(query, null);
                S.qp("UsePlatformHTTPClient=true");
            }
            string mailbox = SecurityElement.Escape(c.OO("OofUser"));
            // The header wrapper is built here because the template has no soap:Header of its own.
            string header = "  <soap:Header>\r\n" + b(c.OO("ImpersonationUser"), c.OO("ImpersonationType")) + "  </soap:Header>\r\n";
            QI request = new QI(S);
            request.r(rH.py(GetUserOofSettingsTemplate, new string[] { mailbox, header }));
            string response = "";
            try
            {
                response = new Qx().A(request);
                string contentType = request.D();
                check = !contentType.ToLower().Contains("xml");
                if (!check)
                {
                    parser.o(contentType);
                }
                else
                {
                    string errorCode = "500";
                    string errorFormat = "Invalid XML markup. Expected xml, but instead found [{0}].";
                    throw dY.k(errorCode, errorFormat, new object[] { contentType });
                }
                check = response.IndexOf("NoError") >= 0;
                if (!check)
                {
                    // Mapping from the root "/" lets one row hold both the SOAP fault detail and
                    // the response message fields, whichever the reply contains.
                    columns.F("/Envelope/Body/Fault/detail/ErrorCode", "FaultCode");
                    columns.F("/Envelope/Body/Fault/faultstring", "FaultString");
                    columns.F("/Envelope/Body/GetUserOofSettingsResponse/ResponseMessage/ResponseCode", "ResponseCode");
                    columns.F("/Envelope/Body/GetUserOofSettingsResponse/ResponseMessage/MessageText", "MessageText");
                    parser.A("");
                    parser.D(columns, "/", false);
                    parser.X(response);
                    HBv<QdM> rows = parser.u();
                    // FaultCode takes precedence over ResponseCode. If both are reported empty,
                    // the title stays "ExchangeError [<code>]" and the message stays "".
                    string errorTitle = "ExchangeError [<code>]";
                    string errorMessage = "";
                    QdM row = rows.gm(0);
                    check = rH.Le(row.BI("FaultCode"));
                    if (!check)
                    {
                        errorTitle = errorTitle.Replace("<code>", row.BI("FaultCode"));
                        errorMessage = row.BI("FaultString");
                    }
                    else
                    {
                        check = rH.Le(row.BI("ResponseCode"));
                        if (!check)
                        {
                            errorTitle = errorTitle.Replace("<code>", row.BI("ResponseCode"));
                            errorMessage = row.BI("MessageText");
                        }
                    }
                    throw new OW(errorTitle, errorMessage);
                }
                // On success, six fields under OofSettings are read. Rooting the mapping at
                // OofSettings yields one record.
                columns.F("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/OofState", "OofState");
                columns.F("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/ExternalAudience", "ExternalAudience");
                columns.F("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/Duration/StartTime", "StartTime");
                columns.F("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/Duration/EndTime", "EndTime");
                columns.F("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/InternalReply/Message", "InternalReply");
                columns.F("/Envelope/Body/GetUserOofSettingsResponse/OofSettings/ExternalReply/Message", "ExternalReply");
                parser.D(columns, "/Envelope/Body/GetUserOofSettingsResponse/OofSettings", false);
                parser.X(response);
                parser.q();
            }
            catch (System.Exception error)
            {
                check = rH.Le(response) || !(response.IndexOf("<s:Fault>") > -1);
                if (!check)
                {
                    columns.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
                    columns.F("/Envelope/Body/Fault/faultstring", "MessageText");
                    parser.A("");
                    parser.D(columns, "/Envelope/Body/Fault", false);
                    parser.X(response);
                    HBv<QdM> rows = parser.u();
                    error = new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                }
                throw new Bd(error);
            }
            finally
            {
                request.K();
            }
        }

        public string WI()
        {
            string result = "";
            return result;
        }

        public GetOofSettingsFunction()
        {
        }
    }

    /// <summary>
    /// Moves one item, identified by id and change key, to a folder given by display name. Names in
    /// the distinguished list are sent directly, and any other name is first resolved to a folder
    /// id through D.
    /// </summary>
    internal class MoveItemFunction : Avv, Yl
    {
        /// <summary>
        /// {1} is the element name, either DistinguishedFolderId or FolderId. {2} is the folder id,
        /// {3} the item id and {4} the change key. This request has no impersonation header and
        /// uses \n line endings.
        /// </summary>
        private const string MoveItemTemplate = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\n               xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\n               xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\"\n               xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\n  <soap:Header>\n    <t:RequestServerVersion Version=\"{0}\" />\n  </soap:Header>\n  <soap:Body>\n    <m:MoveItem>\n      <m:ToFolderId>\n        <t:{1} Id=\"{2}\" />\n      </m:ToFolderId>\n      <m:ItemIds>\n        <t:ItemId Id=\"{3}\"\n                  ChangeKey=\"{4}\" />\n      </m:ItemIds>\n    </m:MoveItem>\n  </soap:Body>\n</soap:Envelope>";

        public string WI()
        {
            string result = null;
            return result;
        }

        public void Wf(QQU query)
        {
            c = query;
            IH parser = new IH(query);
            parser.A("ews");
            QOF columns = new QOF();
            X();
            bool check = !rH.o();
            if (!check)
            {
                rH.pX(query, null);
                S.qp("UsePlatformHTTPClient=true");
            }
            string version = e();
            string folderName = rH.Do(c.OO("folderdisplayname"), null);
            string lowerFolderName = folderName.ToLower();
            // Padding the list and the lowered name with commas allows only whole entries to
            // match. "Inbox" becomes ",inbox," and is found, while "box" becomes ",box," and is
            // not.
            bool isDistinguished = ",calendar,contacts,deleteditems,drafts,inbox,journal,notes,outbox,sentitems,tasks,msgfolderroot,root,junkemail,searchfolders,voicemail,recoverableitemsroot,recoverableitemsdeletions,recoverableitemsversions,recoverableitemspurges,archiveroot,archivemsgfolderroot,archivedeleteditems,archiveinbox,archiverecoverableitemsroot,archiverecoverableitemsdeletions,archiverecoverableitemsversions,archiverecoverableitemspurges,syncissues,conflicts,localfailures,serverfailures,recipientcache,quickcontacts,conversationhistory,todosearch,mycontacts,directory,imcontactlist,peopleconnect,favorites,publicfoldersroot,adminauditlogs,"
                .IndexOf("," + lowerFolderName + ",") > -1;
            string itemId = SecurityElement.Escape(c.OO("itemid"));
            string changeKey = SecurityElement.Escape(c.OO("itemchangekey"));
            QI request = new QI(S);
            check = !isDistinguished;
            if (!check)
            {
                folderName = lowerFolderName;
                request.r(rH.py(MoveItemTemplate, new string[] { version, "DistinguishedFolderId", folderName.ToLower(), itemId, changeKey }));
            }
            else
            {
                // For a non-distinguished name, D looks up the folder id by display name. It
                // throws OW "404" when nothing matches, and that error reaches the caller wrapped
                // in Bd.
                folderName = D(query, version);
                request.r(rH.py(MoveItemTemplate, new string[] { version, "FolderId", SecurityElement.Escape(folderName ?? ""), itemId, changeKey }));
            }
            string response = "";
            try
            {
                response = new Qx().A(request);
                string contentType = request.D();
                check = !contentType.ToLower().Contains("xml");
                if (!check)
                {
                    parser.o(contentType);
                }
                else
                {
                    string errorCode = "500";
                    string errorFormat = "Invalid XML markup. Expected xml, but instead found [{0}].";
                    throw dY.k(errorCode, errorFormat, new object[] { contentType });
                }
                // There is no NoError check in this method. An error reply that is not a SOAP
                // fault is parsed into ResponseClass, ResponseCode and MessageText columns instead
                // of raising an exception.
                columns.F("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage@ResponseClass", "ResponseClass");
                columns.F("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/ResponseCode", "ResponseCode");
                columns.F("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/MessageText", "MessageText");
                columns.F("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/Items/Message/ItemId@Id", "ItemId");
                columns.F("/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage/Items/Message/ItemId@ChangeKey", "ChangeKey");
                parser.D(columns, "/Envelope/Body/MoveItemResponse/ResponseMessages/MoveItemResponseMessage", false);
                parser.X(response);
                parser.q();
            }
            catch (System.Exception error)
            {
                check = rH.Le(response) || !(response.IndexOf("<s:Fault>") > -1);
                if (!check)
                {
                    columns.F("/Envelope/Body/Fault/faultcode", "ResponseCode");
                    columns.F("/Envelope/Body/Fault/faultstring", "MessageText");
                    parser.A("");
                    parser.D(columns, "/Envelope/Body/Fault", false);
                    parser.X(response);
                    HBv<QdM> rows = parser.u();
                    error = new OW("ExchangeError [" + rows.gm(0).BI("ResponseCode") + "]", rows.gm(0).BI("MessageText"));
                }
                throw new Bd(error);
            }
            finally
            {
                request.K();
            }
            // Reached only when nothing was thrown, because every catch path rethrows.
            c.mW();
        }

        /// <summary>
        /// Copies query.mT() into a new parameter set, then sets up a folder query. The repeated
        /// "fieldname#", "fieldotherxpath#" and "fielduri#" keys pair up by order: DisplayName with
        /// its XPath and URI, then FolderId with FolderId@Id and folder:FolderId. The filter is an
        /// IsEqualTo on DisplayName using the escaped name.
        /// </summary>
        public string D(QQU query, string version)
        {
            string folderId = "";
            QdM parameters = query.mU();
            rH.sr(query.mT(), parameters, false);
            parameters.gx("foldername", parameters.BI("folderdisplayname"));
            parameters.gx("select", "DisplayName,FolderId");
            parameters.gx("fieldname#", "DisplayName");
            parameters.gx("fieldname#", "FolderId");
            parameters.gx("fieldotherxpath#", "/Folders/Folder/DisplayName");
            parameters.gx("fieldotherxpath#", "/Folders/Folder/FolderId@Id");
            parameters.gx("fielduri#", "folder:DisplayName");
            parameters.gx("fielduri#", "folder:FolderId");
            parameters.gx("filter", "<t:IsEqualTo><t:FieldURI FieldURI=\"folder:DisplayName\" /><t:FieldURIOrConstant><t:Constant Value=\"" + SecurityElement.Escape(parameters.BI("folderdisplayname")) + "\" /></t:FieldURIOrConstant></t:IsEqualTo>");
            QdM[] folders = query.gI(new AvT(), parameters);
            int index = 0;
            // The loop keeps the folderid of the last row whose displayname rH.Le does not report.
            // If two folders match, the second one's id wins.
            while (index < folders.Length)
            {
                bool hasName = !rH.Le(folders[index].BI("displayname"));
                if (hasName)
                {
                    folderId = folders[index].BI("folderid");
                }
                index++;
            }
            // "" means no row qualified, so the missing folder becomes OW with title "404".
            bool found = !rH.Dm(folderId, "");
            if (!found)
            {
                throw new OW("404", "The folder specified, does not exist.");
            }
            return folderId;
        }

        public MoveItemFunction()
        {
        }
    }
}
