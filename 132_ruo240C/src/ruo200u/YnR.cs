/*
 * Reads a Zip archive from a file, a byte array or a WOF stream. Construction runs M, which finds
 * the end record near the tail, switches to the Zip64 records when a field is at its maximum, and
 * loads every central entry into L. e(index) checks the entry's local header and then stacks a
 * bounded YnH view, an optional decrypting stream and a decompressing stream. gs, e, i and G
 * close, suspend and reopen the YnY. G parses again only when the file's W() value has changed.
 */
using System;
using ruo200z;
using rup005R;
using ruiw377u;
namespace ruo200u
{
internal class YnR
{
	internal YnY k;
	internal YnX[] L;
	private YHl errorHandler = null;
	
	/// <summary>
	/// Stored as given and checked only when e opens an encrypted entry; an empty array makes that
	/// fail with error 105.
	/// </summary>
	public virtual void W(byte[] password)
	{
		this.B = password;
	}
	
	protected internal bool ghb = false;
	
	private bool lenient = false;
	
	internal YHK f = null;
	
	internal long ghc = 0L;
	
	internal string s = "";
	
	internal string ghd = "";
	
	internal string ghe = "";
	
	private bool optionEnabled = false;
	
	protected internal byte[] B = new byte[0];
	
	public int ghf = -1;
	
	internal byte[] x = null;
	
	private long lastModified = 0L;
	
	private bool suspended = false;
	
	public YnR(YHl handler) : base()
	{
		this.errorHandler = handler;
	}
	
	public YnR(string path, string encoding, YHl handler, bool lenient) : this(handler)
	{
		this.lenient = lenient;
		s = encoding;
		this.ghe = path;
		YXE file = new YXE(path);
		// A file.j() value beyond the 32-bit range marks the archive as Zip64 before parsing
		// starts.
		if (file.j() > 4294967295L)
		{
			this.ghb = true;
		}
		this.k = new YnY(file, "r");
		try
		{
			this.M();
		}
		catch (System.Exception ex)
		{
			this.k.F();
			throw ex;
		}
	}
	
	public YnR(byte[] data, string encoding, YHl handler, bool lenient) : this(handler)
	{
		this.lenient = lenient;
		s = encoding;
		this.ghe = "";
		this.k = new YnY(data);
		this.M();
	}
	
	public YnR(WOF input, string encoding, YHl handler, bool lenient) : this(handler)
	{
		this.lenient = lenient;
		s = encoding;
		this.ghe = "";
		this.k = new YnY(input);
		this.M();
	}
	
	public void N(bool value)
	{
		this.optionEnabled = value;
	}
	
	/// <summary>
	/// Builds a value from length bytes in little-endian order starting at offset; for example,
	/// bytes 0x34, 0x12 give 0x1234.
	/// </summary>
	private static long ParseLittleEndian(byte[] data, int offset, int length)
	{
		if (offset > data.Length - (length - 1))
		{
			throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
		}
		long value = 0L;
		for (int i = length - 1; i >= 0; i--)
		{
			value = value << 8 | (long)data[offset + i] & 255;
		}
		return value;
	}
	
	public static int F(byte[] data, int offset)
	{
		return (int) YnR.ParseLittleEndian(data, offset, 2);
	}
	
	public static long v(byte[] data, int offset)
	{
		return YnR.ParseLittleEndian(data, offset, 8);
	}
	
	internal int S()
	{
		return this.k.N() & 255;
	}
	
	/// <summary>
	/// C# evaluates operands left to right, so the first byte read becomes the low byte; K and F
	/// build 32 and 64 bits the same way.
	/// </summary>
	internal int p()
	{
		return this.S() | this.S() << 8;
	}
	
	internal int K()
	{
		return this.p() | this.p() << 16;
	}
	
	internal long F()
	{
		// Each 32-bit half is masked so that a negative int does not sign-extend into the high
		// half.
		return (long)this.K() & 4294967295L | ((long)this.K() & 4294967295L) << 32;
	}
	
	internal string T(int length, bool utf8)
	{
		byte[] bytes = new byte[length];
		this.k.K(bytes, 0, bytes.Length);
		if (utf8)
		{
			return YKd.HG(bytes);
		}
		// Names flagged as UTF-8 ignore s; otherwise an empty s selects YKd.HW and any other value
		// goes to YKd.ns as the encoding name.
		return this.s.Equals("") ? YKd.HW(bytes) : YKd.ns(bytes, this.s);
	}
	
