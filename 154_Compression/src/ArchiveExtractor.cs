/*
 * Reads a 7z archive through an ArchiveReader and hands file contents to an IArchiveExtractor
 * callback. Open must run first, because it creates the reader and parses its header database, and
 * every other method reads the reader's folder and file lists. ExtractAll decodes a folder only
 * when the callback wants at least one of its files. Before decoding, it builds the folder's
 * coders and resolves passwords, then sends the decoded bytes through an ExtractStream that hands
 * them to the callback file by file. ExtractFile handles entries with no data stream, and Close
 * releases the reader's stream.
 */
using System;
namespace Compression
{
    internal sealed class ArchiveExtractor
    {
        ArchiveReader reader = null;
        public ArchiveExtractor() { }

        public void Open(InputStream hdPic, string password)
        {
            this.reader = new ArchiveReader(hdPic, password);
            reader.ReadDatabase();
        }

        public int FileCount()
        {
            int re = reader.fileEntries.Count();
            return re;
        }

        public CodingRequest GetFileEntry(int sg)
        {
            CodingRequest entry = reader.fileEntries.Get(sg);
            return entry;
        }

        //解压folder里文件（也就是解压7Z包）
        public void ExtractAll(IArchiveExtractor ext, string pwd, InputStream inStream)
        {
            // A folder is decoded as a whole by DecodeFolder, so one wanted file is enough to
            // decode every file in it; folders with no wanted file are skipped.
            int indx = 0;
            while (indx < reader.folders.Count())
            {
                Folder folder = reader.folders.Get(indx);
                bool wanted = false;
                int kk = 0;
                while (kk < folder.FileIndices.Count())
                {
                    if (ext.ShouldExtract(folder.FileIndices.GetInt(kk)))
                    {
                        wanted = true;
                        break;
                    }
                    kk += 1;
                }
                if (wanted)
                {
                    // Coders must be rebuilt before DecodeFolder runs. Passing the extractor as
                    // callback lets it supply the password for folder indx and cache derived keys.
                    ArchiveReader.ResolveFolderPasswords(folder, indx, (IArchiveCallback)ext, false, "");
                    ExtractStream output = new ExtractStream(folder, reader.fileEntries, ext);
                    ArchiveReader.DecodeFolder(folder, folder.PackStreams, pwd, inStream, output);
                    // Close runs only when DecodeFolder returns without throwing.
                    output.Close();
                }
                indx += 1;
            }
        }

        public void ExtractFile(IArchiveExtractor ext, int j)
        {
            CodingRequest entry = this.GetFileEntry(j);
            if (entry.HasStream() == true)
            {
                throw new EdiException("The file is not empty:" + entry.Name);
            }
            bool wanted = ext.ShouldExtract(j);
            if (wanted == false)
            {
                return;
            }
            // Each entry gets a BeginFile/EndFile pair. A non-directory also gets one zero-length
            // WriteData call between them.
            ext.BeginFile(j, entry.IsDirectory);
            if (entry.IsDirectory == false)
            {
                byte[] data = new byte[0];
                ext.WriteData(j, data, 0, 0);
            }
            ext.EndFile(j, -1);
        }

        //关闭文件（文件流）
        public void Close()
        {
            reader.CloseStream();
        }

        public void SetInputStream(InputStream stream)
        {
            reader.SetStream(stream);
        }
    }
}
