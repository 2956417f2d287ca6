/*
 * Two internal classes build SOAP lead requests and turn their responses into flat records.
 * ConnectorSettings holds static input-definition markup and request fields, acts only on code 1
 * in Execute and SendBuffer, and stores a caught MarketoException2 in LastError instead of letting
 * it escape. MarketoLeadsConnector.ExecuteRequest checks the inputs, builds a GetMultipleLeads or
 * SyncMultipleLeads body, wraps it in an envelope, and posts it unless a ResponseXML is supplied.
 * It then records paging values and gives the response to a ResponseProcessor. ProcessPage reads
 * the column map and paging state that ExecuteRequest leaves behind, and caches attribute indexes
 * from the first record it sees.
 */
using System;
using System.Security;
namespace CertificateHelpers
{
	internal class ConnectorSettings:CertificateValidator, IConnectorOperations
	{
		public static string XmlNamespace="<ns name=http://www.connectors.example/ns?MarketoOps/v1/>";
		public static string ProxyInputDefinitions="<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/>";
		public static string OAuthInputDefinitions="<input name='token' desc='The request token for OAuth.'/><input name='client_id' desc='The client Id.'/><input name='client_secret' desc='The client secret.'/>";
		protected internal AttributeBag Record;
		protected internal bool IsComplete;
		public void ApplyOption(int option, string value)
		{
		}
		public void WriteField(string name, int index, string value)
		{
		}
		public void ApplyFilter(int filter, string value)
		{
		}
		/// <summary>
		/// Only code 1 does anything. A MarketoException2 from Transport is kept in LastError for
		/// the caller to inspect, while any other exception type still propagates.
		/// </summary>
		public void Execute(int code)
		{
			if (code == 1)
			{
				try
				{
					Transport.O();
				}
				catch (MarketoException2 ex)
				{
					LastError=ex;
				}
			}
		}
		public void SetHeader(int index, string value)
		{
		}
		public void SetValue(string name, string value)
		{
		}
		public void SetFlags(string name, bool[] flags)
		{
		}
		public void WriteBlock(byte[] data, string name, string type, string encoding, bool[] flags)
		{
		}
		public void SetName(string name)
		{
		}
		protected internal RequestOptions Buffer=new RequestOptions();
		public void ConfigureAuth(string user, string password, string scheme, string token, string domain, bool enabled)
		{
		}
		public void SetTimeout(int seconds)
		{
		}
		public void SetPort(string host, int port, string scheme)
		{
		}
		protected internal RequestContext Request;
		protected internal HttpConnection HttpRequest;
		protected internal ResponseParser Transport;
		/// <summary>
		/// For code 1, data goes into Buffer first, and Buffer's Q result is then handed to
		/// Transport. Because of that order, Buffer must hold the new data before the transport
		/// call. A MarketoException2 is captured in LastError, the same way Execute handles it.
		/// </summary>
		public void SendBuffer(int code, long position, int length, byte[] data)
		{
			if (code == 1)
			{
				try
				{
					Buffer.D(data);
					Transport.s(Buffer.Q());
				}
				catch (MarketoException2 ex)
				{
					LastError=ex;
				}
			}
		}
		/// <summary>
		/// Null means no captured failure. A later failure overwrites this, and nothing here resets
		/// it.
		/// </summary>
		protected internal MarketoException2 LastError=null;
		/// <summary>
		/// Pairs the colAttributeName and colName entries by index and lower-cases the colName
		/// value. For example, a pair of "FirstName" and "First Name" maps FirstName to "first
		/// name". A repeated key is handled however StringMap.H handles it.
		/// </summary>
		protected internal StringMap<string, string> BuildColumnMap(RequestContext context)
		{
			StringMap<string, string> map=new StringMap<string, string>();
			for (int index=0; index < context.pv("colAttributeName"); index++)
			{
				map.H(context.Sp("colAttributeName", index), context.Sp("colName", index).ToLower());
			}
			return map;
		}
	}

