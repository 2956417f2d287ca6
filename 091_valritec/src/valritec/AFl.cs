/*
 * Runs a paged fetch query and writes one output row per counted result row. fT reads the paging
 * inputs into fields. Fetch injects page, count and paging-cookie attributes into the fetchXML and
 * passes the reply to this.t. OnEndElement captures the fetchresult text into _response_soap,
 * which fT then gives to a new Vk built on this object. The resultset start tag sets
 * FetchMoreRecords and FetchPagingCookie, and each counted row end may add rows@next before
 * calling Nb.
 */
namespace valritec {
	using System;
	using EvdeFen.Utilities;
	using EvdeFen.MelmeTro;
	
	internal class AFl : AeF, VV {
		private Amj _response;
		private string _response_soap = "";
		private string FetchPagingCookie = "";
		/// <summary>
		/// Rows emitted so far, seeded from the AFi.qa input and raised by one at each counted row
		/// end.
		/// </summary>
		private int _pagecount = 0;
		/// <summary>
		/// Row limit from AFi.qK, or -1 when that input is absent, so that no row is held back.
		/// </summary>
		private int _appliedPCount = 0;
		/// <summary>
		/// Page number written into the fetch; it stays 1 unless AFi.qs is given.
		/// </summary>
		private int FetchPageCount = 1;
		/// <summary>
		/// Set from the morerecords entry at resultset; only "1" makes it true.
		/// </summary>
		private bool FetchMoreRecords = false;
		/// <summary>
		/// Stays null until AeF.e succeeds. Once set, every later column type is read from it
		/// instead of the cache keys.
		/// </summary>
		private Ahn _fetchDictionary = null;
		
		public AFl()
		{
		}
		
		/// <summary>
		/// Row paths begin at /resultset, so they never match the /envelope paths of the SOAP
		/// reply.
		/// </summary>
		private static string CONTENT_XMLPATH = "/envelope/body/fetchresponse/fetchresult";
		private static string RESULT_PARENT_XMLPATH = "/resultset";
		private static string ROW_XMLPATH = AFl.RESULT_PARENT_XMLPATH + "/result";
		
		public string wD()
		{
			AUm oResultBuilder = new AUm();
			oResultBuilder.gE("<rsb:info                      desc=\'Returns information about all entities and their columns in MSCRM.\'>");
			oResultBuilder.gE(AeV.f);
			oResultBuilder.gE("<input name=\'fetchXML\'         desc=\'The XML to fetch.\' required=\'true\' />");
			oResultBuilder.gE("<input name=\'pagesize\'         desc=\'Determines what the return number of entity per page.\' default=\'50\'/>");
			oResultBuilder.gE("<input name=\'pagecount\'        desc=\'The page number of results currently being read.\' />");
			oResultBuilder.gE("<input name=\'resultsreturned\'  desc=\'Number of results already returned.\' />");
			oResultBuilder.gE("<input name=\'cookiestring\'     desc=\'A cookie string pertaining to the next set of results.\' />");
			oResultBuilder.gE("<input name=\'timeout\'           desc=\'Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.\' default=\'60\' />");
			oResultBuilder.gE("<input name=\'proxy_server\'      desc=\'IP Address or host name of the proxy server used for the request.\' source=\'proxy_server\' /><input name=\'proxy_auto\'        desc=\'Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.\' source=\'proxy_auto\' value=\'TRUE,FALSE\' default=\'FALSE\' /><input name=\'proxy_port\'        desc=\'Port number of the proxy server.\' source=\'proxy_port\' /><input name=\'proxy_user\'        desc=\'User ID used to authenticate with the proxy server.\' source=\'proxy_user\' /><input name=\'proxy_password\'    desc=\'Password used to authenticate with the proxy server.\' source=\'proxy_password\' /><input name=\'proxy_authscheme\'  desc=\'The proxy server&apos;s authentication scheme.\'  values=\'BASIC, DIGEST, PROPRIETARY, NONE, NTLM\' def=\'BASIC\' /><input name=\'proxy_authtoken\'   desc=\'The proxy authentication token.\' /><input name=\'proxy_ssltype\'     desc=\'The proxy server&apos;s SSL type.\'  values=\'AUTO, ALWAYS, NEVER, TUNNEL\' def=\'AUTO\'/>");
			oResultBuilder.gE("<input name=\'firewall_server\'   desc=\'IP Address or host name of the firewall.\' source=\'firewall_host\' /><input name=\'firewall_port\'     desc=\'Port number of the firewall.\' source=\'firewall_port\' /><input name=\'firewall_user\'     desc=\'User ID used to authenticate with the firewall.\' source=\'firewall_user\' /><input name=\'firewall_password\' desc=\'Password used to authenticate with the firewall.\' source=\'firewall_password\' /><input name=\'firewall_type\'     desc=\'The type of the firewall.\' values=\'NONE,TUNNEL,SOCKS4,SOCKS5\' source=\'firewall_type\' default=\'NONE\'/>");
			oResultBuilder.gE("<input name=\'logfile\'           desc=\'The connector will log the exchange/transferred data to this file.\'/>");
			oResultBuilder.gE("");   
			oResultBuilder.gE("<output name=\'*\'             desc=\'Output varies depending on the type of entity.\' />");
			oResultBuilder.gE("</rsb:info>");
			string oInfo = oResultBuilder.ToString();
			return oInfo;
		}
		
