/*
 * Models pieces of a PGP key: a user id with its signatures, a subkey with its binding signatures,
 * a user attribute with its signatures, a revocation paired with a key, and a direct-key
 * signature. Each block wraps signature packets and an integer state. The verify methods move that
 * state from 1 to 2 once a signature checks out, or to 4 when there is nothing to check, and they
 * do nothing later while the state is 2 or 4. The Collect methods append a block's signature
 * packets to a caller-supplied list. Clone and the copy methods rebuild each packet from its
 * bytes, so copies do not share signature packets with the source.
 */
using QueryRewriting;
using System;

namespace QueryRewriting
{
	/// <summary>
	/// Holds one user id, its main signature and a list of further signatures. The further
	/// signatures are kept in three parallel lists (packets, one flag byte each, one user-id string
	/// each) that AppendSubkey grows together, so index n refers to the same entry in all three.
	/// Most getters fall back to a fixed default when the main signature has no content.
	/// </summary>
	internal sealed class KeyBlock : Asn1Base, ICloneable
	{
		/// <summary>
		/// 1 when created or when the identity is copied, 2 after SignKey initializes a signature
		/// or after verification passes, 4 when verification finds no signature; ReplaceKey can set
		/// any caller-supplied value.
		/// </summary>
		private int state;
		private UserIdPacket userId = new UserIdPacket();
		private SignaturePacket signature = new SignaturePacket();
		private ObjectList2 subkeys = new ObjectList2();
		private TextBuilder2 subkeyFlags = new TextBuilder2();
		private StringList3 subkeyUserIds = new StringList3();
		/// <summary>
		/// Reused by GetSubkeyFingerprint, which clears it on each call before building the
		/// returned string.
		/// </summary>
		private TextBuilder2 textBuffer = new TextBuilder2();

		public KeyBlock()
		{
			state = 1;
			((Packet)signature).Reset();
		}

		public void CopyIdentity(UserIdPacket identity)
		{
			// Appends the identity's bytes into the block's own packet, so later changes to the
			// argument's packet object do not reach this block, and it resets state to 1 so the
			// identity is verified again.
			userId.AppendBytes(identity.GetBytes(), identity.GetLength());
			state = 1;
		}

		public UserIdPacket GetIdentity()
		{
			UserIdPacket result = userId;
			return result;
		}

		public string GetIdentityName()
		{
			string result = userId.GetUserId();
			return result;
		}

		public uint GetPacketLength()
		{
			// Reports the main signature's key expiration time, or 0 when there is no signature.
			uint result = (uint)((!PacketParser.HasNoContent(signature)) ? ((int)signature.GetKeyExpirationTime()) : 0);
			return result;
		}

		public void WritePublicKey(TextBuilder2 output)
		{
			if (!PacketParser.HasNoContent(signature))
			{
				signature.CopyLiteralPart(output);
			}
			else
			{
				output.U(PgpHelpers.GetDefaultKeyBytes());
			}
		}

		public void WriteSecretKey(TextBuilder2 output)
		{
			if (!PacketParser.HasNoContent(signature))
			{
				signature.CopyPublicKeyPart(output);
			}
			else
			{
				output.U(PgpHelpers.GetTagBytes());
			}
		}

		public void WriteTrust(TextBuilder2 output)
		{
			if (!PacketParser.HasNoContent(signature))
			{
				signature.CopySecondaryKeyPart(output);
			}
			else
			{
				output.R(AlgorithmTables.SpecialIds, 4);
			}
		}

		public void WriteUserIdData(TextBuilder2 output)
		{
			if (!PacketParser.HasNoContent(signature))
			{
				signature.CopyIssuerFingerprintPart(output);
			}
			else
			{
				output.U(PgpHelpers.GetDefaultPublicBytes());
			}
		}

		public int GetKeyAlgorithm()
		{
			int result = (!PacketParser.HasNoContent(signature)) ? signature.GetKeyFlags() : 0;
			return result;
		}

		public int GetKeyLength()
		{
			int result = (!PacketParser.HasNoContent(signature)) ? signature.GetFeatureFlags() : 0;
			return result;
		}

		public bool IsKeyEncrypted()
		{
			bool result = !PacketParser.HasNoContent(signature) && signature.HasKeyFlags();
			return result;
		}

