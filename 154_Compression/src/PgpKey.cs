/*
 * Represents one PGP key as up to two SecretKeyRing objects, a secret ring and a public ring,
 * taken from a key found in an EgE keyring that was loaded from files or byte arrays.
 * CreateKeyring must run before LoadKeyringFile, LoadKeyringBytes or FindKey, or they throw
 * PgpException 508. Accessors pick a ring through SelectKeyRing. Sign, Decrypt, VerifySignature,
 * EncryptFor and ProtectWithPassphrase call RefreshKeys and then hand the work to one ring. The
 * secret ring can also be built lazily: SetPassphraseState sets state 1, and the next GetSecretKey
 * call derives the ring from the public ring.
 */
using System;

namespace Compression
{
	/// <summary>
	/// A PGP key made of a public and a secret key ring.
	/// </summary>
	internal sealed class PgpKey : AmqpEndpoint
	{
		private SecretKeyRing publicKey  = null;
		private SecretKeyRing secretKey  = null;
		/// <summary>
		/// Replaced on each CreateKeyring call; while it is null, FindKey and both keyring loaders
		/// throw code 508.
		/// </summary>
		private EgE keyring              = null;
		private PgpKeyCallbacks callbacks = null;
		private PgpKeyHandler handler    = null;
		/// <summary>
		/// 0 means the passphrase is empty and 1 means a secret ring is still to be derived.
		/// EnsureSecretKeyLoaded then sets 2 for derived, 4 for no key data and 8 for a
		/// PgpException.
		/// </summary>
		private int state                = 0;
		private TextBuffer userId        = new TextBuffer();
		private TextBuffer keyId         = new TextBuffer();
		private TextBuffer description   = new TextBuffer();
		/// <summary>
		/// Sent to WriteKeyDataById and CopyFromKeyRing when the secret ring is derived;
		/// CopyKeysFrom copies it from the found key.
		/// </summary>
		private TextBuffer passphrase    = new TextBuffer();

		/// <summary>
		/// Constructor
		/// </summary>
		public PgpKey()
		{
			// With both rings null and state 0, IsEmpty returns true until a load or a setter
			// supplies a ring.
			this.publicKey = null;
			this.secretKey = null;
			this.keyring   = null;
			this.callbacks = null;
			this.handler   = null;
			this.state     = 0;
		}

		/// <summary>
		/// Uses "*" as the key id, the same value ResolveKeyFilter returns for every mode except
		/// 99.
		/// </summary>
		public PgpKey(string publicKeyring)
			:
			this(publicKeyring, "*")
		{
		}

		public PgpKey(string publicKeyring, string keyId)
		{
			// Has no secret keyring path and no options; a key that is not found throws code 114
			// out of the constructor.
			this.Load(publicKeyring, null, null, keyId);
		}

		public PgpKey(byte[] publicData, byte[] secretData, string keyId)
		{
			// A null array is passed with length 0 rather than dereferenced.
			this.LoadFromBytes(
				publicData, (publicData == null) ? 0 : publicData.Length,
				secretData, (secretData == null) ? 0 : secretData.Length,
				keyId);
		}

		#region Public functions

		public void Load(string publicKeyring, string secretKeyring, string options, string keyId)
		{
			// The key id and a fresh keyring are set before the search. If the key is not found,
			// code 114 is thrown after both have changed, while the rings from before stay in
			// place.
			this.keyId.o(keyId);
			this.CreateKeyring();
			this.LoadKeyringFile(publicKeyring, secretKeyring, options);
			PgpKey found = this.FindKey(keyId);
			bool missing = (found == null);
			if (missing)
			{
				throw (new PgpException(114, ERR.xQ(114)));
			}
			this.CopyKeysFrom(found);
		}

		public void LoadFromBytes(byte[] publicData, int publicLength, byte[] secretData, int secretLength, string keyId)
		{
			this.keyId.o(keyId);
			this.CreateKeyring();
			this.LoadKeyringBytes(publicData, publicLength, secretData, secretLength);
			PgpKey found = this.FindKey(keyId);
			bool missing = (found == null);
			if (missing)
			{
				throw (new PgpException(114, ERR.xQ(114)));
			}
			this.CopyKeysFrom(found);
		}

