/*
 * Returns Salesforce describeSObject metadata for one object as one row per field, with each row
 * carrying the object's child relationship details as comma-joined lists. Run logs in or uses the
 * given session, sends the SOAP call, and then reads the response twice. The first pass makes one
 * row per childRelationships element and joins their values into the five instance lists. The
 * second pass goes field by field with this instance as the data builder, and DataBuilderRun skips
 * fields not named in the optional fieldname list and adds the five joined lists to each remaining
 * one. The lists must be complete before the second pass begins, and the order of steps inside Run
 * ensures that.
 */
using System;
using System.Net.Sockets;
using Microsoft.VisualBasic;
using rsbData;
using System.Security.Cryptography.X509Certificates;
using rsbCom;
using rsbNet;
using rsbUtil;
using rsbXML;

namespace rfo150J
{
    class DescribeObject : SfOp, InfoBuilder, DataBuilder
    {
        /// <summary>
        /// These five lists are filled in parallel, one entry per child relationship, so position n
        /// in each list describes the same relationship.
        /// </summary>
        private Fields.AppendFields childnames = new Fields.AppendFields();
        private Fields.AppendFields childfields = new Fields.AppendFields();
        private Fields.AppendFields relationshipnames = new Fields.AppendFields();
        private Fields.AppendFields cascadedeletes = new Fields.AppendFields();
        private Fields.AppendFields deprecatedandhiddens = new Fields.AppendFields();
        /// <summary>
        /// Holds the raw fieldname input, a comma list used as a filter by DataBuilderRun; when it
        /// is empty, no filtering happens.
        /// </summary>
        private string fields = "";
        /// <summary>
        /// Holds the objectname input, which is sent as the sObjectType node of the request.
        /// </summary>
        private string m_ObjectType = "";

        /// <summary>
        /// Returns the same fixed XML description on every call. Its objectname and fieldname
        /// inputs are read by Run into m_ObjectType and fields.
        /// </summary>
        public string Info()
        {
            string i = "<rsb:info desc='Gets metadata information on a particular object or field as part of a specified object.'>"
                        + "<input name='serverurl' desc='Server URL from the login response. Needed if providing sessionid, otherwise provide loginurl, user and password.' />"
                        + "<input name='loginurl'  desc='URL to the Salesforce server used for logging in. Needed if providing user and password to this call.' default='https://www.salesforce.com/services/Soap/c/21.0' source='sf_loginurl' />"
                        + "<input name='sessionid' desc='Session ID from the login response. If this is unknown, enter your user and password in the respective fields to login.' />"
                        + "<input name='user'      desc='Your Salesforce user name. This is required if no serverurl and sessionid have been provided.' source='sf_user' />"
                        + "<input name='password'  desc='Your Salesforce password. This is required if no serverurl and sessionid have been provided.' source='sf_password' />"
                        + "<input name='accesstoken'  desc='Your Salesforce access token. This can optionally be appended to your password instead of being input separately. It can be obtained via your personal information on salesforce.com.' source='sf_accesstoken'/>"
                        + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
                        + "<input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/>"
                        + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
                        + "<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' />"
                        + "<input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
                        + "<input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' />"
                        + "<input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' />"
                        + "<input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' />"
                        + "<input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' />"
                        + "<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
                        + "<input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
                        + "<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' />"
                        + "<input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' />"
                        + "<input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' />"
                        + "<input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' />"
                        + "<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
            +"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
            + "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"
            + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
                        + "<input name='objectname'    desc='Object name that you want to get the metadata information for.' required='true' />"
                        + "<input name='fieldname'     desc='A comma separated list of potential field names to return data for. Leave this empty to return all fields associated with the specified object.' />"
                        + "<output name='*'            desc='Output varies depending on &apos;fieldname&apos; being specified and information returned from Salesforce.com.' />"
                        + SfOp.BaseInfo
                        + "</rsb:info>";
            return i;
        }
        
