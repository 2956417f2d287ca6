/*
 * Keeps OAuth client settings and token state and exposes them by option name through
 * GetSettingValue, which returns a field when option.g() is true and otherwise stores the option's
 * value. ProcessRedirect takes a browser request line and either hands it to bvg and waits, when
 * StreamUtil.t() is not the l field, or parses its query into token, code or admin-consent fields
 * and writes an HTTP reply to bvf. ValidateAccessToken queries the token info URL into parallel
 * name and value lists, LoadServiceAccountKey reads JWT settings from a key file or JSON text, and
 * the Forward methods relay to bux when it is set.
 */
using System;
using System.Globalization;

namespace QueryEngine
{
	internal sealed class OAuthClient : OAuthClientBase
	{
		public string GetAccessToken()
		{
			string str = this.buy;
			return (str);
		}
		
		
		public void SetAccessToken(string value)
		{
			this.buy = value;
		}
		
		
		public void SetCode(string value)
		{
			this.Q = value;
		}
		
		
		public void SetRefreshToken(string value)
		{
			this.bve = value;
		}
		
		
		/// <summary>
		/// Matching is case-insensitive through invariant lowercasing, so "Bearer" and "BEARER"
		/// both give 0 and "Mac" gives 1; any other value leaves bvk unchanged, and a null value
		/// throws at ToLower.
		/// </summary>
		public void SetTokenType(string value)
		{
			value = value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (value.Equals("bearer"))
			{
				this.bvk = 0;
			}
			else if (value.Equals("mac"))
			{
				this.bvk = 1;
			}
		}
		
		
		/// <summary>
		/// Reverses SetTokenType with fixed capitalization, so a stored "bearer" reads back as
		/// "Bearer"; a bvk other than 0 or 1 reads as "Unknown".
		/// </summary>
		public string GetTokenTypeName()
		{
			string str;
			switch(this.bvk)
			{
				case 0:
					str = "Bearer";
					break;
				case 1:
					str = "MAC";
					break;
				default:
					str = "Unknown";
					break;
			}
			return (str);
		}
		
		
		public int GetExpiresIn()
		{
			int result = h;
			return (result);
		}
		
		
		private void SetExpiresIn(string value)
		{
			if (!IsNullOrEmpty(value))
			{
				h = ((ByteConstants)this).Z(value);
			}
		}
		
		
		public string GetServiceAccountKey()
		{
			string str = this.D;
			return (str);
		}
		
		
		/// <summary>
		/// The value is first tried as a file path: if that file exists its bytes become the JSON
		/// text, otherwise the value itself is parsed as JSON. D keeps the raw argument, so
		/// GetServiceAccountKey returns the path rather than the file contents.
		/// </summary>
		public void LoadServiceAccountKey(string value)
		{
			this.D = value;
			string keyJson = value;
			FileInputSource keyStream = null;
			// Any exception inside is swallowed, so D stays set even when reading or parsing
			// fails, and bvv and bvx then keep whatever values they had.
			try
			{
				FileHandle keyFile = new FileHandle(keyJson);
				if (keyFile.Exists())
				{
					keyStream = new FileInputSource(keyFile);
					byte[] keyBytes = new byte[keyStream.TK()];
					keyStream.H(keyBytes, 0, keyBytes.Length);
					keyJson = AsciiBytes.uV(keyBytes);
				}
				JsonNode2 doc = new JsonNode2(null, new object());
				doc.E(true);
				doc.R(true);
				doc.Ck(keyJson);
				string privateKey = ReadJsonValue(doc, "/json/private_key");
				// A non-empty private_key sets bvv to it, bvu to 7, clears bvw and resets e to
				// "*"; when the key lacks this entry those fields keep their earlier values.
				if (privateKey.Length > 0)
				{
					this.bvv = privateKey;
					this.bvu = 7;
					this.bvw = "";
					this.e = "*";
				}
				string clientEmail = ReadJsonValue(doc, "/json/client_email");
				if (clientEmail.Length > 0)
				{
					this.bvx = clientEmail;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// keyStream is non-null only when the file existed, so this cleanup runs only in
				// the file case, and an exception from Tm is ignored.
				if (keyStream != null)
				{
					try
					{
						keyStream.Tm();
					}
					catch (Exception)
					{
					}
					keyStream = null;
				}
			}
		}
		
		
		public bool IsAdminConsent()
		{
			bool result = this.bwe;
			return (result);
		}
		
		
		public string GetSuccessBody()
		{
			string str = this.O;
			return (str);
		}
		
		
		public void SetSuccessBody(string value)
		{
			this.O = value;
		}
		
		
		public string GetFailureBody()
		{
			string str = this.bvl;
			return (str);
		}
		
		
		public void SetFailureBody(string value)
		{
			this.bvl = value;
		}
		
		
		/// <summary>
		/// Restores the defaults used by Restart: empty token and JWT fields, the token info URL,
		/// the device grant type, a JWT validity of 3600, "RS256" and a "*" certificate subject.
		/// Fields not assigned here, such as bvi, bvh, bvm, the success and failure bodies, bvb and
		/// Y, keep their values across Restart.
		/// </summary>
		private void ResetFields()
		{
			this.buy = "";
			this.Q = "";
			this.buz = "";
			this.m = "";
			this.bva = true;
			this.bvd.Clear();
			this.bve = "";
			this.j = "";
			this.bvp = false;
			this.bvn = 0;
			this.bvo = 0L;
			this.o.Clear();
			this.bvt.Clear();
			this.bvs = "https://www.googleapis.com/oauth2/v1/tokeninfo";
			this.Qm = "http://oauth.net/grant_type/device/1.0";
			this.bwi = true;
			this.bvv = "";
			this.bvu = 0;
			this.bvw = "";
			this.e = "*";
			this.l = "";
			this.bvx = "";
			this.bvy = "";
			this.T = 3600;
			this.c = "RS256";
			this.w = "";
			this.bvz = 0;
			this.x.Clear();
			this.bwa.Clear();
			this.b = "";
			this.bwb = "";
			this.bwc = "";
			this.bvq = 0;
			this.bvr = "";
			this.s = "";
			this.bwe = false;
			this.bwf = true;
			this.bwh = 0;
			this.QA = "";
		}
		
		
		/// <summary>
		/// True only when value matches bvq and bvc is 0 or 3; for example with bvq 1,
		/// IsResponseType(1) is true for bvc 3 and false for bvc 6.
		/// </summary>
		private bool IsResponseType(int value)
		{
			bool result = (value == this.bvq && ((this.bvc == 0) || (this.bvc == 3)));
			return (result);
		}
		
		
		private static bool IsNullOrEmpty(string value)
		{
			bool result = (value == null || !(value.Length > 0));
			return (result);
		}
		
		
		/// <summary>
		/// Null or empty on either side gives false, so two empty strings do not count as equal.
		/// </summary>
		private static bool EqualsIgnoreCase(string value, string other)
		{
			bool result;
			if(IsNullOrEmpty(value) || IsNullOrEmpty(other))
			{
				result = false;
			}
			else
			{
				result = value.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(other.ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
			return (result);
		}
		
		
		private string GetExtraValue(string value)
		{
			int ndx = FindExtraIndex(value, false);
			string result;
			if (ndx < 0)
			{
				result = "";
			}
			else
			{
				HeaderEntry extraValue = (HeaderEntry)this.bvd.M(ndx);
				result = extraValue.GetValue();
			}
			return (result);
		}
		
		
		/// <summary>
		/// Only the search name is lowercased, not the stored names, so an entry stored as
		/// "User_Code" is not found by "user_code"; the first match in list order wins, and "" from
		/// GetExtraValue means no unflagged entry matched.
		/// </summary>
		private int FindExtraIndex(string name, bool flagged)
		{
			name = name.ToLower(CultureInfo.InvariantCulture);
			for (int index = 0; index < this.bvd.u(); index++)
			{
				HeaderEntry extraValue = (HeaderEntry)this.bvd.M(index);
				if (extraValue.IsFlagged() == flagged && extraValue.GetName().Equals(name))
				{
					return index;
				}
			}
			return -1;
		}
		
		
		/// <summary>
		/// Tokens are appended to vector without clearing it, which is why callers clear their list
		/// before each split.
		/// </summary>
		private void SplitInto(string value, string separator, StringList vector)
		{
			StringTokenizer tokenizer = new StringTokenizer(value, separator, false);
			while (tokenizer.HasMoreTokens())
			{
				vector.Add(tokenizer.NextToken());
			}
		}
		
		
		/// <summary>
		/// Returns "" both when the path is absent and when any exception occurs, so callers test
		/// only the length.
		/// </summary>
		private static string ReadJsonValue(JsonNode2 doc, string name)
		{
			try
			{
				if (doc.CH(name))
				{
					doc.CC(name);
					return doc.hT();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}
		
		
		private string GetSignatureAlgorithm()
		{
			string str;
			if (EqualsIgnoreCase(this.c, "RS256"))
			{
				str = "RSA-SHA256";
			}
			else
			{
				str = this.c;
			}
			return (str);
		}
		
		
		/// <summary>
		/// Inverse of GetSignatureAlgorithm, compared case-insensitively: setting "rsa-sha256"
		/// stores "RS256", which reads back as "RSA-SHA256"; other values pass through unchanged
		/// both ways.
		/// </summary>
		private void SetSignatureAlgorithm(string value)
		{
			if (EqualsIgnoreCase(value, "RSA-SHA256"))
			{
				this.c = "RS256";
			}
			else
			{
				this.c = value;
			}
		}
		
		
		/// <summary>
		/// x holds form variable names and bwa their values at the same indexes; an existing
		/// "resource" entry has only its value replaced, otherwise name and value are appended
		/// together so the lists stay aligned.
		/// </summary>
		private void SetResource(string value)
		{
			int ndx = this.x.IndexOf("resource");
			if (ndx > -1)
			{
				this.bwa.SetItem(ndx, value);
			}
			else
			{
				this.x.Add("resource");
				this.bwa.Add(value);
			}
		}
		
		
		private string GetResource()
		{
			int ndx = this.x.IndexOf("resource");
			string str;
			if (ndx > -1)
			{
				str = this.bwa.GetItem(ndx);
			}
			else
			{
				str = "";
			}
			return (str);
		}
		
		
		public void NotifyFormArrays(int hConfig, string configName, string proxyType, string proxyHostName, string proxyAuthScheme, string proxyUsername, string[] proxyHeaderNames, string[] proxyHeaderValues, long[] proxyHeaderValueLengths, long[] cookieValueLengths)
		{
		}
		
		
		public void NotifyFormValues(int hConfig, string configName, string proxyType, string proxyHostName, string proxyAuthScheme, string proxyUsername, string proxyCookie, string targetUsername, long proxyPort, long tunnelPort)
		{
		}
		
		
		public override void Restart()
		{
			this.ResetFields();
			this.oe(ByteConstants.M);
			base.@or(4);
		}
		
		
		public override void Cancel()
		{
			// bvp is set before base.Cancel runs, so it is already true during the base
			// cancellation; ResetFields clears it again.
			this.bvp = true;
			base.Cancel();
		}
		
		
		/// <summary>
		/// Clears both token info lists, then requests bvs with the access token appended as the
		/// access_token query parameter. An exception from the request is held rather than thrown
		/// at once, so a body returned with the error can still be parsed.
		/// </summary>
		public void ValidateAccessToken()
		{
			this.bvt.Clear();
			this.o.Clear();
			CodecException exception = null;
			try
			{
				this.oe(ByteConstants.M);
				this.ox(this.bvs + "?access_token=" + this.GetAccessToken());
				this.@or(1);
			}
			catch (CodecException caught)
			{
				exception = caught;
			}
			string result = CharsetSettings.h(base.qC());
			// A failure with no response text rethrows the original exception; a failure with text
			// goes on to parsing.
			if(exception != null && IsNullOrEmpty(result))
			{
				throw exception;
			}
			else
			{
				string error = "";
				result = result.Trim();
				// Only a body beginning with "{" is parsed; anything else, even after a successful
				// request, throws code 811 with the body in the message.
				if (result.StartsWith("{", StringComparison.Ordinal))
				{
					this.bvj.h();
					this.bvj.E(true);
					this.bvj.R(true);
					this.bvj.Ck(result);
					this.bvj.CC("/");
	
					nO currentElement;
					// Each child of the JSON root adds its lowercased name to o and its value to
					// bvt at the same index, which TokenInfoFieldName and TokenInfoFieldValue read
					// back by index; an "error" child also supplies the message used below.
					for (currentElement = this.bvj.bqg.Z(); currentElement != null; currentElement = currentElement.ci())
					{
						String name = currentElement.B().ToLower(CultureInfo.InvariantCulture);
						String value = currentElement.cB();
						if (name.Equals("error"))
						{
							error = value;
						}
						this.o.Add((object) name);
						this.bvt.Add((object) value);
					}
				}
				else
				{
					throw new CodecException(811, "Unexpected response: " + result);
				}
				// A failed request whose body parsed is rethrown with the original code and the
				// JSON error value as text; for example a failure body {"error":"invalid_token"}
				// fills the lists and then throws with text "invalid_token".
				if(exception != null)
				{
					throw new CodecException(exception.R(), error);
				}
			}
		}
		
		
		/// <summary>
		/// Each branch handles one option name: in read mode (option.g() true) it returns the
		/// field, otherwise it stores the option's value and falls through to return "". Names not
		/// matched go to base.GetSettingValue.
		/// </summary>
		protected internal override string GetSettingValue(OptionQuery option)
		{
			if (option.u("AuthorizationURL"))
			{
				if (option.g())
				{
					return this.m;
				}
				this.m = option.k();
				this.bva = IsNullOrEmpty(this.m);
			}
			else if (option.u("WebServerHost"))
			{
				if (option.g())
				{
					return this.bvi;
				}
				this.bvi = option.k();
			}
			else if (option.u("ReUseWebServer"))
			{
				if (option.g())
				{
					return "" + this.bvh;
				}
				this.bvh = option.B();
			}
			else if (option.u("AuthorizationTokenType"))
			{
				if (option.g())
				{
					return this.GetTokenTypeName();
				}
				this.SetTokenType(option.k());
			}
			else if (option.u("WebServerResponse"))
			{
				if (option.g())
				{
					return this.GetSuccessBody();
				}
				this.SetSuccessBody(option.k());
			}
			else if (option.u("WebServerFailedResponse"))
			{
				if (option.g())
				{
					return this.GetFailureBody();
				}
				this.SetFailureBody(option.k());
			}
			else if (option.u("PollingInterval"))
			{
				if (option.g())
				{
					return "" + this.bvm;
				}
				this.bvm = option.d();
			}
			else if (option.u("BrowserResponseTimeout"))
			{
				if (option.g())
				{
					return "" + this.bvn;
				}
				this.bvn = option.d();
			}
			else if (option.u("DeviceUserCode") && option.g())
			{
				// Because option.g() is part of the branch condition, a write to DeviceUserCode,
				// AccessTokenExp or the Microsoft365AdminConsent options skips its branch and ends
				// up in base.GetSettingValue.
				return this.GetExtraValue("user_code");
			}
			else if (option.u("TokenInfoURL"))
			{
				if (option.g())
				{
					return this.bvs == null ? "" : this.bvs;
				}
				this.bvs = option.u();
			}
			else if (option.u("ValidateToken"))
			{
				// ValidateToken runs the validation on both read and write and returns "", with
				// any CodecException passing to the caller.
				this.ValidateAccessToken();
			}
			else if (option.u("TokenInfoFieldCount"))
			{
				if (option.g())
				{
					return "" + this.o.u();
				}
			}
			else if (option.u("TokenInfoFieldName"))
			{
				if (option.g())
				{
					return "" + this.o.M(option.O());
				}
			}
			else if (option.u("TokenInfoFieldValue"))
			{
				if (option.g())
				{
					return "" + this.bvt.M(option.O());
				}
			}
			else if (option.u("JWTCertStoreType"))
			{
				if (option.g())
				{
					return "" + this.bvu;
				}
				this.bvu = option.d();
			}
			else if (option.u("JWTCertStore"))
			{
				if (option.g())
				{
					return this.bvv;
				}
				this.bvv = option.k();
			}
			else if (option.u("JWTCertStorePassword"))
			{
				if (option.g())
				{
					return this.bvw;
				}
				this.bvw = option.k();
			}
			else if (option.u("JWTCertSubject"))
			{
				if (option.g())
				{
					return this.e;
				}
				this.e = option.k();
			}
			else if (option.u("JWTIssuer"))
			{
				if (option.g())
				{
					return this.bvx;
				}
				this.bvx = option.k();
			}
			else if (option.u("JWTAudience"))
			{
				if (option.g())
				{
					return this.bvy;
				}
				this.bvy = option.k();
			}
			else if (option.u("JWTSubject"))
			{
				if (option.g())
				{
					return this.l;
				}
				this.l = option.k();
			}
			else if (option.u("JWTSignatureAlgorithm"))
			{
				if (option.g())
				{
					return this.GetSignatureAlgorithm();
				}
				this.SetSignatureAlgorithm(option.k());
			}
			else if (option.u("JWTValidityTime"))
			{
				if (option.g())
				{
					return "" + this.T;
				}
				this.T = option.d();
			}
			else if (option.u(""))
			{
				if (option.g())
				{
					return this.GetServiceAccountKey();
				}
				this.LoadServiceAccountKey(option.k());
			}
			else if (option.u("JWTServiceProvider"))
			{
				if (option.g())
				{
					return "" + this.bvz;
				}
				this.bvz = option.d();
			}
			else if (option.u("FormVarCount"))
			{
				if (option.g())
				{
					return "" + this.x.Count();
				}
				// DeleteAt gets the same value for x and bwa so names and values stay aligned.
				int qtyVariables = option.d();
				this.x.DeleteAt(qtyVariables);
				this.bwa.DeleteAt(qtyVariables);
			}
			else if (option.u("FormVarValue"))
			{
				int ndx = option.O();
				// An index at or past the end returns "" for reads and drops writes without error,
				// as FormVarName does below.
				if (ndx >= this.bwa.Count())
				{
					return "";
				}
				if (option.g())
				{
					return this.bwa.GetItem(ndx);
				}
				this.bwa.SetItem(ndx, option.k());
				return "";
			}
			else if (option.u("FormVarName"))
			{
				int ndx = option.O();
				if (ndx >= this.x.Count())
				{
					return "";
				}
				if (option.g())
				{
					return this.x.GetItem(ndx);
				}
				this.x.SetItem(ndx, option.k());
				return "";
			}
			else if (option.u("Office365Resource"))
			{
				if (option.g())
				{
					return this.GetResource();
				}
				this.SetResource(option.k());
				return "";
			}
			else if (option.u("Office365ServiceCapability"))
			{
				if (option.g())
				{
					return this.b;
				}
				this.b = option.k();
				return "";
			}
			else if (option.u("Office365ServiceAPIVersion"))
			{
				if (option.g())
				{
					return this.bwb;
				}
				this.bwb = option.k();
				return "";
			}
			else if (option.u("Office365ServiceEndpoint"))
			{
				if (option.g())
				{
					return this.bwc;
				}
				// A write to Office365ServiceEndpoint is consumed here and returns "" instead of
				// reaching base.GetSettingValue, unlike the read-only options above.
				return "";
			}
			else if (option.u("IncludeEmptyRedirectURI"))
			{
				if (option.g())
				{
					return this.Y ? "True" : "False";
				}
				this.Y = option.B();
			}
			else if (option.u("AccessTokenExp") && option.g())
			{
				return "" + this.GetExpiresIn();
			}
			else if (option.u("AuthMethod"))
			{
				if (option.g())
				{
					return "" + this.bwg;
				}
				this.bwg = option.d();
			}
			else if (option.u("CodeChallengeMethod"))
			{
				if (option.g())
				{
					return "" + this.bwh;
				}
				this.bwh = option.d();
			}
			else if (option.u("DeviceGrantType"))
			{
				if (option.g())
				{
					return this.Qm;
				}
				this.Qm = option.k();
			}
			else if (option.u("CreateNoWindow"))
			{
				if (option.g())
				{
					return "" + this.bwi;
				}
				this.bwi = option.B();
			}
			else if (option.u("Microsoft365AdminConsentTenant") && option.g())
			{
				return this.Z;
			}
			else if (option.u("Microsoft365AdminConsentError") && option.g())
			{
				return this.Qu;
			}
			else if (option.u("Microsoft365AdminConsentErrorDesc") && option.g())
			{
				return this.QQ;
			}
			else if (option.u("Username") || option.u("PasswordGrantUsername"))
			{
				if (option.g())
				{
					return this.bvb;
				}
				this.bvb = option.u();
			}
			else
			{
				return base.GetSettingValue(option);
			}
			return "";
		}
		
		
		/// <summary>
		/// The base release runs first; the finally block then calls bvg.O() only when
		/// StreamUtil.t() is the l field and bvg.q() is false, even if the base call threw.
		/// </summary>
		internal override void ReleaseOnExit(int code)
		{
			try
			{
				base.ReleaseOnExit(code);
			}
			finally
			{
				if((object)StreamUtil.t() == ((ParserBase)this).l && !this.bvg.q())
				{
					this.bvg.O();
				}
			}
		}
		
		
		/// <summary>
		/// Takes the monitor on asy, with the ref flag so Exit runs only if Enter succeeded, then
		/// polls StreamUtil.M(asy, 20) until bvg.q() is true; ProcessRedirect calls this after
		/// handing a request to bvg, so it blocks until then.
		/// </summary>
		private void WaitForListener()
		{
			bool endLocked = false;
			try
			{
				System.Threading.Monitor.Enter(this.asy, ref endLocked);
				StreamUtil.M(this.asy);
				while (!(this.bvg.q()))
				{
					StreamUtil.M(this.asy, 20);
				}
				StreamUtil.M(this.asy);
			}
			finally
			{
				if(endLocked)
				{
					System.Threading.Monitor.Exit(this.asy);
				}
			}
		}
		
		
		internal void ProcessRedirect(string clientId, string request)
		{
			// When l is set and StreamUtil.t() is a different object, the request goes to bvg.q
			// with its client id and this call waits; the parsing below runs only when l is null
			// or equals StreamUtil.t().
			if (((ParserBase)this).l != null && (object)StreamUtil.t() != ((ParserBase)this).l)
			{
				this.bvg.q(clientId, request);
				this.WaitForListener();
				return;
			}
			string requestPath = request;
			string requestQuery = "";
			// The split needs ndx > 0, so "/?code=abc" gives path "/" and query "code=abc", while
			// a request starting with "?" keeps everything as path and has no query.
			int ndx = request.IndexOf("?", StringComparison.Ordinal);
			if (ndx > 0)
			{
				requestPath = AsciiBytes.rN(request, 0, ndx);
				requestQuery = AsciiBytes.eq(request, ndx + 1);
			}
			bool acClient = false;
			StringList queryParams = new StringList();
			this.SplitInto(requestQuery, "&", queryParams);
			// With bvc 6 the query is read for admin-consent results (tenant, admin_consent,
			// error, error_description), and acClient is true only if admin_consent matches "true"
			// through AsciiBytes.ey.
			if (this.bvc == 6)
			{
				StringList requestParts = new StringList();
				int index = 0;
				while (index < queryParams.Count())
				{
					requestParts.Clear();
					this.SplitInto(queryParams.GetItem(index), "=", requestParts);
					// Parameters that do not split into exactly two parts on "=" are skipped, here
					// and in the loops below.
					if (requestParts.Count() != 2)
					{
						index++;
						continue;
					}
					requestParts.SetItem(1, AsciiBytes.i(3, requestParts.GetItem(1)));
					String name = requestParts.GetItem(0).ToLower(CultureInfo.InvariantCulture);
					if (name.Equals("tenant"))
					{
						this.Z = requestParts.GetItem(1);
						index++;
						continue;
					}
					if (name.Equals("admin_consent"))
					{
						acClient = AsciiBytes.ey(requestParts.GetItem(1), "true");
						this.bwd = acClient;
						index++;
						continue;
					}
					if (name.Equals("error"))
					{
						this.Qu = requestParts.GetItem(1);
						index++;
						continue;
					}
					if (name.Equals("error_description"))
					{
						this.QQ = requestParts.GetItem(1);
						index++;
						continue;
					}
					index++;
				}
			}
			else
			{
				if (this.IsResponseType(1))
				{
					if (this.IsAdminConsent())
					{
						// A browser does not send the URL fragment, so the first request gets a
						// page whose script sends the fragment as the query of a GET to
						// /nsoftwareURLFragmentResolver on bvf's host and port. That second
						// request is rewritten to "/" so it gets the normal page instead of a 404.
						if (!requestPath.Equals("/nsoftwareURLFragmentResolver"))
						{
							string response_body =
								"<!DOCTYPE html>\n" +
								"<html lang=\"en\">\n" +
								"    <HEAD>\n" +
								"      <script>\n" +
								"          window.onload = function(e) {\n" +
								"              var url = window.location.href\n" +
								"              var pos = url.indexOf('#')\n" +
								"              var para = url.substring(pos + 1)\n" +
								"              var getUrl = '" +
								(this.bvf.Fp() ? "https://" : "http://") +
								this.bvf.Tj() +
								":" +
								this.bvf.TA() +
								"/nsoftwareURLFragmentResolver?' + para\n" +
								"              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n" +
								"              http.open('GET', getUrl, true);\n" +
								"              http.send(null);\n" +
								"          }\n" +
								"      </script>\n" +
								"    </HEAD>\n" +
								"    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n" +
								"</HTML>";
							
							string response = "HTTP/1.1 200 OK\r\n" + "Content-Length: " + response_body.Length + "\r\n" + "Content-Type: text/html\r\n";
							response += "\r\n" + response_body;
							this.bvf.U(clientId, AsciiBytes.up(response));
							return;
						}
						else
						{
							requestPath = "/";
						}
					}
					StringList responseParts = new StringList();
					int index = 0;
					while (index < queryParams.Count())
					{
						responseParts.Clear();
						this.SplitInto(queryParams.GetItem(index), "=", responseParts);
						if (responseParts.Count() != 2)
						{
							index++;
							continue;
						}
						responseParts.SetItem(1, AsciiBytes.i(3, responseParts.GetItem(1)));
						// Every two-part parameter is stored in bvd unflagged with its name as
						// sent, which is what GetExtraValue searches, for example for user_code.
						this.bvd.Add(new HeaderEntry(responseParts.GetItem(0), responseParts.GetItem(1), false));
						String name = responseParts.GetItem(0).ToLower(CultureInfo.InvariantCulture);
						// In this branch only access_token sets acClient, so a redirect carrying
						// just a code still gets the failure body.
						if (name.Equals("access_token"))
						{
							this.SetAccessToken(responseParts.GetItem(1));
							acClient = true;
							index++;
							continue;
						}
						if (name.Equals("refresh_token"))
						{
							this.SetRefreshToken(responseParts.GetItem(1));
							index++;
							continue;
						}
						if (name.Equals("token_type"))
						{
							this.SetTokenType(responseParts.GetItem(1));
							index++;
							continue;
						}
						if (name.Equals("expires_in"))
						{
							this.SetExpiresIn(responseParts.GetItem(1));
							index++;
							continue;
						}
						if (name.Equals("code"))
						{
							this.SetCode(responseParts.GetItem(1));
							index++;
							continue;
						}
						index++;
					}
				}
				else
				{
					// Other response types look only for the first parameter named code, compared
					// case-insensitively, store it after AsciiBytes.i(3, …) and stop; a redirect
					// without one gets the failure body.
					StringList responseParts = new StringList();
					int index = 0;
					while (index < queryParams.Count())
					{
						responseParts.Clear();
						this.SplitInto(queryParams.GetItem(index), "=", responseParts);
						if (responseParts.Count() == 2 && EqualsIgnoreCase(responseParts.GetItem(0), "code"))
						{
							this.SetCode(AsciiBytes.i(3, responseParts.GetItem(1)));
							acClient = true;
							break;
						}
						index++;
					}
				}
			}
			bool errorpage = false;
			// Any path other than "/" turns the reply into a 404 with body "Not Found", replacing
			// the success or failure choice.
			if (!(requestPath == null || requestPath.Equals("/")))
			{
				errorpage = true;
			}
			string[] respHeaders = new string[]
			{
				"Content-Type: text/html\r\n"
			};
			string[] respBody = new string[]
			{
				acClient ? this.GetSuccessBody() : this.GetFailureBody()
			};
			if (errorpage)
			{
				respHeaders[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
				respBody[0] = "Not Found";
			}
			// The one-element arrays go to bux so it can replace the header and body, which are
			// read back below.
			this.SendResponse(requestPath, requestQuery, respHeaders, respBody);
			// The header text is completed: a missing status line gets "HTTP/1.1 200 OK", a
			// trailing CRLF is ensured and Content-Length from respBody[0].Length is added if
			// absent. For example "Content-Type: text/html\r\n" with a 7-character body gains the
			// status line and "Content-Length: 7\r\n" before the blank line and body.
			string fullResponse = respHeaders[0];
			if (!fullResponse.StartsWith("HTTP/", StringComparison.Ordinal))
			{
				fullResponse = "HTTP/1.1 200 OK\r\n" + fullResponse;
			}
			if (!fullResponse.EndsWith("\r\n", StringComparison.Ordinal))
			{
				fullResponse += "\r\n";
			}
			if (fullResponse.IndexOf("Content-Length", StringComparison.Ordinal) < 0)
			{
				fullResponse = fullResponse + "Content-Length: " + respBody[0].Length + "\r\n";
			}
			fullResponse = fullResponse + "\r\n" + respBody[0];
			this.bvf.U(clientId, AsciiBytes.un(fullResponse));
			this.bvf.v(clientId);
			// Only a reply for "/" is followed by bvf.v(false) and bvf.M(); after a 404 these
			// calls are skipped.
			if (!errorpage)
			{
				this.bvf.v(false);
				this.bvf.M();
			}
		}
		
		
		public void SendResponse(string uri_file, string uri_query, string[] respHeaders, string[] respBody)
		{
			if (this.bux != null)
			{
				this.bux.h(uri_file, uri_query, respHeaders, respBody);
			}
		}
		
		
		/// <summary>
		/// These relay methods do nothing when bux is null, apart from the base call in
		/// ForwardStatusText.
		/// </summary>
		public void ForwardLists(string[] message_names, string[] message_values)
		{
			if (this.bux != null)
			{
				this.bux.v(message_names, message_values);
			}
		}
		
		
		public override void ForwardMessage(int code, string status)
		{
			if (this.bux != null)
			{
				this.bux.j(code, status);
			}
		}
		
		
		/// <summary>
		/// server_cert_chars is not passed on; only the header buffer, its length and
		/// client_cert_chars reach bux.
		/// </summary>
		public override void ForwardEvent(string message_header_buffer, int message_header_length, string client_cert_chars, string server_cert_chars)
		{
			if (this.bux != null)
			{
				this.bux.R(message_header_buffer, message_header_length, client_cert_chars);
			}
		}
		
		
		public override void ForwardFlags(string private_extra_info, bool[] isDone)
		{
			if (this.bux != null)
			{
				this.bux.W(private_extra_info, isDone);
			}
		}
		
		
		public override void ForwardStatusText(int code, string text)
		{
			base.ForwardStatusText(code, text);
			if (this.bux != null)
			{
				this.bux.q(code, text);
			}
		}
		
		
		public override void ForwardPair(string first, string second)
		{
			if (this.bux != null)
			{
				this.bux.R(first, second);
			}
		}
		
		
		public override void ForwardRecord(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if (this.bux != null)
			{
				this.bux.n(first, second, third, fourth, fifth, flag);
			}
		}
		
		
		public override void ForwardCode(int code)
		{
			// Only code 1 is relayed; other codes are dropped, as in ForwardBuffer and
			// ForwardCommand.
			if (code == 1 && this.bux != null)
			{
				this.bux.b(code);
			}
		}
		
		
		public override void ForwardBuffer(int code, long position, int length, byte[] buffer)
		{
			if (code == 1 && this.bux != null)
			{
				this.bux.n(code, position, length, buffer);
			}
		}
		
		
		public override void ForwardCommand(int code)
		{
			if (code == 1 && this.bux != null)
			{
				this.bux.J(code);
			}
		}
		
		
		public override void ForwardNote(int code, string text)
		{
			if (this.bux != null)
			{
				this.bux.b(code, text);
			}
		}
		
		
		public override void ForwardTriple(string first, int code, string second)
		{
			if (this.bux != null)
			{
				this.bux.H(first, code, second);
			}
		}
		
		
		public override void ForwardLabel(int code, string first, string second)
		{
			if (this.bux != null)
			{
				this.bux.q(code, first, second);
			}
		}
	}
}
