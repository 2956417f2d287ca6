/*
 * Implements the POP list resource, which lists messages from one account. DF returns the rsb:info
 * markup for the required server, port, user and password inputs, the shared connection options,
 * the paging and content inputs, and one output set per message: id, size, subject, date, the
 * address fields, text, headers, attachments and numbered part entries, plus a nextpageindex for
 * paging. Cv builds a WbU from rm and calls its O method, passing no values to rm and calling no
 * uQ itself.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using reo150R;

namespace reo150R {
internal class list : PopResource, se {
  #region Interface
  /*
   * Set the input names and descriptions.
   * Show help/documentation for the resource.
  */
  public string DF() {
    #region Input/Output
    // Each Append adds one or more input or output elements, and the order here is the order they
    // appear in the returned markup.
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    sb.Append("<rsb:info desc='Lists all messages in a particular POP account.'>" + reo150R.WDp.L("pop"));
    sb.Append("<input name=server source=pop_server desc='Host name or IP address of the POP server.' required=true/><input name=port source=pop_port desc='The port number that the server is listening on.' default='110'/><input name=user source=pop_user desc='The username to present during authentication.' required=true/><input name=password source=pop_password desc='The password to present during authentication.' required=true/>");
    sb.Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
    // startid and maxitems use 0 as a special value: by their descriptions, 0 means start with the
    // most recent message and list all messages rather than none.
    sb.Append("<input name=startid             desc='The message id number to start with. The defailt (0) starts with the most recent message.' default='0' />");
    sb.Append("<input name=maxitems            desc='The maximum number of messages to list. The default (0) lists all messages.' default='0' />");
    // maxlines counts body lines beyond the headers, and 0 again means the whole message, so by
    // the description a value of 5 asks for the headers plus five lines.
    sb.Append("<input name=maxlines            desc='The maximum number of message lines besides headers to retrieve. The default (0) retrieves the entire message .' default='0' />");
    // itemsperpage and startpageindex have no default; startpageindex is zero-based, so page index
    // 2 with 10 items per page begins after 2 × 10 = 20 items, at the 21st, and nextpageindex is
    // the output to pass back for the following page.
    sb.Append("<input name=itemsperpage        desc='The maximum number of items to be returned per page.' />");
    sb.Append("<input name=startpageindex      desc='The page index to begin listing items at. (Zero-based index)' />");
    // IncludeMessage defaults to FALSE, and its description warns that turning it on to return
    // bodies and headers greatly slows the listing.
    sb.Append("<input name=IncludeMessage      desc='Determines whether to include message body and message headers in the listing.  This will greatly decrease performance.' default='FALSE'/>");
    // downloadattachments and attachmentfolder work together: by the attachmentfolder description,
    // once a folder is set the data goes to files and AttachmentData carries none; otherwise it is
    // returned Base64 encoded when requested.
    sb.Append("<input name=downloadattachments desc='Whether to return attachment data in the mail msesage. This will be Base64 Encoded.' default='FALSE' />");
    sb.Append("<input name=attachmentfolder    desc='Folder to download attachments to.  If this is set, AttachmentData will not contain data, data will be written to files.' />");
    // With uidmode FALSE the id output is the message number for the current connection; TRUE
    // returns the server's unique ID instead, which stays the same across connections.
    sb.Append("<input name=uidmode             desc='If true, will return the unique server ID for the email message.  If false, returns the id of the message over the lifetime of the connection.' default='FALSE' />");
    sb.Append("<output name=id                desc='The id of the current message.'/>");
    sb.Append("<output name=size              desc='The size, in bytes, of the current message.'/>");
    sb.Append("<output name=subject           desc='The subject of the current message.'/>");
    sb.Append("<output name=date              desc='The date the current message was sent.'/>");
    sb.Append("<output name=from              desc='The name and email address of the sender.' />");
    sb.Append("<output name=to                desc='The main recipients of the email.' />");
    sb.Append("<output name=cc                desc='The CC recipients of the email.' />");
    // Only bcc is described as a semicolon-separated list; the to and cc descriptions give no
    // format.
    sb.Append("<output name=bcc               desc='The semicolon separated list of names and email addresses of the BCCed recipients.' />");
    sb.Append("<output name=messagetext       desc='The body of the email.'/>");
    sb.Append("<output name=headers           desc='The headers of the email.'/>");
    sb.Append("<output name=attachments       desc='The attachment file names included in the message.'/>");
    sb.Append("<output name=attachmentdata    desc='The base64 encoded attachment data included with the message.' />");
    // The four part outputs, each ending in #, describe the parts of the current message: content
    // type, filename, id and size.
    sb.Append("<output name=part:contenttype# desc='The content type of the message part.' />");
    sb.Append("<output name=part:filename#    desc='The filename of the message part.' />");
    sb.Append("<output name=part:id#          desc='The ID of the message part.' />");
    sb.Append("<output name=part:size#        desc='The size of the message part.' />");
    sb.Append("<output name=nextpageindex     desc='The next page index to be listed.' />");
    sb.Append("</rsb:info>");
    return sb.ToString();
    #endregion
  }

  /*
   * This is where you do the actual work.
  */
  public void Cv(reo150R.WYz rm) {
    WbU POPInfo = new WbU(rm);
    // All listing, paging and output work is left to O, and this method sets nothing on rm itself.
    POPInfo.O();
  }
  #endregion
}
}
