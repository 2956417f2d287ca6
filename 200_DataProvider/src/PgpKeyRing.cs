/*
 * Builds and uses a key ring made of one primary key packet, its revocations, user ids with
 * certifications, user attributes and subkeys with their signatures, and picks keys from it for
 * signing, verifying and encrypting or decrypting session keys. ParseKeyRings turns a flat packet
 * list into rings with a small state machine, and GetPackets flattens a ring back in the same
 * order. Callers that use a key first call CheckRevoked and then SelectKey. FindUserId and
 * FindKeyIndex resolve identifiers, where index 0 means the primary key and n means subkeys[n-1].
 * PgpKeyRingLoader only stores raw data, a source text and a mode.
 */
using System;

namespace DataProvider
{
	internal sealed class PgpKeyRing : BaseComponent
	{
		/// <summary>
		/// Null for an empty ring or for one parsed from a leading revocation without a key packet.
		/// Many members dereference it without checking, so they need a primary key to be present.
		/// </summary>
		private PublicKeyPacket primaryKey;

		private ItemList subkeys = new ItemList();

		private ItemList userIds = new ItemList();

		private ItemList revocations = new ItemList();

		private ItemList userAttributes = new ItemList();

		/// <summary>
		/// Cache filled by BuildUserIdLists; a non-empty value counts as current unless a rebuild
		/// is asked for.
		/// </summary>
		private TextBuilder primaryUserId = new TextBuilder();

		private TextBuilder otherUserIds = new TextBuilder();

		/// <summary>
		/// Set by CopyFromSecret; while true, AttachPrimaryKey returns at once.
		/// </summary>
		private bool copiedFromSecret;

		internal static byte[] scratchBytes;

		public PgpKeyRing()
		{
			primaryKey = null;
			copiedFromSecret = false;
		}

		public bool IsSecretKey()
		{
			return primaryKey != null && primaryKey.GetText() == 5;
		}

		public bool IsEmpty()
		{
			return primaryKey == null;
		}

		/// <summary>
		/// Needs a primary key, and for version 4 at least one user id, because the validity span
		/// comes from userIds[0]. Version 3 stores whole days, which are converted to seconds. Any
		/// other version keeps a span of 0 and so never expires.
		/// </summary>
		public bool IsExpired()
		{
			long creationTime = primaryKey.IsSubpacket();
			long validSeconds = 0L;
			if (primaryKey.GetVersion() == 4)
			{
				UserIdentity userIdentity = (UserIdentity)userIds[0];
				validSeconds = userIdentity.GetCreationTime();
			}
			else if (primaryKey.GetVersion() == 3)
			{
				int expireDays = primaryKey.GetExpirationDays();
				validSeconds = PgpUtility.DaysToSeconds(expireDays);
			}
			if (validSeconds == 0L)
			{
				return false;
			}
			// Seconds are scaled by 1000 to match creationTime and the current timestamp. For
			// example, creationTime 1,000,000 and a span of 86,400 give a limit of 87,400,000, so
			// any later timestamp counts as expired.
			return PgpUtility.GetUnixTimestamp() > creationTime + validSeconds * 1000;
		}

		/// <summary>
		/// Uses FindKeyIndex numbering: 0 checks the primary, n checks subkeys[n-1]. An unknown or
		/// blank id returns false rather than throwing.
		/// </summary>
		public bool IsExpiredById(string keyId)
		{
			int index = FindKeyIndex(keyId);
			if (index == 0)
			{
				return IsExpired();
			}
			if (index > 0)
			{
				PgpKey key = (PgpKey)subkeys[index - 1];
				return key.IsExpired();
			}
			return false;
		}

		/// <summary>
		/// True only for a ring with no primary packet that still holds a revocation for which
		/// IsKeyRevocation is true, which is what ParseKeyRings produces when a ring starts with a
		/// signature packet.
		/// </summary>
		public bool IsSubkeyOnly()
		{
			return primaryKey == null && FindKeyRevocation() >= 0;
		}

		public void Export(TextBuilder output)
		{
			ExportWithOptions(output, encode: true);
		}

		/// <summary>
		/// A revocation-only ring has no primary to fingerprint, so output comes from
		/// ExportPrimary. Otherwise the fingerprint is written either directly or through
		/// AppendEncodedBytes.
		/// </summary>
		public void ExportWithOptions(TextBuilder output, bool encode)
		{
			TextBuilder buffer = new TextBuilder();
			if (IsSubkeyOnly())
			{
				ExportPrimary(output, encode);
				return;
			}
			if (encode)
			{
				primaryKey.WriteFingerprint(buffer);
				PgpUtility.AppendEncodedBytes(buffer.GetBytes(), buffer.Length(), output);
			}
			else
			{
				primaryKey.WriteFingerprint(output);
			}
		}

		/// <summary>
		/// FindKeyIndex and ReportLoadError call this with encode set to produce the text that
		/// identifiers are matched against. For a revocation-only ring it takes its text from the
		/// first key revocation instead of the primary.
		/// </summary>
		public void ExportPrimary(TextBuilder output, bool encode)
		{
			TextBuilder buffer = new TextBuilder();
			if (IsSubkeyOnly())
			{
				PgpRevocation revocation = (PgpRevocation)revocations[FindKeyRevocation()];
				if (encode)
				{
					output.Append(revocation.IsEnabled());
				}
				else
				{
					revocation.WriteSignatureHash(output);
				}
			}
			else if (encode)
			{
				primaryKey.WriteKeyId(buffer);
				PgpUtility.AppendEncodedBytes(buffer.GetBytes(), buffer.Length(), output);
			}
			else
			{
				primaryKey.WriteKeyId(output);
			}
		}

