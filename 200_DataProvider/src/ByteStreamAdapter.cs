namespace DataProvider
{
using System;

  internal class ByteStreamAdapter : System.IO.Stream
  {
    public ByteStreamAdapter()
    {
    }

    public override bool CanRead
    {
      get
      {
        return true;
      }
    }

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return false;
      }
    }

    public override void Flush()
    {
    }

    public override long Length
    {
      get
      {
        long result = this.ComputeLength();
        return result;
      }
    }

    public override long Position
    {
      get
      {
          throw new System.NotImplementedException();
      }

      set
      {
          throw new System.NotImplementedException();
      }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
      int result;
      bool flag = buffer == null;
      if ((flag))
      {
        throw new System.NullReferenceException();
      }
      flag = offset < 0 || count < 0 || count > buffer.Length - offset;
      if ((flag))
      {
        throw new System.IndexOutOfRangeException();
      }
      flag = (count == 0);
      if ((flag))
      {
        result = 0;
        return result;
      }
      int num = this.NextByte();
      flag = (num == -1);
      if ((flag))
      {
        result = 0;
        return result;
      }
      buffer[offset] = (byte) num;
      int num2 = 1;
      try
      {
        while (num2 < count)
        {
          num = this.NextByte();
          flag = (num == -1);
          if ((flag))
          {
            break;
          }
          buffer[offset + num2] = (byte) num;
          num2++;
        }
      }
      catch (System.IO.IOException)
      {
      }
      result = num2;
      return result;
    }

    public override long Seek(long offset, System.IO.SeekOrigin origin)
    {
      throw new System.NotImplementedException();
    }

    public override void SetLength(long value)
    {
      throw new System.NotImplementedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new System.NotImplementedException();
    }

    public virtual int ComputeLength()
    {
      return 0;
    }

    public virtual int NextByte()
    {
      return 0;
    }

    public override int ReadByte()
    {
      return this.NextByte();
    }
  }
}
