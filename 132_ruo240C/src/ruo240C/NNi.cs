/*
 * Drives a component that builds archives from a list of entries, and that reads, extracts and
 * checks the entries of an existing archive. Settings are held in fields. They are set either
 * through the small accessor pairs or by name through aP, and several of them are pushed down to
 * every entry in l when changed. Compression runs sgl, then uK for each selected entry, then P,
 * which describes the entry, streams its data into the writer jun and returns the result for uK to
 * copy back into the entry. Reading runs sgY, then LoadEntries, which rebuilds l from the reader
 * jtz so that entry i in l matches archive entry i; extraction, password setup and the check z all
 * index jtz with that same number. The operation field keeps the writer open between sgl calls
 * when CloseArchiveAfterCompress is false.
 */
using System;
using System.ComponentModel;
using NSoundCode;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using ruo240C;
using System.Security.Cryptography;
using ntJ;
namespace ruo240C
{
    /// <summary>
    /// Holds one reader (jtz) for archive access and, while compressing, one writer (jun); jun is
    /// built anew only when operation is idle.
    /// </summary>
    internal class NNi : lzW, lzx
    {

        /// <summary>
        /// Reader for the current archive, created by sgY from a stream, from in-memory bytes or
        /// from a file name. sgd, sgg, sgV, sYZ and z use it, and C calls its E method while
        /// leaving the field set.
        /// </summary>
        protected internal NmE jtz;

        /// <summary>
        /// Forwards the buffer and count to L, together with the archive name e and the running
        /// byte total isp that P keeps up to date.
        /// </summary>
        public void Re(byte[] buffer, int offset, int count)
        {
            L(buffer, count, e, isp);
        }

        /// <summary>
        /// sgl passes this offset to the writer through sRF before any entry is written, and sgN
        /// puts it back to 0.
        /// </summary>
        public void r(long number)
        {


            startingOffset = number;

        }

        public long G()
        {


            long ret3 = startingOffset;
            return ret3;

        }

        /// <summary>
        /// Null becomes an empty string, and the value is copied to every entry currently in l;
        /// LoadEntries also gives it to each entry it builds. While it is non-empty, P uses it in
        /// place of each entry's own password and takes the encryption level from
        /// encryptionAlgorithm.
        /// </summary>
        public virtual void W(string item)
        {
            defaultPassword = (item == null) ? "" : item;

            int i5 = 0;
            while (i5 < this.l.Count)
            {
                ((NNJ)this.l[i5]).y(defaultPassword);
                i5++;

            }


        }


        /// <summary>
        /// When true, sgl finishes and closes the writer at the end of each call; when false, the
        /// writer stays in jun and the next sgl call appends to it.
        /// </summary>
        public bool A()
        { bool ret6 = closeArchiveAfterCompress;
            return ret6;
        }
        public void G(bool boolean) { closeArchiveAfterCompress = boolean; }


        /// <summary>
        /// Selects the compressor r builds and the value P passes to L for compressed entries. 0, 1
        /// and 2 are handled; any other value makes r fall back to NOP and leaves P's branch
        /// without an L call.
        /// </summary>
        public int W()
        { int ret7 = compressionMethod;
            return ret7;
        }
        public void q(int number)
        { compressionMethod = number; }


        /// <summary>
        /// Passed to NtC as its second argument when the method is 1; it defaults to 64.
        /// </summary>
        public int S()
        { int ret8 = subAllocSize;
            return ret8;
        }
        public void b(int number)
        { subAllocSize = number; }


        /// <summary>
        /// Passed to NtC as its first argument when the method is 1; it defaults to 16.
        /// </summary>
        public int D()
        { int ret9 = maximumModelOrder;
            return ret9;
        }
        public void I(int number)
        { maximumModelOrder = number; }

        /// <summary>
        /// Becomes the level P uses for encrypted entries whenever a default password is set. At 0,
        /// P computes a CRC first instead of calling H.
        /// </summary>
        public void f(int number)
        {


            encryptionAlgorithm = number;

        }

        /// <summary>
        /// Null becomes an empty string. sgl hands this value to the writer through sRN, and
        /// LoadEntries replaces it with the value read from the archive.
        /// </summary>
        public void v(string item)
        {

            bool b124 = !(item == null);
            if (!b124)
            {
                item = "";
            }

            jub = item;

        }

        public override RdK sgw()
        {
            RdK
           ret10 = this.l;
            return ret10;

        }
        protected internal override void sgM()
        {
            // Each call appends exactly one new Ntm, which LoadEntries relies on to keep index i
            // in l matched to archive entry i.
            this.l.Add((object)new Ntm());
        }

        /// <summary>
        /// An empty password gives an empty array. Otherwise NJN.ds is used when V is empty, and
        /// NJN.GG with V as its second argument when V is not.
        /// </summary>
        private byte[] GetPasswordBytes(string item)

        {


            byte[] arret;
            bool pas = !item.Equals("");
            if (!(pas))
            {
                arret = new byte[0];
            }
            else
            { pas = !((lzY)this).V.Equals("");
                if (!(pas))
                {
                    arret = NJN.ds(item);
                }
                else
                {
                    arret = NJN.GG(item, ((lzY)this).V);
                }
            }
            return arret;
        }
        /// <summary>
        /// markastext flag; P copies it onto every new entry through wp, and aP reads and writes it
        /// under that name.
        /// </summary>
        public void k(bool boolean)
        {

            juc = boolean;

        }
        public bool x()
        {    bool ret1 = juc;
             return ret1;

        }
        /// <summary>
        /// Lets a default password be used when the output is a stream (g set or isi given);
        /// without it, sgl reports error 106 in that case.
        /// </summary>
        public void y(bool boolean)
        {


            u = boolean;

        }
        public bool q()
        {    bool ret1 = u;
             return ret1;
        }
        public void p(bool boolean)
        {


            jud = boolean;

            int i5 = 0;
            while (i5 < this.l.Count)
            {
                ((NNJ)this.l[i5]).D(boolean);
                i5++;

            }

        }

