/*
 * Wraps one ManifestArchiver created in the constructor and exposes its settings, an indexed list
 * of entries, byte and text appends, and lifecycle and stream operations, each forwarded as a
 * single call. Per-entry members fetch the list from dRE() on every call, index it and cast the
 * element to BasicEntry, so each call sees the contents at that moment. Setters and actions rewrap
 * EdiException as ClientException, while getters let exceptions through. The remaining methods
 * pass events to the optional IFieldSettingsSink and do nothing without one.
 */
using System;
namespace Archiving
{
 internal class FieldCollectionSettings : FieldSettingsBase, ICompressionCore, IDisposable
 {
  /// <summary>
  /// Backing archiver: built in the constructor, then released and nulled by Dispose.
  /// </summary>
  private ManifestArchiver archiver = null;

  private IFieldSettingsSink listener = null;

  public FieldCollectionSettings() : this((IFieldSettingsSink)null)
  {
  }

  public FieldCollectionSettings(IFieldSettingsSink sink) : this(sink, null)
  {
  }

  /// <summary>
  /// A null owner is replaced by this before the archiver is built.
  /// </summary>
  public FieldCollectionSettings(IFieldSettingsSink sink, object owner) : base()
  {
   listener = sink;
   // The defaults go through the same archiver calls the setters use: empty name, size 4, empty
   // category, empty owner, empty caption, and true for the flags set by SetIsRequired and
   // SetIsLocked. An EdiException raised here is swallowed, so the constructor does not throw it.
   try
   {
    archiver = new ManifestArchiver(this, owner == null ? this : owner);
    archiver.dQB("");
    archiver.dQS(4);
    archiver.O("");
    archiver.A("");
    archiver.SetManifestText("");
    ((NativeSettingsBase)archiver).b(true);
    ((NativeSettingsBase)archiver).n(true);
   }
   catch (EdiException)
   {
   }
  }

  /// <summary>
  /// A second call does nothing. Other members dereference the nulled field, so they must not be
  /// called afterward.
  /// </summary>
  public void Dispose()
  {
   if (archiver != null)
   {
    archiver.Dispose();
    archiver = null;
   }
  }

  public virtual string GetName()
  {
   return archiver.FV();
  }

