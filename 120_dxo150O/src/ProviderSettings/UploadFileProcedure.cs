/*
 * Uploads a file to the Files API as a multipart form and maps fields of the response into output
 * columns. Execute takes the content from one of three sources in order: a local Filename, a
 * caller FileStream, or FileData. It then settles the name and content type, adds a boundary and
 * sends the body. The response goes to ResultMapper with a path-to-column map, and this instance
 * is passed to it through I. LoadResponse appends a success value of true to the result set.
 */
using System;
using System.IO;

namespace ProviderSettings
{
	/// <summary>
	/// Underlying functionality for uploading a file.
	/// </summary>
	internal class UploadFileProcedure : XeroOperationBase, IErrorHandler, IOperation
	{
		public string GetRequestSuffix()
		{
			string rv = "";

			return rv;
		}

		public void Execute(OperationContext data)
		{
			LoadContext(data);
			if (schema != SchemaKind.AccountsDotCom_FilesAPI)
				throw new XeroException("Xero", "File uploading is only supported in the Files API.");
			string fileName = NameEncoder.cQ(data.Na("Name"), "");
			string fileContentType = NameEncoder.cQ(data.Na("ContentType"), "");


			MultipartContent mcdElem = new MultipartContent();

			MultipartContent.MultipartPart elemDef = null;

			string pathValue = NameEncoder.cQ(data.Na("Filename"), "");
			// A local Filename takes priority over FileStream, which takes priority over FileData.
			if (!NameEncoder.br(pathValue))
			{
				QueryContext conn = (QueryContext)data.Nl("connection");
				conn.d(ConnectionAction.S, "UploadFile");
				FileContent fileInputStream = (FileContent)FileContentFactory.H(data, pathValue, 2);
				// Without an explicit Name, the name comes from the path through NameEncoder.Oy; a
				// failure there is rethrown with the cause attached.
				if (NameEncoder.br(fileName))
				{
					try
					{
						fileName = NameEncoder.Oy(pathValue);
					}
					catch (System.Exception exception)
					{
						throw new XeroException("Xero", "Could not get value for Name parameter: " + NameEncoder.xe(exception), exception);
					}
				}

				elemDef = mcdElem.X(fileInputStream);

			}
			else if (data.Nl("stream:FileStream") != null)
			{
				FileContent fileInputStream = (FileContent)data.Nl("stream:FileStream");
				// A caller stream carries no name of its own, so Name is required here.
				if (NameEncoder.br(fileName))
				{
					throw new XeroException("Xero", "Name must be set when using FileStream to provide data.");
				}

				elemDef = mcdElem.X(fileInputStream);

			}
			else
			{
				string mimeType = NameEncoder.cQ(data.Na("FileData"), "");
				if (NameEncoder.br(mimeType))
				{
					throw new XeroException("Xero", "One of the following parameters must be set to execute UploadFile procedure: FileData, FileName, or FileStream");
				}
				// FileData is converted through NameEncoder.Fr; the variable named mimeType holds
				// that input, not a content type.
				byte[] content = NameEncoder.br(mimeType) ? new byte[0] : NameEncoder.Fr(mimeType);
				if (NameEncoder.br(fileName))
				{
					throw new XeroException("Xero", "Name must be set when using FileStream to provide data.");
				}

				elemDef = mcdElem.W(content);

			}
			// Without ContentType, the lower-cased result of NameEncoder.OG on the name is looked
			// up in GetMimeType, so .PDF and .pdf map alike.
			if (NameEncoder.br(fileContentType))
			{
				fileContentType = GetMimeType(NameEncoder.OG(fileName).ToLower());
			}
			if (elemDef != null) {
				elemDef.L("Content-Disposition: form-data; name=Xero filename=" + fileName).L("Content-Type: " + fileContentType);
			}

			string postPath = "https://api.xero.com/files.xro/1.0/Files";

			QueryParameters outputProps = data.lF();
			outputProps.Ub(data.lc());
			SetUserAgentHeader(outputProps);

			XeroRequest webrequest = new XeroRequest(outputProps, XeroMetadata.hK(data));
			webrequest.rl(postPath);
			webrequest.cc(BuildAuthorizationHeader());
			ApplyTenantHeader(webrequest, "UploadFile", true);
			// A fixed boundary can be supplied through FixedMimeDelimiter; otherwise one is built
			// from the current tick count between two fixed markers, so it varies per call.
			string fixedMimeDelimiter = data.Na("FixedMimeDelimiter");
			if (NameEncoder.br(fixedMimeDelimiter))
			{
				fixedMimeDelimiter = "EvdeFen.Xero" + System.Convert.ToString(DateTime.Now.Ticks) + ".EvdeFen.Xero";
			}
			webrequest.cJ("multipart/form-data;boundary=" + fixedMimeDelimiter);

			// mcdElem.u runs after the boundary is set on the request's content type.
			mcdElem.u(webrequest);

			XeroHttpClient webresponse = new XeroHttpClient(webrequest);

			ResponseCollector memoryStream = new ResponseCollector();
			webresponse.K(memoryStream);

			try
			{
				webresponse.w();
			} catch (XeroException ex)
			{
				hasRetried = true;
				HandleErrorResponse(data, ex, memoryStream, webresponse.TO());
			}
			finally
			{
				RateLimitTracker.RecordRateLimits(data, webresponse.TO());
				webresponse.Tc();
			}
			// After the send, response fields are mapped by path to output columns, e.g. /User/Id
			// to User_Id and /CreatedDateUtc to Created.
			ResultMapper helper = new ResultMapper(data);
			HeaderCollection jDefin = new HeaderCollection();
			jDefin.g("/Id", "FileId");
			jDefin.g("/Name", "Name");
			jDefin.g("/FolderId", "FolderId");
			jDefin.g("/MimeType", "MimeType");
			jDefin.g("/Size", "Size");
			jDefin.g("/User/Id", "User_Id");
			jDefin.g("/User/Name", "User_Name");
			jDefin.g("/User/FirstName", "User_FirstName");
			jDefin.g("/User/LastName", "User_LastName");
			jDefin.g("/User/FullName", "User_FullName");
			jDefin.g("/UpdatedDateUtc", "Updated");
			jDefin.g("/CreatedDateUtc", "Created");
			helper.Tw(jDefin);
			helper.I(this);
			helper.o(memoryStream.v());
		}

