/*
 * Serves a mailboxes table. When this.Q is set, M maps the action to an imap mailbox operation;
 * otherwise a Select gives one fixed Inbox row and any other action throws. ba then stores R as
 * the operation and submits through f.Oe, and mi renames result columns with the static k.
 */
using System;

namespace reo230i
{
    internal class KRc : KRo, Ip, bDc
    {
        protected internal bool eec;
        /// <summary>
        /// Copies the e[n] value into g[n] when hE.nu does not match it and the names differ
        /// ignoring case; for i and h below, "mailbox" goes to Id, "messages" to MessagesCount and
        /// "recent" to RecentMessagesCount.
        /// </summary>
        protected internal static void k(KDR d, string[] e, string[] g)
        {
            int n = 0;
            while (n < e.Length)
            {
                if (!hE.nu(d.nZ(e[n])) && !e[n].ToLower().Equals(g[n].ToLower()))
                {
                    d.ql(g[n], d.nZ(e[n]));
                }
                n++;
            }
        }
        public string mK()
        {
            return "";
        }
        public void ba(yQy d)
        {
            k(d);
            // A missing statement counts as a Select, so p.I() is never reached when p is null.
            this.eec = (this.p == null || this.p.I() == bun.Select);
            if (this.Q)
            {
                M();
            }
            else
            {
                // Without this.Q, the Inbox row is emitted here and the request is still submitted
                // below.
                if (this.eec)
                {
                    f.Gv("Id", "Inbox");
                    f.Gv("Mailbox", "Inbox");
                    f.Gv("MessagesCount", "0");
                    f.Gv("RecentMessagesCount", "0");
                    f.fq();
                }
                else
                {
                    throw KoL.F("Mailboxes", "POP does not support mailboxes. Only INBOX is available.", new object[0]);
                }
            }
            iZ();
            this.j.ql("operation", this.R);
            this.edv = hE.RT(this.R, "popGetPart");
            this.f.Oe(this.edt, this.j, this);
        }
        protected internal void M()
        {
            if (this.eec)
            {
                ListMailboxes();
            }
            else
            {
                // Insert and p.w() create a mailbox, Update renames and Delete removes; other
                // actions leave R unchanged.
                if (this.p.I() == bun.Insert || this.p.w())
                {
                    this.R = "imapCreateMailbox";
                }
                else
                {
                    if (this.p.I() == bun.Update)
                    {
                        RenameMailbox();
                    }
                    else
                    {
                        if (this.p.I() == bun.Delete)
                        {
                            DeleteMailbox();
                        }
                    }
                }
            }
        }
        private void ListMailboxes()
        {
            if (!hE.nu(this.f.nY("Mailbox")))
            {
                this.R = "imapGetMailboxInfo";
                this.j.ql("mailbox", this.f.nY("Mailbox"));
            }
            else
            {
                this.R = "imapListMailboxes";
                this.j.ql("searchcriteria", hE.Rx(this.f.nY("Mailbox"), "*"));
                this.j.ql("outputMailboxOnly", "true");
            }
        }
        private void RenameMailbox()
        {
            if (hE.nu(this.f.nY("Mailbox")))
            {
                throw KRt.N("Mailboxes", "You must specify a new mailbox name.", new object[0]);
            }
            this.R = "imapRenameMailbox";
            // The new name comes from Mailbox and the current name from Id.
            this.j.ql("newname", this.j.nZ("Mailbox"));
            this.j.ql("mailbox", this.j.nZ("Id"));
        }
        private void DeleteMailbox()
        {
            this.R = "imapDeleteMailbox";
            // Id names the mailbox to delete only when hE.nu matches Mailbox.
            if (hE.nu(this.f.nY("Mailbox")))
            {
                this.j.ql("mailbox", this.j.nZ("Id"));
            }
        }
        public void mi(KDR d)
        {
            // After an Insert whose success reads as true, Mailbox is set from f.nY.
            if (this.p != null && this.p.I() == bun.Insert && hE.RW(d.nZ("success"), false))
            {
                d.ql("Mailbox", this.f.nY("Mailbox"));
            }
            k(d, this.i, this.h);
            if (this.edv)
            {
                o(d);
            }
            this.f.fq();
        }
        protected internal virtual void iZ()
        {
            if (this.Q)
            {
                this.edt = this.B(new KRL());
            }
        }
        protected internal string[] h = new string[]
		{
			"Id",
			"MessagesCount",
			"RecentMessagesCount"
		};
        protected internal string[] i = new string[]
		{
			"mailbox",
			"messages",
			"recent"
		};
    }
}
