/*
 * Encodes one input stream with LZMA at a level set before Code. Code configures dictionary size
 * and fast bytes from the level, runs the encoder, then captures the coder properties it wrote.
 * GetProperties therefore returns an empty array until Code has completed.
 */
using System.IO;

namespace Archiving {
	internal sealed class LzmaEncodingCoder : Coder {
		private DataStream inputStream;

		private DataStream outputStream;

		private byte[] properties = null;

		private int level = 1;

		public LzmaEncodingCoder() : base(196865L) { }

		public override byte[] GetProperties() {
			if (properties != null) {
				return properties;
			}
			return new byte[0];
		}

		public void SetLevel(int level) {
			this.level = level;
		}

		public override void SetInputStream(int index, IStreamSource src) {
			base.SetInputStream(index, src);
			inputStream = src.GetReadStream();
		}

		public override void SetOutputStream(int index, IStreamSink streamSize) {
			base.SetOutputStream(index, streamSize);
			outputStream = streamSize.GetWriteStream();
		}

		public override void Code() {
			long num = GetInputStream(0).GetSize();
			long num2 = GetOutputFolder(0).GetSize();
			// A sink size of 0 is passed to the encoder as -1 instead.
			if (num2 == 0) {
				num2 = -1L;
			}
			try {
				LzmaEncoder encoder = new LzmaEncoder();
				ConfigureEncoder(encoder);
				encoder.Code(inputStream, outputStream, num, num2, null);
				try {
					MemoryOutputStream memoryStream = new MemoryOutputStream();
					encoder.WriteCoderProperties(memoryStream);
					properties = memoryStream.ToArray();
				}
				catch (IOException ex) {
					throw new ProtocolException(ex);
				}
			}
			catch (IOException ex) {
				throw new ProtocolException(ex);
			}
		}

		/// <summary>
		/// Level 1 or less gives a dictionary of 262144 with 32 fast bytes, 2 gives 1048576, 3
		/// gives 16777216, 4 gives 33554432 with 64, and anything above 4 gives 67108864 with 64.
		/// For example, level 3 yields a 16 MiB dictionary and 32 fast bytes.
		/// </summary>
		private void ConfigureEncoder(LzmaEncoder encoder) {
			int dictionarySize = 131072;
			int num = 32;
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
				num = 64;
			}
			else {
				dictionarySize = 67108864;
				num = 64;
			}
			encoder.SetCoderProperties(new CoderPropId[] { CoderPropId.DictionarySize, CoderPropId.NumFastBytes }, new object[] { dictionarySize, num });
		}
	}
}
