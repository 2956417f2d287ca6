/*
 * Wraps a path as a FileInfo and answers questions about it: existence as a file or directory,
 * name, size and last write time, plus creating, moving, deleting and listing. An empty path, or
 * one FileInfo rejects, leaves no FileInfo. The query methods then return empty, false, zero or
 * null, x throws a prepared FileNotFoundException, and N and M fail on the null.
 */
namespace quatedor {
    using System;
    using System.IO;
    using System.Collections;
    internal class TiE {
        private System.IO.FileInfo fileInfo;
        private string path;
        private System.IO.FileNotFoundException notFound = null;
        internal TiE(string path) {
            this.path = path;
            if (path.Equals("")) {
                this.fileInfo = null;
            } else {
                try {
                    this.fileInfo = new System.IO.FileInfo(path);
                } catch (System.Exception) {
                    this.fileInfo = null;
                }
            }
            // Built for every instance so that x can throw it when there is no FileInfo. Its
            // message includes the path.
            this.notFound = new System.IO.FileNotFoundException("File " + path + " not found.");
        }
        internal TiE(string directory, string name) : this(CombinePath(directory, name)) {
        }
        /// <summary>
        /// Two empty parts give an empty path, which leads to no FileInfo. Otherwise Path.Combine
        /// joins them, and returns name alone when name is rooted.
        /// </summary>
        private static string CombinePath(string directory, string name) {
            string result;
            if (directory.Equals("") && name.Equals("")) {
                result = "";
            } else {
                result = System.IO.Path.Combine(directory, name);
            }
            return result;
        }

        internal string V() {
            string result = this.fileInfo == null ? "" : this.fileInfo.DirectoryName;
            return result;
        }
        internal string O() {
            string result;
            if (this.fileInfo == null) {
                result = "";
            } else {
                result = this.fileInfo.Name;
            }
            return result;
        }
        /// <summary>
        /// FileInfo.Exists is false for a directory, so C is also checked, and the result is true
        /// for either a file or a directory.
        /// </summary>
        internal bool H() {
            bool result;
            if (this.fileInfo == null) {
                result = false;
            } else {
                result = this.fileInfo.Exists || this.C();
            }
            return result;
        }
        /// <summary>
        /// Directory.Delete without recursion removes only an empty directory. Any failure,
        /// including having no FileInfo, returns false instead of throwing.
        /// </summary>
        internal bool D() {
            bool result;
            try {
                if (this.C()) {
                    System.IO.Directory.Delete(this.fileInfo.FullName);
                } else {
                    this.fileInfo.Delete();
                }
                result = true;
            } catch (System.Exception) {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Returns zero for a missing file, for no FileInfo or on any error.
        /// </summary>
        internal long k() {
            try {
                return this.fileInfo.Exists ? this.fileInfo.Length : 0L;
            } catch (System.Exception) {
                return 0L;
            }
        }
        /// <summary>
        /// FileInfo.LastWriteTime is local time, which EpochTime.p converts to UTC before taking
        /// milliseconds.
        /// </summary>
        internal long N() {
            long result = EpochTime.p(this.fileInfo.LastWriteTime.Ticks);
            return result;
        }
        public static string S() {
            string result = System.IO.Path.DirectorySeparatorChar+"";
            return result;
        }
        /// <summary>
        /// Returns true only when this call created the empty file. FileInfo caches Exists, so it
        /// is refreshed after CreateNew fails. If the file now exists the result is false;
        /// otherwise the IOException is rethrown.
        /// </summary>
        internal bool M() {
            bool created;
            if (this.fileInfo.Exists) {
                created = false;
            } else {
                try {
                    new System.IO.FileStream(this.fileInfo.FullName, System.IO.FileMode.CreateNew).Close();
                    created = true;
                } catch (System.IO.IOException ex) {
                    this.fileInfo.Refresh();
                    if (this.fileInfo.Exists) {
                        created = false;
                    } else {
                        throw ex;
                    }
                }
            }
            return created;
        }
        /// <summary>
        /// MoveTo gets the target's full path. A target with no FileInfo throws its not-found
        /// exception, which is caught like any other failure and gives false.
        /// </summary>
        internal bool S(TiE target) {
            try {
                this.fileInfo.MoveTo(target.x());
            } catch (System.Exception) {
                return false;
            }
            return true;
        }
        internal string x() {
            string result;
            if (this.fileInfo == null) {
                throw this.notFound;
            }
            result = this.fileInfo.FullName;
            return result;
        }
        /// <summary>
        /// Unlike x, this never throws: without a FileInfo it returns the path given to the
        /// constructor.
        /// </summary>
        internal string u() {
            string result;
            if (this.fileInfo != null) {
                result = this.fileInfo.FullName;
            } else {
                result = this.path;
            }
            return result;
        }
        internal bool C() {
            bool result;
            if (this.fileInfo == null) {
                result = false;
            } else {
                result = System.IO.Directory.Exists(this.fileInfo.FullName);
            }
            return result;
        }
        internal bool j() {
            bool result;
            if (this.fileInfo == null) {
                result = false;
            } else {
                result = System.IO.File.Exists(this.fileInfo.FullName);
            }
            return result;
        }
        /// <summary>
        /// Creates the directory and any missing parents, and returns false on any failure.
        /// </summary>
        internal bool y() {
            try {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetFullPath(this.fileInfo.FullName));
            } catch (System.Exception) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Lists the directory's entries as bare names, keeping only the text after the last / and
        /// then after the last \ of each entry returned by TOh.e. Returns null when listing fails,
        /// for example when the path is not a directory.
        /// </summary>
        internal string[] p() {
            string[] entries;
            string[] names;
            string[] result;
            try {
                entries = System.IO.Directory.GetFileSystemEntries(this.fileInfo.FullName);
                names = new string[entries.Length];
                for (int index = 0; index < names.Length; index++) {
                    names[index] = TOh.e(entries[index]);
                    int slash = names[index].LastIndexOf('/');
                    names[index] = names[index].Substring(slash + 1);
                    int backslash = names[index].LastIndexOf('\\');
                    names[index] = names[index].Substring(backslash + 1);
                }
                result = names;
            } catch (System.Exception) {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Same listing as p, but keeps only names for which filter.FE(this, name) is true, in the
        /// order they were returned.
        /// </summary>
        internal string[] N(TCF filter) {
            string[] entries;
            System.Collections.ArrayList accepted;
            string[] names;
            string[] result;
            try {
                entries = System.IO.Directory.GetFileSystemEntries(this.fileInfo.FullName);
                accepted = new System.Collections.ArrayList();
                for (int index = 0; index < entries.Length; index++) {
                    string name = TOh.e(entries[index]);
                    int slash = name.LastIndexOf('/');
                    name = name.Substring(slash + 1);
                    int backslash = name.LastIndexOf('\\');
                    name = name.Substring(backslash + 1);
                    if (filter.FE(this, name)) {
                        accepted.Add(name);
                    }
                }
                names = new string[accepted.Count];
                for (int index = 0; index < names.Length; index++) {
                    names[index] = (string) accepted[index];
                }
                result = names;
            } catch (System.Exception) {
                result = null;
            }
            return result;
        }
        /// <summary>
        /// Opens a FileStream with the given mode, access and share flags. The caller owns the
        /// stream and must dispose it.
        /// </summary>
        internal static System.IO.Stream H(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) {
            System.IO.Stream stream = new System.IO.FileStream(path, mode, access, share);
            return stream;
        }
    }
}
