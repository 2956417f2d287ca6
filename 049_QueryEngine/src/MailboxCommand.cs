/*
 * Turns queries on mail tables into mail-server operations, and turns the rows the server returns
 * into table rows. The command classes call Initialize, choose an operation name in host and
 * options in parameters, store host under "operation", and then hand processor, parameters and
 * themselves to request.GU. Returned rows come back through Accept, which renames or fills columns
 * and ends each row with request.Nb. MailTableSchemaCommand and TableListCommand can also emit
 * rows directly with request.HA and request.Nb, without a server call. TableListCommand stores
 * each mailbox's untouched name under "other:FullTableName", and MailMessageCommand later looks up
 * that key to turn a table name back into a mailbox name.
 */
using System;
using System.Data;

namespace QueryEngine
{
	// Wraps reading and writing for the IMAP Mailbox table.
	internal class MailboxCommand : MailRequestProcessorBase, ICommand, IResultAcceptor
	{
		/// <summary>
		/// Set in Execute to true when query is null or its kind is Select. SelectMailboxAction
		/// reads it to pick the read branch on the IMAP path; without IMAP, Execute reads it to
		/// choose the fixed Inbox row.
		/// </summary>
		protected internal bool IsPop;

        /// <summary>
        /// Pairs sourceNames[i] with targetNames[i] and copies the row value across, so targetNames
        /// needs at least as many entries as sourceNames. A pair is skipped when StringUtil.yv
        /// reports true for the source value, or when both names match ignoring case, so a column
        /// is never written onto itself. With Accept's arrays, the driver's "messages" value goes
        /// to "MessagesCount".
        /// </summary>
        protected internal static void CopyMappedValues(ColumnSpec2 row, string[] sourceNames, string[] targetNames)
        {
            for (int index = 0; index < sourceNames.Length; index++)
            {
                if (!StringUtil.yv(row.eo(sourceNames[index])) && !sourceNames[index].ToLower().Equals(targetNames[index].ToLower()))
                {
                    row.HU(targetNames[index], row.eo(sourceNames[index]));
                }
            }
        }

        /// <summary>
        /// Returns an empty string; this command supplies no command text.
        /// </summary>
        public string GetCommandText()
        {
            string text = "";
            return text;
        }

        public void Execute(RequestContext2 context)
        {
            Initialize(context);
            // The null test comes first, so query.a() is never called on a null query.
            this.IsPop = query == null || query.a() == CommandKind.Select;
            // On the IMAP path SelectMailboxAction chooses host. Without IMAP, a Select gets one
            // fixed Inbox row with zero counts, closed with Nb before the server call, and any
            // other kind throws.
            if (usesImap)
            {
                SelectMailboxAction();
            }
            else if (this.IsPop)
            {
                request.HA("Id", "Inbox");
                request.HA("Mailbox", "Inbox");
                request.HA("MessagesCount", "0");
                request.HA("RecentMessagesCount", "0");
                request.Nb();
            }
            else {
                throw PopErrorCatalog.CreateException("Mailboxes", "POP does not support mailboxes. Only INBOX is available.", new object[0]);
            }
            // OnInitialized runs after the branch above, so the IMAP handler replaces processor
            // before request.GU receives it. host is then copied into "operation" and compared
            // with "popGetPart" through StringUtil.Qn to set isDisabled, which Accept checks
            // before calling RemoveBinaryParts.
            OnInitialized();
            parameters.HU("operation", host);
            isDisabled = StringUtil.Qn(host, "popGetPart");
            request.GU(processor, parameters, this);
        }

        /// <summary>
        /// Maps the query kind to a mailbox operation. Select goes to ConfigureSelect; Insert, or a
        /// query for which query.q() is true, creates a mailbox; Update renames; Delete deletes.
        /// Any other kind leaves host as it was. IsPop is tested first, which also keeps a null
        /// query away from query.a().
        /// </summary>
        protected internal void SelectMailboxAction()
        {
            if (this.IsPop)
            {
                ConfigureSelect();
            }
            else if (query.a() == CommandKind.Insert || query.q())
            {
                host = "imapCreateMailbox";
            }
            else if (query.a() == CommandKind.Update)
            {
                ConfigureRename();
            }
            else if (query.a() == CommandKind.Delete)
            {
                ConfigureDelete();
            }
        }

        /// <summary>
        /// Chooses between info on one mailbox and a mailbox listing, based on StringUtil.yv over
        /// the request's "Mailbox" value. The listing branch sets "searchcriteria" to StringUtil.Qs
        /// of that value with "*" as the second argument, and sets "outputMailboxOnly" to true.
        /// </summary>
        private void ConfigureSelect()
        {
            if (!StringUtil.yv(request.Qz("Mailbox")))
            {
                host = "imapGetMailboxInfo";
                parameters.HU("mailbox", request.Qz("Mailbox"));
            }
            else {
                host = "imapListMailboxes";
                parameters.HU("searchcriteria", StringUtil.Qs(request.Qz("Mailbox"), "*"));
                parameters.HU("outputMailboxOnly", "true");
            }
        }

        /// <summary>
        /// Rename needs a request "Mailbox" value and throws before host is set without one. The
        /// parameters' "Mailbox" becomes "newname" and their "Id" becomes "mailbox", so Id names
        /// the existing mailbox and Mailbox its new name.
        /// </summary>
        private void ConfigureRename()
        {
            if (StringUtil.yv(request.Qz("Mailbox")))
            {
                throw ErrorMessageCatalog.CreateError("Mailboxes", "You must specify a new mailbox name.", new object[0]);
            }
            host = "imapRenameMailbox";
            parameters.HU("newname", parameters.eo("Mailbox"));
            parameters.HU("mailbox", parameters.eo("Id"));
        }

        /// <summary>
        /// Delete uses imapDeleteMailbox in every case. The "mailbox" parameter is taken from "Id"
        /// only when StringUtil.yv reports true for the request's "Mailbox".
        /// </summary>
        private void ConfigureDelete()
        {
            host = "imapDeleteMailbox";
            if (StringUtil.yv(request.Qz("Mailbox")))
            {
                parameters.HU("mailbox", parameters.eo("Id"));
            }
        }

