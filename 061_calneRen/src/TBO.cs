/*
 * Creates a record from a caller-supplied XML document. kY requires a non-empty record input,
 * passes the inputs to t and calls HV. The Hp override embeds the record into CreateTemplate
 * together with HM() and che, and the Hd override writes success as true. FL returns the info
 * descriptor that lists the inputs and the success output.
 */
namespace calneRen
{
   internal class TBO : TBc, UF
   {
      /// <summary>
      /// Starts empty and is replaced by the record input in kY; Hp reads it, so kY must run first.
      /// </summary>
      private string record = "";
      public string FL()
      {
         TNG info = new TNG();
         info.Hi("<rsb:info desc='Create a record in Dynamics GP.'>");
         info.Hi(TBc.u);
         info.Hi(TBc.k);
         info.Hi(TBc.X);
         info.Hi(TBc.a);
         info.Hi(TBc.H);
         info.Hi("<input name='record' desc='A xml document to create record into Dynamics GP, related to gpObject.' required='true'/>");
         info.Hi("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
         info.Hi("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
         info.Hi("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
         info.Hi("<output name='success'  desc='Whether or not the record was created.' />");
         info.Hi("</rsb:info>");
         string result = info.ToString();
         return result;
      }
      public void kY(TdN inputs)
      {
         this.record = inputs.Ck("record");
         // An empty or missing record throws here, before t or HV is called.
         if (TSm.Pn(this.record))
         {
            throw new TSG("Criteria is null or empty.");
         }
         this.t(inputs);
         this.HV();
      }
      protected internal override void Hp()
      {
         // The record text is inserted unescaped as slot {1}, so it must already be well-formed
         // XML for the request body. F names both ends of the Create element; an F of Customer
         // would give CreateCustomer.
         this.c = string.Format(TBO.CreateTemplate, this.F, this.record, HM(), this.che);
      }
      protected internal override void Hd()
      {
         // Success is written as true without reading any part of the response, and w.NV() is
         // called afterwards.
         this.w.wd("success", "true");
         this.w.NV();
      }
      private static string CreateTemplate = "<Create{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}{3}</Create{0}>";
      public TBO()
      {
      }
   }
}
