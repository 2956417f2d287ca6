/*
 * Passes writes to a BVn target's R with a false flag; Zi ends with an empty true-flag call and an
 * optional TF.
 */
using System;

namespace rfo230H
{
	internal sealed class ForwardingWriteStream : yWI
	{
		private BVn target;

		private bool closeTarget = false;

		public ForwardingWriteStream(BVn target, bool closeTarget)
		{
			this.target = target;
			this.closeTarget = closeTarget;
		}
		public override void vi(int value)
		{
			byte[] array = new byte[1];
			// The cast keeps only the low eight bits, so 300 becomes 44.
			array[0] = (byte)value;
			this.fv(array, 0, 1);
		}
		public override void fv(byte[] buffer, int offset, int count)
		{
			this.target.R(buffer, offset, count, false);
		}
		public override void Zi()
		{
			try
			{
				this.target.R(yIH.dru, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new Buo(ex);
			}
			finally
			{
				// Runs even when R throws, so the target still gets TF.
				if (this.closeTarget)
				{
					this.target.TF();
				}
			}
		}
	}
}