		public string GetKeyId()
		{
			string result = this.keyId.e();
			return result;
		}

		public void CopyKeyTo(TextBuffer target)
		{
			// Nothing is appended when neither ring exists. Otherwise the selected key of the
			// secret-preferred ring goes through a scratch buffer and ERR.s before target.m.
			bool empty = this.IsEmpty();
			if (!empty)
			{
				TextBuffer buffer = new TextBuffer();
				SecretKeyRing ring = this.SelectKeyRing(true);
				ring.WriteSelectedKey(buffer, true);
				ERR.s(buffer);
				target.m(buffer.e(), buffer.a());
			}
		}

		public string GetUserId()
		{
			string result = this.userId.e();
			return result;
		}

		public void SetUserId(string value)
		{
			this.userId.o(value);
		}

		public string GetKeyName()
		{
			// Returns "" for an empty key instead of letting SelectKeyRing throw.
			if (this.IsEmpty())
			{
				return "";
			}
			SecretKeyRing ring = this.SelectKeyRing(true);
			return ring.GetKeyAlgorithmName();
		}

		public int GetKeySize()
		{
			if (this.IsEmpty())
			{
				return 0;
			}
			SecretKeyRing ring = this.SelectKeyRing(true);
			return ring.GetBitStrength();
		}

		public bool HasSecretKey()
		{
			if (this.GetSecretKey() != null)
			{
				return true;
			}
			return false;
		}

