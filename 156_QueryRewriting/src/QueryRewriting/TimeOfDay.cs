/*
 * Abstract base for time-of-day values, together with the static parsing and formatting code that
 * builds them. ParseWithSettings parses text with a hand-written state machine. ParseCulture and
 * ParseExactFormats instead try .NET DateTime patterns: the culture's patterns, then patterns
 * cached per text length on the current thread, then the TimeFormatPatterns list. A match is
 * converted through DateValue and FromHmsMilli. ParseExact and ParseExactFormats record every
 * pattern that worked in the per-thread cache, and later ParseCulture calls consult it; the static
 * wrap helpers keep second counts within one day for the subclasses' Add methods.
 */
using System;
using System.Globalization;

namespace QueryRewriting
{
	internal abstract class TimeOfDay
	{
	/// <summary>
	/// Used by every Parse call: Style 0, Strict on and AllowOffsetOverride off, so a parsed offset
	/// selects the PE result.
	/// </summary>
	private static ParseSettings DefaultParseSettings = new ParseSettings();

	/// <summary>
	/// Used by ToString; its Pattern is null, so each FormatWith chooses its own default
	/// (SecondsTimeOfDay picks HH:mm:ss or HH:mm:ss.fff).
	/// </summary>
	private static FormatOptions DefaultFormatOptions = new FormatOptions();

	public abstract void AddHours (int h);

	public abstract void AddMinutes (int m);

	public abstract void AddSeconds (int s);

    public abstract void AddMilliseconds(int ms);

    public abstract TimeOfDay Clone();

    protected internal TimeOfDay()
    {
    }

    /// <summary>
    /// When the CZ check on pattern holds, this falls back to ToString and the shared defaults.
    /// Otherwise a fresh FormatOptions carries the pattern, which leaves DefaultFormatOptions
    /// unchanged for ToString.
    /// </summary>
    public virtual string Format(string pattern)
    {
        string result;
        if (StringUtil2.CZ(pattern))
        {
            result = ToString();
        }
        else
        {
            FormatOptions formatter = CreateFormatOptions();
            formatter.Pattern = pattern;
            result = FormatWith(formatter);
        }
        return result;
    }

    /// <summary>
    /// The base versions here return null, 0 and TimeSpan.MinValue; SecondsTimeOfDay overrides them
    /// with values from its fields.
    /// </summary>
    public virtual string FormatWith(FormatOptions formatter)
    {
        string result = null;

        return result;
    }

    public virtual long Nanoseconds()
    {
        long result = 0;

        return result;
    }

    public virtual TimeSpan AsTimeSpan()
    {
        TimeSpan result = TimeSpan.MinValue;

        return result;
    }

    public override string ToString()
    {
        string result = FormatWith(DefaultFormatOptions);
        return result;
    }

    /// <summary>
    /// Keeps object identity hashing; SecondsTimeOfDay overrides it with a hash built from its two
    /// fields.
    /// </summary>
    public override int GetHashCode()
    {
        int result = base.GetHashCode();
        return result;
    }

    /// <summary>
    /// Orders by total duration through AsTimeSpan, days included, for types without a
    /// field-by-field override.
    /// </summary>
    public virtual int CompareWith(TimeOfDay that)
    {
        int result = this.AsTimeSpan().CompareTo(that.AsTimeSpan());

        return result;
    }

    /// <summary>
    /// Reports 0, meaning equal, for any DateValue; SecondsTimeOfDay overrides this with a
    /// nanosecond comparison.
    /// </summary>
    public virtual int CompareWithLocal(DateValue that)
    {
        int result = 0;

        return result;
    }

    public static ParseSettings CreateParseSettings()
    {
        ParseSettings result = new ParseSettings();

        return result;
    }

    /// <summary>
    /// Each call returns a new instance, so a caller may set Pattern without touching
    /// DefaultFormatOptions.
    /// </summary>
    public static FormatOptions CreateFormatOptions()
    {
        FormatOptions result = new FormatOptions();

        return result;
    }

    /// <summary>
    /// Milliseconds are scaled to nanoseconds for the constructor, with a day count of 0: 250 ms
    /// becomes 250,000,000.
    /// </summary>
    public static TimeOfDay FromHmsMilli(int h, int m, int s, int ms)
    {
        TimeOfDay result = new SecondsTimeOfDay(0, h, m, s, ms * 1000000);

        return result;
    }
    /// <summary>
    /// The last argument is passed through unscaled as the nanosecond count.
    /// </summary>
    public static TimeOfDay FromHmsNano(int h, int m, int s, int us)
    {
        TimeOfDay result = new SecondsTimeOfDay(0, h, m, s, us);

        return result;
    }

