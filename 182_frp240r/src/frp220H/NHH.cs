/*
 * Compresses one input, either a file named by inputFile or a stream set through f or t, into an
 * output that is the stream in base.exr or a new file at eyc. In mode 0, j wraps the output in a
 * Nab archive, writes the comment and stored name, and copies the input through it in chunks. In
 * mode 1, j hands both streams to NHa.f, an LZW encoder whose code width grows from 9 to 16 bits.
 * Callers set the input, output, name and mode first and then call j, which keeps base.A at 2
 * while it runs and resets it to 1 afterwards.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
namespace frp220H{
[ComVisibleAttribute(false)]
internal sealed class NHH:NOr, NOl
{
    private int status;
    private bool useStream = false;
    protected internal string L = "";
    /// <summary>
    /// Only 0 or 1 is ever stored; 1 sends j to CompressUnix.
    /// </summary>
    private int compressionMode;
    /// <summary>
    /// When null, j and CompressUnix open inputFile instead.
    /// </summary>
    private Njl inputStream;
    private byte[] buffer = null;
    private byte[] inputData = NGM.J;
    private bool suggestCompressedName = false;
    private string fileComment = "";
    private string compressedName = "";
    private string inputFile = "";
    private long totalBytes = 0;
    /// <summary>
    /// Resets every field to its empty state; the owner is kept in ext only when it is a Nav, and
    /// CompressUnix passes ext to NHa as the progress target.
    /// </summary>
    public NHH(object owner, object context) : base(context)
    {
        this.status = 0;
        this.useStream = false;
        this.fic = null;
        this.L = "";
        this.compressionMode = 0;
        this.inputStream = null;
        this.buffer = null;
        this.inputData = NGM.J;
        this.suggestCompressedName = false;
        this.fileComment = "";
        this.compressedName = "";
        this.inputFile = "";
        this.totalBytes = 0L;
        if (owner is Nav)
        {
            this.ext = (Nav)owner;
        }
    }
    /// <summary>
    /// Nab receives this object as its callback only when exz is set, so in that case progress
    /// comes through here, tagged with the output path eyc and the running byte count eya.
    /// </summary>
    public void wM(byte[] data, int offset, int length)
    {
        this.d(data, length, eyc, eya);
    }
    public void p(string name)
    {
        if (this.V())
        {
            this.x(125, "Component is busy.");
        }
        this.compressedName = base.p(name);
    }
    public string B()
    {
        string result = this.inputFile;
        return result;
    }
    /// <summary>
    /// Checks base.A directly; j sets it to 2 for the length of a mode 0 run.
    /// </summary>
    public void H(string fileName)
    {
        if (base.A == 2)
        {
            this.x(125, "Component is busy.");
        }
        this.inputFile = this.f(fileName);
    }
    /// <summary>
    /// With no stream, the size comes from the file at B() and is -1 when NrZ.C() is false.
    /// </summary>
    public long k()
    {
        long result;
        if (this.useStream)
        {
            result = this.fic.d();
        }
        else
        {
            NrZ file = new NrZ(this.B());
            if (file.C())
            {
                result = file.y();
            }
            else
            {
                result = -1L;
            }
        }
        return result;
    }
    /// <summary>
    /// Any value other than 0 or 1 is ignored and the previous mode stays.
    /// </summary>
    public void V(int mode)
    {
        if (mode == 0 || mode == 1)
        {
            this.compressionMode = mode;
        }
    }
    /// <summary>
    /// U() runs before the new stream is installed; the array is also kept in inputData, and the
    /// NUP wrapper becomes inputStream through f.
    /// </summary>
    public void t(byte[] data)
    {
        if (this.V())
        {
            this.x(125, "Component is busy.");
        }
        this.U();
        NUP stream = new NUP(data);
        this.inputData = data;
        this.f(stream);
    }
    /// <summary>
    /// For each known name, s() picks between returning the current value and storing a new one; a
    /// store returns "". FileDecompressedSize can only be read: a store of it falls through to
    /// base.vA, as does any unknown name.
    /// </summary>
    protected internal override string vA(NrQ setting)
    {
        string result;
        if (setting.l("writetoprogressevent"))
        {
            if (setting.s())
            {
                result = this.a().ToString();
                return result;
            }
            this.W(setting.k());
        }
        else
        {
            if (setting.l("FileComment"))
            {
                if (setting.s())
                {
                    result = this.fileComment;
                    return result;
                }
                this.fileComment = setting.p();
            }
            else
            {
                if (setting.l("FileDecompressedSize") && setting.s())
                {
                    result = this.k().ToString();
                    return result;
                }
                if (setting.l("SuggestCompressedName"))
                {
                    if (setting.s())
                    {
                        result = this.suggestCompressedName.ToString();
                        return result;
                    }
                    this.suggestCompressedName = setting.k();
                }
                else
                {
                    result = base.vA(setting);
                    return result;
                }
            }
        }
        result = "";
        return result;
    }
    /// <summary>
    /// The finally clears fic even when closing it fails; an IOException from the close is rethrown
    /// wrapped in NYd.
    /// </summary>
    public override void MP(string value)
    {
        base.MP(value);
        this.buffer = null;
        if (this.fic != null)
        {
            try
            {
                this.fic.KA();
            }
            catch (System.IO.IOException ex)
            {
                throw new NYd(ex);
            }
            finally
            {
                this.fic = null;
            }
        }
    }
    /// <summary>
    /// The separator test uses the raw path, not f(path): "out" gives f("out") + exu, while "out/"
    /// and "" get nothing appended.
    /// </summary>
    public void r(string path)
    {
        this.L = this.f(path);
        if (!path.Equals("") && !this.x(path))
        {
            this.L = this.L + NOr.exu;
        }
    }
    /// <summary>
    /// True only when the last character is '/' or '\\'; an empty path gives false.
    /// </summary>
    protected internal bool x(string path)
    {
        bool result;
        if (path.Length == 0)
        {
            result = false;
        }
        else
        {
            char last = path[path.Length - 1];
            result = (last == '/' || last == '\\');
        }
        return result;
    }
    public void f(Njl stream)
    {
        this.inputStream = stream;
    }
    /// <summary>
    /// An output set here is used instead of a file at eyc, and j closes it only when exp is set.
    /// </summary>
    public void N(Njl stream)
    {
        base.exr = stream;
    }
    /// <summary>
    /// Mode 1 goes straight to CompressUnix, skipping the busy check, the uiX gate and the cancel
    /// event below.
    /// </summary>
    public void j()
    {
        if (this.compressionMode == 1)
        {
            this.CompressUnix();
            return;
        }
        if (this.V())
        {
            this.x(125, "Component is busy.");
        }
        Njl output = base.exr;
        Nab archive = null;
        Njl input = this.inputStream;
        try
        {
            if (!this.uiX())
            {
                return;
            }
            // A file input is compared with the output by NrZ.k(); with a stream input, b is "",
            // so the check matches only when a is also "".
            if (!this.eyc.Equals(""))
            {
                string a = new NrZ(this.eyc).k();
                string b = (input != null) ? "" : new NrZ(this.inputFile).k();
                if (a.Equals(b))
                {
                    this.x(112, "File cannot be compressed to itself.");
                }
            }
            // Handler m(0, ...) can set cancel[0]; returning here still passes through the
            // finally, which sets A to 1.
            bool[] cancel = new bool[1];
            this.m(0, cancel);
            if (cancel[0])
            {
                return;
            }
            // eyb holds the total input length; a stream that cannot report it gives 0.
            if (input == null)
            {
                this.eyb = new NrZ(this.inputFile).y();
            }
            else
            {
                try
                {
                    this.eyb = input.Kb();
                }
                catch (System.Exception)
                {
                    this.eyb = 0L;
                }
            }
            base.A = 2;
            if (output == null)
            {
                // With neither exr nor eyc set, output stays null and Nab is given null.
                output = ((this.eyc.Equals("")) ? null : new NUw(this.eyc));
            }
            archive = new Nab(output, base.o, this.exz ? ((NOl)this) : null);
            if (input == null)
            {
                input = new NUb(this.inputFile);
            }
            // A default name is written back into the field, so a later run without a call to p
            // reuses it.
            if (this.compressedName.Equals(""))
            {
                this.compressedName = this.GetCompressedName();
            }
            archive.k(this.fileComment);
            archive.x(this.compressedName);
            if (this.inputStream == null)
            {
                archive.a(new NrZ(this.inputFile).j());
            }
            archive.j(this.exy);
            byte[] chunk = new byte[NOr.exs];
            int count;
            // Reading stops at end of input or once exo is set; without exz, d is called with the
            // running total after each chunk, and when exz is set it gets the Nab data through wM
            // instead.
            while ((count = input.ww(chunk, 0, NOr.exs)) > 0 && !base.exo)
            {
                this.eya += (long)count;
                if (!this.exz)
                {
                    this.d(null, 0, this.eyc, this.eya);
                }
                archive.wb(chunk, 0, count);
                this.vS(0);
            }
            input.KA();
            archive.KA();
            // An output opened here (exr null) is always closed; a caller's stream is closed only
            // when exp is set.
            if (base.exr == null || base.exp)
            {
                output.KA();
            }
            // An aborted run deletes the partial output file when e is set, then clears exo so the
            // next run starts fresh.
            if (base.exo && this.e)
            {
                new NrZ(this.eyc).W();
                base.exo = false;
            }
            base.A = 1;
            this.d(0);
            this.vS(0);
        }
        catch (System.Exception ex)
        {
            // Every open resource is closed with close errors swallowed, so the original exception
            // reaches base.t.
            try
            {
                if (input != null)
                {
                    input.KA();
                }
                if (archive != null)
                {
                    archive.KA();
                }
                if (output != null)
                {
                    output.KA();
                }
                if (this.fic != null)
                {
                    this.fic.KA();
                }
            }
            catch (System.Exception)
            {
            }
            base.t(ex);
        }
        finally
        {
            base.A = 1;
        }
    }
    /// <summary>
    /// Unlike j, this closes both streams in its finally, the caller's exr as well. Open failures
    /// become NYd 112 (output) or 111 (input), and a compression IOException becomes NYd 150.
    /// </summary>
    private void CompressUnix()
    {
        Njl output = base.exr;
        if (output == null)
        {
            try
            {
                output = new NUw(this.eyc);
            }
            catch (System.IO.IOException)
            {
                throw new NYd(112, "Unable to write to specified archive file.");
            }
        }
        Njl input = this.inputStream;
        if (input == null)
        {
            try
            {
                input = new NUb(this.inputFile);
            }
            catch (System.IO.IOException)
            {
                throw new NYd(111, "File " + this.inputFile + " not found.");
            }
        }
        try
        {
            try
            {
                this.eyb = input.Kb();
            }
            catch (System.Exception)
            {
                this.eyb = 0L;
            }
            NHa.f(input, output, this.ext, this.eyb);
        }
        catch (System.IO.IOException ex)
        {
            throw new NYd(150, ex.Message);
        }
        finally
        {
            try
            {
                if (output != null)
                {
                    output.KA();
                }
                if (input != null)
                {
                    input.KA();
                }
            }
            catch (System.IO.IOException)
            {
            }
        }
    }
    /// <summary>
    /// An inputFile always wins; otherwise ".gz" is matched without regard to case and dropped
    /// through Nrx.E, so "data.GZ" gives "data". "a.gz" is only 4 characters, fails the length test
    /// and gives "a.gz.zipped"; the result always passes through MM.
    /// </summary>
    private string GetCompressedName()
    {
        string text = this.eyc + ".zipped";
        if (!this.inputFile.Equals(""))
        {
            text = this.inputFile;
        }
        else
        {
            if (this.eyc.Length > 4)
            {
                string lower = this.eyc.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (lower.EndsWith(".gz", System.StringComparison.Ordinal))
                {
                    text = Nrx.E(this.eyc, 0, this.eyc.Length - 3);
                }
            }
        }
        string result = this.MM(text);
        return result;
    }
    /// <summary>
    /// fic is cleared in the finally even when closing it fails; the exception is rethrown wrapped
    /// in NYd.
    /// </summary>
    protected internal override void uic()
    {
        if (this.fic != null)
        {
            try
            {
                this.fic.KA();
            }
            catch (System.Exception ex)
            {
                throw new NYd(ex);
            }
            finally
            {
                this.fic = null;
            }
        }
    }
}
/// <summary>
/// Encodes a byte stream as variable-width LZW codes, packed least significant bit first into
/// output after three fixed header bytes.
/// </summary>
[ComVisibleAttribute(false)]
internal sealed class NHa
{
    /// <summary>
    /// Shared static tables: calls to f on different threads run one at a time, since every
    /// call resets and fills the same arrays.
    /// </summary>
    private static int[] hashTable = new int[69019];
    private static int[] codeTable = new int[69019];
    /// <summary>
    /// Output codes are packed into bitBuffer at offset bitCount; each time more than 32 bits are
    /// pending, their low 4 bytes are written and progress is sent 100 * bytesRead / totalLength,
    /// e.g. 250 of 1000 bytes gives 25, or 0 when totalLength is 0. Empty input writes only the
    /// header.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public static void f(Njl input, Njl output, NHl progress, long totalLength)
    {
        output.Pb(31);
        output.Pb(157);
        output.Pb(144);
        // Every slot is reset to -1 on each call, so codes from an earlier stream never match.
        for (int i = 0; i < 69019; i++)
        {
            NHa.hashTable[i] = -1;
        }
        int bitsPerCode = 9;
        int maxCode = 1 << bitsPerCode;
        int nextCode = 257;
        bool tableFull = false;
        long bytesRead = 0L;
        long shifted = 0L;
        long bitBuffer = 0L;
        int bitCount = 0;
        int prefix = 0;
        int value;
        while ((value = input.KG()) != -1)
        {
            short current = (short)(value & 255);
            bytesRead += 1L;
            // The first byte only starts the prefix; nothing is emitted until a second byte
            // arrives.
            if (bytesRead <= 1L)
            {
                prefix = (int)current;
                continue;
            }
            // Once nextCode passes maxCode the code width grows by one bit; at 16 bits the limit
            // is 65535, and past that tableFull stops new entries while encoding continues with
            // the codes already stored.
            if (!tableFull && nextCode > maxCode)
            {
                if (bitsPerCode < 16)
                {
                    bitsPerCode++;
                    if (bitsPerCode < 16)
                    {
                        maxCode = 1 << bitsPerCode;
                    }
                    else
                    {
                        maxCode = (1 << bitsPerCode) - 1;
                    }
                }
                else
                {
                    tableFull = true;
                }
            }
            // A pair (prefix, byte) hashes to at most 65535, inside the 69019 slots; key keeps
            // both parts so a slot can be checked exactly.
            int index = (int)current << 8 ^ prefix;
            int key = (int)current << 16 | prefix;
            int entry = NHa.hashTable[index];
            if (entry != -1 && entry != key)
            {
                // Collisions probe backwards by 69019 - index - 1 and wrap below zero: from index
                // 0 the step is 69018, so the next slot is 1. The probe stops at the matching key
                // or at the first empty slot.
                int step = 69019 - index - 1;
                do
                {
                    if ((index = index - step) < 0)
                    {
                        index += 69019;
                    }
                }
                while ((entry = NHa.hashTable[index]) != key && entry != -1);
            }
            // The pair is new: the current prefix is emitted and the pair becomes nextCode. With
            // 9-bit codes, bitCount reaches 27 after three codes; the fourth makes it 36, so 4
            // bytes are written and 4 bits stay pending.
            if (entry == -1)
            {
                shifted = (long)prefix << bitCount;
                bitBuffer |= shifted;
                bitCount += bitsPerCode;
                if (bitCount > 32)
                {
                    byte[] data = NHa.ToBytes(bitBuffer);
                    if (progress != null)
                    {
                        int per = 0;
                        if (totalLength != 0L)
                        {
                            per = (int)(100L * bytesRead / totalLength);
                        }
                        progress.eS(data, "", bytesRead, per);
                    }
                    output.wb(data, 0, data.Length);
                    bitBuffer >>= 32;
                    bitCount -= 32;
                }
                if (!tableFull)
                {
                    NHa.hashTable[index] = key;
                    NHa.codeTable[index] = nextCode++;
                }
                prefix = (int)current;
            }
            else
            {
                // The pair is already known, so its code becomes the prefix and nothing is emitted
                // yet.
                prefix = NHa.codeTable[index];
            }
        }
        // The last prefix is always emitted, then the leftover bits are written one byte at a
        // time, with a partly filled final byte written in full.
        if (bytesRead > 0L)
        {
            shifted = (long)prefix << bitCount;
            bitBuffer |= shifted;
            bitCount += bitsPerCode;
            if (bitCount > 32)
            {
                byte[] data = NHa.ToBytes(bitBuffer);
                if (progress != null)
                {
                    int per = 0;
                    if (totalLength != 0L)
                    {
                        per = (int)(100L * bytesRead / totalLength);
                    }
                    progress.eS(data, "", bytesRead, per);
                }
                output.wb(data, 0, data.Length);
                bitBuffer >>= 32;
                bitCount -= 32;
            }
            for (int j = 0; j < 4; j++)
            {
                if (bitCount <= 0)
                {
                    break;
                }

                byte b = (byte)(bitBuffer & 255L);
                if (progress != null)
                {
                    int per = 0;
                    if (totalLength != 0L)
                    {
                        per = (int)(100L * bytesRead / totalLength);
                    }
                    byte[] data = new byte[]
                    {
                        b
                    };
                    progress.eS(data, "", bytesRead, per);
                }
                output.Pb((int)b);
                bitBuffer >>= 8;
                bitCount -= 8;
            }
        }
    }
    /// <summary>
    /// Returns the low 32 bits least significant byte first; 0x0102030405 gives 05 04 03 02.
    /// </summary>
    private static byte[] ToBytes(long value)
    {
        byte[] array = new byte[4];
        for (int i = 0; i < 4; i++)
        {
            byte b = (byte)(value & 255L);
            array[i] = b;
            value >>= 8;
        }
        return array;
    }
}
}
