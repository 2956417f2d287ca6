/*
 * Holds one OpenPGP key as a public packet, a secret packet or both, loaded by opening a
 * PgpKeyringFile from paths or byte buffers and copying the entry it returns for a key id. Read
 * and export methods choose a packet through SelectKeyPacket, preferring the secret or the public
 * packet as each needs. Signing, verification and the secret-key operations first call
 * RefreshKeys, then resolve a passphrase where needed and forward to the packet. The secret key
 * can also be loaded lazily: SetPassphrase marks it pending and the next GetSecretKey call builds
 * it from the public packet, with secretKeyState recording the outcome.
 */
namespace ConnectionProperties
{
	internal sealed class PgpKeyEntry : CertificateItemBase
	{
		/// <summary>
		/// Leaves both packets null and the secret key not pending, so IsEmpty is true until a load
		/// or setter runs.
		/// </summary>
		public PgpKeyEntry()
		{
			publicKey = null;
			secretKey = null;
			keyring = null;
			callbacks = null;
			passphraseProvider = null;
			secretKeyState = 0;
		}
		public PgpKeyEntry(string keyringPath) : this(keyringPath, "*")
		{
		}
		public PgpKeyEntry(string keyringPath, string keyIdValue)
		{
			LoadFromKeyring(keyringPath, null, null, keyIdValue);
		}
		public PgpKeyEntry(byte[] publicData, byte[] secretData, string keyIdValue)
		{
			// A null buffer is passed with length 0, so either key set may be absent.
			LoadFromBytes(publicData, (publicData == null) ? 0 : publicData.Length, secretData, (secretData == null) ? 0 : secretData.Length, keyIdValue);
		}
		public void LoadFromKeyring(string keyringPath, string secretKeyringPath, string keyringOptions, string keyIdValue)
		{
			// Each load replaces any previous keyring with a fresh one, then opens it and looks up
			// the id.
			keyId.B(keyIdValue);
			CreateKeyring();
			OpenKeyring(keyringPath, secretKeyringPath, keyringOptions);
			PgpKeyEntry found = LookupKey(keyIdValue);
			if (found == null)
			{
				throw new EdiException(114, CryptoUtil.NO(114));
			}
			// Shares the found entry's packet objects by reference; the found entry itself is not
			// kept.
			CopyFrom(found);
		}
		public void LoadFromBytes(byte[] publicData, int publicLength, byte[] secretData, int secretLength, string keyIdValue)
		{
			keyId.B(keyIdValue);
			CreateKeyring();
			OpenKeyringBytes(publicData, publicLength, secretData, secretLength);
			PgpKeyEntry found = LookupKey(keyIdValue);
			if (found == null)
			{
				throw new EdiException(114, CryptoUtil.NO(114));
			}
			CopyFrom(found);
		}
		public string GetKeyId()
		{
			return keyId.w();
		}
		public void CopyPublicKeyTo(TextBuilder output)
		{
			// The IsEmpty check also triggers any pending secret-key load before a packet is
			// selected.
			if (!IsEmpty())
			{
				// Uses a scratch buffer so that CryptoUtil.m acts only on this packet's text, not
				// on what output already holds.
				TextBuilder buffer = new TextBuilder();
				PgpKeyPacket packet = SelectKeyPacket(true);
				packet.X(buffer, true);
				CryptoUtil.m(buffer);
				output.j(buffer.w(), buffer.H());
				return;
			}
		}
		public string GetUserId()
		{
			return userId.w();
		}
		public void SetUserId(string value)
		{
			userId.B(value);
		}
		public string GetFingerprint()
		{
			if (IsEmpty())
			{
				return "";
			}
			PgpKeyPacket packet = SelectKeyPacket(true);
			return packet.F();
		}
		public int GetKeyAlgorithm()
		{
			if (IsEmpty())
			{
				return 0;
			}
			PgpKeyPacket packet = SelectKeyPacket(true);
			return packet.r();
		}
		public bool HasSecretKey()
		{
			return GetSecretKey() != null;
		}
		public bool HasPublicKey()
		{
			return publicKey != null;
		}
		public int GetKeyStrength()
		{
			if (IsEmpty())
			{
				return 0;
			}
			PgpKeyPacket packet = SelectKeyPacket(true);
			return packet.G(false);
		}
		public int GetKeyLength()
		{
			if (IsEmpty())
			{
				return 0;
			}
			PgpKeyPacket packet = SelectKeyPacket(false);
			return packet.e();
		}
		public void CopySecretKeyTo(TextBuilder output)
		{
			if (!IsEmpty())
			{
				PgpKeyPacket packet = SelectKeyPacket(true);
				packet.X(output);
				return;
			}
		}
		public void ImportKey(string keyIdValue)
		{
			// Callbacks take precedence; the keyring is searched only when no callbacks are set,
			// and with neither set the call does nothing.
			if (callbacks != null)
			{
				callbacks.ImportKey(keyIdValue);
				return;
			}
			if (keyring != null)
			{
				keyId.B(keyIdValue);
				PgpKeyEntry found = LookupKey(keyIdValue);
				if (found == null)
				{
					throw new EdiException(114, CryptoUtil.NO(114));
				}
				CopyFrom(found);
			}
		}
		/// <summary>
		/// Unlike the guarded readers, these writers skip IsEmpty, so they throw error 508 when no
		/// packet is loaded.
		/// </summary>
		public void WriteTrustPackets(TextBuilder output)
		{
			PgpKeyPacket packet = SelectKeyPacket(true);
			packet.p(output);
		}
		public void WriteUserAttributes(TextBuilder output)
		{
			PgpKeyPacket packet = SelectKeyPacket(true);
			packet.l(output);
		}
		public void WriteKeyPackets(TextBuilder output)
		{
			PgpKeyPacket packet = SelectKeyPacket(true);
			packet.o(output);
		}
		public string ExportArmoredPublicKey()
		{
			TextBuilder output = new TextBuilder();
			WritePublicKeyPackets(output);
			return output.w();
		}
		public void WritePublicKeyPackets(TextBuilder output)
		{
			if (!IsEmpty())
			{
				PgpKeyPacket packet = SelectKeyPacket(false);
				packet.u(output);
				return;
			}
		}
		public int GetPacketCount()
		{
			if (IsEmpty())
			{
				return 0;
			}
			PgpKeyPacket packet = SelectKeyPacket(false);
			return packet.S();
		}
		public string ExportSecretKeyText()
		{
			TextBuilder output = new TextBuilder();
			WriteSecretKeyPackets(output);
			return output.w();
		}
		public void WriteSecretKeyPackets(TextBuilder output)
		{
			if (!IsEmpty())
			{
				PgpKeyPacket packet = SelectKeyPacket(false);
				packet.D(output);
				return;
			}
		}
		/// <summary>
		/// Goes through GetSecretKey, so asking whether the entry is empty can itself load a
		/// pending secret key.
		/// </summary>
		public bool IsEmpty()
		{
			return GetSecretKey() == null && publicKey == null;
		}
		public void SignWithSecretKey(byte hashAlgorithm, PgpSignatureOptions options, int keyIdMode)
		{
			RefreshKeys();
			if (!HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			// With keyIdMode 99 the stored key id is passed; any other mode passes "*".
			GetSecretKey().m(hashAlgorithm, options, ResolveKeyId(keyIdMode), keyIdMode);
		}
		public void EncryptFor(RsaCipher cipher, byte algorithm, KeyPacket packet, int keyIdMode, bool option)
		{
			RefreshKeys();
			if (cipher == null)
			{
				// A null cipher returns silently; the missing-key error is raised only when there
				// is something to process.
				return;
			}
			if (!HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuilder passphraseText = new TextBuilder();
			ResolvePassphrase(passphraseText);
			GetSecretKey().H(cipher, algorithm, passphraseText.w(), packet, ResolveKeyId(keyIdMode), keyIdMode, option);
		}
		public bool VerifySignature(KeyPacket signature, string data, RsaCipher cipher)
		{
			RefreshKeys();
			bool result;
			if (signature == null || cipher == null)
			{
				result = false;
			}
			else
			{
				if (!HasPublicKey() && !HasSecretKey())
				{
					throw new EdiException(114, "The public key is not available in the current key.");
				}
				// EnsurePublicKey lets an entry that holds only a secret key still verify.
				result = EnsurePublicKey().D(signature, data, cipher);
			}
			return result;
		}
		internal PgpKeyEntry FindKey(string keyIdValue)
		{
			PgpKeyEntry result;
			if (keyring == null)
			{
				result = null;
			}
			else
			{
				result = LookupKey(keyIdValue);
			}
			return result;
		}
		internal void AddUserId(PublicKeyEncryptedSession session)
		{
			RefreshKeys();
			if (session == null)
			{
				return;
			}
			if (!HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuilder passphraseText = new TextBuilder();
			ResolvePassphrase(passphraseText);
			GetSecretKey().S(session, passphraseText.w());
		}
		internal void VerifyUserId(PublicKeyEncryptedSession session, int keyIdMode)
		{
			RefreshKeys();
			if (session == null)
			{
				return;
			}
			if (!HasPublicKey() && !HasSecretKey())
			{
				throw new EdiException(114, "The public key is not available in the current key.");
			}
			EnsurePublicKey().V(session, ResolveKeyId(keyIdMode), keyIdMode);
		}
		/// <summary>
		/// Without a provider, the user id text goes both to the secret key and into output. With a
		/// provider, values[0] starts as output's text after the user id is passed in; the provider
		/// may overwrite it, and whatever it leaves is what the secret key and output receive.
		/// </summary>
		internal void ResolvePassphrase(TextBuilder output)
		{
			RefreshKeys();
			if (passphraseProvider != null)
			{
				output.B(GetUserId());
				string[] values = new string[]
				{
					output.w()
				};
				TextBuilder secretKeyText = new TextBuilder();
				TextBuilder publicKeyText = new TextBuilder();
				CopySecretKeyTo(secretKeyText);
				CopyPublicKeyTo(publicKeyText);
				passphraseProvider.ProvidePassphrase(secretKeyText.w(), publicKeyText.w(), values);
				// Calls GetSecretKey without a null check; callers reach this only after
				// HasSecretKey succeeded.
				GetSecretKey().Fm(values[0]);
				output.B(values[0]);
				return;
			}
			GetSecretKey().Fm(GetUserId());
			output.B(GetUserId());
		}
		internal PgpKeyPacket EnsurePublicKey()
		{
			// Builds the public packet from the secret one once and caches it, so HasPublicKey is
			// true afterwards.
			if (publicKey == null && HasSecretKey())
			{
				publicKey = new PgpKeyPacket();
				GetSecretKey().j(publicKey);
			}
			return publicKey;
		}
		internal void SetPublicKey(PgpKeyPacket key)
		{
			publicKey = key;
		}
		internal void SetPassphrase(string value)
		{
			passphrase.B(value);
			// State 1 marks the secret key as pending for LoadPendingSecretKey; any other outcome
			// resets it to 0 so no load is tried.
			if (passphrase.H() > 0)
			{
				secretKeyState = 1;
				return;
			}
			secretKeyState = 0;
		}
		internal PgpKeyPacket GetSecretKey()
		{
			LoadPendingSecretKey();
			return secretKey;
		}
		internal void SetSecretKey(PgpKeyPacket key)
		{
			secretKey = key;
		}
		internal void SetCallbacks(PgpKeyringCallbacks value)
		{
			callbacks = value;
		}
		internal void SetPassphraseProvider(PgpPassphraseProvider provider)
		{
			passphraseProvider = provider;
		}
		/// <summary>
		/// Both matchers read the fields directly, so a pending secret key is not loaded and only
		/// packets already present are compared.
		/// </summary>
		internal bool IsUserIdMatch(string value)
		{
			if (secretKey != null && secretKey.Q(value))
			{
				return true;
			}
			if (publicKey != null && publicKey.Q(value))
			{
				return true;
			}
			return false;
		}
		internal bool MatchesKeyId(string value)
		{
			if (secretKey != null && secretKey.N(value))
			{
				return true;
			}
			if (publicKey != null && publicKey.N(value))
			{
				return true;
			}
			return false;
		}
		private PgpKeyPacket SelectKeyPacket(bool preferSecret)
		{
			// With preferSecret true the order is secret, then public; with false it is public,
			// then secret. Both null throws 508.
			if (preferSecret && secretKey != null)
			{
				return secretKey;
			}
			if (publicKey != null)
			{
				return publicKey;
			}
			if (secretKey != null)
			{
				return secretKey;
			}
			throw new EdiException(508, "No PGPKey.");
		}
		private string ResolveKeyId(int keyIdMode)
		{
			string result;
			// Example: ResolveKeyId(99) returns GetKeyId(), while ResolveKeyId(0) returns "*".
			if (keyIdMode != 99)
			{
				result = "*";
			}
			else
			{
				result = GetKeyId();
			}
			return result;
		}
		private void CopyFrom(PgpKeyEntry other)
		{
			SetSecretKey(other.secretKey);
			SetPublicKey(other.publicKey);
			secretKeyState = other.secretKeyState;
			passphrase.Gr(other.passphrase);
		}
		private void RefreshKeys()
		{
			if (publicKey != null)
			{
				publicKey.t();
			}
			if (secretKey != null)
			{
				secretKey.t();
			}
		}
		private void LoadPendingSecretKey()
		{
			// Only state 1 triggers work, and every path below leaves state 1, so a load is
			// attempted once per SetPassphrase call.
			if (secretKeyState != 1)
			{
				return;
			}
			TextBuilder keyLocation = new TextBuilder();
			try
			{
				// Fills keyLocation from the public packet and passphrase; the secret packet is
				// built only when CryptoUtil.Ne does not flag that location.
				publicKey.t(passphrase.w(), keyLocation);
				if (!CryptoUtil.Ne(keyLocation.w()))
				{
					secretKey = new PgpKeyPacket();
					secretKey.j(publicKey, keyLocation.w(), passphrase.w());
					// 2 records a loaded secret key and 4 a location that was rejected.
					secretKeyState = 2;
				}
				else
				{
					secretKeyState = 4;
				}
			}
			catch (EdiException ex)
			{
				if (callbacks != null)
				{
					TextBuilder message = new TextBuilder();
					message.B("Failed to load GPG2 private key \"");
					message.G(keyLocation.w());
					message.G("\". Error: ");
					message.G(EdiException.G(ex));
					// The failure is reported with code 117 only when callbacks exist; either way
					// state 8 blocks further attempts.
					callbacks.L(117, message.w());
				}
				secretKeyState = 8;
			}
		}
		internal void CreateKeyring()
		{
			keyring = new PgpKeyringFile();
			// Hands over the callbacks as they are now; a later SetCallbacks changes only this
			// entry's field.
			keyring.G(callbacks);
		}
		internal void OpenKeyring(string keyringPath, string secretKeyringPath, string keyringOptions)
		{
			if (keyring == null)
			{
				throw new EdiException(508, "keyring is null.");
			}
			keyring.G(keyringPath, secretKeyringPath, keyringOptions);
		}
		internal void OpenKeyringBytes(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
		{
			if (keyring == null)
			{
				throw new EdiException(508, "keyring is null.");
			}
			keyring.G(publicData, publicLength, secretData, secretLength);
		}
		internal PgpKeyEntry LookupKey(string keyIdValue)
		{
			if (keyring == null)
			{
				throw new EdiException(508, "keyring is null.");
			}
			// May return null; public loaders turn that into error 114, while FindKey passes it
			// through.
			PgpKeyEntry result = keyring.j(keyIdValue);
			return result;
		}
		public string DescribeKey(bool verbose, bool includePublic, bool includeSecret)
		{
			// The description field is reused for every call, and its header is filled by
			// CopyPublicKeyTo, which writes nothing for an empty entry.
			description.a();
			description.G("[KeyId: ");
			CopyPublicKeyTo(description);
			description.G("]\r\n");
			if (includeSecret)
			{
				if (secretKey != null)
				{
					description.G(">Secret Key:\r\n");
					NodeList packets = new NodeList();
					PgpKeyPacket.r(secretKey, false, packets);
					OpenPgpPacket.y(description, packets, verbose);
				}
				else
				{
					description.G(">No Secret Key\r\n");
				}
			}
			// The secret section is written before the public one; each asked-for section gets
			// either a packet dump or a "No ... Key" line.
			if (includePublic)
			{
				if (publicKey != null && includePublic)
				{
					description.G(">Public Key:\r\n");
					NodeList packets = new NodeList();
					PgpKeyPacket.r(publicKey, false, packets);
					OpenPgpPacket.y(description, packets, verbose);
				}
				else
				{
					description.G(">No Public Key\r\n");
				}
			}
			return description.w();
		}
		public override string ToString()
		{
			// The full verbose dump includes both sections.
			return DescribeKey(true, true, true);
		}
		private PgpKeyPacket publicKey;
		private PgpKeyPacket secretKey;
		private PgpKeyringFile keyring;
		private PgpKeyringCallbacks callbacks;
		private PgpPassphraseProvider passphraseProvider;
		/// <summary>
		/// 0 is nothing pending, 1 is pending, 2 is loaded, 4 is a rejected location and 8 is a
		/// load that threw.
		/// </summary>
		private int secretKeyState;
		private TextBuilder userId = new TextBuilder();
		private TextBuilder keyId = new TextBuilder();
		private TextBuilder description = new TextBuilder();
		/// <summary>
		/// Read only by the lazy secret-key load and copied across by CopyFrom.
		/// </summary>
		private TextBuilder passphrase = new TextBuilder();
	}
}