        /// <summary>
        /// Runs once for each row the server returns. When the query is an Insert and StringUtil.QX
        /// over "success" with false as its second argument is true, the row first gets the
        /// requested mailbox name. Then driver columns are mapped to table columns, binary parts
        /// are removed when isDisabled is set, and Nb closes the row.
        /// </summary>
        public void Accept(ColumnSpec2 row)
        {
            if (query != null && query.a() == CommandKind.Insert && StringUtil.QX(row.eo("success"), false))
            {
                row.HU("Mailbox", request.Qz("Mailbox"));
            }
            CopyMappedValues(row, this.ResultSourceNames, ResultColumnNames);
            if (isDisabled)
            {
                RemoveBinaryParts(row);
            }
            request.Nb();
        }

        /// <summary>
        /// Virtual. On the IMAP path it installs a new ImapOperationHandler; otherwise processor is
        /// left unchanged.
        /// </summary>
        protected internal virtual void OnInitialized()
        {
            if (usesImap)
            {
                processor = new ImapOperationHandler();
            }
        }


		#region Column def
		// What we call the columns.
		protected internal string[] ResultColumnNames = new string[]
		{   
			"Id",
			"MessagesCount",
			"RecentMessagesCount"
		};
		// What the driver calls the columns.
		protected internal string[] ResultSourceNames = new string[]
		{
			"mailbox",
			"messages",
			"recent"
		};
		#endregion
	}

    // Wraps reading and writing for the ImapMailMessage table.
    internal class MailMessageCommand : MailRequestProcessorBase, ICommand, IResultAcceptor {

        /// <summary>
        /// Driver-side part column names, paired by index with AttachmentTargetNames, so both
        /// arrays must keep the same length and order. Execute passes them to SetPartValues to
        /// split user values into driver columns, and Accept passes them to JoinPartValues to join
        /// driver values back into the user columns.
        /// </summary>
        protected internal static string[] AttachmentSourceNames = { "attachment",
	        "AttachmentData",
	        "InlineImage",
	        "InlineImageData",
	        "part:contenttype",
            "part:filename",
            "part:id",
            "part:size"
        };
        // What we call the columns.
        protected internal static string[] AttachmentTargetNames = { "Attachments",
	        "AttachmentData",
	        "InlineImage",
	        "InlineImageData",
	        "PartContentTypes",
            "PartFilenames",
            "PartIds",
            "PartSizes"
        };

        /// <summary>
        /// Table name from query.B().M(), set in Execute. ConfigureOptions sends it as "Mailbox",
        /// SetMailboxTableNames resolves it to a full name, and Accept writes it into each message
        /// row.
        /// </summary>
        protected internal string MailboxName = "";

        /// <summary>
        /// Set from SearchFilter.GetFolderName(). When StringUtil.yv rejects it, HasSearchCriteria
        /// becomes true and a Select is served as a mailbox-info request instead of a message
        /// listing.
        /// </summary>
        protected internal string FilterCriteria = "";
        /// <summary>
        /// Column that Accept fills with the message count on the mailbox-info path; taken from
        /// SearchFilter.GetMailbox().
        /// </summary>
        protected internal string CountColumnName = "";
        protected internal bool IncludeMessage = false;
        protected internal bool DownloadAttachments = false;
        protected internal ImapSearchBuilder SearchFilter = null;
        protected internal bool ShouldUpdateAffectedRows = false;
        protected internal bool HasSearchCriteria = false;
        /// <summary>
        /// Query kind cached in Execute and used by ConfigureImapAction and ConfigurePopAction to
        /// choose the operation.
        /// </summary>
        protected internal CommandKind ActionType;

        /// <summary>
        /// Returns null, while the other commands here return an empty string.
        /// </summary>
        public string GetCommandText() {
            string text = null;
            return text;
        }

        /// <summary>
        /// Builds the server request for a message-table query. The steps below run in a fixed
        /// order, because later steps read values that earlier ones write.
        /// </summary>
        public void Execute(RequestContext2 context) {
            Initialize(context);
            MailboxName = base.query.B().M();
            ShouldUpdateAffectedRows = base.query.a() != CommandKind.Select;
            // The search builder is told whether the service is Gmail. The service comes from
            // connection.Hb("EmailService") through StringUtil.Qs with "Gmail" as the second
            // argument, and is then compared with "Gmail" by StringUtil.Qn.
            string service = StringUtil.Qs(connection.Hb("EmailService"), "Gmail");
            bool isGmail = StringUtil.Qn(service, "Gmail");
            SearchFilter = new ImapSearchBuilder(isGmail);
            // The resolver is set before Translate is called, and every SearchFilter getter used
            // later in this method runs only after Translate.
            session = ColumnBinder.a(request, MailboxName);
            SearchFilter.SetResolver(session);
            SearchFilter.Translate(base.query);
            this.ActionType = base.query.a();
            this.IncludeMessage = base.query.a() == CommandKind.Select && StringUtil.QX(parameters.eo("IncludeMessage"), false);
            DownloadAttachments = StringUtil.QX(parameters.eo("DownloadAttachments"), false);
            bool savesAttachments;

            // DownloadAttachments may come from the parameters or from a "DownloadAttachments"
            // criterion in the query. In the second case it is written back to the parameters,
            // because ConfigurePaging, which runs later, reads only the parameters.
            if (!DownloadAttachments) {
                DownloadAttachments = StringUtil.QX(ColumnBinder.xb((ExpressionBase)base.query.B().bx(), "DownloadAttachments"), false);
                if (DownloadAttachments) {
                    parameters.HU("DownloadAttachments", "true");
                }
            }
            // IncludeMessage is recomputed here from the parameters, replacing the Select-only
            // value set above. As with DownloadAttachments, a value found only in the query
            // criteria is copied into the parameters for ConfigurePaging.
            this.IncludeMessage = StringUtil.QX(parameters.eo("IncludeMessage"), false);
            if (!this.IncludeMessage)
            {
                this.IncludeMessage = StringUtil.QX(ColumnBinder.xb((ExpressionBase)base.query.B().bx(), "IncludeMessage"), false);
                if (this.IncludeMessage) {
                    parameters.HU("IncludeMessage", "true");
                }
            }
            CountColumnName = SearchFilter.GetMailbox();
            FilterCriteria = SearchFilter.GetFolderName();
            HasSearchCriteria = !StringUtil.yv(FilterCriteria);
            // Saving attachments means DownloadAttachments is on and the query names an
            // AttachmentFolder. In that case the query is aborted when GetUnsupportedTerms().h()
            // is above zero.
            savesAttachments = DownloadAttachments && !StringUtil.yv(ColumnBinder.xb((ExpressionBase)base.query.B().bx(), "AttachmentFolder"));
            if (savesAttachments && SearchFilter.GetUnsupportedTerms().h() > 0) {
                throw ErrorMessageCatalog.CreateError("MailMessages", "Filters that can't be supported server-side should not be included in the criteria when downloading attachments.", new object[0]);
            }
            // ConfigureOptions sets "isgmailspecial", which ConfigureUpdate checks, so it must run
            // before the action builders. OnInitialized runs after them, because ConfigureSelect
            // may replace processor and clear usesImap.
            ConfigurePaging();
            ConfigureOptions();
            this.SetMailboxTableNames();
            if (base.usesImap)
            {
                ConfigureImapAction(parameters);
            }
            else {
                ConfigurePopAction(parameters);
            }
            SetPartValues(parameters, AttachmentSourceNames, AttachmentTargetNames);
            OnInitialized();
            parameters.HU("operation", host);
            // The same "popGetPart" test as in MailboxCommand; Accept removes binary parts when it
            // matches.
            isDisabled = StringUtil.Qn(host, "popGetPart");
            // Send defaults are filled only when processor is an SmtpSendMessage, for example the
            // PutResponseHandler that ConfigureSend installs.
            if (processor is SmtpSendMessage) {
                ApplySendDefaults();
            }
            request.GU(processor, parameters, this);
        }

