/*
 * Holds the message table behind this provider's errors. One shared instance U fills a map from
 * message text to display text in its constructor. The static m builds an exception through oLU.c
 * tied to U, and oA swaps a message for its display text when the source matches oLU.A. All but
 * two entries map a message to itself, so most lookups return their input unchanged.
 */
using System;

using EvdeFen.Raldebex.Gmail;

namespace dlo220N
{
	/// <summary>
	/// Emailado Resource Manager used for lookups.
	/// </summary>
	internal class fNo : oUB
	{
		/// <summary>
		/// Our instance of the EmailadoResource
		/// </summary>
		public static fNo U = new fNo();		
		
		/// <summary>
		/// Keyed by the exact message text; a message not added here has no entry, and oA then
		/// keeps it as passed.
		/// </summary>
		private QAN<string, string> resources = null;

		/// <summary>
		/// Default Constructor.
		/// </summary>
		protected internal fNo()
		{
			// U is created in a static initializer, so this table is filled before the first
			// static call to m can use it.
			resources = new QAN<string, string>();
			
			resources.h("'startid' is only valid when 'uidmode' is FALSE.", 
				"'startid' is only valid when 'uidmode' is FALSE.");
			resources.h("'sortcriteria' is only valid when 'uidmode' is TRUE.", 
				"'sortcriteria' is only valid when 'uidmode' is TRUE.");
			resources.h("The operation {0} has not been mapped.", 
				"The operation {0} has not been mapped.");
			resources.h("You must specify the protocol to be used, either IMAP or POP.", 
				"You must specify the protocol to be used, either IMAP or POP.");
			resources.h("Invalid flag {0} included in the search criteria.", 
				"Invalid flag {0} included in the search criteria.");
			// One of the two entries whose display text differs from its key; both keep the {0}
			// and {1} placeholders.
			resources.h("The operator {0} is not supported for the column {1}", 
				"'{0} is not supported for the column {1}");
			resources.h("Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.", 
				"Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.");
			resources.h("You must specify a new mailbox name.", "You must specify a new mailbox name.");
			resources.h("Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", 
				"Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
			resources.h("To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.", 
				"To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
			resources.h("You must specify a MessageBody.", "You must specify a MessageBody.");
			resources.h("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", 
				"Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
			resources.h("You cannot update multiple Labels, Flags, or Mailboxes at the same time.", 
				"You cannot update multiple Labels, Flags, or Mailboxes at the same time.");
			resources.h("This feature is limited to use with Google only.", 
				"This feature is limited to use with Google only.");
			resources.h("You must specify both the the Message Id of the message you want to move.", 
				"You must specify both the the Message Id of the message you want to move.");			
			resources.h("You cannot update this column.", "You cannot update this column.");
			resources.h("You must specify the Id of the mail item to delete.", 
				"You must specify the Id of the mail item to delete.");
			resources.h("To send an email, you must specify the ToEmail and Subject.", 
				"To send an email, you must specify the ToEmail and Subject.");
			resources.h("Gmail does not support ordering results.", "Gmail does not support ordering results.");
			// The other differing entry: the display text reads can not where the key reads
			// cannot, and {0} is kept.
			resources.h("You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.", 
				"You can not ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.");
			resources.h("ORDER BY is not supported for the {0} table", 
				"ORDER BY is not supported for the {0} table");
		}
		
		/// <summary>
		/// Creates an exception using this resource manager.
		/// </summary>
		/// <param name="a">The source the exception applies to.</param>
		/// <param name="b">The message to use.</param>
		/// <param name="c">The format arguments of the message.</param>
		/// <returns>A new exception.</returns>
		public static oEj m(string a, string b, params Object[] c)
		{
            // Every exception made here is tied to the shared U table, with the source a, message
            // b and arguments c passed straight to oLU.c.
            oEj d = oLU.c(U, a, b, c);
			return d;                   
		}
		
		/// <summary>
		/// Converts the exception message using the current ResourceManager.
		/// </summary>
		/// <param name="a">The provider or service the message is from.</param>
		/// <param name="b">The message to convert using the ResourceManager.</param>
		/// <returns>Converted message.</returns>
		public String oA(string a, string b)
		{
			string c = b;
            // Only the source equal to oLU.A is translated; for any other source b is returned
            // untouched.
            if (a.Equals(oLU.A))
            {
                string d = this.resources.F(b);
				// b is replaced only when oLz.hN(d) is false. With b set to You must specify a
				// MessageBody., d is the same text, so the result matches b either way.
				if (!oLz.hN(d))
				{
					c = d;
				}
			}
			string e = c;
			return e;
		}		
	}
}
