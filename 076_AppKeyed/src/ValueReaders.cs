/*
 * Decodes column values from a reader. The PacketReader helpers read at a given offset between m()
 * and D(), and D() sits in finally so it runs even when the read throws. The ColumnDataReader
 * readers follow length-prefix rules: a df() length of 0 means NULL for nullable numeric and date
 * types, while 65535 from dx() or -1 from dw() means NULL for text and binary values. Each of
 * these readers wraps every failure, including its own DatabaseException, in a plain Exception
 * whose message comes from ExceptionText.vP.
 */
using System;

namespace App.Keyed{
  internal class ValueReaders{
    /// <summary>
    /// A zero or negative length returns null, not an empty array.
    /// </summary>
    public static byte[] ReadRawBytes(PacketReader reader,int offset,int length){
      if(length<=0){
        return(null);
      }
      reader.m();
      try{ reader.E(offset);
        return(reader.ea(length));
      }finally{ reader.D();
      }
    }

    /// <summary>
    /// The length counts two-byte units, so a length of 5 reads 10 bytes through u.
    /// </summary>
    public static string ReadUnicodeChars(PacketReader reader,int offset,int length){
      if(length<=0){
        return(null);
      }
      reader.m();
      try{ reader.E(offset);
        return(reader.u(length*2));
      }finally{ reader.D();
      }
    }

    /// <summary>
    /// Reads the same byte count as ReadUnicodeChars, but CommonValues.v turns the raw bytes into
    /// text.
    /// </summary>
    public static string ReadUnicodeBytesText(PacketReader reader,int offset,int length){
      if(length<=0){
        return(null);
      }
      reader.m();
      try{ reader.E(offset);
        return(CommonValues.v(reader.ea(length*2)));
      }finally{ reader.D();
      }
    }

