/*
 * Routes every write to the target as a non-final call, and on Finish sends one final empty call,
 * then calls yy on the target if this stream owns it.
 */
using System;

namespace QueryRewriting
{
	internal sealed class ForwardingStream : IDataStream
	{
		private Lfj target;

		private bool ownsTarget = false;

		public ForwardingStream(Lfj target, bool ownsTarget)
		{
			this.target = target;
			this.ownsTarget = ownsTarget;
		}

		public override void WriteByte(int value)
		{
			// A single byte takes the block-write path; the cast keeps only the low eight bits, so
			// 300 becomes 44.
			this.Write(new byte[]
			{
				(byte)value
			}, 0, 1);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			this.target.s(buffer, offset, count, false);
		}

		public override void Finish()
		{
			try
			{
				this.target.s(FipsMode.q, 0, 0, true);
			}
			catch (System.Exception innerException)
			{
				throw new PgpException(innerException);
			}
			finally
			{
				// This runs even when the final call throws, so an owned target still gets yy.
				bool flag = this.ownsTarget;
				if (flag)
				{
					this.target.yy();
				}
			}
		}
	}
}