	internal void S(long endOfCentralDirectory)
	{
		// Starts one past eocd - 20 because the loop decrements before seeking, so the first probe
		// is 20 bytes before the end record.
		long position = endOfCentralDirectory - 20L + 1L;
		do
		{
			position -= 1L;
			if (position < 0L || this.k.K() - position > 65557L)
			{
				throw new YKM(101, "The central directory was not found.");
			}
			this.k.S(position);
		} while (this.K() != 117853008);
		if (this.K() != 0)
		{
			throw new YKM(101, "Archives spanning multiple disks are not supported.");
		}
		long zip64EndOffset = this.F();
		if (!(this.lenient || this.K() == 1))
		{
			throw new YKM(101, "Archives spanning multiple disks are not supported.");
		}
		this.k.S(zip64EndOffset);
		if (this.K() != 101075792)
		{
			throw new YKM(101, "The Zip64 central directory was not found.");
		}
		this.F();
		this.p();
		int versionNeeded = this.p();
		if (!(this.lenient || versionNeeded <= 45))
		{
			throw new YKM(101, "The archive was created using an unsupported version of Zip.");
		}
		long diskNumbers = this.F();
		if (diskNumbers != 0L)
		{
			throw new YKM(101, "Archives spanning multiple disks are not supported.");
		}
		this.F();
		long totalEntries = this.F();
		// Bounding the count by int.MaxValue and by k.K() / 46 keeps it usable as the length of L,
		// which M allocates from ghf.
		if (totalEntries < 0L || totalEntries > int.MaxValue || totalEntries > this.k.K() / 46L)
		{
			throw new YKM(101, "Invalid number of entries in the Zip64 central directory.");
		}
		this.ghf = (int) totalEntries;
		this.F();
		this.ghc = this.F();
	}
	
	private byte[] TakeZip64Extra()
	{
		return this.FindExtraField(x, 1, true);
	}
	
	/// <summary>
	/// Walks pairs of a 2-byte id and a 2-byte size. Example: extra 01 00 10 00 followed by 16
	/// bytes returns those 16 bytes for headerId 1. With remove, x is rebuilt from the bytes before
	/// and after that field. A missing id returns an empty array.
	/// </summary>
	private byte[] FindExtraField(byte[] extra, int headerId, bool remove)
	{
		if (extra.Length == 0)
		{
			return new byte[0];
		}
		if (extra.Length < 4)
		{
			throw new YKM(101, "Invalid format for extra data.");
		}
		int offset = 0;
		while (true)
		{
			if (offset == extra.Length)
			{
				return new byte[0];
			}
			if (extra.Length < offset + 4)
			{
				throw new YKM(101, "Invalid format for extra data.");
			}
			int id = YnR.F(extra, offset);
			int size = YnR.F(extra, offset + 2);
			if (id != headerId)
			{
				offset += 4 + size;
				continue;
			}
			byte[] field = new byte[size];
			if (offset + 4 + size > extra.Length)
			{
				throw new YKM(101, "Unexpected end to extra data.");
			}
			SystemUtil.M(extra, offset + 4, field, 0, field.Length);
			if (remove)
			{
				this.x = new byte[extra.Length - (field.Length + 4)];
				SystemUtil.M(extra, 0, this.x, 0, offset);
				SystemUtil.M(extra, offset + 4 + field.Length, this.x, offset, this.x.Length - offset);
			}
			return field;
		}
	}
	
	private void ApplyZip64Extra(YnX entry)
	{
		// x is shared with TakeZip64Extra, so it is loaded first, and the copy with the field
		// removed is written back to the entry.
		this.x = entry.Yr();
		byte[] zip64 = this.TakeZip64Extra();
		entry.MW(this.x);
		if (zip64.Length > 0)
		{
			entry.M(true);
		}
		// Only values at 4294967295 in the central record appear in the Zip64 field, in the order
		// v, O, Yj; if only O is at that value, it is read from offset 0.
		int offset = 0;
		if (entry.v() == 4294967295L)
		{
			entry.a(YnR.v(zip64, offset));
			offset += 8;
		}
		if (entry.O() == 4294967295L)
		{
			entry.Mr(YnR.v(zip64, offset));
			offset += 8;
		}
		if (entry.Yj() == 4294967295L)
		{
			entry.ME(YnR.v(zip64, offset));
			offset += 8;
		}
	}
	
