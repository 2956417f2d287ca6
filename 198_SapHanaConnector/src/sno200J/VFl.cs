/*
 * Encodes and decodes typed column values and their length prefixes. On the write side, S puts a
 * type byte (or the type plus 128 for null) and then the payload into a VVm buffer, and W returns
 * the same byte counts without writing. Strings go through a hand-written UTF-8 encoder whose
 * sizes come from i and h. On the read side, A and G walk a VVJ reader and record each field's
 * place and length in a VVO, and i turns a field's bytes into an object by type code. Private
 * helpers map the date and time codes to and from eN values, measured from a local 1970 epoch.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace sno200J {
 /** 
  *  通用数据类型转换工具。
  *  为了性能和减少复杂性，数据解码中省略了边界溢出检查步骤，
  *  这要求调用者在操作时确保不要超出缓冲区大小的约束。
  */  
 internal sealed class VFl {
  private VFl() { }
  
  #region 数据类型其它方法

  /**
   *  计算字符串描述所需的字节数。
   *  @param value 字符串
   *  @return 字符串占用的字节数
   */
  public static int i(String value) {
   // Counts UTF-8 bytes per char with the same thresholds as WriteUtf8Char, so "aé€" gives 1 + 2 +
   // 3 = 6. Each half of a surrogate pair falls in the 3-byte branch, so one pair counts 6.
   int count = 0;
   int index = 0;
   int length = value.Length;
   while (index < length) {
    Char c = value[index];
    if (c < 128) {
     count++;
    } else if (c < 2048) {
     count += 2;
    } else {
     count += 3;
    }
    
    index++;
   }

   return count;
  }

  /**
   *   字符按照UTF8编码以字节为单位依次写入缓冲区。
   */
  private static int WriteUtf8Char(Char c, VVm buffer) {
   int count = 0;
   if (c < 128) {
    buffer.Ia( (byte) (c & 0x7F) );
    count++;
   } else if (c < 2048) {
    // For 'é' (233) this branch writes 0xC3 then 0xA9: 233 >> 6 is 3, OR 0xC0; 233 & 0x3F is 0x29,
    // OR 0x80.
    buffer.Ia( (byte) ((c >> 6) & 0x1F | 0xC0) );
    buffer.Ia( (byte) ((c & 0x3F) | 0x80) );
    count += 2;
   } else {
    // Takes the top 4 bits under lead 0xE0, then two 6-bit groups each under 0x80, covering every
    // char value from 2048 up.
    buffer.Ia( (byte) ((c >> 12) & 0x0F | 0xE0) );
    buffer.Ia( (byte) ((c >> 6) & 0x3F | 0x80) );
    buffer.Ia( (byte) ((c & 0x3F) | 0x80) );
    count += 3;
   }
   return count;
  }

  /**
   *  计算字符所需的字节数。
   */
  public static int A(Char c) {
   int count = 0;
   if (c < 128) {
    count++;
   } else if (c < 2048) {
    count += 2;
   } else {
    count += 3;
   }
   return count;
  }

  /**
   *  UTF8编码字符串写入buffer
   */
  public static int o(VVm buffer, String value) {
   // Writes the chars with no length prefix. The total equals h(value) for the same string, which
   // is why S and W report the same size for text.
   int count = 0;
   int index = 0;
   while (index < value.Length) {
    Char c = value[index];
    count += WriteUtf8Char(c, buffer);
    index++;
   }
   return count;
  }

  /**
   *  计算字符串描述所需的字节数。
   *  @param value 字符串
   *  @return 字符串占用的字节数
   */
  public static int h(String value) {
   // Gives the same count as i(String), summed one char at a time through A.
   int count = 0;
   int index = 0;
   while (index < value.Length) {
    Char c = value[index];
    count += A(c);
    index++;
   }
   return count;
  }
  #endregion
  #region part01 --- Int16、Int32、Int64、Float、String、Bytes 数据类型的序列化和反序列化

  /**
   *  字符串序列化。
   * 长度占用16位，字符串（UTF8编码）紧接着长度字段之后。
   *  @param buffer 数据存储空间
   *  @param value 字符串
   */
  public static int h(VVm buffer, String value) {
   // The length comes from Encoding.UTF8 and is counted as 2 bytes, and the body is written by gF
   // with that same encoding. This path does not use the 245/246/247 length markers of
   // WriteLength.
   buffer.IY( x.GetByteCount(value) );
   int count = 2;
   count += buffer.gF(value, x );
   return count;
  }

  /**
   *  按UTF8编码解码指定的字节数组.
   *
   *  @param bytes 需要解码的字节数组.
   *  @return 解码后的字符串.
   */
  public static String h(Byte[] bytes, int offset, int length) {
   if (length == 0)
    return "";
   // UTF-8 never yields more chars than bytes, so a char array of the byte length always has room.
   // The string is then cut to the count actually decoded.
   char[] chars = new char[length];
   Int32 charCount = DecodeUtf8(bytes, offset, length, chars, 0, length);
   return new String(chars, 0, charCount);
  }

  /**
   *  将指定范围的字节解码为一个unicode字符串
   *  @param  bytes 字节数组
   *  @param  offset 字节数组的偏移量
   *  @param  length 字节数组的长度
   *  @param  chars 存放输出字符串的字符数组
   *  @return 转换成的字符串中的实际字符数
   */
  private static Int32 DecodeUtf8(Byte[] bytes, Int32 offset, Int32 length, Char[] chars, Int32 charOffset, Int32 charCount) {
   Int32 position = offset;
   // Both ends are clamped to the array sizes, so the loop stops when either the byte range or the
   // char range runs out.
   Int32 end = Math.Min(offset + length,  bytes.Length );
   Int32 charIndex = charOffset;
   Int32 charEnd = Math.Min(charOffset + charCount, chars.Length );
   
   while (position < end && charIndex < charEnd) {
    Byte first = bytes[position];
    if ( ( first & 0x80 ) == 0 ) {
     chars[charIndex] = ( char ) first;
     position++;
    } else if ( ( first & 0xE0 ) == 0xC0 ) {
     // A lead byte 110xxxxx gives 5 bits and the next byte 6; for example, 0xC3 0xA9 gives (3 <<
     // 6) + 0x29 = 233.
     Byte second = bytes[position + 1];
     chars[charIndex] = ( char ) ( ( ( first & 0x1F ) << 6 ) + ( second & 0x3F ) );
     position += 2;
    } else if ( ( first & 0xF0 ) == 0xE0 ) {
     Byte second = bytes[position + 1];
     Byte third = bytes[position + 2];
     chars[charIndex] = ( char ) ( ( ( first & 0x0F ) << 12 ) + ( ( second & 0x3f ) << 6 ) + ( third & 0x3F ) );
     position += 3;
    }
    charIndex++;
   }
   Int32 decoded = charIndex - charOffset;
   return decoded;
  }
  #region sync

  /**
   *  从字节数组中解码指定的数据类型
   *  @param typeCode 数据类型
   *  @param bytes 需要解码的字节数组
   *  @param offset 字节数组的偏移量
   *  @param length 字节数组的长度
   *  @return 解码后的数据
   */
  public static Object i(Int32 typeCode, Byte[] bytes, Int32 offset, Int32 length) {
   // The byte at offset is skipped, so the data is read from offset + 1. The type 16 branch passes
   // -1 so its copied arrays are read from index 0.
   offset++;
   Object result = null;
   Byte[] buffer = null;
   switch (typeCode) {
   case 0:
    break;
   case 1:
    // For these integer codes, a zero length yields null without reading any bytes.
    if (0 == length) {
     result = null;
    } else {
     result = VVc.n(bytes, offset);
    }
    break;
   case 2:
    if (0 == length) {
     result = null;
    } else {
     Int32 smallValue = VVc.K(bytes, offset);
     // Values above Int16.MaxValue wrap to negatives: 65535 becomes 65535 - 65536 = -1.
     result = smallValue > Int16.MaxValue ? smallValue - 65536 : smallValue;
    }
    break;
   case 3:
    if (0 == length) {
     result = null;
    } else {
     result = VVc.P(bytes, offset);
    }
    break;
   case 4:
    if (0 == length) {
     result = null;
    } else {
     result = VVc.o(bytes, offset);
    }
    break;
   case 5:
    // The 16 bytes are read as two Int64 halves, the low one at offset and the high one at offset
    // + 8, and VVc.j combines them.
    Int64 lowBits = VVc.o(bytes, offset);
    Int64 highBits = VVc.o(bytes, offset + 8);
    result = VVc.j(lowBits, highBits);
    break;
   case 6:
    result = VVc.m(bytes, offset);
    break;
   case 7:
    result = VVc.E(bytes, offset);
    break;
   case 8:
   case 9:
   case 10:
   case 11:
   case 29:
   case 30:
    // All the text codes decode the whole range as UTF-8 through h(bytes, offset, length).
    result = h(bytes, offset, length);
    break;

   case 51:
    result = h(bytes, offset, length);
    break;
   case 14:
    Int32 year = VVc.K(bytes, offset);
    // A year of 32768 marks a null date. Otherwise the month is read at offset + 2 and the day at
    // offset + 3.
    if (32768 == year) {
     result = null;
    } else {
     Int32 month = VVc.n(bytes, offset + 2);
     Int32 day = VVc.K(bytes, offset + 3);
     result = new eN(year, month, day);
    }
    break;
   case 15:
    Int32 hour = VVc.n(bytes, offset);
    // An hour of 128 marks a null time. The value read at offset + 2 goes to eN as its
    // milliseconds argument.
    if (128 == hour) {
     result = null;
    } else {
     Int32 minute = VVc.n(bytes, offset + 1);
     Int32 milliseconds = VVc.K(bytes, offset + 2);
     result = new eN(0, 0, 0, hour, minute, milliseconds);
    }
    break;
   case 16:
    // The 9 bytes split into 5 date bytes and 4 time bytes. If only one half is non-null, that
    // half alone is returned; if both are null, so is the result.
    Byte[] dateBytes = new Byte[5];
    Byte[] timeBytes = new Byte[4];
    RGl.f(bytes, offset, dateBytes, 0, 5);
    RGl.f(bytes, offset + 5, timeBytes, 0, 4);
    eN datePart = (eN) i(14, dateBytes, -1, 0);
    eN timePart = (eN) i(15, timeBytes, -1, 0);
    if (null != datePart && null != timePart) {
     result = new eN(datePart.y(), datePart.L(), datePart.n(), timePart.VI(), timePart.VO(), timePart.Vu(), timePart.Vb());
    } else if (null != datePart) {
     result = datePart;
    } else if (null != timePart) {
     result = timePart;
    } else {
     result = null;
    }
    break;
   case 12:
   case 13:
    // The range is copied into a newly allocated array, so the result is not the caller's buffer.
    buffer = new Byte[length];
    RGl.f( bytes, offset, buffer, 0, length );
    result = buffer;
    break;
   case 17:
   case 18:
   case 19:
   case 20:
   case 21:
   case 22:
   case 23:
   case 24:
    {
     throw VVe.R( "", "The data type '{0}' is not supportted.", typeCode );
    }
   case 25:
   case 26:
    if (0 == length) {
     result = null;
    } else {
     result = h(bytes, offset, length);
    }
    break;
   case 27:
    buffer = new Byte[length];
    RGl.f( bytes, offset, buffer, 0, length );
    result = buffer;
    break;
   case 28:
    // Only a byte equal to 1 reads as true here, whereas VFB.h treats any positive flag as true.
    result = VVc.n(bytes, offset) == 1;
    break;

   case 31:
   case 32:
    throw new Exception("no support type " + typeCode);

   case 33:
    if (0 == length) {
     result = null;
    } else {
     buffer = new Byte[length];
     RGl.f( bytes, offset, buffer, 0, length );
     result = buffer;
    }
    break;
   case 63:
    Int32 dayDate = VVc.P(bytes, offset);
    // A day value of 3652062 reads as null; any other value goes through ToDayDate.
    if (3652062 == dayDate) {
     result = null;
    } else {
     result = ToDayDate(dayDate);
    }
    break;
   case 61:
    Int64 longDate = VVc.o(bytes, offset);
    // NullLongDate and NullSecondDate serve as the null markers for the 8-byte codes 61 and 62.
    if (NullLongDate == longDate) {
     result = null;
    } else {
     result = ToLongDate(longDate);
    }
    break;
   case 62:
    Int64 secondDate = VVc.o(bytes, offset);
    if (NullSecondDate == secondDate) {
     result = null;
    } else {
     result = ToSecondDate(secondDate);
    }
    break;
   case 64:
    Int32 time = VVc.P(bytes, offset);
    // 86401 marks a null time; other values are counted from 1, as ToTime expects.
    if (86401 == time) {
     result = null;
    } else {
     result = ToTime(time);
    }
    break;

   case 55:
    result = h(bytes, offset, length);
    break;
   case 52:
    result = h(bytes, offset, length);
    break;
   case 74:
   case 75:
    buffer = new Byte[length];
    RGl.f(bytes, offset, buffer, 0, length);
    result = buffer;
    break;
   case 47:
   case 48:
   case 50:
    throw new Exception("no support type " + typeCode);

   case 34:
   case 35:
   case 36:
   case 37:
   case 38:
   case 39:
   case 40:
   case 41:
   case 42:
   case 43:
   case 44:
   case 45:
   case 46:
   case 53:
   case 54:
   case 56:
   case 65:
   case 66:
   case 71:
   case 72:
   case 73:
   case 76:
   case 77:
   case 78:
   case 79:
   case 80:
    throw new Exception("no support type " + typeCode);
   }
   
   return result;
  }

  /**
   *  从读取器中读取指定类型的一组值描述。
   *  @param typeCode 数据类型
   *  @param reader 数据读取器
   *  @return 值描述集合
   */
  public static VVD A(Int32 typeCode, VVJ reader) {
   // A zero flag byte means no fields and an empty VVD. Otherwise VFH.o supplies the count, and G
   // fills each VVO in order from the same reader.
   Int32 count = 0;
   Int32 flag = reader.lC();
   if (0 != flag) {
    count = VFH.o((VVX) reader);
   }
   VVO[] fields = new VVO[count];
   Int32 index = 0;

   while (index < count) {
    fields[index] = new VVO();
    G(typeCode, reader, fields[index]);
    index++;
   }
   VVD result = new VVD(fields);
   return result;
  }

  /// <summary>
  /// G ends by passing field.f() + field.v() to reader.Ix. Each case that does not throw calls L
  /// and f before that point; code 0 calls neither.
  /// </summary>
  public static void G(Int32 typeCode, VVJ reader, VVO field) {
   Int32 length = 0;
   Int32 indicator = 0;
   switch (typeCode) {
   case 0:
    break;
   case 1:
    // For these fixed-size integer codes, a non-zero indicator byte gives a length of 1, 2, 4 or
    // 8, and a zero indicator gives 0.
    indicator = reader.lC();
    field.L(reader.W());
    if (0 != indicator) {
     field.f(1);
    } else {
     field.f(0);
    }
    break;
   case 2:
    indicator = reader.lC();
    field.L(reader.W());
    if (0 != indicator) {
     field.f(2);
    } else {
     field.f(0);
    }
    break;
   case 3:
    indicator = reader.lC();
    field.L(reader.W());
    if (0 != indicator) {
     field.f(4);
    } else {
     field.f(0);
    }
    break;
   case 4:
    indicator = reader.lC();
    field.L(reader.W());
    if (0 != indicator) {
     field.f(8);
    } else {
     field.f(0);
    }
    break;
   case 5:
    field.L(reader.W());
    field.f(16);
    break;
   case 6:
    field.L(reader.W());
    field.f(4);
    break;
   case 7:
    field.L(reader.W());
    field.f(8);
    break;
   case 8:
   case 9:
   case 10:
   case 11:
   case 29:
   case 30:

    // An indicator up to 245 is the length itself. 246 and 247 mean a longer length follows, read
    // with lO and lw, which are the markers WriteLength writes. 255 leaves the length at 0, and
    // any other value throws.
    indicator = reader.lC();
    if (255 == indicator) {
     field.L(reader.W());
    } else if (246 == indicator) {
     length = reader.lO();
    } else if (247 == indicator) {
     length = reader.lw();
    } else if (indicator <= 245) {
     length = indicator;
    } else {
     throw new Exception("Unexpected length indicator: " + indicator);
    }
    field.L(reader.W());
    field.f(length);
    break;

   case 51:
    {
     // If bit 0 of the options byte is set, the field gets length 0. Otherwise the reader moves
     // through several header values and an 8-byte id, and the chunk length read last becomes the
     // field length.
     Int32 lobType = VFH.W(reader);
     Int32 lobOptions = reader.lC();
     if (1 == (lobOptions & 0x01)) {
      field.L(reader.W());
      field.f(0);
     } else {
      Int64 padding = VFH.h(reader);
      Int32 charLength = (int) VFH.A( (VVX) reader );
      Int32 byteLength = (int) VFH.A( (VVX) reader );
      Byte[] locatorId = reader.IV( 8 );
      Int32 chunkLength = VFH.o( (VVX) reader );
      field.L(reader.W());
      field.f(chunkLength);
     }
     break;
    }
   case 14:
    field.L(reader.W());
    field.f(5);
    break;
   case 15:
    field.L(reader.W());
    field.f(4);
    break;
   case 16:
    field.L(reader.W());
    field.f(9);
    break;
   case 12:
   case 13:
    indicator = reader.lC();
    if (255 == indicator) {
     field.L(reader.W());
    } else if (246 == indicator) {
     length = reader.lO();
    } else if (247 == indicator) {
     length = reader.lw();
    } else if (indicator <= 245) {
     length = indicator;
    } else {
     throw new Exception("Unexpected length indicator: " + indicator);
    }
    field.L(reader.W());
    field.f(length);
    break;
   case 17:
   case 18:
   case 19:
   case 20:
   case 21:
   case 22:
   case 23:
   case 24:
    {
     throw VVe.R("", "The data type '{0}' is not supportted.", typeCode);
    }
   case 25:
   case 26:
   case 27:
    {
     Int32 lobType = VFH.W(reader);
     Int32 lobOptions = reader.lC();
     if (1 == (lobOptions & 0x01)) {
      field.L(reader.W());
      field.f(0);
     } else {
      Int64 padding = VFH.h(reader);
      Int32 charLength = (int) VFH.A( (VVX) reader );
      Int32 byteLength = (int) VFH.A( (VVX) reader );
      Byte[] locatorId = reader.IV( 8 );
      Int32 chunkLength = VFH.o( (VVX) reader );
      field.L(reader.W());
      field.f(chunkLength);
     }
     break;
    }
   case 28:
    field.L(reader.W());
    field.f(1);
    break;
   case 31:
   case 32:
    throw new Exception("no support type " + typeCode);

   case 33:
    indicator = reader.lC();
    // 0xFF gives length 0. Any other byte is the first of two length bytes, which VFH.S combines
    // with the next byte.
    if (0xFF == indicator) {
     field.L(reader.W());
     field.f(0);
    } else {
     Byte[] lengthBytes = new Byte[2];
     lengthBytes[0] = ( byte ) indicator;
     lengthBytes[1] =  (byte) reader.lC();
     length = VFH.S( lengthBytes, 0 );
     field.L(reader.W());
     field.f(length);
    }
    break;
   case 63:
   case 64:
    field.L(reader.W());
    field.f(4);
    break;
   case 61:
   case 62:
    field.L(reader.W());
    field.f(8);
    break;

   case 55:
    // The byte after the indicator is read and discarded. The recorded length is one less than
    // indicated, so an indicator of 10 records 9.
    indicator = reader.lC();
    reader.lC();
    if (255 == indicator) {
     field.L(reader.W());
    } else if (246 == indicator) {
     length = reader.lO();
    } else if (247 == indicator) {
     length = reader.lw();
    } else if (indicator <= 245) {
     length = indicator;
    } else {
     throw new Exception("Unexpected length indicator: " + indicator);
    }
    field.L(reader.W());
    field.f(length - 1);
    break;
   case 52:
    indicator = reader.lC();
    if (255 == indicator) {
     field.L(reader.W());
    } else if (246 == indicator) {
     length = reader.lO();
    } else if (247 == indicator) {
     length = reader.lw();
    } else if (indicator <= 245) {
     length = indicator;
    } else {
     throw new Exception("Unexpected length indicator: " + indicator);
    }
    field.L(reader.W());
    field.f(length);
    break;
   case 74:
   case 75:
    indicator = reader.lC();
    // The indicator byte is used directly as the length; values below 0 throw.
    if (0 == indicator) {
     field.L(reader.W());
    }
    if (indicator < 0) {
     throw new Exception("Unexpected length indicator: " + indicator);
    }
    field.L(reader.W());
    field.f(indicator);
    break;
   case 47:
   case 48:
   case 50:
    throw new Exception("no support type " + typeCode);

   case 34:
   case 35:
   case 36:
   case 37:
   case 38:
   case 39:
   case 40:
   case 41:
   case 42:
   case 43:
   case 44:
   case 45:
   case 46:
   case 53:
   case 54:
   case 56:
   case 65:
   case 66:
   case 71:
   case 72:
   case 73:
   case 76:
   case 77:
   case 78:
   case 79:
   case 80:
    throw new Exception("no support type " + typeCode);
   }
   reader.Ix(field.f() + field.v());
  }

  /** 
   *  数据序列化。
   *  @param typeCode 类型
   *  @param value 待序列化的数据
   *  @param buffer 数据存储缓冲区
   *  @return 写入的字节数
   */ 
  public static Int32 S(Int32 typeCode, Object value, VVm buffer) {
   long[] decimalParts;
   String text;
   int byteCount, prefixSize;
   byte[] bytes;
   long longDate;
   eN dateValue;
   long secondDate;
   int dayDate, time;
   // A null writes only the type code plus 128 and returns 1. Otherwise the type byte is written
   // first, and every returned count includes it; code 3, for example, returns 1 + 4 = 5.
   if (null == value) {
    buffer.Ia( typeCode + 128 );
    return 1;
   }
   buffer.Ia(typeCode);

   if ( 1 == typeCode ) {
    buffer.Ia( (Int16) value);
    return 2;
   }

   if ( 2 == typeCode ) {
    VFs.u(buffer, (short) value);
    return 3;
   }
   if ( 3 == typeCode) {
    VFs.o(buffer, (int) value);
    return 5;
   }
   if ( 4 == typeCode ) {
    VFs.S(buffer, (long) value);
    return 9;
   }
   if ( 5 == typeCode ) {
    // Vk.Q splits the decimal into two Int64 words, written low then high, for 1 + 16 = 17 bytes.
    decimalParts = Vk.Q( ( Decimal ) value );
    VFs.S(buffer, decimalParts[0]);
    VFs.S(buffer, decimalParts[1]);
    return 17;
   }
   if ( 6 == typeCode ) {
    buffer.dU( (float) value);
    return 5;
   }
   if ( 7 == typeCode ) {
    buffer.dB( (double) value);
    return 9;
   }

   if (29 == typeCode ||
    ( 30 == typeCode) || ( 11 == typeCode) || ( 10 == typeCode) || 
    ( 8 == typeCode) || ( 9 == typeCode)) {
    // Values for text codes that are not strings are written as their ToString() text.
    if ( value is String ) {
     text = (String) value;
    } else {
     text = value.ToString();
    }
    // The count covers the type byte, the length prefix and the UTF-8 body, so a 300-byte string
    // returns 1 + 3 + 300 = 304.
    byteCount = i( text );
    prefixSize = P( byteCount );
    WriteLength(byteCount, buffer);
    return 1 + prefixSize + o(buffer, text );
   }

   if (12 == typeCode) {
    bytes = (Byte[]) value;
    byteCount = bytes.Length;
    prefixSize = P(byteCount);
    WriteLength( byteCount, buffer );
    buffer.dg( bytes );
    return 1 + prefixSize + byteCount;
   }
   
   // Code 61 writes FromLongDate's count as one Int64 via Iz, and code 62 does the same with
   // FromSecondDate; each takes 1 + 8 = 9 bytes.
   if (61 == typeCode) {
    longDate = NullLongDate;
    if (null != value) {
     dateValue = (eN) value;
     longDate = FromLongDate(dateValue);
    }
    buffer.Iz(longDate);
    return 9;
   }
   
   if (62 == typeCode) {
    secondDate = NullSecondDate;
    if (null != value) {
     dateValue = (eN) value;
     secondDate = FromSecondDate(dateValue);
    }
    buffer.Iz(secondDate);
    return 9;
   }
   
   // Code 63 writes the day number and code 64 the second-of-day number, each via IN, for 1 + 4 =
   // 5 bytes.
   if (63 == typeCode) {
    dayDate = 3652062;
    if (null != value) {
     dateValue = (eN) value;
     dayDate = FromDayDate(dateValue);
    }
    buffer.IN(dayDate);
    return 5;
   }
   
   if (64 == typeCode) {
    time = 86401;
    if (null != value) {
     dateValue = (eN) value;
     time = FromTime(dateValue);
    }
    buffer.IN(time);
    return 5;
   }

   // Codes not listed, including 13 and 27, which i can decode, throw when written.
   throw VVe.R( null, "The data type '{0}' is not supportted.", typeCode );
  }

  /** 
   *  计算数据序列化后所需的字节数。
   *  @param typeCode 类型
   *  @param value 待序列化的数据
   *  @param buffer 数据存储缓冲区
   */ 
  public static Int32 W(Int32 typeCode, Object value, VVm buffer) {
   String text;
   Int32 byteCount, prefixSize;
   byte[] bytes;

   // Returns the count S would report for each code without touching buffer. The text case sizes
   // the body with h, which matches what o writes.
   if ( null == value ) {
    return 1;
   }

   if ( 1 == typeCode ) {
    return 2;
   }

   if ( 2 == typeCode ) {
    return 3;
   }
   if ( 3 == typeCode) {
    return 5;
   }
   if ( 4 == typeCode ) {
    return 9;
   }
   if ( 5 == typeCode ) {
    return 17;
   }
   if ( 6 == typeCode ) {
    return 5;
   }
   if ( 7 == typeCode ) {
    return 9;
   }
   if (29 == typeCode ||
    ( 30 == typeCode) || ( 11 == typeCode) || ( 10 == typeCode) || 
    ( 8 == typeCode) || ( 9 == typeCode)) {
    if ( value is String ) {
     text = (String) value;
    } else {
     text = value.ToString();
    }
    byteCount = i( text );
    prefixSize = P( byteCount );
    return 1 + prefixSize + h( text );
   }

   if (12 == typeCode) {
    bytes = (Byte[]) value;
    byteCount = bytes.Length;
    prefixSize = P(byteCount);
    return 1 + prefixSize + byteCount;
   }
   
   if (61 == typeCode) {
    return 9;
   }
   
   if (62 == typeCode) {
    return 9;
   }
   
   if (63 == typeCode) {
    return 5;
   }
   
   if (64 == typeCode) {
    return 5;
   }

   throw VVe.R( null, "The data type '{0}' is not supportted.", typeCode );
  }

  /**
   *  写入带长度前缀的UTF8编码字符串
   *  @param value 字符串
   *  @return 写入的字节数
   */
  public static Int32 W(VVm buffer, String value) {
   // Unlike S, the count here has no type byte, only the prefix plus the body.
   Int32 byteCount = i( value );
   int prefixSize = P( byteCount );
   WriteLength(byteCount, buffer);
   Int32 written = prefixSize + o(buffer, value);
   return written;
  }
  
  /// <summary>
  /// A length of 245 or less takes one byte. Up to Int16.MaxValue it writes 0xF6 and then the
  /// length with IY, and above that 0xF7 and then IN. So 300 is written as 0xF6 followed by 300.
  /// </summary>
  private static void WriteLength(Int32 length, VVm buffer) {
   if ( length <= 245) {
    buffer.Ia( ( Byte ) length);
   } else if ( length <= Int16.MaxValue ) {
    buffer.Ia( 0xF6 );
    buffer.IY( length);
   } else {
    buffer.Ia( 0xF7 );
    buffer.IN( length);
   }
  }

  /// <summary>
  /// These thresholds must match WriteLength: a length of 245 gives 1, 246 gives 3, and 40000 gives
  /// 5.
  /// </summary>
  public static Int32 P( Int32 length ) {
   Byte size;
   if ( length <= 245 ) {
    size = 1;
   } else if ( length <= Int16.MaxValue ) {
    size = 3;
   } else {
    size = 5;
   }
   return size;
  }

  /**
   *  从流中读取全部字节，直到读取结束。
   */
  public static Byte[] j(upN stream) {
   // Reads 1024-byte chunks until W returns 0 or less, appending only the count actually read each
   // time, then returns collector.S().
   Nu collector = new Nu();
   byte[] chunk = new byte[1024];
   Int32 count = 0;
   while ((count = stream.W(chunk, 0, chunk.Length)) > 0) {
    collector.h( chunk, 0, count );
   }

   Byte[] result = collector.S();
   return result;
  }

  /** 将一天中的秒数（从1开始）转换为时间 */
  private static eN ToTime(Int32 seconds) {
   // Seconds count from 1, so 1 is midnight and 3601 is 01:00:00; the time lands on Epoch's local
   // 1970-01-01 date.
   Int64 milliseconds = (seconds - 1) * 1000L;
   DateTime value = Epoch.AddMilliseconds(milliseconds);
   eN result = new eN(value);
   return result;
  }

  /** 将时间转换为一天中的秒数（从1开始） */
  private static Int32 FromTime(eN time) {
   // Keeps only the hours, minutes and seconds since Epoch, dropping the date and milliseconds,
   // then adds 1; 01:00:00.500 gives 3600 + 1 = 3601. The checks below shift results outside
   // 1..86401 by one day.
   Int64 milliseconds = (time.Vs().Ticks - Epoch.Ticks) / 10000L;
   Int64 hours = milliseconds / 3600000L % 24L;
   Int64 minutes = milliseconds / 60000L % 60L;
   Int64 secs = milliseconds / 1000L % 60L;
   Int32 result = (Int32) (hours * 3600L + minutes * 60L + secs + 1L);
   if (result < 1) {
    result = (Int32) (result + 86400L);
   } else if (result > 86401L) {
    result = (Int32) (result - 86400L);
   }
   return result;
  }

  /** 将时间刻度值转换为日期时间 */
  private static eN ToLongDate(Int64 value) {
   // Subtracting 1 and EpochTicks gives ticks since Epoch, which become milliseconds, so
   // sub-millisecond ticks are dropped. FromLongDate adds the same two offsets back.
   Int64 milliseconds = (value - 1L - EpochTicks) / 10000L;
   DateTime date = Epoch.AddMilliseconds(milliseconds);
   eN result = new eN(date);
   return result;
  }

  /** 将日期时间转换为时间刻度值 */
  private static Int64 FromLongDate(eN date) {
   Int64 result = date.Vs().Ticks - Epoch.Ticks + 1L + EpochTicks;
   return result;
  }

  /** 将秒数转换为日期时间 */
  private static eN ToSecondDate(Int64 value) {
   // The stored value is whole seconds since Epoch plus 1 plus EpochSeconds. FromSecondDate uses
   // EpochMilliseconds / 1000, which is the same number, so the two invert each other to the
   // second.
   Int64 milliseconds = (value - 1L - EpochSeconds) * 1000L;
   DateTime date = Epoch.AddMilliseconds(milliseconds);
   eN result = new eN(date);
   return result;
  }

  /** 将日期时间转换为秒数 */
  private static Int64 FromSecondDate(eN date) {
   Int64 result = (date.Vs().Ticks - Epoch.Ticks) / 10000000L + 1L + EpochMilliseconds / 1000L;
   return result;
  }

  /** 将天数转换为日期 */
  private static eN ToDayDate(Int32 days) {
   // A stored 719165 gives 0 days and so Epoch's date, and each further unit adds one day of
   // 86,400,000 ms. FromDayDate cuts off partial days and adds 1 + 719164 back.
   Int64 milliseconds = (days - 1 - 719164L) * 86400000L;
   DateTime date = Epoch.AddMilliseconds(milliseconds);
   eN result = new eN(date);
   return result;
  }

  /** 将日期转换为天数 */
  private static Int32 FromDayDate(eN date) {
   Int64 days = (date.Vs().Ticks - Epoch.Ticks) / 864000000000L + 1L + 719164L;
   Int32 result = (Int32) days;
   return result;
  }

  /** Decimal 编码 */
  internal static class Vk {
   /// <summary>
   /// The top bit of an Int64, set in the high word for negative decimals.
   /// </summary>
   private static Int64 SignBit = unchecked((Int64) 0x8000000000000000);

   /**
    *   Turns a Decimal into an Int64 array containing a Decimal.
    */
   public static Int64[] Q(Decimal value) {
    Int64 high = 0;
    Int64 low = 0;
    Int64 exponent = 0;

    // Decimal.GetBits gives the 96-bit integer in bits[0..2] and, in bits[3], the scale in bits
    // 16-23 and the sign in the top bit. The low word takes the first 64 bits, and the high word
    // starts with the remaining 32.
    Int32[] bits = Decimal.GetBits(value);
    low = (UInt32) bits[0];
    low |= (((long) bits[1]) << 32);

    high = (UInt32) bits[2];
    // The scale is negated, biased by 6176 and placed from bit 49 up. For 1.5, stored as 15 with
    // scale 1, low is 15 and the field holds 6175.
    exponent = -((bits[3] >> 16) & 0xff);
    Int64 biasedExponent = exponent + 6176;
    high |= (((long) biasedExponent) << (48 + 1));

    Boolean negative = bits[3] < 0;
    if (negative) {
     high |= SignBit;
    }
    Int64[] parts = new Int64[2];
    parts[0] = low;
    parts[1] = high;
    return parts;
   }
  }
  #endregion
  #endregion

  #region part02 常量定义
  /** 数据字符集编码格式 */
  public static readonly System.Text.Encoding dft = System.Text.Encoding.ASCII;
  public static readonly Encoding v = Encoding.Unicode;
  public static readonly Encoding x = Encoding.UTF8;

  private static Char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
  /// <summary>
  /// Local kind, so every date and time conversion here is measured from local midnight on
  /// 1970-01-01.
  /// </summary>
  private static DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local);
  /** 0001-01-01 至 1970-01-01 的时间刻度差值 */
  private static Int64 EpochTicks = 621357696000000000L;
  
  private static Int64 EpochMilliseconds = 62135769600000L;
  private static Int64 EpochSeconds = 62135769600L;

  /// <summary>
  /// i compares against these to read null for codes 61 and 62, and S starts from them for the same
  /// codes.
  /// </summary>
  private static Int64 NullLongDate = 3155380704000000001L;
  private static Int64 NullSecondDate = 315538070401L;


  #endregion
 }
}
