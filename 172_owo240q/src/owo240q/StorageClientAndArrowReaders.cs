/*
 * Parses Arrow-formatted messages from a byte array and also wraps a client component whose
 * setters turn its Gki errors into OaW and whose events reach an optional listener. RDs builds a
 * GNm bound to itself in the constructor and seeds defaults there; each setter then passes values
 * through, mapping enum names to integer codes. RDv walks messages in a buffer: q() yields each
 * header with its body span, q(RTG) builds the schema and registers dictionary vectors, and w(...)
 * builds a record batch from both. RDY and its subclasses read flatbuffer-style tables by vtable
 * slot. RTf pairs schema fields with field nodes and body buffers in depth-first order, and RTp
 * chooses a vector factory from each field's type code.
 */
using System;

namespace owo240q
{
  /// <summary>
  /// Passed to GNm as its eh argument in the constructor; each virtual callback at the end of the
  /// class forwards to listener when one is set.
  /// </summary>
  internal class RDs : RDi, RDW, RDQ, eh, IDisposable
  {
    /// <summary>
    /// Optional; when null every callback below returns without doing anything.
    /// </summary>
    private he listener;

    public RDs()
      : this((he) null)
    {
    }

    public RDs(he listener)
      : this(listener, (object) null)
    {
    }

    /// <summary>
    /// When no sender is given, this instance itself is passed to GNm as the sender.
    /// </summary>
    public RDs(he listener, object sender)
    {
      this.eey = (GNm) null;
      this.listener = (he) null;
      this.listener = listener;
      // A Gki thrown while building or seeding eey is caught and dropped, so construction does not
      // fail on it; eey may then be null or only partly seeded.
      try
      {
        this.eey = new GNm((eh) this, sender == null ? (object) this : sender);
        // Seeds defaults: empty strings, zeros, false, a region string that lD replaces later, and
        // 60 for yQ, which lq overrides.
        this.eey.b("");
        this.eey.q(0);
        this.eey.N("");
        this.eey.w(0);
        this.eey.ku(0);
        this.eey.E("");
        this.eey.v(false);
        this.eey.bt("us-east-1");
        this.eey.by("");
        this.eey.Jz(0);
        this.eey.yQ(60);
      }
      catch (Gki ex)
      {
      }
    }

    /// <summary>
    /// Can be called more than once: after the first call eey is null and later calls return at
    /// once.
    /// </summary>
    public void Dispose()
    {
      if (this.eey == null)
        return;
      this.eey.Dispose();
      this.eey = (GNm) null;
    }

