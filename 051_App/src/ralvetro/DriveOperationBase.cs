/*
 * Turns an input record into a configured drive object and writes drive items back as output
 * fields. Initialize must run first, because every other member reads the drive object and the
 * fields it sets. Each request is wrapped so that LogRequest runs before it and LogResponse runs
 * in a finally block after it, even when the request throws. WriteResource can send more listing
 * requests of its own for a folder, on the same drive object. ApplyDriveScope adds the drive-scope
 * query parameters that both WriteResource and the listing operations use.
 */
using System.Text.RegularExpressions;

namespace ralvetro {
	/// <summary>
	/// Base for the operation classes. The interface members at the bottom have empty bodies.
	/// </summary>
	internal class DriveOperationBase : UVl,Ufa {
		/// <summary>
		/// Stays null until Initialize runs. Each call to Initialize replaces it with a new object,
		/// so settings from an earlier call are not carried over.
		/// </summary>
		protected internal Ufj drive = null;
		/// <summary>
		/// Set to 0 in Initialize. Subclasses use it as the index of the single item they fill in
		/// before a request.
		/// </summary>
		protected internal int itemIndex;
		/// <summary>
		/// Read from MaximumRequestRetries, with a default of 5.
		/// </summary>
		protected internal int maxRequestRetries;

		/// <summary>
		/// Read from RetryWaitTime, with a default of 2.
		/// </summary>
		protected internal int retryWaitTime;
		/// <summary>
		/// Read from TeamDriveSupport (default false). ApplyDriveScope reads it to choose
		/// includeItemsFromAllDrives and corpora.
		/// </summary>
		protected internal bool teamDriveSupport=false;
		/// <summary>
		/// Read from DomainSharedFilesOnly (default false). When set, ApplyDriveScope adds
		/// corpora=domain as its last step.
		/// </summary>
		protected internal bool domainSharedFilesOnly=false;
		/// <summary>
		/// Filled from ResourceId, or from Id when the ResourceId check fails. It stays null when
		/// neither input is given.
		/// </summary>
		protected internal string resourceId;
		protected internal string accessToken="";
		protected internal string tag=null;

		/// <summary>
		/// Describes the connection inputs, prefixed with the namespace declaration. It is an
		/// instance initializer reading a static field, so the static value is already assigned
		/// when the concatenation runs.
		/// </summary>
		protected internal string inputsDescription=NamespaceDeclaration
+"<input name=OAuthAccessToken desc='The OAuth access token obtained by completing the GetOAuthAccessToken stored procedure.' />"
+"<input name='timeout'           desc='The timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />"
+"<input name='proxy_server'      desc='The IP address or host name of the proxy server used for the request.' source='proxy_server' />"
+"<input name='proxy_auto'        desc='Whether or not the proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' />"
+"<input name='proxy_port'        desc='The port number of the proxy server.' source='proxy_port' />"
+"<input name='proxy_user'        desc='The user Id used to authenticate with the proxy server.' source='proxy_user' />"
+"<input name='proxy_password'    desc='The password used to authenticate with the proxy server.' source='proxy_password' />"
+"<input name='proxy_authscheme'  desc='The authentication scheme of the proxy server.'  values='BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE' def='BASIC' />"
+"<input name='proxy_authtoken'   desc='The proxy authentication token.' />"
+"<input name='proxy_ssltype'     desc='The SSL type of the proxy server.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>"
+"<input name='firewall_server'   desc='The IP address or host name of the firewall.' source='firewall_host' />"
+"<input name='firewall_port'     desc='The port number of the firewall.' source='firewall_port' />"
+"<input name='firewall_user'     desc='The user Id used to authenticate with the firewall.' source='firewall_user' />"
+"<input name='firewall_password' desc='The password used to authenticate with the firewall.' source='firewall_password' />"
+"<input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>"
+"<input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thumbprint, or the SHA-1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/>"
+"<input name=internalconfig#     desc='Sets an internal configuration setting.'/>"
+"<input name='logfile'           desc='The file where exchanged/transferred data is logged.'/>"
+"<input name='verbosity'         desc='The detail level to use when logging the exchanged/transferred data to the file specified by the logfile input.'/>";

		public static string NamespaceDeclaration="<ns name='http://www.melmetro.com/ns?GoogleDriveOps/v1/' />";

