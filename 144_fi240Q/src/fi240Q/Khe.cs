/*
 * Adapts a KOO object to streams in both directions, and handles OpenPGP string-to-key (S2K)
 * specifiers and Radix 64 output. Khe wraps the read-only Khs. Khs pulls chunks through data.MUN
 * into a 128 KB buffer. KhN wraps the write-only KhY, which gathers writes in an IGF and passes
 * them to data.MUZ once 128 KB builds up, and again on Flush and Close. KhL parses, writes,
 * describes and applies an S2K specifier. Khx reads bytes from another CLY and returns them as
 * Base64 text with line breaks and end padding.
 */
using System;
using System.IO;

namespace fi240Q
{
	internal sealed class Khe
		: CLY
	{
		public Khe(
			KOO	data)
			: base(new Khs(data))
		{
		}
	}

	internal sealed class Khs
		: Stream
	{
		/// <summary>
		/// Caps how many bytes one FillBuffer call copies into buf.
		/// </summary>
		private const int bufSize = 128 * 1024;

		/// <summary>
		/// Bytes from pos up to len are buffered and not yet returned; pos &gt;= len means the
		/// buffer is empty.
		/// </summary>
		private byte[] buf = new byte[bufSize];
		private int len = 0;
		private int pos = 0;

		private KOO data;
		private IGF bfr = new IGF();

		internal Khs(KOO data)
		{
			this.len = 0;
			this.pos = 0;
			this.data = data;
		}

		/// <summary>
		/// Returns the next byte as 0 to 255, or -1 when a refill yields nothing. The 0xff mask
		/// keeps bytes above 127 from turning negative.
		/// </summary>
		public int B()
		{
			int c = -1;
			if (pos >= len)
			{
				FillBuffer();
				if (len == 0)
					return c;
			}
			return buf[pos++] & 0xff;
		}

		public override int Read(
			byte[]	buffer,
			int		offset,
			int		count)
		{
			// The first byte is read separately so an exhausted source gives 0 before the
			// caller's buffer is touched.
			int c = B();
			if (c == -1)
				return 0;

			buffer[offset] = (byte) c;
			int readCount = 1;
			--count;

			while (count > 0)
			{
				if (pos >= len)
				{
					FillBuffer();
					if (len == 0)
						break;
				}

				// Copies the smaller of what the caller still wants and what is buffered. For
				// example, with 9 wanted and 3 buffered it copies 3, then refills.
				int i = (count < (len - pos)) ? count : (len - pos);
				KhA.s(this.buf, this.pos, buffer, readCount + offset, i);
				count -= i;
				pos += i;
				readCount += i;
			}

			return readCount;
		}

		/// <summary>
		/// Always 0, so Length reports 0 whatever data remains.
		/// </summary>
		public int F()
		{
			int remaining = 0;
			return remaining;
		}

		public override void Flush()
		{
			throw new IUF(
				508,
				"Not implemented");
		}

		public override long Seek(
			long		offset,
			SeekOrigin	origin)
		{
			throw new IUF(
				508,
				"Not implemented");
		}

		public override void SetLength(
			long	value)
		{
			throw new IUF(
				508,
				"Not implemented");
		}

		public override void Write(
			byte[]	buffer,
			int		offset,
			int		count)
		{
			throw new IUF(
				508,
				"Not implemented");
		}

		public override bool CanRead
		{
			get
			{
				bool canRead = true;
				return canRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool canSeek = false;
				return canSeek;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool canWrite = false;
				return canWrite;
			}
		}

		public override long Length
		{
			get
			{
				long length = F();
				return length;
			}
		}

		public override long Position
		{
			get
			{
				long position = 0;
				return position;
			}
			set
			{
			}
		}

		/// <summary>
		/// Called only once pos has reached len, so resetting both loses no bytes. data.MUN is
		/// asked only when bfr is empty. If bfr is still empty afterwards, len stays 0, which B and
		/// Read treat as the end of data.
		/// </summary>
		internal void FillBuffer()
		{
			pos = 0;
			len = 0;
			if (bfr.y() <= 0)
			{
				data.MUN(bfr); // Get more data
			}
			if (bfr.y() > 0)
			{
				len = bfr.y();
				if (len > bufSize)
				{
					len = bufSize;
				}

				KhA.s(bfr.p(), 0, buf, 0, len);
				bfr.FG(len);
			}
		}
	}

