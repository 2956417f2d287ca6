/*
 * Configures and drives readers that walk OData responses in JSON or XML and map their paths onto
 * named values. Qzv reads its options in the constructor and builds path maps for a JSON reader
 * (QzO when a navigation property is set, dJ otherwise) and for a QzS XML reader. It takes the
 * format from settings or yK, receives data through yy or aO, and finishes with Ka, KI or fy;
 * failures while feeding are held and rethrown by Ka. QzU gathers a column's metadata from a vvU
 * into public fields and can copy them onto another instance. QzH lists candidate error message
 * and code paths, and QGp with its subclasses holds a few strings and tests Edm type names against
 * fixed lists.
 */
using System;
namespace belmelia
{
  /// <summary>
  /// Base for type checks: subclasses implement SR over a type name and a value, while the base
  /// only stores five strings, a text and a flag through plain setters and getters.
  /// </summary>
  internal abstract class QGp
  {
    private string text;
    private string first;
    private string second;
    private string third;
    private string fourth;
    private string fifth;
    private bool enabled;
    public abstract bool SR(string p0, string p1);
    /// <summary>
    /// Assigns all five strings at once; A, e, M, X and h return them in the same order.
    /// </summary>
    public void w(string value1, string value2, string value3, string value4, string value5)
    {
      first = value1;
      second = value2;
      third = value3;
      fourth = value4;
      fifth = value5;
    }

    public string j()
    {
      return text;
    }

    public void t(string value)
    {
      text = value;
    }

    public string A()
    {
      return first;
    }

    public string e()
    {
      return second;
    }

    public string M()
    {
      return third;
    }

    public string X()
    {
      return fourth;
    }

    public string h()
    {
      return fifth;
    }

    public bool u()
    {
      return enabled;
    }

    /// <summary>
    /// Returns the negation of its argument; subclasses may override it.
    /// </summary>
    public virtual bool G(bool value)
    {
      return !value;
    }

    public void D(bool value)
    {
      enabled = value;
    }

    /// <summary>
    /// Tests the type name against the five Edm date and time names in dateTypes through rH.Ct,
    /// passing false as its third argument.
    /// </summary>
    public bool u(string typeName)
    {
      return rH.Ct(dateTypes, typeName, false);
    }

    /// <summary>
    /// Exact, case-sensitive match, so "edm.boolean" gives false and a null typeName throws
    /// NullReferenceException.
    /// </summary>
    public bool c(string typeName)
    {
      return typeName.Equals("Edm.Boolean");
    }

    private readonly string[] dateTypes = new string[]{"Edm.Date", "Edm.DateTime", "Edm.DateTimeOffset", "Edm.Time", "Edm.TimeOfDay"};

        protected QGp()
        {
        }
    }

    internal class QGG : QGp
  {
    /// <summary>
    /// Returns true when rH.Dk finds no match for the type name in J, or finds the value in f; with
    /// Dk as a membership test, ("Edm.Int32", "NaN") gives true and ("Edm.Int32", "12") gives
    /// false.
    /// </summary>
    public override bool SR(string typeName, string value)
    {
      return !rH.Dk(this.J, typeName) || rH.Dk(f, value);
    }

    /// <summary>
    /// Protected internal, so subclasses can change which types SR restricts; only Int16 and Int32
    /// are listed here.
    /// </summary>
    protected internal string[] J = new string[]{"Edm.Int16", "Edm.Int32"};
    protected internal string[] f = new string[]{"NaN", "INF", "-INF"};

        public QGG()
        {
        }
    }

    internal class QGz : QGp
  {
    /// <summary>
    /// Same rule as QGG.SR but over eight numeric Edm types, held in private arrays that subclasses
    /// cannot replace.
    /// </summary>
    public override bool SR(string typeName, string value)
    {
      return !rH.Dk(numericTypes, typeName) || rH.Dk(specialValues, value);
    }

    private readonly string[] numericTypes = new string[]{"Edm.Byte", "Edm.SByte", "Edm.Int16", "Edm.Int32", "Edm.Int64", "Edm.Single", "Edm.Double", "Edm.Decimal"};
    private readonly string[] specialValues = new string[]{"NaN", "INF", "-INF"};

        public QGz()
        {
        }
    }