		public void fT(Amj a)
		{
			_response = a;
			base.F(a);

			string inputProp = _response.Vf(AFi.qa);

			if(!Any.Rx(inputProp)) {
				_pagecount = Any.RE(_response.Vf(AFi.qa));
			}

			inputProp = _response.Vf(AFi.qM);

			if(!Any.Rx(inputProp)) {
				FetchPagingCookie = _response.Vf(AFi.qM);
			}

			inputProp = _response.Vf(AFi.qs);

			if(!Any.Rx(inputProp)) {
				FetchPageCount = Any.RE(_response.Vf(AFi.qs));
			}

			string pagesize = a.Vf(AFi.qW);
			if(Any.Rx(pagesize)) {
				// With no pagesize input, the default AeV.M is used as a string.
				pagesize = "" + AeV.M;
			}

			string pagecount = _response.Vf(AFi.qK);
			if(!Any.Rx(pagecount)) {
				_appliedPCount = Any.RE(pagecount);
			} else {
				_appliedPCount = -1;
			}

			Fetch(a, pagesize, "" + FetchPageCount, FetchPagingCookie);

			// Only when fetchresult text was captured is a new Vk built with this object and
			// handed that text.
			if(!Any.Rx(_response_soap))  {
				E = new Vk(this);
				E.G(false);
				E.kb(_response_soap);
			}
		}
		
		private void Fetch(Amj a, string pageSize, string pageCount, string cookie)
		{
			string st = a.Vf(AFi.a);

			if(Any.Rx(st)) {
				throw AWp.a("CoreException","The fetchXML is null or empty.");
			}

			// Every "<fetch " gets the paging attributes. For example, cookie abc, page 1 and
			// pagesize 50 give <fetch paging-cookie="abc" page="1" count="50". Escaping keeps
			// quotes and angle brackets in the cookie from ending the attribute.
			st = st.Replace("<fetch ", "<fetch paging-cookie=\""+ System.Security.SecurityElement.Escape(cookie) + "\" page=\""+ pageCount +"\" count=\"" + pageSize + "\" ");
			// Only "\r\n" pairs are removed; a lone \n stays.
			st = st.Replace("\r\n", "");
			st = Any.Ru(st);
			
			string req = this.U(st);
			
			string xmlPath = AeV.k(cgq, null, j(this.p, "Fetch"), this.k(a.Vf(AFi.N)) + req);
			
			this.t(xmlPath);
		}
		
		public override void A(string a, string str_t, string str_c, bool bw)
		{
			try
			{
				this.OnEndElement(cgn.ToString(), cgp, cgo.ToString());
				base.A(a, str_t, str_c, bw);
			}
			catch ( System.Exception aE )
			{
				if(Any.Rx(cgm)) {
					cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(aE));
				}
			}
		}
		
