/*
 * Wraps one NativeClient and exposes its settings and actions as flat get, set, add and raise
 * methods. The main constructor builds the native client with this wrapper and an owner, then
 * writes starting values. After that, the instance getters and setters forward to the nativeClient
 * field, either directly or through accessors such as dRk, dRu, dRh, dRg, Uy, pu, UJ and UM, and
 * they index a returned collection when a member takes an index. Members with a try block rethrow
 * EdiException as a ClientException built from it, and several pairs convert integer codes to and
 * from upper-case names. Raise methods forward to an optional listener, and Dispose releases the
 * native client.
 */
using System;

namespace Archiving
{
/// <summary>
/// Every public member is virtual, so a subclass can replace any single forwarding call. The
/// wrapper keeps two pieces of state, the native client and the listener, and both are set in the
/// two-argument constructor that the other constructors chain to.
/// </summary>
internal class ClientWrapper : ClientBase3, ISecureClient, IDisposable
{
  /// <summary>
  /// Chains with a null listener, so every Raise method below does nothing for instances built this
  /// way.
  /// </summary>
  public ClientWrapper() : this((IEventListener2) null)
  {
  }

  /// <summary>
  /// Passes a null owner on to the main constructor, which then uses the wrapper itself as the
  /// owner handed to NativeClient.
  /// </summary>
  public ClientWrapper(IEventListener2 listener) : this(listener, null)
  {
  }
  /// <summary>
  /// The only native object. It is created in the constructor and set back to null by Dispose. The
  /// getters and setters dereference it without a null check, so calling them after Dispose throws
  /// NullReferenceException.
  /// </summary>
  private NativeClient nativeClient = null;
  /// <summary>
  /// Assigned only in the constructor and allowed to be null. Each Raise method tests it before
  /// forwarding, so no event goes anywhere while it is null.
  /// </summary>
  private IEventListener2 eventListener = null;
  /// <summary>
  /// Does all the setup: it stores the listener first, then creates and configures the native
  /// client. The other two constructors end up here.
  /// </summary>
  public ClientWrapper(IEventListener2 listener, object owner)
  {
    eventListener = listener;
    // An EdiException from the NativeClient constructor or from any of the four starting writes is
    // caught and dropped, so construction returns normally. If the NativeClient constructor itself
    // threw, nativeClient stays null; if one of the writes threw, the writes after it are not
    // applied.
    try
    {
      // The wrapper is always the first argument, and it is also the second when owner is null.
      // For example, new ClientWrapper(listener) ends up calling new NativeClient(this, this).
      nativeClient = new NativeClient(this, owner == null ? this : owner);
      // Starting values go through the same native calls the later setters use: ddz as in
      // SetLogLevel, dWm as in SetOptionComment2, su as in SetProxyModeCode (where 0 is the code
      // GetProxyMode names "AUTOMATIC"), and ddE as in SetTimeoutValue, which receives 60 here.
      nativeClient.ddz(0);
      nativeClient.dWm("");
      nativeClient.su(0);
      nativeClient.ddE(60);
    }
    catch (EdiException)
    {
    }
  }
  /// <summary>
  /// Repeat calls do nothing: the first call disposes the native client and nulls the field, and
  /// later calls see null and skip. The listener is not cleared, so Raise methods keep forwarding
  /// after Dispose.
  /// </summary>
  public void Dispose()
  {
    var isDisposed = nativeClient == null;
    if (!isDisposed)
    {
      nativeClient.Dispose();
      nativeClient = null;
    }
  }

  /// <summary>
  /// Returns the raw native code with no mapping and no try block, so any exception from dRB
  /// reaches the caller unchanged rather than as ClientException. GetAuthMechanism turns this
  /// number into a name.
  /// </summary>
  public virtual int GetAuthMechanismCode()
  {
    var result = nativeClient.dRB();
    return result;
  }

