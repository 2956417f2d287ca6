namespace DataProvider
{
using System;

  internal sealed class SnappyWindow
  {
    private long baseOffset;

    private long writePosition;

    private long limit;

    private long readPosition = 0L;

    internal ByteBuffer window = new ByteBuffer();

    public SnappyWindow()
    {
      this.baseOffset = 0L;
      this.writePosition = 0L;
    }

    public void SetLimit(long length)
    {
      this.limit = this.writePosition + length;
    }

    public int GetAvailable()
    {
      int num = (int) (this.writePosition - this.readPosition);
      return num;
    }

    public int ReadInto(byte[] target, int offset, int count)
    {
      int end = (int) (this.readPosition + count);
      bool flag = end <= this.writePosition;
      if ((!flag))
      {
        end = (int) this.writePosition;
      }
      byte[] byteArray = this.window.Slice((int) this.readPosition, end);
      IoUtil.CopyRange(byteArray, 0, target, offset, byteArray.Length);
      this.readPosition = this.readPosition + byteArray.Length;
      return byteArray.Length;
    }

    public bool TryWrite(byte[] source, int offset, int count)
    {
      int num1 = (int) this.writePosition;
      long maxValue = this.limit - num1;
      bool flag2;
      bool flag = maxValue >= count;
      if ((!flag))
      {
        flag2 = false;
      }
      else
      {
        this.WriteBytes(num1, source, offset, count);
        this.writePosition = num1 + count;
        flag2 = true;
      }
      return flag2;
    }

    private static void CopyBytes(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
    {
      int num = 0;
      while (num < count)
      {
        target[targetOffset + num] = source[sourceOffset + num];
        num++;
      }
    }

    private static void Assert(bool condition)
    {
      if (!condition)
      {
        throw new System.Exception("assert error");
      }
    }

    private void WriteBytes(int position, byte[] source, int offset, int count)
    {
      int num = 0;
      while (num < count)
      {
        byte num2 = source[offset + num];
        int num3 = position + num;
        bool lessTestResult = num3 < this.window.Length();
        if (!lessTestResult)
        {
          this.window.AppendByte(num2);
        }
        else
        {
          this.window.RawBuffer()[num3] = num2;
        }
        num++;
      }
    }

    public bool TryCopyMatch(int distance, int length)
    {
      int num1 = (int) this.writePosition;
      long maxValue = this.limit - num1;
      SnappyWindow.Assert(num1 >= this.baseOffset);
      long num2 = num1 - this.baseOffset;
      bool flag = num2 > distance - 1;
      if ((!flag))
      {
        return false;
      }
      flag = length > 16 || distance < 8 || maxValue < 16L;
      if ((!flag))
      {
        byte[] array1 = new byte[8];
        byte[] byteArray = this.window.RawBuffer();
        SnappyWindow.Copy8(byteArray, num1 - distance, array1, 0);
        this.WriteBytes(num1, array1, 0, array1.Length);
        byteArray = this.window.RawBuffer();
        SnappyWindow.Copy8(byteArray, num1 - distance + 8, array1, 0);
        this.WriteBytes(num1 + 8, array1, 0, array1.Length);
      }
      else
      {
        byte[] byteArray2 = this.window.RawBuffer();
        int value = num1 + length - this.window.Length();
        if (value > 0)
        {
          this.window.Append(new byte[value]);
          byteArray2 = this.window.RawBuffer();
        }
        if (maxValue >= length + SnappyWindow.NearLimit)
        {
          SnappyWindow.CopyBytes(byteArray2, num1 - distance, byteArray2, num1, length);
        }
        else
        {
          if (maxValue < length)
          {
            return false;
          }
          SnappyWindow.CopyOverlapping(byteArray2, num1 - distance, byteArray2, num1, length);
        }
      }
      this.writePosition = num1 + length;
      return true;
    }

    internal static void CopyOverlapping(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count)
    {
      SnappyWindow.Assert(count > 0);
      bool flag;
      do
      {
        target[targetOffset++] = source[sourceOffset++];
        flag = (count = count - 1) > 0;
      }
      while (flag);
    }

    public bool TryCopyBlock(byte[] source, int offset, int available, int length)
    {
      int num1 = (int) this.writePosition;
      long maxValue = this.limit - num1;
      bool flag = length > 16 || available < 16 + SnappyWindow.MinLength || maxValue < 16L;
      bool flag2;
      if ((!flag))
      {
        byte[] array1 = new byte[8];
        SnappyWindow.Copy8(source, offset, array1, 0);
        this.WriteBytes(num1, array1, 0, array1.Length);
        SnappyWindow.Copy8(source, offset + 8, array1, 0);
        this.WriteBytes(num1 + 8, array1, 0, array1.Length);
        this.writePosition = num1 + length;
        flag2 = true;
      }
      else
      {
        flag2 = false;
      }
      return flag2;
    }

    private static void Copy8(byte[] source, int sourceOffset, byte[] target, int targetOffset)
    {
      IoUtil.CopyRange(source, sourceOffset, target, targetOffset, 8);
    }

    internal static int MinLength = 5;

    internal static int NearLimit = 10;
  }
}
