/*
 * Uploads a file as an attachment to a Xero document and reports the attachment record from the
 * response. uE takes the content from FilePath, or from base-64 FileData when FilePath meets the
 * WdW.UJ test. It works out a file name and content type when these are not given, then sends a
 * signed POST to the document's Attachments path. The response body is then parsed with
 * /Response/Attachments/Attachment as the repeated element on the same item. GetFileName,
 * GetFileExtension and GetContentType serve the name and type fallbacks.
 */
using System;
using System.IO;

namespace dxo150r
{
	/// <summary>
	/// This operation uploads an attachment to a Xero object. This object must support attachments for this operation to work.
	/// </summary>
	internal class XeroPostAttachmentOperation : XeroOperationBase, jG
	{

		public string rw()
		{
			WvZ info = new WvZ();
			info.nV("<rsb:info                        desc='Obtains an attachment from a specified item in Xero.'>");
			info.nV(XeroOperationBase.OAuthInputs);
			info.nV("<input name='Table'              desc='The table containing the document with the attachment.'     required='true'        values='Invoices,Receipts,CreditNotes,BankTransactions,BankTransfers,Contacts,Accounts,ManualJournals'/>");
			info.nV("<input name='ObjectId'           desc='The unique ID of the item to obtain an attachment from.'    required='true'/>");
			info.nV("<input name='FilePath'           desc='The location of the file to attach.'/>");
			info.nV("<input name='FileData'           desc='Base-64 encoded data for the file. Required if FilePath is not defined.'/>");
			info.nV("<input name='Filename'           desc='The name of the file to attach. Required if FilePath is not defined'/>");
			info.nV("<input name='ContentType'        desc='The type of file to attach.'/>");
			info.nV("<input name='IncludeOnline'      desc='Sets an attachment to be included with the invoice when viewed online. Set false by default.'  values='true, false'/>");
			info.nV(XeroOperationBase.ConnectionInputs);
			info.nV("<output name='Success'           desc='A boolean indicating if the operation was successful.'/>");
			info.nV("<output name='AttachmentId'      desc='The ID of the attachment.'/>");
			info.nV("<output name='FileName'          desc='The file name of the attachment.'/>");
			info.nV("<output name='URL'               desc='The URL of the attachment.'/>");
			info.nV("<output name='MimeType'          desc='The Internet media type of the attachment.'/>");
			info.nV("<output name='ContentLength'     desc='The size of the attachment in bytes.'/>");
			info.nV("<output name='IncludeOnline'     desc='A boolean indicating if IncludeOnline was set to true.'/>");
			info.nV("</rsb:info>");
			String result = info.ToString();
			return result;
		}
		#region Methods

		/// <summary>
		/// This method executes the stored procedure.
		/// </summary>
		public void uE(WmT item)
		{
			this.currentItem = item;
			String table = "";
			String objectId = "";
			String fileName = "";
			String file = "";
			String contentType = "";
			bool useFileData = false;
			// IncludeOnline is read as a boolean with false as the default.
			bool includeOnline = WdW.H(item.ig("IncludeOnline"), false);
			//input
			table = WdW.cc(item.ig("Table"), "");
			objectId = WdW.cc(item.ig("ObjectId"), "");
			fileName = WdW.cc(item.ig("Filename"), "");
			contentType = WdW.cc(item.ig("ContentType"), "application/octet-stream");
			file = WdW.cc(item.ig("FilePath"), "");
			// Without FilePath, file holds the FileData text instead, and Filename becomes
			// required because there is no path to take a name from.
			if (WdW.UJ(file)) {
				useFileData = true;
				file = WdW.cc(item.ig("FileData"), "");
				if (WdW.UJ(fileName)) {
					throw new WEW("XeroOpsPostAttachment", "File must be set with either a FilePath or (FileData & ContentType & Filename).");
				}
			}
			if (WdW.UJ(table)) {
				throw new WEW("XeroOpsPostAttachment", "Table must be set.");
			}
			if (WdW.UJ(objectId)) {
				throw new WEW("XeroOpsPostAttachment", "ObjectId must be set.");
			}
			// This check catches the case where neither FilePath nor FileData was given.
			if (WdW.UJ(file)) {
				throw new WEW("XeroOpsPostAttachment", "File must be set with either a FilePath or (FileData & ContentType & Filename).");
			}
			// This branch only runs for a FilePath, since the FileData branch above already
			// required Filename.
			if (WdW.UJ(fileName)) {
				fileName = this.GetFileName(file);
			}
			// The type is then looked up from the lower-cased extension; an extension not in the
			// list gives null and stops the upload with Unsupported filetype.
			if (WdW.UJ(contentType)) {
				contentType = this.GetContentType(this.GetFileExtension(file).ToLower());
				if (WdW.UJ(contentType)) {
					throw new WEW("XeroOpsPostAttachment", "Unsupported filetype.");
				}
			}
			// IncludeOnline=true is added before signing, so the signature covers the full URL.
			String url = XeroOperationBase.BaseUrl + table + "/" + objectId + "/Attachments/" + WAO.s(fileName);
			if (includeOnline) {
				url += "?IncludeOnline=true";
			}
			WAK request = new WAK(item.iq());
			request.b(url);
			request.W(this.GetOAuthAuthorization(url, "POST"));
			try {
				// FileData text passes through WdW.Vt and is wrapped in a WyW cast to Stream,
				// while a path goes to request.o as given.
				if (useFileData) {
					request.T((Stream)new WyW(WdW.Vt(file)));
				} else {
					request.o(file);
				}
				// The content type is set after the body source and before request.v().
				request.R(contentType);
				request.v();
			}
			catch (WEW error) {
				this.ThrowResponseError(item, error.R(), request.m());
			}
			finally {
				if (!request.T()) {
					request.d();
				}
			}
			// ThrowResponseError always throws, so Success is set only when the upload raised no
			// WEW.
			item.qn("Success", "true");
			//this is setting columns returned via the API for all of the Insert operations; 
			//those columns are common for all of these operations.
			WAZ parser = new WAZ(item);
			// The response text from request.m() is parsed with the attachment repeat path, and
			// then nn is called with the same three names as in the list operation.
			parser.c(this);
			parser.m(request.m(), (WvB)null, "/Response/Attachments/Attachment", true);
			WBW row = item.ir();
			row.nn("");
			row.nn("_*");
			row.nn("operation");
			item.@in();
		}

