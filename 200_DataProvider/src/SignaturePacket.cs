/*
 * Reads, writes, hashes, signs and verifies a signature packet (tag 2) in either the version 3 or
 * the version 4 layout. OnBodyComplete parses the body into fields and, for version 4, into hashed
 * and unhashed subpacket lists through ReadSubpackets and CreateSubpacket. WriteBody rebuilds the
 * same layout and records hashedDataLength. ComputeHash and ComputeCertificationHash feed the
 * hashed body and a trailer into a hash. SignHash then fills leftHash and the signature parts, and
 * VerifyHash checks them. Getters call base.CompletePacket first, and setters call base.BeginWrite
 * after a change.
 */
namespace DataProvider {
	using System;
	
	/// <summary> A class that contains a signature packet.
	/// 
	/// </summary>
	internal sealed class SignaturePacket:PacketBase {
		/// <summary>
		/// Only 3 or 4 pass CheckVersion. The version selects the body layout used by WriteBody and
		/// OnBodyComplete and the trailer used when hashing.
		/// </summary>
		private int version;
		private int signatureType;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		/// <summary>
		/// Written and hashed only in the version 3 layout; a version 4 signature keeps its time in
		/// a tag 2 subpacket.
		/// </summary>
		private long creationTime;
		/// <summary>
		/// Count of body bytes covered by a version 4 hash. WriteBody takes it from output.x()
		/// right after the hashed subpackets, and OnBodyComplete takes it from GetIsDirectory at
		/// the same point.
		/// </summary>
		private int hashedDataLength;
		private ItemList hashedSubpackets = new ItemList();
		/// <summary>
		/// These subpackets are written after hashedDataLength is taken, so the hash never covers
		/// them. SetIssuerKeyId adds new issuer key ids here.
		/// </summary>
		private ItemList unhashedSubpackets = new ItemList();
		/// <summary>
		/// After signing this holds the first two digest bytes. VerifyHash compares them to reject
		/// a mismatched digest before the full signature check.
		/// </summary>
		private TextBuilder leftHash = new TextBuilder();
		/// <summary>
		/// Holds the whole signature for most algorithms, or only its first half for algorithms 17,
		/// 19 and 22.
		/// </summary>
		private TextBuilder signatureData1 = new TextBuilder();
		/// <summary>
		/// Holds the second half of a split signature. It is written only when non-empty and read
		/// only while body data remains.
		/// </summary>
		private TextBuilder signatureData2 = new TextBuilder();
		/// <summary>
		/// Issuer key id for the version 3 layout, written as eight bytes. SetIssuerKeyId also
		/// keeps it in a tag 16 subpacket.
		/// </summary>
		private TextBuilder keyId = new TextBuilder();

		public SignaturePacket() {
			// A new packet defaults to version 4, signature type 0, public key algorithm 1, hash
			// algorithm 2 and the current Unix time.
			SetTag(2);
			version = 4;
			signatureType = 0;
			publicKeyAlgorithm = 1;
			hashAlgorithm = 2;
			hashedDataLength = 0;
			creationTime = PgpUtility.GetUnixTimestamp();
		}

		/// <summary>Getter for version.  </summary> 
		/// <returns> this object's version.
		/// </returns>
		public int IsCritical() {
			// Returns the version; every version test in this class goes through this call.
			base.CompletePacket();
			int result = version;
			return result;
		}

		/// <summary>Setter for version.
		/// </summary>
		/// <param name="value">the version to set.
		/// </param>
		public void SetVersion(int value) {
			// Setting the same value changes nothing and marks no rewrite. Any other value must be
			// 3 or 4. Moving to version 3 also calls SetComplete(false), and base.BeginWrite marks
			// the change.
			bool skip = version == value;
			
			if (!skip) {
				CheckVersion(value);
				version = value;
				skip = version > 3;
				
				if (!skip) {
					this.SetComplete(false);
				}
				
				// base is named explicitly because this class's own BeginWrite returns
				// signatureData2 instead.
				base.BeginWrite();
			}
		}

		/// <summary>Getter for type.  </summary> 
		/// <returns> this object's type.
		/// </returns>
		public int GetSignatureType() {
			base.CompletePacket();
			int result = signatureType;
			return result;
		}

		/// <summary>Setter for type.
		/// </summary>
		/// <param name="value">the type to set.
		/// </param>
		public void ReadNumber(int value) {
			// Sets the signature type. Because this hides the inherited ReadNumber(int), parsing
			// code in this class calls base.ReadNumber.
			bool skip = signatureType == value;
			
			if (!skip) {
				signatureType = value;
				base.BeginWrite();
			}
		}

		/// <summary>Getter for the public key algorithm.  </summary> 
		/// <returns> this object's public key algorithm.
		/// </returns>
		public int GetPath() {
			// Returns the public key algorithm id, which SignHash uses to decide whether to split
			// the signature.
			base.CompletePacket();
			int result = publicKeyAlgorithm;
			return result;
		}

		/// <summary>Setter for the public key algorithm.
		/// </summary>
		/// <param name="value">the public key algorithm to set.
		/// </param>
		public void SetPublicKeyAlgorithm(int value) {
			bool skip = publicKeyAlgorithm == value;
			
			if (!skip) {
				publicKeyAlgorithm = value;
				base.BeginWrite();
			}
		}

		/// <summary>Getter for the hash algorithm.  </summary> 
		/// <returns> this object's hash algorithm.
		/// </returns>
		public int IsEnabled() {
			// Returns the hash algorithm id. That id picks the hash name used for signing and
			// verifying and the hash built in ComputeCertificationHash.
			base.CompletePacket();
			int result = hashAlgorithm;
			return result;
		}

		/// <summary>Setter for the hash algorithm.
		/// </summary>
		/// <param name="value">the hash algorithm to set.
		/// </param>
		public void SetHashAlgorithm(int value) {
			bool skip = hashAlgorithm == value;
			
			if (!skip) {
				hashAlgorithm = value;
				base.BeginWrite();
			}
		}

