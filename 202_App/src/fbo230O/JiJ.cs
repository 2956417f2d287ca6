/*
 * Forwards written bytes to a wrapped target, then fZ sends a zero-count call flagged true, wraps
 * failures in JSb and optionally calls lz.
 */
using System;
using cfO390;
using fbo230O;
using fdp360O;

namespace fbo230O
{
	internal sealed class JiJ : DEr
	{
		public JiJ(JAw target, bool closeTarget)
		{
			this.target = target;
			this.closeTarget = closeTarget;
		}

		public override void Ot(int value)
		{
			this.aI(new byte[]
			{
				(byte)value
			}, 0, 1);
		}

		public override void aI(byte[] buffer, int offset, int count)
		{
			this.target.C(buffer, offset, count, false);
		}

		public override void fZ()
		{
			try
			{
				// Zero count with the flag true, unlike the false that aI passes.
				this.target.C(SKg.S, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new JSb(ex);
			}
			finally
			{
				// Runs even when the final call throws, so lz still happens.
				if (this.closeTarget)
				{
					this.target.lz();
				}
			}
		}

		private JAw target;

		private bool closeTarget = false;
	}
}
