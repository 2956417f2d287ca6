/*
 * Uploads a document to the Google Docs feed in two requests: a bodiless request to the
 * create-session URL, whose location response header gives the address for the content, then a
 * second request that sends either a local file or inline data to that address. Execute chooses
 * the target folder, derives a MIME type and a convert flag from the type input or a file
 * extension, and settles the document name before either request goes out. ValidateType runs only
 * on the explicit type input. Once the content is sent, fields of the feed entry are copied into
 * the context outputs.
 */
using System;
using System.IO;

namespace QueryEngine {
    internal class DocsUploadHandler : DocsCommandBase, ICommand {
        public void Execute(RequestContext2 context) {
            if (!StringUtil.IsInitialized()) {
                StringUtil.Initialize(context, null);
            }
            // Stores the context in the inherited settings field before any authorization or
            // request call is made.
            settings = context;
            string createSessionUrl = "https://docs.google.com/feeds/upload/create-session/default/private/full";
            string authorization = AuthorizeService(context, ServiceName);
            string url = createSessionUrl;
            string folderId = context.GetInput("folderid");
            string folderName = context.GetInput("foldername");
            // A folder id takes precedence over a folder name. When the id contains slashes only
            // the part after the last one is kept, so a/b/xyz becomes xyz, and it is appended
            // without URL encoding. A name is first resolved to a resource id by FindResourceId,
            // and that id is URL-encoded.
            if (!StringUtil.IsNullOrEmpty(folderId)) {
                if (folderId.Contains("/")) {
                    folderId = StringUtil2.Substring(folderId, folderId.LastIndexOf("/") + 1);
                }
                url = url + "/" + folderId + "/contents";
            } else if (!StringUtil.IsNullOrEmpty(folderName)) {
                string resourceId = FindResourceId(context, folderName, true);
                url = url + "/" + StringUtil.UrlEncode(resourceId) + "/contents";
            }
            string contentType = null;
            string type = context.GetInput("type");
            // Checks only the type given explicitly, and an empty type passes. A type inferred
            // from an extension below goes straight to the mapping.
            ValidateType(type);
            string localFile = context.GetInput("localfile");
            string data = context.GetInput("data");
            string name = context.GetInput("name");
            // With no type, the extension of localfile, or failing that of name, is used: the text
            // starting just after the last dot, so report.docx yields docx.
            if (StringUtil.IsNullOrEmpty(type)) {
                if (!StringUtil.IsNullOrEmpty(localFile)) {
                    type = StringUtil2.Substring(localFile, localFile.LastIndexOf('.') + 1);
                } else if (!StringUtil.IsNullOrEmpty(name)) {
                    type = StringUtil2.Substring(name, name.LastIndexOf('.') + 1);
                }
            }
            // Office, OpenDocument, rtf, csv, tsv and tab types keep convert=true. txt, htm, html,
            // pdf, sxw and any unknown or missing type switch it to false. Every comparison goes
            // through ToLower, so PDF and pdf match alike.
            string convert = "true";
            if (!StringUtil.IsNullOrEmpty(type)) {
                if (type.ToLower().Equals("xls")) {
                    contentType = "application/vnd.ms-excel";
                } else if (type.ToLower().Equals("xlsx")) {
                    contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                } else if (type.ToLower().Equals("txt")) {
                    contentType = "text/plain";
                    convert = "false";
                } else if (type.ToLower().Equals("doc")) {
                    contentType = "application/msword";
                } else if (type.ToLower().Equals("docx")) {
                    contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                } else if (type.ToLower().Equals("htm") || type.ToLower().Equals("html")) {
                    contentType = "text/html";
                    convert = "false";
                } else if (type.ToLower().Equals("pdf")) {
                    contentType = "application/pdf";
                    convert = "false";
                } else if (type.ToLower().Equals("ppt") || type.ToLower().Equals("pps")) {
                    contentType = "application/vnd.ms-powerpoint";
                } else if (type.ToLower().Equals("odt")) {
                    contentType = "application/vnd.oasis.opendocument.text";
                } else if (type.ToLower().Equals("ods")) {
                    contentType = "application/vnd.oasis.opendocument.spreadsheet";
                } else if (type.ToLower().Equals("rtf")) {
                    contentType = "application/rtf";
                } else if (type.ToLower().Equals("csv")) {
                    contentType = "text/csv";
                } else if (type.ToLower().Equals("tsv") || type.ToLower().Equals("tab")) {
                    contentType = "text/tab-separated-values";
                } else if (type.ToLower().Equals("sxw")) {
                    contentType = "application/vnd.sun.xml.writer";
                    convert = "false";
                } else {
                    convert = "false";
                    contentType = "text/plain";
                }
            } else {
                convert = "false";
                contentType = "text/plain";
            }
            IFileService fileService = (IFileService)context.GetService("file.service");
            // The name becomes the Slug header, so it must be known before the session request.
            // With only inline data and no name the command throws. An IOException while getting
            // the file name is rethrown wrapped in TimeParseException.
            if (StringUtil.IsNullOrEmpty(name)) {
                if (!StringUtil.IsNullOrEmpty(localFile)) {
                    try {
                        name = fileService.GetFileName(localFile);
                    } catch (IOException ex) {
                        throw new TimeParseException(ex);
                    }
                } else {
                    throw GoogleErrorMessages.CreateError("DocsUploadException", "Provide a name for the document.", new object[0]);
                }
            }
            // The convert flag travels as a query parameter on the session URL, e.g.
            // .../contents?convert=false for a pdf.
            url = url + "?convert=" + convert;
            HeaderCollection headers = new HeaderCollection();
            headers.Add("Slug", name);
            headers.Add("X-Upload-Content-Type", contentType);
            // The first request has an empty body. Its location header, read next from
            // ResponseHeaders, is where the content is sent; without that header the upload stops
            // with an error.
            string response = SendRequestFull(GoogleServiceClient.InsertVerb, "", authorization, url, headers, "", contentType, "3.0");
            string location = "";
            if (ResponseHeaders.ContainsKey("location")) {
                location = (string)ResponseHeaders.Get("location");
            } else {
                throw GoogleErrorMessages.CreateError("DocsUploadException", "The files could not be uploaded.", new object[0]);
            }
            // localfile wins over data. data is tested only for null, so an empty string is still
            // sent as the body. The same Slug and content-type headers accompany the content.
            if (!StringUtil.IsNullOrEmpty(localFile)) {
                SendRequestFull(GoogleServiceClient.UpdateVerb, "", authorization, location, headers, localFile, contentType, "3.0");
            } else if (data != null) {
                SendRequestFull(GoogleServiceClient.UpdateVerb, data, authorization, location, headers, "", contentType, "3.0");
            } else {
                throw GoogleErrorMessages.CreateError("DocsUploadException", "Either LocalFile or FileData must be specified.", new object[0]);
            }
            string entryPath = "/entry";
            // Parses the first request's response as a feed entry. The entry id is written twice,
            // as id and rss:guid, and the alternate link twice, as weblink and rss:link.
            FeedReader reader = new FeedReader(context, response);
            context.SetOutput("title", reader.GetValue(entryPath + "/title", null));
            context.SetOutput("id", reader.GetValue(entryPath + "/id", null));
            context.SetOutput("rss:guid", reader.GetValue(entryPath + "/id", null));
            context.SetOutput("pdflink", reader.GetValue(entryPath + "/content", "src"));
            // Label categories are written with OutputValues under the label key rather than read
            // with GetValue as a single value.
            reader.OutputValues("label", entryPath + "/category[@scheme='http://schemas.google.com/g/2005/labels']", "@label");
            context.SetOutput("kind", reader.GetValue(entryPath + "/category[@scheme='http://schemas.google.com/g/2005#kind']", "label"));
            context.SetOutput("acllink", reader.GetValue(entryPath + "/gd:feedLink[@rel='http://schemas.google.com/acl/2007#accessControlList']", "href"));
            context.SetOutput("weblink", reader.GetValue(entryPath + "/link[@rel='alternate']", "href"));
            context.SetOutput("rss:link", reader.GetValue(entryPath + "/link[@rel='alternate']", "href"));
            // When a tables feed link is present, spreadsheetid gets the link text before /tables,
            // e.g. .../feeds/abc/tables gives .../feeds/abc.
            string tablesLink = reader.GetValue(entryPath + "/link[@rel='http://schemas.google.com/spreadsheets/2006#tablesfeed']", "href");
            if (!StringUtil.IsNullOrEmpty(tablesLink)) {
                tablesLink = StringUtil2.Slice(tablesLink, 0, tablesLink.IndexOf("/tables"));
                context.SetOutput("spreadsheetid", tablesLink);
            }
            context.SetOutput("success", "true");
            context.AddResult("Document uploaded", null);
        }
        /// <summary>
        /// Accepts an empty type or any of the seventeen listed names, matched by
        /// ContainsIgnoreCase; anything else throws TimeParseException listing the allowed values.
        /// The list matches the names handled by Execute's type mapping.
        /// </summary>
        private void ValidateType(string type) {
            string[] allowedTypes;
            string[] values = new string[17];
            values[0] = "CSV";
            values[1] = "DOC";
            values[2] = "DOCX";
            values[3] = "HTM";
            values[4] = "HTML";
            values[5] = "ODS";
            values[6] = "ODT";
            values[7] = "PDF";
            values[8] = "PPS";
            values[9] = "PPT";
            values[10] = "RTF";
            values[11] = "SXW";
            values[12] = "TAB";
            values[13] = "TSV";
            values[14] = "TXT";
            values[15] = "XLS";
            values[16] = "XLSX";
            allowedTypes = values;
            bool valid = StringUtil.IsNullOrEmpty(type) || StringUtil.ContainsIgnoreCase(allowedTypes, type);
            if (!valid) {
                throw new TimeParseException("Type parameter should be set to one of these values: CSV,DOC,DOCX,HTM,HTML,ODS,ODT,PDF,PPS,PPT,RTF,SXW,TAB,TSV,TXT,XLS,XLSX");
            }
        }
        public string GetDescription() {
            string description = "";
            return description;
        }
    }
}
