/*
 * Represents a tag 2 signature packet that can be parsed, edited, hashed, signed and verified for
 * versions 3, 4 and 6. Getters call Parse so the fields match the stored bytes, and setters call
 * StartWriting so WriteBody re-encodes the body. Most feature accessors look up typed subpackets
 * in the hashed and unhashed lists through FindSubpacket and build new ones with CreateSubpacket.
 * Signing sets the version, salt and issuer, then ComputeHash or ComputeFinalHash digests the
 * signed data, the hashed part of this body and a version-specific trailer. SignDigest then stores
 * the left 16 bits and the signature values, and verification rebuilds the same digest for
 * VerifyHash.
 */
using System;
namespace QueryRewriting
{
	internal sealed class SignaturePacket : Packet
	{
		private int version;
		private int signatureType;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private long creationTime;
		/// <summary>
		/// Byte count of the encoded body up to the end of the hashed subpacket area. WriteBody and
		/// ParseBody set it, and hashing uses it as the length of the hashed prefix.
		/// </summary>
		private int hashedLength;
		/// <summary>
		/// Subpackets in this list are written before hashedLength is recorded, so their bytes fall
		/// inside the hashed region.
		/// </summary>
		private ObjectList2 hashedSubpackets = new ObjectList2();
		private ObjectList2 unhashedSubpackets = new ObjectList2();
		/// <summary>
		/// The salt is encoded only for version 6, and its length must equal
		/// GetCipherKeyBytes(hashAlgorithm) or WriteBody throws.
		/// </summary>
		private ByteBuffer3 salt = new ByteBuffer3();
		/// <summary>
		/// Holds the first two digest bytes, which VerifyHash compares before any public-key check.
		/// </summary>
		private TextBuilder2 leftHash = new TextBuilder2();
		/// <summary>
		/// For algorithms 17, 19 and 22, SignDigest splits the signature between signedData1 and
		/// signedData2. Otherwise signedData2 is emptied, and algorithms 27 and 28 keep raw bytes
		/// in signedData1 alone.
		/// </summary>
		private TextBuilder2 signedData1 = new TextBuilder2();
		private TextBuilder2 signedData2 = new TextBuilder2();
		/// <summary>
		/// This field is encoded in the body only for version 3; other versions carry a tag 16
		/// subpacket, which SetIssuerKeyId keeps in step with this field.
		/// </summary>
		private TextBuilder2 issuerKeyId = new TextBuilder2();
		public SignaturePacket()
		{
			base.SetTag(2);
			this.version = 4;
			this.signatureType = 0;
			this.publicKeyAlgorithm = 1;
			this.hashAlgorithm = 2;
			this.hashedLength = 0;
			this.creationTime = PgpHelpers.GetNowUnixTime();
		}

		public int GetVersion()
		{
			this.Parse();
			int result = this.version;
			return result;
		}

		public void SetVersion(int value)
		{
			bool flag = this.version != value;
			if (flag)
			{
				// Validation runs before the assignment, so an unsupported version throws and the
				// old one stays.
				this.ValidateVersion(value);
				this.version = value;
				// Versions 3 and below call SetNewPacket(false) on the base packet; versions 4 and
				// 6 leave that setting unchanged.
				flag = this.version > 3;
				if (!flag)
				{
					this.SetNewPacket(false);
				}
				this.StartWriting();
			}
		}

		public int GetSignatureType()
		{
			this.Parse();
			int result = this.signatureType;
			return result;
		}

		public void SetSignatureType(int value)
		{
			bool flag = this.signatureType != value;
			if (flag)
			{
				this.signatureType = value;
				this.StartWriting();
			}
		}

		public int IsNewPacket()
		{
			this.Parse();
			int result = this.publicKeyAlgorithm;
			return result;
		}

		public void SetPublicKeyAlgorithm(int value)
		{
			bool flag = this.publicKeyAlgorithm != value;
			if (flag)
			{
				this.publicKeyAlgorithm = value;
				this.StartWriting();
			}
		}

		public int Reset()
		{
			this.Parse();
			int result = this.hashAlgorithm;
			return result;
		}

		/// <summary>
		/// Sets the hash algorithm id. On version 6 the required salt size depends on this value,
		/// so a salt set earlier must still match it when WriteBody runs.
		/// </summary>
		public void ReadUInt(int value)
		{
			bool flag = this.hashAlgorithm != value;
			if (flag)
			{
				this.hashAlgorithm = value;
				this.StartWriting();
			}
		}

		/// <summary>
		/// Returns the list object held by this packet, so additions made by callers change the
		/// packet directly.
		/// </summary>
		public ObjectList2 HashedSubpacketList()
		{
			this.Parse();
			ObjectList2 result = this.hashedSubpackets;
			return result;
		}

		public ObjectList2 UnhashedSubpacketList()
		{
			this.Parse();
			ObjectList2 result = this.unhashedSubpackets;
			return result;
		}

		/// <summary>
		/// GetLength and GetBytes return the left-hash bytes and their count; VerifyHash needs that
		/// count to be exactly 2.
		/// </summary>
		public byte[] GetLength()
		{
			this.Parse();
			byte[] result = this.leftHash.Y();
			return result;
		}

		public int GetBytes()
		{
			this.Parse();
			int result = this.leftHash.S();
			return result;
		}

		public void SetLeftHash(byte[] value, int length)
		{
			this.leftHash.t(value, length);
			this.StartWriting();
		}

		public byte[] GetTag()
		{
			this.Parse();
			byte[] result = this.salt.c();
			return result;
		}

		public void SetSalt(byte[] value)
		{
			this.salt.b(value);
			this.StartWriting();
		}

		public byte[] IsReading()
		{
			this.Parse();
			byte[] result = this.signedData1.Y();
			return result;
		}

		public int GetSignedData1Length()
		{
			this.Parse();
			int result = this.signedData1.S();
			return result;
		}

		public byte[] GetSignedData2()
		{
			this.Parse();
			byte[] result = this.signedData2.Y();
			return result;
		}

		public int GetSignedData2Length()
		{
			this.Parse();
			int result = this.signedData2.S();
			return result;
		}

		public int GetHashedLength()
		{
			this.Parse();
			// hashedLength is only assigned inside WriteBody and ParseBody, so it is read after
			// both Parse and base.GetBytes().
			base.GetBytes();
			int result = this.hashedLength;
			return result;
		}

		public void InitializeSubpackets(int type)
		{
			this.PopulateSubpackets(type, false);
		}

