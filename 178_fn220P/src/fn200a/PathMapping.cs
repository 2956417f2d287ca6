/*
 * Holds one path under four names and joins RemotePath and MemoryPath into a remote path, which
 * Matches checks along with the other two names.
 */
namespace fn200a {
    using System;
    using System.Data.Odbc;

    sealed class PathMapping {

        public String MemoryPath;
        public String MemoryRoot;
        public String RemotePath;
        public String VirtualPath;

        public PathMapping() {
            MemoryPath = "";
            MemoryRoot = "";
            RemotePath = "";
            VirtualPath = "";
        }

        /// <summary>
        /// With RemotePath left empty, GetFullRemotePath returns this path unchanged.
        /// </summary>
        public PathMapping(String path) {
            MemoryPath = path;
            MemoryRoot = "";
            RemotePath = "";
            VirtualPath = path;
        }

        public PathMapping(String memoryRoot, String memoryPath, String remotePath, String virtualPath) {
            MemoryPath = memoryPath;  // memory path
            MemoryRoot = memoryRoot;  // memory root
            RemotePath = remotePath;  // remote path
            VirtualPath = virtualPath;  // virtual path
        }

        public String GetFullRemotePath() {
            String result = MemoryPath;
            // A slash is added only when RemotePath is non-empty and lacks one: "/srv" with
            // "a.txt" gives "/srv/a.txt", "/srv/" gives the same, and "" gives "a.txt".
            if (RemotePath.Length > 0 && !RemotePath.EndsWith("/")) {
                result = "/" + result;
            }
            result = RemotePath + result;
            return result;
        }

        public bool Matches(String path) {
            // The third check passes the candidate path first, the reverse of the other two.
            bool matches = WXu.ud(VirtualPath, path) || WXu.ud(MemoryPath, path) || WXu.ud(path, GetFullRemotePath());
            return matches;
        }

    }

}
