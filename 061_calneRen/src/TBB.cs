/*
 * Describes and runs an update of one record in Dynamics GP. FL returns the operation's info
 * block, which lists its inputs and the success output. kY reads the required record XML, stores
 * it, and then hands the input to t and HQ from the base class. The Hp override formats the
 * operation body from UpdateTemplate, and the Hd override reports success together with B.
 */
using System.Windows.Forms;
namespace calneRen
{
    class TBB : TBc, UF
    {
        /// <summary>
        /// Placeholder {0} appears twice so the opening and closing element names always match: if
        /// F were X, the result is &lt;UpdateX ...&gt;...&lt;/UpdateX&gt;. Placeholders {1} to {3}
        /// are joined with no separator.
        /// </summary>
        private static string UpdateTemplate = "<Update{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}{3}</Update{0}>";
        /// <summary>
        /// Raw XML from the 'record' input. It is kept as a field because Hp reads this.record
        /// instead of taking it as an argument.
        /// </summary>
        private string record = "";

        public string FL()
        {
            TNG buffer = new TNG();
            buffer.Hi("<rsb:info desc='Update a record in Dynamics GP.'>");
            // The shared TBc strings go between the description and this operation's own inputs,
            // in this order.
            buffer.Hi(TBc.u);
            buffer.Hi(TBc.k);
            buffer.Hi(TBc.X);
            buffer.Hi(TBc.a);
            buffer.Hi(TBc.H);
            buffer.Hi("<input name='record' desc='A xml document to update record into Dynamics GP, related to gpObject.' required='true'/>");
            buffer.Hi("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            buffer.Hi("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            buffer.Hi("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            buffer.Hi("<output name='success'  desc='Whether or not the record was updated.' />");
            buffer.Hi("</rsb:info>");
            return buffer.ToString();
        }

        public void kY(TdN input)
        {
            this.record = input.Ck("record");
            // An absent or empty record stops the call before t or HQ does any work.
            if (TSm.Pn(this.record))
            {
                throw new TSG("Criteria is null or empty.");
            }
            this.t(input);
            this.HQ();
        }

        protected internal override void Hp()
        {
            // The element content is the record, then HM(), then che, all inside the Update
            // element in the namespace given in the template.
            this.c = string.Format(UpdateTemplate, new object[] { F, this.record, this.HM(), che });
        }

        protected internal override void Hd()
        {
            // The success flag is always the literal "true". The B value goes out under
            // 'response', and then NV is called.
            this.w.wd("success", "true");
            this.w.wd("response", this.B);
            this.w.NV();
        }

    }
}
