/*
 * Runs a FetchXML query one page at a time and emits one row per result record, with a cursor for
 * fetching the next page. Run seeds the paging state from inputs and sends the fetch request,
 * whose SOAP response is parsed through the BeginRequest and EndRequest overrides. HandleResult
 * keeps the text found at the fetch result path, and Run then parses that text again with a
 * non-strict RowReader bound to this object. In that second pass, result paths lead to column
 * outputs, the result set's attributes set moreRecords and pagingCookie, and each result element
 * pushes a row until maxResults is reached. Column names may get a name suffix when their CRM
 * attribute type is lookup, customer or owner.
 */
namespace CrmConnector
{
	using System;
	using System.Data.SqlClient;
	using System.Xml.XPath;
	using System.IO;
	using System.Threading;
	
	class FetchXmlConnector2 : ConnectorBaseAlt, IConnector
	{
		/// <summary>
		/// Stored so the parse overrides and HandleResult can add outputs and push rows.
		/// </summary>
		private ConnectorContext context;
		
		public FetchXmlConnector2()
		{
		}


		public string GetDescription()
		{
			DescriptionBuilder buf=new DescriptionBuilder();
			buf.Append("<mirorel:info                      desc='Returns information about all entities and their columns in MSCRM.'>");
			

			buf.Append(  ConnectorBase.ServerInputsInfo);
			buf.Append("<input name=\'fetchXML\'         desc=\'The XML to fetch.' required='true' />");
			buf.Append("<input name=\'pagesize\'         desc=\'Determines what the return number of entity per page.' default='50'/>");
			buf.Append("<input name=\'pagecount\'        desc=\'The page number of results currently being read.' />");
			buf.Append("<input name=\'resultsreturned\'  desc=\'Number of results already returned.' />");
			buf.Append("<input name=\'cookiestring\'     desc=\'A cookie string pertaining to the next set of results.' />");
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
			
			// resultsreturned, cookiestring and pagecount carry the cursor from an earlier page,
			// so the count and page number continue across runs.
			if (!StringUtil.IsEmpty(this.context.GetInput(AttributeNames.ResultsReturned)))
			{
				this.resultsReturned=StringUtil.ParseInt(this.context.GetInput(AttributeNames.ResultsReturned));
			}

			if (!StringUtil.IsEmpty(this.context.GetInput(AttributeNames.CookieString)))
			{
				this.pagingCookie=this.context.GetInput(AttributeNames.CookieString);
			}
			
			if (!StringUtil.IsEmpty(this.context.GetInput(AttributeNames.PageCount)))
			{
				this.pageNumber=StringUtil.ParseInt(this.context.GetInput(AttributeNames.PageCount));
			}
			
			string resultsPerPage=formatterx.GetInput(AttributeNames.PageSize);
			if (StringUtil.IsEmpty(resultsPerPage))
			{
				// string.Concat turns the default page size into the text that is written into the
				// fetch count attribute.
				resultsPerPage=string.Concat(ConnectorBase.DefaultPageSize);
			}

			string _maxResults=this.context.GetInput(AttributeNames.MaxResults);
			if(!StringUtil.IsEmpty(_maxResults))
			{
				this.maxResults=StringUtil.ParseInt(_maxResults);
			}
			else
			{
				// -1 means no limit; HandleResult only stops pushing rows when maxResults is not
				// -1.
				this.maxResults=-1;
			}
			
			SendFetchRequest(formatterx, resultsPerPage, string.Concat(this.pageNumber), this.pagingCookie);

			// The fetch result is XML text held inside the SOAP response, so it is parsed a second
			// time. Strict mode is off for this pass, and the same overrides handle its paths.
			if (!StringUtil.IsEmpty(this.fetchResult))
			{
				this.Reader=new RowReader(this);
				this.Reader.SetStrict(false);
				this.Reader.Parse(this.fetchResult);
			}
		}


