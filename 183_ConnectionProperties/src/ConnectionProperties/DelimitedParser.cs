/*
 * Adapts a DelimitedReader to the RowParserBase lifecycle. The base constructor calls Configure,
 * which builds the reader from context settings, so the reader already exists when this class's
 * constructor body applies any ParserSettings. Character data goes straight to the reader through
 * WriteChars, and Finish flushes it.
 */
using System;

namespace ConnectionProperties
{
  internal class DelimitedParser : RowParserBase
  {

    private DelimitedReader delimitedReader;
    
    public DelimitedParser(ContextHandle b, ParserSettings c) : base(b)
    {
      if (c != null)
      {
        // Configure has already run from the base constructor at this point, so delimitedReader is
        // set.
        delimitedReader.w(c);
      }
    }

    public override void AppendText(string b)
    {
    }

    public override void Configure(ContextHandle b)
    {
      // The fallback values are a comma as delimiter, a double quote as quote character, and true
      // for IgnoreCommentsAtStartOfFile.
      string c = PropertyNameValidator.KM(b.Cd("Delimiter"), ",");
      bool e = PropertyNameValidator.Kp(b.Cd("TrimSpaces"), false);
      string g = b.Cd("RowDelimiter");
      string o = PropertyNameValidator.KM(b.Cd("QuoteChar"), "\"");
      string p = PropertyNameValidator.KM(b.Cd("QuoteEscapeChar"), "\0");
      bool q = PropertyNameValidator.Kp(b.Cd("IgnoreCommentsAtStartOfFile"), true);
      // A QuoteChar of NONE replaces the quote with "\0". Only the first character of the quote
      // and escape strings is passed to the reader.
      if (PropertyNameValidator.KR(PropertyNameValidator.KM(b.Cd("QuoteChar"), "\""), "NONE"))
      {
        o = "\0";
      }
      // The reader is created once; later Configure calls keep the first one.
      if (delimitedReader == null)
      {
        delimitedReader = new DelimitedReader(new StreamAdapter(b), c, e, g);
        delimitedReader.a(q);
        delimitedReader.O(o[0]);
        delimitedReader.g(p[0]);
      }
    }

    public override void WriteObject(object b)
    {
      if (b is ParserSettings)
      {
        delimitedReader.w((ParserSettings)b);
      }
    }

    public override void Start()
    {
    }

    public override void WriteChars(char[] b, int c, int e)
    {
      delimitedReader.Yf(b, c, e);
    }

    public override void Finish()
    {
      try
      {
        delimitedReader.Ym();
      }

      catch (Exception e)
      {
        // Any failure while finishing is rethrown as a QueueException with code 300 that keeps the
        // original as the inner exception.
        throw new QueueException("300", PropertyNameValidator.rO(e), e);
      }
    }
  }
}
