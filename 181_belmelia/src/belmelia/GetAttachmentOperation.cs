/*
 * Downloads one or more mail attachments through an EWS GetAttachment SOAP call. The content goes
 * to a folder on disk, to a catalog file stream, or only to the result table. Execute reads its
 * settings from the catalog and rejects multiple attachment IDs unless a folder is given and no
 * stream is used. It then builds the SOAP envelope and sends it with SoapClient. The reply must
 * have an XML content type and contain NoError, or its code and text become a ServiceException;
 * every failure, SOAP faults included, leaves Execute as a ProviderException, and the request is
 * closed in all cases.
 */
using System;
using System.IO;

namespace belmelia
{
	internal class GetAttachmentOperation : SOAPBase, Exchange
	{
		public void Execute(Catalog catalog)
		{
			// Stored first because every later catalog read in Execute goes through this.catalog.
			this.catalog = catalog;

			Result result = new Result(catalog);
			// The ews prefix set here is why attachment rows are later read under ews-prefixed
			// column names; the error paths reset the prefix to empty before reading ResponseCode
			// and MessageText.
			result.SetPrefix("ews");
			result.SetParseMode(true);
			DataSchema dataSchema = new DataSchema();
			InitDate();
			if (Util.IsPlatformClientAvailable())
			{
				Util.InitHttpSettings(catalog, null);
				this.m_http.SetProperty("UsePlatformHTTPClient=true");
			}
			FileStreamObject fileStream = (FileStreamObject) catalog.GetNamedObject("stream:FileStream");
			// A stream is present only when stream:FileStream is registered in the catalog; a null
			// lookup means the content is not streamed.
			Boolean isFileStreamed = !(Object.ReferenceEquals(fileStream, null));
			string schemaVersion = this.getSchemaVersion();
			String impersonationHeader = this.BuildImpersonationHeader(this.catalog.ValueOf("ImpersonationUser"), this.catalog.ValueOf("ImpersonationType"));
			String attachmentIdsString = this.catalog.ValueOf("AttachmentIDs");
			// The delimiter is a comma whenever one appears, otherwise a semicolon: "a;b" gives
			// "a" and "b", while "a,b;c" splits only on the comma into "a" and "b;c".
			String delimiter = attachmentIdsString.Contains(",") ? "," : ";";
			String[] attachmentIdList = Util.Tokenize(attachmentIdsString, false, delimiter);
			String attachmentFolder = this.catalog.ValueOf("AttachmentFolder");
			// Several IDs cannot share one stream and need a folder to land in, so both cases fail
			// with a 400 before any request is sent.
			if (attachmentIdList.Length > 1)
			{
				if (isFileStreamed)
				{
					throw new ServiceException("400", "Stream is not supported for multiple attachments download");
				}
				else if (Util.IsNullOrEmpty(attachmentFolder))
				{
					throw new ServiceException("400", "AttachmentFolder is required when downloading multiple attachments.");
				}
			}
			String attachmentIdListStr = "";

			foreach (String attachmentId in attachmentIdList)
			{
				attachmentIdListStr += "<t:AttachmentId Id=\"" + attachmentId + "\"/>\r\n";
			}
			String attachmentIdsContainer = "<AttachmentIds>\r\n" + attachmentIdListStr + "</AttachmentIds>\r\n";

			//AttachmentShape
			Boolean isIncludeMimeContent = Util.ParseBool(this.catalog.ValueOf("IncludeMimeContent"), false);
			String bodyType = this.catalog.ValueOf("BodyType");
			String attachmentShape = "";
			// Overwrite defaults to true, so an existing file is replaced unless the caller turns
			// it off.
			Boolean overwrite = Util.ParseBool(this.catalog.ValueOf("Overwrite"), true);

			// AttachmentShape is sent only when there is something to shape; IncludeMimeContent
			// true with no BodyType yields IncludeMimeContent true and BodyType Best, since Format
			// maps an empty type to Best.
			if (isIncludeMimeContent || !Util.IsNullOrEmpty(bodyType))
			{
				String attachmentShapeContainer = "<AttachmentShape>\r\n  <IncludeMimeContent>{0}</IncludeMimeContent>\r\n  <BodyType>{1}</BodyType>\r\n</AttachmentShape>\r\n";
				attachmentShape = Util.Format(attachmentShapeContainer, new String[]{ isIncludeMimeContent.ToString().ToLower(), Format(bodyType) });
			}

			SoapRequest qi = new SoapRequest(this.m_http);
			// Placeholders: {0} is the schema version, {1} the AttachmentIds block, {2} the
			// optional AttachmentShape and {3} the impersonation header inside soap:Header.
			String req = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"\r\nxmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"\r\nxmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"\r\nxmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n  <soap:Header>\r\n    <t:RequestServerVersion Version=\"{0}\" />\r\n{3}  </soap:Header>\r\n  <soap:Body>\r\n    <GetAttachment xmlns=\"http://schemas.microsoft.com/exchange/services/2006/messages\"\r\n    xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">\r\n      {1}      {2}    </GetAttachment>\r\n  </soap:Body>\r\n</soap:Envelope>";
			qi.SetPostBody(Util.Format(req, new String[]{ schemaVersion, attachmentIdsContainer, attachmentShape, impersonationHeader }));
			String response = "";

			try
			{
				response = new SoapClient().GetResponse(qi);

				String contentType = qi.GetContentType();

				// The test is case-insensitive on the whole header, so "text/xml; charset=utf-8"
				// passes and "text/html" raises a 500.
				if (contentType.ToLower().Contains("xml"))
				{
					result.SetContentType(contentType);
				}
				else
				{
					throw Errors.MakeBaseException("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new Object[]{ contentType });
				}

				// Any reply lacking the text NoError is an error; the first response message row
				// supplies code and text for the ServiceException, which the catch below then
				// wraps.
				if (response.IndexOf("NoError") < 0)
				{
					dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/ResponseCode", "ResponseCode");
					dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/MessageText", "MessageText");

					result.SetPrefix("");
					result.Conform(dataSchema, "/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage", false);
					result.SetString(response);
					DataList<Row> dt = result.AsTable();
					throw new ServiceException("ExchangeError [" + dt.GetRow(0).ValueOf("ResponseCode") + "]", dt.GetRow(0).ValueOf("MessageText"));
				}

				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage@ResponseClass", "ResponseClass");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/ResponseCode", "ResponseCode");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/AttachmentId@Id", "AttachmentId");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/Name", "Name");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/ContentType", "ContentType");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/ContentId", "ContentId");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/ContentLocation", "ContentLocation");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/Size", "Size");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/LastModifiedTime", "LastModifiedTime");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/IsInline", "IsInline");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/IsContactPhoto", "IsContactPhoto");
				dataSchema.Define("/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment/Content", "Content");
				// Each FileAttachment element becomes one row with the columns defined above.
				result.Conform(dataSchema, "/Envelope/Body/GetAttachmentResponse/ResponseMessages/GetAttachmentResponseMessage/Attachments/FileAttachment", false);

				result.SetString(response);
				result.Execute();

				// With a folder, every row is written to disk; without one, content is used only
				// when a stream was registered, and otherwise the parsed rows are the only output.
				if (!Util.IsNullOrEmpty(attachmentFolder))
				{
					Connection connection = (Connection) catalog.GetNamedObject("connection");
					connection.SetProperty(ConnectionProperty.InvokedBy, "GetAttachment");
					String path = attachmentFolder;
					// A backslash is appended when missing, so C:\out and C:\out\ both lead to
					// paths like C:\out\a.pdf.
					if (!path.EndsWith("\\"))
					{
						path = path + "\\";
					}
					for (int i = 0; i < result.AsTable().GetRowCount(); i++)
					{
						String name = GetAttachmentFileName(result.AsTable().GetRow(i).ValueOf("ews:name"));
						// With overwrite off, a free numbered name is searched for: if report.pdf
						// exists, report(1).pdf is tried, then report(2).pdf and so on; a name
						// without a dot, such as notes, becomes notes(1).
						if (!overwrite && Util.FileExists(path + name))
						{
							int lastIndexOfDot = name.LastIndexOf(".");
							if (lastIndexOfDot < 0)
								lastIndexOfDot = name.Length;
							String file = name.Substring(0, lastIndexOfDot);
							String extension = name.Substring(lastIndexOfDot);
							int count = 1;
							String changedName = file + "(" + count + ")" + extension;
							while (Util.FileExists(path + changedName))
							{
								changedName = file + "(" + ++count + ")" + extension;
							}
							name = changedName;
						}
						// The ews:content column holds base64 text, decoded to bytes before being
						// written under the chosen name.
						FileUtil.WriteFile(catalog, Util.DecodeBase64(result.AsTable().GetRow(i).ValueOf("ews:content")), path + name, 2);
					}
				}
				else
				{
					if (isFileStreamed)
					{
						// Only the first row is streamed; the guard above allows a stream only
						// when a single ID was requested.
						fileStream.SetData(Util.DecodeBase64(result.AsTable().GetRow(0).ValueOf("ews:content")));
						catalog.Commit();
					}
				}
			}
			catch (System.Exception e)
			{
				// A SOAP fault body replaces the caught exception with one built from faultcode
				// and faultstring; otherwise the original exception, including a ServiceException
				// thrown above, is what gets wrapped.
				if (!Util.IsNullOrEmpty(response) && response.IndexOf("<s:Fault>") > -1)
				{
					dataSchema.Define("/Envelope/Body/Fault/faultcode", "ResponseCode");
					dataSchema.Define("/Envelope/Body/Fault/faultstring", "MessageText");

					result.SetPrefix("");
					result.Conform(dataSchema, "/Envelope/Body/Fault", false);
					result.SetString(response);
					DataList<Row> dt = result.AsTable();
					e = new ServiceException("ExchangeError [" + dt.GetRow(0).ValueOf("ResponseCode") + "]", dt.GetRow(0).ValueOf("MessageText"));
				}
				throw new ProviderException(e);
			}
			finally
			{
				// Runs on success and failure alike, so the request is closed even when parsing or
				// writing throws.
				qi.Close();
			}
		}

		/// <summary>
		/// Reduces the server-supplied name to its last path segment, so "..\docs\a.txt" becomes
		/// "a.txt" and directory parts are dropped; null, empty, "." and ".." are rejected with a
		/// 400.
		/// </summary>
		private static String GetAttachmentFileName(String name)
		{
			String fileName = Path.GetFileName(name ?? "");
			if (Util.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
			{
				throw new ServiceException("400", "Invalid attachment name [" + name + "].");
			}
			return fileName;
		}

		/// <summary>
		/// Maps BodyType to one of three values: empty or best gives Best, html in any case gives
		/// HTML, and anything else, such as xml, gives Text.
		/// </summary>
		String Format(String type)
		{
			String returnType = "";
			if (Util.IsNullOrEmpty(type))
			{
				returnType = "Best";
			}
			else if (JavaString.EqualsIgnoreCase(type, "best"))
			{
				returnType = "Best";
			}
			else if (JavaString.EqualsIgnoreCase(type, "html"))
			{
				returnType = "HTML";
			}
			else
			{
				returnType = "Text";
			}
			return returnType;
		}
		/// <summary>
		/// Always returns an empty key.
		/// </summary>
		public String GetKey()
		{
			String key = "";
			return key;
		}

		public GetAttachmentOperation()
		{
		}
	}
}