  /// <summary>
  /// Maps the code from GetAuthMechanismCode to a name: 0 gives "NONE", 1 "SASLANONYMOUS", 2
  /// "SASLPLAIN" and 3 "SASLEXTERNAL". SetAuthMechanism holds the reverse table, so the two must
  /// change together.
  /// </summary>
  public virtual string GetAuthMechanism()
  {
    try
    {
      var code = GetAuthMechanismCode();
      switch (code)
      {
        case 0:
          return "NONE";
        case 1:
          return "SASLANONYMOUS";
        case 2:
          return "SASLPLAIN";
        case 3:
          return "SASLEXTERNAL";
        default:
          // A code outside the table, such as 4, throws EdiException here. The catch just below
          // rethrows it as a ClientException built from it.
          throw new EdiException("The Enum value '" + code + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Hands any int to the native client with no range check on this side, so codes outside 0 to 3
  /// reach it unchanged. Native failures come back as ClientException.
  /// </summary>
  public virtual void SetAuthMechanismCode(int value)
  {
    try
    {
      nativeClient.y(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Accepts names case-insensitively by upper-casing them before the switch: "SaslPlain" becomes
  /// "SASLPLAIN" and sets code 2. The nested SetAuthMechanismCode call does its own wrapping of
  /// native failures.
  /// </summary>
  public virtual void SetAuthMechanism(string value)
  {
    try
    {
      // The null test has to come before ToUpper, which would otherwise throw
      // NullReferenceException outside the EdiException catch. Because of it, a null name surfaces
      // as ClientException, just like an unknown name.
      if (value == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }

      switch (value.ToUpper())
      {
        case "NONE":
          SetAuthMechanismCode(0);
          break;
        case "SASLANONYMOUS":
          SetAuthMechanismCode(1);
          break;
        case "SASLPLAIN":
          SetAuthMechanismCode(2);
          break;
        case "SASLEXTERNAL":
          SetAuthMechanismCode(3);
          break;
        default:
          throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reads po() straight from nativeClient. GetProxyEnabled2 and SetProxyEnabled go through Uy()
  /// instead, so the two proxy-enabled getters read different native members.
  /// </summary>
  public virtual bool GetProxyEnabled()
  {
    var result = nativeClient.po();
    return result;
  }

  /// <summary>
  /// This class has no matching getter for this value. Native failures come back as
  /// ClientException.
  /// </summary>
  public virtual void SetUseSsl(bool value)
  {
    try
    {
      nativeClient.dWd(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// A plain read from dRi. Like the other parameterless getters it has no try block, so native
  /// exceptions are not wrapped.
  /// </summary>
  public virtual string GetHostName()
  {
    var result = nativeClient.dRi();
    return result;
  }

  /// <summary>
  /// Passes the host string to V as given; null and empty strings are not checked on this side.
  /// </summary>
  public virtual void SetHostName(string value)
  {
    try
    {
      nativeClient.V(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetPortNumber()
  {
    var result = nativeClient.dRC();
    return result;
  }

  /// <summary>
  /// The port goes to M as given, with no range check here; native rejections come back as
  /// ClientException.
  /// </summary>
  public virtual void SetPortNumber(int value)
  {
    try
    {
      nativeClient.M(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Builds a new ResetRequest on each call and passes it to wR. No wrapper state changes, so every
  /// repeated call reaches the native client.
  /// </summary>
  public virtual void Connect()
  {
    try
    {
      nativeClient.wR(new ResetRequest());
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// True when Uy() returns null. The proxy members from GetProxyEnabled2 onward call methods on
  /// that same result without a null check, so this is the test to make before using them.
  /// </summary>
  public virtual bool IsNotConnected()
  {
    try
    {
      return nativeClient.Uy() == null;
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reads M() on the Uy() result, whereas GetProxyEnabled above reads po() on nativeClient itself.
  /// </summary>
  public virtual bool GetProxyEnabled2()
  {
    var result = nativeClient.Uy().M();
    return result;
  }

  public virtual void SetProxyEnabled(bool value)
  {
    try
    {
      nativeClient.Uy().D(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// The raw code comes from K() on the Uy() result, and the setter uses a one-argument K on the
  /// same object, so the argument list alone separates the read from the write.
  /// </summary>
  public virtual int GetProxyTypeCode()
  {
    var result = nativeClient.Uy().K();
    return result;
  }

  /// <summary>
  /// Maps the proxy type code to a name. The table jumps from 3 to 10, so 10 is "SOCKS4A", while
  /// codes 4 to 9 throw EdiException and are rethrown as ClientException.
  /// </summary>
  public virtual string GetProxyType()
  {
    try
    {
      var code = GetProxyTypeCode();
      switch (code)
      {
        case 0:
          return "NONE";
        case 1:
          return "TUNNEL";
        case 2:
          return "SOCKS4";
        case 3:
          return "SOCKS5";
        case 10:
          return "SOCKS4A";
        default:
          throw new EdiException("The Enum value '" + code + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetProxyTypeCode(int value)
  {
    try
    {
      nativeClient.Uy().K(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reverse of GetProxyType, case-insensitive: "socks4a" upper-cases to "SOCKS4A" and sets code
  /// 10, while "socks" matches no case and throws.
  /// </summary>
  public virtual void SetProxyType(string value)
  {
    try
    {
      if (value == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }

      switch (value.ToUpper())
      {
        case "NONE":
          SetProxyTypeCode(0);
          break;
        case "TUNNEL":
          SetProxyTypeCode(1);
          break;
        case "SOCKS4":
          SetProxyTypeCode(2);
          break;
        case "SOCKS5":
          SetProxyTypeCode(3);
          break;
        case "SOCKS4A":
          SetProxyTypeCode(10);
          break;
        default:
          throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// All the proxy credential and address members act on the Uy() result: user name through f and
  /// n, server through L and G, port through t and c, and password through b and I.
  /// </summary>
  public virtual string GetProxyUserName()
  {
    var result = nativeClient.Uy().f();
    return result;
  }

  public virtual void SetProxyUserName(string value)
  {
    try
    {
      nativeClient.Uy().n(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetProxyServer()
  {
    var result = nativeClient.Uy().L();
    return result;
  }

  public virtual void SetProxyServer(string value)
  {
    try
    {
      nativeClient.Uy().G(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetProxyPort()
  {
    var result = nativeClient.Uy().t();
    return result;
  }

  public virtual void SetProxyPort(int value)
  {
    try
    {
      nativeClient.Uy().c(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Returns the stored password string exactly as the object gives it; this method neither masks
  /// nor copies it.
  /// </summary>
  public virtual string GetProxyPassword()
  {
    var result = nativeClient.Uy().b();
    return result;
  }

  public virtual void SetProxyPassword(string value)
  {
    try
    {
      nativeClient.Uy().I(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Calls t() through a NativeBaseClient reference, so the compiler resolves the call against the
  /// members visible on that type rather than on NativeClient. The setter uses O(int) on
  /// nativeClient itself.
  /// </summary>
  public virtual int GetConnectionTimeout()
  {
    var result = ((NativeBaseClient) nativeClient).t();
    return result;
  }

  /// <summary>
  /// O is overloaded on the native client: this int argument selects O(int), SetCatalog passes one
  /// string, and SetStateAllBy passes three strings. Changing an argument's type would therefore
  /// pick a different native call without any error.
  /// </summary>
  public virtual void SetConnectionTimeout(int value)
  {
    try
    {
      nativeClient.O(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Column members look up the element of dRk() at index and cast it to ValueField on every call,
  /// with nothing cached between calls. Whatever the indexer or cast throws for a bad index reaches
  /// the caller unwrapped in the getters.
  /// </summary>
  public virtual long GetColumnInt64(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueLength();
    return result;
  }

  /// <summary>
  /// Each Column setter repeats the lookup and cast inside the try, so an EdiException from either
  /// the lookup or the write comes back as ClientException. Only that exception type is converted.
  /// </summary>
  public virtual void SetColumnInt64(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnText(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueText();
    return result;
  }

  /// <summary>
  /// Writes through SetFormat, while GetColumnText reads ValueText. The Field, Param and Option
  /// Text members use the same two ValueField members.
  /// </summary>
  public virtual void SetColumnText(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetFormat(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnLabel(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ContentType();
    return result;
  }

  /// <summary>
  /// Label reads ContentType but writes through SetText, and the Field, Param and Option Label
  /// members repeat this pairing.
  /// </summary>
  public virtual void SetColumnLabel(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetText(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnNote(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueFormat();
    return result;
  }

  /// <summary>
  /// Note reads ValueFormat and writes through SetEncoding.
  /// </summary>
  public virtual void SetColumnNote(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetEncoding(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetColumnOffset(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueOffset();
    return result;
  }

  public virtual void SetColumnOffset(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetOffset(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetColumnLength(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).PartLength();
    return result;
  }

  /// <summary>
  /// Length reads PartLength but writes through SetTotal, while Int64 uses ValueLength and
  /// SetLength.
  /// </summary>
  public virtual void SetColumnLength(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetTotal(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetColumnEnabled(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).IsPresent();
    return result;
  }

  public virtual void SetColumnEnabled(int index, bool value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetPresent(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetColumnHidden(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).IsCompressed();
    return result;
  }

  public virtual void SetColumnHidden(int index, bool value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetCompressed(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnTitle(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueEncoding();
    return result;
  }

  /// <summary>
  /// Title reads ValueEncoding and writes through SetSource.
  /// </summary>
  public virtual void SetColumnTitle(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetSource(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetColumnPosition(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueCount();
    return result;
  }

  public virtual void SetColumnPosition(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetCount(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Read-only, because no Column setter writes RawContent. GetFieldAlias, GetParamAlias and
  /// GetOptionAlias read the same ValueField member under a different name.
  /// </summary>
  public virtual string GetColumnKind(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).RawContent();
    return result;
  }

  public virtual string GetColumnSubtype(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueAsText();
    return result;
  }

  /// <summary>
  /// Subtype reads ValueAsText and writes through SetLabel, while Tag reads ValueLabel, so the
  /// Label-named members cross between these two pairs.
  /// </summary>
  public virtual void SetColumnSubtype(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetLabel(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetColumnPriority(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).GetStatusCode();
    return result;
  }

  public virtual void SetColumnPriority(int index, int value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetStatusCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnOwner(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueSource();
    return result;
  }

  /// <summary>
  /// Owner reads ValueSource and writes through SetKey, while Category reads ValueKey and Title
  /// writes SetSource, so the Key and Source members are split across three pairs.
  /// </summary>
  public virtual void SetColumnOwner(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetKey(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnGroup(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueUnits();
    return result;
  }

  /// <summary>
  /// Group reads ValueUnits and writes through SetComment. Tag writes SetUnits and Description
  /// reads ValueComment.
  /// </summary>
  public virtual void SetColumnGroup(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetComment(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetColumnLocked(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).CanEdit();
    return result;
  }

  public virtual void SetColumnLocked(int index, bool value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetCanEdit(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnTag(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueLabel();
    return result;
  }

  public virtual void SetColumnTag(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetUnits(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnCategory(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueKey();
    return result;
  }

  /// <summary>
  /// Category reads ValueKey and writes through SetDescription, while Description writes through
  /// SetDescriptor.
  /// </summary>
  public virtual void SetColumnCategory(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetDescription(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetColumnTimeout(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).MaxLength();
    return result;
  }

  public virtual void SetColumnTimeout(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetMaxLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnDescription(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).ValueComment();
    return result;
  }

  public virtual void SetColumnDescription(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetDescriptor(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetColumnComment(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).GetValueAsString();
    return result;
  }

  public virtual void SetColumnComment(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetValueFromString(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Returns the raw ValueField type code with no name mapping. Only GetFieldType and GetOptionType
  /// hold the 0 to 19 name table; there is no Column counterpart.
  /// </summary>
  public virtual int GetColumnFlags(int index)
  {
    var result = ((ValueField) nativeClient.dRk()[index]).GetValueTypeCode();
    return result;
  }

  public virtual void SetColumnFlags(int index, int value)
  {
    try
    {
      ((ValueField) nativeClient.dRk()[index]).SetValueTypeCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Row members look up the element of dRR() at index and cast it to LinkState. They only read,
  /// and none has a setter or a try block, so exceptions reach the caller unchanged.
  /// </summary>
  public virtual long GetRowInt64(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).GetCreditValue();
    return result;
  }

  public virtual string GetRowText(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).GetSessionName();
    return result;
  }

  public virtual long GetRowOffset(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).GetDeliveryCountValue();
    return result;
  }

  public virtual long GetRowTotal(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).GetNextDeliveryId();
    return result;
  }

  public virtual string GetRowName(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).GetLinkNameValue();
    return result;
  }

  public virtual bool GetRowFlag(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).IsReady();
    return result;
  }

  /// <summary>
  /// Returns GetLinkIndex of the LinkState at index.
  /// </summary>
  public virtual int GetRowCount(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).GetLinkIndex();
    return result;
  }

  /// <summary>
  /// Returns GetSenderSettleMode of the LinkState at index.
  /// </summary>
  public virtual int GetRowIndex(int index)
  {
    var result = ((LinkState) nativeClient.dRR()[index]).GetSenderSettleMode();
    return result;
  }

  /// <summary>
  /// Log path pair: pY reads and ddv writes.
  /// </summary>
  public virtual string GetLogPath()
  {
    var result = nativeClient.pY();
    return result;
  }

  public virtual void SetLogPath(string value)
  {
    try
    {
      nativeClient.ddv(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetLogLevel()
  {
    var result = nativeClient.pa();
    return result;
  }

  /// <summary>
  /// Writes through ddz, the same call the constructor makes with 0 before any caller can set a
  /// level.
  /// </summary>
  public virtual void SetLogLevel(int value)
  {
    try
    {
      nativeClient.ddz(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Hands a newly built ValueField to U on each call; the wrapper keeps no reference to it.
  /// </summary>
  public virtual void AddField()
  {
    try
    {
      nativeClient.U(new ValueField());
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// True when dRh() returns null. The Field getters and setters call into that result without
  /// checking, so test this first.
  /// </summary>
  public virtual bool IsFieldNull()
  {
    try
    {
      return nativeClient.dRh() == null;
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Field members mirror the Column ones member for member, using the same ValueField pairs, but
  /// they act on the single ValueField from dRh() instead of an indexed element.
  /// </summary>
  public virtual long GetFieldInt64()
  {
    var result = nativeClient.dRh().ValueLength();
    return result;
  }

  public virtual void SetFieldInt64(long value)
  {
    try
    {
      nativeClient.dRh().SetLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldText()
  {
    var result = nativeClient.dRh().ValueText();
    return result;
  }

  public virtual void SetFieldText(string value)
  {
    try
    {
      nativeClient.dRh().SetFormat(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldLabel()
  {
    var result = nativeClient.dRh().ContentType();
    return result;
  }

  public virtual void SetFieldLabel(string value)
  {
    try
    {
      nativeClient.dRh().SetText(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldNote()
  {
    var result = nativeClient.dRh().ValueFormat();
    return result;
  }

  public virtual void SetFieldNote(string value)
  {
    try
    {
      nativeClient.dRh().SetEncoding(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetFieldOffset()
  {
    var result = nativeClient.dRh().ValueOffset();
    return result;
  }

  public virtual void SetFieldOffset(long value)
  {
    try
    {
      nativeClient.dRh().SetOffset(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetFieldLength()
  {
    var result = nativeClient.dRh().PartLength();
    return result;
  }

  public virtual void SetFieldLength(long value)
  {
    try
    {
      nativeClient.dRh().SetTotal(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetFieldEnabled()
  {
    var result = nativeClient.dRh().IsPresent();
    return result;
  }

  public virtual void SetFieldEnabled(bool value)
  {
    try
    {
      nativeClient.dRh().SetPresent(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetFieldHidden()
  {
    var result = nativeClient.dRh().IsCompressed();
    return result;
  }

  public virtual void SetFieldHidden(bool value)
  {
    try
    {
      nativeClient.dRh().SetCompressed(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldTitle()
  {
    var result = nativeClient.dRh().ValueEncoding();
    return result;
  }

  public virtual void SetFieldTitle(string value)
  {
    try
    {
      nativeClient.dRh().SetSource(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetFieldPosition()
  {
    var result = nativeClient.dRh().ValueCount();
    return result;
  }

  public virtual void SetFieldPosition(long value)
  {
    try
    {
      nativeClient.dRh().SetCount(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Read-only, and it reads RawContent just as GetColumnKind does.
  /// </summary>
  public virtual string GetFieldAlias()
  {
    var result = nativeClient.dRh().RawContent();
    return result;
  }

  public virtual string GetFieldSubtype()
  {
    var result = nativeClient.dRh().ValueAsText();
    return result;
  }

  public virtual void SetFieldSubtype(string value)
  {
    try
    {
      nativeClient.dRh().SetLabel(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetFieldPriority()
  {
    var result = nativeClient.dRh().GetStatusCode();
    return result;
  }

  public virtual void SetFieldPriority(int value)
  {
    try
    {
      nativeClient.dRh().SetStatusCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldOwner()
  {
    var result = nativeClient.dRh().ValueSource();
    return result;
  }

  public virtual void SetFieldOwner(string value)
  {
    try
    {
      nativeClient.dRh().SetKey(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldGroup()
  {
    var result = nativeClient.dRh().ValueUnits();
    return result;
  }

  public virtual void SetFieldGroup(string value)
  {
    try
    {
      nativeClient.dRh().SetComment(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetFieldLocked()
  {
    var result = nativeClient.dRh().CanEdit();
    return result;
  }

  public virtual void SetFieldLocked(bool value)
  {
    try
    {
      nativeClient.dRh().SetCanEdit(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldTag()
  {
    var result = nativeClient.dRh().ValueLabel();
    return result;
  }

  public virtual void SetFieldTag(string value)
  {
    try
    {
      nativeClient.dRh().SetUnits(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldCategory()
  {
    var result = nativeClient.dRh().ValueKey();
    return result;
  }

  public virtual void SetFieldCategory(string value)
  {
    try
    {
      nativeClient.dRh().SetDescription(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetFieldTimeout()
  {
    var result = nativeClient.dRh().MaxLength();
    return result;
  }

  public virtual void SetFieldTimeout(long value)
  {
    try
    {
      nativeClient.dRh().SetMaxLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldDescription()
  {
    var result = nativeClient.dRh().ValueComment();
    return result;
  }

  public virtual void SetFieldDescription(string value)
  {
    try
    {
      nativeClient.dRh().SetDescriptor(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetFieldComment()
  {
    var result = nativeClient.dRh().GetValueAsString();
    return result;
  }

  public virtual void SetFieldComment(string value)
  {
    try
    {
      nativeClient.dRh().SetValueFromString(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Raw type code from GetValueTypeCode; GetFieldType turns it into a name.
  /// </summary>
  public virtual int GetFieldTypeCode()
  {
    var result = nativeClient.dRh().GetValueTypeCode();
    return result;
  }

  /// <summary>
  /// Type codes run from 0 to 19 without gaps: for example, 14 gives "TIMESTAMP" and 19 gives
  /// "JSON", while 20 throws EdiException and is rethrown as ClientException. GetOptionType,
  /// SetFieldType and SetOptionType carry the same table, so all four must change together.
  /// </summary>
  public virtual string GetFieldType()
  {
    try
    {
      var code = GetFieldTypeCode();
      switch (code)
      {
        case 0:
          return "NULL";
        case 1:
          return "BOOLEAN";
        case 2:
          return "UBYTE";
        case 3:
          return "USHORT";
        case 4:
          return "UINT";
        case 5:
          return "ULONG";
        case 6:
          return "BYTE";
        case 7:
          return "SHORT";
        case 8:
          return "INT";
        case 9:
          return "LONG";
        case 10:
          return "FLOAT";
        case 11:
          return "DOUBLE";
        case 12:
          return "DECIMAL";
        case 13:
          return "CHAR";
        case 14:
          return "TIMESTAMP";
        case 15:
          return "UUID";
        case 16:
          return "BINARY";
        case 17:
          return "STRING";
        case 18:
          return "SYMBOL";
        case 19:
          return "JSON";
        default:
          throw new EdiException("The Enum value '" + code + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetFieldTypeCode(int value)
  {
    try
    {
      nativeClient.dRh().SetValueTypeCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reverse of GetFieldType, case-insensitive: "uuid" becomes "UUID" and sets 15. A null or
  /// unknown name raises EdiException, which comes back as ClientException.
  /// </summary>
  public virtual void SetFieldType(string value)
  {
    try
    {
      if (value == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }

      switch (value.ToUpper())
      {
        case "NULL":
          SetFieldTypeCode(0);
          break;
        case "BOOLEAN":
          SetFieldTypeCode(1);
          break;
        case "UBYTE":
          SetFieldTypeCode(2);
          break;
        case "USHORT":
          SetFieldTypeCode(3);
          break;
        case "UINT":
          SetFieldTypeCode(4);
          break;
        case "ULONG":
          SetFieldTypeCode(5);
          break;
        case "BYTE":
          SetFieldTypeCode(6);
          break;
        case "SHORT":
          SetFieldTypeCode(7);
          break;
        case "INT":
          SetFieldTypeCode(8);
          break;
        case "LONG":
          SetFieldTypeCode(9);
          break;
        case "FLOAT":
          SetFieldTypeCode(10);
          break;
        case "DOUBLE":
          SetFieldTypeCode(11);
          break;
        case "DECIMAL":
          SetFieldTypeCode(12);
          break;
        case "CHAR":
          SetFieldTypeCode(13);
          break;
        case "TIMESTAMP":
          SetFieldTypeCode(14);
          break;
        case "UUID":
          SetFieldTypeCode(15);
          break;
        case "BINARY":
          SetFieldTypeCode(16);
          break;
        case "STRING":
          SetFieldTypeCode(17);
          break;
        case "SYMBOL":
          SetFieldTypeCode(18);
          break;
        case "JSON":
          SetFieldTypeCode(19);
          break;
        default:
          throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Param members repeat the Column pattern on the collection from dRu(), with the same ValueField
  /// member pairs and the same lookup and cast on each call.
  /// </summary>
  public virtual long GetParamInt64(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueLength();
    return result;
  }

  /// <summary>
  /// Like the Column setters, the lookup and the write both sit inside the try, so either failing
  /// as EdiException comes back as ClientException.
  /// </summary>
  public virtual void SetParamInt64(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamText(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueText();
    return result;
  }

  public virtual void SetParamText(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetFormat(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamLabel(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ContentType();
    return result;
  }

  public virtual void SetParamLabel(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetText(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamNote(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueFormat();
    return result;
  }

  public virtual void SetParamNote(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetEncoding(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetParamOffset(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueOffset();
    return result;
  }

  public virtual void SetParamOffset(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetOffset(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetParamLength(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).PartLength();
    return result;
  }

  public virtual void SetParamLength(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetTotal(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetParamEnabled(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).IsPresent();
    return result;
  }

  public virtual void SetParamEnabled(int index, bool value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetPresent(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetParamHidden(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).IsCompressed();
    return result;
  }

  public virtual void SetParamHidden(int index, bool value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetCompressed(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamTitle(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueEncoding();
    return result;
  }

  public virtual void SetParamTitle(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetSource(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetParamPosition(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueCount();
    return result;
  }

  public virtual void SetParamPosition(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetCount(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Read-only, reading RawContent like GetColumnKind.
  /// </summary>
  public virtual string GetParamAlias(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).RawContent();
    return result;
  }

  public virtual string GetParamSubtype(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueAsText();
    return result;
  }

  public virtual void SetParamSubtype(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetLabel(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetParamPriority(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).GetStatusCode();
    return result;
  }

  public virtual void SetParamPriority(int index, int value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetStatusCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamOwner(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueSource();
    return result;
  }

  public virtual void SetParamOwner(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetKey(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamGroup(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueUnits();
    return result;
  }

  public virtual void SetParamGroup(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetComment(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetParamLocked(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).CanEdit();
    return result;
  }

  public virtual void SetParamLocked(int index, bool value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetCanEdit(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamTag(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueLabel();
    return result;
  }

  public virtual void SetParamTag(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetUnits(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamCategory(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueKey();
    return result;
  }

  public virtual void SetParamCategory(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetDescription(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetParamTimeout(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).MaxLength();
    return result;
  }

  public virtual void SetParamTimeout(int index, long value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetMaxLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamDescription(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).ValueComment();
    return result;
  }

  public virtual void SetParamDescription(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetDescriptor(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetParamComment(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).GetValueAsString();
    return result;
  }

  public virtual void SetParamComment(int index, string value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetValueFromString(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Returns the raw type code; no Param member maps it to a name.
  /// </summary>
  public virtual int GetParamFlags(int index)
  {
    var result = ((ValueField) nativeClient.dRu()[index]).GetValueTypeCode();
    return result;
  }

  public virtual void SetParamFlags(int index, int value)
  {
    try
    {
      ((ValueField) nativeClient.dRu()[index]).SetValueTypeCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reads dRN with no try block, so exceptions pass through unwrapped.
  /// </summary>
  public virtual string GetServerVersion()
  {
    var result = nativeClient.dRN();
    return result;
  }

  /// <summary>
  /// Uses the O(string) overload, while SetConnectionTimeout uses O(int) on the same object.
  /// </summary>
  public virtual void SetCatalog(string value)
  {
    try
    {
      nativeClient.O(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reads pv directly and, like the other simple getters, leaves exceptions unwrapped.
  /// </summary>
  public virtual bool IsOpen()
  {
    var result = nativeClient.pv();
    return result;
  }

  /// <summary>
  /// True when dRg() returns null. The Option getters and setters dereference that result,
  /// following the Field pattern on dRh().
  /// </summary>
  public virtual bool IsOptionNull()
  {
    try
    {
      return nativeClient.dRg() == null;
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetOptionInt64()
  {
    var result = nativeClient.dRg().ValueLength();
    return result;
  }

  /// <summary>
  /// Option setters write to dRg() inside a try, converting EdiException the same way the Field
  /// setters do.
  /// </summary>
  public virtual void SetOptionInt64(long value)
  {
    try
    {
      nativeClient.dRg().SetLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionText()
  {
    var result = nativeClient.dRg().ValueText();
    return result;
  }

  public virtual void SetOptionText(string value)
  {
    try
    {
      nativeClient.dRg().SetFormat(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionLabel()
  {
    var result = nativeClient.dRg().ContentType();
    return result;
  }

  public virtual void SetOptionLabel(string value)
  {
    try
    {
      nativeClient.dRg().SetText(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionNote()
  {
    var result = nativeClient.dRg().ValueFormat();
    return result;
  }

  public virtual void SetOptionNote(string value)
  {
    try
    {
      nativeClient.dRg().SetEncoding(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetOptionOffset()
  {
    var result = nativeClient.dRg().ValueOffset();
    return result;
  }

  public virtual void SetOptionOffset(long value)
  {
    try
    {
      nativeClient.dRg().SetOffset(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetOptionLength()
  {
    var result = nativeClient.dRg().PartLength();
    return result;
  }

  public virtual void SetOptionLength(long value)
  {
    try
    {
      nativeClient.dRg().SetTotal(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetOptionEnabled()
  {
    var result = nativeClient.dRg().IsPresent();
    return result;
  }

  public virtual void SetOptionEnabled(bool value)
  {
    try
    {
      nativeClient.dRg().SetPresent(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetOptionHidden()
  {
    var result = nativeClient.dRg().IsCompressed();
    return result;
  }

  public virtual void SetOptionHidden(bool value)
  {
    try
    {
      nativeClient.dRg().SetCompressed(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionTitle()
  {
    var result = nativeClient.dRg().ValueEncoding();
    return result;
  }

  public virtual void SetOptionTitle(string value)
  {
    try
    {
      nativeClient.dRg().SetSource(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetOptionPosition()
  {
    var result = nativeClient.dRg().ValueCount();
    return result;
  }

  public virtual void SetOptionPosition(long value)
  {
    try
    {
      nativeClient.dRg().SetCount(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionAlias()
  {
    var result = nativeClient.dRg().RawContent();
    return result;
  }

  public virtual string GetOptionSubtype()
  {
    var result = nativeClient.dRg().ValueAsText();
    return result;
  }

  public virtual void SetOptionSubtype(string value)
  {
    try
    {
      nativeClient.dRg().SetLabel(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetOptionPriority()
  {
    var result = nativeClient.dRg().GetStatusCode();
    return result;
  }

  public virtual void SetOptionPriority(int value)
  {
    try
    {
      nativeClient.dRg().SetStatusCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionOwner()
  {
    var result = nativeClient.dRg().ValueSource();
    return result;
  }

  public virtual void SetOptionOwner(string value)
  {
    try
    {
      nativeClient.dRg().SetKey(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionGroup()
  {
    var result = nativeClient.dRg().ValueUnits();
    return result;
  }

  public virtual void SetOptionGroup(string value)
  {
    try
    {
      nativeClient.dRg().SetComment(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual bool GetOptionLocked()
  {
    var result = nativeClient.dRg().CanEdit();
    return result;
  }

  public virtual void SetOptionLocked(bool value)
  {
    try
    {
      nativeClient.dRg().SetCanEdit(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionTag()
  {
    var result = nativeClient.dRg().ValueLabel();
    return result;
  }

  public virtual void SetOptionTag(string value)
  {
    try
    {
      nativeClient.dRg().SetUnits(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionCategory()
  {
    var result = nativeClient.dRg().ValueKey();
    return result;
  }

  public virtual void SetOptionCategory(string value)
  {
    try
    {
      nativeClient.dRg().SetDescription(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual long GetOptionTimeout()
  {
    var result = nativeClient.dRg().MaxLength();
    return result;
  }

  public virtual void SetOptionTimeout(long value)
  {
    try
    {
      nativeClient.dRg().SetMaxLength(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionDescription()
  {
    var result = nativeClient.dRg().ValueComment();
    return result;
  }

  public virtual void SetOptionDescription(string value)
  {
    try
    {
      nativeClient.dRg().SetDescriptor(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetOptionComment()
  {
    var result = nativeClient.dRg().GetValueAsString();
    return result;
  }

  public virtual void SetOptionComment(string value)
  {
    try
    {
      nativeClient.dRg().SetValueFromString(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// The raw code behind GetOptionType: it returns GetValueTypeCode, the same ValueField member
  /// that the Column and Param Flags members read.
  /// </summary>
  public virtual int GetOptionFlags()
  {
    var result = nativeClient.dRg().GetValueTypeCode();
    return result;
  }

  /// <summary>
  /// Same 0 to 19 table as GetFieldType, fed by GetOptionFlags; for example, 11 yields "DOUBLE".
  /// </summary>
  public virtual string GetOptionType()
  {
    try
    {
      var code = GetOptionFlags();
      switch (code)
      {
        case 0:
          return "NULL";
        case 1:
          return "BOOLEAN";
        case 2:
          return "UBYTE";
        case 3:
          return "USHORT";
        case 4:
          return "UINT";
        case 5:
          return "ULONG";
        case 6:
          return "BYTE";
        case 7:
          return "SHORT";
        case 8:
          return "INT";
        case 9:
          return "LONG";
        case 10:
          return "FLOAT";
        case 11:
          return "DOUBLE";
        case 12:
          return "DECIMAL";
        case 13:
          return "CHAR";
        case 14:
          return "TIMESTAMP";
        case 15:
          return "UUID";
        case 16:
          return "BINARY";
        case 17:
          return "STRING";
        case 18:
          return "SYMBOL";
        case 19:
          return "JSON";
        default:
          throw new EdiException("The Enum value '" + code + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetOptionTypeCode(int value)
  {
    try
    {
      nativeClient.dRg().SetValueTypeCode(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reverse table, case-insensitive: "double" sets 11 through SetOptionTypeCode, which writes
  /// SetValueTypeCode on dRg().
  /// </summary>
  public virtual void SetOptionType(string value)
  {
    try
    {
      if (value == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }

      switch (value.ToUpper())
      {
        case "NULL":
          SetOptionTypeCode(0);
          break;
        case "BOOLEAN":
          SetOptionTypeCode(1);
          break;
        case "UBYTE":
          SetOptionTypeCode(2);
          break;
        case "USHORT":
          SetOptionTypeCode(3);
          break;
        case "UINT":
          SetOptionTypeCode(4);
          break;
        case "ULONG":
          SetOptionTypeCode(5);
          break;
        case "BYTE":
          SetOptionTypeCode(6);
          break;
        case "SHORT":
          SetOptionTypeCode(7);
          break;
        case "INT":
          SetOptionTypeCode(8);
          break;
        case "LONG":
          SetOptionTypeCode(9);
          break;
        case "FLOAT":
          SetOptionTypeCode(10);
          break;
        case "DOUBLE":
          SetOptionTypeCode(11);
          break;
        case "DECIMAL":
          SetOptionTypeCode(12);
          break;
        case "CHAR":
          SetOptionTypeCode(13);
          break;
        case "TIMESTAMP":
          SetOptionTypeCode(14);
          break;
        case "UUID":
          SetOptionTypeCode(15);
          break;
        case "BINARY":
          SetOptionTypeCode(16);
          break;
        case "STRING":
          SetOptionTypeCode(17);
          break;
        case "SYMBOL":
          SetOptionTypeCode(18);
          break;
        case "JSON":
          SetOptionTypeCode(19);
          break;
        default:
          throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reads dRJ on nativeClient itself rather than on dRg(), so this mode does not depend on the
  /// Option ValueField.
  /// </summary>
  public virtual int GetOptionMode()
  {
    var result = nativeClient.dRJ();
    return result;
  }

  /// <summary>
  /// 0 maps to "AUTOMATIC" and 1 to "FETCH"; any other code throws EdiException, which is rethrown
  /// as ClientException.
  /// </summary>
  public virtual string GetOptionModeName()
  {
    try
    {
      var code = GetOptionMode();
      switch (code)
      {
        case 0:
          return "AUTOMATIC";
        case 1:
          return "FETCH";
        default:
          throw new EdiException("The Enum value '" + code + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetOptionModeCode(int value)
  {
    try
    {
      nativeClient.s(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Case-insensitive reverse of GetOptionModeName: "fetch" sets 1 through s.
  /// </summary>
  public virtual void SetOptionMode(string value)
  {
    try
    {
      if (value == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }

      switch (value.ToUpper())
      {
        case "AUTOMATIC":
          SetOptionModeCode(0);
          break;
        case "FETCH":
          SetOptionModeCode(1);
          break;
        default:
          throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Reads pF, while the paired setter writes through dWm, which the constructor also calls while
  /// configuring the client.
  /// </summary>
  public virtual string GetOptionComment2()
  {
    var result = nativeClient.pF();
    return result;
  }

  public virtual void SetOptionComment2(string value)
  {
    try
    {
      nativeClient.dWm(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Count pair: Un reads and wt writes, with no range check on this side.
  /// </summary>
  public virtual int GetOptionCount()
  {
    var result = nativeClient.Un();
    return result;
  }

  public virtual void SetOptionCount(int value)
  {
    try
    {
      nativeClient.wt(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Entry members look up the element of dRE() at index, cast it to Session, and read GetFirstId,
  /// GetLabel or GetLastId. None of them writes or has a try block.
  /// </summary>
  public virtual long GetEntryInt64(int index)
  {
    var result = ((Session) nativeClient.dRE()[index]).GetFirstId();
    return result;
  }

  public virtual string GetEntryText(int index)
  {
    var result = ((Session) nativeClient.dRE()[index]).GetLabel();
    return result;
  }

  public virtual long GetEntryLength(int index)
  {
    var result = ((Session) nativeClient.dRE()[index]).GetLastId();
    return result;
  }

  /// <summary>
  /// Every AddEntry overload builds a KeyMaterial from its arguments and hands it to ddY; they
  /// differ only in which KeyMaterial constructor runs. This one uses the parameterless
  /// constructor.
  /// </summary>
  public virtual void AddEntry()
  {
    try
    {
      nativeClient.ddY(new KeyMaterial());
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddEntryText(string value)
  {
    try
    {
      nativeClient.ddY(new KeyMaterial(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Clones the caller's array before building the KeyMaterial, so editing the original array
  /// afterwards does not change what was passed. A null array is passed through as null.
  /// </summary>
  public virtual void AddEntryBytes(byte[] value)
  {
    try
    {
      nativeClient.ddY(new KeyMaterial(value != null ? (byte[]) value.Clone() : null));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// storeType goes through as a raw int with no name mapping or range check here, and the strings
  /// are passed as given.
  /// </summary>
  public virtual void AddEntryDetail(int storeType, string store, string password, string subject)
  {
    try
    {
      nativeClient.ddY(new KeyMaterial(storeType, store, password, subject));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddEntryFull(int storeType, string store, string password, string subject, string options)
  {
    try
    {
      nativeClient.ddY(new KeyMaterial(storeType, store, password, subject, options));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddEntryBlob(int storeType, string store, string password, byte[] encoded)
  {
    try
    {
      nativeClient.ddY(new KeyMaterial(storeType, store, password, encoded != null ? (byte[]) encoded.Clone() : null));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Here store is a byte array that is cloned before use, whereas in AddEntryDetail it is a
  /// string.
  /// </summary>
  public virtual void AddEntryKeyBlob(int storeType, byte[] store, string password, string subject)
  {
    try
    {
      nativeClient.ddY(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddEntryKeyFull(int storeType, byte[] store, string password, string subject, string options)
  {
    try
    {
      nativeClient.ddY(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject, options));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddEntryBlobPair(int storeType, byte[] store, string password, byte[] encoded)
  {
    try
    {
      // Clones store and encoded separately, each with its own null check, so one can be null
      // while the other is copied.
      nativeClient.ddY(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, encoded != null ? (byte[]) encoded.Clone() : null));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// True when pu() returns null. Every certificate getter and setter below calls into pu() without
  /// checking.
  /// </summary>
  public virtual bool IsCertificateNull()
  {
    try
    {
      return nativeClient.pu() == null;
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// The certificate, private key and public key blocks run in parallel: they make the same member
  /// calls on pu(), UJ() and UM() respectively, so matching members across the three share their
  /// native member names.
  /// </summary>
  public virtual string GetCertificateSubject()
  {
    var result = nativeClient.pu().dWW();
    return result;
  }

  /// <summary>
  /// Returns the array from ddu as it is. Unlike the setters, this method makes no clone.
  /// </summary>
  public virtual byte[] GetCertificateBytes()
  {
    var result = nativeClient.pu().ddu();
    return result;
  }

  /// <summary>
  /// Clones the array before handing it to K, so later edits to the caller's array do not reach
  /// what was passed; null passes through.
  /// </summary>
  public virtual void SetCertificateBytes(byte[] value)
  {
    try
    {
      nativeClient.pu().K(value != null ? (byte[]) value.Clone() : null);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Sends the result of ByteConverter.BQ(data, offset, length) to the same K call as
  /// SetCertificateBytes, without a further clone here.
  /// </summary>
  public virtual void SetCertificateRange(byte[] data, int offset, int length)
  {
    try
    {
      nativeClient.pu().K(ByteConverter.BQ(data, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Sends ByteConverter.sQ(value) to K, so the Bytes, Range and Text setters all write the same
  /// target.
  /// </summary>
  public virtual void SetCertificateText(string value)
  {
    try
    {
      nativeClient.pu().K(ByteConverter.sQ(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetCertificateIssuer()
  {
    var result = nativeClient.pu().dWi();
    return result;
  }

  public virtual string GetCertificateName()
  {
    var result = nativeClient.pu().dWm();
    return result;
  }

  public virtual void SetCertificateName(string value)
  {
    try
    {
      nativeClient.pu().y(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetCertificateSerial()
  {
    var result = nativeClient.pu().dih();
    return result;
  }

  public virtual string GetCertificateThumbprint()
  {
    var result = nativeClient.pu().dik();
    return result;
  }

  public virtual string GetCertificateAlgorithm()
  {
    var result = nativeClient.pu().diR();
    return result;
  }

  public virtual string GetCertificateKeyUsage()
  {
    var result = nativeClient.pu().dWR();
    return result;
  }

  public virtual string GetCertificateValidFrom()
  {
    var result = nativeClient.pu().dWB();
    return result;
  }

  public virtual bool IsCertificateValid()
  {
    var result = nativeClient.pu().dWS();
    return result;
  }

  public virtual string GetCertificateAlias()
  {
    var result = nativeClient.pu().dWl();
    return result;
  }

  public virtual string GetCertificateIssuerName()
  {
    var result = nativeClient.pu().dWN();
    return result;
  }

  public virtual string GetCertificateFriendlyName()
  {
    var result = nativeClient.pu().dWx();
    return result;
  }

  public virtual void SetCertificateFriendlyName(string value)
  {
    try
    {
      nativeClient.pu().j(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetCertificateVersion()
  {
    var result = nativeClient.pu().dWY();
    return result;
  }

  public virtual string GetCertificateContainer()
  {
    var result = nativeClient.pu().dWa();
    return result;
  }

  public virtual string GetCertificatePath()
  {
    var result = nativeClient.pu().dWF();
    return result;
  }

  /// <summary>
  /// Data is a second byte property, read from ddS and written through H, separate from the Bytes
  /// property on ddu and K.
  /// </summary>
  public virtual byte[] GetCertificateData()
  {
    var result = nativeClient.pu().ddS();
    return result;
  }

  public virtual void SetCertificateData(byte[] value)
  {
    try
    {
      nativeClient.pu().H(value != null ? (byte[]) value.Clone() : null);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetCertificateDataRange(byte[] data, int offset, int length)
  {
    try
    {
      nativeClient.pu().H(ByteConverter.BQ(data, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetCertificateDataText(string value)
  {
    try
    {
      nativeClient.pu().H(ByteConverter.sQ(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Password pair on ddB and X, passed as plain strings.
  /// </summary>
  public virtual string GetCertificatePassword()
  {
    var result = nativeClient.pu().ddB();
    return result;
  }

  public virtual void SetCertificatePassword(string value)
  {
    try
    {
      nativeClient.pu().X(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetCertificateStoreCode()
  {
    var result = nativeClient.pu().ddN();
    return result;
  }

  /// <summary>
  /// Maps the store code through StoreTypeName: code 2 gives "PFXFILE" and 99 gives "AUTO". For a
  /// code such as 24 the helper throws EdiException, which this catch rethrows as ClientException.
  /// </summary>
  public virtual string GetCertificateStore()
  {
    try
    {
      var code = GetCertificateStoreCode();
      return StoreTypeName(code);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetCertificateStoreCode(int value)
  {
    try
    {
      nativeClient.pu().n(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// StoreTypeCode first turns the name into a code, so "pemkey_file" becomes 6 and then goes to n.
  /// An unknown or null name throws inside StoreTypeCode and is converted here.
  /// </summary>
  public virtual void SetCertificateStore(string value)
  {
    try
    {
      SetCertificateStoreCode(StoreTypeCode(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Alias2 reads dWh and writes through U, whereas GetCertificateAlias above reads dWl and has no
  /// setter.
  /// </summary>
  public virtual string GetCertificateAlias2()
  {
    var result = nativeClient.pu().dWh();
    return result;
  }

  public virtual void SetCertificateAlias2(string value)
  {
    try
    {
      nativeClient.pu().U(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetCertificateOwner()
  {
    var result = nativeClient.pu().dda();
    return result;
  }

  public virtual string GetCertificateDescription()
  {
    var result = nativeClient.pu().dWo();
    return result;
  }

  public virtual string GetCertificateSignature()
  {
    var result = nativeClient.pu().dWp();
    return result;
  }

  public virtual string GetCertificateFingerprint()
  {
    var result = nativeClient.pu().dWv();
    return result;
  }

  public virtual string GetCertificateExpiry()
  {
    var result = nativeClient.pu().dWz();
    return result;
  }

  /// <summary>
  /// Expiry pair: dWz reads and b writes, both as strings.
  /// </summary>
  public virtual void SetCertificateExpiry(string value)
  {
    try
    {
      nativeClient.pu().b(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Flags pair on dim and nV, as raw ints.
  /// </summary>
  public virtual int GetCertificateFlags()
  {
    var result = nativeClient.pu().dim();
    return result;
  }

  public virtual void SetCertificateFlags(int value)
  {
    try
    {
      nativeClient.pu().nV(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetCertificateNote()
  {
    var result = nativeClient.pu().did();
    return result;
  }

  /// <summary>
  /// The AddKey overloads mirror AddEntry one for one, building the same KeyMaterial variants and
  /// cloning the same arrays, but they pass the result to nativeClient.sQ instead of ddY.
  /// </summary>
  public virtual void AddKey()
  {
    try
    {
      nativeClient.sQ(new KeyMaterial());
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddKeyText(string value)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddKeyBytes(byte[] value)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(value != null ? (byte[]) value.Clone() : null));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddKeyDetail(int storeType, string store, string password, string subject)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(storeType, store, password, subject));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddKeyFull(int storeType, string store, string password, string subject, string options)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(storeType, store, password, subject, options));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddKeyBlob(int storeType, string store, string password, byte[] encoded)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(storeType, store, password, encoded != null ? (byte[]) encoded.Clone() : null));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddKeyBlobText(int storeType, byte[] store, string password, string subject)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Clones store; options and the strings are passed as given.
  /// </summary>
  public virtual void AddKeyBlobFull(int storeType, byte[] store, string password, string subject, string options)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, subject, options));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddKeyBlobPair(int storeType, byte[] store, string password, byte[] encoded)
  {
    try
    {
      nativeClient.sQ(new KeyMaterial(storeType, store != null ? (byte[]) store.Clone() : null, password, encoded != null ? (byte[]) encoded.Clone() : null));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// True when UJ() returns null. The private key block repeats the certificate block's member
  /// calls on UJ().
  /// </summary>
  public virtual bool IsPrivateKeyNull()
  {
    try
    {
      return nativeClient.UJ() == null;
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPrivateKeySubject()
  {
    var result = nativeClient.UJ().dWW();
    return result;
  }

  public virtual byte[] GetPrivateKeyBytes()
  {
    var result = nativeClient.UJ().ddu();
    return result;
  }

  /// <summary>
  /// Clones the array before K, as SetCertificateBytes does.
  /// </summary>
  public virtual void SetPrivateKeyBytes(byte[] value)
  {
    try
    {
      nativeClient.UJ().K(value != null ? (byte[]) value.Clone() : null);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPrivateKeyRange(byte[] data, int offset, int length)
  {
    try
    {
      nativeClient.UJ().K(ByteConverter.BQ(data, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPrivateKeyText(string value)
  {
    try
    {
      nativeClient.UJ().K(ByteConverter.sQ(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPrivateKeyIssuer()
  {
    var result = nativeClient.UJ().dWi();
    return result;
  }

  public virtual string GetPrivateKeyName()
  {
    var result = nativeClient.UJ().dWm();
    return result;
  }

  public virtual void SetPrivateKeyName(string value)
  {
    try
    {
      nativeClient.UJ().y(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPrivateKeySerial()
  {
    var result = nativeClient.UJ().dih();
    return result;
  }

  public virtual string GetPrivateKeyThumbprint()
  {
    var result = nativeClient.UJ().dik();
    return result;
  }

  public virtual string GetPrivateKeyAlgorithm()
  {
    var result = nativeClient.UJ().diR();
    return result;
  }

  /// <summary>
  /// Reads dWR, the same member GetCertificateKeyUsage reads on pu().
  /// </summary>
  public virtual string GetPrivateKeyUsage()
  {
    var result = nativeClient.UJ().dWR();
    return result;
  }

  public virtual string GetPrivateKeyValidFrom()
  {
    var result = nativeClient.UJ().dWB();
    return result;
  }

  public virtual bool IsPrivateKeyValid()
  {
    var result = nativeClient.UJ().dWS();
    return result;
  }

  public virtual string GetPrivateKeyAlias()
  {
    var result = nativeClient.UJ().dWl();
    return result;
  }

  public virtual string GetPrivateKeyIssuerName()
  {
    var result = nativeClient.UJ().dWN();
    return result;
  }

  public virtual string GetPrivateKeyFriendlyName()
  {
    var result = nativeClient.UJ().dWx();
    return result;
  }

  public virtual void SetPrivateKeyFriendlyName(string value)
  {
    try
    {
      nativeClient.UJ().j(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetPrivateKeyVersion()
  {
    var result = nativeClient.UJ().dWY();
    return result;
  }

  public virtual string GetPrivateKeyContainer()
  {
    var result = nativeClient.UJ().dWa();
    return result;
  }

  public virtual string GetPrivateKeyPath()
  {
    var result = nativeClient.UJ().dWF();
    return result;
  }

  public virtual byte[] GetPrivateKeyData()
  {
    var result = nativeClient.UJ().ddS();
    return result;
  }

  public virtual void SetPrivateKeyData(byte[] value)
  {
    try
    {
      nativeClient.UJ().H(value != null ? (byte[]) value.Clone() : null);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Range form for the private key Data property: the BQ result goes to H without a further clone.
  /// </summary>
  public virtual void SetPrivateKeyDataRange(byte[] data, int offset, int length)
  {
    try
    {
      nativeClient.UJ().H(ByteConverter.BQ(data, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPrivateKeyDataText(string value)
  {
    try
    {
      nativeClient.UJ().H(ByteConverter.sQ(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPrivateKeyPassword()
  {
    var result = nativeClient.UJ().ddB();
    return result;
  }

  public virtual void SetPrivateKeyPassword(string value)
  {
    try
    {
      nativeClient.UJ().X(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetPrivateKeyStoreCode()
  {
    var result = nativeClient.UJ().ddN();
    return result;
  }

  /// <summary>
  /// Uses the same StoreTypeName helper as the certificate and public key store getters; 3 gives
  /// "PFXBLOB".
  /// </summary>
  public virtual string GetPrivateKeyStore()
  {
    try
    {
      var code = GetPrivateKeyStoreCode();
      return StoreTypeName(code);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPrivateKeyStoreCode(int value)
  {
    try
    {
      nativeClient.UJ().n(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Converts the name with StoreTypeCode, then writes through n on UJ(); "jksfile" sets 4.
  /// </summary>
  public virtual void SetPrivateKeyStore(string value)
  {
    try
    {
      SetPrivateKeyStoreCode(StoreTypeCode(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPrivateKeyAlias2()
  {
    var result = nativeClient.UJ().dWh();
    return result;
  }

  public virtual void SetPrivateKeyAlias2(string value)
  {
    try
    {
      nativeClient.UJ().U(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPrivateKeyOwner()
  {
    var result = nativeClient.UJ().dda();
    return result;
  }

  public virtual string GetPrivateKeyDescription()
  {
    var result = nativeClient.UJ().dWo();
    return result;
  }

  public virtual string GetPrivateKeySignature()
  {
    var result = nativeClient.UJ().dWp();
    return result;
  }

  public virtual string GetPrivateKeyFingerprint()
  {
    var result = nativeClient.UJ().dWv();
    return result;
  }

  public virtual string GetPrivateKeyExpiry()
  {
    var result = nativeClient.UJ().dWz();
    return result;
  }

  public virtual void SetPrivateKeyExpiry(string value)
  {
    try
    {
      nativeClient.UJ().b(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetPrivateKeyFlags()
  {
    var result = nativeClient.UJ().dim();
    return result;
  }

  public virtual void SetPrivateKeyFlags(int value)
  {
    try
    {
      nativeClient.UJ().nV(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPrivateKeyNote()
  {
    var result = nativeClient.UJ().did();
    return result;
  }

  /// <summary>
  /// Flag pair read by pI and written by sa on nativeClient itself.
  /// </summary>
  public virtual bool IsPublicKeyAllowed()
  {
    var result = nativeClient.pI();
    return result;
  }

  public virtual void SetPublicKeyAllowed(bool value)
  {
    try
    {
      nativeClient.sa(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Raw proxy mode code from Uw on nativeClient; SetProxyModeCode writes it through su, the call
  /// the constructor makes with 0.
  /// </summary>
  public virtual int GetProxyModeCode()
  {
    var result = nativeClient.Uw();
    return result;
  }

  /// <summary>
  /// 0 gives "AUTOMATIC", 1 "PLATFORM" and 2 "INTERNAL"; any other code throws EdiException, which
  /// is rethrown as ClientException.
  /// </summary>
  public virtual string GetProxyMode()
  {
    try
    {
      var code = GetProxyModeCode();
      switch (code)
      {
        case 0:
          return "AUTOMATIC";
        case 1:
          return "PLATFORM";
        case 2:
          return "INTERNAL";
        default:
          throw new EdiException("The Enum value '" + code + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetProxyModeCode(int value)
  {
    try
    {
      nativeClient.su(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Case-insensitive reverse of GetProxyMode: "platform" sets 1.
  /// </summary>
  public virtual void SetProxyMode(string value)
  {
    try
    {
      if (value == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }

      switch (value.ToUpper())
      {
        case "AUTOMATIC":
          SetProxyModeCode(0);
          break;
        case "PLATFORM":
          SetProxyModeCode(1);
          break;
        case "INTERNAL":
          SetProxyModeCode(2);
          break;
        default:
          throw new EdiException("The Enum string value '" + value + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// True when UM() returns null. The public key block repeats the certificate block's calls on
  /// UM().
  /// </summary>
  public virtual bool IsPublicKeyNull()
  {
    try
    {
      return nativeClient.UM() == null;
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPublicKeySubject()
  {
    var result = nativeClient.UM().dWW();
    return result;
  }

  public virtual byte[] GetPublicKeyBytes()
  {
    var result = nativeClient.UM().ddu();
    return result;
  }

  public virtual void SetPublicKeyBytes(byte[] value)
  {
    try
    {
      nativeClient.UM().K(value != null ? (byte[]) value.Clone() : null);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPublicKeyRange(byte[] data, int offset, int length)
  {
    try
    {
      nativeClient.UM().K(ByteConverter.BQ(data, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPublicKeyText(string value)
  {
    try
    {
      nativeClient.UM().K(ByteConverter.sQ(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPublicKeyIssuer()
  {
    var result = nativeClient.UM().dWi();
    return result;
  }

  public virtual string GetPublicKeyName()
  {
    var result = nativeClient.UM().dWm();
    return result;
  }

  public virtual void SetPublicKeyName(string value)
  {
    try
    {
      nativeClient.UM().y(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPublicKeySerial()
  {
    var result = nativeClient.UM().dih();
    return result;
  }

  public virtual string GetPublicKeyThumbprint()
  {
    var result = nativeClient.UM().dik();
    return result;
  }

  public virtual string GetPublicKeyAlgorithm()
  {
    var result = nativeClient.UM().diR();
    return result;
  }

  public virtual string GetPublicKeyUsage()
  {
    var result = nativeClient.UM().dWR();
    return result;
  }

  public virtual string GetPublicKeyValidFrom()
  {
    var result = nativeClient.UM().dWB();
    return result;
  }

  public virtual bool IsPublicKeyValid()
  {
    var result = nativeClient.UM().dWS();
    return result;
  }

  public virtual string GetPublicKeyAlias()
  {
    var result = nativeClient.UM().dWl();
    return result;
  }

  public virtual string GetPublicKeyIssuerName()
  {
    var result = nativeClient.UM().dWN();
    return result;
  }

  public virtual string GetPublicKeyFriendlyName()
  {
    var result = nativeClient.UM().dWx();
    return result;
  }

  public virtual void SetPublicKeyFriendlyName(string value)
  {
    try
    {
      nativeClient.UM().j(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetPublicKeyVersion()
  {
    var result = nativeClient.UM().dWY();
    return result;
  }

  public virtual string GetPublicKeyContainer()
  {
    var result = nativeClient.UM().dWa();
    return result;
  }

  public virtual string GetPublicKeyPath()
  {
    var result = nativeClient.UM().dWF();
    return result;
  }

  public virtual byte[] GetPublicKeyData()
  {
    var result = nativeClient.UM().ddS();
    return result;
  }

  /// <summary>
  /// Writes through the same H call with a cloned array, as SetCertificateData does on pu().
  /// </summary>
  public virtual void SetPublicKeyDataBytes(byte[] value)
  {
    try
    {
      nativeClient.UM().H(value != null ? (byte[]) value.Clone() : null);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPublicKeyDataRange(byte[] data, int offset, int length)
  {
    try
    {
      nativeClient.UM().H(ByteConverter.BQ(data, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Text form: the ByteConverter.sQ result goes to H.
  /// </summary>
  public virtual void SetPublicKeyDataText(string value)
  {
    try
    {
      nativeClient.UM().H(ByteConverter.sQ(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPublicKeyPassword()
  {
    var result = nativeClient.UM().ddB();
    return result;
  }

  public virtual void SetPublicKeyPassword(string value)
  {
    try
    {
      nativeClient.UM().X(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetPublicKeyStoreCode()
  {
    var result = nativeClient.UM().ddN();
    return result;
  }

  public virtual string GetPublicKeyStore()
  {
    try
    {
      var code = GetPublicKeyStoreCode();
      return StoreTypeName(code);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetPublicKeyStoreCode(int value)
  {
    try
    {
      nativeClient.UM().n(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Converts the name with StoreTypeCode, then writes through n on UM(); "auto" sets 99.
  /// </summary>
  public virtual void SetPublicKeyStore(string value)
  {
    try
    {
      SetPublicKeyStoreCode(StoreTypeCode(value));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPublicKeyAlias2()
  {
    var result = nativeClient.UM().dWh();
    return result;
  }

  public virtual void SetPublicKeyAlias2(string value)
  {
    try
    {
      nativeClient.UM().U(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPublicKeyOwner()
  {
    var result = nativeClient.UM().dda();
    return result;
  }

  public virtual string GetPublicKeyDescription()
  {
    var result = nativeClient.UM().dWo();
    return result;
  }

  public virtual string GetPublicKeySignature()
  {
    var result = nativeClient.UM().dWp();
    return result;
  }

  public virtual string GetPublicKeyFingerprint()
  {
    var result = nativeClient.UM().dWv();
    return result;
  }

  public virtual string GetPublicKeyExpiry()
  {
    var result = nativeClient.UM().dWz();
    return result;
  }

  public virtual void SetPublicKeyExpiry(string value)
  {
    try
    {
      nativeClient.UM().b(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual int GetPublicKeyFlags()
  {
    var result = nativeClient.UM().dim();
    return result;
  }

  public virtual void SetPublicKeyFlags(int value)
  {
    try
    {
      nativeClient.UM().nV(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual string GetPublicKeyNote()
  {
    var result = nativeClient.UM().did();
    return result;
  }

  /// <summary>
  /// Reads pd; the setter writes through ddE, which the constructor calls with 60.
  /// </summary>
  public virtual int GetTimeoutValue()
  {
    var result = nativeClient.pd();
    return result;
  }

  public virtual void SetTimeoutValue(int value)
  {
    try
    {
      nativeClient.ddE(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// State name pair: dRQ reads and P writes.
  /// </summary>
  public virtual string GetStateName()
  {
    var result = nativeClient.dRQ();
    return result;
  }

  public virtual void SetStateName(string value)
  {
    try
    {
      nativeClient.P(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetStateValue(string value)
  {
    try
    {
      nativeClient.ib(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetStateText(string value)
  {
    try
    {
      nativeClient.iG(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Unlike the parameterless getters, this one has a try block, so a failure from ddB(string)
  /// arrives as ClientException. The argument-less ddB called on the key objects is a different
  /// member.
  /// </summary>
  public virtual string GetStateDetail(string value)
  {
    try
    {
      return nativeClient.ddB(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Calls pJ with no arguments and changes nothing on the wrapper itself.
  /// </summary>
  public virtual void ResetState()
  {
    try
    {
      nativeClient.pJ();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Passes the string and count to BT as given.
  /// </summary>
  public virtual void SetStateRange(string value, int count)
  {
    try
    {
      nativeClient.BT(value, count);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// SetStateAll and SetStateAllBy take the same three strings in the same order but call j and O
  /// respectively. O with three strings is a different overload from the O(string) that SetCatalog
  /// uses.
  /// </summary>
  public virtual void SetStateAll(string first, string second, string third)
  {
    try
    {
      nativeClient.j(first, second, third);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetStateAllBy(string first, string second, string third)
  {
    try
    {
      nativeClient.O(first, second, third);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void ApplyState(string value)
  {
    try
    {
      nativeClient.ir(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Each operation member below makes one native call and converts EdiException. This wrapper does
  /// not enforce any order among start, pause, resume, stop and commit.
  /// </summary>
  public virtual void StartOperation()
  {
    try
    {
      nativeClient.px();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void StopOperation()
  {
    try
    {
      nativeClient.ph();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetOperationName(string value)
  {
    try
    {
      nativeClient.iO(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void PauseOperation()
  {
    try
    {
      nativeClient.pi();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void ResumeOperation()
  {
    try
    {
      nativeClient.pR();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void CommitOperation()
  {
    try
    {
      nativeClient.dRo();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void SetOperationTarget(string value)
  {
    try
    {
      nativeClient.iy(value);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  /// <summary>
  /// Each Raise method checks eventListener for null and forwards otherwise. Several listener
  /// members share a name (P, N and C), so the argument types passed here choose the overload.
  /// </summary>
  public virtual void RaiseLogEvent(int code, string text)
  {
    if (eventListener != null)
    {
      eventListener.P(code, text);
    }
  }

  /// <summary>
  /// Passing a string first selects the three-argument N, while RaiseDataEvent calls N(int,
  /// string).
  /// </summary>
  public virtual void RaiseErrorEvent(string source, int code, string text)
  {
    if (eventListener != null)
    {
      eventListener.N(source, code, text);
    }
  }

  public virtual void RaiseDataEvent(int code, string text)
  {
    if (eventListener != null)
    {
      eventListener.N(code, text);
    }
  }

  public virtual void RaiseStatusEvent(int code, string text)
  {
    if (eventListener != null)
    {
      eventListener.f(code, text);
    }
  }

  /// <summary>
  /// The argument order is text then code, matching C(string, int); RaiseWarningEvent calls C(int,
  /// string, string) instead.
  /// </summary>
  public virtual void RaiseProgressEvent(string text, int code)
  {
    if (eventListener != null)
    {
      eventListener.C(text, code);
    }
  }

  public virtual void RaiseWarningEvent(int code, string first, string second)
  {
    if (eventListener != null)
    {
      eventListener.C(code, first, second);
    }
  }

  /// <summary>
  /// The values array is handed over as it is, not cloned, so the listener and the caller share it.
  /// </summary>
  public virtual void RaiseDetailEvent(string first, int firstCode, string second, int secondCode, string third, int[] values)
  {
    if (eventListener != null)
    {
      eventListener.v(first, firstCode, second, secondCode, third, values);
    }
  }

  public virtual void RaiseSummaryEvent(string first, int firstCode, string second, int secondCode, string third)
  {
    if (eventListener != null)
    {
      eventListener.Y(first, firstCode, second, secondCode, third);
    }
  }

  public virtual void RaiseTraceEvent(string first, int firstCode, string second, int secondCode, string third, int thirdCode, int fourthCode)
  {
    if (eventListener != null)
    {
      eventListener.R(first, firstCode, second, secondCode, third, thirdCode, fourthCode);
    }
  }

  /// <summary>
  /// data and flags go to O without cloning, unlike the byte setters above.
  /// </summary>
  public virtual void RaiseBlobEvent(byte[] data, string first, string second, string third, bool[] flags)
  {
    if (eventListener != null)
    {
      eventListener.O(data, first, second, third, flags);
    }
  }

  /// <summary>
  /// Single-string form of P; RaiseLogEvent uses P(int, string).
  /// </summary>
  public virtual void RaiseMessageEvent(string text)
  {
    if (eventListener != null)
    {
      eventListener.P(text);
    }
  }

  /// <summary>
  /// Shared by the certificate, private key and public key store getters. Codes 0 to 23 map in
  /// table order (for example, 10 to "SSHPUBLIC_KEY_BLOB" and 13 to "SSHPUBLIC_KEY_FILE"), and 99
  /// maps to "AUTO". Any other code throws EdiException, which each caller rethrows as
  /// ClientException.
  /// </summary>
  private static string StoreTypeName(int code)
  {
    switch (code)
    {
      case 0:
        return "USER";
      case 1:
        return "MACHINE";
      case 2:
        return "PFXFILE";
      case 3:
        return "PFXBLOB";
      case 4:
        return "JKSFILE";
      case 5:
        return "JKSBLOB";
      case 6:
        return "PEMKEY_FILE";
      case 7:
        return "PEMKEY_BLOB";
      case 8:
        return "PUBLIC_KEY_FILE";
      case 9:
        return "PUBLIC_KEY_BLOB";
      case 10:
        return "SSHPUBLIC_KEY_BLOB";
      case 11:
        return "P7BFILE";
      case 12:
        return "P7BBLOB";
      case 13:
        return "SSHPUBLIC_KEY_FILE";
      case 14:
        return "PPKFILE";
      case 15:
        return "PPKBLOB";
      case 16:
        return "XMLFILE";
      case 17:
        return "XMLBLOB";
      case 18:
        return "JWKFILE";
      case 19:
        return "JWKBLOB";
      case 20:
        return "SECURITY_KEY";
      case 21:
        return "BCFKSFILE";
      case 22:
        return "BCFKSBLOB";
      case 23:
        return "PKCS11";
      case 99:
        return "AUTO";
      default:
        throw new EdiException("The Enum value '" + code + "' is invalid.");
    }
  }

  /// <summary>
  /// Inverse of StoreTypeName, and both tables must stay in step so that a name read back converts
  /// to the same code. Upper-casing lets "PfxBlob" match "PFXBLOB" and return 3.
  /// </summary>
  private static int StoreTypeCode(string value)
  {
    // Checked before ToUpper, so a null name yields EdiException, which the callers convert to
    // ClientException, instead of NullReferenceException.
    if (value == null)
    {
      throw new EdiException("The Enum string value can't be null.");
    }

    switch (value.ToUpper())
    {
      case "USER":
        return 0;
      case "MACHINE":
        return 1;
      case "PFXFILE":
        return 2;
      case "PFXBLOB":
        return 3;
      case "JKSFILE":
        return 4;
      case "JKSBLOB":
        return 5;
      case "PEMKEY_FILE":
        return 6;
      case "PEMKEY_BLOB":
        return 7;
      case "PUBLIC_KEY_FILE":
        return 8;
      case "PUBLIC_KEY_BLOB":
        return 9;
      case "SSHPUBLIC_KEY_BLOB":
        return 10;
      case "P7BFILE":
        return 11;
      case "P7BBLOB":
        return 12;
      case "SSHPUBLIC_KEY_FILE":
        return 13;
      case "PPKFILE":
        return 14;
      case "PPKBLOB":
        return 15;
      case "XMLFILE":
        return 16;
      case "XMLBLOB":
        return 17;
      case "JWKFILE":
        return 18;
      case "JWKBLOB":
        return 19;
      case "SECURITY_KEY":
        return 20;
      case "BCFKSFILE":
        return 21;
      case "BCFKSBLOB":
        return 22;
      case "PKCS11":
        return 23;
      case "AUTO":
        return 99;
      default:
        throw new EdiException("The Enum string value '" + value + "' is invalid.");
    }
  }
}
}