	/// <summary>
	/// The local Zip64 field must hold exactly two 8-byte values, the first set through a and the
	/// second through Mr; any other length throws.
	/// </summary>
	private YnX ParseLocalZip64Extra(byte[] extra)
	{
		YnX sizes = new YnX("dummy");
		this.x = extra;
		byte[] zip64 = this.TakeZip64Extra();
		int offset = 0;
		sizes.a(YnR.v(zip64, offset));
		offset += 8;
		sizes.Mr(YnR.v(zip64, offset));
		offset += 8;
		if (offset != zip64.Length)
		{
			throw new YKM(101, "Invalid Zip64 Local Extra Data Header. [" + offset + "]");
		}
		return sizes;
	}
	
	/// <summary>
	/// Scans backward one byte at a time from start for the central header signature; returns -1 if
	/// none is found down to 0.
	/// </summary>
	internal long D(long start)
	{
		this.k.p();
		for (long position = start; position >= 0L; position--)
		{
			this.k.S(position);
			if (this.K() == 33639248)
			{
				return position;
			}
		}
		return -1L;
	}
	
	/// <summary>
	/// Counts local header signatures from the start of the data and returns the position of the
	/// index-th match; returns -1 if there is no such match.
	/// </summary>
	internal long F(int index)
	{
		long end = this.k.p();
		int found = -1;
		for (long position = 0L; position < end - 4L; position++)
		{
			this.k.S(position);
			if (this.K() == 67324752)
			{
				found++;
				if (found == index)
				{
					return position;
				}
				position += 4L;
			}
		}
		return -1L;
	}
	
	internal void M()
	{
		// Searches backward for the end record signature, starting 22 bytes before k.K() and going
		// no further than 65557 bytes from it.
		long position = this.k.K() - 22L;
		do
		{
			if (position < 0L || this.k.K() - position > 65557L)
			{
				throw new YKM(101, "The central directory was not found.");
			}
			this.k.S(position--);
		} while (this.K() != 101010256);
		// The signature was the last value read, so subtracting 4 gives the record start; the
		// fields below are read at fixed offsets from it.
		long endOfCentralDirectory = this.k.p() - 4L;
		if (this.p() != 0)
		{
			throw new YKM(101, "Archives spanning multiple disks are not supported.");
		}
		this.k.S(endOfCentralDirectory + 10L);
		// ghf is the entry count read from offset 10 and ghc the directory start read from offset
		// 16; either one at its maximum (65535 or 4294967295) sends parsing to the Zip64 records.
		this.ghf = this.p();
		this.k.S(endOfCentralDirectory + 16L);
		this.ghc = this.K() & 4294967295L;
		if (this.ghc == 4294967295L || this.ghf == 65535)
		{
			this.ghb = true;
			this.S(endOfCentralDirectory);
		}
		this.k.S(endOfCentralDirectory + 20L);
		int commentLength = this.p();
		if (commentLength > 0)
		{
			this.ghd = this.T(commentLength, false);
		}
		this.k.S(this.ghc);
		this.L = new YnX[this.ghf];
		bool rescanned = false;
		for (int i = 0; i < this.ghf; i++)
		{
			long entryStart = this.k.p();
			if (this.K() != 33639248)
			{
				// On the first bad signature, the directory is searched once more, backward from
				// just before the end record, and the current index is retried from the position
				// found; a second bad signature throws.
				if (!rescanned)
				{
					rescanned = true;
					long directoryStart = this.D(position);
					if (directoryStart >= 0L)
					{
						this.ghc = directoryStart;
						this.k.S(this.ghc);
						i--;
						continue;
					}
				}
				throw new YKM(101, "Wrong central directory signature.");
			}
			this.k.S(entryStart + 6L);
			int versionNeeded = this.p();
			this.k.S(entryStart + 8L);
			int flags = this.p();
			bool encrypted = (flags & 1) == 1;
			bool utf8 = (flags & 2048) == 2048;
			int method = this.p();
			int dosTime = this.K();
			int crc = this.K();
			long compressedSize = this.K() & 4294967295L;
			long size = this.K() & 4294967295L;
			int nameLength = this.p();
			int extraLength = this.p();
			int entryCommentLength = this.p();
			this.p();
			this.p();
			int externalAttributes = this.K();
			this.k.S(entryStart + 42L);
			long localHeaderOffset = this.K() & 4294967295L;
			if (localHeaderOffset == 4294967295L || compressedSize == 4294967295L || size == 4294967295L)
			{
				this.ghb = true;
			}
			// An offset of 0 is trusted only for the first entry; otherwise the local header is
			// found by counting signatures from the start, and the read position is restored
			// afterward.
			if (localHeaderOffset == 0L && (rescanned || i > 0))
			{
				long current = this.k.p();
				long headerOffset = this.F(i);
				if (headerOffset >= 0L)
				{
					localHeaderOffset = headerOffset;
				}
				this.k.S(current);
			}
			string name = this.T(nameLength, utf8);
			YnX entry = new YnX(name);
			// Method 99 is not stored through W; the entry is flagged with Ml instead.
			if (method == 99)
			{
				entry.Ml(true);
			}
			else
			{
				entry.W(method);
			}
			entry.c(crc & 4294967295L);
			entry.a(size);
			entry.Mr(compressedSize);
			entry.Ma(dosTime);
			entry.MM(encrypted);
			entry.Md(flags);
			entry.MY(versionNeeded);
			entry.MI(externalAttributes);
			entry.Mo(i);
			entry.ME(localHeaderOffset);
			if (extraLength > 0)
			{
				byte[] extra = new byte[extraLength];
				this.k.K(extra, 0, extraLength);
				entry.MW(extra);
				if (this.ghb)
				{
					this.ApplyZip64Extra(entry);
				}
				if ((flags & 64) != 0)
				{
					byte[] strongEncryption = this.FindExtraField(extra, 23, false);
					if (strongEncryption != null && strongEncryption.Length > 0)
					{
						entry.MQ(strongEncryption);
					}
				}
				// One YHK in f is created on first need and shared by every entry whose S() is
				// true; e passes it to YHF.
				if (entry.S())
				{
					byte[] aesExtra = this.FindExtraField(extra, 39169, false);
					entry.Mc(aesExtra);
					if (this.f == null)
					{
						this.f = new YHK();
					}
				}
			}
			if (entryCommentLength > 0)
			{
				entry.MG(this.T(entryCommentLength, utf8));
			}
			this.L[i] = entry;
		}
	}
	
