/*
 * Wraps a TarArchive behind ICompressionCore. Header, trailer and footer text and two flags are
 * read and set on the archive, and entry fields are reached by index into its entry list, each
 * entry cast to RecordField. Bytes reach the archive's Load as an array, as a range or as text
 * encoded with the archive's charset. Several methods call archive operations under other names:
 * Flush calls Abort, Reset calls Save, Register calls DeleteFiles and Close calls Open. Setters
 * and operations rethrow any EdiException as a ClientException, and the Notify methods relay
 * events to the RecordSink given at construction, if any.
 */
using Archiving;
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Archiving
{
  internal class EdiRecord : RecordBase, ICompressionCore, System.IDisposable {
    
    public EdiRecord() : this((RecordSink)null) {
    }

    public EdiRecord(RecordSink clientHandler) : this(clientHandler, null) {
	}

    /// <summary>
    /// Created in the constructor and cleared by Dispose. Members use it without a null check.
    /// </summary>
    private TarArchive archive = null;

    /// <summary>
    /// May be null; the Notify methods check it before relaying.
    /// </summary>
    private RecordSink handler = null;

    public EdiRecord(RecordSink clientHandler, object gdefOwner) {
      handler = clientHandler;
      try {
        // The archive receives this instance and an owner; this instance is the owner when
        // gdefOwner is null. After that come empty header, trailer and footer, both
        // NativeSettingsBase flags set true, and gzip compression off.
        archive = new TarArchive(this, gdefOwner == null ? this : gdefOwner);
        archive.SetHeader("");
        archive.SetTrailer("");
        archive.SetFooter("");
        ((NativeSettingsBase)archive).SetHasValue(true);
        ((NativeSettingsBase)archive).SetLocked(true);
        archive.GzipCompression(false);
      } catch(EdiException e) {
      }
    }
    
    public void Dispose()
    {
      // Setting the field to null after disposal makes a repeated Dispose call do nothing.
      if (archive != null) {
        archive.Dispose();
        archive = null;
      }
    }
   
    public virtual System.String GetHeader() {
      System.String value =  archive.GetHeader();
      return value;
    }
    
    public virtual void SetHeader(System.String value) {
      try {
        archive.SetHeader(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual System.String GetTrailer() {
      System.String value =  archive.GetTrailer();
      return value;
    }
    
    public virtual void SetTrailer(System.String value) {
      try {
        archive.SetTrailer(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual System.String GetFooter() {
      System.String value =  archive.GetFooter();
      return value;
    }
    
    public virtual void SetFooter(System.String value) {
      try {
        archive.SetFooter(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual long ReadLong(int index) {
      // Entry accessors index the archive's entry list with no bounds check here and cast the
      // entry to RecordField. Another entry type fails with InvalidCastException, which is not
      // wrapped.
      long value =  ((RecordField) archive.GetEntryList()[index]).GetLong();
      return value;
    }
    
    public virtual void WriteLong(int index, long value) {
      try {
        ((RecordField) archive.GetEntryList()[index]).SetLong(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    public virtual System.String ReadString(int index) {
      System.String value =  ((RecordField) archive.GetEntryList()[index]).GetString();
      return value;
    }
    
    public virtual void WriteString(int index, System.String value) {
      try {
        ((RecordField) archive.GetEntryList()[index]).SetString(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual long ReadDate(int index) {
      // ReadDate and ReadCount have no write counterpart in this class.
      long value =  ((RecordField) archive.GetEntryList()[index]).GetDate();
      return value;
    }
    
    public virtual System.String ReadText(int index) {
      System.String value =  ((RecordField) archive.GetEntryList()[index]).GetText();
      return value;
    }
    
    public virtual void WriteText(int index, System.String value) {
      try {
        ((RecordField) archive.GetEntryList()[index]).SetText(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual long ReadCount(int index) {
      long value =  ((RecordField) archive.GetEntryList()[index]).GetCount();
      return value;
    }
    
    public virtual System.String ReadLabel(int index) {
      System.String value =  ((RecordField) archive.GetEntryList()[index]).GetLabel();
      return value;
    }
    
    public virtual void WriteLabel(int index, System.String value) {
      try {
        ((RecordField) archive.GetEntryList()[index]).SetLabel(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual byte[] ReadBytes(int index) {
      byte[] value =  ((RecordField) archive.GetEntryList()[index]).GetBytes();
      return value;
    }
    
    public virtual System.String ReadDecoded(int index) {
      try{
      // Decodes with the archive's current charset. In contrast, WriteEncodedText stores bytes
      // from ByteConverter.FromString, which takes no charset.
      return TextCodec2.Decode(((RecordField) archive.GetEntryList()[index]).GetBytes(), archive.GetCharset());
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void WriteBytes(int index, byte[] value) {
      // A non-null array is cloned first, so later changes to the caller's array do not reach the
      // entry; null is passed on as null.
      try {
        ((RecordField) archive.GetEntryList()[index]).SetBytes(value != null? (byte[])value.Clone():null);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void WriteBytesRange(int index, byte[] value, int start, int count) {
      // Stores the array that ByteConverter.CopyRange returns for value, start and count.
      try {
        ((RecordField) archive.GetEntryList()[index]).SetBytes(ByteConverter.CopyRange(value, start, count));
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void WriteEncodedText(int index, System.String value) {
      // Converts with ByteConverter.FromString and no charset, unlike AppendEncoded and
      // ReadDecoded, which use the archive charset.
      try {
        ((RecordField) archive.GetEntryList()[index]).SetBytes(ByteConverter.FromString(value));
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual System.String ReadRaw(int index) {
      System.String value =  ((RecordField) archive.GetEntryList()[index]).GetRaw();
      return value;
    }
    
    public virtual void WriteRaw(int index, System.String value) {
      try {
        ((RecordField) archive.GetEntryList()[index]).SetRaw(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual System.String ReadKey(int index) {
      System.String value =  ((RecordField) archive.GetEntryList()[index]).GetKey();
      return value;
    }
    
    public virtual void WriteKey(int index, System.String value) {
      try {
        ((RecordField) archive.GetEntryList()[index]).SetKey(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual bool HasValue() {
      bool value =  archive.HasValue();
      return value;
    }
    
    public virtual void SetHasValue(bool value) {
      // The cast selects NativeSettingsBase's SetHasValue, as in the constructor, while HasValue
      // reads the archive directly.
      try {
        ((NativeSettingsBase)archive).SetHasValue(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual bool IsLocked() {
      bool value =  archive.IsLocked();
      return value;
    }
    
    public virtual void SetLocked(bool value) {
      try {
        ((NativeSettingsBase)archive).SetLocked(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void AppendBytes(byte[] query) {
      try {
        // Hands the array to Load as given. Unlike WriteBytes, this method does not clone it.
        archive.Load(query);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void AppendBytesRange(byte[] query, int start, int count) {
      try {
        archive.Load(ByteConverter.CopyRange(query, start, count));
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void AppendEncoded(System.String query) {
      try {
        // Encodes with the archive's charset as it stands at call time before loading.
        archive.Load(TextCodec2.Encode(query, archive.GetCharset()));
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual bool IsOpen() {
      // Reports the archive's gzip compression setting, which SetOpen changes and the constructor
      // turns off.
      bool value =  archive.GzipCompression();
      return value;
    }
    
    public virtual void SetOpen(bool value) {
      try {
        archive.GzipCompression(value);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    /// <summary>
    /// Calls Abort on the archive, not a save; Reset is the method that calls Save.
    /// </summary>
    public virtual void Flush() {
      try {
        archive.Abort();
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    /// <summary>
    /// Passes both strings to AppendFile in the order received.
    /// </summary>
    public virtual void Assign(System.String str, System.String target) {
      try {
        archive.AppendFile(str, target);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void Reset() {
      try {
        archive.Save();
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual System.String Lookup(System.String key)
    {
      try{
      return archive.Config(key);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    /// <summary>
    /// Hands the key to DeleteFiles on the archive.
    /// </summary>
    public virtual void Register(System.String key)
    {
      try{
      archive.DeleteFiles(key);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }
    
    public virtual void Remove(System.String name)
    {
      try{
      archive.Remove(name);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    public virtual void Commit()
    {
      try{
      archive.Commit();
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    public virtual void Insert(System.String name)
    {
      try{
      archive.Insert(name);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    public virtual void Clear()
    {
      try{
      archive.Clear();
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Calls Open on the archive.
    /// </summary>
    public virtual void Close()
    {
      try{
      archive.Open();
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    public virtual void LoadStream(System.IO.Stream passwordStream)
    {
      try{
      // The stream must be a NativeStream; any other type makes the cast throw
      // InvalidCastException.
      archive.LoadStream((NativeStream) passwordStream);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    public virtual void SaveStream(System.IO.Stream certificateStream)
    {
      try{
      // Uses the same NativeStream cast rule as LoadStream.
      archive.SaveStream((NativeStream) certificateStream);
      } catch (EdiException e) {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// The Notify methods forward their arguments unchanged to the matching sink callback and do
    /// nothing when no sink was given.
    /// </summary>
    public virtual void NotifyFlags(int rowIndex, bool[] pSkippedColumns)
    {
      if (handler != null)
      {
        handler.OnFlags(rowIndex, pSkippedColumns);
      }
    }

    public virtual void NotifyRemoved(int count)
    {
      if (handler != null)
      {
        handler.OnRemoved(count);
      }
    }

    public virtual void NotifyItem(System.String txt, int st, int len, System.String checkOnValueString, bool[] pSkippedColumns)
    {
      if (handler != null)
      {
        handler.OnItem(txt, st, len, checkOnValueString, pSkippedColumns);
      }
    }

    public virtual void NotifyList(System.String[] texts, bool[] pSkippedColumns)
    {
      if (handler != null)
      {
        handler.OnList(texts, pSkippedColumns);
      }
    }

    /// <summary>
    /// Relays the block's bytes, type, size and row index in that order.
    /// </summary>
    public virtual void NotifyBlock(byte[] data, System.String type, long size, int rowIndex)
    {
      if (handler != null)
      {
        handler.OnBlock(data, type, size, rowIndex);
      }
    }
  }
}
