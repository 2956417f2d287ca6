/*
 * Runs parallel transfers for a cloud target through a gCV worker pool and gathers result rows. vC
 * uploads local files matching a pattern. Xo uploads prepared entries, then reads per-file load
 * counts. vv starts one stage task per element of target.R. Each call submits tasks and blocks in
 * WaitForTasks. Workers report back through oI and b, which add rows to results, count finished
 * tasks in M and stamp dor. vC and vv rethrow an error recorded in y.
 */
using System;

namespace owo230N {
    internal sealed class hlA : hlb, hZ {
        private int taskCount;
        private gCV workers;
        private hlY target;
        private Af settings;
        private gCg<string[]> results;
        private object waitLock = new object();
        protected internal long dor = 0L;
        protected internal int M = 0;

        public hlA(int threads, hlY target, Af settings) {
            this.target = target;
            this.settings = settings;
            results = new gCg<string[]>();
            this.workers = new gCV(this, threads);
        }

        public override dU vC(hbf request) {
            string pattern = request.H();
            var folder = "";
            var mask = "";
            string[] files;

            {
                // A pattern for which OK.ip holds and a pattern matching no files both end in the
                // same 'No files to upload.' error.
                if (OK.ip(pattern)) {
                    throw new IT("CoreException", "No files to upload.");
                }

                // The mask comes from the pattern text after the folder part and one separator
                // character.
                folder = OK.AU(pattern);
                mask = hhC.B(pattern, folder.Length + 1);

                files = OK.f(folder, mask, true);

                if (files.Length == 0) {
                    throw new IT("CoreException", "No files to upload.");
                }
            }

            taskCount = files.Length;

            string query, url;

            {
                query = OK.iM(request.Ct(), false);

                url = settings.Ln("url");

                // A slash is appended when missing so that the query path joins correctly.
                if (url[url.Length - 1] != '/') {
                    url += "/";
                }
            }

            hhb builder;

            {
                builder = new hhb();

                builder.kE(url)
                    .kE("queries/v1/query-request")
                    .kE("?");

                builder.kE("requestId=").kE(Guid.NewGuid().ToString());
            }

            var body = String.Empty;
            String response;

            {
                // The query is posted as JSON, and hlb.V handles the response against target
                // before any file is queued.
                body = hph.x(hph.R(query, (hhJ)null, hph.Fa(settings)));
                response = hph.c(builder.ToString(), body, "application/json", settings);
            }

            hlb.V(response, target);

            for (var index = 0; index < files.Length; index++) {
                string suffix = null;
                TV content = null;
                var compression = "NONE";
                var size = 0L;
                var fileName = OK.W(files[index]);
                var sourceCompression = request.K();

                {
                    // Gzip applies only when request.R() is true, S is false for the file, and the
                    // source compression is unset or AUTO_DETECT. An explicit value becomes the
                    // compression label, and the bytes go up unchanged.
                    var compress = true;

                    if (!request.R()) {
                        compress = false;
                    } else if (S(files[index])) {
                        compress = false;
                    } else if (!(OK.ip(sourceCompression) || OK.Ao(sourceCompression, "AUTO_DETECT"))) {
                        compression = sourceCompression;
                        compress = false;
                    }

                    // size comes from OK.H on the source path, not from the gzip content, and the
                    // upload name gets a .gz suffix.
                    if (compress) {
                        size = OK.H(files[index]);

                        var stream = (rpS)ggl.B(ggU.p, files[index], 2);
                        content = new TV(hlb.x(fileName, stream));

                        suffix = ".gz";

                        compression = "GZIP";
                    } else {
                        if (S(files[index])) {
                            compression = hlb.K(files[index]);
                        }

                        byte[] bytes = ggl.R(ggU.p, files[index], 2);

                        size = bytes.Length;

                        content = new TV(bytes);
                    }
                }

                var task = CreateUploadTask(request.u(), fileName, content);

                {
                    task.W();
                    task.G(suffix);
                    task.S(request.u());
                }

                workers.S(task);

                // Normalized per file, since it is re-read from the request on each pass: unset
                // becomes NONE, and AUTO_DETECT becomes hlb.K's result for this file.
                if (OK.ip(sourceCompression)) {
                    sourceCompression = "NONE";
                } else if (OK.Ao(sourceCompression, "AUTO_DETECT")) {
                    sourceCompression = hlb.K(files[index]);
                }

                task.e(size);
                task.K(content.x());
                task.V(sourceCompression);
                task.J(compression);
            }

            WaitForTasks();

            if (y != null) {
                throw y;
            }

            dU result = new hlh(hlb.j, results);

            return result;
        }

        public override int Xo(string source, gAT command, string[] values) {
            string stage = hlb.XX(command, target, settings);

            taskCount = c.Ms();

            {
                // Creates one upload task per entry, using each hlX's name x and content d.
                for (var n = 0; n < c.Ms(); n++) {
                    hlX entry = c.qk(n);
                    workers.S(CreateUploadTask(true, entry.x, entry.d));
                }
            }

            WaitForTasks();

            var loadedFiles = new gCg<string>();

            try {
                var rows = 0;
                var reader = hlb.x(target.p, stage, values, gAT.O(source).jd(), settings);

                // Sums rows_loaded over result rows that name a file, and keeps those names.
                while (reader.Lq()) {
                    var file = (String)reader.K("file", 16);

                    if (!OK.ip(file)) {
                        loadedFiles.Add(file);
                        rows += (int)reader.K("rows_loaded", 11);
                    }
                }

                return rows;
            } finally {
                // Runs even when reading fails: if target.g.g is set, each loaded file is passed
                // to hlb.Xp.
                if (target.g.g) {

                    for (var n = 0; n < loadedFiles.Ms(); n++) {
                        hlb.Xp(loadedFiles.qk(n), target, settings);
                    }

                }
            }
        }

