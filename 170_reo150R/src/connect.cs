/*
 * Implements the POP connect resource: DF returns the rsb:info markup describing its connection,
 * firewall, SSL and logging inputs and its outputs, and Cv handles a call. Cv builds a WbU from
 * the incoming rm and calls U; only if U returns without throwing does it pass a fixed status text
 * to rm and then call rm.uQ.
 */
using System;
using System.Windows;
using System.Net.Mail;
using System.Threading;
using reo150R;

namespace reo150R
{
  internal class connect : PopResource, se
  {
    #region Interface
    /*
     * Set the input names and descriptions.
     * Show help/documentation for the resource.
    */

    public string DF()
    {
      // Unlike the sibling resources, which use StringBuilder, this one collects its markup
      // through a WIt and its MX method.
      WIt sb = new WIt();
      // WDp.L("pop") is joined onto the opening rsb:info tag in the same fragment.
      sb.MX("<rsb:info desc='Connects to the Pop server.'>" + WDp.L("pop"));
      //Input
      //Connection Info
      sb.MX("<input name=keepalive desc='Indicates whether the underlying IMAP connection should be reused.' values='FALSE,TRUE' def='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslmode              desc='The SSL mode to use while connecting to your server.' default='NONE' values='NONE,IMPLICIT,EXPLICIT,AUTO' /><input name=showlog             desc='Whether to return the list of log messages generated during the operation.' value='FALSE,TRUE' default='FALSE'/><output name=log#                desc='The log for all the communication between the client and the server. Only returned if &apos;showlog&apos; is TRUE.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />");
      // No server, port, user or password inputs are declared here, unlike delete, get_attachment
      // and list.
      sb.MX("<output name=status     desc='String list of each connection that was connected.'/>");
      // Closes the rsb:info element opened by the first fragment, so it must stay the last MX
      // call.
      sb.MX("</rsb:info>");
      string rt = sb.ToString();
      return rt;
    }

    /*
     * This is where you do the actual work.
    */
    public void Cv(WYz rm)
    {
      WbU Pop3Info = new WbU(rm);
      Pop3Info.U();
      // Reached only if U returns normally; an exception from U skips this status and the uQ call
      // alike.
      rm.Fa("Status", "Successfully connected.");
      // Called last, after the status pair has been passed to rm.
      rm.uQ();
    }
    #endregion
  }
}
