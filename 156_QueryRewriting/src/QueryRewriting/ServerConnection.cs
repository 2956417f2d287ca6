/*
 * Runs the server side of one SSH connection: the key exchange (fixed-group and group-exchange
 * Diffie-Hellman, ECDH, Curve25519 and the ML-KEM-768 hybrid), the user authentication loop, and
 * channel and global requests. Every decision and event is passed to the owning SshServer, keyed
 * by connectionId. ResetConnectionState sets the order: the base handshake, then RunAuthentication
 * under the lock on x, then pending events. While KexState is not 4, DispatchMessage sends packets
 * to HandleKexMessage, which moves KexState from 1 through 3. The server answers authentication
 * requests by filling one-element arrays for success, partial success and the list of allowed
 * methods. Outgoing channel data is split to fit the peer's window, or queued on the channel when
 * it cannot be sent.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace QueryRewriting
{
	/// <summary>
	/// Encapsulates the server-side SSH connection to a client.
	/// </summary>
	internal class ServerConnection : SshSessionBase, ICloneable
	{
		/// <summary>
		/// Left null when the constructor receives something other than an SshServer;
		/// NotifyDisconnect is the only member that checks for that before calling it.
		/// </summary>
		private SshServer			server					= null;			//standard server
		protected internal string	connectionId			= null;			//connection ID for core server
		/// <summary>
		/// Read through GetKeyExchangeAlgorithms and handed to chan.MX for every channel created by
		/// CreateChannel or HandleOpenChannelRequest.
		/// </summary>
		private bool				sharingAllowed			= false;		//flag passed on to each new channel
		/// <summary>
		/// RunAuthentication compares its own failure counter with this value; zero or a negative
		/// value removes the limit.
		/// </summary>
		private int					maxAuthAttempts			= 3;			//maximum authentication attempts
		/// <summary>
		/// RunAuthentication never changes this counter; it reaches NegotiateGssapiMechanism
		/// through GetReceiveChunkSize.
		/// </summary>
		private int					authAttempts			= 0;			//authentication attempt counter
		private string				loginName				= "";			//current user name
		/// <summary>
		/// A comma-separated list; RunAuthentication copies it into a one-element array the server
		/// may rewrite, and that array is what failure replies send.
		/// </summary>
		private string				allowedMethods			= "";			//allowed authentication methods
		/// <summary>
		/// Cleared before each request passed to the server; if the server sets it,
		/// RequestAuthentication sends it to the client as a type 53 message.
		/// </summary>
		private string				diagnosticMessage		= "";			//any diagnostic message to be sent to the client
		/// <summary>
		/// Holds PathSetting entries (prompt text plus echo flag); filled by ParseEchoOptions and
		/// read by GetPublicKeyAlgorithms.
		/// </summary>
		private ObjectList2			promptSettings			= new ObjectList2();//keyboard-interactive prompts
		
		/// <summary>
		/// The id is both the base session id and the prefix of every channel id, which takes the
		/// form "id.n".
		/// </summary>
		internal ServerConnection(object server, Socket socket, string id) : base(server, socket, id)
		{
			if(server is SshServer)
			{
				this.server		= (SshServer) server;
			}
			
			this.connectionId = id;
			// Reading is switched off at construction; ResetConnectionState later drives the
			// handshake.
			base.SetReadReady(false);
		}
		
		/// <summary>
		/// Gets the connection ID.
		/// </summary>
		public string GetConnectionId()
		{
			return this.connectionId;
		}
		
		/// <summary>
		/// Gets the local host.
		/// </summary>
		public string GetNegotiatedCipherInfo()
		{
			return this.GetLocalHost();
		}
		
		/// <summary>
		/// Gets the authentication attempt counter.
		/// </summary>
		public int GetReceiveChunkSize()
		{
			// The value returned here is the one passed to NegotiateGssapiMechanism in
			// HandleGssapiAuthentication.
			return this.authAttempts;
		}
		
		/// <summary>
		/// Sets the authentication attempt counter.
		/// </summary>
		public void SetMaxPacketSize(int _auth_attempts)
		{
			this.authAttempts = _auth_attempts;
		}
		
		/// <summary>
		/// Gets the allowed authentication methods.
		/// </summary>
		public string GetReadReady()
		{
			return this.allowedMethods;
		}
		
		/// <summary>
		/// Sets the allowed authentication methods.
		/// </summary>
		public void SetAllowedMethods(string _auth_type)
		{
			this.allowedMethods = _auth_type;
		}
		
		/// <summary>
		/// Gets the current login name.
		/// </summary>
		public override string GetKerberosSpn()
		{
			return this.loginName;
		}
		
		/// <summary>
		/// Sets the current login name.
		/// </summary>
		public override void SetKerberosSpn(string _login_name)
		{
			this.loginName = _login_name;
		}

		/// <summary>
		/// Gets any diagnostic messages logged with this connection.
		/// </summary>
		public string IsSslReady()
		{
			return this.diagnosticMessage;
		}
		
		/// <summary>
		/// Sets any diagnostic messages logged with this connection.
		/// </summary>
		public void SetNegotiatedCipherInfo(string _msg)
		{
			this.diagnosticMessage = _msg;
		}
		
		/// <summary>
		/// Sets the maximum authentication attempts.
		/// </summary>
		public void SetMaxAuthAttempts(int _max)
		{
			this.maxAuthAttempts = _max;
		}
		
		/// <summary>
		/// Gets the flag that is passed on to each new channel.
		/// </summary>
		public bool GetKeyExchangeAlgorithms()
		{
			return this.sharingAllowed;
		}
		
		/// <summary>
		/// Sets the flag that is passed on to each new channel.
		/// </summary>
		public void SetAuthenticated(bool _share)
		{
			this.sharingAllowed = _share;
		}
		
		/// <summary>
		/// Returns the server's setting.
		/// </summary>
		public override bool GetMaskSensitiveData()
		{
			return this.server.GetMaskSensitiveData();
		}
		
		/// <summary>
		/// Overrides the base to validate the timeout value.
		/// </summary>
		public override void SetTimeout(int _timeout)
		{
			// Zero passes this check; only negative values are rejected before the base stores the
			// timeout.
			if(_timeout < 0)
			{
				throw new PgpException(202, "Timeout must be a positive value.");
			}			
			
			base.SetTimeout(_timeout);
		}
		
		/// <summary>
		/// Overrides the base to run the handshake and the client authentication.
		/// </summary>
		protected internal override void ResetConnectionState()
		{
			try
			{
				// The connection state is set before the base handshake so the key exchange runs
				// with it already on.
				this.SetConnectionState(true);

				base.ResetConnectionState();

				// Authentication holds the same lock that SendChannelDataWindowed takes for each
				// chunk, so channel data cannot be sent in the middle of the authentication
				// exchange.
				lock(this.x)
				{
					this.RunAuthentication();
				}
				
				// Pending events are only processed after authentication has succeeded; a failed
				// authentication throws and skips this call.
				this.ProcessPendingEvents();			
			}
			catch(Exception ep)
			{
				// Every failure ends here, including the PgpException 1300 that RunAuthentication
				// throws at the attempt limit. The message is logged, ConnectCore(false, false) is
				// called and any PgpException from it is swallowed, so this method does not
				// rethrow those.
				string msg = "SSH handshake failed: " + PgpException.D(ep);
				this.LogInfo(msg);
				
				try						
				{
					this.ConnectCore(false, false);
				}
				catch(PgpException)
				{}
			}
		}
		
		/// <summary>
		/// Sets the server exchange key.
		/// </summary>
		public override void SetExchangeValue(BigNumber _key_exchange_init)
		{
			// The BigNumber overloads hold the fixed-group and group-exchange Diffie-Hellman
			// values: ServerExchangeKey is set from ConfigureDhGroup, and ClientExchangeKey from
			// the client's init packet.
			this.ServerExchangeKey = _key_exchange_init;
		}

		/// <summary>
		/// Sets the client exchange key.
		/// </summary>
		public override void SetSharedSecret(BigNumber _key_exchange_init)
		{
			this.ClientExchangeKey = _key_exchange_init;
		}

		/// <summary>
		/// Sets the exchange value sent by this host.
		/// </summary>
		public override void SetExchangeValue(byte[] _key_exchange_init)
		{
			// ExchangeValueA is this host's elliptic-curve public value. ReadRemoteKexInit sets
			// it, and HandleDhKeyExchangeInit sends it in the reply.
			this.ExchangeValueA = _key_exchange_init;
		}

		/// <summary>
		/// Sets the exchange value received from the remote host.
		/// </summary>
		public override void SetSharedSecret(byte[] _key_exchange_init)
		{
			// ExchangeValueB is the client's curve value; in the hybrid case it is only the
			// 32-byte X25519 part cut from the client's message.
			this.ExchangeValueB = _key_exchange_init;
		}
		
		/// <summary>
		/// Compute the shared secret key.
		/// </summary>
		public override void PrepareKeys()
		{
			// The branch follows the negotiated algorithm. Curve exchanges store the secret in
			// DhSharedSecret; the hybrid stores a hash in GexMaximum; plain Diffie-Hellman
			// computes a BigNumber.
			if (AlgorithmCatalog.IsEcdhOrCurve25519(this.KeyExchangeAlgorithm))
			{
				byte[] sec = null;
				try
				{
					// The client's value is wrapped in an EcKey that reuses the curve parameters
					// fzs of the host key, so both keys lie on the same curve.
					sec = CryptoEngine.DeriveSharedSecret(this.EcHostKey, new EcKey(this.EcHostKey.fzs, this.ExchangeValueB));
				} 
				catch (Exception e)
				{
					this.NotifyError(1038, PgpException.D(e));
				}
				// The derived bytes are read as a positive number (sign argument 1).
				this.DhSharedSecret = new BigNumber(1, sec);
			} 
			else if (AlgorithmCatalog.IsMlKem768KeyExchange(this.KeyExchangeAlgorithm))
			{
			
				// get shared secret k
				byte[] k = null;
				try
				{
					// The hybrid first derives the X25519 secret k from the client's 32-byte
					// share, in the same way as the curve branch.
					k = CryptoEngine.DeriveSharedSecret(this.EcHostKey, new EcKey(this.EcHostKey.fzs, this.ExchangeValueB));
				} 
				catch (Exception e)
				{
					this.NotifyError(1038, PgpException.D(e));
				}

				// The hybrid secret is the SHA256 hash of the ML-KEM secret ExchangeValueE
				// followed by k. ExchangeValueE must already be set, which HandleDhKeyExchangeInit
				// does before this can be used.
				CryptoEngine hh = new CryptoEngine();
				try
				{
					hh.InitHash("SHA256");
					hh.HashData(this.ExchangeValueE, false);
					hh.HashData(k, true);
				} 
				catch (Exception e)
				{
					throw new PgpException(e);
				}
				this.GexMaximum = hh.GetHash();
			} 
			else
			{
				try
				{
					// Combines the client's public value with the local secret chosen in
					// ConfigureDhGroup, the group prime and the generator; a failure is reported
					// as error 1034.
					this.DhSharedSecret = CryptoEngine.ModularMul(this.ClientExchangeKey, this.DhLocalValue, this.DhPrime, this.DhGenerator); 
				}
				catch (Exception e)
				{
					this.NotifyError(1034, PgpException.D(e)); 
				}
			}
		}

		/// <summary>
		/// Sets the remote version string.
		/// </summary>
		public override void SetLocalVersion(string _kex_alg)
		{
			this.RemoteVersionString = _kex_alg;
		}

		/// <summary>
		/// Sets the local version string.
		/// </summary>
		public override void SetRemoteVersion(string _host_key_alg)
		{
			this.LocalVersionString = _host_key_alg;
		}

		/// <summary>
		/// Returns the local version string.
		/// </summary>
		public override string GetVersionString()
		{
			// Returns the value stored through SetRemoteVersion.
			return this.LocalVersionString;
		}

		/// <summary>
		/// Sets the remote key exchange init data.
		/// </summary>
		public override void SendKexInit(byte[] _pubkey)
		{
			this.RemoteKexInit = _pubkey;
		}

		/// <summary>
		/// Sets the local key exchange init data.
		/// </summary>
		public override void SetRemoteKexInit(byte[] _hostkey)
		{
			this.LocalKexInit = _hostkey;
		}

		/// <summary>
		/// Returns the instruction text sent during keyboard-interactive authentication.
		/// </summary>
		public string GetEncryptionAlgorithmList()
		{
			// The keyboard-interactive instruction text is the server banner.
			return this.server.GetServerBanner();
		}

		/// <summary>
		/// Returns the keyboard-interactive prompts that should be sent to the client during keyboard-interactive authentication.
		/// </summary>
		public ObjectList2 GetPublicKeyAlgorithms()
		{
			// With no prompts parsed, the server's GetHostKeys list is used instead.
			// RunAuthentication casts every entry to PathSetting, so that list must hold
			// PathSetting items.
			if (this.promptSettings != null && this.promptSettings.Count > 0)
			{
				return this.promptSettings;
			}
			else
			{
				return this.server.GetHostKeys();
			}
		}

		/// <summary>
		/// Returns the prompts as an option string.
		/// </summary>
		public string BuildEchoOptions()
		{
			// Builds entries separated by ';', each written as "text,echo=true" or
			// "text,echo=false". Backslash, comma and semicolon in the text get a leading
			// backslash. Example: prompts "User:" (echo) and "Pass;" (no echo) give
			// "User:,echo=true;Pass\;,echo=false".
			if (this.promptSettings == null || this.promptSettings.Count == 0)
			{
				return "";
			}
			
			TextBuilder2 options = new TextBuilder2();
			for (int i = 0; i < this.promptSettings.Count; i++)
			{
				if (i > 0)
				{
					options.t(';');
				}
				
				PathSetting nv = (PathSetting) this.promptSettings[i];
				
				string name = nv.GetValue();
				for (int j = 0; j < name.Length; j++)
				{
					char c = name[j];
					
					if ((c == '\\') || (c == ',') || (c == ';'))
					{
						options.t('\\');
					}
					
					options.t(c);
				}
				
				options.R(",echo=" + (nv.GetFlag() ? "true" : "false"));
			}

			return options.b();
		}
		
		/// <summary>
		/// Sets the prompts from an option string.
		/// </summary>
		public void ParseEchoOptions(string _options)
		{
			// Existing prompts are always cleared first, so null, empty or blank input leaves the
			// list empty.
			this.promptSettings.Clear();
			
			if (StringHelper2.Ha(_options))
			{
				return;
			}
			else
			{
				_options = _options.Trim();
				
				if (_options.Length == 0)
				{
					return;
				}
			}
			
			TextBuilder2 name = new TextBuilder2();
			TextBuilder2 value = new TextBuilder2();
			// State 0 reads the prompt text, with backslash escapes, up to ','. State 1 reads the
			// key up to '=' and requires "echo". State 2 reads the value up to ';' and requires
			// "true" or "false", then adds the prompt and returns to state 0.
			int state = 0;
			for (int i = 0; i < _options.Length; i++)
			{
				char c = _options[i];
				
				switch (state)
				{
					case 0:
						// A backslash that is the last character is not an escape and is kept as a
						// literal.
						if (c == '\\' && (i < _options.Length - 1))
						{
							i++;
							name.t(_options[i]);
						} 
						else if (c == ',')
						{
							state = 1;
						} 
						else
						{
							name.t(c);
						}
						
						break;

					case 1:
						if (c != '=')
						{
							value.t(c);
						} 
						else
						{
							value.E();
							value.q();
						
							if (!value.yR("echo"))
							{
								// A wrong key stops parsing. Prompts already added stay; the rest
								// of the string is ignored.
								return;
							}
							else
							{
								value.c();
								state = 2;
							}
						}
						
						break;

					case 2:
						if (c != ';')
						{
							value.t(c);
						} 
						else
						{
							value.E();
							value.q();
							
							if (!value.yR("true") && !value.yR("false"))
							{
								return;
							}
							else
							{
								// The echo flag is true only for the value "true"; both builders
								// are emptied for the next entry.
								this.promptSettings.Add(new PathSetting(name.b(), value.yR("true")));
								name.c();
								value.c();
								state = 0;
							}
						}
						
						break;
				}
			}

			// The last entry has no closing ';', so it is added here when parsing ended in state 2
			// with a valid value. Example: "User:,echo=true;Pass\;,echo=false" gives "User:"
			// echoed and "Pass;" not echoed.
			if ((value.yR("true") || value.yR("false")) && (state == 2))
			{
				this.promptSettings.Add(new PathSetting(name.b(), value.yR("true")));
			}
		}
		
		/// <summary>
		/// Returns the common entry of the two lists.
		/// </summary>
		protected internal override string NegotiateAlgorithm(string[] _authed_login, string[] _client_on_behalf_of)
		{
			// The second list is passed first, so FindCommonAlgorithm receives the lists in the
			// reverse of this method's parameter order.
			return SshSessionBase.FindCommonAlgorithm(_client_on_behalf_of, _authed_login);
		}
		
		/// <summary>
		/// Overrides the base to set up the key exchange values for the negotiated algorithm.
		/// </summary>
		protected internal override void ReadRemoteKexInit(BitBuffer _packet)
		{	
			// The base reads the client's proposal and sets KeyExchangeAlgorithm, which every
			// branch below depends on.
			base.ReadRemoteKexInit(_packet);
			
			if(AlgorithmCatalog.IsEcdhOrCurve25519(this.KeyExchangeAlgorithm) || AlgorithmCatalog.IsMlKem768KeyExchange(this.KeyExchangeAlgorithm))
			{						
				try
				{
					// Each named exchange takes a curve from CreateEdCurve and a matching exchange
					// hash. The mlkem768x25519 hybrid uses the same curve and SHA256 as
					// curve25519.
					if(this.KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp256"))
					{
						this.EcHostKey = CryptoEngine.CreateEdCurve(0);
						this.ExchangeHasher.InitHash("SHA256");
					}
					else if(this.KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp384"))
					{
						this.EcHostKey = CryptoEngine.CreateEdCurve(1);
						this.ExchangeHasher.InitHash("SHA384");
					}
					else if(this.KeyExchangeAlgorithm.Equals("ecdh-sha2-nistp521"))
					{
						this.EcHostKey = CryptoEngine.CreateEdCurve(2);
						this.ExchangeHasher.InitHash("SHA512");
					}	
					else if (this.KeyExchangeAlgorithm.Equals("curve25519-sha256") || this.KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || this.KeyExchangeAlgorithm.Equals("mlkem768x25519-sha256"))
					{
						this.EcHostKey = CryptoEngine.CreateEdCurve(5);
						this.ExchangeHasher.InitHash("SHA256");
					}
					
					// This first value is replaced in both branches below.
					byte[] pubkey = CryptoSettings.a;
					if (this.KeyExchangeAlgorithm.Equals("curve25519-sha256") || this.KeyExchangeAlgorithm.Equals("curve25519-sha256@libssh.org") || this.KeyExchangeAlgorithm.Equals("mlkem768x25519-sha256"))
					{
						// Curve25519 and the hybrid send the raw Q bytes; the NIST curves send the
						// encoding returned by D(false).
						pubkey = this.EcHostKey.Q;
					}
					else
					{
						pubkey = this.EcHostKey.D(false);
					}
						
					//set the init message
					this.SetExchangeValue(pubkey);
				}
				catch(Exception _e)
				{
					// A failure clears the connection state and is raised as error 1038.
					this.SetConnectionState(false);
					throw new PgpException(1038, PgpException.D(_e));
				}
			}
			else
			{
				// Group-exchange algorithms wait for the client's size request, handled in
				// HandleGroupExchangeRequest; fixed groups are set up here.
				if (!AlgorithmCatalog.IsGexKeyExchange(this.KeyExchangeAlgorithm))
				{
					this.InitializeDhGroup();
				}
			}
		}

		/// <summary>
		/// Handles a Diffie-Hellman group exchange request.
		/// </summary>
		protected internal void HandleGroupExchangeRequest(BitBuffer _packet, bool _old)
		{
			// _old marks the older request form, which carries only the preferred size; minimum
			// and maximum then default to 1024 and 8192.
			this.DhUseDefaultGroupSizes = _old;
			
			if(_old)
			{											
				this.DhMinimumGroupSize = 1024;
			}
			else
			{	
				// For the newer form the fields are read in order: minimum, preferred, maximum.
				this.DhMinimumGroupSize = _packet.V();
			}
			
			this.DhGroupSize = _packet.V();	//client preferred group size
			
			if(_old)
			{
				this.DhMaximumGroupSize = 8192;
			}
			else
			{
				this.DhMaximumGroupSize = _packet.V();
			}
			
			this.LogInfo("Received Diffie-Hellman group exchange request (" + this.DhMinimumGroupSize + "<" + this.DhGroupSize + "<" + this.DhMaximumGroupSize + ").");

			int wv;
			// Picks the first catalog entry whose size is at least the client's preferred size.
			for(wv = 0; wv < AlgorithmCatalog.DhGroupSizes.Length; ++wv)
			{
				if(AlgorithmCatalog.DhGroupSizes[wv] >= this.DhGroupSize)
				{
					break;
				}
			}
			
			//check that we have a preferred modulus at least as large as the client is willing to support
			if(wv == AlgorithmCatalog.DhGroupSizes.Length)
			{
				if(this.DhGroupSize < 1024)
				{
					wv = 0;
				}
				else
				{
					wv = AlgorithmCatalog.DhGroupSizes.Length - 1;
				}
			}

			// When CryptoSettings.evv is set, the choice steps down to an entry of at most 4096
			// bits.
			while (CryptoSettings.evv && AlgorithmCatalog.DhGroupSizes[wv] > 4096)
			{
				wv--;
			}
			
			//obtain a secure DH group and set associated key values
			this.DhPrime = new BigNumber(AlgorithmCatalog.DhGroupPrimes[wv], 16);
			this.DhGenerator = new BigNumber("2", 10);
			int xv = this.DhPrime.X();
				
			// ConfigureDhGroup picks the hash and creates the local key pair for the prime's bit
			// length before the group is sent.
			this.ConfigureDhGroup(this.DhPrime.X());
			this.LogInfo("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + xv + " bits.");
			// A type 31 packet carries the prime and then the generator.
			BitBuffer zv = SshSessionBase.CreatePacket(31);
			zv.CV(this.DhPrime.l());
			zv.CV(this.DhGenerator.l());
			this.SendPacketCore(zv, true);
		}

		/// <summary>
		/// Sets up the hash and the local Diffie-Hellman values for the given group size.
		/// </summary>
		protected internal void ConfigureDhGroup(int _bits)
		{
			try
			{
				// Only DhGexSha256 uses SHA256; any other algorithm that reaches here uses SHA1.
				if(this.KeyExchangeAlgorithm.Equals(AlgorithmCatalog.DhGexSha256))
				{
					this.ExchangeHasher.InitHash("SHA256");
				}
				else
				{
					this.ExchangeHasher.InitHash("SHA1");
				}

				// keys[0] is kept as the local secret for PrepareKeys, and keys[1] is stored as
				// ServerExchangeKey through the BigNumber overload.
				BigNumber[] keys = CryptoEngine.ModularExp(this.DhGenerator, this.DhPrime, _bits);
				this.DhLocalValue = keys[0];
				this.SetExchangeValue(keys[1]);
			}
			catch(System.Security.Cryptography.CryptographicException e)
			{
				var mc = "Cannot set diffie-hellman group: " + PgpException.D(e);
				// Only CryptographicException is converted to error 1006; other exceptions pass
				// through unchanged.
				throw new PgpException(1006, mc);
			}
		}

		/// <summary>
		/// Completes the key exchange.
		/// </summary>
		protected internal void HandleDhKeyExchangeInit(BitBuffer _packet)
		{
			// The host key blob for the negotiated host key algorithm goes both into the exchange
			// data and into the reply. The reply type is 31 unless group exchange changes it to
			// 33.
			byte[] reply = this.GetSignatureBlob(this.ServerHostKeyAlgorithm);
			byte replyType = 31;
			
			this.SetKexExtraData(reply);
			
			//save client key
			if (AlgorithmCatalog.IsEcdhOrCurve25519(this.KeyExchangeAlgorithm))
			{
				// For curve exchanges the client's public value is stored as raw bytes.
				this.SetSharedSecret(_packet.KN());
			} 
			else if (AlgorithmCatalog.IsMlKem768KeyExchange(this.KeyExchangeAlgorithm))
			{
				this.GexMinimum = _packet.KN();
				
				// The hybrid client value must be a 1184-byte ML-KEM-768 public key followed by a
				// 32-byte X25519 share, 1216 bytes in total. This check is outside the later try,
				// so it surfaces as error 1038 rather than 1000.
				if (this.GexMinimum == null || this.GexMinimum.Length != 1184 + 32)
				{
					throw new PgpException(1038, "Invalid client key exchange value length.");
				}
				
				byte[] pubkey  = new byte[1184];
				
				byte[] client_epkey = new byte[32];

				ArrayUtil.U(this.GexMinimum, 0, pubkey, 0, 1184);
				ArrayUtil.U(this.GexMinimum, 1184, client_epkey, 0, 32);

				this.SetSharedSecret(client_epkey);

				try
				{
					// GetDhKeyPair, given the client's ML-KEM key, returns the ciphertext in
					// kem[0] and the secret kept as ExchangeValueE, which PrepareKeys hashes.
					byte[][] kem = CryptoEngine.GetDhKeyPair(pubkey);
					byte[] ct = kem[0];
					this.ExchangeValueE = kem[1];
					// The reply value is the ciphertext followed by this host's X25519 key.
					// Example: a 1088-byte ciphertext plus 32 bytes gives 1120 bytes.
					this.GexPreferred = new byte[ct.Length + this.ExchangeValueA.Length];

					ArrayUtil.U(ct, 0, this.GexPreferred, 0, ct.Length);
					ArrayUtil.U(this.ExchangeValueA, 0, this.GexPreferred, ct.Length, this.ExchangeValueA.Length);
				} 
				catch (Exception e)
				{
					this.NotifyError(1038, PgpException.D(e));
				}
			} 
			else
			{
				// For plain Diffie-Hellman the client's value is read as a positive BigNumber.
				this.SetSharedSecret(new BigNumber(1, _packet.KN()));
			}

			this.GetMaxTransferRate();
			
			try
			{
				if (AlgorithmCatalog.IsGexKeyExchange(this.KeyExchangeAlgorithm))
				{
					replyType = 33;
				}
				
				BitBuffer gssPacket = SshSessionBase.CreatePacket(replyType);
				gssPacket.CV(reply);

				if (AlgorithmCatalog.IsEcdhOrCurve25519(this.KeyExchangeAlgorithm))
				{
					gssPacket.CV(this.ExchangeValueA);
				} 
				else if (AlgorithmCatalog.IsMlKem768KeyExchange(this.KeyExchangeAlgorithm))
				{
					//Host sends cipher text + ephemeral public key
					gssPacket.CV(this.GexPreferred);
				} 
				else
				{
					// Plain Diffie-Hellman sends this host's public value, encoded by l().
					gssPacket.CV(this.GetServerExchangeKey().l());
				}
				
				//set key exchange hash and sign it
				this.AppendSignature(gssPacket, this.GetExchangeHash(), this.ServerHostKeyAlgorithm);
				this.LogInfo("Sending Diffie-Hellman key exchange reply.");
				this.SendPacketCore(gssPacket, true);
				
				this.LogInfo("Diffie-Hellman key exchange complete.");
				// Keys are derived only after the reply is sent. The new-keys message goes out at
				// once unless SendLocalKeysAfterRemoteKeys defers it.
				this.DeriveKeys();

				if (!this.SendLocalKeysAfterRemoteKeys) {
					this.EnableCompression();
				}
			}
			catch(Exception e)
			{
				string msg = "Diffie-Hellman key exchange failed: " + PgpException.D(e);
				throw new PgpException(1000, msg);
			}
		}
	
		/// <summary>
		/// Overrides the base to accept a new key list from the client.
		/// </summary>
		protected internal override void ActivateKeys()
		{
			this.LogInfo("Received new key packet from client. Setting client keys.");
			// Installs the client-to-server cipher, IV, key, MAC and compression on the inbound
			// side once the client's new-keys packet arrives.
			this.SetupInboundKeys(this.ClientEncryption, this.InitialIvClientToServer, this.EncryptionKeyClientToServer, this.ClientMacAlgorithm, 
				this.MacKeyClientToServer, this.ClientCompression);
		}

		/// <summary>
		/// Overrides the base to present a new key list to the client.
		/// </summary>
		protected internal override void EnableCompression()
		{
			this.LogInfo("Sending new key packet to client. Setting server keys.");
			// The type 21 packet is sent before SetupOutboundKeys, so it still goes out under the
			// old outbound keys.
			this.SendPacketCore(SshSessionBase.CreatePacket(21), true);
			this.SetupOutboundKeys(this.ServerEncryption, this.lib, this.EncryptionKeyServerToClient, 
				this.ServerMacAlgorithm, this.MacKeyServerToClient, this.ServerCompression);
			
			//send extension message that indicates which signature algorithms the server supports
			//ref: https://tools.ietf.org/html/rfc8308#section-3.1
			if (this.extInfoSupported && this.rsaSha2Enabled) {
				if (this.GetLogLevel() >= 2)	{
					this.LogMessage(2, "Sending enabled public key signature algorithms.");
				}

				BitBuffer extPacket = SshSessionBase.CreatePacket(7);
				extPacket.CI(1);
				extPacket.CG("server-sig-algs");
				extPacket.CG(this.GetPublicKeySignatureAlgorithms());
				this.SendPacketCore(extPacket, true);
			}
		}

		/// <summary>
		/// Overrides the base to open a channel of the specified type.
		/// </summary>
		public override SshChannel CreateChannel(string type)
		{
			//try to find a free channel ID
			int i = this.NextChannelId;
			// Probes ids from NextChannelId onward, wrapping modulo GetMaxChannelCount; a full
			// circle throws error 1020. Example: next id 5, maximum 8, ids 5 to 7 in use: the
			// probe tries 6, 7, then takes 0.
			while(DictionaryHelper.Y(this.channels, i.ToString()) != null)
			{
				//wrap the channel counter
				i = (i + 1) % this.GetMaxChannelCount();

				//check if we've made a full circle
				if(i == this.NextChannelId)
				{
					//can't find a free channel
					throw new PgpException(1020, "No channels available.");
				}
			}
			
			// NextChannelId keeps the id just used; the next call starts there and moves on
			// because that id is now taken.
			this.NextChannelId = i;
			string sid = this.NextChannelId.ToString();
			// The map key is the bare number; the id given to the channel and the server is
			// prefixed, for example "c1" plus channel 3 gives "c1.3".
			string true_sid = this.connectionId + "." + sid;
			this.LogInfo("Attempting to open \"" + type + "\" channel [" + true_sid + "].");
			SshChannel chan = this.CreateChannelObject(this, type, true_sid);
			chan.c(this.NextChannelId, this.GetMaxWindowSize(), this.GetMaxPacketSize());
			chan.MX(this.GetKeyExchangeAlgorithms());
			DictionaryHelper.D(this.channels, sid, chan);
			return(chan);
		}

		/// <summary>
		/// Overrides the base to receive a channel open request.
		/// </summary>
		protected internal override void HandleOpenChannelRequest(BitBuffer _packet)
		{
			//try to find a free channel ID
			int i = this.NextChannelId;
			// Uses the same probe as CreateChannel, but sets a flag instead of throwing so a
			// failure reply can still be sent.
			bool full = false;
			
			while (DictionaryHelper.Y(this.channels, i.ToString()) != null) {
				//wrap the channel counter
				i = (i + 1) % this.GetMaxChannelCount();

				//check if we've made a full circle
				if (i == this.NextChannelId) {
					full = true;
					break;
				}
			}
			
			this.NextChannelId = i;
			string sid = this.NextChannelId.ToString();
			string true_sid = this.connectionId + "." + sid;
			string type = _packet.Kc();	//channel type
			int peer = _packet.V();	//peer id
			long req_wnd = _packet.V();	//client's starting window size
			int req_ps = _packet.V();		//client's max packet size
			
			// Everything after the fixed fields is passed to the server as type-specific request
			// data.
			byte[] req_info = _packet.D(_packet.c(), _packet.U() - _packet.c());
			
			//check if the channel is allowed by the implementation or if we have run out of channels
			bool[] allowed = new bool[1];
			// When the table is full the server is not asked, so allowed stays false and a
			// resource-shortage failure is sent.
			if (!full)
			{
				this.OnChannelOpenRequest(true_sid, type, req_info, allowed);
			}
			
			if (!allowed[0])
			{
				BitBuffer s_res = SshSessionBase.CreatePacket(92);		//SSH_MSG_CHANNEL_OPEN_FAILURE
				s_res.CI(peer);
				if (full)
				{
					s_res.CI(4);		//SSH_OPEN_RESOURCE_SHORTAGE
					s_res.CG("No channels available.");
				}
				else
				{
					s_res.CI(2);		//SSH_OPEN_CONNECT_FAILED
					s_res.CG("Connection denied by software.");
				}
				// An empty language tag ends the failure message.
				s_res.CG("");
				this.SendPacket(s_res);
				return;
			}
			
			SshChannel chan = this.CreateChannelObject(this, type, true_sid);
			chan.c(this.NextChannelId, this.GetMaxWindowSize(), this.GetMaxPacketSize());
			// Stores the client's channel id, starting window and maximum packet size for later
			// sends.
			chan.k(peer, req_wnd, req_ps);
			chan.MX(this.GetKeyExchangeAlgorithms());
			DictionaryHelper.D(this.channels, sid, chan);
			BitBuffer s = SshSessionBase.CreatePacket(91);				//SSH_MSG_CHANNEL_OPEN_CONFIRMATION
			s.CI(chan.BF());		//recipient (client)
			s.CI(chan.Z());
			s.CI(chan.BR());		//initial window size
			s.CI(chan.Bp());				//maximum packet size
			// The server is told about the channel before the confirmation goes to the client.
			this.OnChannelOpened(chan);
			
			this.SendPacket(s);
		}
		
		/// <summary>
		/// Handles a service request by forwarding it to the server.
		/// </summary>
		private void HandleServiceRequest(BitBuffer _packet)
		{
			string sname = _packet.Kc();
			bool[] extis = new bool[1];
			// The server decides whether the requested service exists; an accepted name is echoed
			// in a type 6 reply, and anything else disconnects with reason 7.
			this.server.OnAuthCheck(this.connectionId, sname, extis);
			if (extis[0])
			{
				BitBuffer succ = SshSessionBase.CreatePacket(6);
				succ.CG(sname);
				this.SendPacket(succ);
			}
			else
			{
				this.Disconnect(7, "Service \"" + sname + "\" is not available.");
			}
		}
			
		/// <summary>
		/// Runs a set of authentication requests against the server.
		/// </summary>
		private void RunAuthentication()
		{
			// z counts failed rounds. The loop ends only on success or through an exception.
			for(int z = 0; true; )
			{
				string login_name = null;
				string service_name;
				string user_auth_type;
				// Each round starts with a type 50 request: user name (UTF-8 only when the server
				// asks for it), service, then method, lowercased with the invariant culture.
				BitBuffer auth_request = this.WaitForPacketType(50);
				// This decides if the user name needs to be UTF-8 decoded.
				if (this.server.IsUtf8Auth()) 
					login_name = auth_request.tX("UTF-8");
				else
					login_name = auth_request.Kc();
				
				service_name = auth_request.Kc();
				user_auth_type = auth_request.Kc().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				
				string[] authed_login = new string[] { this.GetReadReady() };
				bool[] authed = new bool[1];
				bool[] partial_success = new bool[1];
				// A "none" request that the server rejects gets a failure reply; the next request
				// is read at once, and this does not count toward the attempt limit.
				if (StringHelper2.GM(user_auth_type, "none"))
				{
					this.RequestAuthentication(login_name, service_name, user_auth_type, "", authed, partial_success, authed_login, "");
					if (!authed[0])
					{
						this.SendAuthFailure(authed_login, false);
						auth_request = this.WaitForPacketType(50);
						if (this.server.IsUtf8Auth())
							login_name = auth_request.tX("UTF-8");
						else
							login_name = auth_request.Kc();
						service_name = auth_request.Kc();
						user_auth_type = auth_request.Kc();
					}
				}

				if (!StringHelper2.GM(user_auth_type, "none"))
				{
					// A method missing from the allowed list is never passed to the server, so the
					// round fails.
					string[] known_meths = StringHelper2.GD(authed_login[0], ",");
					bool en_pw = false;
					if (!StringHelper2.Gc(known_meths, user_auth_type))
					{
						//answered only by the failure sent after the checks
					}
					else if (StringHelper2.GM(user_auth_type, "password"))
					{
						// Reads the boolean field that comes before the password.
						en_pw = auth_request.I();

						//read password from auth packet
						string passwd = null;
						if (this.server.IsUtf8Auth())
							passwd = auth_request.tX("UTF-8");
						else
							passwd = auth_request.Kc();
						this.RequestAuthentication(login_name, service_name, user_auth_type, passwd, authed, partial_success, authed_login, "");
					}
					else if (StringHelper2.GM(user_auth_type, "publickey"))
					{
						bool has_sig = true;
						en_pw = auth_request.I();

						//read in the remaining fields
						string sig_alg_name = auth_request.Kc();
						// An empty enabled list accepts any signature algorithm; otherwise an
						// unlisted algorithm skips the server check.
						string[] sig_algs = this.GetPublicKeySignatureAlgorithmList();
						if (sig_algs.Length > 0)
						{
							if (!StringHelper2.Gc(sig_algs, sig_alg_name))
							{
								this.LogInfo("Cannot perform public key authentication: Client used a public key signature algorithm that is not enabled (client: " + sig_alg_name + " server: " + StringHelper2.Gt(",", sig_algs) + ")");
								has_sig = false;
							}
						}

						byte[] pubkeyInfo = auth_request.KN();
						string pubkey = null;
						// The key blob is turned into text for the server, with the label
						// "CERTIFICATE" for X.509 algorithms and "SSH2 PUBLIC KEY" otherwise.
						if (SshSessionBase.IsX509Algorithm(sig_alg_name))
						{
							pubkey = StringHelper2.Uz(StringHelper2.I(pubkeyInfo, "CERTIFICATE", 4));
						}
						else
						{
							pubkey = StringHelper2.Uz(StringHelper2.I(pubkeyInfo, "SSH2 PUBLIC KEY", 4));
						}

						if (has_sig)
						{
							this.RequestAuthentication(login_name, service_name, user_auth_type, pubkey, authed, partial_success,
								   authed_login, sig_alg_name);
						}

						if (authed[0] || partial_success[0])
						{
							// A request without a signature that the server accepted gets a type
							// 60 reply. The client must then send the signed request.
							if (!en_pw)
							{
								//send PK_OK packet and wait for reply
								BitBuffer pk_ok = SshSessionBase.CreatePacket(60);
								pk_ok.CG(sig_alg_name);
								pk_ok.CV(pubkeyInfo);
								string probed_login = login_name;
								string probed_alg = sig_alg_name;
								auth_request = this.SendAndWaitType(pk_ok, 50);
								//get the client's response
								if (this.server.IsUtf8Auth()) 
									login_name = auth_request.tX("UTF-8");
								else
									login_name = auth_request.Kc();
								service_name = auth_request.Kc();
								user_auth_type = auth_request.Kc().ToLower(System.Globalization.CultureInfo.InvariantCulture);
								en_pw = auth_request.I();
								sig_alg_name = auth_request.Kc();
								byte[] signed_key = auth_request.KN();
								// The signed follow-up must repeat the same user, algorithm and
								// key bytes; otherwise it is treated as unsigned and fails below.
								if (login_name != probed_login || sig_alg_name != probed_alg
									|| !System.Linq.Enumerable.SequenceEqual(signed_key, pubkeyInfo))
								{
									en_pw = false;
								}
							}

							if (en_pw)
							{
								var secObj = SshSessionBase.IsX509Algorithm(sig_alg_name) ? new Certificate(pubkeyInfo) : new Certificate(10, pubkeyInfo, "", "*");
								var verifiedData = new BitBuffer();
								// The signed data is the session id followed by the request bytes
								// read so far, which end just before the signature field.
								verifiedData.CV(this.GetSessionId());
								verifiedData.b(auth_request.D(0, auth_request.c()));
								var verifiedMsgBytes = verifiedData.J();
								var pubkeySignature = auth_request.KN();

								//perform authentication
								if (authed[0])
								{
									// Only the result the server granted, full or partial, is
									// replaced by the outcome of signature verification.
									authed[0] = this.VerifySignature(secObj, sig_alg_name, pubkeySignature, verifiedMsgBytes);
								}
								else if (partial_success[0])
								{
									partial_success[0] = this.VerifySignature(secObj, sig_alg_name, pubkeySignature, verifiedMsgBytes);
								}
							}
							else
							{
								// A request with no valid signature never authenticates, even if
								// the server approved the key.
								if (authed[0])
								{
									authed[0] = false;
								}
								else if (partial_success[0])
								{
									partial_success[0] = false;
								}
							}

							//send whether signature was/wasn't valid
							if (has_sig && this.GetPtyRequested())
							{
								user_auth_type = "sigstatus";
								pubkey = (authed[0] || partial_success[0]) ? "1" : "0";
								this.RequestAuthentication(login_name, service_name, user_auth_type, pubkey, authed, partial_success,
									   authed_login, sig_alg_name);
							}
						}
					}
					else if (StringHelper2.GM(user_auth_type, "keyboard-interactive"))
					{
						// count is the number of prompts sent so far and round the number of
						// responses accepted. After the first packet count equals the prompt
						// total, so the loop repeats only if the prompt list grows.
						int count = 0;
						int round = 0;
						do
						{
							//send the info request packet
							BitBuffer ki_packet = SshSessionBase.CreatePacket(60);
							ki_packet.W("", "UTF-8");				//name
							ki_packet.W(this.GetEncryptionAlgorithmList(), "UTF-8");			//instruction
							ki_packet.CG("");					//language tag;
							ObjectList2 prompts = this.GetPublicKeyAlgorithms();		//prompts
							// The number field covers only the prompts not yet sent.
							ki_packet.CI(prompts.Count - count);
							for (; count < prompts.Count; count++)
							{
								PathSetting prompt = (PathSetting)prompts[count];
								ki_packet.W(prompt.GetValue(), "UTF-8");
								ki_packet.Z(prompt.GetFlag());
							}
							auth_request = this.SendAndWaitType(ki_packet, 61);
							int rspCount = auth_request.V(); //get the number of responses
							for (int i = 0; i < rspCount; i++)
							{
								string response = auth_request.tX("UTF-8");
								// Each answer goes to the server as "keyboard-interactive-N", with
								// N starting at 1, and the first rejected answer stops. Example:
								// two prompts give -1 and -2, then a final "keyboard-interactive"
								// with empty data.
								this.RequestAuthentication(login_name, service_name,
									"keyboard-interactive-" + (round + 1), response,
									authed, partial_success, authed_login, "");
								if (!authed[0])
									break;
								round++;
							}
							if (!authed[0])
								break;
							else if (count >= this.GetPublicKeyAlgorithms().Count)
							{
								this.RequestAuthentication(login_name, service_name,
										"keyboard-interactive",
										"",
										authed, partial_success, authed_login, "");
							}
						} while (count < this.GetPublicKeyAlgorithms().Count);
					}
					else if (CryptoSettings.y && StringHelper2.GM(user_auth_type, "gssapi-with-mic") && CryptoSettings.N())
					{
						this.HandleGssapiAuthentication(login_name, service_name, auth_request, authed, partial_success, authed_login);
					}
				}

				// Channel opening is allowed only after a full success; a partial success does not
				// allow it.
				this.ChannelOpenAllowed = authed[0];

				if (authed[0])
				{                      
					this.SendPacket(SshSessionBase.CreatePacket(52));
					
					//start zlib compression now if the algorithm is delayed
					if(this.ClientCompression.Equals("zlib@openssh.com"))
					{
						this.EnableInboundCompression();
					}
					
					break;
				}

				this.SendAuthFailure(authed_login, partial_success[0]);

				//abort if the maximum auth attempts has been reached
				if (this.maxAuthAttempts > 0)
				{
					if (++z >= this.maxAuthAttempts)
					{
						this.Disconnect(11, "The maximum number of authentication attempts has been reached.");
						throw new PgpException(1300, "Could not authenticate client.");
					}
				}
			}
		}
		
		/// <summary>
		/// Handles a gssapi-with-mic authentication request.
		/// </summary>
		private void HandleGssapiAuthentication(string _login_name, string _service_name, BitBuffer _pkt, bool[] _authed, bool[] _partial, string[] _logins)
		{
			// The mechanism is chosen from the request packet, together with the authentication
			// attempt counter.
			string mech_oid_name = AlgorithmCatalog.NegotiateGssapiMechanism(_pkt, this.GetReceiveChunkSize());
			GssapiContext gss = new GssapiContext();
			gss.b(mech_oid_name);
			
			this.LogInfo("Starting GSSAPI authentication for user " + _login_name + " using " + mech_oid_name + ".");
			BitBuffer init_rsp = SshSessionBase.CreatePacket(60);
			// The reply names one of two fixed mechanism OIDs depending on gss.N(). In that same
			// case the target name is GetKerberosSpn, which returns loginName.
			string oid = gss.N() ? "1.2.840.113554.1.2.2" : "1.3.6.1.4.1.311.2.2.10";
			Asn1Validator mech_oid = new Asn1Validator();
			mech_oid.Mk(oid);
			init_rsp.CV(mech_oid.qO());
			string target_name = gss.N() ? this.GetKerberosSpn() : "";
			
			//handle any number of GSS tokens
			bool res = true;
			// Each pass sends the pending packet and waits for a type 61 token from the client.
			// gss.U turns that token into an output token for the next packet; when U returns
			// false, any final token is sent here and the loop ends.
			do
			{
				//receive peer's next token
				_pkt = this.SendAndWaitType(init_rsp, 61);
				byte[] peer_buf = _pkt.KN();
				
				//send our response
				byte[] out_buf = null;
				this.LogInfo("Calling AcceptSecurityContext. Client token has " + peer_buf.Length + " bytes.");
				res = gss.U(target_name, false, true, peer_buf, out out_buf);
				if (out_buf != null && out_buf.Length > 0)
				{
					init_rsp = SshSessionBase.CreatePacket(61);
					init_rsp.CV(out_buf);
					if (!res)
					{
						this.SendPacket(init_rsp);
					}
				}
			} while (res);
			
			//receive MIC
			_pkt = this.WaitForPacketType(66);
							
			// The MIC covers the session id, byte 50, the user, the service and the method name,
			// laid out like a user authentication request.
			BitBuffer pkt = new BitBuffer();
			pkt.CV(this.GetSessionId());
			pkt.Ct(50);
			pkt.W(_login_name, "UTF-8");
			pkt.W(_service_name, "US-ASCII");
			pkt.CG("gssapi-with-mic");

			//verify MIC
			this.LogInfo("Processing GSSAPI MIC packet.");
			gss.c(pkt.J(), _pkt.KN());
			// After the MIC is checked, the login name is replaced by the name taken from the
			// security context.
			_login_name = gss.D();
			
			//final authentication
			this.LogInfo("GSSAPI authentication for user " + _login_name + " was successful.");
			IntPtr client_creds = gss.X();
			try
			{
				// The client credential handle, written as hex, is passed as the authentication
				// data. This path calls ReportAuthResult directly, so no diagnostic message is
				// sent, and the handle is always released.
				string phantom = client_creds.ToInt64().ToString("X");
				this.ReportAuthResult(_login_name, _service_name, "gssapi-with-mic", phantom, _authed, _partial, _logins, "");
			}
			finally
			{
				gss.O(client_creds);
			}
		}
		
		/// <summary>
		/// Overrides the base to also require that no rekeying is in progress.
		/// </summary>
		protected internal override bool AreKeysActive()
		{
			// Keys count as active only when no rekeying is in progress.
			return(base.AreKeysActive() && !this.isRekeying);
		}

		/// <summary>
		/// Sends an authentication failure message.
		/// </summary>
		private void SendAuthFailure(string[] authed_login, bool v)
		{
			// The type 51 failure carries the current allowed method list and the partial-success
			// flag.
			BitBuffer s_res = SshSessionBase.CreatePacket(51);
			s_res.CG(authed_login[0]);
			s_res.Z(v);
			this.SendPacket(s_res);
		}

		/// <summary>
		/// Passes the authentication data to the server and sends any diagnostic message to the client.
		/// </summary>
		private void RequestAuthentication(string _username, string _servicename, string _authtype, string _authdata, bool[] _authed,
			   bool[] _partial, string[] _source, string sigalgo)
		{
			//reset the error message
			this.diagnosticMessage = "";
			this.ReportAuthResult(_username, _servicename, _authtype, _authdata, _authed, _partial, _source, sigalgo);
			// A diagnostic set by the server is given a closing newline and sent as a type 53
			// message with language "us-en". The field is cleared before sending, so a message is
			// never sent twice.
			if (this.diagnosticMessage.Length > 0)
			{
				if (!this.diagnosticMessage.EndsWith("\n", System.StringComparison.Ordinal))
				{
					this.diagnosticMessage += "\n";
				}
				
				BitBuffer s_res = SshSessionBase.CreatePacket(53);
				s_res.CV(StringHelper2.aY(this.diagnosticMessage));
				s_res.CG("us-en");
				this.diagnosticMessage = "";
				this.SendPacket(s_res);
			}
		}
		
		/// <summary>
		/// Overrides the base to handle server-side specific packets.
		/// </summary>
		protected internal override bool DispatchMessage(BitBuffer _packet)
		{
			bool ret;

			// Any KexState other than 4 routes packets through HandleKexMessage; only state 4
			// reaches the service and global request handling.
			if (this.KexState != 4)
			{
				ret = this.HandleKexMessage(_packet);
			}
			else
			{
				switch (SshSessionBase.GetPacketType(_packet))
				{
					case 5:
						this.HandleServiceRequest(_packet);
						ret = true;
						break;
					case 80:
						this.HandleGlobalRequest(_packet);
						ret = true;
						break;
					default:
						ret = base.DispatchMessage(_packet);
						break;
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Handles packets received while the key exchange is in progress.
		/// </summary>
		private bool HandleKexMessage(BitBuffer _packet)
		{
			bool ret;

			// In state 1, when KexGuessWrong is set, the first packet of any type other than 2 is
			// dropped once and the flag is cleared.
			bool dfn = (this.KexState == 1) && this.KexGuessWrong && (SshSessionBase.GetPacketType(_packet) != 2);
			if (dfn)
			{
				this.KexGuessWrong = false;
				this.LogInfo("Drop the first key exchanging packet.");
				ret = true;
			}
			else if (AlgorithmCatalog.IsGexKeyExchange(this.KeyExchangeAlgorithm))
			{
				switch (SshSessionBase.GetPacketType(_packet))
				{
					// Group exchange accepts types 30 and 34 only in state 1, which move it to
					// state 2, and type 32 only in state 2, which moves it to state 3.
					// Out-of-order packets throw error 13003.
					case 30:
						if (this.KexState != 1)
						{
							string mc = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST_OLD from client.";
							throw new PgpException(13003, mc);
						}
						this.HandleGroupExchangeRequest(_packet, true);
						this.KexState = 2;
						ret = true;
						break;
					case 34:
						if (this.KexState != 1)
						{
							string mc = "Received unexpected message SSH_MSG_KEX_DH_GEX_REQUEST from client.";
							throw new PgpException(13003, mc);
						}
						this.HandleGroupExchangeRequest(_packet, false);
						this.KexState = 2;
						ret = true;
						break;
					case 32:
						if (this.KexState != 2)
						{
							string mc = "Received unexpected message SSH_MSG_KEX_DH_GEX_INIT from client.";
							throw new PgpException(13003, mc);
						}
						this.HandleDhKeyExchangeInit(_packet);
						this.KexState = 3;
						ret = true;
						break;
					default:
						ret = base.DispatchMessage(_packet);
						break;
				}
			}
			else if (SshSessionBase.GetPacketType(_packet) == 30)
			{
				if (this.KexState != 1)
				{
					string mc = "Received unexpected message SSH_MSG_KEXDH_INIT from client.";
					throw new PgpException(13003, mc);
				}
				this.LogInfo("Received Diffie-Hellman key exchange initialization request from client.");
				this.HandleDhKeyExchangeInit(_packet);
				this.KexState = 3;
				ret = true;
			}
			else
			{
				ret = base.DispatchMessage(_packet);
			}
			return ret;
		}

		/// <summary>
		/// Handles a global connection request.
		/// </summary>
		protected internal void HandleGlobalRequest(BitBuffer _packet)
		{
			//retrieve request information
			string name = _packet.Kc();
			bool request_reply = _packet.I();

			if (name.Equals("tcpip-forward"))
			{
				string addr_to_bind = _packet.Kc();
				// The port goes in a one-element array so the server can write back the port it
				// bound, and that value is returned to the client.
				int[] binded_port = new int[] { _packet.V() };
				bool[] binded = new bool[1];
				this.ProcessForwardRequest(addr_to_bind, 1, binded_port, binded);
				
				// A refused forward falls through to the failure reply at the end.
				if (binded[0])
				{
					//server accepted tcp/ip reverse port forward
					if (request_reply)
					{
						//send back the port number
						BitBuffer s = SshSessionBase.CreatePacket(81);
						s.CI(binded_port[0]);
						this.SendPacket(s);
					}
					return;
				}
			} 
			else if (name.Equals("cancel-tcpip-forward"))
			{
				string addr_to_unbind = _packet.Kc();
				int port_to_unbind = _packet.V();
				// Cancelling is always reported as a success when a reply is wanted, whatever the
				// server did.
				this.ProcessCancelForward(addr_to_unbind, port_to_unbind);

				if (request_reply)
				{
					//send back success message
					BitBuffer s = SshSessionBase.CreatePacket(81); //SSH_MSG_REQUEST_SUCCESS
					this.SendPacket(s);
				}

				return;
			}
			
			//request failed
			if (request_reply)
			{
				BitBuffer s = SshSessionBase.CreatePacket(82);	//SSH_MSG_REQUEST_FAILURE
				this.SendPacket(s);
			}
		}
		
		/// <summary>
		/// Overrides the base to queue data while the channel cannot send and otherwise to send it in
		/// pieces that fit the remote host's window.
		/// </summary>
		protected internal override void SendChannelDataWindowed(SshChannel _chan, byte[] _data, int _off, int _len)
		{
			for(int dataOff = 0; dataOff < _len; )
			{
				// When the remote window is zero or chan.k() is true, the rest of the data is
				// queued on the channel under its lock and the loop ends.
				if(_chan.BU() == 0L || _chan.k())
				{
					lock (_chan)
					{
						_chan.W(_data, _off + dataOff, _len - dataOff);
						// 134217728 is 128 × 1024 × 1024 bytes. Once the queue reaches it, the
						// server is told with reason 11, an event is logged and ConnectCore(false,
						// false) is called.
						if (_chan.c() >= 134217728)
						{
							string pmsg = "Pending data has been reached the maximum window, disconnect the connection.";
							this.server.uC(this.connectionId, 11, pmsg);
							this.LogEvent(1, pmsg, "Info");
							this.ConnectCore(false, false);
						}
						
					}
					break;
				}
				else
				{
					lock(this.x)
					{
						// chan.G gives the chunk length from the remaining bytes and
						// GetMaxPacketSize; each chunk is sent under the connection lock and
						// advances dataOff.
						int newLen = _chan.G(_len - dataOff, this.GetMaxPacketSize());
						this.SendChannelChunkPacket(_chan, _data, _off + dataOff, newLen);
						dataOff += newLen;
					}
				}
			}
		}

		/// <summary>
		/// Informs the service that the connection was closed.
		/// </summary>
		public override void NotifyConnectionClosed(int _reason, string _typeMsg)
		{
			this.server.D(this.connectionId, _reason, _typeMsg);
		}

		/// <summary>
		/// Overrides the base to inform the service of a disconnection.
		/// </summary>
		public override void NotifyDisconnect(int _reason, string _typeMsg)
		{
			// Channel opening is blocked before the server is told, and the server call is skipped
			// when no server is set.
			this.ChannelOpenAllowed = false;
			if(this.server != null)
			{
				this.server.A(this.connectionId, _reason, _typeMsg);
			}
		}
		
		/// <summary>
		/// Passes an authentication request to the service.
		/// </summary>
		protected internal virtual void ReportAuthResult(string _username, string _servicename, string _authtype, string _authdata,
										bool[] _authed, bool[] _partial, string[] _source, string sigalgo)
		{
			// All authentication decisions come from the server filling the arrays. The method is
			// virtual, so a subclass can decide instead.
			this.server.OnAuthenticationRequest(this.connectionId, _username, _servicename, _authtype, _authdata,
				_authed, _partial, _source, sigalgo);
		}

	    /// <summary>
		/// Overrides the base to inform the service that a channel has been opened.
		/// </summary>
		protected internal override void OnChannelOpened(SshChannel _chan)
		{
			// Each callback below forwards one event to a fixed SshServer method, always with
			// connectionId first; most pass the channel's E() value, not the channel itself.
			this.server.OnChannelRegistered(this.connectionId, _chan);
		}

		/// <summary>
		/// Overrides the base to inform the service that a channel has closed.
		/// </summary>
		protected internal override void OnChannelClosed(SshChannel _chan)
		{
			this.server.OnChannelAdded(this.connectionId, _chan);
		}

		/// <summary>
		/// Overrides the base to inform the service that data has arrived on a channel.
		/// </summary>
		protected internal override void OnChannelData(SshChannel _chan, BitBuffer _pkt)
		{
			// Only the data payload is passed to the server, read as a length-prefixed field by
			// KN().
			this.server.OnSignatureReceived(this.connectionId, _chan.E(), _pkt.KN());
		}

		/// <summary>
		/// Overrides the base to pass a channel request to the service.
		/// </summary>
		protected internal override void OnChannelRequest(SshChannel _chan, string _type, BitBuffer _pkt, bool[] _pass)
		{
			this.server.OnUserAuthRequest(this.connectionId, _chan.E(), _type, _pkt.J(), _pass);
		}

		/// <summary>
		/// Overrides the base to pass a channel request reply to the service.
		/// </summary>
		protected internal override void OnChannelRequestReply(SshChannel _chan, string _ws, BitBuffer _pkt)
		{
			this.server.OnPublicKeyAuth(this.connectionId, _chan.E(), _ws, _pkt.J());
		}

		/// <summary>
		/// Overrides the base to pass a debug line to the service.
		/// </summary>
		protected internal override void WriteDebugLine(string _msg)
		{
			this.server.OnHostKeyEvent(this.connectionId, _msg);
		}
		
		/// <summary>
		/// Overrides the base to pass a log event to the service.
		/// </summary>
		public override void LogEvent(int _reason, string _descr, string _lang)
		{
			this.server.OnKeyboardPrompt(this.connectionId, _reason, _descr, _lang);
		}

		/// <summary>
		/// Overrides the base to inform the service about the end of data on a channel.
		/// </summary>
		protected internal override void OnChannelEof(SshChannel _chan)
		{
			this.server.OnChannelClosing(this.connectionId, _chan.E());
		}

		protected internal override void OnChannelOpenRequest(string _chan_id, string _type, byte[] _info, bool[] _allowed)
		{
			this.server.OnDataReceived(this.connectionId, _chan_id, _type, _info, _allowed);
		}

		protected internal override void OnChannelReady(SshChannel _chan)
		{
			// The channel is identified as connectionId plus "." plus its Z() value, the same form
			// CreateChannel uses.
			this.server.OnAuthNotify(this.connectionId, this.connectionId + "." + _chan.Z());
		}

		/// <summary>
		/// The server may set binded[0] and rewrite _bind_port[0]; HandleGlobalRequest reads both
		/// afterward.
		/// </summary>
		public virtual void ProcessForwardRequest(string _addr, int _port_req, int[] _bind_port, bool[] binded)
		{
			this.server.OnAuthRequestFlags(this.connectionId, _port_req, _addr, _bind_port, binded);
		}

		public virtual void ProcessCancelForward(string _addr_to_unbind, int _port_to_unbind)
		{
			this.server.OnBanner(this.connectionId, _addr_to_unbind, _port_to_unbind);
		}

		/// <summary>
		/// Returns a copy of this object.
		/// </summary>
		public object Clone()
		{
			// Cloning is never supported; this always throws error 702.
			throw new PgpException(702, "Clone is not supported by SSHConnection.");
		}
	}
}
