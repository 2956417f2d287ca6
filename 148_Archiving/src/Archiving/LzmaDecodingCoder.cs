/*
 * Decodes one LZMA input stream into one output stream. The read and write streams are captured
 * when the source and sink are attached. Code then passes the source and sink sizes plus any
 * property bytes to LzmaDecoder and wraps IOException as ProtocolException.
 */
using System.IO;

namespace Archiving {
	internal sealed class LzmaDecodingCoder : Coder {
		private DataStream inputStream;

		private DataStream outputStream;

		private byte[] properties;

		public LzmaDecodingCoder() : base(196865L) { }

		public override void Code() {
			long num = GetInputStream(0).GetSize();
			long num2 = GetOutputFolder(0).GetSize();
			try {
				LzmaDecoder decoder = new LzmaDecoder();
				// Null or empty properties skip SetDecoderProperties.
				if ((properties != null) && (properties.Length > 0)) {
					decoder.SetDecoderProperties(properties);
				}
				decoder.Code(inputStream, outputStream, num, num2, null);
			}
			catch (IOException ex) {
				throw new ProtocolException(ex);
			}
		}

		public override void SetProperties(byte[] properties) {
			this.properties = properties;
		}

		public override void SetInputStream(int index, IStreamSource src) {
			base.SetInputStream(index, src);
			inputStream = src.GetReadStream();
		}

		public override void SetOutputStream(int index, IStreamSink streamSize) {
			base.SetOutputStream(index, streamSize);
			outputStream = streamSize.GetWriteStream();
		}
	}
}