		/// <summary>
		/// When a main signature exists and is strictly newer than key, the incoming packet becomes
		/// an extra entry carrying flag. Otherwise its bytes are appended into the main signature
		/// and flag becomes the state. For example, if the main signature was created at 200 and
		/// key at 100, key is added as an extra entry; if key was created at 300, it goes into the
		/// main signature.
		/// </summary>
		public void ReplaceKey(SignaturePacket key, int flag)
		{
			if (!PacketParser.HasNoContent(signature))
			{
				if (IsNewerKey(key))
				{
					AppendSubkey(key, flag);
					return;
				}
			}
			state = flag;
			signature.AppendBytes(key.GetBytes(), key.GetLength());
		}

		public void AppendSubkey(SignaturePacket key, int flag)
		{
			SignaturePacket copy = new SignaturePacket();
			copy.AppendBytes(key.GetBytes(), key.GetLength());
			subkeys.Add(copy);
			// Only the low byte is kept, so a flag of 0x1FF is stored as 0xFF.
			subkeyFlags.N((byte)(flag & 0xFF));
			// Adds an empty string so the user-id list stays the same length as the packet list
			// and the flag list.
			subkeyUserIds.F("");
		}

		public bool IsNewerThan(KeyBlock other)
		{
			bool result = IsNewerKey(other.signature);
			return result;
		}

		/// <summary>
		/// Returns false when this block has no signature and true when only the other packet is
		/// empty. Otherwise the creation times are compared strictly, so equal times give false.
		/// </summary>
		public bool IsNewerKey(SignaturePacket key)
		{
			bool result;
			if (PacketParser.HasNoContent(signature))
			{
				result = false;
			}
			else if (PacketParser.HasNoContent(key))
			{
				result = true;
			}
			else
			{
				result = (signature.GetCreationTime() > key.GetCreationTime());
			}
			return result;
		}

		/// <summary>
		/// Puts the main signature first, only when it has content, then every extra entry in
		/// insertion order. The same packet objects are added, not copies.
		/// </summary>
		public void CollectSubpackets(ObjectList2 packets)
		{
			if (!PacketParser.HasNoContent(signature))
			{
				packets.Add(signature);
			}
			for (int i = 0; i < subkeys.Count; i++)
			{
				Packet value = (Packet)subkeys[i];
				packets.Add(value);
			}
		}

		/// <summary>
		/// On an empty signature it first sets up a fresh one with type 19 and marks the state as
		/// 2. Expiration and signing then run on every call, so calling again re-signs the existing
		/// signature over the user id with the new expiration.
		/// </summary>
		public void SignKey(SecretKeyPacket secretKey, string passphrase, uint expiration)
		{
			if (PacketParser.HasNoContent(signature))
			{
				signature.SetSignatureType(19);
				signature.InitializeSubpackets(19);
				signature.EnsureAvailable(15);
				signature.ReadUInt((int)PgpHelpers.GetTagBytes()[0]);
				state = 2;
			}
			signature.SetKeyExpirationTime(expiration);
			signature.Sign(secretKey, passphrase, userId);
		}

		public bool IsUnlocked()
		{
			bool result = !PacketParser.HasNoContent(signature);
			return result;
		}

		public long GetTimestamp()
		{
			// With no signature the creation time is replaced by the current Unix time from
			// PgpHelpers.
			long result = (!PacketParser.HasNoContent(signature)) ? signature.GetCreationTime() : PgpHelpers.GetNowUnixTime();
			return result;
		}

		public int GetCipherAlgorithm()
		{
			// Defaults: 1 here and 2 in GetDigestAlgorithm when the main signature is empty.
			int result = (!PacketParser.HasNoContent(signature)) ? signature.IsNewPacket() : 1;
			return result;
		}

		public int GetDigestAlgorithm()
		{
			int result = (!PacketParser.HasNoContent(signature)) ? signature.Reset() : 2;
			return result;
		}

		public int GetSubkeyCount()
		{
			int count = subkeys.Count;
			return count;
		}

		/// <summary>
		/// Throws PgpException 508 for an index outside 0..count-1. The other indexed accessors
		/// below check against their own list's length, or call this method.
		/// </summary>
		public SignaturePacket GetSubkey(int index)
		{
			if (index < 0 || index >= subkeys.Count)
			{
				throw new PgpException(508, "Invalid index.");
			}
			SignaturePacket result = (SignaturePacket)subkeys[index];
			return result;
		}