        /// <summary>
        /// On the IMAP path, swaps a PopOperationHandler processor for a new ImapOperationHandler.
        /// Any processor that is not a PopOperationHandler is kept, such as the MailboxCommand set
        /// by ConfigureSelect, where usesImap is also cleared.
        /// </summary>
        protected internal virtual void OnInitialized()
        {
            if (processor is PopOperationHandler && base.usesImap)
            {
                processor = new ImapOperationHandler();
            }
        }

        private void ApplySendDefaults()
        {
            SetDefault("importance", "UNSPECIFIED");
            SetDefault("priority", "UNSPECIFIED");
            SetDefault("sensitivity", "UNSPECIFIED");
            SetDefault("useipv6", "false");
            SetDefault("charset", "UTF-8");
        }

        /// <summary>
        /// Writes StringUtil.Qs of the current parameter value and defaultValue back under the same
        /// name. ApplySendDefaults uses it for five SMTP options.
        /// </summary>
        private void SetDefault(string name, string defaultValue)
        {
            parameters.HU(name, StringUtil.Qs(parameters.eo(name), defaultValue));
        }

        /// <summary>
        /// ItemsPerPage is taken from the parameters, then from the query's criteria with "1000" as
        /// the Qs second argument. It is then set to "25" whenever IncludeMessage or
        /// DownloadAttachments is on in the parameters, overriding both sources.
        /// </summary>
        private void ConfigurePaging()
        {
            string itemsPerPage = StringUtil.Qs(parameters.eo("ItemsPerPage"), null);
            string nextPage;
            if (StringUtil.yv(itemsPerPage))
            {
                itemsPerPage = StringUtil.Qs(ColumnBinder.xb((ExpressionBase)base.query.B().bx(), "ItemsPerPage"), "1000");
            }
            if (StringUtil.QX(parameters.eo("IncludeMessage"), false) || StringUtil.QX(parameters.eo("DownloadAttachments"), false))
            {
                itemsPerPage = "25";
            }
            parameters.HU("ItemsPerPage", itemsPerPage);
            // "rows@next" is the token Accept builds as nextpageindex, or as
            // nextpageindex;messagestolist. The token is passed to StringUtil2.C and StringUtil2.S
            // together with the index of its first ";" to fill "startpageindex" and
            // "messagestolist" respectively. A token without ";" goes whole to "startpageindex".
            nextPage = parameters.eo("rows@next");
            if (!StringUtil.yv(nextPage))
            {
                if (nextPage.Contains(";"))
                {
                    parameters.HU("startpageindex", StringUtil2.C(nextPage, 0, nextPage.IndexOf(";")));
                    parameters.HU("messagestolist", StringUtil2.S(nextPage, nextPage.IndexOf(";") + 1));
                }
                else {
                    parameters.HU("startpageindex", nextPage);
                }
            }
        }

        /// <summary>
        /// The service name is compared through StringUtil.Qn with "gmail" and "outlook". Only
        /// "gmail" sets "isgmailspecial", which ConfigureUpdate requires for label updates. The
        /// lines after the branch rewrite each option as the string form of StringUtil.QX over its
        /// current value, so for the Show options they see any FALSE written here.
        /// </summary>
        private void ConfigureOptions()
        {
            string service = parameters.eo("EmailService");
            string id;
            if (StringUtil.Qn(service, "gmail"))
            {
                parameters.HU("isgmailspecial", "true");
            }
            else if (StringUtil.Qn(service, "outlook"))
            {
                parameters.HU("isoutlookspecial", "true");
                parameters.HU("ShowLabels", "FALSE");
                parameters.HU("ShowThreadId", "FALSE");
            }
            else {
                parameters.HU("ShowLabels", "FALSE");
                parameters.HU("ShowThreadId", "FALSE");
                parameters.HU("ShowMsgID", "FALSE");
            }
            parameters.HU("Mailbox", MailboxName);
            parameters.HU("uidmode", "" + StringUtil.QX(parameters.eo("uidmode"), false));
            parameters.HU("IsHTML", "" + StringUtil.QX(parameters.eo("IsHTML"), true));
            parameters.HU("ShowLabels", "" + StringUtil.QX(parameters.eo("ShowLabels"), true));
            parameters.HU("ShowThreadId", "" + StringUtil.QX(parameters.eo("ShowThreadId"), true));
            parameters.HU("ShowMsgId", "" + StringUtil.QX(parameters.eo("ShowMsgId"), true));
            parameters.HU("Overwrite", "" + StringUtil.QX(parameters.eo("Overwrite"), false));
            // maxitems is sent only for a positive row limit; a query without a limit adds no cap.
            if (SearchFilter.GetRowLimit() > 0)
            {
                parameters.HU("maxitems", StringUtil.cd(SearchFilter.GetRowLimit()));
            }
            // Sort and search criteria are sent only on the IMAP path; POP selection is built by
            // ConfigurePopAction.
            if (base.usesImap)
            {
                parameters.HU("sortcriteria", SearchFilter.GetOrderBy());
                parameters.HU("searchcriteria", SearchFilter.GetWhereClause());
            }
            // The "id" parameter is written unconditionally from the query's "id" criterion.
            id = ColumnBinder.xb((ExpressionBase)base.query.B().bx(), "id");
            parameters.HU("id", id);
        }

