/*
 * Holds one subkey: its key packet, its binding signature and any further signatures over it, and
 * answers queries, hex exports, verification and copying from them. Callers fill it through
 * SetPacket, SetPrimaryKey and AddSubkey. VerifySubkeySignatures then checks the signatures
 * against a primary public key and records the outcome in state, so later calls return at once.
 * Flag, expiry and validity queries read the binding signature, while ids, algorithm and creation
 * time read the key packet. CopyFrom and CopyTo rebuild signature objects from their bytes, so a
 * copy does not share the source's signatures.
 */
namespace QueryRewriting
{
	internal sealed class PgpKey : ArmorStreamBase, System.ICloneable
	{
		private PublicKeyPacket keyPacket;

		/// <summary>
		/// Verification state: 1 after construction, 2 once signatures have verified, 4 when there
		/// is no binding signature; 2 and 4 make VerifySubkeySignatures return without work.
		/// </summary>
		private int state;

		private SignaturePacket signature = new SignaturePacket();

		private EntryList subkeys = new EntryList();

		private ByteBuffer keyIdBuffer = new ByteBuffer();

		private ByteBuffer fingerprintBuffer = new ByteBuffer();

		public PgpKey()
		{
			state = 1;
			((PacketBase)signature).Clear();
			keyPacket = null;
		}

		/// <summary>
		/// A packet with tag 7 becomes a SecretSubkeyPacket and any other tag a PublicSubkeyPacket,
		/// which is then filled from packet, so keyPacket is never the passed instance.
		/// </summary>
		public void SetPacket(PublicKeyPacket packet)
		{
			bool flag = !(((PacketBase)packet).GetTag() == 7);
			if (!flag)
			{
				keyPacket = new SecretSubkeyPacket();
			}
			else
			{
				keyPacket = new PublicSubkeyPacket();
			}
			keyPacket.ApplyFrom(packet);
		}

		public PublicKeyPacket GetPacket()
		{
			PublicKeyPacket result = keyPacket;
			return result;
		}

		/// <summary>
		/// Loads primary's bytes into the existing signature object instead of keeping the
		/// reference, so the field always holds its own packet object.
		/// </summary>
		public void SetPrimaryKey(SignaturePacket primary)
		{
			signature.Load(primary.GetBytes(), ((PacketBase)primary).GetLength());
		}

		public bool IsRevoked()
		{
			bool result = signature.HasKeyFlags();
			return result;
		}

		public int GetAlgorithmId()
		{
			int result = signature.GetKeyFlags();
			return result;
		}

		public void AddSubkey(SignaturePacket subkey)
		{
			subkeys.Add(subkey);
		}

		/// <summary>
		/// Appends to packets without clearing it: the binding signature first, skipped when empty,
		/// then every added signature in insertion order.
		/// </summary>
		public void CollectPackets(EntryList packets)
		{
			bool flag = !BlockCodec.IsEmpty(signature);
			if (flag)
			{
				packets.Add(signature);
			}
			for (int i = 0; i < subkeys.Count; i++)
			{
				PacketBase value = (PacketBase)subkeys[i];
				packets.Add(value);
			}
		}

		public string ExportSecretKey()
		{
			// The reused buffer is reset so each call returns only the current key id in hex, with
			// no text left from earlier calls.
			keyIdBuffer.Reset();
			ByteBuffer buffer = new ByteBuffer();
			keyPacket.WriteKeyId(buffer);
			PgpUtil.EncodeHex(buffer.GetData(), buffer.GetLength(), keyIdBuffer);
			string result = keyIdBuffer.GetString();
			return result;
		}

		public void SetPassphrase(string passphrase, ByteBuffer output)
		{
			keyPacket.WriteKeyFile(passphrase, output);
		}

		public string ExportPublicKey()
		{
			fingerprintBuffer.Reset();
			ByteBuffer buffer = new ByteBuffer();
			keyPacket.WriteFingerprint(buffer);
			PgpUtil.EncodeHex(buffer.GetData(), buffer.GetLength(), fingerprintBuffer);
			string result = fingerprintBuffer.GetString();
			return result;
		}

		public int GetPacketTag()
		{
			int result = keyPacket.GetAlgorithm();
			return result;
		}

		public long GetCreationTime()
		{
			long result = keyPacket.GetCreationTime();
			return result;
		}

		public uint GetValiditySeconds()
		{
			uint result = signature.GetKeyExpirationTime();
			return result;
		}

