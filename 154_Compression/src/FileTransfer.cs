/*
 * Moves one file's bytes from an input ByteStream to an output ByteStream and counts them for
 * progress. SetInput chooses the source and sets fileName. SetOutput needs that name when the
 * target is a local folder, so SetInput runs first. Read and Write add each chunk to
 * bytesTransferred, and Close shuts only the streams this object opened unless closeAll is set.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;

namespace Compression
{
    internal sealed class FileTransfer : TransferBase
    {
        internal string Description = "";
        internal string MimeType = "";
        internal ByteStream outputStream = null;
        internal bool usesLocalFile = false;
        internal ByteStream inputStream = null;
        internal bool ownsInput = false;
        internal long bytesTransferred = 0;
        internal string fileName = "";
        internal string lastModified = "";
        internal int chunkSize = 0;
        internal int bufferSize = 0;
        internal bool isComplete = false;

        internal FileTransfer(int bufferSize)
        {
            this.bufferSize = bufferSize;
        }

        /// <summary>
        /// A caller-supplied stream always wins. Otherwise localFile is a folder, and both it and
        /// the file name from SetInput must be non-empty, or the output stays unset.
        /// </summary>
        public void SetOutput(string localFile, ByteStream stream, bool overwrite)
        {
            if (stream != null)
            {
                usesLocalFile = false;
                outputStream = stream;
                return;
            }

            if (localFile == null || localFile.Length <= 0 || fileName == null || fileName.Length <= 0)
            {
                return;
            }

            usesLocalFile = true;
            // Joins folder and name with exactly one slash: "in" and "a.bin" give "in/a.bin", and
            // "in/" gives the same path.
            if (!localFile.EndsWith("/", StringComparison.Ordinal))
            {
                localFile += "/";
            }

            if (!overwrite && new FileHelper(localFile + fileName).Q())
            {
                // Raised as error 613 before FileOutputStream is created, whenever overwrite is
                // false and FileHelper.Q returns true for the target path.
                throw new PgpException(613, "LocalFile exists and Overwrite is set to False.");
            }

            try
            {
                outputStream = new ByteStreamWrapper(new FileOutputStream(localFile + fileName));
            }
            catch (IOException e)
            {
                throw new PgpException(e);
            }
        }

        public void SetInput(string localFile, ByteStream stream, string remoteFile)
        {
            if (stream != null)
            {
                ownsInput = false;
                inputStream = stream;
                if (remoteFile != null && remoteFile.Length > 0)
                {
                    fileName = remoteFile;
                }
                else
                {
                    fileName = "unnamedfile";
                }
            }
            else if (localFile != null && localFile.Length > 0)
            {
                // A stream opened here from localFile is marked as owned, so Close releases it
                // even when closeAll is false.
                ownsInput = true;
                inputStream = new ByteStreamReader(new FileByteStream(localFile));

                FileInfo fi = new FileInfo(localFile);
                fileName = fi.Name;
                lastModified = DateUtil.T(fi.LastWriteTime, "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
            }

            // With neither a stream nor a path, an earlier input stream is kept and passed to m
            // again.
            if (inputStream != null)
            {
                m(inputStream.Zt());
            }
        }

        public void Write(byte[] txBuf)
        {
            // The count grows even when no output stream is set, so progress still advances when
            // bytes are only being counted.
            if (txBuf != null && txBuf.Length > 0)
            {
                bytesTransferred += txBuf.Length;

                if (outputStream != null)
                {
                    outputStream.LL(txBuf);
                }
            }
        }

        public int Read(byte[] buf)
        {
            // Needs SetInput to have set inputStream first. Only positive counts are added, so an
            // end-of-data result of zero or less leaves the total unchanged.
            int v = inputStream.Lt(buf);

            if (v > 0)
            {
                bytesTransferred += v;
            }

            return v;
        }

        public void Close(bool closeAll)
        {
            if (outputStream != null && (usesLocalFile || closeAll))
            {
                outputStream.ZA();
            }

            if (inputStream != null && (ownsInput || closeAll))
            {
                inputStream.ZA();
            }
        }

        public void CloseQuietly(bool closeAll)
        {
            try
            {
                Close(closeAll);
            }
            catch (IOException) { }
        }

        public int GetProgress()
        {
            int v = e(bytesTransferred);
            return v;
        }
    }
}
