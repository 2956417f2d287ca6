/*
 * Wraps one PGP key as an optional public ring and an optional secret ring. Loading builds a fresh
 * KeyRing, fills it from files or bytes, and copies in the rings of the entry found by user id.
 * Most getters pick a ring through SelectKey, usually preferring the secret one, and return empty
 * text or zero when neither ring exists. Operations that need the secret key first unlock it
 * through WritePassphrase, which may defer to an attached KeyStore, then update the secret ring
 * and bring the public ring in line, creating it by copy when absent. A secret ring can also be
 * loaded lazily from a private-keys directory, tracked by secretKeyState, while ReportUserIds and
 * ReportKeys push results to an attached KeyMonitor.
 */
using System;
using System.Collections.Generic;
namespace QueryRewriting
{
	internal sealed class PgpKey: Asn1Base
	{
		/// <summary>
		/// Public ring; may be null, and GetPublicKeyData fills it lazily by copying the secret
		/// ring the first time it is asked for.
		/// </summary>
		private KeyRing2 publicKey;
		/// <summary>
		/// Secret ring; GetSecretKeyData reads it after running any pending GPG2 load, while
		/// SelectKey, HasUserId and GetDescription read the field as it currently stands.
		/// </summary>
		private KeyRing2 secretKey;
		/// <summary>
		/// Lookup source created by CreateKeyring; it stays null until a load method or
		/// CreateKeyring runs, and FindKey throws 508 while it is null.
		/// </summary>
		private KeyRing keyring;
		private KeyMonitor monitor;
		private KeyStore keyStore;
		/// <summary>
		/// State of the secret ring relative to privateKeysDirectory: 0 no directory, 1 load
		/// pending, 2 loaded from it, 3 loaded and then passphrase changed, 4 no key file found, 8
		/// load failed. ExportKeyFiles and SyncPassphrase branch on these values.
		/// </summary>
		private int secretKeyState = 0;
		/// <summary>
		/// Passphrase handed to the secret ring when unlocking; WritePassphrase also offers it to
		/// keyStore, which may substitute its own.
		/// </summary>
		private TextBuilder2 passphrase = new TextBuilder2();
		private TextBuilder2 userId = new TextBuilder2();
		private TextBuilder2 description = new TextBuilder2();
		/// <summary>
		/// Directory given to SetPassphraseText; it locates GPG2 private key files and serves as
		/// the copy source in ExportKeyFiles.
		/// </summary>
		private TextBuilder2 privateKeysDirectory = new TextBuilder2();
		/// <summary>
		/// Leaves both rings and all helpers null with state 0, the starting point
		/// CreateFromParameters fills in.
		/// </summary>
		public PgpKey()
			: base()
		{
			publicKey = null;
			secretKey = null;
			keyring = null;
			monitor = null;
			keyStore = null;
			secretKeyState = 0;
		}

		/// <summary>
		/// Loads from a keyring path and selects the entry for user id "*".
		/// </summary>
		public PgpKey(System.String keyringPath)
			: this(keyringPath, "*")
		{
		}

		public PgpKey(byte[] keyData)
			: this(keyData, "*")
		{
		}

		public PgpKey(System.String keyringPath, System.String keyUserId)
		{
			LoadKey(keyringPath, null, null, keyUserId);
		}

		public PgpKey(System.String keyringPath, System.String secretKeyringPath, System.String keyDirectory, System.String keyUserId)
		{
			LoadKey(keyringPath, secretKeyringPath, keyDirectory, keyUserId);
		}

		/// <summary>
		/// keyData must be non-null, because its Length is read before anything else runs.
		/// </summary>
		public PgpKey(byte[] keyData, System.String keyUserId)
		{
			LoadKeyBytes(keyData, keyData.Length, keyUserId);
		}

		public PgpKey(byte[] publicData, byte[] secretData, System.String keyUserId)
		{
			// A null array is passed with length 0 instead of being dereferenced, so either half
			// of the pair may be missing.
			LoadKeyPair(publicData, publicData == null ? 0 : publicData.Length, secretData, secretData == null ? 0 : secretData.Length, keyUserId);
		}

		/// <summary>
		/// Replaces earlier lookup state: a new KeyRing is built and filled from the files, then
		/// the rings of the entry matching keyUserId are copied in. With no match it throws 114,
		/// and the object keeps its old rings but carries the new userId.
		/// </summary>
		public void LoadKey(System.String keyringPath, System.String secretKeyringPath, System.String keyDirectory, System.String keyUserId)
		{
			userId.V(keyUserId);
			CreateKeyring();
			AddKeyFile(keyringPath, secretKeyringPath, keyDirectory);
			PgpKey found = FindKey(keyUserId);
			if (found == null)
			{
				throw new PgpException(114, PgpHelpers.GetErrorText(114));
			}
			// CopyKeyDataFrom assigns references, so this object and the found entry then share
			// the same ring objects.
			CopyKeyDataFrom(found);
		}

		/// <summary>
		/// Same sequence as LoadKey, but the keyring is filled from the first length bytes of
		/// keyData.
		/// </summary>
		public void LoadKeyBytes(byte[] keyData, int length, System.String keyUserId)
		{
			userId.V(keyUserId);
			CreateKeyring();
			AddKeyBytes(keyData, length);
			PgpKey found = FindKey(keyUserId);
			if (found == null)
			{
				throw new PgpException(114, PgpHelpers.GetErrorText(114));
			}
			CopyKeyDataFrom(found);
		}

		/// <summary>
		/// Same sequence as LoadKey, filling the keyring from separate public and secret buffers.
		/// </summary>
		public void LoadKeyPair(byte[] publicData, int publicLength, byte[] secretData, int secretLength, System.String keyUserId)
		{
			userId.V(keyUserId);
			CreateKeyring();
			this.AddKeyBlocks(publicData, publicLength, secretData, secretLength);
			PgpKey found = FindKey(keyUserId);
			if (found == null)
			{
				throw new PgpException(114, PgpHelpers.GetErrorText(114));
			}
			CopyKeyDataFrom(found);
		}

		public System.String GetUserId()
		{
			System.String result = userId.b();
			return result;
		}

		/// <summary>
		/// Returns the fingerprint of the secret ring when present, else that of the public ring,
		/// or empty text when neither is loaded.
		/// </summary>
		public System.String GetEncodedKey()
		{
			if (IsEmpty())
			{
				return "";
			}
			KeyRing2 key = SelectKey(true);
			System.String result = key.GetFingerprint();
			return result;
		}

		public System.String GetKeyBlock()
		{
			TextBuilder2 output = new TextBuilder2();
			this.WriteKeyBlock(output);
			System.String result = output.b();
			return result;
		}

		public void WriteKeyBlock(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(true);
			key.WriteCreationTime(output);
		}

		public System.String GetSignatures()
		{
			TextBuilder2 output = new TextBuilder2();
			WriteSignatures(output);
			System.String result = output.b();
			return result;
		}

