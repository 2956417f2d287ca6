/*
 * Adds staging and COPY settings to the OGV connection and handles two extra message types. Tw
 * reads S3Bucket, S3BucketFolder, UseUIDForStaging and COPYConversionParameters as settings
 * arrive, and the getters expose them to callers. DQ and Di route message types K and r to OGE and
 * OGA. vZ supplies OGi as the reassembler for incoming bytes. The nested uB parses the
 * COPYConversionParameters text into key/value pairs. It can also render the flag keys back as
 * text.
 */
using System;
using System.Collections.Generic;

using frp240r.YuM;

#nullable disable
namespace frp240r
{
  internal class OGH : OGV
  {
    private static string s3prefix = "s3://";
    private string s3Bucket;
    private string s3BucketFolder;
    private bool useUidForStaging;
    private OGH.uB copyParameters;
    private OGq copyProcessor = new OGq();
    /// <summary>
    /// When pJ() is non-null, the bucket and both access keys must be set, or construction fails.
    /// Any uB already present is kept; an empty one is created only when none exists.
    /// </summary>
    public OGH(qY settings, int index, OGN owner)
      : base(settings, index, owner)
    {
      if (this.pJ() != null)
      {
        if (cJ.vm(this.s3Bucket))
          throw new Exception("Unknown AWS S3 bucket name to use for bulk staging.");
        if (cJ.vm(settings.Fy("AWSAccessKey")))
          throw new Exception("Unknown access key to connect to AWS S3.");
        if (cJ.vm(settings.Fy("AWSSecretKey")))
          throw new Exception("Unknown secret key to connect to AWS S3.");
      }
      if (this.copyParameters != null)
        return;
      this.copyParameters = new OGH.uB();
    }

    private static string StripS3Prefix(string bucket) => !cJ.vm(bucket) && bucket.Length > OGH.s3prefix.Length && cJ.DE(OKV.Y(bucket, 0, OGH.s3prefix.Length), OGH.s3prefix) ? OKV.u(bucket, OGH.s3prefix.Length) : bucket;

    protected internal override void Tw(string name, string value)
    {
      // The base class sees every setting first; the branches below only record the names this
      // class needs.
      base.Tw(name, value);
      if (OKV.B(name, "S3Bucket"))
      {
        this.s3Bucket = OGH.StripS3Prefix(value);
        // When the stripped bucket differs from the raw value, the stripped form is passed to
        // ep().lr under the same setting name.
        if (!cJ.DE(this.s3Bucket, value))
          this.ep().lr("S3Bucket", this.s3Bucket);
      }
      else if (OKV.B(name, "S3BucketFolder"))
      {
        this.s3BucketFolder = value;
      }
      else if (OKV.B(name, "UseUIDForStaging"))
      {
        this.useUidForStaging = cJ.DN(value, false);
      }
      else if (OKV.B(name, "COPYConversionParameters"))
      {
        // The parameter set is created on demand, so the setting works whether or not the
        // constructor has already run.
        if (this.copyParameters == null)
          this.copyParameters = new OGH.uB();
        this.copyParameters.u(value);
      }
    }

    public override OlN TN(OSW statement, bool flag)
    {
      // The base call receives false whatever flag holds.
      OlN result = base.TN(statement, false);
      return result;
    }

    public override OGr DQ(byte code)
    {
      if (RedshiftMessageType.K.f(code))
        return (OGr) new OGE();
      // Codes not matched here fall through to the base class's own mapping.
      return RedshiftMessageType.r.f(code) ? (OGr) new OGA() : base.DQ(code);
    }

    public override bool Di(OGr packet) => packet.AK().W(RedshiftMessageType.r) || packet.AK().W(RedshiftMessageType.K);

    /// <summary>
    /// The reassembler returned here runs each incoming chunk through its YOl stage before the
    /// usual header parsing.
    /// </summary>
    public override OGX vZ() => (OGX) new OGi();

    public bool AK() => this.useUidForStaging;

    public string Ar() => this.s3Bucket;

    public string AG() => this.s3BucketFolder;

    internal OGq Al() => this.copyProcessor;

    public OGH.uB AJ() => this.copyParameters;

    /// <summary>
    /// Holds parsed COPY options, keyed by lower-case names without spaces. Flag options are stored
    /// with their original text as the value. The nullas and delimiter options are stored with the
    /// text inside their single quotes.
    /// </summary>
    public sealed class uB : TNV<string, string>
    {
      private static string NullAsKey;
      private static string DelimiterKey;
      private static string BlanksAsNullKey;
      private static string EmptyAsNullKey;
      private static string ExplicitIdsKey;
      private static string TrimBlanksKey;
      private static string TruncateColumnsKey;
      private static string InvalidParametersMessage;
      private static string InvalidValueMessage;
      private static HashSet<string> FlagParameters;
      private static HashSet<string> ValueParameters;

