/*
 * Request classes that build and send NetSuite web-service SOAP calls. Each Execute stores its
 * ConfigSource in aek and then calls the shared RequestBase helpers. The order is fixed: check
 * required settings, call Initialize to prepare EnvelopeBuilder with a passport and namespace
 * prefixes, add a preferences block and an operation-specific body, then pass the string from
 * EnvelopeBuilder.u() to a SearchResultHandler. The handler is given lowercase response paths that
 * mark the record, status-detail and paging elements to read. aek must be set before any helper
 * runs, because every helper reads its settings from it.
 */
using System;

namespace NetSuiteConnector {
	/// <summary>
	/// Shared base for the request classes below; the helpers read aek, so derived classes assign
	/// it before calling them.
	/// </summary>
	internal class RequestBase : SoapServiceBase {
		/// <summary>
		/// Created on the first SetupEnvelope call and reused by later calls on the same instance.
		/// </summary>
		protected internal SoapEnvelopeBuilder EnvelopeBuilder = null;
		protected internal string AdditionalHeaders = "";
		protected internal string EndpointPath = "";
		protected internal string ContentType = "";

		public RequestBase()
		{
			u(false);
		}

		/// <summary>
		/// Throws a "Core" exception when StringUtil.Ot returns true for aek.nn(c). The setting
		/// name is the format argument, so the message names the exact key the caller checked.
		/// </summary>
		public void RequireField(string c)
		{
			bool f = StringUtil.Ot(aek.nn(c));
			if (f) {
				string q = "Core";
				string r = "Specify a value for {0}";
				object[] n = new object[1];
				n[0] = c;
				throw ErrorMessages2.CreateException(q, r, n);
			}
		}
		/// <summary>
		/// Example: "123456-sb1" becomes "123456_SB1". An id with no '-' or '_' is returned
		/// unchanged, case included, so "abc123" stays lowercase. A null id throws from Contains.
		/// </summary>
		public static string NormalizeAccountId(string c)
		{
			string f;
			bool n = !c.Contains("-") && !c.Contains("_");
			if (!n) {
				c = c.ToUpper().Replace ('-', '_');
			}
			f = c;
			return f;
		}
		/// <summary>
		/// Same check as RequireField, but on entry f of a multi-valued setting; the list requests
		/// pass index 0, so only the first "record" entry is checked.
		/// </summary>
		public void RequireIndexedValue(string c, int f)
		{
			bool n = StringUtil.Ot(aek.Rz(c, f));
			if (n) {
				string r = "Core";
				string v = "Specify a value for {0}";
				object[] q = new object[1];
				q[0] = c;
				throw ErrorMessages2.CreateException(r, v, q);
			}
		}
		public string GetServiceUrl()
		{
			string c = aek.nn("webservicesurl");
			string f;
			bool n = c.StartsWith ("http://");
			if (n) {
				throw ErrorMessages2.CreateException("Core", "An HTTPS URL must be used in order to connect to NetSuite Web Services.", new object[0]);
			}
			n = c.StartsWith ("https://");
			if (!n) {
				c = "https://" + c;
			}
			n = TextSlicer.cD(c, 8).IndexOf ('/') > 0;
			if (n) {
				throw ErrorMessages2.CreateException("Core", "Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.", new object[0]);
			}
			f = c;
			return f;
		}
		/// <summary>
		/// Builds on GetServiceUrl, so the same scheme and subdirectory exceptions apply here.
		/// Example: with nsversion "2020_2" the result ends in "/services/NetSuitePort_2020_2".
		/// </summary>
		public string GetPortUrl()
		{
			string c = this.GetServiceUrl () + "/services/NetSuitePort_" + aek.nn("nsversion");
			string f = c;
			return f;
		}
		/// <summary>
		/// Applies three settings to the proxy it is given, then returns a ResourceStream built
		/// over that same proxy object.
		/// </summary>
		protected internal ResourceStream CreateClient(ServiceProxy c)
		{
			c.s("NONE");
			c.YH(true);
			c.mm(ProviderConstants2.TimeoutMessages);
			ResourceStream f = new ResourceStream(c);
			ResourceStream n = f;
			return n;
		}

		/// <summary>
		/// Passes true so the envelope carries a passport whenever credentials are present.
		/// </summary>
		public void Initialize()
		{
			SetupEnvelope(true);
		}

