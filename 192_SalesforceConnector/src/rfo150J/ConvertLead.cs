/*
 * Converts one Salesforce Lead by sending a convertLead SOAP call. Info returns the operation's
 * XML description of its inputs and outputs, closed by the shared SfOp.BaseInfo block. Run first
 * requires convertedstatus, leadid and ownerid. It then either logs in or takes serverurl and
 * sessionid as given, and builds the request through the SoapBuilder held in m_sfSoap: a session
 * header, then a leadConverts node whose children come from the inputs. After Execute it stores
 * the response header and status in inherited fields and then raises an RSBException, so no result
 * rows are produced.
 */
using System;
using System.Security;
using Microsoft.VisualBasic;
using rsbCom;
using rsbParse;
using rsbUtil;
using rsbXML;

namespace rfo150J
{
    //Converts a Lead into an Account, Contact, or (optionally) an Opportunity.

    class ConvertLead : SfOp, InfoBuilder
    {
        /// <summary>
        /// Returns the same fixed XML string on every call; nothing in it depends on the run. The
        /// input names declared here are the keys Run passes to d.SA, so renaming one means
        /// changing both places.
        /// </summary>
        public string Info()
        {
            string i = "<rsb:info desc='Converts a Lead into an Account, Contact, or (optionally) an Opportunity. '>"
                        + "<ns prefix='sf' name='http://www.melmetro.com/ns?SfOps/v1/'/>"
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
            + "<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
            + "<input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>"
            + "<input name=internalconfig#     desc='Sets a configuration setting on component.'/>"
                        + "<input name='convertedstatus' desc='Valid LeadStatus value for a converted lead.' required='true' />"
            +"<input name='donotcreateopportunity' desc='Specifies whether to create an Opportunity during lead conversion (FALSE, the default) or not (TRUE). Set this flag to TRUE only if you do not want to create an opportunity from the lead. An opportunity is created by default.' values='FALSE,TRUE' default='FALSE'/>"
                        + "<input name='leadid' desc='Id of the Lead to be converted.' required='true' />"
            +"<input name='opportunityname' desc='Name of the opportunity to create. If no name is specified, then this value defaults to the company name of the lead. The maximum length of this field is 80 characters. If doNotCreateOpportunity argument is true, then no Opportunity is created and this field must be left blank; otherwise, an error is returned.' />"
            +"<input name='overwriteleadsource' desc='Specifies whether to overwrite the LeadSource field on the target Contact object with the contents of the LeadSource field in the source Lead object (TRUE), or not (FALSE, the default).' values='FALSE,TRUE' default='FALSE' />"
            +"<input name='ownerid' desc='Id of the user currently owning the Lead.' required='true' />"
            +"<input name='sendnotificationemail' desc='Specifies whether to send a notification email to the owner specified in the ownerId (TRUE) or not (FALSE, the default).' values='FALSE,TRUE' default='FALSE' />"
            + "<output name='accountid' desc='Id of the newly created Account.' />"
            + "<output name='contactid' desc='Id of the newly created Contact.' />"
            + "<output name='leadid' desc='Id of the converted Lead.' />"
            + "<output name='opportunityid' desc='Id of the newly created Opportunity.' />"
            + "<output name='success' desc='Success (true) or failure (false) of the conversion.' />"
                        + SfOp.BaseInfo
                        + "</rsb:info>";
            return i;
        }
        
        public void Run(RunData d)
        {
            bool w;
            Fields.AppendFields q;
            string response;
            // Verbose mode prints the internal configuration before any checks, so it appears even
            // when a required input is missing and Run throws.
            if (Util.IsVerbose())
            {
                Util.PrintInternalConfig(d, null);
            }
            // The three required inputs are checked before any state is stored or any network call
            // is made. Each failure throws a QueryException parameter error that names the missing
            // input.
            if (!Util.IsValid(d.SA("convertedstatus")))
            {
                throw Settings.NewParamException("QueryException", "The 'convertedstatus' input attribute must be specified.");
            }
            if (!Util.IsValid(d.SA("leadid")))
            {
                throw Settings.NewParamException("QueryException", "The 'leadid' input attribute must be specified.");
            }
            if (!Util.IsValid(d.SA("ownerid")))
            {
                throw Settings.NewParamException("QueryException", "The 'ownerid' input attribute must be specified.");
            }
            // The run data and a fresh SoapBuilder are stored in inherited fields before Login can
            // run.
            m_d = d;
            m_sfSoap = new SoapBuilder(d);
            // Both sessionid and serverurl must be valid to skip Login. If either one is missing,
            // the else branch, which copies the two values into m_serverUrl and m_sessionId, does
            // not run.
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
            // The namespace, server and operation name are set before any node is written. The
            // steps below read m_serverUrl and m_sessionId from whichever branch ran above.
            m_sfSoap.SetNamespace("urn:enterprise.soap.sforce.com");
            m_sfSoap.SetServer(m_serverUrl);
            m_sfSoap.BeginOperation("convertLead");
            // The session header is written as ready-made XML in the enterprise namespace and
            // carries the session ID taken from the login or from the input.
            m_sfSoap.WriteStringNode("<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + m_sessionId + "</sessionId></SessionHeader>");
            // The leadConverts body is assembled as text. Each value goes through
            // SecurityElement.Escape, so characters such as & and < become entities; for example
            // 'A&B' is sent as 'A&amp;B'.
            q = new Fields.AppendFields();
            q.Append("<convertedStatus>");
            q.Append(SecurityElement.Escape(d.SA("convertedstatus")));
            q.Append("</convertedStatus>");
            q.Append("<doNotCreateOpportunity>");
            q.Append(SecurityElement.Escape(d.SA("donotcreateopportunity")));
            q.Append("</doNotCreateOpportunity>");
            q.Append("<overwriteLeadSource>");
            q.Append(SecurityElement.Escape(d.SA("overwriteLeadSource")));
            q.Append("</overwriteLeadSource>");
            // opportunityName is the only optional element. It is left out entirely when the value
            // is not valid, rather than being sent empty.
            if (Util.IsValid(d.SA("opportunityName")))
            {
                q.Append("<opportunityName>");
                q.Append(SecurityElement.Escape(d.SA("opportunityName")));
                q.Append("</opportunityName>");
            }
            q.Append("<leadId>");
            q.Append(SecurityElement.Escape(d.SA("leadid")));
            q.Append("</leadId>");
            q.Append("<ownerId>");
            q.Append(SecurityElement.Escape(d.SA("ownerid")));
            q.Append("</ownerId>");
            q.Append("<sendNotificationEmail>");
            // Only this value is lower-cased, so an input of 'TRUE' is sent as 'true'; the other
            // flags go out exactly as given.
            q.Append(SecurityElement.Escape(d.SA("sendnotificationemail").ToLower()));
            q.Append("</sendNotificationEmail>");
            // The accumulated children become the content of a single leadConverts node. The
            // output XPath then points at the result element of convertLeadResponse.
            m_sfSoap.WriteNode("leadConverts", q.ToString());
            m_sfSoap.SetOutputXPath("/soapenv:Envelope/soapenv:Body/convertLeadResponse/result");
            m_sfSoap.EndOperation();
            // Execute sends the request. The header and status are stored before the exception
            // below is raised, so they are already set when it propagates.
            response = m_sfSoap.Execute();
            responseHeader = m_sfSoap.GetResponseHeader();
            responseStatus = m_sfSoap.GetStatus();

            // Raised on every run that gets this far, after the request has been sent and its
            // response read.
            throw new RSBException("ConvertLead",
                "The lead conversion operation is not supported in this version.");
        }
    }
}
