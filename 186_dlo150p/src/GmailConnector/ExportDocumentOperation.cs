/*
 * Downloads a Docs item in a requested format and optionally writes it to a local file. Execute
 * resolves the item's resource id, splits it into a kind prefix and a key, and builds an export
 * URL from the kind. Spreadsheets use a separate host and the "wise" service; documents,
 * presentations and drawings use docs.google.com download feeds; pdf and file items use the
 * pdflink input as given. Auth is obtained from c only after that choice, because the service name
 * can change. The reply from W is then turned into bytes, checked for being empty, saved when
 * localfile is set, and summarized in the outputs.
 */
using System;

namespace GmailConnector
{
    class ExportDocumentOperation : DocsOperationBase, IOperation
    {
        public void Execute(IRequestContext context)
        {
            string service, exportUrl, auth, format, charset, sResourceId, response;
            byte[] data;
            if (OperationHelper.S())
            {
                // When OperationHelper.S() is true, this operation throws at once, where the other
                // operations call KT and continue.
                throw ErrorFactory.r("DocsExportException", "This operation is not supported in the GAE platform.", new object[0]);
            }
            string spreadsheetUrl = "https://spreadsheets.google.com/feeds/download/spreadsheets/Export?key=";
            string presentationUrl = "https://docs.google.com/feeds/download/presentations/Export?id=";
            string documentUrl = "https://docs.google.com/feeds/download/documents/export/Export?id=";
            string drawingUrl = "https://docs.google.com/feeds/download/drawings/Export?id=";
            w = context;
            service = DocsOperationBase.DocsServiceName;
            exportUrl = null;
            sResourceId = context.tE("id");
            string name = context.tE("name");
            // format is lowercased once here, so "XLS" and "xls" select the same branch below. The
            // format output later echoes the input in its original case.
            format = context.tE("format").ToLower();
            charset = context.tE("charset");
            if (OperationHelper.Bh(name) && OperationHelper.Bh(sResourceId))
            {
                throw ErrorFactory.r("DocsExportException", "You must specify either name or Id.", new object[0]);
            }
            // The name-or-id check above ensures ResolveDocumentId has something to use: an id
            // input is taken directly, otherwise name is searched among non-folder items.
            sResourceId = ResolveDocumentId(context, name, false);
            // Example: "spreadsheet:abc" splits into "spreadsheet" and "abc". A value that does
            // not yield exactly two parts, such as "abc" or "a:b:c", is rejected.
            string[] parts = sResourceId.Split(':');
            if (parts.Length != 2)
            {
                throw ErrorFactory.r("DocsExportException", "The Id specified is invalid.", new object[0]);
            }
            if (parts[0].ToLower().Equals("spreadsheet"))
            {
                // Spreadsheets are fetched under the "wise" service, which is why c is called only
                // after this whole branch.
                service = "wise";
                exportUrl = spreadsheetUrl + parts[1];
                // xls and ods export the whole workbook. csv, pdf, tsv and html also send gid from
                // the sheet input, passed through BX, so only that sheet is exported. Key abc with
                // csv and sheet 2 gives spreadsheetUrl + "abc&exportFormat=csv&gid=" followed by
                // BX of "2".
                if (format.Equals("xls"))
                {
                    exportUrl += "&exportFormat=xls";
                }
                else
                {
                    if (format.Equals("csv"))
                    {
                        exportUrl = exportUrl + "&exportFormat=csv&gid=" + OperationHelper.BX(context.tE("sheet"));
                    }
                    else
                    {
                        if (format.Equals("pdf"))
                        {
                            exportUrl = exportUrl + "&exportFormat=pdf&gid=" + OperationHelper.BX(context.tE("sheet"));
                        }
                        else
                        {
                            if (format.Equals("ods"))
                            {
                                exportUrl += "&exportFormat=ods";
                            }
                            else
                            {
                                if (format.Equals("tsv"))
                                {
                                    exportUrl = exportUrl + "&exportFormat=tsv&gid=" + OperationHelper.BX(context.tE("sheet"));
                                }
                                else
                                {
                                    if (format.Equals("html"))
                                    {
                                        exportUrl = exportUrl + "&exportFormat=html&gid=" + OperationHelper.BX(context.tE("sheet"));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (parts[0].ToLower().Equals("document"))
                {
                    exportUrl = documentUrl + OperationHelper.BX(parts[1]);
                    // Documents send the format twice, as exportFormat and as format.
                    exportUrl = exportUrl + "&exportFormat=" + OperationHelper.BX(format) + "&format=" + OperationHelper.BX(format);
                }
                else
                {
                    if (parts[0].ToLower().Equals("presentation"))
                    {
                        exportUrl = presentationUrl + OperationHelper.BX(parts[1]);
                        exportUrl = exportUrl + "&exportFormat=" + OperationHelper.BX(format);
                    }
                    else
                    {
                        if (parts[0].ToLower().Equals("drawing"))
                        {
                            exportUrl = drawingUrl + OperationHelper.BX(parts[1]);
                            exportUrl = exportUrl + "&exportFormat=" + OperationHelper.BX(format);
                        }
                        else
                        {
                            // pdf and file items have no export endpoint here. The pdflink input,
                            // such as the pdflink output of CreateDocumentOperation, becomes the
                            // URL and is required.
                            if (parts[0].ToLower().Equals("pdf") || parts[0].ToLower().Equals("file"))
                            {
                                string pdfLink = context.tE("pdflink");
                                if (!OperationHelper.Bh(pdfLink))
                                {
                                    exportUrl = pdfLink;
                                }
                                else
                                {
                                    throw ErrorFactory.r("DocsExportException", "The PDF link must be specified for downloading a file.", new object[0]);
                                }
                            }
                        }
                    }
                }
            }
            // The token is requested for whichever service the branches above selected.
            auth = c(context, service);
            response = "";
            response = W(DocsConstants.P, "", auth, exportUrl, "3.0");
            // Without a charset the response goes through Kg, and with one through Kv with that
            // charset; in both cases an empty byte array ends the call with an error.
            if (OperationHelper.Bh(charset))
            {
                data = OperationHelper.Kg(response);
            }
            else
            {
                data = OperationHelper.Kv(response, charset);
            }
            if (data.Length == 0)
            {
                throw ErrorFactory.r("DocsExportException", "No data was returned from the export.", new object[0]);
            }
            // The bytes are handed to m only when localfile is set. Otherwise the export is still
            // checked and reported, but not stored.
            if (!OperationHelper.Bh(context.tE("localfile")))
            {
                OperationHelper.m(context, data, context.tE("localfile"));
            }
            // size is the character count of the response string, which can differ from
            // data.Length once a charset is applied.
            context.ps("size", response.Length + "");
            context.ps("format", context.tE("format"));
            context.ps("localfile", context.tE("localfile"));
            context.ps("success", "true");
            context.pv("Document exported", null);
        }



        /// <summary>
        /// sheet is documented as a 0-based index with default 0. Execute passes it through BX as
        /// given and does not supply that default itself.
        /// </summary>
        public string GetDescriptor()
        {
            DescriptionBuilder builder = new DescriptionBuilder();
            builder.Dt("<rsb:info desc='Export a document in a specific format.'>");
            builder.Dt(DocsConstants.g);
            builder.Dt(DocsConstants.J);
            builder.Dt(DocsConstants.F);
            builder.Dt(DocsConstants.l);
            builder.Dt(DocsConstants.y);
            builder.Dt("<input name='name'          desc='The name of the document. Required if &apos;id&apos; is not specified.' />");
            builder.Dt("<input name='id'            desc='The ID of the document to be exported. This value is returned from call to &apos;googleDocsListDocs&apos; and &apos;googleDocsUpload&apos;. Providing this instead of &apos;name&apos; saves on traffic to the Google server.' />");
            builder.Dt("<input name='localfile'     desc='The path where the downloaded file will be stored.' required='true' />");
            builder.Dt("<input name='format'        desc='The export format of the downloaded file.' required='true' />");
            builder.Dt("<input name='sheet'         desc='The # of the sheet to be exported. This is required when exporting a spreadsheet in &apos;HTML&apos;, &apos;PDF&apos;, &apos;CSV&apos; or &apos;TSV&apos; format. This is a 0-based index.' default='0' />");
            builder.Dt("<input name='pdflink'       desc='Link to download a PDF version of the document.' />");
            builder.Dt(DocsConstants.csz);
            builder.Dt("<output name='format'       desc='The format of the downloaded file.' />");
            builder.Dt("<output name='localfile'    desc='The path where the downloaded file is stored.' />");
            builder.Dt("<output name='size'         desc='The size of the downloaded document.' />");
            builder.Dt("<output name='success'      desc='Indication that the operation was successfully completed.'  />");
            builder.Dt("</rsb:info>");
            return builder.ToString();
        }
    }
}
