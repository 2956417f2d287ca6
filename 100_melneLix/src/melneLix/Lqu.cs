/*
 * Implements the file-access interface over HTTP with HttpWebRequest, using the current user's
 * default credentials. Reads return the response stream of a request sent at once, and writes
 * return an UploadStream that POSTs the bytes written to it. The operations HTTP cannot express
 * throw NotSupportedException.
 */
using System;
using System.IO;
using System.Net;

namespace melneLix
{
  internal sealed class Lqu : LMq
  {
    /// <summary>
    /// The mode letters choose the path: any w gives an upload, and otherwise a response is
    /// fetched, so a mode of r or an empty string reads. The checks run before the request is
    /// created, so a rejected mode makes no network call. The caller owns the returned stream and
    /// should dispose it to release the connection.
    /// </summary>
    public Stream z(string url, string mode, bool option)
    {
      if (mode.IndexOf('w') >= 0 && mode.IndexOf('r') >= 0)
        throw new NotSupportedException("Can't read and write to HTTP files at the same time");
      if (mode.IndexOf('+') >= 0)
        throw new NotSupportedException("Appending to HTTP files not supported at this time");
      HttpWebRequest httpWebRequest = (HttpWebRequest) WebRequest.Create(url);
      httpWebRequest.UseDefaultCredentials = true;
      if (mode.IndexOf('w') >= 0)
        return (Stream) new Lqu.UploadStream(httpWebRequest);
      HttpWebResponse httpWebResponse = (HttpWebResponse) httpWebRequest.GetResponse();
      return httpWebResponse.GetResponseStream();
    }

    public void qg(string source, string destination)
    {
      throw new NotSupportedException("Move() not supported for HTTP access");
    }

    public void WF(string path)
    {
      throw new NotSupportedException("Delete() not supported for HTTP access");
    }

    public void Wb(string path)
    {
      throw new NotSupportedException("CreateDir() not supported for HTTP access");
    }

    /// <summary>
    /// Returns the last segment of the URL path and ignores the query, so a path of
    /// /docs/report.xml gives report.xml. A relative URL makes the Uri constructor throw.
    /// </summary>
    public string Wz(string url)
    {
      Uri uri = new Uri(url);
      return Path.GetFileName(uri.AbsolutePath);
    }

    public long OJ(string path)
    {
      throw new NotSupportedException("GetLastModified() not supported for HTTP access");
    }

    /// <summary>
    /// Adds w to the mode so that the call always writes. A mode that already contains r becomes,
    /// for example, rw, and z rejects it.
    /// </summary>
    public Stream eJ(string url, string mode, bool option)
    {
      return this.z(url, mode + "w", option);
    }

    /// <summary>
    /// Wraps the request body stream; the request is completed and its response fetched only when
    /// the stream is disposed.
    /// </summary>
    private sealed class UploadStream : Stream
    {
      private HttpWebRequest request;
      private Stream inner;

      public UploadStream(HttpWebRequest request)
      {
        this.request = request;
        // The method must be set before GetRequestStream, because opening the body fixes the
        // request line.
        this.request.Method = "POST";
        this.inner = request.GetRequestStream();
      }

      /// <summary>
      /// The body must be closed before GetResponse sends the request. Clearing inner makes a
      /// second Dispose do nothing. The response is closed at once.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
        if (!disposing || this.inner == null)
          return;
        this.inner.Dispose();
        this.request.GetResponse().Close();
        this.inner = (Stream) null;
      }

      public override int EndRead(IAsyncResult asyncResult)
      {
        return this.inner.EndRead(asyncResult);
      }

      public override void EndWrite(IAsyncResult asyncResult)
      {
        this.inner.EndWrite(asyncResult);
      }

      public override void Flush()
      {
        this.inner.Flush();
      }

      public override int Read(byte[] buffer, int offset, int count)
      {
        return this.inner.Read(buffer, offset, count);
      }

      public override int ReadByte()
      {
        return this.inner.ReadByte();
      }

      public override long Seek(long offset, SeekOrigin origin)
      {
        return this.inner.Seek(offset, origin);
      }

      public override void SetLength(long value)
      {
        this.inner.SetLength(value);
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
        this.inner.Write(buffer, offset, count);
      }

      public override void WriteByte(byte value)
      {
        this.inner.WriteByte(value);
      }

      public override bool CanRead
      {
        get
        {
          return this.inner.CanRead;
        }
      }

      public override bool CanSeek
      {
        get
        {
          return this.inner.CanSeek;
        }
      }

      public override bool CanWrite
      {
        get
        {
          return this.inner.CanWrite;
        }
      }

      public override long Length
      {
        get
        {
          return this.inner.Length;
        }
      }

      public override long Position
      {
        get
        {
          return this.inner.Position;
        }
        set
        {
          this.inner.Position = value;
        }
      }
    }
  }
}
