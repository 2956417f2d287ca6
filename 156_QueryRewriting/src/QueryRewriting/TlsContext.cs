/*
 * Holds the negotiated state of one TLS connection, from version and randoms through keys and
 * certificates, and turns it into handshake hashes, PRF output, signatures and labels. Version
 * drives the version checks, and PrfAlgorithm, set by SetPrfAlgorithm, selects the hash and PRF
 * branch. IsServer maps the client and server roles onto LocalState (what this side sends) and
 * RemoteState (what it receives). RSA work uses parameters from SetRsaParameters when given, and
 * the certificate objects otherwise. CopyFrom carries session-level values into a new context.
 */
using System;
using System.Security.Cryptography;
using System.Threading;

namespace QueryRewriting
{
    internal sealed class TlsContext
	{
		public short Version;

		public short ClientVersion;

		public byte[] ClientRandom;

		public byte[] ServerRandom;

		public byte[] SessionId;

		public byte[] PreSharedKey;

		public Certificate PublicKey;

		/// <summary>
		/// Read only when hasRsaParameters is true, which SetRsaParameters and CopyFrom set.
		/// </summary>
		private RSAParameters rsaParameters;

		public KeyAgreement Cipher;

		public byte[] MasterSecret;

		public byte[] ClientMacKey;

		public byte[] ServerMacKey;

		public byte[] ClientWriteKey;

		public byte[] ServerWriteKey;

		public byte[] ClientIv;

		public byte[] ServerIv;

		public byte[] ExporterSecret;

		public byte[] VerifyData;

		public byte[] FinishedData;

		public byte[] PeerCertificate;

		public byte[] Certificate;

		public int KeySize;

		public byte[] PremasterSecret;

		public int Epoch;

		public bool ExtendedMasterSecret;

		public int CompressionMethod;

		public byte[] CertificateChain;

		/// <summary>
		/// Shared by every instance and filled once by GetDefaultRsaParameters.
		/// </summary>
		private static RSAParameters defaultRsaParameters;

		public bool IsSsl3Version()
		{
			bool result = this.Version == 768;
			return result;
		}

		public bool IsTls10OrLater()
		{
			bool result = this.Version >= 769;
			return result;
		}

		public bool IsTls11OrLater()
		{
			// Version is a short, so 65277 is held as -259 and fails the first test. Masking with
			// 65535 turns -259 back into 65277, so that value also counts as 1.1 or later.
			bool result = this.Version >= 770 || (this.Version & 65535) == 65277;
			return result;
		}

		public bool IsTls12Version()
		{
			bool result = this.Version == 771;
			return result;
		}

		public bool IsTls13Negotiated()
		{
			bool result = TlsContext.IsTls13Version(this.Version);
			return result;
		}

		public KeyDeriver SelectState(bool remote)
		{
			// remote true picks the receiving direction's KeyDeriver, false the sending one.
			KeyDeriver result = remote ? this.RemoteState.Cipher : this.LocalState.Cipher;
			return result;
		}

		public bool IsRemoteReady()
		{
			bool result = this.RemoteState.IsActive();
			return result;
		}

		public bool IsLocalReady()
		{
			bool result = this.LocalState.IsActive();
			return result;
		}

		public void SetRsaParameters(RSAParameters parameters)
		{
			this.rsaParameters = parameters;
			this.hasRsaParameters = true;
		}

