/*
 * Turns a BsonDocument into bytes. Serialize creates a fresh BsonWriter for each call, so calls
 * share no state. WriteDocument writes the length prefix, then each element as a type byte, a name
 * and a value, then a zero terminator. WriteValue dispatches on the type code and recurses through
 * WriteDocument for embedded documents, arrays and the scope of code-with-scope. IOExceptions from
 * the writer, and any exception inside WriteValue, reach the caller as MongoBsonException.
 */
using System;
using System.IO;

namespace App.CertificateSelection
{
  internal class BsonSerializer
  {
    public byte[] Serialize(BsonDocument document)
    {
      BsonWriter writer = new BsonWriter();
      WriteDocument(writer, document);
      byte[] bytes = writer.ToArray();
      return bytes;
    }

    /// <summary>
    /// The length written first comes from document.GetSize(), not from counting the bytes emitted,
    /// so GetSize must equal what the loop and the terminator produce for the output to be well
    /// formed.
    /// </summary>
    private static void WriteDocument(BsonWriter writer, BsonDocument document)
    {
      try
      {
        writer.WriteInt32(document.GetSize());
        int index = 0;
        while (index < document.Count())
        {
          string key = document.KeyAt(index);
          if (key != null && key.Length > 0)
          {
            // A key whose FindElement lookup returns null is skipped without error, while an empty
            // key or an element with an empty name aborts with MongoBsonException.
            BsonElement element = document.FindElement(key);
            if (element != null)
            {
              int type = element.GetElementType();
              string name = element.GetName();
              object value = element.GetValue();
              if (name != null && name.Length > 0)
              {
                writer.WriteByte(element.GetElementType());
                writer.WriteCString(name);
                WriteValue(writer, type, value);
              }
              else
              {
                throw new MongoBsonException(ErrorMessages3.EmptyElementName);
              }
            }
          }
          else
          {
            throw new MongoBsonException(ErrorMessages3.EmptyKey);
          }
          index++;
        }
        // This single 0 byte closes the document; nested documents written through WriteValue get
        // their own terminator from their own WriteDocument call.
        writer.WriteByte(0);
      }
      catch (IOException ex)
      {
        throw new MongoBsonException(ex);
      }
    }

    private static void WriteBinary(BsonWriter writer, BsonBinary binary)
    {
      try
      {
        byte[] data = binary.GetData();
        // Subtype 2 carries a second length, and the outer length counts that inner 4-byte length
        // too: 10 data bytes give outer 14, subtype byte 2, inner 10, then the data. Every other
        // subtype writes only the length, the subtype and the data.
        if (binary.GetSubtype() == 2)
        {
          writer.WriteInt32(data.Length + 4);
          writer.WriteByte(binary.GetSubtype());
          writer.WriteInt32(data.Length);
        }
        else
        {
          writer.WriteInt32(data.Length);
          writer.WriteByte(binary.GetSubtype());
        }
        writer.WriteBytes(data);
      }
      catch (IOException ex)
      {
        throw new MongoBsonException(ex);
      }
    }

    private static void WriteCodeWithScope(BsonWriter writer, BsonCodeWithScope code)
    {
      try
      {
        // Code with scope is written as the total size from GetSize, then the code as a
        // length-prefixed string, then the scope document with its own prefix and terminator.
        writer.WriteInt32(code.GetSize());
        writer.WriteString(code.GetCode());
        WriteDocument(writer, code.GetScope());
      }
      catch (IOException ex)
      {
        throw new MongoBsonException(ex);
      }
    }

    /// <summary>
    /// Returns 12 only for ObjectIds and 0 for every other type, so the result does not measure the
    /// bytes written. The cases that write nothing (10, 127, 255) leave only the type byte and the
    /// name that WriteDocument wrote.
    /// </summary>
    private static int WriteValue(BsonWriter writer, int type, object value)
    {
      int written = 0;
      try
      {
        switch (type)
        {
          case 1:
            // Each case unboxes value directly, so the stored object must be exactly the matching
            // type; a boxed int under type 9 would fail the cast to long.
            writer.WriteDouble((double)value);
            break;
          case 2:
            writer.WriteString((string)value);
            break;
          case 65535:
            writer.WriteCString((string)value);
            break;
          case 3:
            WriteDocument(writer, (BsonDocument)value);
            break;
          case 4:
            // Arrays go through WriteDocument after a cast to BsonDocument, so an array uses the
            // document layout, with whatever keys it exposes through KeyAt.
            WriteDocument(writer, (BsonDocument)(BsonArray)value);
            break;
          case 5:
            WriteBinary(writer, (BsonBinary)value);
            break;
          case 6:
            throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: BSON_TYPE_UNDEFINED");
          case 7:
            writer.WriteBytes(((BsonObjectId)value).GetBytes());
            written = 12;
            break;
          case 8:
            // A boolean takes one byte: 1 for true, 0 for false.
            if ((bool)value)
            {
              writer.WriteByte(1);
            }
            else
            {
              writer.WriteByte(0);
            }
            break;
          case 9:
            writer.WriteInt64((long)value);
            break;
          case 10:
            break;
          case 11:
            writer.WriteCString(((BsonRegex)value).GetPattern());
            writer.WriteCString(((BsonRegex)value).GetOptions());
            break;
          case 12:
            throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: BSON_TYPE_DBPOINTER");
          case 13:
            writer.WriteString(((BsonSymbol)value).GetSymbol());
            break;
          case 14:
            throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: BSON_TYPE_SYMBOL");
          case 15:
            WriteCodeWithScope(writer, (BsonCodeWithScope)value);
            break;
          case 16:
            writer.WriteInt32((int)value);
            break;
          case 17:
            writer.WriteInt64((long)value);
            break;
          case 18:
            writer.WriteInt64((long)value);
            break;
          case 255:
            break;
          case 127:
            break;
          default:
            throw new MongoBsonException(ErrorMessages3.UnsupportedType + "Type: " + type);
        }
      }
      catch (Exception ex)
      {
        // Because this catches Exception, both the MongoBsonException thrown for unsupported types
        // and any InvalidCastException from the unboxing above come out wrapped in a new
        // MongoBsonException.
        throw new MongoBsonException(ex);
      }
      return written;
    }
  }
}