		/// <summary>
		/// Writes the expiration time from the secret-preferred ring first. If S() is unchanged
		/// afterwards, it tries again with the public-preferred choice of SelectKey(false); with
		/// only one ring loaded, both calls hit the same ring.
		/// </summary>
		public void WriteSignatures(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(true);
			int length = output.S();
			key.WriteExpirationTime(output);
			if (output.S() == length)
			{
				key = SelectKey(false);
				key.WriteExpirationTime(output);
			}
		}

		public System.String GetPublicKeyBlock()
		{
			TextBuilder2 output = new TextBuilder2();
			WritePublicKey(output);
			System.String result = output.b();
			return result;
		}

		public void WritePublicKey(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(true);
			key.WriteKeyId(output);
		}

		/// <summary>
		/// SetUserId, SetUserId2 and SetKeyUserIdText all route to ChangeUserId, so they behave
		/// identically.
		/// </summary>
		public void SetUserId(System.String value)
		{
			ChangeUserId(value);
		}

		public void WriteSecretKey(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(true);
			key.WriteKeyPacket(output, true);
		}

		public System.String GetKeyInfo()
		{
			TextBuilder2 output = new TextBuilder2();
			this.WriteKeyInfo(output);
			System.String result = output.b();
			return result;
		}

		/// <summary>
		/// Builds the secret-preferred key packet in a scratch buffer and trims it by the ring's
		/// key type before appending it, so the caller's buffer receives only the trimmed result.
		/// </summary>
		public void WriteKeyInfo(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			TextBuilder2 packet = new TextBuilder2();
			KeyRing2 key = SelectKey(true);
			key.WriteKeyPacket(packet, true);
			PgpHelpers.TrimBuffer(packet, key.GetKeyType());
			output.N(packet.b(), packet.S());
		}

		public void SetUserId2(System.String value)
		{
			ChangeUserId(value);
		}

		public System.String GetPassphrase()
		{
			System.String result = passphrase.b();
			return result;
		}

		public void SetPassphrase(System.String value)
		{
			passphrase.V(value);
		}

		public System.String GetFingerprint()
		{
			TextBuilder2 output = new TextBuilder2();
			WriteFingerprint(output);
			System.String result = output.b();
			return result;
		}

		public void WriteFingerprint(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(true);
			key.WriteOtherUserIds(output);
		}

		public System.String GetKeyId()
		{
			if (IsEmpty())
			{
				return "";
			}
			KeyRing2 key = SelectKey(true);
			System.String result = key.GetAlgorithmName();
			return result;
		}

		/// <summary>
		/// An empty key yields 0 here, as in the other numeric getters except GetVersion.
		/// </summary>
		public int GetKeyVersion()
		{
			if (IsEmpty())
			{
				return 0;
			}
			KeyRing2 key = SelectKey(true);
			int result = key.GetKeyFlags();
			return result;
		}

		public int GetKeyFlags()
		{
			if (IsEmpty())
			{
				return 0;
			}
			KeyRing2 key = SelectKey(true);
			int result = key.GetKeySize();
			return result;
		}

		/// <summary>
		/// Goes through GetSecretKeyData, so asking may trigger the deferred GPG2 secret-key load.
		/// </summary>
		public bool HasSecretKey()
		{
			return GetSecretKeyData() != null;
		}

		/// <summary>
		/// Reads only the field, so a public ring that GetPublicKeyData could still derive from the
		/// secret ring counts as absent here.
		/// </summary>
		public bool HasPublicKeyData()
		{
			return (publicKey != null);
		}

		public bool IsRevocationKey()
		{
			return (publicKey != null && publicKey.IsFullyRevoked());
		}

		/// <summary>
		/// Reports 4 when no ring is loaded. Otherwise it returns the ring's key type, the same
		/// value later passed to TrimBuffer.
		/// </summary>
		public int GetVersion()
		{
			if (IsEmpty())
			{
				return 4;
			}
			KeyRing2 key = SelectKey(true);
			int result = key.GetKeyType();
			return result;
		}

		public System.String GetTrustLevel()
		{
			TextBuilder2 output = new TextBuilder2();
			WriteTrust(output);
			System.String result = output.b();
			return result;
		}

		/// <summary>
		/// Formats the GetValidityDays value through AppendKeyFlags.
		/// </summary>
		public void WriteTrust(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			PgpHelpers.AppendKeyFlags(GetValidityDays(), output);
		}

		public int GetValidity()
		{
			if (IsEmpty())
			{
				return 0;
			}
			KeyRing2 key = SelectKey(true);
			int result = key.GetCombinedCapabilities(false);
			return result;
		}

		public int GetValidityDays()
		{
			if (IsEmpty())
			{
				return 0;
			}
			KeyRing2 key = SelectKey(true);
			int result = key.GetCapabilities();
			return result;
		}

		/// <summary>
		/// Uses SelectKey(false), so the public ring's value wins when both rings exist.
		/// </summary>
		public int GetSecretValidity()
		{
			if (IsEmpty())
			{
				return 0;
			}
			KeyRing2 key = SelectKey(false);
			int result = key.GetPrimaryCapabilities();
			return result;
		}

		public System.String GetExpiration()
		{
			TextBuilder2 output = new TextBuilder2();
			WriteExpiration(output);
			System.String result = output.b();
			return result;
		}

		public void WriteExpiration(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(true);
			key.WritePrimaryUserId(output);
		}

		public void SetKeyUserIdText(System.String value)
		{
			ChangeUserId(value);
		}

		public System.String GetSubkeyInfo()
		{
			TextBuilder2 output = new TextBuilder2();
			WriteSubkeyInfo(output);
			System.String result = output.b();
			return result;
		}

		/// <summary>
		/// Exports the public ring, derived from the secret ring when only that exists, and passes
		/// it to ArmorDecoder.t with final argument 1. WritePrimaryInfo does the same for the
		/// secret ring with 2.
		/// </summary>
		public void WriteSubkeyInfo(TextBuilder2 output)
		{
			if (!HasPublicKeyData() && !HasSecretKey())
			{
				return ;
			}
			TextBuilder2 block = new TextBuilder2();
			KeyRing2.ExportKeyBlock(GetPublicKeyData(), block);
			ArmorDecoder.t(output, block.Y(), block.S(), 1);
		}

		public System.String GetPrimaryKeyInfo()
		{
			TextBuilder2 output = new TextBuilder2();
			WritePrimaryInfo(output);
			System.String result = output.b();
			return result;
		}

		public void WritePrimaryInfo(TextBuilder2 output)
		{
			if (!HasSecretKey())
			{
				return ;
			}
			TextBuilder2 block = new TextBuilder2();
			KeyRing2.ExportKeyBlock(GetSecretKeyData(), block);
			ArmorDecoder.t(output, block.Y(), block.S(), 2);
		}

		public byte[] GetKeyPackets()
		{
			TextBuilder2 output = new TextBuilder2();
			this.WriteKeyPackets(output);
			byte[] result = output.Y();
			return result;
		}

