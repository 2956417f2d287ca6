/*
 * Exposes an Xhr encoder as an eLm stream, passing writes to xK and finishing with a flagged final
 * call.
 */
using System;

namespace rys250J
{
	internal sealed class EncoderOutputStream : eLm
	{
		private Xhr encoder;

		private bool closeEncoder = false;

		public EncoderOutputStream(Xhr encoder, bool closeEncoder)
		{
			this.encoder = encoder;
			this.closeEncoder = closeEncoder;
		}

		/// <summary>
		/// Wraps the low 8 bits of value as a one-byte buffer for KD.
		/// </summary>
		public override void nuC(int value)
		{
			EncoderOutputStream stream = this;
			byte[] buffer = new byte[1];
			buffer[0] = (byte)value;
			stream.KD(buffer, 0, 1);
		}

		public override void KD(byte[] buffer, int offset, int count)
		{
			this.encoder.xK(buffer, offset, count, false);
		}

		public override void ZR()
		{
			try
			{
				try
				{
					// Zero-length call flagged true, unlike KD's false; any failure is rethrown
					// wrapped in htc.
					this.encoder.xK(eBg.elh, 0, 0, true);
				}
				catch (Exception ex)
				{
					throw new htc(ex);
				}
			}
			finally
			{
				// Sits in finally, so JP runs when closeEncoder is set even if the final call
				// fails.
				bool keepOpen = !this.closeEncoder;
				if (!keepOpen)
				{
					this.encoder.JP();
				}
			}
		}
	}
}
