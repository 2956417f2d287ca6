/*
 * Wraps a CipherEngine as a settings-and-operations object. Property getters read straight from
 * the engine. Setters and operations forward to the engine and rethrow any EdiException as a
 * ClientException. Algorithm, mode and padding are integer codes that can also be read or set by
 * name: the name methods translate between text and code and then go through the int overloads.
 * The constructor fills the engine with defaults, Dispose releases it and leaves the field null,
 * and the two Notify methods pass events to the CipherListener given at construction, if there is
 * one.
 */
using Archiving;
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Archiving
{
  /// <summary>
  ///  Encryption Component.
  /// </summary>
  internal class CipherOptions : CipherBase, ICipherOptions, System.IDisposable
  {

    public CipherOptions() : this((CipherListener)null) {
    }

    public CipherOptions(CipherListener clientHandler)
      : this(clientHandler, null)
    {

    }
    /// <summary>
    /// Created once in the constructor and cleared by Dispose. Every member below dereferences it
    /// without a null check.
    /// </summary>
    private CipherEngine engine = null;

    /// <summary>
    /// Target of NotifyChanged and NotifyProgress. It is null when the parameterless constructor is
    /// used, and then both Notify methods do nothing.
    /// </summary>
    private CipherListener listener = null;

    ///<summary>
    ///Encryption Component.
    ///</summary>  
    public CipherOptions(CipherListener clientHandler, object obj)
    {
      listener = clientHandler;
      try
      {
        // The engine receives this instance and an owner object. When obj is null, this instance
        // serves as the owner as well.
        this.engine = new CipherEngine(this, obj == null ? this : obj);
        // Defaults are code 0 for algorithm, mode and padding, which the name tables below read as
        // XXTEA, CBC and PKCS7. Key, IV, salt, tag and nonce start empty, and both boolean
        // settings start false.
        this.engine.SetAlgorithm(0);
        this.engine.SetMode(0);
        this.engine.SetKey("");
        this.engine.SetKeyBytes(new byte[0]);
        this.engine.SetIv(new byte[0]);
        this.engine.SetSalt(new byte[0]);
        this.engine.SetTag("");
        this.engine.SetNonce("");
        this.engine.SetPadded(false);
        this.engine.SetPadding(0);
        this.engine.SetFlag(false);
      }
      catch (EdiException e)
      {
      }
    }

    public void Dispose()
    {
      // Setting the field to null after disposal makes a repeated Dispose call do nothing.
      if (this.engine != null)
      {
        this.engine.Dispose();
        this.engine = null;
      }
    }

    /// <summary>
    /// Plain getters like this one have no try/catch, so anything the engine throws reaches the
    /// caller unchanged rather than as a ClientException.
    /// </summary>
    public virtual int GetAlgorithm()
    {
      int value = this.engine.GetAlgorithm();
      return value;
    }

    /// <summary>
    /// Translates the engine's algorithm code into text: 0 gives XXTEA, 1 gives XTEA and 2 gives
    /// TEA.
    /// </summary>
    public virtual System.String GetAlgorithmName()
    {
      int value;
      System.String result;
      try
      {
        value = this.GetAlgorithm();
        {
          switch (value)
          {
            case 0: result = "XXTEA"; break;
            case 1: result = "XTEA"; break;
            case 2: result = "TEA"; break;
            // Any other stored code, for example 3, raises an EdiException here, which the catch
            // below turns into a ClientException.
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

    /// <summary>
    /// This method does not range-check the code; it goes to the engine exactly as given.
    /// </summary>
    public virtual void SetAlgorithm(int value)
    {
      try
      {
        this.engine.SetAlgorithm(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Matching ignores case because the text is upper-cased first. For example, "xtea" becomes
    /// "XTEA" and sets code 1 through the int overload, which performs the engine call.
    /// </summary>
    public virtual void SetAlgorithm(System.String value)
    {
      try
      {
        // A null name is reported the same way as an unknown one: as an EdiException that leaves
        // this method wrapped in a ClientException.
        if (value == null)
        {
          throw new EdiException((System.String)"The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "XXTEA": this.SetAlgorithm(0); break;
          case "XTEA": this.SetAlgorithm(1); break;
          case "TEA": this.SetAlgorithm(2); break;
          default: throw new EdiException((System.String)("The Enum string value '" + value + "' is invalid."));
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual int GetMode()
    {
      int value = this.engine.GetMode();
      return value;
    }

    /// <summary>
    /// Mode codes run 0 to 5 and then 7. A stored value of 6, like any value outside that list,
    /// reaches the default branch and throws.
    /// </summary>
    public virtual System.String GetModeName()
    {
      int value;
      System.String result;
      try
      {
        value = this.GetMode();
        {
          switch (value)
          {
            case 0: result = "CBC"; break;
            case 1: result = "ECB"; break;
            case 2: result = "OFB"; break;
            case 3: result = "CFB"; break;
            case 4: result = "CTS"; break;
            case 5: result = "8OFB"; break;
            case 7: result = "8CFB"; break;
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

    public virtual void SetMode(int value)
    {
      try
      {
        this.engine.SetMode(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Accepts the same seven names GetModeName returns, in any case. For example, "8cfb" maps to
    /// code 7 and "cts" to code 4.
    /// </summary>
    public virtual void SetMode(System.String value)
    {
      try
      {
        if (value == null)
        {
          throw new EdiException((System.String)"The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "CBC": this.SetMode(0); break;
          case "ECB": this.SetMode(1); break;
          case "OFB": this.SetMode(2); break;
          case "CFB": this.SetMode(3); break;
          case "CTS": this.SetMode(4); break;
          case "8OFB": this.SetMode(5); break;
          case "8CFB": this.SetMode(7); break;
          default: throw new EdiException((System.String)("The Enum string value '" + value + "' is invalid."));
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Returns the text key. The byte form of the key is read separately through GetKeyBytes.
    /// </summary>
    public virtual System.String GetKey()
    {
      System.String value = this.engine.GetKey();
      return value;
    }

    public virtual void SetKey(System.String value)
    {
      try
      {
        this.engine.SetKey(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual byte[] GetKeyBytes()
    {
      byte[] value = this.engine.GetKeyBytes();
      return value;
    }

    public virtual void SetKeyBytes(byte[] value)
    {
      try
      {
        this.engine.SetKeyBytes(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Stores as the key the array that ByteConverter.CopyRange returns for value, start and count.
    /// Any handling of bad offsets is left to CopyRange.
    /// </summary>
    public virtual void SetKeyRange(byte[] value, int start, int count)
    {
      try
      {
        this.engine.SetKeyBytes(ByteConverter.CopyRange(value, start, count));
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// The text becomes bytes through TextCodec2 using the engine's charset as it stands at call
    /// time. Changing the charset later does not re-encode a key already set.
    /// </summary>
    public virtual void SetKeyEncoded(System.String value)
    {
      try
      {
        this.engine.SetKeyBytes(TextCodec2.Encode(value, this.engine.GetCharset()));
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual byte[] GetIv()
    {
      byte[] value = this.engine.GetIv();
      return value;
    }

    public virtual void SetIv(byte[] value)
    {
      try
      {
        this.engine.SetIv(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void SetIvRange(byte[] value, int start, int count)
    {
      try
      {
        this.engine.SetIv(ByteConverter.CopyRange(value, start, count));
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Follows the same encoding path as SetKeyEncoded but stores the resulting bytes as the IV.
    /// </summary>
    public virtual void SetIvText(System.String value)
    {
      try
      {
        this.engine.SetIv(TextCodec2.Encode(value, this.engine.GetCharset()));
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual byte[] GetSalt()
    {
      byte[] value = this.engine.GetSalt();
      return value;
    }

    public virtual void SetSalt(byte[] value)
    {
      try
      {
        this.engine.SetSalt(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void SetSaltRange(byte[] value, int start, int count)
    {
      try
      {
        this.engine.SetSalt(ByteConverter.CopyRange(value, start, count));
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Follows the same encoding path as SetKeyEncoded but stores the resulting bytes as the salt.
    /// </summary>
    public virtual void SetSaltText(System.String value)
    {
      try
      {
        this.engine.SetSalt(TextCodec2.Encode(value, this.engine.GetCharset()));
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String GetTag()
    {
      System.String value = this.engine.GetTag();
      return value;
    }

    public virtual void SetTag(System.String value)
    {
      try
      {
        this.engine.SetTag(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual System.String GetNonce()
    {
      System.String value = this.engine.GetNonce();
      return value;
    }

    public virtual void SetNonce(System.String value)
    {
      try
      {
        this.engine.SetNonce(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// This class has no setter for this value; it comes only from the engine.
    /// </summary>
    public virtual byte[] GetData()
    {
      byte[] value = this.engine.GetData();
      return value;
    }

    public virtual bool IsPadded()
    {
      bool value = this.engine.IsPadded();
      return value;
    }

    public virtual void SetPadded(bool value)
    {
      try
      {
        this.engine.SetPadded(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Reads the engine's padding code. The name table below maps 0 to PKCS7, 1 to ZEROS, 2 to
    /// NONE, 3 to ANSIX923 and 4 to ISO10126.
    /// </summary>
    public virtual int GetPaddingMode()
    {
      int value = this.engine.GetPadding();
      return value;
    }

    public virtual System.String GetPaddingName()
    {
      int value;
      System.String result;
      try
      {
        value = this.GetPaddingMode();
        {
          switch (value)
          {
            case 0: result = "PKCS7"; break;
            case 1: result = "ZEROS"; break;
            case 2: result = "NONE"; break;
            case 3: result = "ANSIX923"; break;
            case 4: result = "ISO10126"; break;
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

    public virtual void SetPadding(int value)
    {
      try
      {
        this.engine.SetPadding(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Text is matched in any case. For example, "none" sets code 2 and "iso10126" sets code 4;
    /// null or any other text ends in a ClientException.
    /// </summary>
    public virtual void SetPadding(System.String value)
    {
      try
      {
        if (value == null)
        {
          throw new EdiException((System.String)"The Enum string value can't be null.");
        }
        switch (value.ToUpper())
        {
          case "PKCS7": this.SetPadding(0); break;
          case "ZEROS": this.SetPadding(1); break;
          case "NONE": this.SetPadding(2); break;
          case "ANSIX923": this.SetPadding(3); break;
          case "ISO10126": this.SetPadding(4); break;
          default: throw new EdiException((System.String)("The Enum string value '" + value + "' is invalid."));
        }
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual bool GetFlag()
    {
      bool value = this.engine.GetFlag();
      return value;
    }

    public virtual void SetFlag(bool value)
    {
      try
      {
        this.engine.SetFlag(value);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Passes the key to the engine's Config and returns its answer, wrapping any EdiException.
    /// </summary>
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
    /// Initialize, Encrypt, Complete, Decrypt and Restart each forward one to one to the engine.
    /// This class imposes no order among them.
    /// </summary>
    public virtual void Initialize()
    {
      try
      {
        this.engine.Initialize();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Returns the engine's result array directly. The boolean flag is passed on unchanged.
    /// </summary>
    public virtual byte[] Encrypt(byte[] passwordBytes, bool hasOutputIV)
    {
      try
      {
        return this.engine.Encrypt(passwordBytes, hasOutputIV);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void Complete()
    {
      try
      {
        this.engine.Complete();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual byte[] Decrypt(byte[] cipherTextBytes, bool hasInputIV)
    {
      try
      {
        return this.engine.Decrypt(cipherTextBytes, hasInputIV);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void Restart()
    {
      try
      {
        this.engine.Restart();
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void EncryptStream(System.IO.Stream passwordStream)
    {
      try
      {
        // The Stream is cast to NativeStream. Any other stream type fails the cast with
        // InvalidCastException, which the EdiException catch does not wrap.
        this.engine.EncryptStream((NativeStream)passwordStream);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    public virtual void DecryptStream(System.IO.Stream passwordStream)
    {
      try
      {
        // Uses the same NativeStream cast as EncryptStream, so the same rule applies to the stream
        // type.
        this.engine.DecryptStream((NativeStream)passwordStream);
      }
      catch (EdiException e)
      {
        throw new ClientException(e);
      }
    }

    /// <summary>
    /// Relays to the listener given at construction. Without a listener the notification is
    /// silently dropped.
    /// </summary>
    public virtual void NotifyChanged(int id, System.String error)
    {
      if (listener != null)
      {
        listener.OnChanged(id, error);
      }
    }

    /// <summary>
    /// Relays the id and value unchanged under the same null-listener rule as NotifyChanged.
    /// </summary>
    public virtual void NotifyProgress(long id, int param)
    {
      if (listener != null)
      {
        listener.OnProgress(id, param);
      }
    }
  }
}
