/*
 * Spreads written bytes across a queue of CompressedChunkSink objects, each fed by its own hmZ.
 * Data collects in buffer and goes to the current hmZ only when flushing is allowed and more than
 * 65536 bytes wait. A sink that already held chunkLimit bytes is closed and replaced. Sinks are
 * queued as they are created, so NextChunk returns them oldest first, including the one still
 * being filled.
 */
using System.Collections;
using System.Collections.Generic;
namespace owo220a
{
internal class CompressedChunkWriter
{
	private int chunkLimit;
	private int chunkCount;
	private hmZ compressor;
	private dG logger;
	private CompressedChunkSink currentSink;
	private Um buffer;
	private Queue<CompressedChunkSink> sinks;
	public CompressedChunkWriter(int chunkLimit, dG logger)
	{
		chunkCount = 0;
		this.chunkLimit = chunkLimit;
		this.logger = logger;
		buffer = new Um();
		sinks = new Queue<CompressedChunkSink>();
		currentSink = this.NewSink();
		this.compressor = new hmZ((GdI)currentSink);
		this.compressor.x(4);
		this.compressor.o(2);
	}
	public void Write(byte[] data, bool allowFlush)
	{
		buffer.U(data);
		int sinkLength;
		bool skip;
		skip = !allowFlush;
		if (!skip)
		{
			skip = buffer.s() <= 65536;
			if (!skip)
			{
				// The length is read before this write, so rotation happens on the call after a
				// sink reaches chunkLimit. For example, a limit of 1000 with 900 bytes stored
				// keeps this write in the same sink.
				sinkLength = currentSink.Length();
				this.compressor.q(buffer.I(), 0, buffer.s());
				skip = sinkLength >= chunkLimit;
				if (!skip)
				{
					this.compressor.F(false);
				}
				else
				{
					this.compressor.F(true);
					this.compressor.D();
					currentSink = this.NewSink();
					this.compressor = new hmZ((GdI)currentSink);
					this.compressor.x(4);
					this.compressor.o(2);
					this.compressor.v(currentSink);
				}
				buffer.D();
			}
		}
	}
	public Um NextChunk()
	{
		CompressedChunkSink sink;
		Um result;
		bool available;
		available = !(sinks.Count == 0);
		if (!available)
		{
			result = null;
		}
		else
		{
			sink = sinks.Dequeue();
			result = sink.Output();
		}
		return result;
	}
	public void Flush()
	{
		bool empty;
		empty = buffer.s() <= 0;
		if (!empty)
		{
			this.compressor.q(buffer.I(), 0, buffer.s());
		}
		this.compressor.F(true);
		this.compressor.D();
		buffer.D();
	}
	public int ChunkCount()
	{
		int result;
		result = chunkCount;
		return result;
	}
	private CompressedChunkSink NewSink()
	{
		chunkCount++;
		CompressedChunkSink sink;
		sink = new CompressedChunkSink(logger);
		sinks.Enqueue(sink);
		CompressedChunkSink result;
		result = sink;
		return result;
	}
}
}
