/*
 * Implements an OAuth client on top of TransferCore: GetAuthorizationHeader chooses a flow from
 * alk and braretec, obtains or refreshes an access token, and returns a "Bearer" header value.
 * Each flow builds a form body and sends it through PostTokenRequest, which parses the JSON reply
 * into the alm list and copies access_token, refresh_token, token_type and expires_in into fields.
 * The alm list is shared: it holds outgoing authorization-URL parameters (ShouldRemember true) and
 * values parsed from replies or redirects (false), and PostTokenRequest and HandleRedirect clear
 * it before refilling it. Browser flows may start an embedded web server, build the authorization
 * URL, launch a browser and loop until HandleRedirect captures the code or token and answers with
 * a generated HTML page. GetSetting exposes named configuration and JWT inspection values, and
 * BeginSession calls ResetState to restore the defaults.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace QueryEngine {
	internal sealed partial class OAuthAuthorizer : TransferCore {

		public string GetAccessToken() { // Token
			string ba = ale;
			
			
			
			
			
			
			return ba;
		} // Token
		
		public void SetAccessToken(string ba) { // Token
			ale = ba;
		} // Token
		
		public void SetAuthorizationCode(string ba) { // Code
			P = ba;
		} // Code
		
		public string GetCodeVerifier() { // Verifier
			string ba = Pn;
			
			
			
			
			
			
			return ba;
		} // Verifier
		
		public void SetCodeVerifier(string ba) { // Verifier
			Pn = ba;
		} // Verifier
		
		public int GetMode() {
			int ba = braretec;
			
			
			
			
			
			
			return ba;
		}
		
		public void SetMode(int ba) {
			braretec = ba;
			// Values outside 0..4 fall back to 0, and GetAuthorizationHeader sends 0 and any
			// unlisted value down the authorization-code path.
			if (braretec < 0 || braretec > 4) {
				braretec = 0;
			}
		}
		
		public void SetRefreshToken(string ba) { // RefreshToken
			aln = ba;
		} // RefreshToken
		
		public void SetTokenType(string ba) { // TokenType
			// The argument must be non-null, because ToLower is called on it directly. Matching is
			// case-insensitive through invariant lowercasing, and any value other than bearer or
			// mac leaves J as it was.
			ba = ba.ToLower(CultureInfo.InvariantCulture);
			if (ba.Equals("bearer")) {
				J = 0;
			}
			else if (ba.Equals("mac")) {
				J = 1;
			}
		} // TokenType
		
		public string GetTokenType() { // TokenType
			string ba;
			// J is 0 or 1 only when SetTokenType set it, and GetAuthorizationHeader rejects any J
			// other than 0.
			switch (J) {
				case 0:
					ba = "Bearer";
					break;
				case 1:
					ba = "MAC";
					break;
				default:
					ba = "Unknown";
					break;
			}
			return ba;
		} // TokenType
		
		public int GetExpiresIn() { // ExpiresIn
			int ba = k;
			
			
			
			
			
			
			return ba;
		} // ExpiresIn
		
		private void SetExpiresIn(string ba) { // ExpiresIn
			// A null or empty string leaves k unchanged. PollForToken also counts k down by the
			// polling interval, so k serves as both the reported lifetime and the polling budget.
			if (! IsEmpty(ba)) {
				k = ParseLeadingInt(ba);
			}
		} // ExpiresIn
		
		public string GetCertificateFile() {
			string ba = Py;
			
			
			
			
			
			
			return ba;
		}
		
		/// <summary>
		/// Py keeps the raw argument for GetCertificateFile. When LocalFileUtil reports true for
		/// it, the file content replaces ba; otherwise ba itself is parsed as JSON text.
		/// </summary>
		public void LoadJwtCertificateFile(string ba) {
			Py = ba;
			FileChunkReader be = null;
			try {
				LocalFileUtil bd = new LocalFileUtil(ba);
				if (bd.T()){
					be = new FileChunkReader(bd);
					byte[] bf = new byte[be.lK()];
					be.b(bf, 0, bf.Length);
					ba = ByteStringHelper.Ak(bf);
				}
				// The parsed document is read through absolute paths under /json, so only
				// top-level private_key and client_email are used.
				JsonReader bg = new JsonReader(null, new object());
				bg.n(true);
				bg.H(true);
				bg.mK(ba);
				string bh = ReadJsonValue(bg, "/json/private_key");
				// A non-empty private_key switches v to 7, clears ami and sets o to "*", so the
				// Certificate that CreateJwt and SignJwt build from (v, amh, ami, o) uses that
				// key.
				if (bh.Length > 0){
					amh = bh;
					v = 7;
					ami = "";
					o = "*";
				}
				// client_email becomes amk, which CreateJwt writes as the iss claim.
				string bi = ReadJsonValue(bg, "/json/client_email");
				if (bi.Length > 0){
					amk = bi;
				}
			}
			catch (Exception bj) {
			}
			finally {
				// Any exception above is swallowed, and fields assigned before the failure keep
				// their new values. The reader is closed here with its own failures ignored.
				if (be != null){
					try {
						be.lf();
					}
					catch (Exception bl) {
					}
				}
			}
		}
		
		/// <summary>
		/// UsesHttps and GetWebServerPort supply the scheme and port used when a redirect URI is
		/// composed for the embedded web server.
		/// </summary>
		public bool UsesHttps() { // UseSSL
			bool ba = alq.eT();
			
			
			
			
			
			
			return ba;
		} // UseSSL
		
		public int GetWebServerPort() { // WebServerPort
			int ba = alq.q();
			
			
			
			
			
			
			return ba;
		} // WebServerPort
		
		public string GetResponseType() { // ResponseType
			string ba = ame;
			
			
			
			
			
			
			return ba;
		} // ResponseType
		
		public void SetResponseType(string ba) { // ResponseType
			ame = ba;
		} // ResponseType
		
		/// <summary>
		/// ams is true after ResetState, and while it is true GetAuthorizationHeader throws 801 if
		/// a flow ends with no access token.
		/// </summary>
		public bool CanRefreshToken() {
			bool ba = ams;
			
			
			
			
			
			
			return ba;
		}
		
		public string GetSuccessPage() { // AuthSuccessResponse
			string ba = alx;
			
			
			
			
			
			
			return ba;
		} // AuthSuccessResponse
		
		public void SetSuccessPage(string ba) { // AuthSuccessResponse
			alx = ba;
		} // AuthSuccessResponse
		
		public string GetFailurePage() { // AuthFailedResponse
			string ba = aly;
			
			
			
			
			
			
			return ba;
		} // AuthFailedResponse
		
		public void SetFailurePage(string ba) { // AuthFailedResponse
			aly = ba;
		} // AuthFailedResponse
		
		/// <summary>
		/// Pd and PC come from the ResponseProductImage and ResponseCompanyImage settings and are
		/// turned into markup only when BuildResultPage needs them.
		/// </summary>
		public string GetProductImageHtml() { // ResponseProductImage
			string ba = LoadImageTag(Pd);
			
			
			
			
			
			
			return ba;
		} // ResponseProductImage
		
		public string GetCompanyImageHtml() { // ResponseCompanyImage
			string ba = LoadImageTag(PC);
			
			
			
			
			
			
			return ba;
		} // ResponseCompanyImage
		
		
		public string LoadImageTag(string ba) {
			// Absolute http or https references go into an img tag unchanged and are never read
			// locally.
			if (ba.StartsWith("http://", StringComparison.Ordinal) || ba.StartsWith("https://", StringComparison.Ordinal)){
				return "<img src=\"" + ba + "\" />";
			}
			else {
				// Local content is read in 64 KiB chunks into a ByteBuffer. The method returns
				// null when LocalFileUtil reports false, and BuildResultPage then concatenates
				// null into the page.
				LocalFileUtil bd = new LocalFileUtil(ba);
				if (bd.T()){
					ByteBuffer be = new ByteBuffer();
					byte[] bf = new byte[65536];
					int bg = 0;
					FileChunkReader bh = null;
					try {
						bh = new FileChunkReader(bd);
						while ((bg = bh.lE(bf)) > 0){
							be.AppendRange(bf, 0, bg);
						}
						bh.lf();
					}
					catch (Exception bi) {
						// Any read failure becomes CertificateException 305 naming the file. lf
						// can run twice on success, and the call in finally ignores its own
						// exceptions.
						throw new CertificateException(305, "Could not read file (" + bd.e() + ").");
					}
					finally {
						if (bh != null){
							try {
								bh.lf();
							}
							catch (Exception bj) {
							}
						}
					}
					// .svg content is returned as text through Ak so it is inlined as markup, and
					// anything else is encoded by ByteStringHelper.k into a data URI declared as
					// PNG, whatever its real format.
					if (ba.EndsWith(".svg", StringComparison.Ordinal)){
						string bk = ByteStringHelper.Ak(be.ToArray());
						return bk;
					}
					else {
						string bl = ByteStringHelper.k(be.ToArray());
						return "<img src=\"data:image/png;base64," + bl + "\" />";
					}
				}
				else {
					return null;
				}
			}
		}
		
		
		/// <summary>
		/// Restores defaults at BeginSession. alh true makes the next browser flow rebuild the
		/// authorization URL, amm 3600 becomes the JWT lifetime added to iat, Z "RS256" is the only
		/// algorithm CreateJwt signs, and ams, amx and alt start true.
		/// </summary>
		private void ResetState() {
			ale = "";
			P = "";
			alf = "";
			alg = "";
			alh = true;
			alm.Clear();
			aln = "";
			alo = "";
			amb = false;
			ama = 0;
			u = 0;
			m.Clear();
			w.Clear();
			q = "https://www.googleapis.com/oauth2/v1/tokeninfo";
			PX = "http://oauth.net/grant_type/device/1.0";
			amy = true;
			amh = "";
			v = 0;
			ami = "";
			o = "*";
			amj = "";
			amk = "";
			aml = "";
			amm = 3600;
			Z = "RS256";
			amg = "";
			amf = "";
			amn = 0;
			amo.ClearItems();
			amp.ClearItems();
			PP = "";
			PM = "";
			Pl = "";
			braretec = 0;
			amd = "";
			ame = "";
			amr = false;
			ams = true;
			amx = true;
			alt = true;
			amu = 0;
			Pn = "";
			Pa = "";
			amv.Clear();
			amw.Clear();
		}
		
		
		/// <summary>
		/// True only when braretec equals ba and alk is 0 or 3, which are the two alk values that
		/// GetAuthorizationHeader routes into the braretec switch.
		/// </summary>
		private bool IsBrowserFlowMode(int ba) {
			return ba == braretec && (alk == 0 || alk == 3);
		}
		
		private static bool IsEmpty(string ba) {
			return ba == null || ba.Length <= 0;
		}
		
		/// <summary>
		/// Returns false when either side is null or empty, so EqualsIgnoreCase("", "") is false.
		/// PollForToken relies on this to stop once the error parameter disappears.
		/// </summary>
		private static bool EqualsIgnoreCase(string ba, string bd) {
			if (!IsEmpty(ba) && !IsEmpty(bd)){
				return ba.ToLower(CultureInfo.InvariantCulture).Equals(bd.ToLower(CultureInfo.InvariantCulture));
			}
			else {
				return false;
			}
		}
		
		
		/// <summary>
		/// Reads only entries with ShouldRemember false, meaning values parsed from the last reply
		/// or redirect, and returns "" when the name is absent.
		/// </summary>
		private string GetParam(string ba) {
			int bd = FindParam(ba, false);
			
			if (bd < 0){
				return "";
			}
			UserCredentials be = (UserCredentials)(alm[bd]);
			
			return be.GetPassword();
		}
		
		/// <summary>
		/// Only the query name is lowercased, and stored names must equal it exactly. The flag
		/// selects request parameters (true) or parsed values (false), and the first match's index
		/// or -1 is returned.
		/// </summary>
		private int FindParam(string ba, bool bd) {
			ba = ba.ToLower(CultureInfo.InvariantCulture);
			for (int be = 0; be < alm.Count; be++){
				UserCredentials bf = (UserCredentials)(alm[be]);
				if (bf.ShouldRemember() == bd && bf.GetUserName().Equals(ba)){
					return be;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// With no state configured in amd, any redirect is accepted. Otherwise the redirect's
		/// state value must match amd ordinally, and HandleRedirect uses this as a loop condition,
		/// so a mismatch means no entries are applied.
		/// </summary>
		private bool IsExpectedState() {
			if (IsEmpty(amd)){
				return true;
			}
			return string.Equals(this.GetParam("state"), amd, StringComparison.Ordinal);
		}
		
		/// <summary>
		/// Empty values are skipped, and a name already present as a request parameter keeps its
		/// first value until alm is cleared. Repeated URL builds without a token request in between
		/// therefore do not replace earlier values.
		/// </summary>
		private void AddRequestParam(string ba, string bd) {
			if (FindParam(ba, true) < 0 && ! IsEmpty(bd)){
				alm.Add(new UserCredentials(ba, bd));
			}
		}
		
		/// <summary>
		/// Windows is assumed unless the platform reports Unix. A Unix system with both
		/// /Applications and /System uses "open", and any other Unix system uses "xdg-open".
		/// </summary>
		private static string GetBrowserCommand() {
			string ba, bd;
			ba = "win";
			if (Environment.OSVersion.Platform == PlatformID.Unix){
				if (Directory.Exists("/Applications") && Directory.Exists("/System")){
					ba = "mac";
				}
				else {
					ba = "linux";
				}
			}
			if (ba.IndexOf("win", StringComparison.Ordinal) >= 0){
				bd = "cmd.exe /C start";
			}
			else if (ba.IndexOf("mac", StringComparison.Ordinal) >= 0){
				bd = "open";
			}
			else {
				bd = "xdg-open";
			}
			return bd;
		}
		
		/// <summary>
		/// ba is the browser command and bd the URL. be selects waiting for the process and
		/// checking its stderr, and bf is passed as CreateNoWindow.
		/// </summary>
		private static void LaunchBrowser(string ba, string bd, bool be, bool bf) {
			string bg;
			bg = "win";
			if (Environment.OSVersion.Platform == PlatformID.Unix){
				if (Directory.Exists("/Applications") && Directory.Exists("/System")){
					bg = "mac";
				}
				else {
					bg = "linux";
				}
			}
			try {
				if (bg.IndexOf("win", StringComparison.Ordinal) >= 0){
					// The caret is escaped first so the carets added for &, |, < and > are not
					// doubled. This keeps cmd.exe from treating query separators in the URL as
					// command operators.
					bd = bd.Replace("^", "^^").Replace("&", "^&").Replace("|", "^|");
					bd = bd.Replace("<", "^<").Replace(">", "^>");
				}
				// Command and URL are joined and then split at the first space. For example
				// "cmd.exe /C start" gives FileName "cmd.exe" and Arguments " /C start <url>", so
				// a command whose program path contains a space would be cut inside the path.
				ba = ba + " " + bd;
				bd = ba.Substring(ba.IndexOf(' '));
				ba = ba.Substring(0, ba.IndexOf(' '));
				// The waiting path runs without the shell from the system directory. It collects
				// stderr lines through ErrorCollector and throws a plain Exception carrying them
				// if any were written.
				if (be){
					OAuthAuthorizer.ErrorCollector bh = new OAuthAuthorizer.ErrorCollector();
					Process bi = new Process();
					bh.y = new StringBuilder();
					bi.StartInfo.WorkingDirectory = Environment.SystemDirectory;
					bi.StartInfo.UseShellExecute = false;
					bi.StartInfo.FileName = ba;
					bi.StartInfo.CreateNoWindow = bf;
					bi.StartInfo.RedirectStandardError = true;
					bi.StartInfo.Arguments = bd;
					bi.ErrorDataReceived += new DataReceivedEventHandler(bh.OnErrorDataReceived);
					bi.Start();
					bi.BeginErrorReadLine();
					bi.WaitForExit();
					bi.Close();
					if (bh.y.ToString() != ""){
						throw new Exception(bh.y.ToString());
					}
				}
				else {
					// Without waiting, the process starts and its outcome is not observed.
					Process.Start(ba, bd);
				}
			}
			catch (IOException bj) {
				// Only IOException is wrapped in CertificateException; the stderr Exception and
				// other failures propagate unchanged.
				throw new CertificateException(bj);
			}
		}
		
		/// <summary>
		/// Appends each piece produced by LineReader for separator bd to the caller's list without
		/// clearing it first.
		/// </summary>
		private void SplitInto(string ba, string bd, StringList be) {
			LineReader bf = new LineReader(ba, bd, false);
			while (bf.I()){
				be.AddItem(bf.M());
			}
		}
		
		/// <summary>
		/// Calls h() repeatedly until CancelOperation sets amb or the comparison of the DateUtils
		/// deadline built from ba against the current DateUtils value stops being positive.
		/// </summary>
		private void WaitInterval(int ba) {
			DateUtils bd = new DateUtils().B(ba);
			while (! amb && bd.n(DateUtils.B()) > 0){
				h();
			}
		}
		
		/// <summary>
		/// Starts the device flow. ali and X must be set; the reply's device_code goes into P,
		/// expires_in into k and interval into alz. An error in the reply throws because
		/// PostTokenRequest is called with true.
		/// </summary>
		private void RequestDeviceCode() {
			if (IsEmpty(ali)){
				throw new CertificateException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(this.X)){
				throw new CertificateException(802, "The ServerAuthURL property must be set before calling this method.");
			}
			PemLineBuffer ba = new PemLineBuffer();
			ba.d("client_id=");
			ba.di(ali);
			if (! IsEmpty(alf)){
				ba.d("&scope=");
				ba.di(alf);
			}
			// This reply replaces alm, so user_code, verification_url or verification_uri can be
			// read afterwards by GetSetting("DeviceUserCode") and BuildAuthorizationUrl.
			PostTokenRequest(this.X, ba.g(), true);
			P = this.GetParam("device_code");
			SetExpiresIn(this.GetParam("expires_in"));
			string bd = this.GetParam("interval");
			if (! IsEmpty(bd)){
				alz = ParseLeadingInt(bd);
			}
		}
		
		/// <summary>
		/// Polls the token endpoint with the device code held in P until a token arrives, the
		/// server reports something other than authorization_pending, k is used up or the operation
		/// is cancelled.
		/// </summary>
		private void PollForToken() { // PollingRequest
			if (IsEmpty(ali)){
				throw new CertificateException(803, "The ClientId property must be set before calling this method.");
			}
			if (IsEmpty(alp)){
				throw new CertificateException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			if (IsEmpty(P)){
				throw new CertificateException(809, "No AuthorizationCode specified. Call GetAuthorizationURL first to populate AuthorizationCode automatically.");
			}
			PemLineBuffer ba = new PemLineBuffer();
			ba.d("code=");
			ba.di(P);
			ba.d("&client_id=");
			ba.di(ali);
			if (! IsEmpty(all)){
				ba.d("&client_secret=");
				ba.di(all);
			}
			ba.d("&grant_type=");
			ba.d(PX);
			// Seeded with authorization_pending so the loop runs at least once, and so that a k
			// already at or below 0 ends with CertificateException 811 "Error:
			// authorization_pending".
			string bd = "authorization_pending";
			while (! amb && k > 0 && IsEmpty(ale) && EqualsIgnoreCase(bd, "authorization_pending")){
				WaitInterval(alz);
				// Example: k 600 and alz 5 allow at most 120 polls. With alz 0 the count never
				// drops, and only a token, another error or cancellation ends the loop.
				k -= alz;
				// Passing false keeps server errors from throwing here. PostTokenRequest clears
				// alm first, so GetParam("error") always reads the latest reply.
				PostTokenRequest(alp, ba.g(), false);
				bd = this.GetParam("error");
			}
			// A reply carrying a token and no error leaves bd empty. Any other remaining error,
			// such as a non-pending code or a pending code when k ran out, throws 811.
			if (! IsEmpty(bd)){
				throw new CertificateException(811, "Error: " + bd);
			}
		} // PollingRequest
		
		/// <summary>
		/// ba true builds a refresh request from aln, false exchanges the code in P. The
		/// client-credentials flow (alk 4) skips the client id and code checks and posts the
		/// assertion held in amf.
		/// </summary>
		private void RequestToken(bool ba) { // TokenRequest
			if (alk != 4){
				if (IsEmpty(ali)){
					throw new CertificateException(803, "The ClientId property must be set before calling this method.");
				}
				if (! ba && IsEmpty(P)){
					throw new CertificateException(809, "No AuthorizationCode specified.");
				}
			}
			if (IsEmpty(alp)){
				throw new CertificateException(810, "The ServerTokenURL property must be set before calling this method.");
			}
			PemLineBuffer bd = new PemLineBuffer();
			// For alk 4, amn 1 sends a client-credentials grant with a client assertion, and amn 0
			// sends a JWT bearer grant with amf as the assertion. Any other amn leaves the body
			// empty apart from the form variables appended below.
			if (alk == 4){
				if (amn == 1){
					bd.d("scope=");
					bd.di(alf);
					bd.d("&client_id=");
					bd.di(ali);
					bd.d("&client_assertion_type=");
					bd.di("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
					bd.d("&client_assertion=");
					bd.di(amf);
					bd.d("&grant_type=client_credentials");
				}
				else if (amn == 0){
					bd.d("grant_type=");
					bd.di("urn:ietf:params:oauth:grant-type:jwt-bearer");
					bd.d("&assertion=");
					bd.di(amf);
				}
			}
			else {
				if (ba){
					bd.d("refresh_token=");
					bd.di(aln);
				}
				else {
					bd.d("code=");
					bd.di(P);
					// redirect_uri is sent when one is set, or as an empty value when amq
					// (IncludeEmptyRedirectURI) is true.
					if (alo.Length > 0 || amq){
						bd.d("&redirect_uri=");
						bd.di(alo);
					}
				}
				// When amt is 1, the client id and secret go to UC and UU with UD(0) instead of
				// the body.
				if (amt == 1){
					UD(0);
					UC(ali);
					UU(all);
				}
				else {
					bd.d("&client_id=");
					bd.di(ali);
					if (! IsEmpty(all)){
						bd.d("&client_secret=");
						bd.di(all);
					}
					else if (amn == 1 && ! ByteStringHelper.AN(amh)){
						string be = "";
						try {
							be = CreateJwt();
						}
						catch (Exception bf) {
						}
						if (be.Length > 0){
							amf = be;
							bd.d("&client_assertion_type=");
							bd.di("urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
							bd.d("&client_assertion=");
							bd.di(be);
						}
					}
				}
				// Uses the same condition BuildAuthorizationUrl used to add a code_challenge, so
				// Pn is the verifier created there, or the value set through PKCEVerifier. It is
				// sent on refresh requests too.
				if (braretec == 0 && amu != 0){
					bd.d("&code_verifier=");
					bd.di(Pn);
				}
				bd.d("&grant_type=" + (ba ? "refresh_token" : "authorization_code"));
			}
			// When an Office 365 capability and API version are configured but no resource is set,
			// the discovery resource is added so the first token can query discovery.
			if (! IsEmpty(this.PP) && ! IsEmpty(PM) && IsEmpty(GetResource())){
				SetResource("https://api.office.com/discovery/");
			}
			for (int bg = 0; bg < amo.Count(); bg++){
				bd.d("&");
				bd.d(amo.GetItem(bg));
				bd.d("=");
				bd.di(amp.GetItem(bg));
			}
			// Form variables from the amo/amp lists are appended by index, so both lists must stay
			// the same length.
			PostTokenRequest(alp, bd.g(), true);
			// Discovery runs only after a code exchange, never after a refresh. The
			// RequestToken(true) it makes therefore cannot start discovery again.
			if (! ba && ! IsEmpty(ale) && ! IsEmpty(this.PP) && ! IsEmpty(PM)){
				DiscoverOffice365Service();
			}
		} // TokenRequest
		
		/// <summary>
		/// Queries the Office 365 discovery endpoint with the current token. It picks the first
		/// entry whose capability and API version match PP and PM, stores its endpoint in Pl, and
		/// refreshes the token for that service's resource id.
		/// </summary>
		private void DiscoverOffice365Service() {
			CertificateException ba = null;
			string bd = f();
			string be = null;
			try {
				// X receives a temporary Bearer value for this request, and the earlier f() result
				// is handed back to X in finally even when the request throws.
				c();
				X("Bearer " + ByteStringHelper.F(3, ale));
				CM("https://api.office.com/discovery/v2.0/me/services");
				CT(1);
			}
			catch (CertificateException bf) {
				ba = bf;
			}
			finally {
				X(bd);
			}
			string bg = CharsetUtil.d(Ao());
			int bh, bi;
			string bj, bl, bm;
			// A transport failure is rethrown immediately only when there is no response body.
			// Otherwise the body is parsed first and the failure rethrown afterwards.
			if (ba != null && IsEmpty(bg)){
				throw ba;
			}
			bg = bg.Trim();
			if (bg.StartsWith("{", StringComparison.Ordinal)){
				alv.d();
				alv.n(true);
				alv.H(true);
				alv.mK(bg);
				bj = "/json/value";
				if (alv.mj(bj)){
					alv.mI(bj);
					bh = alv.jp();
					// Entries are addressed with 1-based indexes, so a count of 3 visits
					// /json/value/[1] to /json/value/[3].
					for (bi = 1; bi <= bh; bi++){
						bm = bj + "/[" + bi + "]";
						alv.mI(bm);
						bl = this.GetDiscoveryValue("capability");
						string bn = this.GetDiscoveryValue("serviceApiVersion");
						// The cursor stays on the current entry because GetDiscoveryValue returns
						// to the parent after each read.
						if (ByteStringHelper.CD(bl, this.PP) && ByteStringHelper.CD(bn, PM)){
							this.Pl = this.GetDiscoveryValue("serviceEndpointUri");
							be = this.GetDiscoveryValue("serviceResourceId");
							break;
						}
					}
				}
			}
			else {
				throw new CertificateException(811, "Unexpected response: " + bg);
			}
			if (ba != null){
				throw ba;
			}
			// SetResource replaces or adds the resource form variable, and RequestToken(true) uses
			// the refresh token to obtain a token for that service. No match throws 812.
			if (! IsEmpty(be)){
				SetResource(be);
				RequestToken(true);
			}
			else {
				throw new CertificateException(812, "An Office 365 service matching the specified capability and API version could not be found.");
			}
		}
		
		/// <summary>
		/// Moves into child ba of the current alv node, reads its text and steps back with "..", so
		/// consecutive calls read siblings. A missing child yields "".
		/// </summary>
		private string GetDiscoveryValue(string ba) {
			string bd = "";
			if (alv.mj(ba)){
				alv.mI(ba);
				bd = alv.jh();
				alv.mI("..");
			}
			return bd;
		}
		
		/// <summary>
		/// ba is the endpoint, bd the form body and be whether errors throw. The reply's top-level
		/// JSON members replace alm, and the known token fields are copied into their setters.
		/// </summary>
		private void PostTokenRequest(string ba, string bd, bool be) { // TokenRequest
			CertificateException bf = null;
			try {
				CI(ByteStringHelper.AU(bd));
				CH("application/x-www-form-urlencoded");
				CM(ba);
				CT(2);
			}
			catch (CertificateException bg) {
				bf = bg;
			}
			// The body is read even after a transport exception, because error replies carry the
			// error and error_description members the callers need.
			string bh = CharsetUtil.d(Ao());
			XmlNode bi;
			int bj;
			UserCredentials bl;
			string bm;
			string[] bn;
			if (bf != null && IsEmpty(bh)){
				throw bf;
			}
			// alm is cleared only after the empty-body case was thrown, so a failure without a
			// body leaves the previous contents in place.
			alm.Clear();
			bh = bh.Trim();
			if (bh.StartsWith("{", StringComparison.Ordinal)){
				alv.d();
				alv.n(true);
				alv.H(true);
				alv.mK(bh);
				alv.mI("/");
				// Only direct children of the root become entries, so nested objects are stored as
				// whatever text yX returns for them.
				bi = alv.bfu.yw();
				while (bi != null){
					alm.Add(new UserCredentials(bi.yb(), bi.yX(), false));
					bi = bi.yK();
				}
			}
			else {
				throw new CertificateException(811, "Unexpected response: " + bh);
			}
			for (bj = 0; bj < alm.Count; bj++){
				bl = (UserCredentials)(alm[bj]);
				if (! bl.ShouldRemember()){
					bm = bl.GetUserName().ToLower(CultureInfo.InvariantCulture);
					if (bm.Equals("access_token")){
						SetAccessToken(bl.GetPassword());
						// A token with three dot-separated parts whose middle part passes the AL
						// check is treated as a JWT, and its payload is decoded for the JWTPayload
						// and JWTX* settings.
						bn = ByteStringHelper.H(ale, ".");
						if (bn.Length == 3 && ByteStringHelper.AL(ByteStringHelper.Ae(bn[1]))){
							// Padding restores the segment length to a multiple of 4. A
							// 22-character segment gets "==" to become 24, and a 23-character one
							// gets "=".
							if (bn[1].Length % 4 == 2){
								string[] bo = bn;
								bn[1] = bo[1] + "==";
							}
							else if (bn[1].Length % 4 == 3){
								string[] bp = bn;
								bn[1] = bp[1] + "=";
							}
							// A payload that fails to decode skips only the rest of this entry.
							// The access token itself is already stored.
							try {
								amg = ByteStringHelper.Aw(ByteStringHelper.B(bn[1]));
							}
							catch (Exception) {
								continue;
							}
							alw.d();
							alw.n(true);
							alw.H(true);
							alw.mK(amg);
						}
					}
					else if (bm.Equals("refresh_token")){
						SetRefreshToken(bl.GetPassword());
					}
					else if (bm.Equals("token_type")){
						SetTokenType(bl.GetPassword());
					}
					else if (bm.Equals("expires_in")){
						SetExpiresIn(bl.GetPassword());
					}
				}
			}
			// With be true, the transport exception is thrown only now, after any token fields in
			// the body were stored. A server error value then throws 811, with its description
			// included only when braretec is 4.
			if (be){
				if (bf != null){
					throw bf;
				}
				string br = this.GetParam("error");
				if (! IsEmpty(br)){
					if (braretec == 4){
						string bs = this.GetParam("error_description");
						throw new CertificateException(811, "Error: " + br + (bs.Length > 0 ? ", description: " + bs : ""));
					}
					else {
						throw new CertificateException(811, "Error: " + br);
					}
				}
			}
		} // TokenRequest
		
		/// <summary>
		/// ba true allows an already known code when no embedded server is running. bd true forces
		/// the embedded server to start even when a redirect URI is set.
		/// </summary>
		private void AuthorizeInBrowser(bool ba, bool bd) { // GetOAuthAuth
			if (! IsLaunchBrowserAllowed()){
				throw new CertificateException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			if (IsEmpty(alo) || bd){ // localhost Redirect URI is required, this handles it if the user does not provide one.
				if (! ((EmbeddedWebServer)alq).yi()){
					StartWebServer(); // startWebServer
				}
				if (IsEmpty(alo)){
					alo = (UsesHttps() ? "https" : "http") + "://" + alu + ":" + alq.q();;
				}
			}
			// alh false means an AuthorizationURL set through GetSetting is used as given. It is
			// reset to true so only that one launch skips rebuilding.
			if (alh){
				alg = BuildAuthorizationUrl(); // buildAuthorizationURL
			}
			alh = true;
			string[] bf, bg;
			bf = new string[1];
			bf[0] = GetBrowserCommand();
			// Mode 3 blanks the command so no browser starts, while the embedded server still
			// waits for the redirect.
			if (alk == 3){
				bf[0] = ""; //Don't launch a browser.
			}
			bg = new string[1];
			bg[0] = alg;
			// One-element arrays let the event handler replace the URL and the browser command,
			// and whatever they hold on return is used. An empty command suppresses the launch.
			NotifyBrowserLaunch(bg, bf);
			alg = bg[0];
			if (! IsEmpty(bf[0])){ // If the default browser wasn't overridden, open it.
				UH("Launching a browser with the authorization URL: " + alg);
				LaunchBrowser(bf[0], alg, true, amy);
			}
			if (((EmbeddedWebServer)alq).yi()){
				alq.lr(true);
				// The deadline is set only when ama, the BrowserResponseTimeout setting, is
				// positive. Otherwise the loop waits until the server loop ends or the operation
				// is cancelled.
				if (ama > 0){
					u = ArrayCopy.F() + ama * pa;
				}
				// In the shown code alq.lr(false) is called here on cancellation and timeout, and
				// by HandleRedirect after it answers a request for "/".
				while (alq.O() && ! amb){
					h();
					alq.h();
					if (amb){
						alq.lr(false);
					}
					if (ama > 0 && ArrayCopy.F() > u){
						alq.lr(false);
						StopWebServer(); // stopWebServer
						throw new CertificateException(201, "Timeout.");
					}
				}
				// The server stays running for later flows only when als (ReUseWebServer) is true.
				if (! als){
					StopWebServer(); // stopWebServer
				}
			}
			else {
				// Without a running embedded server nothing can capture the code, so unless ba
				// allows it the method throws 809.
				if (! ba){
					throw new CertificateException(809, "The AuthorizationCode property must be set before calling this method.");
				}
			}
		} // GetOAuthAuth
		
		/// <summary>
		/// An existing access token ends the call before any request. The browser runs only when no
		/// code is known, and the code is then exchanged.
		/// </summary>
		private void AuthorizeWithCode() { // GetAuthorizationCode
			if (! IsEmpty(ale)){
				return;
			}
			if (IsEmpty(P)){
				AuthorizeInBrowser(false, false);
			}
			RequestToken(false);
		} // GetAuthorizationCode
		
		/// <summary>
		/// Never launches a browser. With no code it throws 809 so the caller can read
		/// AuthorizationURL, supply the code and call again.
		/// </summary>
		private void AuthorizeImplicit() {
			if (! IsEmpty(ale)){
				return;
			}
			if (IsEmpty(P)){
				// Unlike AuthorizeInBrowser, the URL is rebuilt here only when alh is false, which
				// is after AuthorizationURL was set to a non-empty value.
				if (! alh){
					alg = BuildAuthorizationUrl(); // buildAuthorizationURL
				}
				alh = true;
				throw new CertificateException(809, "The AuthorizationCode property must be set before calling this method.");
			}
			RequestToken(false);
		}
		
		/// <summary>
		/// A CreateJwt failure propagates from here, unlike the assertion built inside
		/// RequestToken, which is dropped on failure.
		/// </summary>
		private void AuthorizeClientCredentials() { // ClientCredentials
			if (! IsEmpty(ale)){
				return;
			}
			amf = CreateJwt();
			RequestToken(false);
		} // ClientCredentials
		
		/// <summary>
		/// Builds header.payload.signature. iss falls back from amk to ali and sub from amj to ali
		/// when amn is 1 and AN reports them.
		/// </summary>
		private string CreateJwt() { // GenerateJWT
			string ba = amk;
			string bd = amj;
			if (amn == 1){
				if (ByteStringHelper.AN(ba)){
					ba = ali;
				}
				if (ByteStringHelper.AN(bd)){
					bd = ali;
				}
			}
			string be = "";
			PemWriter bf = new PemWriter();
			BeginJsonObject(bf);
			AppendJsonField("typ", "JWT", bf);
			AppendJsonField("alg", Z, bf);
			// Only the amn 1 variant adds x5t, taken from the configured certificate's serial text
			// through AB and e.
			if (amn == 1){
				Certificate bg = new Certificate(v, amh, ami, o);
				AppendJsonField("x5t", ByteStringHelper.e(ByteStringHelper.AB(bg.GetSerialText())), bf);
			}
			EndJsonObject(bf);
			be = ByteStringHelper.F(14, bf.e());
			// iat is the DateUtils value divided by 1000. With the default amm of 3600, an iat of
			// 1000 gives an exp of 4600.
			long bh = DateUtils.B().d() / 1000;
			bf = new PemWriter();
			BeginJsonObject(bf);
			AppendJsonField("iss", ba, bf);
			AppendJsonField("scope", alf, bf);
			AppendJsonField("aud", aml, bf);
			AppendJsonField("iat", bh, bf);
			AppendJsonField("exp", bh + amm, bf);
			AppendJsonField("sub", bd, bf);
			EndJsonObject(bf);
			be += "." + ByteStringHelper.F(14, bf.e());
			// The signing input is the header.payload text built so far. Any Z other than RS256,
			// including an empty one, throws 814.
			if (! IsEmpty(Z) && ByteStringHelper.CD(Z, "RS256")){
				be += "." + ByteStringHelper.Ak(ByteStringHelper.k(14, SignJwt(be, v, amh, ami, o)));
			}
			else {
				throw new CertificateException(814, "Invalid JWT signature algorithm.");
			}
			string bi = be;
			return bi;
		} // GenerateJWT
		
		/// <summary>
		/// Works like AuthorizeInBrowser, but starts the server only when no redirect URI is set.
		/// It never requires a known code when no server runs.
		/// </summary>
		private void AuthorizeClientLogin() { // ClientLoginRequest
			if (! IsEmpty(ale)){
				return;
			}
			if (! IsLaunchBrowserAllowed()){
				throw new CertificateException(816, "AllowLaunchBrowser is false, launch browser failed.");
			}
			if (IsEmpty(alo)){ // embedded Redirect URI is required, this handles it if the user does not provide one.
				if (! ((EmbeddedWebServer)alq).yi()){
					StartWebServer(); // startWebServer
				}
				alo = (UsesHttps() ? "https" : "http") + "://" + alu + ":" + alq.q();;
			}
			if (alh){
				alg = BuildAuthorizationUrl(); // buildAuthorizationURL
			}
			alh = true;
			string[] ba, bd;
			ba = new string[1];
			ba[0] = GetBrowserCommand();
			if (alk == 3){
				ba[0] = ""; //Don't launch a browser.
			}
			bd = new string[1];
			bd[0] = alg;
			NotifyBrowserLaunch(bd, ba);
			alg = bd[0];
			if (! IsEmpty(ba[0])){ // If the default browser wasn't overridden, open it.
				UH("Launching a browser with the authorization URL: " + alg);
				// Passing false launches the browser without waiting and without checking stderr.
				LaunchBrowser(ba[0], alg, false, amy);
			}
			if (((EmbeddedWebServer)alq).yi()){ // Watch for the embedded response.
				alq.lr(true);
				if (ama > 0){
					u = ArrayCopy.F() + ama * pa;
				}
				while (alq.O() && ! amb){
					h();
					alq.h();
					if (amb){
						alq.lr(false);
					}
					if (ama > 0 && ArrayCopy.F() > u){
						alq.lr(false);
						StopWebServer(); // stopWebServer
						throw new CertificateException(201, "Timeout.");
					}
				}
				if (! als){
					StopWebServer(); // stopWebServer
				}
			}
		} // ClientLoginRequest
		
		/// <summary>
		/// With alj (Username) set, client_id is ali and username is alj. Otherwise ali itself is
		/// sent as the username. The password is always all.
		/// </summary>
		private void RequestPasswordGrant() { // PasswordGrantRequest
			PemLineBuffer ba = new PemLineBuffer();
			ba.d("grant_type=password");
			if (alj.Length > 0){
				ba.d("&client_id=");
				ba.di(ali);
				ba.d("&username=");
				ba.di(alj);
			}
			else {
				ba.d("&username=");
				ba.di(ali);
			}
			ba.d("&password=");
			ba.di(all);
			if (alf.Length > 0){
				ba.d("&scope=");
				ba.di(alf);
			}
			for (int bd = 0; bd < amo.Count(); bd++){
				ba.d("&");
				ba.d(amo.GetItem(bd));
				ba.d("=");
				ba.di(amp.GetItem(bd));
			}
			// UC and UU get the same user and password for the request and are reset to "" in
			// finally, even when the request throws.
			try {
				UC(alj.Length > 0 ? alj : ali);
				UU(all);
				PostTokenRequest(alp, ba.g(), true);
			}
			finally {
				UC("");
				UU("");
			}
		} // PasswordGrantRequest
		
		/// <summary>
		/// Sends a client-credentials grant.
		/// </summary>
		private void RequestClientCredentialsGrant() { // NativeAppGrantRequest
			PemLineBuffer ba = new PemLineBuffer();
			ba.d("grant_type=client_credentials");
			if (alf.Length > 0){
				ba.d("&scope=");
				ba.di(alf);
			}
			for (int bd = 0; bd < amo.Count(); bd++){
				ba.d("&");
				ba.d(amo.GetItem(bd));
				ba.d("=");
				ba.di(amp.GetItem(bd));
			}
			try {
				// amz (IncludeClientCredsInBody) puts the id and secret in the body after the form
				// variables; otherwise they go to UC and UU. Both are cleared in finally either
				// way.
				if (amz){
					ba.d("&client_id=");
					ba.di(ali);
					ba.d("&client_secret=");
					ba.di(all);
				}
				else {
					UC(ali);
					UU(all);
				}
				PostTokenRequest(alp, ba.g(), true);
			}
			finally {
				UC("");
				UU("");
			}
		} // NativeAppGrantRequest
		
		/// <summary>
		/// The URL is built first; with braretec 4 it is the admin-consent URL. alh is held false
		/// so AuthorizeInBrowser keeps that URL, and bd true forces the embedded server to start.
		/// </summary>
		private void RequestAdminConsent() { // ReadTenantInformation
			alg = BuildAuthorizationUrl();
			bool ba = alh;
			try {
				alh = false;
				AuthorizeInBrowser(false, true);
			}
			finally {
				alh = ba;
			}
			// PV is filled only by HandleRedirect when braretec is 4, so an empty tenant after the
			// wait throws 812. GetAuthorizationHeader then returns "" instead of a header.
			if (PV.Length == 0){
				throw new CertificateException(812, "Failed to get tenant");
			}
		} // ReadTenantInformation
		
		/// <summary>
		/// Builds a Certificate from store type, store, password and subject and signs the UTF-8
		/// bytes from AU with sha256. Any failure becomes 815 with the inner message from
		/// CertificateException.T.
		/// </summary>
		private static byte[] SignJwt(string ba, int bd, string be, string bf, string bg) {
			byte[] bh = null;
			try {
				Certificate bi = new Certificate(bd, be, bf, bg);
				bh = CryptoHelper.SignData(ChainValidator.B(bi), ByteStringHelper.AU(ba), "sha256");
			}
			catch (Exception bj) {
				throw new CertificateException(bj, 815, "The JWT signature operation failed: " + CertificateException.T(bj));
			}
			return bh;
		}
		
		/// <summary>
		/// Skips null values and empty strings, which drops an empty scope or aud claim. Each
		/// written field ends with a comma for EndJsonObject to remove.
		/// </summary>
		private static void AppendJsonField(string ba, object bd, PemWriter be) {
			if (bd != null && (! (bd is string) || ! "".Equals(bd))){
				be.ta("\"").ta(ba).ta("\":");
				// Strings are quoted and other values are written through ToString, so ("exp",
				// 4600L) becomes "exp":4600, without quotes.
				if (bd is string){
					be.ta("\"");
				}
				be.ta(EscapeJson(bd == null ? "" : bd.ToString()));
				if (bd is string){
					be.ta("\"");
				}
				be.ta(",");
			}
		}
		
		private static void BeginJsonObject(PemWriter ba) {
			ba.ta("{");
		}
		
		/// <summary>
		/// The check on the last written character removes the trailing comma, so
		/// {"typ":"JWT","alg":"RS256", closes as {"typ":"JWT","alg":"RS256"}. An object with no
		/// fields becomes {}.
		/// </summary>
		private static void EndJsonObject(PemWriter ba) {
			if (ba.Q() > 0 && ba.T(ba.Q() - 1) == ','){
				ba.p(ba.Q() - 1);
			}
			ba.ta("}");
		}
		
		/// <summary>
		/// Escapes quote, backslash, forward slash, newline, carriage return, tab, backspace (8)
		/// and form feed (12). Other control characters pass through unchanged.
		/// </summary>
		private static string EscapeJson(string ba) {
			string bd = "";
			for (int be = 0; be < ba.Length; be++){
				char bf = ba[be];
				if (bf == '"'){
					bd += "\\\"";
				}
				else if (bf == '\n'){
					bd += "\\n";
				}
				else if (bf == '\r'){
					bd += "\\r";
				}
				else if (bf == '\t'){
					bd += "\\t";
				}
				else if (bf == 8){
					bd += "\\b";
				}
				else if (bf == (char) 12){
					bd += "\\f";
				}
				else if (bf == '/'){
					bd += "\\/";
				}
				else if (bf == '\\'){
					bd += "\\\\";
				}
				else {
					bd += bf;
				}
			}
			return bd;
		}
		
		/// <summary>
		/// Returns "" when the path is missing or reading throws, so callers can test Length
		/// instead of catching exceptions.
		/// </summary>
		private static string ReadJsonValue(JsonReader ba, string bd) {
			try {
				if (ba.mj(bd)){
					ba.mI(bd);
					return ba.jh();
				}
			}
			catch (Exception be) {
			}
			return "";
		}
		
		/// <summary>
		/// Translates between the setting's RSA-SHA256 spelling and the stored RS256. Other names
		/// pass through unchanged in both directions.
		/// </summary>
		private string GetSignatureAlgorithm() {
			if (EqualsIgnoreCase(Z, "RS256")){
				return "RSA-SHA256";
			}
			else {
				return Z;
			}
		}
		
		private void SetSignatureAlgorithm(string ba) {
			if (EqualsIgnoreCase(ba, "RSA-SHA256")){
				Z = "RS256";
			}
			else {
				Z = ba;
			}
		}
		
		/// <summary>
		/// A first call with no code in P builds the URL, which for alk 2 performs the device-code
		/// request and fills P, and then throws 809 anyway. A second call finds P set and polls.
		/// </summary>
		private void AuthorizeDevice() {
			if (! IsEmpty(ale)){
				return;
			}
			if (IsEmpty(P)){
				alg = BuildAuthorizationUrl(); // buildAuthorizationURL
				throw new CertificateException(809, "DeviceUserCode must be set before calling this method.");
			}
			PollForToken();
		}
		
		/// <summary>
		/// Keeps amo and amp parallel by index. An existing resource entry is updated through
		/// InsertItem at its index, and a missing one is appended to both lists.
		/// </summary>
		private void SetResource(string ba) { // updateResource
			int bd = amo.IndexOfItem("resource");
			if (bd > -1){
				amp.InsertItem(bd, ba);
			}
			else {
				amo.AddItem("resource");
				amp.AddItem(ba);
			}
		}
		
		private string GetResource() { // getResource
			int ba = amo.IndexOfItem("resource");
			if (ba > -1){
				return amp.GetItem(ba);
			}
			else {
				return "";
			}
		}
		
		/// <summary>
		/// Pn is overwritten on every call. e's output is cut at the first '=' and has '+' and '/'
		/// mapped to '-' and '_'.
		/// </summary>
		private string CreateCodeChallenge() {
			Pn = ByteStringHelper.e(CryptoHelper.GenerateRandomBytes(32));
			Pn = ByteStringHelper.H(Pn, "=")[0];
			Pn = Pn.Replace("+", "-");
			Pn = Pn.Replace("/", "_");
			string ba;
			// amu 1 sends the verifier itself. amu 2 sends the SHA256 of AJ(Pn) encoded the same
			// way, or "" if hashing throws. Any other amu returns "", and AddRequestParam then
			// omits code_challenge.
			if (amu == 1){
				return Pn;
			}
			else if (amu == 2){
				ba = "";
				try {
					byte[] bd = CryptoHelper.ComputeHashBytes("SHA256", ByteStringHelper.AJ(Pn));
					ba = ByteStringHelper.e(bd);
					ba = ByteStringHelper.H(ba, "=")[0];
					ba = ba.Replace("+", "-").Replace("/", "_");
				}
				catch (Exception be) {
				}
				return ba;
			}
			else {
				return "";
			}
		}
		
		/// <summary>
		/// amb is cleared first so an earlier cancellation does not end this call's loops at once.
		/// Each flow method returns early when an access token is already set.
		/// </summary>
		public string GetAuthorizationHeader() {
			amb = false;
			// A stored refresh token always causes a refresh, even when an access token is
			// present.
			if (IsEmpty(aln)){ // New token needed.
				switch (alk){
					case 0: // Authorization Code Grant
					case 3:
					switch (braretec){
						case 0: // OAuth2
						default:
						AuthorizeWithCode(); // getAuthorizationCode
						break;
						case 1: // ClientLogin
						AuthorizeClientLogin(); // clientLoginRequest
						break;
						case 2: // ResourceOwner
						RequestPasswordGrant(); // passwordGrantRequest
						break;
						case 3: // NativeApp
						RequestClientCredentialsGrant(); // nativeAppGrantRequet
						break;
						case 4: // Microsoft 365
						RequestAdminConsent(); // readTenantInformation
						return "";
					}
					break;
					case 1:
					AuthorizeImplicit();
					break;
					case 2:
					AuthorizeDevice();
					break;
					case 4: // Client Credentials Grant
					AuthorizeClientCredentials(); // clientCredentials
					break;
				}
			}
			else {
				RequestToken(true); // tokenRequest
			}
			// Both checks apply to every path that reaches them, including refresh. Only a
			// non-empty Bearer token (J 0) passes.
			if (CanRefreshToken() && IsEmpty(ale)){
				throw new CertificateException(801, "The server did not return an access token.");
			}
			if (J != 0){
				throw new CertificateException(806, "Unsupported token type. Only the Bearer token type is allowed.");
			}
			// With amx (EncodeBearerToken) true, the token is passed through ByteStringHelper.F(3,
			// ...) before it is prefixed.
			string bd = "Bearer " + (amx ? ByteStringHelper.F(3, ale) : ale); // encodeToken
			return bd;
		} // buildAuthorizationHeader
		
		/// <summary>
		/// Request parameters are added to alm and every remembered entry is emitted as
		/// name=value&amp;. The final '&amp;' is dropped, so with no entries the separator
		/// character written just before is dropped instead.
		/// </summary>
		public string BuildAuthorizationUrl() {
			if (IsEmpty(ali)){
				throw new CertificateException(803, "The ClientId property must be set before calling this method.");
			}
			PemLineBuffer ba = new PemLineBuffer();
			// Mode 4 uses the fixed admin-consent endpoint and ignores X, scope, response type and
			// PKCE.
			if (braretec == 4){//Microsoft 365
				ba.F("https://login.microsoftonline.com/common/adminconsent?");
				AddRequestParam("client_id", ali);
				AddRequestParam("redirect_uri", alo);
				AddRequestParam("state", amd);
				for (int bd = 0; bd < alm.Count; bd++){
					UserCredentials be = (UserCredentials)(alm[bd]);
					if (be.ShouldRemember()){
						ba.di(be.GetUserName());
						ba.A('=');
						ba.di(be.GetPassword());
						ba.A('&');
					}
				}
				ba.dA(ba.V() - 1);
				return ba.g();
			}
			else {
				if (IsEmpty(this.X)){
					throw new CertificateException(802, "The ServerAuthURL property must be set before calling this method.");
				}
				// The device flow returns the verification address from the device-code reply,
				// preferring verification_url and falling back to verification_uri.
				if (alk == 2){
					RequestDeviceCode();
					if (ByteStringHelper.AN(this.GetParam("verification_url"))){
						return this.GetParam("verification_uri");
					}
					else {
						return this.GetParam("verification_url");
					}
				}
				ba.F(this.X);
				ba.A(this.X.IndexOf("?", StringComparison.Ordinal) < 0 ? '?' : '&');
				AddRequestParam("client_id", ali);
				// Without an explicit response type, the browser mode with braretec 1 asks for
				// "token" and every other case asks for "code".
				if (ByteStringHelper.AN(ame)){
					AddRequestParam("response_type", IsBrowserFlowMode(1) ? "token" : "code");
				}
				else {
					AddRequestParam("response_type", ame);
				}
				AddRequestParam("redirect_uri", alo);
				AddRequestParam("scope", alf);
				AddRequestParam("state", amd);
				if (braretec == 0 && amu != 0){
					AddRequestParam("code_challenge", CreateCodeChallenge());
					if (amu == 2){
						AddRequestParam("code_challenge_method", "S256");
					}
				}
				// Entries left in alm from an earlier build are emitted as well, since
				// AddRequestParam never replaces them.
				for (int bf = 0; bf < alm.Count; bf++){
					UserCredentials bg = (UserCredentials)(alm[bf]);
					if (bg.ShouldRemember()){
						ba.di(bg.GetUserName());
						ba.A('=');
						ba.di(bg.GetPassword());
						ba.A('&');
					}
				}
				ba.dA(ba.V() - 1);
				return ba.g();
			}
		} // getAuthorizationURL
		
		public bool IsLaunchBrowserAllowed() { // allowLaunchBrowser
			bool ba = alt;
			
			
			
			
			
			
			return ba;
		} // allowLaunchBrowser
		
		public void ReceiveUnusedEvent(int ba, string bd, string be, string bf, string bg, string bh, string[] bi, string[] bj, long[] bl, long[] bm) {
		}
		
		public void ReceiveUnusedEventWithTime(int ba, string bd, string be, string bf, string bg, string bh, string bi, string bj, long bl, long bm) {
		}
		
		public void StartWebServer() { // startWebServer
			alq.g(alu, GetWebServerPort());
		} // startWebServer
		
		public void StopWebServer() { // stopWebServer
			alq.x();
		} // stopWebServer
		
		/// <summary>
		/// OAuth state is reset before the base session call, so settings made before BeginSession
		/// do not survive it.
		/// </summary>
		public override void BeginSession() {
			ResetState();
			CI(SessionBase.EmptyBytes);
			base.CT(4);
		}
		
		/// <summary>
		/// Setting amb stops the polling, interval and embedded-server loops in this class before
		/// the base cancellation runs.
		/// </summary>
		public override void CancelOperation() {
			amb = true;
			base.CancelOperation();
		}
		
		/// <summary>
		/// Sends the current access token to the token-info URL q. Each top-level member of the
		/// JSON reply is stored with a lowercased name in m and its value in w, at the same index.
		/// </summary>
		public void ValidateAccessToken() { // validateToken
			w.Clear();
			m.Clear();
			CertificateException ba = null;
			try {
				CI(SessionBase.EmptyBytes);
				// The token is appended as given after "?access_token=", so q must not already
				// contain a query string.
				CM(q + "?access_token=" + GetAccessToken());
				CT(1);
			}
			catch (CertificateException bd) {
				ba = bd;
			}
			string be = CharsetUtil.d(Ao());
			string bf;
			XmlNode bg;
			string bh, bi;
			// A transport failure with no body is rethrown as is. With a body, it is rethrown
			// after parsing as a new exception carrying ba.e() and the reply's error text, which
			// may be "".
			if (ba != null && IsEmpty(be)){
				throw ba;
			}
			bf = "";
			be = be.Trim();
			if (be.StartsWith("{", StringComparison.Ordinal)){
				alv.d();
				alv.n(true);
				alv.H(true);
				alv.mK(be);
				alv.mI("/");
				bg = alv.bfu.yw();
				while (bg != null){
					bh = bg.yb().ToLower(CultureInfo.InvariantCulture);
					bi = bg.yX();
					if (bh.Equals("error")){
						bf = bi;
					}
					m.Add(bh);
					w.Add(bi);
					bg = bg.yK();
				}
			}
			else {
				throw new CertificateException(811, "Unexpected response: " + be);
			}
			if (ba != null){
				throw new CertificateException(ba.e(), bf);
			}
		} // validateToken
		
		/// <summary>
		/// Each named setting is read when ba.I() is true and written otherwise. A write returns
		/// "", and unknown names go to the base class.
		/// </summary>
		protected internal override string GetSetting(AttributeSource ba) {
			int bd, be;
			if (ba.A("AuthorizationURL")){
				if (ba.I()){
					return alg;
				}
				// A non-empty URL set here turns alh false, so the next browser flow uses it
				// instead of rebuilding. Setting it empty restores rebuilding.
				alg = ba.d(); // embeddedAuthorizationURL
				alh = IsEmpty(alg);
			}
			else if (ba.A("WebServerHost")){
				if (ba.I()){
					return alu;
				}
				alu = ba.d(); // embeddedWebServerHost
			}
			else if (ba.A("ReUseWebServer")){
				if (ba.I()){
					return als.ToString();
				}
				als = ba.g(); // embeddedReUseWebServer
			}
			else if (ba.A("AuthorizationTokenType")){
				if (ba.I()){
					return GetTokenType(); // tokenType
				}
				SetTokenType(ba.d()); // tokenType
			}
			else if (ba.A("WebServerResponse")){
				if (ba.I()){
					return GetSuccessPage(); // authSuccessResponse
				}
				SetSuccessPage(ba.d()); // authSuccessResponse
			}
			else if (ba.A("WebServerFailedResponse")){
				if (ba.I()){
					return GetFailurePage(); // authFailedResponse
				}
				SetFailurePage(ba.d()); // authFailedResponse
			}
			else if (ba.A("PollingInterval")){
				if (ba.I()){
					return alz.ToString();
				}
				alz = ba.U(); // embeddedPollingInterval
			}
			else if (ba.A("BrowserResponseTimeout")){
				if (ba.I()){
					return ama.ToString();
				}
				ama = ba.U(); // embeddedBrowserResponseTimeout
			}
			else if (ba.A("DeviceUserCode") && ba.I()){
				// Reads user_code from whatever reply last filled alm, normally the device-code
				// reply.
				return this.GetParam("user_code");
			}
			else if (ba.A("TokenInfoURL")){
				if (ba.I()){
					return q != null ? q : "";
				}
				q = ba.H(); // tokenInfoURL
			}
			else if (ba.A("ValidateToken")){ // doesnt' have get
				// Reading or writing this name runs validation, since there is no ba.I() branch.
				ValidateAccessToken(); // validateToken
			}
			else if (ba.A("TokenInfoFieldCount")){
				if (ba.I()){
					return m.Count.ToString();
				}
			}
			else if (ba.A("TokenInfoFieldName")){
				if (ba.I()){
					// The index from ba.F() selects the parallel entries in m and w filled by
					// ValidateAccessToken.
					return string.Concat(m[ba.F()]);
				}
			}
			else if (ba.A("TokenInfoFieldValue")){
				if (ba.I()){
					return string.Concat(w[ba.F()]);
				}
			}
			else if (ba.A("JWTCertStoreType")){
				if (ba.I()){
					return v.ToString();
				}
				v = ba.U(); // certStoreType
			}
			else if (ba.A("JWTCertStore")){
				if (ba.I()){
					return amh;
				}
				amh = ba.d(); // certStore
			}
			else if (ba.A("JWTCertStorePassword")){
				if (ba.I()){
					return ami;
				}
				ami = ba.d(); // certStorePassword
			}
			else if (ba.A("JWTCertSubject")){
				if (ba.I()){
					return o;
				}
				o = ba.d(); // certSubject
			}
			else if (ba.A("JWTIssuer")){
				if (ba.I()){
					return amk;
				}
				amk = ba.d(); // jwtIssuer
			}
			else if (ba.A("JWTAudience")){
				if (ba.I()){
					return aml;
				}
				aml = ba.d(); // jwtAudience
			}
			else if (ba.A("JWTSubject")){
				if (ba.I()){
					return amj;
				}
				amj = ba.d(); // jwtSubject
			}
			else if (ba.A("JWTSignatureAlgorithm")){
				if (ba.I()){
					return GetSignatureAlgorithm(); // embeddeJWTSignatureAlgorithm
				}
				SetSignatureAlgorithm(ba.d()); // embeddeJWTSignatureAlgorithm
			}
			else if (ba.A("JWTValidityTime")){
				if (ba.I()){
					return amm.ToString();
				}
				amm = ba.U(); // jwtValidityTime
			}
			else if (ba.A("JWTCert")){
				if (ba.I()){
					return GetCertificateFile(); // certStore
				}
				LoadJwtCertificateFile(ba.d()); // certStore
			}
			else if (ba.A("JWTServiceProvider")){
				if (ba.I()){
					return amn.ToString();
				}
				amn = ba.U(); // jwtServiceProvider
			}
			else if (ba.A("JWTPayload")){
				if (ba.I()){
					return amg;
				}
			}
			else if (ba.A("JWTXPath")){
				if (ba.I()){
					return alw.jU();
				}
				alw.mI(ba.d()); // jwtxPath
			}
			else if (ba.A("JWTXText")){
				if (ba.I()){
					return alw.jh();
				}
			}
			else if (ba.A("JWTXChildCount")){
				if (ba.I()){
					return alw.jp().ToString();
				}
			}
			else if (ba.A("JWTXChildName")){
				if (ba.I()){
					bd = ba.F();
					if (bd >= 0 && bd < alw.jp()){
						return ((XmlNode)((alw.ji())[bd])).yb();
					}
				}
			}
			else if (ba.A("JWTXChildXText")){
				if (ba.I()){
					bd = ba.F();
					if (bd >= 0 && bd < alw.jp()){
						return ((XmlNode)((alw.ji())[bd])).yX();
					}
				}
			}
			else if (ba.A("JWTXElement")){
				if (ba.I()){
					return alw.jQ();
				}
			}
			else if (ba.A("JWTXParent")){
				if (ba.I()){
					return alw.jc();
				}
			}
			else if (ba.A("JWTXSubTree")){
				if (ba.I()){
					return alw.jS();
				}
			}
			else if (ba.A("FormVarCount")){
				if (ba.I()){
					return amo.Count().ToString();
				}
				// Writing FormVarCount removes the pair at the supplied index from both lists
				// instead of resizing them.
				be = ba.U();
				amo.RemoveItemAt(be);
				amp.RemoveItemAt(be);
			}
			else if (ba.A("FormVarValue")){
				// An index at or past the end returns "" for both reading and writing, so new
				// pairs cannot be added through FormVarValue or FormVarName.
				bd = ba.F();
				if (bd >= amp.Count()){
					return "";
				}
				if (ba.I()){
					return amp.GetItem(bd);
				}
				amp.InsertItem(bd, ba.d());
				return "";
			}
			else if (ba.A("FormVarName")){
				bd = ba.F();
				if (bd >= amo.Count()){
					return "";
				}
				if (ba.I()){
					return amo.GetItem(bd);
				}
				amo.InsertItem(bd, ba.d());
				return "";
			}
			else if (ba.A("Office365Resource")){
				if (ba.I()){
					return GetResource();
				}
				SetResource(ba.d()); // updateResource
				return "";
			}
			else if (ba.A("Office365ServiceCapability")){
				if (ba.I()){
					return PP; // office365Capability
				}
				PP = ba.d();
				return "";
			}
			else if (ba.A("Office365ServiceAPIVersion")){
				if (ba.I()){
					return PM; // office365APIVersion
				}
				PM = ba.d();
				return "";
			}
			else if (ba.A("Office365ServiceEndpoint")){
				if (ba.I()){
					return Pl; // office365Endpoint
				}
				return "";
			}
			else if (ba.A("IncludeEmptyRedirectURI")){
				if (ba.I()){
					return amq ? "True" : "False";
				}
				amq = ba.g();
			}
			else if (ba.A("AccessTokenExp") && ba.I()){
				return GetExpiresIn().ToString();
			}
			else if (ba.A("AuthMethod")){
				if (ba.I()){
					return amt.ToString();
				}
				amt = ba.U();
			}
			else if (ba.A("CodeChallengeMethod") || ba.A("PKCEChallengeEncoding")){
				if (ba.I()){
					return amu.ToString();
				}
				amu = ba.U();
			}
			else if (ba.A("DeviceGrantType")){
				if (ba.I()){
					return PX;
				}
				PX = ba.d();
			}
			else if (ba.A("CreateNoWindow")){
				if (ba.I()){
					return amy.ToString();
				}
				amy = ba.g();
			}
			else if (ba.A("EncodeBearerToken")){
				if (ba.I()){
					return amx ? "True" : "False";
				}
				amx = ba.g();
			}
			else if (ba.A("ResponseSuccessHeading")){
				if (ba.I()){
					return PS;
				}
				// Changing any heading or message clears the cached page, so HandleRedirect
				// rebuilds it on the next redirect.
				PS = ba.H();
				alx = "";
			}
			else if (ba.A("ResponseSuccessMessage")){
				if (ba.I()){
					return PG;
				}
				PG = ba.H();
				alx = "";
			}
			else if (ba.A("ResponseFailureHeading")){
				if (ba.I()){
					return Pi;
				}
				Pi = ba.H();
				aly = "";
			}
			else if (ba.A("ResponseFailureMessage")){
				if (ba.I()){
					return Pr;
				}
				Pr = ba.H();
				aly = "";
			}
			else if (ba.A("ResponseHelpURL")){
				if (ba.I()){
					return Pt;
				}
				Pt = ba.H();
				ClearResponsePages();
			}
			else if (ba.A("ResponseLicenseURL")){
				if (ba.I()){
					return PU;
				}
				PU = ba.H();
				ClearResponsePages();
			}
			else if (ba.A("ResponseCompanyURL")){
				if (ba.I()){
					return PE;
				}
				PE = ba.H();
				ClearResponsePages();
			}
			else if (ba.A("ResponseProductURL")){
				if (ba.I()){
					return Pq;
				}
				Pq = ba.H();
				ClearResponsePages();
			}
			else if (ba.A("ResponseProductImage")){
				if (ba.I()){
					return Pd;
				}
				Pd = ba.H();
				ClearResponsePages();
			}
			else if (ba.A("ResponseCompanyImage")){
				if (ba.I()){
					return PC;
				}
				PC = ba.H();
				ClearResponsePages();
			}
			else if (ba.A("Microsoft365AdminConsentTenant") && ba.I()){
				return PV;
			}
			else if (ba.A("Microsoft365AdminConsentError") && ba.I()){
				return this.PW;
			}
			else if (ba.A("Microsoft365AdminConsentErrorDesc") && ba.I()){
				return this.PB;
			}
			else if (ba.A("Username") || ba.A("PasswordGrantUsername")){
				if (ba.I()){
					return alj;
				}
				alj = ba.H();
			}
			else if (ba.A("IncludeClientCredsInBody")){
				if (ba.I()){
					return amz.ToString();
				}
				amz = ba.g();
			}
			else if (ba.A("PKCEVerifier")){
				if (ba.I()){
					return GetCodeVerifier();
				}
				SetCodeVerifier(ba.d()); // codeVerifier
			}
			else {
				return base.GetSetting(ba);
			}
			return "";
		}
		
		/// <summary>
		/// Even when the base call throws, the pm thread calls alr.O() whenever alr.C() is false.
		/// This pairs with WaitForEvents, which blocks until alr.C() is true.
		/// </summary>
		internal override void RunSynchronized(int ba) {
			try {
				base.RunSynchronized(ba);
			}
			finally {
				if ((object)SystemUtils.CurrentThread() == (object)pm && ! alr.C()){
					alr.O();
				}
			}
		}
		
		/// <summary>
		/// The lock is taken with the lockTaken flag and released only if it was acquired. Waiters
		/// are pulsed before and after waiting in 20-unit slices until alr.C() is true.
		/// </summary>
		private void WaitForEvents() {
			bool ba = false;
			try {
				Monitor.Enter(SyncRoot, ref ba);
				SystemUtils.PulseAll(SyncRoot);
				while (! alr.C()){
					SystemUtils.WaitMonitor(SyncRoot, 20);
				}
				SystemUtils.PulseAll(SyncRoot);
			}
			finally {
				if (ba){
					Monitor.Exit(SyncRoot);
				}
			}
		} // handleEvents
		
		private void ClearResponsePages() {
			alx = "";
			aly = "";
		}
		
		/// <summary>
		/// ba is the heading and bd the message. Both are inserted into the page as given, without
		/// HTML escaping.
		/// </summary>
		private string BuildResultPage(string ba, string bd) {
			string be = "";
			string bf = "";
			// Help, license, product-icon and logo blocks appear only when their settings are
			// non-empty. Empty settings leave an empty string in the page.
			string bg = Pt.Length > 0 ? "            <a href=\"" + Pt + "\" target=\"_blank\">Help</a>\n" : "";
			string bh = PU.Length > 0 ? "            <a href=\"" + PU + "\" target=\"_blank\">License</a>\n" : "";
			if (Pd.Length > 0){
				be = "            <div class=\"product-icon\">\n              <a href=\"" + Pq + "\">\n                " + GetProductImageHtml() + "\n              </a>\n            </div>\n";
			}
			if (PC.Length > 0){
				bf = "            <div class=\"logo\">\n              <a href=\"" + PE + "\">\n                " + GetCompanyImageHtml() + "\n              </a>\n            </div>\n";
			}
			string bi = 
				"<!DOCTYPE html>\n" +
				"<html xmlns=\"http://www.w3.org/1999/xhtml\">\n" +
				"<head>\n" +
				"  <title>" + ba + "</title>\n" +
				"  <style>\n" +
				"      body {\n" +
				"        font: 16px \"Segoe UI\", \"Helvetica Neue\", Tahoma, Arial, Verdana, sans-serif;\n" +
				"        color: #373f43;\n" +
				"        margin: 0;\n" +
				"        padding: 0;\n" +
				"        width: 100%;\n" +
				"        height: 100%;\n" +
				"      }\n" +
				"      img {\n" +
				"        width: 100%;\n" +
				"      }\n" +
				"      #header_container {\n" +
				"        height: 70px;\n" +
				"        position: fixed;\n" +
				"        top: 0;\n" +
				"        border-bottom: solid 1px gainsboro;\n" +
				"        background-color: #fff;\n" +
				"        z-index: 900;\n" +
				"      }\n" +
				"      #main .container {\n" +
				"        width: 100vw;\n" +
				"        height: 100vh;\n" +
				"        text-align: center;\n" +
				"      }\n" +
				"      .menu-row {\n" +
				"        display: flex;\n" +
				"        align-items: center;\n" +
				"        justify-content: space-between;\n" +
				"        flex-flow: wrap;\n" +
				"        min-height: 70px;\n" +
				"        padding: 0 15px;\n" +
				"        position: relative;\n" +
				"      }\n" +
				"      .row *,\n" +
				"      .row ::after,\n" +
				"      .row ::before {\n" +
				"        -webkit-box-sizing: border-box;\n" +
				"        -moz-box-sizing: border-box;\n" +
				"        box-sizing: border-box;\n" +
				"      }\n" +
				"      .section-menu {\n" +
				"        width: 100%;\n" +
				"      }\n" +
				"      .section-menu .row,\n" +
				"      #submenu_container .row {\n" +
				"        margin: 0;\n" +
				"      }\n" +
				"      .menu-logo-column {\n" +
				"        width: 20% \\9;\n" +
				"      }\n" +
				"      a {\n" +
				"        color: #177cb8;\n" +
				"        text-decoration: none;\n" +
				"      }\n" +
				"      #footer {\n" +
				"        position: absolute;\n" +
				"        bottom: 0;\n" +
				"        width: 100%;\n" +
				"        height: 2.5rem;\n" +
				"      }\n" +
				"      .fixed-footer {\n" +
				"        width: 100%;\n" +
				"        position: fixed;\n" +
				"        bottom: 0;\n" +
				"        border-top: solid 1px #f1f1f1;\n" +
				"        padding: 1em 0;\n" +
				"      }\n" +
				"      .result {\n" +
				"        width: calc(100% - 40px);\n" +
				"        max-width: 500px;\n" +
				"        left: 0;\n" +
				"        right: 0;\n" +
				"        margin-left: auto;\n" +
				"        margin-right: auto;\n" +
				"        position: absolute;\n" +
				"        top: calc(50% - 50px);\n" +
				"        -ms-transform: translateY(-50%);\n" +
				"        transform: translateY(-50%);\n" +
				"        padding: 20px;\n" +
				"      }\n" +
				"      @media screen and (max-width: 901px) {\n" +
				"        .result {\n" +
				"          top: 50%;\n" +
				"        }\n" +
				"      }\n" +
				"      .result-container {\n" +
				"        width: 100%;\n" +
				"        height: 100%;\n" +
				"        border-radius: 5px;\n" +
				"        border: 1px #cecece solid;\n" +
				"      }\n" +
				"      .result-header {\n" +
				"        padding: 15px 30px;\n" +
				"        border-bottom: 1px #cecece solid;\n" +
				"        text-align: center;\n" +
				"        font-weight: bolder;\n" +
				"      }\n" +
				"      .result-body {\n" +
				"        padding: 50px 30px 30px;\n" +
				"      }\n" +
				"      .product-icon {\n" +
				"        width: 150px;\n" +
				"        height: auto;\n" +
				"        margin: 30px auto 60px;\n" +
				"      }\n" +
				"      .result-body p {\n" +
				"        font-size: 15px;\n" +
				"        text-align: center;\n" +
				"        margin: 0 0 5px 0;\n" +
				"      }\n" +
				"      .result-legal {\n" +
				"        padding: 10px;\n" +
				"        font-size: 13px;\n" +
				"      }\n" +
				"      .result-legal .left {\n" +
				"        float: left;\n" +
				"      }\n" +
				"      .result-legal .left .logo {\n" +
				"        width: 120px;\n" +
				"        display: block;\n" +
				"      }\n" +
				"      .result-legal .left .logo > svg {\n" +
				"        width: 100%;\n" +
				"      }\n" +
				"      .result-legal .right {\n" +
				"        text-align: right;\n" +
				"      }\n" +
				"      .result-legal .right a {\n" +
				"        color: #aeaeae;\n" +
				"        margin: 0 5px;\n" +
				"      }\n" +
				"    </style>\n" +
				"</head>\n" +
				"<body>\n" +
				"  <div id=\"main\">\n" +
				"    <div class=\"container\">\n" +
				"      <div class=\"result\">\n" +
				"        <div class=\"result-container\">\n" +
				"          <div class=\"result-header\">" + ba + "</div>\n" +
				"          <div class=\"result-body\">\n" +
				be +
				"            <div class=\"result-text\">\n" +
				"              <p>" + bd + "</p>\n" +
				"            </div>\n" +
				"          </div>\n" +
				"        </div>\n" +
				"        <div class=\"result-legal\">\n" +
				"          <div class=\"left\">\n" +
				bf +
				"          </div>\n" +
				"          <div class=\"right\">\n" +
				bg +
				bh +
				"          </div>\n" +
				"        </div>\n" +
				"      </div>\n" +
				"    </div>\n" +
				"  </div>\n" +
				"</body>\n" +
				"</html>";
			return bi;
		} // Result
		
		/// <summary>
		/// ba identifies the embedded-server connection and bd the request path with its query. The
		/// request is parsed, the code or token is captured, and a response page is written back.
		/// </summary>
		internal void HandleRedirect(string ba, string bd) {
			// On any thread other than pm, the request is passed to alr.O and this call blocks in
			// WaitForEvents instead of handling it here.
			if (pm != null && (object)SystemUtils.CurrentThread() != (object)pm){
				alr.O(ba, bd);
				WaitForEvents();
				return;
			}
			// The path before the first '?' goes into be and the query after it into bf. A '?' at
			// index 0 is not split, so the whole text stays the path.
			string be = bd, bf = "";
			int bg = bd.IndexOf("?", StringComparison.Ordinal);
			if (bg > 0){
				be = ByteStringHelper.k(bd, 0, bg);
				bf = ByteStringHelper.CU(bd, bg + 1);
			}
			bool bh = false;
			StringList bi = new StringList();
			SplitInto(bf, "&", bi);
			alm.Clear();
			StringList bj = new StringList();
			for (int bl = 0; bl < bi.Count(); bl++){
				bj.ClearItems();
				SplitInto(bi.GetItem(bl), "=", bj);
				// Pieces that do not split into exactly two parts, such as "flag" or "a=b=c", are
				// skipped. Values are stored through ByteStringHelper.H as parsed entries.
				if (bj.Count() != 2){
					continue;
				}
				bj.InsertItem(1, ByteStringHelper.H(bj.GetItem(1)));
				alm.Add(new UserCredentials(bj.GetItem(0), bj.GetItem(1), false));
			}
			// Admin consent reports the tenant, consent flag and errors as query values. The
			// success page is chosen only when admin_consent equals true.
			if (braretec == 4){
				for (int bm = 0; bm < alm.Count; bm++){
					string bn = ((UserCredentials)(alm[bm])).GetUserName().ToLower(CultureInfo.InvariantCulture);
					string bo = ((UserCredentials)(alm[bm])).GetPassword();
					if (bn.Equals("tenant")){
						PV = bo;
					}
					else if (bn.Equals("admin_consent")){
						bh = ByteStringHelper.CD(bo, "true");
						K = bh;
					}
					else if (bn.Equals("error")){
						this.PW = bo;
					}
					else if (bn.Equals("error_description")){
						this.PB = bo;
					}
				}
			}
			else if (IsBrowserFlowMode(1)){
				// The resolver path carries fragment values re-sent by the script page below. It
				// is handled as "/" so the wait loop ends after this request.
				if (be.Equals("/nsoftwareURLFragmentResolver")){
					be = "/";
					for (int bp = 0; IsExpectedState() && bp < alm.Count; bp++){
						string bq = ((UserCredentials)(alm[bp])).GetUserName().ToLower(CultureInfo.InvariantCulture);
						string bs = ((UserCredentials)(alm[bp])).GetPassword();
						if (bq.Equals("access_token")){
							SetAccessToken(bs);
							bh = true;
						}
						else if (bq.Equals("refresh_token")){
							SetRefreshToken(bs);
						}
						else if (bq.Equals("token_type")){
							SetTokenType(bs);
						}
						else if (bq.Equals("expires_in")){
							SetExpiresIn(bs);
						}
						else if (bq.Equals("code")){
							SetAuthorizationCode(bs);
						}
					}
				}
				else {
					// Token responses arrive in the URL fragment, which browsers do not send to
					// servers. This page's script reads the fragment and requests the resolver
					// path on the embedded server with it as the query.
					string bt = "<!DOCTYPE html>\n<html lang=\"en\">\n" +
	"    <HEAD>\n" +
	"      <script>\n" +
	"          window.onload = function(e) {\n" +
	"              var url = window.location.href\n" +
	"              var pos = url.indexOf('#')\n" +
	"              var para = url.substring(pos + 1)\n" +
	"              var getUrl = '" + (alq.eT() ? "https://" : "http://") + alq.D() + ":" + alq.q() + "/nsoftwareURLFragmentResolver?' + para\n" +
	"              var http = new(this.XMLHttpRequest || ActiveXObject)('MSXML2.XMLHTTP.3.0');\n" +
	"              http.open('GET', getUrl, true);\n" +
	"              http.send(null);\n" +
	"          }\n" +
	"      </script>\n" +
	"    </HEAD>\n" +
	"    <body><h3 style='color:green;margin:30px'>OAuth Get Authorization Successful!</h3></body>\n</HTML>";
					string bu = "HTTP/1.1 200 OK\r\nContent-Length: " + bt.Length + "\r\nContent-Type: text/html\r\n";
					bu += "\r\n" + bt;
					alq.I(ba, ByteStringHelper.Ae(bu));
					// Returning here skips lr(false), so the embedded server keeps waiting for the
					// script's follow-up request.
					return;
				}
			}
			else {
				// Takes the first parameter named code in any letter case, and only when the state
				// check passes.
				for (int bv = 0; IsExpectedState() && bv < alm.Count; bv++){
					if (EqualsIgnoreCase(((UserCredentials)(alm[bv])).GetUserName(), "code")){
						P = ((UserCredentials)(alm[bv])).GetPassword();
						bh = true;
						break;
					}
				}
			}
			bool bw = false;
			// Only "/" counts as the redirect target. Other paths, such as a browser's icon
			// request, get a 404 and do not stop the server.
			if (be == null || be.Equals("/")){
				bw = true;
			}
			// Result pages are built once and cached until a Response* setting clears them.
			if (alx.Length == 0){
				alx = BuildResultPage(this.PS, this.PG);
			}
			if (aly.Length == 0){
				aly = BuildResultPage(this.Pi, this.Pr);
			}
			string[] bx, by;
			bx = new string[1];
			bx[0] = "Content-Type: text/html\r\n";
			by = new string[1];
			by[0] = bh ? alx : aly;
			if (! bw){
				bx[0] = "HTTP/1.1 404 Not Found\r\nConnection: Close\r\n";
				by[0] = "Not Found";
			}
			// The log line lists parameter names only, with every value shown as ***.
			StringBuilder ca = new StringBuilder();
			for (int cb = 0; cb < alm.Count; cb++){
				if (ca.Length > 0){
					ca.Append('&');
				}
				ca.Append(((UserCredentials)(alm[cb])).GetUserName()).Append("=***");
			}
			UH("Redirecting to the embedded web server with the QueryString: " + ca);
			// Handlers may replace the header and body through the arrays before they are
			// normalized below.
			ForwardWebResponse(be, bf, bx, by);
			string bz = bx[0];
			// The header gets a 200 status line when none is present, a final CRLF and a
			// Content-Length taken from the body's character count. For example "Content-Type:
			// text/html\r\n" becomes a full 200 response header.
			if (! bz.StartsWith("HTTP/", StringComparison.Ordinal)){
				bz = "HTTP/1.1 200 OK\r\n" + bz;
			}
			if (! bz.EndsWith("\r\n", StringComparison.Ordinal)){
				bz += "\r\n";
			}
			if (bz.IndexOf("Content-Length", StringComparison.Ordinal) < 0){
				bz = bz + "Content-Length: " + by[0].Length + "\r\n";
			}
			bz += "\r\n" + by[0];
			alq.I(ba, ByteStringHelper.AU(bz));
			alq.n(ba);
			// Only the "/" request ends the browser wait loop, through alq.lr(false) and ys().
			if (bw){
				alq.lr(false);
				((EmbeddedWebServer)alq).ys();
			}
		} // OAuthAuthGet
		
		/// <summary>
		/// Each Forward* and Notify* method passes its arguments to ald only when ald is set, and
		/// otherwise does nothing.
		/// </summary>
		public void ForwardWebResponse(string ba, string bd, string[] be, string[] bf) { // FireOAuthAuthGet
			if (ald != null){
				ald.R(ba, bd, be, bf);
			}
		} // FireOAuthAuthGet
		
		public void NotifyBrowserLaunch(string[] ba, string[] bd) { // FireOAuthAuthURL
			if (ald != null){
				ald.G(ba, bd);
			}
		} // FireOAuthAuthURL
		
		public override void ForwardErrorEvent(int ba, string bd) { // FireError
			if (ald != null){
				ald.k(ba, bd);
			}
		} // FireError
		
		/// <summary>
		/// The fourth argument is not passed on to ald.
		/// </summary>
		public override void ForwardPropertyEvent(string ba, int bd, string be, string bf) { // FireStartTransfer
			if (ald != null){
				ald.I(ba, bd, be);
			}
		} // FireStartTransfer
		
		public override void ForwardFlagsEvent(string ba, bool[] bd) { // FireTransfer
			if (ald != null){
				ald.e(ba, bd);
			}
		} // FireTransfer
		
		public override void ForwardStatusEvent(int ba, string bd) { // FireTransferHeader
			base.ForwardStatusEvent(ba, bd);
			if (ald != null){
				ald.V(ba, bd);
			}
		} // FireTransferHeader
		
		public override void ForwardMessageEvent(string ba, string bd) { // FireRedirect
			if (ald != null){
				ald.C(ba, bd);
			}
		} // FireRedirect
		
		public override void ForwardRequestEvent(string ba, string bd, string be, string bf, string bg, bool bh) { // FireSSLServerAuthentication
			if (ald != null){
				ald.h(ba, bd, be, bf, bg, bh);
			}
		} // FireSSLServerAuthentication
		
		/// <summary>
		/// The signal, data and code events are forwarded only when their first argument is 1.
		/// </summary>
		public override void ForwardSignalEvent(int ba) { // FireWebServerRequest
			if (ba == 1){
				if (ald != null){
					ald.x(ba);
				}
			}
		} // FireWebServerRequest
		
		public override void ForwardDataEvent(int ba, long bd, int be, byte[] bf) { // FireWebServerResponse
			if (ba == 1){
				if (ald != null){
					ald.Q(ba, bd, be, bf);
				}
			}
		} // FireWebServerResponse
		
		public override void ForwardCodeEvent(int ba) { // FireWebServerShutdown
			if (ba == 1){
				if (ald != null){
					ald.M(ba);
				}
			}
		} // FireWebServerShutdown
		
		public override void ForwardTextEvent(int ba, string bd) { // FireWebServerStarted
			if (ald != null){
				ald.x(ba, bd);
			}
		} // FireWebServerStarted
		
		public override void ForwardNamedEvent(string ba, int bd, string be) { // FireDebug
			if (ald != null){
				ald.N(ba, bd, be);
			}
		} // FireDebug
		
		public override void ForwardTripleEvent(int ba, string bd, string be) { // FireWebServerError
			if (ald != null){
				ald.V(ba, bd, be);
			}
		} // FireWebServerError
		
		
		private sealed partial class ErrorCollector {
			public ErrorCollector() {
			}
			
			/// <summary>
			/// Appends each non-empty stderr line followed by a newline. LaunchBrowser creates y
			/// before the process starts, so y is never null here.
			/// </summary>
			public void OnErrorDataReceived(object ba, DataReceivedEventArgs bd) {
				if (! string.IsNullOrEmpty(bd.Data)){
					y.Append(bd.Data + Environment.NewLine);
				}
			}
		}
	} // OAuthAuthorizer
} // QueryEngine
