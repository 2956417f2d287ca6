/*
 * Describes one object through a describeSObject SOAP call and turns the reply into rows, one for
 * each entry under result/fields. Iu takes the server URL and session ID from the broker when both
 * are given, or falls back to the inherited V(broker) otherwise. It then configures a kgu kept in
 * X, sends one request and parses the reply text twice. The first pass gathers every
 * childRelationships entry into five comma-separated kMk builders held in fields. The second pass
 * registers this instance with a fresh kZb over the fields path. jI works on broker.Of(), applies
 * the fieldname filter and attaches the five joined strings, which are complete before the second
 * parser is created.
 */
using System;

using EvdeFen.Net.Evdefen;

namespace rfo150e
{
    internal class kgJ : aT, gI, kub
    {
        /// <summary>
        /// Returns the operation's rsb:info description: the connection inputs, objectname and
        /// fieldname, a single wildcard output, and whatever kub.v holds, placed just before the
        /// closing tag.
        /// </summary>
        public string Lu()
        {
            string info = "<rsb:info desc='Gets metadata information on a particular object or field as part of a specified object.'><input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' /><input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' /><input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' /><input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' /><input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' /><input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='objectname'    desc='Object name that you want to get the metadata information for.' required='true' /><input name='fieldname'     desc='A comma separated list of potential field names to return data for. Leave this empty to return all fields associated with the specified object.' /><output name='*'            desc='Output varies depending on &apos;fieldname&apos; being specified and information returned from Salesforce.com.' />" + kub.v + "</rsb:info>";
            return info;
        }

