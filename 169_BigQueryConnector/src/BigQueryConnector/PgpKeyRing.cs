/*
 * Models a key ring: a primary key (public or secret) with its direct signatures, user ids with
 * their signatures, user attributes, and subkeys with their signatures. ParsePackets runs a flat
 * packet list through a small state machine and splits it into rings, and CollectPackets writes a
 * ring back out in the same order. FindKeyIndex, FindUserIdIndex and FindUsableKey map a key id,
 * fingerprint or user id onto the primary key (index 0) or a subkey (index i+1). The signing,
 * encryption and secret-key methods run CheckRevocation and FindUsableKey before they touch key
 * material. A ring with no primary key but a current signature is partial, and its key-id output
 * then comes from that signature.
 */
using System;
using System.Security.Cryptography;

namespace BigQueryConnector
{
	internal sealed class PgpKeyRing : SchemaItemBase
	{
		/// <summary>
		/// Null until a key packet is parsed; a null primary is what IsEmpty reports and, together
		/// with a current signature, what makes the ring partial.
		/// </summary>
		private PgpPublicKey primaryKey;
		/// <summary>
		/// Set by ImportSecretKey; once true, PropagateTrust does nothing.
		/// </summary>
		private bool isImported;
		private EntryList subkeys = new EntryList();
		private EntryList userIds = new EntryList();
		private EntryList signatures = new EntryList();
		private EntryList userAttributes = new EntryList();
		/// <summary>
		/// Cached name of the preferred user id, filled lazily by BuildUserIdNames; ImportSecretKey
		/// copies it from the source ring.
		/// </summary>
		private IDataHandler primaryUserIdName = new IDataHandler();
		/// <summary>
		/// Names of the other user ids joined with ", ", rebuilt together with primaryUserIdName.
		/// </summary>
		private IDataHandler otherUserIdNames = new IDataHandler();

		public PgpKeyRing()
		{
			this.primaryKey = null;
			isImported = false;
		}

		public bool IsSecretKey()
		{
			// A primary whose s() is 5 is the kind ParsePackets builds as a PgpSecretKey; a null
			// primary is never secret.
			return this.primaryKey != null && ((PgpPacketBase)this.primaryKey).s() == 5;
		}

		public bool IsEmpty()
		{
			return this.primaryKey == null;
		}

		public bool IsExpired()
		{
			// Requires a primary key. The expiry comes from the first user id's k() when v() is 4
			// and from PgpUtilities.D(b()) when v() is 3; any other v() leaves it 0, which means
			// the key never expires.
			long creationTime = this.primaryKey.O();
			long expirationTime = 0L;
			if (this.primaryKey.v() == 4)
			{
				PgpUserId userId = (PgpUserId)userIds[0];
				expirationTime = userId.k();
			}
			else if (this.primaryKey.v() == 3)
			{
				expirationTime = PgpUtilities.D(this.primaryKey.b());
			}
			if (expirationTime == 0L)
			{
				return false;
			}
			// The expiry is multiplied by 1000 before it is added: a creation time of 5,000 and an
			// expiry of 10 give a deadline of 15,000, and the key counts as expired only once
			// PgpUtilities.D() exceeds it.
			return PgpUtilities.D() > creationTime + expirationTime * 1000L;
		}

		public bool IsKeyExpired(string keyId)
		{
			// FindKeyIndex returns 0 for the primary key and i+1 for subkey i, so index 1 maps to
			// subkeys[0]; an unknown or empty id (-1) is reported as not expired.
			int index = this.FindKeyIndex(keyId);
			if (index == 0)
			{
				return this.IsExpired();
			}
			if (index > 0)
			{
				PgpSubkey subkey = (PgpSubkey)subkeys[index - 1];
				return subkey.h();
			}
			return false;
		}

		public bool IsPartial()
		{
			// Partial means a signature-only ring, such as ParsePackets builds when the data
			// begins with a signature packet: no primary key, but at least one signature whose Q()
			// is true.
			return this.primaryKey == null && this.FindCurrentSignatureIndex() >= 0;
		}

		public void WriteFingerprint(IDataHandler output)
		{
			// Same as WriteKeyId with asHex set, so on a partial ring it writes the current
			// signature's k() instead of a primary-key value.
			this.WriteKeyId(output, true);
		}

		public void WriteKeyId(IDataHandler output, bool asHex)
		{
			IDataHandler buffer = new IDataHandler();
			// Partial rings have no primary key, so the work goes to WriteCurrentKeyId, which
			// reads the current signature instead.
			if (this.IsPartial())
			{
				this.WriteCurrentKeyId(output, asHex);
			}
			else if (asHex)
			{
				// For hex, m() fills a scratch buffer whose bytes and length are passed to
				// PgpUtilities.c, which writes into output.
				this.primaryKey.m(buffer);
				PgpUtilities.c(buffer.m(), buffer.p(), output);
			}
			else
			{
				this.primaryKey.m(output);
			}
		}

