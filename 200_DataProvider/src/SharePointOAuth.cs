/*
 * Each class here is a SharePoint request handler whose Accept method receives a RequestContext,
 * calls La with setting names such as "siteurl", and passes results to hS under output names,
 * followed by Oh. SharePointOAuth and SharePointAuthorizeUrl share BuildAuthContext to set up a
 * RequestSigner for OAuth 2.0. SharePointOAuth.Accept also derives the host name and realm from
 * the site URL before dispatching a grant and saving tokens. The role member and list field
 * handlers send REST GETs through SharePointSession, using a ResponseParser built around the
 * handler itself as IStreamReader, and rethrow any parser fault afterwards. The term set handler
 * posts hand-built SOAP envelopes, while attachments, list items and principals run SOAP or client
 * connections with the handler as IOutputSink parent.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ComponentModel;
using System.Data.Common;

namespace DataProvider {
	/// <summary>
	/// Runs the OAuth grant against SharePoint's access control service and hands back the
	/// resulting tokens; its static helpers are also used by SharePointAuthorizeUrl.
	/// </summary>
	internal class SharePointOAuth: IIdentified
	{
		/// <summary>
		/// Both OAuth handlers start from the signer configured here, so a change affects the token
		/// grant and the authorization URL alike. The authorize page path is appended directly to
		/// the "siteurl" value, and the callback and token URLs come unchanged from "CallbackUrl"
		/// and "access_token_url".
		/// </summary>
		public static RequestSigner BuildAuthContext(RequestContext sSe)
		{
			RequestSigner oSx = RequestSigner.fi(sSe);
			oSx.n("2.0");
			oSx.g(sSe.La("siteurl") + "/_layouts/oauthauthorize.aspx");
			oSx.o(sSe.La("CallbackUrl"));
			oSx.lj("SharePoint Authorization Successful!");
			oSx.ln("SharePoint Authorization Failed!");
			oSx.l(sSe.La("access_token_url"));
			return oSx;
		}

		/// <summary>
		/// The access token comes from OT, and the refresh_token and expires_in entries come from
		/// sx(); all three go to hS before a single Oh, so they are handed back together. A
		/// non-string object stored under either sx key makes its String cast throw.
		/// </summary>
		public static void SaveTokens(RequestContext sSe, RequestSigner oOauthServer)
		{
			sSe.hS("OAuthAccessToken", oOauthServer.OT());
			sSe.hS("OAuthRefreshToken", (String) oOauthServer.sx().Y("refresh_token"));
			sSe.hS("ExpiresIn", (String) oOauthServer.sx().Y("expires_in"));
			sSe.Oh();
		}

		public String GetIdentifier()
		{
			String sCreds = "";
			return sCreds;
		}

		/// <summary>
		/// Order matters: host name and realm are derived from "siteURL" before the signer gets its
		/// token endpoint, because the realm appears in that endpoint and in both the client_id and
		/// resource parameters. When StringUtil.vO is true for either value, a DetailedException is
		/// thrown before any grant is sent.
		/// </summary>
		public void Accept(RequestContext sSe)
		{
			RequestSigner oOS = BuildAuthContext(sSe);

			String sHostName = GetHostName(sSe.La("siteURL"));
			String sRealm = GetRealm(sSe, sSe.La("siteURL"));
			if (StringUtil.vO(sHostName))
			{
				throw new DetailedException("SharePoint Exception","Retrieving SharePoint host name failed.");
			}

			if (StringUtil.vO(sRealm))
			{
				throw new DetailedException("SharePoint Exception","Retrieving SharePoint realm failed.");
			}

			// The realm fills the {0} slot of AuthorizationUrlFormat, so a realm R yields a path
			// ending in /R/tokens/OAuth/2.
			oOS.q(String.Format(AuthorizationUrlFormat,sRealm));
			CookieJar ht = new CookieJar();
			// client_id takes the form id@realm and resource the form principal/host@realm; for
			// example, client id C, host H and realm R give "C@R" and ResourcePrincipalId +
			// "/H@R".
			ht.U("client_id", sSe.La("client_id") + "@" + sRealm);
			ht.U("resource", ResourcePrincipalId + "/" + sHostName + "@" + sRealm);

			oOS.qh(ht);
			// SaveTokens runs only after DispatchGrant returns, so an exception from the grant
			// leaves the context without any token values.
			OAuthFlow.DispatchGrant(oOS, sSe, true, 1);

			SaveTokens(sSe, oOS);
		}

		protected internal static String AuthorizationUrlFormat = "https://accounts.accesscontrol.windows.net/{0}/tokens/OAuth/2";
		protected internal static String ResourcePrincipalId = "00000003-0000-0ff1-ce00-000000000000";
		protected internal static string GetHostName(string sSiteUrl)
		{
			int begin = sSiteUrl.IndexOf("//");
			if (begin != -1)
			{
				int schemeEnd = sSiteUrl.IndexOf(':', begin + 2);
				int pathBegin = sSiteUrl.IndexOf('/', begin + 2);
				if (schemeEnd != -1)
				{
					return StringSlicer.g(sSiteUrl, begin+2, pathBegin);
				}

				return pathBegin == -1 ? StringSlicer.j(sSiteUrl, begin + 2) : StringSlicer.g(sSiteUrl, begin + 2, pathBegin);
			}

			return null;
		}
		
		/// <summary>
		/// Sends a GET to the site URL with authorization set to "Bearer" and then searches the
		/// response headers for www-authenticate to extract the realm. Any exception from the
		/// request is caught and ignored, so the headers are read in every case, and the result is
		/// null if nothing matches.
		/// </summary>
		protected internal static string GetRealm(RequestContext sSe, string sSiteUrl)
		{
			AttributeCollection2 oSettings = sSe.OQ();
			StringUtil.Uk(sSe.OR(), oSettings, false);
			HttpRequest2 oRequest = new HttpRequest2(oSettings, ConnectionHelper.GetConnectionLogger(sSe));
			HttpRequest oResponse = new HttpRequest(oRequest);

			try
			{
				oRequest.SetAuthorization("Bearer");
				oRequest.SetUrl(sSiteUrl);

				oResponse.Get();
			}
			catch (System.Exception)
			{
			}

			CookieJar oHeaders = oResponse.GetResponseHeaders();
			ConnectionStringEnumerator nKeys = oHeaders.W();

			String sAuthHeader = null;
			String sRealm = null;

			// Every key for which tA with "www-authenticate" is true overwrites sAuthHeader, so
			// the last such key wins.
			while (nKeys.ie())
			{
				String sk = (String)nKeys.ib();
				if (StringUtil.tA("www-authenticate", sk))
				{
					sAuthHeader = (String)oHeaders.Y(sk);
				}
			}

			if (!StringUtil.vO(sAuthHeader))
			{
				// Each token from StringSlicer.U with "," is checked in turn; only a token that
				// begins exactly with "Bearer realm=" sets the realm, and a later match replaces
				// an earlier one.
				String[] sTokens = StringSlicer.U(sAuthHeader, ",");
				if (sTokens != null && sTokens.Length > 0)
				{
					for (int i = 0; i < sTokens.Length; i++)
					{
						String sToken = sTokens[i];
						if (sToken.StartsWith("Bearer realm="))
						{
							// 13 is the length of "Bearer realm=", so j starts just past that
							// prefix. For Bearer realm="abc" this leaves "abc" with its quotes,
							// and since that text has Length 5, the quote branch passes 1 and 4 to
							// g.
							sRealm = StringSlicer.j(sToken, 13);
							if (sRealm.StartsWith("\""))
							{
								sRealm = StringSlicer.g(sRealm, 1, sRealm.Length - 1);
							}
						}
					}
				}
			}

			// A null result here is what makes Accept throw its realm exception.
			return sRealm;
		}
		
	}


	/// <summary>
    /// Acquires the Authorization URL.
    /// </summary>
	internal class SharePointAuthorizeUrl: IIdentified
	{
		public String GetIdentifier()
		{
			String sCreds = "";
			return sCreds;
		}

		/// <summary>
		/// Uses the same signer as the token grant but only builds an authorization URL: optional
		/// scope and response_type entries go into sx(), and the URL from BuildAuthorizationUrl is
		/// handed back under "url" without requesting any token.
		/// </summary>
		public void Accept(RequestContext sSe)
		{
			RequestSigner oOS = SharePointOAuth.BuildAuthContext(sSe);

			if (!StringUtil.vO(sSe.La("scope")))
			{
				oOS.sx().U("scope", sSe.La("scope"));
			}

			// The grant_type setting is sent as response_type; nothing is added when vO is true
			// for it.
			if (!StringUtil.vO(sSe.La("grant_type")))
			{
				oOS.sx().U("response_type", sSe.La("grant_type"));
			}

			String sUrl = OAuthFlow.BuildAuthorizationUrl(oOS, sSe, true);

			sSe.hS("url", sUrl);
			sSe.Oh();
		}
	}


	/// <summary>
    /// Gets the member of a role assignment.
    /// </summary>
	internal class SharePointRoleMember: IIdentified, IStreamReader
	{
		/// <summary>
		/// Holds the context so ProcessFieldProperties, which receives only the node, can write to
		/// the context of the current Accept call. Each Accept overwrites it, so one instance
		/// serves one request at a time.
		/// </summary>
		private RequestContext context;
		public void Accept(RequestContext sSe)
		{
			context = sSe;

			ResponseParser oParser = new ResponseParser(this, true);
			SharePointSession session = new SharePointSession(sSe, oParser);

			session.ApplyConnectionSettings();

			// A ready "memberdeferred" URL takes precedence. The list, principal id and optional
			// item id are required and used to build the path only when vO is true for that URL.
			String sUrl = sSe.La("memberdeferred");

			if (StringUtil.vO(sUrl))
			{
				String sList = sSe.La("listname");
				String sItemId = sSe.La("itemid");
				String sPrincipalId = sSe.La("principalId");

				if (StringUtil.vO(sList))
				{
					throw SharePointMessages.CreateException("SharePointException", "An list name must be specified.", new object[0]);
				}

				if (StringUtil.vO(sPrincipalId))
				{
					throw SharePointMessages.CreateException("SharePointException", "An RoleAssignment principal id must be specified.", new object[0]);
				}

				// Without an item id the member is looked up in the list's own role assignments,
				// and with one in that item's. EncodeUrlParts output fills the placeholders in
				// order, so list Docs, item 7 and principal 12 give
				// .../lists/getbytitle('Docs')/items('7')/roleassignments/getbyprincipalid(12)/member
				// when encoding leaves them unchanged.
				if (StringUtil.vO(sItemId))
				{
					sUrl = String.Format(session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/roleassignments/getbyprincipalid({1})/member", session.EncodeUrlParts(new string[] { sList, sPrincipalId }));
				}
				else
				{
					sUrl = String.Format(session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/items('{1}')/roleassignments/getbyprincipalid({2})/member", session.EncodeUrlParts(new string[] { sList, sItemId, sPrincipalId }));
				}
			}

			session.SendRequest(sSe, sUrl, "GET", null);

			// A fault the parser recorded during the request is raised here, after SendRequest has
			// returned.
			if (oParser.GetFault() != null)
				throw oParser.GetFault();
		}

		public String GetIdentifier()
		{
			String sCreds = "";
			return sCreds;
		}

		/// <summary>
		/// Copies the id, loginname, title and description properties of one node to lower-case
		/// output keys, with matching decided by tA, then adds the node's Type as "type" and calls
		/// Oh once for the node. Other properties are dropped, and a non-string value under a
		/// listed name makes its cast throw.
		/// </summary>
		public void ProcessFieldProperties(ResponseNode node)
		{
			for (int i = 0; i < node.Names.U(); i++)
			{
				String key = (String)node.Names.q(i);
				Object value = node.Values.q(i);

				if (StringUtil.tA("id", key))
				{
					context.hS("id", (String)value);
				}
				else if (StringUtil.tA("loginname", key))
				{
					context.hS("loginname", (String)value);
				}
				else if (StringUtil.tA("title", key))
				{
					context.hS("title", (String)value);
				}
				else if (StringUtil.tA("description", key))
				{
					context.hS("description", (String)value);
				}
			}

			context.hS("type", node.Type);
			context.Oh();
		}
	}


	/// <summary>
    /// Returns the name and vocabulary values of all term sets in the
    /// specified lists managed metadata service (MMS) application instances.
    /// </summary>
	internal class SharePointTermSets: IIdentified
	{
		public String GetIdentifier()
		{
			String sCreds = "";
			return sCreds;
		}

		/// <summary>
		/// Posts a SOAP 1.2 request to the taxonomy client service under the site URL and hands
		/// back the records parsed from the reply. IsTermSetQuery decides both which envelope is
		/// sent and which response paths are read, so the two uses must stay in step.
		/// </summary>
		public void Accept(RequestContext sSe)
		{
			RequestDispatcher.o("siteurl", sSe);

			String sScriptUrl = sSe.La("siteurl");
			// Ensures exactly one slash before the service path, so a site URL with or without a
			// trailing slash both end in /_vti_bin/taxonomyclientservice.asmx.
			if (!sScriptUrl.EndsWith("/"))
			{
				sScriptUrl += "/";
			}

			sScriptUrl += "_vti_bin/taxonomyclientservice.asmx";

			String sTermSetId = sSe.La("termSetId");
			String sTermStoreId = sSe.La("termStoreId");

			String sLcid = RequestDispatcher.Y("lcid", sSe, "1033");
			String sDateTime = RequestDispatcher.Y("dateTime", sSe, "1900-01-01T00:00:00");
			String sVersion = RequestDispatcher.Y("version", sSe, "1");
			String sTermId = sSe.La("termid");

			String sFedSvcCookies = sSe.La("cookies");

			HttpRequest2 oSharePointClientRequest = new HttpRequest2(sSe.OR(), ConnectionHelper.GetConnectionLogger(sSe));
			oSharePointClientRequest.SetUrl(sScriptUrl);
			if (!StringUtil.vO(sFedSvcCookies))
			{
				// The "cookies" value is split at its first '=', so "a=b" gives the name a and the
				// value b.
				String sCname = StringSlicer.g(sFedSvcCookies, 0, sFedSvcCookies.IndexOf("="));
				String sCvalue = StringSlicer.j(sFedSvcCookies, sFedSvcCookies.IndexOf("=") + 1);
				oSharePointClientRequest.AddResponseHeader(sCname, sCvalue);
			}

			oSharePointClientRequest.SetContentType("application/soap+xml");

			HttpRequest oSharePointClientResponse = new HttpRequest(oSharePointClientRequest);
			ReplayListener httpClient = new ReplayListener();
			if (IsTermSetQuery(sSe))
			{
				oSharePointClientResponse.SetBody(BuildGetTermSetsRequest(sTermStoreId, sTermSetId, sLcid, sDateTime, sVersion));
			}
			else
			{
				oSharePointClientResponse.SetBody(BuildGetChildTermsRequest(sTermStoreId, sTermSetId, sLcid, sTermId));
			}

			String sResult = null;
			try
			{
				// ReplayListener.A receives the wrapper that carries the SOAP body, along with
				// "POST"; its string result is what gets parsed below.
				sResult = httpClient.A(oSharePointClientResponse, "POST");
			}
			catch (System.Exception e)
			{
				if (!StringUtil.vO(sResult))
				{
					throw new ParseException(sResult);
				}

				throw new ParseException(e);
			}

			// When vO is true for the response, the handler returns with no output and no error.
			if (StringUtil.vO(sResult))
			{
				return;
			}

			XmlDocumentReader oXmlReader = new XmlDocumentReader(sSe, sResult);
			
			if (IsTermSetQuery(sSe))
			{
				// A term set reply carries two embedded XML strings, the term sets and the server
				// timestamp. Each is passed through StringUtil.vc and parsed as its own document,
				// and the records are handed back with term sets first.
				String sTermSetsXml = StringUtil.vc(oXmlReader.Y("/soap:Envelope/soap:Body/GetTermSetsResponse/GetTermSetsResult"));
				String sChangeTokenXml = StringUtil.vc(oXmlReader.Y("/soap:Envelope/soap:Body/GetTermSetsResponse/serverTermSetTimeStampXml"));

				if (!StringUtil.vO(sTermSetsXml))
				{
					oXmlReader = new XmlDocumentReader(sSe, sTermSetsXml);
					oXmlReader.r("DefaultOutputAll=true");
					TypeMappingList oTermSets = oXmlReader.d("/Container/TermStore/T");
				
					OutputRecords(sSe, oTermSets);
				}

				if (!StringUtil.vO(sChangeTokenXml))
				{
					oXmlReader = new XmlDocumentReader(sSe, sChangeTokenXml);
					oXmlReader.r("DefaultOutputAll=true");
					TypeMappingList oChangeTokens = oXmlReader.d("/Container/Node");

					OutputRecords(sSe, oChangeTokens);
				}
			}
			else
			{
				String sTermsXml = StringUtil.vc(oXmlReader.Y("/soap:Envelope/soap:Body/GetChildTermsInTermResponse/GetChildTermsInTermResult"));

				if (!StringUtil.vO(sTermsXml))
				{
					oXmlReader = new XmlDocumentReader(sSe, sTermsXml);
					oXmlReader.r("DefaultOutputAll=true");
					TypeMappingList oTerms = oXmlReader.d("/TermStore/T");
				
					OutputRecords(sSe, oTerms);
				}
			}
		}

		/// <summary>
		/// A request counts as a term set query exactly when vO is true for "termid"; supplying a
		/// term id switches to the child terms of that term.
		/// </summary>
		private bool IsTermSetQuery(RequestContext sSe)
		{
			bool isTermSetQuery = StringUtil.vO(sSe.La("termid"));
			return isTermSetQuery;
		}

		/// <summary>
		/// Each optional value for which vO is false is wrapped in its nested elements and passed
		/// through StringUtil.vt before being appended, while lcid is appended raw. An omitted
		/// value leaves its outer element empty, so a missing term set id gives
		/// &lt;termSetIds&gt;&lt;/termSetIds&gt;.
		/// </summary>
		private String BuildGetTermSetsRequest(String sTermStoreId, String sTermSetId, String sLcid, String sTimestamp, String sVersion)
		{
			SqlBuilder strBuf = new SqlBuilder();
			strBuf.NM("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			strBuf.NM("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
			strBuf.NM("<soap12:Body>");
			strBuf.NM("<GetTermSets xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");
			strBuf.NM("<sharedServiceIds>");
			if (!StringUtil.vO(sTermStoreId))
			{
				strBuf.NM(StringUtil.vt("<sspIds><sspId>" + sTermStoreId + "</sspId></sspIds>"));
			}
			strBuf.NM("</sharedServiceIds>");
			strBuf.NM("<termSetIds>");
			if (!StringUtil.vO(sTermSetId))
			{
				strBuf.NM(StringUtil.vt("<termSetIds><termSetId>" + sTermSetId + "</termSetId></termSetIds>"));
			}
			strBuf.NM("</termSetIds>");
			strBuf.NM("<lcid>");
			if (!StringUtil.vO(sLcid))
			{
				strBuf.NM(sLcid);
			}
			strBuf.NM("</lcid>");
			strBuf.NM("<clientTimeStamps>");
			if (!StringUtil.vO(sTimestamp))
			{
				strBuf.NM(StringUtil.vt("<dateTimes><dateTime>" + sTimestamp + "</dateTime></dateTimes>"));
			}
			strBuf.NM("</clientTimeStamps>");
			strBuf.NM("<clientVersions>");
			if (!StringUtil.vO(sVersion))
			{
				strBuf.NM(StringUtil.vt("<versions><version>" + sVersion + "</version></versions>"));
			}
			strBuf.NM("</clientVersions>");
			strBuf.NM("</GetTermSets></soap12:Body></soap12:Envelope>");
			String result = strBuf.ToString();
			return result;
		}

		/// <summary>
		/// termSetId, lcid and termId are appended directly between their tags, each only when vO
		/// is false for it.
		/// </summary>
		private String BuildGetChildTermsRequest(String sTermStoreId, String sTermSetId, String sLcid, String sTermId)
		{
			SqlBuilder strBuf = new SqlBuilder();
			strBuf.NM("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			strBuf.NM("<soap12:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap12=\"http://www.w3.org/2003/05/soap-envelope\">");
			strBuf.NM("<soap12:Body>");
			strBuf.NM("<GetChildTermsInTerm xmlns=\"http://schemas.microsoft.com/sharepoint/taxonomy/soap/\">");
			strBuf.NM("");
			if (!StringUtil.vO(sTermStoreId))
			{
				strBuf.NM(sTermStoreId);
			}
			strBuf.NM("");
			strBuf.NM("<termSetId>");
			if (!StringUtil.vO(sTermSetId))
			{
				strBuf.NM(sTermSetId);
			}
			strBuf.NM("</termSetId>");
			strBuf.NM("<lcid>");
			if (!StringUtil.vO(sLcid))
			{
				strBuf.NM(sLcid);
			}
			strBuf.NM("</lcid>");
			strBuf.NM("<termId>");
			if (!StringUtil.vO(sTermId))
			{
				strBuf.NM(sTermId);
			}
			strBuf.NM("</termId>");
			strBuf.NM("</GetChildTermsInTerm></soap12:Body></soap12:Envelope>");
			String result = strBuf.ToString();
			return result;
		}

		/// <summary>
		/// Walks every CookieJar record in the list and passes each key's value to hS, under a
		/// listed key or, in the final else, under its own name. Once all keys of a record are
		/// done, Oh is called only when d() on that record is nonzero. A null value would throw at
		/// ToString.
		/// </summary>
		private void OutputRecords(RequestContext sSe, TypeMappingList oChangeTokens)
		{
			for (int i = 0; i < oChangeTokens.U(); i++)
			{
				CookieJar oRecord = (CookieJar) oChangeTokens.q(i);
				ConnectionStringEnumerator nKeys = oRecord.W();

				while (nKeys.ie())
				{
					Object k = nKeys.ib();
					String sKey = k.ToString();
					Object oValue = oRecord.Y(k);

					if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("id", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("description", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("nameinrequestedlang", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("isopen", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("istaggingavailable", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("deprecated", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("internalid", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("termsetcontact", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("wssidlist", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("containerdesc", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("singletermlabeldesc", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("isdefaultlabel", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("termlabelvalue", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("belongsto", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("nameinrequestedlang", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("istaggingavailable", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("termsetid", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("pertainingtoterm", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("termpath", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("termpathoftermwithids", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("childterms", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("haschildterms", oValue.ToString());
					}
					else if (StringSlicer.I(sKey, ""))
					{
						sSe.hS("termsetid", oValue.ToString());
					}
					else
					{
						sSe.hS(sKey, oValue.ToString());
					}
				}

				if (oRecord.d() != 0)
				{
					sSe.Oh();
				}
			}
		}
	}


	/// <summary>
	/// Fetches the attachments of one list item through the Lists SOAP client; ExportProperties
	/// then hands back list, item, url and file name values from the current attributes.
	/// </summary>
	internal class SharePointAttachments: IIdentified, IOutputSink
	{
		/// <summary>
		/// These fields are captured in Accept and read by ExportProperties, so Accept must run
		/// first on the same instance.
		/// </summary>
		private String listName;
		private String listDisplayName;
		private String itemId;
		private String fileName;
		private String itemUrl;
		public void Accept(RequestContext sSe)
		{
			listName = sSe.La("list");
			// listDisplayName is derived before the library fallback, so it is computed from the
			// "list" value even when "library" is the one used.
			listDisplayName = StringUtil.tQ(sSe.La("ListDisplayName"), listName);
			if (StringUtil.vO(listName))
			{
				listName = sSe.La("library");
			}
			itemId = sSe.La("itemid");
			// A missing list or library name, or a missing item id, aborts before any client is
			// created.
			if (StringUtil.vO(listName) || StringUtil.vO(itemId))
			{
				throw new ErrorDetailException("07007", "SharePointException", SharePointMessages.FormatMessage("Both a List and an ItemId must be specified to return Attachments.", new object[0]));
			}

			ListsSoapClient oSharePointClientRequest = new ListsSoapClient(this);
			RequestDispatcher.B(sSe, oSharePointClientRequest);

			if (!StringUtil.g())
			{
				StringUtil.rA(sSe, null);
				oSharePointClientRequest.ReadOption("UsePlatformHTTPClient=true");
			}

			oSharePointClientRequest.SendSoapRequest(listName);

			String sCsc = oSharePointClientRequest.ReadOption("HttpCookies");
			if (!StringUtil.vO(sCsc))
			{
				oSharePointClientRequest.ReadOption("HttpCookies=" + sCsc);
			}

			// A CodedException is passed to both F overloads and is not rethrown here, while a
			// DetailedException is passed to F with the client and then rethrown unchanged.
			try
			{
				oSharePointClientRequest.SetParentClient(this);

				oSharePointClientRequest.GetAttachments(itemId);
			}
			catch (CodedException e)
			{
				RequestDispatcher.F(sSe, oSharePointClientRequest, e);
				RequestDispatcher.F(sSe, e);
			}
			catch (DetailedException e)
			{
				RequestDispatcher.F(sSe, oSharePointClientRequest, e);
				throw;
			}

			RequestDispatcher.r(sSe, oSharePointClientRequest);
		}

		public String GetIdentifier()
		{
			String sCreds = DefaultDisplayName();
			return sCreds;
		}

		/// <summary>
		/// Returns an empty string; GetIdentifier returns this value, so a subclass override
		/// changes the identifier.
		/// </summary>
		protected internal virtual String DefaultDisplayName()
		{
			String sCreds = "";
			return sCreds;

		}

		protected internal virtual String DefaultFieldList()
		{
			String sCreds = "";
			return sCreds;

		}

		public void ExportProperties(RequestContext sSe)
		{
			AttributeCollection2 ha = sSe.OV();
			ha.XP("list", listName);
			ha.XP("ListDisplayName", listDisplayName);
			ha.XP("itemid", itemId);

			// The item URL comes from the "." attribute and must be set before "url" and "name"
			// are written, because SetItemUrl fills both fields.
			SetItemUrl(ha.Lf("."));

			ha.XP("url", itemUrl);
			ha.XP("name", fileName);
			sSe.Oh();
		}

		/// <summary>
		/// fileName is the last element of the array from StringUtil.UX with "/". When vO is true
		/// for the URL, itemUrl takes the new value while fileName keeps the previous one.
		/// </summary>
		private void SetItemUrl(String sItemUrl)
		{
			itemUrl = sItemUrl;
			if (!StringUtil.vO(sItemUrl))
			{
				String[] sFolders = StringUtil.UX(sItemUrl, "/");
				fileName = sFolders[sFolders.Length - 1];
			}
		}

	}


	internal class SharePointListItems: IIdentified, IOutputSink
	{
		/// <summary>
		/// -1 means no row limit, and Accept resets it on every call.
		/// </summary>
		private int rowLimit = -1;
		private RequestContext context;
		/// <summary>
		/// Cleared in Accept and set by the first Populate call of a request; Accept uses it after
		/// the request to copy ows_ values under internal names.
		/// </summary>
		private CookieJar recordValues = null;
		/// <summary>
		/// MapCommonFields reads this to decide whether it ends with Oh.
		/// </summary>
		public bool autoFinish = true;

		public void Accept(RequestContext sSe)
		{
			context = sSe;
			recordValues = null;

			ListsSoapClient oSharePointClientRequest = new ListsSoapClient(this);
			RequestDispatcher.B(sSe, oSharePointClientRequest);

			if (!StringUtil.g())
			{
				StringUtil.rA(sSe, null);
				oSharePointClientRequest.ReadOption("UsePlatformHTTPClient=true");
			}

			// The "list" value wins; "library" is used only when vO is true for "list".
			if (StringUtil.vO(sSe.La("list")))
			{
				oSharePointClientRequest.SendSoapRequest(sSe.La("library"));
			}
			else
			{
				oSharePointClientRequest.SendSoapRequest(sSe.La("list"));
			}

			String sFields = sSe.La("fields");
			if (!StringUtil.vO(sFields))
			{
				// A "*" field list becomes empty; otherwise spaces in field names become
				// underscores, so "Due Date" becomes "Due_Date".
				sFields = sFields.Equals("*")? "": sSe.La("fields").Replace(" ", "_");
			}

			if (!StringUtil.vO(sSe.La("viewid")))
			{
				oSharePointClientRequest.ReadOption("ViewId=" + sSe.La("viewid"));
			}

			if (!StringUtil.vO(sSe.La("queryoptions")))
			{
				oSharePointClientRequest.ReadOption("QueryOptions=" + sSe.La("queryoptions"));
			}

			if (!StringUtil.vO(sSe.La("subfolder")))
			{
				oSharePointClientRequest.ReadOption("Subfolder=" + sSe.La("subfolder"));
			}

			if (!StringUtil.vO(sSe.La("expandrecurrence")))
			{
				oSharePointClientRequest.ReadOption("ExpandRecurrence=" + StringUtil.tX(sSe.La("expandrecurrence"), false));
			}

			if (!StringUtil.vO(sSe.La("itemmarker")))
			{
				oSharePointClientRequest.StringLength(StringUtil.vc(sSe.La("itemmarker")));
			}

			if (!StringUtil.vO(sSe.La("filter")))
			{
				oSharePointClientRequest.SetQuery(sSe.La("filter"));
			}

			rowLimit = -1;
			// maxresults is ignored whenever a viewid is given, which leaves rowLimit at -1 so no
			// RowLimit option is sent.
			if (!StringUtil.vO(sSe.La("maxresults")) && StringUtil.vO(sSe.La("viewid")))
			{
				rowLimit = StringUtil.Sw(sSe.La("maxresults"));
			}

			if (rowLimit != -1)
			{
				oSharePointClientRequest.ReadOption("RowLimit=" + rowLimit);
			}

			// The HttpCookies value is captured before the other options are set and reapplied
			// inside the try, just before the request.
			String sCsc = oSharePointClientRequest.ReadOption("HttpCookies");
			oSharePointClientRequest.ReadOption("IncludedFields=" + sFields);

			if (!StringUtil.vO(sSe.La("folderoption")))
			{
				// The folder option is compared in lower case. "filesandfolders" adds no Scope
				// option, and any unrecognised value is ignored as well.
				String sFolderOption = RequestDispatcher.Y("folderoption", sSe, "RecursiveAll").ToLower();
				if (sFolderOption.Equals("filesonly"))
				{
					oSharePointClientRequest.ReadOption("Scope=FilesOnly");
				}
				else if (sFolderOption.Equals("filesandfolders"))
				{
					;
				}
				else if (sFolderOption.Equals("recursive"))
				{
					oSharePointClientRequest.ReadOption("Scope=Recursive");
				}
				else if (sFolderOption.Equals("recursiveall"))
				{
					oSharePointClientRequest.ReadOption("Scope=RecursiveAll");
				}
			}

			try
			{
				if (!StringUtil.vO(sCsc))
				{
					oSharePointClientRequest.ReadOption("HttpCookies=" + sCsc);
				}

				oSharePointClientRequest.SetParentClient(this);

				// Maps the ListItemCollectionPositionNext attribute of the reply to the same
				// "itemmarker" key that is read above.
				oSharePointClientRequest.AddRequestHeader("/Envelope/Body/GetListItemsResponse/GetListItemsResult/listitems/data@ListItemCollectionPositionNext", "itemmarker");
			
				oSharePointClientRequest.GetListItems();

				RequestDispatcher.r(sSe, oSharePointClientRequest);
			}
			catch (CodedException e)
			{
				RequestDispatcher.F(sSe, oSharePointClientRequest, e);
				RequestDispatcher.F(sSe, e);
			}
			catch (DetailedException e)
			{
				RequestDispatcher.F(sSe, oSharePointClientRequest, e);
				throw;
			}

			// For each index below LX("internalname"), hf gives a name N. If recordValues contains
			// "ows_" + N in lower case, that value is also stored under N in lower case, so N =
			// Title copies ows_title to title. Only the record captured by the first Populate call
			// is affected.
			int j = context.LX("internalname");
			if (recordValues != null)
			{
				for (int i = 0; i < j; i++)
				{
					String sKey = "ows_" + context.hf("internalname", i);
					if (!StringUtil.vO(context.hf("internalname", i)) && recordValues.ContainsKey(sKey.ToLower()))
					{
						recordValues.U(context.hf("internalname", i).ToLower(), recordValues.Y(sKey.ToLower()));
					}
				}
			}
		}

		public String GetIdentifier()
		{
			String sCreds = "";
			return sCreds;
		}

        protected internal virtual string GetRequiredFields()
        {
            String sList = "";
            return sList;
        }

        protected internal virtual string GetExcludedFields()
        {
            String sColumns = "";
            return sColumns;
        }

		/// <summary>
		/// Passes StringSlicer.j the offset just past the first ";#", which is 4 for
		/// "12;#Report.docx". A value without ";#", or one for which vO is true, is returned
		/// unchanged.
		/// </summary>
		internal static string StripLookupId(string sString)
		{
			if (StringUtil.vO(sString))
			{
				return sString;
			}

			int key = sString.IndexOf(";#");
			if (key >= 0)
			{
				sString = StringSlicer.j(sString, key + 2);
			}

			return sString;
		}

		/// <summary>
		/// Maps the common fields on every call, but keeps only the first call's OM() result in
		/// recordValues for the copy step at the end of Accept.
		/// </summary>
		public void Populate(RequestContext sSe)
		{
			MapCommonFields(sSe);
			if (recordValues == null)
			{
				recordValues = (CookieJar)(object) sSe.OV().OM();
			}
		}

		/// <summary>
		/// Copies ows_-prefixed attributes to friendly names. The moderation status result of tk
		/// maps 0 to Approved, 1 to Rejected and 2 to Pending, and any other result sets no
		/// moderationstatus.
		/// </summary>
		public virtual void MapCommonFields(RequestContext sSe)
		{
			AttributeCollection2 ha = sSe.OV();
			ha.XP("modifiedby", ha.Lf("ows_editor"));
			ha.XP("createdby", ha.Lf("ows_author"));
			ha.XP("version", ha.Lf("ows__uiversionstring"));
			ha.XP("absurl", ha.Lf("ows_encodedabsurl"));
			ha.XP("id", ha.Lf("ows_id"));

			if (!StringUtil.vO(ha.Lf("ows__moderationstatus")))
			{
				int key = StringUtil.tk(ha.Lf("ows__moderationstatus"), -1);
				if (key == 0)
				{
					ha.XP("moderationstatus", "Approved");
				}
				else if (key == 1)
				{
					ha.XP("moderationstatus", "Rejected");
				}
				else if (key == 2)
				{
					ha.XP("moderationstatus", "Pending");
				}
			}

			if (autoFinish)
			{
				sSe.Oh();
			}
		}
	}

	
	/// <summary>
	/// Adds file columns on top of the list item mapping and reuses the base request flow
	/// unchanged.
	/// </summary>
	internal class SharePointDocumentItems: SharePointListItems, IIdentified
	{
        protected internal override string GetRequiredFields()
        {
            String sList = base.GetRequiredFields();
            return sList;
        }

        protected internal override string GetExcludedFields()
        {
            // Every entry, including the first, starts with a comma.
            String sColumns = ",File_x0020_Size,File_x0020_Type,CheckoutUser,_CheckinComment";
            return sColumns;
        }

		public override void MapCommonFields(RequestContext sSe)
		{
			// The base mapping runs first, so the common fields are set, and Oh is called there if
			// autoFinish is true, before the file fields are added.
			base.MapCommonFields(sSe);

			AttributeCollection2 ha = sSe.OV();
			// File name, size, check-in comment and checked-out user are passed through
			// StripLookupId, while the file type is copied as is.
			ha.XP("filename", StripLookupId(ha.Lf("ows_fileleafref")));
			ha.XP("filesize", StripLookupId(ha.Lf("ows_file_x0020_size")));
			ha.XP("filetype", ha.Lf("ows_file_x0020_type"));
			ha.XP("checkincomment", StripLookupId(ha.Lf("ows_checkincomment")));
			ha.XP("checkedoutto", StripLookupId(ha.Lf("ows_checkoutuser")));

			sSe.Oh();
		}

	}


	/// <summary>
	/// Looks up principals through ClientConnection and hands back an ownertype for each record
	/// populated.
	/// </summary>
	internal class SharePointPrincipal: IIdentified, IOutputSink
	{
		private ClientConnection client;
        public void Accept(RequestContext sSe)
        {
            client = new ClientConnection(this);
            RequestDispatcher.B(sSe, client);

            if (!StringUtil.g())
            {
                StringUtil.rA(sSe, null);
                client.HandleRequest("UsePlatformHTTPClient=true");
            }

            try
            {
                client.SetParentClient(this);

                // With a username value the client's gg is called with it; otherwise s is called
                // with no arguments.
                if (!StringUtil.vO(sSe.La("username")))
                {
                    client.gg(sSe.La("username"));
                }
                else
                {
                    client.s();
                }
            }
            catch (CodedException e)
            {
                RequestDispatcher.F(sSe, client, e);
                RequestDispatcher.F(sSe, e);
            }
            catch (DetailedException e)
            {
                RequestDispatcher.F(sSe, client, e);
                throw;
            }

            RequestDispatcher.r(sSe, client);
        }

		public String GetIdentifier()
		{
            String sCreds = "";
            return sCreds;
		}

        public void Populate(RequestContext sSe)
        {
            AttributeCollection2 ha = sSe.OV();
            // ownertype is "user" only when tX gives true for ownerisuser, and "group" otherwise.
            ha.XP("ownertype", StringUtil.tX(ha.Lf("ownerisuser"), false) ? "user" : "group");
            sSe.Oh();
        }

	}


    /// <summary>
    /// Get list metadata for SharePoint columns.
    /// </summary>
	internal class SharePointListFields: IIdentified, IStreamReader
	{
		/// <summary>
		/// Holds the context so ProcessFieldProperties can write field metadata for the current
		/// Accept call.
		/// </summary>
		private RequestContext context;

		public void Accept(RequestContext sSe)
		{
			context = sSe;

			ResponseParser oParser = new ResponseParser(this, false);

			SharePointSession session = new SharePointSession(sSe, oParser);

			session.ApplyConnectionSettings();

			String sList = sSe.La("list");
			String sUrl;

			if (StringUtil.vO(sList))
			{
				throw SharePointMessages.CreateException("SharePointException", "A list name must be specified.", new object[0]);
			}

			// The list title is encoded into the Fields path, so list Tasks gives
			// .../lists/getbytitle('Tasks')/Fields when encoding leaves it unchanged.
			sUrl = String.Format(session.GetApiBaseUrl() + "/lists/getbytitle('{0}')/Fields", session.EncodeUrlParts(new string[] { sList }));
			session.SendRequest(sSe, sUrl, "GET", null);

			if (oParser.GetFault() != null)
				throw oParser.GetFault();
		}

		public String GetIdentifier()
		{
			String sCreds = "";
			return sCreds;
		}

		/// <summary>
		/// Maps one field node to column metadata. SspId, TermSetId, AnchorId and OutputType are
		/// only held locally until the loop ends, because what they produce depends on
		/// TypeAsString, which may come in any order.
		/// </summary>
		public void ProcessFieldProperties(ResponseNode node)
		{
			String sStoreId = null;
			String sSetId = null;
			String sAnchorId = null;
			String sType = null;
			String sOutputType = null;

			for (int i = 0; i < node.Names.U(); i++)
			{
				if (StringUtil.tA("TypeAsString", (String)node.Names.q(i)))
				{
					sType = (String)node.Values.q(i);
					context.hS("type", (String)node.Values.q(i));
				}
				else if (StringUtil.tA("MaxLength", (String)node.Names.q(i)))
				{
					context.hS("columnsize", (String)node.Values.q(i));
				}
				else if (StringUtil.tA("Title", (String)node.Names.q(i)))
				{
					context.hS("displayname", (String)node.Values.q(i));
				}
				else if (StringUtil.tA("InternalName", (String)node.Names.q(i)))
				{
					String name = (String) node.Values.q(i);
					context.hS("name", name);
					// A column whose internal name matches "id" under tA is flagged as the key;
					// every other column gets "false".
					if (StringUtil.tA("id", name))
					{
						context.hS("iskey", "true");
					}
					else
					{
						context.hS("iskey", "false");
					}
				}
				else if (StringUtil.tA("Required", (String)node.Names.q(i)))
				{
					context.hS("isrequired", (String)node.Values.q(i));
				}
				else if (StringUtil.tA("Hidden", (String)node.Names.q(i)))
				{
					context.hS("hidden", (String)node.Values.q(i));
				}
				else if (StringUtil.tA("ReadOnlyField", (String)node.Names.q(i)))
				{
					context.hS("readonly", (String)node.Values.q(i));
				}
				else if (StringUtil.tA("FromBaseType", (String)node.Names.q(i)))
				{
					context.hS("frombasetype", (String)node.Values.q(i));
				}
				else if (StringUtil.tA("SspId", (String)node.Names.q(i)))
				{
					sStoreId = (String)node.Values.q(i);
				}
				else if (StringUtil.tA("TermSetId", (String)node.Names.q(i)))
				{
					sSetId = (String)node.Values.q(i);
				}
				else if (StringUtil.tA("AnchorId", (String)node.Names.q(i)))
				{
					sAnchorId = (String)node.Values.q(i);
				}
				else if (StringUtil.tA("OutputType", (String)node.Names.q(i)))
				{
					sOutputType = (String)node.Values.q(i);
				}
			}

			// Taxonomy fields gain termstoreid, termsetid and anchorid, which are null when
			// absent. Calculated fields get "type" written again as Calculated(name), with the
			// name from FieldTypeMapper for OutputType, and 2 passed to tk alongside it.
			if (StringUtil.tA(sType, "TaxonomyFieldType"))
			{
				context.hS("termstoreid", sStoreId);
				context.hS("termsetid", sSetId);
				context.hS("anchorid", sAnchorId);
			}
			else if (StringUtil.tA(sType, "Calculated"))
			{
				context.hS("type", sType + "(" + FieldTypeMapper.GetFieldTypeName(StringUtil.tk(sOutputType, 2)) + ")");
			}

			// Oh is called once per field node, after every property has been seen.
			context.Oh();
		}
	}


	/// <summary>
	/// Handles link lists the same way as list items, excluding URL. MapCommonFields only defers to
	/// the base, so autoFinish alone decides whether Oh is called.
	/// </summary>
	internal class SharePointLinkItems: SharePointListItems, IIdentified
	{
        protected internal override string GetRequiredFields()
        {
            String sList = base.GetRequiredFields();
            return sList;
        }

        protected internal override string GetExcludedFields()
        {
            String sColumns = ",URL";
            return sColumns;
        }

        public override void MapCommonFields(RequestContext sSe)
        {
            base.MapCommonFields(sSe);
        }
    }


}
