using System;
using MelmeTro;

namespace dwo240f
{
  /// <summary>
  ///   An abstraction for HTTP transactions.
  /// </summary>
  internal partial class VVD : ICloneable
  {
    private readonly VVg protocol;

    private string        entityName;
    private readonly string        fileName;

    private readonly long          bookmark;
    private readonly long          firstRecord;

    /// <summary>
    ///   Synchronization mode of the transaction.
    /// </summary>
    private tP        mode;

    private readonly bool            usesServicePath;    // whether the URL path is supplied by the service

    /// <summary>
    ///   Constructs a <see cref="VVD"/>.
    /// </summary>
    public VVD(VVg protocol, string name)
      : this(protocol, name, null, tP.Normal, -1, -1, null)
    {
    }

    /// <summary>
    ///   Constructs a <see cref="VVD"/> with custom headers.
    /// </summary>
    public VVD(VVg protocol, string name, JAC headers)
      : this(protocol, name, null, tP.Normal, -1, -1, headers)
    {
    }

    public VVD(VVg protocol, string name, string fileName, bool synchronous)
      : this(protocol, name, fileName, (synchronous ? tP.Synchronous : tP.Asynchronous), -1, -1, null)
    {
    }

    public VVD(VVg protocol, string name, string fileName, bool synchronous, long bookmark)
      : this(protocol, name, fileName, (synchronous ? tP.Synchronous : tP.Asynchronous), bookmark, -1, null)
    {
    }

    public VVD(VVg protocol, string name, string fileName, bool synchronous, long bookmark, long firstRecord)
      : this(protocol, name, fileName, (synchronous ? tP.Synchronous : tP.Asynchronous), bookmark, firstRecord, null)
    {
    }

    private readonly JAC properties = new JAC();

    /// <summary>
    ///   Main constructor for the transaction.
    /// </summary>
    /// <param name="protocol">The storage protocol.</param>
    /// <param name="name">The name of the transaction.</param>
    /// <param name="fileName">The name of the file; taken from the name when empty.</param>
    /// <param name="mode">The synchronization mode.</param>
    /// <param name="bookmark">Bookmark, -1 if not specified.</param>
    /// <param name="firstRecord">The first record, -1 if not specified.</param>
    /// <param name="headers">Any custom headers.</param>
    public VVD(VVg protocol, string name, string fileName, tP mode, long bookmark, long firstRecord, JAC headers)
    {
      this.protocol = protocol;
      entityName     = name;
      usesServicePath = protocol == VVg.PRIVAGIC;

      if (LA.Gh(fileName))
      {
        string[] splitMethodName = LA.M(name, true, IB(), true);

        this.fileName = splitMethodName.Length == 0 ? "" : splitMethodName[splitMethodName.Length - 1];
      }
      else
      {
        this.fileName = fileName;
      }

      this.mode = mode;
      this.bookmark = bookmark;
      this.firstRecord = firstRecord;

      if (headers != null)
      {
        JAN keys = LA.hv(headers);

        while (keys.Tq())
        {
          string key = (string) keys.TA();
          string value = (string) headers.S(key);

          LE(key, value);
        }
      }
    }

    /// <summary>
    ///  Returns the file name.
    /// </summary>
    public string IM()
    {
      string ret = fileName;
      return ret;
    }

    /// <summary>
    ///   Returns the table (entity) name.
    /// </summary>
    public string Iu()
    {
      string ret = entityName;
      return ret;
    }

    /// <summary>
    ///   Returns the URL path.
    /// </summary>
    public string IB()
    {
      string ret = usesServicePath ? JAE.Q() : "/";
      return ret;
    }

    /// <summary>
    ///   Returns the bookmark.
    /// </summary>
    public long IN()
    {
      long ret = bookmark;
      return ret;
    }

    /// <summary>
    ///   Returns the starting record number.
    /// </summary>
    public long Ir()
    {
      long ret = firstRecord;
      return ret;
    }

    /// <summary>
    ///   Adds a header to the transaction.
    /// </summary>
    /// <param name="name">The header name.</param>
    /// <param name="value">The header value.</param>
    public void LE(string name, string value)
    {
      Wr(name, value, true);
    }

    /// <summary>
    ///   Adds a header to the transaction, optionally mapped to another name.
    /// </summary>
    /// <param name="name">The name to add to the HTTP request</param>
    /// <param name="value">The custom header value.</param>
    /// <param name="rename">Whether the name should be mapped to a name recognized by the server</param>
    public void Wr(string name, string value, bool rename)
    {
      properties.j((rename) ? LA.jo(name) : name, value);
    }

    /// <summary>
    ///   Returns the transaction property with the given name.
    /// </summary>
    public string p(string name)
    {
      string ret = (string) properties.S(name.ToLower());
      return ret;
    }

    /// <summary>
    ///   Returns the collection of transaction properties.
    /// </summary>
    public JAC Ik()
    {
      JAC ret = properties;
      return ret;
    }

    /// <summary>
    ///   Returns whether the transaction is Synchronous.
    /// </summary>
    public bool IP()
    {
      bool ret = mode == tP.Synchronous;
      return ret;
    }

    /// <summary>
    ///   Returns whether the transaction is Asynchronous.
    /// </summary>
    public bool IC()
    {
      bool ret = mode == tP.Asynchronous;
      return ret;
    }

    /// <summary>
    ///   Sets the transaction as Synchronous/Asynchronous/Normal (default).
    /// </summary>
    public void a(tP mode)
    {
      this.mode = mode;
    }

    /// <summary>
    ///   Sets the entity (table) name.
    /// </summary>
    public void n(string name)
    {
      entityName = name;
    }

    /// <summary>
    ///   Returns the storage protocol.
    /// </summary>
    public VVg IT()
    {
      VVg ret = protocol;
      return ret;
    }

    /// <summary>
    ///   Returns a cloned <see cref="Object"/> of this instance of <see cref="VVD"/>.
    /// </summary>
    public object Clone()
    {
      object value = MemberwiseClone();
      return value;
    }

    /// <summary>
    ///   Compares the current instance with another object of the same type.
    /// </summary>
    public override bool Equals(object obj)
    {
      bool ret = Iu().Equals(((VVD) obj).Iu()) && IM().Equals(((VVD) obj).IM()) && (mode == ((VVD) obj).mode);
      return ret;
    }
  }
}
