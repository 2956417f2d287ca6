/*
 * Wraps a request handler that the client creates and owns, exposing its settings and actions as
 * plain methods and passing its events on to an optional journal writer. Setters and actions
 * forward to the handler and rethrow ArchiveException as AbortException; plain getters such as
 * GetPayload and the header accessors do no conversion. Enum-style setters map case-insensitive
 * names to the handler's numeric codes. Dispose releases the handler and leaves the client
 * unusable. Event methods forward to the callbacks object when one is set and otherwise do
 * nothing.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace DataProvider
{
	internal class StorageClient : StorageClientBase , ExtendedEventSink , IBoxApiSession , IChunkSink , IDisposable
	{
		/// <summary>
		/// Target for forwarded events. Null means events are dropped, and SetCallbacks can replace
		/// it at any time.
		/// </summary>
		private IJournalWriter callbacks;
		
		/// <summary>
		/// Both shorter constructors pass null for the callbacks and for the event owner.
		/// </summary>
		public StorageClient() : this(null)
		{
		}
		
		public StorageClient(IJournalWriter c) : this(c, null)
		{
		}
		
		public StorageClient(IJournalWriter c, object f)
		{
			handler = null;
			callbacks = null;
			
			callbacks = c;
			try
			{
				// The handler reports back to this client, and its second argument is f, or this
				// client when f is null. If the handler or any default setter throws
				// ArchiveException, construction still completes and the later defaults are
				// skipped. If the handler constructor itself throws, handler stays null.
				handler = new AuthenticatedPacketHandler(this, null != f ? f : this);
				
				// Call the default settings.
				handler.SetAccessKey("");
				handler.SetSecurityLevel(0);
				handler.SetInitializationVector("");
				handler.SetEncryptionAlgorithm(0);
				handler.SetRequestTimeout(0);
				handler.SetLocalFile("");
				handler.SetOverwrite(false);
				
				handler.SetRegion("us-east-1");
				
				handler.SetServiceName("");
				handler.SetCertificateStore(0);
				handler.SetIdleTimeout(60);
			}
			catch (ArchiveException)
			{
			}
		}
		
		public void Dispose()
		{
			// A second call does nothing because handler is nulled. After Dispose, every other
			// member that uses handler throws NullReferenceException.
			if (null != handler)
			{
				handler.Dispose();
				handler = null;
			}
		}
		
		public void SetCallbacks(IJournalWriter c)
		{
			// Replaces the event target; passing null stops all forwarding.
			callbacks = c;
		}
		
		public void SetAccessKey(string c)
		{
			try
			{
				handler.SetAccessKey(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetSecurityLevel(int c)
		{
			try
			{
				handler.SetSecurityLevel(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		/// <summary>
		/// The value goes to the handler's initialization-vector setter.
		/// </summary>
		public void SetSecretKey(string c)
		{
			try
			{
				handler.SetInitializationVector(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetServiceUrl(string c)
		{
			try
			{
				handler.SetServiceUrl(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetSessionToken(string c)
		{
			try
			{
				// The token is handed to the handler as its password.
				handler.SetPassword(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void ResetFirewall()
		{
			try
			{
				// Installs a new ClearRequest as the firewall instead of changing the existing
				// firewall object.
				handler.SetFirewall(new ClearRequest());
			}
			catch (ArchiveException c)
			{
				throw new AbortException(c);
			}
		}
		
		public int GetProxyPort()
		{
			// Returns the firewall type code that SetFirewallType writes. For example, after
			// SetProxyKindName("socks5") it returns 3.
			int c = handler.GetFirewall().GetFirewallType();
			return c;
		}
		
		public void SetFirewallType(int c)
		{
			try
			{
				// Changes the type on the current firewall object, which after ResetFirewall is
				// the new one.
				handler.GetFirewall().SetFirewallType(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetProxyKindName(string c)
		{
			try
			{
				if (null == c)
				{
					throw new ArchiveException("The Enum string value can't be null.");
				}
				// ToUpper makes the match case-insensitive, so "socks4a" maps to 10. Null and
				// unknown names raise ArchiveException, which the catch below converts. The
				// AbortException that SetFirewallType may throw passes through unchanged, since
				// only ArchiveException is caught.
				switch (c.ToUpper())
				{
					case "NONE":
						this.SetFirewallType(0);
						break;
					case "TUNNEL":
						this.SetFirewallType(1);
						break;
					case "SOCKS4":
						this.SetFirewallType(2);
						break;
					case "SOCKS5":
						this.SetFirewallType(3);
						break;
					case "SOCKS4A":
						this.SetFirewallType(10);
						break;
					default:
						throw new ArchiveException("The Enum string value '" + c + "' is invalid.");
				}
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetFirewallHost(string c)
		{
			try
			{
				handler.GetFirewall().SetHost(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetFirewallPassword(string c)
		{
			try
			{
				handler.GetFirewall().SetPassword(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetFirewallPort(int c)
		{
			try
			{
				handler.GetFirewall().SetPort(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetFirewallUser(string c)
		{
			try
			{
				handler.GetFirewall().SetUser(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetRequestTimeout(int c)
		{
			try
			{
				handler.SetRequestTimeout(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetUserAgent(string c)
		{
			try
			{
				handler.SetUserAgent(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public byte[] GetPayload()
		{
			byte[] c = handler.GetPayload();
			return c;
		}
		
		public void SetPayload(byte[] c)
		{
			try
			{
				handler.SetPayload(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetEncoding(string c)
		{
			try
			{
				handler.SetEncoding(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public string GetContent()
		{
			string c = handler.GetContent();
			return c;
		}
		
		public void SetContent(string c)
		{
			try
			{
				handler.SetContent(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public int GetHeaderCount()
		{
			// GetHeaderCount bounds the index that GetHeaderName and GetHeaderValue accept. None
			// of the three converts exceptions.
			int c = handler.GetHeaders().Count;
			return c;
		}
		
		public string GetHeaderName(int c)
		{
			string f = ((ObjectOptions)(handler.GetHeaders())[c]).GetKey();
			return f;
		}
		
		public string GetHeaderValue(int c)
		{
			// The value comes from the entry's GetContentType, while the name comes from its
			// GetKey.
			string f = ((ObjectOptions)(handler.GetHeaders())[c]).GetContentType();
			return f;
		}
		
		public string GetResponseText()
		{
			string c = handler.GetResponseText();
			return c;
		}
		
		public void SetBucketName(string c)
		{
			try
			{
				handler.SetBucketName(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetFlag(bool c)
		{
			try
			{
				// Forwarded as the handler's overwrite flag, which the constructor defaults to
				// false.
				handler.SetOverwrite(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void AddDefaultRule()
		{
			try
			{
				// Installs a new ProxyConfig. The proxy setters below change whichever proxy
				// object GetProxy returns.
				handler.SetProxy(new ProxyConfig());
			}
			catch (ArchiveException c)
			{
				throw new AbortException(c);
			}
		}
		
		public void SetProxy(string c, int f)
		{
			try
			{
				handler.SetProxy(new ProxyConfig(c, f));
			}
			catch (ArchiveException t)
			{
				throw new AbortException(t);
			}
		}
		
		public void SetAuthMethodIndex(int c)
		{
			try
			{
				handler.GetProxy().SetAuthScheme(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetProxyScheme(string c)
		{
			try
			{
				if (null == c)
				{
					throw new ArchiveException("The Enum string value can't be null.");
				}
				// Maps BASIC 0, DIGEST 1, PROPRIETARY 2, NONE 3, NTLM 4 and NEGOTIATE 5 to the
				// proxy auth scheme, ignoring case. Null or any other name becomes AbortException.
				switch (c.ToUpper())
				{
					case "BASIC":
						this.SetAuthMethodIndex(0);
						break;
					case "DIGEST":
						this.SetAuthMethodIndex(1);
						break;
					case "PROPRIETARY":
						this.SetAuthMethodIndex(2);
						break;
					case "NONE":
						this.SetAuthMethodIndex(3);
						break;
					case "NTLM":
						this.SetAuthMethodIndex(4);
						break;
					case "NEGOTIATE":
						this.SetAuthMethodIndex(5);
						break;
					default:
						throw new ArchiveException("The Enum string value '" + c + "' is invalid.");
				}
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetRaiseReadErrors(bool c)
		{
			try
			{
				// Forwarded as the proxy's use-default-credentials flag.
				handler.GetProxy().SetUseDefaultCredentials(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetProxyPassword(string c)
		{
			try
			{
				handler.GetProxy().SetPassword(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetAuthLevel(int c)
		{
			try
			{
				// The value is set as the proxy port.
				handler.GetProxy().SetPort(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetAuthRealm(string c)
		{
			try
			{
				// The value is set as the proxy host.
				handler.GetProxy().SetHost(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetProxySslType(int c)
		{
			try
			{
				// Stored as the proxy's flags. SetCredentialsModeName feeds codes 0 to 3 into it.
				handler.GetProxy().SetFlags(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetCredentialsModeName(string c)
		{
			try
			{
				if (null == c)
				{
					throw new ArchiveException("The Enum string value can't be null.");
				}
				// AUTOMATIC 0, ALWAYS 1, NEVER 2 and TUNNEL 3, ignoring case; for example, "never"
				// sets the proxy flags to 2.
				switch (c.ToUpper())
				{
					case "AUTOMATIC":
						this.SetProxySslType(0);
						break;
					case "ALWAYS":
						this.SetProxySslType(1);
						break;
					case "NEVER":
						this.SetProxySslType(2);
						break;
					case "TUNNEL":
						this.SetProxySslType(3);
						break;
					default:
						throw new ArchiveException("The Enum string value '" + c + "' is invalid.");
				}
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetProxyUser(string c)
		{
			try
			{
				handler.GetProxy().SetUserName(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetRegionName(string c)
		{
			try
			{
				handler.SetRegionName(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetRegion(string c)
		{
			try
			{
				handler.SetRegion(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetServiceName(string c)
		{
			try
			{
				handler.SetServiceName(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetProviderType(int c)
		{
			try
			{
				handler.SetProviderType(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetProviderTypeName(string c)
		{
			try
			{
				if (null == c)
				{
					throw new ArchiveException("The Enum string value can't be null.");
				}
				// Names map to codes 0 through 12 in switch order, and CUSTOM maps to 255,
				// ignoring case; "custom" gives 255. Null or unlisted names become AbortException.
				switch (c.ToUpper())
				{
					case "AMAZON_S3":
						this.SetProviderType(0);
						break;
					case "DIGITAL_OCEAN":
						this.SetProviderType(1);
						break;
					case "GOOGLE_STORAGE":
						this.SetProviderType(2);
						break;
					case "WASABI":
						this.SetProviderType(3);
						break;
					case "BACKBLAZE_B2":
						this.SetProviderType(4);
						break;
					case "HUAWEI":
						this.SetProviderType(5);
						break;
					case "ALIBABA":
						this.SetProviderType(6);
						break;
					case "IBM":
						this.SetProviderType(7);
						break;
					case "ORACLE":
						this.SetProviderType(8);
						break;
					case "LINODE":
						this.SetProviderType(9);
						break;
					case "CLOUDFLARE_R2":
						this.SetProviderType(10);
						break;
					case "SEAGATE_LYVE_CLOUD":
						this.SetProviderType(11);
						break;
					case "OORT_DSS":
						this.SetProviderType(12);
						break;
					case "CUSTOM":
						this.SetProviderType(255);
						break;
					default:
						throw new ArchiveException("The Enum string value '" + c + "' is invalid.");
				}
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void LoadServerCertificateFile(string c)
		{
			try
			{
				handler.SetServerCertificate(new CertStoreSettings(c));
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		

		public void LoadServerCertificateBytes(byte[] c)
		{
			try
			{
				// Clone gives the handler its own copy, so later changes to the caller's array
				// don't reach it. A null array is passed through as null.
				handler.SetServerCertificate(new CertStoreSettings(null != c ? (byte[])c.Clone() : null));
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}

		public void SetServerCertificate(int c, string f, string t, string v)
		{
			try
			{
				// Server and client certificates go to separate handler setters built from the
				// same four values.
				handler.SetServerCertificate(new CertStoreSettings(c, f, t, v));
			}
			catch (ArchiveException w)
			{
				throw new AbortException(w);
			}
		}

		public void SetClientCertificate(int c, string f, string t, string v)
		{
			try
			{
				handler.SetClientCertificate(new CertStoreSettings(c, f, t, v));
			}
			catch (ArchiveException w)
			{
				throw new AbortException(w);
			}
		}
		
		public void SetCertificateStore(int c)
		{
			try
			{
				handler.SetCertificateStore(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetIdleTimeout(int c)
		{
			try
			{
				handler.SetIdleTimeout(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetFollowRedirects(bool c)
		{
			try
			{
				handler.SetFollowRedirects(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetStrictMode(bool c)
		{
			try
			{
				handler.SetStrictMode(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public bool IsComplete()
		{
			try
			{
				bool c = handler.IsComplete();
				return c;
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void SetParameter(string c, string f)
		{
			try
			{
				handler.SetParameter(c, f);
			}
			catch (ArchiveException t)
			{
				throw new AbortException(t);
			}
		}
		
		public string SendCommand(string c)
		{
			try
			{
				string f = handler.SendCommand(c);
				return f;
			}
			catch (ArchiveException t)
			{
				throw new AbortException(t);
			}
		}
		
		public void AddParameter(string c, string f, string t)
		{
			try
			{
				handler.AddParameter(c, f, t);
			}
			catch (ArchiveException v)
			{
				throw new AbortException(v);
			}
		}
		
		public void Reset()
		{
			try
			{
				// Only the handler is reset; the callbacks and the handler object itself are kept.
				handler.Reset();
			}
			catch (ArchiveException c)
			{
				throw new AbortException(c);
			}
		}
		
		public void SetSignature(string c)
		{
			try
			{
				handler.SetSignature(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}

		public void Execute()
		{
			try
			{
				handler.Execute();
			}
			catch (ArchiveException c)
			{
				throw new AbortException(c);
			}
		}
		
		public void SetDigest(string c)
		{
			try
			{
				handler.SetDigest(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public string GetStatus()
		{
			try
			{
				string c = handler.GetStatus();
				return c;
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public string GetValue(string c, int f)
		{
			try
			{
				string t = handler.GetValue(c, f);
				return t;
			}
			catch (ArchiveException v)
			{
				throw new AbortException(v);
			}
		}
		
		public void SetNonce(string c)
		{
			try
			{
				handler.SetNonce(c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public void Flush()
		{
			try
			{
				// Flush interrupts the handler rather than writing out buffered data.
				handler.Interrupt();
			}
			catch (ArchiveException c)
			{
				throw new AbortException(c);
			}
		}
		
		public void Close()
		{
			try
			{
				handler.Close();
			}
			catch (ArchiveException c)
			{
				throw new AbortException(c);
			}
		}
		
		public void Abort()
		{
			try
			{
				handler.Abort();
			}
			catch (ArchiveException c)
			{
				throw new AbortException(c);
			}
		}
		
		public void SetStream(Stream c)
		{
			try
			{
				// The stream must be a StreamWrapper. Any other Stream throws
				// InvalidCastException, which isn't converted to AbortException.
				handler.SetInputStream((StreamWrapper)c);
			}
			catch (ArchiveException f)
			{
				throw new AbortException(f);
			}
		}
		
		public string GetLabel(string c)
		{
			try
			{
				string f = handler.GetLabel(c);
				return f;
			}
			catch (ArchiveException t)
			{
				throw new AbortException(t);
			}
		}
		
		public void SetEntry(string c, int f, string t)
		{
			try
			{
				handler.SetEntry(c, f, t);
			}
			catch (ArchiveException v)
			{
				throw new AbortException(v);
			}
		}
		
		public virtual void NotifyHeader(string c, string f, string t, string v)
		{
			// Each Notify and On method passes its arguments unchanged to one callbacks method,
			// and does nothing while callbacks is null.
			if (null != callbacks)
			{
				callbacks.OnHeader(c, f, t, v);
			}
		}
		
		public virtual void NotifyProgress(int c)
		{
			if (null != callbacks)
			{
				callbacks.OnStep(c);
			}
		}
		
		public virtual void NotifyMessage(int c, string f)
		{
			if (null != callbacks)
			{
				callbacks.RecordMessage(c, f);
			}
		}
		
		public virtual void NotifyFlags(int c, int f, bool[] t)
		{
			if (null != callbacks)
			{
				callbacks.OnChunkFlags(c, f, t);
			}
		}
		
		public virtual void NotifyPair(string c, string f)
		{
			if (null != callbacks)
			{
				callbacks.OnStatusUpdate(c, f);
			}
		}
		
		public virtual void NotifyTriple(int c, string f, string t)
		{
			if (null != callbacks)
			{
				callbacks.WriteTriple(c, f, t);
			}
		}
		
		public virtual void NotifyCookie(string c, string f)
		{
			if (null != callbacks)
			{
				callbacks.OnInfo(c, f);
			}
		}
		
		public virtual void NotifyRecord(string c, string f, string t, long v, string w, string aa, string ab, string ac, string ae, bool af, bool ag)
		{
			if (null != callbacks)
			{
				callbacks.OnRequestDetails(c, f, t, v, w, aa, ab, ac, ae, af, ag);
			}
		}
		
		public virtual void NotifyFile(int c, string f, string t, long v, string w, string aa, string ab)
		{
			if (null != callbacks)
			{
				callbacks.OnResponseDetails(c, f, t, v, w, aa, ab);
			}
		}
		
		public virtual void NotifyDelete(string c, string f)
		{
			if (null != callbacks)
			{
				// Goes to the callbacks' OnMessage, whereas OnMessage on this class goes to
				// LogConnectionMessage.
				callbacks.OnMessage(c, f);
			}
		}
		
		public virtual void NotifyRange(int c, long f, long t, int v)
		{
			if (null != callbacks)
			{
				// NotifyRange and NotifyCode both reach OnProgress, through different overloads.
				callbacks.OnProgress(c, f, t, v);
			}
		}
		
		public virtual void OnEnvelope(byte[] c, string f, string t, string v, bool[] w)
		{
			if (null != callbacks)
			{
				callbacks.HandleSslData(c, f, t, v, w);
			}
		}
		
		public virtual void OnMessage(string c)
		{
			if (null != callbacks)
			{
				callbacks.LogConnectionMessage(c);
			}
		}
		
		public virtual void NotifyCode(int c)
		{
			if (null != callbacks)
			{
				callbacks.OnProgress(c);
			}
		}
		
		public virtual void NotifyData(int c, long f, int t, byte[] v)
		{
			if (null != callbacks)
			{
				callbacks.OnData(c, f, t, v);
			}
		}
	}
	
	/// <summary>
	/// @deprecated </summary>
	[Obsolete]
	internal class LegacyStorageClient : StorageClient
	{
		/// <summary>
		/// The IHeaderSink constructor casts its argument to IJournalWriter. An object that doesn't
		/// implement it throws InvalidCastException, while null passes through as no callbacks.
		/// </summary>
		[Obsolete]
		public LegacyStorageClient() : base()
		{

		}
		/// <summary>
		/// @deprecated </summary>
		
		[Obsolete]
		public LegacyStorageClient(IHeaderSink c) : base((IJournalWriter)c)
		{
		}
	}
}
