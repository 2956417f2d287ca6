/*
 * Builds the column list for a mail table. Execute first checks that the requested table exists on
 * the connection. It then emits one fixed set of message columns followed by pseudo-columns, and
 * the set is the same for every table name. Each column is held in a ColumnDefinition. AddColumn
 * passes that column's attributes to dbCommand.Vl under fixed keys and then calls QG, once per
 * column. Catalog and Schema are read from the connection in Execute and stamped onto every
 * column, so they must be set before the first AddColumn call.
 */
using System;
namespace Ado.Email {
	internal class ListColumns :  EmailQueryBase , IMailCommand{

		/// <summary>
		/// Assigned from connection.fZ() in Execute and written as BaseCatalogName on every column;
		/// it stays null until Execute runs.
		/// </summary>
		public string Catalog;
		/// <summary>
		/// Assigned from connection.cY() in Execute and written as BaseSchemaName on every column.
		/// </summary>
		public string Schema;
		public string Describe() {
			string description = "";
			return description;
		}
		/// <summary>
		/// Writes one column by calling dbCommand.Vl once per attribute, then calls QG to finish
		/// that column. Boolean attributes become text through string concatenation, so true is
		/// written as "True" and false as "False". String attributes go in unchanged, including
		/// null for ColumnSize, Values or Protocol when the definition was built with null.
		/// </summary>
		private void AddColumn(ColumnDefinition column) {
			dbCommand.Vl("TableName", column.TableName);
			dbCommand.Vl("ColumnName", column.ColumnName);
			dbCommand.Vl("DataTypeName", column.DataTypeName);
			dbCommand.Vl("IsReadOnly", "" + column.IsReadOnly);
			dbCommand.Vl("IsKey", "" + column.IsKey);
			dbCommand.Vl("ColumnSize", column.ColumnSize);
			dbCommand.Vl("Description", column.Description);
			dbCommand.Vl("Values", column.Values);
			// Protocol and IsAddress go under key names defined on EmailQueryBase rather than
			// literal names; a protocol of "basic", "imap" or null is passed through as given.
			dbCommand.Vl(EmailQueryBase.FilterTypeKey, column.Protocol);
			dbCommand.Vl(EmailQueryBase.SplitFilterKey, "" + column.IsAddress);
			dbCommand.Vl("IsPseudoColumn", "" + column.IsPseudoColumn);
			// Schema and Catalog come from this instance, not from the definition, so every column
			// carries the values Execute read from the connection.
			dbCommand.Vl("BaseSchemaName", Schema);
			dbCommand.Vl("BaseCatalogName", Catalog);
			dbCommand.QG();
		}
		/// <summary>
		/// Resolves and checks the table, then emits the columns in call order. The table name only
		/// fills TableName on each definition and does not change which columns are produced.
		/// </summary>
		public void Execute(ScriptRunner context) {
			// Called before any dbCommand access in this method.
			base.Initialize(context);
			string tableName = dbCommand.aW("tablename");
			// The connection field is assigned from the "connection" entry and cast to
			// ConnectionInfo; an object of another type throws InvalidCastException here.
			connection = (ConnectionInfo)dbCommand.aR("connection");		//our connection
			Catalog =  connection.fZ();
			Schema = connection.cY();
			// The double cast through object compiles for any types and fails at run time if the
			// connection is not a CommandHost. C receives the catalog, the schema, the table name
			// and false.
			TableSchemaResult tableSchema = ((CommandHost)(object)connection).C(Catalog, Schema, tableName, false);
			// An empty array from A() stops Execute before any column is emitted. The table name
			// fills {0}, so a tablename of "Inbx" gives "A table could not be found that matches
			// Inbx.".
			if (tableSchema.A().Length == 0) {
				throw ErrorFactory2.y("ListColumns", "A table could not be found that matches {0}.", new object[] {
					tableName
				});
			}
			// Arguments in order: column name, table, data type, read-only, key, size,
			// description, allowed values, protocol, is-address, is-pseudo-column. Id is the only
			// column passed true for key, and it is also read-only.
			ColumnDefinition dataColSet = new ColumnDefinition("Id", tableName, "string", true, true, null, "The primary key of the table.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Mailbox", tableName, "string", false, false, null, "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.", null, null, false, false);
			this.AddColumn(dataColSet);

			// Subject is the first column tagged with the "basic" protocol; Id, Mailbox and the
			// Full* address columns pass null instead.
			dataColSet = new ColumnDefinition("Subject", tableName, "string", false, false, null, "The subject of the current message.", null, "basic", false, false);
			this.AddColumn(dataColSet);

			// The Full* columns are read-only and untagged, and each is followed by a plain
			// address column tagged "basic".
			dataColSet = new ColumnDefinition("FullFrom", tableName, "string", true, false, null, "The sender name and email address of the current message.", null, null, false, false);
			this.AddColumn(dataColSet);

			// From is read-only, while To, CC and BCC below are writable. These four are the only
			// columns passed true for is-address, which AddColumn writes under SplitFilterKey.
			dataColSet = new ColumnDefinition("From", tableName, "string", true, false, null, "The sender email address of the current message.", null, "basic", true, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("FullTo", tableName, "string", true, false, null, "A semicolon-separated list of the names and email addresses of the recipients.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("To", tableName, "string", false, false, null, "A semicolon-separated list of the email addresses of the recipients.", null, "basic", true, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("FullCC", tableName, "string", true, false, null, "A semicolon-separated list of the names and email addresses of the CCed recipients.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("CC", tableName, "string", false, false, null, "A semicolon-separated list of the email addresses of the CCed recipients.", null, "basic", true, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("FullBCC", tableName, "string", true, false, null, "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("BCC", tableName, "string", false, false, null, "A semicolon-separated list of the  email addresses of the BCCed recipients. This field is only applicable for sent mail.", null, "basic", true, false);
			this.AddColumn(dataColSet);

			// Date ("datetime") and Size ("int") are the only columns not typed "string".
			dataColSet = new ColumnDefinition("Date", tableName, "datetime", true, false, null, "The date and time the current message was sent.", null, "imap", false, false);
			this.AddColumn(dataColSet);

			// Sizes are passed as strings. Only MessageBody, MessageDisplayText ("65536") and
			// AttachmentData ("10000") set one; every other column passes null.
			dataColSet = new ColumnDefinition("MessageBody", tableName, "string", false, false, "65536", "The message body. This field can only be set if you specify a single Id in SELECT or IncludeMessage is true.", null, "basic", false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("MessageDisplayText", tableName, "string", false, false, "65536", "Text representation of an email's content. It displays either the HTML content or plain text depending on the value provided by IsHTML connection property or pseudo-column. This field can only be set if you specify a single Id in SELECT or IncludeMessage is true.", null, "basic", false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Attachments", tableName, "string", false, false, null, "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.", null, "imap", false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("AttachmentData", tableName, "string", false, false, "10000", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Size", tableName, "int", true, false, null, "The size in bytes of the current message.", null, "imap", false, false);
			this.AddColumn(dataColSet);

			// Flags is the only column with an allowed-values list. The list is passed as one
			// comma-separated string, which AddColumn writes under "Values".
			dataColSet = new ColumnDefinition("Flags", tableName, "string", false, false, null, "The flags set on the current message.", "ANSWERED,DELETED,DRAFT,FLAGGED,NEW,OLD,RECENT,SEEN,UNANSWERED,UNDELETED,UNDRAFT,UNFLAGGED,UNSEEN", "imap", false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Labels", tableName, "string", false, false, null, "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.", null, "imap", false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("ThreadId", tableName, "string", true, false, null, "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.", null, "imap", false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("MsgId", tableName, "string", true, false, null, "The message Id associated with the current message. For Gmail, this is a globally unique Id assigned by Google separate from the IMAP Id/UID.", null, "imap", false, false);
			this.AddColumn(dataColSet);

			// The Part* columns are read-only, untagged strings.
			dataColSet = new ColumnDefinition("PartIds", tableName, "string", true, false, null, "The Id of the message part.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("PartFilenames", tableName, "string", true, false, null, "The file name of the message part.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("PartContentTypes", tableName, "string", true, false, null, "The content type of the message part.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("PartSizes", tableName, "string", true, false, null, "The size of the message part.", null, null, false, false);
			this.AddColumn(dataColSet);

			// Headers, AttachmentHeaders and ContentIds are read-only and untagged.
			dataColSet = new ColumnDefinition("Headers", tableName, "string", true, false, null, "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("AttachmentHeaders", tableName, "string", true, false, null, "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.", null, null, false, false);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("ContentIds", tableName, "string", true, false, null, "The content id headers for the specified mail message. This field is only available if you specify a single Id in SELECT.", null, null, false, false);
			this.AddColumn(dataColSet);

			//Pseudocolumns   
			dataColSet = new ColumnDefinition("SearchCriteria", tableName, "string", false, false, null, "", null, "imap", false, true);
			// This call emits SearchCriteria. From SearchCriteria onward every column passes true
			// as the last argument, has an empty description, is a writable non-key string and is
			// not an address. Most are tagged "imap"; DownloadAttachments, AttachmentFolder and
			// IncludeMessage are "basic".
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("ItemsPerPage", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("IsHTML", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Importance", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Priority", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Sensitivity", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("DeliveryNotification", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("ReadReceipt", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("ShowLabels", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("ShowThreadId", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("ShowMsgId", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("UIDMode", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("HasAttachments", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("DownloadAttachments", tableName, "string", false, false, null, "", null, "basic", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("AttachmentFolder", tableName, "string", false, false, null, "", null, "basic", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("EMLFolder", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("Overwrite", tableName, "string", false, false, null, "", null, "imap", false, true);
			this.AddColumn(dataColSet);

			dataColSet = new ColumnDefinition("IncludeMessage", tableName, "string", false, false, null, "", null, "basic", false, true);
			// IncludeMessage is the last column handed to dbCommand. A column added after this
			// call follows it, since columns reach dbCommand in the order of the AddColumn calls.
			this.AddColumn(dataColSet);
		}
		/// <summary>
		/// Holder for one column's attributes. The constructor assigns every field, so none of the
		/// initial values survives construction, and a null argument leaves its field null rather
		/// than "".
		/// </summary>
		sealed internal class ColumnDefinition {
			public string ColumnName = "";
			public string TableName = "";
			public string DataTypeName = "";
			public bool IsReadOnly = true;
			public bool IsKey = false;
			public string ColumnSize = "";
			public string Description = "";
			public string Values = "";
			public string Protocol = "";
			public bool IsAddress = false;
			public bool IsPseudoColumn = false;
			/// <summary>
			/// Parameters map one-to-one onto the fields of the same name, in the order the fields
			/// are declared.
			/// </summary>
			public ColumnDefinition(string columnName, string tableName, string dataTypeName, bool isReadOnly, bool isKey, string columnSize, string description, string values, string protocol, bool isAddress, bool isPseudoColumn) {
				ColumnName = columnName;
				this.TableName = tableName;
				DataTypeName = dataTypeName;
				this.IsReadOnly = isReadOnly;
				IsKey = isKey;
				this.ColumnSize = columnSize;
				this.Description = description;
				this.Values = values;
				this.Protocol = protocol;
				this.IsAddress = isAddress;
				this.IsPseudoColumn = isPseudoColumn;
			}
		}
	}
}
