#define DEBUG
#define TRACE

using System;
using System.Data.Common;

using EvdeFen.Raldebex.Gmail;

namespace dlo220N
{
    /// <summary>
    /// The command and pseudo-column arguments for the Emailado MailMessages table.
    /// </summary>
    internal class fNg : fVz, odY, xoz
    {
        protected internal string N = ""; // mailbox full name
        protected internal string fvk = ""; //mailbox search results
        protected internal string fvl = ""; // message count column name
		protected internal bool fvm = false; // whether the entire message is included
        /// <summary>
        /// Whether or not to download the attachments found in the message results.
        /// </summary>
        protected internal bool H = false;
		/// <summary>
		/// The IMAP connection object for working with only server-side parts of the IMAP protocol.
		/// </summary>
		protected internal fNS p = null;
        protected internal bool fvo = false; // return the actual results that were committed.
        protected internal bool fvp = false; // Whether or not it's a qualifier to retrieve the mailbox information.
        protected internal xRo fvn; // the operation of the current request
        
        protected internal static string[] fvj = new string[] { "attachment", "AttachmentData", "InlineImage", 
			"InlineImageData", "part:contenttype", "part:filename", "part:id", "part:size" };
        protected internal static string[] M = new string[] { "Attachments", "AttachmentData", "InlineImage", 
			"InlineImageData", "PartContentTypes", "PartFilenames", "PartIds", "PartSizes" };

        /// <summary>
        /// Returns the source to run the procedure; none is needed.
        /// </summary>
        /// <returns>The code to run, if any.</returns>
        public string pl()
        {
            string javaSource = null;
            return javaSource;
        }

        /// <summary>
        /// Executes the procedure operation and passes the results to the result setter.
        /// </summary>
        /// <param name="a">The procedure data.</param>
        public void nZ(Qjg a)
        {
            AR(a);

            // Resolve the mailbox fully qualified name in case the table itself was used (Inbox) for instance instead of the criteria (INBOX)
            N = base.J.a().P();
            fvo = !(base.J.W() == xRo.oot);
            string im = oLz.Tn(q.iC("EmailService"), "Gmail");
            bool m = oLz.Tv(im, "Gmail");
            p = new fNS(m);
            fuu = oRR.x(w, N);
            p.J(fuu);
            p.t(base.J);
            
            fvn = base.J.W();
			fvm = base.J.W() == xRo.oot && oLz.TJ(fut.gn("IncludeMessage"), false);

			H = oLz.TJ(fut.gn("DownloadAttachments"), false);
			if (!H)
			{
				H = oLz.TJ(oRR.yv(base.J.a().Cf(), "DownloadAttachments"), false);
				if (H)
				{
					fut.iA("DownloadAttachments", "true");
				}
			}
            fvm = oLz.TJ(fut.gn("IncludeMessage"), false);
            if (!fvm)
            {
                fvm = oLz.TJ(oRR.yv(base.J.a().Cf(), "IncludeMessage"), false);
                if (fvm)
                {
                    fut.iA("IncludeMessage", "true");
                }
            }

            fvl = p.m();
            fvk = p.s();
            fvp = !oLz.hN(fvk);
            
            if (H && !oLz.hN(oRR.yv(base.J.a().Cf(), "AttachmentFolder")) && p.x().u() > 0)
                throw fNo.m("MailMessages", "Filters that can't be supported server-side should not be included in the criteria when downloading attachments.");

            setupPaging();
            setupStandardOptions();
            v();

            if (fuw)
            {
                setupRequest(fut);
            }
            else
            {
                popRequest(fut);
            }
    
            this.W(fut, fvj, M);            
            
            Zi();
            fut.iA("operation", base.v);
            u = oLz.Tv(base.v, "popGetPart");
            if (fuv is fii)
			{
				applySendDefaults();
			}

            w.RA(fuv, fut, (xoz)this); 
        }
        
        protected internal virtual void Zi()
        {
            if ((fuv is fNf) && fuw) // the POP processor is replaced by the IMAP one.
            {
                fuv = new fNQ();
            }
        }

