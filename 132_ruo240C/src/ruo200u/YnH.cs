/*
 * Gives a bounded read view over a YnY, from C up to the exclusive end y; reads and skips move C
 * forward and stop at y.
 */
using System.Runtime.CompilerServices;
using ruo200z;
namespace ruo200u
{
internal sealed class YnH : WOF
{
	internal YnY t;
	internal long C;
	internal long y;
	public YnH(YnY file, long start, long length) : base()
	{
		this.t = file;
		this.C = start;
		this.y = start + length;
	}
	
	public override int gw()
	{
		return (int) (this.y - this.C);
	}
	
	public override int gU()
	{
		if (this.C == this.y)
		{
			return -1;
		}
		// Seeks before every read because YnR gives this same YnY to every view and also reads it
		// itself, so its position may have moved.
		this.t.S(this.C++);
		return this.t.N() & 255;
	}
	
	public override int wQ(byte[] buffer, int offset, int count)
	{
		if (count > this.y - this.C)
		{
			count = (int) (this.y - this.C);
			if (count == 0)
			{
				return -1;
			}
		}
		this.t.S(this.C);
		int read = this.t.K(buffer, offset, count);
		if (read > 0)
		{
			this.C += (long) read;
		}
		return read;
	}
	
	public override long rI(long count)
	{
		if (count < 0L)
		{
			return 0L;
		}
		if (count > this.y - this.C)
		{
			count = this.y - this.C;
		}
		this.C += count;
		return count;
	}
}
}
