/*
 * Base for row parsers and writers. The context constructor stores the context, calls the virtual
 * Configure, and then calls Start unless told not to. Because of this, subclass overrides run
 * before the subclass constructor body. Path settings come either from an OperationSettings object
 * or from indexed context values. Create and GetKind map between ParserKind values and concrete
 * types.
 */
namespace ConnectionProperties
{
  internal abstract class RowParserBase
  {
    public PropertyMap Aggregates = new PropertyMap();
    public PropertyMap Elements = new PropertyMap();
    public PropertyMap DelimitedColumns = new PropertyMap();
    public ItemList2<string> RepeatElements = new ItemList2<string>();
    public ItemList2<string> SubRepeatElements = new ItemList2<string>();
    /// <summary>
    /// Only declared here; no shown code in this class reads or updates it.
    /// </summary>
    protected internal int RowCount;
    public ContextHandle Context;
    public RecordReader Reader;

    public abstract void AppendText(string text);
    public abstract void Configure(ContextHandle context);
    public abstract void WriteObject(object value);
    public abstract void Start();
    public abstract void WriteChars(char[] buffer, int offset, int count);
    public abstract void Finish();

    public RowParserBase()
    {
    }

    public RowParserBase(ContextHandle a) : this(a, true)
    {
      
    }

    public RowParserBase(ContextHandle a, bool b)
    {
      Context = a;
      // Configure and Start are virtual calls made before any subclass constructor body has run,
      // so overrides must not rely on fields set there.
      Configure(a);
      if (b)
      {
        Start();
      }
    }

    public virtual void CreateReader()
    {
      this.Reader = new RecordReader(Context);
    }

    public ParserKind GetKind()
    {
      ParserKind a;
      // The first matching type wins, and any type not listed reports Raw.
      if (this is XmlRecordWriter)
      {
        a = ParserKind.Xml;
      }
      else if (this is JsonRecordWriter)
      {
        a = ParserKind.Json;
      }
      else if (this is AlternateRecordWriter)
      {
        a = ParserKind.Alternate;
      }
      else if (this is GenericRecordWriter)
      {
        a = ParserKind.Generic;
      }
      else if (this is Format6RecordWriter)
      {
        a = ParserKind.Format6;
      }
      else if (this is Format8RecordWriter)
      {
        a = ParserKind.Format8;
      }
      else if (this is Format9RecordWriter)
      {
        a = ParserKind.Format9;
      }
      else if (this is Format10RecordWriter)
      {
        a = ParserKind.Format10;
      }
      else if (this is Format7RecordWriter)
      {
        a = ParserKind.Format7;
      }
      else if (this is FileResultWriter)
      {
        a = ParserKind.File;
      }
      else if (this is DelimitedParser)
      {
        a = ParserKind.Delimited;
      }
   else
      {
        a = ParserKind.Raw;
      }
      return a;
    }

    public void LoadOpSettings(ContextHandle a)
    {
      // An OpSettings object in the context supplies every path list; without one, the lists are
      // read from indexed context values.
      OperationSettings b = (OperationSettings)a.Co("OpSettings");
      if (b == null)
      {
        this.LoadPaths(a);
      }
      else
      {
        Aggregates.E(b.GetAggregatePaths());
        this.Elements.E(b.GetElementPaths());
        RepeatElements.Q(b.GetRepeatElementPaths());
        SubRepeatElements.Q(b.GetSubRepeatElements());
        DelimitedColumns.E(b.GetDelimitedPaths());
      }
    }

    public static RowParserBase Create(ParserKind a, ContextHandle b)
    {
      RowParserBase c;
      if (a == ParserKind.Xml)
      {
        c = new XmlRecordWriter(b);
      }
      else if (a == ParserKind.Generic)
      {
        c = new GenericRecordWriter(b);
      }
      else if (a == ParserKind.Json)
      {
        c = new JsonRecordWriter(b);
      }
      else if (a == ParserKind.Alternate)
      {
        c = new AlternateRecordWriter(b);
      }
      else if (a == ParserKind.Legacy)
      {
        c = new LegacyRecordWriter(b);
      }
      else if (a == ParserKind.Format6)
      {
        c = new Format6RecordWriter(b);
      }
      else if (a == ParserKind.Format8)
      {
        c = new Format8RecordWriter(b);
      }
      else if (a == ParserKind.File)
      {
        // The file writer takes its path from filepath, with true as the fallback argument for
        // append.
        c = new FileResultWriter(b, b.Cd("filepath"), PropertyNameValidator.Kp(b.Cd("append"), true));
      }
      else if (a == ParserKind.Delimited)
      {
        c = new DelimitedParser(b, null);
      }
      else
      {
        // Every kind not listed above, such as Format7, Format9, Format10 and Raw, builds a
        // RawResponseOperation.
        c = new RawResponseOperation(b);
      }
      return c;
    }

    public void LoadPaths(ContextHandle a)
    {
      // Each loop count comes from the name key, and the path and name at the same index are read
      // as a pair. For example, two aggregatename entries read indices 0 and 1 of both
      // aggregatepath and aggregatename.
      for (int b = 0; b < a.Cu("aggregatename"); b++)
      {
        Aggregates.j(a.tz("aggregatepath", b), a.tz("aggregatename", b));
      }
      for (int b2 = 0; b2 < a.Cu("elementname"); b2++)
      {
        this.Elements.j(a.tz("elementpath", b2), a.tz("elementname", b2));
      }
      for (int b3 = 0; b3 < a.Cu("repeatelementxpath"); b3++)
      {
        RepeatElements.Add(a.tz("repeatelementxpath", b3));
      }
      for (int b4 = 0; b4 < a.Cu("subrepeatelement"); b4++)
      {
        SubRepeatElements.Add(a.tz("subrepeatelement", b4));
      }
      for (int b5 = 0; b5 < a.Cu("delimitedname"); b5++)
      {
        DelimitedColumns.j(a.tz("delimitedpath", b5), a.tz("delimitedname", b5));
      }
    }

    /// <summary>
    /// Returns null here.
    /// </summary>
    public virtual string GetFilePath()
    {
      string a = null;
      return a;
    }
  }
}