		public string GetAlgorithmName()
		{
			if (primaryKey.GetVersion() <= 3)
			{
				return PgpUtility.GetPublicKeyName(255);
			}
			return PgpUtility.GetPublicKeyName(primaryKey.BuildBytes());
		}

		/// <summary>
		/// Algorithms 19 and 22 take their size from the curve id. For the rest, BeginRead is
		/// multiplied by 8, so a value of 256 gives 2048.
		/// </summary>
		public int GetIsDirectory()
		{
			if (primaryKey.BuildBytes() == 19 || primaryKey.BuildBytes() == 22)
			{
				return PgpUtility.GetCurveBits(primaryKey.GetCurveId());
			}
			return primaryKey.BeginRead() * 8;
		}

		/// <summary>
		/// ORs the first user id's value with each subkey's value. For example, 0x03 from the user
		/// id and 0x0C from one subkey give 0x0F.
		/// </summary>
		public int GetKeyFlags(bool includeSubkeys)
		{
			UserIdentity userIdentity = (UserIdentity)userIds[0];
			int flags = userIdentity.GetKeyType();
			if (includeSubkeys)
			{
				for (int index = 0; index < subkeys.Count; index++)
				{
					PgpKey key = (PgpKey)subkeys[index];
					flags |= key.GetIsDirectory();
				}
			}
			return flags;
		}

		public int GetPrimaryUserIdFlags()
		{
			UserIdentity userIdentity = (UserIdentity)userIds[0];
			return userIdentity.GetHashAlgorithm();
		}

		/// <summary>
		/// Reads the cache without forcing a rebuild, so changes to userIds after the first call
		/// show up only if the cached text is empty.
		/// </summary>
		public void AppendPrimaryUserId(TextBuilder output)
		{
			BuildUserIdLists(rebuild: false);
			output.AppendRange(primaryUserId.ToText(), primaryUserId.Length());
		}

		public void WriteUserIdPacket(TextBuilder output)
		{
			UserIdentity userIdentity = (UserIdentity)userIds[0];
			userIdentity.WriteFingerprint(output);
		}

		public void WriteUserIdTrust(TextBuilder output)
		{
			UserIdentity userIdentity = (UserIdentity)userIds[0];
			userIdentity.WriteKeyBody(output);
		}

		public void WriteUserIdData(TextBuilder output)
		{
			UserIdentity userIdentity = (UserIdentity)userIds[0];
			userIdentity.WriteOidMarker(output);
		}

		/// <summary>
		/// Lists the key ids of revocations that are not key revocations, each trimmed. The comma
		/// test looks at output's own length, so text already in output also gets a separator
		/// before the first id.
		/// </summary>
		public void AppendSubkeyIds(TextBuilder output)
		{
			TextBuilder buffer = new TextBuilder();
			for (int index = 0; index < revocations.Count; index++)
			{
				PgpRevocation revocation = (PgpRevocation)revocations[index];
				if (!revocation.IsKeyRevocation())
				{
					if (output.Length() > 0)
					{
						output.Append(", ");
					}
					buffer.Assign(revocation.GetRevocationKeyId());
					PgpUtility.TrimBuffer(buffer);
					output.Append(buffer.ToText());
				}
			}
		}

		public bool HasValidSubkey()
		{
			return FindKeyRevocation() >= 0;
		}

		/// <summary>
		/// Returns 0 when there is no key revocation. CheckRevoked reads this value as the reason
		/// code.
		/// </summary>
		public int GetValidSubkeyValue()
		{
			if (!HasValidSubkey())
			{
				return 0;
			}
			PgpRevocation revocation = (PgpRevocation)revocations[FindKeyRevocation()];
			return revocation.GetHashAlgorithm();
		}

		/// <summary>
		/// Output is cleared first, so it stays empty when the ring has no key revocation.
		/// </summary>
		public void WriteValidSubkey(TextBuilder output)
		{
			output.Clear();
			if (HasValidSubkey())
			{
				PgpRevocation revocation = (PgpRevocation)revocations[FindKeyRevocation()];
				revocation.WriteSignatureData(output);
			}
		}

		/// <summary>
		/// Deep-copies every list through Clone or CopyTo. The target's lists are appended to, not
		/// cleared, and its primary is always built as a PublicKeyPacket whatever the source type
		/// is. Any failure is rethrown wrapped in an ArchiveException.
		/// </summary>
		public void CopyTo(PgpKeyRing target)
		{
			target.primaryKey = new PublicKeyPacket();
			target.primaryKey.AppendBytes(((PacketBase)primaryKey).BuildBytes(), primaryKey.GetHeaderLength());
			try
			{
				for (int index = 0; index < subkeys.Count; index++)
				{
					PgpKey key = (PgpKey)subkeys[index];
					PgpKey copy = new PgpKey();
					key.CopyTo(copy, true);
					target.subkeys.Add(copy);
				}
				for (int index = 0; index < userIds.Count; index++)
				{
					target.userIds.Add(((UserIdentity)userIds[index]).Clone());
				}
				for (int index = 0; index < revocations.Count; index++)
				{
					target.revocations.Add(((PgpRevocation)revocations[index]).Clone());
				}
				for (int index = 0; index < userAttributes.Count; index++)
				{
					target.userAttributes.Add(((PgpUserIdentity)userAttributes[index]).Clone());
				}
			}
			catch (Exception inner)
			{
				throw new ArchiveException(inner);
			}
		}

