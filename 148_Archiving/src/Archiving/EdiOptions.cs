/*
 * Wraps an EdiEngine behind the IDocumentSettings interface. Getters read from the engine, while
 * setters and operations forward to it and rethrow any EdiException as a ClientException. Level,
 * format and revision are integer codes with name tables, and level and format can also be set by
 * name. Per-item values are reached by index into the engine's item list: each entry is cast to
 * FieldCursor and one of its accessors is called. Loading, saving, flushing, closing and rewinding
 * pass straight through, and the Notify methods relay events to the EdiListener given at
 * construction, if any.
 */
using Archiving;
using System;
using System.Data.Common;
using System.IO;

namespace Archiving
{
  internal class EdiOptions : EdiBase, IDocumentSettings, System.IDisposable
  {

    public EdiOptions() : this((EdiListener)null) {
    }

    public EdiOptions(EdiListener clientHandler)
      : this(clientHandler, null)
    {

    }
    /// <summary>
    /// Created in the constructor and cleared by Dispose. All members dereference it without a null
    /// check.
    /// </summary>
    private EdiEngine engine = null;

    /// <summary>
    /// May be null; every Notify method checks it before relaying.
    /// </summary>
    private EdiListener listener = null;

    public EdiOptions(EdiListener clientHandler, object obj)
    {
      listener = clientHandler;
      try
      {
        // This instance is passed to the engine and also serves as the owner when obj is null.
        this.engine = new EdiEngine(this, obj == null ? this : obj);
        // Defaults are level 0 (ENTIRE_DOCUMENT), an empty input, format 0 (AUTOMATIC) and an
        // empty buffer.
        this.engine.SetLevel(0);
        this.engine.SetInput("");
        this.engine.SetFormat(0);
        this.engine.SetBuffer("");
      }
      catch (EdiException e)
      {
      }
    }

    public void Dispose()
    {
      // Clearing the field after disposal makes a second Dispose call do nothing.
      if (this.engine != null)
      {
        this.engine.Dispose();
        this.engine = null;
      }
    }

    public virtual int GetLevel()
    {
      int value = this.engine.GetLevel();
      return value;
    }

