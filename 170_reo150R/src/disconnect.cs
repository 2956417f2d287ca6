/*
 * Implements the POP disconnect resource: DF returns the rsb:info markup for the shared timeout,
 * firewall, SSL and logging options and a status output, with no server or credential inputs. Cv
 * creates a WbU from rm, takes the string returned by its L method and passes it to rm under the
 * key Status before calling rm.uQ. Unlike connect, the status text comes from the WbU call rather
 * than a fixed literal.
 */
using System;
using System.Text;
using reo150R;

namespace reo150R {
internal class disconnect : PopResource, se {

  #region Interface
  /*
   * Set the input names and descriptions.
   * Show help/documentation for the resource.
  */

  public string DF()
  {
    System.Text.StringBuilder sb = new System.Text.StringBuilder();
    // The opening tag carries the resource description and is joined with WDp.L("pop") in one
    // Append.
    sb.Append("<rsb:info desc='Disconnects all idle POP connections.'>" + reo150R.WDp.L("pop"));

    // The same connection-options block is repeated verbatim in each sibling resource's DF, so an
    // edit here is not shared with the others.
    sb.Append("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");

    //Output
    sb.Append("<output name=status     desc='String list of each connection that was disconnected.'/>");
    // Closes the element opened by the first Append, so it must stay the last fragment.
    sb.Append("</rsb:info>");
    return sb.ToString();
  }
  #endregion

  /*
   * This is where you do the actual work.
  */
  public void Cv(WYz rm) {
    WbU Pop3Info = new WbU(rm);
    // The returned string is passed on unchanged; this method neither inspects nor formats it.
    string Status = Pop3Info.L();
    rm.Fa("Status", Status);
    // Called only after the Status pair has been passed to rm.
    rm.uQ();
  }
}
}