		/// <summary>
		/// Checked in order: a set Cipher's key size wins, then 512 when UsesLargeRsaKey holds,
		/// then jQ of the side's own certificate (PrivateKey for a server, PublicKey for a client).
		/// Any exception there, such as a null key, gives 0. UsesLargeRsaKey runs outside the try,
		/// so its exceptions propagate.
		/// </summary>
		public int GetMaxPlaintextSize()
		{
			int result;
			if (this.Cipher != null)
			{
				result = this.Cipher.GetKeySize();
			}
			else if (this.UsesLargeRsaKey())
			{
				result = 512;
			}
			else
			{
				try
				{
					if (this.IsServer)
					{
						result = this.PrivateKey.jQ();
					}
					else
					{
						result = this.PublicKey.jQ();
					}
				}
				catch (Exception)
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// For a server the values go to RemoteState, for a client to LocalState; UpdateClientHash
		/// uses the opposite mapping.
		/// </summary>
		public void UpdateServerHash(byte[] key, byte[] iv)
		{
			if (this.IsServer)
			{
				this.RemoteState.SetKeyAndIv(key, iv);
			}
			else
			{
				this.LocalState.SetKeyAndIv(key, iv);
			}
		}

		public void UpdateClientHash(byte[] key, byte[] iv)
		{
			if (this.IsServer)
			{
				this.LocalState.SetKeyAndIv(key, iv);
			}
			else
			{
				this.RemoteState.SetKeyAndIv(key, iv);
			}
		}

		/// <summary>
		/// Each side's own write key goes to LocalState: a server stores serverKey locally and
		/// clientKey remotely, and a client the reverse.
		/// </summary>
		public void InitializeTrafficKeys(byte[] clientKey, byte[] serverKey)
		{
			if (this.IsServer)
			{
				this.LocalState.SetKey(serverKey);
				this.RemoteState.SetKey(clientKey);
			}
			else
			{
				this.LocalState.SetKey(clientKey);
				this.RemoteState.SetKey(serverKey);
			}
		}

		public void InitializeFinalKeys(byte[] clientNonce, byte[] serverNonce)
		{
			if (this.IsServer)
			{
				this.LocalState.SetNonce(serverNonce);
				this.RemoteState.SetNonce(clientNonce);
			}
			else
			{
				this.LocalState.SetNonce(clientNonce);
				this.RemoteState.SetNonce(serverNonce);
			}
		}

		public static bool IsTls13Version(int version)
		{
			bool result = version == 772;
			return result;
		}

		/// <summary>
		/// Must run before ComputeHandshakeHash or ComputeKeyedHash, which branch on PrfAlgorithm;
		/// it needs LocalState.Cipher to be non-null.
		/// </summary>
		public void SetPrfAlgorithm()
		{
			this.PrfAlgorithm = this.LocalState.Cipher.l(this.Version);
		}

		public byte[] ComputeHandshakeHash(byte[] data)
		{
			byte[] result;
			// 2 gives SHA384, 1 gives SHA256, 0 gives MD5SHA1, and any other value throws
			// PgpException 276.
			switch (this.PrfAlgorithm)
			{
				case 2:
					result = CryptoEngine.ComputeHash("SHA384", data);
					break;
				case 1:
					result = CryptoEngine.ComputeHash("SHA256", data);
					break;
				case 0:
					result = CryptoEngine.ComputeHash("MD5SHA1", data);
					break;
				default:
					throw new PgpException(276, "Unsupported TLS version.");
			}
			return result;
		}

		/// <summary>
		/// Hashes data with the PRF hash, then gives buffer the TLS 1.3 signed-content layout: 64
		/// bytes of 0x20, a context label, a zero byte, then the hash. local true names the
		/// opposite role, so a server gets the client label; local false names its own role.
		/// </summary>
		public byte[] ComputeCertificateVerify(byte[] data, bool local)
		{
			byte[] hash = this.ComputeHandshakeHash(data);
			ByteBuffer2 buffer = new ByteBuffer2();
			for (int i = 0; i < 64; i++)
			{
				buffer.k(32);
			}
			if (this.IsServer)
			{
				if (local)
				{
					buffer.q(TlsUtilities.ClientCertificateVerifyLabel);
				}
				else
				{
					buffer.q(TlsUtilities.ServerCertificateVerifyLabel);
				}
			}
			else if (local)
			{
				buffer.q(TlsUtilities.ServerCertificateVerifyLabel);
			}
			else
			{
				buffer.q(TlsUtilities.ClientCertificateVerifyLabel);
			}
			buffer.k(0);
			buffer.q(hash);
			byte[] result = buffer.b();
			return result;
		}

        /// <summary>
        /// Same role rule as ComputeCertificateVerify: local true names the peer, so a server gets
        /// the client label. SSL 3.0 uses the four-byte ClientTag/ServerTag instead of the finished
        /// labels.
        /// </summary>
        public byte[] SelectFinishedLabel(bool local)
        {
            byte[] result;
            if (local)
            {
                if (this.IsSsl3Version())
                {
                    result = (this.IsServer ? TlsUtilities.ClientTag : TlsUtilities.ServerTag);
                }
                else
                {
                    result = (this.IsServer ? TlsUtilities.ClientFinishedLabel : TlsUtilities.ServerFinishedLabel);
                }
            }
            else if (this.IsSsl3Version())
            {
                result = (this.IsServer ? TlsUtilities.ServerTag : TlsUtilities.ClientTag);
            }
            else
            {
                result = (this.IsServer ? TlsUtilities.ServerFinishedLabel : TlsUtilities.ClientFinishedLabel);
            }
            return result;
        }

        /// <summary>
        /// Copies only session-level values and assigns array references, so both contexts share
        /// the same arrays. Traffic keys, LocalState, RemoteState, MasterSecret and IsServer are
        /// left as they are.
        /// </summary>
        public void CopyFrom(TlsContext other)
        {
            this.SessionId = other.SessionId;
            this.ClientVersion = other.ClientVersion;
            this.IsResumed = other.IsResumed;
            this.SupportedGroups = other.SupportedGroups;
            this.ServerRandom = other.ServerRandom;
            this.rsaParameters = other.rsaParameters;
            this.hasRsaParameters = other.hasRsaParameters;
            this.PublicKey = other.PublicKey;
            this.PrivateKey = other.PrivateKey;
            this.Version = other.Version;
            this.PreSharedKey = other.PreSharedKey;
            this.ClientRandom = other.ClientRandom;
            this.PrfAlgorithm = other.PrfAlgorithm;
        }

        /// <summary>
        /// False unless LocalState.Cipher.RQ() is true; then a missing PublicKey counts as large,
        /// and otherwise jQ must exceed 512.
        /// </summary>
        public bool UsesLargeRsaKey()
        {
            bool result;
            if (this.LocalState.Cipher.RQ())
            {
                if (this.PublicKey != null)
                {
                    result = (this.PublicKey.jQ() > 512);
                }
                else
                {
                    result = true;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        private static object syncRoot = new object();

        private static bool defaultRsaInitialized = false;

        /// <summary>
        /// Double-checked locking: the flag is read again under syncRoot, so concurrent first
        /// callers generate the 512 parameters only once.
        /// </summary>
        public static RSAParameters GetDefaultRsaParameters()
        {
            if (!TlsContext.defaultRsaInitialized)
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(TlsContext.syncRoot, ref lockTaken);
                    if (!TlsContext.defaultRsaInitialized)
                    {
                        TlsContext.defaultRsaParameters = CryptoEngine.GenerateRsaParameters(512);
                        TlsContext.defaultRsaInitialized = true;
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(TlsContext.syncRoot);
                    }
                }
            }
            return TlsContext.defaultRsaParameters;
        }

        /// <summary>
        /// With an empty label the seed is passed on unchanged, otherwise label followed by seed.
        /// </summary>
        public byte[] ComputeTlsPrf(byte[] secret, byte[] label, byte[] seed, int length)
        {
            byte[] data = seed;
            if (label.Length > 0)
            {
                data = TlsUtilities.ConcatBytes(label, seed);
            }
            return this.ComputeKeyedHash(secret, data, length);
        }

        public byte[] ComputeKeyedHash(byte[] secret, byte[] data, int length)
        {
            byte[] result;
            // SSL 3.0 is checked before PrfAlgorithm, so it takes its own function whatever
            // PrfAlgorithm holds. Value 0 and any unlisted value fall through to m.
            if (this.IsSsl3Version())
            {
                result = PseudoRandomFunctions.I(secret, data, length);
            }
            else if (this.PrfAlgorithm == 1)
            {
                result = PseudoRandomFunctions.U(secret, data, length);
            }
            else if (this.PrfAlgorithm == 2)
            {
                result = PseudoRandomFunctions.N(secret, data, length);
            }
            else
            {
                result = PseudoRandomFunctions.m(secret, data, length);
            }
            return result;
        }

        /// <summary>
        /// With stored parameters each call builds a fresh CryptoEngine from them; otherwise it
        /// calls EncryptData on PrivateKey.
        /// </summary>
        public byte[] RsaEncrypt(byte[] data)
        {
            byte[] result;
            if (this.hasRsaParameters)
            {
                CryptoEngine engine = new CryptoEngine();
                engine.InitRsaParameters(this.rsaParameters);
                result = engine.RsaEncrypt(data);
            }
            else
            {
                result = CertificateSigner.EncryptData(this.PrivateKey, data);
            }
            return result;
        }

        /// <summary>
        /// With stored parameters the result comes from engine.RsaDecrypt; otherwise it calls
        /// EncryptPkcs11Data on PublicKey.
        /// </summary>
        public byte[] RsaSign(byte[] data)
        {
            byte[] result;
            if (this.hasRsaParameters)
            {
                CryptoEngine engine = new CryptoEngine();
                engine.InitRsaParameters(this.rsaParameters);
                result = engine.RsaDecrypt(data);
            }
            else
            {
                result = CertificateSigner.EncryptPkcs11Data(this.PublicKey, data);
            }
            return result;
        }

        public bool VerifySignature(byte[] data, byte[] signature, string hashAlgorithm, bool usePss)
        {
            bool result = CertificateSigner.VerifyWithPadding(this.PrivateKey, signature, data, hashAlgorithm, usePss, -1, true);
            return result;
        }

        public byte[] CreateSignature(byte[] data, string hashAlgorithm, bool usePss)
        {
            byte[] result = CertificateSigner.SignWithPadding(this.PublicKey, data, hashAlgorithm, usePss, true, 1);
            return result;
        }

        /// <summary>
        /// Drops at most one leading zero, so {0, 0, 5} becomes {0, 5}. An empty array throws on
        /// data[0]. When nothing is trimmed the input array itself is returned.
        /// </summary>
        public static byte[] TrimLeadingZero(byte[] data)
        {
            byte[] result;
            if (data[0] == 0)
            {
                byte[] array = new byte[data.Length - 1];
                ArrayUtil.U(data, 1, array, 0, array.Length);
                result = array;
            }
            else
            {
                result = data;
            }
            return result;
        }

        public bool SupportsRsaPss(int scheme)
        {
            // True only under TLS 1.3 and only for 2052 to 2054, the rsa_pss ids in
            // TlsUtilities.GetSignatureSchemeName.
            bool result = this.IsTls13Negotiated() && (scheme == 2052 || scheme == 2053 || scheme == 2054);
            return result;
        }

        /// <summary>
        /// Defaults to the server role until a caller sets it.
        /// </summary>
        public bool IsServer = true;

        public bool IsResumed = false;

        public int[] SupportedGroups = null;

        public Certificate PrivateKey = null;

        /// <summary>
        /// The default 0 selects MD5SHA1 and the fall-through PRF until SetPrfAlgorithm runs.
        /// </summary>
        public int PrfAlgorithm = 0;

        private bool hasRsaParameters = false;

        public RecordCipherState LocalState = new RecordCipherState();

        public RecordCipherState RemoteState = new RecordCipherState();
    }
}
