/*
 * Describes and runs the operation that appends a message to a Gmail mailbox without sending it.
 * GetDescription declares two ways to supply the message. One is raw IMAP data; the other is the
 * separate sender, recipient, subject, body, attachment and header-level fields. Execute rejects
 * GAE and stores the request. It then configures an ImapConnector for the Gmail IMAP host and port
 * with SSL mode 1 and calls AppendMessage, which is handed only the request.
 */
using System;

namespace GmailConnector
{
	/// <summary>
	/// <para>Use the MailPut function to put a message on the Gmail server. This does not send any email.</para>
	/// </summary>
	internal class PutMessage : GmailSettings, IOperation
	{
		#region Implementation of IOperation
		
    /// <summary>
    /// <para>Returns a string containing the entire description of this operation.</para>
    /// </summary>
    /// <returns> string</returns>
    public string GetDescription()
    {
      DescriptionBuilder sb = new DescriptionBuilder();

      sb.Append("<rsb:info desc='");
      sb.Append("Puts a message on the GMail server. This does not send any email.");
      sb.Append("'>");

      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      sb.Append(GmailSettings.UidModeSchema);

      sb.Append("<input name=mailbox         desc='The mailbox to put the data into.' default='Inbox' required=true />");
      
      // Only mailbox is required, so the schema itself does not reject a call that supplies
      // neither data nor any of the field inputs.
      sb.Append("<input name=data            desc='The IMAP message data to put to the server. If this input is specifed, other email inputs will be ignored.' style='multi-line' />");
      
      sb.Append("<input name=from            desc='The email address of the sender.' />");
      sb.Append("<input name=to              desc='A comma separated list of addresses for destinations.' source='smtp_to' />");
      sb.Append("<input name=subject         desc='The subject of the mail message.' />");
      // Here text and html are both optional, whereas SendMail throws when both are blank.
      sb.Append("<input name=text            desc='The text part of the message to be sent (automatically set if html input is specified).' style='multi-line'/>");
      sb.Append("<input name=html            desc='The html part of the message to be sent.' style='multi-line'/>");
      // attachment# repeats, taking one file per index.
      sb.Append("<input name=attachment#     desc='File(s) to attach to the message.'/>");
      sb.Append("<input name=cc              desc='A comma separated list of addresses for the cc field.' />");
      sb.Append("<input name=bcc             desc='A comma separated list of addresses for the bcc field.' />");
      // importance, priority and sensitivity each default to UNSPECIFIED. SendMail turns the same
      // words into numeric codes from 0 to 3.
      sb.Append("<input name=importance      desc='Importance of the mail message.' values='UNSPECICIFIED,LOW,NORMAL,HIGH' default='UNSPECIFIED' />");
      sb.Append("<input name=priority        desc='Priority of the mail message.' values='UNSPECICIFIED,NONURGENT,NORMAL,URGENT' default='UNSPECIFIED' />");
      sb.Append("<input name=sensitivity     desc='Sensitivity of the mail message.' values='UNSPECICIFIED,PERSONAL,PRIVATE,COMPANYCONFIDENTIAL' default='UNSPECIFIED' />");

      sb.Append("<output name=success        desc='Boolean response indicating whether or not the operation was successful.'/>");
      sb.Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }
		/// <summary>
		/// <para>Append the data specified to the mailbox.</para>
		/// </summary>
		/// <param name="request">The request context.</param>
		public void Execute(IRequestContext request)
		{
      // Rejecting GAE comes first, so on that platform the call fails with a MailPut error and
      // nothing is appended.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailPut", "This operation is not supported on the GAE platform.", new object[0]);
      }
			this.connection = request; // set the instance version of the state.
			ImapConnector ic = new ImapConnector(request);
			ic.SetServer(GmailSettings.ImapHost);
			ic.SetPort(GmailSettings.ImapPort);
			ic.SetSslMode(1);

			// AppendMessage is called only after server, port and SSL mode are set, since it is
			// the call that reaches the server.
			ic.AppendMessage();
		}
		#endregion
	}
}
