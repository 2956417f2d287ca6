/*
 * Defines upload and download jobs that move one object between a local source or target and a
 * cloud stage on S3, Azure or GCP. Two abstract bases hold the shared flow: Qg builds a request
 * once through yk or yC, runs the provider's OF or Or, and retries while the failure is or wraps a
 * pc exception, up to the configured retry count. Upload jobs take either a byte array or a
 * stream, the S3 and Azure ones may skip an object that already exists, and Qg fills a summary row
 * keyed by the Nez.epd column names if m() was called first. Download jobs take an index into the
 * stage's per-file lists and fill a row keyed by Nez.J. Ol registers an operation that the cancel
 * methods yg and yV cancel, and yn clears it.
 */
using System;

using owo240q;

namespace owo240q
{
    /// <summary>
    /// Shared state and retry flow for one upload; subclasses supply the provider request values in
    /// yk, the transfer in OF, the name in U and the cancel in yg.
    /// </summary>
    abstract class NBB : NR, Rzz
    {
        /// <summary>
        /// In-memory content, set only by the byte-array constructor; every provider OF checks it
        /// before the stream, so when it is non-null the stream is not used.
        /// </summary>
        protected internal byte[] T;

        /// <summary>
        /// Source stream, set only by the stream constructor; the cancel methods close it through
        /// ed().
        /// </summary>
        protected internal Rmi n;

        /// <summary>
        /// Stage description: its a[0] entry feeds the query values in yk, its T map supplies the
        /// provider credentials, and eox decides whether the Encryption column is written.
        /// </summary>
        protected internal NeY elt;

        /// <summary>
        /// Settings that give the retry count, the retry delay, the log level and the log sink.
        /// </summary>
        protected internal vc elu;

        /// <summary>
        /// Object name used as the reported Source and as the base of the uploaded name and the
        /// reported Target.
        /// </summary>
        protected internal string elv;

        /// <summary>
        /// When false, the S3 and Azure uploaders check for an existing object before sending
        /// anything.
        /// </summary>
        protected internal bool I;

        /// <summary>
        /// Passed through unchanged to the streamed upload calls.
        /// </summary>
        protected internal string l;

        /// <summary>
        /// Summary row with one cell per Nez.epd column; it stays null until m() runs, and Qg
        /// writes columns only when it is non-null.
        /// </summary>
        protected internal string[] q;

        /// <summary>
        /// Set to true by the S3 and Azure uploaders when their existence check succeeds; Qg then
        /// reports Skipped with a TargetSize of 0.
        /// </summary>
        protected internal bool G;

        /// <summary>
        /// Reported as SourceSize in the summary row.
        /// </summary>
        protected internal long r;

        /// <summary>
        /// Reported as TargetSize when the upload was not skipped.
        /// </summary>
        protected internal long b;

        /// <summary>
        /// Suffix that Qg appends to the reported Target and that the S3 and Azure uploaders append
        /// to the uploaded name.
        /// </summary>
        protected internal string elw;

        protected internal string x;

        protected internal string P;

        /// <summary>
        /// Log sink; null when JQ.Wx holds for the Logfile setting, and the cancel methods check it
        /// for null before logging.
        /// </summary>
        protected internal fs elx;

        /// <summary>
        /// Operation registered by Ol, cleared by yn and cancelled through its w() by yg.
        /// </summary>
        protected internal RO F;

        /// <summary>
        /// Builds a job for in-memory content; the stream n stays null, so the providers take the
        /// byte-array path.
        /// </summary>
        public NBB(bool overwrite, string objectName, byte[] content, NeY stageInfo, vc settings)
            {
                this.T = content;
                this.I = overwrite;
                this.elt = stageInfo;
                this.elv = objectName;
                this.elu = settings;

                // The log sink is taken from settings only when JQ.Wx is false for the Logfile
                // setting; otherwise elx stays null.
                bool noLogfile = JQ.Wx(settings.dd("Logfile"));

                if (!noLogfile) {
                    this.elx = settings.dI();
                }

                return;
            }

        /// <summary>
        /// Builds a job for a stream; T stays null, so the providers fall through to the stream
        /// path.
        /// </summary>
        public NBB(bool overwrite, string objectName, Rmi stream, NeY stageInfo, vc settings)
            {
                this.n = stream;
                this.I = overwrite;
                this.elt = stageInfo;
                this.elv = objectName;
                this.elu = settings;

                bool noLogfile = JQ.Wx(settings.dd("Logfile"));

                if (!noLogfile) {
                    this.elx = settings.dI();
                }

                return;
            }

