/*
 * Loads a trading partner's settings, or this side's own settings, from XML configuration files
 * under a data directory and answers typed queries on them. SetDataDirectory must set mDir before
 * LoadPartner, which finds the partner's directory, reads partner.cfg or me.cfg, and copies each
 * child element of the root into the mAggCon table. LoadAggregate instead reads one given file and
 * detects the root itself. All getters read mAggCon, and the certificate getters turn three or
 * four settings into a CertificateFingerprint through buildRecipient. Of the callback methods,
 * only ReportError acts, forwarding to the host.
 */
using System;
using System.Collections;

namespace QueryRewriting {
	internal sealed class PartnerProfile: EmptyArrays , ISoapCallbacks {
		private string mDir = "";
		private string mPartner = "";
		private bool mSelf = true;
		private Hashtable mAggCon = new Hashtable();
		XPathXmlReader mGf = null;
		ProfileHost mProcessor = null;
		int mLogLevel = 0;
		
		public PartnerProfile(Object pe, Object oLog) : base(oLog) {
			// Only a ProfileHost is kept; any other object leaves mProcessor null, so the host
			// directory hook is skipped and ReportError discards messages.
			if (pe is ProfileHost) {
				mProcessor = (ProfileHost) pe;
			}
							
			mGf = new XPathXmlReader(this, oLog);
			// Reset needs mGf, so the reader must exist before this call.
			Reset();
		}

		public static string EncodeDirectoryName(string fn) {
			SymmetricEncryptor fop = new SymmetricEncryptor(null, new Object());
			fop.D(StringHelper.qL(fn));
			fop.ie(3);
			fop.@if(2);
			string fn2 = StringHelper.qu( fop.L() );
			TraceLog buf = new TraceLog();
			// Rewrites the SymmetricEncryptor result: each '*' becomes "%2a", and a trailing '.'
			// becomes "%2E". "%20" becomes a space only when at least one more character follows
			// it: "a%20b" (i=1, 1 < 5-3) gives "a b", while "a%20" (1 < 4-3 is false) keeps "%20".
			for (int i = 0; i < fn2.Length; i++) {
				char c = fn2[i];
				if (c == '*') {
					buf.Vww("%2a");
				}
				else if (c == '%' && i < fn2.Length-3 && fn2[i+1] == '2' && fn2[i+2] == '0') {
					buf.Vww(' ');
					i += 2;
				}
				else if (c == '.' && i == fn2.Length-1) {
					buf.Vww("%2E");
				}
				else {
					buf.Vww(c);
				}
			}
			String toRet = buf.u();
			return toRet;
		}
		
		private CertificateFingerprint buildRecipient(string recipientCodeStr, string nameOrUrl, string password, string store) {
			int recipientCode;
			if (nameOrUrl == null) {
				return null;
			}
			// With no explicit code, the code is inferred from ExpiryParser checks and whether a
			// password is given: 2 or 3 with a password, 8 or 9 without.
			if (recipientCodeStr == null) {
				ExpiryParser f = new ExpiryParser(nameOrUrl);
				if (!f.G() && !f.Sh()) {
					// Retries the name relative to mDir; when that succeeds, the resolved value
					// from B() replaces nameOrUrl.
					f = new ExpiryParser(mDir + ExpiryParser.SD() + nameOrUrl);
					if (f.G()) {
						nameOrUrl = f.B();
					}
				}
				if (password != null) {
					if (f.G()) {
						recipientCode = 2;
					}
					else {
						recipientCode = 3;
					}
				}
				else {
					if (f.G()) {
						recipientCode = 8;
					}
					else {
						recipientCode = 9;
					}
				}
			}
			else {
				// An explicit code must be numeric, or int.Parse throws a FormatException.
				recipientCode = int.Parse(recipientCodeStr);
			}

			if (store == null) {
				store = "*";
			}
			
			return (new CertificateFingerprint(recipientCode, nameOrUrl, password, store));
		}

		private bool getBool(string prop) {
			// A missing setting reads as false.
			if (prop != null && StringHelper.St(prop, "true")) {
				return true;
			}
			else {
				return false;
			}
		}

