/*
 * Describes how one SQL dialect quotes identifiers and formats parameter names, and applies that
 * quoting. W and P trim and fold case when a case flag is set, then wrap the name with the
 * composite-format literal. W wraps each dot-separated part, while P wraps the whole string. The
 * three static presets are shared, so the platform builders take F copies of them, and setters on
 * a copy leave the preset as it was.
 */
using eo160m;
using System;

namespace eo160m {
  /// <summary>
/// For specifying SQL identifier quoting for a supported non-standard database.
/// </summary>
internal class CIF
{
    /// <summary>
    /// Composite format with a {0} slot for the name, for example "[{0}]"; it is replaced through U
    /// and read through H.
    /// </summary>
    private string mODBCLiteral;
    private string mParameterPlaceHolder;
    private bool mSpecialCharsCauseQuoting;
    private bool mQuotesNeverEscaped;
    private bool mQuotesAlwaysEscapedWithBackslash;
    private bool mForceCasesToUpper;
    private bool mForceCasesToLower;
    private bool mQuoteWholeName = false;
    private bool mOverrideNaming = false;
    
    /// <summary>
    /// Note the argument order: quotesNeverEscaped comes before quotesAlwaysEscapedWithBackslash.
    /// mQuoteWholeName and mOverrideNaming stay false here.
    /// </summary>
    public CIF(string odbcLiteral, string paramPlaceHolder, bool specialCharsCauseQuoting, bool quotesNeverEscaped, bool quotesAlwaysEscapedWithBackslash, bool forceCasesToUpper, bool forceCasesToLower)
    {
       mODBCLiteral = odbcLiteral;
      mParameterPlaceHolder = paramPlaceHolder;
      mSpecialCharsCauseQuoting = specialCharsCauseQuoting;
      mQuotesAlwaysEscapedWithBackslash = quotesAlwaysEscapedWithBackslash;
      mQuotesNeverEscaped = quotesNeverEscaped;
      mForceCasesToUpper = forceCasesToUpper;
      mForceCasesToLower = forceCasesToLower;
    }
    public CIF(string odbcLiteral, string paramPlaceHolder, bool specialCharsCauseQuoting, bool quotesNeverEscaped, bool quotesAlwaysEscapedWithBackslash, bool forceCasesToUpper, bool forceCasesToLower, bool overrideNaming) : this(odbcLiteral, paramPlaceHolder, specialCharsCauseQuoting, quotesNeverEscaped, quotesAlwaysEscapedWithBackslash, forceCasesToUpper, forceCasesToLower)
    {
       mOverrideNaming = overrideNaming;
    }


    /// <summary>
    /// Used only by F, which fills every field right after.
    /// </summary>
    private CIF()
    {
    }

    public bool K ()
    {
       bool rv = mSpecialCharsCauseQuoting;
      return rv;
    }
    
    public bool Y ()
    {
       bool rv = mQuotesNeverEscaped;
      return rv;
    }
    
    public bool g ()
    {
       bool rv = mQuotesAlwaysEscapedWithBackslash;
      return rv;
    }
    
    public bool v ()
    {
       bool rv = mForceCasesToUpper;
      return rv;
    }
    
    /// <summary>
    /// Setter for the upper-case flag that v() reads. If both case flags are set, W and P
    /// upper-case the name because they test v() first.
    /// </summary>
    public void Y (bool val)
    {
       mForceCasesToUpper = val;
    }
    
    public bool t ()
    {
       bool rv = mForceCasesToLower;
      return rv;
    }
    
    public void v (bool val)
    {
       mForceCasesToLower = val;
    }
    
    public bool e ()
    {
       bool rv = mOverrideNaming;
      return rv;
    }
    
    public string W (string s)
    {
       string rv;
      // Null, empty or a lone "*" comes back unchanged, with no trimming or case folding.
      if (s == null || s.Length < 1 || "*".Equals(s))
      {
        rv = s;
        // Why would someone call us with this stuff anyway???
      }
      else 
      {
        // Trimming happens only together with a case flag, so " Orders " keeps its spaces when
        // neither flag is set.
        if (this.v())
        {
          s = s.Trim().ToUpper();
        }
        else 
        {
          if (this.t())
          {
            s = s.Trim().ToLower();
          }
        }

        ECv sb = new ECv();
        if (mQuoteWholeName)
        {
          sb.da(System.String.Format(mODBCLiteral, s));
        }
        else 
        {
          // Example with "[{0}]": "dbo.Orders" gives "[dbo].[Orders]" and "t.*" gives "[t].*".
          // "a..b" splits into "a", "" and "b" and gives "[a].[].[b]".
          string[] parts = s.Split('.');
          for (int i = 0; i < parts.Length; i++)
          {
            if (i > 0)
            {
              sb.da(".");
            }
            sb.da("*".Equals(parts[i]) ? parts[i] : System.String.Format(mODBCLiteral, parts[i]));
          }
        }
        rv = sb.ToString();
      }
      return rv;
    }

    /// <summary>
    /// Same folding as W, but the name is quoted as one piece: "dbo.Orders" gives "[dbo.Orders]"
    /// and "t.*" gives "[t.*]".
    /// </summary>
    public string P (string s)
    {
       string rv;
      if (s == null || s.Length < 1 || "*".Equals(s))
      {
        rv = s;
        // Why would someone call us with this stuff anyway???
      }
      else 
      {
        if (this.v())
        {
          s = s.Trim().ToUpper();
        }
        else 
        {
          if (this.t())
          {
            s = s.Trim().ToLower();
          }
        }

        ECv sb = new ECv();
        // We don't want to do the string split
        sb.da(System.String.Format(mODBCLiteral, s));
        rv = sb.ToString();
      }
      return rv;
    }

    public string H ()
    {
       string rv = this.mODBCLiteral;
      return rv;
    }
    
    public void U (string val)
    {
       mODBCLiteral = val;
    }
    
    public string j ()
    {
       string rv = mParameterPlaceHolder;
      return rv;
    }
    
    public void H (string val)
    {
       mParameterPlaceHolder = val;
    }
    
    /// <summary>
    /// Every field is a string or a bool, so the copy shares no mutable state with this instance.
    /// </summary>
    public CIF F ()
    {
       CIF rv = new CIF();
      rv.mODBCLiteral = mODBCLiteral;
      rv.mParameterPlaceHolder = mParameterPlaceHolder;
      rv.mSpecialCharsCauseQuoting = this.mSpecialCharsCauseQuoting;
      rv.mQuotesAlwaysEscapedWithBackslash = mQuotesAlwaysEscapedWithBackslash;
      rv.mQuotesNeverEscaped = mQuotesNeverEscaped;
      rv.mForceCasesToUpper = mForceCasesToUpper;
      rv.mForceCasesToLower = mForceCasesToLower;
      rv.mQuoteWholeName = this.mQuoteWholeName;
      rv.mOverrideNaming = this.mOverrideNaming;
      return rv;
    }

    /// <summary>
    /// Shared presets: i and S use square brackets and differ in their special-character and
    /// escaping flags, while bji uses backticks. Coo copies i and CoJ copies bji.
    /// </summary>
    public static CIF i = new CIF("[{0}]", "@{0}", true, false, true, false, false);
    public static CIF S = new CIF("[{0}]", "@{0}", false, true, false, false, false);
    public static CIF bji = new CIF("`{0}`", "@{0}", true, false, true, false, false);
}
}
