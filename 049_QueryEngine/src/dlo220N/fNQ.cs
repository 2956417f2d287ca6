/*
 * Runs one IMAP procedure call. It wraps the procedure data in an fMd and enables its Gmail
 * handling when isgmailspecial is set. It then runs the fMd member picked by the operation value
 * in fut. Connect and disconnect write a Status row back through a, and the flag, label, move and
 * create-mailbox operations first pass the permission check in v(uint).
 */
#define DEBUG
#define TRACE

using System;
using System.Data.Common;
using System.Xml.Schema;

using EvdeFen.Raldebex.Gmail;

namespace dlo220N
{
    internal class fNQ : fVz, odY
    {                
        /// <summary>
        /// Always returns null; this procedure supplies no source.
        /// </summary>
        public string pl()
        {
            string tableName = null;
            return tableName;
        }

        public void nZ(Qjg a)
        {
            AR(a);

            fMd em = new fMd(a);

            if (oLz.TJ(a.HZ("isgmailspecial"), false))
            {
                em.v(true);
            }
            
            // Every branch below tests this single value, so at most one fMd operation runs per
            // call.
            string operation = fut.gn("operation");

            if (oLz.Tv(operation, "imapGetPart"))
            {
                em.Yh();
            }
            else if (oLz.Tv(operation, "connect"))
            {
                em.h();
                a.iK("Status", "Successfully connected.");
                a.MC();
            }
            else if (oLz.Tv(operation, "imapDisconnect"))
            {
                string result = em.v();
                a.iK("Status", result);
                a.MC();
            }
            else if (oLz.Tv(operation, "imapSetFlags"))
            {
                // Flag changes need the provider to allow operation code xSS.T; otherwise v throws
                // before any flag is touched.
                v(xSS.T);

                // The operationtype input is lower-cased, so Add, ADD and add pick the same
                // branch; any other value changes nothing and raises no error.
                string operationType = a.HZ("operationtype").ToLower();
                if (operationType.ToLower().Equals("add"))
                {
                    em.a();
                }
                else if (operationType.ToLower().Equals("replace"))
                {
                    em.W();
                }
                else if (operationType.ToLower().Equals("remove"))
                {
                    em.YW();
                }
            }
            else if (oLz.Tv(operation, "imapSetLabels"))
            {
                v(xSS.T);
                string operationType = a.HZ("operationtype").ToLower();
                if (operationType.ToLower().Equals("add"))
                {
                    em.O();
                }
                else if (operationType.ToLower().Equals("replace"))
                {
                    em.J();
                }
                else if (operationType.ToLower().Equals("remove"))
                {
                    em.I();
                }
            }
            else if (oLz.Tv(operation, "imapMoveEmails"))
            {
                v(xSS.T);
                em.Yu();
            }
            else if (oLz.Tv(operation, "imapCreateMailbox"))
            {
                // Creating a mailbox is checked against xSS.S instead; the mailbox, search, put,
                // delete and list operations below run with no permission check.
                v(xSS.S);
                em.m();
            }
            else if (oLz.Tv(operation, "imapGetMailboxInfo"))
            {
                em.k();
            }
            else if (oLz.Tv(operation, "imapListMailboxes"))
            {
                em.Yv();
            }
            else if (oLz.Tv(operation, "imapRenameMailbox"))
            {
                em.YJ();
            }
            else if (oLz.Tv(operation, "imapDeleteMailbox"))
            {
                em.x();
            }
            else if (oLz.Tv(operation, "imapSearch"))
            {
                em.YO();
            }
            else if (oLz.Tv(operation, "imapPut"))
            {
                em.Ya();
            }
            else if (oLz.Tv(operation, "imapDelete"))
            {
                em.Q();
            }
            else if (oLz.Tv(operation, "imapListMessages"))
            {
                bool uidMode = fYk.k(a.HZ("uidmode"));
                if (uidMode)
                {
                    // In uid mode a non-empty startid is rejected: uidmode true with startid 5
                    // throws the List Messages error, while uidmode false lets it through.
                    if (!oLz.hN(a.HZ("startid")))
                    {
                        throw fNo.m("List Messages", "'startid' is only valid when 'uidmode' is FALSE.");
                    }
                }

                // A fresh fMd replaces the one built above, so this branch re-applies the service
                // mode itself: Gmail when isgmailspecial is set, Outlook only when it is not.
                em = new fMd(a);
                if (oLz.TJ(a.HZ("isgmailspecial"), false))
                {
                    em.v(true);
                }
                else if (oLz.TJ(a.HZ("isoutlookspecial"), false))
                {
                    em.a(true);
                }

                em.s(oLz.TJ(a.HZ(""), true));
            }
        }

        /// <summary>
        /// Throws the 403 error, with base.v filling {0}, when the provider rejects operation code
        /// a; returns quietly otherwise.
        /// </summary>
        public void v(uint a)
        {
            if (!((oYh)q).wa(a))
                throw xSA.v("403", "The provider does not allow the \"{0}\" operation.", base.v);
        }        
    }
}