		/// <summary>
		/// Collects the public ring before the secret ring, so the export keeps that order. With
		/// neither ring present, the output buffer is left untouched.
		/// </summary>
		public void WriteKeyPackets(TextBuilder2 output)
		{
			ObjectList2 rings = new ObjectList2();
			if (HasPublicKeyData())
			{
				rings.Add((System.Object)GetPublicKeyData());
			}
			if (HasSecretKey())
			{
				rings.Add((System.Object)GetSecretKeyData());
			}
			if (rings.Count <= 0)
			{
				return ;
			}
			KeyRing2.ExportKeyRings(rings, output);
		}

		/// <summary>
		/// data must be non-null here, since data.Length is read before the range method's null
		/// check.
		/// </summary>
		public void LoadFromBytes(byte[] data)
		{
			LoadFromByteRange(data, 0, data.Length);
		}

		/// <summary>
		/// A null array or a non-positive length returns without changing anything. Otherwise the
		/// user id becomes "*" and the loaded range replaces the current rings, throwing 114 if
		/// nothing matches.
		/// </summary>
		public void LoadFromByteRange(byte[] data, int offset, int length)
		{
			if (data == null || length <= 0)
			{
				return ;
			}
			userId.V("*");
			CreateKeyring();
			AddKeyBytes(StringHelper2.W(data, offset, length), length);
			PgpKey found = FindKey("*");
			if (found == null)
			{
				throw new PgpException(114, PgpHelpers.GetErrorText(114));
			}
			CopyKeyDataFrom(found);
		}

		/// <summary>
		/// These four writers skip the IsEmpty guard, so on a key with no rings SelectKey throws
		/// PgpException 508 instead of writing nothing.
		/// </summary>
		public void WriteOwnerTrust(TextBuilder2 output)
		{
			KeyRing2 key = SelectKey(true);
			key.WriteKeyServerPreference(output);
		}

		public void WriteUserIds(TextBuilder2 output)
		{
			KeyRing2 key = SelectKey(true);
			key.WritePolicyUrl(output);
		}

		public void WriteSignatureIds(TextBuilder2 output)
		{
			KeyRing2 key = SelectKey(true);
			key.WriteKeyServerUrl(output);
		}

		public void WriteKeyAttributes(TextBuilder2 output)
		{
			KeyRing2 key = SelectKey(true);
			key.WriteFeatureFlags(output);
		}

		/// <summary>
		/// Also unguarded, and it prefers the public ring.
		/// </summary>
		public bool HasRevocation()
		{
			KeyRing2 key = SelectKey(false);
			bool result = key.HasActiveBinding();
			return result;
		}

		public System.String GetRevocationInfo()
		{
			TextBuilder2 output = new TextBuilder2();
			WriteRevocationInfo(output);
			System.String result = output.b();
			return result;
		}

		/// <summary>
		/// The revocation-related readers use SelectKey(false) and so prefer the public ring.
		/// </summary>
		public void WriteRevocationInfo(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(false);
			key.WriteUserIds(output);
		}

		public int GetRevocationCount()
		{
			if (IsEmpty())
			{
				return 0;
			}
			KeyRing2 key = SelectKey(false);
			int result = key.GetBindingFlags();
			return result;
		}

		public System.String GetTrustText()
		{
			TextBuilder2 output = new TextBuilder2();
			WriteTrustText(output);
			System.String result = output.b();
			return result;
		}

		public void WriteTrustText(TextBuilder2 output)
		{
			if (IsEmpty())
			{
				return ;
			}
			KeyRing2 key = SelectKey(false);
			key.WriteBindingDetails(output);
		}

		/// <summary>
		/// A ring counts only if one is present after GetSecretKeyData, which may first complete a
		/// pending GPG2 load; a public ring alone also makes the key non-empty.
		/// </summary>
		public bool IsEmpty()
		{
			return (GetSecretKeyData() == null && publicKey == null);
		}

		/// <summary>
		/// Requires the secret ring but requests no passphrase; the signer code picks the user id
		/// through ResolveSignerUserId.
		/// </summary>
		public void SignData(byte mode, OnePassSignaturePacket onePass, int signer, ByteBuffer3 output)
		{
			ValidateComponents();
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			GetSecretKeyData().ExportPublicKey(mode, onePass, ResolveSignerUserId(signer), signer, output);
		}

		/// <summary>
		/// A null engine returns silently after validation. Otherwise the secret ring is unlocked
		/// through WritePassphrase, and the resulting passphrase text goes into
		/// BuildSignaturePacket.
		/// </summary>
		public void CertifyKey(CryptoEngine engine, byte mode, ByteBuffer3 output, SignaturePacket signature, int signer, bool detached)
		{
			ValidateComponents();
			if (engine == null)
			{
				return ;
			}
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			TextBuilder2 secret = new TextBuilder2();
			WritePassphrase(secret);
			GetSecretKeyData().BuildSignaturePacket(engine, mode, output, secret.b(), signature, ResolveSignerUserId(signer), signer, detached);
		}

		/// <summary>
		/// Null inputs give false rather than throwing. Either ring suffices, because
		/// GetPublicKeyData derives the public ring from the secret one when needed.
		/// </summary>
		public bool VerifyKeySignature(SignaturePacket signature, System.String signerUserId, CryptoEngine engine)
		{
			ValidateComponents();
			if (signature == null || engine == null)
			{
				return false;
			}
			if (!HasPublicKeyData() && !HasSecretKey())
			{
				throw new PgpException(114, "The public key is not available in the current key.");
			}
			return GetPublicKeyData().VerifySignature(signature, signerUserId, engine);
		}

		/// <summary>
		/// Unlike FindKey, this returns null rather than throwing when no keyring was created.
		/// </summary>
		internal PgpKey FindKeyInKeyring(System.String keyUserId)
		{
			if (keyring == null)
			{
				return null;
			}
			return FindKey(keyUserId);
		}

		/// <summary>
		/// Unlocks the secret ring and has it decrypt the session packet; a null packet is ignored.
		/// </summary>
		internal void SetKeySource(PublicKeyEncryptedSessionPacket packet)
		{
			ValidateComponents();
			if (packet == null)
			{
				return ;
			}
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			TextBuilder2 secret = new TextBuilder2();
			WritePassphrase(secret);
			GetSecretKeyData().DecryptSecretKey(packet, secret.b());
		}

		/// <summary>
		/// A null packet is ignored. Encryption uses the public ring, derived from the secret ring
		/// when that is the only one present.
		/// </summary>
		internal void CertifyKeyFrom(PublicKeyEncryptedSessionPacket packet, int signer, int algorithm)
		{
			ValidateComponents();
			if (packet == null)
			{
				return ;
			}
			if (!HasPublicKeyData() && !HasSecretKey())
			{
				throw new PgpException(114, "The public key is not available in the current key.");
			}
			GetPublicKeyData().EncryptSecretKey(packet, ResolveSignerUserId(signer), signer, algorithm);
		}

