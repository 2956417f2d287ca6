/*
 * Downloads a document into a local file. It resolves an id through o and splits it at ':' into a
 * kind and a key, then builds an export URL for that kind and format and fetches it with version
 * "3.0". The response text is turned into bytes and handed to StringUtil.B together with the
 * localfile path. Spreadsheets switch the token service to "wise"; every other kind keeps
 * DocsCommandBase.Q. The command throws at the start when StringUtil.B() holds, and later when the
 * format, name/id or id-shape checks fail, when no bytes come back or when no localfile is given.
 */
namespace App.Records {
    using System;

    internal class ExportDocument : DocsCommandBase, ICommandHandler {
        public void Execute(ICommandContext context) {
            #region structure
            // Here the true branch of StringUtil.B() throws, while the other commands call
            // StringUtil.EQ instead.
            if (StringUtil.B ())
            {
                throw DocsErrorFactory.l ("DocsExportException", "This operation is not supported in the GAE platform.");
            }

            // Url to download spreadsheet
            string SHEET_URL = "https://spreadsheets.google.com/feeds/download/spreadsheets/Export?key=";

            // Download presentations
            string PPT_URL = "https://docs.google.com/feeds/download/presentations/Export?id=";

            // Export documents
            string DOC_URL = "https://docs.google.com/feeds/download/documents/export/Export?id=";

            // Export drawings
            string DRAWING_URL = "https://docs.google.com/feeds/download/drawings/Export?id=";

            this.f = context;

            // Service of the authorization token
            string tokenService = DocsCommandBase.Q;

            string downloadUrl = null;

            // DocId
            string Id = context.mg("id");
            
            // Title
            string Name = context.mg("name");

            // Export format
            string format = context.mg("format");
            
            if(StringUtil.SM  (format)) {
                throw new DocsCommandException ("Format parameter must be specified");
            }

            // format is lowered once here, so the comparisons below match "XLS" and "xls" alike.
            format = format.ToLower();
            
            // Output file character set
            string charset = context.mg("charset");
            
            if (StringUtil.SM(Name) && StringUtil.SM(Id))
            {
                throw DocsErrorFactory.l ("DocsExportException", "You must specify either name or Id.");
            }

            // Id is replaced by the value o computes from Name with false. The check for a missing
            // name or id therefore runs before this call.
            Id = o (context, Name, false);
            
            // For "spreadsheet:abc" the split gives ["spreadsheet", "abc"]. An id with no ':' or
            // with two or more yields a length other than 2 and is rejected.
            string[] IdParts = Id.Split(':');
            
            // Id should be in the format "spreadsheet:1..8"
            if (IdParts.Length != 2)
            {
                throw DocsErrorFactory.l ("DocsExportException", "The Id specified is invalid.");
            }
            
            if (IdParts[0].ToLower().Equals("spreadsheet"))
            {
                // Spreadsheet downloads use a separate token service, so GetAuthToken below
                // receives "wise" instead of Q.
                tokenService = "wise"; // spreadsheet service
                downloadUrl = SHEET_URL + IdParts[1];
                // Only xls, csv, pdf, ods, tsv and html add an exportFormat; any other format
                // leaves the bare key URL. csv, pdf, tsv and html also pass the sheet input as
                // gid, and xls and ods do not.
                if(format.Equals("xls")) {
                    downloadUrl += "&exportFormat=xls";
                }
                else if(format.Equals("csv")) {
                    downloadUrl += "&exportFormat=csv&gid=" + StringUtil.SX(context.mg("sheet"));
                }
                else if(format.Equals("pdf")) {
                    downloadUrl += "&exportFormat=pdf&gid=" + StringUtil.SX(context.mg("sheet")); 
                }
                else if(format.Equals("ods")) {
                    downloadUrl += "&exportFormat=ods";
                }
                else if(format.Equals("tsv")) {
                    downloadUrl += "&exportFormat=tsv&gid=" + StringUtil.SX(context.mg("sheet"));
                }
                else if(format.Equals("html")) {
                    downloadUrl += "&exportFormat=html&gid=" + StringUtil.SX(context.mg("sheet"));
                }
            }
            else if (IdParts[0].ToLower().Equals("document"))
            {
                downloadUrl = DOC_URL + StringUtil.SX(IdParts[1]);
                // The document URL carries the format twice, once as exportFormat and once as
                // format.
                downloadUrl += "&exportFormat=" + StringUtil.SX(format) + "&format=" + StringUtil.SX(format); 
            }
            else if (IdParts[0].ToLower().Equals("presentation"))
            {
                downloadUrl = PPT_URL + StringUtil.SX(IdParts[1]);
                downloadUrl += "&exportFormat=" + StringUtil.SX(format);
            }
            else if (IdParts[0].ToLower().Equals("drawing"))
            {
                downloadUrl = DRAWING_URL + StringUtil.SX(IdParts[1]);
                downloadUrl += "&exportFormat=" + StringUtil.SX(format);
            }
            else if (IdParts[0].ToLower().Equals("pdf") || IdParts[0].ToLower().Equals("file")) 
            {
                // PDF files may not be available for export.
                string pdfLink = context.mg("pdflink");
                // For the pdf and file kinds the key after ':' is not used; the download URL is
                // exactly the pdflink input.
                if(!StringUtil.SM (pdfLink)) {
                   downloadUrl = pdfLink;
                }
                else {
                    throw DocsErrorFactory.l("DocsExportException", "The PDF link must be specified for downloading a file.");
                }
            }

            #endregion

            #region update module specific code

            // The authorization token
            string authToken = GetAuthToken(context, tokenService);

            // Store file response in a string
            string exportResult = "";

            
            // No try/catch surrounds this call, so a CommandException from the download propagates
            // as is rather than being wrapped in DocsCommandException.
            exportResult = SendWithVersion (GoogleServiceBase.GetMethod, "", authToken, downloadUrl, "3.0");

            byte[] dataResult;

            // Without a charset return the data as is, else encode it with the charset
            if (StringUtil.SM(charset))
            {
                dataResult = StringUtil.LU(exportResult);
            }
            else
            {
                dataResult = StringUtil.Fr(exportResult, charset);
            }
            
            // Data was returned or not
            if (dataResult.Length == 0)
            {
                throw DocsErrorFactory.l ("DocsExportException", "No data was returned from the export.");
            }

            if (!StringUtil.SM(context.mg("localfile")))
            {
                // The file is written before any output column, so a failure while writing leaves
                // no success column behind.
                StringUtil.B(context, dataResult, context.mg("localfile"));
            }
            else
            {
                throw DocsErrorFactory.l ("DocsExportException", "Either LocalFile or FileData must be specified.");
            }

            // size reports exportResult.Length, the character count of the response string, rather
            // than dataResult.Length.
            context.SS("size", exportResult.Length + "");
            // format echoes the raw input, not the lower-cased value used to build the URL.
            context.SS("format", context.mg("format"));
            context.SS("localfile", context.mg("localfile"));
            context.SS("success", "true");
            context.Su ("Document exported", null);
            #endregion
        }
        
        public string Description () {
            string description = "";
            return description;
        }
        
    }
}
