/*
 * Forwards bytes to a vMf writer with a false flag; Zw sends a zero-length call flagged true,
 * wraps any failure in vvN, and calls NV on the writer if owned.
 */
using System;

namespace jwo230I
{
	internal sealed class vPE : Yog
	{
		private bool ownsTarget = false;
		private vMf target;

		public vPE(vMf writer, bool owns)
		{
			this.target = writer;
			this.ownsTarget = owns;
		}

		public override void ro(int value)
		{
			// The cast keeps only the low eight bits, so 300 is written as 44.
			this.GN(new byte[]
			{
				(byte)value
			}, 0, 1);
		}

		public override void GN(byte[] buffer, int offset, int count)
		{
			this.target.O(buffer, offset, count, false);
		}

		public override void Zw()
		{
			try
			{
				this.target.O(DKU.ebs, 0, 0, true);
			}
			catch (Exception ex)
			{
				throw new vvN(ex);
			}
			finally
			{
				if (this.ownsTarget)
				{
					this.target.NV();
				}
			}
		}
	}
}