		public void PopulateSubpackets(int type, bool aead)
		{
			// Each call adds a new creation-time subpacket stamped with the current time. Earlier
			// ones stay in the list, and FindSubpacket returns the first.
			SignatureCreationTime creationTimeSubpacket = (SignatureCreationTime)CreateSubpacket(2, false);
			creationTimeSubpacket.SetTime(PgpHelpers.GetNowUnixTime());
			this.hashedSubpackets.Add(creationTimeSubpacket);
			// Preference subpackets are added only for signature types 16 to 19; for example, type
			// 24 gets the creation time alone.
			bool flag = type <= 19 && type >= 16;
			if (flag)
			{
				// A version 6 signature turns AEAD on even when the caller passed false.
				flag = this.version == 6;
				if (flag)
				{
					aead = true;
				}
				PreferredSymmetricAlgorithms symmetricAlgorithms = (PreferredSymmetricAlgorithms)CreateSubpacket(11, false);
				// With CryptoSettings.evv set, every configured symmetric id must appear in
				// GetDefaultKeyBytes(); otherwise PgpException 125 names the first id that does
				// not.
				flag = CryptoSettings.evv;
				if (flag)
				{
					byte[] array = PgpHelpers.GetKeyCacheBytes();
					for (int i = 0; i < array.Length; i++)
					{
						flag = !PgpHelpers.ContainsByte(PgpHelpers.GetDefaultKeyBytes(), array[i]);
						if (flag)
						{
							throw new PgpException(125, PgpHelpers.GetSymmetricName(array[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				symmetricAlgorithms.SetBytes(PgpHelpers.GetKeyCacheBytes(), PgpHelpers.GetKeyCacheLength());
				this.hashedSubpackets.Add(symmetricAlgorithms);
				flag = aead;
				if (flag)
				{
					PreferredAeadCipherSuites cipherSuites = (PreferredAeadCipherSuites)CreateSubpacket(39, false);
					byte[] array = PgpHelpers.GetAltKeyCacheBytes();
					cipherSuites.SetBytes(array, array.Length);
					this.hashedSubpackets.Add(cipherSuites);
				}
				PreferredHashAlgorithms hashAlgorithms = (PreferredHashAlgorithms)CreateSubpacket(21, false);
				// Applies the same check to the preferred hash ids against GetTagDefault(),
				// failing with PgpException 126.
				flag = CryptoSettings.evv;
				if (flag)
				{
					byte[] array = PgpHelpers.GetTagBytes();
					for (int i = 0; i < array.Length; i++)
					{
						flag = !PgpHelpers.ContainsByte(PgpHelpers.GetTagDefault(), array[i]);
						if (flag)
						{
							throw new PgpException(126, PgpHelpers.GetHashName(array[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				hashAlgorithms.SetBytes(PgpHelpers.GetTagBytes(), PgpHelpers.GetTagLength());
				this.hashedSubpackets.Add(hashAlgorithms);
				PreferredCompressionAlgorithms compressionAlgorithms = (PreferredCompressionAlgorithms)CreateSubpacket(22, false);
				compressionAlgorithms.SetBytes(PgpHelpers.GetIvCacheBytes(), PgpHelpers.GetIvCacheLength());
				this.hashedSubpackets.Add(compressionAlgorithms);
				Features features = (Features)CreateSubpacket(30, false);
				// The one-byte feature value is 9 with AEAD and 1 without. The same array is then
				// reset to 128 and reused for the key server preferences.
				byte[] array2 = new byte[1];
				flag = aead;
				if (flag)
				{
					array2[0] = 9;
				}
				else
				{
					array2[0] = 1;
				}
				features.SetBytes(array2, 1);
				this.hashedSubpackets.Add(features);
				KeyServerPreferences keyServerPreferences = (KeyServerPreferences)CreateSubpacket(23, false);
				array2[0] = 128;
				keyServerPreferences.SetBytes(array2, 1);
				this.hashedSubpackets.Add(keyServerPreferences);
			}
		}

		/// <summary>
		/// The caller must already have fed the signed data into hash. ComputeFinalHash then
		/// appends this packet's hashed region and trailer.
		/// </summary>
		public bool Verify(PublicKeyPacket key, CryptoEngine hash)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			this.ComputeFinalHash(hash, buffer);
			bool result = this.VerifyHash(key, buffer.c(), buffer.J());
			return result;
		}

		/// <summary>
		/// Uses key both as the hashed leading key and as the key that checks the signature.
		/// </summary>
		public bool VerifyWithPacket(PublicKeyPacket key, Packet data)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			this.ComputeHash(key, data, buffer);
			bool result = this.VerifyHash(key, buffer.c(), buffer.J());
			return result;
		}

		/// <summary>
		/// signedKey is hashed as the leading key while key checks the signature, so the two can
		/// differ, as when one key certifies another.
		/// </summary>
		public bool VerifyWithDataAndPacket(PublicKeyPacket key, PublicKeyPacket signedKey, Packet data)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			this.ComputeHash(signedKey, data, buffer);
			bool result = this.VerifyHash(key, buffer.c(), buffer.J());
			return result;
		}

		public void SignHashed(SecretKeyPacket key, string password, bool bPrependSignaturerPrefix, CryptoEngine hash)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			int num = ((PublicKeyPacket)key).GetVersion();
			bool flag = bPrependSignaturerPrefix;
			if (flag)
			{
				// A true bPrependSignaturerPrefix forces version 3 whatever the key's version is.
				num = 3;
			}
			// The version must be set before the issuer fingerprint, which records it, and before
			// hashing, whose trailer depends on it.
			this.SetVersion(num);
			this.SetIssuerFingerprint(key);
			// Unlike Sign, this method creates no salt, so a version 6 signature without a salt
			// set beforehand throws 111.
			flag = (num != 6 || this.salt.J() != 0);
			if (!flag)
			{
				throw new PgpException(111, "Salt should be set.");
			}
			this.ComputeFinalHash(hash, buffer);
			this.SignDigest(key, password, buffer.c(), buffer.J());
		}

		public void Sign(SecretKeyPacket key, string password, Packet data)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			this.SetVersion(((PublicKeyPacket)key).GetVersion());
			// EnsureSalt runs after SetVersion because it acts only on version 6, and it must run
			// before ComputeHash, which hashes the salt first for that version.
			this.EnsureSalt();
			this.SetIssuerFingerprint(key);
			this.ComputeHash((PublicKeyPacket)key, data, buffer);
			this.SignDigest(key, password, buffer.c(), buffer.J());
		}

		public void SignWithKey(SecretKeyPacket key, PublicKeyPacket signedKey, string password, Packet data)
		{
			ByteBuffer3 buffer = new ByteBuffer3();
			this.SetVersion(((PublicKeyPacket)key).GetVersion());
			this.EnsureSalt();
			this.SetIssuerFingerprint(key);
			// The key being signed, not the signing key, is hashed as the leading key material.
			this.ComputeHash(signedKey, data, buffer);
			this.SignDigest(key, password, buffer.c(), buffer.J());
		}

		public byte[] GetKeyBinding()
		{
			// The tag 33 bytes are returned only for version 6 and only from the hashed list;
			// every other case returns Argon2Constants.E.
			bool flag = this.GetVersion() != 6;
			byte[] result;
			if (flag)
			{
				result = Argon2Constants.E;
			}
			else
			{
				IssuerFingerprint fingerprint = (IssuerFingerprint)this.FindSubpacket(33, false);
				flag = (fingerprint == null);
				if (flag)
				{
					result = Argon2Constants.E;
				}
				else
				{
					result = fingerprint.GetBytes();
				}
			}
			return result;
		}

		public byte[] GetIssuerKeyId()
		{
			// Version 3 keeps the key id in a body field; other versions read tag 16 from either
			// list.
			bool flag = this.GetVersion() == 3;
			byte[] result;
			if (flag)
			{
				result = this.issuerKeyId.Y();
			}
			else
			{
				IssuerKeyId keyId = (IssuerKeyId)this.FindSubpacket(16, true);
				result = ((keyId == null) ? Argon2Constants.E : keyId.IsSubpacket());
			}
			return result;
		}

		public void SetIssuerKeyId(byte[] value, int length)
		{
			// An existing tag 16 entry is updated where it sits, hashed or unhashed, while a new
			// one goes to the unhashed list. The body field is set as well, so a later switch to
			// version 3 still writes it.
			IssuerKeyId keyId = (IssuerKeyId)this.FindSubpacket(16, true);
			bool flag = keyId == null;
			if (flag)
			{
				IssuerKeyId newKeyId = (IssuerKeyId)CreateSubpacket(16, false);
				newKeyId.SetKeyId(value, length);
				this.UnhashedSubpacketList().Add(newKeyId);
			}
			else
			{
				keyId.SetKeyId(value, length);
			}
			this.issuerKeyId.t(value, length);
			this.StartWriting();
		}

		/// <summary>
		/// An existing tag 32 subpacket is cast to EmbeddedSignature before being updated.
		/// </summary>
		public void SetEmbeddedSignature(byte[] value, int length)
		{
			EmbeddedSignature existing = (EmbeddedSignature)this.FindSubpacket(32, true);
			bool flag = existing == null;
			if (flag)
			{
				EmbeddedSignature embeddedSignature = (EmbeddedSignature)CreateSubpacket(32, false);
				embeddedSignature.SetBytes(value, length);
				this.UnhashedSubpacketList().Add(embeddedSignature);
			}
			else
			{
				existing.SetBytes(value, length);
			}
			this.StartWriting();
		}

		public long GetCreationTime()
		{
			// Version 3 returns the body field. Later versions read tag 2 and return 0 when it is
			// absent, without using the field the constructor filled.
			bool flag = this.GetVersion() == 3;
			long result;
			if (flag)
			{
				result = this.creationTime;
			}
			else
			{
				SignatureCreationTime creationTimeSubpacket = (SignatureCreationTime)this.FindSubpacket(2, true);
				result = ((creationTimeSubpacket == null) ? 0L : creationTimeSubpacket.Parse());
			}
			return result;
		}

		public uint GetKeyExpirationTime()
		{
			bool flag = this.GetVersion() == 3;
			uint result;
			if (flag)
			{
				result = 0u;
			}
			else
			{
				// No expiry is reported as 0, both for version 3 and when tag 9 is missing.
				KeyExpirationTime expiration = (KeyExpirationTime)this.FindSubpacket(9, true);
				result = ((expiration == null) ? 0u : expiration.GetTag());
			}
			return result;
		}

		public void SetKeyExpirationTime(uint value)
		{
			KeyExpirationTime expiration = (KeyExpirationTime)this.FindSubpacket(9, true);
			// A zero value never creates a subpacket: with none present nothing is added, and an
			// existing one is set to 0. A non-zero value with none present adds a new tag 9 to the
			// hashed list.
			bool flag = expiration != null || value == 0u;
			if (flag)
			{
				bool flag2 = expiration != null;
				if (flag2)
				{
					expiration.SetTimeSeconds(value);
				}
			}
			else
			{
				KeyExpirationTime newExpiration = (KeyExpirationTime)CreateSubpacket(9, false);
				newExpiration.SetTimeSeconds(value);
				this.HashedSubpacketList().Add(newExpiration);
			}
			this.StartWriting();
		}

		public bool HasKeyFlags()
		{
			// Version 3 reports false without searching the lists.
			bool result = this.GetVersion() != 3 && this.FindSubpacket(27, true) != null;
			return result;
		}

		public bool HasSubpacket(int tag)
		{
			// Searches both lists whatever the version.
			bool result = this.FindSubpacket(tag, true) != null;
			return result;
		}

		public int GetKeyFlags()
		{
			bool flag = this.GetVersion() == 3;
			int result;
			if (flag)
			{
				// 15 is the value used when flags are unknown, either for version 3 or when tag 27
				// is absent.
				result = 15;
			}
			else
			{
				KeyFlags keyFlags = (KeyFlags)this.FindSubpacket(27, true);
				flag = (keyFlags == null);
				if (flag)
				{
					result = 15;
				}
				else
				{
					// Only the first flag byte is read, and masking gives a value from 0 to 255.
					result = (int)keyFlags.StartReading()[0] & 255;
				}
			}
			return result;
		}

		public int GetFeatureFlags()
		{
			Features features = (Features)this.FindSubpacket(30, true);
			bool flag = features == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = (int)features.StartReading()[0] & 255;
			}
			return result;
		}

		public void EnsureAvailable(int value)
		{
			byte[] array = new byte[1];
			// Only the low 8 bits are kept; for example, 0x103 is stored as 0x03.
			array[0] = (byte)(value & 255);
			KeyFlags keyFlags = (KeyFlags)this.FindSubpacket(27, true);
			bool flag = keyFlags == null;
			if (flag)
			{
				KeyFlags newKeyFlags = (KeyFlags)CreateSubpacket(27, false);
				newKeyFlags.SetBytes(array, 1);
				this.HashedSubpacketList().Add(newKeyFlags);
			}
			else
			{
				keyFlags.SetBytes(array, 1);
			}
			this.StartWriting();
		}

		public byte[] GetRevocationKey()
		{
			bool flag = this.GetVersion() == 3;
			byte[] result;
			if (flag)
			{
				result = Argon2Constants.E;
			}
			else
			{
				RevocationKeySubpacket revocationKey = (RevocationKeySubpacket)this.FindSubpacket(12, true);
				// Returns the fingerprint bytes of tag 12 through RevocationKeySubpacket.Parse().
				result = ((revocationKey == null) ? Argon2Constants.E : revocationKey.Parse());
			}
			return result;
		}

		public void SetRevocationKey(byte[] value, int length)
		{
			RevocationKeySubpacket revocationKey = (RevocationKeySubpacket)this.FindSubpacket(12, true);
			bool flag = revocationKey == null;
			if (flag)
			{
				RevocationKeySubpacket newRevocationKey = (RevocationKeySubpacket)CreateSubpacket(12, false);
				newRevocationKey.SetFingerprint(value, length);
				this.HashedSubpacketList().Add(newRevocationKey);
			}
			else
			{
				revocationKey.SetFingerprint(value, length);
			}
			this.StartWriting();
		}

		public void SetRevocableFlag(bool value)
		{
			// Passes value to SetNewPacket on the tag 12 subpacket, creating one in the hashed
			// list when none exists.
			RevocationKeySubpacket revocationKey = (RevocationKeySubpacket)this.FindSubpacket(12, true);
			bool flag = revocationKey == null;
			if (flag)
			{
				RevocationKeySubpacket newRevocationKey = (RevocationKeySubpacket)CreateSubpacket(12, false);
				newRevocationKey.SetNewPacket(value);
				this.HashedSubpacketList().Add(newRevocationKey);
			}
			else
			{
				revocationKey.SetNewPacket(value);
			}
			this.StartWriting();
		}

		public void SetPrimaryUserId(bool value)
		{
			// Tag 7 is created only when value is false. A true value with no tag 7 present adds
			// nothing but still calls StartWriting.
			RevocationKey revocable = (RevocationKey)this.FindSubpacket(7, true);
			bool flag = revocable == null;
			if (flag)
			{
				flag = value;
				if (!flag)
				{
					RevocationKey newRevocable = (RevocationKey)CreateSubpacket(7, false);
					newRevocable.SetBool(value);
					this.HashedSubpacketList().Add(newRevocable);
				}
			}
			else
			{
				revocable.SetBool(value);
			}
			this.StartWriting();
		}

		public int GetRevocationCode()
		{
			bool flag = this.GetVersion() == 3;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				RevocationReason reason = (RevocationReason)this.FindSubpacket(29, true);
				// A missing tag 29 or version 3 gives code 0 here and an empty reason in
				// GetRevocationReason.
				result = ((reason == null) ? 0 : reason.GetCode());
			}
			return result;
		}

		public void SetRevocationCode(int value)
		{
			// SetRevocationCode and SetRevocationReason share one tag 29 subpacket, so setting one
			// keeps the other.
			RevocationReason reason = (RevocationReason)this.FindSubpacket(29, true);
			bool flag = reason == null;
			if (flag)
			{
				RevocationReason newReason = (RevocationReason)CreateSubpacket(29, false);
				newReason.SetCode(value);
				this.HashedSubpacketList().Add(newReason);
			}
			else
			{
				reason.SetCode(value);
			}
			this.StartWriting();
		}

		public string GetRevocationReason()
		{
			bool flag = this.GetVersion() == 3;
			string result;
			if (flag)
			{
				result = "";
			}
			else
			{
				RevocationReason reason = (RevocationReason)this.FindSubpacket(29, true);
				result = ((reason == null) ? "" : reason.GetLength());
			}
			return result;
		}

		public void SetRevocationReason(string value)
		{
			RevocationReason reason = (RevocationReason)this.FindSubpacket(29, true);
			bool flag = reason == null;
			if (flag)
			{
				RevocationReason newReason = (RevocationReason)CreateSubpacket(29, false);
				newReason.SetReason(value);
				this.HashedSubpacketList().Add(newReason);
			}
			else
			{
				reason.SetReason(value);
			}
			this.StartWriting();
		}

		/// <summary>
		/// For version 3 only the defaults are written.
		/// </summary>
		public void CopyLiteralPart(TextBuilder2 output)
		{
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				output.U(PgpHelpers.GetDefaultKeyBytes());
				return;
			}
			// For versions 4 and 6, the tag 11 list from either subpacket list is copied, or
			// GetDefaultKeyBytes() when none is found.
			PreferredSymmetricAlgorithms symmetricAlgorithms = (PreferredSymmetricAlgorithms)this.FindSubpacket(11, true);
			flag = (symmetricAlgorithms == null);
			if (flag)
			{
				output.U(PgpHelpers.GetDefaultKeyBytes());
			}
			else
			{
				output.R(symmetricAlgorithms.StartReading(), symmetricAlgorithms.GetBytesLength());
			}
		}

		public void CopyPublicKeyPart(TextBuilder2 output)
		{
			int num = this.GetVersion();
			bool flag = num == 3;
			if (flag)
			{
				output.U(PgpHelpers.GetTagBytes());
				return;
			}
			// Follows the same pattern for tag 21, with GetTagBytes() as the fallback.
			PreferredHashAlgorithms hashAlgorithms = (PreferredHashAlgorithms)this.FindSubpacket(21, true);
			flag = (hashAlgorithms == null);
			if (flag)
			{
				output.U(PgpHelpers.GetTagBytes());
			}
			else
			{
				output.R(hashAlgorithms.StartReading(), hashAlgorithms.GetBytesLength());
			}
		}

		public void CopySecondaryKeyPart(TextBuilder2 output)
		{
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				output.R(AlgorithmTables.SpecialIds, 4);
				return;
			}
			// Copies tag 22, or else the first 4 bytes of AlgorithmTables.SpecialIds.
			PreferredCompressionAlgorithms compressionAlgorithms = (PreferredCompressionAlgorithms)this.FindSubpacket(22, true);
			flag = (compressionAlgorithms == null);
			if (flag)
			{
				output.R(AlgorithmTables.SpecialIds, 4);
			}
			else
			{
				output.R(compressionAlgorithms.StartReading(), compressionAlgorithms.GetBytesLength());
			}
		}

		public void CopyIssuerFingerprintPart(TextBuilder2 output)
		{
			// Only the hashed list is searched for tag 39, and no version check is made. Version 3
			// also falls back to AlgorithmTables.SignatureIds unless tag 39 was added.
			PreferredAeadCipherSuites cipherSuites = (PreferredAeadCipherSuites)this.FindSubpacket(39, false);
			bool flag = cipherSuites == null;
			if (flag)
			{
				output.R(AlgorithmTables.SignatureIds, AlgorithmTables.SignatureIds.Length);
			}
			else
			{
				output.R(cipherSuites.StartReading(), cipherSuites.GetBytesLength());
			}
		}

		private void ValidateVersion(int value)
		{
			// Accepts 3, 4 and 6; anything else, including 5, throws PgpException 108.
			bool flag = value != 3 && value != 4 && value != 6;
			if (flag)
			{
				TextBuilder2 message = new TextBuilder2();
				message.V("Do not support version ");
				message.J(value);
				message.R("  signature packet");
				throw new PgpException(108, message.b());
			}
		}

		private void SetIssuerFingerprint(SecretKeyPacket key)
		{
			byte[] array = key.ComputeFingerprint();
			// Only the hashed list is searched, so an unhashed tag 33 is ignored and a new one is
			// added to the hashed list. The stored version comes from GetVersion, so SetVersion
			// must run first.
			IssuerFingerprint fingerprint = (IssuerFingerprint)this.FindSubpacket(33, false);
			bool flag = fingerprint == null;
			if (flag)
			{
				IssuerFingerprint newFingerprint = new IssuerFingerprint();
				newFingerprint.SetVersion(this.GetVersion());
				newFingerprint.SetBytes(array, array.Length);
				this.HashedSubpacketList().Add(newFingerprint);
			}
			else
			{
				fingerprint.SetVersion(this.GetVersion());
				fingerprint.SetBytes(array, array.Length);
			}
			this.StartWriting();
		}

		/// <summary>
		/// Hashed subpackets are checked first, so a hashed entry hides an unhashed one with the
		/// same tag when includeUnhashed is true.
		/// </summary>
		private Packet FindSubpacket(int tag, bool includeUnhashed)
		{
			bool flag;
			ObjectList2 hashed = this.HashedSubpacketList();
			for (int j = 0; j < hashed.Count; j++)
			{
				Packet subpacket = (Packet)hashed[j];
				flag = (subpacket.GetTag() == tag);
				if (flag)
				{
					return subpacket;
				}
			}
			flag = includeUnhashed;
			if (flag)
			{
				ObjectList2 unhashed = this.UnhashedSubpacketList();
				for (int i = 0; i < unhashed.Count; i++)
				{
					Packet subpacket = (Packet)unhashed[i];
					flag = (subpacket.GetTag() == tag);
					if (flag)
					{
						return subpacket;
					}
				}
			}
			return null;
		}

		private void EnsureSalt()
		{
			// An existing salt or a version other than 6 leaves the salt untouched. Otherwise the
			// size from GetCipherKeyBytes(hashAlgorithm) goes to WriteCurveOid, and WriteBody
			// later requires that size to match the salt length.
			bool flag = this.salt.J() != 0 || this.GetVersion() != 6;
			if (!flag)
			{
				int num = PgpHelpers.GetCipherKeyBytes(this.hashAlgorithm);
				PgpHelpers.WriteCurveOid(this.salt, num);
				this.StartWriting();
			}
		}

		private bool VerifyHash(PublicKeyPacket key, byte[] digest, int length)
		{
			this.ValidateVersion(this.GetVersion());
			// The cheap checks come first. A left hash that is not 2 bytes, a digest shorter than
			// 2, or a mismatch in the first two bytes returns false without calling
			// VerifySignature. For example, a digest starting 0xAB 0xCD passes only when the
			// stored left hash is AB CD.
			bool flag = length < 2 || this.GetBytes() != 2;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = (digest[0] != this.GetLength()[0] || digest[1] != this.GetLength()[1]);
				if (flag)
				{
					result = false;
				}
				else
				{
					object obj = key.GetPublicKeyParameters();
					bool flag2 = false;
					// Both signature halves go to VerifySignature along with the hash name;
					// signedData2 may be empty.
					flag2 = PgpHelpers.VerifySignature(obj, this.IsReading(), this.GetSignedData1Length(), this.GetSignedData2(), this.GetSignedData2Length(), digest, length, PgpHelpers.GetHashName(this.Reset()));
					result = flag2;
				}
			}
			return result;
		}

		private void SignDigest(SecretKeyPacket key, string password, byte[] digest, int length)
		{
			this.ValidateVersion(this.GetVersion());
			// SetLeftHash keeps only the first 2 digest bytes, and it runs before the secret
			// parameters are decrypted.
			this.SetLeftHash(digest, 2);
			object pubObj = key.DecryptSecretParameters(password);
			int num = this.IsNewPacket();
			int num2 = this.Reset();
			// Hash ids 12 and 14 are refused unless the decrypted key object is an EcKey; the
			// message names them SHA3-256 and SHA3-512.
			bool flag = (num2 == 12 || num2 == 14) && !(pubObj is EcKey);
			if (flag)
			{
				throw new PgpException(120, "SHA3-256/SHA3-512 cannot be used with " + PgpHelpers.GetPublicKeyName(num));
			}
			try
			{
				TextBuilder2 signature = new TextBuilder2();
				PgpHelpers.SignHash(num, pubObj, digest, length, PgpHelpers.GetHashName(num2), signature);
				// For algorithms 17, 19 and 22 the signature is split at half its length. A
				// 64-byte result gives 32 bytes to each part, and a 65-byte result gives 32 and
				// 33.
				flag = (num == 17 || num == 19 || num == 22);
				if (flag)
				{
					int num3 = signature.S() / 2;
					this.signedData1.t(signature.Y(), num3);
					this.signedData2.t(signature.Rc(num3), signature.S() - num3);
				}
				else
				{
					this.signedData1.t(signature.Y(), signature.S());
					this.signedData2.c();
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				// Cryptographic failures surface as PgpException 120, with the original exception
				// attached.
				throw new PgpException(ex, 120, PgpHelpers.GetErrorText(120));
			}
			// Algorithms 25 to 28 skip the issuer key id. All others store the signing key's id
			// through SetIssuerKeyId after the digest is computed, and a new entry lands in the
			// unhashed list.
			flag = (this.publicKeyAlgorithm == 27 || this.publicKeyAlgorithm == 28 || this.publicKeyAlgorithm == 25 || this.publicKeyAlgorithm == 26);
			if (!flag)
			{
				TextBuilder2 keyId = new TextBuilder2();
				key.WriteKeyId(keyId);
				this.SetIssuerKeyId(keyId.Y(), keyId.S());
			}
		}

		private void ComputeFinalHash(CryptoEngine hash, ByteBuffer3 output)
		{
			// Completes a hash the caller has already fed with the signed data, then copies the
			// digest into output.
			bool flag = hash == null;
			if (flag)
			{
				throw new PgpException(508, "hash is null.");
			}
			int num = this.GetVersion();
			this.ValidateVersion(num);
			byte[] array = new byte[2];
			try
			{
				TextBuilder2 trailer = new TextBuilder2();
				// The version 4 and 6 trailer is the hashed body prefix, then the version byte and
				// 0xFF, then a 4-byte hashed length given to FinishCipher. With hashedLength 40 on
				// version 4 that is the 40 prefix bytes, 04 FF, then 00 00 00 28.
				flag = (num == 4 || num == 6);
				if (flag)
				{
					array[0] = (byte)num;
					array[1] = byte.MaxValue;
					PgpHelpers.WriteRange(hash, base.GetBytes(), 0, this.GetHashedLength());
					PgpHelpers.WriteAll(hash, array, 2);
					Packet.WriteUInt(trailer, this.GetHashedLength(), 4);
				}
				else
				{
					// Version 3 uses only the signature type byte and the creation timestamp as
					// its trailer.
					flag = (num == 3);
					if (flag)
					{
						Packet.WriteUInt(trailer, this.GetSignatureType(), 1);
						Packet.WriteTimestamp(trailer, this.GetCreationTime());
					}
				}
				PgpHelpers.FinishCipher(hash, trailer.Y(), trailer.S());
				PgpHelpers.CopyOutputStream(hash, output);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException(ex);
			}
		}

		private void ComputeHash(PublicKeyPacket key, Packet data, ByteBuffer3 output)
		{
			// Builds the whole digest here: it creates the hash from the hash algorithm id, feeds
			// in the key and data according to data's tag, adds the trailer and copies the digest
			// into output.
			this.ValidateVersion(this.GetVersion());
			Packet packet = data;
			TextBuilder2 buffer = new TextBuilder2();
			try
			{
				int[] array = new int[5];
				byte[] array2 = new byte[2];
				CryptoEngine hash = PgpHelpers.CreateHashAlgorithm(this.Reset());
				// For all data except tag 11, the leading key is hashed first, using
				// key.GetBaseExpirationDays() as its byte count. Version 6 puts the salt, 155 and
				// a 4-byte count into one write, while other versions write 153 and then a 2-byte
				// count.
				bool flag = packet.GetTag() != 11;
				if (flag)
				{
					flag = (this.version == 6);
					if (flag)
					{
						buffer.t(this.salt.c(), this.salt.J());
						buffer.N(155);
						Packet.WriteUInt(buffer, key.GetBaseExpirationDays(), 4);
					}
					else
					{
						array2[0] = 153;
						PgpHelpers.WriteAll(hash, array2, 1);
						buffer.c();
						Packet.WriteUInt(buffer, key.GetBaseExpirationDays(), 2);
					}
					PgpHelpers.WriteAll(hash, buffer.Y(), buffer.S());
					PgpHelpers.WriteAll(hash, ((Packet)key).GetBytes(), key.GetBaseExpirationDays());
				}
				// Tag 13 requires signature types 16 to 19. Versions 4 and 6 hash 180 and a 4-byte
				// length before the bytes, while version 3 hashes the bytes alone.
				flag = (packet.GetTag() == 13);
				if (flag)
				{
					array[0] = 16;
					array[1] = 17;
					array[2] = 18;
					array[3] = 19;
					array2[0] = 180;
					this.ValidateSignatureType(array, 4);
					flag = (this.version == 4 || this.version == 6);
					if (flag)
					{
						PgpHelpers.WriteAll(hash, array2, 1);
						buffer.c();
						Packet.WriteUInt(buffer, packet.GetLength(), 4);
						PgpHelpers.WriteAll(hash, buffer.Y(), buffer.S());
					}
					PgpHelpers.WriteAll(hash, packet.GetBytes(), packet.GetLength());
				}
				else
				{
					// Tags 6, 14, 5 and 7 accept types 24, 25, 40, 32 and 31, but only types 24,
					// 25 and 40 hash the data packet as a second key. Types 32 and 31 add nothing
					// beyond the leading key.
					flag = (packet.GetTag() == 6 || packet.GetTag() == 14 || packet.GetTag() == 5 || packet.GetTag() == 7);
					if (flag)
					{
						array[0] = 24;
						array[1] = 25;
						array[2] = 40;
						array[3] = 32;
						array[4] = 31;
						this.ValidateSignatureType(array, 5);
						flag = (this.GetSignatureType() == 24 || this.GetSignatureType() == 25 || this.GetSignatureType() == 40);
						if (flag)
						{
							flag = (this.version == 6);
							if (flag)
							{
								array2[0] = 155;
							}
							else
							{
								array2[0] = 153;
							}
							// For these types the cast requires data to be a PublicKeyPacket, and
							// the count width is 4 for version 6 and 2 otherwise.
							PublicKeyPacket keyPacket = (PublicKeyPacket)packet;
							PgpHelpers.WriteAll(hash, array2, 1);
							buffer.c();
							Packet.WriteUInt(buffer, keyPacket.GetBaseExpirationDays(), (this.version == 6) ? 4 : 2);
							PgpHelpers.WriteAll(hash, buffer.Y(), buffer.S());
							PgpHelpers.WriteAll(hash, ((Packet)keyPacket).GetBytes(), keyPacket.GetBaseExpirationDays());
						}
					}
					else
					{
						// Literal data accepts types 0 and 1 and skips the leading key; version 6
						// hashes the salt right before the literal bytes.
						flag = (packet.GetTag() == 11);
						if (flag)
						{
							array[0] = 0;
							array[1] = 1;
							LiteralDataPacket literalData = (LiteralDataPacket)packet;
							this.ValidateSignatureType(array, 2);
							flag = (this.version == 6);
							if (flag)
							{
								PgpHelpers.WriteAll(hash, this.salt.c(), this.salt.J());
							}
							PgpHelpers.WriteAll(hash, literalData.StartReading(), literalData.GetDataLength());
						}
						else
						{
							// Any other tag is refused with PgpException 112.
							throw new PgpException(112, "Unsupported signature type " + packet.GetTag());
						}
					}
				}
				// Builds the same trailer as ComputeFinalHash, in the reused buffer after clearing
				// it.
				flag = (this.version == 4 || this.version == 6);
				if (flag)
				{
					array2[0] = (byte)this.version;
					array2[1] = byte.MaxValue;
					PgpHelpers.WriteAll(hash, base.GetBytes(), this.GetHashedLength());
					PgpHelpers.WriteAll(hash, array2, 2);
					buffer.c();
					Packet.WriteUInt(buffer, this.GetHashedLength(), 4);
				}
				else
				{
					flag = (this.GetVersion() == 3);
					if (flag)
					{
						buffer.c();
						Packet.WriteUInt(buffer, this.GetSignatureType(), 1);
						Packet.WriteTimestamp(buffer, this.GetCreationTime());
					}
				}
				PgpHelpers.FinishCipher(hash, buffer.Y(), buffer.S());
				PgpHelpers.CopyOutputStream(hash, output);
			}
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new PgpException(ex);
			}
		}

		private void ValidateSignatureType(int[] allowedTypes, int count)
		{
			int num = 0;
			// Only the first count entries are checked, and a null array throws with type 0 in the
			// message.
			bool flag = allowedTypes != null;
			if (flag)
			{
				num = this.GetSignatureType();
				for (int i = 0; i < count; i++)
				{
					flag = (num == allowedTypes[i]);
					if (flag)
					{
						return;
					}
				}
			}
			throw new PgpException(111, "Unexpected signature type " + num);
		}

		protected internal override void WriteBody(TextBuilder2 output)
		{
			// Encodes the fields in the order ParseBody reads them. Version 3 places the type,
			// creation time and 8-byte issuer id before the algorithms, while versions 4 and 6
			// follow the algorithms with the two subpacket areas.
			this.ValidateVersion(this.version);
			Packet.WriteUInt(output, this.version, 1);
			bool flag = this.version == 3;
			if (flag)
			{
				// Version 3 writes the fixed byte 5, which ParseBody checks for.
				Packet.WriteUInt(output, 5, 1);
			}
			Packet.WriteUInt(output, this.signatureType, 1);
			flag = (this.version == 3);
			if (flag)
			{
				Packet.WriteTimestamp(output, this.creationTime);
				Packet.WriteFixedEight(output, this.issuerKeyId.Y(), this.issuerKeyId.S());
			}
			Packet.WriteUInt(output, this.publicKeyAlgorithm, 1);
			Packet.WriteUInt(output, this.hashAlgorithm, 1);
			flag = (this.version == 4 || this.version == 6);
			if (flag)
			{
				WriteSubpackets(output, this.hashedSubpackets, this.version);
				// hashedLength is recorded between the two areas, so the unhashed subpackets lie
				// outside the prefix that both hash methods consume.
				this.hashedLength = output.S();
				WriteSubpackets(output, this.unhashedSubpackets, this.version);
			}
			output.R(this.leftHash.Y(), this.leftHash.S());
			flag = (this.version == 6);
			if (flag)
			{
				// Version 6 writes a one-byte salt size and then the salt; a size other than
				// GetCipherKeyBytes(hashAlgorithm) throws PgpException 106.
				int num = PgpHelpers.GetCipherKeyBytes(this.hashAlgorithm);
				flag = (num != this.salt.J());
				if (flag)
				{
					throw new PgpException(106, "Invalid salt for v6 signature.");
				}
				Packet.WriteUInt(output, num, 1);
				output.R(this.salt.c(), num);
			}
			// Algorithms 27 and 28 write signedData1 as raw bytes. Others write each non-empty
			// part as an MPI, so a packet that was never signed carries no signature value.
			flag = (this.publicKeyAlgorithm == 27 || this.publicKeyAlgorithm == 28);
			if (flag)
			{
				output.R(this.signedData1.Y(), this.signedData1.S());
			}
			else
			{
				flag = (this.signedData1.S() > 0);
				if (flag)
				{
					Packet.WriteMpiValue(output, this.signedData1.Y(), this.signedData1.S());
				}
				flag = (this.signedData2.S() > 0);
				if (flag)
				{
					Packet.WriteMpiValue(output, this.signedData2.Y(), this.signedData2.S());
				}
			}
		}

		protected internal override void ParseBody()
		{
			this.version = base.ReadUInt(1);
			// Any version other than 3, 4 or 6 throws before anything more is read.
			this.ValidateVersion(this.version);
			bool flag = this.version == 3;
			if (flag)
			{
				// A version 3 body must carry 5 in the byte after the version, or parsing fails
				// with 105.
				flag = (base.ReadUInt(1) != 5);
				if (flag)
				{
					throw new PgpException(105, "Unexpected data.");
				}
			}
			this.signatureType = base.ReadUInt(1);
			flag = (this.version == 3);
			if (flag)
			{
				this.creationTime = this.ReadTimestamp();
				this.issuerKeyId.c();
				this.WriteEightOctets(this.issuerKeyId);
			}
			this.publicKeyAlgorithm = base.ReadUInt(1);
			this.hashAlgorithm = base.ReadUInt(1);
			flag = (this.version == 4 || this.version == 6);
			if (flag)
			{
				this.hashedSubpackets.Clear();
				this.ReadSubpackets(this.hashedSubpackets, this.version);
				// The read position after the hashed area gives the hashed prefix length, matching
				// what WriteBody records.
				this.hashedLength = this.GetReadPosition();
				this.unhashedSubpackets.Clear();
				this.ReadSubpackets(this.unhashedSubpackets, this.version);
			}
			this.leftHash.c();
			base.ReadFixedBytes(this.leftHash, 2);
			flag = (this.version == 6);
			if (flag)
			{
				int num = base.ReadUInt(1);
				// The salt size byte must match the hash algorithm's expected size, or parsing
				// fails with 105.
				flag = (num != PgpHelpers.GetCipherKeyBytes(this.hashAlgorithm));
				if (flag)
				{
					throw new PgpException(105, "Unexpected data. The salt size MUST match the value defined for the hash algorithm.");
				}
				this.salt.b(this.ReadBytes(num));
			}
			flag = (this.publicKeyAlgorithm == 27 || this.publicKeyAlgorithm == 28);
			if (flag)
			{
				this.signedData1.c();
				this.signedData2.c();
				base.ReadFixedBytes(this.signedData1, -1);
			}
			else
			{
				this.signedData1.c();
				// Each MPI is read only while data remains, so a body that ends after the left
				// hash leaves both parts empty.
				flag = this.HasMoreData();
				if (flag)
				{
					this.ReadMpi(this.signedData1);
				}
				this.signedData2.c();
				flag = this.HasMoreData();
				if (flag)
				{
					this.ReadMpi(this.signedData2);
				}
			}
		}

		private void ReadSubpackets(ObjectList2 subpackets, int packetVersion)
		{
			// Reads a total length of 4 bytes for version 6 or 2 bytes otherwise, then reads
			// entries until that many bytes are used. Each entry is a length, a type byte whose
			// top bit marks it critical, and a body of length minus one.
			int num = (packetVersion == 6) ? 4 : 2;
			base.EnsureAvailable(num);
			int num2 = base.ReadUInt(num);
			bool flag = num2 > 0;
			if (flag)
			{
				base.EnsureAvailable(num2);
				int num3 = this.readPosition + num2;
				while (this.readPosition < num3)
				{
					int num4 = base.GetBytes()[this.readPosition++] & 255;
					// A first byte from 192 to 223 starts a two-byte length. For example, 193
					// followed by 10 gives (1 << 8) + 10 + 192 = 458.
					flag = (num4 >= 192 && num4 <= 223);
					if (flag)
					{
						if (this.readPosition >= num3)
						{
							throw new PgpException(105, "Unexpected data.");
						}
						num4 = (num4 - 192 << 8) + (base.GetBytes()[this.readPosition++] & 255) + 192;
					}
					else
					{
						// 255 introduces a 4-byte length; bytes below 192 and from 224 to 254 are
						// used as the length directly.
						flag = (num4 == 255);
						if (flag)
						{
							if (num3 - this.readPosition < 4)
							{
								throw new PgpException(105, "Unexpected data.");
							}
							num4 = PgpHelpers.ReadPackedInt(base.GetBytes(), this.readPosition, 4);
							this.readPosition += 4;
						}
					}
					// The length must be at least 1, to cover the type byte, and must fit in what
					// remains of the area; otherwise PgpException 105 is thrown.
					flag = (num4 < 1 || num4 > num3 - this.readPosition);
					if (flag)
					{
						throw new PgpException(105, "Unexpected data.");
					}
					byte b = base.GetBytes()[this.readPosition++];
					// The low 7 bits pick the class and bit 7 sets critical; for example, 0x9B
					// gives tag 27, critical.
					Packet subpacket = CreateSubpacket(b & 127, PgpHelpers.IsBitSet(b, 7));
					num4--;
					subpacket.AppendBytes(StringHelper2.W(base.GetBytes(), this.readPosition, num4), num4);
					this.readPosition += num4;
					subpackets.Add(subpacket);
				}
			}
		}

		private static void WriteSubpackets(TextBuilder2 output, ObjectList2 subpackets, int packetVersion)
		{
			// Each subpacket is encoded as length, type and body into a temporary buffer. The
			// total size is then written as 4 bytes for version 6 or 2 otherwise, followed by the
			// buffer.
			TextBuilder2 encoded = new TextBuilder2();
			TextBuilder2 body = new TextBuilder2();
			for (int i = 0; subpackets != null && i < subpackets.Count; i++)
			{
				Packet subpacket = (Packet)subpackets[i];
				// Any entry for which IsSubpacket is false throws PgpException 106.
				bool flag = subpacket.IsSubpacket();
				if (!flag)
				{
					throw new PgpException(106, PgpHelpers.GetErrorText(106));
				}
				body.t(subpacket.GetBytes(), subpacket.GetLength());
				// The length counts the type byte, so a 299-byte body gives 300, encoded as 192
				// and 108 since 300 - 192 = 108. Lengths below 192 take one byte, and lengths
				// above 8383 take 255 plus 4 bytes.
				int num = body.S() + 1;
				flag = (num > 8383);
				if (flag)
				{
					encoded.N(byte.MaxValue);
					PgpHelpers.AppendBigEndianBytes(encoded, (long)num, 4);
				}
				else
				{
					flag = (num >= 192);
					if (flag)
					{
						int num2 = num - 192;
						encoded.N((byte)((num2 >> 8) + 192));
						encoded.N((byte)(num2 & 255));
					}
					else
					{
						encoded.N((byte)(num & 255));
					}
				}
				byte b = (byte)(subpacket.GetTag() & 255);
				// Critical entries get bit 7 set on the type byte, which ReadSubpackets splits off
				// again.
				flag = subpacket.IsCritical();
				if (flag)
				{
					b |= 128;
				}
				encoded.N(b);
				encoded.R(body.Y(), body.S());
			}
			Packet.WriteUInt(output, encoded.S(), (packetVersion == 6) ? 4 : 2);
			output.R(encoded.Y(), encoded.S());
		}

		private static Packet CreateSubpacket(int tag, bool critical)
		{
			// Maps known tags to their typed classes. Only IntendedRecipientFingerprint and the
			// generic fallback receive the critical flag; the other typed classes are built
			// without it. Unknown tags become a plain Packet initialized with that tag.
			Packet subpacket = null;
			switch (tag)
			{
			case 2:
				subpacket = new SignatureCreationTime();
				break;
			case 3:
				subpacket = new SignatureExpirationTime();
				break;
			case 4:
				subpacket = new ExportableCertification();
				break;
			case 5:
				subpacket = new TrustSignatureSubpacket();
				break;
			case 6:
				subpacket = new Revocable();
				break;
			case 7:
				subpacket = new RevocationKey();
				break;
			case 9:
				subpacket = new KeyExpirationTime();
				break;
			case 10:
				subpacket = new Placeholder();
				break;
			case 11:
				subpacket = new PreferredSymmetricAlgorithms();
				break;
			case 12:
				subpacket = new RevocationKeySubpacket();
				break;
			case 16:
				subpacket = new IssuerKeyId();
				break;
			case 20:
				subpacket = new NotationData();
				break;
			case 21:
				subpacket = new PreferredHashAlgorithms();
				break;
			case 22:
				subpacket = new PreferredCompressionAlgorithms();
				break;
			case 23:
				subpacket = new KeyServerPreferences();
				break;
			case 24:
				subpacket = new PreferredKeyServer();
				break;
			case 25:
				subpacket = new PrimaryUserId();
				break;
			case 26:
				subpacket = new PolicyUri();
				break;
			case 27:
				subpacket = new KeyFlags();
				break;
			case 28:
				subpacket = new SignerUserId();
				break;
			case 29:
				subpacket = new RevocationReason();
				break;
			case 30:
				subpacket = new Features();
				break;
			case 31:
				subpacket = new SignatureTarget();
				break;
			case 32:
				subpacket = new EmbeddedSignature();
				break;
			case 33:
				subpacket = new IssuerFingerprint();
				break;
			case 35:
				subpacket = new IntendedRecipientFingerprint(critical);
				break;
			case 39:
				subpacket = new PreferredAeadCipherSuites();
				break;
			case 34:
				subpacket = new PreferredAeadAlgorithms();
				break;
			default:
				subpacket = new Packet();
				subpacket.Initialize(tag, critical);
				break;
			}
			return subpacket;
		}

		public override string ToString()
		{
			// Appends to descriptionBuffer after base.ToString(). Version 3 lists the creation
			// time and issuer id, versions 4 and 6 list both subpacket areas, and the salt and
			// signature parts appear only when present.
			base.ToString();
			this.descriptionBuffer.R("\r\n\tVersion: ");
			this.descriptionBuffer.J(this.GetVersion());
			this.descriptionBuffer.R("\r\n\tSignature Type: ");
			this.descriptionBuffer.J(this.GetSignatureType());
			this.descriptionBuffer.R(", ");
			this.descriptionBuffer.R(PgpHelpers.GetSignatureTypeName(this.GetSignatureType()));
			this.descriptionBuffer.R("\r\n\tPublic-key Algorithm: ");
			this.descriptionBuffer.R(PgpHelpers.GetPublicKeyName(this.IsNewPacket()));
			this.descriptionBuffer.R("\r\n\tHash Algorithm: ");
			this.descriptionBuffer.R(PgpHelpers.GetHashName(this.Reset()));
			bool flag = this.version != 4 && this.version != 6;
			if (flag)
			{
				flag = (this.GetVersion() == 3);
				if (flag)
				{
					this.descriptionBuffer.R("\r\n\tCreation Time: ");
					PgpHelpers.AppendFormattedDate(this.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", this.descriptionBuffer);
					this.descriptionBuffer.R("\r\n\tIssuer KeyId: ");
					PgpHelpers.AppendEncodedBytes(this.GetIssuerKeyId(), 8, this.descriptionBuffer);
				}
			}
			else
			{
				Packet.WriteListing("Hashed Subpacket", this.HashedSubpacketList(), this.descriptionBuffer);
				Packet.WriteListing("Unhashed Subpacket", this.UnhashedSubpacketList(), this.descriptionBuffer);
			}
			this.descriptionBuffer.R("\r\n\tLeft 16 bits Hash: ");
			PgpHelpers.AppendEncodedBytes(this.GetLength(), this.GetBytes(), this.descriptionBuffer);
			flag = (this.version == 6);
			if (flag)
			{
				this.descriptionBuffer.R("\r\n\tSalt: ");
				PgpHelpers.AppendEncodedBytes(this.salt.c(), this.salt.J(), this.descriptionBuffer);
			}
			flag = (this.GetSignedData1Length() > 0);
			if (flag)
			{
				this.descriptionBuffer.R("\r\n\tSigned Data1: ");
				PgpHelpers.AppendEncodedBytes(this.IsReading(), this.GetSignedData1Length(), this.descriptionBuffer);
			}
			flag = (this.GetSignedData2Length() > 0);
			if (flag)
			{
				this.descriptionBuffer.R("\r\n\tSigned Data2: ");
				PgpHelpers.AppendEncodedBytes(this.GetSignedData2(), this.GetSignedData2Length(), this.descriptionBuffer);
			}
			string result = this.descriptionBuffer.b();
			return result;
		}
	}
}