		/// <summary>Returns the list of hashed subpackets.
		/// </summary>
		public ItemList IsSubpacket() {
			// Returns the hashed subpacket list, which FindSubpacket searches before the unhashed
			// list.
			base.CompletePacket();
			ItemList result = hashedSubpackets;
			return result;
		}

		/// <summary>Returns the list of unhashed subpackets, which are not
		/// covered by the signature.
		/// </summary>
		public ItemList GetUnhashedSubpackets() {
			base.CompletePacket();
			ItemList result = unhashedSubpackets;
			return result;
		}

		/// <summary>Returns the left 16 bits of the computed hash.
		/// </summary>
		public byte[] Reset() {
			// Returns the stored left hash bytes; GetLeftHashLength returns their count.
			base.CompletePacket();
			byte[] result = leftHash.l();
			return result;
		}

		/// <summary>Returns the number of bytes of the left hash bits.
		/// </summary>
		public int GetLeftHashLength() {
			base.CompletePacket();
			int result = leftHash.x();
			return result;
		}

		/// <summary>Sets the left bits of the computed hash.
		/// </summary>
		public void SetLeftHash(byte[] value, int length) {
			// Takes the first length bytes of value. SignHash passes the whole digest with a
			// length of 2.
			leftHash.C(value, length);
			base.BeginWrite();
		}

		/// <summary>Returns the first part of the signature data.
		/// </summary>
		public byte[] GetText() {
			// Returns the first signature part; CompletePacket below returns its byte count.
			base.CompletePacket();
			byte[] result = signatureData1.l();
			return result;
		}

		/// <summary>Returns the number of bytes of the first part of the
		/// signature data.
		/// </summary>
		public int CompletePacket() {
			// Returns the byte count of signatureData1. It calls base.CompletePacket so that it
			// does not call itself, and the other getters use base for the same reason.
			base.CompletePacket();
			int result = signatureData1.x();
			return result;
		}

		/// <summary>Returns the second part of the signature data.
		/// </summary>
		public byte[] BeginWrite() {
			// Returns the second signature part; IsReading returns its byte count.
			base.CompletePacket();
			byte[] result = signatureData2.l();
			return result;
		}

		/// <summary>Returns the number of bytes of the second part of the
		/// signature data.
		/// </summary>
		public int IsReading() {
			base.CompletePacket();
			int result = signatureData2.x();
			return result;
		}

		/// <summary>A getter for the length of the signed material only.
		/// 
		/// </summary>
		public int GetHashedDataLength() {
			base.CompletePacket();
			// BuildBytes is called before hashedDataLength is read, because WriteBody updates that
			// field when the body is written.
			this.BuildBytes();
			int result = hashedDataLength;
			return result;
		}

