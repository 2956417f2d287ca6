/*
 * Produces the column schema of a mail table as a series of output rows. nc passes the input to
 * the inherited K, then reads tablename from Q, the Mu connection from Q under "connection", and
 * the catalog and schema names from that connection. Next it builds one dj per column and hands
 * each to AddColumn, which writes the column's attributes plus those two names into Q and closes
 * the row with Rl. Rows come out in the order of the AddColumn calls. The last group of columns is
 * flagged as pseudo columns, with empty descriptions.
 */
using System;
namespace reo200d {
	internal class ggT : ggk, Jd {
		/// <summary>
		/// Holds one column's attributes until AddColumn copies them into the output row.
		/// </summary>
		internal sealed class dj {
			/// <summary>
			/// Written as ColumnName.
			/// </summary>
			public String i = "";
			/// <summary>
			/// Written as TableName.
			/// </summary>
			public String o = "";
			/// <summary>
			/// Written as DataTypeName.
			/// </summary>
			public String M = ""; 
			/// <summary>
			/// Written as IsReadOnly; the constructor always overwrites this default.
			/// </summary>
			public bool X = true;  
			/// <summary>
			/// Written as IsKey.
			/// </summary>
			public bool h = false;
			/// <summary>
			/// Written as ColumnSize; null for most columns.
			/// </summary>
			public String x = ""; 
			/// <summary>
			/// Written as Description.
			/// </summary>
			public String n = ""; 
			/// <summary>
			/// Written as Values; only Flags supplies a list.
			/// </summary>
			public String g = ""; 
			/// <summary>
			/// Written under the key ggk.T; the columns use "basic", "imap" or null.
			/// </summary>
			public String W = ""; 
			/// <summary>
			/// Written under the key ggk.h.
			/// </summary>
			public bool V = false;  
			/// <summary>
			/// Written as IsPseudoColumn.
			/// </summary>
			public bool P = false;  
			public dj(String p1, String p2, String p3, bool p4, bool p5, String p6, String p7, String p8, String p9, bool p10, bool p11) {
				i = p1;
				o = p2;
				M = p3;
				X = p4;
				h = p5;
				x = p6;
				n = p7;
				g = p8;
				W = p9;
				V = p10;
				P = p11;
			}
		} 
		/// <summary>
		/// Catalog name taken from coc.Ul() in nc and repeated on every row.
		/// </summary>
		public String J;
		/// <summary>
		/// Schema name taken from coc.Ud() in nc and repeated on every row.
		/// </summary>
		public String W;
		/// <summary>
		/// Returns a the metadata for the SelectColumns method.
		/// </summary>
		/// <returns>An XML string.</returns>
		public String nM() {
			// This class returns an empty description.
			String metadata = "";
			return metadata;
		} // End of ggT.nM()

		private void AddColumn(ggT.dj p_col) {
			Q.lU("TableName", p_col.o);
			Q.lU("ColumnName", p_col.i);
			Q.lU("DataTypeName", p_col.M);
			// String.Concat turns a bool into "True" or "False".
			Q.lU("IsReadOnly", String.Concat(p_col.X));
			Q.lU("IsKey", String.Concat(p_col.h));
			Q.lU("ColumnSize", p_col.x);
			Q.lU("Description", p_col.n);
			Q.lU("Values", p_col.g);
			Q.lU(ggk.T, p_col.W);
			Q.lU(ggk.h, String.Concat(p_col.V));
			Q.lU("IsPseudoColumn", String.Concat(p_col.P));

			// These fields are set in nc before the first AddColumn call; before that they would
			// be null.
			Q.lU ("BaseSchemaName", W);
			Q.lU ("BaseCatalogName", J);

			// Closes the row, so each AddColumn call yields exactly one output row.
			Q.Rl();
		}
	
