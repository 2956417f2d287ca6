/*
 * A read-only, forward-only stream that yields the multipart request body in three pieces: a
 * header holding the boundary, Content-Disposition and Content-Type, then the content, then the
 * closing boundary. part tracks which piece is being read, and when a piece reports -1 the next
 * piece is read within the same call. Seeking, Length, Position and writing are not supported.
 */
using System;
using dxo230F;

namespace dxo230F {

internal sealed class kHs : System.IO.Stream
{
  private kkw header;
  private kkw footer;
  private CuN body;
  /// <summary>
  /// Changes the end test for the body piece: when set, a read of 0 ends it; otherwise a read of -1
  /// does.
  /// </summary>
  private bool bodyMissing;
  /// <summary>
  /// 0 is the header, 1 the body, 2 the footer, and 3 means finished.
  /// </summary>
  private int part = 0;

  public kHs(CuN source, String boundary, String fileName, String contentType)
  {
    body = source;
    bodyMissing = body == null;
    ed text = new ed();
    text.a("--");
    text.a(boundary);
    text.a("\r\n");
    text.a("Content-Disposition: form-data; name=Xero filename=");
    // The file name goes through AQ.MY before it is written after filename=.
    text.a(AQ.MY(fileName));
    text.a("\r\n");
    text.a("Content-Type: ");
    text.a(contentType);
    text.a("\r\n\r\n");
    this.header = new kkw(text.H());
    // The footer starts with CRLF to end the content line, and the trailing -- marks the final
    // boundary.
    this.footer = new kkw(AQ.pE("\r\n--" + boundary + "--"));
  }

  public override int Read(byte[] buffer, int offset, int count)
  {
    bool check;
    // A zero count returns 0 without advancing any piece.
    check = count == 0;
    if (check) {
      return 0;
    }
    check = part == 0;
    if (check) {
      int read;
      read = header.F(buffer, offset, count);
      check = read != -1;
      if (check) {
        return read;
      }
      // Header exhausted; the code falls through to the body in the same call.
      part++;
    }
    check = part == 1;
    if (check) {
      int read;
      read = body.F(buffer, offset, count);
      check = bodyMissing && read != 0;
      if (check) {
        return read;
      }
      check = !bodyMissing && read != -1;
      if (check) {
        return read;
      }
      part++;
    }
    check = part == 2;
    if (check) {
      int read;
      read = footer.F(buffer, offset, count);
      check = read != -1;
      if (check) {
        return read;
      }
      part++;
    }
    // After the footer every read returns 0, which Stream readers treat as the end of the stream.
    return 0;
  }

  public override void Close()
  {
    // Each of the three pieces gets pX before the base stream is closed.
    header.pX();
    body.pX();
    footer.pX();
    base.Close();
  }

  public override System.Boolean CanRead
  {
    get 
    {
      System.Boolean returnThis = true;
      return returnThis;
    }
  }

  public override System.Boolean CanSeek
  {
    get 
    {
      System.Boolean returnThis = false;
      return returnThis;
    }
  }

  public override System.Boolean CanWrite
  {
    get 
    {
      System.Boolean returnThis = false;
      return returnThis;
    }
  }

  public override System.Int64 Length
  {
    get 
    {
      throw new System.NotSupportedException();
    }
  }

  public override System.Int64 Position
  {
    get 
    {
      throw new System.NotSupportedException();
    }
    set 
    {
      throw new System.NotSupportedException();
    }
  }

  public override long Seek(System.Int64 offset, System.IO.SeekOrigin origin)
  {
    throw new System.NotSupportedException();
  }

  public override void SetLength(System.Int64 value)
  {
    throw new System.NotSupportedException();
  }

  public override void Write(byte[] buffer, int offset, int count)
  {
    throw new System.NotSupportedException();
  }

  public override void Flush()
  {
  }

}
}
