/*
 * Maps actions on the mailbox table onto IMAP mailbox procedures by setting the procedure name S,
 * the procedure object Q and input attributes in cm, then renames output attributes back to column
 * names. THw.eV calls Of before running Q, and THw.ec calls Ox on each output. For any protocol
 * not matching IMAP, only Get is answered, with one fixed Inbox row.
 */
using System;
using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// Performs the desired mailbox operation, after first setting up the connection.
	/// </summary>
	class THf : THw {

		/// <summary>
		/// Handles operation-specific tasks
		/// </summary>
		/// <param name="cm">The attributes of the operation's input</param>
		protected internal override void Of(Twg cm) {
			if (TRn.m(y, "IMAP")) {
				if (o.Equals("Get")) {
					// An Id selects one mailbox's info; without it all mailboxes are listed, using
					// Mailbox as the pattern or "*".
					if (!Tqg.Tb(A.Se("Id"))) {
						S = "imapGetMailboxInfo";
						Q = new TbO();
						cm.SetAttr("mailbox", A.Se("Id"));
					} else {
						S = "imapListMailboxes";
						Q = new Tby();

						if (!Tqg.Tb(A.Se("Mailbox"))) {
							cm.SetAttr("searchcriteria", A.Se("Mailbox"));
						} else {
							cm.SetAttr("searchcriteria", "*");
						}
						cm.SetAttr("outputMailboxOnly", "true");
					}
				} else if (o.Equals("Post")) {
					S = "imapCreateMailbox";
					Q = new Tbk();

				} else if (o.Equals("Merge")) {
					if (Tqg.Tb(A.Se("Mailbox"))) {
						throw Tbx.D("Mailboxes", "You must specify a new mailbox name.");
					}
					S = "imapRenameMailbox";
					// newname is read before mailbox is set: Id "Work" with Mailbox "Archive"
					// renames "Work" to "Archive".
					cm.SetAttr("newname", cm.GetAttr("Mailbox"));
					cm.SetAttr("mailbox", cm.GetAttr("Id"));
				} else if (o.Equals("Delete")) {
					S = "imapDeleteMailbox";
					Q = new Tbf();

					// Id names the mailbox to delete only when no Mailbox input was given.
					if (Tqg.Tb(A.Se("Mailbox"))) {
						cm.SetAttr("mailbox", cm.GetAttr("Id"));
					}
				} else {
					throw Tbx.D("Mailboxes", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
				}
			} else {
				if (o.Equals("Get")) {
					// Q is not set in this branch, so the row comes only from these fixed values.
					A.Bq("Id", "Inbox");
					A.Bq("Mailbox", "Inbox");
					A.Bq("MessagesCount", "0");
					A.Bq("RecentMessagesCount", "0");

					A.dx();
				} else {
					throw Tbj.b("Mailboxes", "POP does not support mailboxes. Only INBOX is available.");
				}
			}

		}

		/// <summary>
		/// Transforms the ADO outputs into the MelmeTro outputs
		/// </summary>
		/// <param name="cm">The attributes of the operation's output</param>
		protected internal override void Ox(Twg cm) {
			// On a successful create, the requested Mailbox name is echoed into the output.
			if (S.Equals("imapCreateMailbox") && !Tqg.Tb(cm.GetAttr("success")) && cm.GetAttr("success").ToLower().Equals("true")) {
				cm.SetAttr("Mailbox", A.Se("Mailbox"));
			}

			G(cm, w, this.c);
		}

		protected internal string[] c = new[]{"Id","MessagesCount","RecentMessagesCount"};
		protected internal string[] w = new[]{"mailbox", "messages", "recent"};

		/// <summary>
		/// Arrays are paired by index, so b must be at least as long as a: with w and c, "messages"
		/// is copied to "MessagesCount"; pairs whose names differ only in case are skipped, and the
		/// source attribute is kept.
		/// </summary>
		public static void G(Twg cm, string[] a, string[] b) {
			for (int d = 0; d < a.Length; d++) {
				if (!Tqg.Tb(cm.GetAttr(a[d])) && !a[d].ToLower().Equals(b[d].ToLower())) {
					cm.SetAttr(b[d], cm.GetAttr(a[d]));
				}
			}
		}
	}
}
