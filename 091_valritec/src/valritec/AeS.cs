/*
 * Sends an AddItemCampaign request through the 2011 Execute contract and records the outcome on
 * the entity it was given. fT stores the entity, calls F, picks the campaign id, entity id and
 * entity type out of the property name and value pairs, checks them, and calls Y. Y formats the
 * body and sends it by one of two paths, chosen by T. The overridden A hands each parsed position
 * to t, which writes success onto the stored entity. fT must run first, because t writes to
 * entityMessage.
 */
using System;

namespace valritec
{
    /// <summary>
    /// Adds an entity to a campaign.
    /// </summary>
    internal class AeS : AeT, VV
    {
        /// <summary>
        /// Set by fT and written by t, so response handling needs fT to have run first.
        /// </summary>
        private Amj entityMessage;
        /// <summary>
        /// Once executed is true, a later match on AFi.YN no longer writes success=false. Nothing
        /// here resets it, so it stays set for the life of the instance.
        /// </summary>
        private bool executed = false;

        /// <summary>
        /// Describes the inputs and outputs of the operation.
        /// </summary>
        public string wD()
        {
            // The info block lists the inputs only and includes the shared AeV.f fragment.
            AUm info = new AUm();
            info.gE("<rsb:info                    desc='Add campaignitem in list.'>");
            info.gE(AeV.f);
            info.gE("<input name='campaignid'         desc='campaignid' />");
            info.gE("<input name='entityid'       desc='entityid' />");
            info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.gE("<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>");
            info.gE("");
            info.gE("</rsb:info>");
            return info.ToString();
        }

        /// <summary>
        /// Various methods are called to post to/receive messages to/from Microsoft Dynamics CRM.
        /// </summary>
        /// <param name="entity"> The ENTITY data. </param>
        public void fT(Amj entity)
        {
            entityMessage = entity;
            this.F(entity);

            // Names are lowercased before comparing, so CampaignId_Id, campaignid_id and
            // campaignid all match. If a name repeats, the last value wins; for example,
            // campaignid=A at index 0 and campaignid=B at index 2 gives B.
            int count = entity.Vw("propertyname");
            string campaignId = "";
            string entityId = "";
            string entityType = "";

            for (int index = 0; index < count; index++)
            {
                if (entity.Mr("propertyname", index).ToLower().Equals("campaignid_id")
                    || entity.Mr("propertyname", index).ToLower().Equals("campaignid"))
                    campaignId = entity.Mr("propertyvalue", index);
                else if (entity.Mr("propertyname", index).ToLower().Equals("entityid"))
                    entityId = entity.Mr("propertyvalue", index);
                else if (entity.Mr("propertyname", index).ToLower().Equals("entitytype"))
                    entityType = entity.Mr("propertyvalue", index);
            }
            // Campaign id and entity id are checked, but entity type is not; when it is absent, it
            // is sent as the empty string it was set to above.
            if (Any.Rx(campaignId))
                throw AWp.a("AddCampaignItem", "The CampaignId_Id is null or empty.");
            if (Any.Rx(entityId))
                throw AWp.a("AddCampaignItem", "The EntityId is null or empty.");

            Y(entity, campaignId, entityId, entityType);
        }
        /// <summary>Entity execution.</summary>
        protected internal void Y(Amj entity, string campaignId, string entityId, string entityType)
        {
            string url = AeT.k(this.p);
            // EscapeValue skips Ru when the Rx check holds. string.Format renders a null argument
            // as empty text.
            string body = string.Format(AddItemBodyTemplate, EscapeValue(campaignId), EscapeValue(entityId), EscapeValue(entityType));
            // With T set, AeT.G sends the body with the action built by AeT.m("Execute", false).
            // Otherwise the header from v, built from the AFi.N attribute, is prepended to the
            // body and sent through AeV.k. Either result goes to the one-argument t.
            if (T)
                t(AeT.G(cgq, url, AeT.m("Execute", false), body));
            else
                t(AeV.k(cgq, null, url, this.v(entity.Vf(AFi.N), "Execute", url, false) + body));
        }

        private static string EscapeValue(string value)
        {
            return Any.Rx(value) ? value : Any.Ru(value);
        }

        /// <summary>
        /// t sees the current path, name and text before base.A runs. An exception from either call
        /// is not rethrown; it is recorded in cgm only when the Rx check on cgm holds.
        /// </summary>
        public override void A(string element, string prefix, string uri, bool isEnd)
        {
            try
            {
                t(cgn.ToString(), cgp, cgo.ToString());
                base.A(element, prefix, uri, isEnd);
            }
            catch (Exception e)
            {
                if (Any.Rx(cgm))
                    cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(e));
            }
        }

        protected internal void t(string path, string name, string text)
        {
            // The path is lowercased before both comparisons. Each branch writes success and then
            // calls Nb on the entity.
            if (path.ToLower().Equals("/envelope/body/executeresponse"))
            {
                executed = true;
                entityMessage.Mu("success", "true");
                entityMessage.Nb();
            }
            else if (path.ToLower().Equals(AFi.YN) && !executed)
            {
                entityMessage.Mu("success", "false");
                entityMessage.Nb();
            }
        }
        /// <summary>
        /// {0} and {1} are typed as guid and {2} as string. The template closes the envelope, so
        /// the header must already be in front of it.
        /// </summary>
        private static string AddItemBodyTemplate = @"
  <soap:Body>
    <Execute xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
      <request i:type=""b:AddItemCampaignRequest"" xmlns:a=""http://schemas.microsoft.com/xrm/2011/Contracts"" xmlns:b=""http://schemas.microsoft.com/crm/2011/Contracts"">
        <a:Parameters xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
          <a:KeyValuePairOfstringanyType>
            <c:key>CampaignId</c:key>
            <c:value i:type=""d:guid"" xmlns:d=""http://schemas.microsoft.com/2003/10/Serialization/"">{0}</c:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <c:key>EntityId</c:key>
            <c:value i:type=""d:guid"" xmlns:d=""http://schemas.microsoft.com/2003/10/Serialization/"">{1}</c:value>
          </a:KeyValuePairOfstringanyType>
          <a:KeyValuePairOfstringanyType>
            <c:key>EntityName</c:key>
            <c:value i:type=""d:string"" xmlns:d=""http://www.w3.org/2001/XMLSchema"">{2}</c:value>
          </a:KeyValuePairOfstringanyType>
        </a:Parameters>
        <a:RequestId i:nil=""true"" />
        <a:RequestName>AddItemCampaign</a:RequestName>
      </request>
    </Execute>
  </soap:Body>
</soap:Envelope>";
    }
}
