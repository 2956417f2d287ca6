/*
 * Emits a compressed CMS structure as a readable stream. The constructor encodes a ContentInfo
 * template once and cuts it into prefix and suffix bytes. FillBuffer then produces, one step per
 * call, the prefix, an optional chunk built from the content type, one chunk per source read
 * passed through the compressor field, and finally the suffix. Each compressor output is wrapped
 * in its own OCTET STRING header. ReadByte and Read share buffer, position and length, and call
 * FillBuffer whenever the buffer is used up; a length of -1 marks the end.
 */
using System;

namespace QueryRewriting
{
	internal sealed class CompressedDataStream : CmsContent
	{
		/// <summary>
		/// Count of valid bytes in buffer. It is -1 once the stream has ended, and 0 when a step
		/// produced nothing and FillBuffer must run again.
		/// </summary>
		private int length;

		private CmsContent source = null;

		private byte[] buffer = new byte[0];

		private int position = 0;

		private byte[] prefix = null;

		private byte[] suffix = null;

		/// <summary>
		/// Step of the output sequence: 0 prefix, 1 content type, 2 source chunks, 3 suffix, 4 end.
		/// </summary>
		private int state = 0;

		private string contentType = "";

		private GXj compressor = null;

		private IStreamWriter3 logger = null;

		internal CompressedDataStream(CmsContent input, string contentType, IStreamWriter3 logger)
		{
			this.source = input;
			this.contentType = contentType;
			this.logger = logger;
			dbc compressedData = new dbc();
			compressedData.ifj.U.H = "1.2.840.113549.1.9.16.3.8";
			compressedData.ifj.D.k(false);
			compressedData.d.F.H = new OctetStringValue();
			compressedData.d.K.H = "1.2.840.113549.1.7.1";
			ContentInfo contentInfo = new ContentInfo();
			contentInfo.F.H = compressedData;
			contentInfo.K.H = "1.2.840.113549.1.9.16.1.9";
			EncodedOutput encoded = contentInfo.J();
			// The template is encoded with an empty octet string and split at offset encoded.i.
			// Everything FillBuffer streams between the prefix and the suffix lands at that point.
			this.prefix = StringHelper2.W(encoded.W, 0, encoded.i);
			this.suffix = StringHelper2.W(encoded.W, encoded.i, encoded.W.Length - encoded.i);
			this.compressor = new GXj();
		}

		public override int ReadByte()
		{
			// This loops instead of filling once because a step can yield zero bytes, for example
			// when the compressor returns an empty array.
			while (this.position >= this.length)
			{
				this.FillBuffer();
				if (this.length < 0)
				{
					return -1;
				}
			}
			return this.buffer[this.position++] & 255;
		}

		public override int Read(byte[] b)
		{
			return this.Read(b, 0, b.Length);
		}

		public override int Read(byte[] b, int off, int len)
		{
			int num = 0;
			while (num < len)
			{
				if (this.position >= this.length)
				{
					this.FillBuffer();
				}
				if (this.length < 0)
				{
					break;
				}
				int count = System.Math.Min(len - num, this.length - this.position);
				System.Array.Copy(this.buffer, this.position, b, off + num, count);
				num += count;
				this.position += count;
			}
			return num;
		}

		public override int Available()
		{
			// After the end, length is -1, so the sum can go negative; Max clamps it to 0.
			int val = this.length - this.position + this.source.Available();
			return System.Math.Max(0, val);
		}

		public override void Close()
		{
			this.source.Close();
		}

		private void FillBuffer()
		{
			this.length = (this.position = 0);
			switch (this.state)
			{
			case 0:
				this.buffer = StringHelper2.l(this.prefix);
				this.length = this.buffer.Length;
				if (this.contentType.Length > 0)
				{
					this.state = 1;
				}
				else
				{
					this.state = 2;
				}
				break;
			case 1:
			{
				this.state = 2;
				byte[] array = this.compressor.I(StringHelper2.aG(this.contentType));
				if (array.Length > 0)
				{
					// The six spare bytes cover the largest header WriteOctetStringHeader writes:
					// the tag, the length-of-length byte and up to four length bytes.
					this.buffer = new byte[array.Length + 6];
					int headerLength = CompressedDataStream.WriteOctetStringHeader(this.buffer, array.Length);
					System.Array.Copy(array, 0, this.buffer, headerLength, array.Length);
					this.length = array.Length + headerLength;
				}
				break;
			}
			case 2:
			{
				byte[] chunk = new byte[65536];
				int read = this.source.Read(chunk);
				byte[] array = null;
				if (read > 0)
				{
					array = this.compressor.D(chunk, 0, read);
				}
				else
				{
					// An empty read ends the input. The compressor's closing output is emitted
					// here, and the next step is the suffix.
					array = this.compressor.D();
					this.state = 3;
				}
				if (array.Length > 0)
				{
					this.buffer = new byte[array.Length + 6];
					int headerLength = CompressedDataStream.WriteOctetStringHeader(this.buffer, array.Length);
					System.Array.Copy(array, 0, this.buffer, headerLength, array.Length);
					this.length = array.Length + headerLength;
				}
				break;
			}
			case 3:
				this.buffer = StringHelper2.l(this.suffix);
				this.length = this.buffer.Length;
				this.state = 4;
				break;
			case 4:
				this.buffer = new byte[0];
				this.length = -1;
				CompressedDataStream.Log(this.logger, 1, "Compression complete", "INFO");
				break;
			}
		}

		/// <summary>
		/// Writes an OCTET STRING tag (4) and a DER length, and returns the header size. For
		/// example, len 300 (0x012C) gives 04 82 01 2C and returns 4, while len 100 gives 04 64 and
		/// returns 2.
		/// </summary>
		private static int WriteOctetStringHeader(byte[] pkcs, int len)
		{
			int num = 0;
			pkcs[num++] = 4;
			if (len < 128)
			{
				pkcs[num++] = (byte)len;
			}
			else
			{
				int byteCount = 0;
				for (int i = 0; i < 4; i++)
				{
					if (len >> 8 * i != 0)
					{
						byteCount = i + 1;
					}
				}
				pkcs[num++] = (byte)(byteCount | 128);
				int remaining = byteCount;
				while (remaining > 0)
				{
					pkcs[num++] = (byte)(len >> 8 * remaining - 8 & 255);
					remaining--;
				}
			}
			return num;
		}

		private static void Log(IStreamWriter3 ds, int num, string dat, string lvt)
		{
			if (ds != null && ds.GetStreamPosition() >= num && ds.IsStreamOpen())
			{
				ds.WriteStreamTriple(num, dat, lvt);
			}
		}
	}
}