		//send the fetch request with the paging state and parse the response
		private void SendFetchRequest(ConnectorContext formatterx,string resultsPerPage, string pageCount, String resultscookie)
		{
			string fetchXML=formatterx.GetInput(AttributeNames.FetchXml);
			if (StringUtil.IsEmpty(fetchXML))
			{
				throw ExceptionFactory.Create("CoreException", "The fetchXML is null or empty.", new object[0]);
			}

			// Paging attributes are inserted by rewriting every "<fetch " occurrence, so a fetch
			// tag written without a following space gets none. With page "2" and count "50", the
			// tag becomes <fetch paging-cookie="..." page="2" count="50" ...>. The cookie is
			// escaped because it sits inside an attribute value.
			fetchXML=fetchXML.Replace("<fetch ", "<fetch paging-cookie=\"" + System.Security.SecurityElement.Escape(resultscookie) + "\" page=\"" + pageCount + "\" count=\"" + resultsPerPage + "\" ");
			fetchXML=fetchXML.Replace("\r\n","");
			// After line breaks are removed, the whole fetch XML is escaped so it can travel as
			// text inside the SOAP body.
			fetchXML=StringUtil.EscapeXml(fetchXML);

			//call the service
			string soapMessage=this.BuildFetchBody(fetchXML);
			string url=this.GetServiceUrl(this.ServiceUrl,"Fetch");

			//parse the response
			this.ParseResponse(ConnectorBase.PostSoap(this.Transport, (SecureMessageBuilder)null, url, this.BuildEnvelopeHeader(formatterx.GetInput(AttributeNames.AuthHeader))+soapMessage));
		}

		public override void BeginRequest(string stringx, string valuestring, string articlex, bool raw)
		{
			try
			{
				// HandleResult reads CurrentPath and CurrentValue before base.BeginRequest runs,
				// and any exception only records the first ParseError message.
				this.HandleResult(this.CurrentPath.ToString(), this.CurrentNodeName, this.CurrentValue.ToString());
				base.BeginRequest(stringx, valuestring, articlex, raw);
			}
			catch (Exception _e)
			{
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
				// The paging attributes and per-element attributes are read after the base call,
				// from the Reader's current attribute list.
				this.ParseResults(this.CurrentPath.ToString(), this.CurrentNodeName);
			}
			catch (Exception _e)
			{
				if (StringUtil.IsEmpty(this.ParseError))
				{
					this.ParseError=StringUtil.Format("The XML could not be parsed: {0}", new string[] {StringUtil.GetMessage(_e)});
				}
			}
		}
		
		protected internal void HandleResult(string pString, string pNodeName, string pValue)
		{
			// Paths are lowercased before comparison, which is why the static path constants are
			// written in lower case.
			string pEvent=pString.ToLower();
			
			if (pEvent.Equals(FetchResultPath))
			{
				// keep the fetch result for parsing
				this.fetchResult=pValue;
			}

			if (pEvent.Equals(ResultPath))
			{
				// stop sending if we have the number of records requested
				if (this.maxResults!=-1 && this.maxResults<=this.resultsReturned)
				{
					return;
				}
				
				this.resultsReturned=this.resultsReturned+1;
				// more pages exist, send the cursor for the next page
				if (this.moreRecords)
				{
					// The cursor packs resultsReturned, the next page number and the paging
					// cookie, separated by CRLF. For example, after the 51st record on page 2 it
					// is "51", "3" and the cookie. It uses whatever moreRecords and pagingCookie
					// hold at this point.
					this.context.AddOutput("rows@next",this.resultsReturned + "\r\n" + (this.pageNumber+1) + "\r\n" + this.pagingCookie);
				}
				
				this.context.PushRow();
			}
			else if (pEvent.StartsWith(ResultPath))
			{
				string columnType="";
				
				// look up the column type for attributes of the base entity
				if(pNodeName.IndexOf(".")==-1)
				{
					if(this.attributeTypes==null)
					{
						// The type is searched in cached inputs in this order: the plain name,
						// then the name with NameSuffix, then with TypeSuffix. Only when all three
						// are empty is a describe-entity request sent.
						columnType=this.context.GetInput("cache:" + pNodeName);
						
						if(StringUtil.IsEmpty(columnType))
						{
							string _type=this.context.GetInput("cache:" + pNodeName + AttributeNames.NameSuffix);
							string _virtualType=this.context.GetInput("cache:" + pNodeName + AttributeNames.TypeSuffix);
							
							if(!StringUtil.IsEmpty(_type))
							{
								columnType=_type.ToLower();
							}
							else
							{
								if(!StringUtil.IsEmpty(_virtualType))
								{
									columnType=_virtualType.ToLower();
								}
								else
								{
									LegacyDescribeEntityOperation getAttrInfo=new LegacyDescribeEntityOperation();
									string soap="";
									
									try
									{
										soap=getAttrInfo.SendDescribeEntityRequest(this.context);
										// A successful describe fills attributeTypes, so every
										// later column skips the cached inputs and reads from this
										// table. A failed describe leaves the type empty and the
										// column is output under its plain name.
										this.attributeTypes=ConnectorBaseAlt.ParseAttributeTypes(this.context,soap);
										columnType=(string) this.attributeTypes.Get(pNodeName.ToLower());
									}
									catch (Exception)
									{
										columnType="";
									}
								}
							}
						}
						else
						{
							columnType=columnType.ToLower();
						}
					}
					else
					{
						columnType=(string) this.attributeTypes.Get(pNodeName.ToLower());
					}
				}
				else
				{
					// replace . with _
					pNodeName=StringUtil.Replace(pNodeName, ".", "_");
				}

				// An empty or other type keeps the plain column name. Lookup, customer and owner
				// values are output under the name plus NameSuffix; for example, a customer column
				// "parentcustomerid" becomes "parentcustomerid" + NameSuffix.
				if (StringUtil.IsEmpty(columnType) || ((!columnType.Equals("lookup")) && (!columnType.Equals("customer")) && (!columnType.Equals("owner"))))
				{
					this.context.AddOutput(pNodeName,pValue);
				}
				else
				{
					this.context.AddOutput(pNodeName + AttributeNames.NameSuffix, pValue);
				}

			}
		}
		
