/*
 * Forwards every write to the target's R with a false flag. QMW makes a zero-count R call flagged
 * true and wraps any failure in Gki. It then calls cK only if requested at construction.
 */
using System;

namespace owo240q
{
	internal sealed class GWL : Nhk
	{
		private OmB target;
		private bool closeTarget = false;
		public GWL(OmB targetSink, bool closeTargetOnClose)
		{
			target = targetSink;
			closeTarget = closeTargetOnClose;
		}
		public override void pW(int value)
		{
			GWL stream = this;
			byte[] buffer = new byte[1];
			// Only the low eight bits of value survive the cast; 300 becomes 44.
			buffer[0] = (byte)value;
			stream.dp(buffer, 0, 1);
		}
		public override void dp(byte[] buffer, int offset, int count)
		{
			target.R(buffer, offset, count, false);
		}
		public override void QMW()
		{
			try
			{
				try
				{
					target.R(NNi.evj, 0, 0, true);
				}
				catch (Exception ex)
				{
					throw new Gki(ex);
				}
			}
			finally
			{
				// Runs in finally, so cK still follows when R throws.
				bool keepOpen = !closeTarget;
				if (!keepOpen)
				{
					target.cK();
				}
			}
		}
	}
}
