/*
 * Supplies the message table used when Gmail operations raise errors. The shared Instance is built
 * at type initialization, and its constructor fills a text-to-text table. CreateException passes
 * that instance to ErrorResources.y, and Localize looks text up in the table when asked for the
 * matching language. Every entry maps a message to the identical English text, so a successful
 * lookup returns text equal to its input.
 */
namespace GmailConnector
{
	using System;
	using System.Runtime;
	using System.Security;

	// Provides localized strings.
	internal class GmailErrorMessages : LocalizableBase
	{
		/// <summary>
		/// Keys are the untranslated texts exactly as callers pass them, including the {0} and {1}
		/// placeholders, so a lookup must use the unformatted template.
		/// </summary>
		private TypeRegistry<string, string> translations = null;
		protected internal GmailErrorMessages() : base()
		{
			
		
			translations = new TypeRegistry<string, string>();
			translations.S("This operation is not supported on the GAE platform.", "This operation is not supported on the GAE platform.");
			translations.S("'startid' is only valid when 'uidmode' is FALSE.", "'startid' is only valid when 'uidmode' is FALSE.");
			translations.S("Either HTML or text must be specified.", "Either HTML or text must be specified.");
			translations.S("Error loading attachment", "Error loading attachment");
			translations.S("Invalid flag {0} included in the search criteria.", "Invalid flag {0} included in the search criteria.");
			translations.S("The operator {0} is not supported for column {1}.", "The operator {0} is not supported for column {1}.");
			translations.S("Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.", "Only COUNT(*) and COUNT(Id) are supported. Filtering with WHERE clauses is not supported.");
			translations.S("You must specify the User connection property to connect to Gmail.", "You must specify the User connection property to connect to Gmail.");
			translations.S("You must specify the Password property for the corresponding User, or obtain an OAuthAccessToken from the GetOAuthAccessToken stored procedure.", "You must specify the Password property for the corresponding User, or obtain an OAuthAccessToken from the GetOAuthAccessToken stored procedure.");
			translations.S("You must specify the name of the existing mailbox.", "You must specify the name of the existing mailbox.");
			translations.S("You must specify a NewName for the mailbox.", "You must specify a NewName for the mailbox.");
			translations.S("Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.", "Action not supported. You must execute SELECT, UPDATE, INSERT, or DELETE.");
			translations.S("To send an email, you must specify the ToEmail and Subject fields.  To put an email, you must specify a mailbox.", "To send an email, you must specify the ToEmail and Subject fields.  To put an email, you must specify a mailbox.");
			translations.S("You must specify the MessageBody field.", "You must specify the MessageBody field.");
			translations.S("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
			translations.S("You cannot update multiple Labels, Flags, and Mailboxes at the same time.", "You cannot update multiple Labels, Flags, and Mailboxes at the same time.");
			translations.S("You must specify the message Id of the message you want to move.", "You must specify the message Id of the message you want to move.");
			translations.S("You cannot update this column.", "You cannot update this column.");
			translations.S("Gmail does not support ordering results.", "Gmail does not support ordering results.");
			translations.S("ORDER BY is not supported for the {0} table", "ORDER BY is not supported for the {0} table");
			translations.S("The operation {0} has not been mapped.", "The operation {0} has not been mapped.");
			translations.S("You must specify the Id of the mail item to delete.", "You must specify the Id of the mail item to delete.");
		}
		
		public string Localize(string language, string text)
		{
			string result = text;
			// The lookup happens only when language equals ErrorResources.P; any other language
			// gets the text back unchanged. A null language throws at this Equals call.
			if (language.Equals(ErrorResources.P))
			{
				// A text missing from the table yields null here, and result keeps the input. For
				// example, 'Error loading attachment' returns itself whether it is found or not.
				string translated = translations.K(text);
				if (translated != null)
				{
					result = translated;
				}
			}
			return result;
		}
		

		/// <summary>
		/// Callers throw the returned exception themselves, as each operation's Execute does with
		/// codes such as MailGet and the not-supported message.
		/// </summary>
		public static GoogleApiException CreateException(string code, string message, params object[] args)
		{
			return ErrorResources.y(Instance, code, message, args);
		}
		/// <summary>
		/// This is created during static initialization, so the table is filled before the first
		/// CreateException call reads Instance.
		/// </summary>
		public static GmailErrorMessages Instance = new GmailErrorMessages();
	}
}
