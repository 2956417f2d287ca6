/*
 * Decodes one LZMA input stream into one output stream, and feeds the stored coder properties to
 * LzmaDecoderEngine when they are present. The streams come from SetInStream and SetOutStream, so
 * both must be called before Code.
 */
using System.IO;

namespace ConnectionProperties
{
internal sealed class LzmaDecoder: Coder {
	private ByteStream inStream;
	private ByteStream outStream;
	private byte[] properties;

	public LzmaDecoder(): base(196865L) {
	}

	public override void Code() {
		// Both sizes come from the stream infos in slot 0 and are passed to the engine unchanged.
		long inSize = GetInStreamInfo(0).GetSize();
		long outSize = GetOutStreamInfo(0).GetSize();

		try {
			LzmaDecoderEngine decoder = new LzmaDecoderEngine();
			bool hasProperties = (properties != null && properties.Length > 0);
			if (hasProperties) {
				decoder.Tv(properties);
			}
			decoder.Z(inStream, outStream, inSize, outSize, null);
		}
		catch (IOException e) {
			throw new EdiException(e);
		}
	}

	public override void SetProperties(byte[] value) {
		properties = value;
	}

	public override void SetInStream(int index, global::CoderInfo stream) {
		base.SetInStream(index, stream);
		inStream = stream.GetReadStream();
	}

	public override void SetOutStream(int index, IOutStreamInfo stream) {
		base.SetOutStream(index, stream);
		outStream = stream.GetWriteStream();
	}
}
}
