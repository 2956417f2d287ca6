/*
 * Creates a record through the 2007 CrmService, using the AeF helpers to build the request. fT
 * stores the entity, calls F, and calls SendCreate. SendCreate joins the header from k, built from
 * the AFi.N attribute, to a Create body: the xsi:type comes from AeV.v of the AFi.v attribute and
 * the properties come from AeF.e. The overridden A hands each parsed position to e(string, string,
 * string), which writes success and the new id onto the stored entity. That only works after fT
 * has set entityMessage.
 */
using System;

namespace valritec
{
    /// <summary>
    /// Creates an a given entity ina given entity set. Argument entityset is the entity set name and 
    /// argument newId is the id of the new entity.
    /// </summary>
    internal class AeW : AeF, VV
    {
        /// <summary>
        /// Set by fT and written by the response handler e, where the results are recorded.
        /// </summary>
        private Amj entityMessage;
        /// <summary>
        /// Once created is true, a later AFi.YN match does not overwrite success with false.
        /// Nothing here clears it.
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
            SendCreate(entity);
        }

        /// <summary>
        /// Entity execution.
        /// </summary>
        private void SendCreate(Amj entity)
        {
            // The "Create" operation is not DescribeEntity or ListEntities, so j returns the
            // CrmService endpoint.
            string url = j(this.p, "Create");
            // Properties come from AeF.e. A count mismatch or an unparsable datetime throws a
            // CoreException here, before anything is sent.
            string body = string.Format(CreateBodyTemplate, AeV.v(entity.Vf(AFi.v)), e(entity));
            // The header from k must come before the body, because the body template holds the
            // closing envelope tag.
            base.t(AeV.k(cgq, null, url, this.k(entity.Vf(AFi.N)) + body));
        }

        public override void A(string element, string prefix, string uri, bool isEnd)
        {
            try
            {
                // Called with three strings, this.e resolves to the instance handler below, not to
                // the static e(Amj) inherited from AeF.
                this.e(cgn.ToString(), cgp, cgo.ToString());
                base.A(element, prefix, uri, isEnd);
            }
            catch (Exception e)
            {
                if (Any.Rx(cgm))
                    cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(e));
            }
        }

        /// <summary>
        /// A createresult path sets success to true and writes its text under AFi.qb. A later
        /// AFi.YN path then leaves success alone.
        /// </summary>
        protected internal void e(string path, string name, string text)
        {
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
        /// {0} becomes the web: type name and {1} the property XML from AeF.e, inserted unchanged.
        /// </summary>
        private static string CreateBodyTemplate = @"
   <soap:Body>
      <web:Create>
         <web:entity xsi:type=""web:{0}"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
{1}
         </web:entity>
      </web:Create>
   </soap:Body>
</soap:Envelope>";
    }
}