		/// <summary>
		/// When c is true, the token passport is used if the token settings are complete, even when
		/// the password settings are also complete. If neither set is complete, EnvelopeBuilder.C
		/// receives an empty string. The three prefixes are registered on every call with URNs
		/// built from nsversion. Example: "2020_2" gives
		/// "urn:core_2020_2.platform.webservices.netsuite.com" for platformCore.
		/// </summary>
		public void SetupEnvelope(bool c)
		{
			bool f, n;
			string q;
			bool r = EnvelopeBuilder == null;
			if (r) {
				EnvelopeBuilder = new SoapEnvelopeBuilder (aek);
			}
			// Runs on every call, for a newly created builder and for one that is reused.
			EnvelopeBuilder.C();
			r = c;
			if (r) {
				f = HasPasswordCredentials (aek);
				n = HasTokenCredentials (aek);
				q = "";
				r = f || n;
				if (r) {
					q = (n ? this.BuildTokenPassport () : this.BuildPassport ());
				}
				EnvelopeBuilder.C(q);
			}
			EnvelopeBuilder.u("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", aek.nn("nsversion")));
			EnvelopeBuilder.u("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", aek.nn("nsversion")));
			EnvelopeBuilder.u("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", aek.nn("nsversion")));
		}
		/// <summary>
		/// The signed text joins the normalized account, consumer key, token id, nonce and
		/// timestamp with '&amp;'. The key joins the consumer secret and the token secret with
		/// '&amp;'. Example: account "123-sb1", key K, token T, nonce N and timestamp 100 give
		/// "123_SB1&amp;K&amp;T&amp;N&amp;100". The raw values are signed, while the XML receives
		/// each one through StringUtil.Oi, except the timestamp and the algorithm name.
		/// </summary>
		protected internal string BuildTokenPassport()
		{
			string c = "    <platformMsgs:tokenPassport>\r\n      <platformCore:account>{0}</platformCore:account>\r\n      <platformCore:consumerKey>{1}</platformCore:consumerKey>\r\n      <platformCore:token>{2}</platformCore:token>\r\n      <platformCore:nonce>{3}</platformCore:nonce>\r\n      <platformCore:timestamp>{4}</platformCore:timestamp>\r\n      <platformCore:signature algorithm=\"{5}\">{6}</platformCore:signature>\r\n    </platformMsgs:tokenPassport>\r\n";
			string f = string.Concat(DateTimeValue.T().SM());
			string n = StringUtil.V();
			bool q = !StringUtil.Ot(aek.nn(""));
			if (q) {
				n = "AAAAAAAAAA";
				f = "1577836800";
			}
			string r = NormalizeAccountId(aek.nn("accountid")) + "&" + aek.nn("consumerkey") + "&" + aek.nn("tokenid") + "&" + n + "&" + f;
			string v = aek.nn("consumersecret") + "&" + aek.nn("tokensecret");
			string w = "";
			// Any failure in HmacSigner.C or the conversions around it is rethrown as a
			// ConnectorException wrapping the original exception.
			try {
				byte[] aa = HmacSigner.C(StringUtil.Sp(r), StringUtil.Sp(v));
				w = StringUtil.SC(aa);
			} catch (Exception ab) {
				throw new ConnectorException(ab);
			}
			c = string.Format(c, new object[] {
				StringUtil.Oi(NormalizeAccountId(aek.nn("accountid"))),
				StringUtil.Oi(aek.nn("consumerkey")),
				StringUtil.Oi(aek.nn("tokenid")),
				StringUtil.Oi(n),
				f,
				"HMAC_SHA256",
				StringUtil.Oi(w)
			});
			string ac = c;
			return ac;
		}
		/// <summary>
		/// The role element is added only when StringUtil.Ot returns false for roleid. Otherwise
		/// placeholder {3} is empty and the passport closes directly after the account. The
		/// applicationInfo block, when BuildApplicationInfo produces one, goes before the passport
		/// element.
		/// </summary>
		private string BuildPassport()
		{
			string c = (!StringUtil.Ot(aek.nn("roleid")) ? ("      <platformCore:role internalId=\"" + StringUtil.Oi(aek.nn("roleid")) + "\"/>\r\n") : "");
			string f = this.BuildApplicationInfo () + "    <platformMsgs:passport>\r\n      <platformCore:email>{0}</platformCore:email>\r\n      <platformCore:password>{1}</platformCore:password>\r\n      <platformCore:account>{2}</platformCore:account>\r\n{3}    </platformMsgs:passport>\r\n";
			string v = f;
			string n;
			object[] q = new object[4];
			q[0] = StringUtil.Oi(aek.nn("user"));
			q[1] = StringUtil.Oi(aek.nn("password"));
			// Uses the same normalization as the token passport, so both forms send the account id
			// in the same shape.
			q[2] = StringUtil.Oi(NormalizeAccountId(aek.nn("accountid")));
			q[3] = c;
			f = string.Format(v, q);
			n = f;
			return n;
		}
		/// <summary>
		/// True only when StringUtil.Ot returns false for each of user, password and accountid. It
		/// is static so it can be checked against any ConfigSource, not only aek.
		/// </summary>
		protected internal static bool HasPasswordCredentials(ConfigSource c)
		{
			bool f;
			bool n = !StringUtil.Ot(c.nn("user")) && !StringUtil.Ot(c.nn("password")) && !StringUtil.Ot(c.nn("accountid"));
			if (n) {
				f = true;
			} else {
				f = false;
			}
			return f;
		}
		/// <summary>
		/// Needs all five keys, including accountid. SetupEnvelope tests this result first, so a
		/// complete token set takes priority.
		/// </summary>
		protected internal static bool HasTokenCredentials(ConfigSource c)
		{
			bool f;
			bool n = !StringUtil.Ot(c.nn("consumerkey")) && !StringUtil.Ot(c.nn("consumersecret")) && !StringUtil.Ot(c.nn("tokenid")) && !StringUtil.Ot(c.nn("tokensecret")) && !StringUtil.Ot(c.nn("accountid"));
			if (n) {
				f = true;
			} else {
				f = false;
			}
			return f;
		}
		/// <summary>
		/// Returns an empty string when nsversion fails the StringUtil.Ot check. Otherwise the
		/// version, with every '_' turned into '.', goes to StringUtil.T with 2013.1 and the
		/// invariant culture. The block is emitted only when that result is at least 2015.2.
		/// </summary>
		protected internal string BuildApplicationInfo()
		{
			string c = "";
			double f;
			string n;
			bool q = StringUtil.Ot(aek.nn("nsversion"));
			if (!q) {
				f = StringUtil.T(aek.nn("nsversion").Replace ('_', '.'), 2013.1, System.Globalization.CultureInfo.InvariantCulture);
				q = f >= 2015.2;
				if (q) {
					c = "    <platformMsgs:applicationInfo>\r\n      <platformMsgs:applicationId>" + GetApplicationId(aek) + "</platformMsgs:applicationId>\r\n    </platformMsgs:applicationInfo>\r\n";
				}
			}
			n = c;
			return n;
		}
		/// <summary>
		/// Uses the placeholder literal whenever StringUtil.Ot returns true for applicationid, so
		/// the element always has content.
		/// </summary>
		private static string GetApplicationId(ConfigSource c)
		{
			string f = c.nn("applicationid");
			string n;
			bool q = !StringUtil.Ot(f);
			if (!q) {
				f = "YOUR-APPLICATION-ID";
			}
			n = f;
			return n;
		}
		/// <summary>
		/// Does nothing unless StringUtil.Ot returns false for client_id. The realm suffix repeats
		/// the NormalizeAccountId rule inline; for example "123-sb1" gives realm="123_SB1". The
		/// verb passed to JwtTokenFormatter.H is always "GET", whatever the url setting holds.
		/// </summary>
		protected internal static void AddOAuthHeader(ConfigSource f, ServiceProxy cc)
		{
			OAuthRequest n;
			string r;
			bool v = StringUtil.Ot(f.nn("client_id"));
			if (!v) {
				n = OAuthRequest.jK(f.Pm());
				n.jx(f);
				r = f.nn("accountid");
				v = !r.Contains("-") && !r.Contains("_");
				if (!v) {
					r = r.ToUpper().Replace ('-', '_');
				}
				cc.O(JwtTokenFormatter.H(n, "GET", f.nn("url")) + ",realm=\"" + r + "\"");
			}
		}

		/// <summary>
		/// Builds a new MetadataGenerator for each call; nothing is caught, so any exception from
		/// GenerateMetadata reaches the caller.
		/// </summary>
		protected internal void ValidateConfig(ConfigSource e)
		{
			MetadataGenerator r = new MetadataGenerator ();
			r.GenerateMetadata(e);
		}

		/// <summary>
		/// A setting that fails the StringUtil.Ot check gives false; otherwise StringUtil.yV
		/// decides, with false as its fallback.
		/// </summary>
		protected internal bool GetWarningAsError(ConfigSource h)
		{
			bool f;
			bool n = StringUtil.Ot(h.nn("warningAsError"));
			if (!n) {
				f = StringUtil.yV(h.nn("warningAsError"), false);
			} else {
				f = false;
			}
			return f;
		}
		protected internal bool GetDisableMandatoryCustomFieldValidation(ConfigSource h)
		{
			bool f;
			bool n = StringUtil.Ot(h.nn("disableMandatoryCustomFieldValidation"));
			if (!n) {
				f = StringUtil.yV(h.nn("disableMandatoryCustomFieldValidation"), false);
			} else {
				f = false;
			}
			return f;
		}
		/// <summary>
		/// Unlike the two flags above, this one defaults to true, both when the setting is absent
		/// and as the fallback passed to StringUtil.yV.
		/// </summary>
		protected internal bool GetIgnoreReadOnlyFields(ConfigSource h)
		{
			bool f;
			bool n = StringUtil.Ot(h.nn("ignoreReadOnlyFields"));
			if (!n) {
				f = StringUtil.yV(h.nn("ignoreReadOnlyFields"), true);
			} else {
				f = true;
			}
			return f;
		}
		/// <summary>
		/// Joins nine fragments in order. The workflow element is added only when the parsed
		/// version is at least 2016.2 and triggerworkflows passes the StringUtil.Ot check.
		/// string.Concat of the bool gives "True" or "False", and ToLower turns it into the "true"
		/// or "false" that the XML uses. A version that parses to -1 never gets the element.
		/// </summary>
		protected internal string BuildPreferences(ConfigSource h)
		{
			double f = RequestBase.ParseNsVersion(h.nn("nsversion"));
			bool n = StringUtil.yV(h.nn("triggerworkflows"), true);
			string q;
			string[] r = new string[9];
			r[0] = "    <platformMsgs:preferences>\r\n      <platformMsgs:warningAsError>";
			r[1] = (GetWarningAsError(h) ? "true" : "false");
			r[2] = "</platformMsgs:warningAsError>\r\n      <platformMsgs:disableMandatoryCustomFieldValidation>";
			r[3] = (GetDisableMandatoryCustomFieldValidation(h) ? "true" : "false");
			r[4] = "</platformMsgs:disableMandatoryCustomFieldValidation>\r\n      <platformMsgs:ignoreReadOnlyFields>";
			r[5] = (GetIgnoreReadOnlyFields(h) ? "true" : "false");
			r[6] = "</platformMsgs:ignoreReadOnlyFields>\r\n";
			r[7] = (f >= 2016.2 && !StringUtil.Ot(h.nn("triggerworkflows")) ? ("      <platformMsgs:runServerSuiteScriptAndTriggerWorkflows>" + string.Concat (n).ToLower () + "</platformMsgs:runServerSuiteScriptAndTriggerWorkflows>\r\n") : "");
			r[8] = "    </platformMsgs:preferences>\r\n";
			q = string.Concat (r);
			return q;
		}
		/// <summary>
		/// Replaces underscores only when the text is longer than 5 characters and its first '_' is
		/// at index 4. Example: "2016_2" becomes "2016.2". "2016.2" has no '_' and is passed as it
		/// is, and so is "20162" because of its length. Replace changes every underscore, so
		/// "2016_2_1" becomes "2016.2.1". A null argument throws on Length.
		/// </summary>
		public static double ParseNsVersion(string h)
		{
			double f = -1;
			double n;
			bool q = h.Length <= 5 || h.IndexOf ('_') != 4;
			if (q) {
				f = StringUtil.T(h, f, System.Globalization.CultureInfo.InvariantCulture);
			} else {
				f = StringUtil.T(h.Replace ('_', '.'), f, System.Globalization.CultureInfo.InvariantCulture);
			}
			n = f;
			return n;
		}
	}
	internal class AddListRequest : RequestBase, IRecordHandler {

		public string GetExtraXml()
		{
			string c = "";
			return c;
		}
		/// <summary>
		/// Sends every "record" entry in a single addList call and reads one writeresponse for each
		/// record.
		/// </summary>
		public void Execute(ConfigSource f)
		{
			// Must come first: RequireField, Initialize and the URL helpers all read aek.
			aek = f;
			RequireField("webservicesurl");
			RequireIndexedValue("record", 0);
			Initialize();
			// Calling GetServiceUrl here makes its https and subdirectory checks throw before any
			// body is built.
			EnvelopeBuilder.p(GetServiceUrl());
			EnvelopeBuilder.s("addList");
			EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", f.nn("nsversion")));
			// The builder's current header text gets the preferences block appended and is handed
			// back through C.
			string cc = EnvelopeBuilder.J();
			cc += BuildPreferences(f);
			EnvelopeBuilder.C(cc);
			// The account is checked separately from RequireField, so a missing account raises an
			// error under the "AddList" category, not "Core".
			bool ae = !StringUtil.Ot(f.nn("accountid"));
			if (!ae) {
				throw ErrorMessages2.CreateException("AddList", "An account must be specified in order to login to NetSuite.", new object[0]);
			}
			PathTracker n = new PathTracker();
			n.FX (string.Format ("    <addList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", f.nn ("nsversion")));
			int q;
			// Entries are appended verbatim in index order; the bound f.nS("record") is read again
			// on each pass.
			for (q = 0; q < f.nS ("record"); q++) {
				n.FX (f.Rz ("record", q));
			}
			n.FX ("    </addList>\r\n");
			EnvelopeBuilder.J ((n.ToString ()));
			// The target is switched to the versioned port URL only after the body is complete.
			EnvelopeBuilder.p(GetPortUrl());
			string r = EnvelopeBuilder.u();
			SearchResultHandler qyY = new SearchResultHandler (f);
			bool v = false;
			// SetCollectErrors is called only when pusherrors passes the StringUtil.Ot check;
			// otherwise the handler keeps its own setting.
			ae = StringUtil.Ot(f.nn("pusherrors"));
			if (!ae) {
				v = StringUtil.yV(f.nn("pusherrors"), false);
				qyY.SetCollectErrors(v);
			}
			ItemList2<string> aa = new ItemList2<string>();
			ItemList2<string> ab = new ItemList2<string>();
			ItemList2<string> ac = new ItemList2<string>();
			// Paths are lowercase and run from the envelope root. Records and paging both use the
			// writeresponse element, while status details sit under each writeresponse.
			aa.Add("/envelope/body/addlistresponse/writeresponselist/writeresponse");
			ab.Add("/envelope/body/addlistresponse/writeresponselist/writeresponse/status/statusdetail");
			ac.Add("/envelope/body/addlistresponse/writeresponselist/writeresponse");
			qyY.SetLastPath("/envelope/body/addlistresponse/writeresponselist/writeresponse/status");
			qyY.SetPagingPaths(ac);
			qyY.SetStatusPaths(ab);
			qyY.Start(r, aa);
		}
	}
	internal class AsyncAddListRequest : RequestBase, IRecordHandler {

		public string GetExtraXml()
		{
			string c = "";
			return c;
		}

		/// <summary>
		/// Same flow as AddListRequest, but it sends asyncAddList. The response carries one
		/// asyncstatusresult with a single status, so no SetLastPath call is made.
		/// </summary>
		public void Execute(ConfigSource f)
		{
			aek = f;
			RequireField("webservicesurl");
			RequireIndexedValue("record", 0);
			Initialize();
			EnvelopeBuilder.p(GetServiceUrl());
			EnvelopeBuilder.s("asyncAddList");
			EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", f.nn("nsversion")));
			string cc = EnvelopeBuilder.J();
			cc += BuildPreferences(f);
			EnvelopeBuilder.C(cc);
			bool ae = !StringUtil.Ot(f.nn("accountid"));
			if (!ae) {
				// Uses the "AddListAsync" category, which differs from the operation name sent.
				throw ErrorMessages2.CreateException("AddListAsync", "An account must be specified in order to login to NetSuite.", new object[0]);
			}
			PathTracker n = new PathTracker();
			n.FX (string.Format ("    <asyncAddList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", f.nn ("nsversion")));
			int q;
			for (q = 0; q < f.nS ("record"); q++) {
				n.FX (f.Rz ("record", q));
			}
			n.FX ("    </asyncAddList>\r\n");
			EnvelopeBuilder.J ((n.ToString ()));
			EnvelopeBuilder.p(GetPortUrl());
			string r = EnvelopeBuilder.u();
			SearchResultHandler qyY = new SearchResultHandler (f);
			bool v = false;
			ae = StringUtil.Ot(f.nn("pusherrors"));
			if (!ae) {
				v = StringUtil.yV(f.nn("pusherrors"), false);
				qyY.SetCollectErrors(v);
			}
			ItemList2<string> aa = new ItemList2<string>();
			ItemList2<string> ab = new ItemList2<string>();
			ItemList2<string> ac = new ItemList2<string>();
			aa.Add("/envelope/body/asyncaddlistresponse/asyncstatusresult");
			ab.Add("/envelope/body/asyncaddlistresponse/status/statusdetail");
			ac.Add("/envelope/body/asyncaddlistresponse/asyncstatusresult");
			qyY.SetPagingPaths(ac);
			qyY.SetStatusPaths(ab);
			qyY.Start(r, aa);

		}
	}
	internal class AttachRequest : RequestBase, IRecordHandler {

		public string GetExtraXml()
		{
			string c = "";
			return c;
		}
		/// <summary>
		/// Attach sends no preferences block, has no separate account check and no pusherrors
		/// handling. Only the four reference settings and the service URL are checked.
		/// </summary>
		public void Execute(ConfigSource f)
		{
			aek = f;
			RequireField("webservicesurl");
			RequireField("AttachToInternalId");
			RequireField("AttachToRecordType");
			RequireField("AttachmentInternalId");
			RequireField("AttachmentRecordType");
			Initialize();
			EnvelopeBuilder.p(GetServiceUrl());
			EnvelopeBuilder.s("attach");
			EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", f.nn("nsversion")));
			// {0} is the namespace version; {1}–{4} are the target type and id followed by the
			// attached record's type and id.
			string cc = "    <attach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <attachReference xsi:type=\"platformCore:AttachBasicReference\">\r\n        <platformCore:attachTo xsi:type=\"platformCore:RecordRef\" platformCore:type=\"{1}\" platformCore:internalId=\"{2}\"/>\r\n        <platformCore:attachedRecord xsi:type=\"platformCore:RecordRef\"  platformCore:type=\"{3}\" platformCore:internalId=\"{4}\"/>\r\n      </attachReference>\r\n    </attach>\r\n";
			EnvelopeBuilder.J(string.Format(cc, new object[] {
				f.nn("nsversion"),
				f.nn("attachToRecordType"),
				f.nn("attachToInternalId"),
				f.nn("attachmentRecordType"),
				f.nn("attachmentInternalId")
			}));
			EnvelopeBuilder.p(GetPortUrl());
			string n = EnvelopeBuilder.u();
			SearchResultHandler qyY = new SearchResultHandler (f);
			ItemList2<string> q = new ItemList2<string>();
			q.Add ("/envelope/body/attachresponse/writeresponse/status/statusdetail");
			qyY.SetStatusPaths (q);
			ItemList2<string> r = new ItemList2<string> ();
			r.Add ("/envelope/body/attachresponse/writeresponse");
			qyY.Start (n, r);
		}
	}
	internal class AttachContactRequest : RequestBase, IRecordHandler {

		public string GetExtraXml()
		{
			string c = "";
			return c;
		}

		/// <summary>
		/// Same flow as AttachRequest, but it uses an AttachContactReference. The contact's record
		/// type is always "contact", and the contact role is sent as its own RecordRef.
		/// </summary>
		public void Execute(ConfigSource f)
		{
			aek = f;
			RequireField("webservicesurl");
			RequireField("AttachToInternalId");
			RequireField("AttachToRecordType");
			RequireField("ContactInternalId");
			RequireField("ContactRoleInternalId");
			Initialize();
			EnvelopeBuilder.p(GetServiceUrl());
			EnvelopeBuilder.s("attach");
			EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", f.nn("nsversion")));
			// The template declares the platformCore namespace again on attachReference. {1} is
			// the target id and {2} its type, which is the reverse of AttachRequest's order.
			string cc = "    <attach xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <attachReference xsi:type=\"platformCore:AttachContactReference\"\r\n      xmlns:platformCore=\"urn:core_{0}.platform.webservices.netsuite.com\">\r\n        <platformCore:attachTo internalId=\"{1}\" type=\"{2}\" xsi:type=\"platformCore:RecordRef\">\r\n        </platformCore:attachTo>\r\n        <platformCore:contact internalId=\"{3}\" type=\"contact\" xsi:type=\"platformCore:RecordRef\"/>\r\n        <platformCore:contactRole internalId=\"{4}\" xsi:type=\"platformCore:RecordRef\">\r\n         </platformCore:contactRole>\r\n      </attachReference>\r\n    </attach>\r\n";
			EnvelopeBuilder.J(string.Format(cc, new object[] {
				f.nn("nsversion"),
				f.nn("attachtoInternalId"),
				f.nn("attachtoRecordType"),
				f.nn("ContactInternalId"),
				f.nn("ContactRoleInternalId")
			}));
			EnvelopeBuilder.p(GetPortUrl());
			string n = EnvelopeBuilder.u();
			SearchResultHandler qyY = new SearchResultHandler (f);
			ItemList2<string> q = new ItemList2<string>();
			q.Add ("/envelope/body/attachresponse/writeresponse/status/statusdetail");
			qyY.SetStatusPaths (q);
			ItemList2<string> r = new ItemList2<string> ();
			r.Add ("/envelope/body/attachresponse/writeresponse");
			qyY.Start (n, r);
		}
	}
	internal class CheckAsyncStatusRequest : RequestBase, IRecordHandler {

		public string GetExtraXml()
		{
			string c = "";
			return c;
		}
		/// <summary>
		/// Polls one job: jobid goes into the body as it is read, with no StringUtil.Oi step.
		/// </summary>
		public void Execute(ConfigSource f)
		{
			aek = f;
			RequireField("webservicesurl");
			RequireField("jobid");
			Initialize();
			EnvelopeBuilder.p(GetServiceUrl());
			EnvelopeBuilder.s("checkAsyncStatus");
			EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", f.nn("nsversion")));
			string cc = EnvelopeBuilder.J();
			// A fixed preferences block that sets only ignoreReadOnlyFields; BuildPreferences is
			// not used here.
			cc += "    <platformMsgs:preferences>\r\n      <platformMsgs:ignoreReadOnlyFields>true</platformMsgs:ignoreReadOnlyFields>\r\n    </platformMsgs:preferences>\r\n";
			EnvelopeBuilder.C(cc);
			bool q = !StringUtil.Ot(f.nn("accountid"));
			if (!q) {
				throw ErrorMessages2.CreateException("CheckAsyncStatus", "An account must be specified in order to login to NetSuite.", new object[0]);
			}
			PathTracker n = new PathTracker();
			n.FX (string.Format ("    <checkAsyncStatus xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", f.nn ("nsversion")));
			n.FX (string.Format ("      <jobId>{0}</jobId>\r\n", f.nn ("jobid")));
			n.FX ("    </checkAsyncStatus>\r\n");
			EnvelopeBuilder.J ((n.ToString ()));
			EnvelopeBuilder.p(GetPortUrl());
			string r = EnvelopeBuilder.u();
			SearchResultHandler qyY = new SearchResultHandler (f);
			bool v = false;
			q = StringUtil.Ot(f.nn("pusherrors"));
			if (!q) {
				v = StringUtil.yV(f.nn("pusherrors"), false);
				qyY.SetCollectErrors(v);
			}
			ItemList2<string> aa = new ItemList2<string>();
			ItemList2<string> ab = new ItemList2<string>();
			ItemList2<string> ac = new ItemList2<string>();
			// Records and paging are both read from asyncstatusresult; status details sit directly
			// under the response element.
			aa.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
			ab.Add("/envelope/body/checkasyncstatusresponse/status/statusdetail");
			ac.Add("/envelope/body/checkasyncstatusresponse/asyncstatusresult");
			qyY.SetPagingPaths(ac);
			qyY.SetStatusPaths(ab);
			qyY.Start(r, aa);

		}
	}
	/// <summary>
	/// Children and Parent are separate fields, so adding a node to Children does not set its
	/// Parent; both links have to be assigned.
	/// </summary>
	internal sealed class PathNode {
		public ItemList2<PathNode> Children = new ItemList2<PathNode>();
		public LookupTable<string, string> Attributes = new LookupTable<string, string>();
		public LookupTable<string, string> Properties = new LookupTable<string, string>();
		public string NamespacePrefix = null;
		public string LocalName = "";
		public string Value = "";
		public PathNode Parent = null;
	}
	internal class DeleteListRequest : RequestBase, IRecordHandler {

		public string GetExtraXml()
		{
			string c = "";
			return c;
		}
		/// <summary>
		/// Mirrors AddListRequest with deleteList: each "record" entry becomes part of one call and
		/// is answered by its own writeresponse.
		/// </summary>
		public void Execute(ConfigSource f)
		{
			aek = f;
			RequireField("webservicesurl");
			RequireIndexedValue("record", 0);
			Initialize();
			EnvelopeBuilder.p(GetServiceUrl());
			EnvelopeBuilder.s("deleteList");
			EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", f.nn("nsversion")));
			string cc = EnvelopeBuilder.J();
			cc += BuildPreferences(f);
			EnvelopeBuilder.C(cc);
			bool ae = !StringUtil.Ot(f.nn("accountid"));
			if (!ae) {
				// Raised under the "DeleteList" category after the envelope header has already
				// been prepared.
				throw ErrorMessages2.CreateException("DeleteList", "An account must be specified in order to login to NetSuite.", new object[0]);
			}
			PathTracker n = new PathTracker();
			n.FX (string.Format ("    <deleteList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", f.nn ("nsversion")));
			int q;
			for (q = 0; q < f.nS ("record"); q++) {
				n.FX (f.Rz ("record", q));
			}
			n.FX ("    </deleteList>\r\n");
			EnvelopeBuilder.J ((n.ToString ()));
			EnvelopeBuilder.p(GetPortUrl());
			string r = EnvelopeBuilder.u();
			SearchResultHandler qyY = new SearchResultHandler (f);
			bool v = false;
			ae = StringUtil.Ot(f.nn("pusherrors"));
			if (!ae) {
				v = StringUtil.yV(f.nn("pusherrors"), false);
				qyY.SetCollectErrors(v);
			}
			ItemList2<string> aa = new ItemList2<string>();
			ItemList2<string> ab = new ItemList2<string>();
			ItemList2<string> ac = new ItemList2<string>();
			aa.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse");
			ab.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse/status/statusdetail");
			ac.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse");
			// Marks the per-record status element, as in AddListRequest.
			qyY.SetLastPath("/envelope/body/deletelistresponse/writeresponselist/writeresponse/status");
			qyY.SetPagingPaths(ac);
			qyY.SetStatusPaths(ab);
			qyY.Start(r, aa);
		}
	}
	internal class AsyncDeleteListRequest : RequestBase, IRecordHandler {

		public string GetExtraXml()
		{
			string c = "";
			return c;
		}

		/// <summary>
		/// Mirrors AsyncAddListRequest with asyncDeleteList and the "DeleteListAsync" error
		/// category; no SetLastPath is set.
		/// </summary>
		public void Execute(ConfigSource f)
		{
			aek = f;
			RequireField("webservicesurl");
			RequireIndexedValue("record", 0);
			Initialize();
			EnvelopeBuilder.p(GetServiceUrl());
			EnvelopeBuilder.s("asyncDeleteList");
			EnvelopeBuilder.A(string.Format("urn:messages_{0}.platform.webservices.netsuite.com", f.nn("nsversion")));
			string cc = EnvelopeBuilder.J();
			cc += BuildPreferences(f);
			EnvelopeBuilder.C(cc);
			bool ae = !StringUtil.Ot(f.nn("accountid"));
			if (!ae) {
				throw ErrorMessages2.CreateException("DeleteListAsync", "An account must be specified in order to login to NetSuite.", new object[0]);
			}
			PathTracker n = new PathTracker();
			n.FX (string.Format ("    <asyncDeleteList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", f.nn ("nsversion")));
			int q;
			for (q = 0; q < f.nS ("record"); q++) {
				n.FX (f.Rz ("record", q));
			}
			n.FX ("    </asyncDeleteList>\r\n");
			EnvelopeBuilder.J ((n.ToString ()));
			EnvelopeBuilder.p(GetPortUrl());
			string r = EnvelopeBuilder.u();
			SearchResultHandler qyY = new SearchResultHandler (f);
			bool v = false;
			ae = StringUtil.Ot(f.nn("pusherrors"));
			if (!ae) {
				v = StringUtil.yV(f.nn("pusherrors"), false);
				qyY.SetCollectErrors(v);
			}
			ItemList2<string> aa = new ItemList2<string>();
			ItemList2<string> ab = new ItemList2<string>();
			ItemList2<string> ac = new ItemList2<string>();
			aa.Add("/envelope/body/asyncdeletelistresponse/asyncstatusresult");
			ab.Add("/envelope/body/asyncdeletelistresponse/status/statusdetail");
			ac.Add("/envelope/body/asyncdeletelistresponse/asyncstatusresult");
			qyY.SetPagingPaths(ac);
			qyY.SetStatusPaths(ab);
			qyY.Start(r, aa);
		}
	}

}
