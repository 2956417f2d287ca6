/*
 * Provides file-system operations over HTTP URLs. Only opening a stream and taking a file name
 * from a URL work; move, delete, directory creation and last-modified queries throw
 * NotSupportedException. OpenStream reads the mode string: with 'w' it returns a HttpPostStream
 * whose written bytes are sent as a POST body when it is disposed, and otherwise it returns the
 * body of a GET response. OpenWrite appends 'w' to the caller's mode and delegates to OpenStream.
 */
namespace App.Session
{
    internal sealed class HttpFileSystem : FileSystemProvider
    {
        public System.IO.Stream OpenStream(string url, string mode, bool option)
        {
            System.Net.HttpWebRequest request;
            System.Net.HttpWebResponse response;
            System.IO.Stream stream;
            // Reading and writing exclude each other: a mode holding both 'r' and 'w' is refused,
            // and so is any '+'. For example, "w" and "rb" pass, while "rw" and "r+" throw.
            bool allowed = mode.IndexOf('w') < 0 || mode.IndexOf('r') < 0;
            if (!allowed)
            {
                throw new System.NotSupportedException("Can't read and write to HTTP files at the same time");
            }

            allowed = mode.IndexOf('+') < 0;
            if (!allowed)
            {
                throw new System.NotSupportedException("Appending to HTTP files not supported at this time");
            }

            request = (System.Net.HttpWebRequest) System.Net.WebRequest.Create(url);
            // The request carries the credentials of the current security context.
            request.UseDefaultCredentials = true;
            allowed = mode.IndexOf('w') < 0;
            if (!allowed)
            {
                stream = new HttpPostStream(request);
            }
            else
            {
                // Without 'w' the request goes out at once as a GET. GetResponse throws
                // WebException for error status codes, and the caller owns the returned stream and
                // must close it to release the response.
                response = (System.Net.HttpWebResponse) request.GetResponse();
                stream = response.GetResponseStream();
            }

            return stream;
        }

        public void MoveFile(string source, string destination)
        {
            throw new System.NotSupportedException("Move() not supported for HTTP access");
        }

        public void DeleteFile(string path)
        {
            throw new System.NotSupportedException("Delete() not supported for HTTP access");
        }

        public void CreateDirectory(string path)
        {
            throw new System.NotSupportedException("CreateDir() not supported for HTTP access");
        }

        public string GetFileName(string url)
        {
            System.Uri uri = new System.Uri(url);
            string result = System.IO.Path.GetFileName(uri.AbsolutePath);
            return result;
        }

        public long GetLastModified2(string path)
        {
            throw new System.NotSupportedException("GetLastModified() not supported for HTTP access");
        }

        public System.IO.Stream OpenWrite(string url, string mode, bool option)
        {
            // Because 'w' is appended, the caller's mode must not contain 'r' or '+': "r" becomes
            // "rw" and throws.
            System.IO.Stream result = this.OpenStream(url, mode + "w", option);
            return result;
        }

        public HttpFileSystem()
        {
        }

        /// <summary>
        /// Wraps the request body stream for a POST. The constructor sets the method and opens the
        /// body stream straight away, but the request is completed only in Dispose. Every other
        /// member forwards to the body stream.
        /// </summary>
        private sealed class HttpPostStream : System.IO.Stream
        {
            private System.Net.HttpWebRequest request;
            private System.IO.Stream requestStream;
            public HttpPostStream(System.Net.HttpWebRequest request)
            {
                this.request = request;
                this.request.Method = "POST";
                requestStream = request.GetRequestStream();
            }

            protected override void Dispose(bool disposing)
            {
                // A finalizer call (disposing false) skips this block, and so does a second
                // Dispose after requestStream has been cleared, so the request is completed once.
                bool skip = !disposing || requestStream == null;
                if (!skip)
                {
                    // The body must be closed before GetResponse sends the request; the response
                    // is requested and closed.
                    requestStream.Dispose();
                    request.GetResponse().Close();
                    requestStream = null;
                }
            }

            /// <summary>
            /// These forwarding members work only before Dispose, which sets requestStream to null.
            /// </summary>
            public override int EndRead(System.IAsyncResult asyncResult)
            {
                int result = requestStream.EndRead(asyncResult);
                return result;
            }

            public override void EndWrite(System.IAsyncResult asyncResult)
            {
                requestStream.EndWrite(asyncResult);
            }

            public override void Flush()
            {
                requestStream.Flush();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int result = requestStream.Read(buffer, offset, count);
                return result;
            }

            public override int ReadByte()
            {
                int result = requestStream.ReadByte();
                return result;
            }

            public override long Seek(long offset, System.IO.SeekOrigin origin)
            {
                long result = requestStream.Seek(offset, origin);
                return result;
            }

            public override void SetLength(long value)
            {
                requestStream.SetLength(value);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                requestStream.Write(buffer, offset, count);
            }

            public override void WriteByte(byte value)
            {
                requestStream.WriteByte(value);
            }

            public override bool CanRead
            {
                get
                {
                    bool result = requestStream.CanRead;
                    return result;
                }
            }

            public override bool CanSeek
            {
                get
                {
                    bool result = requestStream.CanSeek;
                    return result;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    bool result = requestStream.CanWrite;
                    return result;
                }
            }

            public override long Length
            {
                get
                {
                    long result = requestStream.Length;
                    return result;
                }
            }

            public override long Position
            {
                get
                {
                    long result = requestStream.Position;
                    return result;
                }

                set
                {
                    requestStream.Position = value;
                }
            }
        }
    }
}