        public bool f()
        {    bool ret1 = jud;
             return ret1;


        }

        /// <summary>
        /// Clearing archiveData matters because sgY prefers non-empty in-memory bytes over the file
        /// name e; without this, a new name would be ignored while stale bytes remained.
        /// </summary>
        public override void sYh(string item)
        {
            base.sYh(item);
            this.archiveData = null;

        }

        /// <summary>
        /// Gets or sets a setting by name: ksv.S tests each name, and ksv.x selects reading. A read
        /// returns the current value as text, with booleans rendered by C# as "True" or "False". A
        /// write takes the value from ksv (v for booleans, j for integers, r for the offset, E for
        /// the salt) and returns an empty string. Names not listed go to base.aP; for example,
        /// reading CompressionMethod on a fresh object returns "0".
        /// </summary>
        protected internal override string aP(NJl ksv)
        {

            byte[] item;
            int number;
            string ret;
            bool b126 = !ksv.S("StartingOffset");
            if (!(b126))
            {

                b126 = !ksv.x();
                if (!(b126))
                {
                    return this.G() + "";
                } else
                {
                    r(ksv.r());
                }

            }
            else
            { b126 = !ksv.S("markastext");
                if (!(b126))
                {
                    b126 = !ksv.x();

                    if (!(b126))
                    {
                        return (x()) + "";
                    }
                    else
                    {
                        k(ksv.v());
                    }
                }
                else
                {
                    b126 = !ksv.S("writetoprogressevent");
                    if (!(b126))
                    {
                        b126 = !ksv.x();
                        if (!(b126))
                        {
                            return (((lzY)(this)).G()) + "";
                        }
                        else
                        {
                            ((lzY)this).b(ksv.v());
                        }
                    }
                    else
                    {
                        b126 = !ksv.S("enablestreamingencryption");
                        if (!(b126))
                        {
                            b126 = !ksv.x();
                            if (!(b126))
                            {
                                return (q()) + "";
                            }
                            else
                            {
                                y(ksv.v());
                            }
                        }
                        else
                        {
                            b126 = !ksv.S("aesgenerateuniquekeys");
                            if (!(b126))
                            {
                                b126 = !ksv.x();
                                if (!(b126))
                                {
                                    return (f()) + "";
                                }
                                else
                                {
                                    p(ksv.v());
                                }
                            }
                            else
                            {
                                b126 = !ksv.S("ignoreversion");
                                if (!(b126))
                                {
                                    b126 = !ksv.x();

                                    if (!(b126))
                                    {
                                        return (ignoreVersion) + "";
                                    }
                                    else
                                    {
                                        ignoreVersion = ksv.v();
                                    }
                                }
                                else
                                {
                                    b126 = !ksv.S("Files.CompressionLevel");
                                    if (!(b126))
                                    {
                                        // Indexed names use ksv.C as the entry position. A read
                                        // needs it below l.Count, while a write indexes l directly
                                        // with it.
                                        b126 = !ksv.x() || !(ksv.C() < this.l.Count);

                                        if (!(b126))
                                        {
                                            return (((Ntm)this.l[ksv.C()]).j()) + "";
                                        }
                                        else
                                        {
                                            ((Ntm)this.l[ksv.C()]).x(ksv.j());
                                        }
                                    }
                                    else
                                    {
                                        b126 = !ksv.S("Files.Salt");
                                        if (!(b126))
                                        {
                                            b126 = !ksv.x() || !(ksv.C() < this.l.Count);

                                            if (!(b126))
                                            {
                                                // The stored salt goes out through NJN.n with 8 and
                                                // then NJN.dX. A written value comes back through
                                                // NJN.dA and NJN.y with 8 before Uo stores it on the
                                                // entry.
                                                item = ((Ntm)this.l[ksv.C()]).SS();
                                                return NJN.dX(NJN.n(8, item));
                                            }
                                            else
                                            {
                                                item = NJN.y(8, NJN.dA(ksv.E()));
                                                ((Ntm)this.l[ksv.C()]).Uo(item);
                                            }
                                        }
                                        else
                                        {
                                            b126 = !ksv.S("UseFileModifiedByte");
                                            if (!(b126))
                                            { b126 = !ksv.x();
                                                if (!(b126))
                                                {
                                                    return (useFileModifiedByte) + "";
                                                }
                                                else
                                                {
                                                    useFileModifiedByte = ksv.v();
                                                }
                                            }
                                            else
                                            {
                                                b126 = !ksv.S("InheritPermissions");
                                                if (!(b126))
                                                {
                                                    b126 = !ksv.x();

                                                    if (!(b126))
                                                    {
                                                        return (this.inheritPermissions) + "";
                                                    }
                                                    else
                                                    {
                                                        this.inheritPermissions = ksv.v();
                                                    }
                                                }
                                                else
                                                {
                                                    b126 = !ksv.S("CompressionMethod");
                                                    if (!(b126))
                                                    {
                                                        b126 = !ksv.x();
                                                        if (!(b126))
                                                        {
                                                            return (W()) + "";
                                                        }
                                                        else
                                                        {
                                                            q(ksv.j());
                                                        }
                                                    }
                                                    else
                                                    {
                                                        b126 = !ksv.S("SubAllocSize");
                                                        if (!(b126))
                                                        {
                                                            b126 = !ksv.x();

                                                            if (!(b126))
                                                            {
                                                                return (S()) + "";
                                                            }
                                                            else
                                                            {
                                                                b(ksv.j());
                                                            }
                                                        }
                                                        else
                                                        {
                                                            b126 = !ksv.S("MaximumModelOrder");
                                                            if (!(b126))
                                                            {
                                                                b126 = !ksv.x();
                                                                if (!(b126))
                                                                {
                                                                    return (D()) + "";
                                                                }
                                                                else
                                                                {
                                                                    I(ksv.j());
                                                                }
                                                            }
                                                            else
                                                            {
                                                                b126 = !ksv.S("BlockSize");
                                                                if (!(b126))
                                                                {
                                                                    b126 = !ksv.x();
                                                                    if (!(b126))
                                                                    {
                                                                        return (blockSize) + "";
                                                                    }
                                                                    else
                                                                    {
                                                                        blockSize = ksv.j();
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    b126 = !ksv.S("CloseArchiveAfterCompress");
                                                                    if (!(b126))
                                                                    {
                                                                        b126 = !ksv.x();
                                                                        if (!(b126))
                                                                        {
                                                                            return (A()) + "";
                                                                        }
                                                                        else
                                                                        {
                                                                            this.G(ksv.v());
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // The file hash is read-only; a write request for
                                                                        // this name falls through and returns an empty
                                                                        // string.
                                                                        b126 = !ksv.S("Files.FileHash");

                                                                        if (!(b126))
                                                                        {
                                                                            b126 = !ksv.x() || !(ksv.C() < this.l.Count);

                                                                            if (!(b126))
                                                                            {
                                                                                return ((Ntm)this.l[ksv.C()]).SU();
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            b126 = !ksv.S("forceZip64Format");
                                                                            if (!(b126))
                                                                            {
                                                                                b126 = !ksv.x();
                                                                                if (!(b126))
                                                                                {
                                                                                    return (forceZip64) + "";
                                                                                }
                                                                                else
                                                                                {
                                                                                    forceZip64 = ksv.v();
                                                                                }

                                                                            }
                                                                            else
                                                                            {
                                                                                b126 = !ksv.S("usePlatformCompressionApi");
                                                                                if (!(b126))
                                                                                {
                                                                                    b126 = !ksv.x();

                                                                                    if (!(b126))
                                                                                    {
                                                                                        return (usePlatformCompressionApi) + "";
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        usePlatformCompressionApi = ksv.v();
                                                                                    }

                                                                                }
                                                                                else
                                                                                {
                                                                                    b126 = !ksv.S("EnableDeleteFileEvents");
                                                                                    if (!(b126))
                                                                                    {
                                                                                        b126 = !ksv.x();

                                                                                        if (!(b126))
                                                                                        {
                                                                                            return (enableDeleteFileEvents) + "";
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            enableDeleteFileEvents = ksv.v();
                                                                                        }

                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Read-only, it runs the full check z on entry
                                                                                        // ksv.C, where a negative index checks every entry,
                                                                                        // and returns the result as True or False.
                                                                                        b126 = !ksv.S("VerifyPassword");
                                                                                        if (!(b126))
                                                                                        {
                                                                                            b126 = !ksv.x();
                                                                                            if (!(b126))
                                                                                            {
                                                                                                number = ksv.C();

                                                                                                return (z(number)) + "";
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            b126 = !ksv.S("UseIBM437AsDefaultEncoding");
                                                                                            if (!(b126))
                                                                                            {
                                                                                                b126 = !ksv.x();

                                                                                                if (!(b126))
                                                                                                {
                                                                                                    return (useIbm437Encoding) + "";
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    useIbm437Encoding = ksv.v();
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                return base.aP(ksv);
                                                                                            }

                                                                                        }

                                                                                    }

                                                                                }

                                                                            }

                                                                        }

                                                                    }

                                                                }

                                                            }

                                                        }

                                                    }

                                                }

                                            }

                                        }

                                    }

                                }

                            }

                        }

                    }

                }
            }

            // Reached after every write handled here and after a write request for a read-only
            // name, so these yield an empty string.
            ret = "";
            return ret;

        }


        /// <summary>
        /// In-memory archive bytes. sgY uses them when no stream isj is set and they are non-empty;
        /// sYh clears them.
        /// </summary>
        private byte[] archiveData = null;

        /// <summary>
        /// Archive-level text passed to the writer through sRN, set through v and replaced from the
        /// reader in LoadEntries.
        /// </summary>
        protected internal string jub = "";

        internal bool juc = false;

        internal bool u = false;

        internal bool jud = false;

        /// <summary>
        /// Passed to every NmE constructor in sgY.
        /// </summary>
        private bool ignoreVersion = false;

        /// <summary>
        /// When true, P marks encrypted entries with b(true) instead of computing a CRC in advance,
        /// so the source is read only once.
        /// </summary>
        private bool useFileModifiedByte = false;

        private bool inheritPermissions = false;

        private string defaultPassword = "";

        private int encryptionAlgorithm = 0;

        private long startingOffset = 0;

        private int compressionMethod = 0;

        /// <summary>
        /// These defaults (64, 16 and 9) are the values r hands to NtC and NtY unless they are
        /// changed through aP or the setters.
        /// </summary>
        private int subAllocSize = 64;

        private int maximumModelOrder = 16;

        private int blockSize = 9;

        private bool closeArchiveAfterCompress = true;

        /// <summary>
        /// Either OperationIdle or OperationCompressing. A non-idle value means an earlier sgl call
        /// left jun open, so the next sgl skips setup and calls j() before adding entries.
        /// </summary>
        private int operation = OperationIdle;

        /// <summary>
        /// Sets A(true) on every non-directory entry in P, and makes sgl call sRV(true) on the
        /// writer.
        /// </summary>
        private bool forceZip64 = false;

        /// <summary>
        /// Consulted by GetEncodingName only when NJN.dL holds for V.
        /// </summary>
        private bool useIbm437Encoding = true;

        /// <summary>
        /// Set by LoadEntries and cleared by sgN; when it is false, z opens the archive first.
        /// </summary>
        private bool archiveLoaded = false;

        private bool enableDeleteFileEvents = false;

        private bool usePlatformCompressionApi = false;

        /// <summary>
        /// Writer for the archive being built. It is set in sgl when operation is idle and set back
        /// to null once that call closes it.
        /// </summary>
        internal NmW jun = null;




        /// <summary>
        /// MainControl is kept as lzY.r only when it is an NOJ; that host is what O asks for
        /// replacement passwords and what every NmE receives in sgY.
        /// </summary>
        public NNi(object MainControl, object design) : base(design)
        {
            bool b125 = !(MainControl is NOJ);
            if (!(b125))
            {
                ((lzY)this).r = (NOJ)MainControl;
            }

        }
        /// <summary>Computes the CRC of a file or stream. A stream is moved back to where it was.</summary>
        private long ComputeCrc(string filename, RdU fileStream)
        {
            // Data is read in chunks of lzY.ism bytes until lT returns -1, so a zero-length read
            // does not end the loop.
            byte[] buffer = new byte[lzY.ism];
            int size;
            lRY crc = new lRY();
            bool b127 = !(fileStream == null);
            if (!(b127))
            {
                NFm fStream = new NFm(filename);
                while ((size = fStream.lT(buffer, 0, lzY.ism)) != -1)
                {
                    crc.YR(buffer, 0, size);
                }
                fStream.ssa();
            }
            else
            {
                // For a caller's stream, the bytes read are summed so that Zl can move back by
                // that total, leaving the stream at its start for P to read again. Chunks of 4096,
                // 4096 and 1808 bytes give a total of 10000 and a move of -10000. ssu must then
                // report true, or lJP 106 is thrown.
                long total = 0;
                while ((size = fileStream.lT(buffer, 0, lzY.ism)) != -1)
                {
                    total += size;
                    crc.YR(buffer, 0, size);
                }
                fileStream.Zl(-total);
                if (!fileStream.ssu())
                {
                    throw new lJP(106, "The input stream does not support seeking. Please use a stream that supports seeking.");
                }
            }
            return crc.sXg();
        }

        /// <summary>Compresses a file into the archive.</summary>
        public NmF P(string newFilename, string fileToAdd, int attributes, string comment, RdU fileStream, long create, NmW archive2, int level, string password, bool encryptBool, int CompressionMethod, bool LeaveStreamOpen, byte[] Attributes)
        {
            // Only Nms and Nmx writers get a progress call from this method after each chunk;
            // other writers get none from here.
            bool reportProgress = archive2 is Nms || archive2 is Nmx;
            NmF addedFile = new NmF(newFilename);
            // With no stream and LeaveStreamOpen set, the entry time comes from NJB.v on the file
            // path, and the file itself is opened further down. Otherwise the caller's create
            // value is used.
            if (fileStream == null && LeaveStreamOpen)
            {
                addedFile.gA(new NJB(fileToAdd).v());
            }
            else
            {
                addedFile.gA(create);
            }
            addedFile.wm(attributes);
            addedFile.wS(comment);
            addedFile.wp(this.x());
            // The entry is treated as a folder when uI holds for the path or attribute bit 16 is
            // set. Such an entry gets fixed zero values, is registered with sRR and is returned
            // without any data written or sRg called.
            bool b128 = !uI(fileToAdd) && ((attributes & 16) != 16);
            if (!(b128))
            {
                // a directory
                addedFile.L(0);
                addedFile.wy(10);
                addedFile.p(0L);
                addedFile.m(0L);
                archive2.sRR(addedFile);
            }
            else
            {
                // A negative method falls back to iso. A method of 0 stores the entry with L(0)
                // and wy(10), like a folder. Any other value leaves L to the field
                // compressionMethod: 0 gives 8, 1 gives 98 and 2 gives 12, and only the 0 case
                // also calls sRg with the method.
                if (CompressionMethod < 0)
                {
                    CompressionMethod = iso;
                }

                addedFile.C(CompressionMethod);
                if (CompressionMethod == 0)
                {
                    addedFile.L(0);
                    addedFile.wy(10);
                }
                else if (compressionMethod == 0)
                {
                    addedFile.L(8);
                    archive2.sRg(CompressionMethod);
                }
                else if (compressionMethod == 1)
                {
                    addedFile.L(98);
                }
                else if (compressionMethod == 2)
                {
                    addedFile.L(12);
                }

                // Encryption applies when either the default or the entry password is set. The
                // default password, when present, decides the password, the flag (jud) and the
                // level (encryptionAlgorithm). For example, an empty default with entry password
                // "p", encryptBool true and level 3 leads to H(3). A default with
                // encryptionAlgorithm 0 computes a CRC first, unless useFileModifiedByte is true.
                if (!(defaultPassword.Equals("") && password.Equals("")))
                {
                    addedFile.wA(((lzY)this).V);
                    addedFile.wL((defaultPassword.Equals("")) ? password : defaultPassword);
                    addedFile.S(true);
                    addedFile.I((defaultPassword.Equals("")) ? encryptBool : jud);
                    addedFile.z(Attributes);
                    level = (defaultPassword.Equals("")) ? level : encryptionAlgorithm;

                    if (level == 0)
                    {
                        if (!(useFileModifiedByte))
                        {
                            addedFile.E(ComputeCrc(fileToAdd, fileStream));
                        }
                        else
                        {
                            addedFile.b(true);
                        }
                    }
                    else
                    {
                        addedFile.H(level);
                    }
                }

                // Sizes above 4,200,000,000 bytes, a little under 2^32, set A(true), the same flag
                // forceZip64 sets. For a stream its N.Length is used, otherwise NJB.t on the path.
                if (fileStream != null)
                {
                    if (fileStream.N.Length > 4200000000L)
                    {
                        addedFile.A(true);
                    }
                }
                else
                {
                    if ((new NJB(fileToAdd).t()) > 4200000000L)
                    {
                        addedFile.A(true);
                    }
                }

                if (forceZip64)
                {
                    addedFile.A(true);
                }

                // The entry is registered with sRR before any lB call writes its data, and sRg
                // runs only after the loop finishes without an abort.
                archive2.sRR(addedFile);

                // The file is opened here only in the no-stream, LeaveStreamOpen case; with no
                // stream and LeaveStreamOpen false, no data loop runs.
                if (fileStream == null && LeaveStreamOpen)
                {
                    fileStream = new NFm(fileToAdd);
                }

                if (fileStream != null)
                {
                    System.Security.Cryptography.HashAlgorithm h = null;

                    // A hash is computed only when NJN.dL does not hold for base.x(). An algorithm
                    // RmH.I cannot create becomes lJP 300.
                    bool b129 = NJN.dL(base.x());
                    if (!(b129))
                    {
                        try
                        {
                            h = RmH.I(base.x());
                        }
                        catch (System.Security.Cryptography.CryptographicException)
                        {
                            throw new lJP(300, "Not supported hash algorithm:" + base.x());
                        }
                    }

                    byte[] data = new byte[lzY.ism];

                    int size = 0;
                    try
                    {
                        byte[] hashOutput = new byte[lzY.ism];
                        // The loop stops at the end of the data (-1) or as soon as isd is set, and
                        // isp grows by each chunk's size before progress is reported.
                        while ((size = fileStream.lT(data, 0, lzY.ism)) != -1 && !isd)
                        {

                            isp = isp + size;
                            if (reportProgress)
                            {
                                L(null, 0, e, isp);
                            }
                            // Empty chunks are not hashed. The final TransformFinalBlock call with
                            // a count of 0 completes the hash, so h.Hash can be read and stored
                            // with f.
                            if (h != null && size > 0)
                            {
                                try
                                {
                                    h.TransformBlock(data, 0, size, hashOutput, 0);
                                }
                                catch (System.Security.Cryptography.CryptographicException ex)
                                {
                                    throw new lJP(301, "Error computing hash:" + lJP.W(ex));
                                }
                            }

                            archive2.lB(data, 0, size);
                            aY(0);
                        }
                        if (h != null)
                        {
                            try
                            {
                                h.TransformFinalBlock(RlF.s, 0, 0);
                            }
                            catch (System.Security.Cryptography.CryptographicException ex)
                            {
                                throw new lJP(301, "Error computing hash:" + lJP.W(ex));
                            }
                            addedFile.f(h.Hash);
                        }
                    }
                    finally
                    {
                        // ssa is called on the stream in every case, including a stream passed in
                        // by the caller and an exception leaving the loop.
                        fileStream.ssa();
                    }
                }
                // On abort, null is returned without calling sRg, and uK then leaves the entry
                // unchanged.
                if (isd)
                { // aborted
                    return null;
                }
                archive2.sRg();
            }
            return addedFile;
        }

        /// <summary>Adds the entry at the given index to the archive unless it is skipped.</summary>
        protected internal virtual void uK(int index, NmW archive)
        {
            // skip is a one-element array so that f can change it in place. It starts from D's
            // answer and is forced to true when base.r rejects the index, after j reports error
            // 136.
            bool[] skip = new bool[1];
            skip[0] = D(((NNJ)this.l[index]).t(), index);
            bool b130 = base.r(index);
            if (!(b130))
            {
                skip[0] = true;
                j("File has relative path outside the root folder.", 136, index, ((NNJ)this.l[index]).E(), true);
            }
            f(index, skip);
            if (skip[0])
            {
                return;
            }

            bool b131;
            // Attributes are refreshed from disk only for an entry with no stream whose path
            // satisfies uI; other entries keep the attributes already stored.
            if (((NNJ)this.l[index]).SW() == null)
            {
                b131 = !uI(((NNJ)this.l[index]).t());
            }
            else
            {
                b131 = true;
            }
            if (!(b131))
            {
                int fileAttributes = D(new NJB(((NNJ)this.l[index]).t()), true);
                ((NNJ)this.l[index]).k(fileAttributes);
            }

            int entryAttributes = ((NNJ)this.l[index]).x();
            string entryPassword = ((NNJ)this.l[index]).G();
            if (entryPassword == null)
            {
                entryPassword = "";
            }
            // O can replace the password through this one-element array. Without an NOJ host, the
            // password stays as read, with null turned into an empty string.
            string[] newPassword = new string[1];
            newPassword[0] = entryPassword;
            this.O(index, newPassword);
            if (!entryPassword.Equals(newPassword[0]))
            {
                entryPassword = newPassword[0];
            }

            // Arguments go by position: name E, path t, attributes, comment U, stream SW, time
            // from NJC.A, level q, password, flag S, method j, C as LeaveStreamOpen, and the SS
            // bytes that P hands to z.
            NmF addedFile = this.P(((NNJ)this.l[index]).E(), ((NNJ)this.l[index]).t(), entryAttributes, ((NNJ)this.l[index]).U(), ((NNJ)this.l[index]).SW(), NJC.A(((NNJ)this.l.m(index)).W()), archive, ((NNJ)this.l[index]).q(), entryPassword, ((NNJ)this.l[index]).S(), ((NNJ)this.l[index]).j(), ((NNJ)this.l[index]).C(), ((NNJ)this.l[index]).SS());
            // Results are copied back, and base.p(index) is called, only for entries that
            // completed without an abort.
            if (!isd)
            {
                ((NNJ)this.l[index]).S(addedFile.D());
                ((NNJ)this.l[index]).f(addedFile.m());
                ((NNJ)this.l[index]).A(addedFile.E());
                ((NNJ)this.l[index]).U(true);
                ((NNJ)this.l[index]).Ug(addedFile.S());
                base.p(index);
            }
        }

        /// <summary>
        /// Builds a new compressor on each call from the current settings. 1 gives NtC with maximum
        /// model order then sub-allocation size, 2 gives NtY with blockSize, and 0 or any other
        /// value gives NOP.
        /// </summary>
        public NtP r()
        {
            NtP ret11;
            switch (compressionMethod)
            {
                case 0:
                    ret11 = new NOP();
                    break;
                case 1:
                    ret11 = new NtC(D(), S());
                    break;
                case 2:
                    ret11 = new NtY(blockSize);
                    break;
                default:
                    ret11 = new NOP();
                    break;
            }

            NtP method = ret11;
            return method;

        }

        /// <summary>Compresses the selected entries into the archive.</summary>
        public override void sgl()
        {
            bool b131;

            try
            {

                NJB ArchEntry;
                NtP method;

                // Setup runs only when no earlier call left the writer open. If sgX returns false,
                // the call ends before s is changed.
                b131 = !(operation == OperationIdle);


                if (!(b131))
                {
                    b131 = sgX();
                    if (!(b131)) {


                        return;

                    }

                    s = 2; // compressing
                    if (!e.Equals(""))
                    {
                        ArchEntry = new NJB(e);
                    }
                    else
                    {
                        ArchEntry = null;
                    }
                    method = r();

                    bool b132;
                    // Writer choice: g with isi gives Nmz on isi with this as the lzx; isi without
                    // g gives Nmz on isi with a null lzx. With g but no isi, it is Nmz on no
                    // stream when e is empty, else on an NFJ over e. With neither, it is Nms over
                    // an lJE on e opened with rw.
                    if (g)
                    {
                        b132 = (isi == null);
                    }
                    else
                    {
                        b132 = true;
                    }

                    b131 = (b132);
                    if (!(b131))
                    {
                        jun = new Nmz(isi, method, ((lzY)this).V, (lzx)this);
                    }
                    else
                        if (isi != null)
                    {
                        jun = new Nmz(isi, method, ((lzY)this).V, (lzx)null);

                    }
                    else
                    {
                        bool b133;
                        if (g)
                        {
                            b133 = !(ArchEntry == null);
                        }
                        else
                        {
                            b133 = true;
                        }

                        b131 = (b133);
                        if (!(b131))
                        {
                            jun = new Nmz((RdU)null, method, ((lzY)this).V, (lzx)this);
                        }
                        else if (g)
                        {
                            jun = new Nmz((RdU)new NFJ(ArchEntry), method, ((lzY)this).V, (lzx)this);

                        }
                        else
                        {
                            jun = new Nms(new lJE(ArchEntry, "rw"), method, ((lzY)this).V);
                        }

                    }
                    

                    // The starting offset, a true flag and jub are handed to the writer before any
                    // entry is added.
                    jun.sRF(this.G());
                    jun.sRM(true);

                    jun.sRN(jub);
                    bool b134;
                    // sRV(true) is called when isq exceeds 4,200,000,000, when forceZip64 is set,
                    // or when l holds 65534 or more entries.
                    if (isq <= 4200000000L)
                    {
                        b134 = !forceZip64;
                    }
                    else
                    {
                        b134 = false;
                    }

                    b131 = (b134);

                    if (!(b131))
                    {
                        jun.sRV(true);
                    }

                    b131 = (this.l.Count < 65534);
                    if (!(b131))
                    {
                        jun.sRV(true);
                    }

                    bool b135;
                    // A default password with stream output (g set or isi given) needs the flag u;
                    // without it, error 106 is reported through W.
                    if (!defaultPassword.Equals(""))
                    {
                        if (!(g))
                        {
                            b135 = (isi == null);
                        }
                        else
                        {
                            b135 = false;
                        }
                    }
                    else
                    {
                        b135 = true;
                    }

                    b131 = (b135);
                    if (!(b131))
                    {
                        b131 = u;
                        if (!(b131))
                        {
                            W(106, "Streaming not supported while encrypting zip files.");
                        }
                    }

                    // When the archive stays open, operation becomes OperationCompressing, so the
                    // next call reuses jun instead of building a new writer.
                    b131 = (A());
                    if (!(b131))
                    {
                        operation = OperationCompressing;
                    }
                }
                else
                {
                    this.j();
                }

                int j = 0;
                while (j < this.l.Count)
                {
                    bool b136;
                    // Only entries selected in c are added. Once isd is set, no further entry is
                    // added, though the loop still runs to the end of l.
                    if (c[j])
                    {
                        b136 = isd;
                    }
                    else
                    {
                        b136 = true;
                    }

                    b131 = (b136);
                    if (!(b131))
                    {

                        uK(j, jun);
                    }

                    j++;
                }

                // Finishing happens only when CloseArchiveAfterCompress is set. sRV() is skipped
                // on abort, and jun is closed with ssa unless the output went to a caller stream
                // isi with isf false.
                b131 = !(A());
                if (!(b131))
                {
                    b131 = (isd);
                    if (!(b131))
                    {
                        jun.sRV();
                    }

                    bool b137;
                    if (isi != null)
                    {
                        b137 = !isf;
                    }
                    else
                    {
                        b137 = false;
                    }

                    b131 = (b137);
                    if (!(b131))
                    {
                        jun.ssa();
                    }

                    jun = null;
                    operation = OperationIdle;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure resets operation to idle and tries to close jun under the same isi
                // and isf rule, swallowing errors from that close.
                operation = OperationIdle;
                try
                {
                    bool b138;
                    if (isi == null || isf)
                    {
                        b138 = (jun == null);
                    }
                    else
                    {
                        b138 = true;
                    }

                    b131 = (b138);
                    if (!(b131))
                    {
                        jun.ssa();
                    }
                }
                catch (System.Exception)
                {
                }

                s = 0;

                // IO errors are converted into component errors.
                bool b139;


                // An IOException goes to f and the method carries on, lJP is rethrown as it is,
                // and any other exception becomes lJP 700 with a message naming its type.
                b139 = !(ex is System.IO.IOException);
                if (!(b139))
                {
                    f(ex);
                }
                else
                {
                    b139 = !(ex is lJP);
                    if (!(b139))
                    {
                        throw (lJP)ex;
                    }
                    string errType = ex.GetType().Name;
                    string msg = "Unknown exception type (" + errType + "): " + lJP.W(ex);
                    throw new lJP(700, msg);
                }
            }
            // s returns to 0 both on the normal path and after an IOException handed to f.
            s = 0;

            bool b140;

            // After an abort, NJB.b is called on the archive path e with its errors ignored, and
            // sgN then resets the component.
            b140 = !(isd);
            if (!(b140))
            {
                try
                {
                    NJB i = new NJB(e);
                    i.b();
                }
                catch (System.Exception)
                {
                }
                sgN();
            }

        }

        /// <summary>Returns the string encoding to use.</summary>
        private string GetEncodingName()
        {

            string ret12;
            // When NJN.dL holds for V, IBM437 is chosen if useIbm437Encoding is set, and V
            // otherwise; when it does not hold, V is returned as it is.
            bool b141 = NJN.dL(((lzY)this).V);
            if (!(b141))
            {
                ret12 = ((lzY)this).V;
            }
            else
            { b141 = !useIbm437Encoding;
                if (!(b141))
                {
                    ret12 = "IBM437";
                }
                else
                {
                    ret12 = ((lzY)this).V;
                }
            }
            return ret12;
        }

        private void LoadEntries(NmE passedArchive1)
        {

            // l is cleared first, and each archive entry gets exactly one new Ntm from sgM, which
            // keeps positions in l aligned with jtz for sgd, sYZ and z.
            this.l.Clear();
            int i = 0;
            while (i < passedArchive1.P)
            {
                NmF archFile = passedArchive1.y(i);
               sgM();

                ((NNJ)this.l.m(i)).L(NJC.x(archFile.YE()));
                ((NNJ)this.l[i]).C(D(archFile.v()).Replace('\u00A0', 'á'));
                ((NNJ)this.l[i]).j(base.U(archFile.v()).Replace('\u00A0', 'á'));
                ((NNJ)this.l[i]).f(archFile.m());
                ((NNJ)this.l[i]).A(archFile.E());
                ((NNJ)this.l[i]).k(archFile.Yv());
                ((NNJ)this.l[i]).r(archFile.Yb());
                ((NNJ)this.l[i]).y(defaultPassword);
                ((NNJ)this.l[i]).Um(archFile.z());
                ((NNJ)this.l[i]).S(archFile.D());
                ((NNJ)this.l[i]).n((archFile.hb()) ? archFile.hS() : 0);
                ((NNJ)this.l[i]).U(true);

                i++;
            }

            // jub is taken from the archive's w value, and archiveLoaded tells z that no reopen is
            // needed.
            jub = passedArchive1.w;
            archiveLoaded = true;

        }


        /// <summary>Opens the archive and reads its entries.</summary>
        public override void sgY()
        {

            // When base.v is true, error 125 is reported before s is set to 1.
            bool b142 = !(base.v());
            if (!(b142))
            {
                W(125, "Component is busy.");
            }

            s = 1;
            try
            {
                // An existing reader is first passed through C, which calls its E, before a new
                // one replaces it.
                bool b143 = (jtz == null);
                if (!(b143))
                {
                    this.C();
                }

                // Sources are tried in order: the stream isj, then archiveData when it is
                // non-empty, then the file name e, with error 119 reported when e is empty.
                b143 = (isj == null);
                if (!(b143))
                {
                    jtz = new NmE(isj, GetEncodingName(), ((lzY)this).r, ignoreVersion);
                }
                else
                { b143 = archiveData != null && archiveData.Length != 0;
                    if (!(b143))
                    { b143 = !e.Equals("");
                        if (!(b143))
                        {
                            W(119, "A valid archive filename must be specified.");
                        }

                        jtz = new NmE(e, GetEncodingName(), ((lzY)this).r, ignoreVersion);
                    }

                    else
                    {
                        jtz = new NmE(archiveData, GetEncodingName(), ((lzY)this).r, ignoreVersion);
                    }
                }

                // Loading runs between construction and k. On any failure, l is emptied and base.f
                // and f(ex) handle the error, so a failed open leaves no entries.
                jtz.C(usePlatformCompressionApi);
                this.LoadEntries(jtz);
                jtz.k();
            }
            catch (System.Exception ex)
            {
                this.l.Clear();
                base.f();
                f(ex);
            }
        }

        protected internal override void sgd(int myIndex0)
        {
            // Hands the entry's password bytes to the reader before that entry is read; an empty
            // password leaves the reader's earlier setting untouched.
            string pass4 = ((NNJ)this.l[myIndex0]).G();
            bool b144 = pass4.Equals("");
            if (!(b144))
            {
                jtz.S(this.GetPasswordBytes(pass4));
            }

        }

        /// <summary>Begins the getting of the extracted data.</summary>
        protected internal override void sgg()
        {
            // p and k bracket reading from jtz, and z uses the same pair around its check.
            jtz.p();
        }

        /// <summary>Ends the getting of the extracted data.</summary>
        protected internal override void sgV()
        {
            jtz.k();
        }

        protected internal void C()
        {
            // Calls E on the reader when one exists; the field itself stays set.
            bool b145 = (jtz == null);
            if (!(b145))
            {
                jtz.E();
            }

        }

        /// <summary>Extract the specified file.</summary>
        protected internal override void sYZ(int myIndex1)
        {
            NmF i;

            String item;
            bool b146, ok ;
            string[] aby;
            bool b147;
            // On lJP 105, the NOJ host is asked for a password through O, and an empty answer
            // rethrows. Otherwise the password is stored on the entry and sent to the reader with
            // sgd, and sYZ is called again, which repeats for each further 105.
            try
            {
                i = jtz.y(myIndex1);
                // Attribute bit 16 marks a folder. A folder is created under base.V only when it
                // has a path, lzY.Y is set and the entry has no SY target; if neither NJB.W nor
                // NJB.EW succeeds, error 113 is reported.
                b147 = (i.Yv() & 16 /*directory*/) == 0;

                if (!(b147))
                {
                    b147 = ((NNJ)this.l[myIndex1]).t().Length <= 0 || !((lzY)this).Y || ((NNJ)this.l[myIndex1]).SY() != null;
                    if (!(b147))
                    {
                        item = base.V + ((NNJ)this.l[myIndex1]).t();

                        b146 = (new NJB(item).W());
                        if (!(b146))
                        {
                            b146 = (new NJB(item).EW());
                            if (!(b146))
                            {
                                W(113, "Failed to create necessary directories.");
                            }
                        }
                    }
                }
                else
                {

                    // Files go through x with the reader's stream for the index. Attributes are
                    // then applied with O only after a successful, non-aborted write to disk: no
                    // SY target, lzY.Y set and a non-empty path.
                    ok = this.x(((NNJ)this.l[myIndex1]).t(), ((NNJ)this.l[myIndex1]).E(), jtz.q(myIndex1), jtz.y(myIndex1).YE(), myIndex1, ((NNJ)this.l[myIndex1]).SY());

                    if (((NNJ)this.l[myIndex1]).SY() == null && ok && !isd && ((lzY)this).Y && !((NNJ)this.l[myIndex1]).t().Equals(""))
                    {
                        this.O(new NJB(base.V + ((NNJ)this.l[myIndex1]).t()), ((NNJ)this.l[myIndex1]).x());
                    }
                }
            }
            catch (System.IO.IOException e) { f((System.Exception)e); }
            catch (lJP e) { b147 = !(e.A() == 105); if (!(b147)) { string[] sarr = { "" }; aby = sarr; O(myIndex1, aby); b147 = !(aby[0].Length == 0); if (!(b147)) { throw e; } ((NNJ)this.l[myIndex1]).y(aby[0]); sgd(myIndex1); sYZ(myIndex1); } else { throw e; } }
        }

        /// <summary>Ends the extracting of files.</summary>
        protected internal override void sgs()
        {
            // Ends extraction by passing the reader to C when one is set; jtz itself is kept.
            bool b148 = (jtz == null);
            if (!(b148))
            {
                this.C();
            }
        }

        /// <summary>Resets the component to its default state.</summary>
        public override void sgN()
        {
            // Clears the component and entry passwords, jub, the markastext flag, the offset and
            // several switches. Private settings such as the compression method, the sizes,
            // encryptionAlgorithm, ignoreVersion and the encoding choice are not changed here.
            base.sgN();


            W("");
            v("");
            k(false);

            startingOffset = 0;

            archiveLoaded = false;
            usePlatformCompressionApi = false;
            forceZip64 = false;
            enableDeleteFileEvents = false;
            operation = OperationIdle;

        }

        /// <summary>Checks the archive entries for corruption.</summary>
        /// <returns>True if no corruption was found.</returns>
        public bool z(int myIndex)
        {

            bool success = true;
            NmF fi;
            RdU outStream;

            bool b149;

            // When no archive is loaded, sgY opens it first.
            b149 = (archiveLoaded);
            if (!(b149))
            {
                sgY();
            }
            try
            {
                jtz.p();

                // A negative myIndex checks every entry, any other value only that position, and
                // an index past the end matches nothing, leaving the result true. Only entries for
                // which NmF.z holds are opened with q, and the first failure to open ends the loop
                // with false.
                for (int i = 0; i < jtz.jzz.Length; i++)
                {
                    b149 = (myIndex < 0 || myIndex == i);
                    if (!(b149))
                    {
                        continue;
                    }

                    fi = jtz.jzz[i];
                    sgd(i);
                    b149 = !(fi.z());
                    if (!(b149))
                    {
                        outStream = null;
                        try
                        {
                            outStream = jtz.q(i);
                        }
                        catch (System.Exception)
                        {
                            success = false;
                            break;
                        }
                        finally
                        {
                            b149 = (outStream == null);
                            if (!(b149))
                            {
                                try
                                {
                                    outStream.ssa();
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                success = false;
            }

            finally
            {
                try
                {
                    // k is called even after a failure, with its own errors ignored, so reading is
                    // ended on every path.
                    jtz.k();
                }
                catch (System.Exception)
                {
                }
            }

            bool ret13 = success;
            return ret13;
        }

        public void O(int myIndex2, string[] fileName)
        {
            // Forwards to the NOJ host's uY. Without one, the array is left unchanged and callers
            // keep the value they put in.
            bool b150 = ((lzY)this).r == null || !(((lzY)this).r is NOJ);
            if (!(b150))
            {



                ((NOJ)((lzY)this).r).uY(myIndex2, fileName);
            }

        }

        /// <summary>
        /// Values for operation: 0 while no writer is kept, 1 while sgl has left jun open.
        /// </summary>
        private static int OperationIdle = 0;
        private static int OperationCompressing = 1;
    }
}