        /// <summary>
        /// Runs OF until it succeeds, retrying only failures that are or wrap a pc, then, if m()
        /// was called, fills the summary row from the job's fields.
        /// </summary>
        public void Qg(eRv context)
            {
                int attempt = 0;
                System.Exception failure = null;
                int maxRetries = euk.J((ii) this.elu);
                int delay = euk.P(this.elu);
                // The request is built once, before the loop, and the same object goes to every
                // attempt.
                RGc request = this.yk();
                bool flag;
                string target;

                while (true) {
                    pc retryable;
                    System.Exception inner;

                    try {
                        attempt++;

                        // A successful attempt breaks out before the sleep, so no delay follows
                        // the last attempt.
                        this.OF(request);

                        break;
                    } catch (fL ex) {
                        retryable = null;
                        flag = !((ex) is pc);

                        if (!flag) {
                            retryable = (pc) ex;
                        } else {
                            // When ex is not itself a pc but JQ.dl finds one inside it, the inner
                            // chain is walked and the first pc found is the one retried on.
                            flag = !JQ.dl(ex, typeof(pc));

                            if (!flag) {
                                inner = ex.InnerException;

                                while (inner != null) {
                                    flag = !((inner) is pc);

                                    if (!flag) {
                                        retryable = (pc) inner;

                                        break;
                                    }

                                    inner = inner.InnerException;
                                }

                            }
                        }

                        // With no pc found, the original exception is rethrown as it came.
                        flag = !(retryable == null);

                        if (!flag) {
                            throw ;
                        }

                        // Failures are retried while attempt is at most maxRetries, so up to
                        // maxRetries + 1 attempts run; with maxRetries 3, attempts 1 to 3 sleep
                        // and retry, and a failing attempt 4 ends the loop.
                        flag = attempt <= maxRetries;

                        if (!flag) {
                            // The last retryable exception is kept and thrown after the loop, once
                            // retries are used up.
                            failure = retryable;

                            break;
                        }

                        // A positive wait from the exception replaces the delay, and the new value
                        // also holds for later retries that give none.
                        flag = retryable.w() <= 0;

                        if (!flag) {
                            delay = retryable.w();
                        }

                        // The retry message is logged only when a sink exists and the level from
                        // Jn() is at least 2.
                        flag = this.elu.dI() == null || this.elu.Jn() < 2;

                        if (!flag) {
                            fs log = this.elu.dI();
                            int level = 2;
                            uL category = uL.JV;
                            string prefix = "[Uploader] ";
                            string format = "Retrying the request attempt number [{0}] after finding error: {1}";
                            object[] args = new object[2];
                            args[0] = attempt;
                            args[1] = JQ.Pl(retryable);
                            log.H(level, category, prefix + LT.N(format, args), new object[0]);
                        }
                    }

                    // Reached only after a retryable failure that still has retries left; the
                    // delay is in milliseconds.
                    System.Threading.Thread.Sleep(delay);
                }

                flag = failure == null;

                if (!flag) {
                    throw failure;
                }

                flag = this.q == null;

                if (!flag) {
                    // Target is the object name plus the suffix, unless JQ.Wx holds for the
                    // suffix; with name "a.csv" and suffix ".gz" it becomes "a.csv.gz".
                    target = this.elv;
                    flag = JQ.Wx(this.elw);

                    if (!flag) {
                        target += this.elw;
                    }

                    // Each write goes through w, which drops any name that is not a Nez.epd
                    // column.
                    NBB.w("Source", this.elv, Nez.epd, this.q);
                    NBB.w("SourceSize", JQ.Fg(this.r), Nez.epd, this.q);
                    NBB.w("Target", target, Nez.epd, this.q);
                    NBB.w("SourceCompression", this.x, Nez.epd, this.q);
                    NBB.w("TargetCompression", this.P, Nez.epd, this.q);

                    // A skipped job reports Skipped, size 0 and a message naming the target; any
                    // other job reports Uploaded with the size in b.
                    flag = !this.G;

                    if (!flag) {
                        NBB.w("Status", "Skipped", Nez.epd, this.q);
                        NBB.w("TargetSize", "0", Nez.epd, this.q);

                        string key = "Message";
                        string messageFormat = "File with same destination name and checksum already exists: {0}";
                        string[] formatArgs = new string[1];
                        formatArgs[0] = target;
                        NBB.w(key, JQ.Wg(messageFormat, formatArgs), Nez.epd, this.q);
                    } else {
                        NBB.w("Status", "Uploaded", Nez.epd, this.q);
                        NBB.w("TargetSize", JQ.Fg(this.b), Nez.epd, this.q);
                    }

                    // The Encryption cell is written only when the stage marks eox; otherwise it
                    // keeps the null value set by m().
                    flag = !this.elt.eox;

                    if (!flag) {
                        NBB.w("Encryption", "Encrypted", Nez.epd, this.q);
                    }
                }
            }

