/*
 * Copies and converts column data into caller-supplied native buffers. GetData writes raw bytes
 * into a target buffer according to the requested target type, adding a terminator sized to the
 * target encoding where needed. On failure it records an ErrorStatus that GetStatus exposes
 * afterwards. The private helpers turn values into text or bytes: TryGetBytes formats date and
 * time values through TryFormatString before encoding strings, and ReadValue turns a boolean
 * column into the numeric form a target type asks for. SplitBuffer divides a byte run between a
 * target and an overflow array, and CharBuffer is a growable char array.
 */
using System;

namespace Compression
{
  internal sealed class TextDataConverter
  {
    private System.Text.Encoding sourceEncoding;
    private System.Text.Encoding targetEncoding;
    private System.IFormatProvider formatProvider;
    /// <summary>
    /// Written only on failure. After a successful call, GetStatus still returns whatever the last
    /// failure set.
    /// </summary>
    private ErrorStatus status;
    private System.Text.StringBuilder stringBuilder;
    private TextDataConverter.CharBuffer charBuffer;
    private ulong bufferLength;
    private ulong dataLength;
    public TextDataConverter(System.Text.Encoding sourceEncoding, System.Text.Encoding targetEncoding, int sourceCodePage, int targetCodePage, System.IFormatProvider formatProvider)
    {
      this.sourceEncoding = sourceEncoding;
      this.targetEncoding = targetEncoding;
      this.formatProvider = formatProvider;
      stringBuilder = (System.Text.StringBuilder) null;
      // Starts with room for 1024 chars, which CharBuffer.Grow doubles on demand.
      charBuffer = new TextDataConverter.CharBuffer(1024);
      bufferLength = 0UL;
      dataLength = 0UL;
    }
    public void SetStringBuilder(System.Text.StringBuilder builder)
    {
      stringBuilder = builder;
    }
    public void SetBufferLength(ulong length)
    {
      bufferLength = length;
    }
    public void SetDataLength(ulong length)
    {
      dataLength = length;
    }
    /// <summary>
    /// Returns the bytes copied, never more than sourceLength and not counting any terminator.
    /// Returns ErrorValue when target is null, when targetType is not -8, -2 or 1, or when the copy
    /// throws.
    /// </summary>
    public unsafe int GetData(byte* source, int sourceLength, int targetType, byte* target, long targetLength)
    {
      int maxLength;
      int count = 0;
      bool hasTarget = target != null;
      bool ok;
      if (hasTarget)
      {
        try
        {
          int type = targetType;
          if (type != -8)
          {
            if (type != -2)
            {
              if (type != 1)
              {
                this.status = StatusFactory.x;
                ok = false;
              }
              else
              {
                // Needs room for at least one data byte plus the terminator. With targetLength 1
                // or less, nothing is written and the call still succeeds with count 0. Example:
                // targetLength 10 and sourceLength 20 give maxLength 9, so 9 bytes are copied, 0
                // is written at target[9], and 9 is returned.
                if (targetLength > 1L)
                {
                  maxLength = (int) targetLength - 1;
                  count = sourceLength >= maxLength ? maxLength : sourceLength;
                  NativeApi.w(target, source, count);
                  target[count] = (byte) 0;
                }
                ok = true;
              }
            }
            else
            {
              // Adds no terminator and copies the smaller of the two lengths. For example, 20
              // bytes into a 10-byte target copies 10.
              count = sourceLength < targetLength ? sourceLength : (int) targetLength;
              NativeApi.w(target, source, count);
              ok = true;
            }
          }
          else
          {
            // The terminator width follows targetEncoding: 2 bytes when it equals
            // Encoding.Unicode, 4 for Encoding.UTF32, and 1 for UTF-8 and any other encoding.
            int charWidth = 1;
            bool flag = !System.Text.Encoding.Unicode.Equals((object) this.targetEncoding);
            if (!flag)
            {
              charWidth = 2;
            }
            else
            {
              flag = !System.Text.Encoding.UTF32.Equals((object) this.targetEncoding);
              if (!flag)
              {
                charWidth = 4;
              }
              else
              {
                flag = !System.Text.Encoding.UTF8.Equals((object) this.targetEncoding);
                if (!flag)
                {
                  charWidth = 1;
                }
              }
            }
            // Example with a Unicode target: targetLength 10 and sourceLength 20 give maxLength 8.
            // Eight bytes are copied and a two-byte zero is written at offsets 8 and 9.
            if (targetLength > (long) charWidth)
            {
              maxLength = (int) targetLength - charWidth;
              count = sourceLength >= maxLength ? maxLength : sourceLength;
              NativeApi.w(target, source, count);
              if (charWidth == 2)
              {
                *(short*) (target + count) = (short) 0;
              }
              else if (charWidth == 4)
              {
                *(int*) (target + count) = 0;
              }
              else
                target[count] = (byte) 0;
            }
            ok = true;
          }
        }
        catch (Exception ex)
        {
          // An exception during the copy becomes a status carrying its message instead of
          // propagating.
          this.status = StatusFactory.V.m(ex.Message);
          ok = false;
        }
      }
      else
      {
        this.status = StatusFactory.P;
        ok = false;
      }
      return ok ? count : TextDataConverter.ErrorValue;
    }
    public ErrorStatus GetStatus()
    {
      ErrorStatus result = this.status;
      return result;
    }
    /// <summary>
    /// Returns 0 with a null remainder when targetLength is not positive. Otherwise it copies what
    /// fits and moves any excess into a new array. Example: sourceLength 10 and targetLength 4 copy
    /// 4 bytes and return a 6-byte remainder.
    /// </summary>
    private unsafe int SplitBuffer(byte* source, int sourceLength, byte* target, int targetLength, out byte[] remainder)
    {
      remainder = (byte[]) null;
      int copied = 0;
      bool flag = targetLength > 0;
      int rest;
      int num;
      if (!flag)
      {
        num = copied;
      }
      else
      {
        rest = sourceLength - targetLength;
        flag = rest > 0;
        if (!flag)
        {
          copied = sourceLength;
          NativeApi.w(target, source, sourceLength);
        }
        else
        {
          copied = targetLength;
          NativeApi.w(target, source, targetLength);
          remainder = new byte[rest];
          fixed (byte* remainderPtr = remainder)
            NativeApi.w(remainderPtr, source + targetLength, rest);
        }
        num = copied;
      }
      return num;
    }
    /// <summary>
    /// Strings pass through unchanged, and a DateTimeValue is unwrapped with Vt first. A DateTime
    /// is formatted by sqlType: 5 gives the date only, 17 the time only, and anything else date and
    /// time. Other values go through Convert.ToString with the provider. Any exception yields false
    /// and null text.
    /// </summary>
    private static bool TryFormatString(object value, int sqlType, System.IFormatProvider provider, out string text)
    {
      System.DateTime dateTime;
      bool flag;
      bool check;
      if (!(value is string))
      {
        check = !(value is DateTimeValue);
        if (!check)
          value = (object) ((DateTimeValue) value).Vt();
        try
        {
          check = !(value is System.DateTime);
          if (!check)
          {
            dateTime = (System.DateTime) value;
            check = sqlType != 5;
            if (!check)
            {
              text = dateTime.ToString("yyyy-MM-dd", provider);
            }
            else
            {
              check = sqlType != 17;
              if (!check)
              {
                // Fractions appear only when Millisecond is above zero. FFF also drops trailing
                // zeros, so 14:30:05.120 is written as 14:30:05.12.
                check = dateTime.Millisecond <= 0;
                if (!check)
                {
                  text = dateTime.ToString("HH:mm:ss.FFF", provider);
                }
                else
                {
                  text = dateTime.ToString("HH:mm:ss", provider);
                }
              }
              else
              {
                check = dateTime.Millisecond <= 0;
                if (!check)
                {
                  text = dateTime.ToString("yyyy-MM-dd HH:mm:ss.FFF", provider);
                }
                else
                {
                  text = dateTime.ToString("yyyy-MM-dd HH:mm:ss", provider);
                }
              }
            }
          }
          else
            text = System.Convert.ToString(value, provider);
          flag = true;
        }
        catch
        {
          text = (string) null;
          flag = false;
        }
      }
      else
      {
        text = (string) value;
        flag = true;
      }
      return flag;
    }
    /// <summary>
    /// A byte array is returned as is. DateTime and TimeSpan values are first turned into text, and
    /// strings are encoded with the encoding NativeApi.u returns for codePage. Every other type,
    /// and any exception, yields false with null bytes.
    /// </summary>
    private static bool TryGetBytes(object value, int sqlType, System.IFormatProvider provider, int codePage, out byte[] bytes)
    {
      bool check;
      bool flag;
      if (!(value is byte[]))
      {
        try
        {
          // A TimeSpan is not a DateTime, so TryFormatString renders it with Convert.ToString. If
          // formatting fails, the value stays a non-string and the method returns false.
          check = !(value is System.DateTime) && !(value is System.TimeSpan);
          if (!check)
          {
            string text;
            check = !TextDataConverter.TryFormatString(value, sqlType, provider, out text);
            if (!check)
              value = (object) text;
          }
          check = !(value is string);
          if (!check)
          {
            bytes = NativeApi.u(codePage).GetBytes(value as string);
            flag = true;
          }
          else
          {
            bytes = (byte[]) null;
            flag = false;
          }
        }
        catch
        {
          bytes = (byte[]) null;
          flag = false;
        }
      }
      else
      {
        bytes = (byte[]) value;
        flag = true;
      }
      return flag;
    }
    /// <summary>
    /// Special-cases only columns whose P() is 3. The value is read converted to 3 first, and a
    /// null from that read is returned as null without a second read.
    /// </summary>
    private static object ReadValue(IResultReader reader, int ordinal, int targetType, ColumnInfo column)
    {
      if (3 == column.P())
      {
        object value = reader.GetConvertedValue(ordinal, 3);
        if (value == null)
          return null;
        if (value is bool)
        {
          bool flag = (bool) value;
          // Example: true with targetType 10 returns (short)1, and with 3 it returns the bool
          // itself. Any unlisted target type, or a non-bool value, falls through to a second read
          // converted straight to targetType.
          switch (targetType)
          {
            case 3:
              return flag;
            case 14:
              return flag ? (byte) 1 : (byte) 0;
            case 10:
              return flag ? (short) 1 : (short) 0;
            case 11:
              return flag ? 1 : 0;
            case 12:
              return flag ? 1L : 0L;
            case 15:
              return flag ? 1f : 0f;
            case 7:
            case 8:
            case 21:
              return flag ? 1.0 : 0.0;
          }
        }
      }
      return reader.GetConvertedValue(ordinal, targetType);
    }

    /// <summary>
    /// Sentinel that GetData returns in place of a byte count on failure. Being negative, it cannot
    /// be mistaken for a count.
    /// </summary>
    public static readonly int ErrorValue = -10000;

    /// <summary>
    /// A char array whose capacity only grows. Reset clears length but keeps the allocated chars.
    /// </summary>
    private sealed class CharBuffer
    {
      public char[] chars;
      public int capacity;
      public int length;
      public CharBuffer(int initialCapacity)
      {
        this.length = 0;
        this.capacity = initialCapacity;
        this.chars = new char[initialCapacity];
      }
      public void Reset()
      {
        this.length = 0;
      }
      /// <summary>
      /// Doubles the array and copies capacity * 2 bytes, which is every old char at two bytes
      /// each. Example: 1024 chars grow to 2048, copying 2048 bytes; length is left unchanged.
      /// </summary>
      public unsafe void Grow()
      {
        char[] oldChars = this.chars;
        int newCapacity = this.capacity * 2;
        this.chars = new char[newCapacity];
        fixed (char* source = oldChars)
        {
          fixed (char* destination = this.chars)
            NativeApi.w((byte*) destination, (byte*) source, this.capacity * 2);
        }
        this.capacity = newCapacity;
      }
    }
  }
}
