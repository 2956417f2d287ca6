/*
 * Describes the columns of a mail-message table. pt writes one block of name/value pairs through
 * W.ed for each column, each block followed by W.sI(). A block gives the column name, the
 * requested table, a data type, whether the column is read-only and a description. ve returns the
 * matching info block. The column list is fixed in code, so a new column needs another such block.
 */
using System;
namespace reo150d
{
	internal class JBx : Tx
	{
		public JIP W;

		/// <summary>
		/// Builds the info text line by line through JML.bh and returns its string form; it
		/// declares a wildcard input, an id output and a wildcard output.
		/// </summary>
		public string ve()
		{
			JML info = new JML();
			info.bh("<rsb:info                     desc='Returns table columns and datatypes.' >");
			info.bh("<input name='*'               desc='Inputs may vary for various operations.' />");
			info.bh("<output name='id'             desc='Id of the returned entity.' />");
			info.bh("<output name='*'              desc='Entities may be returned with many values.' />");
			info.bh("</rsb:info>");
			return info.ToString();
		}

		/// <summary>
		/// W must be set first because every later step goes through it. The request copy comes
		/// from W.sp() and goes through JBG.y before any column is written, and its TableName is
		/// repeated in every block.
		/// </summary>
		public void pt(JIP context)
		{
			this.W = context;
			JyC request = this.W.sb();
			request.CopyFrom(this.W.sp());
			JBG.y(this.W, request);
			// Id is the only block that sets IsKey, and the only one that gives no Required value.
			this.W.ed("ColumnName", "Id");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("IsKey", "true");
			this.W.ed("Description", "The primary key of the table.");
			this.W.sI();
			// Mailbox is writable because PrepareImap handles a changed Mailbox in an update as an
			// imapMove to that mailbox.
			this.W.ed("ColumnName", "Mailbox");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.");
			this.W.sI();
			this.W.ed("ColumnName", "Subject");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The subject of the current message.");
			this.W.sI();
			this.W.ed("ColumnName", "From");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The sender name and email address of the current message.");
			this.W.sI();
			// To is required for a send in both PrepareImap and PreparePop, and its value passes
			// through JCC.B with a semicolon and a comma.
			this.W.ed("ColumnName", "To");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "A semicolon-separated list of the names and email addresses of the recipients.");
			this.W.sI();
			this.W.ed("ColumnName", "CC");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "A semicolon-separated list of the names and email addresses of the CCed recipients.");
			this.W.sI();
			this.W.ed("ColumnName", "BCC");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.");
			this.W.sI();
			// Date is the only column typed datetime; every other column, Size included, is
			// declared string.
			this.W.ed("ColumnName", "Date");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "datetime");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The date and time the current message was sent.");
			this.W.sI();
			// On insert, MessageBody goes into html or text depending on IsHTML. On select, bI
			// replaces an empty body with a notice unless includeMessage is set.
			this.W.ed("ColumnName", "MessageBody");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The message body. This field can only be set if you specify a single Id in SELECT.");
			this.W.sI();
			this.W.ed("ColumnName", "Attachments");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.");
			this.W.sI();
			// AttachmentData is split on semicolons like Attachments, and an insert is rejected
			// when the counts of the two columns differ.
			this.W.ed("ColumnName", "AttachmentData");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.");
			this.W.sI();
			this.W.ed("ColumnName", "Size");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The size in bytes of the current message.");
			this.W.sI();
			// Flags and Labels change through updates that PrepareImap routes to imapSetFlags or
			// imapSetLabels, only one kind at a time; labels also need isgmailspecial.
			this.W.ed("ColumnName", "Flags");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The flags set on the current message.");
			this.W.sI();
			this.W.ed("ColumnName", "Labels");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "false");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.");
			this.W.sI();
			// For any EmailService other than gmail, bU turns off ShowThreadId and ShowMsgID.
			this.W.ed("ColumnName", "ThreadId");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.");
			this.W.sI();
			this.W.ed("ColumnName", "MsgId");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.");
			this.W.sI();
			// The Part columns and Attachments come back from bI joined with "; " from indexed
			// part attributes, with PartFilenames items in double quotes.
			this.W.ed("ColumnName", "PartIds");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The Id of the message part.");
			this.W.sI();
			this.W.ed("ColumnName", "PartFilenames");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The file name of the message part.");
			this.W.sI();
			this.W.ed("ColumnName", "PartContentTypes");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The content type of the message part.");
			this.W.sI();
			this.W.ed("ColumnName", "PartSizes");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The size of the message part.");
			this.W.sI();
			// bI replaces Headers with a notice when it is empty and includeMessage is false.
			this.W.ed("ColumnName", "Headers");
			this.W.ed("TableName", request.GetAttr("TableName"));
			this.W.ed("SystemDataType", "string");
			this.W.ed("IsReadOnly", "true");
			this.W.ed("Required", "false");
			this.W.ed("Description", "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.");
			this.W.sI();
		}
	}
}