		public int GetFlag(int index)
		{
			if (index < 0 || index >= subkeyFlags.S())
			{
				throw new PgpException(508, "Invalid index.");
			}
			int result = subkeyFlags.Y()[index];
			return result;
		}

		public void SetFlag(int index, int flag)
		{
			if (index < 0 || index >= subkeyFlags.S())
			{
				throw new PgpException(508, "Invalid index.");
			}
			subkeyFlags.O(index, (byte)(flag & 0xFF));
		}

		/// <summary>
		/// The key id is encoded from the extra entry's 8-byte issuer key id and built in the
		/// shared textBuffer.
		/// </summary>
		public string GetSubkeyFingerprint(int index)
		{
			textBuffer.c();
			SignaturePacket subkey = GetSubkey(index);
			PgpHelpers.AppendEncodedBytes(subkey.GetIssuerKeyId(), 8, textBuffer);
			string result = textBuffer.b();
			return result;
		}

		public void WriteSubkeyData(int index, TextBuilder2 output)
		{
			SignaturePacket subkey = GetSubkey(index);
			byte[] array = subkey.GetKeyBinding();
			PgpHelpers.AppendEncodedBytes(array, array.Length, output);
		}

		public string GetUserId(int index)
		{
			if (index < 0 || index >= subkeyUserIds.X())
			{
				throw new PgpException(508, "Invalid index.");
			}
			string result = subkeyUserIds.c(index);
			return result;
		}

		public void SetUserId(int index, string value)
		{
			if (index < 0 || index >= subkeyUserIds.X())
			{
				throw new PgpException(508, "Invalid index.");
			}
			subkeyUserIds.D(index, value);
		}

		public long GetSubkeyTimestamp(int index)
		{
			SignaturePacket subkey = GetSubkey(index);
			long result = subkey.GetCreationTime();
			return result;
		}

		public int GetSubkeyAlgorithm(int index)
		{
			SignaturePacket subkey = GetSubkey(index);
			int result = subkey.GetSignatureType();
			return result;
		}

		public int GetSubkeyLength(int index)
		{
			SignaturePacket subkey = GetSubkey(index);
			int result = subkey.IsNewPacket();
			return result;
		}

		public int GetSubkeyCipher(int index)
		{
			SignaturePacket subkey = GetSubkey(index);
			int result = subkey.Reset();
			return result;
		}

		/// <summary>
		/// Does nothing once the state is 2 or 4. An empty signature sets the state to 4 without
		/// any check. Otherwise the signature must verify against publicKey over the user id; if it
		/// does not, PgpException 119 is thrown and the state is left unchanged.
		/// </summary>
		public void VerifyUserIdSignature(PublicKeyPacket publicKey)
		{
			if (state != 2 && state != 4)
			{
				if (PacketParser.HasNoContent(signature))
				{
					state = 4;
					return;
				}
				if (!signature.VerifyWithPacket(publicKey, userId))
				{
					throw new PgpException(119, "UserId signature is not valid.");
				}
				state = 2;
			}
		}

		public override object Clone()
		{
			KeyBlock result = new KeyBlock();
			result.CopyIdentity(userId);
			// Passes the source state as the flag. If the fresh block's signature is empty,
			// ReplaceKey takes its fall-through path, which copies both the signature bytes and
			// the state.
			result.ReplaceKey(signature, state);
			// The extra entries are copied byte by byte here instead of through AppendSubkey. That
			// leaves the flag and user-id lists to be copied as they are just below, without empty
			// placeholders.
			for (int i = 0; i < subkeys.Count; i++)
			{
				SignaturePacket copy = new SignaturePacket();
				SignaturePacket source = (SignaturePacket)subkeys[i];
				copy.AppendBytes(source.GetBytes(), source.GetLength());
				result.subkeys.Add(copy);
			}
			result.subkeyFlags.t(subkeyFlags.Y(), subkeyFlags.S());
			for (int j = 0; j < subkeyUserIds.X(); j++)
			{
				result.subkeyUserIds.Y(subkeyUserIds.c(j), subkeyUserIds.A(j));
			}
			result.textBuffer.t(textBuffer.Y(), textBuffer.S());
			object clone = result;
			return clone;
		}
	}
	/// <summary>
	/// Holds a subkey, one primary binding signature and further signatures on that subkey. key is
	/// null until CreateSignature, SetSignature or a copy fills it, and most accessors use it
	/// without a null check.
	/// </summary>
	internal sealed class SubkeyBlock : Asn1Base, ICloneable
	{
		private PublicKeyPacket key;
		private int state;
		private SignaturePacket bindingSignature = new SignaturePacket();
		private ObjectList2 signatures = new ObjectList2();
		private TextBuilder2 keyIdBuffer = new TextBuilder2();
		private TextBuilder2 fingerprintBuffer = new TextBuilder2();

