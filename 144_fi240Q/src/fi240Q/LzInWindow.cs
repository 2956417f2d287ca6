using fi240Q;
using System.IO;
namespace fi240Q
{
	internal class LzInWindow
	{
		public void e()
		{
			uint offset = this.V + this.ebt - this.keepSizeBefore;
			bool flag = offset != 0U;
			if (flag)
			{
				offset -= 1U;
			}
			uint count = this.V + this.I - offset;
			for (uint i = 0U; i < count; i += 1U)
			{
				this.ebq[(int)i] = this.ebq[(int)(offset + i)];
			}
			this.V -= offset;
		}

		public virtual void j()
		{
			while (!this.streamEndReached)
			{
				int size = (int)(0U - this.V + this.ebs - this.I);
				bool flag = size == 0;
				if (flag)
				{
					break;
				}
				int bytesRead = this.inputStream.Read(this.ebq, (int)(this.V + this.I), size);
				bool flag2 = bytesRead == 0;
				if (flag2)
				{
					this.posLimit = this.I;
					uint position = this.V + this.posLimit;
					bool flag3 = position > this.lastSafePosition;
					if (flag3)
					{
						this.posLimit = this.lastSafePosition - this.V;
					}
					this.streamEndReached = true;
					break;
				}
				this.I += (uint)bytesRead;
				bool flag4 = this.I >= this.ebt + this.keepSizeAfter;
				if (flag4)
				{
					this.posLimit = this.I - this.keepSizeAfter;
				}
			}
		}

		private void u()
		{
			this.ebq = null;
		}

		public void n(uint keepSizeBefore, uint keepSizeAfter, uint keepSizeReserv)
		{
			this.keepSizeBefore = keepSizeBefore;
			this.keepSizeAfter = keepSizeAfter;
			uint blockSize = keepSizeBefore + keepSizeAfter + keepSizeReserv;
			bool flag = this.ebq != null && this.ebs == blockSize;
			if (!flag)
			{
				this.u();
				this.ebs = blockSize;
				this.ebq = new byte[(long)((ulong)this.ebs)];
			}
			this.lastSafePosition = this.ebs - keepSizeAfter;
		}

		public void L(Stream stream)
		{
			this.inputStream = stream;
		}

		public void D()
		{
			this.inputStream = null;
		}

		public void s()
		{
			this.V = 0U;
			this.ebt = 0U;
			this.I = 0U;
			this.streamEndReached = false;
			this.j();
		}

		public void x()
		{
			this.ebt += 1U;
			bool flag = this.ebt <= this.posLimit;
			if (!flag)
			{
				uint position = this.V + this.ebt;
				bool flag2 = position > this.lastSafePosition;
				if (flag2)
				{
					this.e();
				}
				this.j();
			}
		}

		public byte u(int index)
		{
			return this.ebq[this.V + this.ebt + index];
		}

		public uint B(int index, uint distance, uint limit)
		{
			bool flag = this.streamEndReached;
			if (flag)
			{
				flag = this.ebt + index + limit > this.I;
				if (flag)
				{
					limit = this.I - (uint)(this.ebt + index);
				}
			}
			distance += 1U;
			uint start = this.V + this.ebt + (uint)index;
			uint length = 0U;
			while (length < limit && this.ebq[start + length] == this.ebq[start + length - distance])
			{
				length += 1U;
			}
			return length;
		}

		public uint n()
		{
			return this.I - this.ebt;
		}

		public void s(int subValue)
		{
			this.V += (uint)subValue;
			this.posLimit -= (uint)subValue;
			this.ebt -= (uint)subValue;
			this.I -= (uint)subValue;
		}

		public uint V;

		public uint ebs;

		public uint ebt;

		public uint I;

		public byte[] ebq = null;

		private Stream inputStream;

		private uint posLimit;

		private bool streamEndReached;

		private uint lastSafePosition;

		private uint keepSizeBefore;

		private uint keepSizeAfter;
	}
}
