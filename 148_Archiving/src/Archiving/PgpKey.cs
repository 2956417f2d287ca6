/*
 * Wraps an OpenPGP key as two key rings, a public one and a secret one, plus an optional keyring
 * manager used to look keys up by user id or key id. Keys come from the Load methods or from
 * CreateKey. The Load methods build a fresh KeyringManager, load files or bytes into it, search it
 * with a filter, adopt the found key's rings and throw code 114 when nothing matches. CreateKey
 * generates a secret ring and copies it into a public one. Read and export methods pick a ring
 * through SelectKeyRing. Editing methods change the secret ring and then apply the change to the
 * public ring or rebuild it from the secret one. A secret key kept in a separate key file is
 * loaded lazily on first access and tracked by keyFileState, while an optional monitor and
 * callback object receive reports and supply passphrases.
 */
using System;
namespace Archiving
{
	internal sealed class PgpKey : ClaimBase
	{
		/// <summary>
		/// Public ring; GetPublicKeyData may build it on demand from the secret ring and keep it,
		/// after which HasPublicKey returns true.
		/// </summary>
		private PgpKeyRing publicKey;
		/// <summary>
		/// Secret ring. GetSecretKey runs the pending key-file load before returning it. HasUserId,
		/// CanGenerateRevocation, SelectKeyRing and CommitPendingSignatures read the field directly
		/// and start no load.
		/// </summary>
		private PgpKeyRing secretKey;
		/// <summary>
		/// Created by CreateKeyRing; null for keys made by CreateKey or the parameterless
		/// constructor, where FindInKeyRing throws 508 and GetIssuerKey returns null.
		/// </summary>
		private KeyringManager keyring;
		/// <summary>
		/// Optional. When set, SelectUserId delegates to it and ReportProgress logs through it;
		/// both Report methods throw 508 without it. CreateKeyRing hands it to the manager as
		/// listener, so it must be set before a Load call for the manager to get it.
		/// </summary>
		private PgpKeyMonitor monitor;
		/// <summary>
		/// Optional; when set, ResolvePassphrase asks it for the passphrase instead of using the
		/// stored value.
		/// </summary>
		private PgpKeyCallbacks callbacks;
		/// <summary>
		/// Key-file state. AddKeyFile sets 1 when keyFilePath.j() is positive and 0 otherwise.
		/// LoadPendingSecretKey moves 1 to 2 (loaded), 4 (path not absolute) or 8 (load failed),
		/// and ChangePassphrase moves 2 to 3. WriteKeyFiles and ApplyUserIdToSecretKey branch on
		/// it.
		/// </summary>
		private int keyFileState;
		/// <summary>
		/// Returned by GetUserId and set by SetUserId or CreateKey; ResolvePassphrase passes it to
		/// the secret ring or seeds the callback with it.
		/// </summary>
		private TextBuffer passphrase = new TextBuffer();
		/// <summary>
		/// Filter from the last Load call or SelectUserId; GetUserIdForType returns it for
		/// signature type 99.
		/// </summary>
		private TextBuffer defaultUserId = new TextBuffer();
		/// <summary>
		/// Reused by every Describe call, which calls D on it before writing.
		/// </summary>
		private TextBuffer description = new TextBuffer();
		/// <summary>
		/// Set by AddKeyFile and copied by CopyKeysFrom; LoadPendingSecretKey derives the secret
		/// key path from it and WriteKeyFiles uses it as the base for source paths.
		/// </summary>
		private TextBuffer keyFilePath = new TextBuffer();
		/// <summary>
		/// Leaves every field unset; CreateKey starts from this and fills both rings itself.
		/// </summary>
		public PgpKey()
		{
			this.publicKey = null;
			this.secretKey = null;
			this.keyring = null;
			this.monitor = null;
			this.callbacks = null;
			this.keyFileState = 0;
		}
		/// <summary>
		/// Uses the match-all filter "*" with no secret ring path and no key directory.
		/// </summary>
		public PgpKey(string keyRingPath) : this(keyRingPath, "*")
		{
		}
		public PgpKey(byte[] keyData) : this(keyData, "*")
		{
		}
		public PgpKey(string keyRingPath, string userIdFilter)
		{
			this.LoadFromKeyRing(keyRingPath, null, null, userIdFilter);
		}
		public PgpKey(string publicRingPath, string secretRingPath, string keyDirectory, string userIdFilter)
		{
			this.LoadFromKeyRing(publicRingPath, secretRingPath, keyDirectory, userIdFilter);
		}
		public PgpKey(byte[] keyData, string userIdFilter)
		{
			// keyData.Length is read here, so a null array throws NullReferenceException before
			// any keyring is created.
			this.LoadFromBytes(keyData, keyData.Length, userIdFilter);
		}
		public PgpKey(byte[] publicData, byte[] secretData, string userIdFilter)
		{
			// Null arrays are passed on with length 0 instead of throwing.
			this.LoadFromBytePair(publicData, (publicData == null) ? 0 : publicData.Length, secretData, (secretData == null) ? 0 : secretData.Length, userIdFilter);
		}
		/// <summary>
		/// Stores the filter, replaces any earlier manager, loads the files and adopts the key the
		/// manager returns for the filter. On no match it throws 114 before CopyKeysFrom, so the
		/// old rings stay while the new manager and default user id remain.
		/// </summary>
		public void LoadFromKeyRing(string publicRingPath, string secretRingPath, string keyDirectory, string userIdFilter)
		{
			this.defaultUserId.dRo(userIdFilter);
			this.CreateKeyRing();
			this.LoadKeyRingFile(publicRingPath, secretRingPath, keyDirectory);
			PgpKey key = this.FindInKeyRing(userIdFilter);
			if (key == null)
			{
				throw new EdiException(114, PgpHelpers.GetErrorText(114));
			}
			// Rings are taken by reference, so this key and the key held by the manager share
			// them.
			this.CopyKeysFrom(key);
		}
		/// <summary>
		/// Same flow as LoadFromKeyRing, with keyData and length handed to the manager.
		/// </summary>
		public void LoadFromBytes(byte[] keyData, int length, string userIdFilter)
		{
			this.defaultUserId.dRo(userIdFilter);
			this.CreateKeyRing();
			this.LoadKeyRingBytes(keyData, length);
			PgpKey key = this.FindInKeyRing(userIdFilter);
			if (key == null)
			{
				throw new EdiException(114, PgpHelpers.GetErrorText(114));
			}
			this.CopyKeysFrom(key);
		}
		/// <summary>
		/// Same flow again, with separate public and secret data handed to the manager.
		/// </summary>
		public void LoadFromBytePair(byte[] publicData, int publicLength, byte[] secretData, int secretLength, string userIdFilter)
		{
			this.defaultUserId.dRo(userIdFilter);
			this.CreateKeyRing();
			this.LoadKeyRingBytePair(publicData, publicLength, secretData, secretLength);
			PgpKey key = this.FindInKeyRing(userIdFilter);
			if (key == null)
			{
				throw new EdiException(114, PgpHelpers.GetErrorText(114));
			}
			this.CopyKeysFrom(key);
		}
		public string GetDefaultUserId()
		{
			string result = this.defaultUserId.y();
			return result;
		}
		public string GetKeyFingerprint()
		{
			string result;
			// IsEmpty goes through GetSecretKey, so this check also runs any pending key-file load
			// before SelectKeyRing reads the secret field; the other guarded getters and exporters
			// rely on the same order.
			if (this.IsEmpty())
			{
				result = "";
			}
			else
			{
				// Prefers the secret ring, falling back to the public ring when no secret ring
				// exists.
				PgpKeyRing keyRing = this.SelectKeyRing(true);
				result = keyRing.GetFingerprint();
			}
			return result;
		}
		/// <summary>
		/// Each string wrapper like this fills a fresh buffer through the TextBuffer overload and
		/// returns buffer.y(); the overload writes nothing for an empty key.
		/// </summary>
		public string ExportKey()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportKey(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportKey(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WriteCreationTime(output);
		}
		public string ExportKeyBlock()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportKeyBlock(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportKeyBlock(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			// The j() value before writing is kept so the write's effect can be compared below.
			int length = output.j();
			keyRing.WriteExpiration(output);
			// If output.j() is unchanged after the secret-preferred ring wrote, the
			// public-preferred ring is asked too; with only one ring present, the same ring is
			// asked twice.
			if (output.j() == length)
			{
				keyRing = this.SelectKeyRing(false);
				keyRing.WriteExpiration(output);
			}
		}
		public string ExportKeyPackets()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportKeyPackets(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportKeyPackets(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WriteArmoredKey(output);
		}
		public string ExportCertificate()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportCertificate(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportCertificate(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			// The ring writes into a scratch buffer rather than output, so PgpHelpers.TrimBuffer
			// trims only this text before it is handed to output.A.
			TextBuffer buffer = new TextBuffer();
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WriteSelectedKey(buffer, true);
			PgpHelpers.TrimBuffer(buffer);
			output.A(buffer.y(), buffer.j());
		}
		public string GetUserId()
		{
			string result = this.passphrase.y();
			return result;
		}
		public void SetUserId(string value)
		{
			this.passphrase.dRo(value);
		}
		public string ExportUserIdBlock()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportUserIdBlock(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportUserIdBlock(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WriteOtherUserIds(output);
		}
		public string GetKeyName()
		{
			string result;
			if (this.IsEmpty())
			{
				result = "";
			}
			else
			{
				PgpKeyRing keyRing = this.SelectKeyRing(true);
				result = keyRing.GetAlgorithmName();
			}
			return result;
		}
		public int GetKeyStrength()
		{
			int result;
			if (this.IsEmpty())
			{
				result = 0;
			}
			else
			{
				PgpKeyRing keyRing = this.SelectKeyRing(true);
				result = keyRing.GetKeyStrength();
			}
			return result;
		}
		public int GetKeyFlags()
		{
			int result;
			if (this.IsEmpty())
			{
				result = 0;
			}
			else
			{
				PgpKeyRing keyRing = this.SelectKeyRing(true);
				result = keyRing.GetKeySize();
			}
			return result;
		}
		public bool HasSecretKey()
		{
			// Goes through GetSecretKey and can trigger the lazy key-file load; HasPublicKey only
			// reads the field and misses a public ring that GetPublicKeyData has not built yet.
			bool result = this.GetSecretKey() != null;
			return result;
		}
		public bool HasPublicKey()
		{
			bool result = this.publicKey != null;
			return result;
		}
		public bool HasRevocation()
		{
			bool result = this.publicKey != null && this.publicKey.IsEmptyKeyRing();
			return result;
		}
		public string ExportKeyWithTag()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportKeyWithTag(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportKeyWithTag(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			// The value from GetSecretKeyBits is turned into usage names by
			// PgpHelpers.AppendKeyUsageNames.
			PgpHelpers.AppendKeyUsageNames(this.GetSecretKeyBits(), output);
		}
		public int GetKeyUsageFlags()
		{
			int result;
			if (this.IsEmpty())
			{
				result = 0;
			}
			else
			{
				PgpKeyRing keyRing = this.SelectKeyRing(true);
				result = keyRing.GetCombinedKeyFlags(false);
			}
			return result;
		}
		public int GetSecretKeyBits()
		{
			int result;
			if (this.IsEmpty())
			{
				result = 0;
			}
			else
			{
				PgpKeyRing keyRing = this.SelectKeyRing(true);
				result = keyRing.GetKeyFlags();
			}
			return result;
		}
		public int GetPublicKeyBits()
		{
			int result;
			if (this.IsEmpty())
			{
				result = 0;
			}
			else
			{
				PgpKeyRing keyRing = this.SelectKeyRing(false);
				result = keyRing.GetFirstUserIdFlags();
			}
			return result;
		}
		public string ExportSubkeyBlock()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportSubkeyBlock(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportSubkeyBlock(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WritePrimaryUserId(output);
		}
		public void SelectUserId(string userIdFilter)
		{
			// With a monitor, the filter is only forwarded to it and the rings stay untouched.
			if (this.monitor != null)
			{
				this.monitor.RequestUserIdSelection(userIdFilter);
				return;
			}
			// Without a monitor this re-searches the existing manager like a Load call and throws
			// 114 on no match; with neither a monitor nor a manager nothing happens.
			if (this.keyring != null)
			{
				this.defaultUserId.dRo(userIdFilter);
				PgpKey key = this.FindInKeyRing(userIdFilter);
				if (key == null)
				{
					throw new EdiException(114, PgpHelpers.GetErrorText(114));
				}
				this.CopyKeysFrom(key);
			}
		}
		public string ExportPublicKeyString()
		{
			TextBuffer buffer = new TextBuffer();
			this.WritePublicKeyPacket(buffer);
			string result = buffer.y();
			return result;
		}
		public void WritePublicKeyPacket(TextBuffer output)
		{
			// Needs at least one ring; GetPublicKeyData then builds and keeps a public ring from
			// the secret one if needed.
			if (!this.HasPublicKey() && !this.HasSecretKey())
			{
				return;
			}
			TextBuffer buffer = new TextBuffer();
			PgpKeyRing.ExportKey(this.GetPublicKeyData(), buffer);
			// ArmorDecoder.n receives 1 here, where WriteSecretKeyPacket passes 2.
			ArmorDecoder.n(output, buffer.P(), buffer.j(), 1);
		}
		public string ExportSecretKeyString()
		{
			TextBuffer buffer = new TextBuffer();
			this.WriteSecretKeyPacket(buffer);
			string result = buffer.y();
			return result;
		}
		public void WriteSecretKeyPacket(TextBuffer output)
		{
			if (!this.HasSecretKey())
			{
				return;
			}
			TextBuffer buffer = new TextBuffer();
			PgpKeyRing.ExportKey(this.GetSecretKey(), buffer);
			ArmorDecoder.n(output, buffer.P(), buffer.j(), 2);
		}
		public byte[] ExportKeyBytes()
		{
			TextBuffer buffer = new TextBuffer();
			this.WriteKeyPackets(buffer);
			byte[] result = buffer.P();
			return result;
		}
		public void WriteKeyPackets(TextBuffer output)
		{
			// Public ring first, secret ring second; GetPublicKeyData is reached only when a
			// public ring exists, so nothing new is built.
			ObjectList keyRings = new ObjectList();
			if (this.HasPublicKey())
			{
				keyRings.Add(this.GetPublicKeyData());
			}
			if (this.HasSecretKey())
			{
				keyRings.Add(this.GetSecretKey());
			}
			// With neither ring present, output is left untouched.
			if (keyRings.Count <= 0)
			{
				return;
			}
			PgpKeyRing.ExportKeys(keyRings, output);
		}
		public void LoadFromByteArray(byte[] keyData)
		{
			this.LoadFromByteRange(keyData, 0, keyData.Length);
		}
		public void LoadFromByteRange(byte[] keyData, int offset, int length)
		{
			// Null data or a non-positive length returns without touching any state.
			if (keyData == null || length <= 0)
			{
				return;
			}
			// Forces the filter to "*", which also replaces the default user id used for signature
			// type 99.
			this.defaultUserId.dRo("*");
			this.CreateKeyRing();
			this.LoadKeyRingBytes(ByteConverter.BQ(keyData, offset, length), length);
			PgpKey key = this.FindInKeyRing("*");
			if (key == null)
			{
				throw new EdiException(114, PgpHelpers.GetErrorText(114));
			}
			this.CopyKeysFrom(key);
		}
		public void ExportSignatures(TextBuffer output)
		{
			// These three methods skip the IsEmpty guard, so SelectKeyRing throws 508 without
			// rings and no pending key-file load runs first.
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WriteFirstUserIdData(output);
		}
		public void ExportUserAttributes(TextBuffer output)
		{
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WriteFirstUserIdName(output);
		}
		public void ExportSubkeyPackets(TextBuffer output)
		{
			PgpKeyRing keyRing = this.SelectKeyRing(true);
			keyRing.WriteFirstUserIdSignatures(output);
		}
		public bool IsEncryptionCapable()
		{
			PgpKeyRing keyRing = this.SelectKeyRing(false);
			bool result = keyRing.HasActiveRevocation();
			return result;
		}
		public string ExportPublicSubkeyBlock()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportPublicSubkeyBlock(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportPublicSubkeyBlock(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			PgpKeyRing keyRing = this.SelectKeyRing(false);
			keyRing.WriteRevokers(output);
		}
		public int GetPublicKeyAlgorithm()
		{
			int result;
			if (this.IsEmpty())
			{
				result = 0;
			}
			else
			{
				PgpKeyRing keyRing = this.SelectKeyRing(false);
				result = keyRing.GetRevocationCode();
			}
			return result;
		}
		public string ExportSubkeyFingerprints()
		{
			TextBuffer buffer = new TextBuffer();
			this.ExportSubkeyFingerprints(buffer);
			string result = buffer.y();
			return result;
		}
		public void ExportSubkeyFingerprints(TextBuffer output)
		{
			if (this.IsEmpty())
			{
				return;
			}
			PgpKeyRing keyRing = this.SelectKeyRing(false);
			keyRing.WriteRevocationReason(output);
		}
		public bool IsEmpty()
		{
			// True only when both rings are absent, after the lazy key-file load has had its
			// chance to run.
			bool result = this.GetSecretKey() == null && this.publicKey == null;
			return result;
		}
		public void SetSecretKeyCipher(byte algorithm, OnePassSignaturePacket packet, int signatureType)
		{
			// The editing methods start by committing pending signatures on both rings so the
			// change builds on them.
			this.CommitPendingSignatures();
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			// The user id passed along comes from GetUserIdForType, so only type 99 uses the
			// default user id.
			this.GetSecretKey().WriteSecretKey(algorithm, packet, this.GetUserIdForType(signatureType), signatureType);
		}
		public void AddSecretSubkey(IntegerConverter cipher, byte algorithm, SignaturePacket signature, int signatureType, bool flag)
		{
			this.CommitPendingSignatures();
			// A null cipher returns right after the commit, before the secret-key check.
			if (cipher == null)
			{
				return;
			}
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuffer buffer = new TextBuffer();
			this.ResolvePassphrase(buffer);
			this.GetSecretKey().WriteSubKeyPacket(cipher, algorithm, buffer.y(), signature, this.GetUserIdForType(signatureType), signatureType, flag);
		}
		public bool VerifySignature(SignaturePacket signature, string userIdFilter, IntegerConverter digest)
		{
			this.CommitPendingSignatures();
			bool result;
			// Null signature or digest gives false before any key check; otherwise at least one
			// ring is required.
			if (signature == null || digest == null)
			{
				result = false;
			}
			else
			{
				if (!this.HasPublicKey() && !this.HasSecretKey())
				{
					throw new EdiException(114, "The public key is not available in the current key.");
				}
				// Verification runs on the public ring, built from the secret ring if it is
				// missing.
				result = this.GetPublicKeyData().VerifyKeySignature(signature, userIdFilter, digest);
			}
			return result;
		}
		internal PgpKey GetIssuerKey(string keyId)
		{
			PgpKey result;
			// Returns null rather than throwing when there is no manager, unlike FindInKeyRing.
			if (this.keyring == null)
			{
				result = null;
			}
			else
			{
				result = this.FindInKeyRing(keyId);
			}
			return result;
		}
		internal void AddRevocationKeyId(KeyIdentifier identifier)
		{
			this.CommitPendingSignatures();
			if (identifier == null)
			{
				return;
			}
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuffer buffer = new TextBuffer();
			// The passphrase may come from the callbacks; the secret ring receives it for the
			// decryption step.
			this.ResolvePassphrase(buffer);
			this.GetSecretKey().DecryptSecretKey(identifier, buffer.y());
		}
		internal void AddKeyIdentity(KeyIdentifier identifier, int signatureType)
		{
			this.CommitPendingSignatures();
			if (identifier == null)
			{
				return;
			}
			if (!this.HasPublicKey() && !this.HasSecretKey())
			{
				throw new EdiException(114, "The public key is not available in the current key.");
			}
			// Works on the public ring, which is built from the secret ring when only that exists.
			this.GetPublicKeyData().EncryptSecretKey(identifier, this.GetUserIdForType(signatureType), signatureType);
		}
		internal void CertifyKey(string userIdFilter, PgpKey issuer, byte hashAlgorithm, int signatureType)
		{
			this.CommitPendingSignatures();
			// The issuer must hold a secret key and supplies the passphrase, possibly through its
			// own callbacks.
			if (!issuer.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the issuer key.");
			}
			TextBuffer buffer = new TextBuffer();
			issuer.ResolvePassphrase(buffer);
			string signerUserId = this.GetUserIdForType(signatureType);
			// The public ring is checked before the secret ring is signed. A public ring built
			// afterwards is copied from the already signed secret ring, so both end up signed
			// once.
			if (this.HasPublicKey())
			{
				this.GetPublicKeyData().SignUserId(issuer.GetSecretKey(), buffer.y(), hashAlgorithm, userIdFilter, signerUserId, signatureType);
			}
			if (this.HasSecretKey())
			{
				this.GetSecretKey().SignUserId(issuer.GetSecretKey(), buffer.y(), hashAlgorithm, userIdFilter, signerUserId, signatureType);
				if (!this.HasPublicKey())
				{
					PgpKeyRing keyRing = new PgpKeyRing();
					this.SetPublicKey(keyRing);
					this.GetSecretKey().CopyTo(this.GetPublicKeyData());
				}
			}
		}
		internal void ReportSignatureStatus()
		{
			this.CommitPendingSignatures();
			// Sends one report per subkey of the secret-preferred ring, with usage names, the
			// creation time as dd-MMM-yyyy HH:mm:ss, and an expiry text from the lifetime and
			// creation time.
			if (this.monitor == null)
			{
				throw new EdiException(508, "No UserIdSetMonitor.");
			}
			TextBuffer createdText = new TextBuffer();
			TextBuffer expiresText = new TextBuffer();
			TextBuffer usageText = new TextBuffer();
			ObjectList subKeys = this.SelectKeyRing(true).GetSubKeys();
			for (int i = 0; i < subKeys.Count; i++)
			{
				SubkeyBundle subKey = (SubkeyBundle)subKeys[i];
				long created = subKey.GetPacketExpiry();
				// The three buffers are reused, and D is called on each at the start of every
				// pass.
				createdText.D();
				expiresText.D();
				usageText.D();
				PgpHelpers.AppendKeyUsageNames(subKey.GetBindingAlgorithm(), usageText);
				PgpHelpers.AppendFormattedDate(created, "dd-MMM-yyyy HH:mm:ss", createdText);
				PgpHelpers.AppendTimestamp(subKey.GetKeyLifetime(), created, expiresText);
				this.monitor.ReportSignature(subKey.GetSubkeyArmor(), subKey.GetSubkeyBodyArmor(), PgpHelpers.GetPublicKeyAlgorithmName(subKey.GetPacketType()), subKey.GetPacketFormat(), subKey.GetPacketName(), subKey.GetBindingAlgorithm(), usageText.y(), createdText.y(), expiresText.y(), subKey.HasEmbeddedSignature());
			}
		}
		internal void ReportKeyUsage()
		{
			this.CommitPendingSignatures();
			if (this.monitor == null)
			{
				throw new EdiException(508, "No UserIdSetMonitor.");
			}
			TextBuffer dateText = new TextBuffer();
			TextBuffer userIdText = new TextBuffer();
			TextBuffer keyIdText = new TextBuffer();
			TextBuffer fingerprintText = new TextBuffer();
			// Two passes over the public-preferred ring: first its revocation entries, then each
			// user id with its certification signatures.
			PgpKeyRing keyRing = this.SelectKeyRing(false);
			ObjectList revocations = keyRing.GetRevocations();
			for (int i = 0; i < revocations.Count; i++)
			{
				userIdText.D();
				keyIdText.D();
				RevocableKeyBundle revocation = (RevocableKeyBundle)revocations[i];
				// Signers are looked up through the monitor first and through the manager second.
				PgpKey signer = this.monitor.FindKeyById(revocation.GetFingerprintText());
				if (signer == null && this.keyring != null)
				{
					signer = this.FindInKeyRing(revocation.GetFingerprintText());
				}
				// With no signer found, the raw key id text is reported and the entry's state
				// becomes 3.
				if (signer == null)
				{
					keyIdText.dRo(revocation.GetFingerprintText());
					revocation.SetRevocationState(3);
				}
				else
				{
					signer.ExportSubkeyBlock(userIdText);
					signer.ExportKeyPackets(keyIdText);
					fingerprintText.dRo(signer.GetKeyFingerprint());
					// States 2 and 4 are kept as they are; any other state is re-verified against
					// the signer's public ring, giving 2 on success and 1 on failure, so state 0
					// with a valid signature becomes 2.
					if (revocation.GetRevocationState() != 2 && revocation.GetRevocationState() != 4)
					{
						SignaturePacket signature = revocation.GetSignaturePacket();
						Packet keyPacket = revocation.GetKeyPacket();
						if (this.GetPublicKeyData().VerifyCertification(signer.GetPublicKeyData(), signature, keyPacket))
						{
							revocation.SetRevocationState(2);
						}
						else
						{
							revocation.SetRevocationState(1);
						}
					}
				}
				dateText.D();
				PgpHelpers.AppendFormattedDate(revocation.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", dateText);
				this.ExportSubkeyBlock(userIdText);
				this.monitor.ReportKeyStatus(userIdText.y(), keyIdText.y(), userIdText.y(), PgpHelpers.GetPublicKeyAlgorithmName(revocation.GetVersion()), fingerprintText.y(), PgpHelpers.GetHashName(revocation.GetAlgorithm()), dateText.y(), revocation.GetTagType(), revocation.GetRevocationState());
			}
			ObjectList userIds = keyRing.GetUserIds();
			for (int i = 0; i < userIds.Count; i++)
			{
				PrimaryKeyBundle userIdBundle = (PrimaryKeyBundle)userIds[i];
				string text = userIdBundle.GetFingerprint();
				// A public-only bundle gets one extra report first, with this key's own
				// certificate text, fingerprint, signature type 19 and status 2.
				if (userIdBundle.IsPublicOnly())
				{
					keyIdText.D();
					this.ExportCertificate(keyIdText);
					userIdText.D();
					this.ExportSubkeyBlock(userIdText);
					dateText.D();
					PgpHelpers.AppendFormattedDate(userIdBundle.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", dateText);
					this.monitor.ReportKeyStatus(text, keyIdText.y(), userIdText.y(), PgpHelpers.GetPublicKeyAlgorithmName(userIdBundle.GetVersion()), keyRing.GetFingerprint(), PgpHelpers.GetHashName(userIdBundle.GetKeyUsage()), dateText.y(), 19, 2);
				}
				for (int j = 0; j < userIdBundle.GetSignatureCount(); j++)
				{
					// Trust byte 0 marks an unchecked signature; it becomes 3 without a signer,
					// otherwise 2 or 1 by the verification result, so later calls skip the lookup
					// for it.
					if (userIdBundle.GetTrustByte(j) == 0)
					{
						PgpKey signer = this.monitor.FindKeyById(userIdBundle.GetSignatureArmor(j));
						if (signer == null && this.keyring != null)
						{
							signer = this.FindInKeyRing(userIdBundle.GetSignatureArmor(j));
						}
						if (signer == null)
						{
							userIdBundle.SetTrustByte(j, 3);
						}
						else
						{
							SignaturePacket signature = userIdBundle.GetSignatureAt(j);
							Packet userIdPacket = userIdBundle.GetPrimaryKey();
							if (this.GetPublicKeyData().VerifyCertification(signer.GetPublicKeyData(), signature, userIdPacket))
							{
								userIdBundle.SetTrustByte(j, 2);
							}
							else
							{
								userIdBundle.SetTrustByte(j, 1);
							}
							fingerprintText.dRo(signer.GetKeyFingerprint());
							userIdText.D();
							signer.ExportSubkeyBlock(userIdText);
							// The signer's user id text is stored on the bundle, so the report
							// below and later calls read it through GetUserIdAt.
							userIdBundle.SetUserIdAt(j, userIdText.y());
						}
					}
					dateText.D();
					PgpHelpers.AppendFormattedDate(userIdBundle.GetSignatureCreationTime(j), "dd-MMM-yyyy HH:mm:ss", dateText);
					this.monitor.ReportKeyStatus(text, userIdBundle.GetSignatureArmor(j), userIdBundle.GetUserIdAt(j), PgpHelpers.GetPublicKeyAlgorithmName(userIdBundle.GetSignatureVersion(j)), fingerprintText.y(), PgpHelpers.GetHashName(userIdBundle.GetSignatureAlgorithm(j)), dateText.y(), userIdBundle.GetSignatureType(j), userIdBundle.GetTrustByte(j));
				}
			}
		}
		internal void AddSubkey(string userIdFilter, string algorithmName, int keySize, int keyUsage, uint expirationTime, byte curve)
		{
			this.CommitPendingSignatures();
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuffer buffer = new TextBuffer();
			this.ResolvePassphrase(buffer);
			// The new subkey is created on the secret ring, which also receives the current public
			// ring field, possibly null.
			this.GetSecretKey().CreateSubKey(buffer.y(), userIdFilter, algorithmName, keySize, keyUsage, expirationTime, curve, this.publicKey);
			// A missing public ring is then built from the secret ring so both rings carry the new
			// subkey.
			if (!this.HasPublicKey())
			{
				PgpKeyRing keyRing = new PgpKeyRing();
				this.SetPublicKey(keyRing);
				this.GetSecretKey().CopyTo(this.GetPublicKeyData());
			}
		}
		internal void SetExpirationTime(uint seconds)
		{
			TextBuffer message = new TextBuffer();
			this.CommitPendingSignatures();
			message.dRo("Changing expiration time to \"");
			message.dRY(seconds);
			message.dRu(" sec\"");
			// The progress message goes out before the secret-key check, so it is logged even when
			// the method then throws 114.
			this.ReportProgress(message.y());
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuffer buffer = new TextBuffer();
			this.ResolvePassphrase(buffer);
			// The secret ring applies the new time to itself; the public ring gets the same call,
			// or is rebuilt from the secret ring when absent.
			this.GetSecretKey().ProtectSecretKeys(this.GetSecretKey(), buffer.y(), seconds);
			if (this.HasPublicKey())
			{
				this.GetPublicKeyData().ProtectSecretKeys(this.GetSecretKey(), buffer.y(), seconds);
			}
			else
			{
				PgpKeyRing keyRing = new PgpKeyRing();
				this.SetPublicKey(keyRing);
				this.GetSecretKey().CopyTo(this.GetPublicKeyData());
			}
			this.ReportProgress("The expiration time is changed");
		}
		internal void SetKeyPreferences(string userIdValue, byte hashAlgorithm)
		{
			this.CommitPendingSignatures();
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			// Both checks, code 114 and code 121, run before the passphrase is requested, so a bad
			// user id never reaches the callbacks.
			if (!PgpHelpers.IsValidUserId(userIdValue))
			{
				throw new EdiException(121, PgpHelpers.GetErrorText(121));
			}
			TextBuffer buffer = new TextBuffer();
			this.ResolvePassphrase(buffer);
			this.GetSecretKey().CertifyUserId(this.GetSecretKey(), buffer.y(), hashAlgorithm, userIdValue);
			if (this.HasPublicKey())
			{
				this.GetPublicKeyData().CertifyUserId(this.GetSecretKey(), buffer.y(), hashAlgorithm, userIdValue);
				return;
			}
			PgpKeyRing keyRing = new PgpKeyRing();
			this.SetPublicKey(keyRing);
			this.GetSecretKey().CopyTo(this.GetPublicKeyData());
		}
		internal void AddRevoker(PgpKey revoker, bool sensitive, byte hashAlgorithm, int signatureType)
		{
			TextBuffer revokerKeyId = new TextBuffer();
			this.CommitPendingSignatures();
			revoker.CommitPendingSignatures();
			// The revoker is identified by the text its ExportKeyPackets writes; that text is the
			// key for the duplicate check below.
			revoker.ExportKeyPackets(revokerKeyId);
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			// Naming the same revoker twice throws 114 before any passphrase is requested.
			if (this.GetSecretKey().HasRevoker(revokerKeyId.y()))
			{
				throw new EdiException(114, "This key has already been designated as a revoker");
			}
			TextBuffer buffer = new TextBuffer();
			string signerUserId = this.GetUserIdForType(signatureType);
			this.ResolvePassphrase(buffer);
			this.GetSecretKey().AddRevoker(this.GetSecretKey(), buffer.y(), hashAlgorithm, revokerKeyId.y(), sensitive, signerUserId, signatureType);
			if (this.HasPublicKey())
			{
				this.GetPublicKeyData().AddRevoker(this.GetSecretKey(), buffer.y(), hashAlgorithm, revokerKeyId.y(), sensitive, signerUserId, signatureType);
				return;
			}
			PgpKeyRing keyRing = new PgpKeyRing();
			this.SetPublicKey(keyRing);
			this.GetSecretKey().CopyTo(this.GetPublicKeyData());
		}
		internal void RemoveRevocationKey(PgpKey revocationKey)
		{
			// The argument must have a public ring and pass HasRevocation, else 508. Its public
			// ring is imported into whichever of this key's rings exist, with no signature commit
			// first.
			if (!revocationKey.HasRevocation() || !revocationKey.HasPublicKey())
			{
				throw new EdiException(508, "Not revocation cert key.");
			}
			if (this.HasPublicKey())
			{
				this.publicKey.ImportRevocation(revocationKey.GetPublicKeyData());
			}
			if (this.HasSecretKey())
			{
				this.secretKey.ImportRevocation(revocationKey.GetPublicKeyData());
			}
		}
		internal void SignUserId(PgpKey issuer, string userIdFilter, byte hashAlgorithm, int reasonCode, string reason, int signatureType)
		{
			this.CommitPendingSignatures();
			// Commits pending signatures on both keys, since the issuer's secret ring signs.
			issuer.CommitPendingSignatures();
			if (!issuer.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuffer buffer = new TextBuffer();
			issuer.ResolvePassphrase(buffer);
			string text = this.GetUserIdForType(signatureType);
			if (this.HasPublicKey())
			{
				this.GetPublicKeyData().RevokeSubKey(issuer.GetSecretKey(), buffer.y(), userIdFilter, hashAlgorithm, reasonCode, reason, text, signatureType);
			}
			if (this.HasSecretKey())
			{
				// As in CertifyKey, a missing public ring is rebuilt from the secret ring only
				// after the secret ring has been changed.
				this.GetSecretKey().RevokeSubKey(issuer.GetSecretKey(), buffer.y(), userIdFilter, hashAlgorithm, reasonCode, reason, text, signatureType);
				if (!this.HasPublicKey())
				{
					PgpKeyRing keyRing = new PgpKeyRing();
					this.SetPublicKey(keyRing);
					this.GetSecretKey().CopyTo(this.GetPublicKeyData());
				}
			}
		}
		internal void ExportRevocationCertificate(string keyId, TextBuffer output)
		{
			// CanGenerateRevocation reads the ring fields directly. The certificate is then
			// written from the public ring, built from the secret ring if needed.
			if (!this.CanGenerateRevocation(keyId))
			{
				throw new EdiException(508, "Cannot generate revocation cert.");
			}
			this.GetPublicKeyData().WriteRevocationCertificate(keyId, output);
		}
		internal void ChangePassphrase(string newPassphrase, bool allKeys)
		{
			this.CommitPendingSignatures();
			this.ReportProgress("Changing passphrase");
			if (!this.HasSecretKey())
			{
				throw new EdiException(114, "The secret key is not available in the current key.");
			}
			TextBuffer buffer = new TextBuffer();
			this.ResolvePassphrase(buffer);
			this.GetSecretKey().SetKeyPassphrases(buffer.y(), newPassphrase, allKeys);
			this.ReportProgress("The passphrase is changed");
			// A key loaded from a key file (state 2) moves to 3 here. WriteKeyFiles then stops
			// copying the old files and passes new target paths to the secret ring.
			if (this.keyFileState == 2)
			{
				this.keyFileState = 3;
			}
		}
		internal void ResolvePassphrase(TextBuffer output)
		{
			this.CommitPendingSignatures();
			// Dereferences the secret ring on both paths, so it needs one; the public callers
			// check HasSecretKey first.
			if (this.callbacks != null)
			{
				output.dRo(this.GetUserId());
				// array[0] starts as the stored value and the callback may replace it. The answer
				// goes to the secret ring and output but not to the passphrase field, so every
				// call asks again.
				string[] array = new string[]
				{
					output.y()
				};
				TextBuffer userIdText = new TextBuffer();
				TextBuffer keyIdText = new TextBuffer();
				this.ExportSubkeyBlock(userIdText);
				this.ExportCertificate(keyIdText);
				this.callbacks.RequestPassphrase(userIdText.y(), keyIdText.y(), array);
				this.GetSecretKey().SetPassphrase(array[0]);
				output.dRo(array[0]);
				return;
			}
			this.GetSecretKey().SetPassphrase(this.GetUserId());
			output.dRo(this.GetUserId());
		}

		internal bool TryUnlockSecretKey(string candidate)
		{
			this.CommitPendingSignatures();
			bool result;
			if (this.GetSecretKey() == null)
			{
				result = false;
			}
			else
			{
				// Any exception from SetPassphrase counts as a wrong candidate and gives false;
				// the stored passphrase field is never changed.
				try
				{
					this.GetSecretKey().SetPassphrase(candidate);
				}
				catch (Exception)
				{
					result = false;
					return result;
				}
				result = true;
			}
			return result;
		}
		internal PgpKeyRing GetPublicKeyData()
		{
			// Builds a public ring from the secret one on first need and keeps it; returns null
			// when neither ring exists.
			if (this.publicKey == null && this.HasSecretKey())
			{
				this.publicKey = new PgpKeyRing();
				this.GetSecretKey().CopyTo(this.publicKey);
			}
			return this.publicKey;
		}
		internal void SetPublicKey(PgpKeyRing keyRing)
		{
			this.publicKey = keyRing;
		}
		internal void AddKeyFile(string path)
		{
			this.keyFilePath.dRo(path);
			// Only states 0 and 1 are set here, replacing any earlier state.
			if (this.keyFilePath.j() > 0)
			{
				this.keyFileState = 1;
				return;
			}
			this.keyFileState = 0;
		}
		internal void WriteKeyFiles(string directory)
		{
			TextBuffer targetPath = new TextBuffer();
			TextBuffer sourcePath = new TextBuffer();
			// States 1, 2 and 8 copy existing key files into directory, unless
			// keyFilePath.dTW(directory) is true. One file is named from the public-preferred
			// ring's WriteUserIdPacket text plus ".key", and one more per subkey is named from its
			// WriteSecretMaterial text.
			if (this.keyFileState == 1 || this.keyFileState == 2 || this.keyFileState == 8)
			{
				if (!this.keyFilePath.dTW(directory))
				{
					TextBuffer fileName = new TextBuffer();
					PgpKeyRing keyRing = this.SelectKeyRing(false);
					keyRing.WriteUserIdPacket(fileName);
					fileName.dRu(".key");
					PgpHelpers.BuildFilePath(directory, fileName.y(), targetPath);
					PgpHelpers.BuildFilePath(this.keyFilePath.y(), fileName.y(), sourcePath);
					PgpHelpers.CopyFile(sourcePath.y(), targetPath.y());
					ObjectList subKeys = keyRing.GetSubKeys();
					for (int i = 0; i < subKeys.Count; i++)
					{
						fileName.D();
						SubkeyBundle subKey = (SubkeyBundle)subKeys[i];
						subKey.WriteSecretMaterial(fileName);
						fileName.dRu(".key");
						PgpHelpers.BuildFilePath(directory, fileName.y(), targetPath);
						PgpHelpers.BuildFilePath(this.keyFilePath.y(), fileName.y(), sourcePath);
						PgpHelpers.CopyFile(sourcePath.y(), targetPath.y());
					}
				}
			}
			else if ((this.keyFileState == 3 || this.keyFileState == 0) && this.secretKey != null)
			{
				TextBuffer fileName = new TextBuffer();
				PgpKeyRing keyRing = this.SelectKeyRing(false);
				keyRing.WriteUserIdPacket(fileName);
				fileName.dRu(".key");
				PgpHelpers.BuildFilePath(directory, fileName.y(), targetPath);
				this.secretKey.SetPrimaryUserId(targetPath.y());
				ObjectList subKeys = this.secretKey.GetSubKeys();
				for (int i = 0; i < subKeys.Count; i++)
				{
					fileName.D();
					SubkeyBundle subKey = (SubkeyBundle)subKeys[i];
					subKey.WriteSecretMaterial(fileName);
					fileName.dRu(".key");
					PgpHelpers.BuildFilePath(directory, fileName.y(), targetPath);
					subKey.SetPassphrase(targetPath.y());
				}
			}
		}
		internal void ApplyUserIdToSecretKey()
		{
			// The pending load runs first, so state 1 has already become 2, 4 or 8 before the
			// test.
			this.LoadPendingSecretKey();
			// Holds for states 2 and 3 (binary 10 and 11) but not for 0, 1, 4 or 8; in both
			// matching states the secret ring is set.
			if ((this.keyFileState & 2) == 2)
			{
				this.secretKey.SetPreferredUserId(this.passphrase.y());
			}
		}
		internal PgpKeyRing GetSecretKey()
		{
			this.LoadPendingSecretKey();
			PgpKeyRing result = this.secretKey;
			return result;
		}
		internal void SetSecretKey(PgpKeyRing keyRing)
		{
			this.secretKey = keyRing;
		}
		internal void SetMonitor(PgpKeyMonitor value)
		{
			this.monitor = value;
		}
		internal void SetCallbacks(PgpKeyCallbacks value)
		{
			this.callbacks = value;
		}
		internal bool HasUserId(string userIdValue)
		{
			bool result;
			// The secret ring is checked before the public ring, and both fields are read
			// directly.
			if (this.secretKey != null && this.secretKey.HasUserId(userIdValue))
			{
				result = true;
			}
			else if (this.publicKey != null && this.publicKey.HasUserId(userIdValue))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		internal bool CanGenerateRevocation(string keyId)
		{
			bool result;
			if (this.secretKey != null && this.secretKey.HasKeyId(keyId))
			{
				result = true;
			}
			else if (this.publicKey != null && this.publicKey.HasKeyId(keyId))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		internal void ReassignKeyRole(int direction)
		{
			// Needs both rings, and HasSecretKey may run the key-file load first. Direction 1
			// calls CopySignatureState on the public ring with the secret ring, 2 the reverse, and
			// other values do nothing.
			if (!this.HasPublicKey() || !this.HasSecretKey())
			{
				return;
			}
			if (direction == 1)
			{
				this.publicKey.CopySignatureState(this.secretKey);
				return;
			}
			if (direction == 2)
			{
				this.secretKey.CopySignatureState(this.publicKey);
			}
		}
		private PgpKeyRing SelectKeyRing(bool preferSecret)
		{
			PgpKeyRing result;
			// preferSecret true picks the secret ring, else the public one; false picks the public
			// ring, else the secret one. Fields are read directly, so callers needing the key-file
			// load call IsEmpty or GetSecretKey first.
			if (preferSecret && this.secretKey != null)
			{
				result = this.secretKey;
			}
			else if (this.publicKey != null)
			{
				result = this.publicKey;
			}
			else if (this.secretKey != null)
			{
				result = this.secretKey;
			}
			else
			{
				throw new EdiException(508, "No PGPKey.");
			}
			return result;
		}
		private string GetUserIdForType(int signatureType)
		{
			string result;
			// Type 99 gives the default user id from the last load or SelectUserId; type 16, like
			// any other type, gives "*".
			if (signatureType != 99)
			{
				result = "*";
			}
			else
			{
				result = this.GetDefaultUserId();
			}
			return result;
		}
		private void CopyKeysFrom(PgpKey source)
		{
			// The source's rings are shared by reference and its key-file state is taken. A source
			// in state 1 therefore leaves this key to load the secret file itself; monitor and
			// callbacks are not copied.
			this.SetSecretKey(source.secretKey);
			this.SetPublicKey(source.publicKey);
			this.keyFileState = source.keyFileState;
			this.keyFilePath.dTN(source.keyFilePath);
		}
		private void CommitPendingSignatures()
		{
			// Reads the fields directly, so committing never starts the key-file load.
			if (this.publicKey != null)
			{
				this.publicKey.CommitSignatures();
			}
			if (this.secretKey != null)
			{
				this.secretKey.CommitSignatures();
			}
		}
		/// <summary>
		/// Loads the secret key from the key file the first time it is needed.
		/// </summary>
		private void LoadPendingSecretKey()
		{
			// Each outcome below leaves state 1, so the load is tried once; only an exception
			// other than EdiException escapes with the state still 1.
			if (this.keyFileState != 1)
			{
				return;
			}
			TextBuffer path = new TextBuffer();
			try
			{
				// Dereferences the public ring, which state 1 relies on; a null public ring throws
				// here, outside the EdiException handler.
				this.publicKey.WriteUserIdSignature(this.keyFilePath.y(), path);
				if (PgpHelpers.IsAbsolutePath(path.y()))
				{
					this.secretKey = new PgpKeyRing();
					this.secretKey.CopyFromKeyRing(this.publicKey, path.y(), this.keyFilePath.y());
					this.keyFileState = 2;
				}
				else
				{
					// A relative path is not loaded; state 4 also makes WriteKeyFiles do nothing.
					this.keyFileState = 4;
				}
			}
			catch (EdiException ex)
			{
				// Reported under code 117 only when a monitor is set. State 8 stops further load
				// attempts, while WriteKeyFiles still copies the files.
				if (this.monitor != null)
				{
					TextBuffer message = new TextBuffer();
					message.dRo("Failed to load GPG2 private key \"");
					message.dRu(path.y());
					message.dRu("\". Error: ");
					message.dRu(EdiException.j(ex));
					this.monitor.l(117, message.y());
				}
				this.keyFileState = 8;
			}
		}
		/// <summary>
		/// Reports any informational outputs.
		/// </summary>
		/// <param name="message">The message to write.</param>
		private void ReportProgress(string message)
		{
			if (this.monitor != null)
			{
				this.monitor.LogProgress(message);
			}
		}
		internal void CreateKeyRing()
		{
			// Replaces any earlier manager. The monitor set at this moment becomes its listener,
			// so the loading constructors, which run before SetMonitor can be called, pass null.
			this.keyring = new KeyringManager();
			this.keyring.SetListener(this.monitor);
		}
		internal void LoadKeyRingFile(string publicRingPath, string secretRingPath, string keyDirectory)
		{
			// These loaders throw 508 without a manager, so CreateKeyRing must run first, as the
			// Load methods do.
			if (this.keyring == null)
			{
				throw new EdiException(508, "keyring is null.");
			}
			this.keyring.LoadKeyring(publicRingPath, secretRingPath, keyDirectory);
		}
		internal void LoadKeyRingBytes(byte[] keyData, int length)
		{
			if (this.keyring == null)
			{
				throw new EdiException(508, "keyring is null.");
			}
			this.keyring.LoadFromBytes(keyData, length);
		}
		internal void LoadKeyRingBytePair(byte[] publicData, int publicLength, byte[] secretData, int secretLength)
		{
			if (this.keyring == null)
			{
				throw new EdiException(508, "keyring is null.");
			}
			this.keyring.LoadFromKeyData(publicData, publicLength, secretData, secretLength);
		}
		internal PgpKey FindInKeyRing(string userIdFilter)
		{
			if (this.keyring == null)
			{
				throw new EdiException(508, "keyring is null.");
			}
			PgpKey result = this.keyring.FindKey(userIdFilter);
			return result;
		}
		public string Describe(bool verbose, bool includePublic, bool includeSecret)
		{
			// ExportCertificate below runs IsEmpty, so any pending key-file load happens before
			// the secret field is read for its section.
			this.description.D();
			this.description.dRu("[KeyId: ");
			this.ExportCertificate(this.description);
			this.description.dRu("]\r\n");
			// Each requested section lists the packets collected from its ring, or writes a "No
			// ..." line when that ring is absent.
			if (includeSecret)
			{
				if (this.secretKey != null)
				{
					this.description.dRu(">Secret Key:\r\n");
					ObjectList packets = new ObjectList();
					PgpKeyRing.CollectPackets(this.secretKey, false, packets);
					Packet.K(this.description, packets, verbose);
				}
				else
				{
					this.description.dRu(">No Secret Key\r\n");
				}
			}
			if (includePublic)
			{
				if (this.publicKey != null && includePublic)
				{
					this.description.dRu(">Public Key:\r\n");
					ObjectList packets = new ObjectList();
					PgpKeyRing.CollectPackets(this.publicKey, false, packets);
					Packet.K(this.description, packets, verbose);
				}
				else
				{
					this.description.dRu(">No Public Key\r\n");
				}
			}
			string result = this.description.y();
			return result;
		}
		public override string ToString()
		{
			// Verbose, with both sections.
			string result = this.Describe(true, true, true);
			return result;
		}
		public static PgpKey CreateKey(string userIdValue, string passphraseValue, int publicKeyAlgorithm, byte hashAlgorithm, byte symmetricAlgorithm, byte compressionAlgorithm, int keySize, byte curve, int subkeyAlgorithm, int subkeySize, int keyUsage, uint expirationTime, bool option1, bool option2)
		{
			// The result has no manager and key-file state 0.
			PgpKey key = new PgpKey();
			key.publicKey = new PgpKeyRing();
			// The secret ring is generated from all the parameters, and the public ring is then
			// filled from it.
			key.secretKey = PgpKeyRing.CreateKeyRing(userIdValue, passphraseValue, publicKeyAlgorithm, hashAlgorithm, symmetricAlgorithm, compressionAlgorithm, keySize, curve, subkeyAlgorithm, subkeySize, keyUsage, expirationTime, option1, option2);
			// The passphrase is kept for ResolvePassphrase, where GetUserId returns it.
			key.passphrase.dRo(passphraseValue);
			key.secretKey.CopyTo(key.publicKey);
			PgpKey result = key;
			return result;
		}
	}
}