    public static object ReadNullType(ColumnDataReader reader){
      throw new Exception(ErrorMessages.l("NULLTYPE"));
    }
    /// <summary>
    /// The cast keeps only the low 8 bits, so a value of 300 would become 44.
    /// </summary>
    public static object ReadTinyInt(ColumnDataReader reader){
      try{
        return((byte)reader.df());
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// Only the lowest bit counts: 2 gives false and 3 gives true.
    /// </summary>
    public static object ReadBit(ColumnDataReader reader){
      try{
        return((1&reader.df())>0);
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// The cast reinterprets the value as signed, so 65535 becomes -1 and 32768 becomes -32768.
    /// </summary>
    public static object ReadSmallInt(ColumnDataReader reader){
      try{
        return((short)reader.dx());
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadInt(ColumnDataReader reader){
      try{
        return(reader.dw());
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// Reads exactly 4 bytes. ReadDateTimeN uses the same converter for its 4-byte case.
    /// </summary>
    public static object ReadSmallDateTime(ColumnDataReader reader){
      try{
        byte[] bytes=reader.ea(4);
        return(ValueConverter.E(bytes));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadReal(ColumnDataReader reader){
      try{
        return((float)reader.dt());
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadMoney(ColumnDataReader reader){
      try{
        throw new DatabaseException(20,ErrorMessages.l("MONEYTYPE"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// Reads exactly 8 bytes through ValueConverter.j, matching the 8-byte case of ReadDateTimeN.
    /// </summary>
    public static object ReadDateTime(ColumnDataReader reader){
      try{
        byte[] bytes=reader.ea(8);
        return(ValueConverter.j(bytes));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadFloat(ColumnDataReader reader){
      try{
        return((double)reader.da());
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadSmallMoney(ColumnDataReader reader){
      try{
        throw new DatabaseException(20,ErrorMessages.l("MONEY4"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadBigInt(ColumnDataReader reader){
      try{
        return(reader.dV());
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// Only lengths 0 and 16 are accepted. Any other length, such as 8, fails with code 20 and a
    /// message that includes the length.
    /// </summary>
    public static object ReadUniqueIdentifier(ColumnDataReader reader){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        if(length==16){
          byte[] bytes=reader.ea(length);
          return(ValueConverter.z(bytes));
        }
        throw new DatabaseException(20,ErrorMessages.s(length,"GUIDTYPE"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// The length byte selects the width: 1, 2, 4 or 8 bytes. The 2-byte value is cast to short;
    /// the others keep the reader's own type, so callers cannot count on one numeric type.
    /// </summary>
    public static object ReadIntN(ColumnDataReader reader){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        if(length==1){
          return(reader.df());
        }
        if(length==2){
          return((short)reader.dx());
        }
        if(length==4){
          return(reader.dw());
        }
        if(length==8){
          return(reader.dV());
        }
        // Any other width, such as 3, fails with code 1 and the text INT(3).
        throw new DatabaseException(1,ErrorMessages.l(string.Concat("INT(",length,")")));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadDecimal(ColumnDataReader reader){
      try{
        throw new DatabaseException(20,ErrorMessages.l("DECIMALTYPE and NUMERICTYPE"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadBitN(ColumnDataReader reader){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        // As in ReadBit, only the lowest bit of the value decides the result.
        if(length==1){
          return((reader.df()&1)>0);
        }
        throw new DatabaseException(1,ErrorMessages.l(string.Concat("BIT(",length,")")));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// The length must be 5 or 9. Both forms read a sign with df() first, then the unscaled integer
    /// with dw() or dV().
    /// </summary>
    public static object ReadDecimalN(ColumnDataReader reader,short precision,short scale){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        int sign;
        long unscaled;
        if(length==5){
          sign=reader.df();
          unscaled=reader.dw();
        }else if(length==9){
          sign=reader.df();
          unscaled=reader.dV();
        }else{
          throw new DatabaseException(1,ErrorMessages.l(string.Concat("DECIMALN(",precision,", ",scale,")VARLEN: ",length)));
        }
        // The unscaled integer is divided by 10 to the power of scale. Unscaled 12345 with scale 2
        // gives 123.45, and sign 0 turns that into -123.45, while any other sign keeps it
        // positive. The result is a double, not a decimal.
        double value=(unscaled/Math.Pow(10D,scale));
        if(sign==0){
          value=-value;
        }
        return(value);
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadFloatN(ColumnDataReader reader){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        // A length of 4 gives a float and 8 gives a double, so the boxed type depends on the
        // length.
        if(length==4){
          return((float)reader.dt());
        }
        if(length==8){
          return((double)reader.da());
        }
        throw new DatabaseException(1,ErrorMessages.l(string.Concat("FLTN() VARLEN: ",length)));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadMoneyN(ColumnDataReader reader){
      throw new DatabaseException(20,ErrorMessages.l("MONEYN"));
    }
    public static object ReadDateTimeN(ColumnDataReader reader){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        // Lengths 4 and 8 use the same converters as ReadSmallDateTime and ReadDateTime.
        if(length==4){
          return(ValueConverter.E(reader.ea(4)));
        }
        if(length==8){
          return(ValueConverter.j(reader.ea(8)));
        }
        throw new DatabaseException(1,ErrorMessages.l(string.Concat("DATETIMN(",length,")")));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadDate(ColumnDataReader reader){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        if(length==3){
          return(ValueConverter.m(reader.ea(3)));
        }
        throw new DatabaseException(1,ErrorMessages.l(string.Concat("DATENTYPE() VARLEN: ",length)));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadTimeN(ColumnDataReader reader,short scale){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        // Lengths 3 to 5 are accepted, and the bytes go to ValueConverter.s together with the
        // scale.
        if(length==3||length==4||length==5){
          return(ValueConverter.s(reader.ea(length),scale));
        }
        throw new DatabaseException(1,ErrorMessages.l(string.Concat("TIMENTYPE(",scale,") VARLEN: ",length)));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadDateTime2(ColumnDataReader reader,short scale){
      try{
        int length=reader.df();
        if(length==0){
          return(null);
        }
        // Lengths 6 to 8 are accepted and are decoded with the scale by ValueConverter.b.
        if(length==6||length==7||length==8){
          return(ValueConverter.b(reader.ea(length),scale));
        }
        throw new DatabaseException(1,ErrorMessages.l(string.Concat("TIMENTYPE(",scale,") VARLEN: ",length)));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadDateTimeOffsetN(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("DATETIMEOFFSETN"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadChar(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("CHAR"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadVarChar(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("VARCHAR"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadBinary(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("BINARY"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadVarBinary(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("VARBINARY"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadVarBinaryMax(ColumnDataReader reader,long version,int maxLength){
      try{
        // The chunked form applies only when version is at least CommonValues.K and maxLength is
        // exactly 65535. Otherwise a single dx() length is read, where 65535 means NULL.
        bool partLengthPrefixed=version>=CommonValues.K&&maxLength==65535;
        int length;
        if(partLengthPrefixed){
          byte[] header=reader.ea(8);
          // Eight 0xFF bytes mark NULL. Any other header is read and then not used, because the
          // value's size comes from the chunks.
          bool isNull=header[0]==255&&header[1]==255&&header[2]==255&&header[3]==255&&header[4]==255&&header[5]==255&&header[6]==255&&header[7]==255;
          if(isNull){
            return(null);
          }
          // The value follows as chunks, each with a 4-byte length; a zero length ends the value.
          using(System.IO.MemoryStream buffer=new System.IO.MemoryStream()){
            length=reader.dw();
            // A negative chunk length also ends the loop.
            while(length>0){
              byte[] chunk=reader.ea(length);
              buffer.Write(chunk,0,chunk.Length);
              length=reader.dw();
            }
            return(buffer.ToArray());
          }
        }
        // This is the path taken with, for example, maxLength 8000: a length of 10 returns 10
        // bytes, and a length of 65535 returns null.
        length=reader.dx();
        if(length==65535){
          return(null);
        }
        return(reader.ea(length));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// The whole byte run is decoded through options.u. ReadNVarChar below does exactly the same.
    /// </summary>
    public static object ReadBigVarCharDecoded(ColumnDataReader reader,ExecutionOptions options){
      try{
        int length=reader.dx();
        if(length==65535){
          return(null);
        }
        byte[] bytes=reader.ea(length);
        return(options.u(bytes,0,bytes.Length));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadBigVarBytes(ColumnDataReader reader){
      try{
        int length=reader.dx();
        if(length==65535){
          return(null);
        }
        return(reader.ea(length));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadNVarChar(ColumnDataReader reader,ExecutionOptions options){
      try{
        int length=reader.dx();
        if(length==65535){
          return(null);
        }
        byte[] bytes=reader.ea(length);
        return(options.u(bytes,0,bytes.Length));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// The length goes to Pr unchanged, unlike ReadUShortLengthUnicode, which doubles it first.
    /// ReadBigNChar behaves the same way.
    /// </summary>
    public static object ReadBigNVarChar(ColumnDataReader reader){
      try{
        int length=reader.dx();
        if(length==65535){
          return(null);
        }
        return(reader.Pr(length,Encodings.j));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadBigNChar(ColumnDataReader reader){
      try{
        int length=reader.dx();
        if(length==65535){
          return(null);
        }
        return(reader.Pr(length,Encodings.j));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadXmlType(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("XMLTYPE"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadUdtType(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("UDTTYPE"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadLongText(ColumnDataReader reader,ExecutionOptions options){
      try{
        // The NULL check comes before the value bytes are read, so a NULL consumes only its length.
        int length=reader.dw();
        // The mask widens the int to its unsigned 32-bit value, so a length of -1 becomes
        // 4294967295 and means NULL.
        if((length & 4294967295L)==4294967295L){
          return(null);
        }
        byte[] bytes=reader.ea(length);
        return(options.u(bytes,0,bytes.Length));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadImageType(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("IMAGETYPE"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// Uses the same NULL rule as ReadLongText, but the bytes are read with Pr and Encodings.j
    /// instead of options.u.
    /// </summary>
    public static object ReadLongNVarChar(ColumnDataReader reader){
      try{
        int length=reader.dw();
        if((length & 4294967295L)==4294967295L){
          return(null);
        }
        return(reader.Pr(length,Encodings.j));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    public static object ReadSsVariant(ColumnDataReader reader){
      try{
        throw new DatabaseException(1,ErrorMessages.l("SSVARIANTTYPE"));
      }catch(Exception ex){
        throw new Exception(ExceptionText.vP(ex));
      }
    }
    /// <summary>
    /// Returns the raw dx() value. Here 65535 is not treated as NULL.
    /// </summary>
    public static int ReadUShortLength(ColumnDataReader reader){
      int length=reader.dx();
      return(length);
    }
    public static int ReadByteLength(ColumnDataReader reader){
      int length=reader.df();
      return(length);
    }
    /// <summary>
    /// The length counts characters, so a length of 4 reads 8 bytes with Pr.
    /// ReadUShortLengthUnicode does the same with a dx() length.
    /// </summary>
    public static string ReadByteLengthUnicode(ColumnDataReader reader){
      int length=ReadByteLength(reader);
      string text=reader.Pr(length*2,Encodings.j);
      return(text);
    }
    public static string ReadUShortLengthUnicode(ColumnDataReader reader){
      int length=ReadUShortLength(reader);
      string text=reader.Pr(length*2,Encodings.j);
      return(text);
    }
    /// <summary>
    /// The length counts bytes, passed to ea unchanged, so a length of 0 asks for ea(0).
    /// </summary>
    public static byte[] ReadByteLengthBytes(ColumnDataReader reader){
      int length=ReadByteLength(reader);
      byte[] bytes=reader.ea(length);
      return(bytes);
    }
    public static byte[] ReadUShortLengthBytes(ColumnDataReader reader){
      int length=ReadUShortLength(reader);
      byte[] bytes=reader.ea(length);
      return(bytes);
    }
  }
}
