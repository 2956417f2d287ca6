/*
 * Creates a record through the 2011 Organization.svc endpoint, building on AeT instead of the 2007
 * helpers. fT stores the entity, calls F, and calls SendCreate. SendCreate fills the Create body
 * with the logical name from AeV.v, the attribute XML from AeT.v and the Id from AeT.H(entity,
 * ""). It sends the body by one of two paths, chosen by T. The overridden A hands each parsed
 * position to v(string, string, string), which writes success and the new id onto the entity that
 * fT stored.
 */
using System;

namespace valritec
{
    /// <summary>
    /// Creates an a given entity ina given entity set. Argument entityset is the entity set name and 
    /// argument newId is the id of the new entity.
    /// </summary>
    internal class Aee : AeT, VV
    {
        /// <summary>
        /// Set by fT and written by the handler v, so fT must run before any response is handled.
        /// </summary>
        private Amj entityMessage;
        /// <summary>
        /// Once created is true, a later AFi.YN path no longer writes success=false. Nothing here
        /// resets it.
        /// </summary>
        private bool created = false;

        /// <summary>
        /// Describes the inputs and outputs of the operation.
        /// </summary>
        public string wD()
        {
            // Lists the inputs and the success and id outputs.
            AUm info = new AUm();
            info.gE("<rsb:info                     desc='Adds a given entity.'>");
            info.gE(AeV.f);
            info.gE("<input name='entityset'       desc='The entity set to add to.' required='true' />");
            info.gE("<input name='newid'           desc='The new key id of record.' />");
            info.gE("<input name='propertyname#'   desc='The name of a property to insert.' />");
            info.gE("<input name='propertyvalue#'  desc='The value of the property to insert. Use the index# to match the name and data.' />");
            info.gE("<input name='propertytype#'   desc='The type of property you are inserting. For example, Edm.String.' />");
            info.gE("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            info.gE("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            info.gE("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
            info.gE("");
            info.gE("<output name='success'  desc='Whether or not the entity was deleted.' />");
            info.gE("<output name='id'       desc='Id of the new entity.' />");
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
            this.SendCreate(entity);
        }
        ///<summary>Entity execution.</summary>
        private void SendCreate(Amj entity)
        {
            // The URL is built here rather than through AeF.j, always as p plus the 2011
            // Organization.svc path.
            string url = p + "/XRMServices/2011/Organization.svc";
            // The arguments fill the template out of position order: the logical name goes to {0}
            // (LogicalName), the attributes to {1} and the Id to {2}.
            string body = string.Format(CreateBodyTemplate, AeV.v(entity.Vf(AFi.v)), AeT.v(entity), AeT.H(entity, ""));
            // With T set, AeT.G sends the body with the "Create" action from AeT.m. Otherwise the
            // four-argument v builds the header from the AFi.N attribute and AeV.k sends it.
            if (T)
                this.t(AeT.G(cgq, url, AeT.m("Create", false), body));
            else
                this.t(AeV.k(cgq, null, url, this.v(entity.Vf(AFi.N), "Create", url, false) + body));
        }

        public override void A(string element, string prefix, string uri, bool isEnd)
        {
            try
            {
                // The three-string call resolves to the handler below. The four-argument this.v
                // used when sending is a different, inherited overload.
                v(cgn.ToString(), cgp, cgo.ToString());
                base.A(element, prefix, uri, isEnd);
            }
            catch (Exception e)
            {
                if (Any.Rx(cgm))
                    cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(e));
            }
        }
        protected internal void v(string path, string name, string text)
        {
            // The path is lowercased before comparing. createresult sets success to true and
            // stores the text under AFi.qb; AFi.YN sets false only if createresult has not been
            // seen.
            if (path.ToLower().Equals("/envelope/body/createresponse/createresult"))
            {
                created = true;
                entityMessage.Mu("success", "true");
                entityMessage.Mu(AFi.qb, text);

                entityMessage.Nb();
            }
            else if (path.ToLower().Equals(AFi.YN) && !created)
            {
                entityMessage.Mu("success", "false");
                entityMessage.Nb();
            }
        }
        /// <summary>
        /// The template closes the envelope, so in the non-T branch the header must come before it.
        /// </summary>
        private static string CreateBodyTemplate = @"
  <soap:Body>
      <Create xmlns=""http://schemas.microsoft.com/xrm/2011/Contracts/Services"" xmlns:i=""http://www.w3.org/2001/XMLSchema-instance"">
         <entity xmlns:b=""http://schemas.microsoft.com/xrm/2011/Contracts"">
            <b:Attributes xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic"">
{1}
            </b:Attributes>
            <b:EntityState i:nil=""true""/>
            <b:FormattedValues xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
            <b:Id>{2}</b:Id>
            <b:LogicalName>{0}</b:LogicalName>
            <b:RelatedEntities xmlns:c=""http://schemas.datacontract.org/2004/07/System.Collections.Generic""/>
         </entity>
      </Create>
   </soap:Body>
</soap:Envelope>";
    }


}