    /// <summary>
    /// Maps codes 0 to 3 to ENTIRE_DOCUMENT, INTERCHANGE, TRANSACTION and NONE. Any other code
    /// becomes a ClientException.
    /// </summary>
    public virtual System.String GetLevelName()
    {
      int value;
      System.String result;
      try
      {
        value = this.GetLevel();
        {
          switch (value)
          {
            case 0: result = "ENTIRE_DOCUMENT"; break;
            case 1: result = "INTERCHANGE"; break;
            case 2: result = "TRANSACTION"; break;
            case 3: result = "NONE"; break;
            default: throw new EdiException((System.String)("The Enum value '" + value + "' is invalid."));
          }
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
      return result;
    }

    public virtual void SetLevel(int value)
    {
      try
      {
        this.engine.SetLevel(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Matching ignores case. For example, "transaction" upper-cases to TRANSACTION and sets code 2
    /// through the int overload; null or unknown text becomes a ClientException.
    /// </summary>
    public virtual void SetLevel(System.String value)
    {
      try
      {
        if (value == null)
        {
          throw new EdiException((System.String)"The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "ENTIRE_DOCUMENT": this.SetLevel(0); break;
          case "INTERCHANGE": this.SetLevel(1); break;
          case "TRANSACTION": this.SetLevel(2); break;
          case "NONE": this.SetLevel(3); break;
          default: throw new EdiException((System.String)("The Enum string value '" + value + "' is invalid."));
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String GetName()
    {
      // The cast selects the EdiEngineBase member. This differs from GetPrefix, which calls
      // GetName on the engine directly, only if EdiEngine hides that method.
      System.String value = ((EdiEngineBase)this.engine).GetName();
      return value;
    }

    /// <summary>
    /// Returns the engine's input, which is the setting SetSource writes.
    /// </summary>
    public virtual System.String GetValue()
    {
      System.String value = this.engine.GetInput();
      return value;
    }

    /// <summary>
    /// Reads the engine's output, not the input that SetSource writes, so SetSource followed by
    /// GetSource reads a different setting.
    /// </summary>
    public virtual System.String GetSource()
    {
      System.String value = this.engine.GetOutput();
      return value;
    }

    public virtual void SetSource(System.String value)
    {
      try
      {
        this.engine.SetInput(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Reads the engine's GetOutputText, while SetTarget writes through SetOutput. The getter and
    /// setter call different engine members.
    /// </summary>
    public virtual System.String GetTarget()
    {
      System.String value = this.engine.GetOutputText();
      return value;
    }

    public virtual void SetTarget(System.String value)
    {
      try
      {
        this.engine.SetOutput(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual long GetCount()
    {
      long value = this.engine.GetCount();
      return value;
    }

    public virtual int GetFormat()
    {
      int value = this.engine.GetFormat();
      return value;
    }

    /// <summary>
    /// Format codes 0 to 6 are AUTOMATIC, BINARY, BIZ_TALK, SEF, BOTS, ALTOVA and JSON. Any other
    /// code throws.
    /// </summary>
    public virtual System.String GetFormatName()
    {
      int value;
      System.String result;
      try
      {
        value = this.GetFormat();
        {
          switch (value)
          {
            case 0: result = "AUTOMATIC"; break;
            case 1: result = "BINARY"; break;
            case 2: result = "BIZ_TALK"; break;
            case 3: result = "SEF"; break;
            case 4: result = "BOTS"; break;
            case 5: result = "ALTOVA"; break;
            case 6: result = "JSON"; break;
            default: throw new EdiException((System.String)("The Enum value '" + value + "' is invalid."));
          }
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
      return result;
    }

    public virtual void SetFormat(int value)
    {
      try
      {
        this.engine.SetFormat(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Matching ignores case. For example, "biz_talk" sets code 2 and "json" sets code 6.
    /// </summary>
    public virtual void SetFormat(System.String value)
    {
      try
      {
        if (value == null)
        {
          throw new EdiException((System.String)"The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "AUTOMATIC": this.SetFormat(0); break;
          case "BINARY": this.SetFormat(1); break;
          case "BIZ_TALK": this.SetFormat(2); break;
          case "SEF": this.SetFormat(3); break;
          case "BOTS": this.SetFormat(4); break;
          case "ALTOVA": this.SetFormat(5); break;
          case "JSON": this.SetFormat(6); break;
          default: throw new EdiException((System.String)("The Enum string value '" + value + "' is invalid."));
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual int GetSize()
    {
      int value = this.engine.GetSize();
      return value;
    }

    /// <summary>
    /// Each item method fetches the list again, indexes it with no bounds check here, and casts the
    /// entry to FieldCursor. An entry of another type fails with InvalidCastException, outside the
    /// EdiException catch.
    /// </summary>
    public virtual int GetItemInt1(int index)
    {
      int value = ((FieldCursor)this.engine.GetItems()[index]).GetItemCount();
      return value;
    }

    public virtual int GetItemInt2(int index)
    {
      // Reads the cursor's active index, which is the value SetItemLength writes.
      int value = ((FieldCursor)this.engine.GetItems()[index]).GetActiveIndex();
      return value;
    }

    /// <summary>
    /// Writes the cursor's active index, not a length. GetItemInt2 reads the same value back.
    /// </summary>
    public virtual void SetItemLength(int index, int value)
    {
      try
      {
        ((FieldCursor)this.engine.GetItems()[index]).SetActiveIndex(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// GetItemName through GetItemKind differ only in which FieldCursor text accessor they call.
    /// None of them is wrapped, so cursor errors pass through unchanged.
    /// </summary>
    public virtual System.String GetItemName(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetActiveValue();
      return value;
    }

    public virtual System.String GetItemCode(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetActiveSchemaKind();
      return value;
    }

    public virtual System.String GetItemValue(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetActiveSchemaName();
      return value;
    }

    public virtual System.String GetItemText(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetActiveNumberText();
      return value;
    }

    public virtual System.String GetItemLabel(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetActiveText();
      return value;
    }

    public virtual System.String GetItemTag(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetKindName();
      return value;
    }

    public virtual System.String GetItemKind(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetEffectiveText();
      return value;
    }

    public virtual int GetItemLength(int index)
    {
      // Returns the cursor's extra repeat count.
      int value = ((FieldCursor)this.engine.GetItems()[index]).GetExtraRepeats();
      return value;
    }

    public virtual int GetItemWidth(int index)
    {
      // Reads the cursor's repeat index, which is the value SetItemPosition writes.
      int value = ((FieldCursor)this.engine.GetItems()[index]).GetRepeatIndex();
      return value;
    }

    /// <summary>
    /// Writes the repeat index that GetItemWidth reads, wrapping any EdiException as a
    /// ClientException.
    /// </summary>
    public virtual void SetItemPosition(int index, int value)
    {
      try
      {
        ((FieldCursor)this.engine.GetItems()[index]).SetRepeatIndex(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String GetItemData(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetSchemaKind();
      return value;
    }

    public virtual System.String GetItemRef(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetSchemaName();
      return value;
    }

    public virtual System.String GetItemAlias(int index)
    {
      System.String value = ((FieldCursor)this.engine.GetItems()[index]).GetCurrentText();
      return value;
    }

    public virtual System.String GetBuffer()
    {
      System.String value = this.engine.GetBuffer();
      return value;
    }

    public virtual void SetBuffer(System.String value)
    {
      try
      {
        this.engine.SetBuffer(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String GetStatus()
    {
      System.String value = this.engine.GetStatus();
      return value;
    }

    public virtual int GetDepth()
    {
      int value = this.engine.GetDepth();
      return value;
    }

    public virtual int GetRevision()
    {
      int value = this.engine.GetRevision();
      return value;
    }

    /// <summary>
    /// Revision is readable only and has no setter here. Codes 0 to 11 run from NONE through
    /// interchange, group and transaction markers to INTERCHANGE_FOOTER; any other code throws.
    /// </summary>
    public virtual System.String GetRevisionName()
    {
      int value;
      System.String result;
      try
      {
        value = this.GetRevision();
        {
          switch (value)
          {
            case 0: result = "NONE"; break;
            case 1: result = "INTERCHANGE"; break;
            case 2: result = "FUNCTIONAL_GROUP"; break;
            case 3: result = "TRANSACTION"; break;
            case 4: result = "INTERCHANGE_HEADER"; break;
            case 5: result = "FUNCTIONAL_GROUP_HEADER"; break;
            case 6: result = "TRANSACTION_HEADER"; break;
            case 7: result = "TRANSACTION_SEGMENT"; break;
            case 8: result = "TRANSACTION_LOOP"; break;
            case 9: result = "TRANSACTION_FOOTER"; break;
            case 10: result = "FUNCTIONAL_GROUP_FOOTER"; break;
            case 11: result = "INTERCHANGE_FOOTER"; break;
            default: throw new EdiException((System.String)("The Enum value '" + value + "' is invalid."));
          }
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
      return result;
    }

    public virtual System.String GetPrefix()
    {
      // Calls the engine's own GetName, whereas GetName above goes through the EdiEngineBase view.
      System.String value = this.engine.GetName();
      return value;
    }

    public virtual System.String GetSuffix()
    {
      System.String value = this.engine.GetSuffix();
      return value;
    }

    public virtual void Register(System.String name, System.String value)
    {
      try
      {
        // Passes the name and value to the engine unchanged, wrapping any EdiException.
        this.engine.Register(name, value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String Lookup(System.String key)
    {
      try
      {
        return this.engine.Config(key);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// GetEnvelope, GetBody and GetTrailer are wrapped, unlike the plain getters, so their
    /// EdiExceptions arrive as ClientException.
    /// </summary>
    public virtual System.String GetEnvelope()
    {
      try
      {
        return this.engine.GetEnvelope();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String GetBody()
    {
      try
      {
        return this.engine.GetBody();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void Rewind()
    {
      try
      {
        this.engine.Rewind();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String GetTrailer()
    {
      try
      {
        return this.engine.GetTrailer();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// HasKey and Contains call different engine members, though both take a key and return a bool.
    /// </summary>
    public virtual bool HasKey(System.String key)
    {
      try
      {
        return this.engine.HasKey(key);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void RemoveKey(System.String key)
    {
      try
      {
        this.engine.RemoveKey(key);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void SaveStream(System.IO.Stream xmlIn)
    {
      try
      {
        // The stream must be a NativeStream. Any other Stream type makes the cast throw
        // InvalidCastException, which is not wrapped.
        this.engine.SaveStream((NativeStream)xmlIn);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void Flush()
    {
      try
      {
        this.engine.Flush();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void Close()
    {
      try
      {
        this.engine.Close();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void LoadStream(System.IO.Stream xmlIn)
    {
      try
      {
        // Uses the same NativeStream cast rule as SaveStream.
        this.engine.LoadStream((NativeStream)xmlIn);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual bool Contains(System.String key)
    {
      try
      {
        return this.engine.Contains(key);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Every Notify method is a relay: it forwards its arguments unchanged to the matching listener
    /// callback and does nothing when no listener was given.
    /// </summary>
    public virtual void NotifyAdded(System.String loopId, System.String tableId, int i, System.String segmentId)
    {
      if (listener != null)
      {
        listener.OnAdded(loopId, tableId, i, segmentId);
      }
    }

    public virtual void NotifyUpdated(System.String path, System.String loopId, System.String tableId)
    {
      if (listener != null)
      {
        listener.OnUpdated(path, loopId, tableId);
      }
    }

    public virtual void NotifyCleared()
    {
      if (listener != null)
      {
        listener.OnCleared();
      }
    }

    public virtual void NotifyInserted(System.String loopId, System.String tableName, int i, System.String segmentId)
    {
      if (listener != null)
      {
        listener.OnInserted(loopId, tableName, i, segmentId);
      }
    }

    public virtual void NotifyIndexed(int id, System.String value)
    {
      if (listener != null)
      {
        listener.OnIndexed(id, value);
      }
    }

    public virtual void NotifyPair(System.String path, System.String loopId)
    {
      if (listener != null)
      {
        listener.OnPair(path, loopId);
      }
    }

    public virtual void NotifyRenamed(System.String loopId, System.String tableId, System.String path, System.String itemPath)
    {
      if (listener != null)
      {
        listener.OnRenamed(loopId, tableId, path, itemPath);
      }
    }

    public virtual void NotifyMoved(System.String path, System.String loopId, System.String tableId)
    {
      if (listener != null)
      {
        listener.OnMoved(path, loopId, tableId);
      }
    }

    public virtual void NotifyCopied(System.String path, System.String loopId, System.String tableId)
    {
      if (listener != null)
      {
        listener.OnCopied(path, loopId, tableId);
      }
    }

    public virtual void NotifyRemoved(System.String message)
    {
      if (listener != null)
      {
        listener.OnRemoved(message);
      }
    }

    public virtual void NotifyReplaced(System.String loopId, System.String tableId, System.String path, System.String value)
    {
      if (listener != null)
      {
        listener.OnReplaced(loopId, tableId, path, value);
      }
    }

    /// <summary>
    /// Forwards all eight arguments in their original order. Here kind and tableId are ints,
    /// whereas most other relays take text identifiers.
    /// </summary>
    public virtual void NotifyRecord(int kind, System.String loopId, int tableId, System.String path, System.String value, System.String text, System.String itemPath, int i)
    {
      if (listener != null)
      {
        listener.OnRecord(kind, loopId, tableId, path, value, text, itemPath, i);
      }
    }

  }
}
