/*
 * Wraps a DigestEngine behind getters, setters and actions. Each getter reads one engine value
 * directly. Each setter or action forwards to one engine call and rethrows any EdiException as a
 * ClientException. The two Report methods pass calls on to an optional IDigestListener. The engine
 * receives this wrapper, and an owner object or the wrapper itself when none is given, at
 * construction. The constructor seeds the algorithm, flag, key and both byte inputs before any
 * caller use. Dispose releases the engine and leaves the field null, so no other member may be
 * called afterward.
 */
using System;

namespace Archiving
{


internal class DigestWrapper :
  DigestBase, System.IDisposable
{
  //Base object
  private DigestEngine engine = null;
  //Optional outbound event sink
  private IDigestListener sink = null;
      
  /// <summary>
  ///Initializes a new instance of the DigestWrapper object.
  /// </summary>
  public DigestWrapper() : this(null) { }
  /// <summary>
  ///Initializes a new instance of the DigestWrapper object.
  ///'listener' is an optional outbound event sink
  /// </summary>
  public DigestWrapper(IDigestListener listener):this (listener, null) { }
	/// <summary>
    ///Initializes a new instance of the DigestWrapper object.
    ///'listener' is an optional outbound event sink.
    ///'owner' is an optional subclass.
    /// </summary>
    public DigestWrapper(IDigestListener listener, object owner)
  {
    sink = listener;
    try
    {
      // When owner is null the wrapper passes itself twice, so the engine always gets a non-null
      // second argument.
      this.engine = new DigestEngine(this, owner == null ? this : owner);
      // Seeds defaults in order: G(2) is what SetAlgorithm("SHA256") also passes, then the flag,
      // an empty key and empty arrays for the j and b inputs. An EdiException from any step ends
      // setup silently and skips the remaining steps.
      this.engine.G(2);
      this.engine.K(true);
      this.engine.M("");
      this.engine.j(new byte[0]);
      this.engine.b(new byte[0]);
    }
    catch (EdiException)
    {
    }
  }

  /// <summary>
  ///Releases all resources consumed by this DigestWrapper.
  /// </summary>
  public void Dispose()
  {
    // Setting the field to null makes a second Dispose do nothing. Every other member dereferences
    // the engine without a null check, so calling them after Dispose throws
    // NullReferenceException.
    if(this.engine != null)
    {
      this.engine.Dispose();
      this.engine = null;
    }
  }

  /// <summary>
  ///Returns the hash algorithm to use
  /// </summary>
  public virtual int GetAlgorithmId()
  {
    // Reads the numeric code straight from the engine with no range check; GetAlgorithmName is the
    // member that rejects unknown codes.
    int algorithm = this.engine.dRm();
    return algorithm;
  }
  /// <summary>
  ///Returns a string value for property Algorithm.
  /// </summary>
  public virtual System.String GetAlgorithmName()
  {
    int algorithm;
    string name;
    try
    {
      // Codes 0 through 22 map to names in the same order SetAlgorithm(string) assigns them; for
      // example, 13 yields HMACSHA256. Any other value raises EdiException, which the catch below
      // turns into ClientException.
      algorithm = GetAlgorithmId();
      int value = algorithm;
      switch (value)
      {
        case 0:
          name = "SHA1";
          break;
        case 1:
          name = "SHA224";
          break;
        case 2:
          name = "SHA256";
          break;
        case 3:
          name = "SHA384";
          break;
        case 4:
          name = "SHA512";
          break;
        case 5:
          name = "MD2";
          break;
        case 6:
          name = "MD4";
          break;
        case 7:
          name = "MD5";
          break;
        case 8:
          name = "RIPEMD160";
          break;
        case 9:
          name = "MD5SHA1";
          break;
        case 10:
          name = "HMACMD5";
          break;
        case 11:
          name = "HMACSHA1";
          break;
        case 12:
          name = "HMACSHA224";
          break;
        case 13:
          name = "HMACSHA256";
          break;
        case 14:
          name = "HMACSHA384";
          break;
        case 15:
          name = "HMACSHA512";
          break;
        case 16:
          name = "HMACRIPEMD160";
          break;
        case 17:
          name = "SHA3_224";
          break;
        case 18:
          name = "SHA3_256";
          break;
        case 19:
          name = "SHA3_384";
          break;
        case 20:
          name = "SHA3_512";
          break;
        case 21:
          name = "SHA512_224";
          break;
        case 22:
          name = "SHA512_256";
          break;
        default:
          throw new EdiException("The Enum value '" + algorithm + "' is invalid.");
      }
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
    return name;
  }
  /// <summary>
  ///Sets the hash algorithm as an integer value to use
  ///0 - SHA1
  ///1 - SHA224
  ///2 - SHA256
  ///3 - SHA384
  ///4 - SHA512
  ///5 - MD2
  ///6 - MD4
  ///7 - MD5
  ///8 - RIPEMD160
  ///9 - MD5SHA1
  ///10 - HMACMD5
  ///11 - HMACSHA1
  ///12 - HMACSHA224
  ///13 - HMACSHA256
  ///14 - HMACSHA384
  ///15 - HMACSHA512
  ///16 - HMACRIPEMD160
  ///17 - SHA3_224
  ///18 - SHA3_256
  ///19 - SHA3_384
  ///20 - SHA3_512
  ///21 - SHA512_224
  ///22 - SHA512_256
  /// </summary>
  public virtual void SetAlgorithm(int algorithm)
  {
    try
    {
      // Forwards the code unchecked: this wrapper does not reject values outside 0 to 22, so G
      // decides what an out-of-range code does. An EdiException from it is rethrown as
      // ClientException.
      this.engine.G(algorithm);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
  /// <summary>
  ///Sets the hash algorithm to use
  ///SHA1 - SHA1
  ///SHA224 - SHA224
  ///SHA256 - SHA256
  ///SHA384 - SHA384
  ///SHA512 - SHA512
  ///MD2 - MD2
  ///MD4 - MD4
  ///MD5 - MD5
  ///RIPEMD160 - RIPEMD160
  ///MD5SHA1 - MD5SHA1
  ///HMACMD5 - HMACMD5
  ///HMACSHA1 - HMACSHA1
  ///HMACSHA224 - HMACSHA224
  ///HMACSHA256 - HMACSHA256
  ///HMACSHA384 - HMACSHA384
  ///HMACSHA512 - HMACSHA512
  ///HMACRIPEMD160 - HMACRIPEMD160
  ///SHA3_224 - SHA3_224
  ///SHA3_256 - SHA3_256
  ///SHA3_384 - SHA3_384
  ///SHA3_512 - SHA3_512
  ///SHA512_224 - SHA512_224
  ///SHA512_256 - SHA512_256
  /// </summary>
  public virtual void SetAlgorithm(string algorithm)
  {
    try
    {
      // A null name is raised as an EdiException so that it takes the same ClientException path as
      // an unknown name.
      if (algorithm == null)
      {
        throw new EdiException("The Enum string value can't be null.");
      }
      // ToUpper uses the current culture and makes matching case-insensitive: "hmacsha1" becomes
      // "HMACSHA1" and calls SetAlgorithm(11).
      string upper = algorithm.ToUpper();
      if(upper == "SHA1")
      {
        SetAlgorithm(0);
        return;
      }
      if(upper == "SHA224")
      {
        SetAlgorithm(1);
        return;
      }
      if(upper == "SHA256")
      {
        SetAlgorithm(2);
        return;
      }
      if(upper == "SHA384")
      {
        SetAlgorithm(3);
        return;
      }
      if(upper == "SHA512")
      {
        SetAlgorithm(4);
        return;
      }
      if(upper == "MD2")
      {
        SetAlgorithm(5);
        return;
      }
      if(upper == "MD4")
      {
        SetAlgorithm(6);
        return;
      }
      if(upper == "MD5")
      {
        SetAlgorithm(7);
        return;
      }
      if(upper == "RIPEMD160")
      {
        SetAlgorithm(8);
        return;
      }
      if(upper == "MD5SHA1")
      {
        SetAlgorithm(9);
        return;
      }
      if(upper == "HMACMD5")
      {
        SetAlgorithm(10);
        return;
      }
      if(upper == "HMACSHA1")
      {
        SetAlgorithm(11);
        return;
      }
      if(upper == "HMACSHA224")
      {
        SetAlgorithm(12);
        return;
      }
      if(upper == "HMACSHA256")
      {
        SetAlgorithm(13);
        return;
      }
      if(upper == "HMACSHA384")
      {
        SetAlgorithm(14);
        return;
      }
      if(upper == "HMACSHA512")
      {
        SetAlgorithm(15);
        return;
      }
      if(upper == "HMACRIPEMD160")
      {
        SetAlgorithm(16);
        return;
      }
      if(upper == "SHA3_224")
      {
        SetAlgorithm(17);
        return;
      }
      if(upper == "SHA3_256")
      {
        SetAlgorithm(18);
        return;
      }
      if(upper == "SHA3_384")
      {
        SetAlgorithm(19);
        return;
      }
      if(upper == "SHA3_512")
      {
        SetAlgorithm(20);
        return;
      }
      if(upper == "SHA512_224")
      {
        SetAlgorithm(21);
        return;
      }
      if(upper == "SHA512_256")
      {
        SetAlgorithm(22);
        return;
      }
      // Reached only when no name matched; the message quotes the caller's original string, not
      // the upper-cased one.
      throw new EdiException("The Enum string value '" + algorithm + "' is invalid.");
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual bool GetFlag()
  {
    // GetFlag reads dRW while SetFlag writes through K; the constructor's K(true) supplies the
    // starting value.
    bool flag = this.engine.dRW();
    return flag;
  }
    
  public virtual void SetFlag(bool flag)
  {
    try
    {
      this.engine.K(flag);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual byte[] GetDigest()
  {
    // GetDigest, GetPreamble and GetResult read dkz, dkp and dRd with no exception translation, so
    // anything those calls throw reaches the caller unchanged.
    byte[] digest = this.engine.dkz();
    return digest;
  }
    
  public virtual System.String GetKey()
  {
    string key = this.engine.dkv();
    return key;
  }
    
  public virtual void SetKey(string key)
  {
    try
    {
      // The constructor sets the key to an empty string through this same M call.
      this.engine.M(key);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual byte[] GetPreamble()
  {
    byte[] preamble = this.engine.dkp();
    return preamble;
  }
    
  public virtual void PutBytes(byte[] data)
  {
    try
    {
      // PutBytes, PutBytesRange and PutText all feed the engine's j input. The range and text
      // forms first pass their arguments through ByteConverter.BQ, or through TextCodec2.V
      // together with the engine's ov() value.
      this.engine.j(data);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual void PutBytesRange(byte[] buffer, int offset, int length)
  {
    try
    {
      this.engine.j(ByteConverter.BQ(buffer, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void PutText(string text)
  {
    try
    {
      this.engine.j(TextCodec2.V(text, this.engine.ov()));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual byte[] GetResult()
  {
    byte[] result = this.engine.dRd();
    return result;
  }
    
  public virtual void AddBytes(byte[] data)
  {
    try
    {
      // The Add family mirrors the Put family but feeds the engine's b input, which the
      // constructor seeds with an empty array.
      this.engine.b(data);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual void AddBytesRange(byte[] buffer, int offset, int length)
  {
    try
    {
      this.engine.b(ByteConverter.BQ(buffer, offset, length));
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void AddText(string text)
  {
    try
    {
      this.engine.b(TextCodec2.V(text, this.engine.ov()));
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
      this.engine.dRg();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual System.String HashText(string text)
  {
    try
    {
      return this.engine.ddB(text);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual byte[] ComputeHash(byte[] data, bool last)
  {
    try
    {
      // Passes the data and the last flag unchanged to A and returns its array directly.
      return this.engine.A(data, last);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }
    
  public virtual void Reset()
  {
    try
    {
      this.engine.dRh();
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void ReadFrom(System.IO.Stream stream)
  {
    try
    {
      // The explicit cast throws InvalidCastException for any stream that is not a NativeStream.
      // Only EdiException is caught here, so that exception reaches the caller as is; a null
      // stream casts to null and is passed on.
      this.engine.y((NativeStream)stream);
    }
    catch (EdiException ex)
    {
      throw new ClientException(ex);
    }
  }

  public virtual void ReportPosition(int code, System.String message)
  {
    // Without a listener the call is dropped silently; the same rule holds for ReportLength.
    if(sink != null)
    {
      sink.m(code, message);
    }
  }

  public virtual void ReportLength(long length, int percent)
  {
    if(sink != null)
    {
      sink.d(length, percent);
    }
  }
    
}


}