    /// <summary>
    /// Column descriptor with public mutable fields; the parameterless constructor keeps the
    /// defaults below, and the vvU constructor fills most of them from a column's properties.
    /// </summary>
    internal class QzU
  {
    public string J = "";
    public string q = "";
    /// <summary>
    /// x and H start at -1 and D at -99; the vvU constructor overwrites D from column.Y() but
    /// leaves x and H untouched.
    /// </summary>
    public int x = -1;
    public int H = -1;
    public int D = -99;
    /// <summary>
    /// T starts as "SYSTEM" and is neither set by the vvU constructor nor copied by i.
    /// </summary>
    public string T = "SYSTEM";
    public string o = "";
    public string m = null;
    public string v = "";
    public string L = "";
    public string w = "";
    public string r = "";
    public string k = "";
    public string U = "";
    public string h = "";
    public string dyu = "";
    public string s = "";
    public string g = "";
    public string P = "";
    public string c = "";
    public string b = "";
    public string y = "";
    public string F = "";
    public QOK<QGT> B = null;
    public bool dyv = false;
    public bool f = false;
    public bool M = false;
    public bool j = false;
    public bool dyw = false;
    public bool dyx = true;
    public bool dyy = false;
    public bool dyz = false;
    public bool d = false;
    public bool dza = false;
    public bool dzb = false;
    public bool dzf = true;
    public bool n = true;
    public bool dzg = true;
    public bool dzh = false;
    public vJd<string, string> t = null;
    public vJd<string, QzU> dzi = null;

        public QzU()
        {
        }

        /// <summary>
        /// Flags stored as string properties are converted through rH.DF with false as the second
        /// argument; the other values come from typed vvU accessors or dE lookups by key.
        /// </summary>
        public QzU(vvU column)
        {
      this.J = column.w();
      q = string.Concat(column.u());
      this.v = column.dE("other:entityname");
      D = column.Y();
      o = column.dE("other:internaldatatype");
      m = column.o();
      w = column.dE("other:internalcolumnname");
      k = column.dE("other:navigationentityset");
      this.U = column.dE("other:navgationreftable");
      r = column.dE("other:naviscollection");
      g = column.dE("other:parententityset");
      P = column.Z();
      this.c = column.dE("other:schemanamespace");
      b = column.i();
      y = column.r();
      dyw = rH.DF(column.dE("other:isenumeration"), false);
      M = column.G();
      dyx = column.t();
      dyv = rH.DF(column.dE("other:internalkey"), false);
      f = column.V();
      dyy = rH.DF(column.dE("other:isnavigation"), false);
      j = rH.DF(column.dE("other:iscollection"), false);
      dyz = rH.DF(column.dE("required"), false);
      dza = rH.DF(column.dE("ispseudocolumn"), false);
      h = column.dE("other:navproperty");
      dzh = rH.DF(column.dE("other:isComputed"), false);
      // t stays null when vI() yields no names; it is created at the first name, and each name is
      // stored with its dE value.
      foreach (string name in column.vI())
      {
        if (t == null)
        {
          t = new vJd<string, string>();
        }

        t.k(name, column.dE(name));
      }
    }

    /// <summary>
    /// Copies values onto target field by field; T, L, d, dzb, dzh, t and dzi are not copied, so
    /// target keeps its own values for those.
    /// </summary>
    public void i(QzU target)
    {
      target.J = this.J;
      target.q = q;
      target.H = H;
      target.x = this.x;
      target.v = this.v;
      target.D = D;
      target.o = o;
      target.m = m;
      target.w = w;
      target.k = k;
      target.U = this.U;
      target.r = r;
      target.dyu = dyu;
      target.s = s;
      target.g = g;
      target.P = P;
      target.c = this.c;
      target.b = b;
      target.y = y;
      target.F = F;
      target.dyw = dyw;
      target.B = B;
      target.M = M;
      target.dyx = dyx;
      target.dyv = dyv;
      target.f = f;
      target.dyy = dyy;
      target.j = j;
      target.dyz = dyz;
      target.dza = dza;
      target.dzg = dzg;
      target.n = n;
      target.dzf = dzf;
      target.h = h;
    }
  }

  /// <summary>
  /// Two path tables assigned once by the static constructor: i for message paths under /json,
  /// /error, /entry and /feed, and v for code paths under /json and /error. Both arrays are public
  /// and writable.
  /// </summary>
  internal class QzH
  {
    public static string[] i;
    public static string[] v;

        static QzH()
        {
    i = new string[]
    {
      "/json/errorMessage",
      "/json/odata.error/message/value",
      "/json/odata.error/innererror/value",
      "/json/odata.error/innererror/message",
      "/json/error/message",
      "/json/error/innererror/internalexception/message",
      "/json/error/innererror/value",
      "/json/error/innererror/message",
      "/json/error/message/value",
      "/error/message",
      "/error/innererror/message",
      "/entry/content/properties/error/message",
      "/entry/content/properties/error/innererror/message",
      "/feed/error/message",
      "/feed/error/innererror/message"
    };
    v = new string[]
    {
      "/json/errorHttpCode",
      "/json/odata.error/code",
      "/json/error/code",
      "/json/error/error_code",
      "/error/code",
      "/error/innererror/code",
      "/error/error_code"
    };
    }
  }