      /// <summary>
      /// All spaces are removed and the text is lower-cased, so " Trim Blanks " becomes
      /// "trimblanks". The result is accepted only if it is a known flag or starts with nullas or
      /// delimiter. Anything else throws, naming the offending text. A null input gets the generic
      /// message.
      /// </summary>
      private static string Normalize(string parameter)
      {
        if (parameter != null)
        {
          parameter = parameter.Replace(" ", "").ToLower();
          if (OGH.uB.FlagParameters.Contains(parameter))
            return parameter;
          if (parameter.StartsWith(OGH.uB.NullAsKey) || parameter.StartsWith(OGH.uB.DelimiterKey))
            return parameter;
        }
        throw new Exception(parameter != null ? OGH.uB.InvalidValueMessage + parameter : OGH.uB.InvalidParametersMessage);
      }

      static uB()
      {
        OGH.uB.NullAsKey = "nullas";
        OGH.uB.DelimiterKey = "delimiter";
        OGH.uB.BlanksAsNullKey = "blanksasnull";
        OGH.uB.EmptyAsNullKey = "emptyasnull";
        OGH.uB.ExplicitIdsKey = "explicit_ids";
        OGH.uB.TrimBlanksKey = "trimblanks";
        OGH.uB.TruncateColumnsKey = "truncatecolumns";
        OGH.uB.InvalidParametersMessage = "Incorrect COPY parameter(s) specified.";
        OGH.uB.InvalidValueMessage = "Incorrect COPY parameter's value specified for ";
        OGH.uB.FlagParameters = new HashSet<string>();
        OGH.uB.ValueParameters = new HashSet<string>();
        OGH.uB.ValueParameters.Add(OGH.uB.NullAsKey);
        OGH.uB.ValueParameters.Add(OGH.uB.DelimiterKey);
        OGH.uB.FlagParameters.Add(OGH.uB.BlanksAsNullKey);
        OGH.uB.FlagParameters.Add(OGH.uB.EmptyAsNullKey);
        OGH.uB.FlagParameters.Add(OGH.uB.ExplicitIdsKey);
        OGH.uB.FlagParameters.Add(OGH.uB.TrimBlanksKey);
        OGH.uB.FlagParameters.Add(OGH.uB.TruncateColumnsKey);
      }

      private static string Unquote(string name, string value)
      {
        // A value such as '|' must both start and end with a single quote, and the part inside
        // must not be judged empty by cJ.vm. Otherwise the call throws with the upper-cased option
        // name.
        if (value.StartsWith("'") && value.EndsWith("'"))
        {
          value = OKV.u(value, 1);
          value = OKV.Y(value, 0, value.Length - 1);
          if (!cJ.vm(value))
            return value;
        }
        throw new Exception(OGH.uB.InvalidValueMessage + name.ToUpper());
      }

      public void u(string parameters)
      {
        string[] strArray = cJ.t(parameters, true, new char[1]{ ',' }, true, true, true);
        // A null split result leaves the set unchanged.
        if (strArray == null)
          return;
        foreach (string parameter in strArray)
        {
          string normalized = OGH.uB.Normalize(parameter);
          if (normalized.StartsWith(OGH.uB.NullAsKey))
          {
            // The value part is taken from the original text, so its case and spaces are kept.
            string value = OGH.uB.ValueOf(parameter, normalized, OGH.uB.NullAsKey);
            this.u(OGH.uB.NullAsKey, OGH.uB.Unquote(OGH.uB.NullAsKey, value));
          }
          else if (normalized.StartsWith(OGH.uB.DelimiterKey))
          {
            string value = OGH.uB.ValueOf(parameter, normalized, OGH.uB.DelimiterKey);
            this.u(OGH.uB.DelimiterKey, OGH.uB.Unquote(OGH.uB.DelimiterKey, value));
          }
          else
            this.u(normalized, parameter);
        }
      }

      /// <summary>
      /// The remainder after the key is taken from the normalized text. If it begins with a quote,
      /// the value is instead cut from the original entry, starting at its first quote with
      /// trailing spaces trimmed. For example, NULL AS 'Abc' yields 'Abc' rather than 'abc'.
      /// </summary>
      private static string ValueOf(string parameter, string normalized, string key)
      {
        string value = OKV.u(normalized, key.Length);
        int quote = parameter.IndexOf('\'');
        return value.StartsWith("'") && quote >= 0 ? parameter.Substring(quote).TrimEnd(' ') : value;
      }

      public string a() => "''";

      public string g() => "auto";

      /// <summary>
      /// Falls back to a comma when no delimiter was given.
      /// </summary>
      public string I() => this.ContainsKey((object) OGH.uB.DelimiterKey) ? this.t(OGH.uB.DelimiterKey) : ",";

      /// <summary>
      /// With no nullas entry, the result is defaultValue passed through OKV.Y with 0 and 11, with
      /// every hyphen removed.
      /// </summary>
      public string s(string defaultValue) => this.ContainsKey((object) OGH.uB.NullAsKey) ? this.t(OGH.uB.NullAsKey) : OKV.Y(defaultValue, 0, 11).Replace("-", "");

      /// <summary>
      /// Only flag keys are emitted, each followed by a space; nullas and delimiter entries are
      /// skipped.
      /// </summary>
      public OKc x()
      {
        OKc builder = new OKc();
        foreach (string key in this.t())
        {
          if (OGH.uB.FlagParameters.Contains(key))
            builder.NH(key).NH(" ");
        }
        return builder;
      }
    }
  }
}