		public void VerifySubkeySignatures(PublicKeyPacket publicKey)
		{
			bool flag = state == 2 || state == 4;
			if (!flag)
			{
				flag = !BlockCodec.IsEmpty(signature);
				if (!flag)
				{
					state = 4;
				}
				else
				{
					// The primary key's id is compared with the first 8 bytes of each signature's
					// issuer id. A matching signature that fails to verify throws error 119 at
					// once, while signatures from other issuers are skipped without verification.
					ByteBuffer keyId = new ByteBuffer();
					publicKey.WriteKeyId(keyId);
					flag = !keyId.Matches(signature.GetIssuerKeyId(), 8);
					bool matched = !flag;
					if (!flag)
					{
						flag = signature.Verify(publicKey, keyPacket);
						if (!flag)
						{
							throw new PgpException(119, "Subkey signature is not valid.");
						}
					}
					for (int i = 0; i < subkeys.Count; i++)
					{
						SignaturePacket subkey = (SignaturePacket)subkeys[i];
						flag = !keyId.Matches(subkey.GetIssuerKeyId(), 8);
						if (!flag)
						{
							matched = true;
							flag = subkey.Verify(publicKey, keyPacket);
							if (!flag)
							{
								throw new PgpException(119, "Subkey signature is not valid.");
							}
						}
					}
					// With no signature issued by this key, the binding signature itself must
					// verify with it, so 2 means at least one signature verified.
					if (!matched && !signature.Verify(publicKey, keyPacket))
					{
						throw new PgpException(119, "Subkey signature is not valid.");
					}
					state = 2;
				}
			}
		}

		public bool HasRevokedSubkey()
		{
			// Returns true as soon as any added signature has type 40; the binding signature is
			// not examined.
			for (int i = 0; i < subkeys.Count; i++)
			{
				SignaturePacket subkey = (SignaturePacket)subkeys[i];
				bool flag = !(subkey.GetSignatureType() == 40);
				if (!flag)
				{
					bool result = true;
					return result;
				}
			}
			bool result2 = false;
			return result2;
		}

		public bool IsExpired()
		{
			long num = GetCreationTime();
			long num2 = GetValiditySeconds();
			// A validity of 0 means the key never expires. Otherwise creation time is treated as
			// milliseconds and validity seconds are scaled by 1000, so creation 5000 with validity
			// 3 expires once the clock passes 8000. The uint is widened to long first, so the
			// product cannot overflow.
			bool result = num2 > 0 && PgpUtil.CurrentTimeMillis() > num + num2 * 1000;
			return result;
		}

		/// <summary>
		/// Builds a SecretSubkeyPacket whenever the source has a key packet, whatever its tag, and
		/// sets passphrase on it. A null source packet leaves this key's packet as it was.
		/// Signatures are appended to this key's existing list.
		/// </summary>
		public void CopyFrom(PgpKey source, string passphrase)
		{
			state = source.state;
			bool flag = source.keyPacket != null;
			if (flag)
			{
				keyPacket = new SecretSubkeyPacket();
				SecretSubkeyPacket secretPacket = (SecretSubkeyPacket)keyPacket;
				secretPacket.CopyFrom(source.keyPacket);
				secretPacket.SetPassphrase(passphrase);
			}
			SetPrimaryKey(source.signature);
			for (int i = 0; i < source.subkeys.Count; i++)
			{
				SignaturePacket copy = new SignaturePacket();
				SignaturePacket original = (SignaturePacket)source.subkeys[i];
				copy.Load(original.GetBytes(), ((PacketBase)original).GetLength());
				subkeys.Add(copy);
			}
		}

		public override object Clone()
		{
			PgpKey key = new PgpKey();
			// Passing false keeps a secret key packet secret in the clone.
			CopyTo(key, false);
			object result = key;
			return result;
		}

		/// <summary>
		/// For a tag-7 key packet, publicOnly true yields a PublicSubkeyPacket filled by CopyFrom,
		/// and false yields a SecretSubkeyPacket filled by ApplyFrom. Any other tag yields a
		/// PublicSubkeyPacket. Signatures are appended to the target's list, so only a fresh target
		/// ends up with exactly this key's list.
		/// </summary>
		public void CopyTo(PgpKey target, bool publicOnly)
		{
			target.state = state;
			bool flag = keyPacket != null;
			if (flag)
			{
				byte tag = ((PacketBase)keyPacket).GetTag();
				flag = !(tag == 7);
				if (!flag)
				{
					flag = !publicOnly;
					if (!flag)
					{
						target.keyPacket = new PublicSubkeyPacket();
						target.keyPacket.CopyFrom(keyPacket);
					}
					else
					{
						target.keyPacket = new SecretSubkeyPacket();
						target.keyPacket.ApplyFrom((SecretSubkeyPacket)keyPacket);
					}
				}
				else
				{
					target.keyPacket = new PublicSubkeyPacket();
					target.keyPacket.ApplyFrom(keyPacket);
				}
			}
			target.SetPrimaryKey(signature);
			for (int i = 0; i < subkeys.Count; i++)
			{
				SignaturePacket copy = new SignaturePacket();
				SignaturePacket original = (SignaturePacket)subkeys[i];
				copy.Load(original.GetBytes(), ((PacketBase)original).GetLength());
				target.subkeys.Add(copy);
			}
		}
	}
}