    /// <summary>
    /// Each setter follows one pattern: delegate to eey or to its ku() or PE() sub-objects and
    /// rethrow any Gki wrapped in OaW, so callers see one exception type.
    /// </summary>
    public void T(string value)
    {
      try
      {
        this.eey.N(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// Receives the numeric codes produced by K; the int is passed on without a range check here.
    /// </summary>
    public void J(int value)
    {
      try
      {
        this.eey.ku().v(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// Matching ignores case through ToUpper, so "socks5" gives code 3. A null or unknown name
    /// throws Gki inside the try, so the caller receives it wrapped in OaW.
    /// </summary>
    public void K(string value)
    {
      try
      {
        if (value == null)
          throw new Gki("The Enum string value can't be null.");
        switch (value.ToUpper())
        {
          case "NONE":
            this.J(0);
            break;
          case "TUNNEL":
            this.J(1);
            break;
          case "SOCKS4":
            this.J(2);
            break;
          case "SOCKS5":
            this.J(3);
            break;
          // SOCKS4A maps to 10, not 4; the codes follow this switch and are not consecutive.
          case "SOCKS4A":
            this.J(10);
            break;
          default:
            throw new Gki("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void G(string value)
    {
      try
      {
        this.eey.ku().b(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void D(string value)
    {
      try
      {
        this.eey.ku().D(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void w(int value)
    {
      try
      {
        this.eey.ku().E(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void m(string value)
    {
      try
      {
        this.eey.ku().f(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// Unlike the setters, this getter has no try block, so anything thrown by eey.N() reaches the
    /// caller unwrapped.
    /// </summary>
    public byte[] T() => this.eey.N();

    public void X(byte[] value)
    {
      try
      {
        this.eey.L(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void q(bool value)
    {
      try
      {
        this.eey.v(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void S(int value)
    {
      try
      {
        this.eey.PE().R(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// Maps scheme names to codes 0 to 5 for S; NONE is 3, not 0, so the codes follow this switch
    /// rather than any natural order.
    /// </summary>
    public void a(string value)
    {
      try
      {
        if (value == null)
          throw new Gki("The Enum string value can't be null.");
        switch (value.ToUpper())
        {
          case "BASIC":
            this.S(0);
            break;
          case "DIGEST":
            this.S(1);
            break;
          case "PROPRIETARY":
            this.S(2);
            break;
          case "NONE":
            this.S(3);
            break;
          case "NTLM":
            this.S(4);
            break;
          case "NEGOTIATE":
            this.S(5);
            break;
          default:
            throw new Gki("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void c(bool value)
    {
      try
      {
        this.eey.PE().G(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void b(string value)
    {
      try
      {
        this.eey.PE().X(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void f(int value)
    {
      try
      {
        this.eey.PE().i(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void lT(string value)
    {
      try
      {
        this.eey.PE().S(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void lJ(int value)
    {
      try
      {
        this.eey.PE().c(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// Maps the four names to codes 0 to 3 for lJ; TUNNEL here is 3, while in K it is 1.
    /// </summary>
    public void lK(string value)
    {
      try
      {
        if (value == null)
          throw new Gki("The Enum string value can't be null.");
        switch (value.ToUpper())
        {
          case "AUTOMATIC":
            this.lJ(0);
            break;
          case "ALWAYS":
            this.lJ(1);
            break;
          case "NEVER":
            this.lJ(2);
            break;
          case "TUNNEL":
            this.lJ(3);
            break;
          default:
            throw new Gki("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void lG(string value)
    {
      try
      {
        this.eey.PE().P(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void lD(string value)
    {
      try
      {
        this.eey.bt(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void lw(int value)
    {
      try
      {
        this.eey.bs(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// Named values map to 0 to 12 in switch order, and CUSTOM maps to byte.MaxValue (255) instead
    /// of 13.
    /// </summary>
    public void lm(string value)
    {
      try
      {
        if (value == null)
          throw new Gki("The Enum string value can't be null.");
        switch (value.ToUpper())
        {
          case "AMAZON_S3":
            this.lw(0);
            break;
          case "DIGITAL_OCEAN":
            this.lw(1);
            break;
          case "GOOGLE_STORAGE":
            this.lw(2);
            break;
          case "WASABI":
            this.lw(3);
            break;
          case "BACKBLAZE_B2":
            this.lw(4);
            break;
          case "HUAWEI":
            this.lw(5);
            break;
          case "ALIBABA":
            this.lw(6);
            break;
          case "IBM":
            this.lw(7);
            break;
          case "ORACLE":
            this.lw(8);
            break;
          case "LINODE":
            this.lw(9);
            break;
          case "CLOUDFLARE_R2":
            this.lw(10);
            break;
          case "SEAGATE_LYVE_CLOUD":
            this.lw(11);
            break;
          case "OORT_DSS":
            this.lw(12);
            break;
          case "CUSTOM":
            this.lw((int) byte.MaxValue);
            break;
          default:
            throw new Gki("The Enum string value '" + value + "' is invalid.");
        }
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// This overload and the four-argument m below both pass an NhW to eey.yl; this one builds it
    /// from a single string.
    /// </summary>
    public void lX(string value)
    {
      try
      {
        this.eey.yl(new NhW(value));
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void m(int storeType, string store, string password, string subject)
    {
      try
      {
        this.eey.yl(new NhW(storeType, store, password, subject));
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void lq(int value)
    {
      try
      {
        this.eey.yQ(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public string lS(string value)
    {
      try
      {
        return this.eey.Op(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void la(string value)
    {
      try
      {
        this.eey.bJ(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public string J()
    {
      try
      {
        return this.eey.ow();
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    public void lc(string value)
    {
      try
      {
        this.eey.bG(value);
      }
      catch (Gki ex)
      {
        throw new OaW(ex);
      }
    }

    /// <summary>
    /// Each callback is virtual so a subclass can intercept it; the base version forwards the same
    /// arguments unchanged and does nothing when listener is null.
    /// </summary>
    public virtual void Ax(string first, string second, string third, string fourth)
    {
      if (this.listener == null)
        return;
      this.listener.QF(first, second, third, fourth);
    }

    public virtual void H(int code)
    {
      if (this.listener == null)
        return;
      this.listener.lg(code);
    }

    public virtual void r(int code, string description)
    {
      if (this.listener == null)
        return;
      this.listener.Ik(code, description);
    }

    public virtual void dr(int code, int count, bool[] flags)
    {
      if (this.listener == null)
        return;
      this.listener.Aj(code, count, flags);
    }

    public virtual void Hr(string name, string value)
    {
      if (this.listener == null)
        return;
      this.listener.Ig(name, value);
    }

    /// <summary>
    /// Method names do not line up with the listener's: dF forwards to listener.Ax, while Ax above
    /// forwards to QF.
    /// </summary>
    public virtual void dF(int level, string message, string kind)
    {
      if (this.listener == null)
        return;
      this.listener.Ax(level, message, kind);
    }

    public virtual void Ht(string name, string value)
    {
      if (this.listener == null)
        return;
      this.listener.IC(name, value);
    }

    public virtual void Q(
      string first,
      string second,
      string third,
      long size,
      string fourth,
      string fifth,
      string sixth,
      string seventh,
      string eighth,
      bool firstFlag,
      bool secondFlag)
    {
      if (this.listener == null)
        return;
      this.listener.M(first, second, third, size, fourth, fifth, sixth, seventh, eighth, firstFlag, secondFlag);
    }

    public virtual void W(
      int kind,
      string first,
      string second,
      long size,
      string third,
      string fourth,
      string fifth)
    {
      if (this.listener == null)
        return;
      this.listener.I(kind, first, second, size, third, fourth, fifth);
    }

    public virtual void HH(string name, string value)
    {
      if (this.listener == null)
        return;
      this.listener.IV(name, value);
    }

    public virtual void Aj(int direction, long done, long total, int percent)
    {
      if (this.listener == null)
        return;
      this.listener.Qr(direction, done, total, percent);
    }

    public virtual void M(byte[] data, string first, string second, string third, bool[] flags)
    {
      if (this.listener == null)
        return;
      this.listener.C(data, first, second, third, flags);
    }

    public virtual void F(string message)
    {
      if (this.listener == null)
        return;
      this.listener.lC(message);
    }

    public virtual void n(int code)
    {
      if (this.listener == null)
        return;
      this.listener.lV(code);
    }

    public virtual void Q(int direction, long count, int percent, byte[] data)
    {
      if (this.listener == null)
        return;
      this.listener.Qt(direction, count, percent, data);
    }
  }

  /// <summary>
  /// Adds nothing to RDs except a constructor that passes its hm listener on as he.
  /// </summary>
  [Obsolete]
  internal class RDD : RDs
  {
    [Obsolete]
    public RDD()
    {
    }

    [Obsolete]
    public RDD(hm listener)
      : base((he) listener)
    {
    }
  }

  /// <summary>
  /// Cursor over the byte range from offset to offset plus length in buffer; position is relative
  /// to offset.
  /// </summary>
  internal class RDv
  {
    private int length;
    private int position;
    private int offset;
    private byte[] buffer;
    /// <summary>
    /// Filled by q(RTG) with dictionary vectors keyed by encoding id; w() later calls yW on each
    /// one.
    /// </summary>
    private msi<long, RvJ> dictionaries;

    /// <summary>
    /// A null buffer gives length 0, and q() then returns null at once.
    /// </summary>
    public RDv(byte[] buffer)
      : this(buffer, 0, buffer == null ? 0 : buffer.Length)
    {
    }

    public RDv(byte[] buffer, int offset, int length)
    {
      this.position = 0;
      this.length = length;
      this.buffer = buffer;
      this.offset = offset;
    }

    /// <summary>
    /// Returns the next message and advances position past it, or null when the buffer is gone, the
    /// range is used up, or a zero length is read.
    /// </summary>
    public RTO q()
    {
      if (this.buffer == null)
        return (RTO) null;
      if (!this.R())
        return (RTO) null;
      // Reads the prefix at the cursor and moves 4 bytes. A value of -1 is a continuation marker,
      // so the real metadata length follows in the next 4 bytes; any other value is the length
      // itself. Example: -1 then 256 gives metadataSize 256 with position advanced by 8.
      int marker = RDN.hq(this.buffer, this.offset + this.position);
      this.position += 4;
      int metadataSize = 0;
      if (marker == -1)
      {
        metadataSize = RDN.hq(this.buffer, this.offset + this.position);
        this.position += 4;
      }
      else
        metadataSize = marker;
      // A zero length ends the stream; position stays past the prefix that was read.
      if (metadataSize == 0)
        return (RTO) null;
      if (!this.R())
        return (RTO) null;
      // The root offset is relative to the metadata start, so the header table lies at rootOffset
      // + offset + position.
      int rootOffset = RDN.hq(this.buffer, this.offset + this.position);
      RTG header = new RTG(rootOffset + this.offset + this.position, this.buffer);
      int version = (int) header.c();
      // Version 0 and any version above 4 throw fL; the version read here flows into the schema,
      // the batch and every layout choice below.
      if (version == 0 || version > 4)
        throw new fL("ArrowReader", "Received metadata with an incompatible version number. Version: [" + version + "]");
      // bodyStart stays -1 when the header declares no body.
      int bodyStart = -1;
      int bodyLength = (int) header.L();
      // Example: offset 0, prefix ends at 8, metadataSize 256, bodyLength 1000 gives bodyStart 8
      // and a returned body offset of 264, and position ends at 1264. With no body the returned
      // offset is metadataSize - 1 and the length is 0.
      if (bodyLength > 0)
      {
        bodyStart = this.offset + this.position;
        this.position += bodyLength;
      }
      this.position += metadataSize;
      return new RTO(header, bodyStart + metadataSize, bodyLength);
    }

    /// <summary>
    /// After this, q() returns null because buffer is null, which it checks before calling R().
    /// </summary>
    public void w()
    {
      this.buffer = (byte[]) null;
      if (this.dictionaries == null)
        return;
      RuR keys = this.dictionaries.Bn();
      while (keys.Od())
        this.dictionaries.i((long) keys.OW()).yW();
    }

    /// <summary>
    /// Builds the schema from the header's S() table with the header version, then registers one
    /// vector per dictionary-encoded field.
    /// </summary>
    public RDL q(RTG header)
    {
      RDY table = header.S();
      RDL schema = new RDL(table.I, table.m, (int) header.c());
      int count = schema.b();
      for (int index = 0; index < count; ++index)
      {
        RTm field = schema.a(index);
        RTe encoding = field.o();
        // dictionaries is created only when the first encoded field appears, so it stays null for
        // a schema without dictionaries.
        if (encoding != null)
        {
          if (this.dictionaries == null)
            this.dictionaries = new msi<long, RvJ>();
          long id = encoding.T();
          RTp type = RTp.J(field);
          this.dictionaries.P(id, type.yQ());
        }
      }
      return schema;
    }

    /// <summary>
    /// bodyStart and bodyLength come from the RTO that q() returned, and schema comes from q(RTG);
    /// the batch takes its version from schema.T().
    /// </summary>
    public RTf w(RTG header, int bodyStart, int bodyLength, RDL schema)
    {
      RDY table = header.S();
      RTf batch = new RTf(table.I, table.m, schema.T());
      // The body span must be set before q(schema), since loading buffers builds RDc objects that
      // fix their data positions from bodyStart when they are constructed.
      batch.q(bodyStart, bodyLength);
      batch.q(schema);
      return batch;
    }

    /// <summary>
    /// True only while position is below length and the window offset + length fits inside buffer;
    /// a null buffer throws here, which is why q() checks it first.
    /// </summary>
    public bool R()
    {
      bool flag = true;
      if (this.position >= this.length)
        flag = false;
      if (this.offset + this.length > this.buffer.Length)
        flag = false;
      return flag;
    }
  }

  /// <summary>
  /// Base for fixed-layout records at position K in buffer a; s is the metadata version, and
  /// subclasses choose field positions from it.
  /// </summary>
  internal class RDh
  {
    protected internal int K;
    protected internal byte[] a;
    protected internal int s;

    public RDh(int position, byte[] buffer, int version)
    {
      this.K = position;
      this.a = buffer;
      this.s = version;
    }

    /// <summary>
    /// Drops the buffer reference; accessors used after this will fail.
    /// </summary>
    public void q() => this.a = (byte[]) null;
  }

  /// <summary>
  /// Describes one body buffer: an offset and a length read at K+8 and K+16 when the version is 1
  /// or 2, otherwise at K and K+8, which is why RTf.BufferSize is 24 or 16.
  /// </summary>
  internal class RDc : RDh
  {
    private int dataStart;
    private long dataLength;

    /// <summary>
    /// dataStart is absolute: the body start plus this buffer's offset. Example: bodyStart 264 and
    /// offset 64 give dataStart 328.
    /// </summary>
    public RDc(int position, int bodyStart, byte[] buffer, int version)
      : base(position, buffer, version)
    {
      this.dataLength = this.J();
      this.dataStart = bodyStart + (int) this.m();
    }

    public int u() => this.dataStart;

    /// <summary>
    /// m() and J() are read directly, not through a vtable, so they must match the stride that
    /// RTf.BufferSize uses.
    /// </summary>
    public long m()
    {
      return this.s == 1 || this.s == 2 ? RDN.hh(this.a, this.K + 8) : RDN.hh(this.a, this.K);
    }

    public long J()
    {
      return this.s == 1 || this.s == 2 ? RDN.hh(this.a, this.K + 16) : RDN.hh(this.a, this.K + 8);
    }

    /// <summary>
    /// The integer accessors scale index by element width and compare that byte offset with
    /// dataLength. Example: with dataLength 8, D(0) and D(1) read, while D(2) gives 8 &gt;= 8 and
    /// throws.
    /// </summary>
    public byte P(int index)
    {
      if ((long) index >= this.dataLength)
        throw new Exception();
      return this.a[this.dataStart + index];
    }

    public short b(int index)
    {
      if ((long) (index * 2) >= this.dataLength)
        throw new Exception();
      return (short) RDN.Y(this.a, this.dataStart + index * 2);
    }

    public int D(int index)
    {
      if ((long) (index * 4) >= this.dataLength)
        throw new Exception();
      return RDN.hq(this.a, this.dataStart + index * 4);
    }

    public long E(int index)
    {
      if ((long) (index * 8) >= this.dataLength)
        throw new Exception();
      return RDN.hh(this.a, this.dataStart + index * 8);
    }

    /// <summary>
    /// v and f read through BitConverter, which uses the machine's byte order.
    /// </summary>
    public float v(int index) => BitConverter.ToSingle(this.a, this.dataStart + index * 4);

    public double f(int index) => BitConverter.ToDouble(this.a, this.dataStart + index * 8);

    /// <summary>
    /// The char value is the 16-bit value from b, so b's bounds check applies here too.
    /// </summary>
    public char N(int index) => (char) this.b(index);

    /// <summary>
    /// start counts from dataStart, not from the start of the whole buffer.
    /// </summary>
    public byte[] u(int start, int count)
    {
      byte[] destinationArray = new byte[count];
      Rfc.a(this.a, this.dataStart + start, destinationArray, 0, count);
      return destinationArray;
    }
  }

  internal class RDY
  {
    public int I;
    public byte[] m;
    public int Y;
    public int g;

    /// <summary>
    /// Used by RTe, RTN and RTu, which are positioned afterwards through a(position, buffer).
    /// </summary>
    protected internal RDY()
    {
    }

    public RDY(int position, byte[] buffer)
    {
      this.I = position;
      this.m = buffer;
      this.LoadTable();
    }

    public void u() => this.m = (byte[]) null;

    /// <summary>
    /// offset plus the relative value stored there gives the string start; the count at that start
    /// and the bytes from start+4 are decoded by JQ.y.
    /// </summary>
    protected internal string a(int offset)
    {
      offset += RDN.hq(this.m, offset);
      int count = RDN.hq(this.m, offset);
      return JQ.y(this.m, offset + 4, count, JQ.auo);
    }

    /// <summary>
    /// Returns the field's offset from I, or 0 for a slot at or beyond g. Example: with g 8, slots
    /// 4 and 6 are read from the vtable and slot 8 reads as absent.
    /// </summary>
    protected internal int J(int field)
    {
      return field >= this.g ? 0 : RDN.Y(this.m, this.Y + field);
    }

    /// <summary>
    /// Follows a relative offset: the absolute target is offset plus the value stored at offset.
    /// </summary>
    protected internal int T(int offset) => offset + RDN.hq(this.m, offset);

    protected internal int G(int offset)
    {
      offset += this.I;
      offset += RDN.hq(this.m, offset);
      return RDN.hq(this.m, offset);
    }

    /// <summary>
    /// Follows the same reference as G but returns the position 4 bytes past it, where the elements
    /// begin; callers add index*4 and then T() for tables, or index times a stride for fixed
    /// records.
    /// </summary>
    protected internal int w(int offset)
    {
      offset += this.I;
      offset += RDN.hq(this.m, offset);
      return offset + 4;
    }

    /// <summary>
    /// Builds a new RDY for the sub-table the field points to, sharing the same buffer.
    /// </summary>
    protected internal RDY c(int offset)
    {
      offset += this.I;
      offset += RDN.hq(this.m, offset);
      return new RDY(offset, this.m);
    }

    /// <summary>
    /// Repositions this instance in place and returns it, for objects made with the parameterless
    /// constructor.
    /// </summary>
    public RDY a(int position, byte[] buffer)
    {
      this.I = position;
      this.m = buffer;
      this.LoadTable();
      return this;
    }

    private void LoadTable()
    {
      this.Y = this.I - RDN.hq(this.m, this.I);
      this.g = RDN.Y(this.m, this.Y);
    }
  }

  /// <summary>
  /// Schema table: slot 6 holds the fields vector, and version is handed to every RTm it creates.
  /// </summary>
  internal class RDL : RDY
  {
    private int version;

    public RDL(int position, byte[] buffer, int version)
      : base(position, buffer)
    {
      this.version = version;
    }

    public int T() => this.version;

    /// <summary>
    /// Returns 0 when the fields slot is absent, so loops over the fields then do nothing.
    /// </summary>
    public int b()
    {
      int fields = this.J(6);
      return fields == 0 ? 0 : this.G(fields);
    }

    /// <summary>
    /// Each element of the fields vector is a relative offset to a field table, hence T() at
    /// w(fields) + index*4; index is not checked against b().
    /// </summary>
    public RTm a(int index)
    {
      int fields = this.J(6);
      return fields == 0 ? (RTm) null : new RTm(this.version, this.T(this.w(fields) + index * 4), this.m);
    }
  }

  /// <summary>
  /// Dictionary encoding table: slot 4 holds the id (0 when absent) and slot 6 the index-type
  /// sub-table, which is null when absent and then replaced by a default in RTf.q.
  /// </summary>
  internal class RTe : RDY
  {
    public long T()
    {
      int field = this.J(4);
      return field == 0 ? 0L : RDN.hh(this.m, field + this.I);
    }

    public RDY b()
    {
      int field = this.J(6);
      return field == 0 ? (RDY) null : new RDY(this.T(field + this.I), this.m);
    }
  }

  /// <summary>
  /// Field table: slot 4 is the name, 6 a flag byte, 8 the type code used by RTp.J, 10 the type
  /// sub-table, 12 the dictionary encoding, 14 the children, and 16 (18 in version 2) entries read
  /// as RTN.
  /// </summary>
  internal class RTm : RDY
  {
    private int version;

    public RTm(int version, int position, byte[] buffer)
      : base(position, buffer)
    {
      this.version = version;
    }

    public int L() => this.version;

    /// <summary>
    /// Returns null when the name slot is absent.
    /// </summary>
    public string v()
    {
      int field = this.J(4);
      return field == 0 ? (string) null : this.a(field + this.I);
    }

    public bool h()
    {
      int field = this.J(6);
      return field != 0 && this.m[field + this.I] != (byte) 0;
    }

    public byte G()
    {
      int field = this.J(8);
      return field == 0 ? (byte) 0 : this.m[field + this.I];
    }

    public RDY c()
    {
      int field = this.J(10);
      return field == 0 ? (RDY) null : this.c(field);
    }

    /// <summary>
    /// A null result means the field is not dictionary-encoded, which both RDv.q(RTG) and
    /// RTf.q(RDL) test.
    /// </summary>
    public RTe o()
    {
      int field = this.J(12);
      if (field == 0)
        return (RTe) null;
      RTe encoding = new RTe();
      encoding.a(this.T(field + this.I), this.m);
      return encoding;
    }

    public int f()
    {
      int field = this.J(14);
      return field == 0 ? 0 : this.G(field);
    }

    public RTm E(int index)
    {
      int field = this.J(14);
      return field == 0 ? (RTm) null : new RTm(this.version, this.T(this.w(field) + index * 4), this.m);
    }

    /// <summary>
    /// Version 2 reads the entry vector from slot 18 and other versions from slot 16; K must use
    /// the same rule.
    /// </summary>
    public int E()
    {
      if (this.version == 2)
      {
        int field = this.J(18);
        return field == 0 ? 0 : this.G(field);
      }
      int otherField = this.J(16);
      return otherField == 0 ? 0 : this.G(otherField);
    }

    public RTN K(int index)
    {
      int field = this.J(this.version == 2 ? 18 : 16);
      if (field == 0)
        return (RTN) null;
      RTN entry = new RTN();
      entry.a(this.T(this.w(field) + 4 * index), this.m);
      return entry;
    }
  }

  /// <summary>
  /// Field node record, two values per node: 4 bytes each at K and K+4 for version 1, 8 bytes each
  /// at K and K+8 otherwise, matching RTf.NodeSize.
  /// </summary>
  internal class RTR : RDh
  {
    public RTR(int position, byte[] buffer, int version)
      : base(position, buffer, version)
    {
    }

    public long Y()
    {
      return this.s == 1 ? (long) RDN.hq(this.a, this.K) : RDN.hh(this.a, this.K);
    }

    public long o()
    {
      return this.s == 1 ? (long) RDN.hq(this.a, this.K + 4) : RDN.hh(this.a, this.K + 8);
    }
  }

  /// <summary>
  /// Holds two optional strings at slots 4 and 6; each reads null when its slot is absent.
  /// </summary>
  internal class RTN : RDY
  {
    public string N()
    {
      int field = this.J(4);
      return field == 0 ? (string) null : this.a(field + this.I);
    }

    public string a()
    {
      int field = this.J(6);
      return field == 0 ? (string) null : this.a(field + this.I);
    }
  }

  /// <summary>
  /// Message header: slot 4 is the version, 6 a byte, 8 the header sub-table and 10 the body
  /// length; S reads slot 8 even though L comes before it here.
  /// </summary>
  internal class RTG : RDY
  {
    public RTG(int position, byte[] buffer)
      : base(position, buffer)
    {
    }

    public short c()
    {
      int field = this.J(4);
      return field == 0 ? (short) 0 : (short) RDN.Y(this.m, field + this.I);
    }

    public byte K()
    {
      int field = this.J(6);
      return field == 0 ? (byte) 0 : this.m[field + this.I];
    }

    /// <summary>
    /// Returns 0 when the body-length slot is absent, and RDv.q then reports no body.
    /// </summary>
    public long L()
    {
      int field = this.J(10);
      return field == 0 ? 0L : RDN.hh(this.m, field + this.I);
    }

    public RDY S()
    {
      int field = this.J(8);
      return field == 0 ? (RDY) null : this.c(field);
    }
  }

  /// <summary>
  /// Holds what RDv.q() returns: the header plus the body offset and length, in that order.
  /// </summary>
  internal class RTO
  {
    private int bodyOffset;
    private int bodyLength;
    private RTG header;

    public RTO(RTG header, int bodyOffset, int bodyLength)
    {
      this.bodyOffset = bodyOffset;
      this.bodyLength = bodyLength;
      this.header = header;
    }

    public RTG w()
    {
      RTG result = this.header;
      return result;
    }

    public int o()
    {
      int result = this.bodyOffset;
      return result;
    }

    public int J()
    {
      int result = this.bodyLength;
      return result;
    }
  }

  /// <summary>
  /// Record batch table. It builds vectors for every schema field and fills each one from the field
  /// nodes at slot 6 and the buffer records at slot 8.
  /// </summary>
  internal class RTf : RDY
  {
    private int version;
    private int bodyStart;
    private int bodyLength;
    /// <summary>
    /// Shared cursors that LoadBuffers advances across fields and their children in depth-first
    /// order, one node and layout.a() buffers per field.
    /// </summary>
    private int bufferIndex = 0;
    private int nodeIndex = 0;
    /// <summary>
    /// columnIndexes pairs each plain field's name with vectors.HF() read before the append. The
    /// dictionary maps are keyed by encoding id, and vectors holds plain columns in schema order.
    /// </summary>
    private msi<string, int> columnIndexes;
    private msi<long, Ruf> dictionaryColumns;
    private msi<long, epX<RvJ>> dictionaryVectors;
    private epX<RvJ> vectors;

    public RTf(int position, byte[] buffer, int version)
      : base(position, buffer)
    {
      this.version = version;
      this.vectors = new epX<RvJ>();
    }

    public void q(int bodyStart, int bodyLength)
    {
      this.bodyStart = bodyStart;
      this.bodyLength = bodyLength;
    }

    /// <summary>
    /// LoadBuffers runs for every field, encoded or not, in schema order; skipping one would shift
    /// nodeIndex and bufferIndex for every later field. columnIndexes is replaced on each call.
    /// </summary>
    public void q(RDL schema)
    {
      this.columnIndexes = new msi<string, int>();
      int count = schema.b();
      for (int index = 0; index < count; ++index)
      {
        RTm field = schema.a(index);
        // RTp.J runs before the encoding check, so an unsupported type code throws even for a
        // dictionary-encoded field whose type is then replaced.
        RTp type = RTp.J(field);
        RTe encoding = field.o();
        if (encoding != null)
        {
          RDY indexType = encoding.b();
          if (indexType == null)
            type = RTh.a(true, 32);
          else
            type = RTh.h(indexType);
          // Both dictionary maps are created together, so a null dictionaryVectors also means
          // dictionaryColumns is null.
          if (this.dictionaryVectors == null)
          {
            this.dictionaryVectors = new msi<long, epX<RvJ>>();
            this.dictionaryColumns = new msi<long, Ruf>();
          }
          RvJ vector = type.a();
          this.LoadBuffers(field, type, vector);
          // A second field with the same dictionary id is appended to that id's existing list; the
          // first creates the list and the column map.
          if (this.dictionaryVectors.ContainsKey(encoding.T()))
          {
            Ruf columns = this.dictionaryColumns.i(encoding.T());
            epX<RvJ> list = this.dictionaryVectors.i(encoding.T());
            columns.P(field.v(), (object) list.HF());
            list.Add(vector);
          }
          else
          {
            epX<RvJ> list = new epX<RvJ>();
            Ruf columns = new Ruf();
            columns.P(field.v(), (object) list.HF());
            list.Add(vector);
            this.dictionaryColumns.P(encoding.T(), columns);
            this.dictionaryVectors.P(encoding.T(), list);
          }
        }
        else
        {
          RvJ vector = type.a();
          this.LoadBuffers(field, type, vector);
          this.columnIndexes.P(field.v(), this.vectors.HF());
          this.vectors.Add(vector);
        }
      }
    }

    /// <summary>
    /// Reaches only plain columns; dictionary-encoded vectors are held in dictionaryVectors and
    /// cannot be reached through this index.
    /// </summary>
    public RvJ w(int index)
    {
      RvJ vector = this.vectors.tC(index);
      return vector;
    }

    /// <summary>
    /// Reads the slot-4 value as 4 bytes under version 1 and 8 bytes otherwise, or 0 when it is
    /// absent.
    /// </summary>
    public long q()
    {
      int field = this.J(4);
      return this.version == 1 ? (field == 0 ? 0L : (long) RDN.hq(base.m, field + this.I)) : (field == 0 ? 0L : RDN.hh(base.m, field + this.I));
    }

    /// <summary>
    /// The node lies at the start of the slot-6 vector plus index*NodeSize(); returns null when the
    /// slot is absent.
    /// </summary>
    public RTR R(int index)
    {
      int field = this.J(6);
      return field == 0 ? (RTR) null : new RTR(base.w(field) + index * this.NodeSize(), base.m, this.version);
    }

    /// <summary>
    /// The buffer record lies at the start of the slot-8 vector plus index*BufferSize(), and
    /// bodyStart lets RDc compute an absolute data position.
    /// </summary>
    public RDc m(int index)
    {
      int field = this.J(8);
      return field == 0 ? (RDc) null : new RDc(base.w(field) + index * this.BufferSize(), this.bodyStart, base.m, this.version);
    }

    /// <summary>
    /// Clears this table's buffer through u() and calls yW on every plain and dictionary vector.
    /// </summary>
    public void w()
    {
      this.u();
      if (this.vectors != null)
      {
        for (int index = 0; index < this.vectors.HF(); ++index)
          this.vectors.tC(index).yW();
      }
      if (this.dictionaryVectors == null)
        return;
      RuR keys = this.dictionaryVectors.Bn();
      while (keys.Od())
      {
        epX<RvJ> list = this.dictionaryVectors.i((long) keys.OW());
        for (int index = 0; index < list.HF(); ++index)
          list.tC(index).yW();
      }
    }

    /// <summary>
    /// Takes one node and layout.a() buffer records from the cursors, then recurses into the
    /// children. Example: a field needing 2 buffers followed by one needing 3 gets node 0 with
    /// buffers 0 and 1, then node 1 with buffers 2 to 4.
    /// </summary>
    private void LoadBuffers(RTm field, RTp type, RvJ vector)
    {
      epX<RDc> buffers = new epX<RDc>();
      Rvp layout = Rvp.T(type);
      RTR node = this.R(this.nodeIndex);
      ++this.nodeIndex;
      int bufferCount = layout.a();
      for (int index = 0; index < bufferCount; ++index)
      {
        int position = this.bufferIndex + index;
        buffers.Add(this.m(position));
      }
      // The buffer cursor advances before the recursion, so children take the records that follow
      // their parent's buffers.
      this.bufferIndex += bufferCount;
      vector.Hx(node, buffers);
      if (field == null)
        return;
      // Pairs field.E(index) with the entry at the same index in vector.yl(), so the two lists
      // must line up in field order.
      int childCount = field.f();
      epX<RvJ> children = vector.yl();
      for (int index = 0; index < childCount; ++index)
      {
        RTm childField = field.E(index);
        RvJ childVector = children.tC(index);
        RTp childType = RTp.J(childField);
        this.LoadBuffers(childField, childType, childVector);
      }
    }

    /// <summary>
    /// 24 for versions 1 and 2 and 16 otherwise; this must stay in step with where RDc.m and RDc.J
    /// read.
    /// </summary>
    private int BufferSize()
    {
      return this.version == 1 || this.version == 2 ? 24 : 16;
    }

    /// <summary>
    /// 8 for version 1 and 16 otherwise, matching the field widths RTR.Y and RTR.o read.
    /// </summary>
    private int NodeSize()
    {
      return this.version == 1 ? 8 : 16;
    }
  }

  internal class RTu : RDY
  {
    public RTu()
    {
    }
  }

  /// <summary>
  /// Type descriptor for a field: i is the field and W its type sub-table, null when the field or
  /// its slot 10 is absent. Subclasses supply the vector factory yQ and a per-version integer eV.
  /// </summary>
  internal abstract class RTp
  {
    protected internal RTm i;
    protected internal RDY W;

    public abstract RvJ yQ();

    protected internal abstract int eV(int version);

    protected internal RTp(RTm field)
    {
      this.i = field;
      if (this.i != null)
        this.W = this.i.c();
    }

    /// <summary>
    /// Child fields are handed to the new vector through ep only when the field has at least one
    /// child.
    /// </summary>
    protected internal RvJ a()
    {
      RvJ vector = this.yQ();
      if (this.i != null)
      {
        int count = this.i.f();
        if (count > 0)
        {
          epX<RTm> children = new epX<RTm>();
          for (int index = 0; index < count; ++index)
            children.Add(this.i.E(index));
          vector.ep(children);
        }
      }
      return vector;
    }

    /// <summary>
    /// Chooses a subclass from the field's type byte; codes 1 to 21 each map to one subclass, and 0
    /// (an absent type) or any other value throws NotImplementedException.
    /// </summary>
    public static RTp J(RTm field)
    {
      RTp type;
      switch (field.G())
      {
        case 1:
          type = (RTp) new Rvm(field);
          break;
        case 2:
          type = (RTp) new RTh(field);
          break;
        case 3:
          type = (RTp) new RTW(field);
          break;
        case 4:
          type = (RTp) new RTJ(field);
          break;
        case 5:
          type = (RTp) new Rvf(field);
          break;
        case 6:
          type = (RTp) new RTk(field);
          break;
        case 7:
          type = (RTp) new RTQ(field);
          break;
        case 8:
          type = (RTp) new RTa(field);
          break;
        case 9:
          type = (RTp) new RvN(field);
          break;
        case 10:
          type = (RTp) new RvG(field);
          break;
        case 11:
          type = (RTp) new RTc(field);
          break;
        case 12:
          type = (RTp) new RvB(field);
          break;
        case 13:
          type = (RTp) new RvR(field);
          break;
        case 14:
          type = (RTp) new RvO(field);
          break;
        case 15:
          type = (RTp) new RTD(field);
          break;
        case 16:
          type = (RTp) new RTT(field);
          break;
        case 17:
          type = (RTp) new Rve(field);
          break;
        case 18:
          type = (RTp) new RTs(field);
          break;
        case 19:
          type = (RTp) new RTY(field);
          break;
        case 20:
          type = (RTp) new RTz(field);
          break;
        case 21:
          type = (RTp) new RTL(field);
          break;
        default:
          throw new NotImplementedException("Unsupported ARROW TYPE: " + (object) field.G());
      }
      return type;
    }
  }

  /// <summary>
  /// eV returns a fixed value for each version from 1 to 4 and throws fL for any other version; the
  /// sibling classes below follow the same pattern.
  /// </summary>
  internal class RTJ : RTp
  {
    public RTJ(RTm field)
      : base(field)
    {
    }

    public override RvJ yQ() => (RvJ) new RvL(this.i);

    protected internal override int eV(int version)
    {
      switch (version)
      {
        case 1:
          return 18;
        case 2:
          return 22;
        case 3:
          return 23;
        case 4:
          return 25;
        default:
          throw new fL("Arrow", "Unknown schema version: " + (object) version + ".");
      }
    }
  }

  internal class RTk : RTp
  {
    public RTk(RTm field)
      : base(field)
    {
    }

    public override RvJ yQ() => (RvJ) new Rvs(this.i);

    protected internal override int eV(int version)
    {
      switch (version)
      {
        case 1:
          return 16;
        case 2:
          return 20;
        case 3:
          return 21;
        case 4:
          return 21;
        default:
          throw new fL("Arrow", "Unknown schema version: " + (object) version + ".");
      }
    }
  }

  /// <summary>
  /// Reads its unit from slot 4 of the type sub-table W and passes it to the vector; eV picks a
  /// version table by that unit.
  /// </summary>
  internal class RTa : RTp
  {
    public RTa(RTm field)
      : base(field)
    {
    }

    /// <summary>
    /// An absent unit reads as 1.
    /// </summary>
    public virtual short yA()
    {
      int unitField = this.W.J(4);
      return unitField == 0 ? (short) 1 : (short) RDN.Y(this.W.m, unitField + this.W.I);
    }

    public override RvJ yQ() => (RvJ) new RvD(this.i, this.yA());

    /// <summary>
    /// Unit 0 uses a(), unit 1 uses J(), and any other unit throws ArgumentException before the
    /// version is looked at.
    /// </summary>
    protected internal override int eV(int version)
    {
      short yA = this.yA();
      switch (yA)
      {
        case 0:
          return this.a(version);
        case 1:
          return this.J(version);
        default:
          throw new ArgumentException("Illegal date unit  " + (object) yA);
      }
    }

    protected internal int a(int version)
    {
      switch (version)
      {
        case 1:
          return 6;
        case 2:
          return 6;
        case 3:
          return 6;
        case 4:
          return 6;
        default:
          throw new fL("Arrow", "Unknown schema version: " + (object) version + ".");
      }
    }

    private int J(int version)
    {
      switch (version)
      {
        case 1:
          return 6;
        case 2:
          return 7;
        case 3:
          return 7;
        case 4:
          return 7;
        default:
          throw new fL("Arrow", "Unknown schema version: " + (object) version + ".");
      }
    }
  }

  /// <summary>
  /// Keeps the field's type sub-table in decimalType: slots 4 and 6 default to 0 and slot 8
  /// defaults to 128.
  /// </summary>
  internal class RTQ : RTp
  {
    private RDY decimalType;

    public RTQ(RTm field)
      : base(field)
    {
      this.decimalType = field.c();
    }

    /// <summary>
    /// Only fields whose version is 4 use the width from slot 8; other versions always get 128.
    /// Example: a version-3 field whose slot 8 holds 256 still gets 128.
    /// </summary>
    public override RvJ yQ()
    {
      return this.i.L() == 4 ? (RvJ) new Rvi(this.i, this.m(), this.P(), this.J()) : (RvJ) new Rvi(this.i, this.m(), this.P(), 128);
    }

    protected internal override int eV(int version)
    {
      switch (version)
      {
        case 1:
          return 19;
        case 2:
          return 23;
        case 3:
          return 24;
        case 4:
          return 26;
        default:
          throw new fL("Arrow", "Unknown schema version: " + (object) version + ".");
      }
    }

    public int m()
    {
      int field = this.decimalType.J(4);
      return field == 0 ? 0 : RDN.hq(this.decimalType.m, field + this.decimalType.I);
    }

    public int P()
    {
      int field = this.decimalType.J(6);
      return field == 0 ? 0 : RDN.hq(this.decimalType.m, field + this.decimalType.I);
    }

    public int J()
    {
      int field = this.decimalType.J(8);
      return field == 0 ? 128 : RDN.hq(this.decimalType.m, field + this.decimalType.I);
    }
  }
}
