/*
 * Maps English error texts to replacement texts for the Japanese culture, and builds SinkException
 * errors through the shared Instance. The constructor fills a SynchronizedTable keyed by the exact
 * English text. CreateError hands Instance, the operation name, the English message and the format
 * values to Localization.CreateError. LocalizeMessage consults the table only when the culture
 * prefix equals Localization.JapaneseCulture, and otherwise returns the given text unchanged. A
 * key must therefore match the thrown message character for character.
 */
using System;
using EvdeFen.Raldebex;

namespace QueryEngine {
	/// <summary>
	/// Generates the errors of the mail provider
	/// </summary>
	internal class ErrorMessageCatalog : ErrorCatalogBase {
		/// <summary>
		/// Keyed by the message text exactly as the throwing code writes it; each value is what
		/// LocalizeMessage returns in place of that key.
		/// </summary>
		private SynchronizedTable<string, string> messages = null;
		protected internal ErrorMessageCatalog() {
			messages = new SynchronizedTable<string, string>();
			// Swap gets the key first and the replacement second; most entries here map a text to
			// itself, so looking those keys up yields the same wording.
			messages.Swap(
				"'startid' is only valid when 'uidmode' is FALSE.",
				"'startid' is only valid when 'uidmode' is FALSE.");
			messages.Swap("'sortcriteria' is only valid when 'uidmode' is TRUE.",
					"'sortcriteria' is only valid when 'uidmode' is TRUE.");
			messages.Swap(
				"The operation {0} has not been mapped.",
				"The operation {0} has not been mapped.");
			messages.Swap(
					"You must specify the protocol to be used, either IMAP or POP.",
				"You must specify the protocol to be used, either IMAP or POP.");
			messages.Swap( 
					"Invalid flag {0} included in the search criteria.",
					"Invalid flag {0} included in the search criteria.");
			// Key and value differ here, so a lookup on this key returns the shorter value text
			// rather than the key.
			messages.Swap( 
					"The operator {0} is not supported for the column {1}",
					"'{0} is not supported for the column {1}");
			messages.Swap( 
					"Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.",
					"Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.");
			messages.Swap( 
					"You must specify a new mailbox name.",
					"You must specify a new mailbox name.");
			messages.Swap( 
					"Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.",
					"Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
			messages.Swap( 
					"To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.",
					"To send an email, you must specify the ToEmail and Subject.  To put an email, you must specify a mailbox.");
			messages.Swap( 
					"You must specify a MessageBody.",	"You must specify a MessageBody.");
			messages.Swap( 
					"Attachments and AttachmentData must contain the same number of items when specifying attachment data.",
					"Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
			messages.Swap( 
					"You cannot update multiple Labels, Flags, or Mailboxes at the same time.",
					"You cannot update multiple Labels, Flags, or Mailboxes at the same time.");
			messages.Swap( 
					"This feature is limited to use with Google only.",
					"This feature is limited to use with Google only.");
			messages.Swap( 
					"You must specify both the the Message Id of the message you want to move.",
					"You must specify both the the Message Id of the message you want to move.");
			messages.Swap( 
					"You cannot update this column.",
					"You cannot update this column.");
			messages.Swap( 
					"You must specify the Id of the mail item to delete.",
					"You must specify the Id of the mail item to delete.");
			messages.Swap( 
					"To send an email, you must specify the ToEmail and Subject.",
					"To send an email, you must specify the ToEmail and Subject.");
			messages.Swap( 
					"Gmail does not support ordering results.",
					"Gmail does not support ordering results.");
			// The key says "cannot" while the value says "can not", so LocalizeMessage changes the
			// wording of this message.
			messages.Swap( 
					"You cannot ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.",
					"You can not ORDER BY the {0} column with IMAP. Only Date, To, From, CC, Subject, and Size are available for ORDER BY.");
			messages.Swap( 
					"ORDER BY is not supported for the {0} table",
					"ORDER BY is not supported for the {0} table");
		}
			/// <summary>
			/// Creates a new localized error.
			/// </summary>
			/// <param name="productName">The name of the operation that failed</param>
			/// <param name="defaultMessage">The message describing the error</param>
			/// <param name="parms">The values to format into the message</param>
		public static SinkException CreateError(  string productName, string defaultMessage, params object[] parms) {
			// Instance is created by its static field initializer before this static method can
			// run, so the table is already filled when any error is built.
			SinkException error = Localization.CreateError(Instance, productName, defaultMessage, parms);
			return error;
		}
		
		/// <summary>
		/// Converts the specified driver error to the actual localized error message
		/// </summary>
		/// <param name="prefix"></param>
		/// <param name="errorCode"></param>
		/// <returns></returns>
		public string LocalizeMessage(string prefix, string errorCode) {
			string trimmed = errorCode;
			// prefix must not be null, since Equals is called on it. For any other culture the
			// table is skipped, so "You cannot update this column." comes back as given.
			if (prefix.Equals(Localization.JapaneseCulture)) {
				string preferred = messages.GetItem(errorCode);
				// When StringUtil.yv returns true for the found value, the original errorCode is
				// kept instead of the table entry.
				if(!StringUtil.yv(preferred)) {
					trimmed = preferred;
				}
			}
			return trimmed;
		}
		
		/// <summary>
		/// Single shared catalog passed by CreateError; its constructor fills the table once, when
		/// the class is initialized.
		/// </summary>
		public static ErrorMessageCatalog Instance = new ErrorMessageCatalog();
	}
}
