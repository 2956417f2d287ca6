/*
 * Reads, writes, signs and verifies signature packets and their subpackets. A SignaturePacket
 * parses or serializes its body in one of two layouts. Version 3 keeps the creation time and
 * issuer ID as fixed fields; version 4 keeps them in hashed and unhashed subpacket lists. Getters
 * call EnsureParsed so fields are filled lazily from raw data, and setters call MarkModified.
 * ReadSubpackets decodes each subpacket into a typed class chosen by CreateSubpacket, and
 * WriteSubpackets encodes it back with a variable-size length prefix. hashedSubpacketLength, set
 * during parse or write, tells ComputeHash and ComputePacketHash how many body bytes to digest
 * before the trailer.
 */
using System;
using System.Security.Cryptography;
namespace App.ConnectionMetadata
{
	/// <summary>
	/// Holds one signature: header fields, two subpacket lists, the stored two-byte digest prefix
	/// and up to two signature MPIs. Version 3 keeps creationTime and issuerKeyId as fields.
	/// Version 4 keeps them in subpackets, and the getters below switch on the version.
	/// </summary>
	internal sealed class SignaturePacket : PgpPacket
	{
		private int version;
		private int signatureType;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private long creationTime;
		/// <summary>
		/// Number of body bytes from offset 0 through the end of the hashed subpacket area; both
		/// hash routines feed exactly this many body bytes. ParseBody sets it from the read offset
		/// and WriteBody from the output length.
		/// </summary>
		private int hashedSubpacketLength;
		private PacketList hashedSubpackets = new PacketList();
		private PacketList unhashedSubpackets = new PacketList();
		/// <summary>
		/// First two bytes of the digest, kept so VerifyHash can reject a mismatch before any
		/// public-key work.
		/// </summary>
		private ByteBuffer leftHashBits = new ByteBuffer();
		/// <summary>
		/// Signature value; for the split algorithms in SignHash it holds the first half and
		/// signedData2 the second.
		/// </summary>
		private ByteBuffer signedData1 = new ByteBuffer();
		private ByteBuffer signedData2 = new ByteBuffer();
		/// <summary>
		/// Issuer key ID as stored in version 3 bodies; SetIssuerKeyId keeps it in step with the
		/// issuer subpacket.
		/// </summary>
		private ByteBuffer issuerKeyId = new ByteBuffer();
		/// <summary>
		/// Defaults: version 4, signature type 0, algorithm ids 1 and 2, creation time now; both
		/// subpacket lists start empty.
		/// </summary>
		public SignaturePacket() : base()
		{
			this.SetTag(2);
			this.version = 4;
			this.signatureType = 0;
			this.publicKeyAlgorithm = 1;
			this.hashAlgorithm = 2;
			this.hashedSubpacketLength = 0;
			// Only version 3 serializes this field; version 4 relies on the creation-time
			// subpacket that AddDefaultSubpackets adds.
			this.creationTime = PgpUtilities.GetCurrentTime();
		}
		public int GetVersion()
		{
			this.EnsureParsed();
			int result = this.version;
			return result;
		}
		/// <summary>
		/// Setting the current value is a no-op and does not mark the packet modified. Any other
		/// value must be 3 or 4 or ValidateVersion throws before anything changes. A value of 3 or
		/// lower also clears the new-format flag.
		/// </summary>
		public void SetVersion(int value)
		{
			bool flag = this.version == value;
			if (!flag)
			{
				this.ValidateVersion(value);
				this.version = value;
				flag = (this.version > 3);
				if (!flag)
				{
					this.SetNewFormat(false);
				}
				this.MarkModified();
			}
		}
		public int GetSignatureType()
		{
			this.EnsureParsed();
			int result = this.signatureType;
			return result;
		}
		/// <summary>
		/// Like the other plain setters, this only changes state and calls MarkModified when the
		/// value differs; no range check is applied.
		/// </summary>
		public void SetSignatureType(int value)
		{
			bool flag = this.signatureType == value;
			if (!flag)
			{
				this.signatureType = value;
				this.MarkModified();
			}
		}
		public int GetPublicKeyAlgorithm()
		{
			this.EnsureParsed();
			int result = this.publicKeyAlgorithm;
			return result;
		}
		public void SetPublicKeyAlgorithm(int value)
		{
			bool flag = this.publicKeyAlgorithm == value;
			if (!flag)
			{
				this.publicKeyAlgorithm = value;
				this.MarkModified();
			}
		}
		public int GetHashAlgorithm()
		{
			this.EnsureParsed();
			int result = this.hashAlgorithm;
			return result;
		}
		public void SetHashAlgorithm(int value)
		{
			bool flag = this.hashAlgorithm == value;
			if (!flag)
			{
				this.hashAlgorithm = value;
				this.MarkModified();
			}
		}
		/// <summary>
		/// Returns the list field itself, so entries added to it are what WriteBody later emits.
		/// </summary>
		public PacketList GetHashedSubpackets()
		{
			this.EnsureParsed();
			PacketList result = this.hashedSubpackets;
			return result;
		}
		public PacketList GetUnhashedSubpackets()
		{
			this.EnsureParsed();
			PacketList result = this.unhashedSubpackets;
			return result;
		}
		public byte[] GetLeftHashBits()
		{
			this.EnsureParsed();
			byte[] result = this.leftHashBits.GetBytes();
			return result;
		}
		public int GetLeftHashLength()
		{
			this.EnsureParsed();
			int result = this.leftHashBits.GetLength();
			return result;
		}
		/// <summary>
		/// Copies the first length bytes of value; SignHash passes the full digest with length 2.
		/// </summary>
		public void SetLeftHashBits(byte[] value, int length)
		{
			this.leftHashBits.SetBytes(value, length);
			this.MarkModified();
		}
		public byte[] GetSignedData1()
		{
			this.EnsureParsed();
			byte[] result = this.signedData1.GetBytes();
			return result;
		}
		public int GetSignedData1Length()
		{
			this.EnsureParsed();
			int result = this.signedData1.GetLength();
			return result;
		}
		public byte[] GetSignedData2()
		{
			this.EnsureParsed();
			byte[] result = this.signedData2.GetBytes();
			return result;
		}
		public int GetSignedData2Length()
		{
			this.EnsureParsed();
			int result = this.signedData2.GetLength();
			return result;
		}
		/// <summary>
		/// Calls base GetData before reading the field; the value is only meaningful after
		/// ParseBody or WriteBody has run.
		/// </summary>
		public int GetHashedSubpacketLength()
		{
			this.EnsureParsed();
			base.GetData();
			int result = this.hashedSubpacketLength;
			return result;
		}
		/// <summary>
		/// Always adds a creation-time subpacket stamped now to the hashed list. Signature types 16
		/// through 19 also get preferred symmetric, hash and compression lists from PgpUtilities,
		/// plus features and key-server-preference subpackets, all hashed. Calling it twice adds
		/// duplicates, and FindSubpacket then returns the first.
		/// </summary>
		public void AddDefaultSubpackets(int type)
		{
			SignatureCreationTimePacket creationTimePacket = (SignatureCreationTimePacket)CreateSubpacket(2, false);
			creationTimePacket.SetTimeValue(PgpUtilities.GetCurrentTime());
			this.hashedSubpackets.Add(creationTimePacket);
			if (type <= 19 && type >= 16)
			{
				PreferredSymmetricAlgorithmsPacket symmetricPacket = (PreferredSymmetricAlgorithmsPacket)CreateSubpacket(11, false);
				// With FIPS mode on, every preferred symmetric algorithm must appear in the
				// default list. The first one that does not throws error 125, leaving the
				// creation-time subpacket already added.
				bool fipsEnabled = FipsSettings.Enabled;
				if (fipsEnabled)
				{
					byte[] algorithms = PgpUtilities.GetPreferredSymmetricAlgorithms();
					for (int i = 0; i < algorithms.Length; i++)
					{
						bool flag = !PgpUtilities.Contains(PgpUtilities.GetDefaultSymmetricAlgorithms(), algorithms[i]);
						if (flag)
						{
							throw new PgpException(125, PgpUtilities.GetSymmetricAlgorithmName(algorithms[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				symmetricPacket.SetValue(PgpUtilities.GetPreferredSymmetricAlgorithms(), PgpUtilities.GetPreferredSymmetricAlgorithmCount());
				this.hashedSubpackets.Add(symmetricPacket);
				PreferredHashAlgorithmsPacket hashPacket = (PreferredHashAlgorithmsPacket)CreateSubpacket(21, false);
				// Same check for hash algorithms with error 126; by this point the symmetric
				// preferences subpacket is already in the list.
				bool fipsEnabled2 = FipsSettings.Enabled;
				if (fipsEnabled2)
				{
					byte[] array = PgpUtilities.GetPreferredHashAlgorithms();
					for (int i = 0; i < array.Length; i++)
					{
						bool flag2 = !PgpUtilities.Contains(PgpUtilities.GetDefaultHashAlgorithms(), array[i]);
						if (flag2)
						{
							throw new PgpException(126, PgpUtilities.GetHashAlgorithmName(array[i]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				hashPacket.SetValue(PgpUtilities.GetPreferredHashAlgorithms(), PgpUtilities.GetPreferredHashAlgorithmCount());
				this.hashedSubpackets.Add(hashPacket);
				PreferredCompressionAlgorithmsPacket compressionPacket = (PreferredCompressionAlgorithmsPacket)CreateSubpacket(22, false);
				compressionPacket.SetValue(PgpUtilities.GetPreferredCompressionAlgorithms(), PgpUtilities.GetPreferredCompressionAlgorithmCount());
				this.hashedSubpackets.Add(compressionPacket);
				FeaturesPacket featuresPacket = (FeaturesPacket)CreateSubpacket(30, false);
				// Single-byte buffer shared by the features subpacket and then the
				// key-server-preferences subpacket.
				byte[] array2 = new byte[1];
				array2[0] = 1;
				featuresPacket.SetValue(array2, 1);
				this.hashedSubpackets.Add(featuresPacket);
				KeyServerPreferencesPacket keyServerPacket = (KeyServerPreferencesPacket)CreateSubpacket(23, false);
				array2[0] = 128;
				keyServerPacket.SetValue(array2, 1);
				this.hashedSubpackets.Add(keyServerPacket);
			}
		}
		/// <summary>
		/// Finishes the caller-supplied hash with this signature's trailer via ComputeHash, then
		/// checks the digest against key. VerifyWithPacket is the alternative when this class
		/// should hash the signed packet itself.
		/// </summary>
		public bool Verify(PublicKeyPacket key, IHashAlgorithm hash)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			this.ComputeHash(hash, digest);
			bool result = this.VerifyHash(key, digest.GetBytes(), digest.GetLength());
			return result;
		}
		/// <summary>
		/// ComputePacketHash creates a fresh hash for this signature's hashAlgorithm, feeds the key
		/// and packet in the layout matching the packet's tag, and then applies the trailer.
		/// </summary>
		public bool VerifyWithPacket(PublicKeyPacket key, PgpPacket packet)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			this.ComputePacketHash(key, packet, digest);
			bool result = this.VerifyHash(key, digest.GetBytes(), digest.GetLength());
			return result;
		}
		/// <summary>
		/// The version must be set before hashing because the trailer differs between 3 and 4. A
		/// secret key whose version is neither makes SetVersion throw. The caller's hash is
		/// completed here and its digest is signed.
		/// </summary>
		public void Sign(SecretKeyPacket secretKey, string passphrase, bool useVersion3, IHashAlgorithm hash)
		{
			ByteBuffer2 digest = new ByteBuffer2();
			bool flag = useVersion3;
			if (flag)
			{
				this.SetVersion(3);
			}
			else
			{
				this.SetVersion(secretKey.GetVersion());
			}
			this.ComputeHash(hash, digest);
			this.SignHash(secretKey, passphrase, digest.GetBytes(), digest.GetLength());
		}
		/// <summary>
		/// Version 3 returns the field. Version 4 looks for subpacket type 16 in the hashed list,
		/// then the unhashed one, and returns an empty array when neither has it.
		/// </summary>
		public byte[] GetIssuerKeyId()
		{
			byte[] result;
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				result = this.issuerKeyId.GetBytes();
			}
			else
			{
				IssuerKeyIdPacket keyIdPacket = (IssuerKeyIdPacket)this.FindSubpacket(16);
				result = ((keyIdPacket == null) ? EmptyArrays.Bytes : keyIdPacket.GetBinaryValue());
			}
			return result;
		}
		/// <summary>
		/// Updates an existing issuer subpacket in place or adds a new one to the unhashed list,
		/// and always sets the version 3 field too, so either layout serializes the same ID. The
		/// unhashed area is not digested, so SignHash can call this after signing without changing
		/// what was signed.
		/// </summary>
		public void SetIssuerKeyId(byte[] keyId, int length)
		{
			IssuerKeyIdPacket keyIdPacket = (IssuerKeyIdPacket)this.FindSubpacket(16);
			bool flag = keyIdPacket == null;
			if (flag)
			{
				IssuerKeyIdPacket newKeyIdPacket = (IssuerKeyIdPacket)CreateSubpacket(16, false);
				newKeyIdPacket.SetBinaryValue(keyId, length);
				this.GetUnhashedSubpackets().Add(newKeyIdPacket);
			}
			else
			{
				keyIdPacket.SetBinaryValue(keyId, length);
			}
			this.issuerKeyId.SetBytes(keyId, length);
			this.MarkModified();
		}
		/// <summary>
		/// Version 4 without a creation-time subpacket returns 0.
		/// </summary>
		public long GetCreationTime()
		{
			long result;
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				result = this.creationTime;
			}
			else
			{
				SignatureCreationTimePacket creationTimePacket = (SignatureCreationTimePacket)this.FindSubpacket(2);
				result = ((creationTimePacket == null) ? 0L : creationTimePacket.GetTimeValue());
			}
			return result;
		}
		/// <summary>
		/// Returns 0 for version 3, for a missing subpacket and for a subpacket whose value is 0
		/// alike.
		/// </summary>
		public uint GetKeyExpirationTime()
		{
			uint result;
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				result = 0u;
			}
			else
			{
				KeyExpirationTimePacket expirationPacket = (KeyExpirationTimePacket)this.FindSubpacket(9);
				result = ((expirationPacket == null) ? 0u : expirationPacket.GetUIntValue());
			}
			return result;
		}
		public bool HasKeyFlags()
		{
			// Tells a real key-flags subpacket apart from the default 15 that GetKeyFlags falls
			// back to.
			bool result = this.GetVersion() != 3 && this.FindSubpacket(27) != null;
			return result;
		}
		/// <summary>
		/// Falls back to 15 when there is nothing to read (version 3 or no type 27 subpacket).
		/// Otherwise it returns only the first flag byte, masked to 0 to 255.
		/// </summary>
		public int GetKeyFlags()
		{
			int result;
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				result = 15;
			}
			else
			{
				KeyFlagsPacket keyFlagsPacket = (KeyFlagsPacket)this.FindSubpacket(27);
				flag = (keyFlagsPacket == null);
				if (flag)
				{
					result = 15;
				}
				else
				{
					result = ((int)keyFlagsPacket.GetValue()[0] & 255);
				}
			}
			return result;
		}
		/// <summary>
		/// Unlike its neighbours it does not branch on version. It returns the first byte of a
		/// features subpacket, or 0 when there is none.
		/// </summary>
		public int GetFeatures()
		{
			FeaturesPacket featuresPacket = (FeaturesPacket)this.FindSubpacket(30);
			bool flag = featuresPacket == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				result = ((int)featuresPacket.GetValue()[0] & 255);
			}
			return result;
		}
		/// <summary>
		/// Returns only the fingerprint of the first revocation-key subpacket. The result is empty
		/// for version 3 or when no such subpacket exists.
		/// </summary>
		public byte[] GetRevocationKey()
		{
			byte[] result;
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				result = EmptyArrays.Bytes;
			}
			else
			{
				RevocationKeyPacket revocationKeyPacket = (RevocationKeyPacket)this.FindSubpacket(12);
				result = ((revocationKeyPacket == null) ? EmptyArrays.Bytes : revocationKeyPacket.GetFingerprint());
			}
			return result;
		}
		/// <summary>
		/// Reads the first reason subpacket, as GetRevocationReason does; the default code is 0.
		/// </summary>
		public int GetRevocationReasonCode()
		{
			int result;
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				result = 0;
			}
			else
			{
				RevocationReasonPacket reasonPacket = (RevocationReasonPacket)this.FindSubpacket(29);
				result = ((reasonPacket == null) ? 0 : reasonPacket.GetCode());
			}
			return result;
		}
		public string GetRevocationReason()
		{
			string result;
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				result = "";
			}
			else
			{
				RevocationReasonPacket reasonPacket = (RevocationReasonPacket)this.FindSubpacket(29);
				result = ((reasonPacket == null) ? "" : reasonPacket.GetReason());
			}
			return result;
		}
		/// <summary>
		/// Appends rather than replaces, so output should start empty if only this list is wanted.
		/// Falls back to the default list for version 3 or when the signature carries no
		/// preference.
		/// </summary>
		public void CopyPreferredSymmetricAlgorithms(ByteBuffer output)
		{
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				output.AppendBytes(PgpUtilities.GetDefaultSymmetricAlgorithms());
				return;
			}
			PreferredSymmetricAlgorithmsPacket symmetricPacket = (PreferredSymmetricAlgorithmsPacket)this.FindSubpacket(11);
			flag = (symmetricPacket == null);
			if (flag)
			{
				output.AppendBytes(PgpUtilities.GetDefaultSymmetricAlgorithms());
			}
			else
			{
				output.AppendBytes(symmetricPacket.GetValue(), symmetricPacket.GetValueLength());
			}
		}
		public void CopyPreferredHashAlgorithms(ByteBuffer output)
		{
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				output.AppendBytes(PgpUtilities.GetDefaultHashAlgorithms());
				return;
			}
			PreferredHashAlgorithmsPacket hashPacket = (PreferredHashAlgorithmsPacket)this.FindSubpacket(21);
			flag = (hashPacket == null);
			if (flag)
			{
				output.AppendBytes(PgpUtilities.GetDefaultHashAlgorithms());
			}
			else
			{
				output.AppendBytes(hashPacket.GetValue(), hashPacket.GetValueLength());
			}
		}
		/// <summary>
		/// The fallback here is the first 4 bytes of PacketConstants.DefaultCompressionAlgorithms
		/// rather than a PgpUtilities list.
		/// </summary>
		public void CopyPreferredCompressionAlgorithms(ByteBuffer output)
		{
			bool flag = this.GetVersion() == 3;
			if (flag)
			{
				output.AppendBytes(PacketConstants.DefaultCompressionAlgorithms, 4);
				return;
			}
			PreferredCompressionAlgorithmsPacket compressionPacket = (PreferredCompressionAlgorithmsPacket)this.FindSubpacket(22);
			flag = (compressionPacket == null);
			if (flag)
			{
				output.AppendBytes(PacketConstants.DefaultCompressionAlgorithms, 4);
			}
			else
			{
				output.AppendBytes(compressionPacket.GetValue(), compressionPacket.GetValueLength());
			}
		}
		/// <summary>
		/// Only 3 and 4 pass; any other value throws error 108 with the number in the message.
		/// </summary>
		private void ValidateVersion(int value)
		{
			bool flag = value == 3 || value == 4;
			if (!flag)
			{
				ByteBuffer message = new ByteBuffer();
				message.Assign("Do not support version ");
				message.AppendInt(value);
				message.Append("  signature packet");
				throw new PgpException(108, message.GetString());
			}
		}
		/// <summary>
		/// Returns the first subpacket whose tag equals type, searching the hashed list before the
		/// unhashed one, so a hashed entry wins over an unhashed duplicate. Returns null when
		/// neither list has it. Going through the getters forces parsing first.
		/// </summary>
		private PgpPacket FindSubpacket(int type)
		{
			PacketList subpackets = this.GetHashedSubpackets();
			for (int i = 0; i < subpackets.Count; i++)
			{
				PgpPacket subpacket = (PgpPacket)subpackets[i];
				bool flag = subpacket.GetTag() != type;
				if (!flag)
				{
					return subpacket;
				}
			}
			subpackets = this.GetUnhashedSubpackets();
			for (int j = 0; j < subpackets.Count; j++)
			{
				PgpPacket subpacket = (PgpPacket)subpackets[j];
				bool flag = subpacket.GetTag() != type;
				if (!flag)
				{
					return subpacket;
				}
			}
			return null;
		}
		/// <summary>
		/// Returns false without touching the key if the digest is under 2 bytes, the stored prefix
		/// is not exactly 2 bytes, or the first two digest bytes differ from it. Otherwise both
		/// MPIs and the digest go to PgpUtilities.VerifySignature, using the name of hashAlgorithm.
		/// </summary>
		private bool VerifyHash(PublicKeyPacket key, byte[] hash, int hashLength)
		{
			this.ValidateVersion(this.GetVersion());
			bool flag = hashLength < 2 || this.GetLeftHashLength() != 2;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				flag = (hash[0] != this.GetLeftHashBits()[0] || hash[1] != this.GetLeftHashBits()[1]);
				if (flag)
				{
					result = false;
				}
				else
				{
					object keyParameters = key.GetKeyParameters();
					bool flag2 = false;
					flag2 = PgpUtilities.VerifySignature(keyParameters, this.GetSignedData1(), this.GetSignedData1Length(), this.GetSignedData2(), this.GetSignedData2Length(), hash, hashLength, PgpUtilities.GetHashAlgorithmName(this.GetHashAlgorithm()));
					result = flag2;
				}
			}
			return result;
		}
		/// <summary>
		/// Steps run in order: store the digest prefix, sign and split the result, then record the
		/// signing key's ID as issuer. The issuer step is skipped if signing throws.
		/// </summary>
		private void SignHash(SecretKeyPacket secretKey, string passphrase, byte[] hash, int hashLength)
		{
			this.ValidateVersion(this.GetVersion());
			this.SetLeftHashBits(hash, 2);
			try
			{
				// The passphrase unlocks the key parameters here. A CryptographicException from
				// this or from signing is rethrown as PgpException 120.
				object keyParameters = secretKey.GetKeyParameters(passphrase);
				int algorithm = this.GetPublicKeyAlgorithm();
				ByteBuffer signature = new ByteBuffer();
				PgpUtilities.SignHash(keyParameters, hash, hashLength, PgpUtilities.GetHashAlgorithmName(this.GetHashAlgorithm()), signature);
				// For algorithm ids 17, 19 and 22 the raw signature is split into two MPIs; 64
				// bytes become 32 and 32, and an odd 65 becomes 32 then 33. Other algorithms store
				// one MPI and clear signedData2, which WriteBody then omits.
				switch (algorithm)
				{
				case 17:
				case 19:
				case 22:
				{
					int half = signature.GetLength() / 2;
					this.signedData1.SetBytes(signature.GetBytes(), half);
					this.signedData2.SetBytes(signature.GetBytesFrom(half), signature.GetLength() - half);
					break;
				}
				default:
					this.signedData1.SetBytes(signature.GetBytes(), signature.GetLength());
					this.signedData2.Clear();
					break;
				}
			}
			catch (CryptographicException e)
			{
				throw new PgpException(e, 120, PgpUtilities.GetErrorMessage(120));
			}
			ByteBuffer keyId = new ByteBuffer();
			secretKey.WriteKeyId(keyId);
			this.SetIssuerKeyId(keyId.GetBytes(), keyId.GetLength());
		}
		/// <summary>
		/// Completes a hash the caller has already fed with the signed content. A null hash throws
		/// 508. Version 4 adds body bytes 0 to hashedSubpacketLength, the bytes 4 and 255, and a
		/// trailer holding that length in 4 bytes. Version 3's trailer is the one-byte signature
		/// type and the creation time. For a hashed span of 30, the trailer is 00 00 00 1E.
		/// </summary>
		private void ComputeHash(IHashAlgorithm hash, ByteBuffer2 digest)
		{
			bool flag = hash == null;
			if (flag)
			{
				throw new PgpException(508, "hash is null.");
			}
			this.ValidateVersion(this.GetVersion());
			byte[] array = new byte[2];
			try
			{
				ByteBuffer trailer = new ByteBuffer();
				bool flag2 = this.GetVersion() == 4;
				if (flag2)
				{
					array[0] = 4;
					array[1] = 255;
					// Relies on hashedSubpacketLength already set by ParseBody or WriteBody; a
					// stale value would hash the wrong span.
					PgpUtilities.UpdateHash(hash, base.GetData(), 0, this.GetHashedSubpacketLength());
					PgpUtilities.UpdateHash(hash, array, 2);
					PgpPacket.WriteInt(trailer, this.GetHashedSubpacketLength(), 4);
				}
				else
				{
					flag2 = (this.GetVersion() == 3);
					if (flag2)
					{
						PgpPacket.WriteInt(trailer, this.GetSignatureType(), 1);
						PgpPacket.WriteTime(trailer, this.GetCreationTime());
					}
				}
				PgpUtilities.HashTrailer(hash, trailer.GetBytes(), trailer.GetLength());
				PgpUtilities.FinishHash(hash, digest);
			}
			catch (CryptographicException e)
			{
				throw new PgpException(e);
			}
		}
		/// <summary>
		/// Builds the whole digest itself: the signing key unless the packet is literal data, then
		/// the packet in a tag-specific form, then the same trailer as ComputeHash. Each branch
		/// first checks that the signature type suits the packet tag.
		/// </summary>
		private void ComputePacketHash(PublicKeyPacket key, PgpPacket packet, ByteBuffer2 digest)
		{
			this.ValidateVersion(this.GetVersion());
			PgpPacket signedPacket = packet;
			ByteBuffer buffer = new ByteBuffer();
			try
			{
				int[] array = new int[5];
				byte[] array2 = new byte[2];
				IHashAlgorithm hash = PgpUtilities.CreateHash(this.GetHashAlgorithm());
				// Every packet except tag 11 (handled as LiteralDataPacket below) is preceded in
				// the digest by the signing key: byte 153, its body length in 2 bytes, then the
				// body.
				bool flag = signedPacket.GetTag() != 11;
				if (flag)
				{
					array2[0] = 153;
					PgpUtilities.UpdateHash(hash, array2, 1);
					buffer.Clear();
					PgpPacket.WriteInt(buffer, key.GetBodyLength(), 2);
					PgpUtilities.UpdateHash(hash, buffer.GetBytes(), buffer.GetLength());
					PgpUtilities.UpdateHash(hash, key.GetData(), key.GetBodyLength());
				}
				// Tag 13 requires signature type 16 to 19. Version 4 prefixes the data with byte
				// 180 and a 4-byte length; version 3 hashes the data bare.
				flag = (signedPacket.GetTag() == 13);
				if (flag)
				{
					array[0] = 16;
					array[1] = 17;
					array[2] = 18;
					array[3] = 19;
					array2[0] = 180;
					this.CheckSignatureType(array, 4);
					flag = (this.GetVersion() == 4);
					if (flag)
					{
						PgpUtilities.UpdateHash(hash, array2, 1);
						buffer.Clear();
						PgpPacket.WriteInt(buffer, signedPacket.GetDataLength(), 4);
						PgpUtilities.UpdateHash(hash, buffer.GetBytes(), buffer.GetLength());
					}
					PgpUtilities.UpdateHash(hash, signedPacket.GetData(), signedPacket.GetDataLength());
				}
				else
				{
					// Tags 6, 14, 5 and 7 allow types 24, 25, 40, 32 and 31. For 24, 25 and 40 the
					// signed key is hashed after the signing key in the same 153-prefixed form, so
					// it must be a PublicKeyPacket. For 32 and 31 only the signing key is hashed.
					flag = (signedPacket.GetTag() == 6 || signedPacket.GetTag() == 14 || signedPacket.GetTag() == 5 || signedPacket.GetTag() == 7);
					if (flag)
					{
						array[0] = 24;
						array[1] = 25;
						array[2] = 40;
						array[3] = 32;
						array[4] = 31;
						this.CheckSignatureType(array, 5);
						flag = (this.GetSignatureType() == 24 || this.GetSignatureType() == 25 || this.GetSignatureType() == 40);
						if (flag)
						{
							array2[0] = 153;
							PublicKeyPacket signedKey = (PublicKeyPacket)signedPacket;
							PgpUtilities.UpdateHash(hash, array2, 1);
							buffer.Clear();
							PgpPacket.WriteInt(buffer, signedKey.GetBodyLength(), 2);
							PgpUtilities.UpdateHash(hash, buffer.GetBytes(), buffer.GetLength());
							PgpUtilities.UpdateHash(hash, signedKey.GetData(), signedKey.GetBodyLength());
						}
					}
					else
					{
						// Tag 11 accepts types 0 and 1 and hashes only the literal content. Any
						// other tag throws 112 after the key bytes have gone into the local hash.
						flag = (signedPacket.GetTag() != 11);
						if (!flag)
						{
							array[0] = 0;
							array[1] = 1;
							LiteralDataPacket literalPacket = (LiteralDataPacket)signedPacket;
							this.CheckSignatureType(array, 2);
							PgpUtilities.UpdateHash(hash, literalPacket.GetContent(), literalPacket.GetContentLength());
						}
						else
						{
							throw new PgpException(112, "Unsupported signature type.");
						}
					}
				}
				// Same trailer as ComputeHash. The buffer is cleared before reuse so length bytes
				// written earlier do not end up in the trailer.
				flag = (this.GetVersion() == 4);
				if (flag)
				{
					array2[0] = 4;
					array2[1] = 255;
					PgpUtilities.UpdateHash(hash, base.GetData(), this.GetHashedSubpacketLength());
					PgpUtilities.UpdateHash(hash, array2, 2);
					buffer.Clear();
					PgpPacket.WriteInt(buffer, this.GetHashedSubpacketLength(), 4);
				}
				else
				{
					flag = (this.GetVersion() == 3);
					if (flag)
					{
						buffer.Clear();
						PgpPacket.WriteInt(buffer, this.GetSignatureType(), 1);
						PgpPacket.WriteTime(buffer, this.GetCreationTime());
					}
				}
				PgpUtilities.HashTrailer(hash, buffer.GetBytes(), buffer.GetLength());
				PgpUtilities.FinishHash(hash, digest);
			}
			catch (CryptographicException e)
			{
				throw new PgpException(e);
			}
		}
		/// <summary>
		/// Returns when the current signature type is among the first count entries; a null list or
		/// no match throws 111. The count lets callers fill only part of the 5-slot array, such as
		/// 4 entries for tag 13.
		/// </summary>
		private void CheckSignatureType(int[] allowedTypes, int count)
		{
			bool flag = allowedTypes != null;
			if (flag)
			{
				int i = 0;
				while (i < count)
				{
					bool flag2 = this.GetSignatureType() != allowedTypes[i];
					if (!flag2)
					{
						return;
					}
					i++;
				}
			}
			throw new PgpException(111, "Unexpected signature type.");
		}
		/// <summary>
		/// Emits fields in the order ParseBody reads them. Version 3 adds a fixed byte, the
		/// creation time and the issuer ID. Version 4 adds the two subpacket areas after the
		/// algorithm bytes.
		/// </summary>
		protected internal override void WriteBody(ByteBuffer output)
		{
			this.ValidateVersion(this.version);
			PgpPacket.WriteInt(output, this.version, 1);
			bool flag = this.version == 3;
			if (flag)
			{
				// Version 3 carries a fixed byte 5 here, and ParseBody rejects any other value.
				PgpPacket.WriteInt(output, 5, 1);
			}
			PgpPacket.WriteInt(output, this.signatureType, 1);
			flag = (this.version == 3);
			if (flag)
			{
				PgpPacket.WriteTime(output, this.creationTime);
				PgpPacket.WriteBytes(output, this.issuerKeyId.GetBytes(), this.issuerKeyId.GetLength());
			}
			PgpPacket.WriteInt(output, this.publicKeyAlgorithm, 1);
			PgpPacket.WriteInt(output, this.hashAlgorithm, 1);
			flag = (this.version == 4);
			if (flag)
			{
				// The length is taken from output right after the hashed area. It matches the body
				// offset only if output was empty on entry, since ParseBody measures from the body
				// start.
				WriteSubpackets(output, this.hashedSubpackets);
				this.hashedSubpacketLength = output.GetLength();
				WriteSubpackets(output, this.unhashedSubpackets);
			}
			// The prefix is always written, then each MPI only if non-empty, so an unsigned packet
			// ends right after the prefix.
			output.AppendBytes(this.leftHashBits.GetBytes(), this.leftHashBits.GetLength());
			flag = (this.signedData1.GetLength() > 0);
			if (flag)
			{
				PgpPacket.WriteMpi(output, this.signedData1.GetBytes(), this.signedData1.GetLength());
			}
			flag = (this.signedData2.GetLength() > 0);
			if (flag)
			{
				PgpPacket.WriteMpi(output, this.signedData2.GetBytes(), this.signedData2.GetLength());
			}
		}
		protected internal override void ParseBody()
		{
			this.version = base.ReadInt(1);
			// Rejects versions other than 3 and 4 before reading further, so the layout branches
			// below see only those two.
			this.ValidateVersion(this.version);
			bool flag = this.version == 3;
			if (flag)
			{
				flag = (base.ReadInt(1) == 5);
				if (!flag)
				{
					throw new PgpException(105, "Unexpected data.");
				}
			}
			this.signatureType = base.ReadInt(1);
			flag = (this.version == 3);
			if (flag)
			{
				this.creationTime = base.ReadTime();
				this.issuerKeyId.Clear();
				// Version 3 stores the issuer key ID directly after the creation time, before the
				// algorithm bytes.
				this.ReadKeyId(this.issuerKeyId);
			}
			this.publicKeyAlgorithm = base.ReadInt(1);
			this.hashAlgorithm = base.ReadInt(1);
			flag = (this.version == 4);
			if (flag)
			{
				this.hashedSubpackets.Clear();
				this.ReadSubpackets(this.hashedSubpackets);
				// The offset after the hashed area becomes hashedSubpacketLength, covering the
				// header bytes, the 2-byte area length and the area itself.
				this.hashedSubpacketLength = base.GetOffset();
				this.unhashedSubpackets.Clear();
				this.ReadSubpackets(this.unhashedSubpackets);
			}
			this.leftHashBits.Clear();
			this.ReadBytes(this.leftHashBits, 2);
			this.signedData1.Clear();
			// Each MPI is read only while data remains, so one-MPI signatures leave signedData2
			// empty.
			flag = base.HasMoreData();
			if (flag)
			{
				this.ReadMpi(this.signedData1);
			}
			this.signedData2.Clear();
			flag = base.HasMoreData();
			if (flag)
			{
				this.ReadMpi(this.signedData2);
			}
		}
		/// <summary>
		/// Reads a 2-byte area length, then decodes subpackets until exactly that many bytes are
		/// used. Each subpacket length counts the type byte but not its own size prefix.
		/// </summary>
		private void ReadSubpackets(PacketList subpackets)
		{
			this.EnsureAvailable(2);
			int length = base.ReadInt(2);
			bool flag = length > 0;
			if (flag)
			{
				this.EnsureAvailable(length);
				int end = this.Offset + length;
				while (this.Offset < end)
				{
					byte[] array = base.GetData();
					int position = this.Offset;
					this.Offset = position + 1;
					int subpacketLength = (int)array[position] & 255;
					// A first byte of 192 to 223 starts a two-byte length: ((first - 192) << 8) +
					// second + 192. Bytes 192, 108 give 300, and bytes 223, 255 give 8383, the
					// largest two-byte value.
					flag = (subpacketLength >= 192 && subpacketLength <= 223);
					if (flag)
					{
						if (this.Offset >= end)
						{
							throw new PgpException(105, "Unexpected data.");
						}
						int high = subpacketLength - 192 << 8;
						array = base.GetData();
						position = this.Offset;
						this.Offset = position + 1;
						subpacketLength = high + ((int)array[position] & 255) + 192;
					}
					else
					{
						// Byte 255 introduces a 4-byte big-endian length; any other first byte is
						// the length itself.
						flag = (subpacketLength == 255);
						if (flag)
						{
							if (end - this.Offset < 4)
							{
								throw new PgpException(105, "Unexpected data.");
							}
							subpacketLength = PgpUtilities.ReadBigEndian(base.GetData(), this.Offset, 4);
							this.Offset += 4;
						}
					}
					// The length must cover at least the type byte and fit inside the declared
					// area, so truncated input throws 105 instead of reading past end.
					if (subpacketLength < 1 || subpacketLength > end - this.Offset)
					{
						throw new PgpException(105, "Unexpected data.");
					}
					array = base.GetData();
					position = this.Offset;
					this.Offset = position + 1;
					byte b = array[position];
					// The low 7 bits give the subpacket type and bit 7 the critical flag.
					PgpPacket subpacket = CreateSubpacket((int)b & 127, PgpUtilities.IsBitSet(b, 7));
					// Drops the type byte from the count so the stored data is only the value.
					subpacketLength--;
					subpacket.SetData(ArraySlices.Slice(base.GetData(), this.Offset, subpacketLength), subpacketLength);
					this.Offset += subpacketLength;
					subpackets.Add(subpacket);
				}
			}
		}
		/// <summary>
		/// Encodes each subpacket as size prefix, type byte and value, then writes the 2-byte total
		/// followed by the encoded bytes. A null or empty list writes a zero total. Any subpacket
		/// failing IsValid throws 106.
		/// </summary>
		private static void WriteSubpackets(ByteBuffer output, PacketList subpackets)
		{
			ByteBuffer encoded = new ByteBuffer();
			ByteBuffer body = new ByteBuffer();
			for (int i = 0; subpackets != null && i < subpackets.Count; i++)
			{
				PgpPacket subpacket = (PgpPacket)subpackets[i];
				bool flag = !subpacket.IsValid();
				if (flag)
				{
					throw new PgpException(106, PgpUtilities.GetErrorMessage(106));
				}
				body.SetBytes(subpacket.GetData(), subpacket.GetDataLength());
				// The encoded length counts the type byte. Above 8383 it is 255 plus 4 bytes. From
				// 192 to 8383 it takes two bytes; 300 gives remainder 108 and bytes 192, 108,
				// which ReadSubpackets decodes back to 300. Smaller values fit one byte.
				int length = body.GetLength() + 1;
				flag = (length > 8383);
				if (flag)
				{
					encoded.AppendByte(255);
					PgpUtilities.WriteBigEndian(encoded, (long)length, 4);
				}
				else
				{
					flag = (length >= 192);
					if (flag)
					{
						int remainder = length - 192;
						encoded.AppendByte((byte)((remainder >> 8) + 192));
						encoded.AppendByte((byte)(remainder & 255));
					}
					else
					{
						encoded.AppendByte((byte)(length & 255));
					}
				}
				int type = (int)subpacket.GetTag() & 255;
				// Bit 7 marks a critical subpacket, the same bit ReadSubpackets splits off.
				flag = subpacket.IsCritical();
				if (flag)
				{
					type |= 128;
				}
				encoded.AppendByte((byte)type);
				encoded.AppendBytes(body.GetBytes(), body.GetLength());
			}
			PgpPacket.WriteInt(output, encoded.GetLength(), 2);
			output.AppendBytes(encoded.GetBytes(), encoded.GetLength());
		}
		/// <summary>
		/// Maps a subpacket type to its typed class. Unlisted types (0, 1, 8, 13 to 15, 17 to 19
		/// and above 33) become a generic PgpPacket tagged with that type. The critical argument is
		/// applied only in that generic branch.
		/// </summary>
		private static PgpPacket CreateSubpacket(int type, bool critical)
		{
			PgpPacket subpacket = null;
			int num = type;
			switch (num)
			{
			case 2:
				subpacket = new SignatureCreationTimePacket();
				break;
			case 3:
				subpacket = new SignatureExpirationTimePacket();
				break;
			case 4:
				subpacket = new ExportablePacket();
				break;
			case 5:
				subpacket = new TrustSignaturePacket();
				break;
			case 6:
				subpacket = new RevocablePacket();
				break;
			case 7:
				subpacket = new ReservedSubpacket();
				break;
			case 9:
				subpacket = new KeyExpirationTimePacket();
				break;
			case 10:
				subpacket = new PlaceholderSubpacket();
				break;
			case 11:
				subpacket = new PreferredSymmetricAlgorithmsPacket();
				break;
			case 12:
				subpacket = new RevocationKeyPacket();
				break;
			case 16:
				subpacket = new IssuerKeyIdPacket();
				break;
			case 20:
				subpacket = new NotationDataPacket();
				break;
			case 21:
				subpacket = new PreferredHashAlgorithmsPacket();
				break;
			case 22:
				subpacket = new PreferredCompressionAlgorithmsPacket();
				break;
			case 23:
				subpacket = new KeyServerPreferencesPacket();
				break;
			case 24:
				subpacket = new PreferredKeyServerPacket();
				break;
			case 25:
				subpacket = new PrimaryUserIdPacket();
				break;
			case 26:
				subpacket = new PolicyUriPacket();
				break;
			case 27:
				subpacket = new KeyFlagsPacket();
				break;
			case 28:
				subpacket = new SignerUserIdPacket();
				break;
			case 29:
				subpacket = new RevocationReasonPacket();
				break;
			case 30:
				subpacket = new FeaturesPacket();
				break;
			case 31:
				subpacket = new SignatureTargetPacket();
				break;
			case 32:
				subpacket = new EmbeddedSignaturePacket();
				break;
			case 33:
				subpacket = new IssuerFingerprintPacket();
				break;
			default:
				subpacket = new PgpPacket();
				subpacket.SetSubpacketType(type, critical);
				break;
			}
			return subpacket;
		}
		/// <summary>
		/// Appends to the Text buffer after base.ToString. Version 4 lists both subpacket areas;
		/// version 3 prints the creation time and 8 bytes of issuer ID. Both end with the prefix
		/// and any non-empty MPIs.
		/// </summary>
		public override string ToString()
		{
			base.ToString();
			this.Text.Append("\r\n\tVersion: ");
			this.Text.AppendInt(this.GetVersion());
			this.Text.Append("\r\n\tSignature Type: ");
			this.Text.AppendInt(this.GetSignatureType());
			this.Text.Append(", ");
			this.Text.Append(PgpUtilities.GetSignatureTypeName(this.GetSignatureType()));
			this.Text.Append("\r\n\tPublic-key Algorithm: ");
			this.Text.Append(PgpUtilities.GetPublicKeyAlgorithmName(this.GetPublicKeyAlgorithm()));
			this.Text.Append("\r\n\tHash Algorithm: ");
			this.Text.Append(PgpUtilities.GetHashAlgorithmName(this.GetHashAlgorithm()));
			bool flag = this.GetVersion() == 4;
			if (flag)
			{
				PgpPacket.AppendSubpackets("Hashed Subpacket", this.GetHashedSubpackets(), this.Text);
				PgpPacket.AppendSubpackets("Unhashed Subpacket", this.GetUnhashedSubpackets(), this.Text);
			}
			else
			{
				flag = (this.GetVersion() == 3);
				if (flag)
				{
					this.Text.Append("\r\n\tCreation Time: ");
					PgpUtilities.AppendTime(this.GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", this.Text);
					this.Text.Append("\r\n\tIssuer KeyId: ");
					PgpUtilities.AppendHex(this.GetIssuerKeyId(), 8, this.Text);
				}
			}
			this.Text.Append("\r\n\tLeft 16 bits Hash: ");
			PgpUtilities.AppendHex(this.GetLeftHashBits(), this.GetLeftHashLength(), this.Text);
			flag = (this.GetSignedData1Length() > 0);
			if (flag)
			{
				this.Text.Append("\r\n\tSigned Data1: ");
				PgpUtilities.AppendHex(this.GetSignedData1(), this.GetSignedData1Length(), this.Text);
			}
			flag = (this.GetSignedData2Length() > 0);
			if (flag)
			{
				this.Text.Append("\r\n\tSigned Data2: ");
				PgpUtilities.AppendHex(this.GetSignedData2(), this.GetSignedData2Length(), this.Text);
			}
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Subpacket type 5 holding two one-byte values, level then amount, in the same order for
	/// reading and writing.
	/// </summary>
	internal sealed class TrustSignaturePacket : PgpPacket
	{
		private int level;
		private int amount;
		public TrustSignaturePacket() : base()
		{
			this.SetSubpacketType(5, false);
			this.level = 0;
			this.amount = 0;
		}
		public int GetLevel()
		{
			this.EnsureParsed();
			int result = this.level;
			return result;
		}
		public int GetAmount()
		{
			this.EnsureParsed();
			int result = this.amount;
			return result;
		}
		protected internal override void WriteBody(ByteBuffer output)
		{
			PgpPacket.WriteInt(output, this.level, 1);
			PgpPacket.WriteInt(output, this.amount, 1);
		}
		protected internal override void ParseBody()
		{
			this.level = this.ReadInt(1);
			this.amount = this.ReadInt(1);
		}
		public override string ToString()
		{
			base.ToString();
			this.Text.Append("\r\n\t\t\tLevel: ");
			this.Text.AppendInt(this.GetLevel());
			this.Text.Append("\r\n\t\t\tAmount: ");
			this.Text.AppendInt(this.GetAmount());
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Type 12 holds a class byte, an algorithm byte and a fingerprint. Parsing always reads 20
	/// fingerprint bytes; writing emits however many the buffer holds.
	/// </summary>
	internal sealed class RevocationKeyPacket : PgpPacket
	{
		private int revocationClass;
		private int publicKeyAlgorithm;
		private ByteBuffer fingerprint = new ByteBuffer();
		public RevocationKeyPacket() : base()
		{
			this.SetSubpacketType(12, false);
			this.revocationClass = 0;
			this.publicKeyAlgorithm = 0;
		}
		public int GetRevocationClass()
		{
			base.EnsureParsed();
			int result = this.revocationClass;
			return result;
		}
		public int GetPublicKeyAlgorithm()
		{
			base.EnsureParsed();
			int result = this.publicKeyAlgorithm;
			return result;
		}
		public byte[] GetFingerprint()
		{
			base.EnsureParsed();
			byte[] result = this.fingerprint.GetBytes();
			return result;
		}
		public int GetFingerprintLength()
		{
			base.EnsureParsed();
			int result = this.fingerprint.GetLength();
			return result;
		}
		protected internal override void WriteBody(ByteBuffer output)
		{
			PgpPacket.WriteInt(output, this.revocationClass, 1);
			PgpPacket.WriteInt(output, this.publicKeyAlgorithm, 1);
			output.AppendBytes(this.fingerprint.GetBytes(), this.fingerprint.GetLength());
		}
		protected internal override void ParseBody()
		{
			this.revocationClass = this.ReadInt(1);
			this.publicKeyAlgorithm = this.ReadInt(1);
			this.fingerprint.Clear();
			this.ReadBytes(this.fingerprint, 20);
		}
		public override string ToString()
		{
			base.ToString();
			this.Text.Append("\r\n\t\t\tClass: ");
			this.Text.AppendInt(this.GetRevocationClass());
			this.Text.Append("\r\n\t\t\tPublic-key Algorithm: ");
			this.Text.Append(PgpUtilities.GetPublicKeyAlgorithmName(this.GetPublicKeyAlgorithm()));
			this.Text.Append("\r\n\t\t\tFingerprint: ");
			PgpUtilities.AppendHex(this.GetFingerprint(), this.GetFingerprintLength(), this.Text);
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Type 20 laid out as 4-byte flags, a 2-byte name length, a 2-byte value length, then the name
	/// and value bytes.
	/// </summary>
	internal sealed class NotationDataPacket : PgpPacket
	{
		private int flags;
		private ByteBuffer name = new ByteBuffer();
		private ByteBuffer value = new ByteBuffer();
		public NotationDataPacket() : base()
		{
			this.SetSubpacketType(20, false);
			this.flags = 0;
		}
		public int GetFlags()
		{
			this.EnsureParsed();
			int result = this.flags;
			return result;
		}
		public string GetName()
		{
			this.EnsureParsed();
			string result = this.name.GetString();
			return result;
		}
		public string GetValue()
		{
			this.EnsureParsed();
			string result = this.value.GetString();
			return result;
		}
		protected internal override void WriteBody(ByteBuffer output)
		{
			// Name and value are encoded first so the length fields hold the encoded byte counts
			// written after them.
			ByteBuffer nameBytes = new ByteBuffer();
			ByteBuffer valueBytes = new ByteBuffer();
			PgpPacket.WriteString(nameBytes, this.name.GetString());
			PgpPacket.WriteString(valueBytes, this.value.GetString());
			PgpPacket.WriteInt(output, this.flags, 4);
			PgpPacket.WriteInt(output, nameBytes.GetLength(), 2);
			PgpPacket.WriteInt(output, valueBytes.GetLength(), 2);
			output.AppendBytes(nameBytes.GetBytes(), nameBytes.GetLength());
			output.AppendBytes(valueBytes.GetBytes(), valueBytes.GetLength());
		}
		protected internal override void ParseBody()
		{
			this.flags = this.ReadInt(4);
			int nameLength = this.ReadInt(2);
			int valueLength = this.ReadInt(2);
			this.name.Clear();
			this.ReadString(this.name, nameLength);
			this.value.Clear();
			this.ReadString(this.value, valueLength);
		}
		public override string ToString()
		{
			base.ToString();
			this.Text.Append("\r\n\t\t\tFlags: ");
			this.Text.AppendInt(this.GetFlags());
			this.Text.Append("\r\n\t\t\tName: ");
			this.Text.Append(this.GetName());
			this.Text.Append("\r\n\t\t\tValue: ");
			this.Text.Append(this.GetValue());
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Type 29: a one-byte code followed by the reason text, read with length -1 as the body's last
	/// field.
	/// </summary>
	internal sealed class RevocationReasonPacket : PgpPacket
	{
		private int code;
		private ByteBuffer reason = new ByteBuffer();
		public RevocationReasonPacket() : base()
		{
			this.SetSubpacketType(29, false);
			this.code = 0;
		}
		public int GetCode()
		{
			this.EnsureParsed();
			int result = this.code;
			return result;
		}
		public string GetReason()
		{
			this.EnsureParsed();
			string result = this.reason.GetString();
			return result;
		}
		protected internal override void WriteBody(ByteBuffer output)
		{
			PgpPacket.WriteInt(output, this.code, 1);
			PgpPacket.WriteString(output, this.reason.GetString());
		}
		protected internal override void ParseBody()
		{
			this.code = this.ReadInt(1);
			this.reason.Clear();
			this.ReadString(this.reason, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.Text.Append("\r\n\t\t\tCode: ");
			this.Text.AppendInt(this.GetCode());
			this.Text.Append("\r\n\t\t\tReason: ");
			this.Text.Append(this.GetReason());
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Type 31: public-key and hash algorithm bytes followed by the hash bytes, read with length -1
	/// as the last field.
	/// </summary>
	internal sealed class SignatureTargetPacket : PgpPacket
	{
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private ByteBuffer hash = new ByteBuffer();
		public SignatureTargetPacket() : base()
		{
			this.SetSubpacketType(31, false);
			this.publicKeyAlgorithm = 0;
			this.hashAlgorithm = 0;
		}
		public int GetPublicKeyAlgorithm()
		{
			this.EnsureParsed();
			int result = this.publicKeyAlgorithm;
			return result;
		}
		public int GetHashAlgorithm()
		{
			this.EnsureParsed();
			int result = this.hashAlgorithm;
			return result;
		}
		public byte[] GetHash()
		{
			this.EnsureParsed();
			byte[] result = this.hash.GetBytes();
			return result;
		}
		public int GetHashLength()
		{
			this.EnsureParsed();
			int result = this.hash.GetLength();
			return result;
		}
		protected internal override void WriteBody(ByteBuffer output)
		{
			PgpPacket.WriteInt(output, this.publicKeyAlgorithm, 1);
			PgpPacket.WriteInt(output, this.hashAlgorithm, 1);
			output.AppendBytes(this.hash.GetBytes(), this.hash.GetLength());
		}
		protected internal override void ParseBody()
		{
			this.publicKeyAlgorithm = this.ReadInt(1);
			this.hashAlgorithm = this.ReadInt(1);
			this.hash.Clear();
			this.ReadBytes(this.hash, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.Text.Append("\r\n\t\t\tPublic-key Algorithm: ");
			this.Text.Append(PgpUtilities.GetPublicKeyAlgorithmName(this.GetPublicKeyAlgorithm()));
			this.Text.Append("\r\n\t\t\tHash Algorithm: ");
			this.Text.Append(PgpUtilities.GetHashAlgorithmName(this.GetHashAlgorithm()));
			this.Text.Append("\r\n\t\t\tHash: ");
			PgpUtilities.AppendHex(this.GetHash(), this.GetHashLength(), this.Text);
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Type 33: a version byte, 4 by default, followed by the fingerprint bytes. Its getters read
	/// the buffers directly without calling EnsureParsed.
	/// </summary>
	internal sealed class IssuerFingerprintPacket : PgpSubpacket
	{
		private int version;
		private ByteBuffer fingerprint = new ByteBuffer();
		public IssuerFingerprintPacket() : base()
		{
			this.InitSubpacket(33, 4, false);
			this.version = 4;
			this.Mode = 3;
		}
		public byte[] GetFingerprint()
		{
			byte[] result = this.fingerprint.GetBytes();
			return result;
		}
		public int GetFingerprintLength()
		{
			int result = this.fingerprint.GetLength();
			return result;
		}
		protected internal override void WriteBody(ByteBuffer output)
		{
			output.AppendChar((char)(this.version & 255));
			output.AppendBytes(this.fingerprint.GetBytes(), this.fingerprint.GetLength());
		}
		protected internal override void ParseBody()
		{
			this.version = this.ReadInt(1);
			this.fingerprint.Clear();
			this.ReadBytes(this.fingerprint, -1);
		}
		public override string ToString()
		{
			base.ToString();
			this.Text.Append("\r\n\t\t\tVersion: ");
			this.Text.AppendInt(this.version);
			this.Text.Append("\r\n\t\t\tIssuer Fingerprint: ");
			PgpUtilities.AppendHex(this.GetFingerprint(), this.GetFingerprintLength(), this.Text);
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Value is a list of algorithm ids; ToString names each of the first GetValueLength bytes
	/// after the base text.
	/// </summary>
	internal sealed class PreferredSymmetricAlgorithmsPacket : PgpSubpacket
	{
		public PreferredSymmetricAlgorithmsPacket() : base()
		{
			this.InitSubpacket(11, 4, false);
			this.Mode = 3;
		}
		public override string ToString()
		{
			base.ToString();
			byte[] array = this.GetValue();
			for (int i = 0; i < this.GetValueLength(); i++)
			{
				this.Text.Append(", ");
				this.Text.Append(PgpUtilities.GetSymmetricAlgorithmName(array[i]));
			}
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Same layout as the symmetric list, named through GetHashAlgorithmName.
	/// </summary>
	internal sealed class PreferredHashAlgorithmsPacket : PgpSubpacket
	{
		public PreferredHashAlgorithmsPacket() : base()
		{
			this.InitSubpacket(21, 4, false);
			this.Mode = 3;
		}
		public override string ToString()
		{
			base.ToString();
			byte[] array = this.GetValue();
			for (int i = 0; i < this.GetValueLength(); i++)
			{
				this.Text.Append(", ");
				this.Text.Append(PgpUtilities.GetHashAlgorithmName(array[i]));
			}
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// Same layout again; CopyPreferredCompressionAlgorithms copies its value verbatim.
	/// </summary>
	internal sealed class PreferredCompressionAlgorithmsPacket : PgpSubpacket
	{
		public PreferredCompressionAlgorithmsPacket() : base()
		{
			this.InitSubpacket(22, 4, false);
			this.Mode = 3;
		}
		public override string ToString()
		{
			base.ToString();
			byte[] array = this.GetValue();
			for (int i = 0; i < this.GetValueLength(); i++)
			{
				this.Text.Append(", ");
				this.Text.Append(PgpUtilities.GetCompressionAlgorithmName(array[i]));
			}
			string result = this.Text.GetString();
			return result;
		}
	}
	/// <summary>
	/// This and the classes below only bind a type number and settings through InitSubpacket; they
	/// leave body reading and writing to PgpSubpacket.
	/// </summary>
	internal sealed class SignatureCreationTimePacket : PgpSubpacket
	{
		public SignatureCreationTimePacket() : base()
		{
			this.InitSubpacket(2, 2, false);
			this.Mode = 3;
		}
	}
	internal sealed class SignatureExpirationTimePacket : PgpSubpacket
	{
		public SignatureExpirationTimePacket() : base()
		{
			this.InitSubpacket(3, 6, false);
			this.Mode = 3;
		}
	}
	internal sealed class ExportablePacket : PgpSubpacket
	{
		public ExportablePacket() : base()
		{
			this.InitSubpacket(4, 5, false);
			this.Mode = 3;
		}
	}
	internal sealed class RevocablePacket : PgpSubpacket
	{
		public RevocablePacket() : base()
		{
			this.InitSubpacket(6, 1, false);
			this.Mode = 3;
		}
	}
	internal sealed class ReservedSubpacket : PgpSubpacket
	{
		public ReservedSubpacket() : base()
		{
			this.InitSubpacket(7, 5, false);
			this.Mode = 3;
		}
	}
	internal sealed class KeyExpirationTimePacket : PgpSubpacket
	{
		public KeyExpirationTimePacket() : base()
		{
			this.InitSubpacket(9, 6, false);
			this.Mode = 3;
		}
	}
	internal sealed class PlaceholderSubpacket : PgpSubpacket
	{
		public PlaceholderSubpacket() : base()
		{
			this.InitSubpacket(10, 4, false);
			this.Mode = 3;
		}
	}
	internal sealed class EmbeddedSignaturePacket : PgpSubpacket
	{
		public EmbeddedSignaturePacket() : base()
		{
			this.InitSubpacket(32, 4, false);
			this.Mode = 3;
		}
	}
	/// <summary>
	/// SetIssuerKeyId fills its binary value and adds new ones to the unhashed list; GetIssuerKeyId
	/// reads it back for version 4.
	/// </summary>
	internal sealed class IssuerKeyIdPacket : PgpSubpacket
	{
		public IssuerKeyIdPacket() : base()
		{
			this.InitSubpacket(16, 3, false);
			this.Mode = 3;
		}
	}
	internal sealed class KeyServerPreferencesPacket : PgpSubpacket
	{
		public KeyServerPreferencesPacket() : base()
		{
			this.InitSubpacket(23, 4, false);
			this.Mode = 3;
		}
	}
	internal sealed class PreferredKeyServerPacket : PgpSubpacket
	{
		public PreferredKeyServerPacket() : base()
		{
			this.InitSubpacket(24, 1, false);
			this.Mode = 3;
		}
	}
	internal sealed class PrimaryUserIdPacket : PgpSubpacket
	{
		public PrimaryUserIdPacket() : base()
		{
			this.InitSubpacket(25, 5, false);
			this.Mode = 3;
		}
	}
	internal sealed class PolicyUriPacket : PgpSubpacket
	{
		public PolicyUriPacket() : base()
		{
			this.InitSubpacket(26, 1, false);
			this.Mode = 3;
		}
	}
	/// <summary>
	/// GetKeyFlags reads only the first byte of its value.
	/// </summary>
	internal sealed class KeyFlagsPacket : PgpSubpacket
	{
		public KeyFlagsPacket() : base()
		{
			this.InitSubpacket(27, 4, false);
			this.Mode = 3;
		}
	}
	internal sealed class SignerUserIdPacket : PgpSubpacket
	{
		public SignerUserIdPacket() : base()
		{
			this.InitSubpacket(28, 1, false);
			this.Mode = 3;
		}
	}
	/// <summary>
	/// AddDefaultSubpackets gives it a one-byte value, and GetFeatures reads that first byte.
	/// </summary>
	internal sealed class FeaturesPacket : PgpSubpacket
	{
		public FeaturesPacket() : base()
		{
			this.InitSubpacket(30, 4, false);
			this.Mode = 3;
		}
	}
}
