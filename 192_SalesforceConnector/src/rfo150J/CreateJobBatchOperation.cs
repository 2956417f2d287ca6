/*
 * Adds one batch of records to an existing Salesforce Bulk API job by posting to the job's async
 * batch URL. When the aggregate input is valid, Run takes the batch body from it, rewriting XML
 * row elements into sObject elements; otherwise it builds an sObjects document from the indexed
 * new:* values. The contenttype input chooses the request's Content-Type and whether the body is
 * posted as a string or through a temporary file. The async URL is derived from m_serverUrl, the
 * session goes in the X-SFDC-Session header, and the batchInfo element of the reply is passed to
 * OutputResult.
 */
using System;
using Microsoft.VisualBasic;
using System.IO;
using System.Net.Sockets;
using rsbCom;
using rsbExec;
using rsbNet;
using rsbParse;
using rsbUtil;
using rsbXML;


namespace rfo150J
{
    class CreateJobBatchOperation : SfOp, InfoBuilder
    {
        /// <summary>
        /// Returns the same fixed XML description on every call. Its input names are the keys Run
        /// reads from the run data.
        /// </summary>
        public string Info()
        {
            string i = "<rsb:info desc='Creates a batch update, insert, or delete and adds it to the specified job.'>"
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
                        + "<input name='id' desc='The id of the job.' required='true' />"
                        + "<input name='aggregate' desc='The xml aggregate to use in the batch. Alternative to using the new:* syntax.' />"
            + "<input name='contenttype' desc='The type of content to use for the batches submitted to Salesforce.' values='XML,CSV,ZIP_XML,ZIP_CSV' default='XML' />"
            + "<input name='temporarydirectory' desc='A temporary directory to use if submitting data as a ZIP.' />"
                        + "<input name='new:*' desc='Field values for the entry. Each index denotes a new entry.' />"
                        + "<output name='*' desc='Further output varies dependent upon the query.' />"
                        + SfOp.BaseInfo
                        + "</rsb:info>";
            return i;
        }

