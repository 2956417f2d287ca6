/*
 * Implements an SSH server host on top of IConnectionHost2. It holds the algorithm lists,
 * certificates, logging and keep-alive settings that ApplyConfigurationOption reads and writes by
 * name. CreateClient hands each newly accepted socket a ServerConnection carrying the values
 * current at that moment. Channels are tracked in a Hashtable keyed by channel id, maintained from
 * the channel and disconnect callbacks and read by GetChannel. Callbacks from connections are
 * forwarded to the owner when it implements ISshEventSink. SetActive starts or stops listening,
 * and in UDP mode it runs a ForwardingServer loop on a background thread that shares the
 * udpRunning and forwardingServer fields with the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QueryRewriting;

namespace QueryRewriting
{
	/// <summary>
	/// Calls a base constructor and overrides members, so IConnectionHost2 is a base class here
	/// despite its interface-style name.
	/// </summary>
	internal class SshServer : IConnectionHost2
	{
		#region Private Methods

	    /// <summary>
	    /// The five algorithm fields start from AlgorithmCatalog defaults and are reassigned to the
	    /// same defaults by InitializeDefaults; each setter stores a filtered copy.
	    /// </summary>
	    private string[] keyExchangeAlgorithms = AlgorithmCatalog.KexAlgorithmsBasic;
        private string[] publicKeyAlgorithms = AlgorithmCatalog.PublicKeyAlgorithms;
        private string[] encryptionAlgorithms = AlgorithmCatalog.CipherAlgorithms;
        private string[] macAlgorithms = AlgorithmCatalog.MacAlgorithms;
        private string[] compressionAlgorithms = AlgorithmCatalog.CompressionAlgorithms;

        /// <summary>
        /// Stays null until SetServerCertificate is called; SetActive(true) throws 1301 while it is
        /// null or while its jB() call returns false.
        /// </summary>
        private Certificate serverCertificate = null;
        /// <summary>
        /// Maps a channel id string, taken from SshChannel.E(), to its SshChannel; GetChannel
        /// throws 1021 for ids not present.
        /// </summary>
        private System.Collections.Hashtable channels = new System.Collections.Hashtable();
        private string remoteVersion = "";
        /// <summary>
        /// Comma-separated method names that CreateClient passes unchanged to every new connection
        /// through SetAllowedMethods.
        /// </summary>
        private string authMethods = "password,publickey";
        private bool shutdownChannelOnEof = false;
        /// <summary>
        /// Equal to 2^30; read through GetRenegotiationThreshold and copied into each new
        /// connection.
        /// </summary>
        private long renegotiationThreshold = 1073741824;
        /// <summary>
        /// Only returned by GetHostKeys and replaced by an empty list on reinitialization; nothing
        /// else in the class reads it.
        /// </summary>
        private ObjectList2 hostKeys = new ObjectList2();
        private string serverBanner = "";
        private int gssapiMechanisms = 0;
        private string kerberosSpn = "";
        /// <summary>
        /// Not reset by InitializeDefaults, so a value set through the LogDebug option survives
        /// OnReinitialize, as do the keep-alive, packet-size and UDP fields.
        /// </summary>
        private bool logDebug = false;
        private ISshEventSink eventSink = null;
        private int maxAuthAttempts = 3;
        private int maxPacketSize = 32768;
        private bool utf8Auth = true;
        private int keepAliveInterval = 0;
        private int keepAliveCountMax = 5;
        /// <summary>
        /// LogSSHPackets reports true when this exceeds 1 and LogSSHPacketsBytes when it exceeds 2;
        /// turning either option on sets it to 3.
        /// </summary>
        private int logLevel = 1;
        /// <summary>
        /// Comma-separated wildcard patterns checked by SetRemoteVersion. Because
        /// InitializeDefaults does not reset this field but does call SetRemoteVersion, a pattern
        /// that rejects the default version string makes reinitialization throw 1002.
        /// </summary>
        private string sshVersionPattern = "*SSH-1.99-*,*SSH-2.0-*";
        /// <summary>
        /// Filtered through FilterSignatureAlgorithms both when set and when read, and sent to each
        /// connection as comma-joined text.
        /// </summary>
        private string[] pubKeySigAlgorithms = {"ssh-rsa", "rsa-sha2-256", "rsa-sha2-512", "x509v3-sign-rsa", "ssh-dss", "x509v3-sign-dss", "ecdsa-sha2-nistp256", "ecdsa-sha2-nistp384", "ecdsa-sha2-nistp521", "ssh-ed25519"};
        private bool sendExtInfoCReply = true;
		private bool fireAuthRequestAfterSig = false;
		private bool maskPublicKeys = false;
        /// <summary>
        /// Integer mode read and written by the UseStrictKeyExchange option and passed to each
        /// connection's SetUseStrictKeyExchange.
        /// </summary>
        private int strictKexMode = 1;
		private bool increaseBufFast = false;
		/// <summary>
		/// Extra certificates in order; GetAlgorithmsForCertificate treats entry i as position i +
		/// 1 after the primary certificate. The AltSSHCert* options address entries by index and
		/// ignore indexes at or beyond Count.
		/// </summary>
		private ObjectList2 altCertificates = new ObjectList2();
      	/// <summary>
      	/// Read only inside SetActive, so changing UseUDP affects the next start or stop rather
      	/// than a running listener.
      	/// </summary>
      	private bool useUdp = false;

      	/// <summary>
      	/// Shared between SetActive and the forwarding thread: SetActive sets it before starting
      	/// the thread, the thread clears it on any exception, and SetActive's wait loops stop as
      	/// soon as it is false.
      	/// </summary>
      	private bool udpRunning = false;
      	/// <summary>
      	/// Assigned on the forwarding thread; SetActive polls until it is non-null, and
      	/// GetEffectiveAuthAttempts uses it only while udpRunning is also true.
      	/// </summary>
      	private ForwardingServer forwardingServer = null;

		/// <summary>
		/// An owner that does not implement ISshEventSink leaves eventSink null, so every forwarded
		/// event is then dropped.
		/// </summary>
		public SshServer(object owner, object context) : base(owner, context)
		{
			if (owner is ISshEventSink)
			{
				eventSink = (ISshEventSink) owner;
			}
			InitializeDefaults();
		}

		/// <summary>
		/// Resets connection settings to their defaults. SetRemoteVersion runs last among the field
		/// assignments and validates against the current sshVersionPattern, so it can throw 1002.
		/// </summary>
		private void InitializeDefaults()
		{
            channels = new System.Collections.Hashtable();
            keyExchangeAlgorithms = AlgorithmCatalog.KexAlgorithmsBasic;
            publicKeyAlgorithms = AlgorithmCatalog.PublicKeyAlgorithms;
            encryptionAlgorithms = AlgorithmCatalog.CipherAlgorithms;
            macAlgorithms = AlgorithmCatalog.MacAlgorithms;
            compressionAlgorithms = AlgorithmCatalog.CompressionAlgorithms;
			serverCertificate = null;
			remoteVersion = "";
            authMethods = "password,publickey";
			shutdownChannelOnEof = false;
            renegotiationThreshold = 1073741824;
			hostKeys = new ObjectList2();
			serverBanner = "";
			this.gssapiMechanisms = 0;
			kerberosSpn = "";
			maxAuthAttempts = 3;
            utf8Auth = true;
            this.logLevel = 1;
            SetLocalPort(22);
            SetDefaultTimeout(60);
            SetRemoteVersion("SSH-2.0-IPWorks SSH Daemon 2024");
            k(true);
            J(CryptoSettings.evr);
		}
		#endregion

		public bool IsUtf8Auth()
		{
			bool result = utf8Auth;
			return result;
		}

		#region PublicMethodsProperties

        public Certificate GetServerCertificate()
		{
            Certificate result = serverCertificate;
			return result;
		}

        public ObjectList2 GetAltCertificates()
		{
		   	ObjectList2 result = altCertificates;
			return result;
		}

		/// <summary>
		/// Unlike the other algorithm getters, this returns the stored array without filtering it
		/// again on read.
		/// </summary>
		public string[] GetCompressionAlgorithms()
		{
            string[] result = compressionAlgorithms;
            return result;
		}

		public string[] GetEncryptionAlgorithms()
		{
			// Both the array setter and this getter pass the list through FilterCiphers, so the
			// result reflects the catalog's rules at the moment of reading.
			string[] result = AlgorithmCatalog.FilterCiphers(encryptionAlgorithms);
			return result;
		}

		public string[] GetKeyExchangeAlgorithms()
        {
            string[] result = AlgorithmCatalog.FilterKeyExchange(keyExchangeAlgorithms);
            return result;
        }

        public string[] GetMacAlgorithms()
        {
            string[] result = AlgorithmCatalog.FilterMacs(macAlgorithms);
            return result;
        }

        public string[] GetPubKeySigAlgorithms()
        {
            string[] result = AlgorithmCatalog.FilterSignatureAlgorithms(pubKeySigAlgorithms);
            return result;
        }

        /// <summary>
        /// Derived on each call from the primary certificate and every alternate certificate
        /// instead of being read from publicKeyAlgorithms alone.
        /// </summary>
        public string[] GetPublicKeyAlgorithms()
        {
            string[] result = GetAlgorithmsForCertificate(serverCertificate);
            return result;
        }

        /// <summary>
        /// Collects the key algorithm names of the given certificate (index 0) and then of each
        /// alternate certificate, keeping first-seen order and skipping duplicates. Example: an RSA
        /// primary for which kt() is false gives rsa-sha2-256, rsa-sha2-512, ssh-rsa,
        /// x509v3-sign-rsa, and an alternate EC key with fzs 0 adds ecdsa-sha2-nistp256, giving
        /// five names. Those names are then used to filter the configured publicKeyAlgorithms. An
        /// exception 271 from GetCertificateKeyAlgorithms is thrown outside the try block and
        /// reaches the caller.
        /// </summary>
        public string[] GetAlgorithmsForCertificate(Certificate certificate)
		{
			ObjectList2 keyAlgorithms = new ObjectList2();

            for (int i = 0; i < altCertificates.Count + 1; i++)
            {
                // The alternate certificates are included even when certificate is not the server
                // certificate, as in HandleChannelOpen.
                string[] keys = GetCertificateKeyAlgorithms(i == 0 ? certificate : (Certificate) altCertificates[i - 1]);
                // A null result (null certificate or unrecognised key kind) contributes nothing
                // instead of stopping the loop.
                if (keys != null)
                {
                    for (int j = 0; j < keys.Length; j++)
                    {
                        if (!keyAlgorithms.Contains(keys[j]))
                        {
                            keyAlgorithms.Add(keys[j]);
                        }
                    }
                }
            }

            String[] result;
            // With no names collected, for example when every certificate is null, the configured
            // list is returned as stored, without filtering.
            if (keyAlgorithms.Count == 0)
            {
                result = publicKeyAlgorithms;
            }
            else
            {
                try
                {
                    result = AlgorithmCatalog.FilterAlgorithms(publicKeyAlgorithms, "public key", StringHelper2.Hf(keyAlgorithms));
                }
                catch (PgpException)
                {
                    // A PgpException from the filter turns into an empty array; CreateClient
                    // reacts to that by throwing 1005 instead of creating the connection.
                    result = new string[0];
                }
            }

            return result;
        }

		public string GetCompressionAlgorithmsText()
        {
			// Each Text getter passes the filtered array with "," to StringHelper2.Gt;
			// ApplyConfigurationOption returns these strings when a setting is queried.
			string result = StringHelper2.Gt(",", GetCompressionAlgorithms());
            return result;
        }

        public string GetEncryptionAlgorithmsText()
        {
            string result = StringHelper2.Gt(",", GetEncryptionAlgorithms());
            return result;
        }

        public string GetKeyExchangeAlgorithmsText()
        {
            string result = StringHelper2.Gt(",", GetKeyExchangeAlgorithms());
            return result;
        }

        public string GetMacAlgorithmsText()
        {
        	string result = StringHelper2.Gt(",", GetMacAlgorithms());
            return result;
        }

        public string GetPublicKeyAlgorithmsText()
        {
            string result = StringHelper2.Gt(",", GetPublicKeyAlgorithms());
            return result;
        }

        public string GetPubKeySigAlgorithmsText()
        {
            string result = StringHelper2.Gt(",", GetPubKeySigAlgorithms());
            return result;
        }

		public bool GetSendExtInfoCReply()
		{
            bool result = this.sendExtInfoCReply;
            return result;
        }

        public int GetKeepAliveInterval()
        {
            int result = keepAliveInterval;
            return result;
        }

        public int GetKeepAliveCountMax()
        {
			int result = keepAliveCountMax;
			return result;
		}

        public int GetMaxPacketSize()
		{
            int result = maxPacketSize;
			return result;
		}

		public bool GetFireAuthRequestAfterSig()
        {
       		bool result = this.fireAuthRequestAfterSig;
            return result;
        }

        public int GetMaxAuthAttempts()
        {
       		int result = maxAuthAttempts;
           	return result;
        }

        public bool IsIncreaseBufFast()
        {
       		bool result = this.increaseBufFast;
            return result;
        }

		public bool IsMaskPublicKeys()
        {
       		bool result = this.maskPublicKeys;
            return result;
        }

        public void SetIncreaseBufFast(bool value)
		{
			increaseBufFast = value;
		}

        public string GetServerBanner()
        {
            string result = serverBanner;
			return result;
		}

        public void SetServerBanner(string value)
        {
           	// A null banner is stored as an empty string, so GetServerBanner never returns null.
           	serverBanner = (value != null) ? value : "";
		}

        public ObjectList2 GetHostKeys()
        {
            ObjectList2 result = hostKeys;
            return result;
        }

        public int GetGssapiMechanisms()
        {
            int result = gssapiMechanisms;
            return result;
        }

        public void SetGssapiMechanisms(int value)
        {
            gssapiMechanisms = value;
        }

        public override string GetKerberosSpn()
        {
            string result = kerberosSpn;
            return result;
        }

        public override void SetKerberosSpn(string value)
        {
            kerberosSpn = value;
        }

        public override int GetLogLevel()
        {
            int result = this.logLevel;
            return result;
        }

        public override void SetLogLevel(int value)
        {
            this.logLevel = value;
        }

        public bool IsLogDebug()
        {
            bool result = logDebug;
            return result;
        }

        public void SetRenegotiationThreshold(long value)
        {
            renegotiationThreshold = value;
        }

        public long GetRenegotiationThreshold()
        {
            long result = renegotiationThreshold;
            return result;
        }

        /// <summary>
        /// Stores the interval and calls OnKeepAliveChanged with it; OnTimerTick checks this field
        /// on every tick, so a value of 0 or below turns the keep-alive pass off.
        /// </summary>
        public void SetKeepAliveInterval(int value)
        {
            keepAliveInterval = value;
            OnKeepAliveChanged(value);
        }

        /// <summary>
        /// The base class is reset first, then this class's defaults are reapplied, including the
        /// listening port 22 and the 60 default timeout.
        /// </summary>
        public override void OnReinitialize()
		{
			base.OnReinitialize();
			InitializeDefaults();
		}

		/// <summary>
		/// Dispatches a named setting taken from e: for each name matched by e.U, a true e.k() puts
		/// the current value into result as text, and otherwise the new value is applied with a
		/// type-specific accessor of e. Booleans are reported as "True" or "False", and numbers by
		/// appending "". A write returns an empty string. Names that match no branch, and
		/// query-only names reached as writes, fall through to the base class.
		/// </summary>
		protected internal override string ApplyConfigurationOption(ConfigReader e)
		{
			String result = "";

			if (e.U("ServerSSHVersion") || e.U("ServerSSHVersionString"))
            {
                if (e.k())
                {
                    result = GetRemoteVersion();
                }
                else
                {
                    // Goes through SetRemoteVersion, so a string that matches none of the
                    // sshVersionPattern entries throws 1002 and leaves the old value in place.
                    SetRemoteVersion(e.J());
                }
            }
			else if ((e.U("ClientSSHVersion") || e.U("ClientSSHVersionString")) && e.k())
			{
				// The per-connection options look up a ServerConnection by the id from e.c()
				// through Bp; an unknown id leaves result empty.
				string pair = e.c();
           	    ServerConnection ch = (ServerConnection) Bp(pair);
				if (ch != null)
				{
                    result = ch.GetVersionString();
                }
			}
			else if (e.U("ShutdownChannelOutputOnEOF") || e.U("ShutdownChannelOnEOF"))
			{
                if (e.k())
                {
                    result = (shutdownChannelOnEof ? "True" : "False");
                }
                else
                {
                    // Only stored here; OnChannelClosing reads it to decide whether to close the
                    // channel before notifying the sink.
                    shutdownChannelOnEof = e.X();
                }
            }
			else if (e.U("SSHEncryptionAlgorithms"))
			{
                if (e.k())
                {
				    result = this.GetEncryptionAlgorithmsText();
                }
                else
                {
                    SetEncryptionAlgorithms(e.J());
                }
			}
            else if (e.U("SSHMacAlgorithms"))
            {
                if (e.k())
                {
                    result = GetMacAlgorithmsText();
                }
                else
                {
                    SetMacAlgorithms(e.J());
                }
            }
            else if (e.U("SSHCompressionAlgorithms"))
            {
                if (e.k())
                {
                    result = GetCompressionAlgorithmsText();
                }
                else
                {
                    SetCompressionAlgorithms(e.J());
                }
            }
            else if (e.U("SSHKeyExchangeAlgorithms"))
            {
                if (e.k())
                {
                    result = this.GetKeyExchangeAlgorithmsText();
                }
                else
                {
                    SetKeyExchangeAlgorithms(e.J());
                }
            }
			else if (e.U("SSHPublicKeyAlgorithms"))
			{
                if (e.k())
                {
				    result = GetPublicKeyAlgorithmsText();
                }
                else
                {
                    SetPublicKeyAlgorithms(e.J());
                }
			}
			else if (e.U("GSSAPIMechanisms"))
			{
                if (e.k())
                {
				    result = this.GetGssapiMechanisms() + "";
                }
                else
                {
                    SetGssapiMechanisms(e.l());
                }
			}
            else if (e.U("KerberosSPN"))
            {
                if (e.k())
                {
                    result = GetKerberosSpn();
                }
                else
                {
                    SetKerberosSpn(e.J());
                }
            }
			else if (e.U("LogDebug"))
			{
                if (e.k())
                {
				    result = logDebug ? "True" : "False";
                }
                else
                {
                    logDebug = e.X();
                }
			}
            else if (e.U("LogSSHPackets"))
            {
                if (e.k())
                {
                    result = this.logLevel > 1 ? "True" : "False";
                }
                else if (e.X())
                {
                    // Example: with logLevel 3, writing false sets it to 1 because the smaller of
                    // the current level and 1 is kept; a level of 0 stays 0.
                    this.logLevel = 3;
                }
                else
                {
                    this.logLevel = this.logLevel < 1 ? this.logLevel : 1;
                }
            }
            else if (e.U("LogSSHPacketsBytes"))
            {
                if (e.k())
                {
                    result = this.logLevel > 2 ? "True" : "False";
                }
                else if (e.X())
                {
                    this.logLevel = 3;
                }
                else
                {
                    // Example: writing false at level 3 gives 2, while a level of 1 is left as it
                    // is; writing true at any level gives 3.
                    this.logLevel = this.logLevel < 2 ? this.logLevel : 2;
                }
            }
			else if (e.U("KeyRenegotiationThreshold"))
			{
                if (e.k())
                {
				    result = GetRenegotiationThreshold() + "";
                }
                else
                {
                    // Goes through SetRenegotiationThreshold, which stores the value without any
                    // range check; it reaches only connections created afterwards.
                    SetRenegotiationThreshold(e.H());
                }
			}
			else if (e.U("MaxAuthAttempts"))
			{
                if (e.k())
                {
				    result = maxAuthAttempts + "";
                }
                else
                {
                    maxAuthAttempts = e.l();
                }
			}
			else if (e.U("UserAuthBanner"))
			{
				string pair = e.c();
           	    ServerConnection ch = (ServerConnection) Bp(pair);
				if (ch != null)
				{
                    if (e.k())
                    {
					    result = ch.IsSslReady();
                    }
                    else
                    {
                        ch.SetNegotiatedCipherInfo(e.J());
                    }
				}
			}
			else if (e.U("KeyboardInteractivePrompts"))
			{
				string pair = e.c();
           	    ServerConnection ch = (ServerConnection) Bp(pair);
				if (ch != null)
				{
                    if (e.k())
                    {
					    result = ch.BuildEchoOptions();
                    }
                    else
                    {
                        ch.ParseEchoOptions(e.J());
                    }
				}
			}
			else if (e.U("AcceptData") && !StringHelper2.Ha(e.c()))
			{
                if (e.k())
                {
				    // GetChannel throws 1021 when e.c() does not name a registered channel, for
				    // both reading and writing.
				    result = GetChannel(e.c()).Bc() ? "True" : "False";
                }
                else
                {
                    GetChannel(e.c()).yX(e.X());
                }
			}
			else if (e.U("Utf8Auth"))
			{
                if (e.k())
                {
				    result = utf8Auth ? "True" : "False";
                }
                else
                {
                    utf8Auth = e.X();
                }
			}
            else if (e.U("SSHKeepAliveInterval"))
            {
                if (e.k())
                {
                    result = keepAliveInterval + "";
                }
                else
                {
                    // Writing goes through SetKeepAliveInterval, so OnKeepAliveChanged is called
                    // with the new value, while SSHKeepAliveCountMax below is stored directly.
                    SetKeepAliveInterval(e.l());
                }
            }
            else if (e.U("SSHKeepAliveCountMax"))
            {
                if (e.k())
                {
                    result = keepAliveCountMax + "";
                }
                else
                {
                    keepAliveCountMax = e.l();
                }
            }
            else if (e.U("LogLevel"))
            {
                if (e.k())
                {
				    result = this.logLevel + "";
                }
                else
                {
                    this.logLevel = e.l();
                }
            }
            else if (e.U("SSHVersionPattern"))
            {
                if (e.k())
                {
                    result = sshVersionPattern;
                }
                else
                {
                    // A new pattern is checked only on later SetRemoteVersion calls; the version
                    // already stored is not checked again.
                    sshVersionPattern = e.m();
                }
            }
            else if (e.U("SSHPubKeyAuthSigAlgorithms"))
            {
                if (e.k())
                {
                    result = GetPubKeySigAlgorithmsText();
                }
                else
                {
                    SetPubKeySigAlgorithms(e.J());
                }
            }
            else if (e.U("SendExtInfoCReply"))
            {
                if (e.k())
                {
                    result = this.sendExtInfoCReply ? "True" : "False";
                }
                else
                {
                    this.sendExtInfoCReply = e.X();
                }
            }
            else if (e.U("AltSSHCertCount"))
            {
                if (e.k())
                {
                    result = altCertificates.Count + "";
                }
                else
                {
                    // Example: with one alternate certificate and a count of 3, two empty
                    // Certificate objects are appended. A count of zero or less, or one not above
                    // the current Count, is handed to altCertificates.N instead.
                    int count = e.l();
                    if (count > 0 && altCertificates.Count < count)
                    {
                        while (altCertificates.Count < count)
                        {
                            altCertificates.Add(new Certificate());
                        }
                    }
                    else
                    {
                        altCertificates.N(count);
                    }
                }
            }
            else if (e.U("AltSSHCertStoreType"))
            {
                // The index comes from e.S(); an index at or beyond Count is ignored, leaving
                // result empty for queries and making writes do nothing.
                int index = e.S();
                if (index < altCertificates.Count)
                {
                    if (e.k())
                    {
                        result = ((Certificate) altCertificates[index]).R() + "";
                    }
                    else
                    {
                        ((Certificate) altCertificates[index]).I(e.l());
                    }
                }
            }
            else if (e.U("AltSSHCertStore"))
            {
                int index = e.S();
                if (index < altCertificates.Count)
                {
                    if (e.k())
                    {
                        // The stored value and the text passed in are converted through
                        // StringHelper2.aU and StringHelper2.al in opposite directions.
                        result = StringHelper2.aU(((Certificate) altCertificates[index]).V());
                    }
                    else
                    {
                        ((Certificate) altCertificates[index]).A(StringHelper2.al(e.m()));
                    }
                }
            }
            else if (e.U("AltSSHCertStorePassword"))
            {
                int index = e.S();
                if (index < altCertificates.Count)
                {
                    if (e.k())
                    {
                        result = ((Certificate) altCertificates[index]).E();
                    }
                    else
                    {
                        ((Certificate) altCertificates[index]).b(e.m());
                    }
                }
            }
            else if (e.U("AltSSHCertSubject"))
            {
                int index = e.S();
                if (index < altCertificates.Count)
                {
                    if (e.k())
                    {
                        result = ((Certificate) altCertificates[index]).jC();
                    }
                    else
                    {
                        ((Certificate) altCertificates[index]).U(e.m());
                    }
                }
            }
            else if (e.U("MaxPacketSize"))
            {
                if (e.k())
                {
                    result = maxPacketSize + "";
                }
                else
                {
                    maxPacketSize = e.l();
                }
            }
            else if (e.U("FireAuthRequestAfterSig"))
            {
                if (e.k())
                {
                    result = this.fireAuthRequestAfterSig ? "True" : "False";
                }
                else
                {
                    this.fireAuthRequestAfterSig = e.X();
                }
            }
            else if (e.U("UseStrictKeyExchange"))
            {
                if (e.k())
                {
                    result = strictKexMode + "";
                }
                else
                {
                    // Stored as an integer, not parsed as a boolean, and passed to each connection
                    // created afterwards.
                    strictKexMode = e.l();
                }
            }
            else if (e.U("IncreaseBufFast"))
            {
                if (e.k())
                {
                    result = increaseBufFast ? "True" : "False";
                }
                else
                {
                    increaseBufFast = e.X();
                }
            }
            else if (e.U("NegotiatedStrictKex") && e.k())
            {
                string pair = e.c();
           	    ServerConnection ch = (ServerConnection) Bp(pair);
                if (ch != null)
                {
                    result = ch.GetRemoteStrictKex() + "";
                }
            }
            else if (e.U("MaskPublicKeys"))
            {
                if (e.k())
                {
                    result = maskPublicKeys ? "True" : "False";
                }
                else
                {
                    maskPublicKeys = e.X();
                }
            }
            else if (e.U("UseUDP"))
            {
                if (e.k())
                {
                    result = (useUdp ? "True" : "False");
                }
                else
                {
                    // Stored only; SetActive reads it the next time the listening state changes.
                    useUdp = e.X();
                }
            }
            else
            {
				// Any name not matched above is resolved by the base implementation, and its
				// result is returned unchanged.
				result = base.ApplyConfigurationOption(e);
			}
			return result;
		}

        public int GetStrictKexMode()
        {
            int result = strictKexMode;
            return result;
        }

        public string GetRemoteVersion()
		{
			string result = remoteVersion;
			return result;
		}

        /// <summary>
        /// Example: the default pattern "*SSH-1.99-*,*SSH-2.0-*" accepts "SSH-2.0-Example" through
        /// its second entry, while a string with neither prefix throws 1002.
        /// </summary>
        public void SetRemoteVersion(string value)
		{
			if (!SshSessionBase.MatchesAnyPattern(value, sshVersionPattern))
			{
				string error = "Unrecognized remote SSH version string format: " + value;
                throw new PgpException(1002, error);
			}
			
			remoteVersion = value;
		}

		public string GetAuthMethods()
        {
        	string result = authMethods;
        	return result;
    	}
    	
        public void SetAuthMethods(string value)
        {
         	authMethods = value;
    	}

        public override void SetDefaultTimeout(int value)
		{
			// Only negative values are rejected; zero is passed on to the base class.
			if (value < 0)
			{
			    throw new PgpException(202, "DefaultTimeout must be a positive value.");
			}
			else
			{
          		base.SetDefaultTimeout(value);
			}
		}

		public void SetServerCertificate(Certificate value)
		{
            serverCertificate = value;
		}

        /// <summary>
        /// Each string setter passes the text with "," and true to StringHelper2.U and hands the
        /// resulting array to the matching array setter, which filters it through AlgorithmCatalog.
        /// </summary>
        public void SetCompressionAlgorithms(string value)
        {
            SetCompressionAlgorithmArray(StringHelper2.U(value, ",", true));
        }

        public void SetEncryptionAlgorithms(string value)
        {
            SetEncryptionAlgorithmArray(StringHelper2.U(value, ",", true));
        }

        public void SetKeyExchangeAlgorithms(string value)
        {
            SetKeyExchangeAlgorithmArray(StringHelper2.U(value, ",", true));
        }

        public void SetMacAlgorithms(string value)
        {
            SetMacAlgorithmArray(StringHelper2.U(value, ",", true));
        }

        public void SetPublicKeyAlgorithms(string value)
        {
            SetPublicKeyAlgorithmArray(StringHelper2.U(value, ",", true));
        }

        public void SetPubKeySigAlgorithms(string value)
        {
            SetPubKeySigAlgorithmArray(StringHelper2.U(value, ",", true));
        }

        public void SetCompressionAlgorithmArray(string[] value)
		{
			// The filtered array replaces the field, and the next CreateClient call copies it into
			// the new connection.
			compressionAlgorithms = AlgorithmCatalog.FilterCompression(value);
		}

		public void SetEncryptionAlgorithmArray(string[] value)
		{
			encryptionAlgorithms = AlgorithmCatalog.FilterCiphers(value);
		}
		
		public void SetKeyExchangeAlgorithmArray(string[] value)
		{
			keyExchangeAlgorithms = AlgorithmCatalog.FilterKeyExchange(value);
		}
		
		public void SetMacAlgorithmArray(string[] value)
		{
			macAlgorithms = AlgorithmCatalog.FilterMacs(value);
		}

		public void SetPublicKeyAlgorithmArray(string[] value)
        {
            // The stored list is intersected later with the certificates' key algorithms in
            // GetAlgorithmsForCertificate.
            publicKeyAlgorithms = AlgorithmCatalog.FilterPublicKeys(value);
        }

        public void SetPubKeySigAlgorithmArray(string[] value)
        {
         	pubKeySigAlgorithms = AlgorithmCatalog.FilterSignatureAlgorithms(value);
        }

        /// <summary>
        /// Switches listening on or off; a request that matches IsListening() does nothing.
        /// Starting requires a server certificate for which jB() returns true. In TCP mode only the
        /// base state changes. In UDP mode, starting activates the base listener and then starts a
        /// background thread running RunForwardingServer, blocking until that server reports ready
        /// or the thread gives up.
        /// </summary>
        public override void SetActive(bool value)
		{
			if (value == IsListening())
			{
				// Do nothing, already set to value.
			}
			else
			{
				if (value)
				{
					if (serverCertificate == null || !serverCertificate.jB())
					{
                        throw new PgpException(1301, "No server certificate specified or no private key found.");
					}
				}
			
				if (!useUdp)
				{
					base.SetActive(value);
					OnKeepAliveChanged(keepAliveInterval);
				}
				else
				{
					if (value)
					{
						// The base GetEffectiveAuthAttempts value is read once before and once
						// after base activation, and both values are passed to the forwarding
						// thread.
						int localPort = base.GetEffectiveAuthAttempts();
        				string localHost =  base.GetLocalHost();
        				base.SetActive(value);

				        int tcpPort = base.GetEffectiveAuthAttempts();

                        udpRunning = true;
                        new System.Threading.Thread(delegate ()
                        {
                            // Making the thread a background thread means it does not keep the
                            // process alive on its own.
                            System.Threading.Thread.CurrentThread.IsBackground = true;
                            RunForwardingServer(localHost, localPort, tcpPort);
                        }).Start();

                        // Busy-waits, calling @as on each pass, until the worker assigns
                        // forwardingServer or clears udpRunning after a setup failure.
                        while (forwardingServer == null && udpRunning)
                        {
                            @as();
                        }

						// The udpRunning test comes first, so if setup failed and forwardingServer
						// is still null the loop exits without dereferencing it; SetActive then
						// returns with the base listener still active.
						while (udpRunning && !forwardingServer.O())
						{
							@as();
						}
					}
					else
					{
						// The finally block deactivates the base listener and calls
						// OnKeepAliveChanged even when stopping the forwarding server throws.
						try
						{
							forwardingServer.D(value);
						}
						finally
						{
							base.SetActive(value);
							OnKeepAliveChanged(keepAliveInterval);
						}
					}
				}
			}
		}
    	
        /// <summary>
        /// While UDP forwarding is running, the value comes from the forwarding server through
        /// IServerLimits.MY; otherwise the base value is used.
        /// </summary>
        public override int GetEffectiveAuthAttempts()
		{
			int result;
			
			if (useUdp && forwardingServer != null && udpRunning)
			{
			    result = ((IServerLimits) forwardingServer).MY();    		
			}
			else
			{
				result = base.GetEffectiveAuthAttempts();
			}
			
			return result;
		}


        /// <summary>
        /// Runs on the thread started by SetActive. Any exception during construction or setup
        /// clears udpRunning and returns, which releases SetActive's wait loops. forwardingServer
        /// is assigned before the setup calls, so SetActive's first loop can end early, and its
        /// second loop then waits on O(). The pump loop runs while O() is true and udpRunning is
        /// set, and any exception clears udpRunning.
        /// </summary>
        private void RunForwardingServer(String localHost, int localPort, int remotePort)
        {
            try
            {
                forwardingServer = new ForwardingServer(remotePort);
                forwardingServer.cV(localPort);
                forwardingServer.U(localHost);
                forwardingServer.IH("");
                forwardingServer.IF("");
                forwardingServer.U();
            }
            catch (Exception)
            {
                udpRunning = false;
                return;
            }

            while (forwardingServer.O() && udpRunning)
            {
                try
                {
                    forwardingServer.@as();
                }
                catch (Exception)
                {
                    udpRunning = false;
                }
            }
        }

		/// <summary>
		/// Throws PgpException 1021 instead of returning null when the id is not in channels.
		/// </summary>
		public SshChannel GetChannel(string channelId)
		{
            SshChannel result;
			if (!channels.ContainsKey(channelId))
			{
			    throw new PgpException(1021, "Invalid channel id.");
			}

            result = (SshChannel) DictionaryHelper.Y(channels, channelId);
            return result;
		}
		
		
		/// <summary>
		/// Throws 1021 through GetChannel for an unknown id before anything is done to any channel.
		/// </summary>
		public void CloseChannel(string channelId)
		{
            SshChannel channel = GetChannel(channelId);
			channel.Rd();
			channel.BZ();
		}
		
		/// <summary>
		/// Looks the connection up by id through Bp; a null result means the call does nothing.
		/// </summary>
		public void DisconnectClient(string connectionId)
		{
            ServerConnection ch = (ServerConnection) Bp(connectionId);
			if (ch != null)
			{
            	ch.BeginKeyExchange();
			}
		}
		
		protected internal void OnKeepAliveChanged(int timeout)
		{
		}

		/// <summary>
		/// Builds the ServerConnection for an accepted socket and copies the current settings into
		/// it, so later changes reach only connections created afterwards. The public key list is
		/// computed from the certificates, and an empty list throws 1005 before the connection is
		/// returned.
		/// </summary>
		protected internal override SecureTcpClient CreateClient(System.Net.Sockets.Socket connection, string hashKey)
		{
			ServerConnection sc = new ServerConnection(this, connection, hashKey);
			sc.SetLocalCertificate(serverCertificate);
			sc.SetExtraCertificates(altCertificates);
			sc.SetCompressionAlgorithmList(GetCompressionAlgorithms());
			sc.SetEncryptionAlgorithmList(GetEncryptionAlgorithms());
			sc.SetKeyExchangeAlgorithmList(GetKeyExchangeAlgorithms());
			sc.SetMacAlgorithmList(GetMacAlgorithms());
			String[] pkAlgs = GetPublicKeyAlgorithms();
			if (pkAlgs.Length == 0)
			{
				throw new PgpException(1005, "The specified certificate does not support any configured SSHPublicKeyAlgorithms.");
			}
			sc.SetPublicKeyAlgorithmList(pkAlgs);
			sc.SetServerCaCerts(GetPubKeySigAlgorithmsText());
			sc.SetRsaSha2Enabled(GetSendExtInfoCReply());
			sc.SetSshVersion(remoteVersion);
			sc.SetMaxPacketSize(GetGssapiMechanisms());
			sc.SetKerberosSpn(GetKerberosSpn());
			sc.dji("LogDebug=" + IsLogDebug());
			sc.SetLogLevel(GetLogLevel());
			sc.SetAllowedMethods(GetAuthMethods());
			sc.SetKeyRenegotiationThreshold(GetRenegotiationThreshold());
			sc.SetMaxAuthAttempts(maxAuthAttempts);
			((SshSessionBase) sc).SetMaxPacketSize(GetMaxPacketSize());
			sc.SetSshKeepAliveInterval(GetKeepAliveInterval());
			sc.SetSshKeepAliveCountMax(GetKeepAliveCountMax());
			sc.SetTransportOption(GetFireAuthRequestAfterSig());
			sc.SetUseStrictKeyExchange(strictKexMode);
			sc.SetAuthenticated(increaseBufFast);
			sc.SetMaskSensitiveData(maskPublicKeys);
			// The hashKey suffix is applied only when J() returns a non-empty string; otherwise W
			// is not called.
			if (J().Length > 0)
			{
				sc.W(J() + "_" + hashKey);
			}
		    return sc;
		}
		
		internal override void OnTimerTick(int interval)
		{
		    // The base tick always runs first, whatever the keep-alive setting.
		    base.OnTimerTick(interval);
			
			if (keepAliveInterval > 0)
			{
				// Iterates a shallow clone of gum so that connections added or removed during the
				// pass do not break the foreach.
				Hashtable conns = (Hashtable) gum.Clone();
				foreach (object obj in DictionaryHelper.O(conns))
				{
				    ServerConnection cn = (ServerConnection) DictionaryHelper.Y(conns, obj);
					// Null entries are skipped, and only connections whose GetLogSslPackets() is
					// above zero receive WaitWithTimeout with the tick interval.
					if (cn != null && cn.GetLogSslPackets() > 0)
					{
						cn.WaitWithTimeout(interval);
					}
				}
			}
		}

		protected internal override void ReleaseClient(Object connection)
		{
		    // The cast assumes the object came from CreateClient; any other type throws
		    // InvalidCastException.
		    ServerConnection cn = (ServerConnection) connection;
			cn.ResetConnectionState();
		}

		/// <summary>
		/// Maps a certificate to the SSH key algorithm names it can serve, using jE() to select the
		/// branch; null certificates and unmatched branches return null. In the branches for values
		/// 1 and 2, a true kt() drops the x509v3 name. The EC branches choose a single name from
		/// fzs: 0, 1 and 2 give the nistp256, nistp384 and nistp521 names, while 3 and 4 give the
		/// ed25519 and ed448 names.
		/// </summary>
		private string[] GetCertificateKeyAlgorithms(Certificate z)
        {
            string[] l;

            if (z == null)
            {
                l = null;
            }
            else
            {
                if (z.jE() == 1)
                {
                    if (z.kt())
                    {
                        l = new string[]{"rsa-sha2-256", "rsa-sha2-512", "ssh-rsa"};
                    }
                    else
                    {
                        l = new string[]{"rsa-sha2-256", "rsa-sha2-512", "ssh-rsa", "x509v3-sign-rsa"};
                    }
                }
                else if (z.jE() == 3)
                {
                    EcKey kb = (EcKey) SshSessionBase.GetPrivateKeyParameters(z, true);
                    if (kb.fzs == 0)
                    {
                        l = new string[]{"ecdsa-sha2-nistp256"};
                    }
                    else if (kb.fzs == 1)
                    {
                        l = new string[]{"ecdsa-sha2-nistp384"};
                    }
                    else if (kb.fzs == 2)
                    {
                        l = new string[]{"ecdsa-sha2-nistp521"};
                    }
                    else 
                    {
                        l = null;
                    }
                }
                else if (z.jE() == 4)
                {
                    // Checked before the key is read, so this throws 271 whenever
                    // CryptoSettings.evv is set, whatever curve the key uses.
                    if (CryptoSettings.evv) {
                        throw new PgpException(271, "EdDSA is not supported in FIPS compliance mode.");
                    }

                    EcKey kb = (EcKey)SshSessionBase.GetPrivateKeyParameters(z, true);
                    if (kb.fzs == 3)
                    {
                        l = new string[] { "ssh-ed25519" };
                    }
                    else if (kb.fzs == 4)
                    {
                        l = new string[] { "ssh-ed448" };
                    }
                    else
                    {
                        l = null;
                    }
                }
                else if (z.jE() == 2)
                {
                    if (z.kt())
                    {
                        l = new string[] { "ssh-dss" };
                    }
                    else
                    {
                        l = new string[] { "ssh-dss", "x509v3-sign-dss" };
                    }
                }
                else
                {
                    l = null;
                }
            }

            return l;
        }


        /// <summary>
        /// Each event method forwards its arguments unchanged to eventSink. Without a sink, array
        /// arguments come back with whatever values the caller put in them.
        /// </summary>
        protected internal override void OnSessionData(string wpf, int wpg, bool[] wph)
		{
			if (eventSink != null)
			{
                eventSink.D(wpf, wpg, wph);
			}
		}

        public virtual void OnChannelClosing(string wpc, string wpf)
        {
            // When closing on EOF is enabled, the channel is closed before the sink is told;
            // CloseChannel throws 1021 for an unregistered id, and then the sink is not notified.
            if (shutdownChannelOnEof)
            {
                CloseChannel(wpf);
            }

            if (eventSink != null)
            {
                eventSink.g(wpc, wpf);
            }
        }

        public virtual void OnAuthenticationRequest(string wpc, string wpf, string wpg, string wpp, string wpq, bool[] wpr, bool[] wps, string[] wpt, string wpu)
		{
			if (eventSink != null)
			{
                eventSink.d(wpc, wpf, wpg, wpp, wpq, wpr, wps, wpt, wpu);
			}
		}

        public virtual void OnDataReceived(string wpc, string wpf, string wpg, byte[] wpp, bool[] wpq)
        {
            if (eventSink != null)
            {
                eventSink.d(wpc, wpf, wpg, wpp, wpq);
            }
        }

        public virtual void OnSignatureReceived(string wpc, string wpf, byte[] wpg)
		{
			if (eventSink != null)
			{
                eventSink.g(wpc, wpf, wpg);
			}
		}

        public virtual void OnUserAuthRequest(string wpc, string wpf, string wpg, byte[] wpp, bool[] wpq)
        {
            if (eventSink != null)
            {
                eventSink.B(wpc, wpf, wpg, wpp, wpq);
            }
        }

        public virtual void OnPublicKeyAuth(string wpc, string wpf, string wpg, byte[] wpp)
        {
            if (eventSink != null)
            {
                eventSink.d(wpc, wpf, wpg, wpp);
            }
        }

        public virtual void OnAuthCheck(string wpc, string wpf, bool[] wpg)
        {
            if (eventSink != null)
            {
                eventSink.A(wpc, wpf, wpg);
            }
        }

        public virtual void OnAuthNotify(string wpc, string wpf)
        {
            if (eventSink != null)
            {
                eventSink.I(wpc, wpf);
            }
        }

        public virtual void OnHostKeyEvent(string wpc, string wpf)
        {
            if (eventSink != null)
            {
                eventSink.A(wpc, wpf);
            }
        }

        public virtual void OnKeyboardPrompt(string wpc, int wpf, string wpg, string wpp)
        {
            if (eventSink != null)
            {
                eventSink.B(wpc, wpf, wpg, wpp);
            }
        }

        public virtual void OnChannelAdded(string wpc, SshChannel ch)
        {
            // Updates the channel table through DictionaryHelper.E with the channel's id before
            // notifying the sink.
            DictionaryHelper.E(channels, ch.E());
            if (eventSink != null)
            {
                eventSink.D(wpc, ch.E());
            }
        }

        public virtual void OnChannelRegistered(string wpc, SshChannel ch)
		{
			// Stores the channel under its id, which is what later makes it reachable through
			// GetChannel, AcceptData and CloseChannel.
			DictionaryHelper.D(channels, ch.E(), ch);
            if (eventSink != null)
			{
                eventSink.M(wpc, ch.E());
			}
		}

        public virtual void OnSessionRequest(string wpc, int wpf, string wpg, int[] wpp, string[] wpq, string[] wpr, string[] wps)
        {
            if (eventSink != null)
            {
                eventSink.D(wpc, wpf, wpg, wpp, wpq, wpr, wps);
            }
        }

        protected internal override void HandleChannelOpen(string wpc, int wpf, string wpg)
		{
            // Single-element arrays act as output slots: OnSessionRequest lets the sink overwrite
            // the defaults 2, "", "" and "*".
            int[] channelType = {2};
            string[] defaultPath = {""};
            string[] remotePath = { "" };
            string[] acceptFrom = {"*"};
            OnSessionRequest(wpc, wpf, wpg, channelType, defaultPath, remotePath, acceptFrom);
			// Only when StringHelper2.Ha returns false for the path left in slot 0 is a
			// per-connection Certificate built from the four slots.
			if (!StringHelper2.Ha(defaultPath[0]))
			{
				Certificate cert = new Certificate(channelType[0], defaultPath[0], remotePath[0], acceptFrom[0]);
                ServerConnection ch = (ServerConnection) Bp(wpc);
				// The new certificate replaces the connection's own certificate and its extra
				// certificates are cleared, then its public key list is recomputed through
				// GetAlgorithmsForCertificate.
				ch.SetLocalCertificate(cert);
                ch.ClearExtraCertificates();
                ch.SetPublicKeyAlgorithmList(GetAlgorithmsForCertificate(cert));
			}
		}


        protected internal override void HandleClientDisconnect(string wpc, int wpf, string wpg)
        {
            ServerConnection ch = (ServerConnection) Bp(wpc);
            // Every non-null channel of the disconnecting connection is passed to
            // DictionaryHelper.E with the server's table before the sink is notified.
            ICollection chs = ch.GetChannels().Values;
            IEnumerator it = DictionaryHelper.q(chs);
            while (it.MoveNext())
            {
                SshChannel chl = (SshChannel)it.Current;
                if (chl != null)
                {
                    DictionaryHelper.E(channels, chl.E());
                }
            }
            if (eventSink != null)
            {
                eventSink.M(wpc, wpf, wpg);
            }
        }
				
        /// <summary>
        /// Forwards to eventSink.R with the int and bool arrays, which the sink can fill in;
        /// without a sink they keep the caller's values.
        /// </summary>
        public virtual void OnAuthRequestFlags(string wpc, int wpf, string wpg, int[] wpp, bool[] wpq)
		{
			if (eventSink != null)
			{
                eventSink.R(wpc, wpf, wpg, wpp, wpq);
			}
		}

        /// <summary>
        /// Forwards to eventSink.b with the connection id, text and number unchanged, and does
        /// nothing without a sink.
        /// </summary>
        public virtual void OnBanner(string wpc, string wpf, int wpg)
        {
			if (eventSink != null)
			{
                eventSink.b(wpc, wpf, wpg);
			}
		}

		#endregion
	}
}
