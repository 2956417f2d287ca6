/*
 * Loads the own profile or a trading partner's profile from an XML configuration file and exposes
 * its settings. LoadPartner goes through LoadProfile, which needs a data directory set beforehand.
 * LoadProfile reads me.cfg for the name "self", or partner.cfg in a per-partner folder named by
 * UrlEncode. LoadProfileData then copies the root element's children into the properties table,
 * except DataDir, which resets the data directory. The getters read that table, and Reset, which
 * the constructor also runs, empties the table, the reader and the directory.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Collections;

namespace NetSuiteConnector
{
	/// <summary>
	/// Loads and holds the own and trading partner profiles.
	/// </summary>
	internal sealed class PartnerProfileManager:Buffers, IPartnerHandler
	{

		#region Private Fields
		/// <summary>
		/// Empty after construction and after Reset, so LoadProfile refuses to run until
		/// SetDataDirectory, or a DataDir entry in a loaded profile, sets it.
		/// </summary>
		private string dataDirectory = "";
		private string partnerName = "";
		private bool active = true;
		/// <summary>
		/// Settings of the profile loaded last, keyed by child element name. LoadProfile replaces
		/// the table before each load, so settings of an earlier partner do not carry over.
		/// </summary>
		private System.Collections.Hashtable properties = new System.Collections.Hashtable();
		private XmlDocumentReader reader = null;
		private PartnerEventSink eventSink = null;
		private int state = 0;
		#endregion


		#region Constructors

		/// <summary>
		/// p becomes the event sink only when it is a PartnerEventSink; otherwise errors passed to
		/// ReportError are dropped. The reader is created before Reset runs because Reset calls
		/// into it.
		/// </summary>
		public PartnerProfileManager(object p, object tg) : base(tg)
		{
			if(p is PartnerEventSink){
				this.eventSink = (PartnerEventSink)p;
			}
			this.reader = new XmlDocumentReader(this,tg);
			this.Reset();
		}

		#endregion


		#region Public Methods
		/// <summary>
		/// Builds the partner folder name in two steps: the name goes through UrlEncoder first,
		/// then the loop rewrites the result. For example, a converted text "a%20b*." becomes "a
		/// b%2a%2E".
		/// </summary>
		public static string UrlEncode(string name)
		{
			UrlEncoder conv = new UrlEncoder(null, new object());
			conv.y(EdiText.ee(name));
			conv.p(3);
			conv.JV(2);
			string filename = EdiText.ey(conv.s());			
			
			TextBuilder sb = new TextBuilder();
			for (int i = 0; i < filename.Length; i++) {
				char c = filename[i];
	 			if (c=='*') {
					sb.kqI("%2a");
				} else if (i<filename.Length-3 && c=='%' && filename[i+1]=='2' && filename[i+2]=='0') {
					// The bound i < Length-3 leaves a "%20" that ends on the last character
					// unchanged, so "a%20" stays as it is.
					sb.kqI(' ');
					i = i+2;
	 			} else if (i==filename.Length-1 && c=='.') {
					sb.kqI("%2E");
				} else {
					sb.kqI(c);
				}
			}
			return sb.J();

		}
		#endregion


		#region Private Methods

        /// <summary>
        /// Builds the encryption settings from profile values, as GetEncryptionConfig passes them:
        /// i is the store type, o the certificate, j its password and e the subject. Without a
        /// certificate there is no config. When no store type is given, one is chosen from whether
        /// the certificate location passes e() and whether a password is present.
        /// </summary>
        private EncryptionConfig CreateEncryptionConfig(string i, string o, string j, string e)
		{
			if (o==null) {
				return null;
			}
			int d = 0;
			if (i==null) {
				// The certificate is first taken as given. If that location passes neither e() nor
				// mb(), it is looked up under the data directory, and o becomes that full path
				// only when the lookup passes e().
				FileLocation tpDirFile = new FileLocation(o);
				if (!tpDirFile.e() && !tpDirFile.mb()) {
					tpDirFile = new FileLocation(this.dataDirectory + FileLocation.mZ() + o);
					if (tpDirFile.e()) {
						o = tpDirFile.mJ();
					}
				}
				// Resulting code: password with the location found gives 2, password without it
				// gives 3, no password with it gives 8, and no password without it gives 9.
				if (j!=null) {
					if (tpDirFile.e()) {
						d = 2;
					} else {
						d = 3;
					}
				} else {
					if (tpDirFile.e()) {
						d = 8;
					} else {
						d = 9;
					}
				}
			} else {
				// An explicit store type must be an integer string, since Int32.Parse throws
				// otherwise.
				d = Int32.Parse(i);
			}
			if (e==null) {
				e = "*";
			}
            return new EncryptionConfig(d, o, j, e);
		}

		/// <summary>
		/// There are two copies of the partner profiles have to be initialized, 
		/// the session data (this.reader) and the properties (this.properties)
		/// </summary>
		private void LoadProfileData(string tp, string tag, bool fSessionDataRequired)
		{
			//Clear the session data.
			reader.kWP();
			reader.dm(true);

			int num = 0;
			// fSessionDataRequired picks between reader.ms and reader.kkk for loading tp; every
			// caller in this class passes true.
			if(fSessionDataRequired){
				reader.ms(tp);
			} else {
				reader.kkk(tp);
			}
			// With no tag, the root element name decides: MyInfo sets the partner name to "self",
			// PartnerInfo takes the name from Organization, and any other root throws 607. Every
			// caller in this class passes a tag.
			if(tag == null){
				reader.df("/[1]");
				string ten = reader.pJ();
				if(ten.Equals("MyInfo")){
					tag = "MyInfo";
					this.partnerName = "self";
				}else if(ten.Equals("PartnerInfo")){
					tag = "PartnerInfo";
					reader.df("/PartnerInfo/Organization");
					this.partnerName = reader.pT();
				}else{
					string cvf = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
					throw new EdiException(607, cvf);
				}
			}
			reader.df("/" + tag);
			ObjectList cv = reader.pp();
			num = cv.Count;
			// Each child of the root becomes one setting keyed by its qualified name, except
			// DataDir. DataDir calls SetDataDirectory instead, which can throw 601 and changes
			// where later loads look.
			for(int g=0; g<num; g++){
				XmlNode cvfr = (XmlNode)cv[g];
				string tn = cvfr.GetQualifiedName();
				string jm = cvfr.GetText();
				if(tn.Equals("DataDir")){
					this.SetDataDirectory(jm);
				}else{
					DictionaryHelper.J(this.properties, tn, jm);
				}
			}
		}


		/// <summary>
		/// Load profiles
		/// There are two copies of the partner profiles have to be initialized, 
		/// the session data (this.reader) and the properties (this.properties)
		/// </summary>
		private void LoadSelfProfile()
		{
			FileLocation finf;
			string Y;
			
			// Load my profile
			try {
				// A missing me.cfg is not an error: the load simply ends with the freshly emptied
				// settings table.
				finf = new FileLocation(this.dataDirectory + FileLocation.Z() + "me.cfg");
				if (finf.e()) {
					this.LoadProfileData(finf.mJ(), "MyInfo", true);
				}
			} catch(Exception a) { 
				// Any failure, including an EdiException raised by LoadProfileData, is rethrown as
				// 604 with the cause's text taken from EdiException.O.
				Y = "Cannot load self profile: "+EdiException.O(a);
				throw new EdiException(604, Y);
			}
		}



		/// <summary>
		/// load the trade partner profiles from the data dir of the given TP
		/// There are two copies of the partner profiles have to be initialized, 
		/// the session data (this.reader) and the properties (this.properties)
		/// </summary>
		private void LoadProfile(string tpName, bool useEmbeddedVMS)
		{ 
			// Both checks run before the settings table is replaced, so a rejected call keeps the
			// previous partner's settings.
			if (this.dataDirectory == null || this.dataDirectory.Length==0) {
				throw new EdiException(602, "This operation requires data directory to be set.");
			}
			if(tpName == null || tpName.Equals("")){
				throw new EdiException(606, "Partner name not specified.");
			}
			this.properties = new System.Collections.Hashtable();
			this.partnerName = tpName;
			if(EdiText.ue(tpName, "self")){
				this.LoadSelfProfile();
			}else{
				this.LoadPartnerProfile(tpName, useEmbeddedVMS);
			}
		}




		/// <summary>
		/// Load the partner profile
		/// There are two copies of the partner profiles have to be initialized, 
		/// the session data (this.reader) and the properties (this.properties)
		/// </summary>
		private void LoadPartnerProfile(string tpName, bool useEmbeddedVMS)
		{
			string[] dataDirArr;
			FileLocation finf;
			string msg;


			// Load partner profile ---------------------
			try {
				dataDirArr = new string[1];
				// The partner folder is the data directory plus the encoded name. The array lets
				// the event sink's h call replace that path, and whatever is in element 0 after
				// the call is used.
				dataDirArr[0] = this.dataDirectory + FileLocation.Z() + PartnerProfileManager.UrlEncode(tpName);
				if(useEmbeddedVMS && this.eventSink != null){
					this.eventSink.h(tpName, dataDirArr);
				}
				finf = new FileLocation(dataDirArr[0] + FileLocation.Z() + "partner.cfg");
				if (finf.e()) {
					this.LoadProfileData(finf.mJ(), "PartnerInfo", true);
				} else {
					// The message shows the encoded folder name that was searched, next to the raw
					// partner name.
					msg = "No such partner. [" + tpName + "] Directory expected [" + PartnerProfileManager.UrlEncode(tpName) + "]";
					throw new EdiException(606, msg);
				}

			} catch(Exception e) {
				// This catch also wraps the 606 thrown just above, so a missing partner surfaces
				// as 606 with "Cannot load partner profile." in front of the original message.
				msg = "Cannot load partner profile. "+EdiException.O(e);
				throw new EdiException(606, msg);
			}
		}



		public void SetDataDirectory(string dir)
		{
			// Null or empty clears the directory without any check. Any other value must pass me()
			// on its FileLocation, and every failure there, thrown or reported, becomes 601.
			if (dir == null || dir.Equals("")) {
				this.dataDirectory = dir;
			} else {
				try {
					FileLocation finf = new FileLocation(dir);
					if (!finf.me()) {
						throw new EdiException(601, "Cannot access data directory.");
					}
					this.dataDirectory = dir;
				} catch(Exception a) {
					throw new EdiException(601, "Cannot access data directory.");
				}
			}
		}

		public string GetAsyncMdnUrl()
		{
			String Y = (String)DictionaryHelper.C(this.properties, "AsyncMDNUrl");
			return Y;
		}

		public string GetOrganization()
		{
			string name = (string) DictionaryHelper.C(this.properties, "Organization");
			return name;
		}

		/// <summary>
		/// Returns null when no EncryptionCert is set. Otherwise CreateEncryptionConfig receives
		/// the store type, certificate, password and subject in that order.
		/// </summary>
		public EncryptionConfig GetEncryptionConfig()
		{
			string cvm = (string)DictionaryHelper.C(this.properties, "EncryptionCertStoreType");
			string n = (string)DictionaryHelper.C(this.properties, "EncryptionCertSubject");
			string f = (string)DictionaryHelper.C(this.properties, "EncryptionCert");

			if(f == null){
				return null;
			}
			string p = (string)DictionaryHelper.C(this.properties, "EncryptionCertPassword");
            return CreateEncryptionConfig(cvm, f, p, n);		
		}

		public void LoadPartner(string n)
		{
			this.LoadProfile(n, true);
		}

		public string GetSetting(string o)
		{
			string p = (string) DictionaryHelper.C(this.properties, o);
			return p;
		}

		/// <summary>
		/// Runs from the constructor too. After it, LoadPartner fails with 602 until a data
		/// directory is set again.
		/// </summary>
		public void Reset()
		{
	        this.reader.kWP();
	        this.reader.dm(true);
			this.dataDirectory = "";
			this.partnerName = "";
			this.active = true;			
			this.properties.Clear();
		}

        public void OnPartnerNameChanged(string n)
		{}

        public void OnDirectoryChanged(string m)
		{}

        public void OnProfileUpdated(string n, string o, string p, bool f)
		{}

        public void OnSettingRemoved(string n)
		{}
        /// <summary>
        /// The only handler with a body: it forwards the code and message to the event sink when
        /// one was supplied, and drops them otherwise.
        /// </summary>
        public override void ReportError(int a, string m)
		{
			if (this.eventSink!=null) {
				this.eventSink.w(a, m);
			}
		}

		public void OnPartnerFilesChanged(string n, string[] p)
		{}

        public void OnPartnerLoaded(string n)    
		{}

        public void OnPartnerUnloaded(string n)
		{}

        public void OnMessageReceived(string n)
		{}

        public void OnSettingChanged(string n, string p)
		{}

        public void OnEncryptionUpdated(string n, string o, string p, bool f)
		{}

        public void OnCertificateChanged(string n, string p)
		{}

  
		#endregion





	}//End of PartnerProfileManager

}//End of namespace