		public SubkeyBlock()
		{
			state = 1;
			((Packet)bindingSignature).Reset();
			key = null;
		}

		public void CreateSignature(int curveId, object keyParameters, byte algorithm, uint expirationDays, string passphrase, SecretKeyPacket source)
		{
			// Builds a new secret subkey, taking its version, usage, AEAD setting and symmetric
			// algorithm from the source secret key. The secret data is encrypted with the
			// passphrase only after the curve, key parameters and expiry have been set.
			key = new SecretSubkeyPacket();
			SecretSubkeyPacket subkey = (SecretSubkeyPacket)key;
			int version = ((PublicKeyPacket)source).GetVersion();
			subkey.SetVersion(version);
			int usage = source.GetVersion();
			subkey.SetUsage(usage);
			subkey.SetAeadAlgorithm(source.GetLength());
			// For usage 253 the source's Argon2 cost settings are reused, but a new salt is
			// generated, so the subkey does not share the source's salt.
			if (usage == 253)
			{
				Argon2Parameters argon2 = source.StartReading().GetArgon2Parameters();
				S2kSpecifier s2k = subkey.StartReading();
				s2k.SetArgon2Parameters(argon2.Iterations, argon2.Parallelism, argon2.MemoryExponent);
				s2k.GenerateSalt();
			}
			subkey.SetCurveId(curveId);
			subkey.SetPublicKeyParameters(algorithm, keyParameters);
			subkey.SetSymmetricAlgorithm(source.IsSubpacket());
			subkey.SetExpirationDays((int)expirationDays);
			subkey.EncryptSecretData(passphrase);
		}

		public void SetSignature(PublicKeyPacket source)
		{
			// A source with tag 7 is wrapped as a secret subkey and any other tag as a public
			// subkey before its key data is copied in.
			if (source.GetTag() == 7)
			{
				key = new SecretSubkeyPacket();
			}
			else
			{
				key = new PublicSubkeyPacket();
			}
			key.CopyKeyFrom(source);
		}

		public PublicKeyPacket GetSignature()
		{
			PublicKeyPacket result = key;
			return result;
		}

		public void SetPrimaryKey(SignaturePacket packet)
		{
			// Appends the packet's bytes into the block's own binding signature packet and does
			// not keep a reference to the argument.
			bindingSignature.AppendBytes(packet.GetBytes(), packet.GetLength());
		}

		public bool IsPrimaryKeyEncrypted()
		{
			bool result = bindingSignature.HasKeyFlags();
			return result;
		}

		public int GetPrimaryKeyAlgorithm()
		{
			int result = bindingSignature.GetKeyFlags();
			return result;
		}

		public bool IsLegacySignature()
		{
			bool result = key.GetTag() == 7;
			return result;
		}

		/// <summary>
		/// Stores the packet object itself and does not copy it.
		/// </summary>
		public void AddSubkey(SignaturePacket packet)
		{
			signatures.Add(packet);
		}

		public void CollectSubkeys(ObjectList2 packets)
		{
			if (!PacketParser.HasNoContent(bindingSignature))
			{
				packets.Add(bindingSignature);
			}
			for (int i = 0; i < signatures.Count; i++)
			{
				Packet value = (Packet)signatures[i];
				packets.Add(value);
			}
		}

		public void SignPrimaryKey(SecretKeyPacket secretKey, string passphrase, uint expiration)
		{
			bindingSignature.SetKeyExpirationTime(expiration);
			bindingSignature.Sign(secretKey, passphrase, GetSignature());
		}

