/*
 * Wraps a JsonWebKey instance behind named getters, setters and operations, and relays values to
 * an optional IJsonHandler. Most setters and operations catch EdiException from the wrapped object
 * and rethrow it as a ClientException built from it, so callers see a single exception type. The
 * simple getters such as GetValue call straight through without that translation. The constructor
 * creates the wrapped object, passing in this adapter and an owner, then sets its starting state.
 * The Forward methods reach the handler only when one is set, and Dispose releases the wrapped
 * object and clears the field.
 */
using System;

namespace Archiving
{
  /// <summary>
  /// Implements IDisposable, so callers should dispose it to release the wrapped JsonWebKey held in
  /// the parser field.
  /// </summary>
  internal class JsonParserAdapter : FC, IDisposable
  {
    /// <summary>
    /// Chains to the handler constructor with no handler, so every Forward method does nothing
    /// until SetHandler supplies one.
    /// </summary>
    public JsonParserAdapter() : this((IJsonHandler) null)
    { }

    /// <summary>
    /// Chains with a null owner, which the main constructor replaces with this adapter itself.
    /// </summary>
    public JsonParserAdapter(IJsonHandler handler) : this(handler, (object) null)
    { }

    /// <summary>
    /// Set in the constructor and cleared by Dispose; every member other than SetHandler and the
    /// Forward methods reads this field.
    /// </summary>
    private JsonWebKey parser = (JsonWebKey) null;
    /// <summary>
    /// Target of the Forward methods; it may be null, and then forwarding does nothing.
    /// </summary>
    private IJsonHandler handler = (IJsonHandler) null;

    public JsonParserAdapter(IJsonHandler handler, object owner)
    {
      this.handler = handler;

      try
      {
        // The wrapped object receives this adapter plus an owner; a null owner falls back to the
        // adapter, so new JsonParserAdapter(h) passes this for both arguments.
        this.parser = new JsonWebKey((JsonParserAdapter) this, owner == null ? (object) this : owner);
        // The starting state matches calling SetEnabled(true), SetValue, SetLabel, SetPrefix and
        // SetSuffix with empty strings, SetStrict(false), SetSkipWhitespace(true), then SetPath,
        // SetCurrentText, SetCurrentTag and SetErrorText with empty strings.
        this.parser.dha(true);
        this.parser.dhF("");
        this.parser.dhv("");
        this.parser.dhp("");
        this.parser.dhz("");
        this.parser.dkm(false);
        this.parser.dkd(true);
        this.parser.dkW("");
        this.parser.dki("");
        this.parser.dkg("");
        this.parser.dkh("");
      }
      catch (EdiException)
      { }
    }

    public void Dispose()
    {
      // The null check makes a second Dispose call do nothing; after the first call, any member
      // that uses the parser field would throw NullReferenceException.
      if (this.parser != null)
      {
        this.parser.Dispose();
        this.parser = (JsonWebKey) null;
      }
    }

    /// <summary>
    /// The handler can be replaced at any time; passing null turns forwarding off.
    /// </summary>
    public void SetHandler(IJsonHandler handler)
    {
      this.handler = handler;
    }

    /// <summary>
    /// Like the other simple getters, this has no try block, so an EdiException from the wrapped
    /// object reaches the caller unchanged.
    /// </summary>
    public virtual bool GetEnabled()
    {
      return this.parser.c();
    }