	internal sealed class KhN
		: CLY
	{
		public KhN(
			KOO	data)
			: base(new KhY(data))
		{
		}
	}

	internal sealed class KhY
		: Stream
	{
		/// <summary>
		/// Threshold at which buffered writes are handed to data.MUZ.
		/// </summary>
		private const int bufSize = 128 * 1024;

		private KOO data;
		private IGF bfr = new IGF();

		internal KhY(KOO data)
		{
			this.data = data;
		}

		/// <summary>
		/// Bytes collect in bfr until it holds at least bufSize, and then the whole content goes
		/// out in one call. For example, a 100 KB write followed by a 50 KB write passes about 150
		/// KB at once.
		/// </summary>
		public override void Write(
			byte[]	buffer,
			int		offset,
			int		count)
		{
			bfr.s(KWe.B(buffer, offset, count), count);

			if (bfr.y() >= (bufSize))
			{
				data.MUZ(this.bfr);  // Write to output stream
				this.bfr.v();
			}
		}

		public override void Flush()
		{
			if (this.bfr.y() > 0)
			{
				data.MUZ(this.bfr);  // Write to output stream
				this.bfr.v();
			}
		}

		/// <summary>
		/// After Flush, bfr is reset with v and passed to MUZ once more, so MUZ gets a call even
		/// when Flush sent nothing.
		/// </summary>
		public override void Close()
		{
			Flush ();
			this.bfr.v ();
			data.MUZ(bfr);
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new IUF(508, "Not implemented");
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new IUF(508, "Not implemented");
		}

		public override void SetLength(long value)
		{
			throw new IUF(508, "Not implemented");
		}

		public override bool CanRead
		{
			get
			{
				bool canRead = false;
				return canRead;
			}
		}

		public override bool CanSeek
		{
			get
			{
				bool canSeek = false;
				return canSeek;
			}
		}

		public override bool CanWrite
		{
			get
			{
				bool canWrite = true;
				return canWrite;
			}
		}

		public override long Length
		{
			get
			{
				long length = 0;
				return length;
			}
		}

		public override long Position
		{
			get
			{
				long position = 0;
				return position;
			}
			set
			{
			}
		}
	}

