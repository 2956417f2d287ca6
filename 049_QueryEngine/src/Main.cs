/*
 * Stores text in a single file next to a side lock file, opens files with optional marker-header
 * encryption, and supplies the query engine's LIKE pattern classifier and typed expression nodes.
 * FileLockManager reads and writes through ProtectedFileIO at level 2. ProtectedFileIO wraps raw
 * streams in EncryptingStream or DecryptingStream for levels 0 and 1. LikePatternInfo.Parse drives
 * LikePatternParser, calling Tokenize before BuildLiteral. Each expression node works out its
 * ColumnMapping on the first GetTypeInfo call, caches it in a field and returns that cached value
 * on later calls, even when given a different context.
 */
using QueryEngine;
using System;
using System.Text;
using System.Data;

#pragma warning disable 162,219
namespace QueryEngine {
#region FileLockManager - class
    /// <summary>
    /// Implements IStringStore over the one file at path. No method consults its key argument, so
    /// every key maps to the same file contents.
    /// </summary>
    internal sealed class FileLockManager : IStringStore {
        string path;
        internal FileLockManager(string b) {
            path = b;
        }
        /// <summary>
        /// The lock file sits beside the data file. For example, path "data.txt" gives
        /// "data.txt.lock".
        /// </summary>
        string GetLockPath() {
            string c = path + ".lock";
            return c;
        }
        /// <summary>
        /// StoreInt and Store call this before touching any file. It builds a second FileSource on
        /// the v() value only when StringUtil.yv(d) is false, and it calls cO() only when that
        /// FileSource's O() is also false.
        /// </summary>
        void EnsureDirectory() {
            string d = new FileSource(path).v();
            bool e = StringUtil.yv(d);
            if (!e) {
                FileSource d_d = new FileSource(d);
                e = d_d.O();
                if (!e) {
                    d_d.cO();
                }
            }
        }
        /// <summary>
        /// Returns true for any key, without looking at path or the file.
        /// </summary>
        public bool Contains(string b) {
            bool c =  true;
            return c;
        }
        /// <summary>
        /// Returns null when StringUtil.cc(path) is false. Otherwise it reads the whole file at
        /// protection level 2 and passes a null encoding, so ReadAllText falls back to the
        /// StreamReader default.
        /// </summary>
        public string Lookup(string b) {
            bool c = StringUtil.cc(path);
            string d;
            if (!c) {
                d = null;
            } else {
                d = ProtectedFileIO.ReadTextDefault(EncryptionSettings.Default, path, 2);
            }
            return d;
        }
        /// <summary>
        /// Static, so every instance's StoreInt waits on this same object through StringUtil.W.
        /// </summary>
        static object syncRoot = new object();
        /// <summary>
        /// c is added to Clock.O() readings, giving a window: pn_h is its start and pn_i = start +
        /// c is its end. The loop below keeps moving that window until the StringUtil.p(null, path)
        /// retry condition ends it.
        /// </summary>
        public void StoreInt(string b, int c) {
            this.EnsureDirectory();
            string pn_d = GetLockPath();
            string pn_c = StringUtil.p(null, path);
            long pn_h = Clock.O();
            long pn_i = Clock.O() + c;
            {
                // This one-time check happens before any waiting. StringUtil.p is called on the
                // lock path when StringUtil.f(lock) is below pn_h - c. For example, pn_h 1000 and
                // c 300 give a threshold of 700.
                bool d = StringUtil.f(pn_d) >= pn_h - c;
                if (!d) {
                    StringUtil.p(pn_d);
                }
                while (pn_c.Equals("")) {
                    // Each pass pauses through StringUtil.W on the shared syncRoot with 50 and
                    // true before taking a fresh reading into ls_h.
                    StringUtil.W(syncRoot, 50, true);
                    long ls_h = Clock.O();
                    d = StringUtil.f(pn_d) <= pn_h;
                    // When StringUtil.f(lock) is now above the window start, the window restarts
                    // from ls_h and the end moves c beyond a new Clock.O() reading.
                    if (!d) {
                        pn_h = ls_h;
                        pn_i = Clock.O() + c;
                    }
                    else {
                        d = ls_h <= pn_i;
                        // The reading has passed the window end. For example, c 300, pn_h 1000,
                        // pn_i 1300 and ls_h 1350 with f(lock) at or below 1000 lead to
                        // StringUtil.p on the lock path and a new window starting at 1350.
                        if (!d) {
                            StringUtil.p(pn_d);
                            pn_h = ls_h;
                            pn_i = Clock.O() + c;
                        }
                        else {
                            // Still inside the window, so it only retries StringUtil.p(null,
                            // path). The result decides whether the loop runs again.
                            pn_c = StringUtil.p(null, path);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// When StringUtil.cc(path) is true, StringUtil.cx(path) runs before the write. The write
        /// uses level 2 with append false, so OpenWrite uses FileMode.Create and no newline is
        /// added to c.
        /// </summary>
        public void Store(string b, string c) {
            this.EnsureDirectory();
            bool d = !StringUtil.cc(path);
            if (!d) {
                StringUtil.cx(path);
            }
            ProtectedFileIO.WriteProtectedText(EncryptionSettings.Default, c, path, 2, false);
        }
        /// <summary>
        /// Acts only on the lock path and leaves the data file untouched.
        /// </summary>
        public void Remove(string b) {
            string c = GetLockPath();
            StringUtil.p(c);
        }
    }
#endregion
    /// <summary>
    /// Static helpers keyed by a protection level. Level 0 encrypts with randomKey, level 1 with
    /// derivedKey, and level 2 is plain with no header. Levels 0 and 1 write Header raw before the
    /// encrypted body. Apart from SinkException in the Open methods, failures surface as
    /// TimeParseException.
    /// </summary>
    internal class ProtectedFileIO {
        /// <summary>
        /// Returns true only when the first Header.Length bytes of the file equal Header. A file
        /// shorter than the header returns false.
        /// </summary>
        public static bool IsProtectedFile(string b) {
            IByteStream dc = null;
            try {
                dc = new BufferedFileReader(b);
                byte[] rg_e = new byte[Header.Length];
                int ye_f = 0;
                {
                    // Reads in a loop because a single read may return fewer bytes than asked. A
                    // read returning 0 or less before the header is complete means the file is too
                    // short.
                    while (ye_f < Header.Length) {
                        int d;
                        try {
                            d = dc.d(rg_e, ye_f, Header.Length - ye_f);
                        }
                        catch (System.Exception dk) {
                            System.Exception j = dk;
                            throw new TimeParseException(j);
                        }
                        bool e = d > 0;
                        if (!e) {
                            return false;
                        }
                        ye_f += d;
                    }
                    int iz_k = 0;
                    // Compares byte by byte and stops at the first mismatch.
                    while (iz_k < rg_e.Length) {
                        bool e = Header[iz_k] == rg_e[iz_k];
                        if (!e) {
                            return false;
                        }
                        iz_k++;
                    }
                }
                return true;
            }
            catch (System.Exception r) {
                throw new TimeParseException(r);
            }
            finally {
                // Closes the reader whatever happened and swallows any close error, so the earlier
                // return value or exception is what the caller sees.
                bool m = dc == null;
                if (!m) {
                    try {
                        dc.NK();
                    }
                    catch (System.Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Undoes WrapForWrite. For levels 0 and 1 the stream is moved just past the header so the
        /// decryptor never sees it. Level 2 returns the stream unchanged.
        /// </summary>
        private static System.IO.Stream WrapForRead(System.IO.Stream b, EncryptionSettings d, int e) {
            {
                bool c = e == 2;
                if (!c) {
                    try {
                        // The seek happens before the level switch, so an unknown level still
                        // seeks and then throws.
                        b.Seek(Header.Length, System.IO.SeekOrigin.Begin);
                    }
                    catch (System.Exception f) {
                        throw new TimeParseException(f);
                    }
                }
                int g = e;
                switch (g) {
                    case 0: {
                        System.IO.Stream h = new DecryptingStream(b, d.randomKey);
                        return h;
                    }
                    case 1: {
                        System.IO.Stream h = new DecryptingStream(b, d.derivedKey);
                        return h;
                    }
                    case 2: {
                        return b;
                    }
                    default: {
                        throw new TimeParseException("Invalid file protection level");
                    }
                }
            }
        }
        /// <summary>
        /// Marker bytes written raw at the start of protected files. IsProtectedFile compares
        /// against them, and their length decides how many bytes are skipped on read.
        /// </summary>
        public static byte[] Header = new byte[]{0, 82, 83, 66, 69, 78, 67, 0};
        /// <summary>
        /// Header goes to the raw stream before EncryptingStream wraps it. That keeps the marker
        /// unencrypted, so IsProtectedFile can detect it without a key.
        /// </summary>
        private static System.IO.Stream WrapForWrite(System.IO.Stream b, EncryptionSettings d, int e) {
            {
                bool c = e == 2;
                if (!c) {
                    try {
                        b.Write(Header, 0, Header.Length);
                    }
                    catch (System.Exception f) {
                        throw new TimeParseException(f);
                    }
                }
                int g = e;
                switch (g) {
                    case 0: {
                        System.IO.Stream h = new EncryptingStream(b, d.randomKey);
                        return h;
                    }
                    case 1: {
                        System.IO.Stream h = new EncryptingStream(b, d.derivedKey);
                        return h;
                    }
                    case 2: {
                        return b;
                    }
                    default: {
                        throw new TimeParseException("Invalid file protection level");
                    }
                }
            }
        }
        /// <summary>
        /// A null or empty encoding name uses the StreamReader default. A named one goes through
        /// Encoding.GetEncoding, which throws for unknown names, and that error is wrapped. Closing
        /// the reader in finally also closes b.
        /// </summary>
        public static string ReadAllText(System.IO.Stream b, string d) {
            System.IO.StreamReader e = null;
            {
                try {
                    bool f = string.IsNullOrEmpty(d);
                    if (!f) {
                        e = new System.IO.StreamReader(b, System.Text.Encoding.GetEncoding(d));
                    }
                    else {
                        e = new System.IO.StreamReader(b);
                    }
                    string h = e.ReadToEnd();
                    return h;
                }
                catch (System.Exception i) {
                    throw new TimeParseException(i);
                }
                finally {
                    bool ls_j = e == null;
                    if (!ls_j) {
                        e.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Writes f bytes of d starting at offset e, then closes b in every case. An exception from
        /// Close is caught and not rethrown.
        /// </summary>
        public static void WriteAllBytes(System.IO.Stream b, byte[] d, int e, int f) {
            System.Exception h;
            try {
                b.Write(d, e, f);
            }
            catch (System.Exception g) {
                h = g;
                throw new TimeParseException(h);
            }
            finally {
                try {
                    b.Close();
                }
                catch (System.Exception i) {
                    h = i;
                }
            }
        }
        /// <summary>
        /// A null or empty encoding name uses the StreamWriter default. Closing the writer in
        /// finally closes b and, through it, any EncryptingStream underneath.
        /// </summary>
        public static void WriteAllText(System.IO.Stream b, string d, string e) {
            System.IO.StreamWriter f = null;
            {
                try {
                    bool g = string.IsNullOrEmpty(e);
                    if (!g) {
                        System.Text.Encoding h = System.Text.Encoding.GetEncoding(e);
                        // Any UTF-8 encoding is replaced by UTF8Encoding(false), so no byte order
                        // mark is written ahead of the text.
                        bool i = h is System.Text.UTF8Encoding;
                        if (i) {
                            h = new System.Text.UTF8Encoding(false);
                        }
                        f = new System.IO.StreamWriter(b, h);
                    }
                    else {
                        f = new System.IO.StreamWriter(b);
                    }
                    f.Write(d);
                }
                catch (System.Exception j) {
                    throw new TimeParseException(j);
                }
                finally {
                    bool ls_k = f == null;
                    if (!ls_k) {
                        f.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Works out the real level before opening. With encryption off the level becomes 2. A file
        /// with the header at level 2 throws. A file without the header is always read plain. For
        /// example, encryption on, e=1 and no header gives a plain read. Encryption off and a
        /// header present gives "Cannot read protected file in public mode".
        /// </summary>
        public static System.IO.Stream OpenRead(EncryptionSettings b, string d, int e) {
            {
                try {
                    bool f = b.useEncryption;
                    if (!f) {
                        e = 2;
                    }
                    // The header check opens d as given, before StringUtil.O transforms the path
                    // for the actual open.
                    f = !IsProtectedFile(d);
                    if (!f) {
                        f = !(e == 2);
                        if (!f) {
                            throw new TimeParseException("Cannot read protected file in public mode");
                        }
                    }
                    else {
                        e = 2;
                    }
                    d = StringUtil.O(d);
                    System.IO.Stream h;
                    System.Exception g;
                    try {
                        // FileShare.Read lets other readers open the file at the same time while
                        // writers are refused.
                        h = System.IO.File.Open(d, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    }
                    catch (System.Exception i) {
                        g = i;
                        throw new TimeParseException("Unable to open file for read: " + StringUtil.vb(g));
                    }
                    System.IO.Stream j = WrapForRead(h, b, e);
                    return j;
                }
                catch (SinkException) {
                    throw;
                }
                catch (System.Exception g) {
                    System.Exception j = g;
                    throw new TimeParseException(j);
                }
            }
        }
        /// <summary>
        /// Appending (f true) is allowed only at level 2. The check uses e before the
        /// encryption-off override, so e=0 with append throws even when encryption is off. The
        /// stream comes from the RequestContext2's file service, with mode "fw+" for append or "fw"
        /// otherwise, and !f as the third argument.
        /// </summary>
        public static System.IO.Stream OpenAppend(RequestContext2 b, string d, int e, bool f) {
            EncryptionSettings dy_g;
            IFileService pn_j;
            string pn_k;
            System.IO.Stream dg_l, pn_r;
            {
                try {
                    bool m = !f || e == 2;
                    if (!m) {
                        throw new TimeParseException("Cannot append to protected files");
                    }
                    dy_g = ColumnBinder.xs(b);
                    m = dy_g.useEncryption;
                    if (!m) {
                        e = 2;
                    }
                    pn_j = StringUtil.ve(b);
                    pn_k = f ? "fw+" : "fw";
                    dg_l = pn_j.Gb(d, pn_k, !f);
                    pn_r = WrapForWrite(dg_l, dy_g, e);
                    return pn_r;
                }
                catch (SinkException) {
                    throw;
                }
                catch (System.Exception pn_o) {
                    System.Exception n = pn_o;
                    throw new TimeParseException(n);
                }
            }
        }
        /// <summary>
        /// Same append rule and the same order as OpenAppend. FileMode.Create replaces any existing
        /// contents, Append adds to the end, and FileShare.None keeps other openers out until the
        /// returned stream is closed.
        /// </summary>
        public static System.IO.Stream OpenWrite(EncryptionSettings b, string d, int e, bool f) {
            System.IO.Stream h;
            {
                try {
                    bool n = !f || e == 2;
                    if (!n) {
                        throw new TimeParseException("Cannot append to protected files");
                    }
                    n = b.useEncryption;
                    if (!n) {
                        e = 2;
                    }
                    d = StringUtil.O(d);
                    System.IO.FileMode pn_j;
                    n = !f;
                    if (!n) {
                        pn_j = System.IO.FileMode.Append;
                    }
                    else {
                        pn_j = System.IO.FileMode.Create;
                    }
                    h = System.IO.File.Open(d, pn_j, System.IO.FileAccess.Write, System.IO.FileShare.None);
                    System.IO.Stream k = WrapForWrite(h, b, e);
                    return k;
                }
                catch (SinkException) {
                    throw;
                }
                catch (System.Exception l) {
                    System.Exception k = l;
                    throw new TimeParseException(k);
                }
            }
        }
        /// <summary>
        /// ReadAllText closes the opened stream, so the caller has nothing left to dispose.
        /// </summary>
        public static string ReadText(EncryptionSettings b, string d, int e, string f) {
            string g = ReadAllText(OpenRead(b, d, e), f);
            return g;
        }
        /// <summary>
        /// Goes through OpenAppend, so the RequestContext2 supplies both the encryption settings
        /// and the file service, and WriteAllBytes closes the stream.
        /// </summary>
        public static void WriteBytes(RequestContext2 b, byte[] d, string e, int f, bool h, int j, int k) {
            WriteAllBytes(OpenAppend(b, e, f, h), d, j, k);
        }
        /// <summary>
        /// A newline is added only when k and h (append) are both true. For example, "row" appended
        /// with k true is written as "row" followed by Environment.NewLine, while an overwrite
        /// writes "row" as is.
        /// </summary>
        public static void WriteTextWithOptions(RequestContext2 b, string d, string e, int f, bool h, string j, bool k) {
            {
                bool l = !k || !h;
                if (!l) {
                    d += System.Environment.NewLine;
                }
                WriteAllText(OpenAppend(b, e, f, h), d, j);
            }
        }
        /// <summary>
        /// Same newline rule as WriteTextWithOptions, but the file is opened through OpenWrite with
        /// explicit EncryptionSettings instead of a RequestContext2.
        /// </summary>
        public static void WriteProtectedTextWithOptions(EncryptionSettings b, string d, string e, int f, bool h, string j, bool k) {
            {
                bool l = !k || !h;
                if (!l) {
                    d += System.Environment.NewLine;
                }
                WriteAllText(OpenWrite(b, e, f, h), d, j);
            }
        }
        /// <summary>
        /// The null encoding makes ReadAllText use the StreamReader default.
        /// </summary>
        public static string ReadTextDefault(EncryptionSettings b, string d, int e) {
            string f = ReadText(b, d, e, null);
            return f;
        }
        /// <summary>
        /// Writes the whole array from offset 0. A null d throws at d.Length before any file is
        /// opened.
        /// </summary>
        public static void WriteBytesDefault(RequestContext2 b, byte[] d, string e, int f, bool h) {
            WriteBytes(b, d, e, f, h, 0, d.Length);
        }
        /// <summary>
        /// Fixes the encoding to "utf-8" and k to true, so every appended write ends with a
        /// newline.
        /// </summary>
        public static void WriteText(RequestContext2 b, string d, string e, int f, bool h) {
            WriteTextWithOptions(b, d, e, f, h, "utf-8", true);
        }
        /// <summary>
        /// Fixes "utf-8" and k true. With h false the file is recreated and the text is written
        /// without a newline.
        /// </summary>
        public static void WriteProtectedText(EncryptionSettings b, string d, string e, int f, bool h) {
            WriteProtectedTextWithOptions(b, d, e, f, h, "utf-8", true);
        }
        public static void WriteProtectedTextEncoded(EncryptionSettings b, string d, string e, int f, bool h, string j) {
            WriteProtectedTextWithOptions(b, d, e, f, h, j, true);
        }
        public static void WriteProtectedTextUtf8(EncryptionSettings b, string d, string e, int f, bool h) {
            WriteProtectedTextEncoded(b, d, e, f, h, "utf-8");
        }
    }
#region DecryptingStream - class
    /// <summary>
    /// A forward-only stream that reads 8192-byte chunks from input, passes each chunk through the
    /// cipher together with the end-of-input flag, and hands out the result across as many Read
    /// calls as needed. Its four setup calls match EncryptingStream's, so it needs data written
    /// there with the same key.
    /// </summary>
    internal sealed class DecryptingStream : System.IO.Stream {
        akz cipher;
        System.IO.Stream input;
        /// <summary>
        /// Set once input.Read returns 0. After that, no more chunks are pulled.
        /// </summary>
        private bool endOfStream;
        private byte[] buffer;
        /// <summary>
        /// Output of the latest chunk. offset marks how much of it has already been copied to
        /// callers.
        /// </summary>
        private byte[] decrypted;
        private int count;
        private int offset;
        public DecryptingStream(System.IO.Stream b, byte[] c) {
            input = b;
            cipher = new akz();
            cipher.Y("CBC");
            cipher.C("PKCS7");
            cipher.g(c);
            cipher.de("IncludeIV=true");
            buffer = new byte[8192];
        }
        /// <summary>
        /// Keeps reading until the buffer is full or input runs dry, because one Read may return a
        /// partial count. A full buffer leaves endOfStream false even if the input happens to end
        /// exactly there.
        /// </summary>
        void FillBuffer() {
            count = 0;
            while (count < buffer.Length) {
                int b = input.Read(buffer, count, buffer.Length - count);
                bool c = b > 0;
                if (!c) {
                    endOfStream = true;
                    break;
                }
                count += b;
            }
        }
        /// <summary>
        /// A short final chunk is copied into an exactly sized array, so cipher.h gets only count
        /// bytes. A full buffer is passed directly. Either way, offset restarts at 0 for the new
        /// output.
        /// </summary>
        void DecryptBuffer() {
            bool b = count >= buffer.Length;
            if (!b) {
                byte[] c = new byte[count];
                Clock.Y(buffer, 0, c, 0, count);
                decrypted = cipher.h(c, endOfStream);
            }
            else {
                decrypted = cipher.h(buffer, endOfStream);
            }
            offset = 0;
        }
        /// <summary>
        /// Serves leftover decrypted bytes first, then pulls and decrypts more chunks until d bytes
        /// are copied or input ends. For example, a request for 10000 with 500 left copies 500,
        /// then fills and decrypts another chunk and copies up to 9500 more.
        /// </summary>
        public override int Read(byte[] b, int c, int d) {
            {
                bool e = !(d == 0);
                if (!e) {
                    return 0;
                }
                // Returns 0 only once input is exhausted and every decrypted byte has been handed
                // out. A request for zero bytes also returns 0 earlier.
                e = !endOfStream || !(offset == decrypted.Length);
                if (!e) {
                    return 0;
                }
                int f = 0;
                e = decrypted == null || !(offset < decrypted.Length);
                if (!e) {
                    f = System.Math.Min(decrypted.Length - offset, d - f);
                    Clock.Y(decrypted, offset, b, c, f);
                    offset += f;
                }
                while (f < d && !endOfStream) {
                    FillBuffer();
                    this.DecryptBuffer();
                    int m = System.Math.Min(decrypted.Length, d - f);
                    Clock.Y(decrypted, 0, b, c + f, m);
                    // Whatever part of the new chunk did not fit stays in decrypted, and offset
                    // points at it for the next call.
                    offset = m;
                    f += m;
                }
                return f;
            }
        }
        /// <summary>
        /// Closing this stream also closes the wrapped input.
        /// </summary>
        public override void Close() {
            input.Close();
            base.Close();
        }
        public override bool CanRead {
            get {
                bool b =  true;
                return b;
            }
        }
        public override bool CanSeek {
            get {
                bool b =  false;
                return b;
            }
        }
        public override bool CanWrite {
            get {
                bool b =  false;
                return b;
            }
        }
        public override long Length {
            get {
                throw new System.NotSupportedException();
            }
        }
        public override long Position {
            get {
                throw new System.NotSupportedException();
            }
            set {
                throw new System.NotSupportedException();
            }
        }
        public override long Seek(long b, System.IO.SeekOrigin c) {
            throw new System.NotSupportedException();
        }
        public override void SetLength(long b) {
            throw new System.NotSupportedException();
        }
        public override void Write(byte[] b, int c, int d) {
            throw new System.NotSupportedException();
        }
        /// <summary>
        /// Empty because the stream is read-only. The members around it throw NotSupportedException
        /// for seeking, length, position and writing.
        /// </summary>
        public override void Flush() {
        }
    }
#endregion
#region EncryptingStream - class
    /// <summary>
    /// Collects writes into an 8192-byte buffer and passes each chunk through cipher.R. It writes
    /// the result to output, with true only for the last chunk handed over in Close.
    /// </summary>
    internal sealed class EncryptingStream : System.IO.Stream {
        akz cipher;
        System.IO.Stream output;
        byte[] buffer;
        int count;
        bool closed;
        public EncryptingStream(System.IO.Stream b, byte[] c) {
            output = b;
            cipher = new akz();
            cipher.Y("CBC");
            cipher.C("PKCS7");
            cipher.g(c);
            cipher.de("IncludeIV=true");
            buffer = new byte[8192];
            count = 0;
        }
        /// <summary>
        /// b marks the last chunk. A partial buffer is copied into an exactly sized array first.
        /// count goes back to 0 after the encrypted bytes reach output.
        /// </summary>
        void FlushBlock(bool b) {
            byte[] c;
            bool d = count >= buffer.Length;
            if (!d) {
                byte[] dg_d = new byte[count];
                Clock.Y(buffer, 0, dg_d, 0, count);
                c = cipher.R(dg_d, b);
            }
            else {
                c = cipher.R(buffer, b);
            }
            output.Write(c, 0, c.Length);
            count = 0;
        }
        /// <summary>
        /// A full buffer is flushed only when more data arrives, never right after filling. That
        /// way the final chunk is still buffered for Close to send with true. For example, writing
        /// 10000 bytes fills 8192, flushes them when the loop comes back for the rest, then buffers
        /// 1808.
        /// </summary>
        public override void Write(byte[] b, int c, int d) {
            {
                int e = 0;
                while (e < d) {
                    bool f = !(count == buffer.Length);
                    if (!f) {
                        FlushBlock(false);
                    }
                    int dg_g = System.Math.Min(buffer.Length - count, d - e);
                    Clock.Y(b, c + e, buffer, count, dg_g);
                    count += dg_g;
                    e += dg_g;
                }
            }
        }
        /// <summary>
        /// Sends any buffered bytes with false, then flushes output.
        /// </summary>
        public override void Flush() {
            FlushBlock(false);
            output.Flush();
        }
        /// <summary>
        /// The closed flag makes a second Close do nothing, so the final chunk is never encrypted
        /// twice. Closing also closes output.
        /// </summary>
        public override void Close() {
            if (closed) {
                return;
            }
            closed = true;
            FlushBlock(true);
            output.Close();
            base.Close();
        }
        public override bool CanRead {
            get {
                bool b =  false;
                return b;
            }
        }
        public override bool CanSeek {
            get {
                bool b =  false;
                return b;
            }
        }
        public override bool CanWrite {
            get {
                bool b =  true;
                return b;
            }
        }
        public override long Length {
            get {
                throw new System.NotSupportedException();
            }
        }
        public override long Position {
            get {
                throw new System.NotSupportedException();
            }
            set {
                throw new System.NotSupportedException();
            }
        }
        public override long Seek(long b, System.IO.SeekOrigin c) {
            throw new System.NotSupportedException();
        }
        public override void SetLength(long b) {
            throw new System.NotSupportedException();
        }
        public override int Read(byte[] b, int c, int d) {
            throw new System.NotSupportedException();
        }
    }
#endregion
#region LikePatternInfo - class
    /// <summary>
    /// Result of classifying a LIKE pattern. Kind is 0 for no pattern, 1 for plain text, 2 for a
    /// wildcard only at the end, 3 for one only at the start, 4 for one at both ends, and 5 for a
    /// wildcard between the ends. Text is the part to compare, and Original is the unescaped
    /// literal.
    /// </summary>
    internal class LikePatternInfo {
        public readonly int Kind;
        public readonly string Text;
        public readonly string Original;
        public readonly string Escape;
        public LikePatternInfo(int b, string c, string d, string e) {
            Kind = b;
            Text = c;
            Original = d;
            Escape = e;
        }
        /// <summary>
        /// b is the pattern, c is the escape value stored as given, and d chooses tokenizing. A
        /// null pattern gives Kind 0. With d false the raw pattern is returned as Kind 1 with no
        /// escape handling.
        /// </summary>
        public static LikePatternInfo Parse(string b, string c, bool d) {
            LikePatternInfo result;
            bool e = !(b == null);
            if (!e) {
                result = new LikePatternInfo(0, null, null, c);
            }
            else {
                e = !d;
                if (!e) {
                    LikePatternParser pn_f = new LikePatternParser(b);
                    PatternChar[] pn_h = pn_f.Tokenize();
                    string pn_i = pn_f.BuildLiteral();
                    int pn_k = pn_h.Length;
                    // An empty pattern tokenizes to no characters and gives Kind 0.
                    e = pn_h == null || pn_h.Length == 0;
                    if (!e) {
                        int q_r;
                        string j_r;
                        e = !(pn_h.Length == 1);
                        // A one-character pattern that is a wildcard gives Kind 0 with null Text.
                        // Any other single character gives Kind 1.
                        if (!e) {
                            e = !pn_h[0].IsWildcard();
                            if (!e) {
                                q_r = 0;
                                j_r = null;
                            }
                            else {
                                q_r = 1;
                                j_r = pn_i;
                            }
                        }
                        else {
                            // ok_l is the literal's length. It can be shorter than the token count
                            // because BuildLiteral drops escaping backslashes.
                            int ok_l = pn_i.Length;
                            // An end counts as a wildcard only if it is unescaped. For example, in
                            // "abc\%" the last % is escaped, so that pattern is not Kind 2.
                            bool pn_m = pn_h[0].IsWildcard() && !pn_h[0].IsEscaped();
                            bool pn_o = pn_h[pn_k - 1].IsWildcard() && !pn_h[pn_k - 1].IsEscaped();
                            bool pn_q = false;
                            int dg_r = 1;
                            // Scans only the characters between the first and the last.
                            while (dg_r < pn_k - 1) {
                                PatternChar pn_s = pn_h[dg_r];
                                e = !pn_s.IsWildcard() || pn_s.IsEscaped();
                                if (!e) {
                                    pn_q = true;
                                }
                                dg_r++;
                            }
                            e = !pn_q;
                            // An interior wildcard outranks wildcards at the ends. For example,
                            // "a%b%" gives Kind 5 with the whole literal as Text.
                            if (!e) {
                                q_r = 5;
                                j_r = pn_i;
                            }
                            else {
                                e = !pn_m || !pn_o;
                                // For example, "%abc%" gives Kind 4, with Text from StringUtil2.C
                                // over the literal with bounds 1 and ok_l - 1.
                                if (!e) {
                                    q_r = 4;
                                    j_r = StringUtil2.C(pn_i, 1, ok_l - 1);
                                }
                                else {
                                    e = !pn_m;
                                    if (!e) {
                                        // For example, "%abc" gives Kind 3, with bounds 1 and
                                        // ok_l.
                                        q_r = 3;
                                        j_r = StringUtil2.C(pn_i, 1, ok_l);
                                    }
                                    else {
                                        e = !pn_o;
                                        if (!e) {
                                            // For example, "abc%" gives Kind 2, with bounds 0 and
                                            // ok_l - 1. A pattern with no usable wildcard, such as
                                            // "a\%b", becomes Kind 1 with literal "a%b".
                                            q_r = 2;
                                            j_r = StringUtil2.C(pn_i, 0, ok_l - 1);
                                        }
                                        else {
                                            q_r = 1;
                                            j_r = pn_i;
                                        }
                                    }
                                }
                            }
                        }
                        result = new LikePatternInfo(q_r, j_r, pn_i, c);
                    }
                    else {
                        result = new LikePatternInfo(0, null, null, c);
                    }
                }
                else {
                    result = new LikePatternInfo(1, b, b, c);
                }
            }
            return result;
        }
    }
#endregion
#region PatternChar - class
    /// <summary>
    /// One pattern character. Tokenize marks only '%' as a wildcard, and marks a character as
    /// escaped when the character before it is a backslash.
    /// </summary>
    internal sealed class PatternChar {
        bool wildcard;
        bool escaped;
        char character;
        public PatternChar(char b, bool c, bool e) {
            character = b;
            escaped = e;
            wildcard = c;
        }
        public char GetCharacter() {
            char b = character;
            return b;
        }
        public bool IsEscaped() {
            bool b = escaped;
            return b;
        }
        public bool IsWildcard() {
            bool b = wildcard;
            return b;
        }
    }
#endregion
    /// <summary>
    /// Call Tokenize before BuildLiteral, since BuildLiteral reads the characters Tokenize
    /// collected. A second Tokenize call adds nothing, because position already equals length.
    /// </summary>
    internal sealed class LikePatternParser {
        string pattern;
        int length;
        int position;
        TypedList<PatternChar> characters;
        private string literal = null;
        public LikePatternParser(string b) {
            pattern = b;
            position = 0;
            length = b.Length;
            characters = new TypedList<PatternChar>();
        }
        /// <summary>
        /// The escape flag comes from the previous character being a backslash. '%' is marked as a
        /// wildcard even when escaped, so callers test IsEscaped as well. '_' is never marked as a
        /// wildcard.
        /// </summary>
        public PatternChar[] Tokenize() {
            bool b = false;
            while (position < length) {
                bool c = false, d = false;
                char e = pattern[position];
                {
                    bool f = e == '\\';
                    if (f) {
                        d = true;
                    }
                    else {
                        f = e == '%';
                        if (f) {
                            c = true;
                        }
                    }
                }
                characters.Add(new PatternChar(e, c, b));
                b = d;
                position++;
            }
            PatternChar[] g = characters.ToArray();
            return g;
        }
        /// <summary>
        /// Builds the text once and caches it. An unescaped backslash is dropped when the next
        /// character is one of % _ ^ [ ] \ and kept otherwise, including at the very end. For
        /// example, "a\%b" becomes "a%b" and "a\x" stays "a\x".
        /// </summary>
        public string BuildLiteral() {
            {
                bool b = literal != null;
                if (!b) {
                    b = characters == null || characters.CountItems() == 0;
                    if (!b) {
                        TextBuilder c = new TextBuilder();
                        for (int pn_e = 0; pn_e < characters.CountItems(); pn_e++) {
                            PatternChar n = characters.GetAt(pn_e);
                            char d = n.GetCharacter();
                            bool f = n.GetCharacter() != '\\';
                            if (!f) {
                                f = n.IsEscaped() || !(pn_e + 1 < characters.CountItems());
                                if (!f) {
                                    PatternChar pn_j = characters.GetAt(pn_e + 1);
                                    char k = pn_j.GetCharacter();
                                    switch (k) {
                                        case '%':
                                        case '_':
                                        case '^':
                                        case '[':
                                        case ']':
                                        case '\\':{
                                            f =  false;
                                            break;
                                        }
                                        default: {
                                            f =  true;
                                            break;
                                        }
                                    }
                                    if (!f) {
                                        continue;
                                    }
                                }
                            }
                            c.NV(d);
                        }
                        literal = c.ToString();
                    }
                    else {
                        // With no characters collected, the cached literal is still null and that
                        // is what is returned.
                        string pn_e = this.literal;
                        return pn_e;
                    }
                }
                string pn_k = this.literal;
                return pn_k;
            }
        }
    }
#region TreeNode2 - class
    internal partial class TreeNode2 {
        /// <summary>
        /// Holds a tag, column metadata, info and a list of child nodes.
        /// </summary>
        protected internal object tag;
        ColumnMetadata column;
        hF info;
        TypedList<TreeNode2> children;
        internal TreeNode2() {
            children = new TypedList<TreeNode2>();
        }
        public virtual int ChildCount() {
            int b = children.CountItems();
            return b;
        }
        public virtual TreeNode2 GetChild(int b) {
            TreeNode2 c = children.GetAt(b);
            return c;
        }
        public virtual void AddChild(TreeNode2 b) {
            children.Add(b);
        }
        /// <summary>
        /// Makes a shallow copy. The clone and the original share the same children list, so
        /// AddChild on either shows up in both.
        /// </summary>
        public virtual TreeNode2 Clone() {
            TreeNode2 pn_b = new TreeNode2();
            pn_b.CopyFrom(this);
            TreeNode2 c = pn_b;
            return c;
        }
        protected internal void CopyFrom(TreeNode2 b) {
            tag = b.tag;
            column = b.column;
            this.info = b.info;
            tag = b.tag;
            children = b.children;
        }
    }
#endregion
#region IdentifierParserBase - class
    /// <summary>
    /// Subclasses supply ParseKind and ParseNode. The nested settings default to "PERIOD", the "."
    /// separator, unquoted, and no replacement table.
    /// </summary>
    internal abstract class IdentifierParserBase {
        protected internal abstract int ParseKind(QueryField g);
        protected internal abstract TreeNode2 ParseNode(QueryField g, int d);
        public IdentifierParserBase() {
        }
        sealed class ParserSettings
        {
            public string PeriodName = "PERIOD";
            public string Separator = ".";
            public bool IsQuoted = false;
            public SynchronizedTable<string, int> Replacements = null;
        }
        ParserSettings settings = new ParserSettings();
    }
#endregion
#region ItemCollection2 - class
    /// <summary>
    /// Starts with an empty FieldDefinition array. CompareItems treats every pair as equal and
    /// GetName gives null for every item.
    /// </summary>
    internal class ItemCollection2 : ColumnCollection<FieldDefinition> {
        public ItemCollection2()
            : base(new FieldDefinition[0]) {
        }
        public FieldDefinition[] GetItems() {
            FieldDefinition[] b = Items.ToArray();
            return b;
        }
        public override int CompareItems(FieldDefinition b, FieldDefinition c) {
            int d = 0;
            return d;
        }
        protected internal override string GetName(FieldDefinition b) {
            string c = null;
            return c;
        }
    }
#endregion
#region FilteredRowSet - class
    /// <summary>
    /// Changes list rewriting only in the ResolveMode.AD phase. In every other phase the base
    /// rewriter handles the list unchanged.
    /// </summary>
    internal class FilteredRowSet : SqlTreeRewriter {
        protected override ColumnList<t> Rewrite<t>(ColumnList<t> b) {
            {
                bool c = currentPhase == ResolveMode.AD;
                ColumnList<t> pn_f;
                if (!c) {
                    ColumnList<t> d = base.Rewrite<t>(b);
                    pn_f = d;
                }
                else {
                    // Only items that are ColumnBase are kept. Anything else in the incoming list
                    // is left out of the returned list.
                    ColumnList<ColumnBase> e = new ColumnList<ColumnBase>();
                    {
                        ItemSequence<t> pn_pj_h = b.n();
                        try {
                            while (pn_pj_h.MoveNext()) {
                                t pn_i = pn_pj_h.Current;
                                {
                                    bool j = pn_i is ColumnBase;
                                    if (j) {
                                        ColumnBase pn_l = (ColumnBase)(object)pn_i;
                                        e.Add(pn_l);
                                    }
                                }
                            }
                        }
                        finally {
                            // Disposes the enumerator even if the loop throws.
                            bool pn_l = pn_pj_h == null;
                            if (!pn_l) {
                                ((System.IDisposable)pn_pj_h).Dispose();
                            }
                        }
                    }
                    // Runs NormalizationPass2.FixUdfReferences on the filtered columns before they
                    // are copied back into a ColumnList of t, keeping their order.
                    NormalizationPass2.FixUdfReferences(e);
                    {
                        ColumnList<t> d = new ColumnList<t>();
                        {
                            ItemSequence<ColumnBase> pn_pj_m = e.n();
                            try {
                                while (pn_pj_m.MoveNext()) {
                                    ColumnBase pn_k = pn_pj_m.Current;
                                    d.Add((t)(object)pn_k);
                                }
                            }
                            finally {
                                bool pn_l = pn_pj_m == null;
                                if (!pn_l) {
                                    ((System.IDisposable)pn_pj_m).Dispose();
                                }
                            }
                        }
                        pn_f = d;
                    }
                }
                return pn_f;
            }
        }
    }
#endregion
#region ValueExpression - class
    /// <summary>
    /// A constant expression built from a ColumnMeta. Default wraps ColumnMeta.d().
    /// </summary>
    sealed class ValueExpression : ExpressionBase {
        readonly ColumnMeta meta;
        ColumnMapping typeInfo;
        ValueConverterBase converter;
        public ValueExpression(ColumnMeta b) {
            meta = b;
        }
        /// <summary>
        /// A null meta and the ValueKind.HX kind both give null. Otherwise the meta value is
        /// converted to the target X and k of GetTypeInfo.
        /// </summary>
        public override object Evaluate(EvaluationContext b, DbConnection2 c) {
            {
                bool d = !(meta == null);
                if (!d) {
                    object f_g = null;
                    return f_g;
                }
                ValueKind e = meta.n();
                {
                    d = ValueKind.HX == e;
                    if (d) {
                        object f_g = null;
                        return f_g;
                    }
                    ColumnMapping pn_g = GetTypeInfo(b);
                    {
                        d = ValueKind.b == e;
                        ValueConverterBase pn_h;
                        if (d) {
                            // For ValueKind.b, one ValueConverter3 is created the first time and
                            // reused by later evaluations of this instance. Other kinds use the
                            // context's primary converter.
                            d = !(converter == null);
                            if (!d) {
                                converter = new ValueConverter3();
                            }
                            ValueConverterBase pn_i = converter;
                            pn_h = pn_i;
                        }
                        else {
                            ValueConverterBase pn_i = b.GetPrimaryConverter();
                            pn_h = pn_i;
                        }
                        object pn_j = pn_h.ConvertTo(meta.O(), pn_g.X, pn_g.k, null);
                        return pn_j;
                    }
                }
            }
        }
        /// <summary>
        /// Cached after the first call. It uses meta.k() when that is not null. Otherwise it builds
        /// a mapping from meta.X(), with sizes 0 to 2 taken from SchemaHelper.ComputeColumnSizes
        /// for the context's host.
        /// </summary>
        public override ColumnMapping GetTypeInfo(EvaluationContext b) {
            {
                bool c = !(typeInfo == null);
                if (!c) {
                    c = meta.k() != null;
                    if (c) {
                        typeInfo = meta.k();
                    }
                    else {
                        int ok_e = meta.X();
                        int[] pn_g = SchemaHelper.ComputeColumnSizes(b.GetHost(), ok_e, null, null, null, false);
                        typeInfo = new ColumnMapping(ok_e, pn_g[0], pn_g[1], pn_g[2]);
                    }
                }
                ColumnMapping pn_e = typeInfo;
                return pn_e;
            }
        }
        /// <summary>
        /// Always reports a constant, whatever meta holds.
        /// </summary>
        public override bool IsConstant() {
            bool b =  true;
            return b;
        }
        public static ValueExpression Default = new ValueExpression(ColumnMeta.d());
    }
#endregion
#region ColumnReference - class
    /// <summary>
    /// Refers to a result-set column by name. index stays -1 until FindColumnIndex finds the
    /// column, and then keeps that position.
    /// </summary>
    internal class ColumnReference : ExpressionBase {
        readonly ColumnBase column;
        int index;
        ColumnMapping typeInfo = null;
        string lowerName = null;
        public ColumnReference(ColumnBase b) {
            this.column = b;
            index = -1;
        }
        /// <summary>
        /// Finds the column's position in the connection's HK() metadata and reads that position
        /// through HP.
        /// </summary>
        public override object Evaluate(EvaluationContext b, DbConnection2 c) {
            object pn_e = c.HP(FindColumnIndex(c.HK()));
            return pn_e;
        }
        /// <summary>
        /// Cached after the first call and built from the context's metadata for this column. An
        /// unknown column throws "The column '{0}' was not found." with h() or n() chosen by wT().
        /// </summary>
        public override ColumnMapping GetTypeInfo(EvaluationContext b) {
            bool d = !(typeInfo == null);
            if (!d) {
                ColumnMetadata pn_g = b.FindFunction(this.column);
                d = pn_g == null;
                if (!d) {
                    typeInfo = new ColumnMapping(pn_g.GetPrecision(), pn_g.GetMaxLength(), pn_g.GetFieldSize(), pn_g.GetStoreIndex());
                }
                else {
                    string pn_j = "";
                    string pn_k = "The column '{0}' was not found.";
                    object[] pn_l = new object[1];
                    pn_l[0] = this.column.wT() ? this.column.h() : this.column.n();
                    throw ErrorFactory.q(pn_j, pn_k, pn_l);
                }
            }
            ColumnMapping pn_e = typeInfo;
            return pn_e;
        }
        /// <summary>
        /// Lowercases h() with the current culture and caches the result. CachedFunction uses it as
        /// its per-context cache key.
        /// </summary>
        public string GetLowerName() {
            {
                bool b = lowerName == null;
                if (b) {
                    lowerName = this.column.h().ToLower();
                }
                string pn_e = lowerName;
                return pn_e;
            }
        }
        /// <summary>
        /// Scans b for the first entry whose table name matches n() through StringUtil.Qn. When
        /// bN() is not null, an entry is skipped only if the alias, the catalog name and Qn all
        /// rule it out.
        /// </summary>
        int FindColumnIndex(ColumnMetadata[] b) {
            {
                int hq_g = index;
                bool d = hq_g == -1;
                if (d) {
                    d = b != null;
                    if (d) {
                        QueryField ri_f = this.column.bN();
                        string rk_g = this.column.n();
                        for (int pn_h = 0; pn_h < b.Length; pn_h++) {
                            ColumnMetadata ah_i = b[pn_h];
                            d = ri_f != null;
                            if (d) {
                                string pl_j = ri_f.GetAlias();
                                // A null alias or a null catalog name lets the entry through to
                                // the name check.
                                d = pl_j == null || ah_i.GetCatalogName() == null || StringUtil.Qn(pl_j, ah_i.GetCatalogName());
                                if (!d) {
                                    continue;
                                }
                            }
                            d = !StringUtil.Qn(rk_g, ah_i.GetTableName());
                            if (!d) {
                                index = pn_h;
                                break;
                            }
                        }
                    }
                    // No match, or a null b, throws "Unable to find the '{0}' column in the
                    // ResultSet.".
                    d = index == -1;
                    if (d) {
                        string pn_h = "Formula";
                        string pn_i = "Unable to find the '{0}' column in the ResultSet.";
                        object[] pn_j = new object[1];
                        pn_j[0] = this.column.wT() ? this.column.n() : this.column.h();
                        throw ErrorFactory.q(pn_h, pn_i, pn_j);
                    }
                }
                // After the first match, later calls return the stored index without looking at b
                // again, so column order has to stay the same between calls.
                int pn_g = this.index;
                return pn_g;
            }
        }
    }
#endregion
#region ColumnReferenceNode - class
    /// <summary>
    /// Passes its FromItem straight to ColumnReference, so it resolves and evaluates exactly like
    /// ColumnReference.
    /// </summary>
    sealed class ColumnReferenceNode : ColumnReference {
        public ColumnReferenceNode(FromItem b)
            : base(b) {
        }
    }
#endregion
#region CachedFunction - class
    /// <summary>
    /// When the first parameter is a ColumnReference, its evaluated text is turned once per context
    /// into a CacheOptions entry, and that channel replaces the first argument. Any other first
    /// parameter falls back to the base evaluation. No parameters give null.
    /// </summary>
    sealed class CachedFunction : FunctionExpression {
        public CachedFunction(RoutineReference b, string c, TypedList<Expression2> d)
            : base(b, c, d) {
        }
        public override object Evaluate(EvaluationContext b, DbConnection2 c) {
            {
                bool d = GetParameterCount() > 0;
                if (!d) {
                    object f_e = null;
                    return f_e;
                }
                Expression2 pn_e = GetParameter(0);
                d = pn_e is ColumnReference;
                if (d) {
                    string pn_g = ((ColumnReference)(object)pn_e).GetLowerName();
                    // The cache lives in the EvaluationContext under the lowercase column name.
                    // Two references whose names differ only in case share one entry.
                    CachedFunction.CacheOptions pn_h = (CachedFunction.CacheOptions)b.GetValue(pn_g);
                    d = pn_h == null;
                    if (d) {
                        string pn_i = (string)pn_e.Evaluate(b, c);
                        // Returns null without caching when StringUtil.yv of the value is false,
                        // so the next evaluation tries again.
                        d = !StringUtil.yv(pn_i);
                        if (!d) {
                            object f_j = null;
                            return f_j;
                        }
                        pn_h = new CachedFunction.CacheOptions();
                        pn_h.ApplySetting(pn_i);
                        b.SetValue(pn_g, pn_h);
                    }
                    FunctionDefinition dm_j = ResolveFunction(b);
                    // The first argument is the cached channel, not the column value. The
                    // remaining arguments are evaluated again on every call.
                    this.Arguments[0] = pn_h.options;
                    for (int pn_k = 1; pn_k < this.Arguments.Length; pn_k++) {
                        this.Arguments[pn_k] = GetParameter(pn_k).Evaluate(b, c);
                    }
                    object f_k = dm_j.Go(GetContext(b), this.Arguments);
                    return f_k;
                }
                object pn_l = base.Evaluate(b, c);
                return pn_l;
            }
        }
        /// <summary>
        /// Holds a TextRequestChannel set up with three fixed settings. ApplySetting sends the
        /// column text to it, and Release disposes it.
        /// </summary>
        internal sealed class CacheOptions : CacheEntry2 {
            public readonly TextRequestChannel options;
            public CacheOptions() {
                options = new TextRequestChannel ((TextChannelOptions)null);
                this.options.i(true);
                this.options.h("CacheContent=False");
                this.options.h("FireEventsOnBrackets=True");
                this.options.h("StringProcessingOptions=1");
            }
            public void ApplySetting(string b) {
                this.options.SendText(b);
            }
            public void Release() {
                this.options.Dispose();
            }
        }
    }
#endregion
#region RowNumberFunction - class
    /// <summary>
    /// Returns the context's GetScopeDepth. The cast throws InvalidCastException for any context
    /// that is not a DefaultEvaluationContext.
    /// </summary>
    sealed class RowNumberFunction : FunctionExpression {
        public RowNumberFunction(RoutineReference b, TypedList<Expression2> c)
            : base(b, "_ROW_NUMBER_", c) {
        }
        public override object Evaluate(EvaluationContext b, DbConnection2 c) {
            object pn_e = ((DefaultEvaluationContext)(object)b).GetScopeDepth();
            return pn_e;
        }
    }
#endregion
#region NegateFunction - class
    /// <summary>
    /// Changes only type inference: the type is the first parameter's, cached after the first call.
    /// </summary>
    sealed class NegateFunction : FunctionExpression {
        ColumnMapping typeInfo = null;
        public NegateFunction(RoutineReference b, TypedList<Expression2> c)
            : base(b, "NEGATE", c) {
        }
        public override ColumnMapping GetTypeInfo(EvaluationContext b) {
            bool c = !(this.typeInfo == null);
            if (!c) {
                this.typeInfo = GetParameter(0).GetTypeInfo(b);
            }
            ColumnMapping pn_e = this.typeInfo;
            return pn_e;
        }
    }
#endregion
#region SumFunction - class
    sealed class SumFunction : FunctionExpression {
        ColumnMapping typeInfo = null;
        public SumFunction(RoutineReference b, TypedList<Expression2> c)
            : base(b, "SUM", c) {
        }
        /// <summary>
        /// Widens the base type X. A base of 2 becomes 11, and 10 or 11 becomes 12, with sizes from
        /// ComputeColumnSizes. Any other code keeps the base mapping. For example, a base X of 10
        /// gives a new mapping with X 12.
        /// </summary>
        public override ColumnMapping GetTypeInfo(EvaluationContext b) {
            bool c = !(typeInfo == null);
            if (!c) {
                ColumnMapping pn_d = base.GetTypeInfo(b);
                int ok_e = -1;
                {
                    int typeCode = pn_d.X;
                    switch (typeCode) {
                        case 2: {
                            ok_e = 11;
                            break;
                        }
                        case 10:
                        case 11: {
                            ok_e = 12;
                            break;
                        }
                    }
                }
                {
                    c = ok_e == -1;
                    if (!c) {
                        int[] pn_h = SchemaHelper.ComputeColumnSizes(b.GetHost(), ok_e, null, null, null, false);
                        typeInfo = new ColumnMapping(ok_e, pn_h[0], pn_h[1], pn_h[2]);
                    }
                    else {
                        typeInfo = pn_d;
                    }
                }
            }
            ColumnMapping pn_j = typeInfo;
            return pn_j;
        }
    }
#endregion
#region AverageFunction - class
    sealed class AverageFunction : FunctionExpression {
        ColumnMapping typeInfo = null;
        public AverageFunction(RoutineReference b, TypedList<Expression2> c)
            : base(b, "AVG", c) {
        }
        /// <summary>
        /// Keeps the base mapping for X of 5, 6, 7 or 17. Every other code becomes 8 with fresh
        /// sizes. For example, X 3 gives 8, while X 6 stays as it is.
        /// </summary>
        public override ColumnMapping GetTypeInfo(EvaluationContext b) {
            bool c = !(typeInfo == null);
            if (!c) {
                ColumnMapping pn_d = base.GetTypeInfo(b);
                int ok_e = -1;
                {
                    int typeCode = pn_d.X;
                    switch (typeCode) {
                        case 5:
                        case 6:
                        case 7:
                        case 17: {
                            break;
                        }
                        default: {
                            ok_e = 8;
                            break;
                        }
                    }
                }
                {
                    c = ok_e == -1;
                    if (!c) {
                        int[] pn_h = SchemaHelper.ComputeColumnSizes(b.GetHost(), ok_e, null, null, null, false);
                        typeInfo = new ColumnMapping(ok_e, pn_h[0], pn_h[1], pn_h[2]);
                    }
                    else {
                        typeInfo = pn_d;
                    }
                }
            }
            ColumnMapping pn_j = typeInfo;
            return pn_j;
        }
    }
#endregion
#region GreatestFunction - class
    sealed class GreatestFunction : FunctionExpression {
        ColumnMapping typeInfo = null;
        public GreatestFunction(RoutineReference b, TypedList<Expression2> c)
            : base(b, "GREATEST", c) {
        }
        /// <summary>
        /// A null result from the base stays null. Any other result is converted to this node's X
        /// and k.
        /// </summary>
        public override object Evaluate(EvaluationContext b, DbConnection2 c) {
            object pn_e = base.Evaluate(b, c);
            bool d = !(pn_e == null);
            if (!d) {
                object f_g = null;
                return f_g;
            }
            ColumnMapping pn_g = GetTypeInfo(b);
            object f_h = b.GetPrimaryConverter().ConvertTo(pn_e, pn_g.X, pn_g.k, null);
            return f_h;
        }
        /// <summary>
        /// Walks the parameters and replaces the current type whenever it is null or
        /// TypePrecedence.IsIncompatible(current, next) is true. For example, with types A and B
        /// where that check is true, the result is B. With no parameters it throws "Invalid
        /// GREATEST expression.".
        /// </summary>
        public override ColumnMapping GetTypeInfo(EvaluationContext b) {
            bool c = !(typeInfo == null);
            if (!c) {
                int hq_d = GetParameterCount();
                for (int pn_e = 0; pn_e < hq_d; pn_e++) {
                    ColumnMapping pn_f = GetParameter(pn_e).GetTypeInfo(b);
                    c = this.typeInfo != null && !TypePrecedence.IsIncompatible(this.typeInfo.X, pn_f.X);
                    if (!c) {
                        this.typeInfo = pn_f;
                    }
                }
                c = this.typeInfo == null;
                if (c) {
                    string pn_e = "Formula";
                    string pn_f = "Invalid GREATEST expression.";
                    string[] pn_g = new string[0];
                    throw ErrorFactory.q(pn_e, pn_f, pn_g);
                }
            }
            ColumnMapping pn_d = this.typeInfo;
            return pn_d;
        }
    }
#endregion
#region LeastFunction - class
    sealed class LeastFunction : FunctionExpression {
        ColumnMapping typeInfo = null;
        public LeastFunction(RoutineReference c, TypedList<Expression2> d)
            : base(c, "LEAST", d) {
        }
        /// <summary>
        /// Same flow as GreatestFunction: null stays null, and anything else is converted to the
        /// inferred X and k.
        /// </summary>
        public override object Evaluate(EvaluationContext c, DbConnection2 d) {
            object pn_i = base.Evaluate(c, d);
            bool j = !(pn_i == null);
            if (!j) {
                object l_k = null;
                return l_k;
            }
            ColumnMapping pn_k = GetTypeInfo(c);
            object l_l = c.GetPrimaryConverter().ConvertTo(pn_i, pn_k.X, pn_k.k, null);
            return l_l;
        }
        /// <summary>
        /// Uses the same type walk as GreatestFunction. An empty parameter list throws "Invalid
        /// LEAST expression.".
        /// </summary>
        public override ColumnMapping GetTypeInfo(EvaluationContext c) {
            bool d = !(typeInfo == null);
            if (!d) {
                int hq_i = GetParameterCount();
                for (int pn_j = 0; pn_j < hq_i; pn_j++) {
                    ColumnMapping pn_l = GetParameter(pn_j).GetTypeInfo(c);
                    d = typeInfo != null && !TypePrecedence.IsIncompatible(typeInfo.X, pn_l.X);
                    if (!d) {
                        typeInfo = pn_l;
                    }
                }
                d = typeInfo == null;
                if (d) {
                    string pn_j = "Formula";
                    string pn_k = "Invalid LEAST expression.";
                    string[] pn_l = new string[0];
                    throw ErrorFactory.q(pn_j, pn_k, pn_l);
                }
            }
            ColumnMapping pn_i = typeInfo;
            return pn_i;
        }
    }
#endregion
#region ExpressionFunction - class
    sealed class ExpressionFunction : FunctionExpression {
        ColumnMapping typeInfo = null;
        public ExpressionFunction(RoutineReference b, TypedList<Expression2> c)
            : base(b, "EXPR", c) {
        }
        /// <summary>
        /// Prefers the metadata the context finds for Source. Otherwise three parameters pick a
        /// type from the operator, and one parameter copies its type. Any other count leaves -99 as
        /// the code passed to ComputeColumnSizes.
        /// </summary>
        public override ColumnMapping GetTypeInfo(EvaluationContext b) {
            bool c = !(typeInfo == null);
            if (!c) {
                int ok_d = -99;
                ColumnMetadata pn_e = b.FindFunction(this.Source);
                c = pn_e != null;
                if (c) {
                    ok_d = pn_e.GetPrecision();
                }
                else {
                    int pn_h = GetParameterCount();
                    c = pn_h == 3;
                    if (c) {
                        // The operator text comes from evaluating the first parameter with a null
                        // connection, and is cast to string. BinaryOperator.c gives 16. Any other
                        // operator gives TypeCoercionTable.GetCommonType of the second and third
                        // parameters' X.
                        object pn_i = GetParameter(0).Evaluate(b, null);
                        BinaryOperator pn_k = ExprFunction.ParseOperator((string)pn_i);
                        c = !(pn_k == BinaryOperator.c);
                        if (!c) {
                            ok_d = 16;
                        }
                        else {
                            ok_d = TypeCoercionTable.GetCommonType(GetParameter(1).GetTypeInfo(b).X, GetParameter(2).GetTypeInfo(b).X);
                        }
                    }
                    else {
                        c = pn_h == 1;
                        if (c) {
                            ok_d = GetParameter(0).GetTypeInfo(b).X;
                        }
                    }
                }
                int[] pn_m = SchemaHelper.ComputeColumnSizes(b.GetHost(), ok_d, null, null, null, false);
                typeInfo = new ColumnMapping(ok_d, pn_m[0], pn_m[1], pn_m[2]);
            }
            ColumnMapping pn_d = typeInfo;
            return pn_d;
        }
        /// <summary>
        /// Converts whatever the base evaluation returns to the inferred X and k, with no separate
        /// null check.
        /// </summary>
        public override object Evaluate(EvaluationContext b, DbConnection2 c) {
            object pn_e = base.Evaluate(b, c);
            ColumnMapping pn_f = GetTypeInfo(b);
            object pn_g = b.GetPrimaryConverter().ConvertTo(pn_e, pn_f.X, pn_f.k, null);
            return pn_g;
        }
    }
#endregion
}
#pragma warning restore 162,219