		/// <summary>
		/// The issuer supplies the secret ring and passphrase, and the certification is added to
		/// each ring this key holds. If only the secret ring existed, the public ring is copied
		/// from it afterwards, so the copy already carries the new certification.
		/// </summary>
		internal void SignKeyFromIssuer(System.String targetUserId, PgpKey issuer, byte level, int signer)
		{
			ValidateComponents();
			if (!issuer.HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the issuer key.");
			}
			TextBuilder2 issuerSecret = new TextBuilder2();
			issuer.WritePassphrase(issuerSecret);
			System.String signerUserId = ResolveSignerUserId(signer);
			if (HasPublicKeyData())
			{
				GetPublicKeyData().AddCertification(issuer.GetSecretKeyData(), issuerSecret.b(), level, targetUserId, signerUserId, signer);
			}
			if (HasSecretKey())
			{
				GetSecretKeyData().AddCertification(issuer.GetSecretKeyData(), issuerSecret.b(), level, targetUserId, signerUserId, signer);
				if (!HasPublicKeyData())
				{
					KeyRing2 copy = new KeyRing2();
					SetPublicKeyData(copy);
					GetSecretKeyData().CopyTo(GetPublicKeyData());
				}
			}
		}

		/// <summary>
		/// Sends one OnUserIdSigned call per subkey of the secret-preferred ring, and throws 508
		/// when no monitor is attached.
		/// </summary>
		internal void ReportUserIds()
		{
			ValidateComponents();
			if (monitor == null)
			{
				throw new PgpException(508, "No UserIdSetMonitor.");
			}
			TextBuilder2 created = new TextBuilder2();
			TextBuilder2 expires = new TextBuilder2();
			TextBuilder2 flags = new TextBuilder2();
			TextBuilder2 keyId = new TextBuilder2();
			int version = GetVersion();
			ObjectList2 subkeys = SelectKey(true).GetSubkeys();
			for (System.Int32 i = 0; i < subkeys.Count; i++)
			{
				SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
				System.String subkeyId = subkey.GetSignatureTextAlt();
				long timestamp = subkey.GetSignatureTimestamp();
				uint expiration = subkey.GetPrimaryKeyLength();
				// A zero expiration on this ring is looked up for the same subkey id on the
				// public-preferred ring. When only one ring exists, both lookups hit the same
				// subkey.
				if (expiration == 0)
				{
					expiration = FindSubkeyExpiration(subkeyId);
				}
				created.c();
				expires.c();
				flags.c();
				PgpHelpers.AppendKeyFlags(subkey.GetPrimaryKeyAlgorithm(), flags);
				PgpHelpers.AppendFormattedDate(timestamp, "dd-MMM-yyyy HH:mm:ss", created);
				PgpHelpers.AppendExpirationDate(expiration, timestamp, expires);
				keyId.V(subkey.GetSignatureText());
				// The key id text is trimmed by the key version, the same way key info is trimmed
				// elsewhere.
				PgpHelpers.TrimBuffer(keyId, version);
				monitor.OnUserIdSigned(keyId.b(), subkeyId, PgpHelpers.GetPublicKeyName(subkey.GetSignatureHashAlgorithm()), subkey.GetSignatureCipher(), subkey.GetSignatureTypeName(), subkey.GetPrimaryKeyAlgorithm(), flags.b(), created.b(), expires.b(), subkey.HasEncryptionSubkey());
			}
		}

		/// <summary>
		/// Linear search by GetSignatureTextAlt. It returns 0 when no subkey matches, so the caller
		/// cannot tell a missing subkey from one whose value is 0.
		/// </summary>
		private uint FindSubkeyExpiration(System.String subkeyId)
		{
			ObjectList2 subkeys = SelectKey(false).GetSubkeys();
			int i = 0;
			while (i < subkeys.Count)
			{
				SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
				if (subkeyId.Equals(subkey.GetSignatureTextAlt()))
				{
					return subkey.GetPrimaryKeyLength();
				}
				else
				{
						i++;
				}
			}
			return 0;
		}

