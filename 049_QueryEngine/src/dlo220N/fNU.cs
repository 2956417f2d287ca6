#define DEBUG
#define TRACE

using System;
using System.Data.Common;

using EvdeFen.Raldebex.Gmail;

namespace dlo220N
{
    /// <summary>
    /// The procedure for listing, creating, renaming and deleting mailboxes.
    /// </summary>
    internal class fNU : fVz, odY, xoz
    {
        /// <summary>
        /// The table column names the mailbox attributes are copied to.
        /// </summary>
        protected internal string[] U = new string[] { "Id", "MessagesCount", "RecentMessagesCount" };
        /// <summary>
        /// The mailbox attribute names returned by the server.
        /// </summary>
        protected internal string[] C = new string[] { "mailbox", "messages", "recent" };
        /// <summary>
        /// Whether all mailboxes are requested.
        /// </summary>
        protected internal bool m = false;        

        /// <summary>
        /// Copies each attribute to its table column when the names differ.
        /// </summary>
        /// <param name="row">The row to update.</param>
        /// <param name="sourceNames">The attribute names to copy from.</param>
        /// <param name="targetNames">The column names to copy to.</param>
        protected internal static void L(Qzk row, string[] sourceNames, string[] targetNames)
        {
            for (int i = 0; i < sourceNames.Length; i++)
            {
                if (!oLz.hN(row.gn(sourceNames[i])) && !sourceNames[i].ToLower().Equals(targetNames[i].ToLower()))
                {
                    row.iA(targetNames[i], row.gn(sourceNames[i]));
                }
            }
        }

        /// <summary>
        /// Returns the source to run the procedure; none is needed.
        /// </summary>
        public string pl()
        {
            string javaSource = ""; // not needed.

            return javaSource;
        }

        /// <summary>
        /// Executes the procedure operation and passes the results
        /// to the result setter.
        /// </summary>
        /// <param name="a">The procedure data.</param>
        public void nZ(Qjg a)
        {
            AR(a);
            
            m = J == null || J.W() == xRo.oot;
            if (fuw)
            {
                N();
            }
            else
            {
                // Only the Inbox is available without IMAP.
                if (m)
                {
                    w.iK("Id", "Inbox");
                    w.iK("Mailbox", "Inbox");
                    w.iK("MessagesCount", "0");
                    w.iK("RecentMessagesCount", "0");
                    w.MC();
                }
                else
                {
                    throw fAM.Bn("Mailboxes", "POP does not support mailboxes. Only INBOX is available.");
                } 
            }

            Zi();
            fut.iA("operation", v);
            u = oLz.Tv(v, "popGetPart");

            w.RA(fuv, fut, (xoz)this);
        }

        /// <summary>
        /// Post process each row by transforming the row to the normal set.
        /// </summary>
        /// <param name="a">The row to postprocess.</param>
        public void pV(Qzk a)
        {
            // Fix up the name property after a mailbox was created.
            if (J != null && J.W() == xRo.oor && oLz.TJ(a.gn("success"), false))
            {
                a.iA("Mailbox", w.HZ("Mailbox"));
            }

            // copy the server attributes to the table columns
            L(a, C, U);

            if (u)
            {
                P(a);
            }

            w.MC();
        }

        protected internal virtual void Zi()
        {
            if (fuw)
            {
                fuv = new fNQ();
            }
        }

        /// <summary>
        /// Sets up the IMAP operation before the procedure is executed.
        /// </summary>
        protected internal void N()
        {
            if (m)
            {
                allMailboxesRequest();
            }
            else
            {
                if (J.W() == xRo.oor || J.r())
                    v = "imapCreateMailbox";
                else if (J.W() == xRo.oou)
                    renameMailboxRequest();
                else if (J.W() == xRo.oom)
                    deleteMailboxRequest();
            }
        }

        private void allMailboxesRequest()
        {
            // Return all mailboxes by default
            if (oLz.hN(w.HZ("Mailbox")))
            {
                v = "imapListMailboxes";
                fut.iA("searchcriteria", oLz.Tn(w.HZ("Mailbox"), "*"));
                fut.iA("outputMailboxOnly", "true");
            }
            else
            {
                v = "imapGetMailboxInfo";
                fut.iA("mailbox", w.HZ("Mailbox"));
            }
        }

        private void renameMailboxRequest()
        {
            if (oLz.hN(w.HZ("Mailbox")))
            {
                throw fNo.m("Mailboxes", "You must specify a new mailbox name.");
            }
            v = "imapRenameMailbox";
            fut.iA("newname", fut.gn("Mailbox"));
            fut.iA("mailbox", fut.gn("Id"));
        }

        private void deleteMailboxRequest()
        {
            v = "imapDeleteMailbox";
            if (oLz.hN(w.HZ("Mailbox")))
            {
                fut.iA("mailbox", fut.gn("Id"));
            }
        }
    }
}