	/// <summary>
	/// Holds the S2K type (0 simple, 1 salted, 3 iterated and salted, 101 GNU dummy), a hash id, an
	/// 8-byte salt and the coded iteration count.
	/// </summary>
	internal sealed class KhL
		: Cje
	{
		private int		type;
		private int		hashAlgorithm;
		private int		iterationCount;
		private IGF 	salt = new IGF();
		private IGF		text = new IGF();

		/// <summary>
		/// Defaults to type 3 with hash id 2 and coded count 96, which GetDecodedCount turns into
		/// 65536.
		/// </summary>
		public KhL()
		{
			type = 3;
			this.hashAlgorithm = 2;
			this.iterationCount = 96;
			salt.v();
			KhA.s(salt, 8);
		}

		/// <summary>
		/// Parses from offset and returns the number of bytes consumed: 2 for type 0, 10 for type
		/// 1, 11 for type 3 and 6 for type 101.
		/// </summary>
		public int B(byte[] data, int offset)
		{
			if (data == null || data.Length <= offset)
				throw new IUF(105,
					KhA.PT(
					105));

			int lenRead = 1;
			type = data[offset++] & 0xff;
			// type is masked to 0 to 255, so this test always passes and a hash byte is always
			// read.
			if (type >= 0)
			{
				lenRead = lenRead + 1;
				hashAlgorithm = data[offset++] & 0xff;
			}
			if (type == 101)
			{
				// Needs four more bytes, and they must match what y writes for type 101: "GNU"
				// followed by 1.
				if (offset + 3 >= data.Length || data[offset] != 0x47 || data[offset + 1] != 0x4e || data[offset + 2] != 0x55 || data[offset + 3] != 1)
				{
					throw new IUF(112,
						"Unknown S2K Extension.");
					}
				lenRead = lenRead + 4;
			}
			else
			{
				if (type >= 1)
				{
					lenRead = lenRead + 8;
					salt.g(KWe.B(data, offset, 8), 8);
					offset += 8;
				}

				if (type == 3)
				{
					lenRead = lenRead + 1;
					// Kept in coded form; GetDecodedCount expands it when it is used.
					iterationCount = data[offset] & 0xff;
				}
			}

			return lenRead;
		}

		/// <summary>
		/// Writes the same layout that B reads, field by field and in the same order.
		/// </summary>
		public void y(IGF output)
		{
			output.x((byte)(type & 0xff));

			if (type >= 0)
			{
				output.x((byte)(hashAlgorithm & 0xff));
			}
			if (type == 101)
			{
				output.B("GNU");
				output.x((byte)1);
			}
			else
			{
				if (type >= 1)
				{
					output.s(salt.p(), salt.y());
				}
				if (type == 3)
				{
					output.x((byte)(iterationCount & 0xff));
				}
			}
		}

		public void u(int k, int ht, int c, byte[] ivBytes, int ivOff)
		{
			type = k;
			hashAlgorithm = ht;
			iterationCount = c;
			salt.g(ivBytes, ivOff);
		}

		public bool MUV()
		{
			bool isSerialNo = type == 101;
			return isSerialNo;
		}

		/// <summary>
		/// pBytes is the salt (for types 1 and up) followed by the password. Each round hands dGen
		/// a zero-byte prefix and pBytes, and the rounds go on until min holds at least keyBits
		/// bits.
		/// </summary>
		public void C(
			KWZ	digest,
			string		password,
			int	keyBits)
		{
			IGF pBytes = new IGF();

			if (type >= 1)
			{
				pBytes.Ox(salt);
			}

			KhA.DI(pBytes, password);

			KWZ min = new KWZ();
			int round = 0;
			while (min.D() * 8 < keyBits)
			{
				// The prefix length equals the round number (0 bytes first, then 1, and so on), so
				// each round's dGen input differs.
				byte[] preBytes = new byte[round];
				CQO dGen = KhA.A(this.hashAlgorithm);
				KhA.I(dGen, preBytes, round);
				KhA.I(dGen, pBytes.p(), pBytes.y());
				if (type == 3)
				{
					// Brings the total given to dGen up to the decoded count. For example, with
					// 65536 and a 20-byte pBytes, 20 bytes are given first, then 3275 full copies
					// and a final 16 bytes.
					int compCount = GetDecodedCount();
					compCount = compCount - pBytes.y();
					while (compCount > 0)
					{
						KhA.r(dGen, pBytes.p(), 0, compCount > pBytes.y()? pBytes.y() : compCount);
						compCount = compCount - pBytes.y();
					}
				}
				KhA.r(dGen, CjA.c, 0);
				KhA.A(dGen, min);
				++round;
			}

			// Rounds the bit count up to whole bytes: 128 bits gives 16 bytes and 129 gives 17.
			digest.n(min.j(), (keyBits + 7) / 8);
		}

		/// <summary>
		/// For values below 256: (16 + low nibble) shifted left by (high nibble + 6). For example,
		/// 96 gives 16 &lt;&lt; 12 = 65536. Larger values, which only u can set, are used as they
		/// are.
		/// </summary>
		private int GetDecodedCount()
		{
			int count;
			if (iterationCount < 256)
			{
				count = (16 + (iterationCount & 15)) << ((iterationCount >> 4) + 6);
			}
			else
			{
				count = iterationCount;
			}
			return count;
		}

		/// <summary>
		/// Reuses the text field. Types 101 and unknown return early, without hash, salt or count.
		/// </summary>
		public override string ToString()
		{
			text.v();
			text.A("Type: ");
			string str;
			if (type == 0)
			{
				text.B("Simple S2K");
			}
			else if (type == 1)
			{
				text.B("Salted S2K");
			}			
			else if (type == 3)
			{
				text.B("Iterated and Salted S2K");
			}
			else if (type == 101)
			{
				text.B("GNU dummy S2K");
				str = text.r();
				return str;
			}
			else
			{
				str = "Unknown S2K";
				return str;
			}
			if (type >= 0)
			{
				text.B(", Hash: ");
				text.B(KhA.kh(this.hashAlgorithm));
			}			
			if (type >= 1)
			{
				text.B(", Salt: ");
				KhA.L(salt.p(), salt.y(), text);
			}						
			if (type == 3)
			{
				text.B(", Count: ");
				text.h(this.iterationCount);
				text.B(", real is: ");
				text.h(GetDecodedCount());
			}
			str = text.r();
			return str;
		}

		public void m(KhL other)
		{
			type = other.type;
			this.hashAlgorithm = other.hashAlgorithm;
			this.iterationCount = other.iterationCount;
			salt.Ox(other.salt);
			text.Ox(other.text);
		}
	}

