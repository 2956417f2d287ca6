/*
 * Pairs a secret byte array with a sequence number, which KeyRotationState uses to keep remote
 * secrets in order.
 */
using System;

namespace QueryEngine
{
	internal sealed class TimedSecret
	{
		public TimedSecret(byte[] secret) {
			this.Secret = secret;
		}
		public TimedSecret(byte[] secret, long sequence) {
			this.Secret = secret;
			this.Sequence = sequence;
		}
		public byte[] Secret = null;
		public long Sequence = 0L;
		public int Index = 0;
	}
}
