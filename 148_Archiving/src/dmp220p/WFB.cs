/*
 * Copies a binlog dump from the server into a local file, as a special result whose eI call does
 * all the work. The constructor takes download_folder and binlog_filename from the dump options,
 * and D supplies fixed metadata for the four dump options. Fd stores the client parameters and the
 * packet source, and the first eI call then reads the first packet. An error header becomes a uI
 * exception; otherwise the START_BINLOG prefix and each following payload go to the file until a
 * stop packet arrives. The row-oriented members report no rows, no columns and no values.
 */
using System;
using System.IO;

namespace dmp220p
{
    internal class WFB : WFg
    {
        /// <summary>
        /// Scans every option and keeps the last value seen for each of the two recognised names;
        /// options with other names are ignored. If download_folder is absent the folder stays
        /// null, and IsInsideFolder later treats that as the current directory. fileName comes from
        /// Bd.E(folder, name) only after the loop, so both values must be collected first.
        /// </summary>
        public WFB(WFF statement, WFa client, laK<WFJ> dumpOptions) : base(statement, client)
        {
            string downloadFolder = null;

            hQN<WFJ> enumerator = dumpOptions.c();
            try
            {
                while (enumerator.MoveNext())
                {
                    WFJ item = enumerator.Current;
                    if (Bd.hy(item.s(), "download_folder"))
                    {
                        downloadFolder = item.c();
                    }
                    else if (Bd.hy(item.s(), "binlog_filename"))
                    {
                        this.binlogFileName = item.c();
                    }
                }
            }
            finally
            {
                // The enumerator is disposed only when it implements IDisposable, as a foreach
                // loop would do.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            this.downloadFolder = downloadFolder;
            this.fileName = Bd.E(downloadFolder, this.binlogFileName);
        }

        /// <summary>
        /// Checks that path resolves to somewhere below folder. Both sides go through
        /// Path.GetFullPath, so '..' segments are collapsed before the comparison. A trailing
        /// separator is forced onto the base so that folder 'dl' does not accept 'dl2/x.bin'.
        /// Example: folder 'dl' and path 'dl/../x.bin' resolve to sibling locations, giving false.
        /// The prefix test ignores case, and a null or empty folder means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            baseFull = baseFull.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Builds the column metadata for the four dump options once and caches it in the static
        /// mds field; later calls return the same array. Each column name gets the 'binlog.' prefix
        /// and belongs to SYS_COM_BINLOG_DUMP, at positions 0 to 3 in the order below.
        /// </summary>
        public static lmd[] D()
        {
            if (WFB.mds == null)
            {
                string tableName = "SYS_COM_BINLOG_DUMP";
                string prefix = "binlog.";
                WFB.mds = new lmd[]
                {
                    new lmd(0, prefix + "server_id", null, null, tableName, "server_id", 1, 11, 10, 0, 0,
                        false, true, "INTEGER", null, null),
                    new lmd(1, prefix + "binlog_filename", null, null, tableName, "binlog_filename", 1, 16, 128, 128, 0,
                        false, true, "VARCHAR", null, null),
                    new lmd(2, prefix + "binlog_pos", null, null, tableName, "binlog_pos", 1, 11, 10, 0, 0,
                        false, true, "INTEGER", null, null),
                    new lmd(3, prefix + "download_folder", null, null, tableName, "download_folder",
                        1, 16, 128, 128, 0, false, true, "VARCHAR", null, null)
                };
            }

            return WFB.mds;
        }

        /// <summary>
        /// Replaces the base implementation without calling it, so only these two values are
        /// stored. The base constructor's Fd(null, null) call also lands here, which leaves both
        /// null until the real values arrive.
        /// </summary>
        public override void Fd(WFz client, WYW transBuffer)
        {
            this.clientParams = client;
            this.bufferPool = transBuffer;
        }

        /// <summary>
        /// Runs the whole download in one call and returns -1 on every path that does not throw, so
        /// callers see no further result. A missing packet source or a finished download returns at
        /// once, which keeps a second call from rewriting the file.
        /// </summary>
        public override int eI()
        {
            if (this.bufferPool == null || this.downloadComplete)
            {
                return -1;
            }

            var buffer = this.bufferPool.R(true);
            var header = WFx.G(buffer, 0);
            // The first packet decides the outcome: header 0 starts the copy, 255 is parsed as an
            // error packet whose text becomes the uI message, and any other value aborts with the
            // packet content in the message.
            if (header != 0)
            {
                if (header == 255)
                {
                    WaN errorPacket;
                    try
                    {
                        errorPacket = WFd.U(new WBN(buffer), this.clientParams.L(), this.clientParams.n());
                    }
                    catch (WVh ex)
                    {
                        throw new uI("BinLog", WaO.y(ex));
                    }
                    throw new uI("BinLog", errorPacket.w());
                }
                else
                {
                    throw new uI("BinLog", Bd.Wm("Unknown packet header, content: {0}.", Bd.vP(buffer)));
                }
            }
            else
            {
                hta file = null;
                try
                {
                    // The target is checked before the hta file is created, so a binlog_filename
                    // such as '../x' fails without touching the disk. The uI thrown here is caught
                    // below and rewrapped with the download error message.
                    if (!WFB.IsInsideFolder(this.downloadFolder, this.fileName))
                    {
                        throw new uI("BinLog", string.Format("Invalid binlog file name: {0}.", this.binlogFileName));
                    }
                    file = new hta(this.fileName);
                    // The four START_BINLOG bytes go first, ahead of any packet payload.
                    file.rK(WFB.START_BINLOG);

                    // Reads until the packet source yields null, a 0xfe header arrives, or a
                    // written packet has 4 at index 9; any other header aborts.
                    while ((buffer = this.bufferPool.R(true)) != null)
                    {
                        header = WFx.G(buffer, 0);
                        if (header == 0)
                        {
                            // The first five bytes of each packet are skipped and the rest is
                            // handed to the file.
                            file.k(buffer, 5, buffer.Length - 5);
                            // Checked after the write, so the stopping packet itself is included
                            // in the file.
                            if (buffer[9] == 4)
                            {
                                break;
                            }
                        }
                        else if (header == 0xfe)
                        {
                            break;
                        }
                        else
                        {
                            throw new uI("BinLog", Bd.Wm("Unknown packet type, content: {0}.", Bd.vP(buffer)));
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure inside the copy, including the validation error above, is
                    // rethrown as one uI naming binlog_filename, with the original kept as inner
                    // exception; the finally block still passes the file to de.
                    throw new uI("BinLog", Bd.WT("Failed to download the Binlog file, file name: {0}, error: {1}.",
                        this.binlogFileName, Bd.MY(e)), e);
                }
                finally
                {
                    if (file != null)
                    {
                        file.de();
                    }
                }

                // Set only after a successful copy; a failed attempt leaves it false, so a later
                // eI call tries again.
                this.downloadComplete = true;
                return -1;
            }
        }

        /// <summary>
        /// The dump has no row set, so WO reports no row and Wu no positioning; the members below
        /// report zero columns, a zero count and null values.
        /// </summary>
        public override bool WO()
        {
            return false;
        }

        public override bool Wu(int position)
        {
            return false;
        }

        public override void Wp()
        {
            base.Wp();
        }

        public override lNK[] WN()
        {
            return new lmC[0];
        }

        public override object Wg(int index)
        {
            return null;
        }


        public override object lQ(int index, int dataType)
        {
            return null;
        }


        public override int Wm()
        {
            return 0;
        }


        public override int WQ()
        {
            return 0;
        }

        public override void WB(mY value)
        {
        }

        /// <summary>
        /// Prefix written at the start of every downloaded file, before the packet data.
        /// </summary>
        private static byte[] START_BINLOG = new byte[] { 0xFE, 0x62, 0x69, 0x6E };

        private string fileName;
        private string downloadFolder;
        private WFz clientParams;
        private WYW bufferPool;

        private string binlogFileName;

        private bool downloadComplete;

        /// <summary>
        /// Filled lazily by D and shared by all instances.
        /// </summary>
        private static lmd[] mds;
    }
}
