/*
 * Turns SQL-style actions on the mail message table into Gmail operations. Execute copies the
 * request inputs into one AttributeRow, applies query limits and the paging token, checks
 * credentials, and stores the boolean options as upper-case strings. It then picks a handler and
 * operation name from the action (Get, Post, Merge or Delete), expands semicolon lists into
 * indexed part values, resolves mailbox names, and passes the handler, the parameters and itself
 * to GC. ProcessResults reshapes a result row using the fields that Execute set (CountValue,
 * IncludeMessageBody, DownloadAttachments, MailboxName, Connection), so it depends on Execute
 * having run first on the same instance.
 */
using System;
using System.Web;

namespace GmailConnector
{
    internal class MailMessagesTable : IOperation, IOperationProvider
    {
        /// <summary>
        /// Set by Execute. ProcessResults and ResolveTableNames read it later, so neither works
        /// before Execute has run.
        /// </summary>
        protected internal IRequestContext Connection;
        protected internal string OperationName;
        protected internal IOperation Handler;

        /// <summary>
        /// Returns fixed description markup: any inputs, an id output and any other outputs.
        /// </summary>
        public string DescribeOperation()
        {
            DescriptionBuilder desc = new DescriptionBuilder();
            desc.Dt("<rsb:info                     desc='Perform an operation on Gmail messages.'>");
            desc.Dt("<input name='*'               desc='Inputs may vary for various operations.' />");
            desc.Dt("<output name='id'             desc='Id of the returned entity.' />");
            desc.Dt("<output name='*'              desc='Entities may be returned with many values.' />");
            desc.Dt("</rsb:info>");

            string ret = desc.ToString();
            return ret;
        }

