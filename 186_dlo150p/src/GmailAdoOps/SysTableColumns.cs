/*
 * Describes the columns of a mail table to schema queries. Execute copies the input, initialises
 * global settings, then emits 21 rows, one per column. Each row is built from Put calls, ended by
 * Push, and carries the table name taken from input. The columns match those MailMessages reads
 * and fills: Id is the only key, Date the only datetime, and the part columns mirror the part:
 * attributes it joins into lists.
 */
using System;
using System.Xml;
using System.Text;
using System.Net.Security;
using System.Security;
using System.Xml.XPath;

using EvdeFen.Java;
using EvdeFen.XmlEngine;
using MelmeTro;
using Core;

namespace GmailAdoOps
{
	class SysTableColumns : BusObject
	{
		/// <summary>
		/// Request object from Execute, used to read input and emit the column rows.
		/// </summary>
		public StoredProcs P;

		/// <summary>
		/// Returns fixed rsb:info markup with wildcard inputs and outputs.
		/// </summary>
		public string GetDescription()
		{
			StringBuilder rsbDescription = new StringBuilder();

			rsbDescription.Append("<rsb:info                     desc='Gets table names by listing sheets available for each spreadsheet, after first setting up the connection.'>");

			rsbDescription.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			rsbDescription.Append("<output name='id'             desc='Id of the returned entity.' />");
			rsbDescription.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			rsbDescription.Append("</rsb:info>");

			string description = rsbDescription.ToString();
			return (description);
		}

		public void Execute(StoredProcs sp)
		{
			P = sp;
			Xml input = P.NewXml();
			input.CopyFrom(P.GetInput());

			Global.Init(P, input);

			// Id is the key and is read-only; unlike the other rows, it gets IsKey instead of
			// Required.
			P.Put("ColumnName", "Id");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("IsKey", "true");
			P.Put("Description", "The primary key of the table.");
			P.Push();

			// Mailbox is writable because updating it moves the message to the given mailbox.
			P.Put("ColumnName", "Mailbox");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.");
			P.Push();

			P.Put("ColumnName", "Subject");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "The subject of the current message.");
			P.Push();

			// From is read-only, while the subject and recipient rows around it are writable.
			P.Put("ColumnName", "From");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The sender name and email address of the current message.");
			P.Push();

			// Recipients are listed with semicolons; MailMessages turns the semicolons into commas
			// before sending.
			P.Put("ColumnName", "To");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "A semicolon-separated list of the names and email addresses of the recipients.");
			P.Push();

			P.Put("ColumnName", "CC");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "A semicolon-separated list of the names and email addresses of the CCed recipients.");
			P.Push();

			P.Put("ColumnName", "BCC");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
            P.Put("Required", "false");
			P.Put("Description", "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.");
			P.Push();

			// Date is the only column typed datetime; every other column is string.
			P.Put("ColumnName", "Date");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "datetime");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The date and time the current message was sent.");
			P.Push();

			// MessageBody carries the body for inserts and holds a placeholder in results covering
			// more than one message.
			P.Put("ColumnName", "MessageBody");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "The message body. This field can only be set if you specify a single Id in SELECT.");
			P.Push();

			// Attachments and AttachmentData are paired semicolon lists. MailMessages splits both
			// and requires matching counts when data is given.
			P.Put("ColumnName", "Attachments");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.");
			P.Push();

			P.Put("ColumnName", "AttachmentData");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.");
			P.Push();

			// Size is reported as a string even though it holds a byte count.
			P.Put("ColumnName", "Size");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The size in bytes of the current message.");
			P.Push();

			// Setting Flags or Labels in an update selects the flag or label operation. Only one
			// of Flags, Labels or Mailbox may change per update.
			P.Put("ColumnName", "Flags");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "The flags set on the current message.");
			P.Push();

			P.Put("ColumnName", "Labels");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "false");
			P.Put("Required", "false");
			P.Put("Description", "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.");
			P.Push();

			// ThreadId and MsgId are read-only identifiers from Gmail.
			P.Put("ColumnName", "ThreadId");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.");
			P.Push();

			P.Put("ColumnName", "MsgId");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.");
			P.Push();

			// The four part columns are read-only. MailMessages fills them by joining the part:id,
			// part:filename, part:contenttype and part:size values with semicolons.
			P.Put("ColumnName", "PartIds");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The Id of the message part.");
			P.Push();

			P.Put("ColumnName", "PartFilenames");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The file name of the message part.");
			P.Push();

			P.Put("ColumnName", "PartContentTypes");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The content type of the message part.");
			P.Push();

			P.Put("ColumnName", "PartSizes");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The size of the message part.");
			P.Push();

			// Headers gets a placeholder in MailMessages results unless a single message was
			// requested.
			P.Put("ColumnName", "Headers");
			P.Put("TableName", input.GetAttr("TableName"));
			P.Put("SystemDataType", "string");
			P.Put("IsReadOnly", "true");
			P.Put("Required", "false");
			P.Put("Description", "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.");
			P.Push();
		}
	}
}