        /// <summary>
        /// Handles three cases in order: a mailbox-count row when HasSearchCriteria is set, a row
        /// carrying only a message id when query.q() is true, and otherwise a message row. Every
        /// path ends with request.Nb.
        /// </summary>
        public void Accept(ColumnSpec2 row) {
            string messageId;
            if (HasSearchCriteria)
            {
                // Writes the count into CountColumnName; StringUtil.Qs receives "messagecount"
                // first and "unreadmessagecount" second.
                row.HU(CountColumnName, StringUtil.Qs(row.eo("messagecount"), row.eo("unreadmessagecount")));
            }
            else if (base.query.q())
            {
                // Only the "messageid" value is carried into the output, after
                // request.Ns().eF(null) is called.
                messageId = row.eo("messageid");
                request.Ns().eF(null);
                request.HA("messageid", messageId);
            }
            else {
                // Placeholder text is written for the body and headers when StringUtil.yv reports
                // true for the fetched value and IncludeMessage is off, so those columns tell the
                // reader how to get the content.
                row.HU("Mailbox", MailboxName);
                if (StringUtil.yv(row.eo("body")) && !this.IncludeMessage)
                {
                    row.HU("MessageBody", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
                }
                else {
                    row.HU("MessageBody", row.eo("body"));
                }
                if (StringUtil.yv(row.eo("headers")) && !this.IncludeMessage)
                {
                    row.HU("Headers", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
                }
                // AttachmentData keeps its value only when IncludeMessage is on and either row.em
                // reports AttachmentData items or DownloadAttachments is on. Every other case gets
                // the placeholder.
                if (!((row.em("AttachmentData") != 0 || this.DownloadAttachments) && this.IncludeMessage))
                {
                    row.HU("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
                }
                // Builds the paging token that ConfigurePaging reads on the next call:
                // nextpageindex alone, or nextpageindex, ";" and messagestolist. For example, "3"
                // and "17,18" give "3;17,18".
                if (!StringUtil.yv(row.eo("nextpageindex")))
                {
                    if (!StringUtil.yv(row.eo("messagestolist")))
                    {
                        row.HU("rows@next", row.eo("nextpageindex") + ";" + row.eo("messagestolist"));
                    }
                    else {
                        row.HU("rows@next", row.eo("nextpageindex"));
                    }
                }
                // Joins the multi-valued driver part columns into the user's semicolon-separated
                // columns. This happens before binary parts may be removed and before the
                // affected-rows row is emitted.
                JoinPartValues(row, AttachmentSourceNames, AttachmentTargetNames);
                if (isDisabled)
                {
                    RemoveBinaryParts(row);
                }
                if (ShouldUpdateAffectedRows)
                {
                    AddAffectedRowsResult(row);
                }
            }
            request.Nb();
        }

        private void AddAffectedRowsResult(ColumnSpec2 row)
        {
            ColumnSpec2 saved = request.Nx();
            if (row.NN())
            {
                saved.eb(true);
            }
            StringUtil.Sj(request.Ns(), saved, false);
            request.Ns().eF("*");
            request.HA("@affectedrows", "1");
            request.Nb();
            StringUtil.Sj(saved, request.Ns(), false);
        }

        /// <summary>
        /// Chooses the IMAP operation from ActionType. Insert, or a query for which query.q() is
        /// true, goes to ConfigureSend. Delete needs an "Id" criterion and throws without one. Any
        /// other kind leaves host unchanged.
        /// </summary>
        private void ConfigureImapAction(ColumnSpec2 values)
        {
            if (this.ActionType == CommandKind.Select)
            {
                ConfigureSelect(values);
            }
            else if (this.ActionType == CommandKind.Insert || base.query.q())
            {
                ConfigureSend(values);
            }
            else if (this.ActionType == CommandKind.Update)
            {
                this.ConfigureUpdate(values);
            }
            else if (this.ActionType == CommandKind.Delete)
            {
                if (StringUtil.yv(ColumnBinder.xb((ExpressionBase)base.query.B().bx(), "Id")))
                {
                    throw ErrorMessageCatalog.CreateError("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
                }
                host = "imapDelete";
            }
        }

        /// <summary>
        /// Reads Labels, Flags and Mailbox through ColumnBinder.xy from query.B().bF() and turns
        /// the one that is given into a label, flag or move operation. It throws when none of them
        /// is given.
        /// </summary>
        private void ConfigureUpdate(ColumnSpec2 values)
        {
            string labels = ColumnBinder.xy(base.query.B().bF(), "Labels");
            string flags = ColumnBinder.xy(base.query.B().bF(), "Flags");
            // The three tests together pass only when at most one of Labels, Flags and
            // Mailbox is given; any two together fail at least one test, so such an
            // update is rejected below.
            bool singleTarget = (StringUtil.yv(labels) || StringUtil.yv(flags))
                && (StringUtil.yv(ColumnBinder.xy(base.query.B().bF(), "Mailbox")) || StringUtil.yv(labels))
                && (StringUtil.yv(ColumnBinder.xy(base.query.B().bF(), "Mailbox")) || StringUtil.yv(flags));
            TextBuilder builder;
            if (!singleTarget)
            {
                throw ErrorMessageCatalog.CreateError("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.", new object[0]);
            }
            // Labels are allowed only when ConfigureOptions set "isgmailspecial", that is, for a
            // "gmail" service. The parts StringUtil.Af returns for "," are rejoined with single
            // spaces and sent with operationType "replace".
            if (!StringUtil.yv(labels))
            {
                if (!StringUtil.QX(values.eo("isgmailspecial"), false))
                {
                    throw ErrorMessageCatalog.CreateError("MailMessages", "This feature is limited to use with Google only.", new object[0]);
                }
                values.HU("operationType", "replace");
                builder = new TextBuilder();
                string labelList = ColumnBinder.xy(base.query.B().bF(), "labels");
                string[] labelParts = StringUtil.Af(labelList, ",");
                for (int index = 0; index < labelParts.Length; index++)
                {
                    builder.NV((builder.k() == 0 ? "" : " ") + labelParts[index]);
                }
                values.HU("labels", builder.ToString());
                host = "imapSetLabels";
            }
            else if (!StringUtil.yv(flags))
            {
                // Each part StringUtil.Af returns for "," gets a leading backslash, and the parts
                // are separated by single spaces; for example, parts Seen and Flagged give \Seen
                // \Flagged.
                values.HU("operationType", "replace");
                string flagList = ColumnBinder.xy(base.query.B().bF(), "flags");
                string[] flagParts = StringUtil.Af(flagList, ",");
                builder = new TextBuilder();
                for (int index = 0; index < flagParts.Length; index++)
                {
                    builder.NV((builder.k() == 0 ? "" : " ") + "\\" + flagParts[index]);
                }
                values.HU("flags", builder.ToString());
                host = "imapSetFlags";
            }
            else if (!StringUtil.yv(ColumnBinder.xy(base.query.B().bF(), "Mailbox")))
            {
                // A move takes the new mailbox from the Mailbox value and the current one from the
                // "Table" parameter, and needs both plus "Id". Each name is then replaced by what
                // ColumnBinder.O(...).LookupValue returns for "other:FullTableName", the key
                // TableListCommand.Accept writes for each mailbox.
                host = "imapMoveEmails";
                values.HU("destination", ColumnBinder.xy(base.query.B().bF(), "Mailbox"));
                values.HU("Mailbox", values.eo("Table"));
                if (StringUtil.yv(values.eo("Mailbox")) || StringUtil.yv(values.eo("Id")))
                {
                    throw ErrorMessageCatalog.CreateError("MailMessages", "You must specify both the the Message Id of the message you want to move.", new object[0]);
                }
                values.HU("destination",
                    ColumnBinder.O(request, values.eo("destination"), true).LookupValue("other:FullTableName"));
                values.HU("Mailbox",
                    ColumnBinder.O(request, values.eo("Mailbox"), true).LookupValue("other:FullTableName"));
            }
            else {
                throw ErrorMessageCatalog.CreateError("MailMessages", "You cannot update this column.", new object[0]);
            }
        }

        /// <summary>
        /// Gives StringUtil.Qs the value ColumnBinder.xy finds for name in query.B().bF() and then
        /// the same-named parameter. ConfigureSend reads every message field this way.
        /// </summary>
        private string GetValue(string name)
        {
            string value = StringUtil.Qs(ColumnBinder.xy(base.query.B().bF(), name), parameters.eo(name));
            return value;
        }

        /// <summary>
        /// Maps an Insert to either an SMTP send or an IMAP put. At least one of To, cc and bcc
        /// must be set, together with a Subject or a Mailbox, and MessageBody is required. Both
        /// checks run after the attachment values are copied into values.
        /// </summary>
        private void ConfigureSend(ColumnSpec2 values) {
            string to = GetValue("To");
            string cc = GetValue("cc");
            string bcc = GetValue("bcc");
            string subject = GetValue("Subject");
            string mailbox = GetValue("Mailbox");
            string body = GetValue("MessageBody");
            values.HU("Attachment", StringUtil.Qs(GetValue("Attachments"), values.eo("Attachment")));
            values.HU("AttachmentData", StringUtil.Qs(GetValue("AttachmentData"), values.eo("AttachmentData")));
            bool isHtml = StringUtil.QX(GetValue("IsHTML"), false);
            bool hasRecipients = !StringUtil.yv(to) || !StringUtil.yv(cc) || !StringUtil.yv(bcc);
            string bodyKey;
            if (!(hasRecipients && (!StringUtil.yv(subject) || !StringUtil.yv(mailbox))))
            {
                throw ErrorMessageCatalog.CreateError("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", new object[0]);
            }
            if (StringUtil.yv(body))
            {
                throw ErrorMessageCatalog.CreateError("MailMessages", "You must specify a MessageBody.", new object[0]);
            }
            values.HU("To", StringUtil.Fd(to, ";", ","));
            values.HU("cc", StringUtil.Fd(cc, ";", ","));
            values.HU("bcc", StringUtil.Fd(bcc, ";", ","));
            // IsHTML decides whether the body is sent under "html" or under "text".
            bodyKey = (isHtml ? "html" : "text");
            values.HU(bodyKey, body);
            // Trace: with recipients, a subject and IMAP, the inner test is false, so a new
            // PutResponseHandler sends the message; without IMAP it is always sent that way.
            // Because validation already requires recipients, the else branch is reached only on
            // IMAP with no subject, and it picks "imapPut" when StringUtil.yv reports false for
            // Mailbox.
            if (!((!hasRecipients || StringUtil.yv(subject)) && base.usesImap))
            {
                processor = new PutResponseHandler();
            }
            else if (!StringUtil.yv(mailbox))
            {
                host = "imapPut";
            }
            values.HU("subject", subject);
            // The copied attachment lists are split into per-item values, and then the counts are
            // compared. AttachmentData may have no items, but when it has some, its count must
            // equal Attachment's: 2 names with 1 data item throw, while 2 names with none pass.
            SetPartValues(values, new string[] { "attachment" }, new string[] { "Attachment" });
            SetPartValues(values, new string[] { "attachmentData" }, new string[] { "AttachmentData" });
            if (values.em("Attachment") != values.em("AttachmentData") && values.em("AttachmentData") > 0)
            {
                throw ErrorMessageCatalog.CreateError("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.", new object[0]);
            }
        }

        /// <summary>
        /// Three read routes. With HasSearchCriteria, the query becomes a mailbox-info request run
        /// by a MailboxCommand, with usesImap cleared so OnInitialized keeps that processor. With
        /// an id list or a SearchCriteria parameter it runs imapSearch over messagestolist;
        /// otherwise it lists messages.
        /// </summary>
        private void ConfigureSelect(ColumnSpec2 values)
        {
            string idList;
            if (HasSearchCriteria)
            {
                values.HU("Id", MailboxName);
                host = "emailadoMailboxes";
                base.usesImap = false;
                processor = new MailboxCommand();
            }
            else if (!(StringUtil.yv(SearchFilter.GetIdList()) && StringUtil.yv(values.eo("SearchCriteria"))))
            {
                idList = SearchFilter.GetIdList();
                // IncludeMessage is recomputed here from the id list, replacing the value Execute
                // settled. It is true only when StringUtil.yv and StringUtil.FY(idList, ",",
                // false) both report false, and is then also sent as "TRUE".
                this.IncludeMessage = !StringUtil.yv(idList) && !StringUtil.FY(idList, ",", false);
                if (this.IncludeMessage)
                {
                    values.HU("IncludeMessage", "TRUE");
                }
                values.HU("messagestolist", idList);
                host = "imapSearch";
            }
            else {
                host = "imapListMessages";
            }
        }

        /// <summary>
        /// POP handles Select, Delete, and Insert (or query.q()); anything else throws. For Select,
        /// an id list that passes the same test as the IMAP search sets startid, limits the result
        /// to one item and turns on IncludeMessage. Inserts reuse ConfigureSend, which always
        /// installs PutResponseHandler here because usesImap is false.
        /// </summary>
        private void ConfigurePopAction(ColumnSpec2 values)
        {
            string idList;
            if (this.ActionType == CommandKind.Select)
            {
                idList = SearchFilter.GetIdList();
                if (!StringUtil.yv(idList) && !StringUtil.FY(idList, ",", false))
                {
                    values.HU("startid", idList);
                    values.HU("maxitems", "1");
                    values.HU("IncludeMessage", "TRUE");
                    this.IncludeMessage = true;
                }
                host = "popListMessages";
            }
            else if (this.ActionType == CommandKind.Delete)
            {
                idList = ColumnBinder.xb((ExpressionBase)base.query.B().bx(), "Id");
                if (StringUtil.yv(idList))
                {
                    throw PopErrorCatalog.CreateException("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
                }
                host = "popDelete";
            }
            else if (this.ActionType == CommandKind.Insert || base.query.q())
            {
                ConfigureSend(values);
            }
            else {
                throw PopErrorCatalog.CreateException("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.", new object[0]);
            }
        }
        
        /// <summary>
        /// For each item of sourceNames[i] read through row.HN, splits the value at ";" and writes
        /// the trimmed pieces to targetNames[i] through row.Iy at a running position. Items "a.txt;
        /// b.pdf" and "c.png" give positions 0, 1 and 2. Execute passes the driver names as
        /// targetNames, so values move from user columns to driver columns. For the source
        /// "PartFilenames", each piece first goes through StringUtil.Fd with a double quote and an
        /// empty string, matching the quotes JoinPartValues puts around filenames.
        /// </summary>
        protected internal void SetPartValues(ColumnSpec2 row, string[] targetNames, string[] sourceNames)
        {
            for (int index = 0; index < targetNames.Length; index++)
            {
                int count = row.em(sourceNames[index]);
                int position = 0;
                for (int item = 0; item < count; item++)
                {
                    string joined = row.HN(sourceNames[index], item);
                    string[] parts = joined.Split(new char[] { ';' });
                    for (int part = 0; part < parts.Length; part++)
                    {
                        string value = parts[part].Trim();
                        if (sourceNames[index].Equals("PartFilenames"))
                        {
                            row.Iy(targetNames[index], StringUtil.Fd(value, "\"", ""), position);
                        }
                        else {
                            row.Iy(targetNames[index], value, position);
                        }
                        position++;
                    }
                }
            }
        }
        
        /// <summary>
        /// For each source column with items, joins its row.HN values with "; " and writes the
        /// result to the paired target; a column with zero items leaves its target unwritten. For
        /// the target "PartFilenames" each value is wrapped in double quotes, so a.txt and b.pdf
        /// give "a.txt"; "b.pdf".
        /// </summary>
        protected internal void JoinPartValues(ColumnSpec2 row, string[] sourceNames, string[] targetNames)
        {
            for (int index = 0; index < sourceNames.Length; index++)
            {
                int count = row.em(sourceNames[index]);
                string joined = "";
                if (count > 0)
                {
                    for (int item = 0; item < count; item++)
                    {
                        if (joined.Length > 0)
                        {
                            joined += "; ";
                        }
                        if (targetNames[index].Equals("PartFilenames"))
                        {
                            joined = joined + "\"" + row.HN(sourceNames[index], item) + "\"";
                        }
                        else {
                            joined += row.HN(sourceNames[index], item);
                        }
                    }
                    row.HU(targetNames[index], joined);
                }
            }
        }

        /// <summary>
        /// Skipped when query.q() is true. Otherwise "mailbox" is set to what
        /// ColumnBinder.O(...).LookupValue returns for "other:FullTableName", and the same is done
        /// for a "destination" parameter that StringUtil.yv does not reject.
        /// </summary>
        protected internal void SetMailboxTableNames()
        {
            CacheKey mailboxKey;
            string fullName, destination;
            CacheKey destinationKey;
            string destinationName;
            if (!base.query.q())
            {
                mailboxKey = ColumnBinder.O(request, MailboxName, true);
                fullName = mailboxKey.LookupValue("other:FullTableName");
                parameters.HU("mailbox", fullName);
                destination = parameters.eo("destination");
                if (!StringUtil.yv(destination))
                {
                    destinationKey = ColumnBinder.O(request, destination, true);
                    destinationName = destinationKey.LookupValue("other:FullTableName");
                    parameters.HU("destination", destinationName);
                }
            }
        }
        
    }

    // Sends a message over SMTP.
    internal class PutResponseHandler : SmtpSendMessage
    {
        /// <summary>
        /// Returns an empty description.
        /// </summary>
        public override string DescribeInputs()
        {
            string text = "";
            return text;
        }
    }

	// Lists the columns of the mail message table.
	internal class MailTableSchemaCommand : MailRequestProcessorBase, ICommand
	{
        /// <summary>
        /// Catalog and schema names copied onto every column row; Execute sets them from
        /// connection.Hb() and connection.Hw().
        /// </summary>
        public string BaseCatalogName, BaseSchemaName;
        public string GetCommandText() {
            string text = "";
            return text;
        }

        /// <summary>
        /// Writes one schema row: each ColumnDefinition field under its column name, with booleans
        /// in string form, Category under FilterTypeKey and IsSearchable under SplitFilterKey. Nb
        /// then closes the row.
        /// </summary>
        private void AddColumn(ColumnDefinition column)
        {
            request.HA("TableName", column.TableName);
            request.HA("ColumnName", column.ColumnName);
            request.HA("DataTypeName", column.DataTypeName);
            request.HA("IsReadOnly", "" + column.IsReadOnly);
            request.HA("IsKey", "" + column.IsKey);
            request.HA("ColumnSize", column.ColumnSize);
            request.HA("Description", column.Description);
            request.HA("Values", column.Values);
            request.HA(MailRequestProcessorBase.FilterTypeKey, column.Category);
            request.HA(MailRequestProcessorBase.SplitFilterKey, "" + column.IsSearchable);
            request.HA("IsPseudoColumn", "" + column.IsPseudoColumn);
            request.HA("BaseSchemaName", BaseSchemaName);
            request.HA("BaseCatalogName", BaseCatalogName);
            request.Nb();
        }

		/// <summary>
		/// Emits a fixed column list for the table named by the request's "tablename", in the order
		/// written. Message fields come first, with Id as the only key, followed by the pseudo
		/// columns.
		/// </summary>
		public void Execute (RequestContext2 context)
		{
			Initialize(context);
			string tableName = request.Qz("tablename");
            // connection is reassigned from request.eG("connection") after Initialize, and the
            // catalog and schema names are read from that object.
            connection = (AdapterOptions)request.eG("connection");
            BaseCatalogName = connection.Hb();
            BaseSchemaName = connection.Hw();
			ColumnDefinition column = new ColumnDefinition("Id", tableName, "string", true, true, null, "The primary key of the table.", null, null, false, false);
			AddColumn(column);
			column = new ColumnDefinition("Mailbox", tableName, "string", false, false, null, "The current mailbox that the item is listed in. Updating this value will move the message to a new mailbox.", null, null, false, false);
			AddColumn(column);
            column = new ColumnDefinition("Subject", tableName, "string", false, false, null, "The subject of the current message.", null, "basic", false, false);
            AddColumn(column);
            column = new ColumnDefinition("FullFrom", tableName, "string", true, false, null, "The sender name and email address of the current message.", null, null, false, false);
            AddColumn(column);
            // Only From, To, CC and BCC are marked searchable, and only MessageBody and
            // AttachmentData carry a size.
            column = new ColumnDefinition("From", tableName, "string", true, false, null, "The sender email address of the current message.", null, "basic", true, false);
            AddColumn(column);
            column = new ColumnDefinition("FullTo", tableName, "string", true, false, null, "A semicolon-separated list of the names and email addresses of the recipients.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("To", tableName, "string", false, false, null, "A semicolon-separated list of the email addresses of the recipients.", null, "basic", true, false);
            AddColumn(column);
            column = new ColumnDefinition("FullCC", tableName, "string", true, false, null, "A semicolon-separated list of the names and email addresses of the CCed recipients.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("CC", tableName, "string", false, false, null, "A semicolon-separated list of the email addresses of the CCed recipients.", null, "basic", true, false);
            AddColumn(column);
            column = new ColumnDefinition("FullBCC", tableName, "string", true, false, null, "A semicolon-separated list of the names and email addresses of the BCCed recipients. This field is only applicable for sent mail.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("BCC", tableName, "string", false, false, null, "A semicolon-separated list of the  email addresses of the BCCed recipients. This field is only applicable for sent mail.", null, "basic", true, false);
            AddColumn(column);
            column = new ColumnDefinition("Date", tableName, "datetime", true, false, null, "The date and time the current message was sent.", null, "imap", false, false);
            AddColumn(column);
            column = new ColumnDefinition("MessageBody", tableName, "string", false, false, "65536", "The message body. This field can only be set if you specify a single Id in SELECT.", null, "basic", false, false);
            AddColumn(column);
            column = new ColumnDefinition("Attachments", tableName, "string", false, false, null, "A semicolon-separated list of the attachment file names (with the path specified if reading from a file) included in the message.", null, "imap", false, false);
            AddColumn(column);
            column = new ColumnDefinition("AttachmentData", tableName, "string", false, false, "10000", "A semicolon-separated list of the base-64-encoded attachment data included in the message. The file name in the Attachments field must also be specified to use this field.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("Size", tableName, "int", true, false, null, "The size in bytes of the current message.", null, "imap", false, false);
            AddColumn(column);
            // Flags is the only column with an allowed-values list; ConfigureUpdate prefixes each
            // given flag with a backslash.
            column = new ColumnDefinition("Flags", tableName, "string", false, false, null, "The flags set on the current message.", "ANSWERED,DELETED,DRAFT,FLAGGED,NEW,OLD,RECENT,SEEN,UNANSWERED,UNDELETED,UNDRAFT,UNFLAGGED,UNSEEN", "imap", false, false);
            AddColumn(column);
            column = new ColumnDefinition("Labels", tableName, "string", false, false, null, "The labels of the message, separated by spaces. Gmail treats labels as mailboxes.", null, "imap", false, false);
            AddColumn(column);
            column = new ColumnDefinition("ThreadId", tableName, "string", true, false, null, "The Gmail thread Id associated with the current message. Several messages may have the same thread Id.", null, "imap", false, false);
            AddColumn(column);
            column = new ColumnDefinition("MsgId", tableName, "string", true, false, null, "The message Id associated with the current message. For Gmail, this is a globally unique Id assigned by Google separate from the IMAP Id/UID.", null, "imap", false, false);
            AddColumn(column);
            column = new ColumnDefinition("PartIds", tableName, "string", true, false, null, "The Id of the message part.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("PartFilenames", tableName, "string", true, false, null, "The file name of the message part.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("PartContentTypes", tableName, "string", true, false, null, "The content type of the message part.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("PartSizes", tableName, "string", true, false, null, "The size of the message part.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("Headers", tableName, "string", true, false, null, "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("AttachmentHeaders", tableName, "string", true, false, null, "The message headers for the specified mail message. This field is only available if you specify a single Id in SELECT.", null, null, false, false);
            AddColumn(column);
            column = new ColumnDefinition("ContentIds", tableName, "string", true, false, null, "The content id headers for the specified mail message. This field is only available if you specify a single Id in SELECT.", null, null, false, false);
            AddColumn(column);
            // From here on, every column is a pseudo column with an empty description. Several of
            // them, such as ItemsPerPage, IncludeMessage, DownloadAttachments and
            // AttachmentFolder, are read by MailMessageCommand from its parameters or query
            // criteria.
            column = new ColumnDefinition("SearchCriteria", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("ItemsPerPage", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("IsHTML", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("Importance", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("Priority", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("Sensitivity", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("DeliveryNotification", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("ReadReceipt", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("ShowLabels", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("ShowThreadId", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("ShowMsgId", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("UIDMode", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("HasAttachments", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("DownloadAttachments", tableName, "string", false, false, null, "", null, "basic", false, true);
            AddColumn(column);
            column = new ColumnDefinition("AttachmentFolder", tableName, "string", false, false, null, "", null, "basic", false, true);
            AddColumn(column);
            column = new ColumnDefinition("EMLFolder", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("Overwrite", tableName, "string", false, false, null, "", null, "imap", false, true);
            AddColumn(column);
            column = new ColumnDefinition("IncludeMessage", tableName, "string", false, false, null, "", null, "basic", false, true);
			AddColumn(column);
		}

        #region Column definition
        /// <summary>
        /// Holds one schema row. The constructor is positional, in this order: name, table, type,
        /// read-only, key, size, description, allowed values, category, searchable, pseudo. It
        /// overwrites every field default, so swapping two same-typed arguments silently changes
        /// the emitted schema.
        /// </summary>
        internal sealed class ColumnDefinition
        {
            public string ColumnName = "";
            public string TableName = "";
            public string DataTypeName = "";
            public bool IsReadOnly = true;
            public bool IsKey = false;
            public string ColumnSize = "";
            public string Description = "";
            public string Values = "";
            public string Category = "";
            public bool IsSearchable = false;
            public bool IsPseudoColumn = false;

            // Constructor.
            public ColumnDefinition(string columnName, string tableName, string dataTypeName, bool isReadOnly, bool isKey, string columnSize, string description, string values, string category, bool isSearchable, bool isPseudoColumn) {
                ColumnName = columnName;
                TableName = tableName;
                DataTypeName = dataTypeName;
                IsReadOnly = isReadOnly;
                IsKey = isKey;
                ColumnSize = columnSize;
                Description = description;
                Values = values;
                Category = category;
                IsSearchable = isSearchable;
                IsPseudoColumn = isPseudoColumn;
            }
        }
        #endregion
	}

    // Lists the mailboxes as tables.
    internal class TableListCommand : MailRequestProcessorBase, ICommand, IResultAcceptor {

        /// <summary>
        /// Schema and catalog names added to every table row; set only when Execute gets past
        /// ColumnBinder.xJ.
        /// </summary>
        protected internal string BaseSchemaName;
        protected internal string BaseCatalogName;
        public string GetCommandText() {
            string text = "";
            return text;
        }

        /// <summary>
        /// Does nothing unless ColumnBinder.xJ(context) is true. Table names come from a
        /// "TableName" parameter, else from every entry of "Tables", else from the server. In the
        /// last case "Action" is set to "SysTables" and the mailbox handler runs with this command
        /// as acceptor, so each mailbox row arrives in Accept.
        /// </summary>
        public void Execute (RequestContext2 context)
		{
            if (ColumnBinder.xJ(context)) {
                Initialize(context);
                BaseSchemaName = connection.Hw();
                BaseCatalogName = connection.Hb();
                if (parameters.em("TableName") > 0)
                {
                    request.HA("TableName", parameters.eo("TableName"));
                    request.Nb();
                }
                else if (parameters.em("Tables") > 0)
                {
                    for (int index = 0; index < parameters.em("Tables"); index++)
                    {
                        request.HA("TableName", parameters.HN("Tables", index));
                        request.Nb();
                    }
                }
                else {
                    parameters.HU("Action", "SysTables");
                    request.GU(CreateMailboxHandler(), parameters, this);
                }
            }
		}
        
        /// <summary>
        /// A row is dropped when it has no mailbox, or when StringUtil2.k with "[Gmail]" is true
        /// for it. The table name is the mailbox passed through StringUtil.Fd with "[" and then
        /// with "]", each time with an empty string, while the untouched name is kept under
        /// "other:FullTableName" for later lookups by MailMessageCommand.
        /// </summary>
        public void Accept(ColumnSpec2 row)
        {
            string mailbox = GetMailboxName(row);
            string tableName;
            if (mailbox != null && !StringUtil2.k(mailbox, "[Gmail]")) {
                tableName = StringUtil.Fd(mailbox, "[", "");
                tableName = StringUtil.Fd(tableName, "]", "");
                request.HA("TableName", tableName);
                request.HA("other:FullTableName", mailbox);
                request.HA("TableType", "TABLE");
                request.HA("BaseSchemaName", BaseSchemaName);
                request.HA("BaseCatalogName", BaseCatalogName);
                request.Nb();
            }
        }

        /// <summary>
        /// Virtual; returns the row's "Mailbox" value, or null when there is none.
        /// </summary>
        protected internal virtual string GetMailboxName(ColumnSpec2 row)
        {
            string mailbox = row.eo("Mailbox");
            return mailbox;
        }

        /// <summary>
        /// Virtual factory for the handler Execute runs to list mailboxes; returns a new
        /// MailboxCommand.
        /// </summary>
        protected internal virtual ICommand CreateMailboxHandler()
        {
            ICommand handler = new MailboxCommand();
            return handler;
        }
    }
}