	public YnX K(int index)
	{
		return this.L[index];
	}
	
	protected internal void p(bool recoverable, YKM error, int index)
	{
		// The handler receives a one-element array set to recoverable and may change it; if it is
		// false afterward, error is thrown, and if true, parsing continues.
		bool[] proceed = new bool[]{recoverable};
		errorHandler.ho(error.N(), 0, index, ghe, proceed);
		if (!proceed[0])
		{
			throw error;
		}
	}
	
	private long LocateEntryData(YnX entry, int index)
	{
		long headerOffset = entry.Yj();
		this.k.S(headerOffset);
		if (this.K() != 67324752)
		{
			// Only the DOS time mismatch is reported as recoverable; the other checks throw unless
			// the handler says otherwise.
			this.p(false, new YKM(101, "Wrong local header signature"), index);
		}
		this.k.S(headerOffset + 6L);
		int flags = this.p();
		if (entry.H() != ((flags & 1) == 1))
		{
			this.p(false, new YKM(101, "Encryption bit mismatch"), index);
		}
		if (entry.K() != this.p())
		{
			this.p(false, new YKM(101, "Compression method mismatch"), index);
		}
		long dosTime = this.K();
		if (dosTime != 0L && entry.Yv() != dosTime)
		{
			this.p(true, new YKM(101, "Dos time mismatch"), index);
		}
		this.k.S(headerOffset + 26L);
		int nameLength = this.p();
		int extraLength = this.p();
		// Data starts after the 30 fixed bytes, the name and the extra; header 100, name 8 and
		// extra 0 give 138.
		long dataOffset = headerOffset + 30L + nameLength + extraLength;
		// With flag bit 8 set, the local CRC and sizes are not checked.
		if ((flags & 8) == 8)
		{
			return dataOffset;
		}
		long size = 0L;
		long compressedSize = 0L;
		this.k.S(headerOffset + 14L);
		if (entry.b() != (this.K() & 4294967295L))
		{
			this.p(false, new YKM(101, "CRC mismatch"), index);
		}
		long localCompressedSize = this.K() & 4294967295L;
		long localSize = this.K() & 4294967295L;
		if (localCompressedSize != 4294967295L)
		{
			compressedSize = localCompressedSize;
		}
		if (localSize != 4294967295L)
		{
			size = localSize;
		}
		// If either local size is at 4294967295, both sizes come from the local Zip64 field, the
		// first value as size and the second as compressed size.
		if (localCompressedSize == 4294967295L || localSize == 4294967295L)
		{
			this.k.S(headerOffset + 30L + nameLength);
			byte[] extra = new byte[extraLength];
			for (int i = 0; i < extraLength; i++)
			{
				extra[i] = this.k.N();
			}
			YnX zip64Sizes = this.ParseLocalZip64Extra(extra);
			compressedSize = zip64Sizes.O();
			size = zip64Sizes.v();
		}
		if (size != entry.v())
		{
			this.p(false, new YKM(101, "Decompressed size mismatch in local header"), index);
		}
		if (compressedSize != entry.O())
		{
			this.p(false, new YKM(101, "Ccompressed size mismatch in local header"), index);
		}
		return dataOffset;
	}
	