        /* Runs the operation. */
        public void Run(RunData d)
        {
            
            string jobId, data, contentType, aggregate;
            string[] newPTerms;
            int max, i, j, start;
            string newName, newValue;
            Fields.AppendFields q;
            string url, response;
            Connection connection;
            XmlDoc doc;

            if (Util.IsVerbose())
            {
                Util.PrintInternalConfig(d, null);
            }

            // d is stored in m_d before EnsureLogin runs. The URL and session header built later
            // read m_serverUrl and m_sessionId, so they depend on that login step.
            m_d = d;
        
            jobId = m_d.SA("id");
            EnsureLogin(d);
        
            // data starts empty and is replaced in exactly one of the two branches below.
            data = "";
            aggregate = d.SA("aggregate");
            contentType = d.SA("contenttype");
            // A valid aggregate takes precedence, and in that case the new:* values are not read
            // at all.
            if (Util.IsValid(aggregate))
            {
                // For the XML types the aggregate is reshaped. Each row element, in any mix of
                // letter case, becomes sObject. The outer root tags are then cut off and replaced
                // by an sObjects root in the dataload namespace.
                if (contentType.Equals("XML") || contentType.Equals("ZIP_XML"))
                {
                    aggregate = Util.ReplaceText(aggregate, "<[Rr][Oo][Ww]>", "<sObject>");
                    aggregate = Util.ReplaceText(aggregate, "</[Rr][Oo][Ww]>", "</sObject>");
                    // VB string positions are 1-based. For '<items><sObject>..</sObject></items>',
                    // InStr finds the first '>' at 7, so Mid from 8 starts at '<sObject>'.
                    // InStrRev then finds the last '</', and Left keeps only the text before it,
                    // dropping '</items>'. This assumes the first '>' closes the root's opening
                    // tag.
                    aggregate = Strings.Mid(aggregate, Strings.InStr(aggregate, ">") + 1);
                    aggregate = Strings.Left(aggregate, Strings.InStrRev(aggregate, "</") - 1);
                    data = ("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">" + aggregate + "</sObjects>");
                
                }
                else
                {
                    // CSV and ZIP_CSV aggregates are sent unchanged.
                    data = aggregate;
                }
            
            }
            else
            {
                        // max becomes the largest value d.SM gives for any new:* name, and it sets
                        // how many sObject entries are written. With no new:* names it stays 0,
                        // and the document is an empty sObjects root.
                        max = 0;
                        newPTerms = d.SG().ListAttrs ("new:*");
                        i = 0;
                        while (i < newPTerms.Length)
                        {
                            newName = newPTerms[i];
                            if (max < d.SM(newName))
                            {
                                max = d.SM(newName);
                            }

                            i++;
                        }

                        q = new Fields.AppendFields();

                        q.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                        q.Append("<sObjects xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\">\r\n");
                        // Entry i collects the value d.QM returns at index i for every new:* name.
                        // A name with no valid value at that index simply adds no element to that
                        // entry.
                        for (i = 0; i < max; i++)
                        {
                            q.Append("  <sObject>\r\n");
                            for (j = 0; j < newPTerms.Length; j++)
                            {
                                newName = newPTerms[j];
                                newValue = d.QM(newName,i);
                                if (Util.IsValid(newValue))
                                {
                                // Strings.Mid from position 5 drops the 4-character 'new:' prefix
                                // and the rest is lower-cased, so 'new:LastName' gives the element
                                // name 'lastname'.
                                q.Append("    <" + Strings.Mid(newName, 5).ToLower()+ ">");
                                
                                // Values are escaped with SecurityElement.Escape so markup
                                // characters are sent as entities.
                                q.Append(System.Security.SecurityElement.Escape(Util.NN(newValue) ?? ""));
                                q.Append("</" + Strings.Mid(newName, 5).ToLower() + ">\r\n");
                                }
                            }

                        q.Append("  </sObject>\r\n");
                        }

                        q.Append("</sObjects>");
                        data = q.ToString();
            }

            // The connection is closed in the finally block, so it is released whether the post
            // and the XML load succeed or throw.
            connection = new Connection(d.SG());
            try
            {
                connection.SetHttpVersion("1.0");
                // Content-Type follows contenttype: XML, ZIP_XML, CSV and ZIP_CSV each map to
                // their own value, and any other string leaves it unset.
                if (contentType.Equals("XML"))
                {
                    connection.SetContentType("application/xml; charset=UTF-8");
                
                }
                else
                {
                    if (contentType.Equals("ZIP_XML"))
                    {
                        connection.SetContentType("zip/xml; charset=UTF-8");
                    
                    }
                    else
                    {
                        if (contentType.Equals("CSV"))
                        {
                            connection.SetContentType("text/csv; charset=UTF-8");
                        
                        }
                        else
                        {
                            if (contentType.Equals("ZIP_CSV"))
                            {
                                connection.SetContentType("zip/csv; charset=UTF-8");
                            
                            }
                        
                        }
                    
                    }
                
                }
                
                // Both ZIP types are posted from a file that TempFile.Create writes under
                // temporarydirectory. The other types post data directly as a string.
                if (contentType.StartsWith("ZIP"))
                {
                    connection.SetPostFile(TempFile.Create("request.txt", data, d.SA("temporarydirectory")));
                
                }
                else
                {
                    connection.SetPostData(data);
                
                }
                // The Bulk endpoint receives the session ID in this HTTP header instead of in a
                // SOAP session element.
                connection.AddHeader("X-SFDC-Session", m_sessionId);
                start = m_serverUrl.IndexOf("/c/") + 3;
                url = m_serverUrl.Substring(0, m_serverUrl.IndexOf("/Soap/"))
                      + "/async/"
                      + m_serverUrl.Substring(start, m_serverUrl.LastIndexOf("/") - start)
                      + "/job/"
                      + jobId
                      + "/batch";
                // The reply is loaded as XML and its batchInfo root is handed to OutputResult.
                response = connection.Post(url);
                doc = new XmlDoc();
                doc.Load(response);
                OutputResult(d, doc, "/batchInfo");
            }
            finally
            {
                connection.Close();
            }

        }
    }
}