		private void applySendDefaults()
		{
			setDefault("importance", "UNSPECIFIED");
			setDefault("priority", "UNSPECIFIED");
			setDefault("sensitivity", "UNSPECIFIED");
			setDefault("useipv6", "false");
			setDefault("charset", "UTF-8");
		}
		
		private void setDefault(string name, string defaultValue)
		{
			fut.iA(name, oLz.Tn(fut.gn(name), defaultValue));
		}

        /// <summary>
        /// Sets the page size and the paging position of the request.
        /// </summary>
        private void setupPaging()
        {
			string perPage = oLz.Tn(fut.gn("ItemsPerPage"), null);
			if (oLz.hN(perPage))
			{
				perPage = oLz.Tn(oRR.yv(base.J.a().Cf(), "ItemsPerPage"), "1000");
			}
			if (oLz.TJ(fut.gn("IncludeMessage"), false) || oLz.TJ(fut.gn("DownloadAttachments"), false))
			{
				// All results are loaded into memory
				perPage = "25";
			}
			fut.iA("ItemsPerPage", perPage);
			string currentIndex = fut.gn("rows@next");
			if (!oLz.hN(currentIndex))
			{
				if (currentIndex.Contains(";"))
				{
					fut.iA("startpageindex", fxB.b(currentIndex, 0, currentIndex.IndexOf(";")));
					fut.iA("messagestolist", fxB.a(currentIndex, currentIndex.IndexOf(";") + 1));
				}
				else
				{
					fut.iA("startpageindex", currentIndex);
				}
			}
        }

        private void setupStandardOptions()
        {
			string cEmailService = fut.gn("EmailService");
            if (oLz.Tv(cEmailService, "gmail"))
            {
                fut.iA("isgmailspecial", "true");
            }
            else if (oLz.Tv(cEmailService, "outlook"))
            {
                fut.iA("isoutlookspecial", "true");
				fut.iA("ShowLabels", "FALSE");
				fut.iA("ShowThreadId", "FALSE");
			}
			else
			{
				fut.iA("ShowLabels", "FALSE");
				fut.iA("ShowThreadId", "FALSE");
				fut.iA("ShowMsgID", "FALSE");
			}

			fut.iA("Mailbox", N);
			fut.iA("uidmode", string.Concat(oLz.TJ(fut.gn("uidmode"), false)));
            fut.iA("IsHTML", string.Concat(oLz.TJ(fut.gn("IsHTML"), true)));
			fut.iA("ShowLabels", string.Concat(oLz.TJ(fut.gn("ShowLabels"), true)));
			fut.iA("ShowThreadId", string.Concat(oLz.TJ(fut.gn("ShowThreadId"), true)));
			fut.iA("ShowMsgId", string.Concat(oLz.TJ(fut.gn("ShowMsgId"), true)));
            fut.iA("Overwrite", string.Concat(oLz.TJ(fut.gn("Overwrite"), false)));
					        
			if (p.G() > 0)
			{                                
				fut.iA("maxitems", oLz.hj(p.G()));
			}
			if (fuw)
			{            
				fut.iA("sortcriteria", p.J());
				fut.iA("searchcriteria", p.h());
			}

            string MsgId = oRR.yv(base.J.a().Cf(), "id");
			fut.iA("id", MsgId);
        }
                
