/*
 * Sends one HTTP request to the url input, with a bearer token from the connection's
 * oauthaccesstoken, and parses the JSON reply into rows. Cg picks the method from requesttype.
 * Only GET reads the limit and running total, sets aggregates and maps nextPageToken. Cj counts
 * each row passed to it, and at a page's last row it writes rows@next with the next page link and
 * the running total.
 */
using System;
using EvdeFen.Trax;
using EvdeFen.Trax.json;
using rsb;

namespace by160I
{
	class ElX : Hp, SZ, JN
	{
		internal ElH httpClient;
		internal EpD jsonReader;

		/// <summary>
		/// -1 means no limit; otherwise the value comes from the limit input.
		/// </summary>
		internal int limitCount = -1;
		internal int count = 0;
		internal int resultsSoFar = 0;
		internal String pageTokenParamKey = "";
		public static String cla = "application/json";

		public void Cj (EtU a)
		{
			count++;
			// Rows beyond the limit are dropped. With limit 100 and resultsSoFar 90, only this
			// page's first 10 rows reach a.aD().
			if (count + resultsSoFar <= limitCount || limitCount == -1) {
				if (jsonReader.d().i() == count) {
					if ((limitCount > 0 && count + resultsSoFar < limitCount) || limitCount == -1) {
						String nextPageToken = a.aF ().GetAttr ("__nextPageToken__#1");
						if (!EWH.Dx (nextPageToken)) {
							String pageTokenKey = "&pageToken=";
							// Example: URL "…?id=1&pageToken=A" with token "B" becomes
							// "…?id=1&pageToken=B", and rows@next becomes "…&pageToken=B|50" after
							// 50 rows. Without an existing pageToken, "&pageToken=B" is appended.
							if (pageTokenParamKey.Contains (pageTokenKey)) {
								pageTokenParamKey = EUg.f (pageTokenParamKey, 0, pageTokenParamKey.IndexOf (pageTokenKey) + pageTokenKey.Length) + nextPageToken;
							} else {
								pageTokenParamKey += pageTokenKey + nextPageToken;
							}
							a.qC ("rows@next", pageTokenParamKey + "|" + (count + resultsSoFar));
						}
					}
				}
				a.aD ();
			}
		}
			
		public void Cg (EtU a)
		{
			
			Eaa languageService = (Eaa)a.ay ("language.service");
			Eig d = languageService.aa ("_connection");
			httpClient = new ElH (a.aq ());
			httpClient.P (cla);
			httpClient.d ("Bearer " + d.GetAttr ("oauthaccesstoken"));
			// The url input is the starting point for the page links built in Cj.
			pageTokenParamKey = a.aE ("url");
			string requestType = a.aE ("requesttype");
			string data = "";
			jsonReader = new EpD (a);
			EXJ tokenMap = new EXJ ();
			string xPath = "/json";
			if (requestType.Equals ("GET")) {
				if (!EWH.Dx (a.aE ("limit"))) {
					limitCount = int.Parse (a.aE ("limit"));
				}
				if (!EWH.Dx (a.aE ("resultsSoFar"))) {
					resultsSoFar = int.Parse (a.aE ("resultsSoFar"));	
				}
				data = httpClient.l (pageTokenParamKey);
				jsonReader.U (this);
				jsonReader.H (false);
				jsonReader.I = true;
				jsonReader.c ("json");
				EXJ aggregates = new EXJ ();
				int index = 0;
				while (index < a.ah("aggregatexpaths")) {
					aggregates.c (a.qF ("aggregatexpaths", index), a.qF ("aggregatenames", index));
					index++;						
				}
				jsonReader.k (aggregates);					
				// Maps the reply's nextPageToken to __nextPageToken__, which Cj reads back as
				// __nextPageToken__#1.
				tokenMap.c ("nextPageToken", "__nextPageToken__");
				xPath = a.aE ("jsonPath");
			} else if (requestType.Equals ("POST")) {
				httpClient.e (ElX.cla);
				httpClient.A (a.aE ("postdata"));
				data = httpClient.n (pageTokenParamKey);
			} else if (requestType.Equals ("PUT")) {
				httpClient.e (ElX.cla);
				httpClient.A (a.aE ("postdata"));
				httpClient.H (pageTokenParamKey);
				data = httpClient.W ();					
			} else if (requestType.Equals ("DELETE")) {
				data = httpClient.Q (pageTokenParamKey);
			}
			// Replies to POST, PUT and DELETE are parsed from the "/json" root.
			jsonReader.S (data, tokenMap, xPath, true);
		}
		
		public string Fp ()
		{
			EUm sb = new EUm ();
			sb.DT ("<rsb:info                     desc='Executes a request against Hubspot.'>");
			sb.DT ("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
			sb.DT ("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
			sb.DT ("</rsb:info>");
			return sb.ToString ();
		}

		public void CF (Eig a)
		{
		}
	}
}