		/// <summary>
		/// This method gets the file name from a file path
		/// </summary>
		public String GetFileName(String filePath) {
			// The larger of the two indexes covers both / and \ separators, and with neither the
			// start is 0. For example, in C:\docs\a.pdf the last backslash is at index 7, so WvA.I
			// gets start 8.
			int separatorIndex = Math.Max(filePath.LastIndexOf('/'), filePath.LastIndexOf('\\'));
			return WvA.I(filePath, separatorIndex + 1);
		}


		/// <summary>
		/// This method gets the file's extension
		/// </summary>
		public String GetFileExtension(String filePath) {
			// The start is one past the last dot, or 0 if there is no dot. For example, report.PDF
			// gives start 7, and the caller lower-cases the result before the lookup.
			int dotIndex = filePath.LastIndexOf('.');
			return WvA.I(filePath, dotIndex + 1);
		}

		/// <summary>
		/// This method checks for supported FileTypes, and makes a callout to get the
		/// Content-Type for that filetype. Returns null if an unsupported filetype is specified.
		/// </summary>
		public String GetContentType(String extension) {
			// String.Equals is case-sensitive here, so callers must pass lower-case text; any
			// extension that is not listed returns null.
			String contentType = null;
			if (extension.Equals("bmp")) {
				contentType = "image/bmp";
			} else if (extension.Equals("csv")) {
				contentType = "text/csv";
			} else if (extension.Equals("doc")) {
				contentType = "application/msword";
			} else if (extension.Equals("docx")) {
				contentType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
			} else if (extension.Equals("eml")) {
				contentType = "message/rfc822";
			} else if (extension.Equals("gif")) {
				contentType = "image/gif";
			} else if (extension.Equals("jpeg") || extension.Equals("jpg")) {
				contentType = "image/jpeg";
			} else if (extension.Equals("keynote")) {
				contentType = "application/x-iwork-keynote-sffkey";
			} else if (extension.Equals("msg")) {
				contentType = "application/vnd.ms-outlook";
			} else if (extension.Equals("numbers")) {
				contentType = "application/x-iwork-numbers-sffnumbers";
			} else if (extension.Equals("odf")) {
				contentType = "application/vnd.oasis.opendocument.formula";
			} else if (extension.Equals("ods")) {
				contentType = "application/vnd.oasis.opendocument.spreadsheet";
			} else if (extension.Equals("odt")) {
				contentType = "application/vnd.oasis.opendocument.text";
			} else if (extension.Equals("pages")) {
				contentType = "application/x-iwork-pages-sffpages";
			} else if (extension.Equals("pdf")) {
				contentType = "application/pdf";
			} else if (extension.Equals("png")) {
				contentType = "image/png";
			} else if (extension.Equals("ppt")) {
				contentType = "application/vnd.ms-powerpoint";
			} else if (extension.Equals("pptx")) {
				contentType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
			} else if (extension.Equals("rar")) {
				contentType = "application/x-rar-compressed";
			} else if (extension.Equals("rtf") || extension.Equals("rtf/text")) {
				contentType = "application/rtf";
			} else if (extension.Equals("tif") || extension.Equals("tiff")) {
				contentType = "image/tiff";
			} else if (extension.Equals("txt")) {
				contentType = "text/plain";
			} else if (extension.Equals("xls")) {
				contentType = "application/vnd.ms-excel";
			} else if (extension.Equals("xlsx")) {
				contentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
			} else if (extension.Equals("zip")) {
				contentType = "application/zip";
			}
			return contentType;
		}
		#endregion
	}
}
