/*
 * Compresses one input stream with LzmaEncoderEngine, using a dictionary size and a fast-byte
 * count derived from level. It then records the engine's properties so GetProperties can return
 * them; before Code has run, GetProperties returns an empty array.
 */
using System.IO;

namespace ConnectionProperties
{
internal sealed class LzmaEncoder: Coder {
	private ByteStream inStream;
	private ByteStream outStream;
	private byte[] properties = null;
	private int level = 1;

	public LzmaEncoder(): base(196865L) {
	}

	public override byte[] GetProperties() {
		byte[] result;
		if (properties != null) {
			result = properties;
		}
		else {
			result = new byte[0];
		}

		return result;
	}

	public void SetLevel(int value) {
		level = value;
	}

	/// <summary>
	/// Sets the stream that Code reads from, so it must be called before Code.
	/// </summary>
	public override void SetInStream(int index, global::CoderInfo stream) {
		base.SetInStream(index, stream);
		inStream = stream.GetReadStream();
	}

	public override void SetOutStream(int index, IOutStreamInfo stream) {
		base.SetOutStream(index, stream);
		outStream = stream.GetWriteStream();
	}

	public override void Code() {
		long inSize = GetInStreamInfo(0).GetSize();
		long outSize = GetOutStreamInfo(0).GetSize();
		if (outSize == 0L) {
			outSize = -1L;
		}

		try {
			LzmaEncoderEngine encoder = new LzmaEncoderEngine();
			ConfigureEncoder(encoder);
			encoder.Z(inStream, outStream, inSize, outSize, null);
			try {
				MemoryOutputSink sink = new MemoryOutputSink();
				encoder.TP(sink);
				properties = sink.Q();
			}
			catch (System.IO.IOException e) {
				throw new EdiException(e);
			}
		}
		catch (IOException e) {
			throw new EdiException(e);
		}
	}

	private void ConfigureEncoder(LzmaEncoderEngine encoder) {
		int dictionarySize = 131072;
		int fastBytes = 32;

		// Example: level 3 gives a 16777216-byte dictionary with 32 fast bytes. Level 0 or below
		// behaves like level 1 (262144), and any level above 4 gets 67108864 with 64 fast bytes.
		if (level <= 1) {
			dictionarySize = 262144;
		}
		else if (level == 2) {
			dictionarySize = 1048576;
		}
		else if (level == 3) {
			dictionarySize = 16777216;
		}
		else if (level == 4) {
			dictionarySize = 33554432;
			fastBytes = 64;
		}
		else {
			dictionarySize = 67108864;
			fastBytes = 64;
		}

		encoder.fK(new EncoderPropId[2] { EncoderPropId.DictionarySize, EncoderPropId.NumFastBytes }, new object[2] { dictionarySize, fastBytes });
	}
}
}
