/*
 * Lists records that match a caller-supplied XML criteria document and flattens each returned
 * record into name/value pairs. kY requires a non-empty criteria, passes the inputs to t and calls
 * HY; Hp then wraps the criteria in ListTemplate. While the response is parsed, FQ and Fi track
 * the element depth and an underscore-joined path of element names, and Le writes each text value
 * under the current path. Closing an element at depth 3 calls w.NV(), so each depth-3 element
 * marks off one group of values.
 */
using System;

namespace calneRen
{
   internal class TBG : TBc, UF
   {
      private string criteria;
      /// <summary>
      /// Underscore-joined names of the open elements below depth 3, for example Address_City. It
      /// is reset to empty when a depth-3 element starts.
      /// </summary>
      private string currentPath = "";
      /// <summary>
      /// Incremented by every non-skipped start and decremented by every non-skipped end, including
      /// the ListResult and ListResponse wrappers, so the two stay balanced.
      /// </summary>
      private int depth = 0;
      private static string ListTemplate = "<Get{0}List xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}</Get{0}List>";
      public string FL()
      {
         TNG info = new TNG();
         info.Hi("<rsb:info desc='Get records in Dynamics GP.'>");
         info.Hi(TBc.u);
         info.Hi(TBc.k);
         info.Hi(TBc.X);
         info.Hi(TBc.a);
         info.Hi(TBc.H);
         info.Hi("<input name='criteria' desc='A xml document that specifies which records are returned.' required='true'/>");
         info.Hi("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
         info.Hi("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.Hi("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.Hi("<output name='*' desc='Output of the criteria.' />");
         info.Hi("</rsb:info>");
         string result = info.ToString();
         return result;
      }
      public void kY(TdN inputs)
      {
         this.criteria = inputs.Ck("criteria");
         if (TSm.Pn(this.criteria))
         {
            throw new TSG("Criteria is null or empty.");
         }
         this.t(inputs);
         this.HY();
      }
      protected internal override void Hp()
      {
         // The criteria string is inserted unescaped as slot {1}, so it must already be an XML
         // fragment; HM() follows it in slot {2}.
         this.c = string.Format(TBG.ListTemplate, this.F, this.criteria, this.HM());
      }
      protected internal override void FQ(string name, bool skip)
      {
         if (skip)
         {
            return;
         }
         this.depth++;
         // Wrapper elements still count toward depth, but their names never join the path.
         if (name.EndsWith("ListResult") || name.EndsWith("ListResponse"))
         {
            return;
         }
         // An element at depth 3 resets the path without adding its own name, so its children
         // begin a fresh path.
         if (this.depth == 3)
         {
            this.currentPath = "";
         }
         else if (!this.currentPath.Equals(""))
         {
            // Deeper elements append their name to the path, so entering Address and then City
            // gives Address_City.
            this.currentPath = this.currentPath + "_" + name;
         }
         else
         {
            this.currentPath = name;
         }
      }
      protected internal override void Fi(string name, bool skip)
      {
         if (skip)
         {
            return;
         }
         // At depth 3 the path is left as it is and w.NV() is called instead.
         if (this.depth == 3)
         {
            this.w.NV();
         }
         else if (this.currentPath.Equals(name))
         {
            // Closing the only segment empties the path. In the next branch, closing City on
            // Address_City keeps 12 - 4 - 1 = 7 characters, which leaves Address.
            this.currentPath = "";
         }
         else if (this.currentPath.EndsWith("_" + name, StringComparison.Ordinal))
         {
            // Removes only the trailing "_" plus the name, leaving earlier segments untouched.
            this.currentPath = this.currentPath.Substring(0, this.currentPath.Length - name.Length - 1);
         }
         // Runs for every non-skipped end, including depth-3 and wrapper elements, to mirror the
         // increment in FQ.
         this.depth--;
      }
      protected internal override void Le(string text)
      {
         // Text is keyed by the current path. Text lying directly inside a depth-3 element is
         // therefore written under an empty key.
         this.w.wd(this.currentPath, text);
      }
      public TBG()
      {
      }
   }
}
