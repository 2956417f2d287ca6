/*
 * Holds one key ring parsed from packets: a primary key packet plus lists of subkeys, user ids,
 * revocation entries and user attributes. It offers lookup, expiry, revocation and export
 * operations over that ring. The static ParseKeyRingBytes runs a state machine over decoded
 * packets, builds SecretKeyRing instances and appends them to the caller's collection;
 * CollectKeyPackets flattens a ring back into the same packet order. The signing, verifying,
 * encrypting and decrypting entry points call CheckRevoked and then FindKey, which picks the
 * primary key or a subkey either by explicit id or automatically by usage and expiry.
 * SessionKeyHolder only stores session bytes, a key buffer and a mode.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace Compression
{
	/// <summary>
	/// A key ring whose sub-objects are filled either by ParseKeyRingBytes, by CopyTo into a fresh
	/// instance, or by CopyFromKeyRing; most instance methods assume primaryKey is set and that
	/// userIds has an entry at index 0.
	/// </summary>
	internal sealed class SecretKeyRing: AmqpEndpoint
	{
		/// <summary>
		/// Null means the ring is empty, as IsEmpty reports; a packet whose GetTag() is 5 makes
		/// HasSecretKey true and is what the SecretKeyPacket casts below rely on.
		/// </summary>
		private PublicKeyPacket primaryKey;
		/// <summary>
		/// Set only by CopyFromKeyRing, whose user id, revocation and attribute entries belong to
		/// another ring; while true, PropagatePrimaryState does nothing.
		/// </summary>
		private bool sharedPackets;
		/// <summary>
		/// Position i here is key index i + 1 in FindKeyIndex and FindKey, because index 0 is
		/// reserved for the primary key.
		/// </summary>
		private HeaderCollection subkeys = new HeaderCollection();
		private HeaderCollection userIds = new HeaderCollection();
		/// <summary>
		/// Entries whose HasRevocationFlag is true mark the ring as revoked; only the first such
		/// entry is used, through FindRevocationIndex.
		/// </summary>
		private HeaderCollection revocations = new HeaderCollection();
		private HeaderCollection userAttributes = new HeaderCollection();
		/// <summary>
		/// Cache filled by BuildUserIdText; once primaryUserId.a() is above zero, the cached text
		/// is reused unless a forced rebuild is requested.
		/// </summary>
		private TextBuffer primaryUserId = new TextBuffer();
		private TextBuffer otherUserIds = new TextBuffer();
		public SecretKeyRing() {
			this.primaryKey = null;
			this.sharedPackets = false;
		}

		public bool HasSecretKey() {
			return this.primaryKey != null && this.primaryKey.GetTag() == 5;
		}

		public bool IsEmpty() {
			return this.primaryKey == null;
		}

		/// <summary>
		/// The lifetime source depends on primaryKey.IsBuffering(): 4 uses the first user id's
		/// GetCreationTime, 3 uses ERR.f of ClearState(), and any other value leaves lifetime at 0,
		/// which means the key never expires. The lifetime is multiplied by 1000 to match the scale
		/// of creation time and ERR.X(). Example: creation 1,000,000 and lifetime 3600 give an
		/// expiry once ERR.X() exceeds 4,600,000.
		/// </summary>
		public bool IsExpired() {
			long creationTime = this.primaryKey.GetLength();
			long lifetime = 0L;
			if ( this.primaryKey.IsBuffering() == 4 ) {
				CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
				lifetime = userId.GetCreationTime();
			}
			else if ( this.primaryKey.IsBuffering() == 3 ) {
				lifetime = ERR.f( this.primaryKey.ClearState() );
			}

			if ( lifetime == 0L ) {
				return false;
			}

			return ERR.X() > creationTime + lifetime*1000L;
		}

		/// <summary>
		/// FindKeyIndex returns 0 for the primary key, i + 1 for subkeys[i], and -1 when nothing
		/// matches; an unknown id therefore reports not expired.
		/// </summary>
		public bool IsKeyExpiredFor( string keyId ) {
			int index = this.FindKeyIndex( keyId );
			if ( index == 0 ) {
				return this.IsExpired();
			}

			if ( index > 0 ) {
				PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ index - 1 ];
				return subkey.IsExpired();
			}

			return false;
		}

		/// <summary>
		/// Parsing can create this state: a ring that starts with a signature packet gets
		/// revocation entries but no primary key.
		/// </summary>
		public bool HasNoUsableKey() {
			return this.primaryKey == null && this.FindRevocationIndex() >= 0;
		}

		public void WritePublicKey( TextBuffer output ) {
			this.WriteKeyPacket( output, true );
		}

		/// <summary>
		/// When hex is true, the fingerprint is first built into a scratch buffer and then passed
		/// through ERR.e into output; otherwise it is written directly. A revocation-only ring
		/// delegates to WriteSelectedKey instead.
		/// </summary>
		public void WriteKeyPacket( TextBuffer output, bool hex ) {
			TextBuffer raw = new TextBuffer();
			if ( this.HasNoUsableKey() ) {
				this.WriteSelectedKey( output, hex );
			}
			else if ( hex ) {
				this.primaryKey.ComputeFingerprint( raw );
				ERR.e( raw.w(), raw.a(), output );
			}
			else {
				this.primaryKey.ComputeFingerprint( output );
			}
		}

		/// <summary>
		/// Follows the same hex and direct pattern as WriteKeyPacket but uses WriteKeyId. A ring
		/// without a primary key and with a flagged revocation writes the revocation's armored
		/// export or raw signature instead, so FindKeyIndex still has text to compare.
		/// </summary>
		public void WriteSelectedKey( TextBuffer output, bool hex ) {
			TextBuffer raw = new TextBuffer();
			if ( this.HasNoUsableKey() ) {
				PgpRevocation revocation = ( PgpRevocation )this.revocations[ this.FindRevocationIndex() ];
				if ( hex ) {
					output.w( revocation.ExportSignatureArmored() );
				}
				else {
					revocation.WriteSignature( output );
				}
			}
			else if ( hex ) {
				this.primaryKey.WriteKeyId( raw );
				ERR.e( raw.w(), raw.a(), output );
			}
			else {
				this.primaryKey.WriteKeyId( output );
			}
		}

		/// <summary>
		/// The algorithm id from IsCritical() is passed on only when IsBuffering() is above 3;
		/// lower values always map through the fixed value 255.
		/// </summary>
		public string GetKeyAlgorithmName() {
			if ( this.primaryKey.IsBuffering() > 3 ) {
				return ERR.Rc( this.primaryKey.IsCritical() );
			}

			return ERR.Rc( 255 );
		}

		/// <summary>
		/// IsCritical() values 19 and 22 take their size from the curve id; every other value is
		/// GetPrimeQLength() times 8. For example, 256 gives 2048.
		/// </summary>
		public int GetBitStrength() {
			if ( this.primaryKey.IsCritical() == 19 || this.primaryKey.IsCritical() == 22 ) {
				return ERR.xj( this.primaryKey.GetCurveId() );
			}

			return this.primaryKey.GetPrimeQLength()*8;
		}

		/// <summary>
		/// ORs the first user id's GetKeyExpiration with each subkey's GetPrimaryValue. Example:
		/// 0x03 with subkeys 0x0C and 0x10 gives 0x1F. Requires at least one user id.
		/// </summary>
		public int GetCombinedFlags( bool includeSubkeys ) {
			CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
			int flags = userId.GetKeyExpiration();
			if ( includeSubkeys ) {
				for ( int i = 0; i < this.subkeys.Count; i++ ) {
					PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ i ];
					flags = flags | subkey.GetPrimaryValue();
				}
			}

			return flags;
		}

		public int GetPrimaryAlgorithm() {
			CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
			return userId.GetSignatureExpiration();
		}

		/// <summary>
		/// BuildUserIdText(false) rebuilds only when the cache is unset, so repeated calls reuse
		/// the same primary user id text.
		/// </summary>
		public void WriteKeyIds( TextBuffer output ) {
			this.BuildUserIdText( false );
			output.m( this.primaryUserId.e(), this.primaryUserId.a() );
		}

		/// <summary>
		/// These three writers always use userIds[0], which must exist.
		/// </summary>
		public void WriteUserIdPacket( TextBuffer output ) {
			CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
			userId.EncodeSignature( output );
		}

		public void WriteUserIdSignatures( TextBuffer output ) {
			CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
			userId.EncodeCreation( output );
		}

		public void WriteUserIdCertifications( TextBuffer output ) {
			CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
			userId.EncodeHeader( output );
		}

		/// <summary>
		/// Lists only revocation entries without the flag, separated by ", " once output already
		/// has content. The scratch buffer is reset through o() for each entry and passed through
		/// ERR.s before it is appended.
		/// </summary>
		public void WriteSubkeyList( TextBuffer output ) {
			TextBuffer text = new TextBuffer();
			for ( int i = 0; i < this.revocations.Count; i++ ) {
				PgpRevocation revocation = ( PgpRevocation )this.revocations[ i ];
				if ( !revocation.HasRevocationFlag() ) {
					if ( output.a() > 0 ) {
						output.w( ", " );
					}

					text.o( revocation.ExportArmored() );
					ERR.s( text );
					output.w( text.e() );
				}
			}
		}

		public bool HasSelectedKey() {
			return this.FindRevocationIndex() >= 0;
		}

		/// <summary>
		/// Returns 0 when no flagged revocation exists; CheckRevoked treats the values 1 and 3
		/// specially.
		/// </summary>
		public int GetSelectedKeyFlags() {
			if ( !this.HasSelectedKey() ) {
				return 0;
			}

			PgpRevocation revocation = ( PgpRevocation )this.revocations[ this.FindRevocationIndex() ];
			return revocation.GetSignatureType();
		}

		public void WriteSelectedKeyData( TextBuffer output ) {
			// output is reset first, so it ends up empty when there is no flagged revocation.
			output.D();
			if ( this.HasSelectedKey() ) {
				PgpRevocation revocation = ( PgpRevocation )this.revocations[ this.FindRevocationIndex() ];
				revocation.WriteSignatureBody( output );
			}
		}

		/// <summary>
		/// The target's lists are appended to and not cleared, so target should be a new ring. The
		/// primary key is rebuilt as a new PublicKeyPacket from the body bytes. Subkeys go through
		/// PgpKeyEntry.CopyTo, and the other entries through Clone. Any exception from these loops
		/// is wrapped in a PgpException.
		/// </summary>
		public void CopyTo( SecretKeyRing target ) {
			target.primaryKey = new PublicKeyPacket();
			target.primaryKey.Append( this.primaryKey.GetBody(), this.primaryKey.GetKeyBodyLength() );
			try {
				for ( int i = 0; i < this.subkeys.Count; i++ ) {
					PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ i ];
					PgpKeyEntry copy = new PgpKeyEntry();
					subkey.CopyTo( copy, true );
					target.subkeys.Add( copy );
				}

				for ( int i = 0; i < this.userIds.Count; i++ ) {
					target.userIds.Add( ( ( CertifiedUserId )this.userIds[ i ] ).Clone() );
				}

				for ( int i = 0; i < this.revocations.Count; i++ ) {
					target.revocations.Add( ( ( PgpRevocation )this.revocations[ i ] ).Clone() );
				}

				for ( int i = 0; i < this.userAttributes.Count; i++ ) {
					target.userAttributes.Add( ( ( PgpUserIdentity )this.userAttributes[ i ] ).Clone() );
				}
			}
			catch ( Exception ex ) {
				throw new PgpException( ex );
			}
		}

		/// <summary>
		/// Despite the name, this searches user id text through FindUserIdIndex.
		/// </summary>
		public bool HasMatchingKey( string userId ) {
			return this.FindUserIdIndex( userId ) > -1;
		}

		/// <summary>
		/// Despite the name, this matches fingerprints and key ids through FindKeyIndex.
		/// </summary>
		public bool HasUserId( string keyId ) {
			return this.FindKeyIndex( keyId ) > -1;
		}

		public void SetSecretPassphrase( string passphrase ) {
			if ( !this.HasSecretKey() ) {
				throw new PgpException( 508, "No secret key." );
			}

			SecretKeyPacket secretKey = ( SecretKeyPacket )this.primaryKey;
			secretKey.UnlockSecretData( passphrase );
		}

		/// <summary>
		/// The order matters: the secret-key check comes first, then CheckRevoked(0), which throws
		/// whenever a flagged revocation exists, then a signing-capable key lookup. Only after that
		/// are the algorithm, the key's IsCritical() value, 0 and the key id bytes written into the
		/// packet.
		/// </summary>
		public void WriteEncryptedKey( byte algorithm, OnePassSignaturePacket packet, string keyId, int usage ) {
			if ( !this.HasSecretKey() ) {
				throw new PgpException( 508, "No secret key." );
			}

			this.CheckRevoked( 0L );
			SecretKeyPacket key = ( SecretKeyPacket )this.FindKey( keyId, false, true, usage );
			if ( key == null ) {
				throw new PgpException( 128, ERR.xQ( 128 ) );
			}

			TextBuffer keyIdBuffer = new TextBuffer();
			packet.N( algorithm );
			packet.i( ( int )key.IsCritical() );
			packet.j( 0 );
			key.WriteKeyId( keyIdBuffer );
			packet.e( keyIdBuffer.w(), keyIdBuffer.a() );
		}

		/// <summary>
		/// Uses the same checks and lookup as WriteEncryptedKey, then configures the signature with
		/// type 0, default subpackets, the given hash algorithm and the key's algorithm before
		/// VerifyCertification runs with the data and cipher.
		/// </summary>
		public void EncryptSecretSubkey( CfbCipher cipher, byte hashAlgorithm, string data, SignaturePacket signature, string keyId, int usage, bool flag ) {
			if ( !this.HasSecretKey() ) {
				throw new PgpException( 508, "No secret key." );
			}

			this.CheckRevoked( 0L );
			SecretKeyPacket key = ( SecretKeyPacket )this.FindKey( keyId, false, true, usage );
			if ( key == null ) {
				throw new PgpException( 128, ERR.xQ( 128 ) );
			}

			signature.SetSignatureType( 0 );
			signature.AddDefaultSubpackets( 0 );
			signature.SetHashAlgorithm( ( int )hashAlgorithm );
			signature.SetPublicKeyAlgorithm( ( int )key.IsCritical() );
			signature.VerifyCertification( key, data, flag, cipher );
		}

		public bool VerifyWithKey( SignaturePacket signature, string keyId, CfbCipher cipher ) {
			// Passing the signature's creation time lets CheckRevoked accept a revoked key in some
			// cases. Usage 99 is neither 1 nor 2, so FindKey does no expiry checks here.
			this.CheckRevoked( signature.GetCreationTime() );
			PublicKeyPacket key = this.FindKey( keyId, false, true, 99 );
			if ( key == null ) {
				throw new PgpException( 128, ERR.xQ( 128 ) );
			}

			return signature.VerifyData( key, cipher );
		}

		/// <summary>
		/// Looks up a key with forEncryption set. Only when IsCritical() is 18 are the KDF
		/// parameters and the fingerprint filled; otherwise both buffers are passed empty. A
		/// CryptographicException becomes PgpException code 123.
		/// </summary>
		public void EncryptPrivateKey( PublicKeyEncryptedSessionKeyPacket sessionKey, string keyId, int usage ) {
			this.CheckRevoked( 0L );
			PublicKeyPacket key = this.FindKey( keyId, true, false, usage );
			if ( key == null ) {
				throw new PgpException( 128, ERR.xQ( 128 ) );
			}

			TextBuffer keyIdBuffer = new TextBuffer();
			key.WriteKeyId( keyIdBuffer );
			sessionKey.SetKeyId( keyIdBuffer.w(), keyIdBuffer.a() );
			sessionKey.SetPublicKeyAlgorithm( ( int )key.IsCritical() );
			TextBuffer fingerprint = new TextBuffer();
			TextBuffer kdfParameters = new TextBuffer();
			if ( key.IsCritical() == 18 ) {
				kdfParameters.v( key.GetKdfParameters(), key.GetKdfParametersLength() );
				key.ComputeFingerprint( fingerprint );
			}

			try {
				object parameters = key.CreatePublicKeyParameters();
				sessionKey.DecryptSessionKey( parameters, fingerprint, kdfParameters );
			}
			catch ( CryptographicException ex ) {
				throw new PgpException( ex, 123, "Cannot encrypt secret key." );
			}
		}

		public void DecryptPrivateKey( PublicKeyEncryptedSessionKeyPacket sessionKey, string passphrase ) {
			if ( !this.HasSecretKey() ) {
				throw new PgpException( 508, "No secret key." );
			}

			TextBuffer keyId = new TextBuffer();
			// The key id is taken from 8 bytes at sessionKey.IsBuffering(), passed through ERR.e
			// into text, and then used as the explicit id for FindKey.
			ERR.e( sessionKey.IsBuffering(), 8, keyId );
			this.CheckRevoked( 0L );
			SecretKeyPacket key = ( SecretKeyPacket )this.FindKey( keyId.e(), true, false, 99 );
			if ( key == null ) {
				throw new PgpException( 128, ERR.xQ( 128 ) );
			}

			TextBuffer fingerprint = new TextBuffer();
			TextBuffer kdfParameters = new TextBuffer();
			if ( key.IsCritical() == 18 ) {
				kdfParameters.v( key.GetKdfParameters(), key.GetKdfParametersLength() );
				key.ComputeFingerprint( fingerprint );
			}

			try {
				// The passphrase is given to ExportKeyParameters here; a CryptographicException
				// from either step becomes code 130.
				object parameters = key.ExportKeyParameters( passphrase );
				sessionKey.EncryptSessionKey( parameters, fingerprint, kdfParameters );
			}
			catch ( CryptographicException ex ) {
				throw new PgpException( ex, 130, "Cannot decrypt secret key." );
			}
		}

		/// <summary>
		/// Passes the primary key to each revocation, then each user id, then each subkey, in that
		/// order. The call is skipped for rings built by CopyFromKeyRing, because their entries are
		/// shared with the source ring.
		/// </summary>
		public void PropagatePrimaryState() {
			if ( this.sharedPackets ) {
				return;
			}

			for ( int i = 0; i < this.revocations.Count; i++ ) {
				PgpRevocation revocation = ( PgpRevocation )this.revocations[ i ];
				revocation.ValidateRevocation( this.primaryKey );
			}

			for ( int i = 0; i < this.userIds.Count; i++ ) {
				CertifiedUserId userId = ( CertifiedUserId )this.userIds[ i ];
				userId.VerifyUserId( this.primaryKey );
			}

			for ( int i = 0; i < this.subkeys.Count; i++ ) {
				PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ i ];
				subkey.ValidateSubkeys( this.primaryKey );
			}
		}

		/// <summary>
		/// A revocation-only ring writes through its first flagged revocation; otherwise the
		/// primary key handles the path.
		/// </summary>
		public void WriteKeyDataById( string path, TextBuffer output ) {
			if ( this.HasNoUsableKey() ) {
				PgpRevocation revocation = ( PgpRevocation )this.revocations[ this.FindRevocationIndex() ];
				revocation.WriteUserId( path, output );
			}
			else {
				this.primaryKey.SaveToKeyFile( path, output );
			}
		}

		/// <summary>
		/// The primary key becomes a new SecretKeyPacket copied from the source and then given
		/// keyData. Each subkey needs a file name from WriteUserId(subkeyPath, …) that passes
		/// ERR.xs; otherwise code 114 is thrown, and subkeys added before that point stay in the
		/// list. User ids, revocations and attributes are added as the same objects the source
		/// holds, which is why sharedPackets is set.
		/// </summary>
		public void CopyFromKeyRing( SecretKeyRing source, string keyData, string subkeyPath ) {
			this.sharedPackets = true;
			this.primaryKey = new SecretKeyPacket();
			SecretKeyPacket secretKey = ( SecretKeyPacket )this.primaryKey;
			secretKey.CopyFrom( source.primaryKey );
			secretKey.ParseKeyData( keyData );
			this.subkeys.Clear();
			TextBuffer fileName = new TextBuffer();
			for ( int i = 0; i < source.subkeys.Count; i++ ) {
				PgpKeyEntry sourceSubkey = ( PgpKeyEntry )source.subkeys[ i ];
				fileName.D();
				sourceSubkey.WriteUserId( subkeyPath, fileName );
				if ( !ERR.xs( fileName.e() ) ) {
					throw new PgpException( 114, "Cannot find private key file for subkey" );
				}

				PgpKeyEntry subkey = new PgpKeyEntry();
				subkey.CopyFrom( sourceSubkey, fileName.e() );
				this.subkeys.Add( subkey );
			}

			this.userIds.Clear();
			for ( int i = 0; i < source.userIds.Count; i++ ) {
				this.userIds.Add( source.userIds[ i ] );
			}

			this.revocations.Clear();
			for ( int i = 0; i < source.revocations.Count; i++ ) {
				this.revocations.Add( source.revocations[ i ] );
			}

			this.userAttributes.Clear();
			for ( int i = 0; i < source.userAttributes.Count; i++ ) {
				this.userAttributes.Add( source.userAttributes[ i ] );
			}

			this.primaryUserId.gr( source.primaryUserId );
			this.otherUserIds.gr( source.otherUserIds );
		}

		/// <summary>
		/// Returns the position of the first revocation with the flag, or -1 when there is none.
		/// </summary>
		private int FindRevocationIndex() {
			for ( int i = 0; i < this.revocations.Count; i++ ) {
				PgpRevocation revocation = ( PgpRevocation )this.revocations[ i ];
				if ( revocation.HasRevocationFlag() ) {
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// When keyId passes the message.a() and u("*") checks, it is an explicit id. A user id
		/// text match selects index 0; otherwise key ids and fingerprints are searched. A matching
		/// key is returned only if ERR.D accepts its algorithm and flags; otherwise the result is
		/// null. This branch does no expiry check.
		/// </summary>
		private PublicKeyPacket FindKey( string keyId, bool forEncryption, bool forSigning, int usage ) {
			TextBuffer message = new TextBuffer();
			message.o( keyId );
			if ( message.a() > 0 && !message.u( "*" ) ) {
				int index = ( this.HasMatchingKey( keyId ) ? 0 : -1 );
				if ( index <= -1 ) {
					index = this.FindKeyIndex( keyId );
				}

				if ( index == 0 ) {
					// The primary key is always tested with flags -1. A subkey uses
					// GetPrimaryValue only when IsPrimaryUsable is true.
					if ( ERR.D( this.primaryKey.IsCritical(), -1, forEncryption, forSigning ) ) {
						return this.primaryKey;
					}
				}
				else if ( index > 0 ) {
					PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ index - 1 ];
					if ( !subkey.HasRevokedSubkey() && ERR.D( subkey.GetKeyAlgorithm(), subkey.IsPrimaryUsable() ? subkey.GetPrimaryValue() : -1, forEncryption, forSigning ) ) {
						return subkey.GetKey();
					}
				}

				return null;
			}

			message.D();
			CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
			// Automatic selection: usage 2 picks the newest valid key and checks expiry, usage 1
			// only checks expiry, and any other usage checks neither.
			bool newestOnly = usage == 2;
			bool checkExpiry = newestOnly || usage == 1;
			bool primaryExpired = this.IsExpired();
			PublicKeyPacket candidate = null;
			// With usage 1 or 2, an expired primary key fails the whole lookup at once, before any
			// subkey is considered, and the message includes expiry details.
			if ( checkExpiry && primaryExpired ) {
				message.o( ERR.xQ( 128 ) );
				message.w( " The primary key is expired." );
				this.AppendExpirationInfo( message );
				throw new PgpException( 128, message.e() );
			}

			if ( ERR.D( this.primaryKey.IsCritical(), userId.HasSignature() ? userId.GetKeyExpiration() : -1, forEncryption, forSigning ) ) {
				if ( newestOnly ) {
					if ( !primaryExpired ) {
						candidate = this.primaryKey;
					}
				}
				else if ( !( checkExpiry && primaryExpired ) ) {
					// A suitable primary key wins at once for signing. For other uses it is only a
					// fallback, because the subkey loop below returns the first suitable subkey.
					if ( forSigning ) {
						return this.primaryKey;
					}

					candidate = this.primaryKey;
				}

				if ( candidate == null ) {
					message.o( "The primary key is suitable but expired." );
					this.AppendExpirationInfo( message );
				}
			}

			for ( int i = 0; i < this.subkeys.Count; i++ ) {
				PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ i ];
				if ( subkey.HasRevokedSubkey() || !ERR.D( subkey.GetKeyAlgorithm(), subkey.IsPrimaryUsable() ? subkey.GetPrimaryValue() : -1, forEncryption, forSigning ) ) {
					continue;
				}

				// Expired subkeys are skipped under usage 1 or 2; the note is kept in message and
				// appears in the final exception if nothing is found.
				if ( checkExpiry && subkey.IsExpired() ) {
					message.P( "The subkey %s is expired.", new object[] { subkey.ExportArmored() } );
				}
				else if ( newestOnly ) {
					PublicKeyPacket key = subkey.GetKey();
					// The newest key is the one with the larger GetLength(), the same value
					// IsExpired uses as creation time. Example: primary 100, subkeys 150 and 200
					// give the subkey with 200.
					if ( candidate == null || candidate.GetLength() < key.GetLength() ) {
						candidate = key;
					}
				}
				else {
					return subkey.GetKey();
				}
			}

			if ( candidate == null ) {
				throw new PgpException( 128, ERR.xQ( 128 ) + " " + message.e() );
			}

			return candidate;
		}

		/// <summary>
		/// Returns without error when no flagged revocation exists. Otherwise it throws unless all
		/// three hold: time is nonzero, the flags are 1 or 3, and IsOlderThan(time) is true.
		/// Example: time 0 with any flagged revocation always throws, and flags 2 throws for every
		/// time.
		/// </summary>
		private void CheckRevoked( long time ) {
			if ( !this.HasSelectedKey() ) {
				return;
			}

			int flags = this.GetSelectedKeyFlags();
			bool revoked;
			if ( time == 0L || flags != 1 && flags != 3 ) {
				revoked = true;
			}
			else {
				PgpRevocation revocation = ( PgpRevocation )this.revocations[ this.FindRevocationIndex() ];
				revoked = !revocation.IsOlderThan( time );
			}

			if ( revoked ) {
				throw new PgpException( 139, "The key is revoked." );
			}
		}

		/// <summary>
		/// Both caches are cleared before they are refilled. No user ids leaves them empty, and a
		/// single user id goes straight into primaryUserId with no comparison.
		/// </summary>
		private void BuildUserIdText( bool force ) {
			if ( !force && this.primaryUserId.a() > 0 ) {
				return;
			}

			this.primaryUserId.D();
			this.otherUserIds.D();
			if ( this.userIds.Count <= 0 ) {
				return;
			}

			if ( this.userIds.Count == 1 ) {
				CertifiedUserId onlyUserId = ( CertifiedUserId )this.userIds[ 0 ];
				this.primaryUserId.o( onlyUserId.GetUserIdText() );
				return;
			}

			CertifiedUserId newest = null;
			// The search covers every user id. The newest one becomes the primary text and all
			// others are listed comma-separated.
			for ( int i = 0; i < this.userIds.Count; i++ ) {
				CertifiedUserId userId = ( CertifiedUserId )this.userIds[ i ];
				if ( newest == null || userId.IsNewerThanUserId( newest ) ) {
					newest = userId;
				}
			}

			if ( newest == null ) {
				return;
			}

			this.primaryUserId.o( newest.GetUserIdText() );
			for ( int i = 0; i < this.userIds.Count; i++ ) {
				CertifiedUserId userId = ( CertifiedUserId )this.userIds[ i ];
				if ( !object.ReferenceEquals( userId, newest ) ) {
					if ( this.otherUserIds.a() > 0 ) {
						this.otherUserIds.w( ", " );
					}

					this.otherUserIds.w( userId.GetUserIdText() );
				}
			}
		}

		/// <summary>
		/// Returns -1 when ERR.xv rejects userId. Each entry's text is tested with X(userId). When
		/// the isEmail check on "@" passes, the form "&lt;userId&gt;" is tested as well. The first
		/// entry passing either test wins.
		/// </summary>
		private int FindUserIdIndex( string userId ) {
			if ( ERR.xv( userId ) ) {
				return -1;
			}

			TextBuffer bracketed = new TextBuffer();
			bracketed.i( '<' );
			bracketed.w( userId );
			bracketed.i( '>' );
			TextBuffer text = new TextBuffer();
			text.o( userId );
			bool isEmail = text.gw( "@" ) > 0;
			for ( int i = 0; i < this.userIds.Count; i++ ) {
				CertifiedUserId entry = ( CertifiedUserId )this.userIds[ i ];
				text.o( entry.GetUserIdText() );
				if ( text.X( userId ) ) {
					return i;
				}

				if ( isEmail && text.gw( bracketed.e() ) > 0 ) {
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Index 0 is checked first against the primary key's hex fingerprint and hex key id, both
		/// routed through the revocation when the ring has no usable key. Subkeys are then checked
		/// through ExportArmoredAlt and ExportArmored, and subkeys[i] returns i + 1.
		/// </summary>
		private int FindKeyIndex( string keyId ) {
			if ( ERR.xv( keyId ) ) {
				return -1;
			}

			TextBuffer fingerprint = new TextBuffer();
			this.WritePublicKey( fingerprint );
			TextBuffer keyIdText = new TextBuffer();
			this.WriteSelectedKey( keyIdText, true );
			if ( fingerprint.f( keyId ) || keyIdText.f( keyId ) ) {
				return 0;
			}

			for ( int i = 0; i < this.subkeys.Count; i++ ) {
				PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ i ];
				fingerprint.o( subkey.ExportArmoredAlt() );
				keyIdText.o( subkey.ExportArmored() );
				if ( fingerprint.f( keyId ) || keyIdText.f( keyId ) ) {
					return i + 1;
				}
			}

			return -1;
		}

		/// <summary>
		/// Signature types 24 and 25 become the last subkey's primary packet; 40 and 32 are added
		/// to it; every other type is ignored here. The signature always attaches to the most
		/// recently parsed subkey.
		/// </summary>
		private void AddSubkeySignature( SignaturePacket signature ) {
			if ( signature.GetSignatureType() == 24 || signature.GetSignatureType() == 25 || signature.GetSignatureType() == 40 || signature.GetSignatureType() == 32 ) {
				if ( this.primaryKey == null ) {
					throw new PgpException( 119, "Missing Primary key packet." );
				}

				if ( this.subkeys.Count <= 0 ) {
					throw new PgpException( 119, "Missing User Id packet." );
				}

				PgpKeyEntry subkey = ( PgpKeyEntry )this.subkeys[ this.subkeys.Count - 1 ];
				if ( signature.GetSignatureType() == 24 || signature.GetSignatureType() == 25 ) {
					subkey.SetPrimaryPacket( signature );
				}
				else {
					subkey.AddSubkey( signature );
				}
			}
		}

		/// <summary>
		/// Types 16 through 19 attach to the most recently parsed user id. When keyId.c accepts the
		/// issuer id with length 8 against the primary key's id, SetCertification is used;
		/// otherwise AddCertification is used.
		/// </summary>
		private void AddUserIdSignature( SignaturePacket signature ) {
			if ( signature.GetSignatureType() >= 16 && signature.GetSignatureType() <= 19 ) {
				if ( this.primaryKey == null ) {
					throw new PgpException( 119, "Missing Primary key packet." );
				}

				if ( this.userIds.Count <= 0 ) {
					throw new PgpException( 119, "Missing User Id packet." );
				}

				CertifiedUserId userId = ( CertifiedUserId )this.userIds[ this.userIds.Count - 1 ];
				TextBuffer keyId = new TextBuffer();
				this.primaryKey.WriteKeyId( keyId );
				if ( keyId.c( signature.GetIssuerKeyId(), 8 ) ) {
					userId.SetCertification( signature, 0 );
				}
				else {
					userId.AddCertification( signature, 0 );
				}
			}
		}

		/// <summary>
		/// Repeats the lifetime rules of IsExpired so that the message shows the same numbers. A
		/// lifetime of 0 prints an expiry equal to the creation time.
		/// </summary>
		private void AppendExpirationInfo( TextBuffer output ) {
			output.w( "\nFingerprint: " );
			this.WritePublicKey( output );
			long creationTime = this.primaryKey.GetLength();
			output.w( ", CreationTime: " );
			output.P( creationTime );
			long lifetime = 0L;
			if ( this.primaryKey.IsBuffering() == 4 ) {
				CertifiedUserId userId = ( CertifiedUserId )this.userIds[ 0 ];
				lifetime = userId.GetCreationTime();
			}
			else if ( this.primaryKey.IsBuffering() == 3 ) {
				int expireDays = this.primaryKey.ClearState();
				lifetime = ERR.f( expireDays );
				output.w( ", KeyExpireDays: " );
				output.B( expireDays );
			}

			output.w( ", KeyExpirationTime: " );
			output.P( lifetime );
			output.w( ", Now: " );
			output.P( ERR.X() );
			output.w( ", Expired at: " );
			output.P( creationTime + ( lifetime*1000L ) );
		}

		/// <summary>
		/// States: 0 starts a ring, 1 reads revocations after the primary key, 6 starts a
		/// revocation-only ring, 2 requires a user id, 3 reads user ids and their signatures, 4
		/// reads attributes, and 5 reads subkeys. Setting index to index - 1 replays the current
		/// packet in the next state. Example with tags 6,13,2,14,2: the primary key leads to state
		/// 1, tag 13 moves through 2 to 3, the signature attaches to the user id, 14 passes through
		/// 4 to 5 and becomes a subkey, and the last signature attaches to that subkey.
		/// </summary>
		public static void ParseKeyRingBytes( byte[] data, int length, HeaderCollection keyRings, bool skipInvalid, CertificateInfo errors ) {
			if ( data == null || length <= 0 ) {
				return;
			}

			HeaderCollection packets = new HeaderCollection();
			BlockFactory.DecodeAll( packets, data, length );
			if ( packets.Count <= 0 ) {
				return;
			}

			int state = 0;
			SecretKeyRing keyRing = null;
			TextBuffer error = new TextBuffer();
			for ( int index = 0; index < packets.Count; index++ ) {
				Packet packet = ( Packet )packets[ index ];
				// Packets with tag 12 are skipped in every state.
				if ( packet.GetTag() == 12 ) {
					continue;
				}

				try {
					switch ( state ) {
						case 0:
							// The previous ring is stored only when a new ring starts, so the last
							// ring is handled after the loop.
							if ( keyRing != null ) {
								keyRings.Add( keyRing );
							}

							keyRing = new SecretKeyRing();
							if ( packet.GetTag() == 6 || packet.GetTag() == 5 ) {
								keyRing.primaryKey = packet.GetTag() == 6 ? new PublicKeyPacket() : new SecretKeyPacket();
								keyRing.primaryKey.Append( packet.GetBody(), packet.GetLength() );
								state = 1;
							}
							else if ( packet.GetTag() == 2 ) {
								state = 6;
								// A leading signature packet starts a ring without a primary key;
								// state 6 sends these signatures to revocations and then moves on
								// to subkeys.
								index = index - 1;
							}
							else {
								error.o( "Invalid key data. Unexpected packet type." );
								if ( skipInvalid ) {
									break;
								}

								throw new PgpException( 117, error.e() );
							}

							break;
						case 1:
						case 6:
							if ( packet.GetTag() == 2 ) {
								PgpRevocation revocation = new PgpRevocation();
								revocation.SetPackets( keyRing.primaryKey, ( SignaturePacket )packet );
								keyRing.revocations.Add( revocation );
								if ( state == 6 ) {
									state = 5;
								}
							}
							else {
								state = 2;
								index = index - 1;
							}

							break;
						case 2:
						case 3:
							if ( packet.GetTag() == 13 ) {
								CertifiedUserId userId = new CertifiedUserId();
								userId.SetUserId( ( SpanBlock )packet );
								keyRing.userIds.Add( userId );
								state = 3;
							}
							else if ( state != 2 && packet.GetTag() == 2 ) {
								keyRing.AddUserIdSignature( ( SignaturePacket )packet );
							}
							else {
								if ( state == 2 ) {
									error.o( "Invalid key data. Expected User Id packet." );
									if ( skipInvalid ) {
										break;
									}

									throw new PgpException( 117, error.e() );
								}

								state = 4;
								index = index - 1;
							}

							break;
						case 4:
							if ( packet.GetTag() == 17 ) {
								PgpUserIdentity attribute = new PgpUserIdentity();
								attribute.SetUserInfo( ( AttributeData )packet );
								keyRing.userAttributes.Add( attribute );
							}
							else if ( packet.GetTag() == 2 ) {
								PgpUserIdentity attribute = ( PgpUserIdentity )keyRing.userAttributes[ keyRing.userAttributes.Count - 1 ];
								attribute.AddPacket( ( SignaturePacket )packet );
							}
							else if ( packet.GetTag() == 13 ) {
								state = 3;
								index = index - 1;
							}
							else {
								state = 5;
								index = index - 1;
							}

							break;
						case 5:
							if ( packet.GetTag() == 14 || packet.GetTag() == 7 ) {
								PgpKeyEntry subkey = new PgpKeyEntry();
								subkey.SetKey( ( PublicKeyPacket )packet );
								keyRing.subkeys.Add( subkey );
							}
							else if ( packet.GetTag() == 2 ) {
								keyRing.AddSubkeySignature( ( SignaturePacket )packet );
							}
							else {
								state = 0;
								index = index - 1;
							}

							break;
					}
				}
				catch ( PgpException ex ) {
					if ( !skipInvalid ) {
						throw ex;
					}

					error.w( ex.o() );
				}

				// Recovery runs only when skipInvalid is set and an error was recorded. It scans
				// ahead to the next tag 6 or 5 packet and leaves index one before it, so the loop
				// increment lands there. A failure in state 0 steps past the offending packet
				// first. The failure is reported here only when another key packet follows; at the
				// end of the data, the check after the loop reports it.
				if ( skipInvalid && error.a() > 0 ) {
					index = index + ( ( state == 0 ) ? 1 : 0 );
					while ( index < packets.Count ) {
						packet = ( Packet )packets[ index ];
						if ( packet.GetTag() == 6 || packet.GetTag() == 5 ) {
							index = index - 1;
							break;
						}

						index = index + 1;
					}

					if ( index != packets.Count ) {
						ReportLoadFailure( keyRing, error.e(), errors );
						if ( keyRing != null ) {
							keyRing = null;
						}
					}

					state = 0;
					error.D();
				}
			}

			// A ring is accepted only once it has reached the user id stage, state 2 or later. A
			// ring holding only a primary key and revocations, or any ring after a reset at the
			// end of the data, is reported or rejected.
			if ( keyRing != null && state >= 2 ) {
				keyRings.Add( keyRing );
			}
			else if ( skipInvalid ) {
				ReportLoadFailure( keyRing, "Invalid key data.", errors );
			}
			else {
				throw new PgpException( 117, "Invalid key data." );
			}
		}

		/// <summary>
		/// Emits packets in the order the parser reads them: primary key, revocation signatures,
		/// each user id with its packets, each attribute with its packets, then each subkey with
		/// its packets. With strict set, a missing primary key or an empty user id list fails with
		/// code 118.
		/// </summary>
		public static void CollectKeyPackets( SecretKeyRing keyRing, bool strict, HeaderCollection packets ) {
			if ( strict && keyRing.primaryKey == null ) {
				throw new PgpException( 118, "Invalid key structure. Key must has primary key packet." );
			}

			packets.Add( keyRing.primaryKey );
			for ( int i = 0; i < keyRing.revocations.Count; i++ ) {
				PgpRevocation revocation = ( PgpRevocation )keyRing.revocations[ i ];
				packets.Add( revocation.GetSignaturePacket() );
			}

			if ( strict && keyRing.userIds.Count <= 0 ) {
				throw new PgpException( 118, "Invalid key structure. Key must has one user id packet at least." );
			}

			for ( int i = 0; i < keyRing.userIds.Count; i++ ) {
				CertifiedUserId userId = ( CertifiedUserId )keyRing.userIds[ i ];
				packets.Add( userId.GetUserId() );
				userId.CollectPackets( packets );
			}

			for ( int i = 0; i < keyRing.userAttributes.Count; i++ ) {
				PgpUserIdentity attribute = ( PgpUserIdentity )keyRing.userAttributes[ i ];
				packets.Add( attribute.GetUserInfo() );
				attribute.CopyPackets( packets );
			}

			for ( int i = 0; i < keyRing.subkeys.Count; i++ ) {
				PgpKeyEntry subkey = ( PgpKeyEntry )keyRing.subkeys[ i ];
				packets.Add( subkey.GetKey() );
				subkey.CollectPackets( packets );
			}
		}

		/// <summary>
		/// The key id is added as best effort; any exception from WriteSelectedKey is swallowed so
		/// that the failure is still reported. Example: "Failed to load key. Invalid key data. Key
		/// Id: &lt;hex&gt;".
		/// </summary>
		private static void ReportLoadFailure( SecretKeyRing keyRing, string reason, CertificateInfo errors ) {
			TextBuffer keyId = new TextBuffer();
			TextBuffer message = new TextBuffer();
			if ( keyRing != null && !keyRing.IsEmpty() ) {
				try {
					keyRing.WriteSelectedKey( keyId, true );
				}
				catch ( Exception ) {
				}
			}

			message.o( "Failed to load key. " );
			message.w( reason );
			if ( keyId.a() > 0 ) {
				message.w( " Key Id: " );
				message.m( keyId.e(), keyId.a() );
			}

			errors.X( message.e(), message.a() );
		}
	}

	/// <summary>
	/// Stores session bytes, a key buffer and a mode; it has no behavior beyond loading them.
	/// </summary>
	internal sealed class SessionKeyHolder: AmqpEndpoint
	{
		private int mode;
		private ByteBuffer2 sessionData = new ByteBuffer2();
		private ByteBuffer2 keyData = new ByteBuffer2();
		public SessionKeyHolder() {
		}

		/// <summary>
		/// Each call overwrites the mode and passes data, length and source to the two buffers
		/// through G and c.
		/// </summary>
		public void LoadSession( byte[] data, int length, ByteBuffer2 source, int mode ) {
			this.sessionData.G( data, length );
			this.keyData.c( source );
			this.mode = mode;
		}
	}
}