		/// <summary>
		/// Builds the key id into a temporary builder, then encodes it into keyIdBuffer; the buffer
		/// is cleared on each call. GetSignatureTextAlt does the same with the fingerprint.
		/// </summary>
		public string GetSignatureText()
		{
			keyIdBuffer.c();
			TextBuilder2 keyId = new TextBuilder2();
			key.WriteKeyId(keyId);
			PgpHelpers.AppendEncodedBytes(keyId.Y(), keyId.S(), keyIdBuffer);
			string result = keyIdBuffer.b();
			return result;
		}

		public void WriteSignature(TextBuilder2 output)
		{
			key.WriteFingerprint(output);
		}

		public void SetSignatureSubject(string path, TextBuilder2 output)
		{
			key.ExportKeyFile(path, output);
		}

		/// <summary>
		/// Exporting secret material requires a tag-7 (secret) subkey; any other tag raises
		/// PgpException 128.
		/// </summary>
		public void SetSignatureTag(string passphrase, int format)
		{
			if (key.GetTag() != 7)
			{
				throw new PgpException(128, PgpHelpers.GetErrorText(128));
			}
			SecretSubkeyPacket subkey = (SecretSubkeyPacket)key;
			subkey.ExportSecret(passphrase, format);
		}

		public void WriteSignatureBody(TextBuilder2 output)
		{
			key.WritePublicKey(output);
		}

		public string GetSignatureTextAlt()
		{
			fingerprintBuffer.c();
			TextBuilder2 fingerprint = new TextBuilder2();
			key.WriteFingerprint(fingerprint);
			PgpHelpers.AppendEncodedBytes(fingerprint.Y(), fingerprint.S(), fingerprintBuffer);
			string result = fingerprintBuffer.b();
			return result;
		}

		public string GetSignatureTypeName()
		{
			string result = PgpHelpers.GetCurveName(key.GetCurveId());
			return result;
		}

		public int GetSignatureHashAlgorithm()
		{
			int result = key.IsReading();
			return result;
		}

		public int GetSignatureCipher()
		{
			int result = key.GetBitLength();
			return result;
		}

		public long GetSignatureTimestamp()
		{
			long result = key.GetBytes();
			return result;
		}

		public uint GetPrimaryKeyLength()
		{
			uint result = bindingSignature.GetKeyExpirationTime();
			return result;
		}

		/// <summary>
		/// Does nothing once the state is 2 or 4. An empty binding signature sets the state to 4,
		/// and every other path either throws PgpException 119 or ends with state 2.
		/// </summary>
		public void VerifyBindings(PublicKeyPacket publicKey)
		{
			if (state != 2 && state != 4)
			{
				if (PacketParser.HasNoContent(bindingSignature))
				{
					state = 4;
					return;
				}
				// Version 6 signatures are matched by full fingerprint, and at least one match
				// must exist or the subkey is rejected. Older versions match by the 8-byte issuer
				// key id; with no match the binding signature itself must verify.
				if (bindingSignature.GetVersion() == 6)
				{
					bool flag = false;
					TextBuilder2 fingerprint = new TextBuilder2();
					publicKey.WriteFingerprint(fingerprint);
					// In the version 6 branch the binding signature and each extra signature are
					// checked the same way. Every signature whose key binding matches the
					// fingerprint must verify, and one failure is enough to throw.
					if (fingerprint.yq(bindingSignature.GetKeyBinding()))
					{
						flag = true;
						if (!bindingSignature.VerifyWithPacket(publicKey, key))
						{
							throw new PgpException(119, "Subkey signature is not valid.");
						}
					}
					for (int i = 0; i < signatures.Count; i++)
					{
						SignaturePacket packet = (SignaturePacket)signatures[i];
						if (fingerprint.yq(packet.GetKeyBinding()))
						{
							flag = true;
							if (!packet.VerifyWithPacket(publicKey, key))
							{
								throw new PgpException(119, "Subkey signature is not valid.");
							}
						}
					}
					if (!flag)
					{
						throw new PgpException(119, "Subkey signature is not found.");
					}
				}
				else
				{
					TextBuilder2 keyId = new TextBuilder2();
					publicKey.WriteKeyId(keyId);
					// matched records whether the binding signature itself names this public key's
					// 8-byte key id. If so, it has to verify right away.
					bool matched = keyId.S(bindingSignature.GetIssuerKeyId(), 8);
					if (matched && !bindingSignature.VerifyWithPacket(publicKey, key))
					{
						throw new PgpException(119, "Subkey signature is not valid.");
					}
					for (int j = 0; j < signatures.Count; j++)
					{
						SignaturePacket packet = (SignaturePacket)signatures[j];
						bool own = keyId.S(packet.GetIssuerKeyId(), 8);
						// Any matching extra signature also counts. For example, if the binding
						// signature names another issuer but one extra signature matches and
						// verifies, the fallback check below is skipped.
						matched |= own;
						if (own && !packet.VerifyWithPacket(publicKey, key))
						{
							throw new PgpException(119, "Subkey signature is not valid.");
						}
					}
					if (!matched && !bindingSignature.VerifyWithPacket(publicKey, key))
					{
						throw new PgpException(119, "Subkey signature is not valid.");
					}
				}
				state = 2;
			}
		}