		public bool HasPublicKey()
		{
			if (this.publicKey != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns GetCombinedFlags(false) from the secret-preferred ring, or 0 when empty.
		/// </summary>
		public int GetKeyAge()
		{
			if (this.IsEmpty())
			{
				return 0;
			}
			SecretKeyRing ring = this.SelectKeyRing(true);
			return ring.GetCombinedFlags(false);
		}

		/// <summary>
		/// Returns GetPrimaryAlgorithm from the public-preferred ring, or 0 when empty.
		/// </summary>
		public int GetKeyCount()
		{
			if (this.IsEmpty())
			{
				return 0;
			}
			SecretKeyRing ring = this.SelectKeyRing(false);
			return ring.GetPrimaryAlgorithm();
		}

		public void ExportPublicKey(TextBuffer target)
		{
			if (this.IsEmpty())
			{
				return;
			}
			SecretKeyRing ring = this.SelectKeyRing(true);
			ring.WriteKeyIds(target);
		}

		public void SelectKey(string id)
		{
			// When callbacks are set, selection goes only to OnKeySelected and keyId stays as it
			// was. With neither callbacks nor a keyring, the call does nothing.
			if (this.callbacks != null)
			{
				this.callbacks.OnKeySelected(id);
			}
			else
			{
				if (this.keyring != null)
				{
					this.keyId.o(id);

					PgpKey found = this.FindKey(id);
					if (found == null)
					{
						throw (new PgpException(114, ERR.xQ(114)));
					}
					this.CopyKeysFrom(found);
				}
			}
		}

		public void ExportFingerprint(TextBuffer target)
		{
			// These three exporters have no IsEmpty guard, so with neither ring set SelectKeyRing
			// throws code 508.
			SecretKeyRing ring = this.SelectKeyRing(true);
			ring.WriteUserIdPacket(target);
		}

		public void ExportKeyId(TextBuffer target)
		{
			SecretKeyRing ring = this.SelectKeyRing(true);
			ring.WriteUserIdSignatures(target);
		}

		public void ExportUserId(TextBuffer target)
		{
			SecretKeyRing ring = this.SelectKeyRing(true);
			ring.WriteUserIdCertifications(target);
		}

		public string ExportArmoredKey()
		{
			TextBuffer buffer = new TextBuffer();
			this.WriteArmoredKey(buffer);
			string result = buffer.e();
			return result;
		}

		public void WriteArmoredKey(TextBuffer target)
		{
			if (this.IsEmpty())
			{
				return;
			}
			SecretKeyRing ring = this.SelectKeyRing(false);
			ring.WriteSubkeyList(target);
		}

		public int GetTrustLevel()
		{
			if (this.IsEmpty())
			{
				return 0;
			}
			SecretKeyRing ring = this.SelectKeyRing(false);
			return ring.GetSelectedKeyFlags();
		}

		public string GetPublicArmor()
		{
			TextBuffer buffer = new TextBuffer();
			this.WriteExportKey(buffer);
			string result = buffer.e();
			return result;
		}

		public void WriteExportKey(TextBuffer target)
		{
			if (this.IsEmpty())
			{
				return;
			}
			SecretKeyRing ring = this.SelectKeyRing(false);
			ring.WriteSelectedKeyData(target);
		}

		public bool IsEmpty()
		{
			if (this.GetSecretKey() == null && this.publicKey == null)
			{
				return true;
			}
			return false;
		}

		public void Sign(byte hashAlgorithm, OnePassSignaturePacket onePass, int mode)
		{
			// Each ring must propagate its primary state before the secret ring writes the
			// signature.
			this.RefreshKeys();
			bool hasSecret = this.HasSecretKey();
			if (!hasSecret)
			{
				throw (new PgpException(114, "The secret key is not available in the current key."));
			}
			this.GetSecretKey().WriteEncryptedKey(hashAlgorithm, onePass, this.ResolveKeyFilter(mode), mode);
		}

		public void Decrypt(CfbCipher cipher, byte algorithm, SignaturePacket signature, int mode, bool option)
		{
			this.RefreshKeys();
			// A null cipher makes the call a no-op, so no secret-key check is made and no
			// passphrase is requested.
			if (cipher != null)
			{
				bool hasSecret = this.HasSecretKey();
				if (!hasSecret)
				{
					throw (new PgpException(114, "The secret key is not available in the current key."));
				}
				TextBuffer pass = new TextBuffer();
				this.GetPassphrase(pass);
				this.GetSecretKey().EncryptSecretSubkey(cipher, algorithm, pass.e(), signature, this.ResolveKeyFilter(mode), mode, option);
			}
		}

		public bool VerifySignature(SignaturePacket signature, string filter, CfbCipher cipher)
		{
			this.RefreshKeys();
			// Returns false without checking for keys when the signature or the cipher is null. A
			// key that has only a secret ring verifies through a public ring copied from it.
			if (signature != null && cipher != null)
			{
				bool available = (this.HasPublicKey() || this.HasSecretKey());
				if (!available)
				{
					throw (new PgpException(114, "The public key is not available in the current key."));
				}
				return this.GetOrCreatePublicKey().VerifyWithKey(signature, filter, cipher);
			}
			return false;
		}
		#endregion

		#region Internal functions


		internal PgpKey FindKeyByUserId(string id)
		{
			// Returns null instead of throwing code 508 when no keyring exists.
			bool noKeyring = (this.keyring == null);
			if (noKeyring)
			{
				return null;
			}
			return this.FindKey(id);
		}

		internal void ProtectWithPassphrase(PublicKeyEncryptedSessionKeyPacket packet)
		{
			this.RefreshKeys();
			bool skip = (packet == null);
			if (skip)
			{
				return;
			}
			skip = !this.HasSecretKey();
			if (skip)
			{
				throw (new PgpException(114, "The secret key is not available in the current key."));
			}
			TextBuffer pass = new TextBuffer();
			this.GetPassphrase(pass);
			this.GetSecretKey().DecryptPrivateKey(packet, pass.e());
		}

		internal void EncryptFor(PublicKeyEncryptedSessionKeyPacket packet, int mode)
		{
			this.RefreshKeys();
			bool check = (packet == null);
			if (check)
			{
				return;
			}
			check = (this.HasPublicKey() || this.HasSecretKey());
			if (!check)
			{
				throw (new PgpException(114, "The public key is not available in the current key."));
			}
			this.GetOrCreatePublicKey().EncryptPrivateKey(packet, this.ResolveKeyFilter(mode), mode);
		}

		internal void GetPassphrase(TextBuffer target)
		{
			this.RefreshKeys();
			// Precondition: a secret ring exists, because both branches call SetSecretPassphrase
			// on it. The handler receives the user id in result[0] and may replace it; whatever is
			// left is stored in the ring and written to target. Without a handler, the user id
			// itself serves as the passphrase.
			bool hasHandler = this.handler != null;
			if (hasHandler)
			{
				target.o(this.GetUserId());
				string[] result = { target.e() };
				TextBuffer keyData = new TextBuffer();
				TextBuffer keyIdData = new TextBuffer();
				this.ExportPublicKey(keyData);
				this.CopyKeyTo(keyIdData);
				this.handler.ImportKeys(keyData.e(), keyIdData.e(), result);
				this.GetSecretKey().SetSecretPassphrase(result[0]);
				target.o(result[0]);
			}
			else
			{
				this.GetSecretKey().SetSecretPassphrase(this.GetUserId());
				target.o(this.GetUserId());
			}
		}

		internal SecretKeyRing GetOrCreatePublicKey()
		{
			// Builds a public ring from the secret ring only once, then returns the cached one. It
			// returns null when neither ring exists.
			bool ready = (this.publicKey != null || !this.HasSecretKey());
			if (!ready)
			{
				this.publicKey = new SecretKeyRing();
				this.GetSecretKey().CopyTo(this.publicKey);
			}
			SecretKeyRing result = this.publicKey;
			return result;
		}

		internal void SetPublicKey(SecretKeyRing ring)
		{
			this.publicKey = ring;
		}


		internal void SetPassphraseState(string value)
		{
			this.passphrase.o(value);

			// For example, an empty value gives state 0, so GetSecretKey never tries to derive a
			// ring.
			bool empty = (this.passphrase.a() <= 0);
			if (empty)
			{
				this.state = 0;
			}
			else
			{
				this.state = 1;
			}
		}

		internal SecretKeyRing GetSecretKey()
		{
			this.EnsureSecretKeyLoaded();
			SecretKeyRing result = this.secretKey;
			return result;
		}

		internal void SetSecretKey(SecretKeyRing ring)
		{
			this.secretKey = ring;
		}

		internal void SetCallbacks(PgpKeyCallbacks value)
		{
			this.callbacks = value;
		}

		internal void SetHandler(PgpKeyHandler value)
		{
			this.handler = value;
		}

		internal bool HasKeyId(string id)
		{
			// Checks the fields directly, so a secret ring still pending in state 1 is not derived
			// here.
			bool found = (this.secretKey != null && this.secretKey.HasMatchingKey(id));
			if (!found)
			{
				if (this.publicKey != null)
				{
					found = this.publicKey.HasMatchingKey(id);
					if (found)
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}

		internal bool HasKeyName(string name)
		{
			bool found = (this.secretKey != null && this.secretKey.HasUserId(name));
			if (!found)
			{
				if (this.publicKey != null)
				{
					found = this.publicKey.HasUserId(name);
					if (found)
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}

		private SecretKeyRing SelectKeyRing(bool preferSecret)
		{
			// Trace: with preferSecret true and a secret ring, the secret ring is returned. In
			// every other case the public ring comes first, then the secret ring, then code 508.
			// With preferSecret false and only a secret ring, the secret ring is still returned.
			bool check = (!preferSecret || this.secretKey == null);
			if (!check)
			{
				return this.secretKey;
			}
			check = (this.publicKey != null);
			if (check)
			{
				return this.publicKey;
			}
			check = (this.secretKey != null);
			if (check)
			{
				return this.secretKey;
			}
			throw (new PgpException(508, "No PGPKey."));
		}

		private string ResolveKeyFilter(int mode)
		{
			// For example, mode 0 gives "*", and mode 99 restricts the operation to this key's id.
			bool anyKey = (mode != 99);
			if (anyKey)
			{
				return "*";
			}
			return this.GetKeyId();
		}

		private void CopyKeysFrom(PgpKey source)
		{
			// The ring references are shared with the found key, not cloned, while userId, keyId
			// and callbacks stay unchanged.
			this.SetSecretKey(source.secretKey);
			this.SetPublicKey(source.publicKey);
			this.state = source.state;
			this.passphrase.gr(source.passphrase);
		}

		private void RefreshKeys()
		{
			bool present = (this.publicKey != null);
			if (present)
			{
				this.publicKey.PropagatePrimaryState();
			}
			present = (this.secretKey != null);
			if (present)
			{
				this.secretKey.PropagatePrimaryState();
			}
		}

		private void EnsureSecretKeyLoaded()
		{
			// Acts only in state 1, and every path below leaves that state, so each
			// SetPassphraseState value causes at most one attempt. Precondition: publicKey is
			// non-null whenever state is 1. Exceptions other than PgpException leave the state at
			// 1.
			bool pending = (this.state == 1);
			if (!pending) return;

			TextBuffer keyData = new TextBuffer();
			try
			{
				this.publicKey.WriteKeyDataById(this.passphrase.e(), keyData);
				bool available = ERR.xs(keyData.e());
				if (available)
				{
					this.secretKey = new SecretKeyRing();
					this.secretKey.CopyFromKeyRing(this.publicKey, keyData.e(), this.passphrase.e());
					this.state = 2;
				}
				else
				{
					this.state = 4;
				}
			}
			catch (PgpException ex)
			{
				// The failure is reported through callbacks.U with code 117 only when callbacks
				// are set; state 8 is recorded either way.
				bool notify = (this.callbacks != null);
				if (notify)
				{
					TextBuffer message = new TextBuffer();
					message.o("Failed to load GPG2 private key \"");
					message.w(keyData.e());
					message.w("\". Error: ");
					message.w(PgpException.o((Exception)ex));
					this.callbacks.U(117, message.e());
				}
				this.state = 8;
			}
		}

		internal void CreateKeyring()
		{
			// The keyring receives the callbacks held at this moment. Keys loaded by the
			// constructors therefore get null, because SetCallbacks cannot run before them.
			this.keyring = new EgE();
			this.keyring.i(this.callbacks);
		}

		internal void LoadKeyringFile(string publicKeyring, string secretKeyring, string options)
		{
			bool missing = (this.keyring == null);
			if (missing)
			{
				throw (new PgpException(508, "keyring is null."));
			}
			this.keyring.a(publicKeyring, secretKeyring, options);
		}

		internal void LoadKeyringBytes(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
		{
			bool missing = (this.keyring == null);
			if (missing)
			{
				throw (new PgpException(508, "keyring is null."));
			}
			this.keyring.Q(publicData, publicLength, secretData, secretLength);
		}

		/*
		 * Retrieve the target key by name
		 */
		internal PgpKey FindKey(string id)
		{
			// A null result is turned into code 114 by Load, LoadFromBytes and SelectKey, but
			// FindKeyByUserId returns it as it is.
			bool missing = (this.keyring == null);
			if (missing)
			{
				throw (new PgpException(508, "keyring is null."));
			}
			PgpKey result = this.keyring.o(id);
			return result;
		}

		public string Describe(bool detailed, bool includePublic, bool includeSecret)
		{
			// The description buffer field is reused on every call. The CopyKeyTo call below also
			// runs GetSecretKey through IsEmpty, which may derive a pending secret ring before the
			// secret section is checked.
			this.description.D();
			this.description.w("[KeyId: ");
			this.CopyKeyTo(this.description);
			this.description.w("]\r\n");
			bool skip = !includeSecret;
			if (!skip)
			{
				skip = (this.secretKey != null);
				if (skip)
				{
					this.description.w(">Secret Key:\r\n");
					HeaderCollection packets = new HeaderCollection();
					SecretKeyRing.CollectKeyPackets(this.secretKey, false, packets);
					Packet.WritePackets(this.description, packets, detailed);
				}
				else
				{
					this.description.w(">No Secret Key\r\n");
				}
			}
			skip = !includePublic;
			if (!skip)
			{
				// For example, includeSecret false with only a public ring gives the key id line
				// followed by ">Public Key:" and its packets.
				skip = (this.publicKey != null && includePublic);
				if (skip)
				{
					this.description.w(">Public Key:\r\n");
					HeaderCollection packets = new HeaderCollection();
					SecretKeyRing.CollectKeyPackets(this.publicKey, false, packets);
					Packet.WritePackets(this.description, packets, detailed);
				}
				else
				{
					this.description.w(">No Public Key\r\n");
				}
			}
			string result = this.description.e();
			return result;
		}

		public override string ToString()
		{
			// Prints both sections with full packet detail.
			string result = this.Describe(true, true, true);
			return result;
		}
		#endregion
	}
}
