/*
 * A file log target that rolls its file by size. Before each write it adds the bytes written since
 * the last flush to the file size last read from disk. Once that total reaches sizeLimit, it
 * purges the oldest backups, closes the file, runs StringUtil.W on the path and reopens it. Writes
 * are buffered and flushed when asked or past 512,000 pending bytes, and all writer access holds
 * the shared LogTargetBase.e lock.
 */
using System;
using System.IO;
using System.Text;

namespace QueryRewriting {
    internal sealed class SizeRollingLogTarget : LogTargetBase {
        private long sizeLimit;
        private int backupLimit;
        private long fileSize;
        private long pendingBytes = 0;
        private string backupPattern;
        private TextWriter writer = null;

        public SizeRollingLogTarget(String pathname, String mode, long logSizeLimit, int logFileBackupLimit, StringList2 fileOption)
            : base(pathname, mode, fileOption) {
            this.sizeLimit = logSizeLimit;
            // A backup limit of 1 becomes 2, because PurgeOldBackups keeps backupLimit - 1 files
            // and would otherwise keep none.
            this.backupLimit = logFileBackupLimit == 1 ? 2 : logFileBackupLimit;
            this.fileSize = 0;
            this.pendingBytes = 0;
        }

        protected internal override void Open() {
            lock (LogTargetBase.e) {
                if (this.writer == null) {
                    this.writer = new StreamWriter(this.c, true, System.Text.Encoding.UTF8);
                    // Reading the size at open counts whatever an earlier run left in the appended
                    // file.
                    this.fileSize = new LogFile(this.c).cm();
                    this.pendingBytes = 0;
                }
            }
        }

        protected internal override void Write(int i, String s, bool b) {
                lock (LogTargetBase.e) {
                    if (this.writer != null && s != null) {
                        RollOverIfNeeded();
                        writer.WriteLine(s);
                        this.pendingBytes += (StringUtil.hc(s)).Length;
                        if (b || this.pendingBytes > 1024 * 500) {
                            writer.Flush();
                            this.pendingBytes = 0;
                            // After a flush the size is read again from disk and replaces the
                            // estimate.
                            this.fileSize = new LogFile(this.c).cm();
                        }
                    }
                }
        }

        protected internal override void Close() {
            lock (LogTargetBase.e) {
                if (this.writer != null) {
                    this.writer.Close();
                }
                this.fileSize = new LogFile(this.c).cm();
                this.pendingBytes = 0;
                this.writer = null;
            }
        }

        protected internal void RollOverIfNeeded() {
            // A limit of zero or less turns rolling off.
            if (this.sizeLimit <= 0L) {
                return;
            }

            // Example: a limit of 1,000,000, a file of 990,000 bytes and 10,000 pending bytes
            // triggers a roll. The check runs before the line is written, so a line never triggers
            // its own roll.
            if (this.pendingBytes + this.fileSize >= this.sizeLimit) {
                if (this.backupLimit > 0) {
                    PurgeOldBackups();
                }
                this.Close();
                StringUtil.W(this.c);
                Open();
            }
        }

        /// <summary>
        /// Deletes the backups with the oldest last-write time until backupLimit - 1 remain,
        /// leaving room for the file about to be rolled. Example: 5 backups with a limit of 3
        /// delete indices 0..2, keeping 2.
        /// </summary>
        private void PurgeOldBackups() {
            String path = StringUtil.Gv(this.c);
            String[] array = null;
            DateTime[] v = null;

            array = StringUtil.s(path, GetBackupPattern());
            if (array == null) {
                return;
            }

            int num = array.Length;

            // When there are fewer backups than the limit, nothing is deleted.
            if (num < this.backupLimit) {
                return;
            }

            v = new DateTime[num];
            for (int i = 0; i < num; i++) {
                v[i] = File.GetLastWriteTime(array[i]);
            }
            // Insertion sort of the names by last-write time, oldest first, keeping each name
            // paired with its time.
            for (int j = 1; j < num; ++j) {
                for (int y = j; y > 0; --y) {
                    if (v[y].CompareTo(v[y - 1]) < 0) {
                        DateTime dateTime = v[y];
                        v[y] = v[y - 1];
                        v[y - 1] = dateTime;
                        String s = array[y];
                        array[y] = array[y - 1];
                        array[y - 1] = s;
                    } else {
                        break;
                    }
                }
            }
            for (int idx = 0; idx <= num - this.backupLimit; ++idx) {
                StringUtil.GT(array[idx]);
            }
        }

        private String GetBackupPattern() {
            if (this.backupPattern == null) {
                // Each dot in the name from StringUtil.G becomes "*.", so "app.log" gives
                // "app*.log". The pattern is built once and then cached.
                String t = StringUtil.G(this.c);
                TextBuilder builder = new TextBuilder();
                for (int i = 0; i < t.Length; ++i) {
                    if ('.' == t[i]) {
                        builder.ZT("*.");
                    } else {
                        builder.ZT(t[i]);
                    }
                }
                this.backupPattern = builder.ToString();
            }
            return this.backupPattern;
        }
    }
}