    /// <summary>
    /// Splits ticks into whole seconds and the leftover ticks times 100, which is nanoseconds: 1.5
    /// s is 15,000,000 ticks, giving 1 and 500,000,000.
    /// </summary>
    public static TimeOfDay FromTimeSpan(TimeSpan duration)
    {
        int s = (int)(duration.Ticks / 10000000);
        int us = (int)(duration.Ticks % 10000000 * 100);
        TimeOfDay result = new Pn(s, us);

        return result;
    }

    /// <summary>
    /// Tries the patterns in array order and stops at the first match, which is cached under the
    /// input length. An exception from one pattern clears the result and the loop moves on. When
    /// patterns is null or nothing matches, the value goes to ParseCulture.
    /// </summary>
    public static TimeOfDay ParseExactFormats(string value, string[] patterns, bool onlyUTC, bool useLocale, CultureInfo cultureInfo)
    {
        int length = value.Length;

        TimeOfDay result = null;
        if (patterns != null)
        {
            int patternSize = 0;
            while (true)
            {
                if (patternSize >= patterns.Length)
                {
                    break;
                }
                try
                {
                    string pattern = patterns[patternSize];
                    DateTime dateValue;
                    if (DateTime.TryParseExact(
                        value,
                        pattern,
                        cultureInfo,
                        DateTimeStyles.AssumeLocal,
                        out dateValue))
                    {
                        // The match is turned into a time through DateValue and FromHmsMilli, so
                        // the resulting day count is always 0.
                        DateValue temporalValue = new DateValue(dateValue);

                        result = FromHmsMilli(temporalValue.cD(), temporalValue.ci(),
                                        temporalValue.cO(), temporalValue.ck());
                        CachePattern(length, pattern);
                        break;
                    }
                }
                catch (Exception)
                {
                    result = null;
                }
                patternSize++;
            }
        }

        if (result == null)
        {
            result = ParseCulture(value, cultureInfo);
        }
        return result;
    }

    /// <summary>
    /// [ThreadStatic] gives each thread its own cache, and a field initializer would run only on
    /// the first thread, so GetThreadCache creates the cache lazily on each thread.
    /// </summary>
    [ThreadStatic]
    protected static FPS ThreadCache;

    private static FPS GetThreadCache()
    {
        FPS result;

        if (ThreadCache == null)
        {
            ThreadCache = new FPS();
        }
        result = ThreadCache;
        return result;
    }

    /// <summary>
    /// Only text containing '(' is changed: Y receives start 0 and the index of the first '('. When
    /// Y's result ends with a space, Y is called again with that length minus one.
    /// </summary>
    private static string StripComment(string text)
    {
        string stage = text;

        if (text.IndexOf('(') > -1)
        {
            stage = StringHelper.Y(text, 0, text.IndexOf(@"("));
            if (stage.EndsWith(" "))
            {
                stage = StringHelper.Y(stage, 0, stage.Length - 1);
            }
        }
        string returnValue = stage;
        return returnValue;
    }