		private void loadProfile(string profileDir, string root, bool useExtensions) {
			// Repeats the reader setup that Reset does, so each load starts from the same reader
			// state.
			mGf.VOg();
			mGf.ul(true);
			int size = 0;
			if (useExtensions) {
				mGf.Os(profileDir);
			}
			else {
				mGf.VnK(profileDir);
			}

			// Find the root element
			if (root == null) {
				mGf.ux("/[1]");
				string docRoot = mGf.MH();
				if (docRoot.Equals("MyInfo")) {
					root = "MyInfo";
					mPartner = "self";
				}
				else if (docRoot.Equals("PartnerInfo")) {
					root = "PartnerInfo";
					mGf.ux("/PartnerInfo/Organization");
					mPartner = mGf.jE();
				}
				else {
					string msg = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
					throw new As4Exception (607, msg);
				}
			}

			// mAggCon is not cleared here; callers replace it first, so settings from an earlier
			// load are not mixed in.
			mGf.ux("/" + root);
			AssertionList agg = mGf.Mk();
			size = agg.Count;
			
			for (int i = 0; i < size; i++) {
				XmlElementNode bef = (XmlElementNode) agg[i];
				string property = bef.s();
				string value = bef.NT();
				// DataDir is not stored as a setting but changes mDir, and an inaccessible
				// directory throws 601 part-way through the load.
				if (property.Equals("DataDir")) {
					this.SetDataDirectory(value);
				}
				else {
					DictionaryHelper.i(mAggCon, property, value);
				}
			}
		}
		
		private void loadMyInfo() {
			ExpiryParser f;
			try {
				f = new ExpiryParser(mDir + ExpiryParser.P() + "me.cfg");
				// When me.cfg fails the G() check, nothing is loaded and no error is raised.
				if (f.G()) {
					loadProfile (f.B(), "MyInfo", true);
				}
			}
			catch (System.Exception e) {
				string msg = "Cannot load self profile: " + As4Exception.t(e);
				throw new As4Exception(604, msg);
			}
		}
		
		private void loadPartnerInfo(string partner,  bool useExtensions) {
			if (mDir == null || mDir.Length == 0) {
				throw new As4Exception(602, "This operation requires data directory to be set.");
			}
			if (partner == null || partner.Equals("")) {
				throw new As4Exception (606, "Partner name not specified.");
			}
			// Clears the old settings before the name check below, so a failed load leaves the
			// table empty.
			mAggCon = new Hashtable();
			
			mPartner = partner;
			if (StringHelper.St(partner, "self")) {
				loadMyInfo();
				return;
			}
			
			loadProfile(partner, useExtensions);
		}

		private void loadProfile(string partner, bool useExtensions) {
			string msg;
			ExpiryParser fDprof;

			try {
				// An array is used so the host's t call can replace the directory path in place
				// before partner.cfg is looked up.
				string[] profileDirs = new string[1];
				profileDirs[0] = mDir + ExpiryParser.P() + EncodeDirectoryName(partner);

				if (useExtensions && mProcessor != null) {
					mProcessor.t(partner, profileDirs);
				}
				
				fDprof = new ExpiryParser(profileDirs[0] + ExpiryParser.P() + "partner.cfg");
				if (fDprof.G()) {
					loadProfile(fDprof.B(), "PartnerInfo", true);
				}
				else {
					msg = "No such partner. [" + partner + "] Directory expected [" + EncodeDirectoryName(partner) + "]";
					throw new As4Exception (606, msg);
				}
			}
			catch (System.Exception e) {
				// Every failure in this method, including the "No such partner" error and a 601
				// from DataDir, is reported as 606.
				msg = "Cannot load partner profile. " + As4Exception.t(e);
				throw new As4Exception (606, msg);
			}
		}
		
		public string GetPartnerName() {
			return mPartner;
		}

		public void SetDataDirectory(string value) {
			ExpiryParser f;
			// Null or empty clears the directory without any access check.
			if (value == null || value.Equals("")) {
				mDir = value;
				return;
			}
			try {
				f = new ExpiryParser(value);
				if (!f.Su()) {
					throw new As4Exception(601, "Cannot access data directory.");
				}
				mDir = value;				
			}
			catch (System.Exception) {
				throw new As4Exception (601, "Cannot access data directory.");
			}
		}

