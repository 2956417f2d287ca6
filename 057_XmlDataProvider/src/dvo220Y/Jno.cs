/*
 * Reads a Zip archive held in dow, which is opened from a path, a byte array or an so. NN finds
 * the end record near the end, switches to the 64-bit record through o when 32-bit fields hold
 * sentinels, reads the archive comment and fills dox with one JnP per directory record. II checks
 * an entry's local header against its record, cuts its data out as a JgJ, adds a decrypting layer
 * when the entry is encrypted, and picks a further layer by method number. Mismatches pass through
 * d, where errorHandler decides whether to go on. Nf, Nk and Nv track closedByCaller and
 * savedFileStamp.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace dvo220Y
{

internal class Jno
{
    internal JnF dow = null;
    /// <summary>
    /// Filled by NN in directory order; sC sets it to null, which II reports as FF 199.
    /// </summary>
    internal JnP[] dox = null;
    private JWu errorHandler = null;

    protected internal bool H = false; // When true, we are using the Zip64 format extensions.
    private bool relaxedChecks = false; // When true, multi-disk and version checks are relaxed.
    internal ZP dov = null; // Password info
    internal long doy = 0; // Offset of the central directory.
    internal string Y = "";
    internal string I = ""; // Zip archive comment.
    internal string doz = ""; // The filepath
    private bool streamFlag = false;
    protected internal byte[] v = new byte[0]; // The password.
    public int g = (int) -1; // The number of records in the central dir.
    private bool readOnOpen = true; // Whether to read the central directory when opening.
    /// <summary>
    /// Scratch shared by ReadZip64Extra and FindExtraField. Callers set it before the lookup and
    /// read it back afterwards, because a removing lookup replaces it with a copy that lacks the
    /// matched field.
    /// </summary>
    internal byte[] a = null; // Extra data
    private long savedFileStamp = 0; // Used to invalidate our internal list if the file changes.
    private bool closedByCaller = false;

    public virtual void Q(byte[] password)
    {
        this.v = password;
    }

    public Jno(JWu handler)
    {
        this.errorHandler = handler;
    }

    public Jno(string path, string encoding, JWu handler, bool relaxed) : this(handler)
    {
        this.relaxedChecks = relaxed;
        Y = encoding;
        this.doz = path;
        Jeg file = new Jeg(path);
        if (file.NO() > 4294967295L)
        {
            H = true;
        }
        dow = new JnF(file, "r");
        try
        {
            if (readOnOpen)
            {
                NN();
            }
        }
        catch (System.Exception e)
        {
            // If reading the directory fails, dow.Ng is called before rethrowing; the byte-array
            // and so constructors have no such handler.
            dow.Ng();
            throw e;
        }
    }

    public Jno(byte[] data, string encoding, JWu handler, bool relaxed) : this(handler)
    {
        this.relaxedChecks = relaxed;
        Y = encoding;
        doz = "";
        dow = new JnF(data);
        if (readOnOpen)
        {
            NN();
        }
    }

    public Jno(so input, string encoding, JWu handler, bool relaxed) : this(handler)
    {
        this.relaxedChecks = relaxed;
        Y = encoding;
        doz = "";
        dow = new JnF(input);
        if (readOnOpen)
        {
            NN();
        }
    }

    public void A(bool value)
    {
        streamFlag = value;
    }

    /// <summary>
    /// Builds the value from the highest-addressed byte down, so the first byte is least
    /// significant; e.g. 0x34, 0x12 with count 2 give 0x1234.
    /// </summary>
    private static long ParseLittleEndian(byte[] data, int offset, int count)
    {
        if (offset > data.Length - (count - 1))
        {
            throw new System.IO.IOException("Internal out of bounds error in ParseLeShort.");
        }
        long result = 0;
        for (int i = count - 1; i >= 0; i--)
        {
            result = (result << 8) | data[offset + i] & 255;
        }
        long value = result;
        return value;
    }

    public static int K(byte[] data, int offset)
    {
        int value = (int)ParseLittleEndian(data, offset, 2);
        return value;
    }

    public static long j(byte[] data, int offset)
    {
        long value = ParseLittleEndian(data, offset, 8);
        return value;
    }

    internal int Ns()
    {
        int value = dow.Nq() & 255;
        return value;
    }

    internal int Nt()
    {
        // C# evaluates left to right, so the first byte read becomes the low byte; Ng and Nq join
        // two halves in the same way into 32 and 64 bits.
        int value = Ns() | Ns() << 8;
        return value;
    }

    internal int Ng()
    {
        int value = Nt() | Nt() << 16;
        return value;
    }

    internal long Nq()
    {
        long value = Ng() & 4294967295L | (Ng() & 4294967295L) << 32;
        return value;
    }

    internal string T(int length, bool utf8)
    {
        byte[] buffer = new byte[length];
        dow.uJ(buffer, 0, buffer.Length);
        string text;
        if (utf8)
        {
            text = JgX.UE(buffer);
        }
        else
        {
            text = Y.Equals("") ? JgX.Ug(buffer) : JgX.Fd(buffer, Y);
        }
        return text;
    }

    /// <summary>
    /// Called from NN with the end record's offset. Searches backward from 20 bytes before that
    /// offset for 117853008, within the same 65557-byte limit as NN. From there it reads a disk
    /// number that must be 0 and the offset it then checks for 101075792. The unnamed Nq and Nt
    /// reads only step over fields.
    /// </summary>
    internal void o(long endRecord)
    {
        long pos = endRecord - 20 + 1;
        long zip64EndOffset = 0;
        int signature = 0, version;
        long disk, entriesOnDisk, totalEntries;
        do
        {
            pos -= 1;
            if (pos < 0 || dow.Nt() - pos > 65557)
            {
                throw new FF(101, "The central directory was not found.");
            }
            dow.NB(pos);
        } while (Ng() != 117853008);
        if (Ng() != 0)
        {
            throw new FF(101, "Archives spanning multiple disks are not supported.");
        }
        zip64EndOffset = Nq();
        if (!relaxedChecks && Ng() != 1)
        {
            throw new FF(101, "Archives spanning multiple disks are not supported.");
        }
        dow.NB(zip64EndOffset);
        signature = Ng();
        if (signature != 101075792)
        {
            throw new FF(101, "The Zip64 central directory was not found.");
        }
        Nq();
        Nt();
        version = Nt();
        if (!relaxedChecks && version > 45)
        {
            throw new FF(101, "The archive was created using an unsupported version of Zip.");
        }
        disk = Nq();
        if (disk != 0)
        {
            throw new FF(101, "Archives spanning multiple disks are not supported.");
        }
        entriesOnDisk = Nq();
        totalEntries = Nq();
        // Each central directory record takes at least 46 bytes of the archive.
        if (totalEntries < 0 || totalEntries > dow.Nt() / 46)
        {
            throw new FF(101, "Invalid number of entries in the Zip64 central directory.");
        }
        // E.g. when dow.Nt() is 4600, at most 100 entries pass; the value then replaces the 16-bit
        // count NN read.
        g = (int)totalEntries;
        Nq();
        doy = Nq();
    }

    private byte[] ReadZip64Extra()
    {
        byte[] field = FindExtraField(this.a, 1, true);
        return field;
    }

    /// <summary>
    /// Walks extra as records of a two-byte id, a two-byte size and size bytes of data. No match,
    /// or an empty extra, gives an empty array. A walk that overshoots the end, or a matched record
    /// longer than the data, throws FF 101. With remove, this.a loses the match's 4 + size bytes:
    /// 24 bytes holding a 20-byte id 1 record and a 4-byte id 10 record leave 4.
    /// </summary>
    private byte[] FindExtraField(byte[] extra, int headerId, bool remove)
    {
        if (extra.Length == 0)
        {
            return new byte[0];
        }
        if (extra.Length < 4)
        {
            throw new FF(101, "Invalid format for extra data.");
        }
        for (int pos = 0; (true); )
        {
            if (pos == extra.Length)
            {
                return new byte[0];
            }
            if (extra.Length < pos + 4)
            {
                throw new FF(101, "Invalid format for extra data.");
            }
            int id = K(extra, pos);
            int size = K(extra, pos + 2);
            if (id != headerId)
            {
                pos += 4 + size;
                continue;
            }
            byte[] field = new byte[size];
            if (pos + 4 + size > extra.Length)
            {
                throw new FF(101, "Unexpected end to extra data.");
            }
            JeJ.F(extra, pos + 4, field, 0, field.Length);
            if (!remove)
            {
                return field;
            }
            this.a = new byte[extra.Length - (field.Length + 4)];
            JeJ.F(extra, 0, this.a, 0, pos);
            JeJ.F(extra, pos + 4 + field.Length, this.a, pos, this.a.Length - pos);
            return field;
        }
    }

    /// <summary>
    /// Strips the id 1 field from the entry's extra data, stores the rest back through fs, and
    /// calls NO(true) when the field existed. The field supplies 8-byte values in a fixed order,
    /// Nf, then Nk, then Nw, only for those equal to 4294967295. With only Nk at the sentinel, its
    /// value comes from bytes 0 to 7. A sentinel with no field makes j throw an IOException.
    /// </summary>
    private void ApplyZip64Extra(JnP entry)
    {
        byte[] extra = entry.NM();
        this.a = extra;
        byte[] zip64 = ReadZip64Extra();
        extra = this.a;
        entry.fs(extra);
        int pos;
        if (zip64.Length > 0)
        {
            entry.NO(true);
        }
        pos = 0;
        if (entry.Nf() == 4294967295L)
        {
            entry.Nx(j(zip64, pos));
            pos += 8;
        }
        if (entry.Nk() == 4294967295L)
        {
            entry.NI(j(zip64, pos));
            pos += 8;
        }
        if (entry.Nw() == 4294967295L)
        {
            entry.fg(j(zip64, pos));
            pos += 8;
        }
    }

    /// <summary>
    /// Requires the local id 1 field to hold exactly two 8-byte values, Nx's first, then NI's. A
    /// longer field throws FF 101, and a shorter one fails inside j. It also overwrites the shared
    /// this.a.
    /// </summary>
    private JnP ParseLocalZip64Extra(byte[] extra)
    {
        JnP sizes = new JnP("dummy");
        this.a = extra;
        byte[] zip64 = ReadZip64Extra();
        int pos = 0;
        sizes.Nx(j(zip64, pos));
        pos += 8;
        sizes.NI(j(zip64, pos));
        pos += 8;
        if (pos != zip64.Length)
        {
            throw new FF(101, "Invalid Zip64 Local Extra Data Header. [" + pos + "]");
        }
        JnP result = sizes;
        return result;
    }

    /// <summary>
    /// Scans backward one byte at a time for 33639248, the value NN requires at each directory
    /// record, and returns its offset or -1.
    /// </summary>
    internal long S(long start)
    {
        long current = dow.Ns();
        while (start >= 0)
        {
            dow.NB(start);
            if (Ng() == 33639248)
            {
                long found = start;
                return found;
            }
            start--;
        }
        return -1;
    }

    /// <summary>
    /// Scans forward from 0 for 67324752, the value CheckLocalHeader requires, and returns the
    /// offset of match number index counted from 0, or -1. After a match the scan resumes 5 bytes
    /// on.
    /// </summary>
    internal long P(int index)
    {
        long length = dow.Ns();
        int count = -1;
        long pos = 0;
        while (pos < length - 4)
        {
            dow.NB(pos);
            if (Ng() == 67324752)
            {
                count += 1;
                if (count == index)
                {
                    long found = pos;
                    return found;
                }
                pos += 4;
            }
            pos += 1;
        }
        return -1;
    }

    internal void NN()
    {
        long pos = dow.Nt() - 22;
        long endRecord;
        do
        {
            // The 65557-byte limit is the 22 bytes the scan starts with plus 65535, the largest
            // value of the two-byte comment length read at endRecord + 20.
            if (pos < 0 || dow.Nt() - pos > 65557)
            {
                throw new FF(101, "The central directory was not found.");
            }
            dow.NB(pos--);
        } while (Ng() != 101010256);
        // pos-- has already stepped past the match, so endRecord comes from dow.Ns() less the 4
        // bytes the matching Ng consumed. The count, the directory offset and the comment length
        // are read 10, 16 and 20 bytes past it.
        endRecord = dow.Ns() - 4;
        if (Nt() != 0)
        {
            throw new FF(101, "Archives spanning multiple disks are not supported.");
        }
        dow.NB(endRecord + 10);
        this.g = Nt();
        dow.NB(endRecord + 16);
        doy = Ng() & 4294967295L;
        // An offset of 4294967295 or a count of 65535 means the real values sit in the 64-bit
        // record, which o reads into g and doy.
        if (doy == 4294967295L || this.g == 65535)
        {
            H = true;
            o(endRecord);
        }
        dow.NB(endRecord + 20);
        int archiveCommentLength = Nt();
        if (archiveCommentLength > 0)
        {
            I = this.T(archiveCommentLength, false);
        }
        dow.NB(doy);
        dox = new JnP[this.g];
        bool rescanned = false;
        for (int i = 0; i < this.g; i++)
        {
            long entryStart = dow.Ns();

            // Only one recovery is tried. S searches backward from pos, one byte before endRecord,
            // and on success the same index is retried at the new doy; any later mismatch throws.
            if (Ng() != 33639248)
            {
                if (!rescanned)
                {
                    rescanned = true;
                    long found = S(pos);
                    if (found >= 0)
                    {
                        doy = found;
                        dow.NB(doy);
                        i--;
                        continue;
                    }
                }
                throw new FF(101, "Wrong central directory signature.");
            }
            // Fields lie at fixed distances from entryStart: the version at 6, then from 8 the
            // flags, method, time, crc, both sizes, three lengths, two skipped values and the
            // attributes, and the local offset at 42.
            dow.NB(entryStart + 6);
            int versionNeeded = Nt();
            dow.NB(entryStart + 8);
            int flags = Nt();
            bool encrypted = (flags & 1) == 1;
            bool utf8 = (flags & 2048) == 2048;
            int method = Nt();
            int dosTime = Ng();
            int crc = Ng();
            long compressedSize = Ng() & 4294967295L;
            long size = Ng() & 4294967295L;
            int nameLength = Nt();
            int extraLength = Nt();
            int commentLength = Nt();
            Nt();
            Nt();
            int externalAttributes = Ng();
            dow.NB(entryStart + 42);
            long localOffset = Ng() & 4294967295L;
            // Any sentinel turns H on before the extra data is read, so this record's extra data
            // already goes through ApplyZip64Extra, and H stays on for later records.
            if (localOffset == 4294967295L || compressedSize == 4294967295L || size == 4294967295L)
            {
                H = true;
            }
            // A local offset of 0 on a later or rescanned record is replaced by P's match number
            // i. The saved dow.Ns() value goes back to dow.NB, since P calls dow.NB itself and T
            // reads next.
            if (localOffset == 0 && (rescanned || i > 0))
            {
                long savedPos = dow.Ns();
                long localPos = P(i);
                if (localPos >= 0)
                {
                    localOffset = localPos;
                }
                dow.NB(savedPos);
            }
            string name = this.T(nameLength, utf8);
            JnP entry = new JnP(name);
            if (method != 99)
            {
                entry.NB(method);
            }
            else
            {
                entry.NM(true);
            }
            entry.ND(crc & 4294967295L);
            entry.Nx(size);
            entry.NI(compressedSize);
            entry.fB(dosTime);
            entry.NJ(encrypted);
            entry.fu(flags);
            entry.ff(versionNeeded);
            entry.fq(externalAttributes);
            entry.ft(i);
            entry.fg(localOffset);
            if (extraLength > 0)
            {
                byte[] extra = new byte[extraLength];
                dow.uJ(extra, 0, extraLength);
                entry.fs(extra);
                if (H)
                {
                    ApplyZip64Extra(entry);
                }
                // Fields 23 and 39169 are looked up without removal in the original extra array. A
                // ZP is created in dov once, for the first record where Nr() is true.
                bool strongEncryption = (flags & 64) != 0;
                if (strongEncryption)
                {
                    byte[] strongHeader = FindExtraField(extra, 23, false);
                    if (strongHeader != null && strongHeader.Length > 0)
                    {
                        entry.fr(strongHeader);
                    }
                }
                if (entry.Nr())
                {
                    byte[] aesExtra = FindExtraField(extra, 39169, false);
                    entry.fv(aesExtra);
                    if (dov == null)
                    {
                        dov = new ZP();
                    }
                }
            }
            if (commentLength > 0)
            {
                entry.fN(this.T(commentLength, utf8));
            }
            dox[i] = entry;
        }
    }

    public JnP Iu(int index)
    {
        JnP entry = dox[index];
        return entry;
    }

    /// <summary>
    /// Hands errorHandler.Z a one-element array seeded with recoverable, and Z's final value in it
    /// decides: true lets the caller continue past the mismatch, false throws error.
    /// </summary>
    protected internal void d(bool recoverable, FF error, int index)
    {
        bool[] flags = new bool[1];
        flags[0] = recoverable;
        errorHandler.Z(error.qr(), 0, index, doz, flags);
        bool ignore = flags[0];
        if (!ignore)
        {
            throw error;
        }
    }

    /// <summary>
    /// Returns where the data starts, headerPos + 30 + name length + extra length; a header at 1000
    /// with an 8-byte name and no extra gives 1038. Only the time mismatch is passed as
    /// recoverable, and a local time of 0 is not compared.
    /// </summary>
    private long CheckLocalHeader(JnP entry, int index)
    {
        long headerPos = entry.Nw();
        dow.NB(headerPos);
        if (Ng() != 67324752)
        {
            this.d(false, new FF(101, "Wrong local header signature"), index);
        }
        dow.NB(headerPos + 6);
        int flags = Nt();
        if (entry.Nv() != ((flags & 1) == 1))
        {
            this.d(false, new FF(101, "Encryption bit mismatch"), index);
        }
        if (entry.Ng() != Nt())
        {
            this.d(false, new FF(101, "Compression method mismatch"), index);
        }
        long dosTime = Ng();
        if (dosTime != 0 && entry.fs() != dosTime)
        {
            this.d(true, new FF(101, "Dos time mismatch"), index);
        }
        dow.NB(headerPos + 26);
        int nameLength = Nt();
        int extraLength = Nt();
        long dataStart = headerPos + 30 + nameLength + extraLength;
        long size = 0;
        long compressedSize = 0;
        // With flag bit 8 set, the crc and size checks are skipped.
        if ((flags & 8) == 8)
        {
            return dataStart;
        }
        dow.NB(headerPos + 14);
        if (entry.Ny() != (Ng() & 4294967295L))
        {
            this.d(false, new FF(101, "CRC mismatch"), index);
        }
        long rawCompressedSize = Ng() & 4294967295L;
        long rawSize = Ng() & 4294967295L;
        if (rawCompressedSize != 4294967295L)
        {
            compressedSize = rawCompressedSize;
        }
        if (rawSize != 4294967295L)
        {
            size = rawSize;
        }
        // If either 32-bit size is the sentinel, both sizes are taken from the local id 1 field,
        // whose bytes are fetched one at a time.
        if (rawCompressedSize == 4294967295L || rawSize == 4294967295L)
        {
            dow.NB(headerPos + 30 + nameLength);
            byte[] extra = new byte[extraLength];
            for (int i = 0; i < extraLength; i++)
            {
                extra[i] = dow.Nq();
            }
            JnP sizes = this.ParseLocalZip64Extra(extra);
            compressedSize = sizes.Nk();
            size = sizes.Nf();
        }
        if (size != entry.Nf())
        {
            this.d(false, new FF(101, "Decompressed size mismatch in local header"), index);
        }
        if (compressedSize != entry.Nk())
        {
            this.d(false, new FF(101, "Compressed size mismatch in local header"), index);
        }
        return dataStart;
    }

    /// <summary>
    /// Builds the stream chain for one entry: a JgJ of entry.Nk() bytes from dataStart, a
    /// decrypting layer chosen by Nr() and Np() when the entry is encrypted, then a layer chosen by
    /// method. For method 0, JgW passes bytes through unchanged.
    /// </summary>
    public so II(int index)
    {
        if (dox == null)
        {
            throw new FF(199, "Zip file has closed");
        }
        JnP entry = Iu(index);
        long dataStart = this.CheckLocalHeader(entry, index);
        int method = entry.Ns();
        so input = new JgJ(dow, dataStart, entry.Nk());
        if (entry.Nv())
        {
            if (this.v.Length == 0)
            {
                throw new FF(105, "A password is required, but was not supplied.");
            }
            if (entry.Nr())
            {
                input = new ZZ(input, this.v, entry.ND(), entry.Nk(), dov);
            }
            else
            {
                if (entry.Np())
                {
                    input = new Jnd(input, this.v, entry.Nk(), entry.Ny(), entry.Nf());
                }
                else
                {
                    input = new JnZ(input, this.v, entry.Ny(), entry.fs());
                }
            }
        }
        // Entries where ApplyZip64Extra found an id 1 field have NO() true, so their check is off.
        bool verifyCrc = !entry.NO();
        so result;
        switch (method)
        {
            case 0:
            {
                // The unsigned crc is cast to int here and masked back by JgW: 4294967295 becomes
                // -1, then 4294967295 again in sC.
                result = new JgW(input, (int)(entry.Ny() & 4294967295L), verifyCrc);
                break;
            }

            case 8:
            {
                result = new JJM(input, new JJu(), 4096, (int)(entry.Ny() & 4294967295L), verifyCrc);
                break;
            }

            case 9:
            {
                result = new JJM(input, (JJu)new JJa(), 4096, (int)(entry.Ny() & 4294967295L), verifyCrc);
                break;
            }

            case 98:
            {
                result = new JJM(input, (JJu)new JnW(entry.Nk()), 4096, (int)(entry.Ny() & 4294967295L), verifyCrc);
                break;
            }

            case 12:
            {
                result = new JJo(input, new JJk(), 4096, (int)(entry.Ny() & 4294967295L), verifyCrc);
                break;
            }

            default:
            {
                throw new FF(199, "Unsupported compression method");
            }
        }
        return result;
    }

    /// <summary>
    /// With dox null, II throws FF 199 until NN runs again, which Nv does only when the stamp
    /// differs.
    /// </summary>
    public virtual void sC()
    {
        if (!closedByCaller)
        {
            dow.Ng();
        }
        dox = null;
    }

    /// <summary>
    /// Records savedFileStamp when dow.NH() is true; closedByCaller then keeps sC and Nk from
    /// calling dow.Ng a second time.
    /// </summary>
    public void Nf()
    {
        dow.Ng();
        closedByCaller = true;
        if (dow.NH())
        {
            this.savedFileStamp = new Jeg(this.doz).NB();
        }
    }

    /// <summary>
    /// After Nf only the flag is cleared, otherwise dow.Ng is called; either way savedFileStamp
    /// returns to 0.
    /// </summary>
    public void Nk()
    {
        if (this.closedByCaller)
        {
            this.closedByCaller = false;
        }
        else
        {
            dow.Ng();
        }
        this.savedFileStamp = 0;
    }

    /// <summary>
    /// Only when dow.NH() is true is a new JnF built from doz. The directory is reread when
    /// Jeg(doz).NB() differs from savedFileStamp, so after Nk zeroes the stamp, any nonzero value
    /// forces a reread. An IOException from NN calls dow.Ng on the new JnF and is rethrown.
    /// </summary>
    public void Nv()
    {
        if (dow.NH())
        {
            this.closedByCaller = false;
            Jeg file = new Jeg(this.doz);
            dow = new JnF(file, "r");
            if (this.savedFileStamp != new Jeg(this.doz).NB())
            {
                dox = null;
                try
                {
                    NN();
                }
                catch (System.IO.IOException e)
                {
                    dow.Ng();
                    throw e;
                }
            }
        }
    }
}

} // end of namespace dvo220Y
