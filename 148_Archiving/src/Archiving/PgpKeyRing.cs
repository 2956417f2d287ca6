/*
 * Holds one key ring in memory: a primary key packet plus lists of subkey, user-id, revocation and
 * user-attribute bundles, with reading, querying, signing, revocation and export built around it.
 * ReadKeyRing groups a flat packet list into rings with a small state machine. CollectPackets and
 * the Export methods flatten a ring back into packets in the order that state machine expects, for
 * ArmorWriter. FindKey picks the primary key or a subkey by id or by usage; the signing,
 * verification and session-key methods share it, and most of them call EnsureNotRevoked first. Two
 * user-id texts are cached and rebuilt lazily by BuildUserIdTexts, and many members read
 * primaryKey and userIds[0] without checks, so they need a ring with a primary key and at least
 * one user id.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

namespace Archiving
{
	/// <summary>
	/// All state is per instance. CopyTo clones bundles into another ring, while CopyFromKeyRing
	/// and CopySignatureState pass the source's bundle references to Add without calling Clone.
	/// </summary>
	internal sealed class PgpKeyRing : ClaimBase
	{
		/// <summary>
		/// Null until ReadKeyRing, CreateKeyRing, CopyTo or CopyFromKeyRing sets it. A ring read
		/// from data that starts with a signature packet keeps it null, and the IsEmptyKeyRing
		/// branches exist for that case.
		/// </summary>
		private KeyPacket primaryKey = null;
		/// <summary>
		/// Set only by CopyFromKeyRing; while true, CommitSignatures returns without verifying
		/// anything.
		/// </summary>
		private bool isCopied;
		/// <summary>
		/// Subkey bundles in read or creation order. FindKeyIndex reports position i as index i + 1
		/// because index 0 stands for the primary key.
		/// </summary>
		private ObjectList subKeys = new ObjectList();
		/// <summary>
		/// User-id bundles. Element 0 also supplies the expiration span, the key flags and
		/// FindKey's usage flags, and it is cast without a count check.
		/// </summary>
		private ObjectList userIds = new ObjectList();
		/// <summary>
		/// Signature bundles read directly after the primary key, plus revocations and revoker
		/// entries added later. FindRevocationIndex returns the first one whose IsRevocation is
		/// true.
		/// </summary>
		private ObjectList revocations = new ObjectList();
		private ObjectList userAttributes = new ObjectList();
		/// <summary>
		/// Cache filled by BuildUserIdTexts; an empty primary text means the cache has not been
		/// built yet.
		/// </summary>
		private TextBuffer primaryUserIdText = new TextBuffer();
		private TextBuffer otherUserIdsText = new TextBuffer();
		public PgpKeyRing()
		{
			this.primaryKey = null;
			this.isCopied = false;
		}
		/// <summary>
		/// Tag 5 is the tag ReadKeyRing loads as an ISigningKey, which is the type the passphrase
		/// and signing methods cast primaryKey to.
		/// </summary>
		public bool HasSecretKey()
		{
			return this.primaryKey != null && this.primaryKey.GetTag() == 5;
		}
		public bool IsPrimaryMissing()
		{
			return this.primaryKey == null;
		}
		/// <summary>
		/// Expiry is creationTime plus a span in seconds times 1000, so both times are compared in
		/// milliseconds. Version 4 takes the span from the first bundle's GetKeyId and version 3
		/// from the key's expire days. Any other version, or a zero span, counts as never expired.
		/// Example: creation 1,000,000 and a span of 86,400 s give a threshold of 87,400,000.
		/// </summary>
		public bool IsExpired()
		{
			long creationTime = this.primaryKey.GetCreationTime();
			long expirationSeconds = 0L;
			if (this.primaryKey.GetVersion() == 4)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
				expirationSeconds = bundle.GetKeyId();
			}
			else
			{
				if (this.primaryKey.GetVersion() == 3)
				{
					expirationSeconds = PgpHelpers.DaysToSeconds(this.primaryKey.GetExpireDays());
				}
			}
			bool result;
			if (expirationSeconds == 0L)
			{
				result = false;
			}
			else
			{
				result = (PgpHelpers.GetCurrentUnixTime() > creationTime + expirationSeconds * 1000L);
			}
			return result;
		}
		/// <summary>
		/// The id is resolved through FindKeyIndex. Index 0 checks the primary key and n &gt; 0
		/// checks subKeys[n - 1]. An unknown or empty id reports false.
		/// </summary>
		public bool IsUserIdExpired(string keyId)
		{
			int index = this.FindKeyIndex(keyId);
			bool result;
			if (index == 0)
			{
				result = this.IsExpired();
			}
			else
			{
				if (index > 0)
				{
					SubkeyBundle subKey = (SubkeyBundle)this.subKeys[index - 1];
					result = subKey.IsExpired();
				}
				else
				{
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// True only for a ring that has no primary key but still holds an active revocation, such
		/// as one read from data that starts with signature packets.
		/// </summary>
		public bool IsEmptyKeyRing()
		{
			return this.primaryKey == null && this.FindRevocationIndex() >= 0;
		}
		/// <summary>
		/// Returns the curve name for the primary key's curve id, not a digest. CreateSubKey passes
		/// it to ResolveCurveId.
		/// </summary>
		public string GetFingerprint()
		{
			return PgpHelpers.GetCurveName(this.primaryKey.GetCurveId());
		}
		public long GetCreationTime()
		{
			return this.primaryKey.GetCreationTime();
		}
		public void WriteCreationTime(TextBuffer output)
		{
			PgpHelpers.AppendFormattedDate(this.primaryKey.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", output);
		}
		/// <summary>
		/// Uses the same span sources as IsExpired, but an unknown version throws 508 instead of
		/// meaning no expiry.
		/// </summary>
		public void WriteExpiration(TextBuffer output)
		{
			if (this.primaryKey.GetVersion() == 4)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
				PgpHelpers.AppendTimestamp(bundle.GetKeyId(), this.primaryKey.GetCreationTime(), output);
			}
			else
			{
				if (this.primaryKey.GetVersion() == 3)
				{
					PgpHelpers.AppendTimestamp(PgpHelpers.DaysToSeconds(this.primaryKey.GetExpireDays()), this.primaryKey.GetCreationTime(), output);
				}
				else
				{
					throw new EdiException(508, "Unknown version.");
				}
			}
		}
		/// <summary>
		/// The encoded form of WriteKey. FindKeyIndex, RevokeSubKey and AppendExpirationDetails use
		/// it as the primary's long identifier text.
		/// </summary>
		public void WriteArmoredKey(TextBuffer output)
		{
			this.WriteKey(output, true);
		}
		/// <summary>
		/// A ring without a primary key falls back to WriteSelectedKey, so it writes the
		/// revocation's id rather than a fingerprint. Otherwise, for encoding, the fingerprint is
		/// first written to a scratch buffer so that AppendEncodedBytes can encode its raw bytes.
		/// </summary>
		public void WriteKey(TextBuffer output, bool encode)
		{
			TextBuffer buffer = new TextBuffer();
			if (this.IsEmptyKeyRing())
			{
				this.WriteSelectedKey(output, encode);
			}
			else
			{
				if (encode)
				{
					this.primaryKey.WriteFingerprint(buffer);
					PgpHelpers.AppendEncodedBytes(buffer.GetBytes(), buffer.GetLength(), output);
				}
				else
				{
					this.primaryKey.WriteFingerprint(output);
				}
			}
		}
		/// <summary>
		/// Writes the primary key id. When the primary is missing it writes the active revocation's
		/// fingerprint instead; in encode mode that text is appended directly, without
		/// AppendEncodedBytes.
		/// </summary>
		public void WriteSelectedKey(TextBuffer output, bool encode)
		{
			TextBuffer buffer = new TextBuffer();
			if (this.IsEmptyKeyRing())
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.FindRevocationIndex()];
				if (encode)
				{
					output.Append(revocation.GetFingerprintText());
				}
				else
				{
					revocation.WriteFingerprint(output);
				}
			}
			else
			{
				if (encode)
				{
					this.primaryKey.WriteKeyId(buffer);
					PgpHelpers.AppendEncodedBytes(buffer.GetBytes(), buffer.GetLength(), output);
				}
				else
				{
					this.primaryKey.WriteKeyId(output);
				}
			}
		}
		/// <summary>
		/// Reads the cached text, which is rebuilt only while the primary text is empty. After the
		/// first build, only CertifyUserId's forced rebuild refreshes it.
		/// </summary>
		public void WriteOtherUserIds(TextBuffer output)
		{
			this.BuildUserIdTexts(false);
			output.AppendText(this.otherUserIdsText.GetText(), this.otherUserIdsText.GetLength());
		}
		/// <summary>
		/// Versions 3 and below report the name for 255, whatever algorithm the key holds.
		/// </summary>
		public string GetAlgorithmName()
		{
			string result;
			if (this.primaryKey.GetVersion() <= 3)
			{
				result = PgpHelpers.GetPublicKeyAlgorithmName(255);
			}
			else
			{
				result = PgpHelpers.GetPublicKeyAlgorithmName(this.primaryKey.GetAlgorithm());
			}
			return result;
		}
		public int GetKeyStrength()
		{
			return this.primaryKey.GetKeyStrength();
		}
		/// <summary>
		/// For algorithms 19 and 22 the size comes from the curve. Otherwise it is the key's byte
		/// length times 8, so 256 bytes give 2048.
		/// </summary>
		public int GetKeySize()
		{
			int result;
			if (this.primaryKey.GetAlgorithm() == 19 || this.primaryKey.GetAlgorithm() == 22)
			{
				result = PgpHelpers.GetCurveBitLength(this.primaryKey.GetCurveId());
			}
			else
			{
				result = this.primaryKey.GetKeyByteLength() * 8;
			}
			return result;
		}
		public int GetKeyFlags()
		{
			return this.GetCombinedKeyFlags(true);
		}
		/// <summary>
		/// Starts from the first user-id bundle's GetKeyAlgorithm value and ORs in each subkey's
		/// GetBindingAlgorithm. Example: a bundle value of 3 and one subkey with 12 give 15. With
		/// includeSubKeys false, only the bundle value is returned.
		/// </summary>
		public int GetCombinedKeyFlags(bool includeSubKeys)
		{
			PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
			int flags = bundle.GetKeyAlgorithm();
			int result;
			if (includeSubKeys)
			{
				for (int i = 0; i < this.subKeys.Count; i++)
				{
					SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
					flags |= subKey.GetBindingAlgorithm();
				}
				result = flags;
			}
			else
			{
				result = flags;
			}
			return result;
		}
		/// <summary>
		/// The value returned is the first bundle's GetKeyLength.
		/// </summary>
		public int GetFirstUserIdFlags()
		{
			PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
			return bundle.GetKeyLength();
		}
		public void WritePrimaryUserId(TextBuffer output)
		{
			this.BuildUserIdTexts(false);
			output.AppendText(this.primaryUserIdText.GetText(), this.primaryUserIdText.GetLength());
		}
		/// <summary>
		/// This method and the next two forward to the first user-id bundle, so they need at least
		/// one user id.
		/// </summary>
		public void WriteFirstUserIdData(TextBuffer output)
		{
			PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
			bundle.ExportKeyBody(output);
		}
		public void WriteFirstUserIdName(TextBuffer output)
		{
			PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
			bundle.ExportKeyHeader(output);
		}
		public void WriteFirstUserIdSignatures(TextBuffer output)
		{
			PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
			bundle.WriteKeyFlags(output);
		}
		/// <summary>
		/// Appends the signature text of each revocation bundle whose IsRevocation is false,
		/// trimmed and separated by ", ". The separator test reads output's current length, so text
		/// already in output counts as a previous entry.
		/// </summary>
		public void WriteRevokers(TextBuffer output)
		{
			TextBuffer buffer = new TextBuffer();
			for (int i = 0; i < this.revocations.Count; i++)
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[i];
				if (!revocation.IsRevocation())
				{
					if (output.GetLength() > 0)
					{
						output.Append(", ");
					}
					buffer.SetText(revocation.GetSignatureText());
					PgpHelpers.TrimBuffer(buffer);
					output.Append(buffer.GetText());
				}
			}
		}
		public bool HasActiveRevocation()
		{
			return this.FindRevocationIndex() >= 0;
		}
		/// <summary>
		/// The code is whatever the active revocation bundle's GetSignatureLength returns, or 0
		/// when there is none. EnsureNotRevoked treats codes 1 and 3 as limited in time.
		/// </summary>
		public int GetRevocationCode()
		{
			int result;
			if (!this.HasActiveRevocation())
			{
				result = 0;
			}
			else
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.FindRevocationIndex()];
				result = revocation.GetSignatureLength();
			}
			return result;
		}
		/// <summary>
		/// Output is cleared first, so it stays empty when there is no active revocation.
		/// </summary>
		public void WriteRevocationReason(TextBuffer output)
		{
			output.Clear();
			if (this.HasActiveRevocation())
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.FindRevocationIndex()];
				revocation.WriteSignatureData(output);
			}
		}
		/// <summary>
		/// These getters return the live lists, so callers that change them change this ring.
		/// </summary>
		public ObjectList GetSubKeys()
		{
			return this.subKeys;
		}
		public ObjectList GetUserIds()
		{
			return this.userIds;
		}
		public ObjectList GetRevocations()
		{
			return this.revocations;
		}
		/// <summary>
		/// Deep copy: the primary is rebuilt as a KeyPacket from its raw data, subkeys are copied
		/// through CopyTo(copy, true) and the other bundles through Clone. Target's lists are
		/// appended to, not cleared. Failures while copying bundles are wrapped in EdiException,
		/// but the primary key load sits outside the try.
		/// </summary>
		public void CopyTo(PgpKeyRing target)
		{
			target.primaryKey = new KeyPacket();
			target.primaryKey.Load(this.primaryKey.GetData(), this.primaryKey.GetDataSize());
			try
			{
				for (int i = 0; i < this.subKeys.Count; i++)
				{
					SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
					SubkeyBundle copy = new SubkeyBundle();
					subKey.CopyTo(copy, true);
					target.subKeys.Add(copy);
				}
				for (int i = 0; i < this.userIds.Count; i++)
				{
					target.userIds.Add(((PrimaryKeyBundle)this.userIds[i]).Clone());
				}
				for (int i = 0; i < this.revocations.Count; i++)
				{
					target.revocations.Add(((RevocableKeyBundle)this.revocations[i]).Clone());
				}
				for (int i = 0; i < this.userAttributes.Count; i++)
				{
					target.userAttributes.Add(((UserAttributeBundle)this.userAttributes[i]).Clone());
				}
			}
			catch (Exception ex)
			{
				throw new EdiException(ex);
			}
		}
		public bool HasUserId(string userId)
		{
			return this.FindUserIdIndex(userId) > -1;
		}
		public bool HasKeyId(string keyId)
		{
			return this.FindKeyIndex(keyId) > -1;
		}
		/// <summary>
		/// Only the primary key receives the passphrase; SetKeyPassphrases also covers subkeys.
		/// </summary>
		public void SetPassphrase(string passphrase)
		{
			if (!this.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			ISigningKey signingKey = (ISigningKey)this.primaryKey;
			signingKey.SetPassphrase(passphrase);
		}
		/// <summary>
		/// Sets the old and new passphrase on the primary and, when asked, on each secret subkey. A
		/// secret subkey with an empty old passphrase and protection algorithm 0 first takes the
		/// primary's protection algorithm, before its new passphrase is set.
		/// </summary>
		public void SetKeyPassphrases(string passphrase, string newPassphrase, bool includeSubKeys)
		{
			if (!this.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			ISigningKey signingKey = (ISigningKey)this.primaryKey;
			signingKey.SetPassphrase(passphrase);
			signingKey.SetNewPassphrase(newPassphrase);
			if (includeSubKeys)
			{
				for (int i = 0; i < this.subKeys.Count; i++)
				{
					SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
					if (subKey.IsSecretKey())
					{
						SecretKeyPacket secretKey = (SecretKeyPacket)subKey.GetPacket();
						secretKey.SetPassphrase(passphrase);
						if (PgpHelpers.IsNullOrEmpty(passphrase) && secretKey.GetProtectionAlgorithm() == 0)
						{
							secretKey.SetProtectionAlgorithm(signingKey.GetProtectionAlgorithm());
						}
						secretKey.SetNewPassphrase(newPassphrase);
					}
				}
			}
		}
		/// <summary>
		/// Adds a new user id signed by signer's primary key. The flags are this ring's combined
		/// key flags and the expiration is the first bundle's GetKeyId value. AddUserId throws
		/// unless flag bit 2 is set. The forced rebuild then refreshes both cached texts.
		/// </summary>
		public void CertifyUserId(PgpKeyRing signer, string passphrase, byte hashAlgorithm, string userId)
		{
			if (signer == null || !signer.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
			this.AddUserId(userId, (ISigningKey)signer.primaryKey, passphrase, this.GetKeyFlags(), hashAlgorithm, bundle.GetKeyId());
			this.BuildUserIdTexts(true);
		}
		/// <summary>
		/// Chooses the subkey algorithm from the primary's algorithm, the requested name and the
		/// flags. A curve id is resolved only for 19, 22 and 18; otherwise -1 is passed on. Only
		/// key generation is wrapped as error 124. The subkey reuses the primary's protection
		/// algorithm, is bound by AddSubKey and, when target is given, a copy is also appended to
		/// target.
		/// </summary>
		public void CreateSubKey(string passphrase, string algorithm, string curve, int keySize, int keyFlags, uint expiration, byte hashAlgorithm, PgpKeyRing target)
		{
			byte primaryAlgorithm = PgpHelpers.ParsePublicKeyAlgorithm(this.GetAlgorithmName());
			byte subKeyAlgorithm = PgpHelpers.ResolveSubkeyAlgorithm(primaryAlgorithm, algorithm, keyFlags);
			int curveId = -1;
			if (subKeyAlgorithm == 19 || subKeyAlgorithm == 22 || subKeyAlgorithm == 18)
			{
				curveId = PgpHelpers.ResolveCurveId(primaryAlgorithm, this.GetFingerprint(), algorithm, curve);
			}
			ISigningKey signingKey = (ISigningKey)this.primaryKey;
			int protection = signingKey.GetProtectionAlgorithm();
			SubkeyBundle subKey;
			try
			{
				subKey = PgpKeyRing.CreateSubKeyPacket(passphrase, protection, subKeyAlgorithm, curveId, keySize, expiration);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				TextBuffer message = new TextBuffer();
				message.SetText("Cannot create subkey. ");
				message.Append(EdiException.DescribeException(ex));
				throw new EdiException(124, message.GetText());
			}
			this.AddSubKey(subKey, (ISigningKey)this.primaryKey, passphrase, keyFlags, hashAlgorithm, expiration);
			if (target != null)
			{
				SubkeyBundle copy = new SubkeyBundle();
				subKey.CopyTo(copy, true);
				target.subKeys.Add(copy);
			}
		}
		/// <summary>
		/// Signer's primary key certifies every user id and subkey of this ring with the given
		/// expiration. Signer must hold a secret key and must not be revoked; this ring's own
		/// revocation state is not checked.
		/// </summary>
		public void ProtectSecretKeys(PgpKeyRing signer, string passphrase, uint expiration)
		{
			if (signer == null || !signer.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			signer.EnsureNotRevoked(0L);
			ISigningKey signingKey = (ISigningKey)signer.primaryKey;
			if (signingKey == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			for (int i = 0; i < this.userIds.Count; i++)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[i];
				bundle.CertifyUserIdentity(signingKey, passphrase, expiration);
			}
			for (int i = 0; i < this.subKeys.Count; i++)
			{
				SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
				subKey.CertifySubkey(signingKey, passphrase, expiration);
			}
		}
		/// <summary>
		/// Fills a one-pass signature packet header: the hash algorithm, the chosen key's
		/// algorithm, type 0 and its key id. An empty or "*" keyId lets FindKey pick a signing key
		/// by usage.
		/// </summary>
		public void WriteSecretKey(byte hashAlgorithm, OnePassSignaturePacket packet, string keyId, int usage)
		{
			if (!this.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			this.EnsureNotRevoked(0L);
			ISigningKey signingKey = (ISigningKey)this.FindKey(keyId, false, true, usage);
			if (signingKey == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			TextBuffer buffer = new TextBuffer();
			packet.SetHashAlgorithm((int)hashAlgorithm);
			packet.SetPublicKeyAlgorithm(signingKey.GetAlgorithm());
			packet.SetSignatureType(0);
			signingKey.WriteKeyId(buffer);
			packet.SetKeyId(buffer.GetBytes(), buffer.GetLength());
		}
		/// <summary>
		/// Goes through the same secret-key, revocation and key lookup checks as WriteSecretKey,
		/// then signs through SignCertification with type 0.
		/// </summary>
		public void WriteSubKeyPacket(IntegerConverter hash, byte hashAlgorithm, string passphrase, SignaturePacket signature, string keyId, int usage, bool textMode)
		{
			if (!this.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			this.EnsureNotRevoked(0L);
			ISigningKey signingKey = (ISigningKey)this.FindKey(keyId, false, true, usage);
			if (signingKey == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			signature.SetSignatureType(0);
			signature.InitializeSubpackets(0);
			signature.SetHashAlgorithm((int)hashAlgorithm);
			signature.SetPublicKeyAlgorithm((int)signingKey.GetAlgorithm());
			signature.SignCertification(signingKey, passphrase, textMode, hash);
		}
		/// <summary>
		/// Revocation is checked at the signature's creation time, so a code 1 or 3 revocation that
		/// IsExpiredAt reports as expired at that time does not block verification. Usage 99 is
		/// neither of FindKey's expiry-checking usages 1 and 2.
		/// </summary>
		public bool VerifyKeySignature(SignaturePacket signature, string keyId, IntegerConverter hash)
		{
			this.EnsureNotRevoked(signature.CreationTime());
			KeyPacket key = this.FindKey(keyId, false, true, 99);
			if (key == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			bool result = signature.VerifyDigest(key, hash);
			return result;
		}
		/// <summary>
		/// Picks an encryption-capable key, copies its id and algorithm into sessionKey and
		/// encrypts with its public key. For algorithm 18 the key's KDF parameters and fingerprint
		/// are passed too; for other algorithms both buffers stay empty. No secret key is required
		/// here.
		/// </summary>
		public void EncryptSecretKey(KeyIdentifier sessionKey, string keyId, int usage)
		{
			this.EnsureNotRevoked(0L);
			KeyPacket key = this.FindKey(keyId, true, false, usage);
			if (key == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			TextBuffer keyIdBuffer = new TextBuffer();
			key.WriteKeyId(keyIdBuffer);
			sessionKey.SetKeyId(keyIdBuffer.GetBytes(), keyIdBuffer.GetLength());
			sessionKey.SetAlgorithm((int)key.GetAlgorithm());
			TextBuffer fingerprint = new TextBuffer();
			TextBuffer kdfParameters = new TextBuffer();
			if (key.GetAlgorithm() == 18)
			{
				kdfParameters.SetBytes(key.GetKdfParameters(), key.GetKdfParametersLength());
				key.WriteFingerprint(fingerprint);
			}
			try
			{
				object publicKey = key.GetPublicKey();
				sessionKey.EncryptSessionKey(publicKey, fingerprint, kdfParameters);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new EdiException(ex, 123, "Cannot encrypt secret key.");
			}
		}
		/// <summary>
		/// The recipient key is found from the first 8 bytes of sessionKey's key id, encoded to
		/// text for FindKey; usage 99 skips expiry checks. Unlocking the private key with
		/// passphrase happens inside the try, so a cryptographic failure there also becomes error
		/// 130.
		/// </summary>
		public void DecryptSecretKey(KeyIdentifier sessionKey, string passphrase)
		{
			if (!this.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			TextBuffer keyId = new TextBuffer();
			PgpHelpers.AppendEncodedBytes(sessionKey.GetKeyId(), 8, keyId);
			this.EnsureNotRevoked(0L);
			ISigningKey signingKey = (ISigningKey)this.FindKey(keyId.GetText(), true, false, 99);
			if (signingKey == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			TextBuffer fingerprint = new TextBuffer();
			TextBuffer kdfParameters = new TextBuffer();
			if (signingKey.GetAlgorithm() == 18)
			{
				kdfParameters.SetBytes(signingKey.GetKdfParameters(), signingKey.GetKdfParametersLength());
				signingKey.WriteFingerprint(fingerprint);
			}
			try
			{
				object privateKey = signingKey.GetPrivateKey(passphrase);
				sessionKey.DecryptSessionKey(privateKey, fingerprint, kdfParameters);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new EdiException(ex, 130, "Cannot decrypt secret key.");
			}
		}
		/// <summary>
		/// Adds a type 16 signature from signer's chosen key over one user id, or over every user
		/// id when userId is "*". An unknown user id throws before any signature is made. Each
		/// signature is appended to its bundle with mode 2.
		/// </summary>
		public void SignUserId(PgpKeyRing signer, string passphrase, byte hashAlgorithm, string userId, string keyId, int usage)
		{
			if (signer == null || !signer.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			signer.EnsureNotRevoked(0L);
			int first = 0;
			int end = 0;
			TextBuffer buffer = new TextBuffer();
			buffer.SetText(userId);
			if (!buffer.EqualsText("*"))
			{
				first = this.FindUserIdIndex(userId);
				if (first <= -1)
				{
					throw new EdiException(508, "No user id.");
				}
				end = first + 1;
			}
			else
			{
				first = 0;
				end = this.userIds.Count;
			}
			signer.EnsureNotRevoked(0L);
			ISigningKey signingKey = (ISigningKey)signer.FindKey(keyId, false, true, usage);
			if (signingKey == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			while (first < end)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[first];
				SignaturePacket signature = new SignaturePacket();
				signature.SetSignatureType(16);
				signature.InitializeSubpackets(16);
				signature.SetHashAlgorithm((int)hashAlgorithm);
				signature.SetPublicKeyAlgorithm((int)signingKey.GetAlgorithm());
				signature.SignAs(signingKey, this.primaryKey, passphrase, (Packet)bundle.GetPrimaryKey());
				bundle.AppendSignature(signature, 2);
				first++;
			}
		}
		/// <summary>
		/// Returns false instead of throwing in these cases: a null signature, a signer revoked at
		/// the signature time, an issuer key id that differs from signer's primary key id, or any
		/// exception from VerifyWithSigner. Only signer's primary key is compared, never its
		/// subkeys.
		/// </summary>
		public bool VerifyCertification(PgpKeyRing signer, SignaturePacket signature, Packet packet)
		{
			bool result;
			if (signature == null)
			{
				result = false;
			}
			else
			{
				try
				{
					signer.EnsureNotRevoked(signature.CreationTime());
				}
				catch (Exception)
				{
					result = false;
					return result;
				}
				TextBuffer keyId = new TextBuffer();
				signer.primaryKey.WriteKeyId(keyId);
				if (!keyId.MatchesBytes(signature.IssuerKeyId(), keyId.GetLength()))
				{
					result = false;
				}
				else
				{
					try
					{
						result = signature.VerifyWithSigner(signer.primaryKey, this.primaryKey, packet);
					}
					catch (Exception)
					{
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Verifies every revocation, then every user-id bundle, then every subkey binding against
		/// the primary key.
		/// </summary>
		public void CommitSignatures()
		{
			if (this.isCopied)
			{
				return;
			}
			for (int i = 0; i < this.revocations.Count; i++)
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[i];
				revocation.VerifyRevocation(this.primaryKey);
			}
			for (int i = 0; i < this.userIds.Count; i++)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[i];
				bundle.VerifyCertification(this.primaryKey);
			}
			for (int i = 0; i < this.subKeys.Count; i++)
			{
				SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
				subKey.VerifySubkeyBinding(this.primaryKey);
			}
		}
		/// <summary>
		/// Revokes the primary key or one subkey of this ring; an already revoked ring throws 139.
		/// A revoker that does not hold keyId in both rings must be registered, found by its
		/// armored fingerprint through HasRevoker. Any index below 1 gives a type 32 signature kept
		/// as a new revocation bundle. A subkey index gives type 40, attached to that subkey.
		/// </summary>
		public void RevokeSubKey(PgpKeyRing revoker, string passphrase, string keyId, byte hashAlgorithm, int reasonCode, string reason, string signingKeyId, int usage)
		{
			if (this.FindRevocationIndex() >= 0)
			{
				throw new EdiException(139, "The key is revoked already.");
			}
			revoker.EnsureNotRevoked(0L);
			if (revoker == null || !revoker.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			if (!revoker.HasKeyId(keyId) || !this.HasKeyId(keyId))
			{
				TextBuffer fingerprint = new TextBuffer();
				revoker.WriteArmoredKey(fingerprint);
				if (!this.HasRevoker(fingerprint.GetText()))
				{
					throw new EdiException(140, "The secret key is not revoker of target key.");
				}
			}
			ISigningKey signingKey = (ISigningKey)revoker.FindKey(signingKeyId, false, true, usage);
			if (signingKey == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			SignaturePacket signature = new SignaturePacket();
			int index = this.FindKeyIndex(keyId);
			bool isSubKey = index >= 1;
			signature.SetSignatureType((!isSubKey) ? 32 : 40);
			signature.InitializeSubpackets((!isSubKey) ? 32 : 40);
			signature.SetHashAlgorithm((int)hashAlgorithm);
			signature.SetPublicKeyAlgorithm((int)signingKey.GetAlgorithm());
			signature.SetRevocationReasonCode(reasonCode);
			signature.SetRevocationReason(reason);
			Packet target = null;
			if (isSubKey)
			{
				SubkeyBundle subKey = (SubkeyBundle)this.subKeys[index - 1];
				target = subKey.GetPacket();
			}
			else
			{
				target = (Packet)this.primaryKey;
			}
			signature.SignAs(signingKey, this.primaryKey, passphrase, target);
			if (isSubKey)
			{
				SubkeyBundle subKey = (SubkeyBundle)this.subKeys[index - 1];
				subKey.AddBindingSignature(signature);
			}
			else
			{
				RevocableKeyBundle revocation = new RevocableKeyBundle();
				revocation.SetPackets(revoker.primaryKey, signature);
				revocation.SetRevocationState(2);
				this.revocations.Add(revocation);
			}
		}
		/// <summary>
		/// Throws 508 for an unknown id, for the primary without an active revocation, or for a
		/// subkey where HasEmbeddedSignature is false. For the primary, the last revocation bundle
		/// decides: if its fingerprint text is one of this ring's ids, only that signature packet
		/// is armored, otherwise the whole ring is exported. Subkey revocations export the whole
		/// ring.
		/// </summary>
		public void WriteRevocationCertificate(string keyId, TextBuffer output)
		{
			int index = this.FindKeyIndex(keyId);
			bool isSubKey = index >= 1;
			SubkeyBundle subKey = null;
			if (isSubKey)
			{
				subKey = (SubkeyBundle)this.subKeys[index - 1];
			}
			if (index < 0 || (!isSubKey && !this.HasActiveRevocation()) || (isSubKey && !subKey.HasEmbeddedSignature()))
			{
				throw new EdiException(508, "Cannot generate revocation cert.");
			}
			bool exportWholeKey = true;
			if (!isSubKey)
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.revocations.Count - 1];
				exportWholeKey = !this.HasKeyId(revocation.GetFingerprintText());
			}
			if (exportWholeKey)
			{
				PgpKeyRing.ExportKey(this, output);
			}
			else
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.revocations.Count - 1];
				ObjectList packets = new ObjectList();
				packets.Add(revocation.GetSignaturePacket());
				ArmorWriter.WritePackets(packets, output);
			}
		}
		/// <summary>
		/// Adds a type 31 signature, marked not revocable, that names the decoded
		/// revokerFingerprint bytes as a revocation key together with the sensitive flag. An empty
		/// fingerprint or one that HasRevoker already finds throws 508.
		/// </summary>
		public void AddRevoker(PgpKeyRing signer, string passphrase, byte hashAlgorithm, string revokerFingerprint, bool sensitive, string keyId, int usage)
		{
			if (signer == null || !signer.HasSecretKey())
			{
				throw new EdiException(508, "No secret key.");
			}
			if (PgpHelpers.IsNullOrEmpty(revokerFingerprint))
			{
				throw new EdiException(508, "Revoker is empty.");
			}
			if (this.HasRevoker(revokerFingerprint))
			{
				throw new EdiException(508, "Revoker already exist.");
			}
			signer.EnsureNotRevoked(0L);
			ISigningKey signingKey = (ISigningKey)signer.FindKey(keyId, false, true, usage);
			if (signingKey == null)
			{
				throw new EdiException(128, PgpHelpers.GetErrorText(128));
			}
			SignaturePacket signature = new SignaturePacket();
			TextBuffer fingerprint = new TextBuffer();
			PgpHelpers.AppendDecodedString(revokerFingerprint, fingerprint);
			signature.SetSignatureType(31);
			signature.InitializeSubpackets(31);
			signature.SetHashAlgorithm((int)hashAlgorithm);
			signature.SetPublicKeyAlgorithm((int)signingKey.GetAlgorithm());
			signature.SetRevocationKeyFingerprint(fingerprint.GetBytes(), fingerprint.GetLength());
			signature.SetRevocationKeySensitive(sensitive);
			signature.SetRevocable(false);
			signature.SignUserId(signingKey, passphrase, (Packet)this.primaryKey);
			RevocableKeyBundle revocation = new RevocableKeyBundle();
			revocation.SetPackets(this.primaryKey, signature);
			revocation.SetRevocationState(2);
			this.revocations.Add(revocation);
		}
		/// <summary>
		/// Compares fingerprint with each revocation bundle's signature text through SameText; null
		/// or empty input gives false.
		/// </summary>
		public bool HasRevoker(string fingerprint)
		{
			bool result;
			if (PgpHelpers.IsNullOrEmpty(fingerprint))
			{
				result = false;
			}
			else
			{
				TextBuffer buffer = new TextBuffer();
				for (int i = 0; i < this.revocations.Count; i++)
				{
					RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[i];
					buffer.SetText(revocation.GetSignatureText());
					if (buffer.SameText(fingerprint))
					{
						result = true;
						return result;
					}
				}
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Takes certificate's first active revocation signature and adds it here as a new bundle.
		/// When this ring holds a secret key, the bundle is paired with a KeyPacket loaded from the
		/// primary's raw data instead of the ISigningKey. The bundle is already in the list when
		/// VerifyRevocation runs.
		/// </summary>
		public void ImportRevocation(PgpKeyRing certificate)
		{
			int index = certificate.FindRevocationIndex();
			if (index < 0)
			{
				throw new EdiException(508, "Not revocation cert key.");
			}
			RevocableKeyBundle source = (RevocableKeyBundle)certificate.revocations[index];
			RevocableKeyBundle revocation = null;
			revocation = new RevocableKeyBundle();
			this.revocations.Add(revocation);
			if (this.HasSecretKey())
			{
				KeyPacket publicKey = new KeyPacket();
				publicKey.Load(this.primaryKey.GetData(), this.primaryKey.GetDataSize());
				revocation.SetPackets(publicKey, source.GetSignaturePacket());
			}
			else
			{
				revocation.SetPackets(this.primaryKey, source.GetSignaturePacket());
			}
			revocation.VerifyRevocation(this.primaryKey);
		}
		/// <summary>
		/// Replaces target's revocations with this ring's bundle references and copies subkey
		/// signatures pairwise by position, so target needs at least as many subkeys, in the same
		/// order.
		/// </summary>
		public void CopySignatureState(PgpKeyRing target)
		{
			ObjectList targetRevocations = target.GetRevocations();
			ObjectList sourceRevocations = this.revocations;
			targetRevocations.Clear();
			for (int i = 0; i < sourceRevocations.Count; i++)
			{
				targetRevocations.Add((RevocableKeyBundle)sourceRevocations[i]);
			}
			ObjectList targetSubKeys = target.GetSubKeys();
			ObjectList sourceSubKeys = this.subKeys;
			for (int i = 0; i < sourceSubKeys.Count; i++)
			{
				SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
				subKey.CopySignaturesTo((SubkeyBundle)targetSubKeys[i]);
			}
		}
		/// <summary>
		/// Without a primary key the value goes to the revocation bundle's SetPassphrase. Otherwise
		/// it goes to the primary's SetPrimaryUserId, which needs the primary to be an ISigningKey.
		/// </summary>
		public void SetPrimaryUserId(string value)
		{
			if (this.IsEmptyKeyRing())
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.FindRevocationIndex()];
				revocation.SetPassphrase(value);
			}
			else
			{
				ISigningKey signingKey = (ISigningKey)this.primaryKey;
				signingKey.SetPrimaryUserId(value);
			}
		}
		/// <summary>
		/// Same branch as SetPrimaryUserId: the revocation bundle serves when the primary key is
		/// missing.
		/// </summary>
		public void WriteUserIdSignature(string value, TextBuffer output)
		{
			if (this.IsEmptyKeyRing())
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.FindRevocationIndex()];
				revocation.WriteProtectedData(value, output);
			}
			else
			{
				this.primaryKey.WriteProtected(value, output);
			}
		}
		public void WriteUserIdPacket(TextBuffer output)
		{
			if (this.IsEmptyKeyRing())
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.FindRevocationIndex()];
				revocation.WriteKeyMaterial(output);
			}
			else
			{
				this.primaryKey.WriteKeyMaterial(output);
			}
		}
		/// <summary>
		/// Applies value as the protection option to the primary and each secret subkey. With
		/// AuthenticatorBase.FipsEnabled, a primary at protection algorithm 3 is moved to 7, and
		/// subkeys are first aligned to the primary's algorithm.
		/// </summary>
		public void SetPreferredUserId(string value)
		{
			ISigningKey signingKey = (ISigningKey)this.primaryKey;
			if (AuthenticatorBase.FipsEnabled && signingKey.GetProtectionAlgorithm() == 3)
			{
				signingKey.SetProtectionAlgorithm(7);
			}
			signingKey.SetProtectionOption(value);
			for (int i = 0; i < this.subKeys.Count; i++)
			{
				SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
				if (subKey.IsSecretKey())
				{
					SecretKeyPacket secretKey = (SecretKeyPacket)subKey.GetPacket();
					if (AuthenticatorBase.FipsEnabled && secretKey.GetProtectionAlgorithm() != signingKey.GetProtectionAlgorithm())
					{
						secretKey.SetProtectionAlgorithm(signingKey.GetProtectionAlgorithm());
					}
					secretKey.SetProtectionOption(value);
				}
			}
		}
		/// <summary>
		/// The new primary is an ISigningKey copied from source's primary, with secret material
		/// from secretKeyFile. Each subkey is rebuilt from the path its source writes through
		/// WriteProtected(folder, ...), which must be absolute or 114 is thrown. User ids,
		/// revocations, attributes and cached texts come from source without Clone. isCopied is set
		/// first so CommitSignatures skips this ring.
		/// </summary>
		public void CopyFromKeyRing(PgpKeyRing source, string secretKeyFile, string folder)
		{
			this.isCopied = true;
			this.primaryKey = new ISigningKey();
			ISigningKey signingKey = (ISigningKey)this.primaryKey;
			signingKey.CopyFrom(source.primaryKey);
			signingKey.LoadSecretKey(secretKeyFile);
			this.subKeys.Clear();
			TextBuffer path = new TextBuffer();
			for (int i = 0; i < source.subKeys.Count; i++)
			{
				SubkeyBundle sourceSubKey = (SubkeyBundle)source.subKeys[i];
				path.Clear();
				sourceSubKey.WriteProtected(folder, path);
				if (!PgpHelpers.IsAbsolutePath(path.GetText()))
				{
					throw new EdiException(114, "Cannot find private key file for subkey");
				}
				SubkeyBundle subKey = null;
				subKey = new SubkeyBundle();
				subKey.InitializeFrom(sourceSubKey, path.GetText());
				this.subKeys.Add(subKey);
			}
			this.userIds.Clear();
			for (int i = 0; i < source.userIds.Count; i++)
			{
				this.userIds.Add(source.userIds[i]);
			}
			this.revocations.Clear();
			for (int i = 0; i < source.revocations.Count; i++)
			{
				this.revocations.Add(source.revocations[i]);
			}
			this.userAttributes.Clear();
			for (int i = 0; i < source.userAttributes.Count; i++)
			{
				this.userAttributes.Add(source.userAttributes[i]);
			}
			this.primaryUserIdText.CopyFrom(source.primaryUserIdText);
			this.otherUserIdsText.CopyFrom(source.otherUserIdsText);
		}
		/// <summary>
		/// HasActiveRevocation, IsEmptyKeyRing and the revocation accessors all rely on this same
		/// first match.
		/// </summary>
		private int FindRevocationIndex()
		{
			for (int i = 0; i < this.revocations.Count; i++)
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[i];
				if (revocation.IsRevocation())
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Requires flag bit 2, else 508, and a ring that is not revoked. Builds a user-id packet,
		/// self-signs it with a type 19 signature carrying flags, hash, expiration and algorithm,
		/// and merges that signature into a new bundle with mode 2 before appending it.
		/// </summary>
		private void AddUserId(string userId, ISigningKey signingKey, string passphrase, int keyFlags, byte hashAlgorithm, uint expiration)
		{
			if ((keyFlags & 2) == 0)
			{
				throw new EdiException(508, "The key cannot be used to signature.");
			}
			this.EnsureNotRevoked(0L);
			UserIdPacket userIdPacket = new UserIdPacket();
			userIdPacket.SetUserId(userId);
			PrimaryKeyBundle bundle = new PrimaryKeyBundle();
			bundle.SetPrimaryKey(userIdPacket);
			SignaturePacket signature = new SignaturePacket();
			signature.SetSignatureType(19);
			signature.InitializeSubpackets(19);
			signature.SetKeyFlags(keyFlags);
			signature.SetHashAlgorithm((int)hashAlgorithm);
			signature.SetKeyExpirationTime(expiration);
			signature.SetPublicKeyAlgorithm((int)signingKey.GetAlgorithm());
			signature.SignUserId(signingKey, passphrase, (Packet)userIdPacket);
			bundle.MergeKeyPacket(signature, 2);
			this.userIds.Add(bundle);
		}
		/// <summary>
		/// Returns the key for keyId and the wanted capability, or null when a named key is unknown
		/// or unsuitable. An empty id or "*" searches instead and throws 128, with the collected
		/// reasons, when nothing fits. Usage 2 wants the newest suitable key that has not expired,
		/// usage 1 rejects expired keys but takes the first fit, and other usages such as 99 ignore
		/// expiry.
		/// </summary>
		private KeyPacket FindKey(string keyId, bool forEncryption, bool forSigning, int usage)
		{
			TextBuffer buffer = new TextBuffer();
			buffer.SetText(keyId);
			PrimaryKeyBundle bundle = null;
			SubkeyBundle subKey = null;
			if (buffer.GetLength() <= 0 || buffer.EqualsText("*"))
			{
				buffer.Clear();
				bundle = (PrimaryKeyBundle)this.userIds[0];
				// Usage 2 turns on both newest-key selection and expiry checks; usage 1 turns on
				// only the expiry checks.
				bool preferNewest = usage == 2;
				bool checkExpiry = preferNewest || usage == 1;
				bool primaryExpired = this.IsExpired();
				KeyPacket found = null;
				// An expired primary blocks usages 1 and 2 outright, even when a valid subkey
				// exists.
				if (checkExpiry && primaryExpired)
				{
					buffer.SetText(PgpHelpers.GetErrorText(128));
					buffer.Append(" The primary key is expired.");
					this.AppendExpirationDetails(buffer);
					throw new EdiException(128, buffer.GetText());
				}
				// The bundle's flags count only when IsKeyEnabled is true; otherwise -1 is passed.
				if (PgpHelpers.IsValidKeyUsage((int)this.primaryKey.GetAlgorithm(), bundle.IsKeyEnabled() ? bundle.GetKeyAlgorithm() : -1, forEncryption, forSigning))
				{
					if (preferNewest)
					{
						if (!primaryExpired)
						{
							found = this.primaryKey;
						}
					}
					else
					{
						// Expired primaries with expiry checks have already thrown, so every call
						// reaching here takes this branch. A signing request returns the primary
						// at once, ahead of any subkey.
						if (!(checkExpiry && primaryExpired))
						{
							if (forSigning)
							{
								return this.primaryKey;
							}
							found = this.primaryKey;
						}
					}
					if (found == null)
					{
						buffer.SetText("The primary key is suitable but expired.");
						this.AppendExpirationDetails(buffer);
					}
				}
				// Subkeys with an embedded signature are passed over. Without preferNewest, the
				// first suitable subkey is returned even when the primary was already found for
				// encryption. With it, the latest creation time wins, starting from the primary:
				// primary 100 and subkeys 200 and 150 give the subkey at 200.
				for (int i = 0; i < this.subKeys.Count; i++)
				{
					subKey = (SubkeyBundle)this.subKeys[i];
					if (!subKey.HasEmbeddedSignature() && PgpHelpers.IsValidKeyUsage(subKey.GetPacketType(), subKey.HasBindingFlag() ? subKey.GetBindingAlgorithm() : -1, forEncryption, forSigning))
					{
						// Expired subkeys only add a message and are skipped.
						if (checkExpiry && subKey.IsExpired())
						{
							buffer.AppendFormat("The subkey %s is expired.", new object[]
							{
								subKey.GetSubkeyArmor()
							});
						}
						else
						{
							if (preferNewest)
							{
								KeyPacket candidate = subKey.GetPacket();
								if (found == null || found.GetCreationTime() < candidate.GetCreationTime())
								{
									found = candidate;
								}
							}
							else
							{
								return subKey.GetPacket();
							}
						}
					}
				}
				if (found == null)
				{
					throw new EdiException(128, PgpHelpers.GetErrorText(128) + " " + buffer.GetText());
				}
				return found;
			}
			// A matching user id selects the primary; otherwise keyId is matched as a suffix of
			// the key ids and fingerprints.
			int index = this.HasUserId(keyId) ? 0 : -1;
			if (index <= -1)
			{
				index = this.FindKeyIndex(keyId);
			}
			if (index == 0)
			{
				// Named lookups pass -1 flags for the primary and check neither the primary nor
				// the subkeys for expiry.
				if (PgpHelpers.IsValidKeyUsage((int)this.primaryKey.GetAlgorithm(), -1, forEncryption, forSigning))
				{
					return this.primaryKey;
				}
			}
			else
			{
				if (index > 0)
				{
					subKey = (SubkeyBundle)this.subKeys[index - 1];
					if (!subKey.HasEmbeddedSignature() && PgpHelpers.IsValidKeyUsage(subKey.GetPacketType(), subKey.HasBindingFlag() ? subKey.GetBindingAlgorithm() : -1, forEncryption, forSigning))
					{
						return subKey.GetPacket();
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Throws 139 while there is an active revocation. The one exception is a non-zero time
		/// with reason code 1 or 3, where it throws only if IsExpiredAt(time) is false. Signing and
		/// encryption paths pass 0, so any active revocation stops them.
		/// </summary>
		private void EnsureNotRevoked(long time)
		{
			if (!this.HasActiveRevocation())
			{
				return;
			}
			int code = this.GetRevocationCode();
			bool revoked = false;
			if (time != 0L && (code == 1 || code == 3))
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)this.revocations[this.FindRevocationIndex()];
				revoked = !revocation.IsExpiredAt(time);
			}
			else
			{
				revoked = true;
			}
			if (revoked)
			{
				throw new EdiException(139, "The key is revoked.");
			}
		}
		/// <summary>
		/// Builds the type 24 binding signature with flags, hash, expiration and the primary's
		/// algorithm. When flag bit 2 or 32 is set, the subkey packet must have tag 7 (the tag cast
		/// to ISigningKey here) and first signs a type 25 back signature over the primary. That
		/// signature is embedded in the binding along with issuer fingerprints. The binding itself
		/// is signed only after these are added.
		/// </summary>
		private void AddSubKey(SubkeyBundle subKey, ISigningKey signingKey, string passphrase, int keyFlags, byte hashAlgorithm, uint expiration)
		{
			SignaturePacket binding = new SignaturePacket();
			binding.SetSignatureType(24);
			binding.InitializeSubpackets(24);
			binding.SetKeyFlags(keyFlags);
			binding.SetHashAlgorithm((int)hashAlgorithm);
			binding.SetKeyExpirationTime(expiration);
			binding.SetPublicKeyAlgorithm((int)signingKey.GetAlgorithm());
			if ((keyFlags & 2) != 0 || (keyFlags & 32) != 0)
			{
				TextBuffer buffer = new TextBuffer();
				KeyPacket packet = subKey.GetPacket();
				if (packet.GetTag() != 7)
				{
					throw new EdiException(128, PgpHelpers.GetErrorText(128));
				}
				ISigningKey subSigningKey = (ISigningKey)packet;
				SignaturePacket backSignature = new SignaturePacket();
				backSignature.SetVersion(subSigningKey.GetVersion());
				backSignature.SetSignatureType(25);
				backSignature.InitializeSubpackets(25);
				backSignature.SetPublicKeyAlgorithm((int)subSigningKey.GetAlgorithm());
				backSignature.SetHashAlgorithm((int)hashAlgorithm);
				buffer.Clear();
				// The back signature's issuer fingerprint comes from the subkey's WritePacket
				// output, while the binding's comes from the primary's fingerprint.
				subKey.WritePacket(buffer);
				backSignature.AddIssuerFingerprint(buffer.GetBytes(), buffer.GetLength());
				backSignature.SignAs(subSigningKey, (KeyPacket)signingKey, passphrase, subSigningKey);
				binding.AddEmbeddedSignature(backSignature.GetData(), backSignature.GetDataLength());
				buffer.Clear();
				signingKey.WriteFingerprint(buffer);
				binding.AddIssuerFingerprint(buffer.GetBytes(), buffer.GetLength());
			}
			binding.SignUserId(signingKey, passphrase, (Packet)subKey.GetPacket());
			subKey.SetBindingSignature(binding);
			this.subKeys.Add(subKey);
		}
		/// <summary>
		/// Skipped when not forced and the primary text is already set. With one user id, its
		/// GetFingerprint text becomes the primary text and the other-ids text stays empty; with
		/// none, both stay cleared.
		/// </summary>
		private void BuildUserIdTexts(bool force)
		{
			if (!force)
			{
				if (this.primaryUserIdText.GetLength() > 0)
				{
					return;
				}
			}
			this.primaryUserIdText.Clear();
			this.otherUserIdsText.Clear();
			if (this.userIds.Count <= 0)
			{
				return;
			}
			if (this.userIds.Count == 1)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
				this.primaryUserIdText.SetText(bundle.GetFingerprint());
			}
			else
			{
				PrimaryKeyBundle primary = null;
				// With several user ids, the newest bundle is chosen. Every other bundle is
				// listed, comma-separated, in the other-ids text.
				for (int i = 0; i < this.userIds.Count; i++)
				{
					// A candidate replaces the current choice only when IsNewerThanBundle is true,
					// so on ties the earlier bundle is kept.
					PrimaryKeyBundle candidate = (PrimaryKeyBundle)this.userIds[i];
					if (primary == null || candidate.IsNewerThanBundle(primary))
					{
						primary = candidate;
					}
				}
				if (primary == null)
				{
					return;
				}
				this.primaryUserIdText.SetText(primary.GetFingerprint());
				for (int i = 0; i < this.userIds.Count; i++)
				{
					PrimaryKeyBundle candidate = (PrimaryKeyBundle)this.userIds[i];
					if (object.ReferenceEquals(candidate, primary))
					{
						continue;
					}
					if (this.otherUserIdsText.GetLength() > 0)
					{
						this.otherUserIdsText.Append(", ");
					}
					this.otherUserIdsText.Append(candidate.GetFingerprint());
				}
			}
		}
		private int FindUserIdIndex(string userId)
		{
			if (PgpHelpers.IsNullOrEmpty(userId))
			{
				return -1;
			}
			TextBuffer address = new TextBuffer();
			address.AppendChar('<');
			address.Append(userId);
			address.AppendChar('>');
			TextBuffer buffer = new TextBuffer();
			buffer.SetText(userId);
			bool isAddress = buffer.IndexOfText("@") > 0;
			for (int i = 0; i < this.userIds.Count; i++)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[i];
				buffer.SetText(bundle.GetFingerprint());
				if (buffer.MatchesText(userId))
				{
					return i;
				}
				if (isAddress && buffer.IndexOfText(address.GetText()) > 0)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Suffix match: keyId matches when the long or the short id text ends with it, so a
		/// trailing part of an id is enough. Returns 0 for the primary, i + 1 for subKeys[i] and -1
		/// for none. The primary is tried first, so a suffix it shares with a subkey resolves to
		/// the primary.
		/// </summary>
		private int FindKeyIndex(string keyId)
		{
			if (PgpHelpers.IsNullOrEmpty(keyId))
			{
				return -1;
			}
			TextBuffer fingerprint = new TextBuffer();
			this.WriteArmoredKey(fingerprint);
			TextBuffer shortId = new TextBuffer();
			this.WriteSelectedKey(shortId, true);
			if (fingerprint.EndsWithText(keyId) || shortId.EndsWithText(keyId))
			{
				return 0;
			}
			for (int i = 0; i < this.subKeys.Count; i++)
			{
				SubkeyBundle subKey = (SubkeyBundle)this.subKeys[i];
				fingerprint.SetText(subKey.GetSubkeyBodyArmor());
				shortId.SetText(subKey.GetSubkeyArmor());
				if (fingerprint.EndsWithText(keyId) || shortId.EndsWithText(keyId))
				{
					return i + 1;
				}
			}
			return -1;
		}
		/// <summary>
		/// Only signature types 24, 25, 40 and 32 are taken; other types are dropped without error.
		/// They attach to the last subkey read, so packet order decides which subkey owns them.
		/// Types 24 and 25 set the binding, while 40 and 32 are added through AddBindingSignature.
		/// </summary>
		private void AddSubKeySignature(SignaturePacket signature)
		{
			if (signature.SignatureType() != 24)
			{
				if (signature.SignatureType() != 25)
				{
					if (signature.SignatureType() != 40)
					{
						if (signature.SignatureType() != 32)
						{
							return;
						}
					}
				}
			}
			if (this.primaryKey == null)
			{
				throw new EdiException(119, "Missing Primary key packet.");
			}
			if (this.subKeys.Count <= 0)
			{
				throw new EdiException(119, "Missing User Id packet.");
			}
			SubkeyBundle subKey = (SubkeyBundle)this.subKeys[this.subKeys.Count - 1];
			if (signature.SignatureType() == 24 || signature.SignatureType() == 25)
			{
				subKey.SetBindingSignature(signature);
			}
			else
			{
				subKey.AddBindingSignature(signature);
			}
		}
		/// <summary>
		/// Types 16 to 19 attach to the last user id read; others are ignored. When the issuer id
		/// equals the first 8 bytes of this ring's key id, the signature is merged into the bundle;
		/// any other issuer's signature is appended.
		/// </summary>
		private void AddUserIdSignature(SignaturePacket signature)
		{
			if (signature.SignatureType() >= 16 && signature.SignatureType() <= 19)
			{
				if (this.primaryKey == null)
				{
					throw new EdiException(119, "Missing Primary key packet.");
				}
				if (this.userIds.Count <= 0)
				{
					throw new EdiException(119, "Missing User Id packet.");
				}
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[this.userIds.Count - 1];
				TextBuffer keyId = new TextBuffer();
				this.primaryKey.WriteKeyId(keyId);
				if (keyId.MatchesBytes(signature.IssuerKeyId(), 8))
				{
					bundle.MergeKeyPacket(signature, 0);
				}
				else
				{
					bundle.AppendSignature(signature, 0);
				}
			}
		}
		/// <summary>
		/// Diagnostic text for FindKey errors. It uses the same span sources and arithmetic as
		/// IsExpired, so the printed "Expired at" value is the exact threshold IsExpired compares
		/// against.
		/// </summary>
		private void AppendExpirationDetails(TextBuffer output)
		{
			output.Append("\nFingerprint: ");
			this.WriteArmoredKey(output);
			long creationTime = this.primaryKey.GetCreationTime();
			output.Append(", CreationTime: ");
			output.AppendLong(creationTime);
			long expirationSeconds = 0L;
			if (this.primaryKey.GetVersion() == 4)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)this.userIds[0];
				expirationSeconds = bundle.GetKeyId();
			}
			else
			{
				if (this.primaryKey.GetVersion() == 3)
				{
					int expireDays = this.primaryKey.GetExpireDays();
					expirationSeconds = PgpHelpers.DaysToSeconds(expireDays);
					output.Append(", KeyExpireDays: ");
					output.AppendInt(expireDays);
				}
			}
			output.Append(", KeyExpirationTime: ");
			output.AppendLong(expirationSeconds);
			output.Append(", Now: ");
			output.AppendLong(PgpHelpers.GetCurrentUnixTime());
			output.Append(", Expired at: ");
			output.AppendLong(creationTime + expirationSeconds * 1000L);
		}
		/// <summary>
		/// States: 0 starts a ring, 1 collects signatures after the primary, 6 handles data that
		/// starts without a primary, 2 and 3 take user ids and their signatures, 4 takes user
		/// attributes and 5 takes subkeys. Setting a state and then decrementing i hands the same
		/// packet to the next state. A ring is added when state 0 starts the next one; the last
		/// ring only if it reached state 2 or later.
		/// </summary>
		public static void ReadKeyRing(byte[] data, int length, ObjectList keyRings, bool skipInvalid, StringList errors)
		{
			if (data == null)
			{
				return;
			}
			if (length <= 0)
			{
				return;
			}
			ObjectList packets = new ObjectList();
			ArmorWriter.ReadPackets(packets, data, length);
			if (packets.Count <= 0)
			{
				return;
			}
			int state = 0;
			PgpKeyRing keyRing = null;
			TextBuffer error = new TextBuffer();
			for (int i = 0; i < packets.Count; i++)
			{
				Packet packet = (Packet)packets[i];
				// Packets with tag 12 are ignored in every state.
				if (packet.GetTag() == 12)
				{
					continue;
				}
				try
				{
					switch (state)
					{
						case 0:
							// Reaching state 0 with a ring in hand means the previous ring is
							// complete.
							if (keyRing != null)
							{
								keyRings.Add(keyRing);
							}
							keyRing = new PgpKeyRing();
							if (packet.GetTag() == 6 || packet.GetTag() == 5)
							{
								keyRing.primaryKey = ((packet.GetTag() == 6) ? new KeyPacket() : new ISigningKey());
								keyRing.primaryKey.Load(packet.GetData(), packet.GetDataLength());
								state = 1;
							}
							else
							{
								// A leading signature starts a ring with a null primary key; its
								// signatures become revocation bundles.
								if (packet.GetTag() == 2)
								{
									state = 6;
									i--;
								}
								else
								{
									error.SetText("Invalid key data. Unexpected packet type.");
									if (!skipInvalid)
									{
										throw new EdiException(117, error.GetText());
									}
								}
							}
							break;
						case 1:
						case 6:
							if (packet.GetTag() == 2)
							{
								RevocableKeyBundle revocation = null;
								revocation = new RevocableKeyBundle();
								revocation.SetPackets(keyRing.primaryKey, (SignaturePacket)packet);
								keyRing.revocations.Add(revocation);
								// A ring without a primary skips user ids entirely and moves to
								// the subkey state after its first signature.
								if (state == 6)
								{
									state = 5;
								}
							}
							else
							{
								state = 2;
								i--;
							}
							break;
						case 2:
						case 3:
							if (packet.GetTag() == 13)
							{
								PrimaryKeyBundle bundle = null;
								bundle = new PrimaryKeyBundle();
								bundle.SetPrimaryKey((UserIdPacket)packet);
								keyRing.userIds.Add(bundle);
								state = 3;
							}
							else
							{
								// State 2 demands a user id first. In state 3, signatures belong
								// to the last user id and any other packet moves on to attributes.
								if (state != 2 && packet.GetTag() == 2)
								{
									keyRing.AddUserIdSignature((SignaturePacket)packet);
								}
								else
								{
									if (state == 2)
									{
										error.SetText("Invalid key data. Expected User Id packet.");
										if (!skipInvalid)
										{
											throw new EdiException(117, error.GetText());
										}
									}
									else
									{
										state = 4;
										i--;
									}
								}
							}
							break;
						case 4:
							if (packet.GetTag() == 17)
							{
								UserAttributeBundle attribute = null;
								attribute = new UserAttributeBundle();
								attribute.SetAttributePacket((AttributePacket)packet);
								keyRing.userAttributes.Add(attribute);
							}
							else
							{
								if (packet.GetTag() == 2)
								{
									// A signature in this state belongs to the last attribute
									// read.
									UserAttributeBundle attribute = (UserAttributeBundle)keyRing.userAttributes[keyRing.userAttributes.Count - 1];
									attribute.AddSignature((SignaturePacket)packet);
								}
								else
								{
									// Another user id goes back to state 3; anything else is
									// treated as the start of the subkeys.
									if (packet.GetTag() == 13)
									{
										state = 3;
										i--;
									}
									else
									{
										state = 5;
										i--;
									}
								}
							}
							break;
						case 5:
							if (packet.GetTag() == 14 || packet.GetTag() == 7)
							{
								SubkeyBundle subKey = null;
								subKey = new SubkeyBundle();
								subKey.SetPacket((KeyPacket)packet);
								keyRing.subKeys.Add(subKey);
							}
							else
							{
								if (packet.GetTag() == 2)
								{
									keyRing.AddSubKeySignature((SignaturePacket)packet);
								}
								else
								{
									// A packet that is neither a subkey nor a signature ends this
									// ring and is reprocessed in state 0.
									state = 0;
									i--;
								}
							}
							break;
					}
				}
				catch (EdiException ex)
				{
					// Without skipInvalid, any error aborts the whole read; with it, the message
					// is kept for recovery below.
					if (!skipInvalid)
					{
						throw;
					}
					error.Append(ex.GetMessageText());
				}
				// Recovery: in state 0 the offending packet is stepped over first. Then i moves
				// ahead to the next tag 6 or 5 packet and backs up one, so the loop's increment
				// lands on it. The broken ring is reported and dropped only if such a packet was
				// found; otherwise the final checks handle it.
				if (skipInvalid && error.GetLength() > 0)
				{
					i += (state == 0) ? 1 : 0;
					while (i < packets.Count)
					{
						packet = (Packet)packets[i];
						if (packet.GetTag() == 6 || packet.GetTag() == 5)
						{
							i--;
							break;
						}
						i++;
					}
					if (i != packets.Count)
					{
						PgpKeyRing.ReportLoadError(keyRing, error.GetText(), errors);
						if (keyRing != null)
						{
							keyRing = null;
						}
					}
					state = 0;
					error.Clear();
				}
			}
			// Empty or null input and an empty packet list returned earlier without adding or
			// reporting anything.
			if (keyRing != null && state >= 2)
			{
				keyRings.Add(keyRing);
				return;
			}
			// A trailing ring that stopped before state 2 is reported when skipInvalid is set, and
			// thrown as 117 otherwise.
			if (skipInvalid)
			{
				PgpKeyRing.ReportLoadError(keyRing, "Invalid key data.", errors);
				return;
			}
			throw new EdiException(117, "Invalid key data.");
		}
		public static void ExportKey(PgpKeyRing keyRing, TextBuffer output)
		{
			ObjectList packets = new ObjectList();
			PgpKeyRing.CollectPackets(keyRing, true, packets);
			ArmorWriter.WritePackets(packets, output);
		}
		public static void ExportKeys(ObjectList keyRings, TextBuffer output)
		{
			if (keyRings == null)
			{
				return;
			}
			if (keyRings.Count <= 0)
			{
				return;
			}
			ObjectList packets = new ObjectList();
			for (int i = 0; i < keyRings.Count; i++)
			{
				PgpKeyRing.CollectPackets((PgpKeyRing)keyRings[i], true, packets);
			}
			ArmorWriter.WritePackets(packets, output);
		}
		/// <summary>
		/// Flattens a ring in the order primary, revocation signatures, each user id with its
		/// packets, each attribute with its signatures, then each subkey with its signatures, which
		/// is the order ReadKeyRing reads. validate requires a primary and at least one user id;
		/// without it, a null primary is added as is.
		/// </summary>
		public static void CollectPackets(PgpKeyRing keyRing, bool validate, ObjectList packets)
		{
			if (validate && keyRing.primaryKey == null)
			{
				throw new EdiException(118, "Invalid key structure. Key must has primary key packet.");
			}
			packets.Add(keyRing.primaryKey);
			for (int i = 0; i < keyRing.revocations.Count; i++)
			{
				RevocableKeyBundle revocation = (RevocableKeyBundle)keyRing.revocations[i];
				packets.Add(revocation.GetSignaturePacket());
			}
			if (validate)
			{
				if (keyRing.userIds.Count <= 0)
				{
					throw new EdiException(118, "Invalid key structure. Key must has one user id packet at least.");
				}
			}
			for (int i = 0; i < keyRing.userIds.Count; i++)
			{
				PrimaryKeyBundle bundle = (PrimaryKeyBundle)keyRing.userIds[i];
				packets.Add(bundle.GetPrimaryKey());
				bundle.CollectPackets(packets);
			}
			for (int i = 0; i < keyRing.userAttributes.Count; i++)
			{
				UserAttributeBundle attribute = (UserAttributeBundle)keyRing.userAttributes[i];
				packets.Add(attribute.GetAttributePacket());
				attribute.CollectSignatures(packets);
			}
			for (int i = 0; i < keyRing.subKeys.Count; i++)
			{
				SubkeyBundle subKey = (SubkeyBundle)keyRing.subKeys[i];
				packets.Add(subKey.GetPacket());
				subKey.CollectSignatures(packets);
			}
		}
		/// <summary>
		/// Builds a new primary signing key from algorithm, size and curve: version 3 when legacy,
		/// with the expiration converted to days, otherwise version 4. For algorithms 17, 19, 22,
		/// or 1 with separateEncryptionKey, flag bits 4 and 8 move to a new subkey. The user id
		/// gets keyFlags &amp; -13 and the subkey gets keyFlags &amp; 12, so 15 gives 3 and 12.
		/// Otherwise the user id carries all flags and no subkey is made.
		/// </summary>
		public static PgpKeyRing CreateKeyRing(string userId, string passphrase, int keyFlags, byte hashAlgorithm, byte protection, byte algorithm, int curve, byte subKeyAlgorithm, int subKeyCurve, int keySize, int subKeySize, uint expiration, bool legacy, bool separateEncryptionKey)
		{
			PgpKeyRing keyRing = new PgpKeyRing();
			keyRing.primaryKey = new ISigningKey();
			object keyAlgorithm = null;
			keyAlgorithm = PgpHelpers.CreatePublicKeyAlgorithm((int)algorithm, keySize, curve);
			((ISigningKey)keyRing.primaryKey).SetKeyAlgorithm(keyAlgorithm);
			((ISigningKey)keyRing.primaryKey).SetProtectionAlgorithm(protection);
			((ISigningKey)keyRing.primaryKey).SetVersion((!legacy) ? 4 : 3);
			if (legacy)
			{
				((KeyPacket)keyRing.primaryKey).SetExpireDays(PgpHelpers.SecondsToDays(expiration));
			}
			// A curve id is stored only for algorithms 19 and 22; the subkey path passes its own
			// curve separately.
			if (algorithm == 19 || algorithm == 22)
			{
				((ISigningKey)keyRing.primaryKey).SetCurveId(curve);
			}
			((ISigningKey)keyRing.primaryKey).SetNewPassphrase(passphrase);
			bool createSubKey = false;
			if (algorithm == 17 || algorithm == 19 || algorithm == 22 || (algorithm == 1 && separateEncryptionKey))
			{
				createSubKey = (keyFlags & 4) != 0 || (keyFlags & 8) != 0;
			}
			if (createSubKey)
			{
				keyRing.AddUserId(userId, (ISigningKey)keyRing.primaryKey, passphrase, keyFlags & -13, hashAlgorithm, expiration);
				SubkeyBundle subKey = PgpKeyRing.CreateSubKeyPacket(passphrase, (int)protection, subKeyAlgorithm, subKeyCurve, subKeySize, expiration);
				keyRing.AddSubKey(subKey, (ISigningKey)keyRing.primaryKey, passphrase, keyFlags & 12, hashAlgorithm, expiration);
			}
			else
			{
				keyRing.AddUserId(userId, (ISigningKey)keyRing.primaryKey, passphrase, keyFlags, hashAlgorithm, expiration);
			}
			return keyRing;
		}
		/// <summary>
		/// The new subkey bundle holds a freshly generated secret key protected with passphrase; it
		/// is not yet bound or added to any ring.
		/// </summary>
		public static SubkeyBundle CreateSubKeyPacket(string passphrase, int protection, byte algorithm, int curve, int keySize, uint expiration)
		{
			object keyAlgorithm = null;
			SubkeyBundle subKey = new SubkeyBundle();
			keyAlgorithm = PgpHelpers.CreatePublicKeyAlgorithm((int)algorithm, keySize, curve);
			subKey.InitializeSecretKey(curve, keyAlgorithm, algorithm, protection, expiration, passphrase);
			return subKey;
		}
		/// <summary>
		/// Builds "Failed to load key. " plus the message and, when it can be written, the ring's
		/// short id. Exceptions while writing the id are swallowed so that a half-built ring can
		/// still be reported.
		/// </summary>
		private static void ReportLoadError(PgpKeyRing keyRing, string message, StringList errors)
		{
			TextBuffer keyId = new TextBuffer();
			TextBuffer text = new TextBuffer();
			if (keyRing != null)
			{
				if (!keyRing.IsPrimaryMissing())
				{
					try
					{
						keyRing.WriteSelectedKey(keyId, true);
					}
					catch (Exception)
					{
					}
				}
			}
			text.SetText("Failed to load key. ");
			text.Append(message);
			if (keyId.GetLength() > 0)
			{
				text.Append(" Key Id: ");
				text.AppendText(keyId.GetText(), keyId.GetLength());
			}
			errors.AddText(text.GetText(), text.GetLength());
		}
	}
}