		public string GetIncomingDirectory() {
			ExpiryParser f;
			try {
				// Returns null for no partner, for "self", and for any exception while building
				// the path. Otherwise the path is mDir, the encoded partner name and "Incoming",
				// joined with ExpiryParser.P().
				if (!mPartner.Equals("") && !mPartner.Equals("self")) {
					string[] strA = new string[5];
					strA[0] = mDir;
					strA[1] = ExpiryParser.P();
					strA[2] = EncodeDirectoryName(mPartner);
					strA[3] = ExpiryParser.P();
					strA[4] = "Incoming";
					f = new ExpiryParser(string.Concat(strA));
					return f.B();
				}
			}
			catch (Exception) {
			}
			return null;
		}

		public string GetLogsDirectory() {
			try	 {
				ExpiryParser f;
				// Same rule and path as GetIncomingDirectory, ending in "Logs".
				if (!mPartner.Equals("") && !mPartner.Equals("self")) {
					string[] strA = new string[5];
					strA[0] = mDir;
					strA[1] = ExpiryParser.P();
					strA[2] = EncodeDirectoryName(mPartner);
					strA[3] = ExpiryParser.P();
					strA[4] = "Logs";
					f = new ExpiryParser(string.Concat(strA));
					return f.B();
				}
			}
			catch (Exception) {
			}
			return null;
		}

		public string GetPendingInfoDirectory() {
			try {
				ExpiryParser f;
				// Same rule and path as GetIncomingDirectory, ending in "PendingInfo".
				if (!mPartner.Equals("") && !mPartner.Equals("self")) {
					string[] strA = new string[5];
					strA[0] = mDir;
					strA[1] = ExpiryParser.P();
					strA[2] = EncodeDirectoryName(mPartner);
					strA[3] = ExpiryParser.P();
					strA[4] = "PendingInfo";
					f = new ExpiryParser(string.Concat(strA));
					return f.B();
				}
			}
			catch (Exception) {
			}
			return null;
		}

		public string GetEmail() {
			return (string)DictionaryHelper.D(mAggCon, "Email");
		}

		public string GetAsyncMdnUrl() {
			return (string)DictionaryHelper.D(mAggCon, "AsyncMDNUrl");
		}

		public string GetSslCertPassword() {
			return (string)DictionaryHelper.D(mAggCon, "SSLCertPassword");
		}

		public string GetUrl() {
			return (string)DictionaryHelper.D(mAggCon, "Url");
		}

		public string GetOrganization() {
			return (string)DictionaryHelper.D(mAggCon, "Organization");
		}

		public CertificateFingerprint GetEncryptionCertificate() {
			string storeType = (string) DictionaryHelper.D(mAggCon, "EncryptionCertStoreType");
			string subject = (string) DictionaryHelper.D(mAggCon, "EncryptionCertSubject");

			// For backward compatability: if EncryptionCertStoreType is not specified we perform the "old" (pre-8.2) type detection  
			string encryptCertNameOrUrl = (string) DictionaryHelper.D(mAggCon, "EncryptionCert");

			// Without the EncryptionCert setting there is no certificate, even if the other
			// settings are present.
			if (encryptCertNameOrUrl == null) {
				return null;
			}

			string encryptCertPassword = (string) DictionaryHelper.D(mAggCon, "EncryptionCertPassword");
			
			// The subject setting is passed as the store argument, so a missing subject becomes
			// "*".
			return buildRecipient(storeType, encryptCertNameOrUrl, encryptCertPassword, subject);
		}

