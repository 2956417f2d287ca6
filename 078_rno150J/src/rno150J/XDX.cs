/*
 * Implements XGJ file access over HTTP. Reading returns the response stream of a GET, and writing
 * returns a stream whose bytes become the body of a POST sent when the stream is disposed. Each
 * request sends the default credentials. Move, delete, directory creation and last-modified
 * queries throw NotSupportedException, and aL is aB with write mode forced.
 */
using System;
using System.IO;
using System.Net;

namespace rno150J
{
    internal sealed class XDX : XGJ
    {
        /// <summary>
        /// The mode string is tested for single characters. A mode with both 'r' and 'w', or with
        /// '+', is rejected. Any mode containing 'w', such as "wb", posts, and every other mode,
        /// including "", issues a GET. option is not used.
        /// </summary>
        public Stream aB(string url, string mode, bool option)
        {
            if (mode.IndexOf('w') >= 0 && mode.IndexOf('r') >= 0)
            {
                throw new NotSupportedException("Can't read and write to HTTP files at the same time");
            }
            if (mode.IndexOf('+') >= 0)
            {
                throw new NotSupportedException("Appending to HTTP files not supported at this time");
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UseDefaultCredentials = true;
            Stream result;
            if (mode.IndexOf('w') >= 0)
            {
                result = new XDX.PostStream(request);
            }
            else
            {
                // The response is not closed separately; closing the returned stream releases it.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                result = response.GetResponseStream();
            }
            return result;
        }

        public void tW(string source, string destination)
        {
            throw new NotSupportedException("Move() not supported for HTTP access");
        }

        public void hZ(string path)
        {
            throw new NotSupportedException("Delete() not supported for HTTP access");
        }

        public void BI(string path)
        {
            throw new NotSupportedException("CreateDir() not supported for HTTP access");
        }

        public string Ba(string url)
        {
            Uri uri = new Uri(url);
            return Path.GetFileName(uri.AbsolutePath);
        }


        public long Bt(string path)
        {
            throw new NotSupportedException("GetLastModified() not supported for HTTP access");
        }

        /// <summary>
        /// Appending "w" means a mode that already holds 'r' is rejected by aB's combined check.
        /// </summary>
        public Stream aL(string url, string mode, bool option)
        {
            return this.aB(url, mode + "w", option);
        }

        /// <summary>
        /// Method must be set to POST before GetRequestStream is called, because the request stream
        /// is opened at construction, before the first write.
        /// </summary>
        private sealed class PostStream : System.IO.Stream
        {
            private HttpWebRequest request;
            private System.IO.Stream requestStream;

            public PostStream(System.Net.HttpWebRequest source)
            {
                request = source;
                request.Method = "POST";
                requestStream = source.GetRequestStream();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && requestStream != null)
                {
                    requestStream.Dispose();
                    // The response is fetched only to complete the request and is then closed; an
                    // HTTP error status surfaces here as a WebException.
                    request.GetResponse().Close();
                    // Clearing the field makes a second Dispose do nothing instead of sending the
                    // request again.
                    requestStream = null;
                }
            }

            /// <summary>
            /// This member and those below forward unchanged to the request stream.
            /// </summary>
            public override int EndRead(System.IAsyncResult asyncResult)
            {
                return requestStream.EndRead(asyncResult);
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
                return requestStream.Read(buffer, offset, count);
            }

            public override int ReadByte()
            {
                return requestStream.ReadByte();
            }

            public override long Seek(long offset, System.IO.SeekOrigin origin)
            {
                return requestStream.Seek(offset, origin);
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
                    return requestStream.CanRead;
                }
            }

            public override bool CanSeek
            {
                get
                {
                    return requestStream.CanSeek;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    return requestStream.CanWrite;
                }
            }

            public override long Length
            {
                get
                {
                    return requestStream.Length;
                }
            }

            public override long Position
            {
                get
                {
                    return requestStream.Position;
                }
                set
                {
                    requestStream.Position = value;
                }
            }
        }
    }
}
