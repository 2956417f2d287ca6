/*
 * Supplies the POP error messages and turns them into SinkException objects. CreateException hands
 * the single static Instance, the type, the message key and the format arguments to
 * Localization.CreateError. TranslateMessage looks a message up in the table that the constructor
 * builds.
 */
using System;

namespace QueryEngine
{
	internal class PopErrorCatalog : ErrorCatalogBase
	{
		public static PopErrorCatalog Instance = new PopErrorCatalog();

		/// <summary>
		/// A lookup hits only when the message passed in equals one of these keys character for
		/// character.
		/// </summary>
		private SynchronizedTable<String, String> m_KeyLocalizationLookup = null;

		protected internal PopErrorCatalog() 
		{
			m_KeyLocalizationLookup = new SynchronizedTable<String, String>();
			// Each entry pairs a key with its replacement text. For most entries the two are
			// identical, while the disconnect, attachment-not-found and mailbox messages have
			// different wording.
			m_KeyLocalizationLookup.Swap("Error while connecting to the POP server {0}", "Error while connecting to the POP server {0}");
			m_KeyLocalizationLookup.Swap("Error while disconnecting from the POP server {0}", "Error while disconnecting from POP Server {0}");
			m_KeyLocalizationLookup.Swap("Could not decode MimeMessage for index id: {0} {1}", "Could not decode MimeMessage for index id: {0} {1}");
			m_KeyLocalizationLookup.Swap("Id must be specified.", "Id must be specified.");
			m_KeyLocalizationLookup.Swap("PartId or PartFileName must be specified.", "PartId or PartFileName must be specified.");
			m_KeyLocalizationLookup.Swap("The requested attachment part or file could not be found.", "The requested part of the attachment or attached file could not be found.");
			m_KeyLocalizationLookup.Swap("Error deleting POP message. {0}", "Error deleting POP message. {0}");
			m_KeyLocalizationLookup.Swap("POP does not support mailboxes. Only INBOX is available.", "POP does not support mailboxes, only INBOX is available.");
			m_KeyLocalizationLookup.Swap("Action not supported. You must execute SELECT, INSERT, or DELETE.", "Action not supported. You must execute SELECT, INSERT, or DELETE.");
			m_KeyLocalizationLookup.Swap("Attachments and AttachmentData must contain the same number of items when specifying attachment data.", "Attachments and AttachmentData must contain the same number of items when specifying attachment data.");
			m_KeyLocalizationLookup.Swap("You must specify a MessageBody.", "You must specify a MessageBody.");
			m_KeyLocalizationLookup.Swap("You must specify the Id of the mail item to delete.", "You must specify the Id of the mail item to delete.");
			m_KeyLocalizationLookup.Swap("To send an email, you must specify the ToEmail and Subject.", "To send an email, you must specify the ToEmail and Subject.");
		}

		/// <summary>
		/// The table is consulted only when p_sType equals Localization.JapaneseCulture. A missing
		/// or empty entry, or any other type, returns p_sMessage unchanged. Example: with that
		/// culture, the attachment-not-found key returns its reworded text.
		/// </summary>
		public String TranslateMessage(String p_sType, String p_sMessage)
		{
			String localizedString = p_sMessage;
			if (p_sType.Equals(Localization.JapaneseCulture))
			{
				String lookupString = m_KeyLocalizationLookup.GetItem(p_sMessage);
				if (StringUtil.IsNullOrEmpty(lookupString) == false)
				{
					localizedString = lookupString;
				}
			}

			return localizedString;
		}

		public static SinkException CreateException(String p_sType, String p_sMessage, params Object[] p_Args)
		{
			SinkException exception = Localization.CreateError(Instance, p_sType, p_sMessage, p_Args);
			return exception;
		}
    }
}