  /// <summary>
  /// Options read in the constructor fix the reader layout; yO, yB and ym supply the URL, the
  /// header flag and the request that header rows need later.
  /// </summary>
  internal class Qzv : QGF, QGx, Az, AG, dU
{
    private string fullUrl;
    private readonly AY errorParser;
    /// <summary>
    /// First failure seen while feeding data; once set, yy and aO ignore further input and Ka
    /// rethrows it.
    /// </summary>
    private System.Exception error = null;
    private bool useIdUrl = false;
    private vJd<string, string> parentIds = new vJd<string, string>();
    public bool H = true;
    public bool D = false;
    public string t = "";
    public string dzj = "";
    /// <summary>
    /// parentType and navigationType select which repeat paths the setup methods build; they start
    /// as EntitySet and Collection.
    /// </summary>
    private string parentType = "EntitySet";
    private string navigationType = "Collection";
    private bool pushHeaders = false;
    private bool pushOnlyHeaders = false;
    /// <summary>
    /// Set by fy; afterwards Ka no longer pushes headers or pages for the dJ reader.
    /// </summary>
    private bool finished = false;
    private QzO jsonHandler = null;
    private dJ jsonReader = null;
    private QzS xmlReader = null;
    private QI request = null;

    /// <summary>
    /// All options are read before SetupJson and SetupXml run, since both build paths from dzj,
    /// parentType, navigationType, useIdUrl and t. SetupJson also rewrites NavigationCollection to
    /// EntitySet and NavigationEntity to Singleton before SetupXml reads parentType.
    /// </summary>
    public Qzv(QQU settings)
    {
      this.N = settings;
      this.ve(settings.OO("odataversion"));
      useIdUrl = rH.DF(this.N.OO("useidurl"), useIdUrl);
      pushOnlyHeaders = rH.DF(settings.OO("pushOnlyHeaders"), false);
      foreach (string key in settings.mT().BU("parentid:*"))
      {
        // QTA.M receives the full key and 9, the length of "parentid:".
        parentIds.k(QTA.M(key, 9), settings.OO(key));
      }

      if (!rH.Le(this.N.OO("format")))
      {
        // Upper-cased so the "JSON" and "XML" comparisons in yy, aO and Ka match; yK can replace
        // it later.
        dyo = this.N.OO("format").ToUpper();
      }

      if (!rH.Le(this.N.OO("collectionformat")))
      {
        t = this.N.OO("collectionformat").ToLower();
      }

      if (!rH.Le(this.N.OO("pushOnNavigation")))
      {
        dzj = this.N.OO("pushOnNavigation");
      }

      if (!rH.Le(this.N.OO("parentType")))
      {
        parentType = this.N.OO("parentType");
      }

      if (!rH.Le(this.N.OO("navigationType")))
      {
        navigationType = this.N.OO("navigationType");
      }

      // A CustomErrorParser object from settings takes the place of a new AY; SetupJson casts it
      // to AF for QzO, so there it must also be an AF or the cast throws InvalidCastException.
      errorParser = settings.Ox("CustomErrorParser") != null ? (AY)settings.Ox("CustomErrorParser") : new AY(settings);
      SetupJson(settings);
      SetupXml(settings);
    }

    public void yO(string url)
    {
      fullUrl = url;
    }

    public void yB(bool value)
    {
      pushHeaders = value;
    }

    public void ym(QI value)
    {
      request = value;
    }

    /// <summary>
    /// Changes the version and rebuilds only the JSON side; the XML reader keeps its paths.
    /// </summary>
    public void yx(string version)
    {
      this.ve(version);
      SetupJson(this.N);
    }

    /// <summary>
    /// Forwards the value to the XML reader, which the constructor always creates, and to whichever
    /// JSON reader exists.
    /// </summary>
    public void yl(string value)
    {
      xmlReader.so(value);
      if (jsonHandler != null)
      {
        jsonHandler.Hv(value);
      }

      if (jsonReader != null)
      {
        jsonReader.F(value);
      }
    }

    /// <summary>
    /// Only the json test ignores case: "Application/JSON" becomes JSON and "application/atom+xml"
    /// becomes XML, but "TEXT/XML" is stored as given and later makes yy record an invalid-markup
    /// error. An empty collection format takes the detected type's name.
    /// </summary>
    public void yK(string contentType)
    {
      if (!rH.Le(contentType) && contentType.ToLower().Contains("json"))
      {
        dyo = "JSON";
        if (t.Equals(""))
        {
          t = "json";
        }
      }
      else if (!rH.Le(contentType) && (contentType.Contains("xml") || contentType.Contains("atom")))
      {
        dyo = "XML";
        if (t.Equals(""))
        {
          t = "xml";
        }
      }
      else
      {
        // Null or empty content types also land here, so dyo can become null; yy and aO then throw
        // on dyo.Equals inside their try, and that exception is stored.
        dyo = contentType;
      }
    }

