using System.Collections.Generic;
using System.IO;

namespace App.Records
{
    /// <summary>
    /// The "file.service" of the provider: the local file system.
    /// </summary>
    internal class FileServiceProxy : IFileService, IFileStreamService
    {
        public bool QB(string path, string options)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        public string Qe(string path, string options)
        {
            return Directory.Exists(path) ? "dir" : "file";
        }

        public FileEntry[] g(string path, string mask, string kind)
        {
            if (mask == null || mask.Length == 0)
                mask = "*";
            List<FileEntry> entries = new List<FileEntry>();
            DirectoryInfo dir = new DirectoryInfo(path);
            if (kind == "dir" || kind == "all")
            {
                foreach (DirectoryInfo d in dir.GetDirectories(mask))
                    entries.Add(Entry(d, "dir", 0));
            }
            if (kind == "file" || kind == "all")
            {
                foreach (FileInfo f in dir.GetFiles(mask))
                    entries.Add(Entry(f, "file", f.Length));
            }
            return entries.ToArray();
        }

        private static FileEntry Entry(FileSystemInfo info, string kind, long size)
        {
            FileEntry entry = new FileEntry();
            entry.W = info.Name;
            entry.x = info.FullName;
            entry.C = kind;
            entry.e = info.CreationTime.ToString("yyyy-MM-dd'T'HH:mm:ss");
            entry.Q = info.LastAccessTime.ToString("yyyy-MM-dd'T'HH:mm:ss");
            entry.s = info.LastWriteTime.ToString("yyyy-MM-dd'T'HH:mm:ss");
            entry.F = info.Attributes.ToString();
            entry.g = size;
            entry.N = info.LastWriteTimeUtc.ToFileTimeUtc();
            return entry;
        }

        /// <summary>
        /// Creates the directory; without "f" its parent must exist already.
        /// </summary>
        public void QY(string path, string options)
        {
            string parent = Path.GetDirectoryName(Path.GetFullPath(path));
            if (options.IndexOf('f') == -1 && parent != null && !Directory.Exists(parent))
                throw new DirectoryNotFoundException("The directory \"" + parent + "\" does not exist.");
            Directory.CreateDirectory(path);
        }

        public void QN(string path, string options)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, options.IndexOf('f') != -1);
            else
                File.Delete(path);
        }

        /// <summary>
        /// Moves a file; with "f" an existing destination file is replaced.
        /// </summary>
        public void S(string source, string destination, string options)
        {
            if (options.IndexOf('f') != -1 && File.Exists(destination))
                File.Delete(destination);
            File.Move(source, destination);
        }

        public string xg(string path)
        {
            return Path.GetFullPath(path);
        }

        public object O(string path, string mode, bool binary)
        {
            return new IFileStream(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        public object M(string path, string mode, bool truncate)
        {
            if (mode.IndexOf('f') != -1)
            {
                string parent = Path.GetDirectoryName(Path.GetFullPath(path));
                if (parent != null)
                    Directory.CreateDirectory(parent);
            }
            return new FileWriter(path, mode.IndexOf('+') != -1);
        }
    }
}
