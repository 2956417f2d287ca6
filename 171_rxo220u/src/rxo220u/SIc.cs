/*
 * Lists an HDFS directory through the engine's WebHDFS JSON operation, acting as its own row
 * receiver. p sets the base URL, the path ("/" when empty) and the FileStatuses repeat element. It
 * adds the trailing slash to basePath only after Path has been set, and yJ turns each returned
 * status into a SeS under basePath.
 */
using System;

namespace rxo220u
{
    internal class SIc : uh
    {
        private SIl entries;

        private string basePath;

        public SIl p(Seh context, string path, string baseUrl)
        {
            this.basePath = path;
            this.entries = Sen.K(context);
            cOA settings = context.j();
            settings.NI("baseurl", baseUrl);
            settings.NI("Path", (this.basePath.Length == 0 ? "/" : this.basePath));
            settings.NI("repeatelementxpath", "/json/FileStatuses/FileStatus");
            if (!pO.YF(this.basePath) && !this.basePath.EndsWith("/"))
            {
                this.basePath = string.Concat(this.basePath, "/");
            }
            context.x().Is(new SMY(OperationNames.WebHdfsOperation.Json), settings, this);
            return this.entries;
        }

        public void yJ(cOA row)
        {
            string name = row.MH("pathSuffix");
            bool isFile = pO.QN(row.MH("type"), "FILE");
            // Rows of type FILE with an empty pathSuffix are dropped; all other rows are kept.
            if (!isFile || !pO.YF(name))
            {
                this.entries.Add(new SeS(Sec.HDFS, string.Concat(this.basePath, name), name, isFile, pO.QP(row.MH("modificationtime"), -1L)));
            }
        }
    }
}
