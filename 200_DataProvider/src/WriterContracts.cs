/*
 * Declares writer contracts that reuse a few parameter shapes: a name, an int and a text; an
 * index, a long offset, a length and a byte array; and a byte array with three strings and a flag
 * array. IRecordWriter, IBlockWriter2 and ILogWriter2 extend IChunkSink, IDocumentSink extends
 * IBufferWriter2, and the rest stand alone. A method written against one interface therefore
 * cannot take another, even where the members line up.
 */
namespace DataProvider
{
  internal interface IRecordWriter : IChunkSink
  {
    void WriteNamedInt(string name, int value, string text);
    void WriteNamedString(string name, string value);
    void WriteTyped(int type, string text, int value);
    void WriteNamedCount(int count, string name);
    /// <summary>
    /// ILogWriter2 also declares WriteCount(int), and both extend IChunkSink, so one class
    /// implementing both satisfies the two with a single public method.
    /// </summary>
    void WriteCount(int count);
    /// <summary>
    /// Matches IStreamWriter2.WriteBlock, ILogWriter2.WriteChunk and IEventWriter.OnData in its
    /// first four parameters and adds a trailing bool.
    /// </summary>
    void WriteRecord(int index, long offset, int length, byte[] data, bool last);
    void WriteOffset(int offset);
    void WriteOffsetNamed(int offset, string name);
  }

  internal interface IStreamWriter2
  {
    void WriteEntry(string name, int value, string text);
    void WriteSmall(int value);
    void WriteIndexed(int index, string text);
    void WriteAligned(int alignment, string text);
    /// <summary>
    /// Has the same data, three strings and flag array as IEventWriter.HandleSslData and
    /// IByteWriter.WriteSegment; IBufferWriter2.WriteBinaryRow and IPlainWriter.WriteBlob add a
    /// leading name.
    /// </summary>
    void WriteSegmented(byte[] data, string first, string second, string third, bool[] flags);
    void WriteTag(string tag);
    void WriteLength(int length);
    void WriteBlock(int index, long offset, int length, byte[] data);
  }

  /// <summary>
  /// Together with the three inherited IBufferWriter2 members, its nine methods match
  /// IPlainWriter's nine parameter list for parameter list, but neither type extends the other.
  /// </summary>
  internal interface IDocumentSink : IBufferWriter2
  {
    void WriteRowText(string name, int value, string text);
    void WriteFlags(string name, int value, bool[] flags);
    void WriteBytesRow(string name, byte[] data, bool last);
    void WriteRowValue(string name, int value, string text);
    void WriteRowHeader(string name, int value, string text);
    void EmitSection(string name);
  }

  /// <summary>
  /// Its six members have the same parameter lists as IByteWriter's WriteWide through Finish, in
  /// order, but IByteWriter does not extend IChunkSink.
  /// </summary>
  internal interface IBlockWriter2 : IChunkSink
  {
    void WriteGroup(int index, string text);
    void WriteXml(string name, int value, string text);
    void WriteBoolBlock(byte[] data, bool last);
    void WriteJson(int index, string text);
    void WriteMarkup(int index, string text);
    void Finish();
  }

  internal interface ILogWriter2 : IChunkSink
  {
    void WriteRow(string name, int value, string text);
    void WriteLine(string text);
    void WriteNumberedLine(int number, string text);
    void WriteIndent(int indent);
    void WriteChunk(int index, long offset, int length, byte[] data);
    void WriteCount(int count);
    void WritePair(int key, string value);
  }

  internal interface IPlainWriter
  {
    void WriteNamed(string name, int value, string text);
    void OnCookiesReceived(string name, int value, bool[] flags);
    void HandleRequest(string name, byte[] data, bool last);
    void OnSessionClosed(string name, int value, string text);
    void OnDataSent(string name, int value, string text);
    void WriteLabel(string label);
    void WriteBlob(string name, byte[] data, string first, string second, string third, bool[] flags);
    /// <summary>
    /// Same parameter list as IBufferWriter2.WriteTableRow: a name, two strings, an int array and
    /// three string arrays.
    /// </summary>
    void WriteTable(string name, string first, string second, int[] sizes, string[] columns, string[] types, string[] values);
    void WriteKeyValue(string key, string value);
  }

  internal interface IStringWriter
  {
    void WriteKeyed(int key, string text);
    void WriteToken(string token);
    void WriteJoined(string text);
    void WriteRaw(string text);
    void WriteLiteral(string text);
    void Append(string text);
    void Close();
    void Clear();
  }

  /// <summary>
  /// Mixes shapes from the other writers: WriteText and WriteEncoded take name, int and text,
  /// OnData takes index, offset, length and bytes, and HandleSslData takes bytes with three strings
  /// and flags.
  /// </summary>
  internal interface IEventWriter
  {
    void WriteNumbered(int number, string text);
    void WriteText(string name, int value, string text);
    void SendHeader(int index, string text);
    void OnStep(int step);
    void RecordMessage(int code, string message);
    void OnStatusUpdate(string status, string text);
    void WriteTriple(int index, string first, string second);
    void SetFlags(string name, bool[] flags);
    /// <summary>
    /// Takes five strings and a bool, a shape no other writer here uses.
    /// </summary>
    void WriteHeader(string first, string second, string third, string fourth, string fifth, bool value);
    void HandleSslData(byte[] data, string first, string second, string third, bool[] flags);
    void LogConnectionMessage(string message);
    void OnProgress(int progress);
    void WriteEncoded(string name, int value, string text);
    void OnData(int index, long offset, int length, byte[] data);
  }

  internal interface IBufferWriter2
  {
    void WriteBinaryRow(string name, byte[] data, string first, string second, string third, bool[] flags);
    void WriteAttribute(string name, string value);
    void WriteTableRow(string name, string first, string second, int[] sizes, string[] columns, string[] types, string[] values);
  }

  internal interface IByteWriter
  {
    void WriteWide(int index, string text);
    void WriteFramed(string name, int value, string text);
    void WriteFlagged(byte[] data, bool last);
    void WriteHeaderEntry(int index, string text);
    void WriteExtended(int index, string text);
    void Finish();
    void WriteSegment(byte[] data, string first, string second, string third, bool[] flags);
    void WriteString(string text);
  }
}
