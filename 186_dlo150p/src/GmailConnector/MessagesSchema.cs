/*
 * Describes the column layout of a Gmail message table, one block per column. FillSchema stores
 * the request context in the public Context field, builds an attribute row from the context's
 * attributes and runs ConnectionSetup.m on it. Then, for each of 21 columns, it passes ColumnName,
 * TableName, SystemDataType, IsReadOnly, a Required or IsKey flag and a Description to Context.ps,
 * followed by one Context.tf call. Every table receives the same columns; only the TableName value
 * taken from the request differs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Net.Mail;

namespace GmailConnector {
	class MessagesSchema : IOperation {
		public string GetDescription() {
			DescriptionBuilder sb = new DescriptionBuilder();
			sb.Dt("<rsb:info                     desc='Gets table names by listing sheets available for each spreadsheet, after first setting up the connection.'>");
			sb.Dt("<input name='*'               desc='Inputs may vary for various operations.' />");
			sb.Dt("<output name='id'             desc='Id of the returned entity.' />");
			sb.Dt("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.Dt("</rsb:info>");
			return sb.ToString();
		}
		
		public void FillSchema(IRequestContext c) {
			Context = c;
	
			// The row is built and ConnectionSetup.m runs before any column is sent, in the same
			// order as in MailboxesSchema.
			AttributeRow i = Context.tR();
			i.CopyFrom(Context.lA());
			ConnectionSetup.m(Context, i);
			
			// begin DataTable schema with columns
			Context.ps("ColumnName", "Id");
			// TableName is read again from the request row for every column, so each block names
			// the table the caller asked about rather than a fixed name.
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			// Id is the only column that sets IsKey and does not set Required; the other 20
			// columns set Required to false.
			Context.ps("IsKey", "true");
			Context.ps("Description", "The primary key of the table.");
			// Context.tf is called once per block, after all six Context.ps calls for that column,
			// and the blocks run in a fixed order from Id to Headers.
			Context.tf();
			// Mailbox is declared writable; by its description, a new value moves the message to
			// another mailbox.
			Context.ps("ColumnName", "Mailbox");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.");
			Context.tf();
			Context.ps("ColumnName", "Subject");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "The subject of the current message.");
			Context.tf();
			// From is read-only while To, CC and BCC are writable, so recipients can be set
			// through this schema but the sender cannot.
			Context.ps("ColumnName", "From");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The sender name and email address of the current message.");
			Context.tf();
			Context.ps("ColumnName", "To");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "A semicolon-separated list of the names and email addresses of the recipients.");
			Context.tf();
			Context.ps("ColumnName", "CC");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "A semicolon-separated list of the names and email addresses of the CCed recipients.");
			Context.tf();
			Context.ps("ColumnName", "BCC");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.");
			Context.tf();
			// Date is the only column typed datetime; every other column, including Size and
			// PartSizes, is declared as string.
			Context.ps("ColumnName", "Date");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "datetime");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The date and time the current message was sent.");
			Context.tf();
			// MessageBody is writable, but its description limits setting it to queries that name
			// a single Id.
			Context.ps("ColumnName", "MessageBody");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "The message body. This field can only be set if you specify a single Id in SELECT.");
			Context.tf();
			Context.ps("ColumnName", "Attachments");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.");
			Context.tf();
			// AttachmentData goes with Attachments: both are semicolon-separated lists, and the
			// description requires the file names in Attachments for this data to be used.
			Context.ps("ColumnName", "AttachmentData");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.");
			Context.tf();
			// Size holds a byte count but is typed string, so callers get text and must convert it
			// themselves to compare numerically.
			Context.ps("ColumnName", "Size");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The size in bytes of the current message.");
			Context.tf();
			Context.ps("ColumnName", "Flags");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "The flags set on the current message.");
			Context.tf();
			// Flags and Labels are both writable; Labels are space-separated rather than
			// semicolon-separated like the address and attachment lists.
			Context.ps("ColumnName", "Labels");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "false");
			Context.ps("Required", "false");
			Context.ps("Description", "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.");
			Context.tf();
			// ThreadId and MsgId are read-only Gmail identifiers; several rows may share a
			// ThreadId, so only Id is marked as the key.
			Context.ps("ColumnName", "ThreadId");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.");
			Context.tf();
			Context.ps("ColumnName", "MsgId");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.");
			Context.tf();
			// PartIds, PartFilenames, PartContentTypes and PartSizes are four read-only columns
			// describing message parts, declared one after another.
			Context.ps("ColumnName", "PartIds");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The Id of the message part.");
			Context.tf();
			Context.ps("ColumnName", "PartFilenames");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The file name of the message part.");
			Context.tf();
			Context.ps("ColumnName", "PartContentTypes");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The content type of the message part.");
			Context.tf();
			Context.ps("ColumnName", "PartSizes");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The size of the message part.");
			Context.tf();
			// Headers is the last column and, like MessageBody, is only available when a single Id
			// is given in SELECT; unlike MessageBody it is read-only.
			Context.ps("ColumnName", "Headers");
			Context.ps("TableName", i.GetAttr("TableName"));
			Context.ps("SystemDataType", "string");
			Context.ps("IsReadOnly", "true");
			Context.ps("Required", "false");
			Context.ps("Description", "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.");
			Context.tf();
		}
		/// <summary>
		/// Set on each FillSchema call, so it holds the context of the most recent call.
		/// </summary>
		public IRequestContext Context;
	}
}