        /// <summary>
        /// Creates the request and applies the settings to it, then copies query values from the
        /// stage's first a entry; subclasses call this first and add their own values.
        /// </summary>
        protected internal virtual RGc yk()
            {
                RGc request = epB.Y();
                hk.v(request, (ii) this.elu);

                bool flag = this.elt == null;

                if (!flag) {
                    // No query values are added when the stage, its a list or its first entry is
                    // null.
                    flag = this.elt.a == null || this.elt.a[0] == null;

                    if (!flag) {
                        // Each of the three keys becomes a request value only when the entry
                        // contains it.
                        flag = !this.elt.a[0].ContainsKey("smkId");

                        if (!flag) {
                            request.ts("_querystagesmkid", this.elt.a[0].i(""));
                        }

                        flag = !this.elt.a[0].ContainsKey("queryId");

                        if (!flag) {
                            request.ts("_querystagequeryid", this.elt.a[0].i("queryId"));
                        }

                        flag = !this.elt.a[0].ContainsKey("queryStageMasterKey");

                        if (!flag) {
                            request.ts("_querytagemasterkey", this.elt.a[0].i("queryStageMasterKey"));
                        }
                    }
                }

                RGc result = request;

                return result;
            }

        /// <summary>
        /// Allocates a fresh all-null row with one cell per Nez.epd column; calling it again
        /// discards earlier values, and Qg writes the summary only after this has run.
        /// </summary>
        public void m()
            {
                this.q = new string[Nez.epd.Length];
            }

        public void w(bool overwrite)
            {
                this.I = overwrite;
            }

        public void o(long sourceSize)
            {
                this.r = sourceSize;
            }

        public void J(string sourceCompression)
            {
                this.x = sourceCompression;
            }

        public void R(string targetCompression)
            {
                this.P = targetCompression;
            }

        public void i(string suffix)
            {
                this.elw = suffix;
            }

        public void v(string value)
            {
                this.l = value;
            }

        /// <summary>
        /// Returns the summary row itself, which is null when m() was never called.
        /// </summary>
        public string[] o()
            {
                string[] result = this.q;

                return result;
            }

        /// <summary>
        /// The operation registered here is the one yg cancels; yn drops it.
        /// </summary>
        public void Ol(RO operation)
            {
                this.F = operation;
            }

        public void yn()
            {
                this.F = null;
            }

        public abstract string U();

        public abstract void yg();

        protected internal abstract void OF(RGc request);

        /// <summary>
        /// JQ.IW gives the column's position in columns; a negative position means the column is
        /// absent and the value is dropped, so row must be at least as long as columns, as the row
        /// from m() is.
        /// </summary>
        protected internal static void w(string name, string value, string[] columns, string[] row)
            {
                int index = JQ.IW(columns, name);

                bool found = index >= 0;

                if (found) {
                    row[index] = value;
                }

                return;
            }
    }

    /// <summary>
    /// Shared state and retry flow for one download, selected by index; subclasses supply the
    /// provider values in yC, the transfer in Or, the name in U and the cancel in yV.
    /// </summary>
    abstract class NBe : NR, Rzz
    {
        /// <summary>
        /// Index into the stage's a entries and its epb list of object names; both are read at this
        /// position.
        /// </summary>
        protected internal int n;

        protected internal NeY q;

        /// <summary>
        /// Local target path; the S3 and GCP jobs derive their output directory from it through
        /// JQ.v, and the Azure job passes it to its client.
        /// </summary>
        protected internal string T;

        protected internal vc w;

        /// <summary>
        /// Result row filled by Or with one cell per Nez.J column; null until a download completes.
        /// </summary>
        protected internal string[] r;

        /// <summary>
        /// Log sink, taken from settings in the constructor.
        /// </summary>
        protected internal fs ely;

        protected internal RO b;

        protected internal NBe(int index, string targetPath, NeY stageInfo, vc settings)
            {
                this.T = targetPath;
                this.q = stageInfo;
                this.n = index;
                this.w = settings;
                this.ely = settings.dI();
            }

