/*
 * Deletes one record by key. kY reads id, subkey, subid and deletekey from the inputs, rejects an
 * empty id, passes the inputs to t and then calls Hi. The Hp override builds the delete request
 * body from DeleteTemplate using the fields that kY set, so kY has to run first. The Hd override
 * writes success as true, and FL returns the info descriptor that lists the operation's inputs and
 * its single output.
 */
namespace calneRen
{
   internal class TBA : TBc, UF
   {
      private string id = "";
      private string subKey;
      private string subId;
      private string deleteKey;
      public string FL()
      {
         TNG info = new TNG();
         info.Hi("<rsb:info desc='Delete a record in Dynamics GP.'>");
         info.Hi(TBc.u);
         info.Hi(TBc.k);
         info.Hi(TBc.X);
         info.Hi(TBc.a);
         info.Hi(TBc.H);
         info.Hi("<input name='id' desc='The key id of the record to delete' required='true'/>");
         info.Hi("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
         info.Hi("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.Hi("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.Hi("<output name='success'  desc='Whether or not the record was updated.' />");
         info.Hi("</rsb:info>");
         string result = info.ToString();
         return result;
      }
      public void kY(TdN inputs)
      {
         // All four inputs are read before any check is made; only id is tested, and the other
         // three may be empty.
         this.id = inputs.Ck("id");
         this.subKey = inputs.Ck("subkey");
         this.subId = inputs.Ck("subid");
         this.deleteKey = inputs.Ck("deletekey");
         // An empty id throws here, before t or Hi is reached.
         if (TSm.Pn(this.id))
         {
            throw new TSG("Criteria is null or empty.");
         }
         this.t(inputs);
         this.Hi();
      }
      protected internal override void Hp()
      {
         string subKeyXml = "";
         // The sub-key fragment is built only when both subkey and subid are non-empty. If either
         // one is missing, its slot stays an empty string.
         if (!TSm.Pn(this.subKey) && !TSm.Pn(this.subId))
         {
            subKeyXml = string.Format(TBc.q, this.subKey, this.subId);
         }
         // An empty deletekey falls back to "key", which then becomes the name of the element that
         // wraps the Id, both where it opens and where it closes.
         if (TSm.Pn(this.deleteKey))
         {
            this.deleteKey = "key";
         }
         // Slot {0} is F, used in both the opening and closing Delete element names. Slot {1} is
         // the id, {2} is HM(), {3} is che, {4} is the sub-key fragment placed before the Id, and
         // {5} is the wrapper element name.
         this.c = string.Format(TBA.DeleteTemplate, this.F, this.id, this.HM(), this.che, subKeyXml, this.deleteKey);
      }
      protected internal override void Hd()
      {
         // Success is written as true whenever this hook runs, without reading any part of the
         // response; w.NV() is called afterwards.
         this.w.wd("success", "true");
         this.w.NV();
      }
      private static string DeleteTemplate = "<Delete{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">\n  <{5} xmlns:a=\"http://schemas.datacontract.org/2004/07/Microsoft.Dynamics.GP\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\n{4}    <a:Id>{1}</a:Id>\n  </{5}>\n{2}{3}</Delete{0}>";
      public TBA()
      {
      }
   }
}
