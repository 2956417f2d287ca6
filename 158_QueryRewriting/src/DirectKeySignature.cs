/*
 * Wraps one signature packet with a state number. ApplyProtection sets the expiry and the packet
 * list before signing, and verification caches success as state 2.
 */
using System;

namespace QueryRewriting
{
	internal sealed class DirectKeySignature : AsnCodecBase, ICloneable
	{
		private PacketData signature;
		private int state;

		public DirectKeySignature(PacketData packet)
		{
			state = 1;
			signature = packet;
		}

		public PacketData GetDirectKey()
		{
			PacketData result = signature;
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

		public void ApplyProtection(SecretKeyPacket key, string passphrase, uint expiry, AssertionList packets)
		{
			signature.B(expiry);
			signature.G(packets);
			signature.k(key, passphrase, (Failure)key);
		}

		public void VerifyDirectSignature(PublicKeyPacket key)
		{
			// States 2 and 4 skip the check, so a verified signature is not checked again. Any
			// other state runs SV and throws As4Exception 119 when it fails.
			bool check = state == 2 || state == 4;
			if (!check)
			{
				check = signature.SV(key, key);
				if (!check)
				{
					throw new As4Exception(119, "Direct Key signature is not valid.");
				}
				state = 2;
			}
		}
	}
}
