/*
 * Downloads a document in a chosen format and writes the bytes to a local file. Execute resolves
 * the name to a resource id of the form kind:key and builds an export URL from the kind before the
 * colon. It authorizes against the matching service, sends a version 3.0 GET, turns the response
 * text into bytes (raw or in a given charset) and saves them to localfile. For the pdf and file
 * kinds the download link comes from the pdflink input, and IsDocumentContentLink first checks it
 * against the entry's own content link.
 */
using System;

namespace QueryEngine
{
    internal class ExportDocumentCommand : DocsCommandBase, ICommand
    {
        public void Execute(RequestContext2 callbackObject)
        {
            string spreadsheetPrefix;
            string presentationPrefix;
            string documentPrefix;
            string drawingPrefix;
            string accessToken;
            string exporturl;
            string id;
            string name;
            string ext;
            string charset;
            string[] idparts;
            string accessTokenHeader;
            string result;
            byte[] rawbytes;
            // App Engine is rejected with an error here rather than passed through
            // CheckPlatformSupport.
            if (StringUtil.IsAppEngine())
            {
                throw GoogleErrorMessages.CreateError("DocsExportException", "This operation is not supported in the GAE platform.",
                    new object[0]);
            }
            spreadsheetPrefix = "https://spreadsheets.google.com/feeds/download/spreadsheets/Export?key=";
            presentationPrefix = "https://docs.google.com/feeds/download/presentations/Export?id=";
            documentPrefix = "https://docs.google.com/feeds/download/documents/export/Export?id=";
            drawingPrefix = "https://docs.google.com/feeds/download/drawings/Export?id=";
            this.settings = callbackObject;
            // accessToken holds a service name, not a token. The spreadsheet branch swaps it, and
            // it is turned into an authorization header only after the URL is built.
            accessToken = DocsCommandBase.ServiceName;
            exporturl = null;
            id = callbackObject.GetInput("id");
            name = callbackObject.GetInput("name");
            ext = callbackObject.GetInput("format");
            if (StringUtil.IsNullOrEmpty(ext))
            {
                throw new TimeParseException("Format parameter must be specified");
            }
            // The format is lowercased so that the comparisons below ignore case, e.g. "CSV"
            // matches csv.
            ext = ext.ToLower();
            charset = callbackObject.GetInput("charset");
            if (StringUtil.IsNullOrEmpty(name) && StringUtil.IsNullOrEmpty(id))
            {
                throw GoogleErrorMessages.CreateError("DocsExportException", "You must specify either name or Id.", new object[0]);
            }
            // The id comes from FindResourceId on the name and must split on ':' into exactly two
            // parts. "document:abc" gives kind "document" and key "abc", while "abc" or "a:b:c" is
            // rejected.
            id = this.FindResourceId(callbackObject, name, false);
            idparts = id.Split(':');
            if (idparts.Length != 2)
            {
                throw GoogleErrorMessages.CreateError("DocsExportException", "The Id specified is invalid.", new object[0]);
            }
            // Spreadsheets authorize against the service name "wise" and pass the key as the key
            // parameter. csv, pdf, tsv and html add a gid from the sheet input, xls and ods carry
            // no gid, and any other format adds no exportFormat at all.
            if (idparts[0].ToLower().Equals("spreadsheet"))
            {
                accessToken = "wise";
                exporturl = spreadsheetPrefix + idparts[1];
                if (ext.Equals("xls"))
                {
                    exporturl = exporturl + "&exportFormat=xls";
                }
                else if (ext.Equals("csv"))
                {
                    exporturl = exporturl + "&exportFormat=csv&gid=" + StringUtil.UrlEncode(callbackObject.GetInput("sheet"));
                }
                else if (ext.Equals("pdf"))
                {
                    exporturl = exporturl + "&exportFormat=pdf&gid=" + StringUtil.UrlEncode(callbackObject.GetInput("sheet"));
                }
                else if (ext.Equals("ods"))
                {
                    exporturl = exporturl + "&exportFormat=ods";
                }
                else if (ext.Equals("tsv"))
                {
                    exporturl = exporturl + "&exportFormat=tsv&gid=" + StringUtil.UrlEncode(callbackObject.GetInput("sheet"));
                }
                else if (ext.Equals("html"))
                {
                    exporturl = exporturl + "&exportFormat=html&gid=" + StringUtil.UrlEncode(callbackObject.GetInput("sheet"));
                }
            }
            else if (idparts[0].ToLower().Equals("document"))
            {
                // Documents pass the format as both exportFormat and format; presentations and
                // drawings send exportFormat only.
                exporturl = documentPrefix + StringUtil.UrlEncode(idparts[1]);
                exporturl = exporturl + "&" + "exportFormat=" + StringUtil.UrlEncode(ext) + "&format=" + StringUtil.UrlEncode(ext);
            }
            else if (idparts[0].ToLower().Equals("presentation"))
            {
                exporturl = presentationPrefix + StringUtil.UrlEncode(idparts[1]);
                exporturl = exporturl + "&" + "exportFormat=" + StringUtil.UrlEncode(ext);
            }
            else if (idparts[0].ToLower().Equals("drawing"))
            {
                exporturl = drawingPrefix + StringUtil.UrlEncode(idparts[1]);
                exporturl = exporturl + "&" + "exportFormat=" + StringUtil.UrlEncode(ext);
            }
            else if (idparts[0].ToLower().Equals("pdf") || idparts[0].ToLower().Equals("file"))
            {
                // Stored files have no export URL to build, so the caller's pdflink is used, but
                // only after IsDocumentContentLink accepts it for this id.
                string downloadLink;
                downloadLink = callbackObject.GetInput("pdflink");
                if (!StringUtil.IsNullOrEmpty(downloadLink))
                {
                    if (!this.IsDocumentContentLink(callbackObject, id, downloadLink))
                    {
                        throw GoogleErrorMessages.CreateError("DocsExportException",
                            "The PDF link does not belong to the specified document.", new object[0]);
                    }
                    exporturl = downloadLink;
                }
                else
                {
                    throw GoogleErrorMessages.CreateError("DocsExportException", "The PDF link must be specified for downloading a file.",
                        new object[0]);
                }
            }
            // Authorization happens here for whichever service name the kind chose above.
            accessTokenHeader = this.AuthorizeService(callbackObject, accessToken);
            result = "";
            result = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, "", accessTokenHeader, exporturl, "3.0");
            // With no charset, GetRawBytes converts the response string; otherwise it is encoded
            // in the named charset. An empty byte array stops the export before any file is
            // written.
            if (StringUtil.IsNullOrEmpty(charset))
            {
                rawbytes = StringUtil.GetRawBytes(result);
            }
            else
            {
                rawbytes = StringUtil.GetEncodedBytes(result, charset);
            }
            if (rawbytes.Length == 0)
            {
                throw GoogleErrorMessages.CreateError("DocsExportException", "No data was returned from the export.", new object[0]);
            }
            // localfile is the only accepted destination; without it the command fails after the
            // download has already been made.
            if (!StringUtil.IsNullOrEmpty(callbackObject.GetInput("localfile")))
            {
                StringUtil.WriteLocalFile(callbackObject, rawbytes, callbackObject.GetInput("localfile"));
            }
            else
            {
                throw GoogleErrorMessages.CreateError("DocsExportException", "Either LocalFile or FileData must be specified.",
                    new object[0]);
            }
            // size is the character length of the response string, which can differ from the
            // number of bytes written when a charset is used.
            callbackObject.SetOutput("size", result.Length.ToString());
            callbackObject.SetOutput("format", callbackObject.GetInput("format"));
            callbackObject.SetOutput("localfile", callbackObject.GetInput("localfile"));
            callbackObject.SetOutput("success", "true");
            callbackObject.EmitResult("Document exported", null);
        }

        public string Description()
        {
            string description;
            description = "";
            return description;
        }

        private bool IsDocumentContentLink(RequestContext2 callbackObject, string resourceId, string link)
        {
            string entry = this.SendRequestWithVersion(GoogleServiceClient.GetVerb, "",
                this.AuthorizeService(callbackObject, DocsCommandBase.ServiceName),
                DocsCommandBase.DocsFeedUrl + "/" + StringUtil.UrlEncode(resourceId), "3.0");
            string src = new FeedReader(callbackObject, entry).GetValue("/entry/content", "@src");
            Uri expected;
            Uri given;
            if (!Uri.TryCreate(src, UriKind.Absolute, out expected) || !Uri.TryCreate(link, UriKind.Absolute, out given))
            {
                return false;
            }
            return string.Equals(expected.Scheme, given.Scheme, StringComparison.OrdinalIgnoreCase)
                && string.Equals(expected.Host, given.Host, StringComparison.OrdinalIgnoreCase)
                && expected.Port == given.Port;
        }
    }
}
