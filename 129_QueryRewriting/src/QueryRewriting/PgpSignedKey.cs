/*
 * Holds a signature paired with the key packet it covers and verifies the pair against a public
 * key. It exposes the signature's type, issuer id, creation time, revocation reason and revocation
 * key fingerprint. Initialize loads both packets' bytes and resets the state. VerifyRevocation
 * sets state to 2 on success, 4 when the signature is empty and 0 when another key issued it.
 */
namespace QueryRewriting
{
	internal sealed class PgpSignedKey : ArmorStreamBase, System.ICloneable
	{
		private int state;

		private PublicKeyPacket keyPacket = new PublicKeyPacket();

		private SignaturePacket signature = new SignaturePacket();

		private ByteBuffer fingerprintBuffer = new ByteBuffer();

		private ByteBuffer keyIdBuffer = new ByteBuffer();

		public PgpSignedKey()
		{
			state = 1;
			((PacketBase)signature).Clear();
			((PacketBase)keyPacket).Clear();
		}

		/// <summary>
		/// A null key leaves the current key packet in place (cleared at construction), but sig
		/// must be non-null. State returns to 1, so a newly loaded pair is verified afresh.
		/// </summary>
		internal void Initialize(PublicKeyPacket key, SignaturePacket sig)
		{
			bool flag = key == null;
			if (!flag)
			{
				((PacketBase)keyPacket).Load(((PacketBase)key).GetBytes(), ((PacketBase)key).GetLength());
			}
			signature.Load(sig.GetBytes(), ((PacketBase)sig).GetLength());
			state = 1;
		}

		public bool IsRevocationTag()
		{
			bool result = signature.GetSignatureType() == 32;
			return result;
		}

		public SignaturePacket GetKeyPacket()
		{
			SignaturePacket result = signature;
			return result;
		}

		public string ExportKeyString()
		{
			fingerprintBuffer.Reset();
			ByteBuffer buffer = new ByteBuffer();
			buffer.AppendArray(signature.GetRevocationKeyFingerprint());
			PgpUtil.EncodeHex(buffer.GetData(), buffer.GetLength(), fingerprintBuffer);
			string result = fingerprintBuffer.GetString();
			return result;
		}

		public void SetState(int value)
		{
			state = value;
		}

		public void WriteKeyData(ByteBuffer output)
		{
			output.AppendBytes(signature.GetIssuerKeyId(), 8);
		}

		public string ExportKeyData()
		{
			// Resetting the reused buffer keeps output from earlier calls out of the returned hex
			// of the 8-byte issuer id.
			keyIdBuffer.Reset();
			PgpUtil.EncodeHex(signature.GetIssuerKeyId(), 8, keyIdBuffer);
			string result = keyIdBuffer.GetString();
			return result;
		}

		public int GetKeyAlgorithm()
		{
			int result = signature.GetRevocationReasonCode();
			return result;
		}

		public void WriteKeyMaterial(ByteBuffer output)
		{
			output.AppendText(signature.GetRevocationReasonText());
		}

		public void ProtectKey(string passphrase, ByteBuffer output)
		{
			keyPacket.WriteKeyFile(passphrase, output);
		}

		public bool IsOlderThan(long time)
		{
			// True when the signature was created after the given time.
			bool result = signature.GetCreationTime() > time;
			return result;
		}

		public void VerifyRevocation(PublicKeyPacket publicKey)
		{
			// Only states 2 and 4 end early. State 0, set after an issuer mismatch, is checked
			// again on the next call.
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
					ByteBuffer keyId = new ByteBuffer();
					publicKey.WriteKeyId(keyId);
					flag = !keyId.Matches(signature.GetIssuerKeyId(), 8);
					if (!flag)
					{
						flag = signature.Verify(publicKey, keyPacket);
						if (!flag)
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
		}

		public override object Clone()
		{
			PgpSignedKey key = new PgpSignedKey();
			key.Initialize(keyPacket, signature);
			// Initialize resets state to 1, so the source state has to be set again after it.
			key.SetState(state);
			object result = key;
			return result;
		}
	}
}