        public override dU vv(hbb request) {
            string prefix = request.P();
            string query = OK.iM(request.Ct(), false);
            string url = settings.Ln("url");
            hhb builder;

            {
                if (url[url.Length - 1] != '/') {
                    url += "/";
                }

                builder = new hhb();

                builder.kE(url).kE("queries/v1/query-request").kE("?");
                builder.kE("requestId=").kE(Guid.NewGuid().ToString());
            }

            var body = String.Empty;
            String response;

            {
                body = hph.x(hph.R(query, (hhJ)null, hph.Fa(settings)));
                response = hph.c(builder.ToString(), body, "application/json", settings);
            }

            hlb.V(response, target);

            // Creates one stage task per element of target.R, each given its index and the request
            // prefix.
            taskCount = target.R.Length;

            {
                for (var index = 0; index < taskCount; index++) {
                    hUm task = CreateStageTask(target.M, index, prefix);
                    workers.S(task);

                }
            }

            WaitForTasks();

            if (y != null) {
                throw y;
            }

            dU result = new hlh(hlb.t, results);

            return result;
        }

        public void or(gNV pool) {
        }

        public void oM(gNV pool) {
        }

        public void oI(gNV pool) {
        }

        public void oM(gNV pool, we task) {
        }

        /// <summary>
        /// Called once per finished task. hUA rows come from A() and hUm rows from K(), and null
        /// rows are skipped. M and dor are updated with Interlocked so the waiting thread sees
        /// progress.
        /// </summary>
        public void oI(gNV pool, we task) {
            if (task is hUA) {
                var upload = (hUA)task;
                String[] row = upload.A();
                if (row != null) {
                    results.Add(row);
                }
            } else if (task is hUm) {
                var stageTask = (hUm)task;
                String[] row = stageTask.K();
                if (row != null) {
                    results.Add(row);
                }
            }

            var now = hrm.D();
            System.Threading.Interlocked.Increment(ref M);
            System.Threading.Interlocked.Exchange(ref dor, now);
        }

        /// <summary>
        /// A failure also counts as finished, so waiting can end; y keeps only the latest error.
        /// </summary>
        public void b(gNV pool, we task, System.Exception error) {
            long now = hrm.D();
            System.Threading.Interlocked.Increment(ref M);
            System.Threading.Interlocked.Exchange(ref dor, now);

            y = error;
        }

        /// <summary>
        /// Polls every 20 ms until M reaches taskCount. The timeout is the Timeout setting (default
        /// 120) times 1000. It is measured from dor, the last completion or the start of waiting,
        /// so it limits idle time, not total time.
        /// </summary>
        void WaitForTasks() {
            long now;
            bool timedOut = false;

            try {
                if (dor == 0L) {
                    now = hrm.D();
                    System.Threading.Interlocked.Exchange(ref dor, now);
                }

                var timeout = settings.hb("Timeout", 120) * 1000;
                do {
                    lock (waitLock) {
                        System.Threading.Monitor.Wait(waitLock, 20);
                    }

                    long deadline = dor + (long)timeout;

                    // A timeout of zero or less disables the check, and the loop waits for every
                    // task.
                    if (timeout > 0L && deadline < hrm.D()) {
                        timedOut = true;
                        break;
                    }

                } while (M < taskCount);

                if (timedOut) {
                    // Logs only when a logger exists and settings.Mj() is at least 2; the throw
                    // happens either way.
                    if (settings.Lg() != null && settings.Mj() >= 2) {
                        settings.Lg().r(2, Th.F.l("Uploader"), "Upload to " + target.d + " Timeout.");
                    }
                    throw new IT("CoreException", "Upload to " + target.d + " Timeout.");
                }
            } finally {
                // workers.S() runs whether waiting ended normally, timed out or threw.
                workers.S();
            }
        }

        /// <summary>
        /// target.M selects the class: 1 gives hUp, 2 gives hUX and 3 gives hUZ. Any other value
        /// throws 'Unknown CLOUD to upload.'.
        /// </summary>
        hUA CreateUploadTask(bool flag, string name, TV content) {
            hUA task = null;

            {
                if (target.M == 2) {
                    task = new hUX(flag, name, content, target, settings);
                } else if (target.M == 1) {
                    task = new hUp(flag, name, content, target, settings);
                } else if (target.M == 3) {
                    task = new hUZ(flag, name, content, target, settings);
                } else {
                    throw new IT("CoreException", "Unknown CLOUD to upload.");
                }
            }

            hUA result = task;

            return result;
        }

        /// <summary>
        /// Uses the same codes for stage tasks: 1 gives hUl, 2 gives hUU and 3 gives hpe.
        /// </summary>
        hUm CreateStageTask(int cloud, int index, string prefix) {
            hUm task;

            {
                if (cloud == 1) {
                    task = new hUl(index, prefix, target, settings);
                } else if (cloud == 2) {
                    task = new hUU(index, prefix, target, settings);
                } else if (cloud == 3) {
                    task = new hpe(index, prefix, target, settings);
                } else {
                    throw new IT("CoreException", "Unknown CLOUD to upload.");
                }
            }

            return task;
        }
    }
}