		public override void h(string strUri, string strLocalName, string strQName, bool bRecursed)
		{
			try
			{
				base.h(strUri, strLocalName, strQName, bRecursed);
				OnStartElement(cgn.ToString(), cgp);
			}
			catch ( System.Exception aE )
			{
				if(Any.Rx(cgm)) {
					cgm = Any.ky("The XML could not be parsed: {0}", Any.Qa(aE));
				}
			}
			
		}

		protected internal void OnEndElement(string strPath, string strContent, string strContentValue)
		{
			string testPath = strPath.ToLower();

			// The fetchresult text is kept here for fT to load once Fetch returns.
			if (testPath.Equals(CONTENT_XMLPATH)) {
				_response_soap = strContentValue;
			}

			if (testPath.Equals(ROW_XMLPATH)) {
				// A row end counts only when there is no limit (-1) or the limit exceeds
				// _pagecount. With limit 2 and a start of 0, two rows count and a third gets no
				// Nb. While more records remain, rows@next holds the new count, the next page and
				// the cookie, for example "1\r\n2\r\nabc" after the first row of page 1.
				if (_appliedPCount == -1 || _appliedPCount > _pagecount) {
					_pagecount++;
					if (FetchMoreRecords) {
						_response.Mu("rows@next", "" + (_pagecount) + "\r\n" + (FetchPageCount + 1)  + "\r\n" + FetchPagingCookie);
					}
					
					_response.Nb();
				}
			} else if (testPath.StartsWith(ROW_XMLPATH)) {
				string sType = "";
				if (strContent.IndexOf(".") == -1)
				{
					// A name without a dot is typed from cache:<name>, then from that key with the
					// AFi.YO and AFi.Yb suffixes, and only then from metadata via AFS.G. A failed
					// lookup leaves the type empty. Dotted names skip the lookup and have their
					// dots changed to underscores.
					if (_fetchDictionary == null)
					{
						sType = _response.Vf("cache:" + strContent);
						if (Any.Rx(sType))
						{
							string sTypeSF = _response.Vf("cache:" + strContent + AFi.YO);
							string sTypeS = _response.Vf("cache:" + strContent + AFi.Yb);

							if(!Any.Rx(sTypeSF)) {
								sType = sTypeSF.ToLower();
							} else if (!Any.Rx(sTypeS)) {
								sType = sTypeS.ToLower();
							} else {
								AFS oMetadata = new AFS();
								string sBody = "";
								try
								{
									sBody = oMetadata.G(_response);
									_fetchDictionary = AeF.e(_response, sBody);
									sType = (string) _fetchDictionary.t(strContent.ToLower());
								} catch(System.Exception e)
								{
									sType = "";
								}
							}
						} else
						{
							sType = sType.ToLower();
						}
					} else
					{
						sType = (string) _fetchDictionary.t(strContent.ToLower());
					}
				} else {
					strContent = Any.F(strContent, ".", "_");
				}

				// Lookup, customer and owner columns are written under the name plus AFi.YO; all
				// others under the plain name.
				if (!(Any.Rx(sType)) && (sType.Equals("lookup") || sType.Equals("customer") || sType.Equals("owner")))
				{
					_response.Mu(strContent + AFi.YO, strContentValue);
				}
				else
				{
					_response.Mu(strContent, strContentValue);
				}
			}
		}

		protected internal void OnStartElement(string strPath, string strContent)
		{
			string sPath = strPath.ToLower();

			// At resultset, the E.d(i) entries named morerecords and paging-cookie, found by
			// scanning all E.c() entries, update the paging state read at row ends.
			if (sPath.Equals(RESULT_PARENT_XMLPATH))
			{
				int size = E.c();

				for (int i = 0; i < size; i++)  {
					if (E.d(i).Equals("morerecords")) {
						FetchMoreRecords = E.Y(i).Equals("1");
					}
					else if (E.d(i).Equals("paging-cookie")) {
						FetchPagingCookie = E.Y(i);
					}
				}

			} else if (sPath.StartsWith(ROW_XMLPATH) && sPath.Length > ROW_XMLPATH.Length) {
				// Below a row, each E.d(i) name is written as element name, underscore and that
				// name, with E.Y(i) as value.
				int size = E.c();

				for (int i = 0; i < size; i++) {
					_response.Mu(strContent + "_" + E.d(i), E.Y(i));
				}
			}
		}
	}
}