		/// <summary>
		/// Reports through OnKeyProcessed in three passes over the public-preferred ring: key
		/// bindings, designated revokers, then user ids with their certifications. Signers are
		/// resolved by the monitor first and then by this object's keyring. Verification results
		/// are stored back on the binding or user id block, so later calls skip anything already
		/// marked.
		/// </summary>
		internal void ReportKeys()
		{
			ValidateComponents();
			if (monitor == null)
			{
				throw new PgpException(508, "No UserIdSetMonitor.");
			}
			int version = GetVersion();
			TextBuilder2 dateText = new TextBuilder2();
			TextBuilder2 keyIdText = new TextBuilder2();
			TextBuilder2 keyInfoText = new TextBuilder2();
			TextBuilder2 userIdText = new TextBuilder2();
			TextBuilder2 signerKeyId = new TextBuilder2();
			TextBuilder2 signerUserId = new TextBuilder2();
			TextBuilder2 signerKeyInfo = new TextBuilder2();
			TextBuilder2 signerFingerprint = new TextBuilder2();
			// Key id, primary user id and trimmed key packet are computed once and repeated in
			// every report.
			KeyRing2 key = SelectKey(false);
			key.WritePrimaryUserId(userIdText);
			key.WriteKeyId(keyIdText);
			key.WriteKeyPacket(keyInfoText, true);
			PgpHelpers.TrimBuffer(keyInfoText, version);
			ObjectList2 bindings = key.GetKeyBindings();
			for (System.Int32 i = 0; i < bindings.Count; i++)
			{
				signerUserId.c();
				signerKeyInfo.c();
				signerKeyId.c();
				RevocableKey binding = (RevocableKey)bindings[i];
				// Signer lookup order: the monitor first, then the local keyring when one was
				// created.
				PgpKey signer = monitor.FindKeyByUserId(binding.GetFingerprintText());
				if (signer == null && keyring != null)
				{
					signer = FindKey(binding.GetFingerprintText());
				}
				if (signer == null)
				{
					signerKeyInfo.V(binding.GetFingerprintText());
					// State 3 marks a signer that could not be found; the binding's fingerprint
					// text is reported in place of signer key info.
					binding.SetStateCode(3);
				}
				else
				{
					signer.WritePublicKey(signerKeyId);
					signer.WriteExpiration(signerUserId);
					signer.WriteSecretKey(signerKeyInfo);
					signerFingerprint.V(signer.GetEncodedKey());
					// Bindings already in state 2 or 4 are not verified again. Others become 2
					// when IsSignatureValid passes and 1 when it fails; for example, a binding at
					// 0 whose signature checks out ends at 2, and a later ReportKeys reports 2
					// without re-checking.
					if (binding.GetStateCode() != 2 && binding.GetStateCode() != 4)
					{
						SignaturePacket signature = binding.GetKey();
						PublicKeyPacket revocationSignature = binding.GetRevocationSignature();
						if (GetPublicKeyData().IsSignatureValid(signer.GetPublicKeyData(), signature, (Packet)revocationSignature))
						{
							binding.SetStateCode(2);
						}
						else
						{
							binding.SetStateCode(1);
						}
					}
				}
				dateText.c();
				PgpHelpers.AppendFormattedDate(binding.GetKeyTimestamp(), "dd-MMM-yyyy HH:mm:ss", dateText);
				PgpHelpers.TrimBuffer(signerKeyInfo, version);
				monitor.OnKeyProcessed(keyInfoText.b(), keyIdText.b(), userIdText.b(), signerKeyId.b(), signerKeyInfo.b(), signerUserId.b(), PgpHelpers.GetPublicKeyName(binding.GetKeyVersion()), signerFingerprint.b(), PgpHelpers.GetHashName(binding.GetKeyCipher()), dateText.b(), binding.GetKeyExpiry(), binding.GetStateCode());
			}
			System.Collections.Generic.List<DirectKeyBinding> revokers = key.GetRevokers();
			for (System.Int32 i = 0; i < revokers.Count; i++)
			{
				DirectKeyBinding revoker = revokers[i];
				SignaturePacket revokerSignature = revoker.GetKey();
				signerUserId.c();
				signerKeyInfo.c();
				signerKeyId.c();
				// The revoker's issuer bytes are encoded into signerKeyId, which then serves as
				// the lookup key for the signer.
				byte[] issuerBytes = revokerSignature.GetKeyBinding();
				PgpHelpers.AppendEncodedBytes(issuerBytes, issuerBytes.Length, signerKeyId);
				PgpKey signer = monitor.FindKeyByUserId(signerKeyId.b());
				if (signer == null && keyring != null)
				{
					signer = FindKey(signerKeyId.b());
				}
				if (signer == null)
				{
					// An unfound revoker is set to state 3. Found revokers keep their existing
					// state, since this pass performs no signature check.
					revoker.SetState(3);
					signerKeyInfo.ym(signerKeyId);
				}
				else
				{
					signer.WriteExpiration(signerUserId);
					signer.WriteSecretKey(signerKeyInfo);
					signerFingerprint.V(signer.GetEncodedKey());
				}
				dateText.c();
				PgpHelpers.AppendFormattedDate(revokerSignature.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", dateText);
				PgpHelpers.TrimBuffer(signerKeyInfo, version);
				monitor.OnKeyProcessed(keyInfoText.b(), keyIdText.b(), userIdText.b(), signerKeyId.b(), signerKeyInfo.b(), signerUserId.b(), PgpHelpers.GetPublicKeyName(revokerSignature.IsNewPacket()), signerFingerprint.b(), PgpHelpers.GetHashName(revokerSignature.Reset()), dateText.b(), revokerSignature.GetSignatureType(), revoker.GetState());
			}
			ObjectList2 userIds = key.GetUserIds();
			for (System.Int32 i = 0; i < userIds.Count; i++)
			{
				KeyBlock userIdBlock = (KeyBlock)userIds[i];
				System.String identityName = userIdBlock.GetIdentityName();
				// An unlocked user id gets its own entry, reported with this key as signer, type
				// 19 and status 2.
				if (userIdBlock.IsUnlocked())
				{
					dateText.c();
					PgpHelpers.AppendFormattedDate(userIdBlock.GetTimestamp(), "dd-MMM-yyyy HH:mm:ss", dateText);
					monitor.OnKeyProcessed(keyInfoText.b(), keyIdText.b(), identityName, keyIdText.b(), keyInfoText.b(), userIdText.b(), PgpHelpers.GetPublicKeyName(userIdBlock.GetCipherAlgorithm()), key.GetFingerprint(), PgpHelpers.GetHashName(userIdBlock.GetDigestAlgorithm()), dateText.b(), 19, 2);
				}
				for (System.Int32 j = 0; j < userIdBlock.GetSubkeyCount(); j++)
				{
					// Only certifications with flag 0 are resolved and verified. They get 3 if the
					// signer is unknown, else 2 or 1 from IsSignatureValid over the identity
					// packet, and the signer's primary user id is then stored on the block.
					if (userIdBlock.GetFlag(j) == 0)
					{
						PgpKey signer = monitor.FindKeyByUserId(userIdBlock.GetSubkeyFingerprint(j));
						if (signer == null && keyring != null)
						{
							signer = FindKey(userIdBlock.GetSubkeyFingerprint(j));
						}
						if (signer == null)
						{
							userIdBlock.SetFlag(j, 3);
						}
						else
						{
							SignaturePacket signature = userIdBlock.GetSubkey(j);
							UserIdPacket identity = userIdBlock.GetIdentity();
							if (GetPublicKeyData().IsSignatureValid(signer.GetPublicKeyData(), signature, (Packet)identity))
							{
								userIdBlock.SetFlag(j, 2);
							}
							else
							{
								userIdBlock.SetFlag(j, 1);
							}
							signerFingerprint.V(signer.GetEncodedKey());
							dateText.c();
							signer.WriteExpiration(dateText);
							userIdBlock.SetUserId(j, dateText.b());
						}
					}
					// Every certification is reported, including ones resolved on an earlier call,
					// using the flag and user id stored on the block.
					dateText.c();
					PgpHelpers.AppendFormattedDate(userIdBlock.GetSubkeyTimestamp(j), "dd-MMM-yyyy HH:mm:ss", dateText);
					signerKeyId.c();
					userIdBlock.WriteSubkeyData(j, signerKeyId);
					signerKeyInfo.V(userIdBlock.GetSubkeyFingerprint(j));
					PgpHelpers.TrimBuffer(signerKeyInfo, version);
					monitor.OnKeyProcessed(keyInfoText.b(), keyIdText.b(), identityName, signerKeyId.b(), signerKeyInfo.b(), userIdBlock.GetUserId(j), PgpHelpers.GetPublicKeyName(userIdBlock.GetSubkeyLength(j)), signerFingerprint.b(), PgpHelpers.GetHashName(userIdBlock.GetSubkeyCipher(j)), dateText.b(), userIdBlock.GetSubkeyAlgorithm(j), userIdBlock.GetFlag(j));
				}
			}
		}

		/// <summary>
		/// Adds a subkey to the unlocked secret ring, passing the current publicKey field, which
		/// may be null. A missing public ring is then created by copying the updated secret ring.
		/// </summary>
		internal void AddUserIdSignature(System.String subkeyUserId, System.String curve, int algorithm, int keyLength, uint expiration, byte usage)
		{
			ValidateComponents();
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			TextBuilder2 secret = new TextBuilder2();
			WritePassphrase(secret);
			GetSecretKeyData().AddSubkey(secret.b(), subkeyUserId, curve, algorithm, keyLength, expiration, usage, publicKey);
			if (!HasPublicKeyData())
			{
				KeyRing2 copy = new KeyRing2();
				SetPublicKeyData(copy);
				GetSecretKeyData().CopyTo(GetPublicKeyData());
			}
		}

		/// <summary>
		/// The start message goes to the monitor before the secret-key check, so a key without a
		/// secret ring still reports the attempt and then throws 114.
		/// </summary>
		internal void ChangeExpiration(uint expiration)
		{
			TextBuilder2 message = new TextBuilder2();
			ValidateComponents();
			message.V("Changing expiration time to \"");
			message.O(expiration);
			message.R(" sec\"");
			NotifyStatus(message.b());
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			TextBuilder2 secret = new TextBuilder2();
			WritePassphrase(secret);
			// The secret ring signs its own new certifications. The public ring gets the same
			// update, or is copied from the updated secret ring when it is absent.
			GetSecretKeyData().ApplyCertifications(GetSecretKeyData(), secret.b(), expiration);
			if (HasPublicKeyData())
			{
				GetPublicKeyData().ApplyCertifications(GetSecretKeyData(), secret.b(), expiration);
			}
			else
			{
				KeyRing2 copy = new KeyRing2();
				SetPublicKeyData(copy);
				GetSecretKeyData().CopyTo(GetPublicKeyData());
			}
			NotifyStatus("The expiration time is changed");
		}

		/// <summary>
		/// After the secret-key check, a target user id that fails MatchesUserIdPattern is rejected
		/// with 121.
		/// </summary>
		internal void ChangeTrustLevel(System.String targetUserId, byte level)
		{
			ValidateComponents();
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			if (!PgpHelpers.MatchesUserIdPattern(targetUserId))
			{
				throw new PgpException(121, PgpHelpers.GetErrorText(121));
			}
			TextBuilder2 secret = new TextBuilder2();
			WritePassphrase(secret);
			GetSecretKeyData().SignWith(GetSecretKeyData(), secret.b(), level, targetUserId);
			if (HasPublicKeyData())
			{
				GetPublicKeyData().SignWith(GetSecretKeyData(), secret.b(), level, targetUserId);
			}
			else
			{
				KeyRing2 copy = new KeyRing2();
				SetPublicKeyData(copy);
				GetSecretKeyData().CopyTo(GetPublicKeyData());
			}
		}

		/// <summary>
		/// The revoker is identified by its WritePublicKey output. A revoker already recorded on
		/// the secret ring throws 114 before any passphrase is requested.
		/// </summary>
		internal void AddRevoker(PgpKey revokerKey, bool sensitive, byte algorithm, int signer)
		{
			TextBuilder2 revokerId = new TextBuilder2();
			ValidateComponents();
			revokerKey.ValidateComponents();
			revokerKey.WritePublicKey(revokerId);
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			if (GetSecretKeyData().HasRevoker(revokerId.b()))
			{
				throw new PgpException(114, "This key has already been designated as a revoker");
			}
			TextBuilder2 secret = new TextBuilder2();
			System.String signerUserId = ResolveSignerUserId(signer);
			WritePassphrase(secret);
			GetSecretKeyData().AddRevoker(GetSecretKeyData(), secret.b(), algorithm, revokerId.b(), sensitive, signerUserId, signer);
			if (HasPublicKeyData())
			{
				GetPublicKeyData().AddRevoker(GetSecretKeyData(), secret.b(), algorithm, revokerId.b(), sensitive, signerUserId, signer);
			}
			else
			{
				KeyRing2 copy = new KeyRing2();
				SetPublicKeyData(copy);
				GetSecretKeyData().CopyTo(GetPublicKeyData());
			}
		}

		/// <summary>
		/// Accepts only a key whose public ring is fully revoked, and attaches that public ring as
		/// a revocation binding to each ring this key holds.
		/// </summary>
		internal void ApplyRevocation(PgpKey revocationKey)
		{
			if (!revocationKey.IsRevocationKey() || !revocationKey.HasPublicKeyData())
			{
				throw new PgpException(508, "Not revocation cert key.");
			}
			if (HasPublicKeyData())
			{
				publicKey.AddRevocationBinding(revocationKey.GetPublicKeyData());
			}
			if (HasSecretKey())
			{
				secretKey.AddRevocationBinding(revocationKey.GetPublicKeyData());
			}
		}

		/// <summary>
		/// Signs with the issuer's unlocked secret ring and calls AddRevocationKey on each ring
		/// this key holds. When no public ring existed, one is copied from the secret ring
		/// afterwards.
		/// </summary>
		internal void AddSubkey(PgpKey issuer, System.String targetUserId, byte reason, int algorithm, System.String description, int signer)
		{
			ValidateComponents();
			issuer.ValidateComponents();
			if (!issuer.HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			TextBuilder2 issuerSecret = new TextBuilder2();
			issuer.WritePassphrase(issuerSecret);
			System.String signerUserId = ResolveSignerUserId(signer);
			if (HasPublicKeyData())
			{
				GetPublicKeyData().AddRevocationKey(issuer.GetSecretKeyData(), issuerSecret.b(), targetUserId, reason, algorithm, description, signerUserId, signer);
			}
			if (HasSecretKey())
			{
				GetSecretKeyData().AddRevocationKey(issuer.GetSecretKeyData(), issuerSecret.b(), targetUserId, reason, algorithm, description, signerUserId, signer);
				if (!HasPublicKeyData())
				{
					KeyRing2 copy = new KeyRing2();
					SetPublicKeyData(copy);
					GetSecretKeyData().CopyTo(GetPublicKeyData());
				}
			}
		}

		/// <summary>
		/// Checks both rings for the subkey, then writes the certificate from the public ring,
		/// which may be derived from the secret ring.
		/// </summary>
		internal void GenerateRevocationCert(System.String subkeyId, TextBuilder2 output)
		{
			if (!CanGenerateRevocation(subkeyId))
			{
				throw new PgpException(508, "Cannot generate revocation cert.");
			}
			GetPublicKeyData().CreateRevocationCertificate(subkeyId, output);
		}

		/// <summary>
		/// The old passphrase comes from WritePassphrase. Moving state 2 to 3 makes ExportKeyFiles
		/// write the re-protected ring instead of copying the original files from
		/// privateKeysDirectory.
		/// </summary>
		internal void ChangePassphrase(System.String newPassphrase, bool protect)
		{
			ValidateComponents();
			NotifyStatus("");
			if (!HasSecretKey())
			{
				throw new PgpException(114, "The secret key is not available in the current key.");
			}
			TextBuilder2 secret = new TextBuilder2();
			WritePassphrase(secret);
			GetSecretKeyData().ChangePassphrase(secret.b(), newPassphrase, protect);
			NotifyStatus("The passphrase is changed");
			if (secretKeyState == 2)
			{
				secretKeyState = 3;
			}
		}

		/// <summary>
		/// With a keyStore, the stored passphrase is offered in a one-element array along with the
		/// primary user id, trimmed key info and key id. Whatever StoreSecretKey leaves in element
		/// 0 then unlocks the secret ring and is written to output; without a keyStore, the stored
		/// passphrase is used directly. Callers must ensure a secret ring exists, since
		/// GetSecretKeyData is dereferenced unchecked.
		/// </summary>
		internal void WritePassphrase(TextBuilder2 output)
		{
			ValidateComponents();
			if (keyStore != null)
			{
				output.V(this.GetPassphrase());
				System.String[] passphrases = new System.String[1];
				passphrases[0] = output.b();
				System.String[] requested = passphrases;
				TextBuilder2 userIdText = new TextBuilder2();
				TextBuilder2 keyInfoText = new TextBuilder2();
				TextBuilder2 keyIdText = new TextBuilder2();
				WritePublicKey(keyIdText);
				WriteExpiration(userIdText);
				this.WriteKeyInfo(keyInfoText);
				PgpHelpers.TrimBuffer(keyInfoText, GetVersion());
				keyStore.StoreSecretKey(userIdText.b(), keyInfoText.b(), keyIdText.b(), requested);
				GetSecretKeyData().SetPassphrase(requested[0]);
				output.V(requested[0]);
			}
			else
			{
				GetSecretKeyData().SetPassphrase(this.GetPassphrase());
				output.V(this.GetPassphrase());
			}
		}

		/// <summary>
		/// Returns false when there is no secret ring, and treats any exception from SetPassphrase
		/// as failure.
		/// </summary>
		internal bool TryUnlock(System.String candidate)
		{
			ValidateComponents();
			if (GetSecretKeyData() == null)
			{
				return false;
			}
			try
			{
				GetSecretKeyData().SetPassphrase(candidate);
			}
			catch (System.Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Creates the public ring lazily by copying the secret ring the first time it is needed,
		/// then keeps it; returns null only when neither ring exists.
		/// </summary>
		internal KeyRing2 GetPublicKeyData()
		{
			if (publicKey == null && HasSecretKey())
			{
				publicKey = new KeyRing2();
				GetSecretKeyData().CopyTo(publicKey);
			}
			KeyRing2 result = publicKey;
			return result;
		}

		internal void SetPublicKeyData(KeyRing2 value)
		{
			publicKey = value;
		}

		/// <summary>
		/// Sets state 1 (pending load) when the stored directory's S() is above 0, so the next
		/// GetSecretKeyData attempts the load; otherwise the state resets to 0.
		/// </summary>
		internal void SetPassphraseText(System.String directory)
		{
			this.privateKeysDirectory.V(directory);
			if (this.privateKeysDirectory.S() > 0)
			{
				secretKeyState = 1;
			}
			else
			{
					secretKeyState = 0;
			}
		}

		/// <summary>
		/// File names come from the ring's WritePreferences and from each subkey's
		/// WriteSignatureBody, each with ".key" appended. States 1, 2 and 8 copy existing files
		/// from privateKeysDirectory into directory, and states 3 and 0 have the secret ring and
		/// its subkeys write to the target paths. State 4 does nothing.
		/// </summary>
		internal void ExportKeyFiles(System.String directory, int options)
		{
			TextBuilder2 targetPath = new TextBuilder2();
			TextBuilder2 sourcePath = new TextBuilder2();
			if (secretKeyState == 1 || secretKeyState == 2 || secretKeyState == 8)
			{
				if (this.privateKeysDirectory.yR(directory))
				{
					return ;
				}
				TextBuilder2 fileName = new TextBuilder2();
				KeyRing2 key = SelectKey(false);
				key.WritePreferences(fileName);
				fileName.R(".key");
				PgpHelpers.JoinPath(directory, fileName.b(), targetPath);
				PgpHelpers.JoinPath(this.privateKeysDirectory.b(), fileName.b(), sourcePath);
				PgpHelpers.CopyFile(sourcePath.b(), targetPath.b());
				ObjectList2 subkeys = key.GetSubkeys();
				for (System.Int32 i = 0; i < subkeys.Count; i++)
				{
					fileName.c();
					SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
					subkey.WriteSignatureBody(fileName);
					fileName.R(".key");
					PgpHelpers.JoinPath(directory, fileName.b(), targetPath);
					PgpHelpers.JoinPath(this.privateKeysDirectory.b(), fileName.b(), sourcePath);
					PgpHelpers.CopyFile(sourcePath.b(), targetPath.b());
				}
			}
			else if (secretKeyState == 3 || secretKeyState == 0)
			{
				if (secretKey == null)
				{
					return ;
				}
				TextBuilder2 fileName = new TextBuilder2();
				// In this branch the primary name comes from the public-preferred ring, while the
				// subkeys come from secretKey itself.
				KeyRing2 key = SelectKey(false);
				key.WritePreferences(fileName);
				fileName.R(".key");
				PgpHelpers.JoinPath(directory, fileName.b(), targetPath);
				secretKey.SetPreference(targetPath.b(), options);
				ObjectList2 subkeys = secretKey.GetSubkeys();
				for (System.Int32 i = 0; i < subkeys.Count; i++)
				{
					fileName.c();
					SubkeyBlock subkey = (SubkeyBlock)subkeys[i];
					subkey.WriteSignatureBody(fileName);
					fileName.R(".key");
					PgpHelpers.JoinPath(directory, fileName.b(), targetPath);
					subkey.SetSignatureTag(targetPath.b(), options);
				}
			}
		}

		/// <summary>
		/// The mask matches states 2 and 3, since 3 also has bit 2 set: a secret ring loaded from
		/// the directory, whether or not its passphrase was changed.
		/// </summary>
		internal void SyncPassphrase()
		{
			LoadGpg2SecretKey();
			if ((secretKeyState & 2) == 2)
			{
				secretKey.SetKeyServer(passphrase.b());
			}
		}

		/// <summary>
		/// Every read goes through LoadGpg2SecretKey, so the first access in state 1 performs the
		/// load.
		/// </summary>
		internal KeyRing2 GetSecretKeyData()
		{
			LoadGpg2SecretKey();
			KeyRing2 result = secretKey;
			return result;
		}

		internal void SetSecretKeyData(KeyRing2 value)
		{
			secretKey = value;
		}

		internal void SetUserIdMonitor(KeyMonitor value)
		{
			monitor = value;
		}

		internal void SetKeyStore(KeyStore value)
		{
			keyStore = value;
		}

		/// <summary>
		/// Checks the fields directly, so a secret ring still pending in state 1 is not consulted.
		/// </summary>
		internal bool HasUserId(System.String value)
		{
			if (secretKey != null && secretKey.HasUserId(value))
			{
				return true;
			}
			if (publicKey != null && publicKey.HasUserId(value))
			{
				return true;
			}
			return false;
		}

		internal bool CanGenerateRevocation(System.String subkeyId)
		{
			if (secretKey != null && secretKey.HasSubkey(subkeyId))
			{
				return true;
			}
			if (publicKey != null && publicKey.HasSubkey(subkeyId))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Direction 1 copies bindings from secret to public and 2 from public to secret. Other
		/// values, or a missing ring, do nothing.
		/// </summary>
		internal void TransferSubkey(int direction)
		{
			if (HasPublicKeyData() && HasSecretKey())
			{
				if (direction == 1)
				{
					publicKey.CopyBindingsFrom(secretKey);
				}
				else if (direction == 2)
				{
					secretKey.CopyBindingsFrom(publicKey);
				}
			}
		}

		/// <summary>
		/// With preferSecret it returns secret, else public, else secret; without it, public, else
		/// secret. It throws 508 when both fields are null and never triggers the lazy load or the
		/// public copy.
		/// </summary>
		private KeyRing2 SelectKey(bool preferSecret)
		{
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
			throw new PgpException(508, "No PGPKey.");
		}

		/// <summary>
		/// Only signer code 99 uses this key's user id; every other value maps to "*". For example,
		/// signer 99 returns GetUserId() and signer 0 returns "*".
		/// </summary>
		private System.String ResolveSignerUserId(int signer)
		{
			if (signer != 99)
			{
				return "*";
			}
			return this.GetUserId();
		}

		/// <summary>
		/// Also carries over the GPG2 state and directory, so lazy loading continues for the found
		/// key.
		/// </summary>
		private void CopyKeyDataFrom(PgpKey source)
		{
			SetSecretKeyData(source.secretKey);
			SetPublicKeyData(source.publicKey);
			secretKeyState = source.secretKeyState;
			this.privateKeysDirectory.ym(source.privateKeysDirectory);
		}

		/// <summary>
		/// Validates whichever rings exist; most operations call it first.
		/// </summary>
		private void ValidateComponents()
		{
			if (publicKey != null)
			{
				publicKey.ValidateAllComponents();
			}
			if (secretKey != null)
			{
				secretKey.ValidateAllComponents();
			}
		}

		/// <summary>
		/// With a monitor attached, the new id is only forwarded to OnUserIdSet and nothing
		/// reloads. Otherwise, with a keyring, the rings are replaced by the match for the new id,
		/// throwing 114 if there is none. With neither, the call has no effect.
		/// </summary>
		private void ChangeUserId(System.String value)
		{
			if (monitor != null)
			{
				monitor.OnUserIdSet(value);
				return ;
			}
			if (keyring != null)
			{
				userId.V(value);
				PgpKey found = FindKey(value);
				if (found == null)
				{
					throw new PgpException(114, PgpHelpers.GetErrorText(114));
				}
				CopyKeyDataFrom(found);
			}
		}

		/// <summary>
		/// Runs only in state 1. It ends in 2 on success, 4 when the public ring yields an empty
		/// key file path, or 8 after a PgpException, which is reported to the monitor with code
		/// 117. Other exception types propagate and leave state 1, so the load is retried on the
		/// next access, and publicKey must be set because it supplies the path.
		/// </summary>
		private void LoadGpg2SecretKey()
		{
			if (secretKeyState != 1)
			{
				return ;
			}
			TextBuilder2 keyFile = new TextBuilder2();
			try
			{
				publicKey.WriteSignaturePreference(this.privateKeysDirectory.b(), keyFile);
				if (!PgpHelpers.IsEmptyPath(keyFile.b()))
				{
					secretKey = new KeyRing2();
					secretKey.InitializeFrom(publicKey, keyFile.b(), this.privateKeysDirectory.b());
					secretKeyState = 2;
				}
				else
				{
					secretKeyState = 4;
				}
			}
			catch (PgpException ex)
			{
				if (monitor != null)
				{
					TextBuilder2 message = new TextBuilder2();
					message.V("Failed to load GPG2 private key \"");
					message.R(keyFile.b());
					message.R("\". Error: ");
					message.R(PgpException.D(ex));
					monitor.s(117, message.b());
				}
				secretKeyState = 8;
			}
		}

		/// <summary>
		/// All status text, including the expiration messages, goes through OnPassphraseChanged.
		/// </summary>
		private void NotifyStatus(System.String message)
		{
			if (monitor != null)
			{
				monitor.OnPassphraseChanged(message);
			}
		}

		/// <summary>
		/// Replaces any previous keyring and passes it the current monitor as listener, so
		/// SetUserIdMonitor must run before this for the keyring to receive it.
		/// </summary>
		internal void CreateKeyring()
		{
			keyring = new KeyRing();
			keyring.SetListener(monitor);
		}

		internal void AddKeyFile(System.String keyringPath, System.String secretKeyringPath, System.String keyDirectory)
		{
			if (keyring == null)
			{
				throw new PgpException(508, "keyring is null.");
			}
			keyring.LoadKeyring(keyringPath, secretKeyringPath, keyDirectory);
		}

		internal void AddKeyBytes(byte[] keyData, int length)
		{
			if (keyring == null)
			{
				throw new PgpException(508, "keyring is null.");
			}
			keyring.LoadKeysFromData(keyData, length);
		}

		internal void AddKeyBlocks(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
		{
			if (keyring == null)
			{
				throw new PgpException(508, "keyring is null.");
			}
			keyring.LoadKeysFromBuffers(publicData, publicLength, secretData, secretLength);
		}

		/// <summary>
		/// Throws 508 without a keyring. A null result means no match, and callers turn that into
		/// 114.
		/// </summary>
		internal PgpKey FindKey(System.String keyUserId)
		{
			if (keyring == null)
			{
				throw new PgpException(508, "keyring is null.");
			}
			PgpKey found = keyring.FindKey(keyUserId);
			return found;
		}

		/// <summary>
		/// Builds in the shared description field, so every call on this object reuses one buffer.
		/// WriteKeyInfo runs first and, through IsEmpty, may complete a pending GPG2 load before
		/// the secretKey field is checked; a public ring that GetPublicKeyData would derive is
		/// reported as missing.
		/// </summary>
		public System.String GetDescription(bool detailed, bool includePublic, bool includeSecret)
		{
			description.c();
			description.R("[KeyId: ");
			this.WriteKeyInfo(description);
			description.R("]\r\n");
			if (includeSecret)
			{
				if (secretKey != null)
				{
					description.R(">Secret Key:\r\n");
					ObjectList2 packets = new ObjectList2();
					KeyRing2.CollectPackets(secretKey, false, packets);
					Packet.WritePacketDump(description, packets, detailed);
				}
				else
				{
					description.R(">No Secret Key\r\n");
				}
			}
			if (includePublic)
			{
				if (publicKey != null && includePublic)
				{
					description.R(">Public Key:\r\n");
					ObjectList2 packets = new ObjectList2();
					KeyRing2.CollectPackets(publicKey, false, packets);
					Packet.WritePacketDump(description, packets, detailed);
				}
				else
				{
					description.R(">No Public Key\r\n");
				}
			}
			System.String result = description.b();
			return result;
		}

		/// <summary>
		/// Full detailed dump of both rings.
		/// </summary>
		public override System.String ToString()
		{
			System.String result = this.GetDescription(true, true, true);
			return result;
		}

		/// <summary>
		/// Generates the secret ring through KeyRing2.CreateKey, stores the passphrase for later
		/// unlocking, and fills a new public ring by copy. State stays 0, so ExportKeyFiles writes
		/// the secret ring itself. No keyring or monitor is set, so the user id setters do nothing
		/// on the result.
		/// </summary>
		public static PgpKey CreateFromParameters(int algorithm, System.String keyUserId, System.String keyPassphrase, int keyLength, byte cipher, byte hash, byte compression, int expiration, byte usage, int subkeyAlgorithm, int subkeyLength, int curve, uint subkeyExpiration, bool protect, int kdf, Argon2Parameters argon2)
		{
			PgpKey created = new PgpKey();
			created.publicKey = new KeyRing2();
			created.secretKey = KeyRing2.CreateKey(algorithm, keyUserId, keyPassphrase, keyLength, cipher, hash, compression, expiration, usage, subkeyAlgorithm, subkeyLength, curve, subkeyExpiration, protect, kdf, argon2);
			created.passphrase.V(keyPassphrase);
			created.secretKey.CopyTo(created.publicKey);
			return created;
		}
	}
}
