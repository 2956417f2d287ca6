/*
 * Passes stored bytes through unchanged, with an optional checksum over every byte read through
 * wQ.
 */
using System.Runtime.CompilerServices;
using ruo200z;
namespace ruo200u
{
internal sealed class Yni : WOF
{
	internal WOF v;
	internal YKa w;
	internal int x;
	public Yni(WOF input, int crc, bool verify) : base()
	{
		this.v = input;
		if (verify)
		{
			this.w = new YKa();
			this.x = crc;
		}
	}
	
	public override int gw()
	{
		throw new System.IO.IOException("Method not supported");
	}
	
	public override int gU()
	{
		throw new System.IO.IOException("Method not supported");
	}
	
	public override long rI(long count)
	{
		return this.v.rI(count);
	}
	
	public override int wQ(byte[] buffer, int offset, int count)
	{
		int read = this.v.wQ(buffer, offset, count);
		if (this.w != null)
		{
			this.w.UV(buffer, offset, read);
		}
		return read;
	}
	
	public override void gs()
	{
		this.v.gs();
		// Checked only on close; casting through uint turns a negative stored CRC such as -1 into
		// 4294967295 before comparing it with w.gr().
		if (this.w != null && (long) (uint) this.x != this.w.gr())
		{
			throw new ruiw377u.YKM(127, "The CRC checksum is incorrect.");
		}
	}
}
}
