/*
 * Lists the attachments of one Xero document. uE checks Table and ObjectId and sends a signed GET
 * to that document's Attachments path. It gives the XML response to a WAZ parser with
 * /Response/Attachments/Attachment as the repeated element and this object set through parser.c.
 * ua takes the row from item.ir(), calls nn on it with an empty name, _* and operation, then calls
 * @in. currentItem is set first because the base class reads the credentials from it when signing.
 */
using System;

namespace dxo150r
{
	/// <summary>
	/// This operation retrieves a list of attachments on a specific Xero object. This object must support attachments to return the attachment information.
	/// </summary>
	internal class XeroListAttachmentsOperation : XeroOperationBase, jG, Sd
	{
		public string rw()
		{
			WvZ info = new WvZ();
			info.nV("<rsb:info                        desc='Retrieves a list of attachments that have been uploaded against a document.'>");
			info.nV(XeroOperationBase.OAuthInputs);
			info.nV("<input name='Table'              desc='The table containing the document to retrieve a list of attachments from.'        required='true'        values='Invoices,Receipts,CreditNotes,BankTransactions,BankTransfers,Contacts,Accounts,ManualJournals'/>");
			info.nV("<input name='ObjectId'           desc='The unique ID of the document to retrieve a list of attachments from.'/>");
			info.nV(XeroOperationBase.ConnectionInputs);
			info.nV("<output name='AttachmentId'      desc='The ID of the attachment.'/>");
			info.nV("<output name='FileName'          desc='The file name of the attachment.'/>");
			info.nV("<output name='URL'               desc='The URL of the attachment.'/>");
			info.nV("<output name='MimeType'          desc='The Internet media type of the attachment.'/>");
			info.nV("<output name='ContentLength'     desc='The size of the attachment in bytes.'/>");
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
			string table, objectId;
			String response = "";
			//input
			table = WdW.cc(item.ig("Table"), "");
			objectId = WdW.cc(item.ig("ObjectId"), "");
			if (WdW.UJ(table)) {
				throw new WEW("XeroOpsListAttachments", "Table must be set.");
			}
			if (WdW.UJ(objectId)) {
				throw new WEW("XeroOpsListAttachments", "ObjectId must be set.");
			}
			// The URL ends with a slash after Attachments, whereas the single-attachment
			// operations put the encoded file name there.
			String url = XeroOperationBase.BaseUrl + table + "/" + objectId + "/Attachments/";
			WAK request = new WAK(item.iq());
			request.b(url);
			request.W(this.GetOAuthAuthorization(url, "GET"));
			try {
				response = request.G();
			}
			catch (WEW error) {
				// ThrowResponseError always throws, so the parsing below only runs on a response
				// from a request that did not fail.
				this.ThrowResponseError(item, error.R(), request.m());
			}
			finally {
				if (!request.T()) {
					request.d();
				}
			}
			WAZ parser = new WAZ(item);
			parser.c(this);
			// No path map is given (null), so only the repeated element path guides the parsing.
			parser.m(response, (WvB)null, "/Response/Attachments/Attachment", true);
		}

		/// <summary>
		/// This method sets the response columns.
		/// </summary>
		public void ua(WmT item)
		{
			// The same three nn calls follow the upload in XeroPostAttachmentOperation.
			WBW row = item.ir();
			row.nn("");
			row.nn("_*");
			row.nn("operation");
			item.@in();
		}
		#endregion
	}
}