        /// <summary>
        /// Same retry rule as the upload Qg: only failures that are or wrap a pc are retried, up to
        /// maxRetries + 1 attempts in all, with the delay replaced by a positive wait from the
        /// exception; unlike the upload, no summary is written here.
        /// </summary>
        public void Qg(eRv context)
            {
                int attempt = 0;
                System.Exception failure = null;
                int maxRetries = euk.J((ii) this.w);
                int delay = euk.P(this.w);
                RGc request = this.yC();
                bool flag;

                while (true) {
                    pc retryable;
                    System.Exception inner;

                    try {
                        attempt++;

                        this.Or(request);

                        break;
                    } catch (fL ex) {
                        retryable = null;
                        flag = !((ex) is pc);

                        if (!flag) {
                            retryable = (pc) ex;
                        } else {
                            flag = !JQ.dl(ex, typeof(pc));

                            if (!flag) {
                                inner = ex.InnerException;

                                while (inner != null) {
                                    flag = !((inner) is pc);

                                    if (!flag) {
                                        retryable = (pc) inner;

                                        break;
                                    }

                                    inner = inner.InnerException;
                                }

                            }
                        }

                        flag = !(retryable == null);

                        if (!flag) {
                            throw ;
                        }

                        flag = attempt <= maxRetries;

                        if (!flag) {
                            failure = retryable;

                            break;
                        }

                        flag = retryable.w() <= 0;

                        if (!flag) {
                            delay = retryable.w();
                        }

                        flag = this.w.dI() == null || this.w.Jn() < 2;

                        if (!flag) {
                            fs log = this.w.dI();
                            int level = 2;
                            uL category = uL.JV;
                            string prefix = "[Uploader] ";
                            string format = "Retrying the request attempt number [{0}] after finding error: {1}";
                            object[] args = new object[2];
                            args[0] = attempt;
                            args[1] = JQ.Pl(retryable);
                            log.H(level, category, prefix + LT.N(format, args), new object[0]);
                        }
                    }

                    System.Threading.Thread.Sleep(delay);
                }

                flag = failure == null;

                if (!flag) {
                    throw failure;
                }
            }

        /// <summary>
        /// Same as the upload yk, except the query values come from the stage's a entry at index n
        /// instead of entry 0.
        /// </summary>
        protected internal virtual RGc yC()
            {
                RGc request = epB.Y();
                hk.v(request, (ii) this.w);

                bool flag = this.q == null;

                if (!flag) {
                    flag = this.q.a == null;

                    if (!flag) {
                        flag = !this.q.a[this.n].ContainsKey("smkId");

                        if (!flag) {
                            request.ts("_querystagesmkid", this.q.a[this.n].i(""));
                        }

                        flag = !this.q.a[this.n].ContainsKey("queryId");

                        if (!flag) {
                            request.ts("_querystagequeryid", this.q.a[this.n].i("queryId"));
                        }

                        flag = !this.q.a[this.n].ContainsKey("queryStageMasterKey");

                        if (!flag) {
                            request.ts("_querytagemasterkey", this.q.a[this.n].i("queryStageMasterKey"));
                        }
                    }
                }

                RGc result = request;

                return result;
            }

        /// <summary>
        /// Returns the result row, which is null until Or has completed.
        /// </summary>
        public string[] m()
            {
                string[] result = this.r;

                return result;
            }

        public void Ol(RO operation)
            {
                this.b = operation;
            }

        public void yn()
            {
                this.b = null;
            }

        public abstract string U();

        public abstract void yV();

        protected internal abstract void Or(RGc request);
    }

    /// <summary>
    /// S3 upload job; the name sent is the object name plus any suffix.
    /// </summary>
    sealed class NBm : NBB
    {
        public NBm(bool overwrite, string objectName, byte[] content, NeY stageInfo, vc settings) : base (overwrite, objectName, content, stageInfo, settings) {}

        public NBm(bool overwrite, string objectName, Rmi stream, NeY stageInfo, vc settings) : base (overwrite, objectName, stream, stageInfo, settings) {}

        public override string U()
            {
                string name = "S3Uploader";

                return name;
            }

        /// <summary>
        /// Cancels and logs the registered operation, if any, then closes the source stream,
        /// ignoring any exception from the close.
        /// </summary>
        public override void yg()
            {
                bool flag = this.F == null;

                if (!flag) {
                    this.F.w();

                    flag = this.elx == null;

                    if (!flag) {
                        this.elx.H(1, uL.m.Aj(this.elu.JU()), JQ.WC("Warning: HTTP request is canceled in the '{0}'", this.U()), new object[0]);
                    }
                }

                flag = this.n == null;

                if (!flag) {
                    try {
                        this.n.ed();
                    } catch (System.Exception) {
                    }
                }
            }

