/*
 * Uploads one file to the NetSuite file cabinet through the SOAP add operation and streams the
 * writeResponse back. The content comes either from a local file, read and Base64-encoded, or from
 * a Base64 FileData input with a FileName. A FolderId is always required. The body builds a File
 * record with name, type, content, optional text encoding, and folder reference.
 */
using System;
using System.Text;

namespace ODBCm.Sample
{
    internal class UploadFileUtility : ODBCmUtilities, IRequestHandler
    {
        public string GetSampleBody()
        {
            string body = "";
			return body;
        }

        public void BuildRequest(Request request)
        {
            this.CurrentRequest = request;
            this.UseUrlInput("webservicesurl");

						String fileName = request.GetInput("FileName");
						String localPath = request.GetInput("LocalFile");
						String folderId = request.GetInput("FolderId");
						String mediaType = request.GetInput("MediaType");
						String encoding = request.GetInput("TextFileEncoding");

						// FolderId is checked first, so a missing folder fails before any file is
						// read.
						if (Utils.IsNullOrEmpty(folderId)) {
							throw Errors.Create("UploadFile", "Input {0} is required.", "FolderId");
						}

						String fileBase64Data;
						// A local path wins over FileData. FileData is used only when there is no
						// local path.
						if (!Utils.IsNullOrEmpty(localPath)) {
							LocalFile file = new LocalFile(localPath);
							if (!file.Exists()) {
								throw new RecordNotFoundException("Could not locate the file specified in the FullPath.");
							}
							
							if (Utils.IsNullOrEmpty(fileName)) {
								// Takes the part after the last backslash. For example,
								// "C:\docs\a.txt" gives "a.txt". With no backslash, LastIndexOf
								// returns -1, so the start is 0 and the whole path is used.
								fileName = localPath.Substring(localPath.LastIndexOf('\\') + 1, localPath.Length-(localPath.LastIndexOf('\\') + 1));
							}

							fileBase64Data = Utils.ToBase64(FileHelper.Read(request, localPath, 2));
						} else if (!Utils.IsNullOrEmpty(request.GetInput("FileData")) && !Utils.IsNullOrEmpty(fileName)) {
							fileBase64Data = request.GetInput("FileData");
						} else {
							// Reached when there is no local path and either FileData or FileName
							// is empty.
							throw new RecordNotFoundException("You must specify either the Base64Data and the FileName or the FullPath to the file.");
						}

            // Build URL
            InitSoapEnvelope();

            soap.SetUrl(this.GenerateRequestURL());
            soap.SetMethod("add");

            soap.SetMethodNamespace(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", request.GetInput("nsversion")));
            string envelope = soap.GetHeader();

						envelope += AddSOAPSearchPreferences(request);
						soap.SetHeader(envelope);
						// The account check comes after the header is built but before the body,
						// so a missing accountid stops the upload before the request is sent.
						if (Utils.IsNullOrEmpty(request.GetInput("accountid"))) {
							throw Errors.Create("UploadFile", "An account must be specified in order to login to NetSuite.");
						}

						if (!Utils.IsNullOrEmpty(encoding)) {
							// A given encoding is wrapped in its element here. When the input is
							// null or empty, the Append below adds nothing.
							encoding = String.Format("      <q1:textFileEncoding>{0}</q1:textFileEncoding>\r\n", encoding);
						}

						StringBuilder sb = new StringBuilder();
            sb.Append("    <add xmlns=\"urn:messages_" + request.GetInput("nsversion") + ".platform.webservices.netsuite.com\">\r\n");
            sb.Append("    <record xmlns:q1=\"urn:filecabinet_" + request.GetInput("nsversion") + ".documents.webservices.netsuite.com\"  xsi:type=\"q1:File\">\r\n");
            		// The file name and media type are XML-encoded before insertion. The media
            		// type gets a leading underscore.
            		sb.Append(string.Format("      <q1:name>{0}</q1:name>\r\n", Utils.XmlEncode(fileName)));
            		sb.Append(string.Format("      <q1:attachFrom>{0}</q1:attachFrom>\r\n", "_computer"));
            		sb.Append(string.Format("      <q1:fileType>{0}</q1:fileType>\r\n", "_" + Utils.XmlEncode(mediaType)));
            		sb.Append(string.Format("      <q1:content>{0}</q1:content>\r\n", fileBase64Data));
            		sb.Append(encoding);
            		// The '"' characters concatenated with the string give a quoted attribute, for
            		// example internalId="12".
            		sb.Append(string.Format("      <q1:folder internalId={0}/>\r\n", '"' + folderId + '"'));
            sb.Append("    </record>\r\n");
            sb.Append("    </add>\r\n");

            soap.SetBody(sb.ToString());
            // The URL is set again here. GetServiceURL's value is the one GetRequest uses.
            soap.SetUrl(this.GetServiceURL());
            string soapReq = soap.GetRequest();

			StreamParser parser = new StreamParser(request);
			bool pushErrors = false;
			// The parser's push-errors setting is changed only when the input is present.
			if (!Utils.IsNullOrEmpty(request.GetInput("pusherrors"))) {
				pushErrors = Utils.ToBoolean(request.GetInput("pusherrors"), false);
				parser.SetPushErrors(pushErrors);
			}

            TypedList<string> dataPathDefs = new TypedList<string>();
			// The rows and the columns both come from the writeResponse element. Error text comes
			// from its status detail.
			dataPathDefs.Add("/envelope/body/addresponse/writeresponse");

            TypedList<string> errorMessagePathDefs = new TypedList<string>();
            errorMessagePathDefs.Add("/envelope/body/addresponse/writeresponse/status/statusdetail");

            TypedList<string> dataColumnDefs = new TypedList<string>();
			dataColumnDefs.Add("/envelope/body/addresponse/writeresponse");

			parser.AddColumnPathDefs(dataColumnDefs);
			parser.AddErrorMessagePathDefs(errorMessagePathDefs);

			parser.AddResponseData(soapReq, dataPathDefs);
        }
    }
}
