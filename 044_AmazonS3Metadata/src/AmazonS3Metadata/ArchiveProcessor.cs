/*
 * Decides whether a file path points inside an archive and routes it to one of two subclass hooks.
 * It splits the path into segments and joins them again until one segment has an archive
 * extension. That prefix and the remaining segments go to ExtractArchive; paths without such a
 * segment go to ProcessPlainFile. For remote storage, the archive is first downloaded to a temp
 * file. During the download, the shared HttpResponseHandler's output stream is pointed at that
 * file while the inner RequestExecution runs, and the temp file is removed afterwards.
 * CreateArchiveHandler builds the zip, tar or gzip reader for a detected type.
 */
using System;

using AmazonS3Metadata;

namespace AmazonS3Metadata
{
    internal abstract partial class ArchiveProcessor
    {
        protected internal readonly RequestExecution Inner;
        protected internal readonly ConnectionSettings Config;
        protected internal readonly HttpResponseHandler Context;
        protected internal readonly string PathSeparator;
        /// <summary>
        /// True for every storage kind except the local file connection and Unknown. It sets the
        /// separator, whether archives are downloaded before extraction, and whether CombinePath
        /// rewrites separators.
        /// </summary>
        protected internal readonly bool IsRemote;
        public ArchiveProcessor(RequestExecution inner, ConnectionSettings config, HttpResponseHandler context)
        {
            Inner = inner;
            Config = config;
            Context = context;
            // Unknown counts as local, so an undetected kind uses the platform separator and reads
            // archives in place.
            IsRemote = Config.GetStorageKind() != ResultKind.FileConnection && !(config.GetStorageKind() == ResultKind.Unknown);
            PathSeparator = IsRemote ? "/" : PathInfo.GetSeparator();
        }
        public void ProcessFile(ConnectionContext file)
        {
            string[] segments = ResponseDecoder.Split(file.GetPath(), true, PathSeparator);

            if (!ResponseDecoder.GetOSName().Equals("Windows") && !IsRemote)
            {
                string[] rooted;
                rooted = new string[segments.Length + 1];

                // The empty first segment makes the rebuilt path start with the separator:
                // segments "", "data", "a.zip" join as "/data/a.zip".
                rooted[0] = "";
                for (int i = 0; i < segments.Length; i++)
                {
                    rooted[i + 1] = segments[i];
                }
                segments = rooted;
            }
            IntStack archivePath;
            archivePath = new IntStack();
            ArchiveType archiveType;
            archiveType = ArchiveType.None;
            string archiveName;
            archiveName = null;
            int index;
            index = 0;
            // Stops just after the first segment with an archive extension, so index points at the
            // first segment inside the archive. For example, "bucket/a.zip/dir/x.csv" gives
            // archivePath "bucket/a.zip", archiveName "a.zip" and index 2. If no segment matches,
            // every segment is joined and archiveType stays None.
            while (index < segments.Length)
            {
                if (index > 0)
                {
                    archivePath.Append(PathSeparator);
                }
                string segment;
                segment = segments[index];
                archivePath.Append(segment);
                archiveType = GetArchiveType(segment);
                index++;
                if (archiveType != ArchiveType.None)
                {
                    archiveName = segment;
                    break;
                }
            }
            if (archiveType != ArchiveType.None)
            {
                string localPath;
                localPath = archivePath.ToString();
                try
                {
                    if (IsRemote)
                    {

                        // The temp file is named after the archive, and localPath now refers to
                        // it, so extraction reads the downloaded copy rather than the remote path.
                        localPath = ResponseDecoder.CombinePath(ResponseDecoder.GetTempDirectory(), archiveName);

                        FileSink previousOutput = Context.GetOutputStream();

                        ConnectionContext remoteArchive = new ConnectionContext(Config.GetStorageKind(), archivePath.ToString(), archiveName, true);
                        FileSink download = new BufferedOutput(localPath, false);
                        // Inner.ProcessFile writes the remote file's bytes to whatever output
                        // stream the handler holds, so swapping the stream captures the archive
                        // into the temp file.
                        Context.SetOutputStream(download);
                        try
                        {
                            Inner.ProcessFile(remoteArchive);
                        }
                        finally
                        {
                            // Runs even if the download throws. It closes the temp file before
                            // extraction opens it and restores the previous stream so later output
                            // is not sent to the temp file.
                            download.Close();
                            Context.SetOutputStream(previousOutput);
                        }
                    }
                    ExtractArchive(file, archiveType, localPath, segments, index, archivePath.ToString());
                }
                catch (Exception ex)
                {
                    // Download and extraction failures both surface as TypeDetectionException
                    // wrapping the cause.
                    throw new TypeDetectionException(ex);
                }
                finally
                {
                    // Only the downloaded temp copy is deleted. For local archives localPath is
                    // the original file and is left alone.
                    if (IsRemote && ResponseDecoder.FileExists(localPath))
                    {
                        ResponseDecoder.DeleteFile(localPath);
                    }
                }
            }
            else
            {
                ProcessPlainFile(file);
            }
        }