		/// <summary>
		/// Adds success to la, keyed to la's current Count so that it lands at the next index, adds
		/// true to lp, then calls lx.
		/// </summary>
		public void LoadResponse(OperationContext data)
		{
			QueryParameters resultSet = data.lO();
			resultSet.la().Add("success", resultSet.la().Count);
			resultSet.lp().Add("true");
			data.lx();
		}

		/// <summary>
		/// Maps an extension, with its leading dot, to a content type. Blank or unknown extensions
		/// fall back to application/octet-stream. Matching is exact and case-sensitive, which is
		/// why the caller lower-cases first.
		/// </summary>
		private string GetMimeType(string extension)
		{
			string mimeType;
			if (NameEncoder.br(extension))
			{
				mimeType = "application/octet-stream";
			}
			else if (extension.Equals(".bmp"))
			{
				mimeType = "image/bmp";
			}
			else if (extension.Equals(".csv"))
			{
				mimeType = "text/csv";
			}
			else if (extension.Equals(".doc"))
			{
				mimeType = "application/msword";
			}
			else if (extension.Equals(".docx"))
			{
				mimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
			}
			else if (extension.Equals(".eml"))
			{
				mimeType = "message/rfc822";
			}
			else if (extension.Equals(".gif"))
			{
				mimeType = "image/gif";
			}
			else if ((extension.Equals(".jpeg")) || (extension.Equals(".jpg")))
			{
				mimeType = "image/jpeg";
			}
			else if (extension.Equals(".keynote"))
			{
				mimeType = "application/x-iwork-keynote-sffkey";
			}
			else if (extension.Equals(".msg"))
			{
				mimeType = "application/vnd.ms-outlook";
			}
			else if (extension.Equals(".numbers"))
			{
				mimeType = "application/x-iwork-numbers-sffnumbers";
			}
			else if (extension.Equals(".odf"))
			{
				mimeType = "application/vnd.oasis.opendocument.formula";
			}
			else if (extension.Equals(".ods"))
			{
				mimeType = "application/vnd.oasis.opendocument.spreadsheet";
			}
			else if (extension.Equals(".odt"))
			{
				mimeType = "application/vnd.oasis.opendocument.text";
			}
			else if (extension.Equals(".pages"))
			{
				mimeType = "application/x-iwork-pages-sffpages";
			}
			else if (extension.Equals(".pdf"))
			{
				mimeType = "application/pdf";
			}
			else if (extension.Equals(".png"))
			{
				mimeType = "image/png";
			}
			else if (extension.Equals(".ppt"))
			{
				mimeType = "application/vnd.ms-powerpoint";
			}
			else if (extension.Equals(".pptx"))
			{
				mimeType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
			}
			else if (extension.Equals(".rar"))
			{
				mimeType = "application/x-rar-compressed";
			}
			else if (extension.Equals(".rtf"))
			{
				mimeType = "application/rtf";
			}
			else if ((extension.Equals(".tif")) || (extension.Equals(".tiff")))
			{
				mimeType = "image/tiff";
			}
			else if (extension.Equals(".txt"))
			{
				mimeType = "text/plain";
			}
			else if (extension.Equals(".xls"))
			{
				mimeType = "application/vnd.ms-excel";
			}
			else if (extension.Equals(".xlsx"))
			{
				mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
			}
			else if (extension.Equals(".zip"))
			{
				mimeType = "application/zip";
			}
			else
			{
				mimeType = "application/octet-stream";
			}

			return mimeType;
		}
	}
}