    /// <summary>
    /// Feeds a string chunk to the reader for the current format; failures are kept in error
    /// instead of thrown, so the caller sees them only from Ka.
    /// </summary>
    public void yy(string data)
    {
      if (error != null)
      {
        return;
      }

      try
      {
        if (dyo.Equals("JSON"))
        {
          if (jsonHandler != null)
          {
            // The collection format is reapplied before every chunk, so a change to t between
            // calls takes effect.
            jsonHandler.HT(t);
            jsonHandler.A(data);
          }
          else
          {
            jsonReader.h(data);
          }
        }
        else if (dyo.Equals("XML"))
        {
          xmlReader.Z(t);
          xmlReader.X(data);
        }
        else
        {
          error = dY.k("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] { dyo });
        }
      }
      catch (System.Exception ex)
      {
        error = ex;
      }
    }

    /// <summary>
    /// Same dispatch as yy for count characters of buffer starting at offset.
    /// </summary>
    public void aO(char[] buffer, int offset, int count)
    {
      if (error != null)
      {
        return;
      }

      try
      {
        if (dyo.Equals("JSON"))
        {
          if (jsonHandler != null)
          {
            jsonHandler.HT(t);
            jsonHandler.k(buffer, offset, count);
          }
          else
          {
            jsonReader.s(buffer, offset, count);
          }
        }
        else if (dyo.Equals("XML"))
        {
          xmlReader.Z(t);
          xmlReader.G(buffer, offset, count);
        }
        else
        {
          error = dY.k("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] { dyo });
        }
      }
      catch (System.Exception ex)
      {
        error = ex;
      }
    }

    /// <summary>
    /// A parser-reported error wins over a stored feeding error, and either one stops before any
    /// reader is finished. Each present reader is then flushed; header rows and paging follow only
    /// when that reader's counter (w or S) is 0, or, for dJ, when fy has not run.
    /// </summary>
    public void Ka()
    {
      if (errorParser != null && errorParser.h() != null)
      {
        throw errorParser.h();
      }
      if (error != null)
      {
        throw error;
      }

      if (jsonHandler != null)
      {
        jsonHandler.A();
        if (jsonHandler.w == 0)
        {
          PushHeaders();
          if (!rH.Le(jsonHandler.x))
          {
            KeepPaging(jsonHandler.x);
          }
          else if (jsonHandler.r() && !rH.Le(this.N.OO("top")))
          {
            KeepPaging("cdataoffset");
          }
        }
      }

      if (jsonReader != null)
      {
        jsonReader.X();
        if (!finished)
        {
          PushHeaders();
          if (!rH.Le(jsonReader.n()))
          {
            KeepPaging(jsonReader.n());
          }
        }
      }

      // The XML reader always exists, so the format check keeps it from being finished for JSON
      // responses.
      if (xmlReader != null && "XML".Equals(dyo))
      {
        xmlReader.o();
        if (xmlReader.S == 0)
        {
          PushHeaders();
          if (!rH.Le(xmlReader.u))
          {
            KeepPaging(xmlReader.u);
          }
        }
      }
    }

    /// <summary>
    /// Does nothing when the connection's TC check for KeepPagingOnEmptyRows, given true as its
    /// second argument, returns false; otherwise it stores the offset under meta:keeppaging and
    /// calls mW. The connection setting must be an er or the cast throws.
    /// </summary>
    private void KeepPaging(string offset)
    {
      if (((er)this.N.Ox("connection")).TC("KeepPagingOnEmptyRows", true))
      {
        this.N.mI().Bg(true);
        this.N.gC("meta:keeppaging", offset);
        this.N.mW();
      }
    }

    /// <summary>
    /// Needs both flags; with pushOnlyHeaders off, header rows are written only by fy.
    /// </summary>
    private void PushHeaders()
    {
      if (pushHeaders && pushOnlyHeaders)
      {
        this.N.mI().Bg(true);
        this.N.mI().gx("pushOnlyHeaders", "true");
        AddHeaderRows(this.N);
        this.N.mW();
      }
    }

    public void KI()
    {
      Ka();
    }

    private void MapIdPaths(QOF map, string path)
    {
      map.F(path + "/__metadata/uri", "id");
      map.F(path + "/__metadata/id", "id");
      map.F(path + "/[@odata.id]", "id");
    }

    private void MapEtagPaths(QOF map, string path)
    {
      map.F(path + "/__metadata/etag", "entry:entry_etag");
      map.F(path + "/[@odata.etag]", "entry:entry_etag");
    }

    /// <summary>
    /// Uses subRepeatPaths when it has entries, otherwise repeatPaths. Example: path "/json/value"
    /// with collections {"Tags"} maps "/json/value/Tags" to "Tags" in collectionMap, and adds the
    /// etag mappings and, with useIdUrl, the id mappings.
    /// </summary>
    private void MapRepeatPaths(QOF map, HBv<string> repeatPaths, HBv<string> subRepeatPaths, QOF collectionMap, string[] collections)
    {
      HBv<string> paths = subRepeatPaths.SW() > 0 ? subRepeatPaths : repeatPaths;
      using (QOp<string> enumerator = paths.r())
      {
        while (enumerator.MoveNext())
        {
          string path = enumerator.Current;
          MapEtagPaths(map, path);
          if (useIdUrl)
          {
            MapIdPaths(map, path);
          }

          if (collections != null)
          {
            foreach (string collection in collections)
            {
              collectionMap.F(string.Concat(path, "/", collection), collection);
            }
          }
        }
      }
    }

    /// <summary>
    /// Collections only, under the Atom content/properties element: "/feed/entry" with "Tags" gives
    /// "/feed/entry/content/properties/Tags".
    /// </summary>
    private void MapXmlCollections(HBv<string> repeatPaths, HBv<string> subRepeatPaths, QOF collectionMap, string[] collections)
    {
      HBv<string> paths = subRepeatPaths.SW() > 0 ? subRepeatPaths : repeatPaths;
      using (QOp<string> enumerator = paths.r())
      {
        while (enumerator.MoveNext())
        {
          string path = enumerator.Current;
          if (collections != null)
          {
            foreach (string collection in collections)
            {
              collectionMap.F(string.Concat(path, "/content/properties/", collection), collection);
            }
          }
        }
      }
    }

    /// <summary>
    /// A non-empty dzj selects QzO with repeat and sub-repeat paths around the navigation property;
    /// otherwise dJ gets feed or entity paths. Both get count paths, and only dJ gets next-page
    /// paths.
    /// </summary>
    private void SetupJson(QQU settings)
    {
      string[] collections = null;
      if (!rH.Le(settings.OO("collections")))
      {
        collections = rH.Ac(settings.OO("collections"), true);
      }

      QOF map = new QOF();
      QOF collectionMap = new QOF();
      HBv<string> repeatPaths = new HBv<string>();
      HBv<string> subRepeatPaths = new HBv<string>();
      // The rewritten value stays in the field, so later readers of parentType see EntitySet or
      // Singleton.
      if (parentType.Equals("NavigationCollection"))
      {
        parentType = "EntitySet";
      }
      else if (parentType.Equals("NavigationEntity"))
      {
        parentType = "Singleton";
      }

      string resultsPath = "/json/d/results/";
      // When J is exactly 1, results sit directly under /json/d/ instead of /json/d/results/.
      if (this.J == 1d)
      {
        resultsPath = "/json/d/";
      }

      string entityName = "";
      if (!rH.Le(settings.OO("xpathentityname")))
      {
        entityName = settings.OO("xpathentityname");
      }

      // Configured sub-repeat paths are loaded first, so the navigation paths below are appended
      // after them, and MapRepeatPaths then uses this list.
      int subRepeatCount = this.N.OQ("subrepeatXPaths");
      for (int i = 0; i < subRepeatCount; i++)
      {
        subRepeatPaths.Add(this.N.Nz("subrepeatXPaths", i));
      }

      if (!rH.Le(dzj))
      {
        jsonHandler = new QzO(settings);
        jsonHandler.Y(dd.Q);
        jsonHandler.HT(!rH.Le(t) ? t : "json");
        jsonHandler.HB(rH.DF(settings.OO("prettyprintaggregates"), true));
        jsonHandler.HM(false);
        jsonHandler.HQ(this);
        jsonHandler.c((AF)errorParser);
        // J of 4 or more uses the value-based layout; the else branch handles the d-wrapped layout
        // and still adds /json/value/ paths for EntitySet.
        if (this.J >= 4d)
        {
          if (parentType.Equals("EntitySet"))
          {
            if (!rH.Le(settings.OO("nestedExpandNavigationName")))
            {
              // Example: dzj "Orders" and nested name "Items" give repeat "/json/value/Orders" and
              // sub-repeat "/json/value/Orders/Items".
              repeatPaths.Add("/json/value/" + dzj);
              subRepeatPaths.Add("/json/value/" + dzj + "/" + settings.OO("nestedExpandNavigationName"));
              for (int i = 0; i < settings.OQ("elementmap:path"); i++)
              {
                map.F(settings.Nz("elementmap:path", i), settings.Nz("elementmap:name", i));
              }
            }
            else
            {
              repeatPaths.Add("/json/value");
              subRepeatPaths.Add("/json/value/" + dzj);
            }
          }
          else
          {
            repeatPaths.Add("/json");
            subRepeatPaths.Add("/json/" + dzj);
          }

          if (useIdUrl)
          {
            MapRepeatPaths(map, repeatPaths, subRepeatPaths, collectionMap, collections);
          }

          MapRepeatPaths(map, repeatPaths, subRepeatPaths, collectionMap, collections);
        }
        else
        {
          if (parentType.Equals("EntitySet"))
          {
            // Example with J 2 and dzj "Orders": Collection gives sub-repeat
            // "/json/d/results/Orders/results", otherwise "/json/d/results/Orders"; resultsPath
            // already ends in a slash.
            if (navigationType.Equals("Collection"))
            {
              repeatPaths.Add(resultsPath);
              subRepeatPaths.Add(resultsPath + dzj + "/results");
            }
            else
            {
              repeatPaths.Add(resultsPath);
              subRepeatPaths.Add(resultsPath + dzj);
            }

            repeatPaths.Add("/json/value/");
            subRepeatPaths.Add("/json/value/" + dzj);
          }
          else
          {
            repeatPaths.Add("/json/" + dzj);
            for (int i = 0; i < settings.OQ("elementmap:path"); i++)
            {
              map.F("/json/" + settings.Nz("elementmap:path", i), settings.Nz("elementmap:name", i));
            }

            // Mapped here while repeatPaths holds only "/json/" plus dzj (or the configured
            // sub-repeat paths, if any), and again below after the /json/d/ paths are added.
            MapRepeatPaths(map, repeatPaths, subRepeatPaths, collectionMap, collections);
            if (navigationType.Equals("Collection"))
            {
              repeatPaths.Add("/json/d/");
              subRepeatPaths.Add("/json/d/" + dzj + "/results");
            }
            else
            {
              repeatPaths.Add("/json/d/");
              subRepeatPaths.Add("/json/d/" + dzj);
            }
          }

          MapRepeatPaths(map, repeatPaths, subRepeatPaths, collectionMap, collections);
        }

        // Count can arrive as __count inside the d wrapper or as odata.count with or without @;
        // all three map to odata:count.
        map.F("/json/d/[@odata.etag]", "entry_etag");
        map.F("/json/d/__count", "odata:count");
        map.F("/json/[odata.count]", "odata:count");
        map.F("/json/[@odata.count]", "odata:count");
        jsonHandler.j(false);
        jsonHandler.G(subRepeatPaths);
        jsonHandler.HI(collectionMap);
        jsonHandler.r(true);
        jsonHandler.Hr(false);
        jsonHandler.i(map, repeatPaths, true);
      }
      else
      {
        jsonReader = new dJ(settings);
        jsonReader.q(dN.akg);
        jsonReader.X(rH.DF(settings.OO("prettyprintaggregates"), true));
        jsonReader.j(this);
        jsonReader.F('_');
        jsonReader.Y(errorParser);
        // Custom paths replace the default repeat paths entirely, and then no rename paths are
        // added.
        if (settings.OQ("setcustompaths") > 0)
        {
          for (int i = 0; i < settings.OQ("setcustompaths"); i++)
          {
            repeatPaths.Add(settings.Nz("setcustompaths", i));
          }
        }
        else if (parentType.Equals("EntitySet") && !"id".Equals(settings.OO("urltype")))
        {
          repeatPaths.Add("/json/d/results" + entityName);
          repeatPaths.Add("/json/value" + entityName);
          if (!rH.Le(settings.OO("FeedPotentialXpath")))
          {
            repeatPaths.Add(settings.OO("FeedPotentialXpath"));
          }

          AddRenamePaths(settings, "/json/d/results/", map);
          AddRenamePaths(settings, "/json/value/", map);
        }
        else
        {
          repeatPaths.Add("/json/d" + entityName);
          repeatPaths.Add("/json" + entityName);
          AddRenamePaths(settings, "/json/d/", map);
          AddRenamePaths(settings, "/json/", map);
        }

        MapRepeatPaths(map, repeatPaths, subRepeatPaths, collectionMap, collections);
        map.F("/json/d/[@odata.etag]", "entry_etag");
        // The three next-link forms map to meta:nextpage and are also passed to jsonReader.M
        // below.
        map.F("/json/d/__next", "meta:nextpage");
        map.F("/json/[odata.nextLink]", "meta:nextpage");
        map.F("/json/[@odata.nextLink]", "meta:nextpage");
        map.F("/json/d/__count", "odata:count");
        map.F("/json/[odata.count]", "odata:count");
        map.F("/json/[@odata.count]", "odata:count");
        QOJ keys = collectionMap.b();
        // Each collection mapping is copied into the element map twice: as written and in the form
        // rH.CK builds from it with "_" and "/".
        while (keys.yf())
        {
          string path = (string)keys.yC();
          string name = (string)collectionMap.w(path);
          map.F(path, name);
          map.F(rH.CK(path, "_", "/"), name);
        }

        for (int i = 0; i < settings.OQ("elementmap:path"); i++)
        {
          map.F("/json/" + settings.Nz("elementmap:path", i), settings.Nz("elementmap:name", i));
        }

        // Repeat-name mappings are passed only when setrepeatnameelementmap is set; their paths
        // get the same "/json/" prefix.
        if (rH.DF(this.N.OO("setrepeatnameelementmap"), false))
        {
          QOF repeatNameMap = new QOF();
          for (int i = 0; i < settings.OQ("repeatnameelementmap:path"); i++)
          {
            repeatNameMap.F("/json/" + settings.Nz("repeatnameelementmap:path", i), settings.Nz("repeatnameelementmap:name", i));
          }

          jsonReader.G(repeatNameMap);
        }

        jsonReader.M(rH.sg(new string[] { "/json/[@odata.nextLink]", "/json/d/__next", "/json/[odata.nextLink]" }));
        jsonReader.u(false);
        if (!rH.Le(this.N.OO("jsonvaluedelimiter")))
        {
          jsonReader.k(this.N.OO("jsonvaluedelimiter"));
        }

        jsonReader.fz(map);
        jsonReader.fH(repeatPaths);
      }
    }

    /// <summary>
    /// Pairs the i-th renamepath with the i-th rename; prefix "/json/value/", renamepath "Name" and
    /// rename "FullName" map "/json/value/Name" to "FullName". The loop count comes from renamepath
    /// alone.
    /// </summary>
    private static void AddRenamePaths(QQU settings, string prefix, QOF map)
    {
      for (int i = 0; i < settings.OQ("renamepath"); i++)
      {
        map.F(prefix + settings.Nz("renamepath", i), settings.Nz("rename", i));
      }
    }

    /// <summary>
    /// An explicit repeatpath wins; otherwise with dzj the inline expansion of the navigation
    /// becomes the sub-repeat path under the parent's entry or feed, and without dzj the parent
    /// type alone picks the repeat paths. A parentType outside the four known names leaves
    /// repeatPaths empty unless repeatpath is set.
    /// </summary>
    private void SetupXml(QQU settings)
    {
      xmlReader = new QzS(settings);
      xmlReader.Z(!rH.Le(t) ? t : "xml");
      xmlReader.s(true);
      xmlReader.ss(false);
      xmlReader.sP(this);
      xmlReader.L(rH.DF(settings.OO("setIndexParentNodes"), false));
      xmlReader.q(rH.DF(settings.OO("selfClosingElementAsNull"), true));
      string[] collections = null;
      if (!rH.Le(settings.OO("collections")))
      {
        collections = rH.Ac(settings.OO("collections"), true);
      }

      QOF map = new QOF();
      QOF collectionMap = new QOF();
      HBv<string> repeatPaths = new HBv<string>();
      HBv<string> subRepeatPaths = new HBv<string>();
      // Feed-level link rel and href attributes are always mapped.
      map.F("/feed/link@rel", "link_rel");
      map.F("/feed/link@href", "link_href");
      if (!rH.Le(settings.OO("repeatpath")))
      {
        repeatPaths.Add(settings.OO("repeatpath"));
      }
      else if (!rH.Le(dzj))
      {
        if (parentType.Equals("EntitySet"))
        {
          if (navigationType.Equals("Collection"))
          {
            subRepeatPaths.Add("/feed/entry/link/inline/feed/entry");
          }
          else
          {
            subRepeatPaths.Add("/feed/entry/link/inline/entry");
          }

          repeatPaths.Add("/feed/entry");
        }
        else if (parentType.Equals("Singleton"))
        {
          if (navigationType.Equals("Collection"))
          {
            subRepeatPaths.Add("/entry/link/inline/feed/entry");
          }
          else
          {
            subRepeatPaths.Add("/entry/link/inline/entry");
          }

          repeatPaths.Add("/entry");
        }
        else if (parentType.Equals("NavigationCollection"))
        {
          if (navigationType.Equals("Collection"))
          {
            subRepeatPaths.Add("/inline/feed/entry/link/inline/feed/entry");
          }
          else
          {
            subRepeatPaths.Add("/inline/feed/entry/link/inline/entry");
          }

          repeatPaths.Add("/inline/feed/entry");
        }
        else if (parentType.Equals("NavigationEntity"))
        {
          if (navigationType.Equals("Collection"))
          {
            subRepeatPaths.Add("/inline/entry/link/inline/feed/entry");
          }
          else
          {
            subRepeatPaths.Add("/inline/entry/link/inline/entry");
          }

          repeatPaths.Add("/inline/entry");
        }
      }
      else if (parentType.Equals("EntitySet") || parentType.Equals("Singleton"))
      {
        repeatPaths.Add("/feed/entry");
        repeatPaths.Add("/entry");
      }
      else if (parentType.Equals("NavigationCollection"))
      {
        repeatPaths.Add("/inline/feed/entry");
      }
      else if (parentType.Equals("NavigationEntity"))
      {
        repeatPaths.Add("/inline/entry");
      }

      // An extra subrepeatXPath is added in every case, including when repeatpath was set.
      if (!rH.Le(this.N.OO("subrepeatXPath")))
      {
        subRepeatPaths.Add(this.N.OO("subrepeatXPath"));
      }

      MapXmlCollections(repeatPaths, subRepeatPaths, collectionMap, collections);
      map.F("/feed/count", "odata:count");
      map.F("/inline/count", "odata:count");
      map.F("/inline/feed/count", "odata:count");
      map.F("/count", "odata:count");
      // Aggregate mappings go into the collection map after MapXmlCollections, so their paths are
      // used as given.
      for (int i = 0; i < settings.OQ("aggregate:name"); i++)
      {
        collectionMap.F(settings.Nz("aggregate:path", i), settings.Nz("aggregate:name", i));
      }

      for (int i = 0; i < settings.OQ("elementmap:name"); i++)
      {
        // Element map paths are used as given, without the "/json/" prefix the JSON side adds.
        map.F(settings.Nz("elementmap:path", i), settings.Nz("elementmap:name", i));
      }

      // rH.DF is given true as the fallback argument here.
      bool allRepeatElementTags = rH.DF(settings.OO("other:getallrepeatelementtags"), true);
      xmlReader.G(collectionMap);
      xmlReader.r(subRepeatPaths);
      xmlReader.q(map, repeatPaths, allRepeatElementTags);
    }

    /// <summary>
    /// Needs request set through ym; while it is null the first line throws NullReferenceException.
    /// Headers become numbered odata:header_name and odata:header_value entries from 1, and cookies
    /// follow as one more entry.
    /// </summary>
    private void AddHeaderRows(QQU settings)
    {
      QOF headers = request.s();
      QOF cookies = request.e();
      int index = 0;
      if (headers != null)
      {
        QOF columns = (QOF)settings.mI().mE();
        QON values = (QON)settings.mI().mR();
        // Adds a fullurl column once, padding the value list with nulls while values.F() is below
        // columns.c() - 1, then appending fullUrl after them.
        if (!columns.ContainsKey("fullurl"))
        {
          columns.F("fullurl", columns.c());
          while (values.F() < columns.c() - 1)
          {
            values.Add(null);
          }

          values.Add(fullUrl);
        }

        QOJ keys = headers.b();
        while (keys.yf())
        {
          index++;
          string name = (string)keys.yC();
          settings.mI().aT("odata:header_name", name, index);
          settings.mI().aT("odata:header_value", (string)headers.w(name), index);
        }
      }

      if (cookies != null)
      {
        QTT text = new QTT();
        QOJ keys = cookies.b();
        while (keys.yf())
        {
          string name = (string)keys.yC();
          // Joins cookies as name=value pairs separated by "; ": cookies a=1 and b=2 give "a=1;
          // b=2".
          text.BK(text.i() > 0 ? "; " : "").BK(name).BK("=").BK(cookies.w(name));
        }

        // The cookie entry takes the next index after the headers, or 1 when there were none; an
        // empty cookie map still yields one entry with an empty value.
        index++;
        settings.mI().aT("odata:header_name", "cookies", index);
        settings.mI().aT("odata:header_value", text.ToString(), index);
      }
    }

    /// <summary>
    /// Writes header rows once if enabled and clears pushHeaders so PushHeaders in Ka cannot write
    /// them again; finished also stops Ka from pushing headers and paging for dJ.
    /// </summary>
    public void fy(QQU settings)
    {
      finished = true;
      if (pushHeaders)
      {
        AddHeaderRows(settings);
        pushHeaders = false;
      }
      settings.mW();
    }

    /// <summary>
    /// Has an empty body, so calls to it have no effect.
    /// </summary>
    public void fl(HBv<QdM> a)
    {
    }
  }
}
