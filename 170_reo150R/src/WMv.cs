/*
 * Adapts WMR to a mailbox table with Id, MessagesCount and RecentMessagesCount columns. For IMAP,
 * QF turns the row action into an operation name in U, usually a handler in P, and the matching
 * inputs. For POP, a Get writes fixed Inbox values through u.Fa and calls u.uQ, and every other
 * action throws. Qs runs on each result item: it adds Mailbox after a successful create, then uses
 * L to write the mailbox, messages and recent values under their column names.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Core.Context;
using EvdeFen.Core.Encryption;
using EvdeFen.Core.Internal.Protocols.IMAP;
using EvdeFen.Core.Internal.Protocols.POP;
using EvdeFen.Core.Internal.Sql;
using EvdeFen.Core.Internal.Utilities;
using EvdeFen.Core.Remoting;
using EvdeFen.Core.Remoting.Queries;
using EvdeFen.Core.Remoting.Queries.Insert;
using EvdeFen.Core.Remoting.Queries.SearchModifier;
using EvdeFen.Core.Remoting.Queries.Update;

namespace reo150R
{
	internal class WMv : WMR
	{
		internal static char[] R;

		protected internal string[] columnNames = new string[3]
		{
			"Id",
			"MessagesCount",
			"RecentMessagesCount"
		};

		protected internal string[] sourceNames = new string[3]
		{
			"mailbox",
			"messages",
			"recent"
		};

		protected internal override void QF(Wht item)
		{
			if (!Wcz.q(E, "IMAP"))
			{
				if (O.Equals("Get"))
				{
					u.Fa("Id", "Inbox");
					u.Fa("Mailbox", "Inbox");
					u.Fa("MessagesCount", "0");
					u.Fa("RecentMessagesCount", "0");
					u.uQ();
					return;
				}
				throw Wbc.f("Mailboxes", "POP does not support mailboxes. Only INBOX is available.", new object[0]);
			}
			if (!O.Equals("Get"))
			{
				if (O.Equals("Post"))
				{
					U = "imapCreateMailbox";
					P = new Wbe();
					return;
				}
				// Merge takes the new name from Mailbox and the current one from Id. For example,
				// Id "Work" with Mailbox "Projects" gives mailbox "Work" and newname "Projects".
				if (O.Equals("Merge"))
				{
					if (WRo.lY(u.pC("Mailbox")))
					{
						throw Wbz.d("Mailboxes", "You must specify a new mailbox name.", new object[0]);
					}
					U = "imapRenameMailbox";
					item.DK("newname", item.Mu("Mailbox"));
					item.DK("mailbox", item.Mu("Id"));
					return;
				}
				if (O.Equals("Delete"))
				{
					U = "imapDeleteMailbox";
					P = new Wbv();
					if (WRo.lY(u.pC("Mailbox")))
					{
						item.DK("mailbox", item.Mu("Id"));
					}
					return;
				}
				throw Wbz.d("Mailboxes", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", new object[0]);
			}
			if (!WRo.lY(u.pC("Id")))
			{
				U = "imapGetMailboxInfo";
				P = new WbM();
				item.DK("mailbox", u.pC("Id"));
				return;
			}
			// Without an Id, Get lists mailboxes, and an empty Mailbox filter falls back to the
			// IMAP LIST pattern "*".
			U = "imapListMailboxes";
			P = new WMF();
			if (!WRo.lY(u.pC("Mailbox")))
			{
				item.DK("searchcriteria", u.pC("Mailbox"));
			}
			else
			{
				item.DK("searchcriteria", "*");
			}
			item.DK("outputMailboxOnly", "true");
		}

		protected internal override void Qs(Wht item)
		{
			// The success check lower-cases the value, so "True" and "TRUE" both count as a
			// successful create.
			if (U.Equals("imapCreateMailbox") && !WRo.lY(item.Mu("success")) && item.Mu("success").ToLower().Equals("true"))
			{
				item.DK("Mailbox", u.pC("Mailbox"));
			}
			L(item, sourceNames, columnNames);
		}

		public static void L(Wht item, string[] sources, string[] targets)
		{
			for (int i = 0; i < sources.Length; i++)
			{
				// A value is passed on only when present and when the source and target names
				// differ ignoring case; the source entry stays in the item. targets must be at
				// least as long as sources. For example, messages "12" is written as MessagesCount
				// "12".
				if (!WRo.lY(item.Mu(sources[i])) && !sources[i].ToLower().Equals(targets[i].ToLower()))
				{
					item.DK(targets[i], item.Mu(sources[i]));
				}
			}
		}
	}
}