		/// <summary>
		/// Executes the SelectColumns stored procedure.
		/// </summary>
		/// <param name="p_input">The set of input parameters passed into the stored procedure (name-value pairs).</param>
		public void nc(POk p_input) {
			// Runs first, because tablename and the connection are then read from Q rather than
			// from p_input.
			K(p_input);
			string tableName = this.Q.gZ("tablename");
			
			
			// The cast throws InvalidCastException if the stored connection is not a Mu.
			coc = (Mu)Q.Hn("connection");
			
			J=coc.Ul();
			W=coc.Ud();

			// Id is the only column marked as a key, and it is read-only.
			ggT.dj col = new ggT.dj("Id",tableName,"string",true,true,null,
				"The primary key of the table.",
				null,null,false,false);
			AddColumn(col);
			
			// Mailbox is writable; its description says that updating it moves the message.
			col = new ggT.dj("Mailbox",tableName,"string",false,false,null,
				"The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.",
				null,null,false,false);
			AddColumn(col);
			
			col = new ggT.dj("Subject",tableName,"string",false,false,null,
				"The subject of the current message.",
				null,"basic",false,false);
			AddColumn(col);
			
			col = new ggT.dj("FullFrom",tableName,"string",true,false,null,
				"The sender name and email address of the current message.",null,null,
				false,false);
			AddColumn(col);
						
			// From, To, CC and BCC pass true for the ggk.h flag; their Full counterparts pass
			// false and are read-only.
			col = new ggT.dj("From",tableName,"string",true,false,null,
				"The sender email address of the current message.",null,"basic",
				true,false);
			AddColumn(col);
			
			col = new ggT.dj("FullTo",tableName,"string",true,false,null,
				"A semicolon-separated list of the names and email addresses of the recipients.",
				null,null,false,false);
			AddColumn(col);
			
			col = new ggT.dj("To",tableName,"string",false,false,null,
				"A semicolon-separated list of the email addresses of the recipients.",null,"basic",
				true,false);
			AddColumn(col);
			
			col = new ggT.dj("FullCC",tableName,"string",true,false,null,
				"A semicolon-separated list of the names and email addresses of the CCed recipients.",null,null,
				false,false);
			AddColumn(col);
			
			col = new ggT.dj("CC",tableName,"string",false,false,null,
				"A semicolon-separated list of the email addresses of the CCed recipients.",null,"basic",
				true,false);
			AddColumn(col);
			
			col = new ggT.dj("FullBCC",tableName,"string",true,false,null,
				"A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.",
				null,null,false,false);
			AddColumn(col);
			
			col = new ggT.dj("BCC",tableName,"string",false,false,null,
				"A semicolon-separated list of the  email addresses of the BCCed recipients. This field is only applicable for sent mail.",
				null,"basic",true,false);
			AddColumn(col);
			
			col = new ggT.dj("Date",tableName,"datetime",true,false,null,
				"The date and time the current message was sent.",
				null,"imap",false,false);
			AddColumn(col);
						
			// MessageBody is the only column with size 65536; AttachmentData below uses 10000.
			col = new ggT.dj("MessageBody",tableName,"string",false,false,"65536",
				"The message body. This field can only be set if you specify a single Id in SELECT.",null,"basic",
				false,false);
			AddColumn(col);
			
			col = new ggT.dj("Attachments",tableName,"string",false,false,null,
				"A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.",
				null,"imap",
				false,false);
			AddColumn(col);
			
			col = new ggT.dj("AttachmentData",tableName,"string",false,false,"10000",
				"A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.",
				null,null,
				false,false);
			AddColumn(col);
			
			col = new ggT.dj("Size",tableName,"int",true,false,null,
				"The size in bytes of the current message.",
				null,"imap",				
				false,false);
			AddColumn(col);
			
			// Flags is the only column with a Values list.
			col = new ggT.dj("Flags",tableName,"string",false,false,null,
				"The flags set on the current message.",
				"ANSWERED,DELETED,DRAFT,FLAGGED,NEW,OLD,RECENT,SEEN,UNANSWERED,UNDELETED,UNDRAFT,UNFLAGGED,UNSEEN",
				"imap",false,false);
			AddColumn(col);
			
			col = new ggT.dj("Labels",tableName,"string",false,false,null,
				"The labels of the message, separated by spaces. Gmail treats labels as mailboxes.",
				null,"imap",false,false);
			AddColumn(col);

			col = new ggT.dj("ThreadId",tableName,"string",true,false,null,
				"The Gmail thread Id associated with the current message. Several messages may have the same thread Id.",
				null,"imap",false,false);
			AddColumn(col);

			col = new ggT.dj("MsgId",tableName,"string",true,false,null,
				"The Gmail message Id associated with the current message. This is a globally unique Id assigned by Google separate from the IMAP Id/UID.",
				null, "imap",false,false);
			AddColumn(col);

			col = new ggT.dj("PartIds", tableName, "string", true, false, null,
				"The Id of the message part.",
				null,null, false, false);
			AddColumn(col);
			
			col = new ggT.dj("PartFilenames", tableName, "string", true, false, null,
				"The file name of the message part.",
				null,null, false, false);
			AddColumn(col);
			
			col = new ggT.dj("PartContentTypes", tableName, "string", true, false, null,
				"The content type of the message part.",
				null,null, false, false);
			AddColumn(col);
			
			col = new ggT.dj("PartSizes", tableName, "string", true, false, null,
				"The size of the message part.",
				null,null, false, false);
			AddColumn(col);

			col = new ggT.dj("Headers", tableName, "string", true, false, null,
				"The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.",null,null,
				false, false);
			AddColumn(col);
			
			col = new ggT.dj("AttachmentHeaders", tableName, "string", true, false, null,
				"The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.",null,null,
				false, false);
			AddColumn(col);
			
			col = new ggT.dj("ContentIds", tableName, "string", true, false, null,
				"The content id headers for the specified mail message. This field is only available if you specify a single Id in SELECT.",null,null,
				false, false);
			AddColumn(col);
			
			// From here on every column passes true for IsPseudoColumn, is writable, and has an
			// empty description.
			col = new ggT.dj("SearchCriteria", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);
			
			col = new ggT.dj("ItemsPerPage", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);
			
			col = new ggT.dj("IsHTML", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			col = new ggT.dj("Importance", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);
			
			col = new ggT.dj("Priority", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);
			
			col = new ggT.dj("Sensitivity", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);
			
			col = new ggT.dj("DeliveryNotification", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			col = new ggT.dj("ReadReceipt", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			col = new ggT.dj("ShowLabels", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			col = new ggT.dj("ShowThreadId", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			col = new ggT.dj("ShowMsgId", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			col = new ggT.dj("UIDMode", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			col = new ggT.dj("HasAttachments", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);

			// DownloadAttachments, AttachmentFolder and IncludeMessage use "basic"; the other
			// pseudo columns use "imap".
			col = new ggT.dj("DownloadAttachments", tableName, "string", false, false, null, "",
				null, "basic", false, true);
			AddColumn(col);
			
			col = new ggT.dj("AttachmentFolder", tableName, "string", false, false, null, "",
				null, "basic", false, true);
			AddColumn(col);
			
			col = new ggT.dj("EMLFolder", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);
			
			col = new ggT.dj("Overwrite", tableName, "string", false, false, null, "",
				null, "imap", false, true);
			AddColumn(col);
			
			col = new ggT.dj("IncludeMessage", tableName, "string", false, false, null, "",
				null, "basic", false, true);
			AddColumn(col);

		} // End of ggT.nc()
		
	} // End of class ggT
} // End of namespace reo200d