	/// <remarks>Reader producing PGP Radix 64 data.</remarks>
	internal sealed class Khx
		: CLY
	{
		/// <summary>
		/// The standard Base64 alphabet, indexed by 6-bit values 0 to 63.
		/// </summary>
		private static char[] pemMap = new char[64];

		static Khx()
		{
			int n = 0;
			pemMap[n++] = 'A';
			pemMap[n++] = 'B';
			pemMap[n++] = 'C';
			pemMap[n++] = 'D';
			pemMap[n++] = 'E';
			pemMap[n++] = 'F';
			pemMap[n++] = 'G';
			pemMap[n++] = 'H';
			pemMap[n++] = 'I';
			pemMap[n++] = 'J';
			pemMap[n++] = 'K';
			pemMap[n++] = 'L';
			pemMap[n++] = 'M';
			pemMap[n++] = 'N';
			pemMap[n++] = 'O';
			pemMap[n++] = 'P';
			pemMap[n++] = 'Q';
			pemMap[n++] = 'R';
			pemMap[n++] = 'S';
			pemMap[n++] = 'T';
			pemMap[n++] = 'U';
			pemMap[n++] = 'V';
			pemMap[n++] = 'W';
			pemMap[n++] = 'X';
			pemMap[n++] = 'Y';
			pemMap[n++] = 'Z';
			pemMap[n++] = 'a';
			pemMap[n++] = 'b';
			pemMap[n++] = 'c';
			pemMap[n++] = 'd';
			pemMap[n++] = 'e';
			pemMap[n++] = 'f';
			pemMap[n++] = 'g';
			pemMap[n++] = 'h';
			pemMap[n++] = 'i';
			pemMap[n++] = 'j';
			pemMap[n++] = 'k';
			pemMap[n++] = 'l';
			pemMap[n++] = 'm';
			pemMap[n++] = 'n';
			pemMap[n++] = 'o';
			pemMap[n++] = 'p';
			pemMap[n++] = 'q';
			pemMap[n++] = 'r';
			pemMap[n++] = 's';
			pemMap[n++] = 't';
			pemMap[n++] = 'u';
			pemMap[n++] = 'v';
			pemMap[n++] = 'w';
			pemMap[n++] = 'x';
			pemMap[n++] = 'y';
			pemMap[n++] = 'z';
			pemMap[n++] = '0';
			pemMap[n++] = '1';
			pemMap[n++] = '2';
			pemMap[n++] = '3';
			pemMap[n++] = '4';
			pemMap[n++] = '5';
			pemMap[n++] = '6';
			pemMap[n++] = '7';
			pemMap[n++] = '8';
			pemMap[n++] = '9';
			pemMap[n++] = '+';
			pemMap[n++] = '/';
		}

		/// <summary>
		/// Sized for one fill: 192 KB of input becomes 256 KB of text, plus about 6.7 KB of line
		/// breaks and the end padding.
		/// </summary>
		private byte[]	bDec = new byte[64 * 1024 *5]; // 320k buffer
		private int 	limit = 0;
		private int		index = 0;
		/// <summary>
		/// Characters written on the current output line; FillBuffer's local count is a different
		/// value.
		/// </summary>
		private int		count = 0;
		private CLY	source = null;

		/// <summary>
		/// Holds the 0 to 2 source bytes left over from the last fill, to be encoded with the next
		/// one.
		/// </summary>
		private byte[]  backToSchool = new byte[0];
		public Khx(
			CLY	stream)
		{
			source = stream;
		}

		/// <summary>Read up to a maximum number of bytes.</summary>
		public override int Et(byte[] buffer, int offset, int maxLength)
		{
			int c = MJS();
			if (c == -1) return -1;
			buffer[offset] = (byte) c;
			int read = 1;

			try
			{
				while (read < maxLength)
				{
					c = MJS();
					if (c == -1) break;

					buffer[offset + read] = (byte)c;
					++read;
				}
			}
			catch (IOException)
			{
			}

			return read;
		}

		public override int MMt(byte[] buffer)
		{
			int read = Et(buffer, 0, buffer.Length);
			return read;
		}

		public override int MJS()
		{
			int c = -1;
			if (index >= limit)
			{
				// A fill with fewer than 3 bytes encodes nothing but keeps them as leftovers, so
				// it repeats. For example, if a source yields 2 bytes and then ends, the second
				// fill emits 3 characters and one padding byte.
				do FillBuffer(); while (limit == 0 && this.backToSchool.Length > 0);
				if (limit == 0) return c;
			}

			c = bDec[index++];
			return c;
		}

		public override void MJR()
		{
			source.MJR();
		}

		/// <summary>
		/// Leftovers go first, then new source bytes. For example, 7 bytes in total give 2 groups
		/// of 8 characters, and input[6] becomes the next leftover.
		/// </summary>
		private void FillBuffer()
		{
			byte[] input = new byte[64 * 1024 * 3];
			KUK.w(this.backToSchool, 0, input, 0, this.backToSchool.Length);
			int leng = source.Et(input, this.backToSchool.Length, input.Length - this.backToSchool.Length);
			int count = (leng < 0 ? 0 : leng) + this.backToSchool.Length;

			// Reset indices
			limit = 0;
			index = 0;

			int so = count / 3;
			this.backToSchool = new byte[count % 3];
			KUK.w(input, count - this.backToSchool.Length, this.backToSchool, 0, this.backToSchool.Length);

			int n = 0;
			while (n < so)
			{
				int i = n * 3;
				bDec[limit++] = (byte) pemMap[input[i] >> 2 & 0x3f];
				bDec[limit++] = (byte) pemMap[(input[i] << 4 & 0x30) + (input[i + 1] >> 4 & 0xf)];
				bDec[limit++] = (byte) pemMap[(input[i + 1] << 2 & 0x3c) + (input[i + 2] >> 6 & 0x3)];
				bDec[limit++] = (byte) pemMap[input[i + 2] & 0x3f];
				this.count = this.count + 4;
				// 76 characters is 19 groups, after which the two line-break bytes are added.
				if (this.count == 76)
				{
					bDec[limit++] = CtB.eex[0];
					bDec[limit++] = CtB.eey[0];
					this.count = 0;
				}

				n++;
			}

			// Padding is written only once the source reports no more bytes.
			if (leng <= 0 && this.backToSchool.Length > 0)
			{
				// One leftover byte gives 2 characters and two padding bytes (61). Two leftover
				// bytes give 3 characters and one.
				if (this.backToSchool.Length == 1)
				{
					bDec[limit++] = (byte) pemMap[this.backToSchool[0] >> 2 & 0x3f];
					bDec[limit++] = (byte) pemMap[this.backToSchool[0] << 4 & 0x30];
					bDec[limit++] = 61;
					bDec[limit++] = 61;
				}
				else if(this.backToSchool.Length == 2)
				{
					bDec[limit++] = (byte) pemMap[this.backToSchool[0] >> 2 & 0x3f];
					bDec[limit++] = (byte) pemMap[(this.backToSchool[0] << 4 & 0x30) + (this.backToSchool[1] >> 4 & 0xf)];
					bDec[limit++] = (byte) pemMap[this.backToSchool[1] << 2 & 0x3c];
					bDec[limit++] = 61;
				}

				this.backToSchool = new byte[0];
				this.count = this.count + 4;
				if (this.count == 76)
				{
					bDec[limit++] = CtB.eex[0];
					bDec[limit++] = CtB.eey[0];
					this.count = 0;
				}
			}
		}
	}
}