	public WOF e(int index)
	{
		if (this.L == null)
		{
			throw new YKM(199, "Zip file has closed");
		}
		YnX entry = this.K(index);
		long dataOffset = this.LocateEntryData(entry, index);
		int method = entry.e();
		WOF input = new YnH(this.k, dataOffset, entry.O());
		// Decryption sits between the raw view and the decompressor; S() selects YHF, YT() selects
		// Yvt, and otherwise Ynb checks against the CRC and DOS time.
		if (entry.H())
		{
			if (this.B.Length == 0)
			{
				throw new YKM(105, "A password is required, but was not supplied.");
			}
			if (entry.S())
			{
				input = new YHF(input, this.B, entry.YY(), entry.O(), this.f);
			}
			else if (entry.YT())
			{
				input = new Yvt(input, this.B, entry.O());
			}
			else
			{
				input = new Ynb(input, this.B, entry.b(), entry.Yv());
			}
		}
		// When entry.F() is true, the decompressor is told not to verify the CRC.
		bool verifyCrc = !entry.F();
		WOF result;
		// Each case passes the CRC cut to int; unsupported method values throw error 199.
		switch (method)
		{
		case 0:
			result = new Yni(input, (int) (entry.b() & 4294967295L), verifyCrc);
			break;
		case 8:
			result = new YvK(input, new YvW(), 4096, (int) (entry.b() & 4294967295L), verifyCrc);
			break;
		case 9:
			result = new YvK(input, new YvY(), 4096, (int) (entry.b() & 4294967295L), verifyCrc);
			break;
		case 98:
			result = new YvK(input, new Yvv(entry.O()), 4096, (int) (entry.b() & 4294967295L), verifyCrc);
			break;
		case 12:
			result = new Yvi(input, new YvE(), 4096, (int) (entry.b() & 4294967295L), verifyCrc);
			break;
		default:
			throw new YKM(199, "Unsupported compression method");
		}
		return result;
	}
	
	public virtual void gs()
	{
		if (!this.suspended)
		{
			this.k.F();
		}
		this.L = null;
	}
	
	/// <summary>
	/// Closes k but keeps L; when k.S() is true, the file's W() value is saved so G can tell
	/// whether the file changed.
	/// </summary>
	public void e()
	{
		this.k.F();
		this.suspended = true;
		if (this.k.S())
		{
			this.lastModified = new YXE(this.ghe).W();
		}
	}
	
	public void i()
	{
		if (this.suspended)
		{
			this.suspended = false;
		}
		else
		{
			this.k.F();
		}
		this.lastModified = 0L;
	}
	
	/// <summary>
	/// Reopens the path read-only; if the W() value is unchanged, the parsed entries are kept;
	/// otherwise L is cleared and M parses again, closing k if that throws.
	/// </summary>
	public void G()
	{
		if (!this.k.S())
		{
			return;
		}
		this.suspended = false;
		YXE file = new YXE(this.ghe);
		this.k = new YnY(file, "r");
		if (this.lastModified == new YXE(this.ghe).W())
		{
			return;
		}
		this.L = null;
		try
		{
			this.M();
		}
		catch (System.IO.IOException ex)
		{
			this.k.F();
			throw ex;
		}
	}
}
}
