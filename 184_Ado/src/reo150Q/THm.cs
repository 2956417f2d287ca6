/*
 * Prepares and finishes mail message operations over IMAP or POP. Of runs before the operation: it
 * restores paging state from rows@next, decides whether the account counts as Gmail, normalizes
 * flag inputs, merges query values through THd.p, then chooses S and Q from this.y and o. Ox then
 * runs on each returned row, filling either the count or the Mailbox, placeholder texts, a new
 * rows@next token and the joined part columns. The includeMessage, downloadAttachments, mailbox
 * and countType fields carry decisions from Of to Ox, so Of must run first on the same instance.
 */
using System;

namespace reo150Q {
    class THm : THw {

        protected internal override void Of(Twg input) {
            // rows@next holds the token Ox writes: a page index, then optionally ";" and the
            // message list. "2;5,6,7" gives startpageindex "2" and messagestolist "5,6,7"; a token
            // with no ";" is used whole as startpageindex.
            string nextPage = input.GetAttr("rows@next");
            if (!Tqg.Tb(nextPage)) {
                if (nextPage.Contains(";")) {
                    input.SetAttr("startpageindex", TRn.m(nextPage, 0, nextPage.IndexOf(";")));
                    input.SetAttr("messagestolist", TRn.u(nextPage, nextPage.IndexOf(";") + 1));
                }
                else {
                    input.SetAttr("startpageindex", nextPage);
                }
            }
            // Either the user name test or the EmailService test can set isgmailspecial, and
            // neither clears it; any other EmailService sets ShowLabels, ShowThreadId and
            // ShowMsgID to FALSE.
            string user = input.GetAttr("user").ToLower();
            if (user.Contains("gmail.com") || user.Contains("google.com")) {
                input.SetAttr("isgmailspecial", "true");
            }
            if (!Tqg.Tb(input.GetAttr("EmailService"))) {
                string service = input.GetAttr("EmailService").ToLower();
                if (service.Equals("gmail")) {
                    input.SetAttr("isgmailspecial", "true");
                }
                else {
                    input.SetAttr("ShowLabels", "FALSE");
                    input.SetAttr("ShowThreadId", "FALSE");
                    input.SetAttr("ShowMsgID", "FALSE");
                }
            }
            // Without an explicit Mailbox, the table name is used as the mailbox.
            if (Tqg.Tb(input.GetAttr("Mailbox"))) {
                input.SetAttr("Mailbox", input.GetAttr("table"));
            }
            if (Tqg.Tb(input.GetAttr("ItemsPerPage"))) {
                input.SetAttr("ItemsPerPage", "25");
            }
            // Each flag is read with Tqg.C using a default of false for uidmode and Overwrite and
            // true for the others, then written back as upper-case text, so later code can compare
            // it against "true" after lower-casing.
            input.SetAttr("uidmode", Tqg.TA(Tqg.C(input.GetAttr("uidmode"), false)).ToUpper());
            input.SetAttr("IsHTML", Tqg.TA(Tqg.C(input.GetAttr("IsHTML"), true)).ToUpper());
            input.SetAttr("ShowLabels", Tqg.TA(Tqg.C(input.GetAttr("ShowLabels"), true)).ToUpper());
            input.SetAttr("ShowThreadId", Tqg.TA(Tqg.C(input.GetAttr("ShowThreadId"), true)).ToUpper());
            input.SetAttr("ShowMsgId", Tqg.TA(Tqg.C(input.GetAttr("ShowMsgId"), true)).ToUpper());
            input.SetAttr("Overwrite", Tqg.TA(Tqg.C(input.GetAttr("Overwrite"), false)).ToUpper());
            // These fields keep their false defaults unless the input names the setting; the
            // Configure methods can still turn includeMessage on.
            if (!Tqg.Tb(input.GetAttr("IncludeMessage"))) {
                includeMessage = Tqg.C(input.GetAttr("IncludeMessage"), false);
            }
            if (!Tqg.Tb(input.GetAttr("DownloadAttachments"))) {
                downloadAttachments = Tqg.C(input.GetAttr("DownloadAttachments"), false);
            }
            // THd.p runs before the Configure methods, so values they set, such as POP's maxitems
            // of "1", replace whatever the query merge wrote.
            if (TRn.m(this.y, "IMAP")) {
                THd.p(this.A, input, "MailMessages", new string[] { "count", "maxitems", "searchcriteria", "orderby" });
                ConfigureImapOperation(input);
            }
            else if (TRn.m(this.y, "POP")) {
                THd.p(this.A, input, "MailMessages", new string[] { "maxitems" });
                ConfigurePopOperation(input);
            }
            else {
                throw new Tgg("EmailError", "Unsupported protocol: [" + this.y + "]. Valid values are IMAP,POP.");
            }
            // Splits each semicolon list in the part columns into indexed part attributes, pairing
            // partColumns with partAttributes by position.
            SplitListAttributes(input, partAttributes, partColumns);
            // Runs last so it also sees the destination that a Merge move sets in
            // ConfigureImapOperation.
            ResolveMailboxNames(input);
        }

