/*
 * Describes and performs a NetSuite SOAP attach request that links one record to another. tO
 * returns an rsb:info descriptor of the accepted inputs. LO stores the input on the inherited clj
 * field, runs the inherited helpers, and drives the shared N object through a fixed sequence to
 * assemble an envelope around an attach body. The body is a template filled with the API version
 * and two record references. The finished envelope string goes to a cuf built from the same input,
 * together with one selector path for the attach response.
 */
using System;
namespace dno150L {
	// Attach is supposed to accept independent elements since being geberic and not 
	//part of a record allows us to attach an attachment to a transaction body/line level or some other record level
	internal class cTE: cTu, Lc
	{

		/// <summary>
		/// Returns the operation descriptor as a single string. It is an rsb:info element whose
		/// input entries give each parameter's name, description and any default, followed by a
		/// wildcard output and the inherited cTu.t text just before the closing tag. The verbatim
		/// literal uses single-quoted attributes, so no double quotes need escaping inside it.
		/// </summary>
		public string tO()
		{
			// A description of the operation 
			string retVal = @"<rsb:info desc='Attaches a specified attachment to a given record.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='attachToInternalId' desc='The internalId of the record to attach the attachment to.'/><input name='attachToRecordType' desc='The record type of the record to attach the attachment to.'/><input name='attachmentInternalId' desc='The internalId of the attachment.'/><input name='attachmentRecordType' desc='The record type of the attachment.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><output name='*' desc='Outputs will vary depending on the record being returned.'/>" + cTu.t + "</rsb:info>";
			return retVal;
		}

		public void LO(cQc input)
		{
			// The input is stored on the inherited field before any other step, so every helper
			// called below runs after clj already holds this request's values.
			clj = input;
			
			// c is applied to the endpoint input and then to each of the four inputs that the
			// attach template consumes. c, l, b and H are not declared in this class, so they come
			// from cTu.
			c("webservicesurl");
			c("attachToInternalId"); 
			c("attachToRecordType");
			c("attachmentInternalId");
			c("attachmentRecordType");
			l();
			// N is driven in a fixed order: b()'s result, the operation name, the messages
			// namespace, the body and then H()'s result. Only after all of these is it read back
			// with N.p().
			N.o(b());
			N.a("attach");
			// The namespace embeds the version input, so version 2013_1 gives
			// urn:messages_2013_1.platform.webservices.netsuite.com. The template below repeats
			// the same URN as the attach element's default namespace.
			N.p(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.qy("version")));
			// Placeholders map by position: {0} is the version, {1} and {2} are the type and
			// internalId of the record attached to, and {3} and {4} are those of the attachment.
			// Both references are typed RecordRef inside an AttachBasicReference, and each line
			// ends in CRLF.
			string attach = 
				  "    <attach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n" 
				+ "      <attachReference xsi:type=\"platformCore:AttachBasicReference\">\r\n" 
				+ "        <platformCore:attachTo xsi:type=\"platformCore:RecordRef\" platformCore:type=\"{1}\" platformCore:internalId=\"{2}\"/>\r\n" 
				+ "        <platformCore:attachedRecord xsi:type=\"platformCore:RecordRef\"  platformCore:type=\"{3}\" platformCore:internalId=\"{4}\"/>\r\n" 
				+ "      </attachReference>\r\n"
				+ "    </attach>\r\n";
			// Worked example: attachToRecordType customer, attachToInternalId 42,
			// attachmentRecordType file and attachmentInternalId 7 give attachTo type customer,
			// internalId 42 and attachedRecord type file, internalId 7. The values are inserted as
			// given.
			N.x(String.Format(attach, input.qy("version"), input.qy("attachToRecordType"),
			                      input.qy("attachToInternalId"),
			                      input.qy("attachmentRecordType"),
			                      input.qy("attachmentInternalId")));
			// H()'s result is passed only after the body has been set. The detach and async
			// operations in this namespace use the same ordering.
			N.o(H());
			// The no-argument overload of p returns the assembled envelope, which is handed
			// unchanged to the call.
			string soap = N.p();
			cuf call = new cuf(input);
			ckv<string> dataSelect = new ckv<string>();
			
			// This is the only selector given, the response path in lowercase. No warning or
			// expand selectors are registered here, unlike the async operations.
			dataSelect.Add("/envelope/body/attachresponse/writeresponse");
			
			// l receives the envelope and the selector list. LO returns nothing, so any result of
			// the request is left to the cuf instance.
			call.l(soap, dataSelect);
		}
	}
	
}
