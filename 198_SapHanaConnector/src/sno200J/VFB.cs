/*
 * Reads and writes option values by numeric type code. h pulls one value from a VVX reader, and t
 * writes one to a VVm buffer and returns how many bytes it wrote. Both handle the same codes (3,
 * 4, 7, 28, 29, 33), and both throw for any other code.
 */
using System;

namespace sno200J {
 /** 内部使用的选项值编解码器 */
 internal sealed class VFB {
  public static Object h(Int32 typeCode, VVX reader) {
   Object value = null;
   switch( typeCode ) {
   case  28:
    Int32 flag = reader.lC();
    // Any positive flag reads as true, so only 0 or less gives false.
    if (flag > 0) {
     value = true;
    } else {
     value = false;
    }
    break;
   
   case  4:
    value = reader.lU();
    break;
   
   case  3:
    value = reader.lw();
    break;
   
   case  7:
    value = reader.lg();
    break;
   
   case  29:
    Int32 length = reader.lO();
    Byte[] bytes = reader.IV(length);
    value = VFl.h(bytes, 0, length);
    break;
   
   case  33:
    value = reader.IV(reader.lO());
    break;
   default:
    throw new Exception("It doesn't support to read option value type " + typeCode);
   }
   return value;
  }
  
  /** 
   *  序列化协议选项值
   *  
   *  @param buffer 存储序列化后的字节
   *  @param typeCode 数据类型
   *  @param value 数据值
   *  @return 写入的字节数
   */ 
  public static Int32 t(VVm buffer, Int32 typeCode, Object value) {
   Int32 count = 0;

   // A null value writes nothing and reports 0 bytes, whatever the type code.
   if (null == value) {
    return count;
   }

   switch( typeCode ) {
   case  3:
    buffer.IN( (Int32) value);
    count = 4;
    break;
   case  4:
    buffer.Iz( (Int64) value);
    count = 8;
    break;
   
   case  7:
    buffer.dk((Double) value);
    count = 8;
    break;
   
   case  28:
    Boolean flag = (Boolean) value;
    if (flag) {
     buffer.Ia( (Byte) 1);
    } else {
     buffer.Ia( (Byte) 0);
    }
    count = 1;
    break;
   
   case  29:
    count = VFl.h(buffer, (String) value);
    break;
   
   case  33:
    Byte[] bytes = (Byte[]) value;
    buffer.IY( (Int32) bytes.Length);
    // The 2 counted here is the IY length prefix, so 5 bytes of data report 7.
    count += 2;
    buffer.dg(bytes);
    count += bytes.Length;
    break;
   
   default:
    throw new Exception("It doesn't support to write option value type " + typeCode);
   }
   return count;
  }

 }
}