        /// <summary>
        /// A non-empty countType means the Count form of Get ran against mailboxes, so the row only
        /// gets a count, copied from messagecount for "allmail" or unreadmessagecount for "unread";
        /// any other countType leaves count unset.
        /// </summary>
        protected internal override void Ox(Twg row) {
            if (!Tqg.Tb(countType)) {
                if (TRn.m(countType, "allmail")) {
                    row.SetAttr("count", row.GetAttr("messagecount"));
                }
                else if (TRn.m(countType, "unread")) {
                    row.SetAttr("count", row.GetAttr("unreadmessagecount"));
                }
            }
            else {
                // A location on the connection wins over the mailbox captured during
                // configuration.
                string location = this.A.Se("location");
                if (!Tqg.Tb(location)) {
                    row.SetAttr("Mailbox", location);
                }
                else {
                    row.SetAttr("Mailbox", mailbox);
                }
                // Placeholder texts stand in for content that is fetched only when includeMessage
                // is set; a row that already carries a body keeps it even when includeMessage is
                // false.
                if (Tqg.Tb(row.GetAttr("body")) && !includeMessage) {
                    row.SetAttr("MessageBody", "Available when specifying only a single message Id.");
                }
                else {
                    row.SetAttr("MessageBody", row.GetAttr("body"));
                }
                if (Tqg.Tb(row.GetAttr("headers")) && !includeMessage) {
                    row.SetAttr("Headers", "Available when specifying only a single message Id.");
                }
                // AttachmentData is kept only when includeMessage is true and either the row
                // already has data or downloadAttachments is set; otherwise the placeholder
                // replaces it.
                if (!((row.GetAttrCount("AttachmentData") != 0 || downloadAttachments) && includeMessage)) {
                    row.SetAttr("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
                }
                // Rebuilds the token that Of splits on the next page request: nextpageindex "3"
                // with messagestolist "8,9" gives "3;8,9".
                if (!Tqg.Tb(row.GetAttr("nextpageindex"))) {
                    if (!Tqg.Tb(row.GetAttr("messagestolist"))) {
                        row.SetAttr("rows@next", row.GetAttr("nextpageindex") + ";" + row.GetAttr("messagestolist"));
                    }
                    else {
                        row.SetAttr("rows@next", row.GetAttr("nextpageindex"));
                    }
                }
                // Joins the indexed part attributes back into the semicolon columns, the reverse
                // of the split done in Of.
                JoinListAttributes(row, partAttributes, partColumns);
            }
        }

        /// <summary>
        /// Chooses S and Q from the action in o after checking the required inputs; each branch
        /// either sets a handler or throws.
        /// </summary>
        private void ConfigureImapOperation(Twg input) {
            if (o.Equals("Get")) {
                // A Count request is redirected to the mailbox operation, with the table name used
                // as the Id of the mailbox to count.
                if (!Tqg.Tb(input.GetAttr("Count"))) {
                    countType = input.GetAttr("Count");
                    input.SetAttr("Id", input.GetAttr("table"));
                    this.S = "emailadoMailboxes";
                    Q = new THf();
                }
                else if (!Tqg.Tb(this.A.Se("Id"))) {
                    // An existing messagestolist, restored from a paging token in Of, is kept
                    // instead of being rebuilt from Id.
                    if (Tqg.Tb(input.GetAttr("messagestolist"))) {
                        string ids = this.A.Se("Id");
                        // Ranges are expanded with an inclusive upper bound. For example, "3:6,9"
                        // becomes "3,4,5,6,9". A part that is not a number is parsed by Tqg.Td as
                        // written.
                        if (ids.Contains(":")) {
                            string list = "";
                            foreach (string part in ids.Split(',')) {
                                if (part.Contains(":")) {
                                    string[] bounds = part.Split(':');
                                    for (int id = Tqg.Td(bounds[0]); id <= Tqg.Td(bounds[1]); id++) {
                                        if (list.Length > 0) {
                                            list += ",";
                                        }
                                        list += id;
                                    }
                                }
                                else {
                                    if (list.Length > 0) {
                                        list += ",";
                                    }
                                    list += part;
                                }
                            }
                            input.SetAttr("messagestolist", list);
                        }
                        else {
                            // A single Id with no comma or range turns includeMessage on, which
                            // makes Ox return the real body instead of the placeholder.
                            if (!ids.Contains(",")) {
                                input.SetAttr("IncludeMessage", "TRUE");
                                includeMessage = true;
                            }
                            input.SetAttr("messagestolist", ids);
                        }
                    }
                    this.S = "imapSearch";
                    Q = new THT();
                }
                else if (!Tqg.Tb(input.GetAttr("SearchCriteria")) || Tqg.C(input.GetAttr("uidmode"), false)) {
                    this.S = "imapSearch";
                    Q = new THT();
                }
                else {
                    this.S = "imapListMessages";
                    Q = new TbL();
                }
            }
            else if (o.Equals("Post")) {
                // Post sends over SMTP when both To and Subject are present, and otherwise appends
                // to the given Mailbox through imapPut; the first check rejects input that allows
                // neither.
                bool canSend = !Tqg.Tb(input.GetAttr("To")) && !Tqg.Tb(input.GetAttr("Subject"));
                if (!canSend && Tqg.Tb(input.GetAttr("Mailbox"))) {
                    throw Tbx.D("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", new object[0]);
                }
                if (!Tqg.Tb(input.GetAttr("To"))) {
                    // Semicolon-separated recipients are rewritten with commas, so "a;b" becomes
                    // "a,b".
                    input.SetAttr("To", Tqg.Z(input.GetAttr("To"), ";", ","));
                }
                if (Tqg.Tb(input.GetAttr("MessageBody"))) {
                    throw Tbx.D("MailMessages", "You must specify a MessageBody.", new object[0]);
                }
                // IsHTML was already normalized to TRUE or FALSE in Of, so the lower-cased compare
                // places the body in html or in text.
                if (input.GetAttr("IsHTML").ToLower().Equals("true")) {
                    input.SetAttr("html", input.GetAttr("MessageBody"));
                }
                else {
                    input.SetAttr("text", input.GetAttr("MessageBody"));
                }
                if (!Tqg.Tb(input.GetAttr("To")) && !Tqg.Tb(input.GetAttr("Subject"))) {
                    this.S = "smtpSendMessage";
                    Q = new Tbg();
                }
                else if (!Tqg.Tb(input.GetAttr("Mailbox"))) {
                    this.S = "imapPut";
                    Q = new Tbe();
                }
                AddAttachments(input);
            }
            else if (o.Equals("Merge")) {
                Tjb language = (Tjb)this.A.SO("language.service");
                Twg update = language.dj("_update");
                bool labelsEmpty = Tqg.Tb(this.A.Se("Labels"));
                bool flagsEmpty = Tqg.Tb(this.A.Se("Flags"));
                bool destinationEmpty = Tqg.Tb(update.GetAttr("Mailbox"));
                // The condition allows at most one of Labels, Flags and Mailbox to be
                // set.
                if (!((labelsEmpty || flagsEmpty) && (destinationEmpty || labelsEmpty) && (destinationEmpty || flagsEmpty))) {
                    // Reached when any two are set; with Labels and Flags both set, the first
                    // clause is false and this throws.
                    throw Tbx.D("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.", new object[0]);
                }
                if (!labelsEmpty) {
                    // isgmailspecial was set in Of from the user name or from EmailService.
                    if (!Tqg.C(input.GetAttr("isgmailspecial"), false)) {
                        throw Tbx.D("MailMessages", "This feature is limited to use with Google only.", new object[0]);
                    }
                    this.S = "imapSetLabels";
                    Q = new THC();
                }
                else if (!flagsEmpty) {
                    this.S = "imapSetFlags";
                    Q = new THS();
                }
                else if (!Tqg.Tb(update.GetAttr("Mailbox"))) {
                    this.S = "imapMove";
                    Q = new Tbb();
                    // The updated Mailbox becomes the destination and the table becomes the source
                    // mailbox; the check that follows needs both that source and an Id.
                    input.SetAttr("destination", update.GetAttr("Mailbox"));
                    input.SetAttr("Mailbox", input.GetAttr("Table"));
                    if (Tqg.Tb(input.GetAttr("Mailbox")) || Tqg.Tb(input.GetAttr("Id"))) {
                        throw Tbx.D("MailMessages", "You must specify both the the Message Id of the message you want to move.", new object[0]);
                    }
                }
                else {
                    throw Tbx.D("MailMessages", "You cannot update this column.", new object[0]);
                }
            }
            else if (o.Equals("Delete")) {
                if (Tqg.Tb(this.A.Se("Id"))) {
                    throw Tbx.D("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
                }
                this.S = "imapDelete";
                Q = new TbR();
            }
            else {
                throw Tbx.D("MailMessages", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
            }
            // Captures the mailbox for Ox unless the connection supplies one; Ox still prefers
            // location over this value.
            if (Tqg.Tb(this.A.Se("Mailbox"))) {
                mailbox = input.GetAttr("Mailbox");
            }
        }

        /// <summary>
        /// POP handles only Get, Delete and Post, and its Post has no put alternative: it always
        /// sends through SMTP.
        /// </summary>
        private void ConfigurePopOperation(Twg input) {
            if (o.Equals("Get")) {
                // Fetching one message by id starts listing at that id with maxitems "1" and turns
                // includeMessage on so the body is returned.
                if (!Tqg.Tb(input.GetAttr("id"))) {
                    input.SetAttr("startid", input.GetAttr("id"));
                    input.SetAttr("maxitems", "1");
                    input.SetAttr("IncludeMessage", "TRUE");
                    includeMessage = true;
                }
                this.S = "popListMessages";
                Q = new TbS();
            }
            else if (o.Equals("Delete")) {
                if (Tqg.Tb(this.A.Se("Id"))) {
                    throw Tbj.b("MailMessages", "You must specify the Id of the mail item to delete.", new object[0]);
                }
                this.S = "popDelete";
                Q = new TLz();
            }
            else if (o.Equals("Post")) {
                if (Tqg.Tb(input.GetAttr("To")) || Tqg.Tb(input.GetAttr("Subject"))) {
                    throw Tbj.b("MailMessages", "To send an email, you must specify the ToEmail and Subject.", new object[0]);
                }
                input.SetAttr("To", Tqg.Z(input.GetAttr("To"), ";", ","));
                if (Tqg.Tb(input.GetAttr("MessageBody"))) {
                    throw Tbj.b("MailMessages", "You must specify a MessageBody.", new object[0]);
                }
                if (input.GetAttr("IsHTML").ToLower().Equals("true")) {
                    input.SetAttr("html", input.GetAttr("MessageBody"));
                }
                else {
                    input.SetAttr("text", input.GetAttr("MessageBody"));
                }
                this.S = "smtpSendMessage";
                Q = new Tbg();
                // Same attachment handling as AddAttachments, with errors built through Tbj.b
                // instead of Tbx.D.
                if (!Tqg.Tb(input.GetAttr("Attachments"))) {
                    SplitListAttributes(input, new string[] { "attachment" }, new string[] { "Attachments" });
                }
                if (!Tqg.Tb(input.GetAttr("AttachmentData"))) {
                    SplitListAttributes(input, new string[] { "attachmentData" }, new string[] { "AttachmentData" });
                    if (input.GetAttrCount("Attachments") != input.GetAttrCount("AttachmentData")) {
                        throw Tbj.b("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.", new object[0]);
                    }
                }
            }
            else {
                throw Tbj.b("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.", new object[0]);
            }
        }

        /// <summary>
        /// Splits Attachments into indexed attachment values and AttachmentData into indexed
        /// attachmentData values; when data is given, both lists must have the same number of
        /// items.
        /// </summary>
        private void AddAttachments(Twg input) {
            if (!Tqg.Tb(input.GetAttr("Attachments"))) {
                SplitListAttributes(input, new string[] { "attachment" }, new string[] { "Attachments" });
            }
            if (!Tqg.Tb(input.GetAttr("AttachmentData"))) {
                SplitListAttributes(input, new string[] { "attachmentData" }, new string[] { "AttachmentData" });
                if (input.GetAttrCount("Attachments") != input.GetAttrCount("AttachmentData")) {
                    throw Tbx.D("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.", new object[0]);
                }
            }
        }

        /// <summary>
        /// targets and sources are parallel arrays matched by index, and a source with no value is
        /// skipped. "a.txt; b.pdf" in Attachments gives attachment "a.txt" at 0 and "b.pdf" at 1
        /// after trimming; PartFilenames values also lose their double quotes.
        /// </summary>
        private void SplitListAttributes(Twg item, string[] targets, string[] sources) {
            for (int index = 0; index < targets.Length; index++) {
                if (item.GetAttrCount(sources[index]) <= 0) {
                    continue;
                }
                string[] values = item.GetAttr(sources[index]).Split(';');
                for (int n = 0; n < values.Length; n++) {
                    string value = values[n].Trim();
                    if (sources[index].Equals("PartFilenames")) {
                        item.SetAttr(targets[index], Tqg.Z(value, "\"", ""), n);
                    }
                    else {
                        item.SetAttr(targets[index], value, n);
                    }
                }
            }
        }

        /// <summary>
        /// Joins each multi-valued source into its target column with "; ". partAttributes lists
        /// part:filename twice, so the same names fill Attachments as a.txt; b.pdf and
        /// PartFilenames as "a.txt"; "b.pdf", quotes that the split in Of removes again.
        /// </summary>
        private void JoinListAttributes(Twg row, string[] sources, string[] targets) {
            for (int index = 0; index < sources.Length; index++) {
                int count = row.GetAttrCount(sources[index]);
                if (count <= 0) {
                    continue;
                }
                string joined = "";
                for (int n = 0; n < count; n++) {
                    if (joined.Length > 0) {
                        joined += "; ";
                    }
                    if (targets[index].Equals("PartFilenames")) {
                        joined = joined + "\"" + row.GetAttr(sources[index], n) + "\"";
                    }
                    else {
                        joined += row.GetAttr(sources[index], n);
                    }
                }
                row.SetAttr(targets[index], joined);
            }
        }

        /// <summary>
        /// Asks the connection for table rows matching the query's Table and the input's
        /// connectionobject through BT with xL, then replaces a mailbox or destination equal to a
        /// row's TableName with that row's other:FullTableName.
        /// </summary>
        private void ResolveMailboxNames(Twg input) {
            Twg tableQuery = this.A.dO();
            Tjb language = (Tjb)this.A.SO("language.service");
            Twg query = language.dj("_query");
            tableQuery.SetAttr("query:table", Tqg.Qw(query.GetAttr("Table"), ""));
            tableQuery.SetAttr("connectionobject", Tqg.Qw(input.GetAttr("connectionobject"), ""));
            Twg[] tables = this.A.BT(new xL(), tableQuery);
            foreach (Twg table in tables) {
                string tableName = table.GetAttr("TableName");
                string fullTableName = table.GetAttr("other:FullTableName");
                if (!Tqg.Tb(input.GetAttr("mailbox")) && TRn.m(input.GetAttr("mailbox"), tableName)) {
                    input.SetAttr("mailbox", fullTableName);
                }
                if (!Tqg.Tb(input.GetAttr("destination")) && TRn.m(input.GetAttr("destination"), tableName)) {
                    input.SetAttr("destination", fullTableName);
                }
            }
        }

        /// <summary>
        /// Set by Of or the Configure methods and read by Ox to choose between real content and
        /// placeholder text.
        /// </summary>
        protected internal bool includeMessage = false;
        protected internal bool downloadAttachments = false;
        /// <summary>
        /// partAttributes and partColumns are index-aligned: the attribute at each position is
        /// split from, and joined back into, the column at the same position.
        /// </summary>
        protected internal string[] partAttributes = new string[] { "part:filename", "AttachmentData", "part:contenttype", "part:filename", "part:id", "part:size" };
        protected internal string[] partColumns = new string[] { "Attachments", "AttachmentData", "PartContentTypes", "PartFilenames", "PartIds", "PartSizes" };
        protected internal string[] bodyAttributes = new string[] { "text", "html" };
        protected internal string[] bodyColumns = new string[] { "MessageBody", "MessageBody" };
        /// <summary>
        /// Captured at the end of ConfigureImapOperation and written to rows in Ox when the
        /// connection has no location.
        /// </summary>
        protected internal string mailbox = "";
        /// <summary>
        /// Set only by the Count form of Get; when non-empty, Ox copies counts instead of building
        /// message rows.
        /// </summary>
        protected internal string countType = "";
    }
}
