/*
 * Wraps one revocation signature packet together with the key it applies to, and records in state
 * how far verification has gone. Initialize loads both packets and resets state to 1, and
 * VerifyRevocation later moves it to 4, 2 or 0. Key id, fingerprint, algorithm and times all come
 * from the signature packet, while WriteRevocation saves the key packet.
 */
using System;

namespace ConnectionProperties
{

	internal sealed class KeyRevocation : CertificateItemBase, System.ICloneable
	{
		private int state;

		private PublicKeyPacket key;

		private KeyPacket signature;

		private TextBuilder fingerprintText;

		private TextBuilder keyIdText;

		public KeyRevocation()
		{
			state = 1;
			key = new PublicKeyPacket();
			signature = new KeyPacket();
			fingerprintText = new TextBuilder();
			keyIdText = new TextBuilder();
			signature.X();
			key.X();
		}

		internal void Initialize(PublicKeyPacket revokedKey, KeyPacket packet)
		{
			if (revokedKey != null)
			{
				key.r(revokedKey.l(), revokedKey.e());
			}
			signature.r(((OpenPgpPacket)packet).l(), ((OpenPgpPacket)packet).e());
			state = 1;
		}

		public bool IsRevocable()
		{
			bool result = signature.Q() == 32;
			return result;
		}

		public KeyPacket GetKeyPacket()
		{
			KeyPacket result = signature;
			return result;
		}

		public string GetFingerprint()
		{
			// The builder is reused, so it is cleared first to make each call return only the text
			// built in that call.
			fingerprintText.a();
			TextBuilder builder = new TextBuilder();
			builder.i(signature.Qj());
			CryptoUtil.S(builder.m(), builder.H(), fingerprintText);
			string result = fingerprintText.w();
			return result;
		}

		public void SetState(int value)
		{
			state = value;
		}

		public void WriteKeyId(TextBuilder output)
		{
			output.H(signature.S(), 8);
		}

		public string GetKeyId()
		{
			keyIdText.a();
			CryptoUtil.S(signature.S(), 8, keyIdText);
			string result = keyIdText.w();
			return result;
		}

		public int GetKeyAlgorithm()
		{
			int result = signature.Qx();
			return result;
		}

		public void WriteCreationTime(TextBuilder output)
		{
			output.G(signature.Qe());
		}

		public void WriteRevocation(string path, TextBuilder output)
		{
			key.SaveKeyFile(path, output);
		}

		public bool IsAfter(long time)
		{
			bool result = signature.V() > time;
			return result;
		}

		public void VerifyRevocation(PublicKeyPacket primaryKey)
		{
			if (state != 2 && state != 4)
			{
				if (!SignatureUtil.e(signature))
				{
					state = 4;
					return;
				}
				TextBuilder builder = new TextBuilder();
				primaryKey.WriteKeyId(builder);
				if (builder.e(signature.S(), 8))
				{
					if (!signature.k(primaryKey, key))
					{
						throw new EdiException(119, "Revocation signature is not valid.");
					}
					state = 2;
				}
				else
				{
					// State 0 is not in the skip test, so a later call re-runs the whole check. A
					// thrown EdiException also leaves state unchanged, with the same effect.
					state = 0;
				}
			}
		}

		public override object Clone()
		{
			KeyRevocation copy = new KeyRevocation();
			copy.Initialize(key, signature);
			// Must come after Initialize, because Initialize resets state to 1 and would otherwise
			// overwrite the copied value.
			copy.SetState(state);
			object result = copy;
			return result;
		}
	}
}