        /// <summary>
        /// Suffixes are compared after lower-casing, and ".tar.gz" is tested before ".gz", so
        /// "x.TAR.GZ" is TarGz rather than Gzip. "x.tgz" matches nothing and returns None.
        /// </summary>
        protected internal static ArchiveType GetArchiveType(string name)
        {
            name = name.ToLower();
            ArchiveType type;
            if (name.EndsWith(".zip"))
            {
                type = ArchiveType.Zip;
            }
            else
            {
                if (name.EndsWith(".tar.gz"))
                {
                    type = ArchiveType.TarGz;
                }
                else
                {

                    if (name.EndsWith(".tar"))
                    {
                        type = ArchiveType.Tar;
                    }
                    else
                    {
                        if (name.EndsWith(".gzip") || name.EndsWith(".gz"))
                        {
                            type = ArchiveType.Gzip;
                        }
                        else
                        {
                            type = ArchiveType.None;
                        }

                    }

                }
            }

            return type;
        }
        /// <summary>
        /// Drops one leading separator from the relative part, turns platform separators into "/"
        /// for remote storage, and joins with exactly one separator. For example, remote base
        /// "bucket/a.zip" with "/dir/x.csv" gives "bucket/a.zip/dir/x.csv".
        /// </summary>
        protected internal string CombinePath(string basePath, string relativePath)
        {

            string result;
            if (relativePath.StartsWith(PathSeparator))
            {
                relativePath = PathMatch.Substring(relativePath, 1);
            }
            if (IsRemote)
            {
                relativePath = ResponseDecoder.ReplaceText(relativePath, PathInfo.GetSeparator(), "/");
            }

            if (!basePath.EndsWith(PathSeparator))
            {
                basePath += PathSeparator;
            }
            result = basePath + relativePath;
            return result;
        }
        /// <summary>
        /// None throws. Tar and TarGz share TarArchiveHandler, which is told whether to gunzip
        /// first. A type matching no branch returns null without a source path being set.
        /// </summary>
        protected internal ArchiveProcessor.IArchiveHandler CreateArchiveHandler(string path, ArchiveType type)
        {
            ArchiveProcessor.IArchiveHandler handler;
            ArchiveProcessor.TarArchiveHandler tarHandler;
            ArchiveProcessor.IArchiveHandler result;
            if (type == ArchiveType.None)
            {
                throw new TypeDetectionException("The '" + path + "' is not supported.");
            }
            handler = null;

            if (type == ArchiveType.Zip)
            {
                handler = new ArchiveProcessor.ZipArchiveHandler();
            }
            else
            {
                if (type == ArchiveType.Tar || type == ArchiveType.TarGz)
                {
                    tarHandler = new ArchiveProcessor.TarArchiveHandler();
                    tarHandler.SetGzipped(type == ArchiveType.TarGz);
                    handler = tarHandler;
                }
                else
                {
                    if (type == ArchiveType.Gzip)
                    {
                        handler = new ArchiveProcessor.GzipArchiveHandler();
                    }
                }
            }
            if (handler != null)
            {
                handler.SetSourcePath(path);
            }

            result = handler;
            return result;
        }
        protected internal abstract void ProcessPlainFile(ConnectionContext file);

        /// <summary>
        /// nextSegment is the index of the first segment after the archive name. archivePath is the
        /// joined archive location even when localPath is a temp copy.
        /// </summary>
        protected internal abstract void ExtractArchive(ConnectionContext file, ArchiveType type, string localPath, string[] segments, int nextSegment, string archivePath);
        
        internal sealed class TarArchiveHandler : TarReader, ArchiveProcessor.IArchiveHandler
        {
            public TarArchiveHandler()
            {
            }
        }
        internal sealed class ZipArchiveHandler : ZipReader, ArchiveProcessor.IArchiveHandler
        {
            public ZipArchiveHandler()
            {
            }
        }
        /// <summary>
        /// Presents a gzip stream as a one-entry archive. The count is always 1, every index
        /// reports the name stored in the gzip header, and extraction calls Decompress without
        /// using the destination argument.
        /// </summary>
        internal sealed class GzipArchiveHandler : GzipReader, ArchiveProcessor.IArchiveHandler
        {
            public int GetFileCount()
            {
                int count = 1;
                return count;
            }
            public string GetEntryName(int index)
            {
                string name = GetOriginalName();
                return name;
            }
            public void ExtractTo(string destination)
            {
                Decompress();
            }
            public GzipArchiveHandler()
            {
                
            }
        }
        /// <summary>
        /// Common surface over the zip, tar and gzip readers. CreateArchiveHandler calls
        /// SetSourcePath on the handler before returning it.
        /// </summary>
        internal interface IArchiveHandler
        {
            void SetSourcePath(string path);
            void Open();
            int GetFileCount();
            string GetEntryName(int index);
            void ExtractTo(string destination);
            void SetDestination(string destination);
            void Dispose();
        }
    }
}
