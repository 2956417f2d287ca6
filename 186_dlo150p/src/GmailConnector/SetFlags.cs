/*
 * Describes and runs the operation that sets IMAP flags such as \Seen on a message in a Gmail
 * mailbox. GetDescription builds its schema from the SSL and uidmode fragments plus the imap
 * namespace and an ssl namespace element, instead of the Gmail namespace fragment the other
 * operations use. Execute rejects GAE and stores the request. It then configures an ImapConnector
 * for the Gmail IMAP host and port with SSL mode 1 and calls SetMessageFlags, which is handed only
 * the request.
 */
namespace GmailConnector
{
	/// <summary>
	/// <para>Use the MailSetFlags fuction to set the flags for the specified message.</para>
	/// </summary>
	internal class SetFlags: GmailSettings, IOperation
	{
		private static string METHOD = "setflags";

		#region Implementation of IOperation

    /// <summary>
    /// <para>Returns a string containing the entire description of this operation.</para>
    /// </summary>
    /// <returns> string</returns>
    public string GetDescription()
    {
      DescriptionBuilder sb = new DescriptionBuilder();

      sb.Append("<rsb:info desc='");
      sb.Append("Sets the specified flags to the specified messages.");
      sb.Append("'>");

      sb.Append(GmailSettings.SslSchema);
      sb.Append(GmailSettings.UidModeSchema);

      sb.Append(DescriptionText.GetNamespace("imap"));
      sb.Append("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");

      sb.Append("<input name=mailbox         desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
      sb.Append("<input name=id              desc='The message ID to operate on.' required=true />");
      // Backslashes are doubled for the C# literal, so the schema text holds single ones; the
      // default, for example, reads \Seen.
      sb.Append("<input name=flags           desc='Sets the specified flags to the message specified by message set. (e.g., \\Seen, \\Deleted, \\Draft)' required=true default='\\Seen' />");

      sb.Append("<output name=success        desc='Whether or not the operation was successful.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
		/// <summary>
		/// <para>Set the specified flags to the specified message.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes first, so on that platform the call fails with a MailSetFlags error
      // before any connection.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailSetFlags", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			// The connection settings must be in place before SetMessageFlags, the call that
			// contacts the server.
			ic.SetSslMode(1);
			ic.SetMessageFlags();
		}
		#endregion
	}
}