        /// <summary>
        /// Adds the S3 region, resource path, bucket and credentials from the stage's T map, and
        /// sets UseVirtualHosting to True.
        /// </summary>
        protected internal override RGc yk()
            {
                RGc request = base.yk();

                request.ts("_s3region", this.elt.P);
                request.ts("_s3resourcepath", this.elt.l);
                request.ts("_s3bucket", this.elt.n);
                request.ts("_s3accesskey", this.elt.T.i("AWS_ID"));
                request.ts("_s3secretkey", this.elt.T.i("AWS_SECRET_KEY"));
                request.ts("_s3securitytoken", this.elt.T.i("AWS_TOKEN"));
                request.ts("S3Domain", this.elu.dd("S3Domain"));
                request.ts("_uploadobjectidentifier", this.elv);
                request.ts("UseVirtualHosting", "True");

                RGc result = request;

                return result;
            }

        /// <summary>
        /// Sends the object unless overwrite is off and RzN.b reports it already exists, in which
        /// case only G is set.
        /// </summary>
        protected internal override void OF(RGc request)
            {
                string objectName = this.elv;
                bool flag = JQ.Wx(this.elw);

                if (!flag) {
                    objectName += this.elw;
                }

                flag = this.I;

                if (!flag) {
                    // With overwrite off, RzN.b runs first; true marks the job as skipped and
                    // nothing is sent.
                    flag = RzN.b(request, objectName, this.elx);

                    if (!flag) {
                        // Byte content goes through RzN.a; without it the stream goes through
                        // RzN.u, and with neither nothing is sent.
                        flag = this.T != null;

                        if (!flag) {
                            flag = this.n == null;

                            if (!flag) {
                                RzN.u(objectName, request, this.n, this.elx, this.l, this);
                            }
                        } else {
                            RzN.a(objectName, request, this.T, this.elx);
                        }
                    } else {
                        this.G = true;
                    }
                } else {
                    // With overwrite on, the existence check is bypassed and the same
                    // byte-or-stream choice is made.
                    flag = this.T != null;

                    if (!flag) {
                        flag = this.n == null;

                        if (!flag) {
                            RzN.u(objectName, request, this.n, this.elx, this.l, this);
                        }
                    } else {
                        RzN.a(objectName, request, this.T, this.elx);
                    }
                }
            }
    }

    /// <summary>
    /// S3 download job; it writes the object under the directory derived from the target path.
    /// </summary>
    sealed class NBR : NBe
    {
        public NBR(int index, string targetPath, NeY stageInfo, vc settings) : base (index, targetPath, stageInfo, settings) {}

        public override string U()
            {
                string name = "S3DownloadJob";

                return name;
            }

        /// <summary>
        /// Throws IOException unless filePath resolves inside directory; an empty or null directory
        /// means the current one.
        /// </summary>
        private static void Lx(string directory, string filePath)
            {
                string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
                string full = System.IO.Path.GetFullPath(filePath);

                // The trailing separator stops a sibling with a longer name from matching: root
                // "/data/out/" rejects "/data/out2/f", which a bare "/data/out" prefix would
                // accept.
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
                    root += System.IO.Path.DirectorySeparatorChar;
                }

