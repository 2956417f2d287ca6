/*
 * Accumulates bytes in a growable buffer. p and X pass data to M, which reserves room through
 * EnsureCapacity and then advances length. Q hands back a new array of exactly length bytes. The
 * buffer starts at 256 bytes.
 */
namespace reo150g
{
	using System;

	sealed class Por
	{
		internal Por()
		{
			buffer = new byte[256];
			mark = -1;
		}

		internal Por p(byte [] d) 
		{
			return this.M(d, 0, d.Length);
		}

		internal Por M(byte [] d, int start, int end) 
		{
			if (d != null) 
      {
        int count = end - start;
				EnsureCapacity(count);
				Ptr.l(d, start, buffer, length, count);
				length += count;
			}
			return this;
		}

		internal Por X(int d) 
		{
			return p(Poc.p(d));
		}

		private void EnsureCapacity(int extra) 
		{				
			int required = length + extra;
			if (buffer.Length < required) 
			{
				// Growth leaves a quarter extra. For example, length 250 plus 20 needs 270, so the
				// new array holds 337 bytes.
				byte[] grown = new byte [required + required / 4];
				Ptr.l(buffer, 0, grown, 0, length);
				buffer = grown;
				if (collectOnGrow) 
				{
					GC.Collect();
				}
			}
		}

		internal byte[] Q()
		{
			byte[] result = new byte[length];
			Ptr.l(buffer, 0, result, 0, length);
			return result;
		}
		
		byte[] buffer;
		int length;
		string webName = Poc.M().WebName;
		int mark;
		bool collectOnGrow = false;
	}
}
