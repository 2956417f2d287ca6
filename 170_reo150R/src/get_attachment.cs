/*
 * Implements the POP get_attachment resource, which fetches one message part. DF returns the
 * rsb:info markup listing the required server, port, user and password inputs, the shared
 * connection options, a required message id, the partid and partfilename selectors, an optional
 * localfile, and content, size and filename outputs. Cv only builds a WbU from rm and calls its f
 * method; it passes no values to rm and makes no uQ call itself, so this method neither validates
 * the inputs nor sets any outputs.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using reo150R;

namespace reo150R {
internal class get_attachment : PopResource, se  {
  #region Interface
  /// <summary>
  /// The outer Interface region opened above DF closes after Cv, so both methods sit inside it,
  /// while the nested Input/Output region covers only DF's body.
  /// </summary>
  public string DF()
  {
    #region Input/Output
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    // The description and WDp.L("pop") are joined into the first fragment, so the opening tag
    // comes first.
    sb.Append("<rsb:info desc='Gets the message part specified by messageID and PartID from the POP server.'>" + reo150R.WDp.L("pop"));
    sb.Append("<input name=server source=pop_server desc='Host name or IP address of the POP server.' required=true/><input name=port source=pop_port desc='The port number that the server is listening on.' default='110'/><input name=user source=pop_user desc='The username to present during authentication.' required=true/><input name=password source=pop_password desc='The password to present during authentication.' required=true/>");
    sb.Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
    sb.Append("<input name=id              desc='The ID of the message to containing the attachment.' required=true/>");
    // partid and partfilename are declared as alternatives: neither is marked required, and the
    // description states that one of them must be given, a rule the markup itself does not
    // enforce.
    sb.Append("<input name=partid          desc='The part ID of the part to retrieve. Either the partid or the partfilename input must be specified.' />");
    sb.Append("<input name=partfilename    desc='The part filename of the part to retrieve. Either the partid or the partfilename input must be specified.' />");
    // localfile has no default and is not required; its description names it as the place the part
    // data is stored.
    sb.Append("<input name=localfile       desc='The localfile where the part data is to be stored.' />");
    // The three outputs describe the fetched part: its content, size and filename.
    sb.Append("<output name=content        desc='The binary content of the message part.' />");
    sb.Append("<output name=size           desc='The size of the message part.' />");
    sb.Append("<output name=filename       desc='The filename of the message part.' />");

    sb.Append("</rsb:info>");
    
    return sb.ToString();
    #endregion
  }

  /*
   * This is where you do the actual work.
  */
  public void Cv(reo150R.WYz rm)
  {
    WbU POPInfo = new WbU(rm);
    // Cv depends entirely on f for the attachment lookup; nothing follows the call, so no success
    // flag is set here as it is in delete.
    POPInfo.f();
  }
  #endregion
}
}
