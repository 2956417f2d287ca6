/*
 * Buffers decoded bytes in a circular window and writes them to a stream. PutByte and CopyMatch
 * append, GetByte reads back by distance, and Flush writes the unwritten bytes, wrapping pos to 0
 * at the end.
 */
namespace DataProviders {
internal sealed class OutWindow
{
	private uint pos = 0u;
	
	private uint streamPos;
	
	private System.IO.Stream stream;
	
	public void SetBufferSize(uint size)
	{
        if (this.windowSize != size)
		{
			this.buffer = new byte[size];
		}
		this.windowSize = size;
		this.pos = 0u;
		this.streamPos = 0u;
	}
	
	
	public void Init(System.IO.Stream stream, bool solid)
	{
		this.ReleaseStream();
		this.stream = stream;
		// A solid Init keeps the window contents, so later matches may reach into earlier data.
		if (!solid)
		{
			this.streamPos = 0u;
			this.pos = 0u;
			this.TotalPos = 0u;
		}
	}
	public void ReleaseStream()
	{
		this.Flush();
		this.stream = null;
	}
	
	public void Flush()
	{
		uint size = this.pos - this.streamPos;
		if (size == 0u)
		{
			return;
		}
		this.stream.Write(this.buffer, (int)this.streamPos, (int)size);
		if (this.pos >= this.windowSize)
		{
			this.pos = 0u;
		}
		this.streamPos = this.pos;
	}
	
	public void CopyMatch(uint distance, uint length)
	{
		// Distances arrive minus one, and underflow wraps as uint before being corrected: window
		// 16, pos 2, distance 4 gives 2 - 4 - 1, then plus 16 = 13. Copying byte by byte lets an
		// overlapping match repeat bytes it just wrote.
		uint source = this.pos - distance - 1u;
		if (source >= this.windowSize)
		{
			source += this.windowSize;
		}
		while (length != 0u)
		{
			if (source >= this.windowSize)
			{
				source = 0u;
			}
			this.buffer[this.pos++] = this.buffer[source++];
			if (this.pos >= this.windowSize)
			{
				this.Flush();
			}
			length -= 1u;
		}
	}
	
	public void PutByte(byte value)
	{
		this.buffer[this.pos++] = value;
		if (this.pos >= this.windowSize)
		{
			this.Flush();
		}
	}
	
	public byte GetByte(uint distance)
	{
		uint index = this.pos - distance - 1u;
		if (index >= this.windowSize)
		{
			index += this.windowSize;
		}
		return this.buffer[index];
	}
	
	private byte[] buffer = null;
	
	private uint windowSize = 0u;
	
	public uint TotalPos = 0u;
}
}
