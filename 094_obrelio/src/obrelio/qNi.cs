/*
 * Deletes one Graph API object by ID. dC builds the object's versioned URL with the access token
 * in the query, sends it through client.k, and accepts only a response whose trimmed text equals
 * {"success":true}. Any other response and any client failure end in the same catch block, which
 * either hands the error to qNt's p or wraps it in qrW. RV returns the rsb:info description, with
 * ID marked required.
 */
using System;
using rsb;

namespace obrelio {
    internal class qNi : qNt, oH {
        public void dC(qWW input) {
            this.A = input;
            // Both inputs pass through h before the client is created or the URL is built.
            h("ID", input);
            h("AccessToken", input);
            qdj client = new qdj(input.jH());
            string url = string.Format("https://graph.facebook.com/v{0}/", input.jg("version")) + qrM.lw(input.jg("id")) + "?access_token=" + qrM.lw(input.jg("accesstoken"));
            try {
                string response = client.k(url);
                // The comparison is exact after Trim. Surrounding whitespace is ignored, but a
                // body with inner spaces or extra fields, such as {"success": true}, counts as a
                // failure.
                if (!response.Trim().Equals("{\"success\":true}"))
                {
                    // This throw is inside the try, so the catch just below handles it the same
                    // way as a client error, with qrM.DR applied to the DeleteEntityException.
                    throw qNs.k("DeleteEntityException", "Error attempting to delete Id {0}. {1}", input.jg("id"), response);
                }
            } catch  (System.Exception ex) {
                // When qrM.lx does not hold for client.p(), p receives that value and qrM.DR(ex)
                // and nothing is rethrown here; otherwise the exception is wrapped in qrW and
                // thrown.
                if (!qrM.lx(client.p()))
                {
                    p(client.p(), qrM.DR(ex));
                } else {
                    throw new qrW(ex);
                }
            } finally {
                // Runs after success or failure; client.r() is called unless client.h() holds.
                if (!client.h())
                {
                    client.r();
                }
            }
        }	
        /// <summary>
        /// Assembles the rsb:info description from literal fragments around qNt.H; no request input
        /// is read.
        /// </summary>
        public string RV() {
            qcA info = new qcA();
            info.fl("<rsb:info                    desc='Delete a given entity from Facebook.'>");
            info.fl(qNt.H);
            info.fl("<input name='ID'             desc='The id of the object you are deleting. You may only delete entities created by your app.' required='true'/>");
            info.fl("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.fl("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.fl("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.fl("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            info.fl("<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>");
            info.fl("<input name=internalconfig#     desc='Sets a configuration setting on component.'/>");
            info.fl("");
            info.fl("<output name='facebook:id'     desc='The id of the status update.' />");
            info.fl("</rsb:info>");
            return info.ToString();
        }
    }
}