	internal class MarketoLeadsConnector:SoapRequestBuilder, ConnectorBase, IRequestContext
	{
		/// <summary>
		/// Filled by ExecuteRequest and read by ProcessPage, so ProcessPage needs a prior
		/// ExecuteRequest on the same instance.
		/// </summary>
		protected internal StringMap<string, string> ColumnNameMap;
		public string BuildConnectorInfo()
		{
			TextBuilder builder=new TextBuilder();
			builder.mN("<rsb:info                                desc='Performs a SELECT, INSERT, and MERGE on Marketo Leads.' >");
			builder.mN(SoapRequestBuilder.NamespaceDeclaration);
			builder.mN("<input name='UserID'                     desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			builder.mN("<input name='EncryptionKey'              desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			builder.mN("<input name='SOAPEndpoint'               desc='The URL of the Marketo SOAP web service.' />");
			builder.mN("<input name='SOAPOperation'              desc='The Marketo SOAP operation to perform.' />");
			builder.mN("<input name='colAPIName#'                desc='Collection of column API name mappings, each name must have a colName matching it.' />");
			builder.mN("<input name='colName#'                   desc='Collection of column names that have an API name mapping, each value must have an colAPIName matching it.' />");
			builder.mN("<input name='XMLRequestAttrName#'        desc='Collection of request attribute names, each name must have a XMLRequestAttrValue matching it.' />");
			builder.mN("<input name='XMLRequestAttrValue#'       desc='Collection of request attribute values, each value must have an XMLRequestAttrName matching it.' />");
			builder.mN("<input name='ResponseXML'                desc='The response XML from a previous request, skips the request, and parses this as the response.' />");
			builder.mN("<output name='*'                         desc='Entities may be returned with many values.' />");
			builder.mN("</rsb:info>");
			string info=builder.ToString();
			return info;
		}
		/// <summary>
		/// Flow: validate the inputs, configure Handler, build the body for the chosen operation,
		/// wrap it in an envelope, post it, read the paging values, and parse the records at
		/// recordPath. A non-empty ResponseXML input skips the post but keeps every other step.
		/// </summary>
		public void ExecuteRequest(RequestContext context)
		{
			Context=context;
			string response=Text2.G(context.pJ("ResponseXML"), "");
			string recordPath="";
			// The two column collections must report equal values, because BuildColumnMap pairs
			// their entries by index.
			if (context.pv("colAPIName") != context.pv("colName"))
			{
				throw new MarketoException2("MarketoOpsMObjects", "You must specify a colName for each colAPIName, and vice versa.");
			}
			ColumnNameMap=base.BuildColumnMap(context);
			UserId=Text2.G(context.pJ("UserID"), "");
			EncryptionKey=Text2.G(context.pJ("EncryptionKey"), "");
			string operation=context.pJ("SoapOperation");
			string endpoint=Text2.G(context.pJ("SOAPEndpoint"), "");
			Handler=new HttpConnection(context.pS());
			Handler.SetUrl(endpoint);
			Handler.SetRawHeader("application/xml");
			Handler.SetCharset("UTF-8");
			TextBuilder body=new TextBuilder();
			string offset="";
			if (operation.Equals("GetMultipleLeads"))
			{
				// The operation name is spliced into the tag, so this produces
				// <ns1:paramsGetMultipleLeads>, and the closing tag is built the same way.
				body.mN("<ns1:params").mN(operation).mN(">");
				body.mN(BuildLeadSelector(Text2.G(context.pJ("SOAPWhere"), "")));
				body.mN(BuildIncludeAttributes(Text2.G(context.pJ("SOAPIncludeAttributes"), "")));
				string batchSize=Text2.G(context.pJ("BatchSize"), "");
				// batchSize and streamPosition are emitted only when they are non-empty, so
				// leaving them blank keeps the elements out of the request entirely.
				if (batchSize.Length > 0)
				{
					body.mN("<batchSize>");
					body.mN(batchSize);
					body.mN("</batchSize>");
				}
				offset=Text2.G(context.pJ("Offset"), "");
				if (offset.Length > 0)
				{
					body.mN("<streamPosition>");
					body.mN(offset);
					body.mN("</streamPosition>");
				}
				body.mN("</ns1:params").mN(operation).mN(">");
				recordPath="/Envelope/Body/successGetMultipleLeads/result/leadRecordList/leadRecord";
			}
			else if (operation.Equals("SyncMultipleLeads"))
			{
				// SyncMultipleLeads pairs attribute names with values by index.
				// BuildLeadAttributeList repeats the same count check.
				if (context.pv("XMLRequestAttrName") != context.pv("XMLRequestAttrValue"))
				{
					throw new MarketoException2("MarketoOpsLeads", "You must specify a XMLRequestAttrName for each XMLRequestAttrValue, and vice versa.");
				}
				body.mN("<ns1:params").mN(operation).mN(">");
				body.mN(BuildLeadAttributeList(context.pS()));
				body.mN("</ns1:params").mN(operation).mN(">");
				recordPath="/Envelope/Body/successSyncMultipleLeads/result/syncStatusList/syncStatus";
			}
			else
			{
				throw new MarketoException2("MarketoOpsLeads", "Invalid SoapOperation.");
			}
			// The sequence is reset only when no Offset was given, which is the case on every
			// SyncMultipleLeads call. A paged GetMultipleLeads request that carries an Offset
			// skips the reset.
			if (offset.Length == 0)
			{
				HttpConnection.ResetSequence();
			}
			string envelope=BuildEnvelope(body.ToString());
			Handler.SetPostData(envelope);
			try
			{
				if (response.Length == 0)
				{
					response=Handler.Post();
				}
			}
			catch (MarketoException2 ex)
			{
				ThrowFault((IRequestContext)this, ex, Handler.ResponseText(), "MarketoOpsLeads");
			}
			// Both paths point inside the GetMultipleLeads success element. ProcessPage uses
			// RemainingCount to decide whether to publish NextStreamPosition.
			NextStreamPosition=ReadXmlValue(response, "/Envelope/Body/successGetMultipleLeads/result/newStreamPosition");
			RemainingCount=Text2.O(ReadXmlValue(response, "/Envelope/Body/successGetMultipleLeads/result/remainingCount"), 0);
			ResponseProcessor processor=new ResponseProcessor(context);
			processor.O((IRequestContext)this);
			processor.H(true);
			processor.j(false);
			// Records are located with the recordPath chosen for the operation, so each leadRecord
			// or syncStatus element becomes one record.
			processor.O(response, new ColumnMap(), recordPath, true);
		}
		/// <summary>
		/// Selector precedence is Id or Email first, then StaticListId or StaticListName, then
		/// OldestUpdatedAt or LatestUpdatedAt. Only one branch runs, and every column it uses is
		/// removed from filters. Any column left over raises an error, so a WHERE clause that
		/// combines Email with StaticListId is rejected.
		/// </summary>
		public string BuildLeadSelector(string where)
		{
			TextBuilder builder=new TextBuilder();
			if (where.Length > 0)
			{
				StringMap<string, string> filters=new StringMap<string, string>();
				StringMap<string, string> operators=new StringMap<string, string>();
				SplitNestedValues(where, filters, operators);
				if (filters.ContainsKey("Id") || filters.ContainsKey("Email"))
				{
					string[] keys;
					builder.mN("<leadSelector xsi:type=\"ns1:LeadKeySelector\">");
					if (filters.ContainsKey("Id"))
					{
						// Each selector column accepts only the EQ operator. Any other operator
						// throws before any XML for that column is added.
						if (!operators.G("Id").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsLeads", "Invalid operator. Id must be specified using the '=' operator.");
						}
						if (filters.ContainsKey("Email"))
						{
							throw new MarketoException2("MarketoOpsLeads", "Id and Email cannot both be specified in WHERE clause.");
						}
						builder.mN("<keyType>IDNUM</keyType>");
						// The Id value is passed with a "|" separator, and each resulting key
						// becomes one escaped stringItem. For example, "12|34" yields two
						// stringItem elements under keyType IDNUM.
						keys=Text2.Fd(filters.G("Id"), "|");
						filters.I("Id");
					}
					else
					{
						if (!operators.G("Email").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsLeads", "Invalid operator. Email must be specified using the '=' operator.");
						}
						builder.mN("<keyType>EMAIL</keyType>");
						keys=Text2.Fd(filters.G("Email"), "|");
						filters.I("Email");
					}
					builder.mN("<keyValues>");
					for (int index=0; index < keys.Length; index++)
					{
						builder.mN("<stringItem>").mN(SecurityElement.Escape(keys[index])).mN("</stringItem>");
					}
					builder.mN("</keyValues>");
					builder.mN("</leadSelector>");
				}
				else if (filters.ContainsKey("StaticListId") || filters.ContainsKey("StaticListName"))
				{
					builder.mN("<leadSelector xsi:type=\"ns1:StaticListSelector\">");
					if (filters.ContainsKey("StaticListId"))
					{
						if (!operators.G("StaticListId").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsLeads", "Invalid operator. StaticListId must be specified using the '=' operator.");
						}
						if (filters.ContainsKey("StaticListName"))
						{
							throw new MarketoException2("MarketoOpsLeads", "StaticListId and StaticListName cannot both be specified in WHERE clause.");
						}
						builder.mN("<staticListId>").mN(filters.G("StaticListId")).mN("</staticListId>");
						filters.I("StaticListId");
					}
					else
					{
						if (!operators.G("StaticListName").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsLeads", "Invalid operator. StaticListName must be specified using the '=' operator.");
						}
						string listName=SecurityElement.Escape(filters.G("StaticListName"));
						builder.mN("<staticListName>").mN(listName).mN("</staticListName>");
						filters.I("StaticListName");
					}
					builder.mN("</leadSelector>");
				}
				else if (filters.ContainsKey("OldestUpdatedAt") || filters.ContainsKey("LatestUpdatedAt"))
				{
					builder.mN("<leadSelector xsi:type=\"ns1:LastUpdateAtSelector\">");
					if (filters.ContainsKey("OldestUpdatedAt"))
					{
						if (!operators.G("OldestUpdatedAt").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsLeads", "Invalid operator. OldestUpdatedAt must be specified using the '=' operator.");
						}
						builder.mN("<oldestUpdatedAt>").mN(filters.G("OldestUpdatedAt")).mN("</oldestUpdatedAt>");
						filters.I("OldestUpdatedAt");
					}
					if (filters.ContainsKey("LatestUpdatedAt"))
					{
						if (!operators.G("LatestUpdatedAt").Equals("EQ"))
						{
							throw new MarketoException2("MarketoOpsLeads", "Invalid operator. LatestUpdatedAt must be specified using the '=' operator.");
						}
						builder.mN("<latestUpdatedAt>").mN(filters.G("LatestUpdatedAt")).mN("</latestUpdatedAt>");
						filters.I("LatestUpdatedAt");
					}
					builder.mN("</leadSelector>");
				}
				// Reached after a branch has consumed its columns, so the error lists only the
				// columns that branch could not use.
				if (filters.e() > 0)
				{
					throw new MarketoException2("MarketoOpsLeads", "Invalid filter columns specified: " + JoinKeys(filters));
				}
			}
			else
			{
				// With no WHERE clause, the request falls back to a last-update selector with a
				// fixed early lower bound and no upper bound.
				builder.mN("<leadSelector xsi:type=\"ns1:LastUpdateAtSelector\">");
				builder.mN("<oldestUpdatedAt>1000-01-01T00:00:00-05:00</oldestUpdatedAt>");
				builder.mN("</leadSelector>");
			}
			string selector=builder.ToString();
			return selector;
		}
		public string BuildIncludeAttributes(string attributes)
		{
			// An empty value or "*" returns an empty string, so no includeAttributes element is
			// sent at all.
			if (attributes.Length == 0 || attributes.Equals("*"))
			{
				return "";
			}
			TextBuilder builder=new TextBuilder();
			// The names are passed with the ";" separator. Each resulting entry becomes one
			// stringItem inside includeAttributes.
			string[] names=Text2.D(attributes, true, ";");
			builder.mN("<includeAttributes>");
			for (int index=0; index < names.Length; index++)
			{
				builder.mN("<stringItem>");
				builder.mN(names[index]);
				builder.mN("</stringItem>");
			}
			builder.mN("</includeAttributes>");
			return builder.ToString();
		}
		/// <summary>
		/// Set by ExecuteRequest from the response. ProcessPage publishes nextpage only when this
		/// is above zero.
		/// </summary>
		protected internal int RemainingCount=0;
		protected internal string NextStreamPosition="";
		/// <summary>
		/// Builds a single leadRecord. Id, Email, ForeignSysType and ForeignSysPersonId, matched
		/// case-insensitively, become direct child elements, and every other name becomes an
		/// attribute entry. The attribute list is appended after the loop, so the direct elements
		/// always come before it. For example, Email and Company produce &lt;Email&gt; followed by
		/// a leadAttributeList holding Company.
		/// </summary>
		public static string BuildLeadAttributeList(AttributeBag attributes)
		{
			if (attributes.GetAttrCount("XMLRequestAttrName") != attributes.GetAttrCount("XMLRequestAttrValue"))
			{
				throw new MarketoException2("MarketoOpsLeads", "You must specify an XMLRequestAttrName for each XMLRequestAttrValue, and vice versa.");
			}
			TextBuilder record=new TextBuilder();
			record.mN("<leadRecordList>");
			record.mN("<leadRecord>");
			TextBuilder attributeList=new TextBuilder();
			attributeList.mN("<leadAttributeList>");
			for (int index=0; index < attributes.GetAttrCount("XMLRequestAttrName"); index++)
			{
				string name=attributes.GetAttr("XMLRequestAttrName", index);
				string value=attributes.GetAttr("XMLRequestAttrValue", index);
				if (name.ToLower().Equals("id"))
				{
					record.mN("<Id>").mN(SecurityElement.Escape(value)).mN("</Id>");
				}
				else if (name.ToLower().Equals("email"))
				{
					record.mN("<Email>").mN(SecurityElement.Escape(value)).mN("</Email>");
				}
				else if (name.ToLower().Equals("foreignsystype"))
				{
					record.mN("<ForeignSysType>").mN(SecurityElement.Escape(value)).mN("</ForeignSysType>");
				}
				else if (name.ToLower().Equals("foreignsyspersonid"))
				{
					record.mN("<ForeignSysPersonId>").mN(SecurityElement.Escape(value)).mN("</ForeignSysPersonId>");
				}
				else
				{
					attributeList.mN("<attribute>");
					attributeList.mN("<attrName>").mN(SecurityElement.Escape(name)).mN("</attrName>");
					attributeList.mN("<attrValue>").mN(SecurityElement.Escape(value)).mN("</attrValue>");
					attributeList.mN("</attribute>");
				}
			}
			attributeList.mN("</leadAttributeList>");
			record.mN(attributeList.ToString());
			record.mN("</leadRecord>");
			record.mN("</leadRecordList>");
			string result=record.ToString();
			return result;
		}
		/// <summary>
		/// A value of -1 means the index has not been looked up yet. The first non-fault record
		/// fills it, and later records reuse it, which assumes they share that record's attribute
		/// layout.
		/// </summary>
		protected internal int AttrNameIndex=-1;
		protected internal int AttrValueIndex=-1;
		public void ProcessPage(RequestContext context)
		{
			// When a fault occurred, the record is kept as FaultAttributes and is not flattened or
			// passed on to pm.
			if (this.FaultOccurred)
			{
				base.FaultAttributes=context.pd();
			}
			else
			{
				AttributeBag record=context.pd();
				if (AttrNameIndex < 0)
				{
					AttrNameIndex=record.GetAttrIndex("leadattributelist_attribute_attrname");
				}
				if (AttrValueIndex < 0)
				{
					AttrValueIndex=record.GetAttrIndex("leadattributelist_attribute_attrvalue");
				}
				// Each attrName and attrValue pair becomes its own attribute. The name is first
				// renamed through ColumnNameMap when it is present there, then spaces are removed
				// and the result is lower-cased. For example, an unmapped "First Name" becomes
				// firstname.
				for (int index=0; index < record.GetAttrCount(AttrNameIndex); index++)
				{
					string name=record.GetAttr(AttrNameIndex, index);
					if (ColumnNameMap.ContainsKey(name))
					{
						name=ColumnNameMap.G(name);
					}
					name=name.Replace(" ", "");
					record.SetAttr(name.ToLower(), record.GetAttr(AttrValueIndex, index));
				}
				// The stream position is passed under the name nextpage only when the response
				// reported leads remaining.
				if (RemainingCount > 0)
				{
					context.Sm("nextpage", NextStreamPosition);
				}
				context.pm();
			}
		}
	}
}