		/// <summary>
		/// Mirrors WriteKeyId but uses the primary key's b() instead of m(); FindKeyIndex compares
		/// ids against both forms.
		/// </summary>
		public void WriteCurrentKeyId(IDataHandler output, bool asHex)
		{
			IDataHandler buffer = new IDataHandler();
			if (this.IsPartial())
			{
				PgpKeySignature signature = (PgpKeySignature)signatures[this.FindCurrentSignatureIndex()];
				if (asHex)
				{
					output.W(signature.k());
				}
				else
				{
					signature.E(output);
				}
			}
			else if (asHex)
			{
				this.primaryKey.b(buffer);
				PgpUtilities.c(buffer.m(), buffer.p(), output);
			}
			else
			{
				this.primaryKey.b(output);
			}
		}

		public string GetAlgorithmName()
		{
			// A primary whose v() is 3 or lower is always named through the fixed value 255
			// instead of its Q().
			if (this.primaryKey.v() > 3)
			{
				return PgpUtilities.cf(this.primaryKey.Q());
			}
			return PgpUtilities.cf(255);
		}

		public int GetKeyBits()
		{
			// For Q() 19 or 22 the size comes from PgpUtilities.co(CE()); otherwise z() is
			// multiplied by 8, so a z() of 256 gives 2048.
			if (this.primaryKey.Q() == 19 || this.primaryKey.Q() == 22)
			{
				return PgpUtilities.co(this.primaryKey.CE());
			}
			return this.primaryKey.z() * 8;
		}

		/// <summary>
		/// Expects at least one user id. The first user id's Q() is ORed with every subkey's y()
		/// when includeSubkeys is set; for example 0x1 from the user id and 0x2 from a subkey give
		/// 0x3.
		/// </summary>
		public int GetSubkeyFlags(bool includeSubkeys)
		{
			PgpUserId userId = (PgpUserId)userIds[0];
			int flags = userId.Q();
			if (includeSubkeys)
			{
				for (int index = 0; index < subkeys.Count; index++)
				{
					PgpSubkey subkey = (PgpSubkey)subkeys[index];
					flags |= subkey.y();
				}
			}
			return flags;
		}

		public int GetPrimaryUserIdFlags()
		{
			PgpUserId userId = (PgpUserId)userIds[0];
			return userId.m();
		}

		public void WriteKeyIds(IDataHandler output)
		{
			// Despite the method's name it writes the preferred user id's name;
			// BuildUserIdNames(false) fills the cache only on first use.
			this.BuildUserIdNames(false);
			output.W(this.primaryUserIdName.L(), this.primaryUserIdName.p());
		}

		public void ReadPrimaryUserIdData(IDataHandler output)
		{
			PgpUserId userId = (PgpUserId)userIds[0];
			userId.X(output);
		}

		public void WritePrimaryUserIdInfo(IDataHandler output)
		{
			PgpUserId userId = (PgpUserId)userIds[0];
			userId.m(output);
		}

		public void WriteUserIdData(IDataHandler output)
		{
			PgpUserId userId = (PgpUserId)userIds[0];
			userId.I(output);
		}

		public void WriteUserIdNames(IDataHandler output)
		{
			IDataHandler name = new IDataHandler();
			for (int index = 0; index < signatures.Count; index++)
			{
				PgpKeySignature signature = (PgpKeySignature)signatures[index];
				// Only signatures whose Q() is false contribute, so the current signature is never
				// listed.
				if (!signature.Q())
				{
					// The separator test looks at output's length, so text already in output
					// before the call is also followed by ", ".
					if (output.p() > 0)
					{
						output.W(", ");
					}
					name.m(signature.W());
					PgpUtilities.s(name);
					output.W(name.L());
				}
			}
		}

		public bool HasCurrentKey()
		{
			return this.FindCurrentSignatureIndex() >= 0;
		}

		public int GetCurrentKeyStrength()
		{
			if (!this.HasCurrentKey())
			{
				return 0;
			}
			PgpKeySignature signature = (PgpKeySignature)signatures[this.FindCurrentSignatureIndex()];
			return signature.s();
		}

		public void ReadCurrentKeyData(IDataHandler output)
		{
			output.W();
			if (this.HasCurrentKey())
			{
				PgpKeySignature signature = (PgpKeySignature)signatures[this.FindCurrentSignatureIndex()];
				signature.X(output);
			}
		}

		public void CopyTo(PgpKeyRing target)
		{
			// The target's primary key is always built as a PgpPublicKey from the source's J()
			// data, whatever type the source holds; this step sits outside the try, so its
			// failures are not wrapped.
			target.primaryKey = new PgpPublicKey();
			((PgpPacketBase)target.primaryKey).X(((PgpPacketBase)this.primaryKey).J(), this.primaryKey.jBj());
			try
			{
				// Subkeys are copied with W(copy, true) and the other lists with Clone(); items
				// are appended, so target lists that already hold entries keep them.
				for (int index = 0; index < subkeys.Count; index++)
				{
					PgpSubkey source = (PgpSubkey)subkeys[index];
					PgpSubkey copy = new PgpSubkey();
					source.W(copy, true);
					target.subkeys.Add(copy);
				}
				for (int index = 0; index < userIds.Count; index++)
				{
					target.userIds.Add(((PgpUserId)userIds[index]).Clone());
				}
				for (int index = 0; index < signatures.Count; index++)
				{
					target.signatures.Add(((PgpKeySignature)signatures[index]).Clone());
				}
				for (int index = 0; index < userAttributes.Count; index++)
				{
					target.userAttributes.Add(((PgpUserAttribute)userAttributes[index]).Clone());
				}
			}
			catch (Exception ex)
			{
				// Any failure while copying the lists surfaces as an ArchiveException, and the
				// target may then be half filled.
				throw new ArchiveException(ex);
			}
		}