        public void Execute (IRequestContext slf)
        {
            this.OperationName = "";
            Connection = slf;

            // prms starts from tR and then takes the lA values, so every later check and default
            // works on this one merged row.
            AttributeRow prms = slf.tR();

            prms.CopyFrom( slf.lA() );

            string action = slf.tE("action");
            ConnectionSetup.m( slf, prms );

            // Only count, maxitems, searchcriteria and orderby are passed. An ORDER BY in the
            // query therefore throws here, before any handler is chosen.
            QueryLimits.ApplyQueryLimits (slf, prms, "MailMessages", new string []{"count", "maxitems", "searchcriteria", "orderby" });
            // Page size defaults to 25 when none was given.
            if(OperationHelper.Bh(prms.GetAttr("ItemsPerPage"))) {
                prms.SetAttr("ItemsPerPage", "25");
            }
            //next page
            string next = prms.GetAttr("rows@next");
            // The token has the shape that ProcessResults writes: nextpageindex, then ';' and
            // messagestolist when a list was active. The positions on each side of the first ';'
            // go to StringHelper.U and StringHelper.c to fill startpageindex and messagestolist. A
            // token without ';' goes whole into startpageindex.
            if(!OperationHelper.Bh( next )) {
                if(next.Contains(";")) {
                    prms.SetAttr("startpageindex", StringHelper.U(next, 0, next.IndexOf(";")));
                    prms.SetAttr("messagestolist", StringHelper.c(next, next.IndexOf(";") + 1));
                } else {
                    prms.SetAttr("startpageindex", next);
                }
            }
            //auto filter for mailbox
            if(OperationHelper.Bh(slf.tE("Mailbox"))) {
                // Without an explicit Mailbox, the table name the query ran on becomes the
                // mailbox.
                prms.SetAttr("Mailbox", slf.tE("table"));
            }
            // A User (Email) is always required. For authentication, either a password or an
            // OAuthAccessToken is enough.
            if (OperationHelper.Bh(prms.GetAttr("Email"))) throw GmailErrorMessages.CreateException ("MailMessages", "You must specify the User connection property to connect to Gmail.");
            if (OperationHelper.Bh(prms.GetAttr("password")) && OperationHelper.Bh(prms.GetAttr("OAuthAccessToken"))) throw GmailErrorMessages.CreateException ("MailMessages", "You must specify the Password property for the corresponding User, or obtain an OAuthAccessToken from the GetOAuthAccessToken stored procedure.");
            // Each flag passes through OperationHelper.j with a default (false for uidmode and
            // Overwrite, true for IsHTML, ShowLabels, ShowThreadId and ShowMsgId) and then through
            // BY, and is stored upper-cased. This is why the Post branch lower-cases IsHTML before
            // comparing it with "true".
            string useUIDs = OperationHelper.BY(OperationHelper.j(prms.GetAttr("uidmode"), false)).ToUpper();
            prms.SetAttr("uidmode",  useUIDs);
            string html = OperationHelper.BY(OperationHelper.j(prms.GetAttr("IsHTML"), true)).ToUpper();
            prms.SetAttr("IsHTML",  html);
            string showLabels = OperationHelper.BY(OperationHelper.j(prms.GetAttr("ShowLabels"), true)).ToUpper();
            prms.SetAttr("ShowLabels",  showLabels);
            string showThreadId = OperationHelper.BY(OperationHelper.j(prms.GetAttr("ShowThreadId"), true)).ToUpper();
            prms.SetAttr("ShowThreadId",  showThreadId);
            string showMsgId = OperationHelper.BY(OperationHelper.j(prms.GetAttr("ShowMsgId"), true)).ToUpper();
            prms.SetAttr("ShowMsgId",  showMsgId);
            string Overwrite = OperationHelper.BY(OperationHelper.j(prms.GetAttr("Overwrite"), false)).ToUpper();
            prms.SetAttr("Overwrite",  Overwrite);
            // The fields keep their false defaults unless the request supplies these inputs.
            if(!OperationHelper.Bh( prms.GetAttr("IncludeMessage") )) {
                this.IncludeMessageBody = OperationHelper.j( prms.GetAttr("IncludeMessage"), false );
            }
            if(!OperationHelper.Bh( prms.GetAttr("DownloadAttachments") )) {
                this.DownloadAttachments = OperationHelper.j( prms.GetAttr("DownloadAttachments"), false );
            }
            // In Get, the branches are checked in order. A Count request wins, then an explicit
            // Id, then SearchCriteria or UID mode; anything else lists messages.
            if (action.Equals ("Get")) {
                if(!OperationHelper.Bh(prms.GetAttr("Count"))) {
                    this.CountValue = prms.GetAttr("Count");
                    // A count is answered at mailbox level, so the mailbox handler gets the table
                    // name as its Id. ProcessResults later chooses the count column from
                    // CountValue.
                    prms.SetAttr("Id", prms.GetAttr("table"));
                    this.OperationName = "gmailadoMailboxes";
                    this.Handler = new GmailMailboxesConnector ();
                } else if(!OperationHelper.Bh( slf.tE("Id") )) {
                    //Id can contain a range so we need to parse it.
                    if(OperationHelper.Bh( prms.GetAttr("messagestolist") )) {
                        // Skipped when a paging token already supplied messagestolist, so later
                        // pages keep the list that was expanded on the first call.
                        string preListIds = slf.tE("Id");
                        // Each a:b segment becomes every number from BM(a) to BM(b) inclusive, and
                        // plain segments are kept. For example, "1,5:7" becomes "1,5,6,7" when BM
                        // gives 5 and 7.
                        if(preListIds.Contains(":")) {
                            //contains ranges
                            string [] splitIds = preListIds.Split(new char[]{','});
                            string listStr = "";
                            string strSep = ",";
                            for(int y = 0; y < splitIds.Length; y++) {
                                if(splitIds[y].Contains(":")) {
                                    //this is a range
                                    string [] toFrom = splitIds[y].Split(new char[]{':'});
                                    for(long x =  OperationHelper.BM(toFrom[0]); x <= OperationHelper.BM(toFrom[1]); x++) {
                                        // A separator is added only before an item that is not the
                                        // first, so the list never starts with a comma.
                                        if(listStr.Length > 0) listStr += strSep; 
                                        listStr += x;
                                    }
                                } else {
                                    if(listStr.Length > 0) listStr += strSep; 
                                    listStr += splitIds[y];
                                }
                            }
                            prms.SetAttr("messagestolist", listStr);
                        } else {
                            // A single Id with no comma and no range turns on the message body.
                            // This is the one case in which ProcessResults shows real MessageBody
                            // and Headers instead of the placeholder text.
                            if(!preListIds.Contains(",")) {
                                prms.SetAttr("IncludeMessage", "TRUE");
                                this.IncludeMessageBody = true;
                            } 
                            prms.SetAttr("messagestolist", preListIds);
                        }
                    }
                    this.OperationName = "gmailMailSearch";
                    this.Handler = new SearchMessages ();
                } else if (!OperationHelper.Bh( slf.tE("SearchCriteria") ) || OperationHelper.j(useUIDs, false)) {
                    this.OperationName = "gmailMailSearch";
                    this.Handler = new SearchMessages ();
                } else {
                    this.OperationName = "gmailMailListMessages";
                    this.Handler = new ListMessages ();
                }
            } else if (action.Equals ("Post")) {
                // An insert needs either both To and Subject, to send, or a Mailbox, to put a
                // message. Because of this check, one of the two handlers below is always chosen.
                if ((OperationHelper.Bh(prms.GetAttr("To")) || OperationHelper.Bh(prms.GetAttr("Subject"))) && OperationHelper.Bh(prms.GetAttr("Mailbox") )) {
                    throw GmailErrorMessages.CreateException ("MailMessages", "To send an email, you must specify the ToEmail and Subject fields.  To put an email, you must specify a mailbox.");
                }
                // The To list is passed through OperationHelper.P with ";" and "," before sending.
                if(!OperationHelper.Bh( prms.GetAttr("To") )) {
                    string to = prms.GetAttr("To");
                    //fix commas
                    prms.SetAttr("To", OperationHelper.P(to, ";", ","));
                }
                if(!OperationHelper.Bh( prms.GetAttr("MessageBody") )) {
                    // IsHTML holds "TRUE" or "FALSE" at this point, so it is lower-cased before
                    // the comparison. The body is then copied to html or to text.
                    if(prms.GetAttr("IsHTML").ToLower().Equals("true")) {
                        prms.SetAttr("html", prms.GetAttr("MessageBody"));
                    } else {
                        prms.SetAttr("text", prms.GetAttr("MessageBody"));
                    }
                } else {
                    throw GmailErrorMessages.CreateException("MailMessages", "You must specify the MessageBody field.");
                }

                // With To and Subject both present the message is sent. Otherwise it is put into
                // Mailbox, which the earlier check guarantees is set.
                if (OperationHelper.Bh(prms.GetAttr("To")) || OperationHelper.Bh(prms.GetAttr("Subject"))) {
                    if (!OperationHelper.Bh(prms.GetAttr("Mailbox"))) {
                        this.OperationName = "gmailMailPut";
                        this.Handler = new PutMessage ();
                    }
                } else {
                    this.OperationName = "gmailMailSend";
                    this.Handler = new SendMail ();
                }
                // Attachments and AttachmentData are split on ';' into indexed attachment and
                // attachmentData values. When data is given, both lists must have the same number
                // of items so that each file name has its data.
                if(!OperationHelper.Bh(prms.GetAttr("Attachments"))) {
                    this.ExpandPartValues(prms, new string[]{"attachment"}, new string[]{"Attachments"});
                }
                if(!OperationHelper.Bh(prms.GetAttr("AttachmentData"))) {
                    this.ExpandPartValues(prms, new string[]{"attachmentData"}, new string[]{"AttachmentData"});
                    if(prms.GetAttrCount("Attachments") != prms.GetAttrCount("AttachmentData")) {
                        throw GmailErrorMessages.CreateException("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
                    }
                }
            } else if (action.Equals ("Merge")) {
                // New values of the UPDATE come from the language service's _update row, while
                // Labels and Flags are read from the request. Only one of Labels, Flags or a new
                // Mailbox may be set in one update.
                ILanguageService languageService = (ILanguageService)slf.tu ("language.service");
                AttributeRow updateInfo = languageService.lI ("_update");
                if ((!OperationHelper.Bh (slf.tE ("Labels")) && !OperationHelper.Bh (slf.tE ("Flags"))) || (!OperationHelper.Bh (updateInfo.GetAttr ("Mailbox")) && !OperationHelper.Bh (slf.tE ("Labels"))) || (!OperationHelper.Bh (updateInfo.GetAttr ("Mailbox")) && !OperationHelper.Bh (slf.tE ("Flags")))) {
                    throw GmailErrorMessages.CreateException ("MailMessages", "You cannot update multiple Labels, Flags, and Mailboxes at the same time.");
                }

                if (!OperationHelper.Bh (slf.tE ("Labels"))) {
                    this.OperationName = "gmailMailSetLabels";
                    this.Handler = new SetLabels ();
                } else if (!OperationHelper.Bh (slf.tE ("Flags"))) {
                    this.OperationName = "gmailMailSetFlags";
                    this.Handler = new SetFlags ();
                } else if (!OperationHelper.Bh (updateInfo.GetAttr ("Mailbox"))) {
                    // In a move, the new Mailbox value from the update becomes the destination and
                    // the table name becomes the source mailbox. Both the source mailbox and the
                    // Id must be set.
                    this.OperationName = "gmailMailMove";
                    this.Handler = new MoveMessage ();
                    prms.SetAttr ("destination", updateInfo.GetAttr ("Mailbox"));
                    prms.SetAttr ("Mailbox", slf.tE ("table"));
                    if (OperationHelper.Bh(prms.GetAttr("Mailbox")) || OperationHelper.Bh(prms.GetAttr("Id"))) {
                        throw GmailErrorMessages.CreateException ("MailMessages", "You must specify the message Id of the message you want to move.");
                    }
                } else {
                    throw GmailErrorMessages.CreateException ("MailMessages", "You cannot update this column.");
                }
            } else if (action.Equals ("Delete")) {
                // A delete without an Id is rejected, so a DELETE always names the items it
                // removes.
                if (OperationHelper.Bh (slf.tE ("Id"))) {
                    throw GmailErrorMessages.CreateException ("MailMessages", "You must specify the Id of the mail item to delete.");
                }

                this.OperationName = "gmailMailDelete";
                this.Handler = new DeleteMailOperation ();
            } else {
                throw GmailErrorMessages.CreateException ("MailMessages", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
            }

            // Converts every semicolon list column, such as PartIds, into indexed part values
            // before the handler runs. CollapsePartValues reverses this in ProcessResults.
            this.ExpandPartValues (prms, this.PartSourceAttributes, this.PartTargetAttributes);
            //table abstraction
            this.ResolveTableNames(prms);
            // The mailbox name is saved after name resolution. ProcessResults uses it when the
            // result has no location.
            if(!OperationHelper.Bh(prms.GetAttr("Mailbox"))) {
                this.MailboxName = prms.GetAttr("Mailbox");
            }
            slf.GC( this.Handler, prms, this );
        }

        /// <summary>
        /// In count mode (CountValue set by Execute), only count is filled: from messagecount for
        /// "allmail" and from unreadmessagecount for "unread". Otherwise the row gets Mailbox,
        /// placeholder or real body, headers and attachment data, the next-page token and collapsed
        /// part columns. Connection.tf is always called at the end.
        /// </summary>
        public void ProcessResults(AttributeRow sprms)
        {
            if(!OperationHelper.Bh(this.CountValue)) {
                //count is special
                if(StringHelper.V(this.CountValue, "allmail")) {
                    sprms.SetAttr("count", sprms.GetAttr("messagecount") );
                } else if(StringHelper.V(this.CountValue, "unread")) {
                    sprms.SetAttr("count", sprms.GetAttr("unreadmessagecount") );
                }
            } else {
                // A location in the connection takes precedence over the mailbox saved by Execute.
                if(!OperationHelper.Bh(Connection.tE("location"))) {
                    sprms.SetAttr("Mailbox", Connection.tE("location"));
                } else {
                    sprms.SetAttr("Mailbox", this.MailboxName);
                }
                // Unless a single message was requested, an empty body or empty headers are
                // replaced with an explanatory text instead of being left blank.
                if(OperationHelper.Bh(sprms.GetAttr("body")) && !this.IncludeMessageBody) {
                    sprms.SetAttr("MessageBody", "Only available when specifying a single message Id.");
                } else {
                    sprms.SetAttr("MessageBody", sprms.GetAttr("body"));
                }
                if(OperationHelper.Bh(sprms.GetAttr("headers")) && !this.IncludeMessageBody) {
                    sprms.SetAttr("Headers", "Only available when specifying a single message Id.");
                }
                // The AttachmentData text is set whenever the body was not included, and also when
                // no data arrived and downloads were off.
                if((sprms.GetAttrCount("AttachmentData") == 0 && !this.DownloadAttachments) || !this.IncludeMessageBody) {
                    sprms.SetAttr("AttachmentData", "Only available when specifying a single message Id and DownloadAttachments=true.");
                }
                // Builds the token that Execute parses on the next call. For example,
                // nextpageindex "2" and messagestolist "10,11" give "2;10,11", and Execute splits
                // this back into startpageindex "2" and messagestolist "10,11".
                if(!OperationHelper.Bh(sprms.GetAttr("nextpageindex"))) {
                    if(!OperationHelper.Bh(sprms.GetAttr("messagestolist"))) {
                        sprms.SetAttr("rows@next", sprms.GetAttr("nextpageindex") + ";" +  sprms.GetAttr("messagestolist"));
                    } else {
                        sprms.SetAttr("rows@next", sprms.GetAttr("nextpageindex"));
                    }
                }
                this.CollapsePartValues( sprms, this.PartSourceAttributes, this.PartTargetAttributes );
            }

            Connection.tf();
        }

        // ------------------ helpers
        
        //relevant names:
        protected internal string [] PartSourceAttributes = new string []{  "part:filename", "AttachmentData", "part:contenttype", "part:filename",   "part:id",       "part:size"};
        /// <summary>
        /// Paired by index with PartSourceAttributes. Each name here is a semicolon-list column,
        /// and the entry at the same index there is the indexed part attribute, for example
        /// PartSizes with part:size and PartIds with part:id.
        /// </summary>
        protected internal string [] PartTargetAttributes = new string []{    "Attachments",   "AttachmentData",   "PartContentTypes", "PartFilenames",     "PartIds",     "PartSizes"};
        protected internal string [] BodyFormatAttributes = new string []{    "text",                   "html"};
        protected internal string [] BodyAttributes = new string []{    "MessageBody",            "MessageBody"};

        /// <summary>
        /// Execute sets these from IncludeMessage and DownloadAttachments, and also sets
        /// IncludeMessageBody for a single Id. ProcessResults reads them to decide on the
        /// placeholder texts.
        /// </summary>
        protected internal bool IncludeMessageBody = false;
        protected internal bool DownloadAttachments = false;

        /// <summary>
        /// The folder the table was called on.
        /// </summary>
        protected internal string MailboxName = "";
        /// <summary>
        /// For each index x, reads the column newNames[x] when present, splits it on ';', trims
        /// each piece and writes piece y to oldNames[x] at index y. For example, "a.txt; b.pdf"
        /// gives values "a.txt" and "b.pdf" at indexes 0 and 1. PartFilenames pieces also go
        /// through P with the quote character, matching the quotes CollapsePartValues adds.
        /// </summary>
        private void ExpandPartValues (AttributeRow sprms, string [] oldNames, string [] newNames)
        {
            for (int x = 0; x < oldNames.Length; x++) {
                if (sprms.GetAttrCount (newNames [x]) > 0) {
                    string [] vals = sprms.GetAttr (newNames [x]).Split (new char []{';'});
                    for (int y = 0; y < vals.Length; y++) {
                        string val = vals[y].Trim();
                        if (newNames [x].Equals ("PartFilenames")) {
                            sprms.SetAttr (oldNames [x], OperationHelper.P(val, "\"", ""), y);
                        } else {
                            sprms.SetAttr (oldNames [x], val, y);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The inverse of ExpandPartValues: joins the indexed values of oldNames[x] with "; " into
        /// newNames[x] and wraps each file name in quotes. For example, part:size values 120 and
        /// 4096 give PartSizes "120; 4096". When there are no values, the column is left unchanged.
        /// </summary>
        private void CollapsePartValues (AttributeRow sprms, string [] oldNames, string [] newNames)
        {
            for (int x = 0; x < oldNames.Length; x++) {
                int numParts = sprms.GetAttrCount (oldNames [x]);
                string pVals = "";
                if (numParts > 0) {
                    for (int y = 0; y < numParts; y++) {
                        if (pVals.Length > 0) {
                            pVals += "; ";
                        }
                        if (newNames [x].Equals ("PartFilenames")) {
                            pVals += "\"" + sprms.GetAttr (oldNames [x], y) + "\"";
                        } else {
                            pVals += sprms.GetAttr (oldNames [x], y);
                        }
                    }
                    sprms.SetAttr (newNames [x], pVals);
                }
            }
        }
        
        /// <summary>
        /// Non-empty only when a Get request had a Count. ProcessResults then switches to count
        /// mode.
        /// </summary>
        protected internal string CountValue = "";
        /// <summary>
        /// Runs a TableListQuery for the queried table and connection object. Each returned row has
        /// a TableName and an other:FullTableName. When mailbox or destination matches a row's
        /// TableName under StringHelper.V, it is replaced by that row's full name, so handlers
        /// receive full names even when the user wrote the short table name.
        /// </summary>
        private void ResolveTableNames (AttributeRow sprms)
        {
            AttributeRow pprms = Connection.tR ();
            ILanguageService languageService = (ILanguageService)Connection.tu ("language.service");

            AttributeRow queryInfo = languageService.lI ("_query");
            pprms.SetAttr ("query:table", OperationHelper.a (queryInfo.GetAttr ("Table"), ""));
            pprms.SetAttr ("connectionobject", OperationHelper.a (sprms.GetAttr ("connectionobject"), ""));
            AttributeRow [] tables = Connection.pn(new TableListQuery(), pprms);
            foreach (AttributeRow table in tables) {
                string old = table.GetAttr ("TableName");
                string newT = table.GetAttr ("other:FullTableName");
                if (!OperationHelper.Bh(sprms.GetAttr ("mailbox"))) {
                    string mailbox = sprms.GetAttr ("mailbox");
                    if (StringHelper.V (mailbox, old)) {
                        sprms.SetAttr ("mailbox", newT);
                    }
                }
                if (!OperationHelper.Bh(sprms.GetAttr ("destination"))) {
                    string destination = sprms.GetAttr ("destination");
                    if (StringHelper.V (destination, old)) {
                        sprms.SetAttr ("destination", newT);
                    }
                }
            }
        }
    }
}