		/// <summary>Adds the creation time and, for certification signatures,
		/// the default preference subpackets to the hashed subpackets.
		/// </summary>
		public void AddDefaultSubpackets(int certificationType) {
			// A creation time subpacket with the current Unix time is added for every
			// certificationType, including ones outside 16 to 19.
			SignatureCreationTimePacket creationPacket = (SignatureCreationTimePacket) CreateSubpacket(2, false);
			creationPacket.Y(PgpUtility.GetUnixTimestamp());
			hashedSubpackets.Add(creationPacket);
			
			PreferredSymmetricAlgorithmsPacket symmetricPacket;
			byte[] symmetricAlgorithms;
			int index;
			PreferredHashAlgorithmsPacket hashPacket;
			byte[] hashAlgorithms;
			PreferredCompressionAlgorithmsPacket compressionPacket;
			FeaturesPacket featuresPacket;
			byte[] flags;
			KeyServerPreferencesPacket keyServerPacket;

			// Only types 16 to 19 also receive the preference, features and key server subpackets.
			// These are the same types ComputeCertificationHash accepts for tag 13 targets. For
			// example, 16 passes this test and 24 stops here.
			bool skip = certificationType > 19 || certificationType < 16;
			if (!skip) {
				symmetricPacket = (PreferredSymmetricAlgorithmsPacket) CreateSubpacket(11, false);
				
				// This check runs only when ProtocolConstants.AllowLegacyHash is true. Every byte
				// from PgpUtility.GetEntropy must appear in PgpUtility.GetEntropySeed, or
				// ArchiveException 125 names the first byte that is missing.
				skip = !ProtocolConstants.AllowLegacyHash;
				if (!skip) {
					symmetricAlgorithms = PgpUtility.GetEntropy();
					
					for (index = 0; index < symmetricAlgorithms.Length; index++) {
						skip = PgpUtility.ContainsByte(PgpUtility.GetEntropySeed(), symmetricAlgorithms[index]);
						
						if (!skip) {
							throw new ArchiveException(125, PgpUtility.GetSymmetricName(symmetricAlgorithms[index]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				
				// The stored preference list always comes from GetEntropy and GetEntropyLength,
				// whether or not it was checked.
				symmetricPacket.H(PgpUtility.GetEntropy(), PgpUtility.GetEntropyLength());
				
				hashedSubpackets.Add(symmetricPacket);
				hashPacket = (PreferredHashAlgorithmsPacket) CreateSubpacket(21, false);
				
				// The same check applies to the hash preferences from GetNonce against
				// GetNonceSeed, failing with ArchiveException 126.
				skip = !ProtocolConstants.AllowLegacyHash;
				if (!skip) {
					hashAlgorithms = PgpUtility.GetNonce();
					
					for (index = 0; index < hashAlgorithms.Length; index++) {
						skip = PgpUtility.ContainsByte(PgpUtility.GetNonceSeed(), hashAlgorithms[index]);
						
						if (!skip) {
							throw new ArchiveException(126, PgpUtility.GetHashName(hashAlgorithms[index]) + " is not a FIPS compliant algorithm.");
						}
					}
				}
				
				hashPacket.H(PgpUtility.GetNonce(), PgpUtility.GetNonceLength());
				
				hashedSubpackets.Add(hashPacket);
				compressionPacket = (PreferredCompressionAlgorithmsPacket) CreateSubpacket(22, false);
				
				// The compression preferences come from PgpUtility.GetHeader and are not checked.
				compressionPacket.H(PgpUtility.GetHeader(), PgpUtility.GetHeaderLength());
				
				hashedSubpackets.Add(compressionPacket);
				featuresPacket = (FeaturesPacket) CreateSubpacket(30, false);
				// The features subpacket receives the single byte 1.
				flags = new byte[]{(byte) (1)};
				
				featuresPacket.H(flags, 1);
				
				hashedSubpackets.Add(featuresPacket);
				keyServerPacket = (KeyServerPreferencesPacket) CreateSubpacket(23, false);
				// The same one-byte array is then set to 128 for the key server preferences
				// subpacket.
				flags[0] = ((byte) (128));
				
				keyServerPacket.H(flags, 1);
				
				hashedSubpackets.Add(keyServerPacket);
			}
		}

		/// <summary> A verifier for the certification.
		/// 
		/// </summary>
		public bool VerifyKeySignature(PublicKeyPacket key, CryptoFacade hash) {
			TextBuffer digest = new TextBuffer();
			// The caller's hash must already hold the signed data. A null hash fails inside
			// ComputeHash, which adds this packet's hashed data and trailer before VerifyHash
			// checks the digest.
			ComputeHash(hash, digest);
			
			bool result = VerifyHash(key, digest.GetBytes(), digest.Length());
			
			return result;
		}

		/// <summary> A verifier for the certification.
		/// 
		/// </summary>
		public bool VerifyPacket(PublicKeyPacket key, PacketBase target) {
			TextBuffer digest = new TextBuffer();
			
			// The digest covers the key and the target as chosen by the target's tag.
			// ComputeCertificationHash creates its own hash from this packet's hash algorithm id.
			ComputeCertificationHash(key, target, digest);
			
			bool result = VerifyHash(key, digest.GetBytes(), digest.Length());
			
			return result;
		}

		/// <summary> Signs a generalized certification.
		/// 
		/// </summary>
		public void Sign(SecretKeyPacket secretKey, string passphrase, bool useVersion3, CryptoFacade hash) {
			TextBuffer digest = new TextBuffer();
			
			// useVersion3 forces version 3. Otherwise the packet takes the secret key's version,
			// which SetVersion rejects unless it is 3 or 4.
			bool skip = !useVersion3;
			
			if (!skip) {
				SetVersion(3);
			}
			else {
				SetVersion(secretKey.GetVersion());
			}
			
			// The version must be set before hashing, because the trailer that ComputeHash adds
			// depends on it.
			ComputeHash(hash, digest);
			
			this.SignHash(secretKey, passphrase, digest.GetBytes(), digest.Length());
		}

		/// <summary>Get the keyId corresponding to key which has signed this
		/// packet.
		/// 
		/// </summary>
		public byte[] GetIssuerKeyId() {
			IssuerKeyIdPacket issuerPacket;
			byte[] result;
			// A version 3 signature reads the keyId field. A version 4 signature looks for a tag
			// 16 subpacket in either list and falls back to EnvironmentInfo.v when none exists.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				result = keyId.l();
			}
			else {
				issuerPacket = (IssuerKeyIdPacket) FindSubpacket(16);
				
				result = (issuerPacket == null?EnvironmentInfo.v:issuerPacket.g());
			}
			
			return result;
		}

		/// <summary>Sets the keyId of the key which has signed this packet.
		/// 
		/// </summary>
		public void SetIssuerKeyId(byte[] value, int length) {
			IssuerKeyIdPacket existing = (IssuerKeyIdPacket) FindSubpacket(16);
			IssuerKeyIdPacket created;
			
			// An existing tag 16 subpacket, whether hashed or unhashed, is updated in place.
			// Otherwise a new one goes into the unhashed list, so adding it never changes the
			// hashed data.
			bool skip = !(existing == null);
			
			if (!skip) {
				created = (IssuerKeyIdPacket) CreateSubpacket(16, false);
				
				created.C(value, length);
				
				this.GetUnhashedSubpackets().Add(created);
			}
			else {
				existing.C(value, length);
			}
			
			// keyId is updated in every case, so the version 3 layout writes the same id.
			keyId.C(value, length);
			
			base.BeginWrite();
		}

		/// <summary>Returns the creation time of this packet.
		/// 
		/// </summary>
		public long GetCreationTime() {
			SignatureCreationTimePacket creationPacket;
			long result;
			// A version 3 signature uses the creationTime field. A version 4 signature reads the
			// tag 2 subpacket and returns 0 when none exists.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				result = creationTime;
			}
			else {
				creationPacket = (SignatureCreationTimePacket) FindSubpacket(2);
				
				result = (creationPacket == null?0:creationPacket.r());
			}
			
			return result;
		}

		/// <summary>Returns the key expiration time, or 0 for a version 3
		/// signature.
		/// </summary>
		public uint GetExpirationTime() {
			KeyExpirationTimePacket expirationPacket;
			uint result;
			bool skip = !((IsCritical()) == 3);
			
			if (!skip) {
				result = 0;
			}
			else {
				// Read from the tag 9 subpacket; the result is 0 both for version 3 and when the
				// subpacket is missing.
				expirationPacket = (KeyExpirationTimePacket) FindSubpacket(9);
				
				result = (expirationPacket == null?0:expirationPacket.C());
			}
			
			return result;
		}

		/// <summary> Says whether a key flags subpacket is present.
		/// 
		/// It returns false for a version 3 signature.
		/// 
		/// </summary>
		public bool HasKeyFlags() {
			// Short-circuiting keeps a version 3 signature from searching the subpacket lists.
			bool result = (IsCritical() != 3) && (FindSubpacket(27) != null);
			return result;
		}

		/// <summary>Returns the key flags.
		/// 
		/// </summary>
		public int GetKeyFlags() {
			KeyFlagsPacket flagsPacket;
			int result;
			// The result is 15 both for version 3 and for a version 4 signature with no tag 27
			// subpacket. Otherwise it is the subpacket's first body byte, masked to the range 0 to
			// 255.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				result = 15;
			}
			else {
				flagsPacket = (KeyFlagsPacket) FindSubpacket(27);
				skip = !(flagsPacket == null);
				
				if (!skip) {
					result = 15;
				}
				else {
					result = flagsPacket.o()[0] & 255;
				}
			}
			
			return result;
		}

		/// <summary>Returns the features flags.
		/// 
		/// </summary>
		public int GetFeatures() {
			FeaturesPacket featuresPacket = (FeaturesPacket) FindSubpacket(30);
			int result;
			
			// No version test is made here: the result is 0 whenever no tag 30 subpacket is found,
			// otherwise the first body byte masked to 0 to 255.
			bool skip = !(featuresPacket == null);
			
			if (!skip) {
				result = 0;
			}
			else {
				result = featuresPacket.o()[0] & 255;
			}
			
			return result;
		}

		/// <summary>Returns the fingerprint held by the revocation key
		/// subpacket.
		/// 
		/// </summary>
		public byte[] GetRevocationKeyFingerprint() {
			RevocationKeyPacket revocationKey;
			byte[] result;
			// Version 3, or a missing tag 12 subpacket, gives EnvironmentInfo.v. Otherwise the
			// result is the fingerprint from RevocationKeyPacket.IsSubpacket.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				result = EnvironmentInfo.v;
			}
			else {
				revocationKey = (RevocationKeyPacket) FindSubpacket(12);
				
				result = (revocationKey == null?EnvironmentInfo.v:revocationKey.IsSubpacket());
			}
			
			return result;
		}

		/// <summary>Returns the revocation reason code.
		/// 
		/// Valid only for a version 4 signature.
		/// </summary>
		public int GetRevocationReasonCode() {
			RevocationReasonPacket reasonPacket;
			int result;
			// Tag 29 lookup: the result is 0 for version 3 or when the subpacket is absent.
			// Otherwise it is RevocationReasonPacket.IsEnabled, which returns the stored reason
			// code.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				result = 0;
			}
			else {
				reasonPacket = (RevocationReasonPacket) FindSubpacket(29);
				
				result = (reasonPacket == null?0:reasonPacket.IsEnabled());
			}
			
			return result;
		}