        public void Iu(kfZ broker)
        {
            // Every Iu in these classes opens with the same kIh.c check and kIh.MZ(broker, null)
            // call, before any other use of broker.
            if (kIh.c())
            {
                kIh.MZ(broker, null);
            }
            // O and X are set before anything reads them, and X is a new kgu on each call, so no
            // request setup carries over from an earlier Iu on this instance.
            O = broker;
            X = new kgu(broker);
            objectName = broker.Oa("objectname");
            fieldName = broker.Oa("fieldname");
            // When kIh.ap holds for objectname, the call stops here with a
            // DescribeObjectException, before any request is built.
            if (kIh.ap(objectName))
            {
                throw kga.M("DescribeObjectException", "The input attribute 'objectname' must be specified.", new object[0]);
            }
            // sessionid and serverurl are used only when both are non-null and non-empty. If
            // either is missing, V(broker) is used instead, so a sessionid given without a
            // serverurl is ignored.
            if (broker.Oa("sessionid") != null && !broker.Oa("sessionid").Equals("") && broker.Oa("serverurl") != null && !broker.Oa("serverurl").Equals(""))
            {
                y = broker.Oa("serverurl");
                l = broker.Oa("sessionid");
            }
            else
            {
                this.V(broker);
            }
            X.i();
            X.X("urn:enterprise.soap.sforce.com");
            X.y(y);
            X.J("describeSObject");
            X.o("sObjectType", objectName);
            // The session ID in l is placed into the SessionHeader XML exactly as it stands, under
            // the same enterprise namespace that was passed to X.X.
            string value = "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + l + "</sessionId></SessionHeader>";
            X.g(value);
            X.i("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/fields");
            X.r();
            // text holds the reply string, and both parser passes below read this same string, so
            // only one request is made.
            string text = X.V();
            cia = X.e();
            B = X.p();
            kZb parser = new kZb(broker);
            klV elementPaths = new klV();
            // Fault code and fault string are mapped to errorcode and exceptionMessage, so a SOAP
            // fault appears as attributes of the first row of this pass.
            elementPaths.K("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
            elementPaths.K("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
            elementPaths.K("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/childSObject", "childSObject");
            elementPaths.K("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/field", "field");
            elementPaths.K("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/relationshipName", "relationshipName");
            elementPaths.K("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/cascadeDelete", "cascadeDelete");
            elementPaths.K("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/deprecatedAndHidden", "deprecatedAndHidden");
            klT<string> repeatPaths = new klT<string>();
            // Marking childRelationships as a repeating path is what gives one row for each child
            // relationship, not one row for the whole result.
            repeatPaths.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships");
            parser.e(elementPaths, repeatPaths, false);
            parser.y(text);
            klT<kVh> rows = parser.i();
            // With zero rows, neither the fault check nor the loop runs, and the five builders
            // receive nothing from this pass.
            if (rows.o() > 0)
            {
                kVh firstRow = rows.S(0);
                // Only the first row is checked for errorcode. When it is present, knh is thrown
                // with the fault string as its message.
                if (firstRow.GetAttr("errorcode") != null)
                {
                    throw new knh("DescribeObjectException", firstRow.GetAttr("exceptionMessage"));
                }
                // flag marks the first row. Each later row passes a comma to all five builders
                // before its own values, even when those values are null, so every builder gets
                // the same separators. For rows (Contact, AccountId) and (Task, null), childTables
                // receives Contact, a comma and Task, while childTableFields receives AccountId
                // and a comma with nothing after it.
                bool flag = true;
                klp<kVh> enumerator = rows.i();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        kVh current = enumerator.Current;
                        string attr = current.GetAttr("childSObject");
                        string attr2 = current.GetAttr("field");
                        string attr3 = current.GetAttr("relationshipName");
                        string attr4 = current.GetAttr("cascadeDelete");
                        string attr5 = current.GetAttr("deprecatedAndHidden");
                        if (!flag)
                        {
                            this.childTables.sm(",");
                            this.childTableFields.sm(",");
                            this.relationshipNames.sm(",");
                            this.cascadeDeletes.sm(",");
                            this.deprecatedAndHiddens.sm(",");
                        }
                        flag = false;
                        if (attr != null)
                        {
                            this.childTables.sm(attr);
                        }
                        if (attr2 != null)
                        {
                            this.childTableFields.sm(attr2);
                        }
                        if (attr3 != null)
                        {
                            this.relationshipNames.sm(attr3);
                        }
                        if (attr4 != null)
                        {
                            this.cascadeDeletes.sm(attr4);
                        }
                        if (attr5 != null)
                        {
                            this.deprecatedAndHiddens.sm(attr5);
                        }
                    }
                }
                finally
                {
                    // Disposing in finally releases the enumerator even if the loop throws partway
                    // through the rows.
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            // A separate kZb handles the second pass. It is given this instance and no
            // element-path map, and it reads only the fields section of the same reply text.
            parser = new kZb(broker);
            parser.i(this);
            parser.d(false);
            parser.M(text, null, "/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/fields", true);
        }

        /// <summary>
        /// Works on the row from broker.Of(). The five strings it adds describe the whole object,
        /// so every emitted row carries the same relationship values, whichever field it describes.
        /// </summary>
        public void jI(kfZ broker)
        {
            // With field names given, only a row whose name is in the comma-separated list is
            // emitted; other rows are dropped. With no field name, every row is emitted.
            if (!kIh.ap(this.fieldName) && !this.IsRequestedField(broker.Of().GetAttr("name")))
            {
                return;
            }
            // ToString is taken on each builder when jI runs, so the values reflect everything
            // Iu's first pass gathered.
            broker.Ya("relationshipnames", this.relationshipNames.ToString());
            broker.Ya("childtableRelatedFields", this.childTableFields.ToString());
            broker.Ya("childtables", this.childTables.ToString());
            broker.Ya("cascadeDeletes", this.cascadeDeletes.ToString());
            broker.Ya("deprecatedAndHiddens", this.deprecatedAndHiddens.ToString());
            broker.OL();
        }

        /// <summary>
        /// Returns true as soon as any comma-separated entry of fieldName, once trimmed, satisfies
        /// klu.Lv against name, and false after checking them all. For fieldName "Id, Name", the
        /// entries tested are "Id" and "Name". jI calls this only when kIh.ap does not hold for
        /// fieldName.
        /// </summary>
        private bool IsRequestedField(string name)
        {
            foreach (string field in this.fieldName.Split(','))
            {
                if (klu.Lv(field.Trim(), name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Five parallel builders, one for each childRelationships property, filled in the order
        /// the relationship rows arrive.
        /// </summary>
        private kMk childTables = new kMk();

        private kMk childTableFields = new kMk();

        private kMk relationshipNames = new kMk();

        private kMk cascadeDeletes = new kMk();

        private kMk deprecatedAndHiddens = new kMk();

        /// <summary>
        /// Both start empty and are overwritten from broker in Iu. jI filters on the fieldName
        /// stored there.
        /// </summary>
        private string fieldName = "";

        private string objectName = "";
    }
}
