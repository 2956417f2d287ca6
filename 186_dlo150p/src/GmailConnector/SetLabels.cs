/*
 * Describes and runs the operation that sets Gmail labels on a message, replacing the labels it
 * already has. GetDescription uses the SSL fragment, the imap namespace and an ssl namespace
 * element rather than the Gmail namespace fragment. Execute rejects GAE and stores the request. It
 * then configures an ImapConnector for the Gmail IMAP host and port with SSL mode 1 and calls
 * ReplaceMessageLabels, which is handed only the request.
 */
namespace GmailConnector
{
	/// <summary>
	/// <para>Use the MailSetLabels fuction to set the Gmail labels for the specified message.</para>
	/// </summary>
	internal class SetLabels: GmailSettings, IOperation
	{
		private static string METHOD = "setlabels";

		#region Implementation of IOperation

    /// <summary>
    /// <para>Returns a string containing the entire description of this operation.</para>
    /// </summary>
    /// <returns> string</returns>
    public string GetDescription()
    {
      DescriptionBuilder sb = new DescriptionBuilder();

      sb.Append("<rsb:info desc='");
      sb.Append("Set the specified labels to the specified messages.");
      sb.Append("'>");

      sb.Append(GmailSettings.SslSchema);

      sb.Append(DescriptionText.GetNamespace("imap"));
      sb.Append("<ns prefix='ssl' name='http://www.melmetro.com/ns?ssl/' />");

      // Here the uidmode fragment comes after the namespace elements, whereas SetFlags appends it
      // before them.
      sb.Append(GmailSettings.UidModeSchema);
      sb.Append("<input name=mailbox         desc='The Gmail mailbox where the message is located.' default='Inbox' required=true />");
      sb.Append("<input name=id              desc='The message ID to operate on.' required=true />");
      // labels is a space-separated list, so 'Travel Work' names two labels, Travel and Work.
      sb.Append("<input name=labels          desc='Set the specified labels to the message specified by message set, removing existing labels. These separate are split by space (e.g. Travel Work)' required=true default='' />");
      
      sb.Append("<output name=success        desc='Whether or not the operation was successful.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
		/// <summary>
		/// <para>Set the specified labels to the specified message.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes first, so on that platform the call fails with a MailSetLabels error
      // before any connection.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailSetLabels", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			// SSL mode, server and port must be set before ReplaceMessageLabels, the call that
			// reaches the server.
			ic.SetSslMode(1);
			ic.ReplaceMessageLabels();
		}
		#endregion
	}
}