        /// <summary>
        /// Called for each result row to fix up its columns.
        /// </summary>
        /// <param name="a">A row of interest.</param>
        public void pV(Qzk a)
        {                        
            if (fvp)
            {
                a.iA(fvl, oLz.Tn(a.gn("messagecount"), a.gn("unreadmessagecount")));
            }
            else if (base.J.r())
            {
                string messageid = a.gn("messageid");
                w.Ml().gq(null);
                w.iK("messageid", messageid);
            }
            else
            {
                a.iA("Mailbox", N);

                if (oLz.hN(a.gn("body")) && !fvm)
                {
                    a.iA("MessageBody", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
                }
				else
				{
					a.iA("MessageBody", a.gn("body"));
				}
                if(oLz.hN(a.gn("headers")) && !fvm)
                {
                    a.iA("Headers", "Available when specifying only a single message Id or setting IncludeMessage connection property to true.");
                }                
                if (!((a.gp("AttachmentData") != 0 || H) && fvm))
                {
                    a.iA("AttachmentData", "Available when specifying only a single message Id and DownloadAttachments=true.");
                }

                // Save the position of the next page.
                if (!oLz.hN(a.gn("nextpageindex")))
                {
                    if (!oLz.hN(a.gn("messagestolist")))
                    {
                        a.iA("rows@next", a.gn("nextpageindex") + ";" + a.gn("messagestolist"));
                    }
                    else
                    {
                        a.iA("rows@next", a.gn("nextpageindex"));
                    }
                }

				this.Q(a, fvj, M);

                if (u)
                {
                    P(a);
                }
                if (fvo)
                {
                    returnInsertedRow(a);
                }                
            }
            
            w.MC();
        }
        
        /// <summary>
        /// Returns the entity that was sent as an extra result row.
        /// </summary>
        /// <param name="a">The row we need to set return results on.</param>
        private void returnInsertedRow(Qzk a)
        {
            Qzk row = w.Mf();
            if (a.MM())
            {
                row.gC(true);
            }

            oLz.NP(w.Ml(), row, false);
            w.Ml().gq("*");
            w.iK("@affectedrows", "1");
            w.MC();
            oLz.NP(row, w.Ml(), false);
        }

        /// <summary>
        /// Chooses the IMAP operation for the current request.
        /// </summary>
        /// <param name="a">The row of interest.</param>
        private void setupRequest(Qzk a)
        {   
            if (fvn == xRo.oot)
            {
                selectRequest(a);
            }
            else if (fvn == xRo.oor || base.J.r())
            {
                putMessage(a);
            }
            else if (fvn == xRo.oou)
            {
                updateRequest(a);
            }
            else if (fvn == xRo.oom)
            {
                if (oLz.hN(oRR.yv(base.J.a().Cf(), "Id")))
                {
                    throw fNo.m("MailMessages", "You must specify the Id of the mail item to delete.");
                }
                base.v = "imapDelete";
            }
        }

        /// <summary>
        /// Called when labels, flags or the mailbox of messages are updated.
        /// </summary>
        /// <param name="a">The row of interest.</param>
        private void updateRequest(Qzk a)
        {
            string lblwhere = oRR.yd(base.J.a().Cq(), "Labels");
            string flgwhere = oRR.yd(base.J.a().Cq(), "Flags");
            if (!((oLz.hN(lblwhere) || oLz.hN(flgwhere))
                && (oLz.hN(oRR.yd(base.J.a().Cq(), "Mailbox")) || oLz.hN(lblwhere))
                && (oLz.hN(oRR.yd(base.J.a().Cq(), "Mailbox")) || oLz.hN(flgwhere))))
                throw fNo.m("MailMessages", "You cannot update multiple Labels, Flags, or Mailboxes at the same time.");

            if (!oLz.hN(lblwhere))
            {
                if (!oLz.TJ(a.gn("isgmailspecial"), false))
                {
                    throw fNo.m("MailMessages", "This feature is limited to use with Google only.");
                }
                a.iA("operationType", "replace");
                fxi searchCriteria = new fxi();
                string labels = oRR.yd(base.J.a().Cq(), "labels");
                string[] values = oLz.Ib(labels, ",");
                for (int cnt = 0; cnt < values.Length; cnt++)
                {
                    searchCriteria.Mj((searchCriteria.I() == 0 ? "" : " ") + values[cnt]);
                }

                a.iA("labels", searchCriteria.ToString());
                base.v = "imapSetLabels";
            }
            else if (!oLz.hN(flgwhere))
            {
                a.iA("operationType", "replace");
                string flags = oRR.yd(base.J.a().Cq(), "flags");
                string[] values = oLz.Ib(flags, ",");
                fxi searchCriteria = new fxi();
                for (int cnt = 0; cnt < values.Length; cnt++)
                {
                    searchCriteria.Mj((searchCriteria.I() == 0 ? "" : " ") + "\\" + values[cnt]);
                }
                a.iA("flags", searchCriteria.ToString());
                base.v = "imapSetFlags";
            }
            else if (!oLz.hN(oRR.yd(base.J.a().Cq(), "Mailbox")))
            {
                base.v = "imapMoveEmails";
                a.iA("destination", oRR.yd(base.J.a().Cq(), "Mailbox"));
                a.iA("Mailbox", a.gn("Table"));

                if (oLz.hN(a.gn("Mailbox")) || oLz.hN(a.gn("Id")))
                {
                    throw fNo.m("MailMessages", "You must specify both the the Message Id of the message you want to move.");
                }
                a.iA("destination", oRR.O(w, a.gn("destination"), true).fd("other:FullTableName"));
                a.iA("Mailbox", oRR.O(w, a.gn("Mailbox"), true).fd("other:FullTableName"));
            }
            else
            {
                throw fNo.m("MailMessages", "You cannot update this column.");
            }
        }
        
        private string getInputValue(string name)
        {
            string c = oLz.Tn(oRR.yd(base.J.a().Cq(), name), fut.gn(name));
            return c;
        }

        /// <summary>
        /// Assigns the connection properties for sending or putting a message.
        /// </summary>
        /// <param name="a">The row we need to fix up with the changes applied as a result of this.</param>
        private void putMessage(Qzk a)
        {            
            string c = getInputValue("To"); 
            string d = getInputValue("cc");
            string f = getInputValue("bcc");
            string g = getInputValue("Subject");
            string l = getInputValue("Mailbox");
            string m = getInputValue("MessageBody");
            a.iA("Attachment", oLz.Tn(getInputValue("Attachments"), a.gn("Attachment")));
            a.iA("AttachmentData", oLz.Tn(getInputValue("AttachmentData"), a.gn("AttachmentData")));
            bool n = oLz.TJ(getInputValue("IsHTML"), false);
            bool o = !oLz.hN(c) || !oLz.hN(d) || !oLz.hN(f);
            if (!o || (oLz.hN(g) && oLz.hN(l)))
            {
                throw fNo.m("MailMessages", "To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
            }
            if (oLz.hN(m))
            {
                throw fNo.m("MailMessages", "You must specify a MessageBody.");
            }
            a.iA("To", oLz.Ne(c, ";", ","));
            a.iA("cc", oLz.Ne(d, ";", ","));
            a.iA("bcc", oLz.Ne(f, ";", ","));
            string m2 = n ? "html" : "text";
            a.iA(m2, m);
            if ((o && !oLz.hN(g)) || !fuw)
            {
                fuv = new fNT();
            }
            else if (!oLz.hN(l))
            {
                base.v = "imapPut";
            }
            a.iA("subject", g);

			// Sync out path and data
			Qzk sendRequest = a;
			this.W(sendRequest, new string[] { "attachment" }, new string[] { "Attachment" });
			sendRequest = a;
			this.W(sendRequest, new string[] { "attachmentData" }, new string[] { "AttachmentData" });
			if (a.gp("Attachment") != a.gp("AttachmentData") && a.gp("AttachmentData") > 0)
			{
				throw fNo.m("MailMessages", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
			}
        }

        /// <summary>
        /// Assigns the connection properties for a SELECT request.
        /// </summary>
        /// <param name="a">The row we need to fix up with the changes applied as a result of this.</param>
        private void selectRequest(Qzk a)
        {                       
            if (fvp)
            {
                a.iA("Id", N);
                base.v = "emailadoMailboxes";
                fuw = false; // use the mailboxes procedure for this query.
                fuv = new fNU();
            }
            else if (!oLz.hN(p.I()) || !oLz.hN(a.gn("SearchCriteria")))
            {
                string fetchMessages = p.I();
                fvm = !oLz.hN(fetchMessages) && !oLz.P(fetchMessages, ",", false);
                if (fvm)
                {
                    a.iA("IncludeMessage", "TRUE");
                }                
                a.iA("messagestolist", fetchMessages);
                base.v = "imapSearch";
            }
            else
            {
                base.v = "imapListMessages";
            }
        }

        /// <summary>
        /// Chooses the POP operation for the current request.
        /// </summary>
        /// <param name="a">The row we need to fix up with the changes applied as a result of this.</param>
        private void popRequest(Qzk a)
        {            
            if (fvn == xRo.oot)
            {
                string messageId = p.I();
                if (!oLz.hN(messageId) && !oLz.P(messageId, ",", false))
                {
                    a.iA("startid", messageId);
                    a.iA("maxitems", "1");
                    a.iA("IncludeMessage", "TRUE");
                    fvm = true;
                }
                base.v = "popListMessages";
            }
            else if (fvn == xRo.oom)
            {
                string messageId = oRR.yv(base.J.a().Cf(), "Id");
                if (oLz.hN(messageId))
                {
                    throw fAM.Bn("MailMessages", "You must specify the Id of the mail item to delete.");
                }
                base.v = "popDelete";
            }
            else if (fvn == xRo.oor || base.J.r())
            {
                putMessage(a);
            }
            else
            {
                throw fAM.Bn("MailMessages", "Action not supported. You must execute SELECT, INSERT, or DELETE.");
            }
        }

        /// <summary>
        /// Splits the semicolon separated column values into list properties.
        /// </summary>
        /// <param name="a">The row to update.</param>
        /// <param name="c">The list property names.</param>
        /// <param name="d">The column names to read.</param>
        protected internal void W(Qzk a, string[] c, string[] d)
        {
            int cnt = 0;
            while (cnt < c.Length)
            {
                int size = a.gp(d[cnt]);
                int i = 0;
                int sCnt = 0;
                while (sCnt < size)
                {
                    string ti = a.iM(d[cnt], sCnt);
                    string[] attriArray = ti.Split(';');
                    int indexInAttriArray = 0;
                    while (indexInAttriArray < attriArray.Length)
                    {
                        string tempValue = attriArray[indexInAttriArray].Trim();
						if (d[cnt].Equals("PartFilenames"))
						{
							a.Bo(c[cnt], oLz.Ne(tempValue, "\"", ""), i);
						}
						else
						{
							a.Bo(c[cnt], tempValue, i);
						}
                        i++;
                        indexInAttriArray++;
                    }
                    sCnt++;
                }
                cnt++;
            }
        }

        /// <summary>
        /// Joins list properties into semicolon separated column values.
        /// </summary>
        /// <param name="a">The row to update.</param>
        /// <param name="c">The list property names.</param>
        /// <param name="d">The column names to write.</param>
        protected internal void Q(Qzk a, string[] c, string[] d)
        {
            int cnt = 0;
            while (cnt < c.Length)
            {
                int size = a.gp(c[cnt]);
                string attachmentList = "";
                if (size > 0)
                {
                    int i = 0;
                    while (i < size)
                    {
                        if (attachmentList.Length > 0)
                        {
                            attachmentList += "; ";
                        }
						if (d[cnt].Equals("PartFilenames"))
						{
							attachmentList += "\"" + a.iM(c[cnt], i) + "\"";
						}
						else
						{
							attachmentList += a.iM(c[cnt], i);
						}
						i++;
                    }
                    a.iA(d[cnt], attachmentList);
                }
                cnt++;
            }
        }
        
        /// <summary>
        /// Fix up the mailbox name.
        /// </summary>
        protected internal void v()
        {
            if (base.J.r())
            {
                return;
            }
            Qoo mdef = oRR.O(w, N, true);
            string source = mdef.fd("other:FullTableName");
            fut.iA("mailbox", source);
			string destination = fut.gn("destination");
			if (!oLz.hN(destination))
			{
				Qoo tmdef = oRR.O(w, destination, true);
				string destinationLabel = tmdef.fd("other:FullTableName");
				fut.iA("destination", destinationLabel);

			}
        }
    }
}