		public bool HasUserId(string userId)
		{
			return FindUserId(userId) > -1;
		}

		public bool HasSubkey(string keyId)
		{
			return FindKeyIndex(keyId) > -1;
		}

		/// <summary>
		/// Requires the primary to be a secret key packet (tag 5), otherwise it throws 508.
		/// </summary>
		public void SetSecretKeyPassword(string password)
		{
			if (!IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
			secretKey.UnprotectSecretKey(password);
		}

		/// <summary>
		/// Fills only the header fields of the packet (algorithms, flags 0 and key id) from the key
		/// SelectKey picks for signing use. The revocation check uses time 0, so any key revocation
		/// blocks it.
		/// </summary>
		public void WriteEncryptedSessionKey(byte symmetricAlgorithm, CodecType4 packet, string keyId, int usage)
		{
			if (!IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			CheckRevoked(0L);
			SecretKeyPacket secretKey = (SecretKeyPacket)SelectKey(keyId, false, true, usage);
			if (secretKey == null)
			{
				throw new ArchiveException(128, PgpUtility.GetErrorMessage(128));
			}
			TextBuilder buffer = new TextBuilder();
			packet.SetSymmetricAlgorithm((int)symmetricAlgorithm);
			packet.SetPublicKeyAlgorithm(secretKey.BuildBytes());
			packet.SetFlags(0);
			secretKey.WriteKeyId(buffer);
			packet.SetKeyId(buffer.GetBytes(), buffer.Length());
		}

		/// <summary>
		/// The order matters: the signature's hash and key algorithms are set before Sign runs with
		/// the selected secret key.
		/// </summary>
		public void BeginSignature(CryptoFacade crypto, byte hashAlgorithm, string data, SignaturePacket signature, string keyId, int usage, bool textMode)
		{
			if (!IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			CheckRevoked(0L);
			SecretKeyPacket secretKey = (SecretKeyPacket)SelectKey(keyId, false, true, usage);
			if (secretKey == null)
			{
				throw new ArchiveException(128, PgpUtility.GetErrorMessage(128));
			}
			signature.ReadNumber(0);
			signature.AddDefaultSubpackets(0);
			signature.SetHashAlgorithm((int)hashAlgorithm);
			signature.SetPublicKeyAlgorithm(secretKey.BuildBytes());
			signature.Sign(secretKey, data, textMode, crypto);
		}

		/// <summary>
		/// Passes the signature's creation time to CheckRevoked, so a revocation with reason 1 or 3
		/// created after the signature still lets it verify. Usage 99 is neither 1 nor 2, so
		/// SelectKey skips expiry checks here.
		/// </summary>
		public bool VerifySignature(SignaturePacket signature, string keyId, CryptoFacade crypto)
		{
			CheckRevoked(signature.GetCreationTime());
			PublicKeyPacket key = SelectKey(keyId, false, true, 99);
			if (key == null)
			{
				throw new ArchiveException(128, PgpUtility.GetErrorMessage(128));
			}
			if (signature.VerifyKeySignature(key, crypto))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Selects a key for encryption, stamps its key id and algorithm into the packet, then
		/// encrypts the session key with its public parameters. A cryptographic failure becomes
		/// error 123.
		/// </summary>
		public void EncryptSecretKey(PublicKeyEncryptedSessionKeyPacket packet, string keyId, int usage)
		{
			CheckRevoked(0L);
			PublicKeyPacket key = SelectKey(keyId, true, false, usage);
			if (key == null)
			{
				throw new ArchiveException(128, PgpUtility.GetErrorMessage(128));
			}
			TextBuilder keyIdBuffer = new TextBuilder();
			key.WriteKeyId(keyIdBuffer);
			packet.SetKeyId(keyIdBuffer.GetBytes(), keyIdBuffer.Length());
			packet.SetPublicKeyAlgorithm(key.BuildBytes());
			TextBuilder fingerprint = new TextBuilder();
			TextBuilder kdfParams = new TextBuilder();
			// Only algorithm 18 passes KDF parameters and the key fingerprint; for other
			// algorithms both builders stay empty.
			if (key.BuildBytes() == 18)
			{
				kdfParams.Assign(key.GetKdfParams(), key.GetKdfParamsLength());
				key.WriteFingerprint(fingerprint);
			}
			try
			{
				object keyParameters = key.CreatePublicKeyParameters();
				packet.EncryptSessionKey(keyParameters, fingerprint, kdfParams);
			}
			catch (System.Security.Cryptography.CryptographicException inner)
			{
				throw new ArchiveException(inner, 123, "Cannot encrypt secret key.");
			}
		}

		/// <summary>
		/// Mirrors EncryptSecretKey on the receiving side: the recipient is found from the packet's
		/// key id, and the secret parameters are unlocked with the password.
		/// </summary>
		public void DecryptSecretKey(PublicKeyEncryptedSessionKeyPacket packet, string password)
		{
			if (!IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			TextBuilder keyIdBuffer = new TextBuilder();
			// The first 8 bytes from the packet are encoded to text so that FindKeyIndex can match
			// them like a key id string.
			PgpUtility.AppendEncodedBytes(packet.BeginWrite(), 8, keyIdBuffer);
			CheckRevoked(0L);
			SecretKeyPacket secretKey = (SecretKeyPacket)SelectKey(keyIdBuffer.ToText(), true, false, 99);
			if (secretKey == null)
			{
				throw new ArchiveException(128, PgpUtility.GetErrorMessage(128));
			}
			TextBuilder fingerprint = new TextBuilder();
			TextBuilder kdfParams = new TextBuilder();
			if (secretKey.BuildBytes() == 18)
			{
				kdfParams.Assign(secretKey.GetKdfParams(), secretKey.GetKdfParamsLength());
				secretKey.WriteFingerprint(fingerprint);
			}
			try
			{
				object keyParameters = secretKey.ExportKeyParameters(password);
				packet.DecryptSessionKey(keyParameters, fingerprint, kdfParams);
			}
			catch (System.Security.Cryptography.CryptographicException inner)
			{
				throw new ArchiveException(inner, 130, "Cannot decrypt secret key.");
			}
		}

		/// <summary>
		/// Checks revocations first, then user ids, then subkeys, each against the primary. It
		/// needs a primary key unless the ring came from CopyFromSecret.
		/// </summary>
		public void AttachPrimaryKey()
		{
			if (copiedFromSecret)
			{
				return;
			}
			for (int index = 0; index < revocations.Count; index++)
			{
				PgpRevocation revocation = (PgpRevocation)revocations[index];
				revocation.ValidateRevocation(primaryKey);
			}
			for (int index = 0; index < userIds.Count; index++)
			{
				UserIdentity userIdentity = (UserIdentity)userIds[index];
				userIdentity.VerifyUserId(primaryKey);
			}
			for (int index = 0; index < subkeys.Count; index++)
			{
				PgpKey key = (PgpKey)subkeys[index];
				key.ApplyBindingSignatures(primaryKey);
			}
		}

		public void WriteSignedData(string path, TextBuilder output)
		{
			if (IsSubkeyOnly())
			{
				PgpRevocation revocation = (PgpRevocation)revocations[FindKeyRevocation()];
				revocation.AddRevocationUserId(path, output);
			}
			else
			{
				primaryKey.WriteKeyFile(path, output);
			}
		}

		/// <summary>
		/// Rebuilds this ring as a secret copy of source. The primary is a new SecretKeyPacket
		/// filled from source's primary and secretKeyText, and each subkey is copied with a
		/// resolved key file path. User ids, revocations and attributes are added as the same
		/// objects that source holds, not clones.
		/// </summary>
		public void CopyFromSecret(PgpKeyRing source, string secretKeyText, string keyPath)
		{
			copiedFromSecret = true;
			primaryKey = new SecretKeyPacket();
			SecretKeyPacket secretKey = (SecretKeyPacket)primaryKey;
			secretKey.CopyFrom(source.primaryKey);
			secretKey.LoadFromString(secretKeyText);
			subkeys.Clear();
			TextBuilder buffer = new TextBuilder();
			for (int index = 0; index < source.subkeys.Count; index++)
			{
				PgpKey key = (PgpKey)source.subkeys[index];
				buffer.Clear();
				key.AddUserId(keyPath, buffer);
				// A subkey whose resolved path is not absolute aborts the whole copy with 114,
				// leaving this ring partly filled.
				if (!PgpUtility.IsAbsolutePath(buffer.ToText()))
				{
					throw new ArchiveException(114, "Cannot find private key file for subkey");
				}
				PgpKey copy = null;
				copy = new PgpKey();
				copy.CopyWithUserId(key, buffer.ToText());
				subkeys.Add(copy);
			}
			userIds.Clear();
			for (int index = 0; index < source.userIds.Count; index++)
			{
				userIds.Add(source.userIds[index]);
			}
			revocations.Clear();
			for (int index = 0; index < source.revocations.Count; index++)
			{
				revocations.Add(source.revocations[index]);
			}
			userAttributes.Clear();
			for (int index = 0; index < source.userAttributes.Count; index++)
			{
				userAttributes.Add(source.userAttributes[index]);
			}
			primaryUserId.CopyFrom(source.primaryUserId);
			otherUserIds.CopyFrom(source.otherUserIds);
		}

		/// <summary>
		/// Returns the index of the first revocation for which IsKeyRevocation is true, or -1.
		/// Several members treat a non-negative result as meaning the ring is revoked.
		/// </summary>
		private int FindKeyRevocation()
		{
			for (int index = 0; index < revocations.Count; index++)
			{
				PgpRevocation revocation = (PgpRevocation)revocations[index];
				if (revocation.IsKeyRevocation())
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the key packet for keyId, or null when nothing matches or is usable. A blank id
		/// or "*" runs automatic selection. Usage 1 or 2 adds expiry checks, and usage 2 prefers
		/// the subkey with the largest IsSubpacket value.
		/// </summary>
		private PublicKeyPacket SelectKey(string keyId, bool forEncryption, bool forSigning, int usage)
		{
			TextBuilder buffer = new TextBuilder();
			buffer.Assign(keyId);
			UserIdentity userIdentity = null;
			PgpKey key = null;
			// In the automatic path, buffer collects the reasons each candidate was rejected, and
			// they end up in the final error message.
			if (buffer.Length() <= 0 || buffer.IsText("*"))
			{
				buffer.Clear();
				userIdentity = (UserIdentity)userIds[0];
				bool checkExpiry = usage == 2 || usage == 1;
				bool expired = IsExpired();
				PublicKeyPacket selected = null;
				// With usage 1 or 2, an expired primary fails at once, even if a subkey would
				// still be usable.
				if (checkExpiry && expired)
				{
					buffer.Assign(PgpUtility.GetErrorMessage(128));
					buffer.Append(" The primary key is expired.");
					AppendExpiryDetails(buffer);
					throw new ArchiveException(128, buffer.ToText());
				}
				// The primary's own flags are passed only when the first user id's IsRevoked is
				// true; otherwise -1 is passed.
				if (PgpUtility.IsKeyUsageValid(primaryKey.BuildBytes(), userIdentity.IsRevoked() ? userIdentity.GetKeyType() : (-1), forEncryption, forSigning))
				{
					if (usage == 2)
					{
						if (!expired)
						{
							selected = primaryKey;
						}
					}
					else if (!checkExpiry || !expired)
					{
						// For signing, a usable primary wins at once. For encryption it is only a
						// fallback, because the subkey loop below returns the first usable subkey.
						if (forSigning)
						{
							return primaryKey;
						}
						selected = primaryKey;
					}
					if (selected == null)
					{
						buffer.Assign("The primary key is suitable but expired.");
						AppendExpiryDetails(buffer);
					}
				}
				for (int index = 0; index < subkeys.Count; index++)
				{
					key = (PgpKey)subkeys[index];
					if (key.HasSubkeyRevoked() || !PgpUtility.IsKeyUsageValid(key.GetKeyLength(), key.HasPrimaryFlag() ? key.GetIsDirectory() : (-1), forEncryption, forSigning))
					{
						continue;
					}
					if (checkExpiry && key.IsExpired())
					{
						buffer.AppendFormat("The subkey %s is expired.", key.GetFingerprint());
					}
					else if (usage == 2)
					{
						PublicKeyPacket candidate = key.GetKeyPacket();
						// A candidate replaces the current choice only when its value is strictly
						// larger. For example, with the primary at 100, subkey A at 200 and subkey
						// B at 150, A is chosen, and a tie keeps the earlier key.
						if (selected == null || (selected != null && !(selected.IsSubpacket() >= candidate.IsSubpacket())))
						{
							selected = candidate;
						}
					}
					else
					{
						return key.GetKeyPacket();
					}
				}
				if (selected == null)
				{
					throw new ArchiveException(128, PgpUtility.GetErrorMessage(128) + " " + buffer.ToText());
				}
				return selected;
			}
			// An id that matches a user id means the primary. The explicit path checks usage with
			// flags -1 and does no expiry check.
			int keyIndex = ((!HasUserId(keyId)) ? (-1) : 0);
			if (keyIndex <= -1)
			{
				keyIndex = FindKeyIndex(keyId);
			}
			if (keyIndex == 0)
			{
				if (PgpUtility.IsKeyUsageValid(primaryKey.BuildBytes(), -1, forEncryption, forSigning))
				{
					return primaryKey;
				}
			}
			else if (keyIndex > 0)
			{
				key = (PgpKey)subkeys[keyIndex - 1];
				if (!key.HasSubkeyRevoked() && PgpUtility.IsKeyUsageValid(key.GetKeyLength(), key.HasPrimaryFlag() ? key.GetIsDirectory() : (-1), forEncryption, forSigning))
				{
					return key.GetKeyPacket();
				}
			}
			return null;
		}

		/// <summary>
		/// Does nothing without a key revocation. With time 0, or any reason other than 1 or 3,
		/// every key revocation throws 139. Otherwise it throws only if the revocation was not
		/// created after time: a revocation created after a signature at time 500 lets that
		/// signature pass.
		/// </summary>
		private void CheckRevoked(long time)
		{
			if (!HasValidSubkey())
			{
				return;
			}
			int reason = GetValidSubkeyValue();
			bool revoked = false;
			if (time != 0 && (reason == 1 || reason == 3))
			{
				PgpRevocation revocation = (PgpRevocation)revocations[FindKeyRevocation()];
				revoked = !revocation.IsCreatedAfter(time);
			}
			else
			{
				revoked = true;
			}
			if (revoked)
			{
				throw new ArchiveException(139, "The key is revoked.");
			}
		}

		/// <summary>
		/// The result is cached; without rebuild the lists are only built when the primary text is
		/// empty. The loop starts at 0, so userIds[0] is also considered as primary.
		/// </summary>
		private void BuildUserIdLists(bool rebuild)
		{
			if (!rebuild && primaryUserId.Length() > 0)
			{
				return;
			}
			primaryUserId.Clear();
			otherUserIds.Clear();
			if (userIds.Count <= 0)
			{
				return;
			}
			UserIdentity userIdentity = null;
			if (userIds.Count == 1)
			{
				userIdentity = (UserIdentity)userIds[0];
				primaryUserId.Assign(userIdentity.GetUserIdString());
				return;
			}
			UserIdentity primary = null;
			// Each identity replaces the current pick when SameSignerAs(pick) is true. For ids A,
			// B and C where B matches A but C does not match B, B becomes primary.
			for (int index = 0; index < userIds.Count; index++)
			{
				userIdentity = (UserIdentity)userIds[index];
				if (primary == null || userIdentity.SameSignerAs(primary))
				{
					primary = userIdentity;
				}
			}
			if (primary == null)
			{
				return;
			}
			primaryUserId.Assign(primary.GetUserIdString());
			for (int index = 0; index < userIds.Count; index++)
			{
				userIdentity = (UserIdentity)userIds[index];
				// Excludes the pick by reference, so an identical copy elsewhere in the list is
				// still listed.
				if (!((object)userIdentity == (object)primary))
				{
					if (otherUserIds.Length() > 0)
					{
						otherUserIds.Append(", ");
					}
					otherUserIds.Append(userIdentity.GetUserIdString());
				}
			}
		}

		/// <summary>
		/// Returns the index of the first user id that equals the input. If the input has '@' after
		/// its first character, it also matches a user id that contains the input in angle brackets
		/// after position 0. A blank input gives -1.
		/// </summary>
		private int FindUserId(string userId)
		{
			if (PgpUtility.IsBlank(userId))
			{
				return -1;
			}
			TextBuilder bracketed = new TextBuilder();
			bracketed.AppendChar('<');
			bracketed.Append(userId);
			bracketed.AppendChar('>');
			TextBuilder buffer = new TextBuilder();
			buffer.Assign(userId);
			bool isAddress = buffer.IndexOf("@") > 0;
			for (int index = 0; index < userIds.Count; index++)
			{
				UserIdentity userIdentity = (UserIdentity)userIds[index];
				buffer.Assign(userIdentity.GetUserIdString());
				if (buffer.EqualsText(userId))
				{
					return index;
				}
				if (isAddress && buffer.IndexOf(bracketed.ToText()) > 0)
				{
					return index;
				}
			}
			return -1;
		}

		private int FindKeyIndex(string keyId)
		{
			if (PgpUtility.IsBlank(keyId))
			{
				return -1;
			}
			TextBuilder fingerprint = new TextBuilder();
			// The primary is matched against both its encoded fingerprint and its encoded key id.
			// Subkeys are compared with their own key id and fingerprint and are numbered from 1.
			Export(fingerprint);
			TextBuilder primaryId = new TextBuilder();
			ExportPrimary(primaryId, encode: true);
			if (fingerprint.MatchesText(keyId) || primaryId.MatchesText(keyId))
			{
				return 0;
			}
			for (int index = 0; index < subkeys.Count; index++)
			{
				PgpKey key = (PgpKey)subkeys[index];
				fingerprint.Assign(key.GetKeyId());
				primaryId.Assign(key.GetFingerprint());
				if (fingerprint.MatchesText(keyId) || primaryId.MatchesText(keyId))
				{
					return index + 1;
				}
			}
			return -1;
		}

		/// <summary>
		/// Ignores signature types other than 24, 25, 40 and 32. The rest attach to the most recent
		/// subkey, so they must follow a subkey packet.
		/// </summary>
		private void AddSubkeySignature(SignaturePacket signature)
		{
			if (signature.GetSignatureType() != 24 && signature.GetSignatureType() != 25 && signature.GetSignatureType() != 40 && signature.GetSignatureType() != 32)
			{
				return;
			}
			if (primaryKey == null)
			{
				throw new ArchiveException(119, "Missing Primary key packet.");
			}
			if (subkeys.Count <= 0)
			{
				throw new ArchiveException(119, "Missing User Id packet.");
			}
			PgpKey key = (PgpKey)subkeys[subkeys.Count - 1];
			if (signature.GetSignatureType() == 24 || signature.GetSignatureType() == 25)
			{
				key.SetPrimaryKey(signature);
			}
			else
			{
				key.AddSubkey(signature);
			}
		}

		/// <summary>
		/// Handles only types 16 to 19, attached to the most recent user id. A signature whose
		/// 8-byte issuer id equals the primary's key id goes through AddCertification, and any
		/// other through AppendCertification.
		/// </summary>
		private void AddUserIdSignature(SignaturePacket signature)
		{
			if (signature.GetSignatureType() < 16 || signature.GetSignatureType() > 19)
			{
				return;
			}
			if (primaryKey == null)
			{
				throw new ArchiveException(119, "Missing Primary key packet.");
			}
			if (userIds.Count <= 0)
			{
				throw new ArchiveException(119, "Missing User Id packet.");
			}
			UserIdentity userIdentity = (UserIdentity)userIds[userIds.Count - 1];
			TextBuilder keyIdBuffer = new TextBuilder();
			primaryKey.WriteKeyId(keyIdBuffer);
			if (keyIdBuffer.EqualsBytes(signature.GetIssuerKeyId(), 8))
			{
				userIdentity.AddCertification(signature, 0);
			}
			else
			{
				userIdentity.AppendCertification(signature, 0);
			}
		}

		/// <summary>
		/// Repeats the IsExpired arithmetic into a diagnostic message, so a change to one should be
		/// made in the other as well.
		/// </summary>
		private void AppendExpiryDetails(TextBuilder output)
		{
			output.Append("\nFingerprint: ");
			Export(output);
			long creationTime = primaryKey.IsSubpacket();
			output.Append(", CreationTime: ");
			output.AppendLong(creationTime);
			long validSeconds = 0L;
			if (primaryKey.GetVersion() == 4)
			{
				UserIdentity userIdentity = (UserIdentity)userIds[0];
				validSeconds = userIdentity.GetCreationTime();
			}
			else if (primaryKey.GetVersion() == 3)
			{
				int expireDays = primaryKey.GetExpirationDays();
				validSeconds = PgpUtility.DaysToSeconds(expireDays);
				output.Append(", KeyExpireDays: ");
				output.AppendInt(expireDays);
			}
			output.Append(", KeyExpirationTime: ");
			output.AppendLong(validSeconds);
			output.Append(", Now: ");
			output.AppendLong(PgpUtility.GetUnixTimestamp());
			output.Append(", Expired at: ");
			output.AppendLong(creationTime + validSeconds * 1000);
		}

		/// <summary>
		/// Packets are read once and walked with index-- to hand the same packet to the next state.
		/// States: 0 starts a ring, 1 takes revocations after a primary, 6 takes the single leading
		/// revocation of a ring without a primary, 2 expects the first user id, 3 takes user ids
		/// and their signatures, 4 takes attributes and their signatures, 5 takes subkeys and their
		/// signatures. A finished ring is added when the next one starts.
		/// </summary>
		public static void ParseKeyRings(byte[] data, int length, ItemList keyRings, bool collectErrors, StringList errors)
		{
			if (data == null || length <= 0)
			{
				return;
			}
			ItemList packets = new ItemList();
			PacketCodec.ReadPackets(packets, data, length);
			if (packets.Count <= 0)
			{
				return;
			}
			int state = 0;
			PgpKeyRing keyRing = null;
			TextBuilder error = new TextBuilder();
			for (int index = 0; index < packets.Count; index++)
			{
				PacketBase packet = (PacketBase)packets[index];
				// Packets with tag 12 are skipped in every state and never reach any ring.
				if (packet.GetText() == 12)
				{
					continue;
				}
				try
				{
					switch (state)
					{
					case 0:
						if (keyRing != null)
						{
							keyRings.Add(keyRing);
						}
						keyRing = new PgpKeyRing();
						if (packet.GetText() == 6 || packet.GetText() == 5)
						{
							keyRing.primaryKey = ((packet.GetText() == 6) ? new PublicKeyPacket() : ((PublicKeyPacket)new SecretKeyPacket()));
							keyRing.primaryKey.AppendBytes(packet.BuildBytes(), packet.GetPath());
							state = 1;
						}
						else if (packet.GetText() == 2)
						{
							// A ring may open with a signature; it is reprocessed in state 6 with
							// no primary key.
							state = 6;
							index--;
						}
						else
						{
							error.Assign("Invalid key data. Unexpected packet type.");
							if (collectErrors)
							{
								break;
							}
							throw new ArchiveException(117, error.ToText());
						}
						break;
					case 1:
					case 6:
						if (packet.GetText() == 2)
						{
							PgpRevocation revocation = null;
							revocation = new PgpRevocation();
							revocation.Initialize(keyRing.primaryKey, (SignaturePacket)packet);
							keyRing.revocations.Add(revocation);
							// After its one leading revocation, a ring without a primary goes
							// straight to subkeys, skipping user ids.
							if (state == 6)
							{
								state = 5;
							}
						}
						else
						{
							state = 2;
							index--;
						}
						break;
					case 2:
					case 3:
						if (packet.GetText() == 13)
						{
							UserIdentity userIdentity = null;
							userIdentity = new UserIdentity();
							userIdentity.SetUserId((CodecType13)packet);
							keyRing.userIds.Add(userIdentity);
							state = 3;
						}
						else if (state != 2 && packet.GetText() == 2)
						{
							keyRing.AddUserIdSignature((SignaturePacket)packet);
						}
						else
						{
							if (state == 2)
							{
								error.Assign("Invalid key data. Expected User Id packet.");
								if (collectErrors)
								{
									break;
								}
								throw new ArchiveException(117, error.ToText());
							}
							state = 4;
							index--;
						}
						break;
					case 4:
					{
						if (packet.GetText() == 17)
						{
							PgpUserIdentity attribute = null;
							attribute = new PgpUserIdentity();
							attribute.SetMaterial((CodecType17)packet);
							keyRing.userAttributes.Add(attribute);
							break;
						}
						if (packet.GetText() == 2)
						{
							// Reads the most recently added attribute, so this assumes an
							// attribute packet came first.
							PgpUserIdentity lastAttribute = (PgpUserIdentity)keyRing.userAttributes[keyRing.userAttributes.Count - 1];
							lastAttribute.AddSignature((SignaturePacket)packet);
							break;
						}
						// A user id after attributes goes back to state 3, so user ids and
						// attributes may alternate.
						if (packet.GetText() == 13)
						{
							state = 3;
							index--;
							break;
						}
						state = 5;
						index--;
						break;
					}
					case 5:
						if (packet.GetText() == 14 || packet.GetText() == 7)
						{
							PgpKey key = null;
							key = new PgpKey();
							key.SetKeyPacket((PublicKeyPacket)packet);
							keyRing.subkeys.Add(key);
						}
						else if (packet.GetText() == 2)
						{
							keyRing.AddSubkeySignature((SignaturePacket)packet);
						}
						else
						{
							// Any other packet ends the current ring; case 0 then adds it and
							// starts the next one.
							state = 0;
							index--;
						}
						break;
					}
				}
				catch (ArchiveException ex)
				{
					if (!collectErrors)
					{
						throw ex;
					}
					error.Append(ex.GetDetail());
				}
				if (collectErrors && error.Length() > 0)
				{
					// If the failure happened in state 0, the current packet is the bad one and
					// the scan starts after it. The index-- lets the loop's increment land on the
					// next packet tagged 6 or 5.
					for (index += ((state == 0) ? 1 : 0); index < packets.Count; index++)
					{
						PacketBase nextPacket = (PacketBase)packets[index];
						if (nextPacket.GetText() == 6 || nextPacket.GetText() == 5)
						{
							index--;
							break;
						}
					}
					// When the scan reaches the end, nothing is reported here. The state has been
					// reset to 0, so the check after the loop reports the ring with the generic
					// message.
					if (index != packets.Count)
					{
						ReportLoadError(keyRing, error.ToText(), errors);
						if (keyRing != null)
						{
							keyRing = null;
						}
					}
					state = 0;
					error.Clear();
				}
			}
			// A ring is kept only if parsing reached state 2 or later. A primary with only
			// revocations, a ring without a primary that ends on its revocation, or a state reset
			// after an error all land in the error branches.
			if (keyRing != null && state >= 2)
			{
				keyRings.Add(keyRing);
			}
			else if (collectErrors)
			{
				ReportLoadError(keyRing, "Invalid key data.", errors);
			}
			else
			{
				throw new ArchiveException(117, "Invalid key data.");
			}
		}

		/// <summary>
		/// Emits packets in the order ParseKeyRings reads them, so the output can be parsed again.
		/// With validate, a missing primary or user id throws, and any packets already added stay
		/// in the list.
		/// </summary>
		public static void GetPackets(PgpKeyRing keyRing, bool validate, ItemList packets)
		{
			if (validate && keyRing.primaryKey == null)
			{
				throw new ArchiveException(118, "Invalid key structure. Key must has primary key packet.");
			}
			packets.Add(keyRing.primaryKey);
			for (int index = 0; index < keyRing.revocations.Count; index++)
			{
				PgpRevocation revocation = (PgpRevocation)keyRing.revocations[index];
				packets.Add(revocation.GetRevocationSignature());
			}
			if (validate && keyRing.userIds.Count <= 0)
			{
				throw new ArchiveException(118, "Invalid key structure. Key must has one user id packet at least.");
			}
			for (int index = 0; index < keyRing.userIds.Count; index++)
			{
				UserIdentity userIdentity = (UserIdentity)keyRing.userIds[index];
				packets.Add(userIdentity.GetUserIdPacket());
				userIdentity.GetCertifications(packets);
			}
			for (int index = 0; index < keyRing.userAttributes.Count; index++)
			{
				PgpUserIdentity attribute = (PgpUserIdentity)keyRing.userAttributes[index];
				packets.Add(attribute.GetMaterial());
				attribute.CollectSignatures(packets);
			}
			for (int index = 0; index < keyRing.subkeys.Count; index++)
			{
				PgpKey key = (PgpKey)keyRing.subkeys[index];
				packets.Add(key.GetKeyPacket());
				key.CollectPackets(packets);
			}
		}

		/// <summary>
		/// The key id is added on a best-effort basis: any exception while exporting it is
		/// swallowed and the message goes out without it.
		/// </summary>
		private static void ReportLoadError(PgpKeyRing keyRing, string message, StringList errors)
		{
			TextBuilder keyId = new TextBuilder();
			TextBuilder text = new TextBuilder();
			if (keyRing != null && !keyRing.IsEmpty())
			{
				try
				{
					keyRing.ExportPrimary(keyId, encode: true);
				}
				catch (Exception)
				{
				}
			}
			text.Assign("Failed to load key. ");
			text.Append(message);
			if (keyId.Length() > 0)
			{
				text.Append(" Key Id: ");
				text.AppendRange(keyId.ToText(), keyId.Length());
			}
			errors.AddPrefix(text.ToText(), text.Length());
		}
	}
	/// <summary>
	/// Only stores what Load is given; nothing in this class reads the stored fields.
	/// </summary>
	internal sealed class PgpKeyRingLoader : BaseComponent
	{
		private TextBuffer keyData = new TextBuffer();

		private TextBuffer source = new TextBuffer();

		private int mode;

		public PgpKeyRingLoader()
		{
		}

		/// <summary>
		/// Each call adds to keyData and source rather than replacing them, while mode is
		/// overwritten.
		/// </summary>
		public void Load(byte[] data, int length, TextBuffer text, int loadMode)
		{
			keyData.AppendPrefix(data, length);
			source.AppendBuffer(text);
			mode = loadMode;
		}
	}
}
