/*
 * Declares and runs the operation that fetches one part of a stored Gmail message over IMAP.
 * GetDescription assembles the operation's input and output schema as a single string of rsb
 * markup. Execute refuses to run under GAE and records the request on the instance. It then hands
 * the request to an ImapConnector pointed at the Gmail IMAP host and port with SSL mode 1. The
 * connector is given nothing but the request, so mailbox, id, partid, partfilename and localfile
 * can only reach it through that request.
 */
namespace GmailConnector
{
  /// <summary>
  /// <para>Use the MailGetPart function to retrieve the data of the mail message part specified by ID or file name.</para>
  /// </summary>
  internal class GetMessagePart : GmailSettings, IOperation
  {
    #region Implementation of IOperation

    /// <summary>
    /// <para>Returns a string containing the entire description of this operation.</para>
    /// </summary>
    /// <returns> string</returns>
    public string GetDescription()
    {
      DescriptionBuilder sb = new DescriptionBuilder();

      // The desc attribute opened here is closed by the third append, so these three appends must
      // stay together and in this order.
      sb.Append("<rsb:info desc='");
      sb.Append("Gets the message part specified by messageID and PartID from the server.");
      sb.Append("'>");

      // Shared fragments from GmailSettings go in right after the opening tag, ahead of this
      // operation's own inputs and outputs; the closing tag appended at the end must stay last.
      sb.Append(GmailSettings.GmailNamespace);
      sb.Append(GmailSettings.SslSchema);

      sb.Append(GmailSettings.UidModeSchema);

      sb.Append("<input name=mailbox         desc='The mailbox where the message is located.' default='Inbox' required=true />");
      sb.Append("<input name=id              desc='The ID of the message containing the attachment.' required=true default='1'/>");
      // Neither partid nor partfilename is marked required, because the rule is that one of the
      // two must be supplied rather than both.
      sb.Append("<input name=partid          desc='The part ID of the part to retrieve.  Either partid or partfilename must be defined.' />");
      sb.Append("<input name=partfilename    desc='The part filename of the part to retrieve. Either partid or partfilename must be defined.' />");
      sb.Append("<input name=localfile       desc='The localfile where the part data is stored.' />");

      sb.Append("<output name=content        desc='The binary content of the message part.' />");
      sb.Append("<output name=filename       desc='The filename of the message part.' />");
      sb.Append("<output name=size           desc='The size of the message part.' />");
      sb.Append("<output name=ssl:issuer          desc='The issuer of the SSL certificate.' />");
      sb.Append("<output name=ssl:subject         desc='The subject of the SSL certificate.' />");

      sb.Append("</rsb:info>");

      return sb.ToString();
    }

    /// <summary>
    /// <para>Get the mail message part specified by messageid from the server</para>
    /// </summary>
    /// <param name="request">The request context.</param>
    public void Execute(IRequestContext request)
    {
      // The GAE check runs before anything else, so on that platform the call fails with a
      // MailGetPart error and no connection is attempted.
      if(OperationHelper.UsingGAE())
      {
        throw GmailErrorMessages.CreateException("MailGetPart", "This operation is not supported on the GAE platform.", new object[0]);
      }
      this.connection = request; // set the instance version of the state.
      ImapConnector ic = new ImapConnector(request);
      ic.SetServer(GmailSettings.ImapHost);
      ic.SetPort(GmailSettings.ImapPort);
      // Server, port and SSL mode must all be set before GetMessagePart, because that is the call
      // that contacts the server.
      ic.SetSslMode(1);
      ic.GetMessagePart();
    }
    #endregion
  }
}