		public void Initialize(wgo input) {
			drive=new Ufj();
			drive.X(this);

			// From here on, input and this.k refer to the same record, and both are used below.
			this.k=input;

			drive.fQ("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
			itemIndex=0;

			// ResourceId takes precedence. Id is read only when the ResourceId check fails.
			if(!UnV.QF(input.md("ResourceId"))) {
				resourceId=input.md("ResourceId");
			}
			else if(!UnV.QF(input.md("Id"))) {
				resourceId=input.md("Id");
			}
			teamDriveSupport=UnV.pH(this.k.md("TeamDriveSupport"),false);
			domainSharedFilesOnly=UnV.pH(this.k.md("DomainSharedFilesOnly"),false);
			this.maxRequestRetries=UnV.pT(input.md("MaximumRequestRetries"),5);
			retryWaitTime=UnV.pT(input.md("RetryWaitTime"),2);
			// OAuthAccessToken takes precedence over authtoken in the same way as ResourceId over
			// Id.
			if(!UnV.QF(input.md("OAuthAccessToken"))) {
				accessToken=input.md("OAuthAccessToken");
			}
			else if(!UnV.QF(input.md("authtoken"))) {
				accessToken=input.md("authtoken");
			}
			// With an apikey input, no token is required and no Bearer value is set. Without one,
			// a missing token throws through DriveMessages before any request is sent.
			bool hasApiKey=!UnV.QF(this.k.md("apikey"));
			if(!hasApiKey) {
				if(UnV.QF(accessToken))
					throw DriveMessages.CreateException("Google Drive Exception","You must supply the OAuthAccessToken.");
				drive.U("Bearer "+accessToken);
			}
			// For offline tests, the host is pointed at the loopback address on the port given in
			// RandomTclServerPort.
			if(UnV.pm(input.md("OfflineTestsTcl"),"true")) {
				drive.fQ("HostName=http://127.0.0.1:"+input.md("RandomTclServerPort"));
			}
			// The timeout is applied only when it is positive. Zero or a negative value leaves the
			// drive object's default in place.
			int timeout=mRo.i(this.k.md("timeout"));
			if(timeout>0) {
				drive.fe(timeout);
			}
			if(UnV.pm(this.k.md("proxy_auto"),"true")) {
				drive.fQ("RaiseProxyReadErrors=false");
				drive.Uc(true);
			}
			// Explicit proxy settings apply only when proxy_auto matches "false". Automatic
			// detection and an explicit proxy are therefore never configured together.
			if(!UnV.QF(this.k.md("proxy_server"))&&UnV.pm(this.k.md("proxy_auto"),"false")) {
				drive.Ue(this.k.md("proxy_server"));
				if(!UnV.QF(this.k.md("proxy_port"))) {
					drive.Un(UnV.pT(this.k.md("proxy_port"),0));
				}
				// Maps basic, digest, proprietary, none and ntlm to 0 through 4. Any other value
				// leaves the scheme as it was.
				string authScheme=this.k.md("proxy_authscheme");
				if(!UnV.QF(authScheme)) {
					if(mXS.a(authScheme,"basic")) {
						drive.Uh(0);
					}
					else if(mXS.a(authScheme,"digest")) {
						drive.Uh(1);
					}
					else if(mXS.a(authScheme,"proprietary")) {
						drive.Uh(2);
					}
					else if(mXS.a(authScheme,"none")) {
						drive.Uh(3);
					}
					else if(mXS.a(authScheme,"ntlm")) {
						drive.Uh(4);
					}
				}
				if(!UnV.QF(this.k.md("proxy_user"))) {
					drive.UQ(this.k.md("proxy_user"));
				}
				if(!UnV.QF(this.k.md("proxy_password"))) {
					drive.UI(this.k.md("proxy_password"));
				}
				string proxyAuthToken=this.k.md("proxy_authtoken");
				if(!UnV.QF(proxyAuthToken)) {
					drive.fQ("ProxyAuthorization="+proxyAuthToken);
				}
				// Unlike the scheme, this value is not checked before matching. A missing or
				// unmatched ssl type leaves the setting as it was.
				string sslType=this.k.md("proxy_ssltype");
				if(mXS.a(sslType,"auto")) {
					drive.Uo(0);
				}
				else if(mXS.a(sslType,"always")) {
					drive.Uo(1);
				}
				else if(mXS.a(sslType,"never")) {
					drive.Uo(2);
				}
				else if(mXS.a(sslType,"tunnel")) {
					drive.Uo(3);
				}
			}
			string firewallServer=this.k.md("firewall_server");
			// The firewall is configured only when firewall_server is given. The port is passed
			// through mRo.i even when firewall_port is absent.
			if(!UnV.QF(firewallServer)) {
				drive.C();
				drive.e(firewallServer);
				drive.S(mRo.i(this.k.md("firewall_port")));
				string firewallUser=this.k.md("firewall_user");
				// The password is sent only together with a user.
				if(!UnV.QF(firewallUser)) {
					drive.R(firewallUser);
					drive.p(this.k.md("firewall_password"));
				}
				string firewallType=this.k.md("firewall_type");
				if(!UnV.QF(firewallType)) {
					// Maps none, tunnel, socks4 and socks5 to 0 through 3. Other values leave the
					// type as it was.
					if(mXS.a(firewallType,"none")) {
						drive.n(0);
					}
					else if(mXS.a(firewallType,"tunnel")) {
						drive.n(1);
					}
					else if(mXS.a(firewallType,"socks4")) {
						drive.n(2);
					}
					else if(mXS.a(firewallType,"socks5")) {
						drive.n(3);
					}
				}
			}
			// Each repeated internalconfig input is passed on in order, from index 0 up to the
			// count.
			if(this.k.mI("internalconfig")>0) {
				int configCount=this.k.ru().mm("internalconfig");
				for(int n=0;n<configCount;n++) {
					drive.fQ(this.k.Nj("internalconfig",n));
				}
			}
			// Always sent, even when UseHTTPKeepAlive is absent.
			drive.fQ("KeepAlive="+this.k.md("UseHTTPKeepAlive"));
		}

		/// <summary>
		/// Switches on request capture before the call, so LogResponse can read TransferredRequest
		/// afterwards. A line is written only when a logfile input is given.
		/// </summary>
		protected internal void LogRequest(string operation) {
			drive.fQ("TransferredRequest=On");
			string logFile=UnV.pn(this.k.md("logfile"),"");
			if(!UnV.QF(logFile)) {
				Uhj log=Uhj.e(logFile);
				string[] values=new string[1];
				values[0]=operation;
				log.X(2,"[Request] {0}",values);
			}
		}

		/// <summary>
		/// When a logfile is given, writes the status line at level 2, then the full request and
		/// the full response at level 3. The same builder is reused for the second block after the
		/// call on it that takes 0.
		/// </summary>
		protected internal void LogResponse() {
			string logFile=UnV.pn(this.k.md("logfile"),"");
			if(!UnV.QF(logFile)) {
				Uhj log=Uhj.e(logFile);
				string[] values=new string[1];
				values[0]=drive.fQ("StatusLine");
				log.X(2,"[Response] {0}",values);
				mXR text=new mXR();
				text.fV("[Request]\r\n[HTTP Headers]\r\n");
				// Sent headers pass through RedactCredentials before they are logged, so
				// credential headers never reach the log file.
				text.fV(RedactCredentials(UnV.uS(new fQU<string>(),drive.fQ("SentHeaders"),null,false)));
				text.fV(drive.fQ("TransferredRequest"));
				Uhj.e(logFile).U(3,text.ToString());
				text.i(0);
				text.fV("[Response]\r\n[HTTP Headers]\r\n").fV(drive.fQ("StatusLine")).fV("\r\n");
				text.fV(drive.fQ("TransferredHeaders"));
				text.fV(drive.fQ("TransferredData"));
				Uhj.e(logFile).U(3,text.ToString());
			}
		}

		/// <summary>
		/// Keeps each Authorization or Proxy-Authorization header name and replaces its value, per
		/// line and case-insensitively. For example, "authorization: Bearer abc" becomes
		/// "authorization: [redacted]". A null input is returned as is.
		/// </summary>
		private static string RedactCredentials(string headers) {
			if(headers==null) {
				return headers;
			}
			return Regex.Replace(headers,@"(?im)^((?:Proxy-)?Authorization:[ \t]*)[^\r\n]*","$1[redacted]");
		}

		/// <summary>
		/// Writes one output row for the item at index. A folder's children are listed only when
		/// the input is not skipChildren=true and the item has an id.
		/// </summary>
		protected internal void WriteResource(int index) {
			mXR childIds=new mXR();
			mXR childLinks=new mXR();
			string id=drive.UT(index);
			// An item counts as a folder only when this value equals 1.
			bool isFolder=drive.fm(index)==1;
			this.k.NN("Id",id);
			this.k.NN("Name",drive.Ua(index));
			this.k.NN("Description",drive.Ul(index));
			this.k.NN("Extension",drive.UB(index));
			this.k.NN("MIMEType",drive.UR(index));
			this.k.NN("CreatedTime",drive.US(index));
			this.k.NN("ModifiedTime",drive.Ug(index));
			this.k.NN("Size",UnV.QP(drive.fU(index)));
			this.k.NN("OwnerName",drive.Uj(index));
			this.k.NN("OwnerEmail",drive.UY(index));
			this.k.NN("Folder",isFolder?"TRUE":"FALSE");
			this.k.NN("Starred",UnV.Qs(drive.ff(index)));
			this.k.NN("Trashed",UnV.Qs(drive.fw(index)));
			this.k.NN("Viewed",UnV.Qs(drive.fV(index)));
			this.k.NN("ParentIds",UnV.pn(drive.Uz(index),null));
			this.k.NN("TeamDriveId",drive.fX(index));
			if(isFolder&&!UnV.pH(this.k.md("skipChildren"),false)&&!UnV.QF(id)) {
				// Children are filtered by the MIME type of this item itself, read again at this
				// index.
				string mimeType=drive.UR(index);
				// Requests child pages until the service returns no next-page token. Each pass
				// resets the query and sends back the token from the previous page.
				string nextPageToken=null;
				while(true) {
					drive.L();
					drive.ul("q","mimeType='"+mimeType+"'");
					ApplyDriveScope();
					if(!UnV.QF(nextPageToken)) {
						drive.ul("pageToken",nextPageToken);
					}
					try {
						LogRequest("ListChildrenResources");
						drive.fl(id);
					}
					finally {
						LogResponse();
					}
					// Children of each page are joined as the page arrives. Ids and links are
					// separated by ";" with no trailing separator.
					for(int n=0;n<drive.G();n++) {
						childIds.fV(childIds.G()>0?";"+drive.D(n):drive.D(n));
						childLinks.fV(childLinks.G()>0?";"+drive.h(n):drive.h(n));
					}
					nextPageToken=drive.n();
					if(UnV.QF(nextPageToken)) {
						break;
					}
				}
			}
			// When no child was collected, both fields are written as null.
			this.k.NN("ChildIds",UnV.QF(childIds.ToString())?null:childIds.ToString());
			this.k.NN("ChildLinks",UnV.QF(childLinks.ToString())?null:childLinks.ToString());
		}

		/// <summary>
		/// Writes one output row for a shared drive. Capabilities are turned into text from a bit
		/// mask.
		/// </summary>
		internal void WriteTeamDrive(int index) {
			string[] capabilityDescriptions={
				 "User can add children to the shared drive's folders."
				,"User can change the shared drive's copyRequiresWriterPermission restriction."
				,"User can change the shared drive's domainUsersOnly restriction."
				,"User can change the shared drive's background image."
				,"User can change the shared drive's driveMembersOnly restriction."
				,"User can comment on the shared drive's files."
				,"User can copy files in the shared drive."
				,"User can permanently delete children from the shared drive's folders."
				,"User can delete the shared drive."
				,"User can download the shared drive's files."
				,"User can edit the shared drive's files."
				,"User can list children of folders in the shared drive."
				,"User can add, remove, and update shared drive members."
				,"User can read revisions of the shared drive's files."
				,"User can rename the shared drive's files and folders."
				,"User can rename the shared drive."
				,"User can share the shared drive's files and folders."
				,"User can trash children from the shared drive's folders."
			};
			int capabilities=drive.fh(index);
			mXR text=new mXR();
			// Bit i selects description i, and the descriptions are joined by CRLF. For example, a
			// mask of 5 (bits 0 and 2) gives the first and third lines. Bits 18 and above are
			// ignored.
			for(int bit=0;bit<capabilityDescriptions.Length;bit++) {
				if((capabilities>>bit&1)>0) {
					if(text.G()>0) {
						text.fV("\r\n");
					}
					text.fV(capabilityDescriptions[bit]);
				}
			}
			this.k.NN("Id",drive.fI(index));
			this.k.NN("Name",drive.fn(index));
			this.k.NN("Capabilities",text.ToString());
			this.k.NN("CreatedTime",drive.fc(index));
		}

		/// <summary>
		/// For example, with team drive support and TeamDriveId X, the request gets
		/// includeItemsFromAllDrives=true, corpora=drive and driveId=X. Without a TeamDriveId it
		/// gets corpora=allDrives.
		/// </summary>
		protected internal void ApplyDriveScope() {
			if(teamDriveSupport) {
				drive.ul("includeItemsFromAllDrives","true");
				if(!UnV.QF(this.k.md("TeamDriveId"))) {
					drive.ul("corpora","drive");
					drive.ul("driveId",this.k.md("TeamDriveId"));
				}
				else {
					drive.ul("corpora","allDrives");
				}
			}
			else {
				drive.ul("includeItemsFromAllDrives","false");
			}
			if(domainSharedFilesOnly) {
				drive.ul("corpora","domain");
			}
		}

		/// <summary>
		/// These members have empty bodies and only fill out the implemented interfaces. Calling
		/// them has no effect.
		/// </summary>
		public void x(string c,string g,bool r,string s,int v) {
		}

		public void yQ(int c,int g,bool[] r) {
		}

		public void d(string c,int g,int r,string s,string v,bool w) {
		}

		public void T(string c,string g,string r,string s,int v,string w,string y,string z,long ac,bool ah) {
		}

		public void yT(int c,long g,int r,byte[] s) {
		}

		public void yl(int c,long g,long r,int s) {
		}

		public void yH(int c,string g,string r) {
		}

		public void j(string c,string g,string r,bool s,int v,int w) {
		}
	}
}
