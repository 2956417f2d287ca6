/*
 * Pairs a revocation signature packet with the key packet it concerns and tracks a verification
 * state. Getters fall back to fixed values when PacketUtil.k holds for the signature.
 * VerifyRevocation checks the signature only when the first 8 bytes of mG match the given key's
 * ID.
 */
using System;

namespace QueryRewriting
{
	internal sealed class PgpRevocation : AsnCodecBase, ICloneable
	{
		private int state;
		private PublicKeyPacket revocationKey = new PublicKeyPacket();
		private PacketData signature = new PacketData();
		private TextBuffer buffer = new TextBuffer();
		private TextBuffer idBuffer = new TextBuffer();

		public PgpRevocation()
		{
			state = 1;
			signature.x();
			revocationKey.x();
		}

		/// <summary>
		/// A null key leaves the stored key as it is, but the signature is overwritten and the
		/// state returns to 1 on every call.
		/// </summary>
		internal void SetRevocationKey(PublicKeyPacket key, PacketData revocation)
		{
			bool hasKey = key != null;
			if (hasKey)
			{
				revocationKey.B(((Failure)key).r(), key.u());
			}
			signature.B(((Failure)revocation).r(), revocation.u());
			state = 1;
		}

		public bool IsKeyRevoked()
		{
			bool result = signature.A() == 32;
			return result;
		}

		public PacketData GetSignaturePacket()
		{
			PacketData result = signature;
			return result;
		}

		public PublicKeyPacket GetRevocationKey()
		{
			PublicKeyPacket result = revocationKey;
			return result;
		}

		public long GetSignatureTime()
		{
			long result = PacketUtil.k(signature) ? CryptoUtil.iD() : signature.mP();
			return result;
		}

		public int GetSignatureVersion()
		{
			int result = PacketUtil.k(signature) ? 1 : signature.G();
			return result;
		}

		public int GetSignatureFlags()
		{
			int result = PacketUtil.k(signature) ? 2 : signature.P();
			return result;
		}

		public int GetSignatureType()
		{
			// Defaults when PacketUtil.k holds: CryptoUtil.iD() for time, 1 for version, 2 for
			// flags and 31 for type.
			int result = PacketUtil.k(signature) ? 31 : signature.A();
			return result;
		}

		public int GetRevocationState()
		{
			int result = state;
			return result;
		}

		public void SetRevocationState(int value)
		{
			state = value;
		}

		public void WriteRevocationBytes(TextBuffer output)
		{
			output.F(signature.mG(), 8);
		}

		public string GetRevocationId()
		{
			idBuffer.v();
			CryptoUtil.iS(signature.mG(), 8, idBuffer);
			string result = idBuffer.L();
			return result;
		}

		public int GetSignatureId()
		{
			int result = signature.ms();
			return result;
		}

		public void ReadSignatureBody(TextBuffer output)
		{
			output.B(signature.mB());
		}

		public void SetRevocationData(string path, TextBuffer output)
		{
			revocationKey.SaveToFile(path, output);
		}

		public void SetRevocationBytes(TextBuffer output)
		{
			revocationKey.WriteKeyParameters(output);
		}

		public void SetRevocationProperty(string passphrase, int mode)
		{
			// Only G() values 5 or 7 are serialised; any other packet type returns without doing
			// anything.
			bool isSecret = ((Failure)revocationKey).G() == 5 || ((Failure)revocationKey).G() == 7;
			if (isSecret)
			{
				SecretKeyPacket secretKey = (SecretKeyPacket)revocationKey;
				secretKey.SerializeSecret(passphrase, mode);
			}
		}

		public bool IsTimeAfter(long time)
		{
			bool result = signature.mP() > time;
			return result;
		}

		/// <summary>
		/// A key ID mismatch is not an error: state becomes 0, so a later call with another key
		/// checks again. A match whose SV fails throws 119 and success sets 2; when PacketUtil.k
		/// holds, the state becomes 4 with no check.
		/// </summary>
		public void VerifyRevocation(PublicKeyPacket key)
		{
			bool check = state == 2 || state == 4;
			if (!check)
			{
				check = !PacketUtil.k(signature);
				if (!check)
				{
					state = 4;
				}
				else
				{
					TextBuffer keyId = new TextBuffer();
					key.WriteKeyId(keyId);
					check = keyId.E(signature.mG(), 8);
					if (check)
					{
						check = signature.SV(key, revocationKey);
						if (!check)
						{
							throw new As4Exception(119, "Revocation signature is not valid.");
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

		/// <summary>
		/// SetRevocationKey resets the state to 1, so the source state is restored afterwards.
		/// </summary>
		public override object Clone()
		{
			PgpRevocation copy = new PgpRevocation();
			copy.SetRevocationKey(revocationKey, signature);
			copy.SetRevocationState(state);
			object result = copy;
			return result;
		}
	}
}