		public CertificateFingerprint GetSigningCertificate() {
			string storeType = (string) DictionaryHelper.D(mAggCon, "SigningCertStoreType");
			string subject = (string) DictionaryHelper.D(mAggCon, "SigningCertSubject");

			// For backward compatability: if SigningCertStoreType is not specified we perform the "old" (pre-8.2) type detection  
			string signingCertNameOrUrl = (string) DictionaryHelper.D(mAggCon, "SigningCert");
			
			if (signingCertNameOrUrl == null) {
				return null;
			}
			
			string signingCertPassword = (string) DictionaryHelper.D(mAggCon, "SigningCertPassword");
			// Same rules as GetEncryptionCertificate: returns null without SigningCert, and a
			// store type, when set, must be numeric.
			return buildRecipient(storeType, signingCertNameOrUrl, signingCertPassword, subject);
		}
		public CertificateFingerprint GetSslCertificate() {
			string storeType = (string) DictionaryHelper.D(mAggCon, "SSLCertStoreType");
			string subject = (string) DictionaryHelper.D(mAggCon, "SSLCertSubject");

			// For backward compatability: if SSLCertStoreType is not specified we perform the "old" (pre-8.2) type detection  
			string sslCertNameOrUrl = (string) DictionaryHelper.D(mAggCon, "SSLCert");
			
			if (sslCertNameOrUrl == null) {
				return null;
			}
			
			string sslCertPassword = (string) DictionaryHelper.D(mAggCon, "SSLCertPassword");
			// Same rules as GetEncryptionCertificate, using the SSLCert settings.
			return buildRecipient(storeType, sslCertNameOrUrl, sslCertPassword, subject);
		}

		public bool IsSignOptionSet() {
			return getBool((string) DictionaryHelper.D(mAggCon, "OptionSign"));
		}

		public bool IsEncryptOptionSet() {
			return getBool((string) DictionaryHelper.D(mAggCon, "OptionEncrypt"));
		}

		public bool IsCompressOptionSet() {
			return getBool((string) DictionaryHelper.D(mAggCon, "OptionCompress"));
		}

		public bool IsSignRequired() {
			return getBool((string) DictionaryHelper.D(mAggCon, "RequireSign"));
		}

		public bool IsMdnRequested() {
			return getBool((string) DictionaryHelper.D(mAggCon, "RequestMDN"));
		}

		public bool IsEncryptRequired() {
			return getBool((string) DictionaryHelper.D(mAggCon, "RequireEncrypt"));
		}

		public bool IsMdnSigned() {
			string opt = (string) DictionaryHelper.D(mAggCon, "RequestMDNSigned");
			// Unlike the other flags, a missing or empty RequestMDNSigned means true.
			if (opt == null || opt.Equals("")) {
				return true;
			}	else {
				return getBool((string) DictionaryHelper.D(mAggCon, "RequestMDNSigned"));
			}
		}

		public bool IsMdnSynchronous() {
			string opt = (string) DictionaryHelper.D(mAggCon, "RequestMDNSynchronous");
			// A missing or empty RequestMDNSynchronous also means true.
			if (opt == null || opt.Equals("")) {
				return true;
			} else {
				return getBool((string) DictionaryHelper.D(mAggCon, "RequestMDNSynchronous"));
			}
		}

		public void LoadPartner(string partner) {
			// Always lets the host adjust the partner directory, when a host was given.
			loadPartnerInfo(partner, true);
		}
		
		public void LoadAggregate(string directory) {
			try {
				mAggCon = new Hashtable();
				// Needs no data directory, and unlike LoadPartner the host extension hook is not
				// used.
				loadProfile(directory, null, false);
			}
			catch (As4Exception e) {
				throw new As4Exception(607, "Invalid aggregate: " + As4Exception.t(e));
			}
		}

		public string GetSetting(string property) {
			return (string)DictionaryHelper.D(mAggCon, property);
		}

		public void Reset() {
			mGf.VOg();
			mGf.ul(true);
			mDir = "";
			mPartner = "";
			mSelf = true;
			mAggCon.Clear();
		}

		/// <summary>
		/// The ISoapCallbacks notifications are accepted and ignored here.
		/// </summary>
		public void OnPartnerLoading(string value) {
		}
	
		public void OnPartnerSaved(string value) {
		}
		
		public void OnMessageStored(string value, string dataDir, string binDir, bool testMode) {
		}
	 
		public void OnErrorLogged(string value) {
		}
		
		public override void ReportError(int logLevel, string logMessage) {
			if (mProcessor != null) {
				mProcessor.e(logLevel, logMessage);
			}
		}
		
		public void OnDirectoryPrepared(string value, string[] headers) {
		}
		
		public void OnProfileLoaded(string value) {
		}
		
		public void OnFileReceived(string value) {
		}
		
		public void OnFileSent(string value) {
		}
		
		public void OnTransferComplete(string key, string value) {
		}

		public void OnMdnReceived(string key, string value, string contentType, bool isAppFile) {
		}
		
		public void OnStatusChanged(string key, string value) {
		}
	}
}
