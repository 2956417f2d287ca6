/*
 * Turns parsed SQL statements against mailbox and message tables into named IMAP, POP or SMTP
 * operations and shapes each result row back into table columns. Each Execute calls Initialize
 * first, then picks a queryText from the statement kind and the protocol (isImap), fills the
 * shared properties row with operation parameters, and passes commandResult, properties and the
 * command itself to dbCommand.fN. Those objects then call HandleResult once per result row, and
 * each HandleResult ends with dbCommand.QG. MailboxCommand covers the mailbox list.
 * MailMessageCommand covers messages, paging, attachments and sending.
 */
using System;
namespace Ado.Email {
	/// <summary>
	/// Covers the mailbox table. Under IMAP each statement kind maps to a mailbox operation; under
	/// POP only a SELECT is accepted, and it yields one fixed Inbox row.
	/// </summary>
	internal class MailboxCommand : EmailQueryBase , IMailCommand, IMailResultHandler{
		public string Description() {
			string description = "";
			return description;
		}
		/// <summary>
		/// Initialize must run first because query, isImap, dbCommand and properties are read right
		/// after it. A null query counts as a SELECT, so IsInboxOnly is true in that case.
		/// </summary>
		public void Execute(ScriptRunner runner) {
			Initialize(runner);
			IsInboxOnly = query == null || query.C() == StatementKind.Select;
			if(isImap) {
				ResolveMailboxAction();
			}
			else if(IsInboxOnly) {
				// POP has a single mailbox, so the Inbox row is built here with both counts set to
				// "0", and no mailbox operation is chosen.
				dbCommand.Vl("Id", "Inbox");
				dbCommand.Vl("Mailbox", "Inbox");
				dbCommand.Vl("MessagesCount", "0");
				dbCommand.Vl("RecentMessagesCount", "0");
				dbCommand.QG();
			}
			else {
				throw MailErrors.q("Mailboxes", "POP does not support mailboxes. Only INBOX is available.");
			}
			// Runs after the action is chosen so that, under IMAP, commandResult is swapped before
			// fN receives it. "operation" is set last so that it carries whatever queryText the
			// branches above chose.
			OnBeforeExecute();
			properties.VZ("operation", queryText);
			isSearching = StringUtil2.Dy(queryText, "popGetPart");
			dbCommand.fN(commandResult, properties, this);
		}
		/// <summary>
		/// True when query is null or is a SELECT. Under POP any other statement throws in Execute.
		/// </summary>
		protected internal bool IsInboxOnly;
		/// <summary>
		/// Only called under IMAP. An INSERT, or a query for which t() is true, creates a mailbox.
		/// UPDATE renames and DELETE removes. Any other kind leaves queryText unchanged.
		/// </summary>
		protected internal void ResolveMailboxAction() {
			if(IsInboxOnly) {
				PrepareMailboxSelect();
			}
			else if(query.C() == StatementKind.Insert || query.t()) {
				queryText = "imapCreateMailbox";
			}
			else if(query.C() == StatementKind.Update) {
				PrepareRenameMailbox();
			}
			else {
				if(query.C() == StatementKind.Delete) {
					PrepareDeleteMailbox();
				}
			}
		}
		/// <summary>
		/// If a Mailbox value is given (DZ false), the info for that one mailbox is requested.
		/// Otherwise all mailboxes are listed, with "*" passed to Dn as the fallback search
		/// criteria, and outputMailboxOnly is set to "true".
		/// </summary>
		private void PrepareMailboxSelect() {
			if(!(StringUtil2.DZ(dbCommand.aW("Mailbox")))) {
				queryText = "imapGetMailboxInfo";
				properties.VZ("mailbox", dbCommand.aW("Mailbox"));
			}
			else {
				queryText = "imapListMailboxes";
				properties.VZ("searchcriteria", StringUtil2.Dn(dbCommand.aW("Mailbox"), "*"));
				properties.VZ("outputMailboxOnly", "true");
			}
		}
		/// <summary>
		/// The new name is taken from the Mailbox value and the current name from Id. Both are read
		/// from properties, although the guard checks dbCommand.aW("Mailbox").
		/// </summary>
		private void PrepareRenameMailbox() {
			if(StringUtil2.DZ(dbCommand.aW("Mailbox"))) {
				throw MailExceptionBuilder.P("Mailboxes", "You must specify a new mailbox name.");
			}
			queryText = "imapRenameMailbox";
			properties.VZ("newname", properties.aZ("Mailbox"));
			properties.VZ("mailbox", properties.aZ("Id"));
		}
		/// <summary>
		/// The mailbox is set from Id only when DZ holds for dbCommand's Mailbox value. Otherwise
		/// whatever "mailbox" property already exists is sent unchanged.
		/// </summary>
		private void PrepareDeleteMailbox() {
			queryText = "imapDeleteMailbox";
			if(StringUtil2.DZ(dbCommand.aW("Mailbox"))) {
				properties.VZ("mailbox", properties.aZ("Id"));
			}
		}
		/// <summary>
		/// For an INSERT whose row reports success through Da (default false), the requested
		/// Mailbox name is copied into the row. This lets the created mailbox show a name before
		/// MapFields runs.
		/// </summary>
		public void HandleResult(RowItem row) {
			if(!(query == null || query.C() != StatementKind.Insert || !StringUtil2.Da(row.aZ("success"), false))) {
				row.VZ("Mailbox", dbCommand.aW("Mailbox"));
			}
			// Renames protocol keys to table columns by index: mailbox to Id, messages to
			// MessagesCount, recent to RecentMessagesCount.
			MapFields(row, MailboxInfoKeys, this.MailboxInfoColumns);
			if(isSearching) {
				RemovePartColumns(row);
			}
			dbCommand.QG();
		}
		/// <summary>
		/// Parallel to MailboxInfoKeys. Entry i of one array pairs with entry i of the other, so
		/// both arrays must keep the same length and order.
		/// </summary>
		protected internal string[] MailboxInfoColumns = new string[] {
			"Id", "MessagesCount", "RecentMessagesCount"};
		protected internal string[] MailboxInfoKeys = new string[] {
			"mailbox", "messages", "recent"};
		/// <summary>
		/// Under IMAP, replaces commandResult with whatever ResolveMockedCommand returns for a new
		/// ImapExecuteOperation. Under POP, commandResult is left as it is.
		/// </summary>
		protected internal virtual void OnBeforeExecute() {
			if(isImap) {
				commandResult = ResolveMockedCommand(new ImapExecuteOperation());
			}
		}
		/// <summary>
		/// Walks the two arrays in step. It copies a source value into the target column only when
		/// DZ is false for that value and the two names differ when ignoring case. For example,
		/// "mailbox" to "Id" is copied, but a pair such as "messages" and "Messages" would be
		/// skipped. targetNames must be at least as long as sourceNames.
		/// </summary>
		protected internal static void MapFields(RowItem row, string[] sourceNames, string[] targetNames) {
			int index = 0;
			while(index < sourceNames.Length) {
				if(!(StringUtil2.DZ(row.aZ(sourceNames[index]))) && !sourceNames[index].ToLower().Equals(targetNames[index].ToLower())) {
					row.VZ(targetNames[index], row.aZ(sourceNames[index]));
				}
				index = index + 1;
			}
		}
	}
	/// <summary>
	/// Covers the message tables: SELECT lists or searches messages, INSERT sends mail over SMTP or
	/// puts it into an IMAP mailbox, UPDATE changes labels, flags or the mailbox, and DELETE
	/// removes messages.
	/// </summary>
	internal class MailMessageCommand : EmailQueryBase , IMailCommand, IMailResultHandler{
		/// <summary>
		/// Used with AttachmentPartNames as index-aligned pairs. Both arrays are filled in the
		/// static constructor.
		/// </summary>
		protected internal static string[] AttachmentFieldNames;
		protected internal static string[] AttachmentPartNames;
		public string Description() {
			string description = null;
			return description;
		}
		/// <summary>
		/// The order matters. The filter and settings are read first, then paging and service
		/// options, and then the protocol action. ApplyServiceOptions must run before
		/// PrepareImapAction, because the Labels update checks the isgmailspecial flag set there.
		/// </summary>
		public void Execute(ScriptRunner runner) {
			Initialize(runner);
			MailboxName = query.b().y();
			OperationType = query.C();
			IsNotSearch = (OperationType != StatementKind.Select);
			// When the connection names no EmailService, Dn falls back to "Gmail", and the result
			// decides the mode MailFilter is built with.
			string service = StringUtil2.Dn(connection.cc("EmailService"), "Gmail");
			bool isGmail = StringUtil2.Dy(service, "Gmail");
			FilterBuilder = new MailFilter(isGmail);
			if(!(query.t())) {
				pendingItems = TypeMapper.q(dbCommand, MailboxName);
			}
			FilterBuilder.S(pendingItems);
			FilterBuilder.v(query);
			IncludeMessageBody = (OperationType == StatementKind.Select && StringUtil2.Da(properties.aZ("IncludeMessage"), false));
			// For UPDATE and DELETE, a SELECT Id over the same table and WHERE clause runs first.
			// If it returns no rows, Execute returns early, so fN is never called and no result
			// rows are produced.
			if(OperationType == StatementKind.Update || OperationType == StatementKind.Delete) {
				RowItem[] matches = QueryRunner.RunQueryText(BuildIdQuery(query.b()), connection);
				if(matches.Length == 0) {
					return;
				}
			}
			// Resolves three settings. The value in properties is used first, and on a SELECT a
			// value given for the same name in the statement's column source overrides it. When DZ
			// holds for the result, IsHTML defaults to "true" and the other two to "false".
			string[] settings = new string[3] {
				"IncludeMessage", "DownloadAttachments",
				"IsHTML"};
			ColumnSource values = query.b().WV();
			for(int index = 0; index < settings.Length; index++) {
				string name = settings[index];
				string value = properties.aZ(name);
				string defaultValue = "false";
				if(StringUtil2.Dy(name, "IsHTML")) {
					defaultValue = "true";
				}
				if(OperationType == StatementKind.Select && values != null) {
					string given = TypeMapper.PE(values, name);
					if(StringUtil2.DZ(given) == false) {
						value = given;
					}
				}
				properties.VZ(name, StringUtil2.DZ(value) ? defaultValue : value);
				// The check uses the raw value, not the value with the default applied. A setting
				// left empty therefore never turns on IncludeMessageBody or
				// DownloadAttachmentsRequested here.
				if(StringUtil2.Dy(value, "true")) {
					if(StringUtil2.Dy(name, "IncludeMessage")) {
						IncludeMessageBody = true;
					}
					else if(StringUtil2.Dy(name, "DownloadAttachments")) {
						DownloadAttachmentsRequested = true;
					}
				}
			}
			CountColumnName = FilterBuilder.U();
			PageCursor = FilterBuilder.m();
			// A non-empty cursor from FilterBuilder.m later sends a SELECT to the mailbox command
			// (see PrepareImapSelect) instead of listing messages.
			HasPageCursor = (StringUtil2.DZ(PageCursor) == false);
			// Downloading to an AttachmentFolder is rejected when FilterBuilder.P().P() is above
			// zero, using the message text about filters not supported server-side.
			bool usesAttachmentFolder = (DownloadAttachmentsRequested && (StringUtil2.DZ(TypeMapper.PE(query.b().WV(), "AttachmentFolder")) == false));
			if(usesAttachmentFolder && FilterBuilder.P().P() > 0) {
				throw MailExceptionBuilder.P("MailMessages", "Filters that can't be supported server-side should not be included in the criteria when downloading attachments.");
			}
			ApplyPaging();
			ApplyServiceOptions();
			ResolveMailboxNames();
			if(isImap) {
				PrepareImapAction(properties);
			}
			else {
				PreparePopAction(properties);
			}
			// Runs after the action is prepared, so attachment lists set by PrepareInsert are also
			// split into their per-item fields.
			SplitMultiValues(properties, AttachmentFieldNames, AttachmentPartNames);
			OnBeforeExecute();
			properties.VZ("operation", queryText);
			isSearching = StringUtil2.Dy(queryText, "popGetPart");
			// Only the SMTP send path gets the importance, priority, sensitivity, IPv6 and charset
			// defaults.
			if(commandResult is SmtpSendMessage) {
				ApplySmtpDefaults();
			}
			dbCommand.fN(commandResult, properties, this);
		}
		/// <summary>
		/// Swaps commandResult only when it is still a PopExecuteOperation under IMAP, so the SMTP
		/// or MailboxCommand objects set during preparation are kept.
		/// </summary>
		protected internal virtual void OnBeforeExecute() {
			if((commandResult is PopExecuteOperation) && isImap) {
				commandResult = ResolveMockedCommand(new ImapExecuteOperation());
			}
		}
		private void ApplySmtpDefaults() {
			SetDefault("importance", "UNSPECIFIED");
			SetDefault("priority", "UNSPECIFIED");
			SetDefault("sensitivity", "UNSPECIFIED");
			SetDefault("useipv6", "false");
			SetDefault("charset", "UTF-8");
		}
		/// <summary>
		/// Dn keeps an existing property value and falls back to defaultValue otherwise.
		/// </summary>
		private void SetDefault(string name, string defaultValue) {
			properties.VZ(name, StringUtil2.Dn(properties.aZ(name), defaultValue));
		}
		/// <summary>
		/// The page size comes from the ItemsPerPage property, then from an ItemsPerPage value in
		/// the statement, and then falls back to "1000". When Da reports IncludeMessage or
		/// DownloadAttachments, the size is forced to "25".
		/// </summary>
		private void ApplyPaging() {
			string pageSize = StringUtil2.Dn(properties.aZ("ItemsPerPage"), null);
			if(StringUtil2.DZ(pageSize)) {
				pageSize = StringUtil2.Dn(TypeMapper.PE(query.b().WV(), "ItemsPerPage"), "1000");
			}
			if(StringUtil2.Da(properties.aZ("IncludeMessage"), false) || StringUtil2.Da(properties.aZ("DownloadAttachments"), false)) {
				pageSize = "25";
			}
			properties.VZ("ItemsPerPage", pageSize);
			// Reverses the cursor built in HandleResult. For "5;1,2,3", the text before the first
			// ';' goes to startpageindex through TextUtil.v and the rest goes to messagestolist
			// through TextUtil.g. A cursor with no ';' is used whole as startpageindex.
			string next = properties.aZ("rows@next");
			if(StringUtil2.DZ(next) == false) {
				if(next.Contains(";")) {
					properties.VZ("startpageindex", TextUtil.v(next, 0, next.IndexOf(";")));
					properties.VZ("messagestolist", TextUtil.g(next, next.IndexOf(";") + 1));
				}
				else {
					properties.VZ("startpageindex", next);
				}
			}
		}
		/// <summary>
		/// The Gmail and Outlook branches set a service flag. Outlook and any other service switch
		/// off labels and thread ids, and only the other-service branch also switches off the
		/// message id. Each flag is then rewritten as the text of its Da result, with the default
		/// that follows each name.
		/// </summary>
		private void ApplyServiceOptions() {
			string service = properties.aZ("EmailService");
			if(StringUtil2.Dy(service, "gmail")) {
				properties.VZ("isgmailspecial", "true");
			}
			else if(StringUtil2.Dy(service, "outlook")) {
				properties.VZ("isoutlookspecial", "true");
				properties.VZ("ShowLabels", "FALSE");
				properties.VZ("ShowThreadId", "FALSE");
			}
			else {
				properties.VZ("ShowLabels", "FALSE");
				properties.VZ("ShowThreadId", "FALSE");
				properties.VZ("ShowMsgID", "FALSE");
			}
			properties.VZ("Mailbox", MailboxName);
			properties.VZ("uidmode", "" + StringUtil2.Da(properties.aZ("uidmode"), false));
			properties.VZ("IsHTML", "" + StringUtil2.Da(properties.aZ("IsHTML"), true));
			properties.VZ("ShowLabels", "" + StringUtil2.Da(properties.aZ("ShowLabels"), true));
			properties.VZ("ShowThreadId", "" + StringUtil2.Da(properties.aZ("ShowThreadId"), true));
			properties.VZ("ShowMsgId", "" + StringUtil2.Da(properties.aZ("ShowMsgId"), true));
			properties.VZ("Overwrite", "" + StringUtil2.Da(properties.aZ("Overwrite"), false));
			// maxitems is set only when FilterBuilder.r() is positive. Otherwise any earlier value
			// is kept.
			if(FilterBuilder.r() > 0) {
				properties.VZ("maxitems", StringUtil2.DI(FilterBuilder.r()));
			}
			if(isImap) {
				properties.VZ("sortcriteria", FilterBuilder.y());
				properties.VZ("searchcriteria", FilterBuilder.n());
			}
			string id = TypeMapper.PE(query.b().WV(), "id");
			properties.VZ("id", id);
		}
		/// <summary>
		/// Handles three cases. A cursor SELECT stores the message count in CountColumnName,
		/// falling back to the unread count. A statement for which t() is true reports only
		/// messageid. Any other statement gets a full message row.
		/// </summary>
		public void HandleResult(RowItem row) {
			if(HasPageCursor) {
				row.VZ(CountColumnName, StringUtil2.Dn(row.aZ("messagecount"), row.aZ("unreadmessagecount")));
			}
			else if(query.t()) {
				string messageId = row.aZ("messageid");
				dbCommand.QD().Rl(null);
				dbCommand.Vl("messageid", messageId);
			}
			else {
				row.VZ("Mailbox", MailboxName);
				// Rows without a body or headers get an explanatory text instead of an empty
				// value, unless the body was requested. A single requested Id counts as a request
				// (see PrepareImapSelect).
				if(StringUtil2.DZ(row.aZ("body")) && !(IncludeMessageBody)) {
					row.VZ("MessageBody", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
				}
				else {
					row.VZ("MessageBody", row.aZ("body"));
				}
				if(StringUtil2.DZ(row.aZ("headers")) && !IncludeMessageBody) {
					row.VZ("Headers", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
				}
				// The AttachmentData placeholder is written only when RY reports zero items and
				// either downloading or including the message was not requested.
				if(row.RY("AttachmentData") == 0 && (DownloadAttachmentsRequested == false || (IncludeMessageBody == false))) {
					row.VZ("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
				}
				// Builds the next-page cursor as "nextpageindex;messagestolist", or just
				// nextpageindex, in the format that ApplyPaging splits on the next call.
				if(!(StringUtil2.DZ(row.aZ("nextpageindex")))) {
					if(!(StringUtil2.DZ(row.aZ("messagestolist")))) {
						row.VZ("rows@next", row.aZ("nextpageindex") + ";" + row.aZ("messagestolist"));
					}
					else {
						row.VZ("rows@next", row.aZ("nextpageindex"));
					}
				}
				JoinMultiValues(row, AttachmentFieldNames, AttachmentPartNames);
				if(isSearching) {
					RemovePartColumns(row);
				}
				// For UPDATE, INSERT and DELETE, an extra "@affectedrows" row is emitted through
				// EmitAffectedRow before the message row itself is finished by the QG call at the
				// end.
				if(IsNotSearch) {
					EmitAffectedRow(row);
				}
				if(!(StringUtil2.DZ(row.aZ("date")))) {
					string date = CollapseSpaces(row.aZ("date"));
					row.VZ("date", date);
				}
			}
			dbCommand.QG();
		}
		/// <summary>
		/// Copies the characters of text into a SqlBuilder. A space is skipped when builder.C() is
		/// positive and builder.K at C()-1 is also a space.
		/// </summary>
		private string CollapseSpaces(string text) {
			char[] chars = text.ToCharArray();
			SqlBuilder builder = new SqlBuilder();
			for(int index = 0; index < chars.Length; index++) {
				if(chars[index] == ' ' && builder.C() > 0 && builder.K(builder.C() - 1) == ' ') {
					continue;
				}
				builder.Ra(chars[index]);
			}
			string result = builder.ToString();
			return result;
		}
		private void EmitAffectedRow(RowItem row) {
			RowItem saved = dbCommand.Qc();
			if(row.QW()) {
				saved.Rf(true);
			}
			StringUtil2.tl(dbCommand.QD(), saved, false);
			dbCommand.QD().Rl("*");
			dbCommand.Vl("@affectedrows", "1");
			dbCommand.QG();
			StringUtil2.tl(saved, dbCommand.QD(), false);
		}
		/// <summary>
		/// Escapes the table name by doubling each ']'. For example, a]b becomes [a]]b]. The WHERE
		/// part of the original statement is then attached. Any failure while formatting is
		/// rethrown as a CompilerException with code "500".
		/// </summary>
		private string BuildIdQuery(ProcedureMetadata table) {
			string sql = "SELECT Id FROM [" + (table.y() ?? "").Replace("]", "]]") + "]";
			SqlParser parser = SqlParser.U(sql);
			parser.b().xY(table.WV());
			try {
				NameFormatter infoResource = NameFormatter.m();
				infoResource.P().S(true);
				return infoResource.PD(parser.b());
			}
			catch(System.Exception ex) {
				throw new CompilerException("500", StringUtil2.UE(ex));
			}
		}
		private void PrepareImapAction(RowItem row) {
			if(OperationType == StatementKind.Select) {
				PrepareImapSelect(row);
			}
			else if(OperationType == StatementKind.Insert || query.t()) {
				PrepareInsert(row);
			}
			else if(OperationType == StatementKind.Update) {
				PrepareImapUpdate(row);
			}
			else if(OperationType == StatementKind.Delete) {
				// A DELETE needs an Id value in the statement's column source. Without one, an
				// error is thrown before an operation is named.
				if(StringUtil2.DZ(TypeMapper.PE(query.b().WV(), "Id"))) {
					throw MailExceptionBuilder.P("MailMessages", "You must specify the Id of the mail item to delete.");
				}
				else {
					queryText = "imapDelete";
				}
			}
		}
		/// <summary>
		/// Accepts at most one of Labels, Flags or Mailbox in the SET list. The condition requires
		/// every pair of the three to include an empty one. When none is given, the last branch
		/// checks the columns and then always throws.
		/// </summary>
		private void PrepareImapUpdate(RowItem row) {
			string labels = TypeMapper.PY(query.b().Wp(), "Labels");
			string flags = TypeMapper.PY(query.b().Wp(), "Flags");
			if(!((StringUtil2.DZ(labels) || StringUtil2.DZ(flags)) && (StringUtil2.DZ(TypeMapper.PY(query.b().Wp(), "Mailbox")) || StringUtil2.DZ(labels))
				&& (StringUtil2.DZ(TypeMapper.PY(query.b().Wp(), "Mailbox")) || StringUtil2.DZ(flags)))) {
				throw MailExceptionBuilder.P("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.");
			}
			if(StringUtil2.DZ(labels) == false) {
				// Label changes need the isgmailspecial property, which ApplyServiceOptions sets
				// only for the gmail service.
				if(StringUtil2.Da(row.aZ("isgmailspecial"), false) == false) {
					throw MailExceptionBuilder.P("MailMessages", "This feature is limited to use with Google only.");
				}
				row.VZ("operationType", "replace");
				SqlBuilder builder = new SqlBuilder();
				string labelList = TypeMapper.PY(query.b().Wp(), "labels");
				// The pieces that tl returns for the comma-separated list are joined with a single
				// space before each piece after the first.
				string[] parts = StringUtil2.tl(labelList, ",");
				for(int index = 0; index < parts.Length; index++) {
					builder.Ra((builder.C() == 0 ? "" : " ") + parts[index]);
				}
				row.VZ("labels", builder.ToString());
				queryText = "imapSetLabels";
			}
			else if(StringUtil2.DZ(flags) == false) {
				row.VZ("operationType", "replace");
				row.VZ("flags", flags);
				queryText = "imapSetFlags";
			}
			else if(StringUtil2.DZ(TypeMapper.PY(query.b().Wp(), "Mailbox")) == false) {
				queryText = "imapMoveEmails";
				row.VZ("destination", TypeMapper.PY(query.b().Wp(), "Mailbox"));
				// Moves read the source mailbox from the Table property and require both it and an
				// Id in properties.
				row.VZ("Mailbox", row.aZ("Table"));
				if(StringUtil2.DZ(row.aZ("Mailbox")) || StringUtil2.DZ(row.aZ("Id"))) {
					throw MailExceptionBuilder.P("MailMessages", "You must specify both the the Message Id of the message you want to move.");
				}
			}
			else {
				using(RowEnumerator<ColumnDefinition> columns = query.b().Wp().A()) {
					while(columns.MoveNext()) {
						ColumnDefinition column = columns.Current;
						// Each SET column is looked up in pendingItems. An unknown column gets a
						// specific error, and a known column still ends in the generic error after
						// the loop.
						if(pendingItems.F(column.q(), column.q()) == -1) {
							throw MailExceptionBuilder.P("MailMessages", "The column [{0}] does not exist.", column.q());
						}
					}
				}
				throw MailExceptionBuilder.P("MailMessages", "You cannot update this column.");
			}
		}
		/// <summary>
		/// A value in the SET list wins, and the connection property of the same name is the
		/// fallback.
		/// </summary>
		private string GetValue(string name) {
			string value = StringUtil2.Dn(TypeMapper.PY(query.b().Wp(), name), properties.aZ(name));
			return value;
		}
		private void PrepareInsert(RowItem row) {
			string from = GetValue("From");
			string to = GetValue("To");
			string cc = GetValue("cc");
			string bcc = GetValue("bcc");
			string subject = GetValue("Subject");
			string mailbox = GetValue("Mailbox");
			string body = GetValue("MessageBody");
			row.VZ("Attachment", StringUtil2.Dn(GetValue("Attachments"), row.aZ("Attachment")));
			row.VZ("AttachmentData", StringUtil2.Dn(GetValue("AttachmentData"), row.aZ("AttachmentData")));
			bool isHtml = StringUtil2.Da(GetValue("IsHTML"), false);
			bool hasRecipients = (StringUtil2.DZ(to) == false || StringUtil2.DZ(cc) == false || StringUtil2.DZ(bcc) == false);
			// Needs at least one of To, cc or bcc, plus either a Subject or a Mailbox. A body is
			// needed in every case. When From is empty, the connection's User value is used.
			if(!(hasRecipients && (StringUtil2.DZ(subject) == false || StringUtil2.DZ(mailbox) == false))) {
				throw MailExceptionBuilder.P("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
			}
			if(StringUtil2.DZ(body)) {
				throw MailExceptionBuilder.P("MailMessages", "You must specify a MessageBody.");
			}
			if(StringUtil2.DZ(from)) {
				row.VZ("From", connection.cc("User"));
			}
			else {
				row.VZ("From", from);
			}
			row.VZ("To", StringUtil2.DQ(to, ";", ","));
			row.VZ("cc", StringUtil2.DQ(cc, ";", ","));
			row.VZ("bcc", StringUtil2.DQ(bcc, ";", ","));
			string bodyField = (isHtml ? "html" : "text");
			row.VZ(bodyField, body);
			// Any non-IMAP insert, and any insert with a recipient and a subject, is sent through
			// SMTP. Otherwise an IMAP put is chosen only when a mailbox is given.
			if((hasRecipients && StringUtil2.DZ(subject) == false) || !isImap) {
				commandResult = new SmtpSendMessageUndocumented();
			}
			else if(StringUtil2.DZ(mailbox) == false) {
				queryText = "imapPut";
			}
			row.VZ("subject", subject);
			SplitMultiValues(row, new string[] {
				"attachment"}, new string[] {
				"Attachment"});
			SplitMultiValues(row, new string[] {
				"attachmentData"}, new string[] {
				"AttachmentData"});
			// A mismatch is an error only when AttachmentData has items. For example, two
			// Attachments with no data pass, but two Attachments with one data item throw.
			if((row.RY("Attachment") != row.RY("AttachmentData")) && (row.RY("AttachmentData") > 0)) {
				throw MailExceptionBuilder.P("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
			}
		}
		private void PrepareImapSelect(RowItem row) {
			// A cursor SELECT is handed to a new MailboxCommand with Id set to the mailbox name,
			// and isImap is cleared.
			if(HasPageCursor) {
				row.VZ("Id", MailboxName);
				queryText = "emailadoMailboxes";
				isImap = false;
				commandResult = new MailboxCommand();
			}
			else if(!(StringUtil2.DZ(FilterBuilder.E()) && StringUtil2.DZ(row.aZ("SearchCriteria")))) {
				string ids = FilterBuilder.E();
				if(!(IncludeMessageBody)) {
					// A single Id (non-empty, with no ',' found by Dg) turns on the message body.
					// For example, "42" includes the body, while "42,43" does not.
					IncludeMessageBody = (StringUtil2.DZ(ids) == false && StringUtil2.Dg(ids, ",", false) == false);
				}
				if(IncludeMessageBody) {
					row.VZ("IncludeMessage", "TRUE");
				}
				row.VZ("messagestolist", ids);
				queryText = "imapSearch";
			}
			else {
				queryText = "imapListMessages";
			}
		}
		private void PreparePopAction(RowItem row) {
			if(OperationType == StatementKind.Select) {
				string ids = FilterBuilder.E();
				// Under POP a single Id sets startid to that Id and maxitems to 1, and turns on
				// the message body. A list or an empty Id lists with the paging settings instead.
				if(!(StringUtil2.DZ(ids) || StringUtil2.Dg(ids, ",", false))) {
					row.VZ("startid", ids);
					row.VZ("maxitems", "1");
					row.VZ("IncludeMessage", "TRUE");
					IncludeMessageBody = true;
				}
				queryText = "popListMessages";
			}
			else if(OperationType == StatementKind.Delete) {
				string id = TypeMapper.PE(query.b().WV(), "Id");
				if(StringUtil2.DZ(id)) {
					throw MailErrors.q("MailMessages", "You must specify the Id of the mail item to delete.");
				}
				queryText = "popDelete";
			}
			else if(OperationType == StatementKind.Insert || query.t()) {
				PrepareInsert(row);
			}
			else {
				throw MailErrors.q("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.");
			}
		}
		/// <summary>
		/// Cuts each item of a source field at ';', trims the pieces, and stores them under the
		/// target name at positions that keep counting across items. For example, the items "a; b"
		/// and "c" give positions 0, 1 and 2. PartFilenames values also go through DQ with a double
		/// quote and an empty string.
		/// </summary>
		protected internal void SplitMultiValues(RowItem row, string[] targetNames, string[] sourceNames) {
			for(int index = 0; index < targetNames.Length; index++) {
				int count = row.RY(sourceNames[index]);
				int position = 0;
				for(int item = 0; item < count; item++) {
					string[] parts = row.Vj(sourceNames[index], item).Split(new char[] { ';' });
					for(int part = 0; part < parts.Length; part++) {
						string value = parts[part].Trim();
						if(sourceNames[index].Equals("PartFilenames")) {
							row.cY(targetNames[index], StringUtil2.DQ(value, "\"", ""), position);
						}
						else {
							row.cY(targetNames[index], value, position);
						}
						position++;
					}
				}
			}
		}
		/// <summary>
		/// Joins the items of each source field with "; " into the target column. Items are wrapped
		/// in double quotes when the target is PartFilenames. A field with no items leaves its
		/// target untouched.
		/// </summary>
		protected internal void JoinMultiValues(RowItem row, string[] sourceNames, string[] targetNames) {
			for(int index = 0; index < sourceNames.Length; index++) {
				int count = row.RY(sourceNames[index]);
				string joined = "";
				if(count > 0) {
					for(int item = 0; item < count; item++) {
						if(joined.Length > 0) {
							joined += "; ";
						}
						if(targetNames[index].Equals("PartFilenames")) {
							joined = joined + "\"" + row.Vj(sourceNames[index], item) + "\"";
						}
						else {
							joined += row.Vj(sourceNames[index], item);
						}
					}
					row.VZ(targetNames[index], joined);
				}
			}
		}
		/// <summary>
		/// Replaces the table name with the "other:FullTableName" value from TypeMapper.w for both
		/// mailbox and destination. This is skipped entirely when query.t() is true.
		/// </summary>
		protected internal void ResolveMailboxNames() {
			if(query.t()) {
				return;
			}
			TableMetadata table = TypeMapper.w(dbCommand, MailboxName, true);
			string fullName = table.xV("other:FullTableName");
			properties.VZ("mailbox", fullName);
			string destination = properties.aZ("destination");
			if(StringUtil2.DZ(destination) == false) {
				TableMetadata destinationTable = TypeMapper.w(dbCommand, destination, true);
				string destinationName = destinationTable.xV("other:FullTableName");
				properties.VZ("destination", destinationName);
			}
		}
		protected internal string MailboxName = "";
		protected internal string PageCursor = "";
		protected internal string CountColumnName = "";
		protected internal bool IncludeMessageBody = false;
		protected internal bool DownloadAttachmentsRequested = false;
		protected internal MailFilter FilterBuilder = null;
		protected internal StatementKind OperationType;
		protected internal bool IsNotSearch = false;
		protected internal bool HasPageCursor = false;
		/// <summary>
		/// Eight index-aligned pairs. Each protocol field name at position i corresponds to the
		/// table column at the same position, in both directions of SplitMultiValues and
		/// JoinMultiValues.
		/// </summary>
		static MailMessageCommand() {
			AttachmentFieldNames = new string[] {
				"attachment", "AttachmentData", "InlineImage", "InlineImageData", "part:contenttype",
				"part:filename", "part:id", "part:size"};
			AttachmentPartNames = new string[] {
				"Attachments", "AttachmentData", "InlineImage", "InlineImageData", "PartContentTypes",
				"PartFilenames", "PartIds", "PartSizes"};
		}
	}
	/// <summary>
	/// Declares no members of its own, so everything it has comes from ConnectorBase2.
	/// </summary>
	internal class MailCommandProvider : ConnectorBase2 {
	}
}
