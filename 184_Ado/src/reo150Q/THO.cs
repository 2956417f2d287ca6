/*
 * Publishes the column schema of a mail message table. eV keeps the connection in Y, copies the
 * connection's input into a new item, passes it through THU.m and reads TableName from the result.
 * It then writes an Id key row followed by twenty message columns, each described by a series of
 * Bq attribute calls that dx closes. WB separately returns the rsb:info markup that documents this
 * operation's inputs and outputs.
 */
using System;

namespace reo150Q {
    class THO : xO {
        /// <summary>
        /// Assigned at the start of eV and read by AddColumn, so AddColumn can only run once eV has
        /// set it.
        /// </summary>
        public TgS Y;

        public string WB() {
            TRj info = new TRj();
            info.Oy("<rsb:info                     desc='Returns table columns and datatypes.' >");
            info.Oy("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.Oy("<output name='id'             desc='Id of the returned entity.' />");
            info.Oy("<output name='*'              desc='Entities may be returned with many values.' />");
            info.Oy("</rsb:info>");
            return info.ToString();
        }

        /// <summary>
        /// The table name comes from the copied input, so the same twenty columns are written under
        /// whatever TableName was passed; the column list does not change with the table.
        /// </summary>
        public void eV(TgS connection) {
            Y = connection;
            Twg input = Y.dO();
            // Working on a copy leaves the item returned by Y.de() untouched while THU.m acts on
            // the input.
            input.CopyFrom(Y.de());
            THU.m(Y, input);
            string tableName = input.GetAttr("TableName");

            // The Id row is the only one that sets IsKey, and it sets no Required attribute,
            // unlike the rows AddColumn writes.
            Y.Bq("ColumnName", "Id");
            Y.Bq("TableName", tableName);
            Y.Bq("SystemDataType", "string");
            Y.Bq("IsReadOnly", "true");
            Y.Bq("IsKey", "true");
            Y.Bq("Description", "The primary key of the table.");
            // dx ends the current column's row; the Bq calls before it fill that one row, so each
            // column needs its own dx.
            Y.dx();

            AddColumn(tableName, "Mailbox", "string", "false", "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.");
            AddColumn(tableName, "Subject", "string", "false", "The subject of the current message.");
            AddColumn(tableName, "From", "string", "true", "The sender name and email address of the current message.");
            AddColumn(tableName, "To", "string", "false", "A semicolon-separated list of the names and email addresses of the recipients.");
            AddColumn(tableName, "CC", "string", "false", "A semicolon-separated list of the names and email addresses of the CCed recipients.");
            AddColumn(tableName, "BCC", "string", "false", "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.");
            // Date is the only column typed datetime; Size stays string even though it holds a
            // byte count.
            AddColumn(tableName, "Date", "datetime", "true", "The date and time the current message was sent.");
            AddColumn(tableName, "MessageBody", "string", "false", "The message body. This field can only be set if you specify a single Id in SELECT.");
            AddColumn(tableName, "Attachments", "string", "false", "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.");
            AddColumn(tableName, "AttachmentData", "string", "false", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.");
            AddColumn(tableName, "Size", "string", "true", "The size in bytes of the current message.");
            AddColumn(tableName, "Flags", "string", "false", "The flags set on the current message.");
            AddColumn(tableName, "Labels", "string", "false", "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.");
            AddColumn(tableName, "ThreadId", "string", "true", "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.");
            AddColumn(tableName, "MsgId", "string", "true", "The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.");
            AddColumn(tableName, "PartIds", "string", "true", "The Id of the message part.");
            AddColumn(tableName, "PartFilenames", "string", "true", "The file name of the message part.");
            AddColumn(tableName, "PartContentTypes", "string", "true", "The content type of the message part.");
            AddColumn(tableName, "PartSizes", "string", "true", "The size of the message part.");
            AddColumn(tableName, "Headers", "string", "true", "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.");
        }

        /// <summary>
        /// Writes one column row with Required fixed to "false"; isReadOnly is passed through as
        /// the text "true" or "false", not as a bool.
        /// </summary>
        private void AddColumn(string tableName, string columnName, string dataType, string isReadOnly, string description) {
            Y.Bq("ColumnName", columnName);
            Y.Bq("TableName", tableName);
            Y.Bq("SystemDataType", dataType);
            Y.Bq("IsReadOnly", isReadOnly);
            Y.Bq("Required", "false");
            Y.Bq("Description", description);
            Y.dx();
        }
    }
}