    public virtual void SetEnabled(bool value)
    {
      try
      {
        // An EdiException here is rethrown as a ClientException built from it, and the setters and
        // operations below follow the same pattern.
        this.parser.dha(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string GetValue()
    {
      return this.parser.M();
    }

    public virtual void SetValue(string value)
    {
      try
      {
        this.parser.dhF(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string GetLabel()
    {
      return this.parser.V();
    }

    public virtual void SetLabel(string value)
    {
      try
      {
        this.parser.dhv(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string GetPrefix()
    {
      return this.parser.n();
    }

    public virtual void SetPrefix(string value)
    {
      try
      {
        this.parser.dhp(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSuffix()
    {
      return this.parser.f();
    }

    public virtual void SetSuffix(string value)
    {
      try
      {
        this.parser.dhz(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual bool IsStrict()
    {
      return this.parser.I();
    }

    public virtual void SetStrict(bool value)
    {
      try
      {
        this.parser.dkm(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual bool GetSkipWhitespace()
    {
      return this.parser.H();
    }

    public virtual void SetSkipWhitespace(bool value)
    {
      try
      {
        this.parser.dkd(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Counts the collection that GetItemLength, GetItemKey and GetItemValue index into, so valid
    /// indices run from 0 to this count minus one.
    /// </summary>
    public int GetItemCount()
    {
      return this.parser.q().Count;
    }

    public virtual int GetItemLength(int index)
    {
      // Each item accessor casts the element to MetadataNode and has no try block, so an exception
      // from the lookup or the cast reaches the caller unchanged.
      return ((MetadataNode) this.parser.q()[index]).dWg();
    }

    public virtual string GetItemKey(int index)
    {
      return ((MetadataNode) this.parser.q()[index]).dWk();
    }

    public virtual string GetItemValue(int index)
    {
      return ((MetadataNode) this.parser.q()[index]).dWJ();
    }

    public virtual string GetPath()
    {
      return this.parser.P();
    }

    public virtual void SetPath(string value)
    {
      try
      {
        this.parser.dkW(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual int GetTokenType()
    {
      return this.parser.D();
    }

    public virtual string GetTokenTypeName()
    {
      try
      {
        {
          // The code is read through the virtual GetTokenType, so a subclass that overrides it
          // also changes the name returned here.
          int tokenType = this.GetTokenType();

          // Codes 0 to 5 map to names in order; for example, a code of 3 gives NUMBER.
          switch (tokenType)
          {
            case 0:
              return "OBJECT";

            case 1:
              return "ARRAY";

            case 2:
              return "STRING";

            case 3:
              return "NUMBER";

            case 4:
              return "BOOL";

            case 5:
              return "NULL";

            default:
              // Any other code, for example 7, throws EdiException with the message The Enum value
              // '7' is invalid., and the catch below turns it into ClientException.
              throw new EdiException("The Enum value '" + tokenType + "' is invalid.");
          }
        }
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string GetCurrentText()
    {
      return this.parser.xc();
    }

    public virtual void SetCurrentText(string value)
    {
      try
      {
        this.parser.dki(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string GetNodeName()
    {
      return this.parser.xM();
    }

    public virtual string GetNodeValue()
    {
      return this.parser.xn();
    }

    public virtual void SetCurrentTag(string value)
    {
      try
      {
        this.parser.dkg(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string GetSourceName()
    {
      return this.parser.xV();
    }

    public virtual string GetErrorText()
    {
      return this.parser.xf();
    }

    public virtual void SetErrorText(string value)
    {
      try
      {
        this.parser.dkh(value);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public void FeedChars(char[] buffer, int offset, int count)
    {
      try
      {
        // The buffer, offset and count are passed on unchanged, and no range check is done at this
        // level.
        this.parser.r(buffer, offset, count);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string ResolveReference(string reference)
    {
      try
      {
        return this.parser.ddB(reference);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void SkipValue()
    {
      try
      {
        this.parser.Bn();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void EndArray()
    {
      try
      {
        this.parser.Bc();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void Flush()
    {
      try
      {
        this.parser.xP();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual int ReadInt(int index)
    {
      try
      {
        return this.parser.dkC(index);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual string ReadText(int index)
    {
      try
      {
        return this.parser.dkJ(index);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual int GetPosition()
    {
      try
      {
        // Unlike the simple getters, this read translates EdiException into ClientException.
        return this.parser.Bf();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual bool HasProperty(string name)
    {
      try
      {
        // The answer comes from the wrapped object, and a failure there surfaces as
        // ClientException rather than as false.
        return this.parser.dkE(name);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void AddEntry(string name, string value, int start, int length)
    {
      try
      {
        // This four-argument overload and the two-argument AddIndexed both call q on the wrapped
        // object, and the argument count picks the overload.
        this.parser.q(name, value, start, length);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void AddSpan(string text, int start, int length)
    {
      try
      {
        this.parser.A(text, start, length);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void ResetState()
    {
      try
      {
        this.parser.xt();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void RemoveEntry(string name)
    {
      try
      {
        this.parser.dkl(name);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void SetEntry(string name, string value, int index)
    {
      try
      {
        this.parser.y(name, value, index);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void SelectElement(string path)
    {
      try
      {
        this.parser.dkS(path);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void AppendItem(string value, int index)
    {
      try
      {
        this.parser.e(value, index);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void BeginObject()
    {
      try
      {
        this.parser.BV();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void EndObject()
    {
      try
      {
        this.parser.xq();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void MoveToStart()
    {
      try
      {
        this.parser.xe();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void LoadStream(System.IO.Stream stream)
    {
      try
      {
        this.parser.dkN((NativeStream) stream);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void SetEncoding(string encoding)
    {
      try
      {
        this.parser.dkB(encoding);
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
        this.parser.dkQ((NativeStream) stream);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void AddIndexed(string value, int index)
    {
      try
      {
        this.parser.q(value, index);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void BeginNode()
    {
      try
      {
        this.parser.BM();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual void EndNode()
    {
      try
      {
        this.parser.xD();
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    public virtual bool IsValidName(string name)
    {
      try
      {
        // As with HasProperty, a failed check raises ClientException instead of returning false.
        return this.parser.dku(name);
      }
      catch (EdiException ex)
      {
        throw new ClientException(ex);
      }
    }

    /// <summary>
    /// Each Forward method checks for a handler first, so when none is set the value is dropped and
    /// nothing is thrown.
    /// </summary>
    public virtual void ForwardKey(string value)
    {
      if (this.handler != null)
      {
        this.handler.hY(value);
      }
    }

    public virtual void ForwardEnd()
    {
      if (this.handler != null)
      {
        this.handler.a();
      }
    }

    public virtual void ForwardString(string value)
    {
      if (this.handler != null)
      {
        this.handler.ha(value);
      }
    }

    public virtual void ForwardNumber(int kind, string value)
    {
      if (this.handler != null)
      {
        // The kind code and the text reach the handler unchanged, and no conversion happens here.
        this.handler.dC(kind, value);
      }
    }

    public virtual void ForwardRaw(string value)
    {
      if (this.handler != null)
      {
        this.handler.hF(value);
      }
    }

    public virtual void ForwardComment(string value)
    {
      if (this.handler != null)
      {
        this.handler.ho(value);
      }
    }

    public virtual void ForwardFlush()
    {
      if (this.handler != null)
      {
        // Unlike Flush, which acts on the wrapped object, this goes only to the handler, and any
        // exception the handler throws is not translated.
        this.handler.F();
      }
    }

    public virtual void ForwardName(string value)
    {
      if (this.handler != null)
      {
        this.handler.hp(value);
      }
    }
  }
}
