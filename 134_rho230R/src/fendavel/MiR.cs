/*
 * Passes byte writes to a wrapped sink with a false flag, and ZI sends one zero-length call
 * flagged true.
 */
using System;
using fendavel;

namespace fendavel
{
	internal sealed class MiR : Ecq
	{
		private MZM sink;

		private bool releaseOnClose = false;

		public MiR(MZM target, bool release)
		{
			sink = target;
			releaseOnClose = release;
		}

		public override void bF(int value)
		{
			MiR self = this;
			byte[] buffer = new byte[1];
			buffer[0] = (byte)value;
			self.XS(buffer, 0, 1);
		}

		public override void XS(byte[] buffer, int offset, int count)
		{
			sink.a(buffer, offset, count, false);
		}

		public override void ZI()
		{
			try
			{
				sink.a(EUD.dyo, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new MhD(ex);
			}
			finally
			{
				// This runs in finally, so sy still runs after a failing final call, but only when
				// release was true.
				bool keep = !releaseOnClose;
				if (!keep)
				{
					sink.sy();
				}
			}
		}
	}
}
