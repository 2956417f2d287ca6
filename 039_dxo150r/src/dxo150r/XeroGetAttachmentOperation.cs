/*
 * Describes and runs an operation that fetches one named attachment of a Xero document through an
 * OAuth-signed GET. rw returns the operation's input and output description as text. uE reads
 * Table, ObjectId and Filename, and throws a WEW if any of them meets the WdW.UJ test. It then
 * sends the request and either returns the body as the FileData output or hands it to WdW.d with
 * DownloadPath. uE sets currentItem first because GetOAuthAuthorization reads the credentials from
 * that field.
 */
using System;

namespace dxo150r
{
	/// <summary>
	/// This operation retrieves an attachment from a Xero object. This object must support attachments for this operation to work.
	/// </summary>
	internal class XeroGetAttachmentOperation : XeroOperationBase, jG
	{

		public string rw()
		{
			WvZ info = new WvZ();
			info.nV("<rsb:info                     desc='Obtains an attachment from a specified document in Xero.'>");
			info.nV(XeroOperationBase.OAuthInputs);
			info.nV("<input name='Table'           desc='The table containing the document with the attachment.'     required='true'        values='Invoices,Receipts,CreditNotes,BankTransactions,BankTransfers,Contacts,Accounts,ManualJournals'/>");
			info.nV("<input name='ObjectId'        desc='The unique ID of the item to obtain an attachment from.'    required='true'/>");
			info.nV("<input name='Filename'        desc='The name of the attachment to retrieve.'                    required='true'/>");
			info.nV("<input name='DownloadPath'    desc='The location to save the attachment.'/>");
			info.nV(XeroOperationBase.ConnectionInputs);
			info.nV("<output name='Success'        desc='A boolean indicating if the operation was successful.'/>");
			info.nV("<output name='FileData'       desc='Base 64 encoded file data for the attachment received.'/>");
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
			String downloadPath = "";
			bool returnFileData = false;
			//input
			table = WdW.cc(item.ig("Table"), "");
			objectId = WdW.cc(item.ig("ObjectId"), "");
			fileName = WdW.cc(item.ig("Filename"), "");
			downloadPath = WdW.cc(item.ig("DownloadPath"), "");
			if (WdW.UJ(table)) {
				throw new WEW("XeroOpsGetAttachment", "Table must be set.");
			}
			if (WdW.UJ(objectId)) {
				throw new WEW("XeroOpsGetAttachment", "ObjectId must be set.");
			}
			if (WdW.UJ(fileName)) {
				throw new WEW("XeroOpsGetAttachment", "FileName must be specified.");
			}
			// When DownloadPath meets the WdW.UJ test, the body is returned on the item as
			// FileData instead of going to a path.
			if (WdW.UJ(downloadPath)) {
				returnFileData = true;
			}
			// Only the file name passes through WAO.s; Table and ObjectId go into the URL as
			// given, and this exact string is then signed.
			String url = XeroOperationBase.BaseUrl + table + "/" + objectId + "/Attachments/" + WAO.s(fileName);
			WAK request = new WAK(item.iq());
			request.b(url);
			request.W(this.GetOAuthAuthorization(url, "GET"));
			try {
				request.G();
				if (returnFileData) {
					item.qn("FileData", WdW.VF(request.W()));
				}
				else {
					WdW.d(item, request.W(), downloadPath);
				}
			}
			catch (WEW error) {
				// The response text from request.m() goes to ThrowResponseError, and every branch
				// there throws, so Success below is never written after a failed request.
				this.ThrowResponseError(item, error.R(), request.m());
			}
			finally {
				// request.d() runs in finally unless request.T() is true, so it runs on both the
				// success and the error path.
				if (!request.T()) {
					request.d();
				}
			}
			// This line is reached only when no exception left the try block.
			item.qn("Success", "true");
			item.@in();
		}
		#endregion
	}
}
