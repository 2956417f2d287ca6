/*
 * Sends an Execute request to the CRM 2011 organization service and turns the reply into output
 * rows. The SOAP body either comes from the soapbody input or is built from requestname and the
 * numbered parameter inputs. The message is posted over HTTPS or plain SOAP. If no entity path is
 * given, the whole response becomes one row; otherwise the BeginRequest and EndRequest overrides
 * watch the base class's CurrentPath. Each time that path reaches the entity path they start
 * capturing, turn the values beneath it into "#"-suffixed outputs, and push a row when the path
 * returns to the entity path. Run has to store the context and entityPath before sending, because
 * these overrides use both.
 */
namespace CrmConnector
{
	using System;
	using System.Data.SqlClient;
	using System.Xml.XPath;
	using System.IO;

	class ExecuteCrm2011Connector : ConnectorBase2, IConnector
	{
		/// <summary>
		/// Kept in a field so that the parse overrides, which receive no context argument, can add
		/// outputs and push rows.
		/// </summary>
		private ConnectorContext context;
		string entityPath=""; //path to individual entities in the return
		/// <summary>
		/// Shared state between the two overrides: EndRequest sets it when the path equals
		/// entityPath, and CaptureEntity clears it after pushing the entity's row.
		/// </summary>
		bool capturing=false;