		/// <summary>
		/// True as soon as any extra signature has type 40. The binding signature is not looked at.
		/// </summary>
		public bool HasEncryptionSubkey()
		{
			for (int i = 0; i < signatures.Count; i++)
			{
				SignaturePacket packet = (SignaturePacket)signatures[i];
				if (packet.GetSignatureType() == 40)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsExpired()
		{
			long timestamp = GetSignatureTimestamp();
			long lifetime = GetPrimaryKeyLength();
			// A lifetime of 0 means the subkey never expires. Otherwise the lifetime is multiplied
			// by 1000 before it is added. For example, a timestamp of 1,000,000 with a lifetime of
			// 60 gives a limit of 1,060,000, and the subkey counts as expired once the current
			// Unix time is past that.
			bool result = lifetime > 0 && PgpHelpers.GetNowUnixTime() > timestamp + lifetime * 1000;
			return result;
		}

		/// <summary>
		/// Clears other's signature list and refills it with this block's signature objects. Both
		/// blocks then share the same packet instances.
		/// </summary>
		public void CopySubkeysFrom(SubkeyBlock other)
		{
			ObjectList2 target = other.signatures;
			ObjectList2 source = signatures;
			target.Clear();
			for (int i = 0; i < source.Count; i++)
			{
				target.Add((Packet)source[i]);
			}
		}

		/// <summary>
		/// The key is always rebuilt as a secret subkey and unlocked with the passphrase, whatever
		/// the source's tag. The binding signature is appended from the source, and the extra
		/// signatures are copied as new packets.
		/// </summary>
		public void CopyFrom(SubkeyBlock other, string passphrase)
		{
			state = other.state;
			if (other.key != null)
			{
				key = new SecretSubkeyPacket();
				SecretSubkeyPacket subkey = (SecretSubkeyPacket)key;
				subkey.CopyFrom(other.key);
				subkey.UnlockKey(passphrase);
			}
			SetPrimaryKey(other.bindingSignature);
			for (int i = 0; i < other.signatures.Count; i++)
			{
				SignaturePacket copy = new SignaturePacket();
				SignaturePacket source = (SignaturePacket)other.signatures[i];
				copy.AppendBytes(source.GetBytes(), source.GetLength());
				signatures.Add(copy);
			}
		}

		public override object Clone()
		{
			SubkeyBlock copy = new SubkeyBlock();
			CopyTo(copy, false);
			object result = copy;
			return result;
		}

		/// <summary>
		/// With publicOnly a tag-7 secret subkey is reduced to a public subkey packet; a key with
		/// any other tag is always copied as public. Clone passes false, so a clone keeps secret
		/// material.
		/// </summary>
		public void CopyTo(SubkeyBlock target, bool publicOnly)
		{
			target.state = state;
			if (key != null)
			{
				int tag = key.GetTag();
				if (tag == 7)
				{
					if (publicOnly)
					{
						target.key = new PublicSubkeyPacket();
						target.key.CopyFrom(key);
					}
					else
					{
						target.key = new SecretSubkeyPacket();
						target.key.CopyKeyFrom((SecretSubkeyPacket)key);
					}
				}
				else
				{
					target.key = new PublicSubkeyPacket();
					target.key.CopyKeyFrom(key);
				}
			}
			// Appends the source binding signature's bytes into the target's packet, so the target
			// should start from a fresh block.
			target.SetPrimaryKey(bindingSignature);
			for (int i = 0; i < signatures.Count; i++)
			{
				SignaturePacket copy = new SignaturePacket();
				SignaturePacket source = (SignaturePacket)signatures[i];
				copy.AppendBytes(source.GetBytes(), source.GetLength());
				target.signatures.Add(copy);
			}
		}
	}
	/// <summary>
	/// Pairs a user attribute packet with the signatures made over it. AddKey keeps references,
	/// while Clone rebuilds each signature from its bytes.
	/// </summary>
	internal sealed class KeyOwnerInfo : Asn1Base, ICloneable
	{
		private UserAttributePacket owner = new UserAttributePacket();
		private ObjectList2 keys = new ObjectList2();

		public KeyOwnerInfo()
		{
			owner.Reset();
		}

		internal void SetOwner(UserAttributePacket packet)
		{
			owner.AppendBytes(packet.GetBytes(), packet.GetLength());
		}

		public UserAttributePacket GetOwner()
		{
			UserAttributePacket result = owner;
			return result;
		}

		public void AddKey(SignaturePacket packet)
		{
			keys.Add(packet);
		}

		public void CollectKeys(ObjectList2 packets)
		{
			for (int i = 0; i < keys.Count; i++)
			{
				Packet value = (Packet)keys[i];
				packets.Add(value);
			}
		}

		public override object Clone()
		{
			KeyOwnerInfo copy = new KeyOwnerInfo();
			copy.SetOwner(owner);
			for (int i = 0; i < keys.Count; i++)
			{
				SignaturePacket packet = new SignaturePacket();
				SignaturePacket source = (SignaturePacket)keys[i];
				packet.AppendBytes(source.GetBytes(), source.GetLength());
				copy.keys.Add(packet);
			}
			object result = copy;
			return result;
		}
	}
	/// <summary>
	/// Pairs a key packet with a signature packet. GetKey returns that signature and
	/// GetRevocationSignature returns the key packet.
	/// </summary>
	internal sealed class RevocableKey : Asn1Base, ICloneable
	{
		private int state;

		private PublicKeyPacket key = new PublicKeyPacket();

		private SignaturePacket revocation = new SignaturePacket();

		private TextBuilder2 keyIdBuffer = new TextBuilder2();

		private TextBuilder2 fingerprintBuffer = new TextBuilder2();

		public RevocableKey()
		{
			state = 1;
			((Packet)revocation).Reset();
			key.Reset();
		}

		/// <summary>
		/// A null public key leaves the key packet as it was and copies only the signature bytes.
		/// The state returns to 1 either way.
		/// </summary>
		internal void Initialize(PublicKeyPacket publicKey, SignaturePacket revocationPacket)
		{
			if (publicKey != null)
			{
				key.AppendBytes(((Packet)publicKey).GetBytes(), publicKey.GetLength());
			}
			revocation.AppendBytes(revocationPacket.GetBytes(), revocationPacket.GetLength());
			state = 1;
		}

		public bool IsCertified()
		{
			bool result = revocation.GetSignatureType() == 32;
			return result;
		}

		public SignaturePacket GetKey()
		{
			SignaturePacket result = revocation;
			return result;
		}

		public PublicKeyPacket GetRevocationSignature()
		{
			PublicKeyPacket result = key;
			return result;
		}

		public long GetKeyTimestamp()
		{
			// With an empty signature these getters return the current time, 1, 2 and 31.
			long result = (!PacketParser.HasNoContent(revocation)) ? revocation.GetCreationTime() : PgpHelpers.GetNowUnixTime();
			return result;
		}

		public int GetKeyVersion()
		{
			int result = (!PacketParser.HasNoContent(revocation)) ? revocation.IsNewPacket() : 1;
			return result;
		}

		public int GetKeyCipher()
		{
			int result = (!PacketParser.HasNoContent(revocation)) ? revocation.Reset() : 2;
			return result;
		}

		public int GetKeyExpiry()
		{
			int result = (!PacketParser.HasNoContent(revocation)) ? revocation.GetSignatureType() : 31;
			return result;
		}

		public int GetStateCode()
		{
			int result = state;
			return result;
		}

		public void SetStateCode(int value)
		{
			state = value;
		}

		public void WriteFingerprint(TextBuilder2 output)
		{
			// Writes the signature's 8-byte issuer key id, the same bytes GetFingerprintText
			// encodes as text.
			output.R(revocation.GetIssuerKeyId(), 8);
		}

		public string GetFingerprintText()
		{
			fingerprintBuffer.c();
			PgpHelpers.AppendEncodedBytes(revocation.GetIssuerKeyId(), 8, fingerprintBuffer);
			string result = fingerprintBuffer.b();
			return result;
		}

		public int GetKeyLength()
		{
			int result = revocation.GetRevocationCode();
			return result;
		}

		public void WriteKeyId(TextBuilder2 output)
		{
			output.R(revocation.GetRevocationReason());
		}

		public void SetRevocationData(string path, TextBuilder2 output)
		{
			key.ExportKeyFile(path, output);
		}

		public void WriteRevocation(TextBuilder2 output)
		{
			key.WritePublicKey(output);
		}

		/// <summary>
		/// Only keys with tag 5 or 7 are exported. For any other tag the call does nothing and
		/// raises no error.
		/// </summary>
		public void SetRevocationTag(string passphrase, int format)
		{
			if (key.GetTag() == 5 || key.GetTag() == 7)
			{
				SecretKeyPacket secretKey = (SecretKeyPacket)key;
				secretKey.ExportSecret(passphrase, format);
			}
		}

		public bool IsKeyNewerThan(long time)
		{
			bool result = revocation.GetCreationTime() > time;
			return result;
		}

		/// <summary>
		/// Does nothing once the state is 2 or 4, and an empty signature gives state 4. When the
		/// issuer key id matches publicKey, the signature must verify, which gives state 2;
		/// otherwise PgpException 119 is thrown. A mismatch sets state 0, which is not a final
		/// state, so a later call with a different public key tries again.
		/// </summary>
		public void ApplyRevocation(PublicKeyPacket publicKey)
		{
			if (state != 2 && state != 4)
			{
				if (PacketParser.HasNoContent(revocation))
				{
					state = 4;
					return;
				}
				TextBuilder2 keyId = new TextBuilder2();
				publicKey.WriteKeyId(keyId);
				if (keyId.S(revocation.GetIssuerKeyId(), 8))
				{
					if (!revocation.VerifyWithPacket(publicKey, key))
					{
						throw new PgpException(119, "Revocation signature is not valid.");
					}
					state = 2;
				}
				else
				{
					state = 0;
				}
			}
		}

		public override object Clone()
		{
			RevocableKey copy = new RevocableKey();
			copy.Initialize(key, revocation);
			// Copies the state after Initialize, because Initialize resets it to 1.
			copy.SetStateCode(state);
			object result = copy;
			return result;
		}
	}
	/// <summary>
	/// Wraps a signature the key makes over itself. Unlike the other blocks it keeps the caller's
	/// packet object, and it has no check for an empty signature.
	/// </summary>
	internal sealed class DirectKeyBinding : Asn1Base, ICloneable
	{
		private SignaturePacket signature;

		private int state;

		public DirectKeyBinding(SignaturePacket packet)
		{
			state = 1;
			signature = packet;
		}

		public SignaturePacket GetKey()
		{
			SignaturePacket result = signature;
			return result;
		}

		public int GetState()
		{
			int result = state;
			return result;
		}

		public void SetState(int value)
		{
			state = value;
		}

		public void SignDirectKey(SecretKeyPacket secretKey, string passphrase, uint expiration)
		{
			signature.SetKeyExpirationTime(expiration);
			// The secret key is both the signer and the signed subject.
			signature.Sign(secretKey, passphrase, secretKey);
		}

		public void VerifyDirectKey(PublicKeyPacket publicKey)
		{
			if (state != 2 && state != 4)
			{
				// publicKey is passed as both the verifying key and the subject, matching how
				// SignDirectKey signs.
				if (!signature.VerifyWithPacket(publicKey, publicKey))
				{
					throw new PgpException(119, "Direct Key signature is not valid.");
				}
				state = 2;
			}
		}
	}
}
