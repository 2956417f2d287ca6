namespace ruo240C {
  /// <summary>
  /// Event raised with code 253 when a statement parameter is rebound to a new datatype number.
  /// </summary>
  internal class KzO : KsJ {
    /// <summary>Contains the object id of the statement.</summary>
    public readonly int V;
    /// <summary>Contains the index of the rebound parameter.</summary>
    public readonly int C;
    /// <summary>Contains the datatype number of the rebound version
    /// of the parameter.</summary>
    public readonly long H;
    /// <param name="objId">Object id.</param>
    /// <param name="index">Index of the rebound parameter.</param>
    /// <param name="datatypeNr">Index of the new, rebound parameter
    /// type.</param>
    public KzO(int objId,int index,long datatypeNr) : base(253) {
      V = objId;
      this.C = index;
      this.H = datatypeNr;
    }
    /// <param name="typeNo">The type being checked.</param>
    public static bool D(int typeNo) {
      // Only the low 16 bits of typeNo are tested, so values that differ by a multiple of 65536
      // give the same answer.
      switch((short) typeNo) {
        case 2:
        case 46:
        case 153:
        case 176:
        case 178:
        case 179:
        case 181:
        case 182:
        case 194:
        case 195:
        case 196:
        case 197:
        case 198:
        case 199:
        case 200:
        case 201:
        case 203:
        case 204:
        case 205:
        case 206:
        case 207:
        case 208:
        case 215:
        case 216:
        case 221:
        case 222:
        case 223:
        case 225:
        case 230:
        case 233:
        case 236:
        case 237:
        case 238:
        case 240:
        case 256:
        case 270:
        case 271:
        case 272:
        case 273:
        case 274:
        case 275:
        case 276:
        case 277:
        case 278:
        case 279:
        case 281:
        case 282:
        case 283:
        case 284:
        case 285:
        case 286:
        case 287:
        case 294:
        case 295:
        case 296:
        case 297:
        case 298:
        case 299:
        case 300:
        case 304:
        case 305:
        case 306:
        case 309:
        case 310:
        case 311:
        case 312:
        case 313:
        case 314:
        case 315:
        case 316:
        case 317:
        case 319:
        case 320:
        case 321:
        case 322:
        case 323:
        case 324:
        case 325:
        case 326:
        case 327:
        case 328:
        case 329:
        case 330:
        case 331:
        case 332:
        case 333:
        case 334:
        case 335:
        case 336:
        case 337:
        case 343:
        case 344:
        case 346:
        case 352:
        case 353:
        case 354:
        case 358:
        case 359:
        case 360:
        case 366:
        case 368:
        case 369:
        case 370:
        case 381:
        case 382:
        case 383:
        case 386:
        case 387:
        case 388:
        case 396:
        case 408:
        case 409:
        case 410:
        case 411:
        case 412:
        case 417:
        case 419:
        case 420:
        case 425:
          return true;
        default:
          return false;
      }
    }
  }
  /// <summary>
  /// Event raised with code 255 when a parameter is converted to another datatype number; it
  /// carries the same fields as the rebound event.
  /// </summary>
  internal sealed class Kza : KsJ {
    /// <summary>Contains the object id of the statement.</summary>
    public readonly int l;
    /// <summary>Contains the index of the converted parameter.</summary>
    public readonly int t;
    /// <summary>Contains the datatype number the parameter has been
    /// converted to.</summary>
    public readonly long N;
    /// <param name="objId">Object id.</param>
    /// <param name="index">Index of the converted parameter.</param>
    /// <param name="datatypeNr">Index of the new parameter
    /// type.</param>
    public Kza(int objId,int index,long datatypeNr) : base(255) {
      this.l = objId;
      this.t = index;
      this.N = datatypeNr;
    }
  }
  internal class Kzm {
    /// <summary>Contains the object id of the statement.</summary>
    public int W;
    /// <summary>Contains the parameter index of the  parameter.</summary>
    public int Y;
    /// <summary>Contains the tyoe number of the parameter.</summary>
    public int q;
    /// <summary>Contains the parameter name.</summary>
    public byte[] N;
    /// <summary>Contains the refcursor name.</summary>
    public string H;
    /// <summary>Contains the parameter name.</summary>
    public string v;
    /// <summary>Contains the refcursor parameter name.</summary>
    public string G;
    /// <summary>Contains the metadata about the parameter.</summary>
    public byte[] m;
    /// <summary>Contains the column data.</summary>
    public byte[] C;
    /// <summary>Contains the column data.</summary>
    public byte[] X;
    /// <param name="objId">Object id.</param>
    /// <param name="index">Parameter index.</param>
    /// <param name="datatypeNr">Data type number.</param>
    /// <param name="paramName">Parameter name.</param>
    public Kzm(int objId,int index,int datatypeNr,byte[] paramName,string refCursorName,string name,string refCursorParamName,byte[] metadata,byte[] columnData,byte[] extraColumnData) {
      W=objId;
      Y=index;
      q=datatypeNr;
      this.N=paramName;
      this.H=refCursorName;
      this.v=name;
      this.G=refCursorParamName;
      this.m=metadata;
      this.C=columnData;
      X=extraColumnData;
    }
  }
  internal class KzJ : KsJ {
    /// <summary>Contains the object id.</summary>
    public readonly int F;
    /// <summary>Contains the parameter index.</summary>
    public readonly int u;
    /// <summary>Contains the temp value.</summary>
    public readonly object S;
    /// <summary>Contains the key object.</summary>
    public readonly object K;
    /// <param name="objId">Object id.</param>
    /// <param name="index">Parameter index.</param>
    /// <param name="temp">Temp value.</param>
    /// <param name="key">Key object.</param>
    public KzJ(int objId,int index,object temp,object key) : base(227) {
      F=objId;
      u=index;
      S=temp;
      K=key;
    }
  }
  internal class KzF : KsJ {
    /// <summary>Object id of the statement.</summary>
    public readonly int E;
    /// <summary>Internal type number.</summary>
    public readonly byte C;
    /// <summary>Internal type number.</summary>
    public readonly byte S;
    public readonly string r;
    /// <summary>SQL type name.</summary>
    public readonly string a;
    /// <summary>Native type name.</summary>
    public readonly string T;
    /// <summary>Index of the parameter.</summary>
    public readonly int d;
    /// <param name="objId">Object id.</param>
    /// <param name="intTypeNo">Internal type number.</param>
    /// <param name="intTypeNo2">Internal type number.</param>
    /// <param name="sqlType">SQL type name.</param>
    /// <param name="natType">Native type name.</param>
    /// <param name="index">Index of the parameter.</param>
    public KzF(int objId,byte intTypeNo,byte intTypeNo2,string typeName,string sqlType,string natType,int index) : base(170) {
      E=objId;
      this.C=intTypeNo;
      S=intTypeNo2;
      r=typeName;
      this.a=sqlType;
      T=natType;
      d=index;
    }
  }
  /// <summary>
  /// Execute event with code 174 that wraps a keyed map of byte arrays.
  /// </summary>
  internal class KzE : KsJ {
    private GYl<int, byte[]> values;
    public KzE(GYl<int, byte[]> values) : base(174) {
      this.values=values;
    }
    private bool HasKey(int key) {
      return values.ContainsKey(key);
    }
    /// <summary>
    /// Reads only the first byte of entry 4 as an unsigned value from 0 to 255, and returns -1 when
    /// that entry is absent. An empty array under key 4 throws instead of returning -1.
    /// </summary>
    public int f() {
      int result;
      if(!HasKey(4)) {
        result=-1;
      }
      else {
        result=values.E(4)[0] & 255;
      }
      return result;
    }
  }
  internal class KzP {
    /// <summary>Contains the type of the undefined column.</summary>
    public short M=0;
    /// <summary>Contains the length of the undefined column.</summary>
    public long m=0L;
    /// <summary>Contains the columns meta data.</summary>
    public byte[] w=null;
    internal static byte[] D;
    public KzP() {
    }
  }
  internal class Kzi : KsJ {
    /// <summary>Contains the temp table name.</summary>
    public string d;
    /// <summary>Contains the mapped name.</summary>
    public string s;
    /// <param name="tablename">Name of the temp table.</param>
    /// <param name="mappedName">The mapped name.</param>
    public Kzi(string tablename,string mappedName) : base(238) {
      d=tablename;
      s=mappedName;
    }
  }
  internal abstract class KzY {
    /// <summary>Contains the packet payload size.</summary>
    public long k;
    /// <summary>Contains the packet command id.</summary>
    public int J;
    /// <summary>Contains the packet payload.</summary>
    public byte[] r;
    protected KzY() {
    }
  }
  internal class KzW : KsJ {
    /// <summary>Statement object id.</summary>
    public readonly long V;
    /// <summary>Internal type.</summary>
    public readonly byte f;
    /// <summary>Internal type.</summary>
    public readonly byte E;
    /// <summary>Class name.</summary>
    public readonly string dmn;
    /// <summary>C type name.</summary>
    public readonly string dmo;
    /// <summary>Native type name.</summary>
    public readonly string G;
    /// <summary>Parameter index.</summary>
    public readonly long o;
    /// <param name="objId">Statement object id.</param>
    /// <param name="intTypeNo">Internal type.</param>
    /// <param name="intTypeNo2">Internal type.</param>
    /// <param name="rClass">Class name.</param>
    /// <param name="cType">C type name.</param>
    /// <param name="natType">Native type name.</param>
    /// <param name="index">Parameter index.</param>
    public KzW(long objId,byte intTypeNo,byte intTypeNo2,string rClass,string cType,string natType,long index) : base(171) {
      V=objId;
      f=intTypeNo;
      E=intTypeNo2;
      dmn=rClass;
      dmo=cType;
      this.G=natType;
      o=index;
    }
  }
  internal class Kzx {
    public long d=0L;
    public long e=0L;
    public long W=0L;
    public long m=0L;
    public long G=0L;
    public long n=0L;
    public byte C=0;
    public byte N=0;
    public byte dmp=0;
    public byte D=0;
    public int dmq=0;
    public byte[] B=new byte[4];
    public string L=null;
    public string dmr=null;
    public string A=null;
    public string U=null;
    public string S=null;
    public KzP[] V=null;
    public string J=null;
    public string x=null;
    public string F=null;
    public byte[] dms=new byte[6];
    public byte[] dmt=null;
    public string I=null;
    public string H=null;
    public long X=0L;
    public Kzx() {
    }
  }
  internal sealed class KzC : KsJ {
    /// <summary>Contains the object id.</summary>
    public readonly int E;
    /// <summary>Contains the time when the statement was prepared sent
    /// in microseconds.</summary>
    public readonly long l;
    /// <summary>Contains the statement.</summary>
    public readonly string o;
    /// <summary>Contains the parameter datatype numbers.</summary>
    public readonly int[] c;
    /// <param name="objId">Statement object id.</param>
    /// <param name="prepareTime">Microseconds since unix time the
    /// statement was prepared.</param>
    /// <param name="query">SQL query.</param>
    /// <param name="paramTypeNrs">Type numbers of the function parameters.
    /// </param>
    public KzC(int objId,long prepareTime,string query,int[] paramTypeNrs) : base(173) {
      E=objId;
      this.l=prepareTime;
      o=query;
      c=paramTypeNrs;
    }
  }
  /// <summary>
  /// Groups the prepare event with its type events, value events and execute event for one
  /// statement.
  /// </summary>
  internal sealed class KzB {
    public readonly KzC R;
    public readonly vaG<KzF> b;
    public readonly vaG<KzJ> W;
    public readonly KzE dmu;
    public KzB(KzC prepareEvent,vaG<KzF> typeEvents,vaG<KzJ> valueEvents,KzE executeEvent) {
      this.R=prepareEvent;
      b=typeEvents;
      W=valueEvents;
      dmu=executeEvent;
    }
  }
  /// <summary>
  /// The payload holds the link id in bytes 0 to 7 and the low 32 bits of the timestamp in bytes 8
  /// to 11, so the high half of the timestamp is dropped.
  /// </summary>
  internal class Kzd : KzY {
    /// <param name="linkId">The linkId of the package.</param>
    /// <param name="timestamp">The timestamp when the object was
    /// created on the client.</param>
    public Kzd(long linkId,long timestamp) {
      r=new byte[12];
      KYx.m(r, 0, linkId);
      // The mask keeps only the low 32 bits, so a timestamp of 0x1_0000_0005 is written as 5.
      KYx.y(r, 8, (int) (4294967295L & timestamp));
      J=2;
      // The size field is set to 18 while the payload buffer holds 12 bytes, so k and r.Length are
      // not the same value.
      k=18L;
    }
  }
  internal sealed class Kzs : KsJ {
    /// <summary>Contains the statement id.</summary>
    public readonly int W;
    /// <summary>Contains the result id.</summary>
    public readonly int o;
    /// <summary>Contains the number of rows in the block.</summary>
    public readonly int h;
    /// <param name="statementId">Statement id.</param>
    /// <param name="resultId">Result id.</param>
    /// <param name="rowsInBlock">Number of rows in the block.
    /// </param>
    public Kzs(int statementId,int resultId,int rowsInBlock) : base(101) {
      W=statementId;
      o=resultId;
      h=rowsInBlock;
      // Clears the inherited field p so that a block-count event never carries a value from the
      // base class.
      p=null;
    }
  }
  internal sealed class Kzq : KsJ {
    /// <summary>Contains the object id.</summary>
    public readonly int[] Q;
    /// <param name="objIds">object ids</param>
    public Kzq(int[] objIds) : base(169) {
      Q=objIds;
    }
  }
  internal class Kzz {
    /// <summary>The column.</summary>
    public string N;
    /// <summary>The min length.</summary>
    public byte Y;
    /// <summary>The command.</summary>
    public RHU Q;
    /// <summary>The value.</summary>
    public object H;
    /// <summary>The query.</summary>
    public string E;
    /// <summary>Caching metadata..</summary>
    public byte[] m;
    public Kzz() {
    }
  }
  internal class RHG {
    public long v=0L;
    public short X=0;
    public byte h=0;
    public string T="";
    public int t=0;
    public byte Y=0;
    public byte[] dmv=new byte[16];
    public byte[] J=new byte[20];
    public byte R=0;
    public byte[] D=new byte[32];
    public RHG() {
    }
  }
  internal sealed class RHK : KsJ {
    /// <summary>Encoding of the string.</summary>
    public readonly int A;
    /// <param name="encType">Encoding of the string.</param>
    public RHK(int encType) : base(121) {
      A=encType;
    }
  }
  internal sealed class RHR : KsJ {
    /// <summary>The name of the parameter.</summary>
    public readonly string J;
    /// <summary>Contains the object id.</summary>
    public readonly int g;
    /// <summary>Contains the internal type.</summary>
    public readonly byte T;
    /// <summary>Contains the length for decimal/varchar or a precision
    /// value for datetime</summary>
    public readonly long H;
    /// <summary>Contains the scale for decimal or fraction for
    /// datetime.</summary>
    public readonly short m;
    /// <summary>Contains the parameter subtype.</summary>
    public readonly RHU f;
    /// <summary>Contains convColumn.</summary>
    public readonly RHO u;
    /// <summary>Contains the object to be converted.</summary>
    public readonly object c;
    /// <param name="paramName">Name of the parameter to convert.</param>
    /// <param name="objId">Id of the statement object.</param>
    /// <param name="intTypeNo">Internal type of the parameter.
    /// </param>
    /// <param name="precision">Length for decimal/varchar or a
    /// precision for datetime.</param>
    /// <param name="scale">Scale for decimal or fraction for
    /// datetime.</param>
    /// <param name="subType">Parameter subtype.</param>
    /// <param name="convCol">Conversion column.</param>
    /// <param name="tobeConv">Value to be converted.</param>
    public RHR(string paramName,int objId,byte intTypeNo,long precision,short scale,RHU subType,RHO convCol,object tobeConv) : base(172) {
      J=paramName;
      g=objId;
      T=intTypeNo;
      this.H=precision;
      this.m=scale;
      f=subType;
      u=convCol;
      c=tobeConv;
    }
  }
  internal class RHl {
    public bool P=false;
    public bool N=false;
    public RHl() {
    }
  }
  internal class RHN {
    public RHN() {
    }
  }
  internal sealed class RHt : KsJ {
    /// <summary>Id of the new stringtable entry.</summary>
    public readonly byte[] H;
    /// <param name="stringId">Id of the new stringtable entry.
    /// </param>
    public RHt(byte[] stringId) : base(237) {
      this.H=stringId;
    }
  }
  internal sealed class RHO {
    public readonly long Q;
    /// <summary>Contains internal sqltype number.</summary>
    public readonly RHU a;
    /// <summary>Contains the octet length.</summary>
    public readonly byte r;
    /// <summary>Contains the name.</summary>
    public readonly string V;
    /// <summary>Contains the precision.</summary>
    public readonly byte S;
    /// <summary>Contains the scale.</summary>
    public readonly byte T;
    /// <param name="columnNumber">The number of the column.</param>
    /// <param name="intSqlType">Internal SQLType.</param>
    /// <param name="octetLength">Octet length.</param>
    /// <param name="name">Name.</param>
    /// <param name="precision">Precision.</param>
    /// <param name="scale">Scale.</param>
    public RHO(long columnNumber,RHU intSqlType,byte octetLength,string name,byte precision,byte scale) {
      Q=columnNumber;
      this.a=intSqlType;
      r=octetLength;
      V=name;
      S=precision;
      T=scale;
    }
  }
  internal class RHa {
    public RHa() {
    }
  }
  internal class RHU {
    public int dnc;
    public long o;
    public KzR dnd;
    public string N;
    public short V;
    public short dne;
    public RHm dnf;
    public RHJ dng;
    public RHU() {
    }
    private RHU(int typeNumber,KzR encInfo) {
      dnc=typeNumber;
      o=0L;
      dnd=encInfo;
      V=0;
      dne=0;
    }
    private RHU(int typeNumber) : this(typeNumber,null) {
    }
    /// <summary>
    /// Every factory copies one of the shared static prototypes through S() and then overwrites its
    /// size fields. The prototypes themselves are never changed, so they can be shared.
    /// </summary>
    public static RHU I(short size,KzR encInfo) {
      RHU type=DO.S();
      type.o=size;
      type.dnd=encInfo;
      type.V=0;
      type.dne=0;
      return type;
    }
    public static RHU I(short size) {
      RHU type=Df.S();
      type.o=size;
      type.dnd=null;
      type.V=0;
      type.dne=0;
      return type;
    }
    public static RHU I() {
      RHU type=Df.S();
      type.o=65535L;
      type.dnd=null;
      type.V=0;
      type.dne=0;
      return type;
    }
    public static RHU x(short size,KzR encInfo) {
      RHU type=DW.S();
      // The size is doubled, so 100 characters give an octet length of 200. The product is
      // computed as an int, so negative sizes carry straight through.
      type.o=size * 2;
      type.dnd=encInfo;
      type.V=0;
      type.dne=0;
      return type;
    }
    public static RHU x(KzR encInfo) {
      RHU type=Dx.S();
      // The largest length used here, one below int.MaxValue.
      type.o=2147483646L;
      type.dnd=encInfo;
      type.V=0;
      type.dne=0;
      return type;
    }
    public static RHU p(KzR encInfo) {
      RHU type=DW.S();
      type.o=65535L;
      type.dnd=encInfo;
      type.V=0;
      type.dne=0;
      return type;
    }
    /// <summary>
    /// The size is fixed at 17 whatever the precision, and V and dne hold the precision and scale.
    /// </summary>
    public static RHU p(byte precision,byte scale) {
      RHU type=dna.S();
      type.o=17L;
      type.V=precision;
      type.dne=scale;
      type.dnd=null;
      return type;
    }
    public static RHU S(short size) {
      RHU type=l.S();
      type.o=size;
      type.V=0;
      type.dne=0;
      type.dnd=null;
      return type;
    }
    public static RHU G(bool value) {
      RHU type=s.S();
      // A true value gives size 0 and false gives size 1.
      type.o=value ? 0 : 1;
      type.V=0;
      type.dne=0;
      type.dnd=null;
      return type;
    }
    /// <summary>Creates a type with the specified size.
    /// Size 4 results in size 4, any other size in size 8.</summary>
    /// <param name="size">Must be 4 or 8</param>
    /// <returns>The created type.</returns>
    public static RHU A(short size) {
      RHU type=h.S();
      if(size == 4) {
        type.o=4L;
      }
      else {
        type.o=8L;
      }
      type.V=0;
      type.dne=0;
      type.dnd=null;
      return type;
    }
    public static RHU q(bool value) {
      RHU type=dmy.S();
      // A true value gives size 0 and false gives size 16.
      type.o=value ? 0 : 16;
      type.V=0;
      type.dne=0;
      type.dnd=null;
      return type;
    }
    /// <summary>Creates a type with the specified size.
    /// Values up to 24 give size 4, larger values size 8.</summary>
    /// <returns>The created type.</returns>
    public static RHU b(byte bits) {
      RHU type=n.S();
      type.o=bits <= 24 ? 4 : 8;
      type.V=(byte) (bits <= 24 ? 7 : 15);
      type.dne=0;
      type.dnd=null;
      return type;
    }
    /// <summary>
    /// The storage size comes from the raw scale before it is clamped. Scales 0 to 2 give 3, scales
    /// 3 to 4 give 4, and anything higher gives 5. The stored scale is then clamped to the range 1
    /// to 7, so a scale of 0 is stored as 1 but keeps size 3.
    /// </summary>
    public static RHU E(byte scale) {
      RHU type=dnb.S();
      if(scale <= 2) {
        type.o=3L;
      }
      else if(scale <= 4) {
        type.o=4L;
      }
      else {
        type.o=5L;
      }
      type.V=0;
      if(scale < 1) {
        scale=1;
      }
      else {
        scale=(byte) System.Math.Min(7, (int) scale);
      }
      type.dne=scale;
      type.dnd=null;
      return type;
    }
    /// <summary>
    /// Unlike the other factories, this one sets only the size and leaves V, dne and dnd as copied
    /// from the prototype J.
    /// </summary>
    public static RHU x() {
      RHU type=J.S();
      type.o=3L;
      return type;
    }
    /// <param name="precision">Precision (0-7) for time of day.</param>
    /// <returns>The created type.</returns>
    public static RHU k(short precision) {
      RHU type=U.S();
      if(precision <= 2) {
        type.o=6L;
      }
      else if(precision <= 4) {
        type.o=7L;
      }
      else {
        type.o=8L;
      }
      type.V=0;
      if(precision < 1) {
        precision=1;
      }
      else {
        // The clamp runs before the cast, so the cast to byte cannot wrap here.
        precision=(byte) System.Math.Min(7, (int) precision);
      }
      type.dne=precision;
      type.dnd=null;
      return type;
    }
    /// <param name="precision">Precision (0-7) for time of day.</param>
    /// <returns>The created type.</returns>
    public static RHU r(short precision) {
      RHU type=g.S();
      if(precision <= 2) {
        type.o=6L;
      }
      else if(precision <= 4) {
        type.o=7L;
      }
      else {
        type.o=8L;
      }
      type.V=0;
      if(precision < 1) {
        precision=1;
      }
      else {
        precision=(byte) System.Math.Min(7, (int) precision);
      }
      type.dne=precision;
      type.dnd=null;
      return type;
    }
    public static RHU p() {
      return Ds.S();
    }
    /// <summary>
    /// A shallow copy: dnd is shared with the source. The dnf and dng fields are not copied and
    /// stay null.
    /// </summary>
    public RHU S() {
      RHU copy=new RHU();
      copy.dnc=dnc;
      copy.o=o;
      copy.dnd=dnd;
      copy.N=this.N;
      copy.V=V;
      copy.dne=dne;
      return copy;
    }
    /// <summary>
    /// The shared encoding info given to the prototypes whose types carry character data.
    /// </summary>
    private static KzR defaultLatin1EncInfo=new KzR("SQL_Latin1_General_CP1_CI_AS", 38735446068L);
    public static RHU Y=new RHU(31);
    public static RHU D=new RHU(48);
    public static RHU C=new RHU(50);
    public static RHU M=new RHU(52);
    public static RHU f=new RHU(56);
    public static RHU g=new RHU(58);
    public static RHU T=new RHU(59);
    public static RHU O=new RHU(60);
    public static RHU W=new RHU(61);
    public static RHU K=new RHU(62);
    public static RHU dmw=new RHU(122);
    public static RHU dmx=new RHU(127);
    public static RHU dmy=new RHU(36);
    public static RHU l=new RHU(38);
    public static RHU dmz=new RHU(55);
    public static RHU v=new RHU(63);
    public static RHU s=new RHU(104);
    public static RHU dna=new RHU(106);
    public static RHU R=new RHU(108);
    public static RHU n=new RHU(109);
    public static RHU Q=new RHU(110);
    public static RHU h=new RHU(111);
    public static RHU J=new RHU(40);
    public static RHU dnb=new RHU(41);
    public static RHU U=new RHU(42);
    public static RHU z=new RHU(43);
    public static RHU DY=new RHU(47, defaultLatin1EncInfo);
    public static RHU DD=new RHU(39, defaultLatin1EncInfo);
    public static RHU DC=new RHU(45);
    public static RHU DM=new RHU(37);
    public static RHU Df=new RHU(165);
    public static RHU Dg=new RHU(167, defaultLatin1EncInfo);
    public static RHU DT=new RHU(173);
    public static RHU DO=new RHU(175, defaultLatin1EncInfo);
    public static RHU DW=new RHU(231, defaultLatin1EncInfo);
    public static RHU DK=new RHU(239, defaultLatin1EncInfo);
    public static RHU DA=new RHU(241);
    public static RHU DI=new RHU(240);
    public static RHU DE=new RHU(35, defaultLatin1EncInfo);
    public static RHU Dl=new RHU(34);
    public static RHU Dx=new RHU(99, defaultLatin1EncInfo);
    public static RHU Dv=new RHU(98);
    public static RHU Ds=new RHU(243);
  }
  internal class RHm {
    public readonly int P;
    public readonly string L;
    public readonly string g;
    public readonly string h;
    public readonly string R;
    public RHm(int id,string first,string second,string third,string fourth) {
      this.P=id;
      L=first;
      g=second;
      h=third;
      this.R=fourth;
    }
  }
  internal class RHJ {
    public readonly int c;
    public readonly string o;
    public readonly string x;
    public readonly string B;
    public RHJ(int id,string first,string second,string third) {
      c=id;
      o=first;
      this.x=second;
      this.B=third;
    }
  }
  /// <summary>Base class for sinks which contains the source and sections
  /// as fields.</summary>
  internal abstract class RHE {
    /// <summary>The KKH source.</summary>
    public KKH dnh;
    public Rd dni;
    protected internal int dnj;
    public KtB w=new KtB();
    public KtB G=new KtB();
    public KtB H=new KtB();
    public vaG<string> u=new vaG<string>();
    public vaG<string> Q=new vaG<string>();
    public abstract void BX(string value);
    public abstract void BK(KKH source);
    public abstract void Bw(object value);
    public abstract void aT();
    public abstract void lK(char[] buffer, int start, int length);
    public abstract void aB();
    public RHE() {
    }
    public RHE(KKH source) : this(source,true) {
    }
    /// <summary>
    /// BK runs inside the base constructor, before any field initialisers of the subclass have run.
    /// Subclasses must therefore set up their state lazily inside BK.
    /// </summary>
    public RHE(KKH source,bool initialize) {
      dnh=source;
      this.BK(source);
      if(initialize) {
        aT();
      }
    }
    public virtual void au() {
      dni=new Rd(dnh);
    }
    /// <summary>
    /// Maps the runtime subclass to its kind code. Order matters only if these types inherit from
    /// one another, and any unlisted subclass gives 11. E has no case for 9, 10 or 7, so t() and E
    /// do not round-trip for every kind.
    /// </summary>
    public RvR t() {
      if(this is RHq) {
        return (RvR) 0;
      }
      if(this is RHz) {
        return (RvR) 2;
      }
      if(this is RvG) {
        return (RvR) 4;
      }
      if(this is RvH) {
        return (RvR) 1;
      }
      if(this is RvJ) {
        return (RvR) 6;
      }
      if(this is RvF) {
        return (RvR) 8;
      }
      if(this is RvP) {
        return (RvR) 9;
      }
      if(this is Rvi) {
        return (RvR) 10;
      }
      if(this is RvE) {
        return (RvR) 7;
      }
      if(this is RHW) {
        return (RvR) 12;
      }
      if(this is RHP) {
        return (RvR) 13;
      }
      return (RvR) 11;
    }
    /// <param name="source">The config source.</param>
    public void I(KKH source) {
      // Settings stored under "OpSettings" take precedence over the individual keys. The per-key
      // values are read only when no such object exists.
      RvK settings=(RvK) source.Ji("OpSettings");
      if(settings == null) {
        this.x(source);
      }
      else {
        w.x(settings.G());
        this.G.x(settings.m());
        u.x((System.Collections.Generic.ICollection<string>) settings.A());
        Q.x((System.Collections.Generic.ICollection<string>) settings.k());
        this.H.x(settings.n());
      }
    }
    public static RHE E(RvR kind,KKH source) {
      if(kind == (RvR) 0) {
        return new RHq(source);
      }
      if(kind == (RvR) 1) {
        return new RvH(source);
      }
      if(kind == (RvR) 2) {
        return new RHz(source);
      }
      if(kind == (RvR) 4) {
        return new RvG(source);
      }
      if(kind == (RvR) 3) {
        return new Rvv(source);
      }
      if(kind == (RvR) 6) {
        return new RvJ(source);
      }
      if(kind == (RvR) 8) {
        return new RvF(source);
      }
      if(kind == (RvR) 12) {
        return new RHW(source,source.JN("filepath"),UK.PT(source.JN("append"),true));
      }
      if(kind == (RvR) 13) {
        return new RHP(source,null);
      }
      return new Rvl(source);
    }
    /// <summary>Adds settings directly from a KKH.</summary>
    /// <param name="source">The source object.</param>
    public void x(KKH source) {
      // Each name list is indexed alongside its path list. Both lists must have at least as many
      // entries as the name count.
      for(int i=0; i < source.JM("aggregatename"); i++) {
        w.O(source.Vs("aggregatepath", i), source.Vs("aggregatename", i));
      }
      for(int i=0; i < source.JM("elementname"); i++) {
        this.G.O(source.Vs("elementpath", i), source.Vs("elementname", i));
      }
      for(int i=0; i < source.JM("repeatelementxpath"); i++) {
        u.Add(source.Vs("repeatelementxpath", i));
      }
      for(int i=0; i < source.JM("subrepeatelement"); i++) {
        Q.Add(source.Vs("subrepeatelement", i));
      }
      for(int i=0; i < source.JM("delimitedname"); i++) {
        this.H.O(source.Vs("delimitedpath", i), source.Vs("delimitedname", i));
      }
    }
    public virtual string aa() {
      return null;
    }
  }
  internal class RHP : RHE {
    private UJ csvWriter;
    public RHP(KKH source,Ua stream) : base(source) {
      if(stream != null) {
        this.csvWriter.A(stream);
      }
    }
    /// <summary>Does nothing for CSV sink.</summary>
    public override void BX(string value) {
    }
    public override void BK(KKH source) {
      // Each option falls back to a default when it is absent: "," for the delimiter, a double
      // quote for the quote character, and NUL for the escape character.
      string delimiter=UK.Pa(source.JN("Delimiter"),",");
      bool trimSpaces=UK.PT(source.JN("TrimSpaces"),false);
      string rowDelimiter=source.JN("RowDelimiter");
      string quoteChar=UK.Pa(source.JN("QuoteChar"),"\"");
      string quoteEscapeChar=UK.Pa(source.JN("QuoteEscapeChar"),"\0");
      bool ignoreComments=UK.PT(source.JN("IgnoreCommentsAtStartOfFile"),true);
      // The value "NONE" turns quoting off by using NUL as the quote character.
      if(UK.Xd(UK.Pa(source.JN("QuoteChar"),"\""),"NONE")) {
        quoteChar="\0";
      }
      // BK runs from the base constructor, before the subclass constructor body. The writer is
      // therefore created here, and the constructor can then attach the stream to it.
      if(this.csvWriter == null) {
        this.csvWriter=new UJ(new UU(source),delimiter,trimSpaces,rowDelimiter);
        this.csvWriter.r(ignoreComments);
        // Only the first character of each option is used. An empty configured value would throw
        // here.
        this.csvWriter.S(quoteChar[0]);
        this.csvWriter.x(quoteEscapeChar[0]);
      }
    }
    public override void Bw(object value) {
      if(value is Ua) {
        this.csvWriter.A((Ua) value);
      }
    }
    public override void aT() {
    }
    /// <summary>Handles data from the Xml parser.</summary>
    public override void lK(char[] buffer,int start,int length) {
      this.csvWriter.sP(buffer, start, length);
    }
    public override void aB() {
      try {
        this.csvWriter.sd();
      }
      catch(System.Exception ex) {
        // Any flush failure is wrapped in the driver's error with code "300", and the original is
        // kept as the inner exception.
        throw new tE("300",UK.Io(ex),ex);
      }
    }
  }
  internal partial class RHi : di , zs {
    protected internal KKH A;
    private di dataHandler;
    private GYl<int, System.Type> handlerTypes=new GYl<int, System.Type>();
    private GYl<int, RHi.cE> handlerOperations=new GYl<int, RHi.cE>();
    private KtE<int> handlerIds=new KtE<int>();
    private RHi.cE operation=RHi.cE.None;
    private vaG<RvY> handlers=new vaG<RvY>();
    private bool copyItemToOutput=false;

    public RHi() {
    }

    /// <summary>
    /// The order matters: handlers are built first, each is given the source, the data is then
    /// processed, and finally every handler is notified again.
    /// </summary>
    public virtual void YX(KKH source) {
      A=source;
      this.m();
      Kts<RvY> handlerEnumerator=handlers.v();
      try {
        while(handlerEnumerator.MoveNext()) {
          handlerEnumerator.Current.BY(A);
        }
      }
      finally {
        if(handlerEnumerator != null) {
          ((System.IDisposable) handlerEnumerator).Dispose();
        }
      }
      aQ();
      handlerEnumerator=handlers.v();
      try {
        while(handlerEnumerator.MoveNext()) {
          handlerEnumerator.Current.BR(source);
        }
      }
      finally {
        if(handlerEnumerator != null) {
          ((System.IDisposable) handlerEnumerator).Dispose();
        }
      }
    }
    /// <summary>
    /// Subclasses must override this unless a data handler has been set; otherwise it throws.
    /// </summary>
    public virtual void aQ() {
      if(dataHandler == null) {
        throw RHx.k("You must override this method.");
      }
      A.KQ(dataHandler,A.uP(),(zs) this);
    }
    /// <summary>
    /// Each handler sees the item in list order. Only handlers that accept it process it, and one
    /// that asks to stop ends the loop. The item goes on to the output step only when no handler
    /// marked it as handled.
    /// </summary>
    public void gX(Klm item) {
      bool handled=false;
      Kts<RvY> handlerEnumerator=handlers.v();
      try {
        while(handlerEnumerator.MoveNext()) {
          RvY handler=handlerEnumerator.Current;
          handler.Bg(item);
          if(handler.ah()) {
            handler.BV(item);
            if(handler.Qd()) {
              handled=true;
            }
            if(handler.aZ()) {
              break;
            }
          }
        }
      }
      finally {
        if(handlerEnumerator != null) {
          ((System.IDisposable) handlerEnumerator).Dispose();
        }
      }
      if(!handled) {
        if(copyItemToOutput) {
          RHB.n(item,A.uX());
        }
        A.ul();
      }
    }
    /// <summary>
    /// The operation is read from the "_op" setting only while it is still None. Handler types are
    /// added once each, and only when they are registered for that operation and the operation is
    /// allowed.
    /// </summary>
    public void m() {
      if(operation == RHi.cE.None) {
        S(A.uP().JZ("_op"));
      }
      foreach(int id in handlerIds) {
        if(handlerOperations.E(id).Equals(operation) && IsOperationAllowed(operation) && !RHB.E(handlers.m(), handlerTypes.E(id))) {
          handlers.Add((RvY) RHB.I(handlerTypes.E(id)));
        }
      }
      copyItemToOutput=UK.PT(A.JN("copyitemtooutputitem"),false);
    }
    private bool IsOperationAllowed(RHi.cE op) {
      // A select is blocked whenever the check on the source returns true; every other operation
      // is always allowed.
      if(op.Equals(RHi.cE.Select)) {
        return !BH.U(A);
      }
      return true;
    }
    /// <param name="op">the operation to use.</param>
    public void S(string op) {
      if(UK.cV(op,"select",true)) {
        operation=RHi.cE.Select;
      }
      else if(UK.cV(op,"insert",true)) {
        operation=RHi.cE.Insert;
      }
      else if(UK.cV(op,"update",true)) {
        operation=RHi.cE.Update;
      }
      else if(UK.cV(op,"listviews",true)) {
        operation=RHi.cE.ListViews;
      }
      else if(UK.cV(op,"listtables",true)) {
        operation=RHi.cE.ListTables;
      }
      else if(UK.cV(op,"listcolumns",true)) {
        operation=RHi.cE.ListColumns;
      }
      else {
        operation=RHi.cE.None;
      }
    }
    public string YK() {
      return "";
    }
  }
}