		protected internal void ParseResults(string pString, string pNodeName)
		{
			string pEvent=pString.ToLower();
			
			// The resultset element carries the paging state: morerecords equal to "1" sets
			// moreRecords, and paging-cookie replaces the cookie used for the next-page cursor.
			if (pEvent.Equals(ResultSetPath))
			{
				// read the paging state of the result set
				int rc=this.Reader.AttributeCount();
				for (int i=0;i<rc;i++)
				{
					if (this.Reader.GetAttributeName(i).Equals("morerecords"))
					{
						this.moreRecords=(this.Reader.GetAttributeValue(i).Equals("1"));
					}
					else if (this.Reader.GetAttributeName(i).Equals("paging-cookie"))
					{
						this.pagingCookie=this.Reader.GetAttributeValue(i);
						
					}
				}
			}
			else if (pEvent.StartsWith(ResultPath) && pString.Length>ResultPath.Length)
			{
				int rc=this.Reader.AttributeCount();
				for (int i=0;i<rc;i++)
				{
					// Each attribute of an element below a result becomes an output named
					// element_attribute, for example "ownerid_name" for a name attribute on
					// ownerid.
					this.context.AddOutput(pNodeName + "_" +this.Reader.GetAttributeName(i),  this.Reader.GetAttributeValue(i));
				}
			}
		}

		//member variables
		string fetchResult="";
		/// <summary>
		/// Seeded from the cookiestring input, replaced by the value found in the response, and
		/// escaped into the next fetch request.
		/// </summary>
		string pagingCookie="";
		/// <summary>
		/// Starts from the resultsreturned input, so the count includes records from earlier pages.
		/// </summary>
		int resultsReturned=0; // number of records returned
		int maxResults=0; // total number of records to return
		int pageNumber=1; // current result page
		bool moreRecords=false;
		/// <summary>
		/// Stays null until a describe-entity request succeeds. Once set, the cached-input lookups
		/// are skipped.
		/// </summary>
		EntityCache attributeTypes=null;
		
		/// <summary>
		/// Matched against lowercased paths of the SOAP parse; the text found here is the XML
		/// parsed in the second pass.
		/// </summary>
		static string FetchResultPath="/envelope/body/fetchresponse/fetchresult";
		static string ResultSetPath="/resultset";
		static string ResultPath=string.Concat(ResultSetPath, "/result");
	}
}
