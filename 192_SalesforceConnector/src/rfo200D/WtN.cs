namespace rfo200D{
	using System;
	
	internal class WtN : Wk, WR {

		/// <summary>
		/// v is created on first use by m or Q, and v.Q() is called at the end of m, Q and I.
		/// </summary>
		internal WSN v = null;
		internal string l = "";
		/// <summary>
		/// h and csn are filled by the login in m or taken from input in Q, and E builds its
		/// session header and, through F, its job URL from them; q keeps the metadata URL from
		/// login.
		/// </summary>
		internal string h = "";
		internal string csn = "";
		internal string q = "";
		internal fjL r = new fjL();
		internal bool u = false;
		internal bool cso = false;
		private bool skipBatchContent = false;

		/// <summary>
		/// The static f text is replaced by an empty string whenever a WtN is constructed, for
		/// every user of the class.
		/// </summary>
		public WtN() {
			f = "";
			A(false);
		}

		/// <summary>
		/// Every failure is stored in throwAnException and raised once at the end as a
		/// LoginException from WSj.X, so one exception type covers a rejected auth value, missing
		/// credentials, an empty response and a SOAP fault.
		/// </summary>
		internal void m(fRY input) {
			String throwAnException = null;

			if (v == null) {
				v = new WSN(input);
			}

			string user = input.eq("user");
			string password = input.eq("password");
			if (!Dz.CT(input.eq("accesstoken")))
			{
				// The access token is appended to the password, so both travel together in the
				// password element.
				password = password + input.eq("accesstoken");
			}

			string authValue = input.eq("");
			// Only auto, basic or a value passing Dz.CT allows the user and password login; any
			// other value fails with its name in the message.
			if (Dz.CT(authValue) || Dz.ly("auto", authValue) || Dz.ly("basic", authValue))
			{
				if (!Dz.CT(user) & !Dz.CT(password))
				{
					string text = password;

					v.I("username", user);
					v.I("password", text);
					v.JQ(true);

					v.X("login");
					v.E("urn:enterprise.soap.sforce.com");

					v.L(input.eq("loginurl"));
					v.U("/soapenv:Envelope/soapenv:Body/loginResponse/result");

					// v.h(true) holds only around v.W() and the v.p() call whose string becomes
					// the login body.
					v.h(true);
					v.W();
					string xmlRequestString = v.p();
					v.h(false);

					kA loginRequest = new kA(input);
					loginRequest.Y("text/xml; charset=utf-8");

					// Maps the login result fields and any SOAP fault to row keys; an errorcode in
					// the first row makes its faultstring the exception message.
					fjX mapping = new fjX();
					mapping.X("/soapenv:Envelope/soapenv:Body/loginResponse/result/sessionId", "sessionid");
					mapping.X("/soapenv:Envelope/soapenv:Body/loginResponse/result/serverUrl", "serverUrl");
					mapping.X("/soapenv:Envelope/soapenv:Body/loginResponse/result/metadataServerUrl", "metadataServerUrl");
					mapping.X("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultcode", "errorcode");
					mapping.X("/soapenv:Envelope/soapenv:Body/soapenv:Fault/faultstring", "exceptionMessage");
					loginRequest.g(mapping, new Xki<string>(), false);

					loginRequest.E(xmlRequestString);
					Xki<fYC> rows = loginRequest.P();

					// Only the first row is read; a response with no rows is blamed on the login
					// URL.
					if (rows.kd() > 0)
					{
						fYC row = rows.Vj(0);

						if (row.eu("errorcode") != null)
						{
							throwAnException = row.eu("exceptionMessage");
						}
						else
						{
							csn = row.eu("serverurl");
							h = row.eu("sessionid");
							q = row.eu("metadataServerUrl");
						}
					}
					else
					{
						throwAnException = "Unable to login. Please check the Login Url.";
					}

					P = v.L();
					this.C = v.o();

					v.Q();
				}
				else
				{
					throwAnException = "Login failed: You must provide a user and password to login.";
				}
			}
			else
			{
				throwAnException = Dz.hS("Login failed: {0} authentication is failed.", authValue);
			}

			if (throwAnException != null)
			{
				throw WSj.X("LoginException", throwAnException, new object[0]);
			}
		}

		/// <summary>
		/// Each valid action sets its own body and resultPath, then shares the header, send and
		/// error steps; when hasSoapBody is set the soapbody text replaces the generated body in
		/// every branch, while resultPath still follows the action.
		/// </summary>
		public void I(fRY input, String actionType, String objectType) {
			Q(input);
			v.E("urn:enterprise.soap.sforce.com");
			v.m("");
			v.L(csn);

			string resultPath = null;

			bool hasSoapBody = false;
			bool hasField = false;

			if (!Dz.CT(input.eq("soapbody")))
			{
				v.n(input.eq("soapbody"));
				hasSoapBody = true;
			}

			if (actionType.Equals("add"))
			{
				if (!hasSoapBody)
				{
					// W is chosen when any new:* key has an ea value above 0, then XMLBatchContent
					// when it is given and skipBatchContent is false, and X otherwise.
					for (int i = 0; i < input.dH().ei("new:*").Length; i++)
					{
						if (input.ea(input.dH().ei("new:*")[i]) > 0)
						{
							hasField = true;
							break;
						}
					}
					v.X("create");
					if (hasField)
					{
						W(input, objectType);
					}
					else if (!Dz.CT(input.eq("XMLBatchContent")) && !skipBatchContent)
					{
						v.v(input.eq("XMLBatchContent"));
					}
					else
					{
						X(input, objectType);
					}
				}

				resultPath = "/soapenv:Envelope/soapenv:Body/createResponse/result";
			}
			else if (actionType.Equals("update"))
			{
				if (!hasSoapBody)
				{
					v.X("update");

					// With an ea of exactly 1 for id the Id element is written here and X adds the
					// fields; any other id count goes to W, which pairs ids with rows.
					if (input.ea("id") == 1)
					{
						v.v("<ns:Id>" + Dz.XI(input.eq("id")) + "</ns:Id>");
						X(input, objectType);
					}
					else
					{
						hasField = true;
						W(input, objectType);
					}
				}

				resultPath = "/soapenv:Envelope/soapenv:Body/updateResponse/result";
			}
			else if (actionType.Equals("upsert"))
			{
				if (!hasSoapBody)
				{
					for (int i2 = 0; i2 < input.dH().ei("new:*").Length; i2++)
					{
						if (input.ea(input.dH().ei("new:*")[i2]) > 0)
						{
							hasField = true;
							break;
						}
					}
					v.X("upsert");

					v.g("externalIDFieldName", input.eq("externalidcolumn"));

					if (hasField)
					{
						W(input, objectType);
					}
					else
					{
						X(input, objectType);
					}
				}

				resultPath = "/soapenv:Envelope/soapenv:Body/upsertResponse/result";
			}
			else if (actionType.Equals("delete"))
			{
				bool isUndelete = Dz.lh(input.eq("isUndelete"), false);

				if (!hasSoapBody)
				{
					// isUndelete switches both the call name and resultPath; one ids entry is
					// added for each id index.
					v.X(isUndelete ? "undelete" : "delete");

					for (int ind = 0; ind < input.ea("id"); ind++)
					{
						v.I("ids", input.Mi("id", ind));
					}

					if (input.ea("id") > 1)
					{
						hasField = true;
					}
				}

				resultPath = "/soapenv:Envelope/soapenv:Body/deleteResponse/result";

				if (isUndelete)
				{
					resultPath = "/soapenv:Envelope/soapenv:Body/undeleteResponse/result";
				}
			}
			else if (actionType.Equals("query"))
			{
				if (!hasSoapBody)
				{
					v.X("query");
					if (!Dz.CT(input.eq("batchsize")))
					{
						// QueryOptions is appended to the v.h() text and stored with v.s, the same
						// way the session header is added further down.
						string text = v.h();
						text = text + "<QueryOptions><batchSize>" + Dz.XI(input.eq("batchsize")) + "</batchSize></QueryOptions>";
						v.s(text);
					}

					v.I("queryString", input.eq("query"));
				}

				resultPath = "/soapenv:Envelope/soapenv:Body/queryResponse/result/records";
			}
			else if (actionType.Equals("getDeleted"))
			{
				if (!hasSoapBody)
				{
					v.X("getDeleted");

					v.I("sObjectType", objectType);
					v.I("startDate", input.eq("startdate"));
					v.I("endDate", input.eq("enddate"));
				}

				resultPath = "/soapenv:Envelope/soapenv:Body/getDeletedResponse/result/deletedRecords";
			}
			else
			{
				throw WSj.X("SoapException", "Invalid action type.", new object[0]);
			}

			v.o("urn:enterprise.soap.sforce.com");
			string headers = v.h();
			headers = headers + "<SessionHeader xmlns=\"urn:enterprise.soap.sforce.com\"><sessionId>" + Dz.XI(h) + "</sessionId></SessionHeader>";

			if (!Dz.CT(input.eq("AllOrNone")) && (Dz.lh(input.eq("AllOrNone"), false) == true))
			{
				object[] parts = new object[4];
				parts[0] = headers;
				parts[1] = "<AllOrNoneHeader><allOrNone>";
				parts[2] = Dz.lh(input.eq("AllOrNone"), false);
				parts[3] = "</allOrNone></AllOrNoneHeader>";
				headers = string.Concat(parts);
			}

			v.s(headers);
			v.h(true);

			v.W();
			string xmlRequestString = v.p();

			v.h(false);

			// r and cso are reset before sending so that only errors recorded by Na during this
			// request lead to the throw below.
			r = new fjL();
			cso = false;
			u = Dz.lh(input.eq("throwsoaperrors"), true);

			kA request = new kA(input);
			request.Y("text/xml; charset=utf-8");
			request.R(this);
			request.y(xmlRequestString, null, resultPath, true);

			// The throw comes after the whole response is read, so all failed rows share one
			// message.
			if (cso && u)
			{
				throw new DS(r.ToString());
			}

			P = v.L();
			this.C = v.o();

			v.Q();
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		public void Nq(Xki<fYC> rows) {
		}

		/// <summary>
		/// With u false every row goes on through dk, errors included; with u true a row carrying
		/// errors_statuscode is held back and appends code, colon, message and a period to r, for
		/// example CODE:Bad. for status CODE and message Bad, or CODE. without a message.
		/// </summary>
		public void Na(fRY input) {
			fYC child = input.dM();
			String statusCode = child.eu("errors_statuscode");

			if (statusCode != null && u)
			{
				String message = child.eu("errors_message");
				cso = true;
				r.dV(statusCode);

				if (!Dz.CT(message))
				{
					r.dV(":").dV(message);
				}

				r.dV(". ");
			}
			else {
				input.dk();
			}
		}

		/// <summary>
		/// Writes one sObjects element for the keys Dz.GH returns from the new:* keys; a key whose
		/// value passes Dz.CT becomes fieldsToNull, and only keys ending in __r are written without
		/// Dz.XI.
		/// </summary>
		public void X(fRY input, String objectType) {
			v.o("sObjects", "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectType + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'");

			string[] neededInBatchMode = input.dH().ei("new:*");
			neededInBatchMode = Dz.GH(neededInBatchMode);
			for (int i = 0; i < neededInBatchMode.Length; i++)
			{
				string text = neededInBatchMode[i];
				if (Dz.CT(input.eq(text)))
				{
					v.v("<ns:fieldsToNull>" + Dz.CP(fjR.X(text, 4)) + "</ns:fieldsToNull>");
				}
				else
				{
					WSN writer = v;
					string[] parts = new string[7];
					parts[0] = "<ns:";
					parts[1] = Dz.CP(fjR.X(text, 4));
					parts[2] = ">";
					parts[3] = (text.EndsWith("__r")) ? input.eq(text) : Dz.XI(input.eq(text));
					parts[4] = "</ns:";
					parts[5] = Dz.CP(fjR.X(text, 4));
					parts[6] = ">";
					writer.v(string.Concat(parts));
				}
			}

			// fileData is used first; only when it passes Dz.CT is the file path read and
			// Base64-encoded through g.
			if (Dz.CT(input.eq("fileData")))
			{
				if (!Dz.CT(input.eq("file")))
				{
					v.v("<ns:Body>" + g(input, input.eq("file")) + "</ns:Body>");
				}
			}
			else
			{
				v.v("<ns:Body>" + Dz.XI(input.eq("fileData")) + "</ns:Body>");
			}
		}

		/// <summary>
		/// Writes one sObjects element per row, where the row count is the largest ea over the
		/// new:* keys; a key with fewer values than that is skipped in the later rows.
		/// </summary>
		public void W(fRY input, String objectType) {

			string[] fields = input.dH().ei("new:*");
			bool[] isRelation = new bool[fields.Length];
			int rowCount = 0;
			for (int i = 0; i < fields.Length; i++)
			{
				string text = fields[i];
				if (input.ea(text) > rowCount)
				{
					rowCount = input.ea(text);
				}

				isRelation[i] = text.EndsWith("__r") || text.EndsWith("@evdefen_relation");
			}

			bool eqlid = false;
			// Ids are paired with rows only when there are more than one and exactly as many as
			// rows: 3 ids and 3 rows give one Id per row, 2 ids and 3 rows throw, and a single id
			// writes no Id here.
			if (!(input.ea("id") > 1) || !(input.ea("id") == rowCount))
			{
				if ((input.ea("id") > 1) && (input.ea("id") != rowCount))
				{
					throw WSj.X("QueryException", "The number of input rows does not match the number of input id's! Please make sure that there is an id for each updated row.", new object[0]);
				}
			}
			else
			{
				eqlid = true;
			}

			int j = 0;

			while (j < rowCount)
			{
				v.v("<sObjects xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:type='ns:" + objectType + "' xmlns:ns='urn:sobject.enterprise.soap.sforce.com'>");

				if (eqlid)
				{
					v.v("<ns:Id>" + Dz.XI(input.Mi("id", j)) + "</ns:Id>");
				}

				for (int k = 0; k < fields.Length; k++)
				{
					if (input.ea(fields[k]) > j)
					{
						string text = fields[k];
						string value = input.Mi(text, j);

						// A value passing Dz.CT is written only as fieldsToNull, and only when
						// that row's null: entry for the same field equals true, as WtL sets for
						// fields it clears.
						if (Dz.CT(value))
						{
							string nullKey = "null:" + fjR.X(text, 4);
							if (input.ea(nullKey) > j && !Dz.CT(input.Mi(nullKey, j)) && input.Mi(nullKey, j).Equals("true"))
							{
								v.v("<ns:fieldsToNull>" + Dz.CP(fjR.X(text, 4)) + "</ns:fieldsToNull>");
							}

							continue;
						}
						else if (isRelation[k] && fields[k].EndsWith("@evdefen_relation"))
						{
							// A key like new:Account@evdefen_relation drops the suffix, leaving
							// new:Account for the element name; its value, like those of __r keys,
							// is written without Dz.XI.
							text = fields[k].Substring(0, fields[k].IndexOf("@evdefen_relation"));
						}

						WSN writer = v;
						string[] parts = new string[7];
						parts[0] = "<ns:";
						parts[1] = Dz.CP(fjR.X(text, 4));
						parts[2] = ">";

						//Extra check for non-primitive types
						parts[3] = isRelation[k] ? value : Dz.XI(value);

						parts[4] = "</ns:";
						parts[5] = Dz.CP(fjR.X(text, 4));
						parts[6] = ">";
						writer.v(string.Concat(parts));
					}
				}

				// The closing tag is held back for the last row so the Body element below lands
				// inside it: with 2 rows the output is open, close, open, Body, close.
				if (j < rowCount - 1)
				{
					v.v("</sObjects>");
				}
				j++;
			}

			if (Dz.CT(input.eq("fileData")))
			{
				if (!Dz.CT(input.eq("file")))
				{
					v.v("<ns:Body>" + g(input, input.eq("file")) + "</ns:Body>");
				}
			}
			else
			{
				v.v("<ns:Body>" + Dz.XI(input.eq("fileData")) + "</ns:Body>");
			}

			if (rowCount > 0)
			{
				v.v("</sObjects>");
			}
		}

		/// <summary>
		/// Returns the Base64 text of the bytes Dz.B gives for the path.
		/// </summary>
		public string g(fRY input, string filePath) {
			byte[] bytes = Dz.B(input, filePath);

			string result = "";
			result = System.Convert.ToBase64String(bytes);
			return result;
		}

		/// <summary>
		/// Repeats Dz.T(this, 50, true) until fLj.p() reaches its starting value plus delay.
		/// </summary>
		public void g(int delay) {
			long num = fLj.p() + delay;
			while (fLj.p() < num)
			{
				Dz.T(this, 50, true);
			}
		}

		/// <summary>
		/// Q(agn) runs first so h and csn are set; the job URL is F(csn) plus contextDecoded, and
		/// the session id goes in the X-SFDC-Session header.
		/// </summary>
		public String E(String contextDecoded) {
			Q(agn);
			WX client = new WX(agn.dH());

			String base4url = F(csn) + contextDecoded;
			client.hC("1.0");
			client.aK("application/xml; charset=UTF-8");
			client.n("X-SFDC-Session", h);
			client.iB(base4url);

			fL request = new fL(client);
			// The body sets the job state to Closed; request.l() runs in finally even when sending
			// fails, and the fz result is returned.
			String text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><jobInfo xmlns=\"http://www.force.com/2009/06/asyncapi/dataload\"><state>Closed</state></jobInfo>";
			String result = null;

			try {
				request.n(text);
				result = new fz().n(request);
			} finally {
				request.l();
			}

			return result;
		}

		/// <summary>
		/// The enable flag only controls aE(true); av(true) and the names added to qm() and qE()
		/// apply on every call.
		/// </summary>
		protected internal static void D(WX input, Boolean enable) {
			if (enable)
			{
				input.aE(true);
			}

			input.av(true);
			input.qm().Add("SessionId");
			input.qE().Add("SessionId");
			input.qE().Add("access_token");
			input.qE().Add("refresh_token");
		}

		/// <summary>
		/// Input serverurl and sessionid replace the stored pair only when Dz.CT holds for neither;
		/// otherwise m logs in only if the stored h or csn fails Dz.CT, so an earlier session is
		/// reused.
		/// </summary>
		protected internal void Q(fRY input) {
			if (v == null)
			{
				v = new WSN(input);
			}

			if (!(Dz.CT(input.eq("serverurl")) || Dz.CT(input.eq("sessionid"))))
			{
				csn = input.eq("serverurl");
				h = input.eq("sessionid");
			}
			else if (Dz.CT(h) || Dz.CT(csn))
			{
				m(input);
			}

			v.Q();
		}

		protected internal static String F(String input) {
			// flag is true when another slash follows the segment after /c/: for x/Soap/c/V/Z the
			// /c/ index plus 3 lies before the last slash, while for x/Soap/c/V the last slash is
			// the one inside /c/, so fjR.X takes the rest from that index instead.
			bool flag = input.IndexOf("/c/") + 3 < input.LastIndexOf("/");
			return fjR.g(input, 0, input.IndexOf("/Soap/")) + "/async/" + (flag ? fjR.g(input, input.IndexOf("/c/") + 3, input.LastIndexOf("/")) : fjR.X(input, input.IndexOf("/c/") + 3)) + "/job/";
		}

		/// <summary>
		/// Starts J with header as both the path and the reference for hasPrefix, an empty name
		/// prefix and useDataDomain true.
		/// </summary>
		protected internal void R(fRY input, kvt input2, String header) {
			J(input, input2, header, header, "", true);
		}

		/// <summary>
		/// Recurses into each numbered child [i+1] of currentXPath whose X() is above 0, adding the
		/// child's W() and an underscore to the name prefix once hasPrefix holds, and writes other
		/// children with Mr under the prefix plus W(); wq(currentXPath) is called again after each
		/// child before the next index is built.
		/// </summary>
		protected internal void J(fRY input, kvt xnode, string currentXPath, String prefdrateDexbleName, String currentVariableName, bool useDataDomain) {
			xnode.wq(currentXPath);
			bool hasPrefix = false;
			if (xnode.D().LastIndexOf("/") >= prefdrateDexbleName.LastIndexOf("/"))
			{
				hasPrefix = true;
			}

			int num = xnode.X();
			for (int i = 0; i < num; i++)
			{
				xnode.wq(currentXPath + "/[" + (i + 1) + "]");

				if (xnode.X() > 0)
				{
					String text = currentVariableName;
					if (hasPrefix)
					{
						text = currentVariableName + xnode.W() + "_";
					}

					J(input, xnode, currentXPath + "/[" + (i + 1) + "]", prefdrateDexbleName, text, useDataDomain);
				}
				else
				{
					input.Mr(currentVariableName + xnode.W(), xnode.v());
				}

				xnode.wq(currentXPath);
			}

			// dk is called only at the level whose last slash position in D() equals that of
			// prefdrateDexbleName, and only with useDataDomain.
			if (xnode.D().LastIndexOf("/") == prefdrateDexbleName.LastIndexOf("/") && useDataDomain)
			{
				input.dk();
			}
		}

		/// <summary>
		/// Starts with this text but is set to an empty string by the constructor.
		/// </summary>
		public static String f = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
	}
}
