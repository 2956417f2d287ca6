namespace fi230D
{
    using System;



    using System.IO;


    using System.Globalization;


    using System.Security.Cryptography;


    internal class CiR : Ciy
    {
        /// <summary>
        /// Holds received bytes that do not yet form a complete line; a(bool) takes finished lines
        /// out of the front of this buffer.
        /// </summary>
        protected internal HED I = new HED();

        /// <summary>
        /// Holds the last complete reply line. Zv and w clear it before waiting, and a(bool) or Fh
        /// fills it.
        /// </summary>
        protected internal string c = null;

        /// <summary>
        /// Upload source stream; when it is set, C sends it instead of opening a file. D clears it
        /// whenever a non-empty path is given.
        /// </summary>
        protected internal CDB x = null;

        protected internal string efb = "";

        protected internal string y = "";

        /// <summary>
        /// Chooses what f does when the download file cannot be opened: 0 throws, 1 reports the
        /// error through qL, and any other value drops it.
        /// </summary>
        protected internal int efc = 0;

        protected internal int H;

        /// <summary>
        /// Download target stream; Pm clears it whenever a non-empty path is given, so a path and a
        /// stream are not both in effect.
        /// </summary>
        protected internal CDB efd = null;

        private sER localFile = null;

        /// <summary>
        /// Running total of bytes reported through Fu; it is passed to Ax as the progress figure.
        /// </summary>
        internal long j = 0;

        protected internal Cqy[] efe = new Cqy[] { new Cqy(), new Cqy() };

        internal int b = 0;

        protected internal static byte[] efa = HEB.ww(" ");

        protected internal static byte[] s = HEB.ww("-");

        internal CiR(object owner, object state)
            : this(owner, null, state)
        {
        }

        internal CiR(object owner, System.Net.Sockets.Socket socket, object state)
            : base(owner, socket, state)
        {
            this.qm(60);
            base.H(true);
        }

        /// <summary>
        /// Uses Yb's value when it is non-zero; otherwise picks 2 when IL() equals b and 1 in every
        /// other case.
        /// </summary>
        internal override void Pr()
        {
            this.eeh = this.Yb();
            if (this.eeh == 0)
                this.eeh = (this.IL() == this.b) ? 2 : 1;
        }

        public virtual int PP()
        {
            int value = this.H;
            return value;
        }

        public virtual void PF(int value)
        {
            this.H = value;
        }

        public virtual string PZ()
        {
            string path = this.y;
            return path;
        }

        /// <summary>
        /// Stores the download path and, when it is non-empty, drops any target stream. The reverse
        /// does not hold: w(stream) leaves y in place.
        /// </summary>
        public virtual void Pm(string path)
        {
            this.y = HEB.w(path);
            if (this.y.Length > 0)
                this.efd = null;
        }

        public CDB G()
        {
            CDB stream = this.efd;
            return stream;
        }

        public void w(CDB stream)
        {
            this.efd = stream;
        }

        /// <summary>
        /// Stores the upload path and, when it is non-empty, drops any source stream set by l.
        /// </summary>
        public void D(string path)
        {
            this.efb = HEB.w(path);
            if (this.efb.Length > 0)
                this.x = null;
        }

        public virtual void l(CDB stream)
        {
            this.x = stream;
        }

        internal override void qy()
        {
            base.qy();
            this.eef = 1;
        }

        /// <summary>
        /// Sends raw bytes with mode 1, which adds no progress report, then blocks until a reply
        /// line arrives.
        /// </summary>
        internal void V(byte[] data)
        {
            this.FB(data, 1);
            this.Zv();
        }

        internal void k(string command, string terminator)
        {
            this.Y(command, null, terminator);
        }

        /// <summary>
        /// Sends the command, with a space and the argument added only when the argument is
        /// non-empty, then waits for a reply. A null command sends nothing but still waits, so it
        /// can be used to read an unsolicited line.
        /// </summary>
        internal void Y(string command, string argument, string terminator)
        {
            if (command != null)
            {
                if (argument != null && argument.Length > 0)
                {
                    command += (" " + argument);
                }

                this.S(command + terminator);
            }

            this.Zv();
        }

        internal void X(string text, int mode)
        {
            this.FB(((CiM)this).B.O(text), mode);
        }

        internal void S(string text)
        {
            this.G(text, null);
        }

        internal void G(string text, CDB target)
        {
            this.S(((CiM)this).B.O(text), 1, target);
        }

        internal void R(byte[] data)
        {
            this.FB(data, 1);
        }

        internal override void FB(byte[] data, int mode)
        {
            this.k(data, 0, data.Length, mode, null);
        }

        internal void S(byte[] data, int mode, CDB target)
        {
            this.k(data, 0, data.Length, mode, target);
        }

        /// <summary>
        /// With a target, the bytes go to that stream instead of the connection, and progress is
        /// reported only for modes other than 1. Without a target, the base send is used. A write
        /// failure on the target becomes error 304.
        /// </summary>
        internal void k(byte[] data, int offset, int count, int mode, CDB target)
        {
            if (target != null)
            {
                try
                {
                    target.gA(data, offset, count);
                    if (mode != 1)
                    {
                        this.Fu(count, data);
                    }
                }
                catch (System.IO.IOException ex)
                {
                    throw new sEu(304, ex.Message);
                }
            }
            else
            {
                this.k(data, offset, count, mode);
            }
        }

        /// <summary>
        /// Runs only while Ph() holds: it clears the pending-wait flag, empties the receive buffer
        /// and then calls M, all under the shared lock so no reader sees a half-reset state.
        /// </summary>
        internal virtual void Zo()
        {
            lock (((CiM)this).H)
            {
                if (this.Ph())
                {
                    this.Po(false);
                    this.I.a();
                    this.M(true, true);
                }
            }
        }

        /// <summary>
        /// Returns the header block cut just after its first CRLF pair, after first making sure a
        /// blank line ends the text. For example, "A: 1\r\nB: 2" becomes "A: 1\r\nB: 2\r\n\r\n",
        /// the blank line is found at 10, and the first 12 characters "A: 1\r\nB: 2\r\n" are
        /// returned. A trailing lone "\r" is finished with "\n\r\n" instead, so "A\r" yields
        /// "A\r\n". An earlier blank line cuts the result short.
        /// </summary>
        protected internal static string Q(string headers)
        {
            if (headers == null || headers.Length == 0)
            {
                return "";
            }

            string text = headers.EndsWith("\r", System.StringComparison.Ordinal) ? headers + "\n\r\n" : headers + "\r\n\r\n";
            int end = text.IndexOf("\r\n\r\n", System.StringComparison.Ordinal);

            return HEB.U(text, 0, end + 2);
        }

        /// <summary>
        /// Builds the reply to a challenge. The challenge is loaded into a CfG message, which is
        /// hashed with the keyed algorithm named "hmacmd5" using the secret's bytes as the key. The
        /// message then carries the user name, one space and the hash as lowercase text, and its
        /// serialized form is returned.
        /// </summary>
        internal byte[] N(byte[] challenge, string user, string secret)
        {
            CfG message = new CfG(null, ((CiM)this).H);

            message.I(1);
            message.QX(false);
            message.R(challenge);
            message.QK(1);

            try
            {
                System.Security.Cryptography.KeyedHashAlgorithm hmac = fi230D.CoX.Y("hmacmd5");

                fi230D.CoX.a(hmac, HEB.wd(secret));

                byte[] hash = hmac.ComputeHash(message.I());

                string hex = "";

                for (int i = 0; i < hash.Length; i++)
                {
                    System.String digit = HEB.wO(hash[i] & 0xff).ToLower(CultureInfo.InvariantCulture);

                    // A one-character result gets a leading zero, so each hash byte adds exactly
                    // two characters.
                    hex += (digit.Length == 1) ? "0" + digit : digit;
                }

                message.H(HEB.wd(user + " " + hex));
                message.QK(2);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new sEu(ex.Message);
            }

            byte[] result = message.X();

            return result;
        }

        protected internal bool k()
        {
            bool hasTarget = this.efd != null || this.y.Length != 0;
            return hasTarget;
        }

        /// <summary>
        /// Gives the number of bytes left to upload. For a source stream this is Length minus
        /// Position; an empty, unread MemoryStream falls back to vvt(), and so does an IOException.
        /// Any other exception, such as NotSupportedException from a non-seekable stream's Length,
        /// gives 0. For a file path the file's size is returned, and a missing file throws error
        /// 303.
        /// </summary>
        protected internal long a()
        {
            if (this.x != null)
            {
                try
                {
                    try
                    {
                        System.IO.Stream stream = this.x.v;
                        if (stream.Length == 0 && stream.Position == 0 && stream is System.IO.MemoryStream && x.vvt() > 0)
                        {
                            return this.x.vvt();
                        }

                        return stream.Length - stream.Position;
                    }
                    catch (System.IO.IOException)
                    {
                    }

                    return this.x.vvt();
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }

            if (this.efb != null && this.efb.Length > 0)
            {
                fi230D.HKX file = new fi230D.HKX(this.efb);
                if (!file.T())
                {

                    throw new sEu(303, "Specified file does not exist.");
                }

                return file.I();
            }

            return 0;
        }

        /// <summary>
        /// Opens the download file at y for writing from the given offset. An offset of 0 first
        /// removes any existing file so the download starts fresh, and a positive offset continues
        /// after the bytes already present.
        /// </summary>
        protected internal virtual void f(long offset)
        {
            try
            {
                if (offset == 0)
                {
                    fi230D.HKX file = new fi230D.HKX(this.y);
                    if (file.T())
                    {
                        file.U();
                    }
                }

                this.localFile = new fi230D.sER(this.y, "w");
                this.localFile.C(offset);
                if (offset > 0)
                {
                    this.localFile.G(offset);
                }
            }
            catch (System.IO.IOException)
            {
                sEu error = new sEu(304, "Cannot open/write file \"" + this.y + "\".");
                switch (this.efc)
                {
                    case 0:
                        throw error;
                    case 1:
                        this.qL(error);
                        break;
                }
            }
        }

        protected internal void T(byte[] data, byte[] suffix)
        {
            this.O(data, 0, data.Length, suffix);
        }

        /// <summary>
        /// Writes the chunk and then the suffix to efd when it is set, or else to the local file;
        /// with neither set, the data is dropped. The suffix must not be null, since its length is
        /// read. On a write failure both targets are released through l before error 304 is thrown.
        /// </summary>
        protected internal void O(byte[] data, int offset, int count, byte[] suffix)
        {
            if (this.efd != null)
            {
                try
                {
                    this.efd.gA(data, offset, count);
                    if (suffix.Length > 0)
                    {
                        this.efd.voK(suffix);
                    }
                }
                catch (System.IO.IOException)
                {
                    this.l();
                    throw new sEu(304, "Cannot write to local stream.");
                }
            }
            else if (this.localFile != null)
            {
                try
                {
                    this.localFile.Q(data, offset, count);
                    if (suffix.Length > 0)
                    {
                        this.localFile.Q(suffix);
                    }
                }
                catch (System.IO.IOException)
                {
                    this.l();
                    throw new sEu(304, "Cannot write file \"" + this.y + "\".");
                }
            }
        }

        /// <summary>
        /// The target stream is closed and cleared only when Pg() holds, so otherwise a
        /// caller-supplied stream stays open and set. The local file is closed and cleared in every
        /// case, and close errors are ignored.
        /// </summary>
        protected internal void l()
        {
            if (this.efd != null && this.Pg())
            {
                try
                {
                    this.efd.vve();
                }

                catch (System.IO.IOException)
                {
                }
                finally
                {
                    this.efd = null;
                }
            }

            if (this.localFile != null)
            {
                try
                {
                    this.localFile.k();
                }

                catch (System.IO.IOException)
                {
                }
                finally
                {
                    this.localFile = null;
                }
            }
        }

        protected internal void C(string path, int mode, int format, bool flag, CDB target)
        {
            if (this.x == null)
            {
                this.G(path, mode, format, flag, target);
            }
            else
            {
                this.a(this.x, mode, format, flag, target);
            }
        }

        /// <summary>
        /// Opens the file at path with HKD wrapped in HKK, and adds an sLq wrapper when format is
        /// 1, before sending it. If opening fails, stream stays null and the failing close in
        /// finally is swallowed.
        /// </summary>
        protected internal void G(string path, int mode, int format, bool flag, CDB target)
        {
            CDB stream = null;
            try
            {
                stream = (CDB)(System.IO.Stream)new fi230D.HKK((System.IO.Stream)(CDB)new fi230D.HKD(path));

                if (format == 1)
                {
                    stream = new fi230D.sLq(stream);
                }

                this.a(stream, mode, format, flag, target);
            }
            catch (System.IO.IOException)
            {
                throw new sEu(303, "Cannot open file \"" + this.y + "\".");
            }
            finally
            {
                try
                {
                    stream.vve();
                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// After sending, the source is closed when it came from a path (x is null) or when Pg()
        /// holds. Otherwise a caller's x stream is left open.
        /// </summary>
        protected internal void a(CDB source, int mode, int format, bool flag, CDB target)
        {
            try
            {
                this.SendStream(source, mode, target);
            }
            finally
            {
                if (this.x == null || this.Pg())
                {
                    try
                    {
                        source.vve();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Reads chunks the size of Qs(), or 65536 bytes when that is 0, until gc returns -1, and
        /// passes each chunk on through k. A read error becomes error 305.
        /// </summary>
        private void SendStream(CDB source, int mode, CDB target)
        {
            byte[] buffer = new byte[this.Qs() == 0 ? 65536 : this.Qs()];

            for (; ; )
            {
                int read;
                try
                {
                    read = source.gc(buffer, 0, buffer.Length);
                }
                catch (System.IO.IOException ex)
                {
                    throw new sEu(305, ex.Message);
                }

                if (read == -1)
                {
                    break;
                }

                this.k(buffer, 0, read, mode, target);
            }
        }

        internal bool U()
        {
            bool found = this.a(true);

            return found;
        }

        /// <summary>
        /// Looks for the line terminator from It() in the receive buffer; an empty terminator means
        /// no line is ever found. With consume set, the text before the terminator goes to c and
        /// the line plus its terminator is removed. For example, the buffer "250 OK\r\n220" with
        /// "\r\n" gives index 6, c becomes "250 OK", and 8 bytes are removed.
        /// </summary>
        internal bool a(bool consume)
        {
            int index = -1;
            int length = 0;

            byte[] terminator = this.It();
            if (terminator.Length > 0)
            {
                index = this.I.O(terminator);
                length = terminator.Length;
            }

            if (index != -1 && consume)
            {
                byte[] buffer = this.I.M();
                this.c = this.At(buffer, 0, index);
                this.I.Q(0, index + length);
            }

            bool found = index != -1;

            return found;
        }

        /// <summary>
        /// Returns at once if a full line is already buffered. Otherwise it sets the wait flag and
        /// keeps pumping with Po() until Fh supplies c. If the connection drops first, the stored
        /// error is thrown, or error 32000 when none is stored.
        /// </summary>
        internal virtual void Zv()
        {
            ((CiM)this).Y();
            this.c = null;

            if (this.I.I() > 0 && this.U())
            {
                return;
            }

            this.Po(true);
            this.qB(0);

            while (this.c == null)
            {
                if (!this.Ph())
                {
                    if (((CiM)this).U == null)
                    {
                        throw new sEu(32000, "Connection closed.");
                    }

                    throw ((CiM)this).U;
                }

                this.Po();
            }
        }

        /// <summary>
        /// Unlike Zv, it pumps only once under the lock and then clears the wait flag, so c may
        /// still be null when it returns.
        /// </summary>
        internal virtual void w()
        {
            lock (((CiM)this).H)
            {
                ((CiM)this).Y();
                this.c = null;

                if (this.I.I() > 0)
                {
                    if (this.U())
                    {
                        return;
                    }
                }

                this.Po(true);

                this.Po();

                this.Po(false);
            }
        }

        /// <summary>
        /// Turns line bytes into text; subclasses can override it to change the decoding used for
        /// every reply line.
        /// </summary>
        protected internal virtual string At(byte[] data, int offset, int count)
        {
            string text = HEB.z(data, offset, count);

            return text;
        }

        /// <summary>
        /// A complete chunk that arrives while the buffer is empty becomes the reply line directly.
        /// Otherwise the chunk is added to the buffer, and a complete chunk also gets the
        /// terminator appended so it forms a line. The method returns early until a line is
        /// available, then clears the wait flag that Zv or w set.
        /// </summary>
        public override void Fh(byte[] data, bool complete)
        {
            if (this.I.I() == 0 && complete)
            {
                this.c = this.At(data, 0, data.Length);
            }
            else
            {
                this.I.k(data);

                if (complete)
                {
                    this.I.V(HEB.dJ(this.It()));
                }

                if (!this.U())
                {
                    return;
                }
            }

            this.Po(false);
        }

        /// <summary>
        /// Counts bytes only while no error is stored, so the total in j stops growing after a
        /// failure.
        /// </summary>
        public override void Fu(int count, byte[] data)
        {
            if (((CiM)this).U == null)
            {
                this.j += count;
                this.Ax(0, this.j, data);
            }
        }

        public override void r(int code, string text)
        {
        }

        public virtual void Fx(int code, string text)
        {
        }

        public virtual void F(int code)
        {
        }

        /// <summary>
        /// Copies the given slice into its own array before passing it to Ax.
        /// </summary>
        public virtual void Q(int kind, long total, byte[] data, int offset, int count)
        {
            this.Ax(kind, total, HEB.b(data, offset, count));
        }

        public virtual void Ax(int kind, long total, byte[] data)
        {
        }

        public virtual void L(int code)
        {
        }
    }
}