    /// <summary>
    /// Tries, in order: the culture's short then long time patterns on the raw text; patterns
    /// cached for this text length; the culture patterns again on StripComment's output; then
    /// TimeFormatPatterns. A cached or fixed-list match returns at once and so wins over any
    /// culture match. A culture match is returned only when every later attempt fails, and with no
    /// match at all an EncodingException is thrown.
    /// </summary>
    public static TimeOfDay ParseCulture(string value, CultureInfo cultureInfo)
    {
        // When the CZ check on value holds, parsing stops with an EncodingException before any
        // pattern is tried.
        if (StringUtil2.CZ(value))
        {
            throw new EncodingException("The time value is null or empty");
        }
        string textStage = value;

        int length = textStage.Length;

        TimeOfDay result = null;
        //
        // First, try parsing this String with the short and long time patterns of the culture.
        //
        if (cultureInfo != null)
        {
            // 't' gives the culture's short time patterns; the 'T' pass below runs only when none
            // of them matched.
            string[] allPatterns = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('t');
            foreach (string pattern in allPatterns)
            {
                DateTime dateValue;

                if (!DateTime.TryParseExact(
                    value,
                    pattern,
                    cultureInfo,
                    DateTimeStyles.AssumeLocal,
                    out dateValue))
                {
                    continue;
                }
                DateValue temporalValue = new DateValue(dateValue);

                result = FromHmsMilli(temporalValue.cD(), temporalValue.ci(),
                                temporalValue.cO(), temporalValue.ck());
                break;
            }
        }
        if (result == null)
        {
            if (cultureInfo != null)
            {
            string[] allPatterns = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('T');
                foreach (string pattern in allPatterns)
                {
                    DateTime dateValue;
    
                    if (!DateTime.TryParseExact(
                        value,
                        pattern,
                        cultureInfo,
                        DateTimeStyles.AssumeLocal,
                        out dateValue))
                    {
                        continue;
                    }
                    DateValue temporalValue = new DateValue(dateValue);
    
                    result = FromHmsMilli(temporalValue.cD(), temporalValue.ci(),
                                    temporalValue.cO(), temporalValue.ck());
                    break;
                }
            }
        }
        // The cache belongs to the current thread, so patterns learned on one thread are not tried
        // on another.
        FPS patterns = GetThreadCache();

        //
        // Then, try the patterns cached for this length of text.
        //
        if (patterns.ContainsKey(length))
        {
            // Each cached pattern goes through ParseExact, which uses the invariant culture. The
            // first success returns immediately, and failures are swallowed so the next pattern is
            // tried.
            ColumnList<string> cache = (ColumnList<string>)patterns.S(length);
            if (cache != null)
            {
                for (int cacheSize = 0; cacheSize < cache.U(); cacheSize++)
                {
                    string pattern = cache.k(cacheSize);
                    try
                    {
                        return ParseExact(value, pattern, false, cultureInfo);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        // This pass works on StripComment's output, and a match in its 't' loop replaces any
        // result from the first pass.
        string cleanedUp = StripComment(value);
        if (cultureInfo != null)
        {
            string[] allPatterns = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('t');
            foreach (string pattern in allPatterns)
            {
                DateTime dateValue;

                if (!DateTime.TryParseExact(
                    cleanedUp,
                    pattern,
                    cultureInfo,
                    DateTimeStyles.AssumeLocal,
                    out dateValue))
                {
                    continue;
                }
                DateValue temporalValue = new DateValue(dateValue);

                result = FromHmsMilli(temporalValue.cD(), temporalValue.ci(),
                                temporalValue.cO(), temporalValue.ck());
                break;
            }
        }
        if (result == null)
        {
            if (cultureInfo != null)
            {
            string[] allPatterns = cultureInfo.DateTimeFormat.GetAllDateTimePatterns('T');
                foreach (string pattern in allPatterns)
                {
                    DateTime dateValue;
    
                    if (!DateTime.TryParseExact(
                        cleanedUp,
                        pattern,
                        cultureInfo,
                        DateTimeStyles.AssumeLocal,
                        out dateValue))
                    {
                        continue;
                    }
                    DateValue temporalValue = new DateValue(dateValue);
    
                    result = FromHmsMilli(temporalValue.cD(), temporalValue.ci(),
                                    temporalValue.cO(), temporalValue.ck());
                    break;
                }
            }
        }

        // Each fixed pattern is tried in list order; a success returns immediately and also caches
        // that pattern for this length.
        for (int profileSize = 0; profileSize < TimeFormatPatterns.Length; profileSize++)
        {
            string pattern = TimeFormatPatterns[profileSize];
            try
            {
                return ParseExact(value, pattern, false, cultureInfo);
            }
            catch (Exception)
            {
            }
        }

        // if result null, parsing not successful and fatal error to happen.
        if (result == null)
        {
            throw new EncodingException("Error parsing Time value [" + value + "].");
        }

        return result;
    }

    /// <summary>
    /// Parses with the invariant culture through DateTime.ParseExact, which throws FormatException
    /// on a mismatch, so nothing is cached then. A success is recorded under value.Length, so
    /// ParseCulture tries this pattern before the fixed list for text of that length.
    /// </summary>
    public static TimeOfDay ParseExact(string value, string pattern, bool onlyUTC, CultureInfo cultureInfo)
    {
        int length = value.Length;

        TimeOfDay result = null;

        DateTime beginCatChars = DateTime.ParseExact(
            value,
            pattern,
            CultureInfo.InvariantCulture);

        DateValue temporalValue = new DateValue(beginCatChars);

        result = FromHmsMilli(temporalValue.cD(), temporalValue.ci(),
                        temporalValue.cO(), temporalValue.ck());
        CachePattern(length, pattern);
        return result;
    }

    /// <summary>
    /// A length seen for the first time gets a new ColumnList holding the pattern, which is handed
    /// to b under that length. Otherwise the pattern joins the existing list unless Contains
    /// reports it already there, so each list keeps first-success order.
    /// </summary>
    private static void CachePattern(int length, string pattern)
    {
        FPS patterns = GetThreadCache();

        ColumnList<string> cache;
        if (!patterns.ContainsKey(length))
        {
            cache = new ColumnList<string>();
            cache.Add(pattern);
            patterns.b(length, cache);
            return;
        }
        cache = (ColumnList<string>)patterns.S(length);
        if (!cache.Contains(pattern))
        {
            cache.Add(pattern);
        }
    }

    /// <summary>
    /// Uses the shared default settings, so input follows the Style 0 rules of ParseWithSettings.
    /// </summary>
    public static TimeOfDay Parse(string stringTime)
    {
        TimeOfDay result = ParseWithSettings(stringTime, DefaultParseSettings);
        return result;
    }

    /// <summary>
    /// Style 1 always builds a Pn, Style 0 builds one only when a day count was read, and other
    /// values never do. Strict with Style 0 or 2 lets text before the time be skipped.
    /// AllowOffsetOverride makes a parsed offset give a SecondsTimeOfDay instead of a PE.
    /// </summary>
    public sealed class ParseSettings
    {
        public int Style = 0;
        public bool AllowOffsetOverride = false;
        public bool Strict = true;
    }

    /// <summary>
    /// Reads an optional sign, then either days ended by '.' or hours ended by ':', then walks the
    /// Status states: 2 hours, 4 minutes, 8 seconds, 16 fraction, 32 offset, 64 AM/PM and 65536
    /// done. The flags value records the parts seen (1 days, 2 hours, 4 minutes, 8 seconds, 16
    /// fraction, 32 offset). For example, "1.10:30:15.5" gives days 1, 10:30:15 and a fraction of 5
    /// with one digit.
    /// </summary>
    public static TimeOfDay ParseWithSettings(string value, ParseSettings config)
    {
        ParseState parsingState = new ParseState(0, 0);
        bool isNegative = false;

        int days = 0, hour = 0, minute = 0, second = 0;
        int fraction = 0;
        int fractionDigits = 0;
        int meridiemShift = 0;
        int flags = 0;

        short offset = 0;

        if (config.Strict && (config.Style == 0 || config.Style == 2))
        {
            // Moves the start back to the digits just before the first ':', so leading words are
            // skipped; a sign written in front of those digits is skipped as well.
            SkipToTimeStart(value, parsingState);
        }
        // A zero char means the next character is a digit, left unread, or the text has ended; any
        // other non-sign character fails.
        char ch = ReadSeparator(value, parsingState);
        if (ch == '-' || ch == '+' || ch == 0)
        {
            isNegative = ch == '-';
        }
        else
        {
            throw ParseError(value);
        }
        int val = ReadNumber(value, parsingState);
        ch = ReadSeparator(value, parsingState);
        // The first separator decides what the leading number was; a bare number with nothing
        // after it gets 0 here and fails in the else branch.
        if (ch == '.')
        {
            days = val;
            flags |= 1;
            parsingState.Status = 2;
        }
        else if (ch == ':')
        {
            hour = val;
            flags |= 2;
            parsingState.Status = 4;
        }
        else
        {
            throw ParseError(value);
        }

        // A ReadSeparator or ReadNumber that reaches the end sets Status to 65536, which is how
        // the loop stops after the last component.
        while (parsingState.Status != 65536)
        {
            switch (parsingState.Status)
            {
                case 2:
                    hour = ReadNumber(value, parsingState);
                    flags |= 2;
                    ch = ReadSeparator(value, parsingState);
                    if (ch == '.')
                    {
                        parsingState.Status = 16;
                    }
                    else if (ch == ':')
                    {
                        parsingState.Status = 4;
                    }
                    else
                    {
                        if (ch != 0)
                        {
                            throw ParseError(value);
                        }
                    }
                    break;
                case 4:
                    minute = ReadNumber(value, parsingState);
                    flags |= 4;
                    ch = ReadSeparator(value, parsingState);
                    if (ch == '.')
                    {
                        parsingState.Status = 16;
                    }
                    else if (ch == ':')
                    {
                        parsingState.Status = 8;
                    }
                    else
                    {
                        if (ch != 0)
                        {
                            throw ParseError(value);
                        }
                    }
                    break;
                case 8:
                    {
                        second = ReadNumber(value, parsingState);
                        flags |= 8;
                        ch = ReadSeparator(value, parsingState);
                        if (ch == '.')
                        {
                            parsingState.Status = 16;
                        }
                        else if (ch == '+' || ch == '-' || ch == 'z' ||
                                    ch == 'Z')
                        {
                            // Case 32 reads ch itself, so the sign or 'Z' just consumed must be
                            // carried over rather than read again.
                            parsingState.Status = 32;
                        }
                        else if (ch == 'a' || ch == 'A' || ch == 'p' ||
                                    ch == 'P')
                        {
                            // AM/PM is reachable only from the seconds or fraction state, so
                            // "10:30 PM" without seconds fails in the minutes state.
                            parsingState.Status = 64;
                        }
                        else
                        {
                            if (ch != 0)
                            {
                                throw ParseError(value);
                            }
                        }
                        break;
                    }
                case 16:
                    fraction = ReadNumber(value, parsingState);
                    // DigitCount must be read here, before ReadSeparator resets it, because
                    // ScaleFraction needs it: ".05" and ".5" both read 5 but become 50,000,000 and
                    // 500,000,000.
                    fractionDigits = parsingState.DigitCount;
                    flags |= 16;
                    ch = ReadSeparator(value, parsingState);
                    if (ch == '.')
                    {
                        parsingState.Status = 32;
                    }
                    else if (ch == '+' || ch == '-' || ch == 'z' ||
                                ch == 'Z')
                    {
                        parsingState.Status = 32;
                    }
                    else if (ch == 'a' || ch == 'A' || ch == 'p' ||
                                ch == 'P')
                    {
                        parsingState.Status = 64;
                    }
                    else
                    {
                        if (ch != 0)
                        {
                            throw ParseError(value);
                        }
                    }
                    break;
                case 32:
                    {
                        bool hasSigned;
                        if ((hasSigned = (ch == '-')) || ch == '+')
                        {
                            val = ReadNumber(value, parsingState);
                            ch = ReadSeparator(value, parsingState);
                            if (ch == ':')
                            {
                                // With a colon, hours and minutes are packed as hhmm: "+05:30"
                                // gives 530 and "-05:30" gives -530. "+0530" reads as one number
                                // and also gives 530.
                                offset = (short)(val * 100 + ReadNumber(value, parsingState));
                            }
                            else
                            {
                                offset = (short)val;
                            }
                            if (hasSigned)
                            {
                                offset = (short)(-offset);
                            }
                            flags |= 32;
                            // Status jumps straight to done, so an offset must be the last part;
                            // EnsureEnd then allows only trailing spaces.
                            parsingState.Status = 65536;
                        }
                        else if (ch == 'z' || ch == 'Z')
                        {
                            offset = 0;
                            flags |= 32;
                            parsingState.Status = 65536;
                        }
                        else
                        {
                            throw ParseError(value);
                        }
                        break;
                    }
                case 64:
                    {
                        // Only 'p' or 'P' followed by 'm' shifts the hour by 12. "AM" turns 12 into 0; a lone
                        // 'a' or 'p' without 'm' leaves the hour unchanged.
                        char lead = ch;
                        ch = ReadSeparator(value, parsingState);
                        if (ch == 'm' || ch == 'M')
                        {
                            if (lead == 'p' || lead == 'P')
                            {
                                meridiemShift = 12;
                            }
                            else if (hour == 12)
                            {
                                hour = 0;
                            }
                        }
                        // After the marker, only a sign starting an offset or the end of text may
                        // follow.
                        ch = ReadSeparator(value, parsingState);
                        if (ch == '+' || ch == '-')
                        {
                            parsingState.Status = 32;
                        }
                        else
                        {
                            if (ch != 0)
                            {
                                throw ParseError(value);
                            }
                        }
                        break;
                    }
            }
        }
        // Only spaces may remain after the last part; anything else raises ParseError.
        EnsureEnd(value, parsingState);
        // && binds tighter than ||: Style 1 always takes this branch, Style 0 only when a day
        // count was read, and other styles go on to the offset check.
        if (config.Style == 0 && (flags & 1) != 0 || config.Style == 1)
        {
            return new Pn(
                               isNegative, days, hour, minute, second,
                               (int)ScaleFraction(fraction, fractionDigits, 9)
                               );
        }
        else
        if ((flags & 32) != 0 && !config.AllowOffsetOverride)
        {
            // An offset that was read and not overridden selects PE, which receives it in the
            // signed hhmm form built above.
            return new PE(
                               AdjustForMeridiem(hour, meridiemShift),
                               minute,
                               second,
                               (int)ScaleFraction(fraction, fractionDigits, 9),
                               offset
                               );
        }
        else
        {
            // Every other case, including an ignored offset, builds a SecondsTimeOfDay; the
            // fraction is rescaled to nine digits, so ".123" becomes 123,000,000.
            return new SecondsTimeOfDay(
                               days,
                               AdjustForMeridiem(hour, meridiemShift),
                               minute,
                               second,
                               (int)ScaleFraction(fraction, fractionDigits, 9)
                               );
        }
    }

    /// <summary>
    /// ParseCulture's last resort, tried in this order until one matches, so an earlier entry wins
    /// when several would match.
    /// </summary>
    protected internal static string[] TimeFormatPatterns = {"HH:mm:ss zzzz","HH:mm:ss zzz","HH:mm:ss zz","HH:mm:ss z","HH:mm:sszzzz","HH:mm:sszzz","HH:mm:sszz","HH:mm:ssz","HH:mm:ss.fffzzzz","HH:mm:ss.fffzzz","HH:mm:ss.fffzz","HH:mm:ss.fffz","HH:mm:ss.fff","HH:mm:ss","HH:mmzzzz","HH:mmzzz","HH:mmzz","HH:mmz","HH:mm","H:mm:ss zzzz","H:mm:ss zzz","H:mm:ss zz","H:mm:ss z","H:mm:sszzzz","H:mm:sszzz","H:mm:sszz","H:mm:ssz","H:mm:ss.fffzzzz","H:mm:ss.fffzzz","H:mm:ss.fffzz","H:mm:ss.fffz","H:mm:ss.fff","H:mm:ss","H:mmzzzz","H:mmzzz","H:mmzz","H:mmz","H:mm","hh:mm:ss a","HH:mm:ss t","hh:mm:ss tt","HH:mma","HH:mm a","HH:mm:sszzz","hh:mmtt","h:mm:ss a","H:mm:ss t","h:mm:ss tt","H:mma","H:mm a","H:mm:sszzz","h:mmtt","HH:mm:ss.fffffff zzzz","HH:mm:ss.ffffff zzzz","HH:mm:ss.fffff zzzz","HH:mm:ss.ffff zzzz","HH:mm:ss.fff zzzz","HH:mm:ss.ff zzzz","HH:mm:ss.f zzzz","HH:mm:ss.f zzz","HH:mm:ss.f zz","H:mm:ss.fffffff zzzz","H:mm:ss.ffffff zzzz","H:mm:ss.fffff zzzz","H:mm:ss.ffff zzzz","H:mm:ss.fff zzzz","H:mm:ss.ff zzzz","H:mm:ss.f zzzz","H:mm:ss.f zzz","H:mm:ss.f zz","HH:mm:ss.fff zzz","HH:mm:ss.fff zz","H:mm:ss.fff zzz","H:mm:ss.fff zz","HH:mm zzzz","HH:mm zzz","HH:mm zz","HH:mm z","H:mm zzzz","H:mm zzz","H:mm zz","H:mm z"};

    /// <summary>
    /// Only builds the exception; callers throw it, as in throw ParseError(value).
    /// </summary>
    private static LogException ParseError(string value)
    {
        LogException result = new EncodingException("Error parsing Time value [" + value + "].");
        return result;
    }

    /// <summary>
    /// Cursor shared by the reader helpers: Position is the next unread index and Status the state
    /// code, 65536 once the text ran out. DigitCount holds the digits read by the last ReadNumber,
    /// or 1 after ReadSeparator consumed a separator.
    /// </summary>
    private sealed class ParseState
    {
        public int Position;
        public int Status;
        public int DigitCount;

        public ParseState(int index, int status)
        {
            this.Position = index;
            this.Status = status;
            DigitCount = 0;
        }
    }

    private static void EnsureEnd(string value, ParseState parsingState)
    {
        int length = value.Length;
        while (parsingState.Position < length)
        {
            char ch = value[parsingState.Position];
            if (ch != ' ')
            {
                throw ParseError(value);
            }
            parsingState.Position++;
        }
    }

    private static void SkipSpaces(string value, ParseState parsingState)
    {
        int length = value.Length;
        while (parsingState.Position < length)
        {
            char ch = value[parsingState.Position];
            if (ch != ' ')
            {
                break;
            }
            parsingState.Position++;
        }
    }

    /// <summary>
    /// From the first ':' it steps back over spaces, then over digits: in "Mon 10:30" the ':' is at
    /// index 6 and Position becomes 4. Without a ':' the position is left unchanged.
    /// </summary>
    private static void SkipToTimeStart(string value, ParseState parsingState)
    {
        int temp = value.IndexOf(':', parsingState.Position);
        if (temp > -1)
        {
            while (temp > 0)
            {
                char ch = value[temp - 1];
                if (ch == ' ')
                {
                    temp--;
                    continue;
                }
                break;
            }
            while (temp > 0)
            {
                char ch = value[temp - 1];
                if (ch >= '0' && ch <= '9')
                {
                    temp--;
                    continue;
                }
                break;
            }
            parsingState.Position = temp;
        }
    }

    /// <summary>
    /// Skips spaces, then reads consecutive digits; at end of text it sets Status to done and
    /// returns -1, and a non-digit in first place raises ParseError. The value is built negative
    /// and negated at the end: "123" goes 0, -1, -12, -123 and returns 123. DigitCount counts
    /// leading zeros too, so "050" gives 50 with 3 digits.
    /// </summary>
    private static int ReadNumber(string value, ParseState parsingState)
    {
        parsingState.DigitCount = 0;
        int returnValue = 0;
        SkipSpaces(value, parsingState);
        int length = value.Length;
        if (parsingState.Position >= length)
        {
            parsingState.Status = 65536;
            return -1;
        }
        char ch;
        int precount = 0;
        int me = parsingState.Position;
        while (parsingState.Position < length)
        {
            if ((ch = value[parsingState.Position]) < '0' || ch > '9')
            {
                if (me == parsingState.Position)
                {
                    throw ParseError(value);
                }
                break;
            }
            precount++;
            returnValue = returnValue * 10 - (int)Char.GetNumericValue(ch);
            parsingState.Position++;
        }
        parsingState.DigitCount = precount;
        return -returnValue;
    }

    /// <summary>
    /// Consumes and returns the next non-space character when it is not a digit, with DigitCount 1.
    /// A digit is left in place and 0 returned, while at end of text 0 is returned with Status set
    /// to 65536; callers tell these cases apart by Status.
    /// </summary>
    private static char ReadSeparator(string value, ParseState parsingState)
    {
        char ch;

        parsingState.DigitCount = 0;
        SkipSpaces(value, parsingState);
        if (parsingState.Position < value.Length)
        {
            if ((ch = value[parsingState.Position]) < '0' || ch > '9')
            {
                parsingState.Position++;
                parsingState.DigitCount = 1;

                return ch;
            }
        }
        else
        {
            parsingState.Status = 65536;
        }
        return (char)0;
    }

    /// <summary>
    /// The shift applies only to hours 0..11: with PM, 1 becomes 13 while 12 stays 12; hours of 12
    /// and up, or negative ones, pass through.
    /// </summary>
    private static int AdjustForMeridiem(int val, int td)
    {
        int temp;
        if (!(val < 0 || val >= 12))
        {
            temp = val + td;
        }
        else
        {
            temp = val;
        }
        return temp;
    }

    /// <summary>
    /// Rescales a fraction read with score digits to pa digits by powers of ten: (5, 1, 9) gives
    /// 500,000,000, and the ten digits 1234567891 rescaled to nine give 123,456,789. Zero, or equal
    /// digit counts, come back unchanged.
    /// </summary>
    private static long ScaleFraction(long val, int score, int pa)
    {
        if (!(val == 0 || pa == score))
        {
            if (pa > score)
            {
                for (int u = 0; u < pa - score; u++)
                {
                    val *= 10;
                }
            }
            if (pa < score)
            {
                for (int u = 0; u < score - pa; u++)
                {
                    val /= 10;
                }
            }
            return val;
        }
        return val;
    }

    /// <summary>
    /// A null Pattern lets FormatWith choose its default; Format sets it for an explicit pattern.
    /// </summary>
    public sealed class FormatOptions
    {
        public string Pattern;
        public int Mode = 0;
        public int Digits = 1;
        public char PaddingChar = ' ';
    }

    /// <summary>
    /// For a positive nanosecond count, Md receives '.', then one '0' per digit missing up to nine,
    /// then the count with trailing zero groups divided out. For example, 5,000,000 has 7 digits,
    /// so two '0's and then 5 follow. Zero or a negative count sends nothing.
    /// </summary>
    protected internal static void WriteFraction(TextBuilder buffer, int millis)
    {
        if (millis > 0)
        {
            buffer.Md(".");

            int c = 0, j = 1;
            // c ends as the digit count of millis, since j steps through 1, 10, 100 and so on
            // until it exceeds millis.
            for (; millis >= j && c <= 9; c++)
            {
                j *= 10;
            }

            for (int i = c; i < 9; i++)
            {
                buffer.Md('0');
            }

            // Trailing zeros are removed in groups of three: 250,000,000 needs no padding and is
            // sent as 250, while 123,000 follows three '0's as 123.
            if (millis % 1000000 == 0)
            {
                buffer.Md(millis / 1000000);
            }
            else if (millis % 1000 == 0)
            {
                buffer.Md(millis / 1000);
            }
            else
            {
                buffer.Md(millis);
            }
        }
    }

    /// <summary>
    /// The result stays in 0..86399: 23:00 (82800) plus 2 hours is 90000 % 86400 = 3600. 01:00
    /// minus 2 hours is -3600, and C#'s % keeps the sign, so 86400 is added to give 82800.
    /// </summary>
    protected internal static int WrapAddHours(int val, int hours)
    {
        int newVal = (val + hours * 3600);
        newVal %= 24 * 3600;
        newVal += newVal < 0 ? 24 * 3600 : 0;

        return newVal;
    }

    /// <summary>
    /// Same wrap as WrapAddHours, with the step counted in minutes.
    /// </summary>
    protected internal static int WrapAddMinutes(int val, int minutes)
    {
        int newVal = (val + minutes * 60);
        newVal %= 24 * 3600;
        newVal += newVal < 0 ? 24 * 3600 : 0;

        return newVal;
    }

    /// <summary>
    /// Same wrap as WrapAddHours, with the step counted in seconds.
    /// </summary>
    protected internal static int WrapAddSeconds(int val, int seconds)
    {
        int newVal = (val + seconds);
        newVal %= 24 * 3600;
        newVal += newVal < 0 ? 24 * 3600 : 0;

        return newVal;
    }

    /// <summary>
    /// Works in nanoseconds: the milliseconds argument, which SecondsTimeOfDay fills with its
    /// nanosecond field, plus ms times 1,000,000. Whole seconds carry into the wrapped second
    /// count, and the result is {seconds, remaining nanoseconds}.
    /// </summary>
    protected internal static int[] AddSecondsAndFraction(int seconds, int milliseconds, int ms)
    {
        long val = milliseconds + ms * 1000000L;
        if (val >= 0)
        {
            int remainder = (int)(val % 1000000000);
            int secs = (int)(val / 1000000000);

            int nseconds = WrapAddSeconds(seconds, secs);

            return new int[] { nseconds, remainder };
        }
        else
        {
            // For a negative sum the carry is floored: 10:00:00.000 minus 1 ms gives -1,000,000,
            // so one second is borrowed and the remainder becomes 999,000,000, which is
            // 09:59:59.999.
            int remainder = (int)(val % 1000000000);
            int secs = (int)(val / 1000000000 + (remainder < 0 ? -1 : 0));

            int nseconds = WrapAddSeconds(seconds, secs);

            return new int[] { nseconds, remainder += (remainder < 0 ? 1000000000 : 0) };
        }
    }

    /// <summary>
    /// Defaults for types without these fields; SecondsTimeOfDay overrides Days through
    /// Milliseconds.
    /// </summary>
    public virtual bool IsNegative()
    {
        bool result = false;
        return result;
    }

    public virtual int Days()
    {
        int result = 0;
        return result;
    }

    public virtual int Hours()
    {
        int result = 0;
        return result;
    }

    public virtual int Minutes()
    {
        int result = 0;
        return result;
    }

    public virtual int Seconds()
    {
        int result = 0;
        return result;
    }

    public virtual int Milliseconds()
    {
        int result = 0;
        return result;
    }
}
}