                // The prefix comparison ignores case, so "/Data/Out/f" passes for root
                // "/data/out/"; "/data/out/../x" resolves to "/data/x" and is rejected.
                if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase)) {
                    throw new System.IO.IOException("The object name resolves to a location outside the target directory: " + filePath);
                }
            }

        /// <summary>
        /// Cancels and logs the registered operation, if any; unlike the uploads there is no stream
        /// to close.
        /// </summary>
        public override void yV()
            {
                bool flag = this.b == null;

                if (!flag) {
                    this.b.w();

                    flag = this.ely == null;

                    if (!flag) {
                        this.ely.H(1, uL.m.Aj(this.w.JU()), JQ.WC("Warning: HTTP request is canceled in the '{0}'", this.U()), new object[0]);
                    }
                }
            }

        /// <summary>
        /// Fetches the object, decrypting when RzN.J supplies a decryptor, writes it under the
        /// target directory and fills the result row.
        /// </summary>
        protected internal override void Or(RGc request)
            {
                NBs decryptor = RzN.J(request, false, this.ely);
                pa response = RzN.o(request, this.ely, this);
                string directory;
                int size;
                string filePath, parentDirectory;
                bool flag = decryptor == null;

                if (!flag) {
                    // The response is replaced by the decryptor's view of it, so the size and
                    // bytes written below are the decrypted ones.
                    response = decryptor.m(response);
                }

                directory = JQ.v(this.T);

                // The directory is created only when JQ.K reports it is not there.
                flag = JQ.K(directory);

                if (!flag) {
                    JQ.N(directory);
                }

                size = response.D();
                filePath = JQ.AW(directory, request.xQ("_uploadobjectidentifier"));
                // The containment check runs before the parent folder is created, so a rejected
                // name creates no folders.
                NBR.Lx(directory, filePath);
                parentDirectory = JQ.FE(filePath);

                flag = JQ.K(parentDirectory);

                if (!flag) {
                    JQ.N(parentDirectory);
                }

                // Writes response.D() bytes from response.E() to filePath.
                eBQ.w(eBX.B, response.E(), filePath, 2, false, 0, response.D());

                this.r = new string[Nez.J.Length];

                Nez.a("File", request.xQ("_uploadobjectidentifier"), Nez.J, this.r);
                Nez.a("Size", JQ.Fh(size), Nez.J, this.r);
                Nez.a("Status", "Downloaded", Nez.J, this.r);
                // Encryption reads Decrypted only when a decryptor was used.
                Nez.a("Encryption", decryptor == null ? "None" : "Decrypted", Nez.J, this.r);
                Nez.a("Message", "", Nez.J, this.r);
            }

        /// <summary>
        /// Adds the S3 values as the upload does, and the object name from epb at index n only when
        /// epb is non-null.
        /// </summary>
        protected internal override RGc yC()
            {
                RGc request = base.yC();

                request.ts("_s3region", this.q.P);
                request.ts("_s3resourcepath", this.q.l);
                request.ts("_s3bucket", this.q.n);
                request.ts("_s3accesskey", this.q.T.i("AWS_ID"));
                request.ts("_s3secretkey", this.q.T.i("AWS_SECRET_KEY"));
                request.ts("_s3securitytoken", this.q.T.i("AWS_TOKEN"));
                request.ts("S3Domain", this.w.dd("S3Domain"));
                request.ts("UseVirtualHosting", "True");

                RGc result;
                bool flag = this.q.epb == null;

                if (!flag) {
                    request.ts("_uploadobjectidentifier", this.q.epb[this.n]);
                }

                result = request;

                return result;
            }
    }

    /// <summary>
    /// Azure upload job; same decision tree as the S3 job, run through an RLT client built from the
    /// request.
    /// </summary>
    sealed class NBN : NBB
    {
        public NBN(bool overwrite, string objectName, byte[] content, NeY stageInfo, vc settings) : base (overwrite, objectName, content, stageInfo, settings) {}

        public NBN(bool overwrite, string objectName, Rmi stream, NeY stageInfo, vc settings) : base (overwrite, objectName, stream, stageInfo, settings) {}

        public override string U()
            {
                string name = "AzureUploadJob";

                return name;
            }

        /// <summary>
        /// Cancels and logs the registered operation, if any, then closes the source stream,
        /// ignoring any exception from the close.
        /// </summary>
        public override void yg()
            {
                bool flag = this.F == null;

                if (!flag) {
                    this.F.w();

                    flag = this.elx == null;

                    if (!flag) {
                        this.elx.H(1, uL.m.Aj(this.elu.JU()), JQ.WC("Warning: HTTP request is canceled in the '{0}'", this.U()), new object[0]);
                    }
                }

                flag = this.n == null;

                if (!flag) {
                    try {
                        this.n.ed();
                    } catch (System.Exception) {
                    }
                }
            }

        /// <summary>
        /// Adds the Azure endpoint, storage account, resource path and the SAS token from the
        /// stage's T map.
        /// </summary>
        protected internal override RGc yk()
            {
                RGc request = base.yk();

                request.ts("_azureendpoint", this.elt.J);
                request.ts("_azurestorageaccount", this.elt.x);
                request.ts("_azureresourcepath", this.elt.n);
                request.ts("_azuresastoken", this.elt.T.i("AZURE_SAS_TOKEN"));
                request.ts("_uploadobjectidentifier", this.elv);

                RGc result = request;

                return result;
            }

        /// <summary>
        /// The client gets the log sink only when one exists; client.b(objectName) is the existence
        /// check, and client.f and the streamed client.b do the transfer.
        /// </summary>
        protected internal override void OF(RGc request)
            {
                string objectName = this.elv;
                RLT client = new RLT(request);

                bool flag = this.elx == null;

                if (!flag) {
                    client.X(this.elx);
                }

                flag = JQ.Wx(this.elw);

                if (!flag) {
                    objectName += this.elw;
                }

                flag = this.I;

                if (!flag) {
                    flag = client.b(objectName);

                    if (!flag) {
                        flag = this.T != null;

                        if (!flag) {
                            flag = this.n == null;

                            if (!flag) {
                                client.b(objectName, this.n, this.l, this);
                            }
                        } else {
                            client.f(objectName, this.T);
                        }
                    } else {
                        this.G = true;
                    }
                } else {
                    flag = this.T != null;

                    if (!flag) {
                        flag = this.n == null;

                        if (!flag) {
                            client.b(objectName, this.n, this.l, this);
                        }
                    } else {
                        client.f(objectName, this.T);
                    }
                }
            }
    }

    /// <summary>
    /// Azure download job; the RLT client does the fetch and the file write.
    /// </summary>
    sealed class NBG : NBe
    {
        public NBG(int index, string targetPath, NeY stageInfo, vc settings) : base (index, targetPath, stageInfo, settings) {}

        public override string U()
            {
                string name = "AzureDownloadJob";

                return name;
            }

        /// <summary>
        /// Cancels and logs the registered operation, if any.
        /// </summary>
        public override void yV()
            {
                bool flag = this.b == null;

                if (!flag) {
                    this.b.w();

                    flag = this.ely == null;

                    if (!flag) {
                        this.ely.H(1, uL.m.Aj(this.w.JU()), JQ.WC("Warning: HTTP request is canceled in the '{0}'", this.U()), new object[0]);
                    }
                }
            }

        /// <summary>
        /// Adds the Azure values as the upload does, and the object name from epb at index n only
        /// when epb is non-null.
        /// </summary>
        protected internal override RGc yC()
            {
                RGc request = base.yC();

                request.ts("_azureendpoint", this.q.J);
                request.ts("_azurestorageaccount", this.q.x);
                request.ts("_azureresourcepath", this.q.n);
                request.ts("_azuresastoken", this.q.T.i("AZURE_SAS_TOKEN"));

                RGc result;
                bool flag = this.q.epb == null;

                if (!flag) {
                    request.ts("_uploadobjectidentifier", this.q.epb[this.n]);
                }

                result = request;

                return result;
            }

        /// <summary>
        /// client.h downloads to the target path and returns the size, and client.v() tells whether
        /// the content was decrypted.
        /// </summary>
        protected internal override void Or(RGc request)
            {
                RLT client = new RLT(request);
                int size;

                bool flag = this.ely == null;

                if (!flag) {
                    client.X(this.ely);
                }

                size = client.h(this.T, this);

                this.r = new string[Nez.J.Length];

                Nez.a("File", request.xQ("_uploadobjectidentifier"), Nez.J, this.r);
                Nez.a("Size", JQ.Fh(size), Nez.J, this.r);
                Nez.a("Status", "Downloaded", Nez.J, this.r);
                Nez.a("Encryption", !client.v() ? "None" : "Decrypted", Nez.J, this.r);
                Nez.a("Message", "", Nez.J, this.r);
            }
    }

    /// <summary>
    /// GCP upload job; it has no existence check, so G stays false and every run reports Uploaded.
    /// </summary>
    sealed class NBO : NBB
    {
        public NBO(bool overwrite, string objectName, byte[] content, NeY stageInfo, vc settings) : base (overwrite, objectName, content, stageInfo, settings) {}

        public NBO(bool overwrite, string objectName, Rmi stream, NeY stageInfo, vc settings) : base (overwrite, objectName, stream, stageInfo, settings) {}

        public override string U()
            {
                string name = "GCPUploadJob";

                return name;
            }

        /// <summary>
        /// Cancels and logs the registered operation, if any, then closes the source stream,
        /// ignoring any exception from the close.
        /// </summary>
        public override void yg()
            {
                bool flag = this.F == null;

                if (!flag) {
                    this.F.w();

                    flag = this.elx == null;

                    if (!flag) {
                        this.elx.H(1, uL.m.Aj(this.elu.JU()), JQ.WC("Warning: HTTP request is canceled in the '{0}'", this.U()), new object[0]);
                    }
                }

                flag = this.n == null;

                if (!flag) {
                    try {
                        this.n.ed();
                    } catch (System.Exception) {
                    }
                }
            }

        /// <summary>
        /// Adds the resource path and access token; the identifier is the last path segment of the
        /// stage's r, or the object name when JQ.Wx holds for r.
        /// </summary>
        protected internal override RGc yk()
            {
                RGc request = base.yk();

                request.ts("_gcpresourcepath", this.elt.n);
                request.ts("_gcpaccesstoken", this.elt.T.i("GCS_ACCESS_TOKEN"));

                int slashIndex;
                RGc result;
                bool flag = JQ.Wx(this.elt.r);

                if (!flag) {
                    // For "dir/sub/file.csv" the index is 7, giving "file.csv"; with no slash
                    // LastIndexOf is -1 and the whole string is kept.
                    slashIndex = this.elt.r.LastIndexOf("/");
                    request.ts("_uploadobjectidentifier", this.elt.r.Substring(slashIndex + 1));
                } else {
                    request.ts("_uploadobjectidentifier", this.elv);
                }

                result = request;

                return result;
            }

        /// <summary>
        /// Sends the bytes through RzN.h or the stream through RzN.u, with the overwrite flag and
        /// suffix not consulted.
        /// </summary>
        protected internal override void OF(RGc request)
            {
                bool flag = this.T != null;

                if (!flag) {
                    flag = this.n == null;

                    if (!flag) {
                        RzN.u(request, this.n, this.elx, this.l, this);
                    }
                } else {
                    RzN.h(request, this.T, this.elx);
                }
            }
    }

    /// <summary>
    /// GCP download job; it writes the object under the directory derived from the target path.
    /// </summary>
    sealed class NBf : NBe
    {
        public NBf(int index, string targetPath, NeY stageInfo, vc settings) : base (index, targetPath, stageInfo, settings) {}

        public override string U()
            {
                string name = "GCPDownloadJob";

                return name;
            }

        /// <summary>
        /// Same containment check as in the S3 download job: throws IOException unless filePath
        /// resolves inside directory, comparing case-insensitively against a root that ends in a
        /// separator.
        /// </summary>
        private static void Lx(string directory, string filePath)
            {
                string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
                string full = System.IO.Path.GetFullPath(filePath);

                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) {
                    root += System.IO.Path.DirectorySeparatorChar;
                }

                if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase)) {
                    throw new System.IO.IOException("The object name resolves to a location outside the target directory: " + filePath);
                }
            }

        /// <summary>
        /// Cancels and logs the registered operation, if any.
        /// </summary>
        public override void yV()
            {
                bool flag = this.b == null;

                if (!flag) {
                    this.b.w();

                    flag = this.ely == null;

                    if (!flag) {
                        this.ely.H(1, uL.m.Aj(this.w.JU()), JQ.WC("Warning: HTTP request is canceled in the '{0}'", this.U()), new object[0]);
                    }
                }
            }

        /// <summary>
        /// Unlike the S3 and Azure downloads, it reads the object name from epb at index n with no
        /// null test on epb.
        /// </summary>
        protected internal override RGc yC()
            {
                RGc request = base.yC();

                request.ts("_gcpresourcepath", this.q.n);
                request.ts("_gcpaccesstoken", this.q.T.i("GCS_ACCESS_TOKEN"));
                request.ts("_uploadobjectidentifier", this.q.epb[this.n]);

                RGc result = request;

                return result;
            }

        /// <summary>
        /// Fetches the object through RzN.S, writes it under the target directory after the
        /// containment check, and fills the result row.
        /// </summary>
        protected internal override void Or(RGc request)
            {
                pa response = RzN.S(request, this.ely, this);
                string directory = JQ.v(this.T);
                int size;
                string filePath, parentDirectory;
                bool encrypted;
                bool flag = JQ.K(directory);

                if (!flag) {
                    JQ.N(directory);
                }

                size = response.D();
                filePath = JQ.AW(directory, request.xQ("_uploadobjectidentifier"));
                NBf.Lx(directory, filePath);
                parentDirectory = JQ.FE(filePath);
                flag = JQ.K(parentDirectory);

                if (!flag) {
                    JQ.N(parentDirectory);
                }

                eBQ.w(eBX.B, response.E(), filePath, 2, false, 0, response.D());

                this.r = new string[Nez.J.Length];
                // The Encryption column comes from the request's Encryption value read through
                // JQ.AO with a default of false, not from a decryptor.
                encrypted = JQ.AO(request.xQ("Encryption"), false);

                Nez.a("File", request.xQ("_uploadobjectidentifier"), Nez.J, this.r);
                Nez.a("Size", JQ.Fh(size), Nez.J, this.r);
                Nez.a("Status", "Downloaded", Nez.J, this.r);
                Nez.a("Encryption", encrypted ? "Decrypted" : "None", Nez.J, this.r);
                Nez.a("Message", "", Nez.J, this.r);
            }
    }
}