		public ExecuteCrm2011Connector()
		{
		}
		public string GetDescription()
		{
			DescriptionBuilder buf=new DescriptionBuilder();
			buf.Append("<mirorel:info                      desc='Calls the Execute method on CRM Dynamics, building the request soap based on user inputs.'>");
			
			buf.Append(  ConnectorBase.ServerInputsInfo);
			
			buf.Append("<input name=\'entitypath\'       desc=\'A path to individual entities in the response. For example, using RetrieveMultiple in CRM 4.0 API, the xpath would be: /Envelope/Body/RetrieveMultipleResponse/RetrieveMultipleResult/BusinessEntities/BusinessEntity.' />");
			
			buf.Append("<input name=\'crmsdk\'           desc=\'The version of crm sdk your SOAP request has been created for.\' default=\'CRM 4.0\' values=\'CRM 4.0, CRM 2011\'/> ");
			buf.Append("<input name=\'soapbody\'         desc=\'The body of the soap message.' />");
			buf.Append("<input name=\'requestname\'      desc=\'The name of the request. For example, AssociateRequest.' />");
			buf.Append("<input name=\'paramname#\'       desc=\'The name of an input parameter.' />");
			buf.Append("<input name=\'paramtype#\'       desc=\'A type of the input parameter.\' values=\'BigInt,Boolean,CalendarRules,DateTime,Decimal,Double,EntityName,Integer,Lookup,Owner,Customer,ManagedProperty,Memo,Money,PartyList,Picklist,State,Status,String,Uniqueidentifier,Virtual,Rawxml,Relationship' />");
			
			buf.Append("<input name=\'paramvalue#\'      desc=\'The value of the parameter.' />");
			buf.Append("<input name=\'paramlogicalname#\'  desc=\'The logical name for the entity. This is required for entity reference types such as Lookup. For instance: account, contact, lead.' />");
			
			buf.Append("<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />");
			buf.Append("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			buf.Append("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			buf.Append("<input name=\'logfile\'           desc=\'The connector will log the exchange/transferred data to this file.'/>");
			buf.Append("");
			buf.Append("<output name=\'*\'             desc=\'Output varies depending on the type of entity.' />");
			buf.Append("</mirorel:info>");
			string info=buf.ToString();
			return info;
		}
		public void Run(ConnectorContext formatterx)
		{
			this.context=formatterx;
			this.Initialize(formatterx);
			
			string crmSDK=formatterx.GetInput("");
			// If the value matches "CRM 4.0", the run throws ExecuteRequestException before any
			// request is built or sent.
			if (NameMatcher.Matches(crmSDK,"CRM 4.0"))
			{
				throw ExceptionFactory.Create("ExecuteRequestException", "Use CRM 2011 requests for {0}. CRM 4.0 requests are not compatible with {0} in this version.", new object[] {formatterx.GetInput(AttributeNames.CrmVersion)});
			}
			
			// This must be set before SendRequest, because CaptureEntity and MarkResponseCaptured
			// compare against it during parsing.
			this.entityPath=formatterx.GetInput("entitypath");
			
			this.SendRequest(formatterx);
			// Called only after sending and parsing, so any ParseError recorded by the overrides
			// is already in place.
			this.CheckErrors("ExecuteRequestException");
		}
		
		private void SendRequest(ConnectorContext formatterx)
		{
			string urlString="";
			string namespaceString="";
			urlString=this.ServiceUrl+"/XRMServices/2011/Organization.svc";
			namespaceString="http://schemas.microsoft.com/xrm/2011/Contracts/Services";
			
			string fullSoapMessage=formatterx.GetInput("soapbody");
			string tabs="  ";
			string requestName=formatterx.GetInput("requestname");
			
			if (!StringUtil.IsEmpty(fullSoapMessage))
			{
				// A caller-supplied body is only wrapped in soap:Body plus the closing Envelope
				// tag, so it must hold just the body's contents. The opening of the envelope has
				// to come from the header that is prepended when the message is posted.
				fullSoapMessage="\r\n" + tabs + "<soap:Body>\r\n" + fullSoapMessage + "\r\n" + tabs + "</soap:Body>\r\n</soap:Envelope>";
			}
			else
			{
				if (StringUtil.IsEmpty(requestName))
				{
					throw ExceptionFactory.Create("CoreException", "Either the SoapBody or RequestName must be specified.", new object[0]);
				}
			
				// Normalizes the name so both forms work: "Associate" and "AssociateRequest" both
				// become "AssociateRequest" and are escaped into the i:type attribute.
				if (!requestName.EndsWith("Request"))
				{
					requestName=requestName + "Request";
				}

				fullSoapMessage=fullSoapMessage + "\r\n" + tabs + "<soap:Body>\r\n";
				// Indentation grows by two spaces per level: Body at 2, Execute at 4, request at
				// 6, and the parameters, RequestId and RequestName at 8 through the in-place +=
				// below. Each closing tag then trims two spaces, back to 6, 4, 2 and 0.
				tabs=tabs+"  ";
				fullSoapMessage=string.Concat(fullSoapMessage,tabs + "<Execute xmlns=\"", namespaceString, "\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
				tabs=tabs+"  ";
				fullSoapMessage=string.Concat(fullSoapMessage, tabs + "<request i:type=\"b:", StringUtil.EscapeXml(requestName), "\"  xmlns:b=\"http://schemas.microsoft.com/xrm/2011/Contracts\">\r\n");
				fullSoapMessage=string.Concat(fullSoapMessage, this.BuildParameters(formatterx, (tabs+="  "), "Parameters") , tabs , "<b:RequestId i:nil=\"true\" />\r\n");
				// The last 7 characters, the length of "Request", are removed, so
				// "AssociateRequest" is written as the RequestName "Associate".
				fullSoapMessage=string.Concat(fullSoapMessage, tabs , "<b:RequestName>" , NameMatcher.Substring(requestName,0,requestName.Length-7) , "</b:RequestName>\r\n");
				fullSoapMessage=string.Concat(fullSoapMessage,tabs=NameMatcher.Substring(tabs,0,tabs.Length-2), "</request>\r\n");
				fullSoapMessage=string.Concat(fullSoapMessage,tabs=NameMatcher.Substring(tabs,0,tabs.Length-2), "</Execute>\r\n");
				
				fullSoapMessage=string.Concat(fullSoapMessage,tabs=NameMatcher.Substring(tabs,0,tabs.Length-2), "</soap:Body>\r\n");
				fullSoapMessage=string.Concat(fullSoapMessage,tabs=NameMatcher.Substring(tabs,0,tabs.Length-2), "</soap:Envelope>\r\n");
			}
			
			string response="";
			// HTTPS posts the message with a header from BuildHttpsHeader, while the plain path
			// prepends BuildSoapHeader's output, built from the authheader input, to the message
			// itself.
			if(this.UseHttps)
			{
				response=ConnectorBase2.PostHttps(this.Transport, urlString, ConnectorBase2.BuildHttpsHeader("Execute", false),fullSoapMessage);
			}
			else
			{
				response=ConnectorBase.PostSoap(this.Transport, (SecureMessageBuilder)null, urlString, this.BuildSoapHeader(formatterx.GetInput(AttributeNames.AuthHeader), "Execute", urlString, false) + fullSoapMessage);
			}
			
			// Without an entity path, the full response text goes into a single "responsesoap" row
			// and no entity rows are produced.
			if(!StringUtil.IsEmpty(formatterx.GetInput("entitypath")))
			{
				this.ParseResponse(response);
			}
			else
			{
				formatterx.AddOutput("responsesoap",response);
				formatterx.PushRow();
			}
		}
	
		public override void BeginRequest(string stringx, string valuestring, string articlex, bool raw)
		{
			try
			{
				// CaptureEntity runs before the base call, so it sees CurrentPath and CurrentValue
				// as they stand before base.BeginRequest updates them.
				this.CaptureEntity(this.CurrentPath.ToString(), this.CurrentNodeName, this.CurrentValue.ToString());
				
				base.BeginRequest(stringx, valuestring, articlex, raw);
				
			}
			catch (Exception _e)
			{
				// Only the first failure's message is kept in ParseError; the exception is not
				// rethrown, and later failures leave the message unchanged.
				if (StringUtil.IsEmpty(this.ParseError))
				{
					this.ParseError=StringUtil.Format("The XML could not be parsed: {0}", new string[] {StringUtil.GetMessage(_e)});
				}
			}

		}

		public override void EndRequest(string stringx, string nextsegmentstring, string articlex, bool raw)
		{
			try
			{
				base.EndRequest(stringx, nextsegmentstring, articlex, raw);
				
				// This runs after the base call, so it checks the path as the base EndRequest left
				// it.
				this.MarkResponseCaptured(this.CurrentPath.ToString(), this.CurrentNodeName);
				
				
			}
			catch (Exception _e)
			{
				if (StringUtil.IsEmpty(this.ParseError))
				{
					this.ParseError=StringUtil.Format("The XML could not be parsed: {0}", new string[] {StringUtil.GetMessage(_e)});
				}
			}
			
		}
		/// <summary>
		/// While capturing, each non-empty value is output under its path relative to the entity
		/// path, with slashes turned into underscores and a trailing "#". For entityPath
		/// "/Envelope/Body/R/E", the path "/Envelope/Body/R/E/Attributes/Name" gives the key
		/// "Attributes_Name#". Empty values add nothing, and paths are compared ignoring case.
		/// </summary>
		protected internal void CaptureEntity(string _nodeName, string pNodeName, string pValue)
		{
			if (this.capturing)
			{
				if (!StringUtil.IsEmpty(pValue))
				{
					string sentPath=NameMatcher.SubstringFrom(_nodeName, this.entityPath.Length+1);
					sentPath=sentPath.Replace("/", "_");
					
					this.context.AddOutput(sentPath + "#", pValue);
				}
				
				// entity complete, send the row
				if(_nodeName.ToLower().Equals(this.entityPath.ToLower()))
				{
					this.context.PushRow();
					this.capturing=false;
				}
			}
		}
		
		
		/// <summary>
		/// Turns capturing on only when the current path equals entityPath ignoring case. If the
		/// entity path never occurs in the response, no entity rows are pushed.
		/// </summary>
		protected internal void MarkResponseCaptured(string _nodeName, string pNodeName)
		{
			if(this.entityPath.ToLower().Equals(_nodeName.ToLower()))
			{
				// toggle switch on to start sending
				this.capturing=true;
			}
		}
		
	}
}
