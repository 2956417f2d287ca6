/*
 * Takes message content in pieces, strips a MIME header block, base64-decodes when needed, and
 * feeds the bytes to a CmsDocument parser, keeping whatever the parser has not consumed for the
 * next call. Data given to BufferChunk is collected in a 64 KiB buffer and inflated in batches.
 * The inflated bytes go to the OutputSink through one of two write methods chosen at construction.
 * Finish drains leftover header data, flushes the inflater, and throws when document.C is false.
 */
using System;

namespace ConnectionProperties;

internal sealed class ContentDecoder : IContentDecoder2
{
	private OutputSink output = null;

	private CmsDocument document = null;

	private byte[] remainder = new byte[0];

	private int bufferedCount = 0;

	private byte[] chunkBuffer = new byte[65536];

	private InflateBuffer inflater = new InflateBuffer();

	private New base64Decoder = null;

	private MimeHeaderParser headerParser = new MimeHeaderParser();

	private bool useAlternateWrite = false;

	internal ContentDecoder(OutputSink sink, string headers, bool alternateWrite)
	{
		output = sink;
		useAlternateWrite = alternateWrite;
		document = new CmsDocument(this);
		// Headers are lowercased with the invariant culture so the base64 check ignores case. The
		// header parser can also turn base64 decoding on later.
		headers = headers.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		if (headers.Contains("content-transfer-encoding: base64"))
		{
			base64Decoder = new New();
		}
	}

	public int WriteDecoded(byte[] data, int offset, int count)
	{
		int result;
		try
		{
			if (headerParser.G(data, offset, count))
			{
				data = headerParser.G();
				offset = headerParser.u();
				count = headerParser.y();
				if (count == 0)
				{
					result = 0;
					return result;
				}
				if (base64Decoder == null && headerParser.C())
				{
					base64Decoder = new New();
				}
			}
			if (base64Decoder != null)
			{
				data = base64Decoder.G(data, offset, count);
				offset = 0;
				count = data.Length;
			}
			// Unconsumed bytes from the previous call are placed before the new data. Whatever bO
			// does not consume is kept as the next remainder.
			byte[] array = new byte[remainder.Length + count];
			ArrayUtil.xL(remainder, 0, array, 0, remainder.Length);
			ArrayUtil.xL(data, offset, array, remainder.Length, count);
			int consumed = document.bO(array, 0);
			remainder = new byte[array.Length - consumed];
			ArrayUtil.xL(array, consumed, remainder, 0, array.Length - consumed);
			result = consumed;
		}
		catch (Exception ex)
		{
			// Error 447 is kept as a missing-data error; every other failure is reported as 10501.
			if (ex is EdiException && ((EdiException)ex).G() == 447)
			{
				throw new SmimeParseException(ex, 447, "Missing data.");
			}
			throw new SmimeParseException(ex, 10501, "Decompression failed.");
		}
		return result;
	}

	public void BufferChunk(byte[] data, int offset, int count)
	{
		// When the new data would fill the 64 KiB buffer, the buffered and new bytes are joined
		// and inflated without flushing. Otherwise the new data is appended to the buffer.
		if (bufferedCount + count >= chunkBuffer.Length)
		{
			byte[] array = new byte[bufferedCount + count];
			ArrayUtil.xL(chunkBuffer, 0, array, 0, bufferedCount);
			ArrayUtil.xL(data, offset, array, bufferedCount, count);
			Inflate(array, 0, array.Length, flush: false);
			bufferedCount = 0;
		}
		else
		{
			ArrayUtil.xL(data, offset, chunkBuffer, bufferedCount, count);
			bufferedCount += count;
		}
	}

	private void Inflate(byte[] data, int offset, int count, bool flush)
	{
		inflater.i(data, offset, count);
		byte[] inflated = new byte[65536];
		byte[] held = null;
		int heldLength = 0;
		int read;
		// Each output chunk is held back one iteration so the last one can carry the flush flag. A
		// new array is allocated each time because the held chunk still refers to the old one.
		while ((read = inflater.m(inflated, 0, inflated.Length)) > 0)
		{
			if (held != null)
			{
				Emit(held, heldLength, false);
			}
			held = inflated;
			heldLength = read;
			inflated = new byte[65536];
		}
		// When flush is set and nothing was inflated, an empty write with the flush flag is still
		// made.
		if (held != null || flush)
		{
			Emit(held ?? inflated, heldLength, flush);
		}
	}

	private void Emit(byte[] data, int length, bool flush)
	{
		if (useAlternateWrite)
		{
			output.sM(data, 0, length, flush);
		}
		else
		{
			output.sx(data, 0, length, flush);
		}
	}

	public void Finish()
	{
		byte[] array = headerParser.t();
		if (array != null)
		{
			WriteDecoded(array, 0, array.Length);
		}
		if (bufferedCount > 0)
		{
			Inflate(chunkBuffer, 0, bufferedCount, flush: true);
		}
		else
		{
			Emit(new byte[0], 0, true);
		}
		// Raises 447 when the document is not complete after all data has been passed on.
		if (!document.C)
		{
			throw new SmimeParseException(447, "No more data.");
		}
		inflater.k();
	}
}