		public bool HasUserIdMatch(string userId)
		{
			return this.FindUserIdIndex(userId) > -1;
		}

		public bool HasKeyMatch(string keyId)
		{
			return this.FindKeyIndex(keyId) > -1;
		}

		public void SetPassphrase(string passphrase)
		{
			// Only secret-key rings accept a passphrase, and it is passed to the primary key's s()
			// alone.
			if (!this.IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			PgpSecretKey secretKey = (PgpSecretKey)this.primaryKey;
			secretKey.s(passphrase);
		}

		public void ExportEncryptedKey(byte version, PgpPacketWriter writer, string keyId, int usage)
		{
			if (!this.IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			// A time of 0 makes CheckRevocation treat any current signature as revoking, so this
			// throws error 139 on every ring that has one; the other secret-key methods behave the
			// same way.
			this.CheckRevocation(0L);
			// Asks for a signing-capable key (forEncryption false, forSigning true); null means
			// keyId matched no suitable key.
			PgpSecretKey secretKey = (PgpSecretKey)this.FindUsableKey(keyId, false, true, usage);
			if (secretKey == null)
			{
				throw new ArchiveException(128, PgpUtilities.uW(128));
			}
			IDataHandler keyIdBuffer = new IDataHandler();
			// Writes the version, the key's Q(), a zero and then the key id bytes from b(), in
			// that order.
			writer.t((int)version);
			writer.m(((PgpPublicKey)secretKey).Q());
			writer.X(0);
			secretKey.b(keyIdBuffer);
			writer.E(keyIdBuffer.m(), keyIdBuffer.p());
		}

		public void EncryptSubkey(PgpDataSink sink, byte hashAlgorithm, string passphrase, PgpPacket packet, string keyId, int usage, bool textMode)
		{
			if (!this.IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			this.CheckRevocation(0L);
			PgpSecretKey secretKey = (PgpSecretKey)this.FindUsableKey(keyId, false, true, usage);
			if (secretKey == null)
			{
				throw new ArchiveException(128, PgpUtilities.uW(128));
			}
			// The packet gets 0 for h and D, the hash algorithm for L and the key's Q() for E
			// before KK runs with the key and passphrase.
			packet.h(0);
			packet.D(0);
			packet.L((int)hashAlgorithm);
			packet.E(((PgpPublicKey)secretKey).Q());
			packet.KK(secretKey, passphrase, textMode, sink);
		}

		public bool VerifyKeySignature(PgpPacket packet, string keyId, PgpDataSink sink)
		{
			// Revocation is checked against the packet's WT() time, so a current signature of
			// strength 1 or 3 blocks only when its p(time) is false.
			this.CheckRevocation(packet.WT());
			// Usage 99 is neither 1 nor 2, so expired keys are not rejected and the first suitable
			// key is taken.
			PgpPublicKey key = this.FindUsableKey(keyId, false, true, 99);
			if (key == null)
			{
				throw new ArchiveException(128, PgpUtilities.uW(128));
			}
			return packet.X(key, sink);
		}

		public void WriteSecretKey(PgpKeyOutput output, string keyId, int usage)
		{
			this.CheckRevocation(0L);
			// Asks for an encryption-capable key (forEncryption true, forSigning false); there is
			// no IsSecretKey check, so public-only rings are accepted.
			PgpPublicKey key = this.FindUsableKey(keyId, true, false, usage);
			if (key == null)
			{
				throw new ArchiveException(128, PgpUtilities.uW(128));
			}
			IDataHandler keyIdBuffer = new IDataHandler();
			key.b(keyIdBuffer);
			output.E(keyIdBuffer.m(), keyIdBuffer.p());
			output.A(key.Q());
			IDataHandler fingerprint = new IDataHandler();
			IDataHandler parameters = new IDataHandler();
			// Parameters and fingerprint are filled only for Q() 18; for any other value output.O
			// gets them as newly created.
			if (key.Q() == 18)
			{
				parameters.y(key.Cs(), key.Cr());
				key.m(fingerprint);
			}
			try
			{
				object keyData = key.Cm();
				output.O(keyData, fingerprint, parameters);
			}
			catch (CryptographicException ex)
			{
				throw new ArchiveException(ex, 123, "Cannot encrypt secret key.");
			}
		}

		public void DecryptSecretKey(PgpKeyOutput input, string passphrase)
		{
			if (!this.IsSecretKey())
			{
				throw new ArchiveException(508, "No secret key.");
			}
			IDataHandler keyIdBuffer = new IDataHandler();
			// The key id is the first 8 bytes of input.I(), formatted by PgpUtilities.c as in the
			// hex branch of WriteKeyId, then looked up like any keyId string.
			PgpUtilities.c(input.I(), 8, keyIdBuffer);
			this.CheckRevocation(0L);
			PgpSecretKey secretKey = (PgpSecretKey)this.FindUsableKey(keyIdBuffer.L(), true, false, 99);
			if (secretKey == null)
			{
				throw new ArchiveException(128, PgpUtilities.uW(128));
			}
			IDataHandler fingerprint = new IDataHandler();
			IDataHandler parameters = new IDataHandler();
			if (((PgpPublicKey)secretKey).Q() == 18)
			{
				parameters.y(secretKey.Cs(), secretKey.Cr());
				secretKey.m(fingerprint);
			}
			try
			{
				// A CryptographicException from c(passphrase) or from input.E becomes error 130.
				object keyData = secretKey.c(passphrase);
				input.E(keyData, fingerprint, parameters);
			}
			catch (CryptographicException ex)
			{
				throw new ArchiveException(ex, 130, "Cannot decrypt secret key.");
			}
		}

		public void PropagateTrust()
		{
			// Imported rings skip this, so their signatures, user ids and subkeys are never handed
			// this primary key.
			if (this.isImported)
			{
				return;
			}
			for (int index = 0; index < signatures.Count; index++)
			{
				PgpKeySignature signature = (PgpKeySignature)signatures[index];
				signature.I(this.primaryKey);
			}
			for (int index = 0; index < userIds.Count; index++)
			{
				PgpUserId userId = (PgpUserId)userIds[index];
				userId.t(this.primaryKey);
			}
			for (int index = 0; index < subkeys.Count; index++)
			{
				PgpSubkey subkey = (PgpSubkey)subkeys[index];
				subkey.X(this.primaryKey);
			}
		}

		public void SetCertification(string name, IDataHandler value)
		{
			if (this.IsPartial())
			{
				PgpKeySignature signature = (PgpKeySignature)signatures[this.FindCurrentSignatureIndex()];
				signature.s(name, value);
			}
			else
			{
				this.primaryKey.t(name, value);
			}
		}

		public void ImportSecretKey(PgpKeyRing source, string secretKeyFile, string keyDirectory)
		{
			// isImported and primaryKey are set before any subkey check, so a missing subkey file
			// (error 114) leaves the ring holding the new primary key and only the subkeys
			// processed so far.
			this.isImported = true;
			this.primaryKey = new PgpSecretKey();
			PgpSecretKey secretKey = (PgpSecretKey)this.primaryKey;
			secretKey.t(source.primaryKey);
			secretKey.D(secretKeyFile);
			this.subkeys.Clear();
			IDataHandler path = new IDataHandler();
			for (int index = 0; index < source.subkeys.Count; index++)
			{
				PgpSubkey sourceSubkey = (PgpSubkey)source.subkeys[index];
				// One path buffer is reused for every subkey; D(keyDirectory, path) writes the
				// candidate file path, which PgpUtilities.uy must accept.
				path.W();
				sourceSubkey.D(keyDirectory, path);
				if (!PgpUtilities.uy(path.L()))
				{
					throw new ArchiveException(114, "Cannot find private key file for subkey");
				}
				PgpSubkey subkey = new PgpSubkey();
				subkey.r(sourceSubkey, path.L());
				this.subkeys.Add(subkey);
			}
			// User ids, signatures and attributes are added as the source's own objects, not as
			// clones like in CopyTo, so changes to them show in both rings.
			this.userIds.Clear();
			for (int index = 0; index < source.userIds.Count; index++)
			{
				this.userIds.Add(source.userIds[index]);
			}
			this.signatures.Clear();
			for (int index = 0; index < source.signatures.Count; index++)
			{
				this.signatures.Add(source.signatures[index]);
			}
			this.userAttributes.Clear();
			for (int index = 0; index < source.userAttributes.Count; index++)
			{
				this.userAttributes.Add(source.userAttributes[index]);
			}
			// Copying the cached names means BuildUserIdNames(false) does not rebuild them here
			// when the source already had them filled.
			this.primaryUserIdName.ez(source.primaryUserIdName);
			this.otherUserIdNames.ez(source.otherUserIdNames);
		}

		private int FindCurrentSignatureIndex()
		{
			// The current signature is the first one whose Q() is true; -1 means none, which
			// HasCurrentKey and IsPartial test for.
			for (int index = 0; index < signatures.Count; index++)
			{
				PgpKeySignature signature = (PgpKeySignature)signatures[index];
				if (signature.Q())
				{
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Picks the key that passes PgpUtilities.W for the forEncryption and forSigning
		/// requirements. An empty keyId, or one whose buffer passes ec("*"), chooses automatically
		/// among the primary key and the subkeys. Any other keyId must name the primary key or one
		/// subkey, and null comes back when that key is unsuitable.
		/// </summary>
		private PgpPublicKey FindUsableKey(string keyId, bool forEncryption, bool forSigning, int usage)
		{
			IDataHandler message = new IDataHandler();
			message.m(keyId);
			PgpUserId userId = null;
			PgpSubkey subkey = null;
			if (!(message.p() > 0 && !message.ec("*")))
			{
				message.W();
				userId = (PgpUserId)userIds[0];
				// Usage 2 picks the suitable, unexpired key with the greatest O(); usage 1 or 2
				// rejects expired keys; any other usage, such as 99, accepts expired keys and
				// takes the first suitable one.
				bool preferNewest = usage == 2;
				bool rejectExpired = preferNewest || usage == 1;
				bool primaryExpired = this.IsExpired();
				PgpPublicKey candidate = null;
				// When expired keys are rejected, an expired primary key ends the search here with
				// error 128 and expiry details, before any subkey is looked at.
				if (rejectExpired && primaryExpired)
				{
					message.m(PgpUtilities.uW(128));
					message.W(" The primary key is expired.");
					this.AppendExpirationInfo(message);
					throw new ArchiveException(128, message.L());
				}
				// The primary key's flags come from the first user id's Q(), or -1 when that user
				// id's L() is false.
				if (PgpUtilities.W((int)this.primaryKey.Q(), userId.L() ? userId.Q() : -1, forEncryption, forSigning))
				{
					if (preferNewest)
					{
						if (!primaryExpired)
						{
							candidate = this.primaryKey;
						}
					}
					else if (!(rejectExpired && primaryExpired))
					{
						// A signing request returns the suitable primary key at once; for other
						// requests it is only a fallback, and the first suitable subkey below
						// still wins.
						if (forSigning)
						{
							return this.primaryKey;
						}
						candidate = this.primaryKey;
					}
					if (candidate == null)
					{
						message.m("The primary key is suitable but expired.");
						this.AppendExpirationInfo(message);
					}
				}
				for (int index = 0; index < subkeys.Count; index++)
				{
					subkey = (PgpSubkey)subkeys[index];
					// Subkeys whose k() is true or that fail the W check are skipped without a
					// note.
					if (subkey.k() || !PgpUtilities.W(subkey.E(), subkey.s() ? subkey.y() : -1, forEncryption, forSigning))
					{
						continue;
					}
					if (rejectExpired && subkey.h())
					{
						// Expired subkeys are noted in the message so the final error 128 can list
						// them.
						message.r("The subkey %s is expired.", new object[] { subkey.J() });
					}
					else if (preferNewest)
					{
						PgpPublicKey subkeyKey = subkey.f();
						// For example, a primary with O() 100 and a subkey with O() 200 give the
						// subkey; an equal O() keeps the earlier candidate.
						if (candidate == null || candidate.O() < subkeyKey.O())
						{
							candidate = subkeyKey;
						}
					}
					else
					{
						return subkey.f();
					}
				}
				if (candidate == null)
				{
					throw new ArchiveException(128, PgpUtilities.uW(128) + " " + message.L());
				}
				return candidate;
			}
			// A user id match always selects the primary key (index 0); only otherwise is keyId
			// compared with fingerprints and key ids. Expiry is not checked on this path.
			int keyIndex = this.HasUserIdMatch(keyId) ? 0 : -1;
			if (keyIndex <= -1)
			{
				keyIndex = this.FindKeyIndex(keyId);
			}
			if (keyIndex == 0)
			{
				// Here the primary key is checked with flags -1, not with the user id's Q() as in
				// the automatic branch.
				if (PgpUtilities.W((int)this.primaryKey.Q(), -1, forEncryption, forSigning))
				{
					return this.primaryKey;
				}
			}
			else if (keyIndex > 0)
			{
				subkey = (PgpSubkey)subkeys[keyIndex - 1];
				if (!(subkey.k() || !PgpUtilities.W(subkey.E(), subkey.s() ? subkey.y() : -1, forEncryption, forSigning)))
				{
					return subkey.f();
				}
			}
			return null;
		}

		private void CheckRevocation(long time)
		{
			// Only rings with a current signature can be revoked here. A time of 0, or a strength
			// other than 1 or 3, counts as revoked; for strength 1 or 3 with a nonzero time, the
			// signature's p(time) decides. For example, strength 3 with p(t) true passes, and
			// strength 2 always throws error 139.
			if (!this.HasCurrentKey())
			{
				return;
			}
			int strength = this.GetCurrentKeyStrength();
			bool revoked;
			if (time == 0L || strength != 1 && strength != 3)
			{
				revoked = true;
			}
			else
			{
				PgpKeySignature signature = (PgpKeySignature)signatures[this.FindCurrentSignatureIndex()];
				revoked = !signature.p(time);
			}
			if (revoked)
			{
				throw new ArchiveException(139, "The key is revoked.");
			}
		}

		private void BuildUserIdNames(bool force)
		{
			// Without force, a non-empty primaryUserIdName is kept as it is.
			if (!force && this.primaryUserIdName.p() > 0)
			{
				return;
			}
			this.primaryUserIdName.W();
			this.otherUserIdNames.W();
			if (this.userIds.Count <= 0)
			{
				return;
			}
			PgpUserId userId = null;
			// With a single user id there are no other names, so otherUserIdNames gets nothing.
			if (this.userIds.Count == 1)
			{
				userId = (PgpUserId)userIds[0];
				this.primaryUserIdName.m(userId.b());
				return;
			}
			PgpUserId primary = null;
			// Every user id is scanned; U() decides which one is preferred.
			for (int index = 0; index < userIds.Count; index++)
			{
				userId = (PgpUserId)userIds[index];
				if (primary == null || userId.U(primary))
				{
					primary = userId;
				}
			}
			if (primary == null)
			{
				return;
			}
			this.primaryUserIdName.m(primary.b());
			// Every user id except the chosen object is appended to otherUserIdNames with ", "
			// between them; the test compares references, so an equal but distinct object is still
			// listed.
			for (int index = 0; index < userIds.Count; index++)
			{
				userId = (PgpUserId)userIds[index];
				if ((object)userId == (object)primary)
				{
					continue;
				}
				if (this.otherUserIdNames.p() > 0)
				{
					this.otherUserIdNames.W(", ");
				}
				this.otherUserIdNames.W(userId.b());
			}
		}

		private int FindUserIdIndex(string userId)
		{
			// When uL holds for the input the search returns -1 at once.
			if (PgpUtilities.uL(userId))
			{
				return -1;
			}
			IDataHandler bracketed = new IDataHandler();
			bracketed.O('<');
			bracketed.W(userId);
			bracketed.O('>');
			IDataHandler name = new IDataHandler();
			name.m(userId);
			// A userId for which eD("@") is above 0 also matches any user id whose name contains
			// it wrapped in angle brackets, so a bare address finds an entry written as a name
			// followed by the bracketed address.
			bool isEmail = name.eD("@") > 0;
			for (int index = 0; index < userIds.Count; index++)
			{
				PgpUserId candidate = (PgpUserId)userIds[index];
				name.m(candidate.b());
				// ey on the candidate's b() name is tried first, and the first matching user id
				// wins.
				if (name.ey(userId))
				{
					return index;
				}
				if (isEmail && name.eD(bracketed.L()) > 0)
				{
					return index;
				}
			}
			return -1;
		}

		private int FindKeyIndex(string keyId)
		{
			if (PgpUtilities.uL(keyId))
			{
				return -1;
			}
			IDataHandler fingerprint = new IDataHandler();
			// The primary is matched by both the fingerprint form and the hex current-key-id form;
			// on a partial ring both come from the current signature's k().
			this.WriteFingerprint(fingerprint);
			IDataHandler currentKeyId = new IDataHandler();
			this.WriteCurrentKeyId(currentKeyId, true);
			if (fingerprint.ep(keyId) || currentKeyId.ep(keyId))
			{
				return 0;
			}
			for (int index = 0; index < subkeys.Count; index++)
			{
				PgpSubkey subkey = (PgpSubkey)subkeys[index];
				// The two buffers are refilled with each subkey's U() and J(); a hit on subkey i
				// returns i+1, so the second subkey gives 2.
				fingerprint.m(subkey.U());
				currentKeyId.m(subkey.J());
				if (fingerprint.ep(keyId) || currentKeyId.ep(keyId))
				{
					return index + 1;
				}
			}
			return -1;
		}

		private void AddSubkeySignature(PgpPacket packet)
		{
			// Only L() values 24, 25, 40 and 32 are attached; any other signature in the subkey
			// section is dropped without error.
			if (!(packet.L() == 24 || packet.L() == 25 || packet.L() == 40 || packet.L() == 32))
			{
				return;
			}
			// Signature-only rings reach this with no primary key and fail here with error 119.
			if (this.primaryKey == null)
			{
				throw new ArchiveException(119, "Missing Primary key packet.");
			}
			if (this.subkeys.Count <= 0)
			{
				throw new ArchiveException(119, "Missing User Id packet.");
			}
			// Signatures belong to the most recently parsed subkey: 24 and 25 go to its Q(), 40
			// and 32 to its W().
			PgpSubkey subkey = (PgpSubkey)subkeys[this.subkeys.Count - 1];
			if (packet.L() == 24 || packet.L() == 25)
			{
				subkey.Q(packet);
			}
			else
			{
				subkey.W(packet);
			}
		}

		private void AddUserIdSignature(PgpPacket packet)
		{
			// Only L() values 16 to 19 are attached, always to the latest user id; others are
			// ignored.
			if (!(packet.L() >= 16 && packet.L() <= 19))
			{
				return;
			}
			if (this.primaryKey == null)
			{
				throw new ArchiveException(119, "Missing Primary key packet.");
			}
			if (this.userIds.Count <= 0)
			{
				throw new ArchiveException(119, "Missing User Id packet.");
			}
			PgpUserId userId = (PgpUserId)userIds[this.userIds.Count - 1];
			IDataHandler keyIdBuffer = new IDataHandler();
			this.primaryKey.b(keyIdBuffer);
			// When h finds the primary key's b() id equal to 8 bytes from packet.WW(), the
			// signature goes to the user id's r(); otherwise it goes to X().
			if (keyIdBuffer.h(packet.WW(), 8))
			{
				userId.r(packet, 0);
			}
			else
			{
				userId.X(packet, 0);
			}
		}

		/// <summary>
		/// Repeats the expiry arithmetic of IsExpired and writes each input: fingerprint, creation
		/// time, expiry, current time and the computed deadline, so the error message shows why the
		/// key was judged expired.
		/// </summary>
		private void AppendExpirationInfo(IDataHandler output)
		{
			output.W("\nFingerprint: ");
			this.WriteFingerprint(output);
			long creationTime = this.primaryKey.O();
			output.W(", CreationTime: ");
			output.D(creationTime);
			long expirationTime = 0L;
			if (this.primaryKey.v() == 4)
			{
				PgpUserId userId = (PgpUserId)userIds[0];
				expirationTime = userId.k();
			}
			else if (this.primaryKey.v() == 3)
			{
				// Only when v() is 3 is the raw day count from b() added to the output.
				int expireDays = this.primaryKey.b();
				expirationTime = PgpUtilities.D(expireDays);
				output.W(", KeyExpireDays: ");
				output.v(expireDays);
			}
			output.W(", KeyExpirationTime: ");
			output.D(expirationTime);
			output.W(", Now: ");
			output.D(PgpUtilities.D());
			output.W(", Expired at: ");
			output.D(creationTime + expirationTime * 1000L);
		}

		/// <summary>
		/// Splits packets into rings with a state machine. State 0 starts a ring at a key packet,
		/// or at a leading signature through state 6; state 1 collects direct signatures; state 2
		/// needs the first user id; state 3 takes user ids and their signatures; state 4 takes
		/// attributes; state 5 takes subkeys and their signatures. A packet that ends a section is
		/// handled again under the next state through index--.
		/// </summary>
		public static void ParsePackets(byte[] data, int length, EntryList keyRings, bool ignoreErrors, PgpLogger logger)
		{
			// Null data or a length of zero or less adds nothing and raises nothing.
			if (data == null || length <= 0)
			{
				return;
			}
			EntryList packets = new EntryList();
			PgpPacketReader.W(packets, data, length);
			if (packets.Count <= 0)
			{
				return;
			}
			int state = 0;
			PgpKeyRing keyRing = null;
			IDataHandler error = new IDataHandler();
			for (int index = 0; index < packets.Count; index++)
			{
				PgpPacketBase packet = (PgpPacketBase)packets[index];
				// Packets whose s() is 12 are skipped in every state.
				if (packet.s() == 12)
				{
					continue;
				}
				try
				{
					switch (state)
					{
					case 0:
						// The ring built so far is saved before a new one starts here.
						if (keyRing != null)
						{
							keyRings.Add(keyRing);
						}
						keyRing = new PgpKeyRing();
						if (packet.s() == 6 || packet.s() == 5)
						{
							keyRing.primaryKey = packet.s() == 6 ? new PgpPublicKey() : new PgpSecretKey();
							((PgpPacketBase)keyRing.primaryKey).X(packet.J(), packet.h());
							state = 1;
						}
						else if (packet.s() == 2)
						{
							// A leading signature starts a ring with no primary key; state 6
							// handles it as a signature and then moves to 5, so such a ring never
							// takes user ids or attributes.
							state = 6;
							index--;
						}
						else
						{
							error.m("Invalid key data. Unexpected packet type.");
							if (ignoreErrors)
							{
								break;
							}
							throw new ArchiveException(117, error.L());
						}
						break;
					case 1:
					case 6:
						if (packet.s() == 2)
						{
							PgpKeySignature signature = new PgpKeySignature();
							signature.A(keyRing.primaryKey, (PgpPacket)packet);
							keyRing.signatures.Add(signature);
							// State 6 takes only this first signature before moving to the subkey
							// state.
							if (state == 6)
							{
								state = 5;
							}
						}
						else
						{
							// Any other packet ends the direct signatures and is handled again in
							// state 2, which requires a user id.
							state = 2;
							index--;
						}
						break;
					case 2:
					case 3:
						if (packet.s() == 13)
						{
							PgpUserId userId = new PgpUserId();
							userId.r((PgpPacketInfo)packet);
							keyRing.userIds.Add(userId);
							state = 3;
						}
						else if (state != 2 && packet.s() == 2)
						{
							keyRing.AddUserIdSignature((PgpPacket)packet);
						}
						else
						{
							if (state == 2)
							{
								error.m("Invalid key data. Expected User Id packet.");
								if (ignoreErrors)
								{
									break;
								}
								throw new ArchiveException(117, error.L());
							}
							// After at least one user id, any packet that is not a user id or
							// signature moves to the attribute state.
							state = 4;
							index--;
						}
						break;
					case 4:
						if (packet.s() == 17)
						{
							PgpUserAttribute attribute = new PgpUserAttribute();
							attribute.A((PgpAttributePacket)packet);
							keyRing.userAttributes.Add(attribute);
						}
						else if (packet.s() == 2)
						{
							// A signature here belongs to the last attribute added.
							PgpUserAttribute lastAttribute = (PgpUserAttribute)keyRing.userAttributes[keyRing.userAttributes.Count - 1];
							lastAttribute.E((PgpPacket)packet);
						}
						else if (packet.s() == 13)
						{
							// A later user id returns to state 3, so user ids and attributes may
							// interleave.
							state = 3;
							index--;
						}
						else
						{
							state = 5;
							index--;
						}
						break;
					case 5:
						// Both subkey packet kinds, s() 14 and 7, become a PgpSubkey built through
						// f().
						if (packet.s() == 14 || packet.s() == 7)
						{
							PgpSubkey subkey = new PgpSubkey();
							subkey.f((PgpPublicKey)packet);
							keyRing.subkeys.Add(subkey);
						}
						else if (packet.s() == 2)
						{
							keyRing.AddSubkeySignature((PgpPacket)packet);
						}
						else
						{
							// Anything else ends this ring; state 0 saves it and handles the
							// packet again as the start of the next ring.
							state = 0;
							index--;
						}
						break;
					}
				}
				catch (ArchiveException ex)
				{
					if (!ignoreErrors)
					{
						throw;
					}
					// With ignoreErrors the exception text is collected instead, and the recovery
					// below handles it.
					error.W(ex.O());
				}
				if (ignoreErrors && error.p() > 0)
				{
					// Recovery scans forward to the next packet whose s() is 5 or 6 and steps back
					// one, so the loop's increment lands on it. In state 0 the current packet is
					// stepped over first, so a key packet whose loading threw is not retried
					// forever. The broken ring is logged and dropped only when another key packet
					// was found; otherwise the loop ends and the check below deals with it.
					index += (state == 0) ? 1 : 0;
					while (index < packets.Count)
					{
						packet = (PgpPacketBase)packets[index];
						if (packet.s() == 6 || packet.s() == 5)
						{
							index--;
							break;
						}
						index++;
					}
					if (index != packets.Count)
					{
						PgpKeyRing.LogLoadFailure(keyRing, error.L(), logger);
						if (keyRing != null)
						{
							keyRing = null;
						}
					}
					state = 0;
					error.W();
				}
			}
			// Only a ring that got past its direct signatures (state 2 or later) is kept;
			// otherwise the failure is logged under ignoreErrors, or error 117 is raised.
			if (keyRing != null && state >= 2)
			{
				keyRings.Add(keyRing);
			}
			else if (ignoreErrors)
			{
				PgpKeyRing.LogLoadFailure(keyRing, "Invalid key data.", logger);
			}
			else
			{
				throw new ArchiveException(117, "Invalid key data.");
			}
		}

		/// <summary>
		/// Writes a ring in the order ParsePackets reads it: primary key, its direct signatures,
		/// each user id followed by its packets from D(), each attribute in the same way, then each
		/// subkey with its packets from b(). With validate, a missing primary fails before anything
		/// is added, and a ring with no user ids fails after the primary and signatures are already
		/// in packets; without validate a null primary is added as is.
		/// </summary>
		public static void CollectPackets(PgpKeyRing keyRing, bool validate, EntryList packets)
		{
			if (validate && keyRing.primaryKey == null)
			{
				throw new ArchiveException(118, "Invalid key structure. Key must has primary key packet.");
			}
			packets.Add(keyRing.primaryKey);
			for (int index = 0; index < keyRing.signatures.Count; index++)
			{
				PgpKeySignature signature = (PgpKeySignature)keyRing.signatures[index];
				packets.Add(signature.D());
			}
			if (validate && keyRing.userIds.Count <= 0)
			{
				throw new ArchiveException(118, "Invalid key structure. Key must has one user id packet at least.");
			}
			for (int index = 0; index < keyRing.userIds.Count; index++)
			{
				PgpUserId userId = (PgpUserId)keyRing.userIds[index];
				packets.Add(userId.E());
				userId.D(packets);
			}
			for (int index = 0; index < keyRing.userAttributes.Count; index++)
			{
				PgpUserAttribute attribute = (PgpUserAttribute)keyRing.userAttributes[index];
				packets.Add(attribute.A());
				attribute.D(packets);
			}
			for (int index = 0; index < keyRing.subkeys.Count; index++)
			{
				PgpSubkey subkey = (PgpSubkey)keyRing.subkeys[index];
				packets.Add(subkey.f());
				subkey.b(packets);
			}
		}

		/// <summary>
		/// Builds "Failed to load key. " plus the reason and, when it can be written, the ring's
		/// hex current key id. An exception while writing the id is swallowed so the log line is
		/// still produced; null or empty rings are logged without an id.
		/// </summary>
		private static void LogLoadFailure(PgpKeyRing keyRing, string reason, PgpLogger logger)
		{
			IDataHandler keyId = new IDataHandler();
			IDataHandler message = new IDataHandler();
			if (keyRing != null && !keyRing.IsEmpty())
			{
				try
				{
					keyRing.WriteCurrentKeyId(keyId, true);
				}
				catch (Exception)
				{
				}
			}
			message.m("Failed to load key. ");
			message.W(reason);
			if (keyId.p() > 0)
			{
				message.W(" Key Id: ");
				message.W(keyId.L(), keyId.p());
			}
			logger.y(message.L(), message.p());
		}
	}
}