        /// <summary>
        /// Run produces its output only through the instance lists and the rows emitted from
        /// DataBuilderRun; it returns nothing itself.
        /// </summary>
        public void Run(RunData d)
        {
            bool w;
            string response;
            XmlResultReader reader;
            ColumnMap columns;
            RsbList<string> rowPaths;
            RsbList<ResultRow> rows;
            ResultRow row0;
            bool first;
            if (Util.IsVerbose())
            {
                Util.PrintInternalConfig(d, null);
            }
            this.m_d = d;
            m_sfSoap = new SoapBuilder(d);
            this.m_ObjectType = d.SA("objectname");
            this.fields = d.SA("fieldname");
            // objectname is required, while fieldname may be empty.
            if (!Util.IsValid(this.m_ObjectType))
            {
                throw Settings.NewParamException("DescribeObjectException", "The input attribute 'objectname' must be specified.");
            }
            // Login runs unless both sessionid and serverurl are valid. When both are valid, they
            // are copied into the fields the request reads.
            w = !Util.IsValid(d.SA("sessionid")) || !Util.IsValid(d.SA("serverurl"));
            if (w)
            {
                Login(d);
            }
            else
            {
                m_serverUrl = d.SA("serverurl");
                m_sessionId = d.SA("sessionid");
            }
            // The builder is reset before the describeSObject operation is started. The object
            // name becomes the sObjectType node, and the session header carries m_sessionId.
            m_sfSoap.Reset();
            m_sfSoap.SetNamespace("urn:enterprise.soap.sforce.com");
            m_sfSoap.SetServer(m_serverUrl);
            m_sfSoap.BeginOperation("describeSObject");
            m_sfSoap.WriteNode("sObjectType", this.m_ObjectType);
            m_sfSoap.WriteStringNode("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + m_sessionId + "</sessionId></SessionHeader>");
            m_sfSoap.SetOutputXPath("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/fields");
            m_sfSoap.EndOperation();
            // The output XPath points at the fields elements, but both parses below work on the
            // raw response string returned here.
            response = m_sfSoap.Execute();
            responseHeader = m_sfSoap.GetResponseHeader();
            responseStatus = m_sfSoap.GetStatus();

            // The first pass maps the fault code and message, plus the five childRelationships
            // subelements, to named columns.
            reader = new XmlResultReader(d);
            columns = new ColumnMap();
            columns.Add("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
            columns.Add("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
            columns.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/childSObject", "childSObject");
            columns.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/field", "field");
            columns.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/relationshipName", "relationshipName");
            columns.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/cascadeDelete", "cascadeDelete");
            columns.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships/deprecatedAndHidden", "deprecatedAndHidden");
            // Each childRelationships element becomes its own row.
            rowPaths = new RsbList<string>();
            rowPaths.Add("/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/childRelationships");
            reader.Configure(columns, rowPaths, false);
            reader.Parse(response);
            rows = reader.GetRows();
            
            // When there are no rows, the child lists stay empty and only the field pass runs.
            if (rows.Size() > 0)
            {
                row0 = rows.Get(0);
                // A fault is detected only through the first row: if that row has an errorcode,
                // its fault string is raised as a DescribeObjectException.
                if (row0.GetAttr ("errorcode") != null)
                {
                    throw new RSBException ("DescribeObjectException", row0.GetAttr ("exceptionMessage"));
                }
                first = true;
                using (var iterator = rows.Iterator())
                {
                    while (iterator.MoveNext())
                    {
                        var row = iterator.Current;
                        var childSObject = row.GetAttr ("childSObject");
                        var field = row.GetAttr ("field");
                        var relationshipName = row.GetAttr ("relationshipName");
                        var cascadeDelete = row.GetAttr ("cascadeDelete");
                        var deprecatedAndHidden = row.GetAttr ("deprecatedAndHidden");
                        // A comma is added to every list before each row after the first, even
                        // when that row lacks a value, so the lists stay aligned. For example,
                        // rows (Contact, AccountId, Contacts) and (Note, ParentId, no name) give
                        // relationshipnames 'Contacts,' and childfields 'AccountId,ParentId'.
                        if (!first)
                        {
                            childnames.Append(",");
                            childfields.Append(",");
                            relationshipnames.Append(",");
                            cascadedeletes.Append(",");
                            deprecatedandhiddens.Append(",");
                        }
                        first = false;
                        if (childSObject != null)
                        {
                            childnames.Append(childSObject);
                        }
                        if (field != null)
                        {
                            childfields.Append(field);
                        }
                        if (relationshipName != null)
                        {
                            relationshipnames.Append(relationshipName);
                        }
                        if (cascadeDelete != null)
                        {
                            cascadedeletes.Append(cascadeDelete);
                        }
                        if (deprecatedAndHidden != null)
                        {
                            deprecatedandhiddens.Append(deprecatedAndHidden);
                        }
                    }
                }
            }
            // The returned response contains the 'fields' so return it. 
            reader = new XmlResultReader(d);
            // A second reader is set up with this instance as its data builder, which leads to
            // DataBuilderRun for the field descriptions. The child lists are already complete here
            // because the first pass has finished.
            reader.SetDataBuilder(this);
            reader.SetParseAttributes(false);
            reader.Process(response, null, "/soapenv:Envelope/soapenv:Body/describeSObjectResponse/result/fields", true);
        }
        
        /// <summary>
        /// Handles one field description from the second pass. The five lists are the same for
        /// every field, so each emitted row repeats the object's whole child relationship data.
        /// </summary>
        public void DataBuilderRun(RunData d)
        {
            // Fields are filtered only when a fieldname list is given. Each name in the comma list
            // is compared whole, without regard to case, so "Name" does not match "AccountName".
            if (Util.IsValid(this.fields) && !Array.Exists(this.fields.Split(','),
                f => string.Equals(f.Trim(), d.St().GetAttr("name"), StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }
            
            {
                // The joined lists are passed to d.QA under five fixed names, and then d.SP is
                // called. A field removed by the filter returns before either of these.
                d.QA("relationshipnames", this.relationshipnames.ToString());
                d.QA("childtableRelatedFields", this.childfields.ToString());
                d.QA("childtables", this.childnames.ToString());
                d.QA("cascadeDeletes", this.cascadedeletes.ToString());
                d.QA("deprecatedAndHiddens", this.deprecatedandhiddens.ToString());
                d.SP();
            }
        }
    }
}