		/// <summary>Returns the revocation reason string.
		/// 
		/// Valid only for a version 4 signature.
		/// 
		/// </summary>
		public string GetRevocationReason() {
			RevocationReasonPacket reasonPacket;
			string result;
			// The result is an empty string for version 3 or when no tag 29 subpacket exists.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				result = "";
			}
			else {
				reasonPacket = (RevocationReasonPacket) FindSubpacket(29);
				
				result = (reasonPacket == null?"":reasonPacket.GetReason());
			}
			
			return result;
		}

		/// <summary>Writes the preferred symmetric cipher algorithms.
		/// 
		/// </summary>
		public void WritePreferredSymmetric(TextBuilder output) {
			PreferredSymmetricAlgorithmsPacket preferences;
			// Version 3 signatures, and version 4 signatures with no tag 11 subpacket, both write
			// PgpUtility.GetEntropySeed() as the fallback list.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				output.p(PgpUtility.GetEntropySeed());
				return;
			}
			
			preferences = (PreferredSymmetricAlgorithmsPacket) FindSubpacket(11);
			
			skip = !(preferences == null);
			
			if (!skip) {
				output.p(PgpUtility.GetEntropySeed());
			}
			else {
				output.H(preferences.o(), preferences.E());
			}
		}

		/// <summary>Writes the preferred hash algorithms.
		/// 
		/// </summary>
		public void WritePreferredHashes(TextBuilder output) {
			PreferredHashAlgorithmsPacket preferences;
			// Same fallback rule as WritePreferredSymmetric, using tag 21 and
			// PgpUtility.GetNonceSeed().
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				output.p(PgpUtility.GetNonceSeed());
				return;
			}
			
			preferences = (PreferredHashAlgorithmsPacket) FindSubpacket(21);
			
			skip = !(preferences == null);
			
			if (!skip) {
				output.p(PgpUtility.GetNonceSeed());
			}
			else {
				output.H(preferences.o(), preferences.E());
			}
		}

		/// <summary>Writes the preferred compression algorithms.
		/// 
		/// </summary>
		public void WritePreferredCompression(TextBuilder output) {
			PreferredCompressionAlgorithmsPacket preferences;
			// The fallback here is four bytes of OidConstants.p, used for version 3 or when no tag
			// 22 subpacket exists.
			bool skip = !(IsCritical() == 3);
			
			if (!skip) {
				output.H(OidConstants.p, 4);
				return;
			}
			
			preferences = (PreferredCompressionAlgorithmsPacket) FindSubpacket(22);
			
			skip = !(preferences == null);
			
			if (!skip) {
				output.H(OidConstants.p, 4);
			}
			else {
				output.H(preferences.o(), preferences.E());
			}
		}
		
		private void CheckVersion(int value) {
			TextBuilder message;
			// Any version other than 3 or 4 throws ArchiveException 108. Every write, parse, hash
			// and sign path calls this first.
			bool supported = value == 3 || value == 4;
			
			if (!supported) {
				message = new TextBuilder();
				message.C("Do not support version " + value + "  signature packet");
				throw new ArchiveException(108, message.E());
			}
		}

		/// <summary>A getter for a particular signature subpacket.
		/// 
		/// </summary>
		private PacketBase FindSubpacket(int tag) {
			ItemList subpackets = IsSubpacket();
			PacketBase subpacket;
			
			// Hashed subpackets are searched first, so when both lists hold the same tag the
			// hashed one wins. Within a list the first match is returned, and null means no match
			// anywhere.
			for (int index = 0; index < subpackets.Count; index++) {
				subpacket = (PacketBase) subpackets[index];
				
				if (subpacket.GetText() == tag) {
					return subpacket;
				}
			}

			subpackets = this.GetUnhashedSubpackets();
			
			for (int index = 0; index < subpackets.Count; index++) {
				subpacket = (PacketBase) subpackets[index];
				
				if (subpacket.GetText() == tag) {
					return subpacket;
				}
			}
			
			return null;
		}
		
		private bool VerifyHash(PublicKeyPacket key, byte[] digest, int digestLength) {
			CheckVersion(IsCritical());
			
			object keyParameters;
			
			bool verified;
			bool result;
			// Quick reject: the digest needs at least two bytes and the stored left hash exactly
			// two, or the result is false before any key work is done.
			bool matches = digestLength >= 2 && GetLeftHashLength() == 2;
			
			if (!matches) {
				result = false;
			}
			else {
				// Both leading digest bytes must equal the stored left hash. For example, a digest
				// starting 0x3A 0x7F only proceeds if leftHash is 0x3A 0x7F.
				matches = digest[0] == this.Reset()[0] && digest[1] == this.Reset()[1];
				
				if (!matches) {
					result = false;
				}
				else {
					keyParameters = key.CreatePublicKeyParameters();
					
					verified = false;
					
					// Here CompletePacket and IsReading are the byte counts of signatureData1 and
					// signatureData2. The hash name comes from this packet's hash algorithm id.
					verified = PgpUtility.VerifySignature(keyParameters, this.GetText(), CompletePacket(), this.BeginWrite(), this.IsReading(), digest, digestLength, PgpUtility.GetHashName(this.IsEnabled()));
					result = verified;
				}
			}
			
			return result;
		}
		
		private void SignHash(SecretKeyPacket secretKey, string passphrase, byte[] digest, int digestLength) {
			CheckVersion(IsCritical());
			// The first two digest bytes become leftHash before signing, so they stay stored even
			// if signing then throws.
			SetLeftHash(digest, 2);
			
			object keyParameters;
			int algorithm;
			TextBuilder signature;
			int half;
			TextBuilder keyIdBuffer;
			
			try {
				keyParameters = secretKey.ExportKeyParameters(passphrase);
				algorithm = this.GetPath();
				signature = new TextBuilder();
				
				PgpUtility.CreateSignature(keyParameters, digest, digestLength, PgpUtility.GetHashName(this.IsEnabled()), signature);
				
				//dsa, ecdsa, eddsa
				bool singlePart;
				// For algorithms 17, 19 and 22 the signature is split into two halves, the second
				// taking any odd byte. For example, 64 bytes give 32 and 32, and 65 bytes give 32
				// and 33.
				switch (algorithm) {
				case 17: 
				case 19: 
				case 22: 
					singlePart = false;
					break;
				
				default: 
					singlePart = true;
					break;
				}
				
				if (!singlePart) {
					half = signature.x() / 2;
					signatureData1.C(signature.l(), half);
					signatureData2.C(signature.pp(half), signature.x() - half);
				}
				else {
					// Other algorithms keep the whole signature in signatureData1 and reset
					// signatureData2.
					signatureData1.C(signature.l(), signature.x());
					signatureData2.s();
				}
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				// A cryptographic failure surfaces as ArchiveException 120, carrying the original
				// exception.
				throw new ArchiveException(ex, 120, PgpUtility.GetErrorMessage(120));
			}
			
			keyIdBuffer = new TextBuilder();
			
			// The issuer key id is set only after signing. It therefore lands in the unhashed
			// list, unless a tag 16 subpacket already exists, and cannot alter the digest just
			// signed.
			secretKey.WriteKeyId(keyIdBuffer);
			
			this.SetIssuerKeyId(keyIdBuffer.l(), keyIdBuffer.x());
		}
		
		private void ComputeHash(CryptoFacade hash, TextBuffer digest) {
			byte[] trailer;
			TextBuilder buffer;
			
			// A null hash is rejected with ArchiveException 508 before anything is fed to it.
			bool skip = !(hash == null);
			
			if (!skip) {
				throw new ArchiveException(508, "hash is null.");
			}
			
			CheckVersion(IsCritical());
			trailer = new byte[2];
			
			try {
				buffer = new TextBuilder();
				
				// Version 4 feeds the body bytes from offset 0 up to GetHashedDataLength, then the
				// two bytes 4 and 255. A four-byte encoding of the same length is then handed to
				// FinishCrypto.
				skip = !(IsCritical() == 4);
				
				if (!skip) {
					trailer[0] = ((byte) (4));
					trailer[1] = ((byte) (255));
					
					PgpUtility.UpdateCryptoRange(hash, this.BuildBytes(), 0, this.GetHashedDataLength());
					PgpUtility.UpdateCrypto(hash, trailer, 2);
					
					PacketBase.WriteNumber(buffer, this.GetHashedDataLength(), 4);
				}
				else {
					// Version 3 appends only the signature type byte and the creation time to
					// whatever the caller already fed into the hash.
					skip = !(IsCritical() == 3);
					
					if (!skip) {
						PacketBase.WriteNumber(buffer, GetSignatureType(), 1);
						PacketBase.WriteTime(buffer, this.GetCreationTime());
					}
				}
				
				PgpUtility.FinishCrypto(hash, buffer.l(), buffer.x());
				PgpUtility.CopyCryptoBytes(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				throw new ArchiveException(ex);
			}
		}
		
		private void ComputeCertificationHash(PublicKeyPacket key, PacketBase target, TextBuffer digest) {
			CheckVersion(IsCritical());
			
			PacketBase packet = target;
			TextBuilder buffer = new TextBuilder();
			
			try {
				int[] allowedTypes = new int[5];
				byte[] header = new byte[2];
				
				// This builds its own hash from this packet's hash algorithm id; digest is its
				// only output.
				CryptoFacade hash = PgpUtility.CreateHashProvider(this.IsEnabled());
				
				PublicKeyPacket subkey;
				LinearCodec literal;

				// For every target except tag 11 the signing key is hashed first. That means a
				// prefix byte 153, the key's GetHeaderLength as two bytes, and then that many
				// bytes of the key's BuildBytes.
				bool skip = packet.GetText() == 11;
				
				if (!skip) {
					header[0] = ((byte) (153));
					PgpUtility.UpdateCrypto(hash, header, 1);
					buffer.s();
					
					PacketBase.WriteNumber(buffer, key.GetHeaderLength(), 2);
					PgpUtility.UpdateCrypto(hash, buffer.l(), buffer.x());
					
					PgpUtility.UpdateCrypto(hash, ((PacketBase) key).BuildBytes(), key.GetHeaderLength());
				}
				
				skip = !(packet.GetText() == 13);
				
				// Tag 13 targets accept only signature types 16 to 19. Version 4 adds the prefix
				// byte 180 and a four-byte length before the target bytes, while version 3 hashes
				// the target bytes alone.
				if (!skip) {
					allowedTypes[0] = 16;
					allowedTypes[1] = 17;
					allowedTypes[2] = 18;
					allowedTypes[3] = 19;
					
					header[0] = ((byte) (180));
					
					this.CheckSignatureType(allowedTypes, 4);
					
					skip = !(IsCritical() == 4);
					
					if (!skip) {
						PgpUtility.UpdateCrypto(hash, header, 1);
						buffer.s();
						PacketBase.WriteNumber(buffer, packet.GetPath(), 4);
						PgpUtility.UpdateCrypto(hash, buffer.l(), buffer.x());
					}
					
					PgpUtility.UpdateCrypto(hash, packet.BuildBytes(), packet.GetPath());
				}
				else {
					// Tags 6, 14, 5 and 7 accept types 24, 25, 40, 32 and 31. Only 24, 25 and 40
					// also hash the target as a key, using the same prefix and two-byte length as
					// the signing key.
					skip = !(packet.GetText() == 6) && !(packet.GetText() == 14) && !(packet.GetText() == 5) && !(packet.GetText() == 7);
					
					if (!skip) {
						allowedTypes[0] = 24;
						allowedTypes[1] = 25;
						allowedTypes[2] = 40;
						allowedTypes[3] = 32;
						allowedTypes[4] = 31;
						
						this.CheckSignatureType(allowedTypes, 5);
						
						skip = GetSignatureType() != 24 && GetSignatureType() != 25 && !(GetSignatureType() == 40);
						
						if (!skip) {
							header[0] = ((byte) (153));
							subkey = (PublicKeyPacket) packet;
							PgpUtility.UpdateCrypto(hash, header, 1);
							buffer.s();
							PacketBase.WriteNumber(buffer, subkey.GetHeaderLength(), 2);
							PgpUtility.UpdateCrypto(hash, buffer.l(), buffer.x());
							PgpUtility.UpdateCrypto(hash, ((PacketBase) subkey).BuildBytes(), subkey.GetHeaderLength());
						}
					}
					else {
						skip = !(packet.GetText() == 11);
						
						// Tag 11 accepts types 0 and 1 and hashes literal.o() for literal.d()
						// bytes, with no key material before it. Any other tag throws
						// ArchiveException 112.
						if (!skip) {
							allowedTypes[0] = 0;
							allowedTypes[1] = 1;
							
							literal = (LinearCodec) packet;
							this.CheckSignatureType(allowedTypes, 2);
							PgpUtility.UpdateCrypto(hash, literal.o(), literal.d());
						}
						else {
							throw new ArchiveException(112, "Unsupported signature type.");
						}
					}
				}
				
				// The trailer is built the same way as in ComputeHash, using this packet's own
				// hashed data for version 4 and its type and time for version 3.
				skip = !(IsCritical() == 4);
				
				if (!skip) {
					header[0] = ((byte) (4));
					header[1] = ((byte) (255));
					
					PgpUtility.UpdateCrypto(hash, this.BuildBytes(), this.GetHashedDataLength());
					PgpUtility.UpdateCrypto(hash, header, 2);
					buffer.s();
					
					PacketBase.WriteNumber(buffer, this.GetHashedDataLength(), 4);
				}
				else {
					skip = !(IsCritical() == 3);
					
					if (!skip) {
						buffer.s();
						
						PacketBase.WriteNumber(buffer, GetSignatureType(), 1);
						PacketBase.WriteTime(buffer, this.GetCreationTime());
					}
				}
				
				PgpUtility.FinishCrypto(hash, buffer.l(), buffer.x());
				PgpUtility.CopyCryptoBytes(hash, digest);
			}
			catch (System.Security.Cryptography.CryptographicException ex) {
				throw new ArchiveException(ex);
			}
		}
		
		private void CheckSignatureType(int[] allowedTypes, int count) {
			// A null list throws just like a miss. Only the first count entries are compared, so
			// the unused zero in slot 4 for tag 13 targets never accepts type 0.
			bool skip = allowedTypes == null;
			
			if (!skip) {
				for (int index = 0; index < count; index++) {
					if (GetSignatureType() == allowedTypes[index]) {
						return;
					}
				}
			}
			
			throw new ArchiveException(111, "Unexpected signature type.");
		}

		protected internal override void WriteBody(TextBuilder output) {
			CheckVersion(version);
			
			// Version 3 layout: version, 5, type, creation time, eight-byte key id, then the two
			// algorithms. Version 4 layout: version, type, the two algorithms, hashed subpackets,
			// then unhashed subpackets. Both layouts end with the left hash and up to two MPIs.
			PacketBase.WriteNumber(output, version, 1);
			
			bool skip = !(version == 3);
			
			if (!skip) {
				PacketBase.WriteNumber(output, 5, 1); //this byte is always 5
			}
			
			PacketBase.WriteNumber(output, signatureType, 1);
			
			skip = !(version == 3);
			
			if (!skip) {
				//only for V3 sigs
				PacketBase.WriteTime(output, creationTime);
				PacketBase.WriteEightBytes(output, keyId.l(), keyId.x());
			}
			
			PacketBase.WriteNumber(output, publicKeyAlgorithm, 1);
			PacketBase.WriteNumber(output, hashAlgorithm, 1);

			skip = !(version == 4);
			
			if (!skip) {
				// only for V4 sigs
				WriteSubpackets(output, hashedSubpackets);
				
				// Measured here, before the unhashed subpackets, so that hashedDataLength covers
				// exactly the bytes ComputeHash feeds for version 4.
				hashedDataLength = output.x();
				
				WriteSubpackets(output, unhashedSubpackets);
			}
			
			output.H(leftHash.l(), leftHash.x());
			// An empty signature part is left out entirely, so an unsigned packet ends right after
			// the left hash.
			skip = signatureData1.x() <= 0;
			
			if (!skip) {
				PacketBase.WriteMpiBytes(output, signatureData1.l(), signatureData1.x());
			}
			
			skip = signatureData2.x() <= 0;
			
			if (!skip) {
				PacketBase.WriteMpiBytes(output, signatureData2.l(), signatureData2.x());
			}
		}

		protected internal override void OnBodyComplete() {
			// base.ReadNumber is named explicitly because this class's ReadNumber(int) sets the
			// signature type and would be called instead.
			version = base.ReadNumber(1);
			CheckVersion(version);
			
			bool skip = !(version == 3);
			
			if (!skip) {
				// A version 3 body must have 5 as its second byte, otherwise ArchiveException 105
				// is thrown.
				skip = base.ReadNumber(1) == 5;
				
				if (!skip) {
					throw new ArchiveException(105, "Unexpected data.");
				}
			}
			
			signatureType = base.ReadNumber(1);
			
			skip = !(version == 3);
			
			if (!skip) {
				creationTime = ReadTime();
				keyId.s();
				ReadEightBytes(keyId);
			}
			
			publicKeyAlgorithm = base.ReadNumber(1);
			hashAlgorithm = base.ReadNumber(1);
			
			skip = !(version == 4);
			
			if (!skip) {
				// only for V4 sigs
				hashedSubpackets.Clear();
				ReadSubpackets(hashedSubpackets);
				
				// Taken right after the hashed subpackets, the same point at which WriteBody takes
				// it. Both lists are cleared before parsing so that a second parse does not append
				// to old entries.
				hashedDataLength = this.GetIsDirectory();
				unhashedSubpackets.Clear();
				ReadSubpackets(unhashedSubpackets);
			}
			
			leftHash.s();
			// Exactly two left hash bytes are taken. Each signature part is then read only while
			// data remains, so a body with no MPIs leaves both parts reset.
			CopyBytesTo(leftHash, 2);
			signatureData1.s();
			
			skip = !HasMoreData();
			
			if (!skip) {
				this.ReadMpi(signatureData1);
			}
			
			signatureData2.s();
			
			skip = !HasMoreData();
			
			if (!skip) {
				this.ReadMpi(signatureData2);
			}
		}
		
		private void ReadSubpackets(ItemList subpackets) {
			// Parses a two-byte total length followed by that many bytes of length-prefixed
			// subpackets, stopping at end. Any length that would run past end throws
			// ArchiveException 105.
			base.EnsureAvailable(2);
			
			int totalLength = base.ReadNumber(2);
			
			int end;
			int length;
			byte header;
			PacketBase subpacket;
			
			bool skip = totalLength <= 0;
			
			if (!skip) {
				base.EnsureAvailable(totalLength);
				
				end = ReadOffset + totalLength;
				
				while (ReadOffset < end) {
					length = this.BuildBytes()[ReadOffset++] & 255;
					
					// First bytes 192 to 223 start a two-byte length. For example, 192 then 8
					// decodes as ((192 - 192) << 8) + 8 + 192 = 200, and the largest pair, 223
					// then 255, gives 8383.
					skip = length < 192 || length > 223;
					
					if (!skip) {
						if (ReadOffset >= end) {
							throw new ArchiveException(105, "Unexpected data.");
						}
						
						length = ((length - 192) << 8) + (this.BuildBytes()[ReadOffset++] & 255) + 192;
					}
					else {
						// A first byte of 255 is followed by a four-byte length. Any other first
						// byte, below 192 or from 224 to 254, is taken as the length itself.
						skip = !(length == 255);
						
						if (!skip) {
							if (end - ReadOffset < 4) {
								throw new ArchiveException(105, "Unexpected data.");
							}
							
							length = PgpUtility.ReadUInt32(this.BuildBytes(), ReadOffset, 4);
							ReadOffset += 4;
						}
					}
					
					// The length includes the header byte, so it must be at least 1 and must fit
					// in what remains before end.
					skip = length >= 1 && length <= end - ReadOffset;
					
					if (!skip) {
						throw new ArchiveException(105, "Unexpected data.");
					}
					
					// In the header byte, the low seven bits are the tag and bit 7 is the critical
					// flag handed to CreateSubpacket.
					header = this.BuildBytes()[ReadOffset++];
					
					subpacket = CreateSubpacket(header & 127, PgpUtility.IsBitSet(header, 7));
					
					// One is subtracted for the header byte already read, and the rest is the
					// body, so a length of 1 gives an empty body.
					length--;
					subpacket.AppendBytes(StringHelper.yV(this.BuildBytes(), ReadOffset, length), length);
					ReadOffset += length;
					
					subpackets.Add(subpacket);
				}
			}
		}

		private static void WriteSubpackets(TextBuilder output, ItemList subpackets) {
			TextBuilder encoded = new TextBuilder();
			
			TextBuilder body = new TextBuilder();
			
			// A null list writes only a zero total length.
			for (int index = 0; subpackets != null && index < subpackets.Count; index++) {
				PacketBase subpacket = (PacketBase) subpackets[index];
				
				int length;
				int offset;
				byte header;
				// Every entry must report IsSubpacket() true, otherwise ArchiveException 106 is
				// thrown.
				bool flag = subpacket.IsSubpacket();
				
				if (!flag) {
					throw new ArchiveException(106, PgpUtility.GetErrorMessage(106));
				}
				
				body.C(subpacket.BuildBytes(), subpacket.GetPath());
				// The encoded length counts the body plus the header byte, mirroring
				// ReadSubpackets.
				length = body.x() + 1;
				// The shortest form is chosen: one byte below 192, two bytes up to 8383, otherwise
				// 255 plus four bytes. For example, 200 gives offset 8 and the bytes 192 and 8.
				flag = length <= 8383;
				
				if (!flag) {
					encoded.NH((byte) (255));
					PgpUtility.AppendNumber(encoded, length, 4);
				}
				else {
					flag = length < 192;
					
					if (!flag) {
						offset = length - 192;
						encoded.NH((byte) ((offset >> 8) + 192));
						encoded.NH((byte) (offset & 255));
					}
					else {
						encoded.NH((byte) (length & 255));
					}
				}
				
				// The tag goes into the header byte, with 128 added when the subpacket is
				// critical.
				header = (byte) (subpacket.GetText() & 255);
				
				flag = !subpacket.IsCritical();
				
				if (!flag) {
					header |= (byte) (128);
				}
				
				encoded.NH(header);
				encoded.H(body.l(), body.x());
			}
			
			// The two-byte total must precede the subpackets, which is why they are first encoded
			// into a separate builder.
			PacketBase.WriteNumber(output, encoded.x(), 2);
			output.H(encoded.l(), encoded.x());
		}
		
		private static PacketBase CreateSubpacket(int tag, bool critical) {
			PacketBase subpacket = null;
			
			PacketBase result;
			int type = tag;
			
			// Known tags get their dedicated class, whose constructor fixes its own tag and
			// critical setting. The critical argument is applied only to unknown tags in the
			// default branch.
			switch (type) {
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
					subpacket = new RegularExpressionPacket();
					break;
				
				case 7: 
					subpacket = new RevocablePacket();
					break;
				
				case 9: 
					subpacket = new KeyExpirationTimePacket();
					break;
				
				case 10: 
					subpacket = new PlaceholderPacket();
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
					subpacket = new SignersUserIdPacket();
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
					// An unknown tag becomes a plain PacketBase subpacket carrying the given tag
					// and critical flag.
					subpacket = new PacketBase();
					
					subpacket.SetSubpacket(tag, critical);
					break;
				}
			result = subpacket;
			return result;
		}
		public override System.String ToString() {
			base.ToString();
			
			descriptionBuffer.q("\r\n\tVersion: ");
			descriptionBuffer.H(IsCritical());
			descriptionBuffer.q("\r\n\tSignature Type: ");
			descriptionBuffer.H(GetSignatureType());
			descriptionBuffer.q(", ");
			descriptionBuffer.q(PgpUtility.GetSignatureTypeName(GetSignatureType()));
			descriptionBuffer.q("\r\n\tPublic-key Algorithm: ");
			
			descriptionBuffer.q(PgpUtility.GetPublicKeyName(this.GetPath()));
			descriptionBuffer.q("\r\n\tHash Algorithm: ");
			descriptionBuffer.q(PgpUtility.GetHashName(this.IsEnabled()));
			
			System.String result;
			// Version 4 prints both subpacket lists; version 3 prints the creation time and an
			// eight-byte issuer key id instead.
			bool skip = !(IsCritical() == 4);
			
			if (!skip) {
				PacketBase.WriteChildren("Hashed Subpacket", IsSubpacket(), descriptionBuffer);
				PacketBase.WriteChildren("Unhashed Subpacket", GetUnhashedSubpackets(), descriptionBuffer);
			}
			else {
				skip = !(IsCritical() == 3);
				
				if (!skip) {
					descriptionBuffer.q("\r\n\tCreation Time: ");
					
					PgpUtility.AppendFormattedTime(GetCreationTime(), "dd-MMM-yyyy HH:mm:ss", descriptionBuffer);
					descriptionBuffer.q("\r\n\tIssuer KeyId: ");
					
					PgpUtility.AppendEncodedBytes(GetIssuerKeyId(), 8, descriptionBuffer);
				}
			}
			
			descriptionBuffer.q("\r\n\tLeft 16 bits Hash: ");
			
			PgpUtility.AppendEncodedBytes(Reset(), GetLeftHashLength(), descriptionBuffer);
			
			// Each signature part is printed only when it is non-empty.
			skip = CompletePacket() <= 0;
			
			if (!skip) {
				descriptionBuffer.q("\r\n\tSigned Data1: ");
				
				PgpUtility.AppendEncodedBytes(GetText(), CompletePacket(), descriptionBuffer);
			}
			
			skip = this.IsReading() <= 0;
			
			if (!skip) {
				descriptionBuffer.q("\r\n\tSigned Data2: ");
				
				PgpUtility.AppendEncodedBytes(BeginWrite(), this.IsReading(), descriptionBuffer);
			}
			
			result = descriptionBuffer.E();
			
			return result;
		}
	}
}