  public virtual void SetName(string value)
  {
   try
   {
    archiver.dQB(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Reads through Fj, while SetSize writes through dQS; the constructor stores 4.
  /// </summary>
  public virtual int GetSize()
  {
   return archiver.Fj();
  }

  public virtual void SetSize(int value)
  {
   try
   {
    archiver.dQS(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string GetCategory()
  {
   return archiver.dRp();
  }

  public virtual void SetCategory(string value)
  {
   try
   {
    archiver.O(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string GetOwner()
  {
   return archiver.dTW();
  }

  public virtual void SetOwner(string value)
  {
   try
   {
    archiver.A(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Valid indexes for the per-entry methods run from 0 to this count minus one.
  /// </summary>
  public int GetFieldCount()
  {
   return archiver.dRE().Count;
  }

  /// <summary>
  /// An index error or a non-BasicEntry element surfaces unwrapped, because the per-entry getters
  /// have no try block.
  /// </summary>
  public virtual long GetFieldNumber(int index)
  {
   return ((BasicEntry)archiver.dRE()[index]).FileSize();
  }

  public virtual void SetFieldNumber(int index, long value)
  {
   try
   {
    ((BasicEntry)archiver.dRE()[index]).M(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string GetFieldText(int index)
  {
   return ((BasicEntry)archiver.dRE()[index]).GroupName();
  }

  public virtual void SetFieldText(int index, string value)
  {
   try
   {
    ((BasicEntry)archiver.dRE()[index]).b(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual long GetFieldOffset(int index)
  {
   return ((BasicEntry)archiver.dRE()[index]).DataOffset();
  }

  public virtual string GetFieldName(int index)
  {
   return ((BasicEntry)archiver.dRE()[index]).FileName();
  }

  public virtual void SetFieldName(int index, string value)
  {
   try
   {
    ((BasicEntry)archiver.dRE()[index]).y(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual long GetFieldLength(int index)
  {
   return ((BasicEntry)archiver.dRE()[index]).EntrySize();
  }

  public virtual byte[] GetFieldBytes(int index)
  {
   return ((BasicEntry)archiver.dRE()[index]).Content();
  }

  /// <summary>
  /// Decodes the entry bytes with TextCodec2.n using archiver.ov(), the same value AppendText
  /// passes to TextCodec2.V, so text appended and text read back both depend on that one setting.
  /// </summary>
  public virtual string GetFieldDecoded(int index)
  {
   try
   {
    return TextCodec2.n(((BasicEntry)archiver.dRE()[index]).Content(), archiver.ov());
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// A non-null array is cloned, so later edits to the caller's array do not change the stored
  /// bytes; null is passed through as null.
  /// </summary>
  public virtual void SetFieldBytes(int index, byte[] value)
  {
   try
   {
    ((BasicEntry)archiver.dRE()[index]).ps(value != null ? (byte[])value.Clone() : null);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Passes value, offset and count to ByteConverter.BQ and stores its result in the entry.
  /// </summary>
  public virtual void SetFieldByteRange(int index, byte[] value, int offset, int count)
  {
   try
   {
    ((BasicEntry)archiver.dRE()[index]).ps(ByteConverter.BQ(value, offset, count));
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Converts with ByteConverter.sQ, which, unlike AppendText and GetFieldDecoded, takes no
  /// archiver.ov() argument.
  /// </summary>
  public virtual void SetFieldTextEncoded(int index, string value)
  {
   try
   {
    ((BasicEntry)archiver.dRE()[index]).ps(ByteConverter.sQ(value));
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Casts the DataStream result to System.IO.Stream. SetFieldStream casts the other way and so
  /// requires a NativeStream.
  /// </summary>
  public virtual System.IO.Stream GetFieldStream(int index)
  {
   return (System.IO.Stream)((BasicEntry)archiver.dRE()[index]).DataStream();
  }

  public virtual void SetFieldStream(int index, System.IO.Stream stream)
  {
   try
   {
    ((BasicEntry)archiver.dRE()[index]).e((NativeStream)stream);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Appends to the archiver itself, not to an indexed entry.
  /// </summary>
  public virtual void AppendBytes(byte[] value)
  {
   try
   {
    archiver.WriteBytes(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void AppendByteRange(byte[] value, int offset, int count)
  {
   try
   {
    archiver.WriteBytes(ByteConverter.BQ(value, offset, count));
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Encodes with TextCodec2.V and archiver.ov() before writing, matching how GetFieldDecoded
  /// decodes.
  /// </summary>
  public virtual void AppendText(string value)
  {
   try
   {
    archiver.WriteBytes(TextCodec2.V(value, archiver.ov()));
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string GetCaption()
  {
   return archiver.GetManifestText();
  }

  public virtual void SetCaption(string value)
  {
   try
   {
    archiver.SetManifestText(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual bool GetIsRequired()
  {
   return archiver.dTm();
  }

  public virtual void SetIsRequired(bool value)
  {
   try
   {
    ((NativeSettingsBase)archiver).b(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual bool GetIsLocked()
  {
   return archiver.dTd();
  }

  public virtual void SetIsLocked(bool value)
  {
   try
   {
    ((NativeSettingsBase)archiver).n(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Start()
  {
   try
   {
    archiver.dRB();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Finish()
  {
   try
   {
    archiver.Z();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Pause()
  {
   try
   {
    archiver.CommitChanges();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual string Resolve(string value)
  {
   try
   {
    return archiver.ddB(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void AddRow(string value)
  {
   try
   {
    archiver.eb(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void AddColumn(string value)
  {
   try
   {
    archiver.dQE(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void ClearFields()
  {
   try
   {
    archiver.dRY();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void RemoveField(string value)
  {
   try
   {
    archiver.OY(value);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void Compact()
  {
   try
   {
    archiver.ResetState();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SortFields()
  {
   try
   {
    archiver.LoadManifest();
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// Both stream methods require a NativeStream at runtime. Another Stream type throws
  /// InvalidCastException, which the EdiException catch does not rewrap.
  /// </summary>
  public virtual void LoadStream(System.IO.Stream stream)
  {
   try
   {
    archiver.dQT((NativeStream)stream);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  public virtual void SaveStream(System.IO.Stream stream)
  {
   try
   {
    archiver.dQl((NativeStream)stream);
   }
   catch (EdiException ex)
   {
    throw new ClientException(ex);
   }
  }

  /// <summary>
  /// These callbacks forward their arguments unchanged to the sink and are dropped when no sink was
  /// given.
  /// </summary>
  public virtual void SetFlags(int index, bool[] flags)
  {
   if (listener != null)
   {
    listener.hm(index, flags);
   }
  }

  public virtual void Touch(int index)
  {
   if (listener != null)
   {
    listener.Qu(index);
   }
  }

  public virtual void Configure(string name, int first, int second, string text, bool[] flags)
  {
   if (listener != null)
   {
    listener.dl(name, first, second, text, flags);
   }
  }

  public virtual void ApplyAll(string[] names, bool[] flags)
  {
   if (listener != null)
   {
    listener.gz(names, flags);
   }
  }

  public virtual void Emit(byte[] data, string name, long size, int mode)
  {
   if (listener != null)
   {
    listener.Wg(data, name, size, mode);
   }
  }
 }
}
