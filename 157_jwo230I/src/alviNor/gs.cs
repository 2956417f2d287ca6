/*
 * Turns a numeric type code, plus an optional column size, precision and scale, into an RLP
 * object, filling any gaps from configured limits and per-type defaults. The static N instance
 * supplies the shared default objects, and only a gs built with null settings creates those in its
 * constructor. Other instances hold limits read from an HC settings object and lazily cache one
 * RLP per type code. Callers reach the main switch in u through o, w or m, or call F, which
 * follows the same rules but fills missing values instead of throwing. Throughout, -1 means "not
 * given" for request values and "no limit" for configured caps.
 */
using System;
using System.Data.SqlTypes;
using System.Security.Permissions;

namespace alviNor
{
  /// <summary>
  /// Subclasses supply gl, by and bJ. by and bJ are called both from the constructor and from the
  /// resolvers, to fill in a default precision and a default scale.
  /// </summary>
  internal abstract class gs
  {
    /// <summary>
    /// Shared instance whose RLP fields act as defaults in u, F, C, R and u(int). Those fields are
    /// dereferenced with no null checks, so N's fields must already be filled in before any of
    /// these methods runs.
    /// </summary>
    protected internal static gs N;
    /// <summary>
    /// One cached RLP per type code on this instance, compared through its M, P and U members
    /// against the column size, precision and scale. On a settings-built instance each starts null
    /// and is set by the first u or F call that reaches that type's cache step.
    /// </summary>
    private RLP tinyIntType;
    private RLP unsignedTinyIntType;
    private RLP smallIntType;
    private RLP unsignedSmallIntType;
    private RLP intType;
    private RLP unsignedIntType;
    private RLP bigIntType;
    private RLP unsignedBigIntType;
    private RLP realType;
    private RLP doubleType;
    private RLP decimalType;
    private RLP numericType;
    private RLP booleanType;
    private RLP timeType;
    private RLP dateType;
    private RLP timestampType;
    /// <summary>
    /// The non-key string caches (stringType, wideStringType) default to size 2000 and the key
    /// caches (keyStringType, keyWideStringType) to 255. The string cases choose between them by
    /// the isKey flag.
    /// </summary>
    private RLP stringType;
    private RLP wideStringType;
    private RLP keyStringType;
    private RLP keyWideStringType;
    private RLP binaryType;
    /// <summary>
    /// Default string column size, read from defaultcolumnsize and clamped to M. When it is not -1
    /// it takes priority over N's string defaults for unsized requests.
    /// </summary>
    protected internal int bhe;
    /// <summary>
    /// Column size cap, read from MaximumColumnSize. A value of 0 is stored as -1, which means no
    /// cap.
    /// </summary>
    protected internal int M;
    /// <summary>
    /// Default binary column size, read from defaultbinarysize. The constructor keeps it no larger
    /// than bhf.
    /// </summary>
    protected internal int P;
    /// <summary>
    /// Binary size cap, read from maxbinarysize. -1 means no cap.
    /// </summary>
    protected internal int bhf;
    /// <summary>
    /// Read from the booleancolumnsize setting.
    /// </summary>
    protected internal int e;
    /// <summary>
    /// Read from the datetimecolumnsize setting.
    /// </summary>
    protected internal int c;
    /// <summary>
    /// Default timestamp scale, read from defaulttimestampscale. When it is above -1, an unsized
    /// timestamp request is rebuilt with this scale instead of getting N's object.
    /// </summary>
    protected internal int j;
    /// <summary>
    /// Read from the datecolumnsize setting.
    /// </summary>
    protected internal int K;
    /// <summary>
    /// Read from the timecolumnsize setting.
    /// </summary>
    protected internal int W;
    /// <summary>
    /// Precision from defaultdecimalprecision. It replaces the default precision only when a
    /// decimal or numeric request gives no size, precision or scale at all.
    /// </summary>
    protected internal int bhg;
    /// <summary>
    /// Scale from defaultdecimalscale. It applies under the same all-unspecified condition as bhg.
    /// </summary>
    protected internal int bhh;
    /// <summary>
    /// Minimum scale, read from minimumdecimalscale with 6 as the fallback. When precision is cut
    /// down to bhj, the scale is lowered but never below this value.
    /// </summary>
    protected internal int G;
    /// <summary>
    /// Read from the defaultdecimaldisplaysize setting.
    /// </summary>
    protected internal int bhi;
    /// <summary>
    /// Precision cap from maxprecision, with 28 as the fallback. It caps precision for the real,
    /// double, decimal and numeric types, and it is also the scale cap V returns for type 7.
    /// </summary>
    protected internal int bhj;
    /// <summary>
    /// Key column size cap. o() uses 255 in its place when this is -1.
    /// </summary>
    protected internal int bhk;
    public abstract int gl(int type, int columnSize, bool isKey);
    /// <summary>
    /// Supplies the precision used when a request leaves it out. It is also the maximum scale V
    /// reports for every type except 7.
    /// </summary>
    protected internal abstract int by(int type);
    /// <summary>
    /// Supplies the scale used when a request leaves it out.
    /// </summary>
    protected internal abstract int bJ(int type);
    /// <summary>
    /// Set when the ignoretypes setting lists UUID or uniqueidentifier. It makes type 9 resolve to
    /// a size-32 type-16 object.
    /// </summary>
    private bool mapGuidToString = false;
    /// <summary>
    /// The two branches are exclusive. With settings, only the limit fields are read and every RLP
    /// cache stays null. Without settings, only the default RLP objects are built.
    /// </summary>
    protected internal gs(HC settings)
    {
      if (settings != null)
      {
        // ReadSetting yields -1 for a missing or unparsable value, so each limit below is -1 when
        // it is not configured.
        M = ReadSetting(settings, "MaximumColumnSize");
        if (M == 0)
        {
          M = -1;
        }
        bhe = ReadSetting(settings, "defaultcolumnsize");
        // Keeps the default size within the cap. For example, MaximumColumnSize 1000 with
        // defaultcolumnsize 4000 leaves bhe at 1000.
        if (M != -1 && M < bhe)
        {
          bhe = M;
        }
        bhf = ReadSetting(settings, "maxbinarysize");
        P = ReadSetting(settings, "defaultbinarysize");
        // Same clamp for binary sizes. For example, maxbinarysize 4000 with defaultbinarysize 8000
        // leaves P at 4000.
        if (bhf != -1 && bhf < P)
        {
          P = bhf;
        }
        bhg = ReadSetting(settings, "defaultdecimalprecision");
        bhh = ReadSetting(settings, "defaultdecimalscale");
        // If the text cannot be parsed, ReadSettingOrDefault returns -1, not 6. A -1 here then
        // makes the scale trimming below compare against -1.
        G = ReadSettingOrDefault(settings, "minimumdecimalscale", 6);
        bhi = ReadSetting(settings, "defaultdecimaldisplaysize");
        bhj = ReadSettingOrDefault(settings, "maxprecision", 28);
        j = ReadSetting(settings, "defaulttimestampscale");
        c = ReadSetting(settings, "datetimecolumnsize");
        K = ReadSetting(settings, "datecolumnsize");
        W = ReadSetting(settings, "timecolumnsize");
        e = ReadSetting(settings, "booleancolumnsize");
        // The named setting is read first. Only when that yields -1 is the value looked up through
        // AJ under xxu.MaxKeyColumnSize, which also falls back to -1.
        if ((bhk = ReadSetting(settings, "MaxKeyColumnSize")) == -1)
        {
          bhk = settings.AJ(xxu.MaxKeyColumnSize, -1);
        }
        string ignoreTypes = settings.JJ("ignoretypes");
        // The list is split on commas only when sR.TV returns false for the setting text.
        if (!sR.TV(ignoreTypes))
        {
          string[] typeNames = sR.mq(ignoreTypes, ',');
          for (int index = 0; index < typeNames.Length; index++)
          {
            // Either name turns on the mapping, and the loop stops at the first match.
            if (sR.Rj(typeNames[index], "UUID") || sR.Rj(typeNames[index], "uniqueidentifier"))
            {
              mapGuidToString = true;
              break;
            }
          }
        }
      }
      else
      {
        // Without settings, the int limit fields keep their default of 0, not -1. On this instance
        // the resolvers therefore see 0: for example, bhe = 0 makes an unsized string resolve to
        // size 0, and o() returns 0.
        tinyIntType = new RLP(14, 1, by(14), 0);
        smallIntType = new RLP(10, 2, by(10), 0);
        intType = new RLP(11, 4, by(11), 0);
        bigIntType = new RLP(12, 8, by(12), 0);
        realType = new RLP(15, 4, by(15), 0);
        doubleType = new RLP(8, 8, by(8), 0);
        // Decimal and numeric both default to size 17, with precision from by and scale from bJ.
        decimalType = new RLP(7, 17, by(7), bJ(7));
        numericType = new RLP(21, 17, by(21), bJ(21));
        booleanType = new RLP(3, 1, by(3), 0);
        // Time and timestamp carry precision 0 and a scale from bJ. Date carries neither.
        timeType = new RLP(17, 5, 0, bJ(17));
        dateType = new RLP(5, 3, 0, 0);
        timestampType = new RLP(6, 8, 0, bJ(6));
        // Strings, wide strings and binary default to 2000, and key strings to 255. The key
        // branches of u and F compare against these sizes to decide whether the shared object can
        // be returned.
        stringType = new RLP(16, 2000, 0, 0);
        wideStringType = new RLP(23, 2000, 0, 0);
        keyStringType = new RLP(16, 255, 0, 0);
        keyWideStringType = new RLP(23, 255, 0, 0);
        binaryType = new RLP(1, 2000, 0, 0);
        unsignedTinyIntType = new RLP(2, 1, by(2), 0);
        unsignedSmallIntType = new RLP(18, 2, by(18), 0);
        unsignedIntType = new RLP(19, 4, by(19), 0);
        unsignedBigIntType = new RLP(20, 8, by(20), 0);
      }
    }
    /// <summary>
    /// Object-typed entry for non-key columns. It forwards to w with isKey false.
    /// </summary>
    public RLP o(int type, object columnSizeValue, object precisionValue, object scaleValue)
    {
      RLP result = w(type, columnSizeValue, precisionValue, scaleValue, false);
      return result;
    }
    /// <summary>
    /// Each argument goes through ToInt, so null becomes -1 (not given) and unsupported value types
    /// throw before any resolution takes place.
    /// </summary>
    public RLP w(int type, object columnSizeValue, object precisionValue, object scaleValue, bool isKey)
    {
      int columnSize = ToInt(columnSizeValue);
      int precision = ToInt(precisionValue);
      int scale = ToInt(scaleValue);
      RLP result = u(type, columnSize, precision, scale, isKey);
      return result;
    }
    /// <summary>
    /// Int-typed entry for non-key columns.
    /// </summary>
    public RLP m(int type, int columnSize, int precision, int scale)
    {
      RLP result = u(type, columnSize, precision, scale, false);
      return result;
    }
    /// <summary>
    /// Strict resolver. If a request is fully unspecified, it returns N's shared object unless
    /// configured limits force a new one. If a request is partly given, a required value left at -1
    /// throws through the Require helpers. Otherwise it reuses this instance's cached object when
    /// size, precision and scale match, or creates a new RLP.
    /// </summary>
    public RLP u(int type, int columnSize, int precision, int scale, bool isKey)
    {
      RLP result;
      switch (type)
      {
      // Integer codes 14, 2, 10, 18, 11, 19, 12 and 20 share this pattern. Size and precision both
      // absent returns N's default. Otherwise precision is required and size defaults to h: for
      // example, u(11, -1, 10, 0) gives size 4 and precision 10.
      case 14:
        if (columnSize == -1 && precision == -1)
        {
          result = N.tinyIntType;
        }
        else
        {
          // Throws when only the size was given, as in u(14, 3, -1, 0).
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          // The first shape resolved here becomes this instance's cache entry and is not replaced.
          // Later requests with a different size or precision get a fresh object each time.
          if (tinyIntType == null)
          {
            tinyIntType = new RLP(type, columnSize, precision, 0);
          }
          if (tinyIntType.M != columnSize || tinyIntType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = tinyIntType;
          }
        }
        break;
      // Unsigned counterpart of 14. h gives it a default size of 1 as well.
      case 2:
        if (columnSize == -1 && precision == -1)
        {
          result = N.unsignedTinyIntType;
        }
        else
        {
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (unsignedTinyIntType == null)
          {
            unsignedTinyIntType = new RLP(type, columnSize, precision, 0);
          }
          if (unsignedTinyIntType.M != columnSize || unsignedTinyIntType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = unsignedTinyIntType;
          }
        }
        break;
      // h gives 2 for this code and for 18.
      case 10:
        if (columnSize == -1 && precision == -1)
        {
          result = N.smallIntType;
        }
        else
        {
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (smallIntType == null)
          {
            smallIntType = new RLP(type, columnSize, precision, 0);
          }
          if (smallIntType.M != columnSize || smallIntType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = smallIntType;
          }
        }
        break;
      case 18:
        if (columnSize == -1 && precision == -1)
        {
          result = N.unsignedSmallIntType;
        }
        else
        {
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (unsignedSmallIntType == null)
          {
            unsignedSmallIntType = new RLP(type, columnSize, precision, 0);
          }
          if (unsignedSmallIntType.M != columnSize || unsignedSmallIntType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = unsignedSmallIntType;
          }
        }
        break;
      // h gives 4 for this code and for 19.
      case 11:
        if (columnSize == -1 && precision == -1)
        {
          result = N.intType;
        }
        else
        {
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (intType == null)
          {
            intType = new RLP(type, columnSize, precision, 0);
          }
          if (intType.M != columnSize || intType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = intType;
          }
        }
        break;
      case 19:
        if (columnSize == -1 && precision == -1)
        {
          result = N.unsignedIntType;
        }
        else
        {
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (unsignedIntType == null)
          {
            unsignedIntType = new RLP(type, columnSize, precision, 0);
          }
          if (unsignedIntType.M != columnSize || unsignedIntType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = unsignedIntType;
          }
        }
        break;
      // h gives 8 for this code and for 20.
      case 12:
        if (columnSize == -1 && precision == -1)
        {
          result = N.bigIntType;
        }
        else
        {
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (bigIntType == null)
          {
            bigIntType = new RLP(type, columnSize, precision, 0);
          }
          if (bigIntType.M != columnSize || bigIntType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = bigIntType;
          }
        }
        break;
      case 20:
        if (columnSize == -1 && precision == -1)
        {
          result = N.unsignedBigIntType;
        }
        else
        {
          RequirePrecision(precision, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (unsignedBigIntType == null)
          {
            unsignedBigIntType = new RLP(type, columnSize, precision, 0);
          }
          if (unsignedBigIntType.M != columnSize || unsignedBigIntType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = unsignedBigIntType;
          }
        }
        break;
      case 15:
      {
        // With nothing given, N's default is returned as is unless its precision exceeds bhj. In
        // that case the request is rebuilt with N's size and precision bhj, so it goes through the
        // checks and the cache below.
        if (columnSize == -1 && precision == -1)
        {
          RLP defaultType = N.realType;
          if (bhj != -1 && defaultType.P > bhj)
          {
            columnSize = defaultType.M;
            precision = bhj;
          }
          else
          {
            result = defaultType;
            break;
          }
        }
        RequirePrecision(precision, type);
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        // Precision cap from maxprecision. With bhj 28, a requested precision of 53 becomes 28.
        if (bhj != -1 && precision > bhj)
        {
          precision = bhj;
        }
        if (realType == null)
        {
          realType = new RLP(type, columnSize, precision, 0);
        }
        // Only size and precision are compared, since the scale of this type is always stored as 0
        // here.
        if (realType.M != columnSize || realType.P != precision)
        {
          result = new RLP(type, columnSize, precision, 0);
        }
        else
        {
          result = realType;
        }
        break;
      }
      case 8:
      {
        // Same flow as real, with its own cache and a default size of 8 from h.
        if (columnSize == -1 && precision == -1)
        {
          RLP defaultType = N.doubleType;
          if (bhj != -1 && defaultType.P > bhj)
          {
            columnSize = defaultType.M;
            precision = bhj;
          }
          else
          {
            result = defaultType;
            break;
          }
        }
        RequirePrecision(precision, type);
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (bhj != -1 && precision > bhj)
        {
          precision = bhj;
        }
        if (doubleType == null)
        {
          doubleType = new RLP(type, columnSize, precision, 0);
        }
        if (doubleType.M != columnSize || doubleType.P != precision)
        {
          result = new RLP(type, columnSize, precision, 0);
        }
        else
        {
          result = doubleType;
        }
        break;
      }
      case 21:
      {
        // All three values absent: start from N's default, then apply the configured precision bhg
        // and scale bhh wherever they differ from it.
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          RLP defaultType = N.numericType;
          if (bhg > -1 && defaultType.P != bhg)
          {
            precision = bhg;
          }
          if (bhh > -1 && defaultType.U != bhh)
          {
            scale = bhh;
          }
          // This test reads the default's precision, not the bhg value just assigned. When the
          // default exceeds bhj, precision ends up as bhj even if bhg was lower: a default of 38,
          // bhg 10 and bhj 28 gives 28.
          if (bhj != -1 && defaultType.P > bhj)
          {
            precision = bhj;
          }
          // Nothing was overridden, so N's object is returned unchanged.
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            result = defaultType;
            break;
          }
          // Fills whichever values are still -1. For example, if only bhh was configured,
          // precision comes from by(21) and the size from h, which is 17.
          if (columnSize == -1)
          {
            columnSize = h(21);
          }
          if (precision == -1)
          {
            precision = by(21);
          }
          if (scale == -1)
          {
            scale = bJ(21);
          }
        }
        // Throws if precision or scale is still -1. For example, u(21, 10, 5, -1) throws the scale
        // error.
        RequirePrecisionAndScale(precision, scale, type);
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        // Cuts precision to bhj and takes the excess off the scale, never going below G. For
        // example, precision 38, scale 10, bhj 28 and G 6 give an excess of 10, so the scale drops
        // to 0 and is raised to 6. A scale already at or below G is left as is.
        if (bhj != -1 && precision > bhj)
        {
          int excess = precision - bhj;
          precision = bhj;
          if (scale > G)
          {
            scale -= excess;
            scale = ((scale >= G) ? scale : G);
          }
        }
        // For this type V returns by(21), so the scale never exceeds the default precision
        // reported by by.
        if (scale > V(type))
        {
          scale = V(type);
        }
        if (numericType == null)
        {
          numericType = new RLP(type, columnSize, precision, scale);
        }
        // The numeric cache matches on all three values: size, precision and scale.
        if (numericType.M != columnSize || numericType.P != precision || numericType.U != scale)
        {
          result = new RLP(type, columnSize, precision, scale);
        }
        else
        {
          result = numericType;
        }
        break;
      }
      case 7:
      {
        // Same flow as numeric, with its own cache. Only the final scale cap differs.
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          RLP defaultType = N.decimalType;
          if (bhg > -1 && defaultType.P != bhg)
          {
            precision = bhg;
          }
          if (bhh > -1 && defaultType.U != bhh)
          {
            scale = bhh;
          }
          if (bhj != -1 && defaultType.P > bhj)
          {
            precision = bhj;
          }
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            result = defaultType;
            break;
          }
          if (columnSize == -1)
          {
            columnSize = h(7);
          }
          if (precision == -1)
          {
            precision = by(7);
          }
          if (scale == -1)
          {
            scale = bJ(7);
          }
        }
        RequirePrecisionAndScale(precision, scale, type);
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (bhj != -1 && precision > bhj)
        {
          int excess = precision - bhj;
          precision = bhj;
          if (scale > G)
          {
            scale -= excess;
            scale = ((scale >= G) ? scale : G);
          }
        }
        // For type 7, V returns bhj, which may be -1 (no cap); that is why there is an extra test.
        // With bhj 28, a scale of 30 is cut to 28.
        if (V(type) != -1 && scale > V(type))
        {
          scale = V(type);
        }
        if (decimalType == null)
        {
          decimalType = new RLP(type, columnSize, precision, scale);
        }
        if (decimalType.M != columnSize || decimalType.P != precision || decimalType.U != scale)
        {
          result = new RLP(type, columnSize, precision, scale);
        }
        else
        {
          result = decimalType;
        }
        break;
      }
      case 3:
        // Size and precision both absent give N's default. A request with precision but no size
        // throws through RequireColumnSize, while a missing precision is filled from by.
        if (columnSize == -1 && precision == -1)
        {
          result = N.booleanType;
        }
        else
        {
          RequireColumnSize(columnSize, type);
          if (precision == -1)
          {
            precision = by(type);
          }
          if (booleanType == null)
          {
            booleanType = new RLP(type, columnSize, precision, 0);
          }
          if (booleanType.M != columnSize || booleanType.P != precision)
          {
            result = new RLP(type, columnSize, precision, 0);
          }
          else
          {
            result = booleanType;
          }
        }
        break;
      case 17:
        // Matched on size and scale only, since precision is stored as 0. A size given without a
        // scale throws, and a missing size defaults to h, which is 5.
        if (columnSize == -1 && scale == -1)
        {
          result = N.timeType;
        }
        else
        {
          RequireScale(scale, type);
          if (columnSize == -1)
          {
            columnSize = h(type);
          }
          if (timeType == null)
          {
            timeType = new RLP(type, columnSize, 0, scale);
          }
          if (timeType.M != columnSize || timeType.U != scale)
          {
            result = new RLP(type, columnSize, 0, scale);
          }
          else
          {
            result = timeType;
          }
        }
        break;
      case 5:
        // Unlike time, the size is required here and a missing scale is filled from bJ.
        if (columnSize == -1 && scale == -1)
        {
          result = N.dateType;
        }
        else
        {
          RequireColumnSize(columnSize, type);
          if (scale == -1)
          {
            scale = bJ(type);
          }
          if (dateType == null)
          {
            dateType = new RLP(type, columnSize, 0, scale);
          }
          if (dateType.M != columnSize || dateType.U != scale)
          {
            result = new RLP(type, columnSize, 0, scale);
          }
          else
          {
            result = dateType;
          }
        }
        break;
      case 6:
      {
        // With nothing given and j above -1, N's size is kept and the scale is forced to j. When j
        // is -1, N's object is returned instead. On an instance built without settings, j is 0, so
        // this path yields scale 0.
        if (columnSize == -1 && scale == -1)
        {
          RLP defaultType = N.timestampType;
          if (this.j > -1)
          {
            columnSize = defaultType.M;
            scale = this.j;
          }
          else
          {
            result = N.timestampType;
            break;
          }
        }
        // After the rebuild, or for an explicit request, the scale must be present. The size falls
        // back to h, which is 8.
        RequireScale(scale, type);
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (timestampType == null)
        {
          timestampType = new RLP(type, columnSize, 0, scale);
        }
        if (timestampType.M != columnSize || timestampType.U != scale)
        {
          result = new RLP(type, columnSize, 0, scale);
        }
        else
        {
          result = timestampType;
        }
        break;
      }
      case 16:
      {
        // keyLimit is bhk, or 255 when bhk is -1. It caps key column sizes in both the unsized and
        // sized branches.
        int keyLimit = o();
        if (columnSize == -1)
        {
          // A configured default size bhe wins, clamped to M and, for keys, to keyLimit. For
          // example, bhe 4000 with no M, a key column and bhk -1 gives a limit of 255, and
          // N.keyStringType is reused if its size is 255.
          if (bhe != -1)
          {
            columnSize = bhe;
            if (M != -1 && columnSize > M)
            {
              columnSize = M;
            }
            if (isKey)
            {
              if (columnSize > keyLimit)
              {
                if (N.keyStringType.M == keyLimit)
                {
                  result = N.keyStringType;
                }
                else
                {
                  result = new RLP(type, keyLimit, 0, 0);
                }
              }
              else
              {
                // Creates a new object on every call; this branch does not use the cache.
                result = new RLP(type, columnSize, 0, 0);
              }
            }
            else
            {
              result = new RLP(type, columnSize, 0, 0);
            }
          }
          else if (isKey)
          {
            // Without bhe, keys use bhk or N's key size, clamped to M. For example, bhk 900 with M
            // 500 gives a new size-500 object, since 500 differs from N's key size.
            int keySize = ((bhk == -1) ? N.keyStringType.M : bhk);
            if (M != -1 && keySize > M)
            {
              keySize = M;
            }
            if (keySize == N.keyStringType.M)
            {
              result = N.keyStringType;
            }
            else
            {
              result = new RLP(type, keySize, 0, 0);
            }
          }
          else if (M != -1 && N.stringType.M > M)
          {
            result = new RLP(type, M, 0, 0);
          }
          else
          {
            result = N.stringType;
          }
        }
        else
        {
          RequireColumnSize(columnSize, type);
          // An explicit size is clamped to M first, then key sizes to keyLimit. For example, size
          // 4000 with M 3000 on a key column with limit 255 gives 255.
          if (M != -1 && M < columnSize)
          {
            columnSize = M;
          }
          if (isKey)
          {
            if (columnSize > keyLimit)
            {
              columnSize = keyLimit;
            }
            // Key and non-key requests cache separately, so a key column and a plain column of the
            // same size do not share an object.
            if (keyStringType == null)
            {
              keyStringType = new RLP(type, columnSize, 0, 0);
            }
            if (keyStringType.M == columnSize)
            {
              result = keyStringType;
            }
            else
            {
              result = new RLP(type, columnSize, 0, 0);
            }
          }
          else
          {
            if (stringType == null)
            {
              stringType = new RLP(type, columnSize, 0, 0);
            }
            if (stringType.M == columnSize)
            {
              result = stringType;
            }
            else
            {
              result = new RLP(type, columnSize, 0, 0);
            }
          }
        }
        break;
      }
      case 23:
      {
        // Same rules as case 16, applied to the wide descriptors.
        int keyLimit = o();
        if (columnSize == -1)
        {
          if (bhe != -1)
          {
            columnSize = bhe;
            if (M != -1 && columnSize > M)
            {
              columnSize = M;
            }
            if (isKey)
            {
              if (columnSize > keyLimit)
              {
                if (N.keyWideStringType.M == keyLimit)
                {
                  result = N.keyWideStringType;
                }
                else
                {
                  result = new RLP(type, keyLimit, 0, 0);
                }
              }
              else
              {
                result = new RLP(type, columnSize, 0, 0);
              }
            }
            else
            {
              result = new RLP(type, columnSize, 0, 0);
            }
          }
          else if (isKey)
          {
            // The unsized key size is taken from N's narrow key object but compared against the
            // wide one. Both are 255 in the constructor defaults.
            int keySize = ((bhk == -1) ? N.keyStringType.M : bhk);
            if (M != -1 && keySize > M)
            {
              keySize = M;
            }
            if (keySize == N.keyWideStringType.M)
            {
              result = N.keyWideStringType;
            }
            else
            {
              result = new RLP(type, keySize, 0, 0);
            }
          }
          else if (M != -1 && N.wideStringType.M > M)
          {
            result = new RLP(type, M, 0, 0);
          }
          else
          {
            result = N.wideStringType;
          }
        }
        else
        {
          RequireColumnSize(columnSize, type);
          if (M != -1 && M < columnSize)
          {
            columnSize = M;
          }
          if (isKey)
          {
            if (columnSize > keyLimit)
            {
              columnSize = keyLimit;
            }
            if (keyWideStringType == null)
            {
              keyWideStringType = new RLP(type, columnSize, 0, 0);
            }
            if (keyWideStringType.M == columnSize)
            {
              result = keyWideStringType;
            }
            else
            {
              result = new RLP(type, columnSize, 0, 0);
            }
          }
          else
          {
            if (wideStringType == null)
            {
              wideStringType = new RLP(type, columnSize, 0, 0);
            }
            if (wideStringType.M == columnSize)
            {
              result = wideStringType;
            }
            else
            {
              result = new RLP(type, columnSize, 0, 0);
            }
          }
        }
        break;
      }
      case 1:
        // An unsized binary request takes P, which is already at most bhf, re-clamps it and
        // creates a new object on each call. With no P, it falls back to N's default, capped at
        // bhf.
        if (columnSize == -1)
        {
          if (P != -1)
          {
            columnSize = P;
            if (bhf != -1 && columnSize > bhf)
            {
              columnSize = bhf;
            }
            result = new RLP(type, columnSize, 0, 0);
          }
          else if (bhf != -1 && N.binaryType.M > bhf)
          {
            result = new RLP(type, bhf, 0, 0);
          }
          else
          {
            result = N.binaryType;
          }
        }
        else
        {
          RequireColumnSize(columnSize, type);
          // An explicit size is capped at bhf. For example, 8000 with bhf 4000 gives 4000.
          if (bhf != -1 && bhf < columnSize)
          {
            columnSize = bhf;
          }
          if (binaryType == null)
          {
            binaryType = new RLP(type, columnSize, 0, 0);
          }
          if (binaryType.M == columnSize)
          {
            result = binaryType;
          }
          else
          {
            result = new RLP(type, columnSize, 0, 0);
          }
        }
        break;
      case 9:
        // When ignoretypes listed UUID or uniqueidentifier, the answer is a fresh type-16 object
        // of size 32, and the given values are ignored.
        if (mapGuidToString)
        {
          result = new RLP(16, 32, 0, 0);
          break;
        }
        // Otherwise each missing value is filled from h, by and bJ, and the result is never
        // cached.
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        result = new RLP(type, columnSize, precision, scale);
        break;
      default:
        // Codes with no case of their own are filled value by value and never cached. h returns
        // 2000 for codes it does not list.
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        result = new RLP(type, columnSize, precision, scale);
        break;
      }
      return result;
    }
    /// <summary>
    /// Lenient counterpart of u that takes objects. It converts them with ToInt and applies the
    /// same defaults, caps and caches, but fills any missing size, precision or scale from h, by
    /// and bJ instead of throwing. The binary case behaves differently from u.
    /// </summary>
    public RLP F(int type, object columnSizeValue, object precisionValue, object scaleValue, bool isKey)
    {
      int columnSize = ToInt(columnSizeValue);
      int precision = ToInt(precisionValue);
      int scale = ToInt(scaleValue);
      switch (type)
      {
      case 14:
        if (columnSize == -1 && precision == -1)
        {
          return N.tinyIntType;
        }
        // Unlike u, a missing precision is filled from by. For example, F(14, 3, null, null,
        // false) gives size 3 and precision by(14).
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (tinyIntType == null)
        {
          tinyIntType = new RLP(type, columnSize, precision, 0);
        }
        if (tinyIntType.M != columnSize || tinyIntType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return tinyIntType;
      case 2:
        if (columnSize == -1 && precision == -1)
        {
          return N.unsignedTinyIntType;
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (unsignedTinyIntType == null)
        {
          unsignedTinyIntType = new RLP(type, columnSize, precision, 0);
        }
        if (unsignedTinyIntType.M != columnSize || unsignedTinyIntType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return unsignedTinyIntType;
      case 10:
        if (columnSize == -1 && precision == -1)
        {
          return N.smallIntType;
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (smallIntType == null)
        {
          smallIntType = new RLP(type, columnSize, precision, 0);
        }
        if (smallIntType.M != columnSize || smallIntType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return smallIntType;
      case 18:
        if (columnSize == -1 && precision == -1)
        {
          return N.unsignedSmallIntType;
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (unsignedSmallIntType == null)
        {
          unsignedSmallIntType = new RLP(type, columnSize, precision, 0);
        }
        if (unsignedSmallIntType.M != columnSize || unsignedSmallIntType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return unsignedSmallIntType;
      case 11:
        if (columnSize == -1 && precision == -1)
        {
          return N.intType;
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (intType == null)
        {
          intType = new RLP(type, columnSize, precision, 0);
        }
        if (intType.M != columnSize || intType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return intType;
      case 19:
        if (columnSize == -1 && precision == -1)
        {
          return N.unsignedIntType;
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (unsignedIntType == null)
        {
          unsignedIntType = new RLP(type, columnSize, precision, 0);
        }
        if (unsignedIntType.M != columnSize || unsignedIntType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return unsignedIntType;
      case 12:
        if (columnSize == -1 && precision == -1)
        {
          return N.bigIntType;
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (bigIntType == null)
        {
          bigIntType = new RLP(type, columnSize, precision, 0);
        }
        if (bigIntType.M != columnSize || bigIntType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return bigIntType;
      case 20:
        if (columnSize == -1 && precision == -1)
        {
          return N.unsignedBigIntType;
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (unsignedBigIntType == null)
        {
          unsignedBigIntType = new RLP(type, columnSize, precision, 0);
        }
        if (unsignedBigIntType.M != columnSize || unsignedBigIntType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return unsignedBigIntType;
      case 15:
      {
        // Same rebuild as in u: N's default is returned unless its precision exceeds bhj, in which
        // case precision becomes bhj and falls through to the clamp and cache.
        if (columnSize == -1 && precision == -1)
        {
          RLP defaultType = N.realType;
          if (bhj != -1 && defaultType.P > bhj)
          {
            columnSize = defaultType.M;
            precision = bhj;
          }
          else
          {
            return defaultType;
          }
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (bhj != -1 && precision > bhj)
        {
          precision = bhj;
        }
        if (realType == null)
        {
          realType = new RLP(type, columnSize, precision, 0);
        }
        if (realType.M != columnSize || realType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return realType;
      }
      case 8:
      {
        if (columnSize == -1 && precision == -1)
        {
          RLP defaultType = N.doubleType;
          if (bhj != -1 && defaultType.P > bhj)
          {
            columnSize = defaultType.M;
            precision = bhj;
          }
          else
          {
            return defaultType;
          }
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (bhj != -1 && precision > bhj)
        {
          precision = bhj;
        }
        if (doubleType == null)
        {
          doubleType = new RLP(type, columnSize, precision, 0);
        }
        if (doubleType.M != columnSize || doubleType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return doubleType;
      }
      case 21:
      {
        // Overrides are applied exactly as in u, including the test that reads the default's
        // precision rather than bhg.
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          RLP defaultType = N.numericType;
          if (bhg > -1 && defaultType.P != bhg)
          {
            precision = bhg;
          }
          if (bhh > -1 && defaultType.U != bhh)
          {
            scale = bhh;
          }
          if (bhj != -1 && defaultType.P > bhj)
          {
            precision = bhj;
          }
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            return defaultType;
          }
        }
        // Missing precision and scale come from by and bJ instead of raising an error. The
        // trimming that follows matches u.
        if (precision == -1)
        {
          precision = by(type);
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (bhj != -1 && precision > bhj)
        {
          int excess = precision - bhj;
          precision = bhj;
          if (scale > G)
          {
            scale -= excess;
            scale = ((scale >= G) ? scale : G);
          }
        }
        if (scale > V(type))
        {
          scale = V(type);
        }
        if (numericType == null)
        {
          numericType = new RLP(type, columnSize, precision, scale);
        }
        if (numericType.M != columnSize || numericType.P != precision || numericType.U != scale)
        {
          return new RLP(type, columnSize, precision, scale);
        }
        return numericType;
      }
      case 7:
      {
        if (columnSize == -1 && precision == -1 && scale == -1)
        {
          RLP defaultType = N.decimalType;
          if (bhg > -1 && defaultType.P != bhg)
          {
            precision = bhg;
          }
          if (bhh > -1 && defaultType.U != bhh)
          {
            scale = bhh;
          }
          if (bhj != -1 && defaultType.P > bhj)
          {
            precision = bhj;
          }
          if (columnSize == -1 && precision == -1 && scale == -1)
          {
            return defaultType;
          }
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (bhj != -1 && precision > bhj)
        {
          int excess = precision - bhj;
          precision = bhj;
          if (scale > G)
          {
            scale -= excess;
            scale = ((scale >= G) ? scale : G);
          }
        }
        if (V(type) != -1 && scale > V(type))
        {
          scale = V(type);
        }
        if (decimalType == null)
        {
          decimalType = new RLP(type, columnSize, precision, scale);
        }
        if (decimalType.M != columnSize || decimalType.P != precision || decimalType.U != scale)
        {
          return new RLP(type, columnSize, precision, scale);
        }
        return decimalType;
      }
      case 3:
        if (columnSize == -1 && precision == -1)
        {
          return N.booleanType;
        }
        // A missing size is filled from h, which gives 1, where u would throw.
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (booleanType == null)
        {
          booleanType = new RLP(type, columnSize, precision, 0);
        }
        if (booleanType.M != columnSize || booleanType.P != precision)
        {
          return new RLP(type, columnSize, precision, 0);
        }
        return booleanType;
      case 17:
        if (columnSize == -1 && scale == -1)
        {
          return N.timeType;
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (timeType == null)
        {
          timeType = new RLP(type, columnSize, 0, scale);
        }
        if (timeType.M != columnSize || timeType.U != scale)
        {
          return new RLP(type, columnSize, 0, scale);
        }
        return timeType;
      case 5:
        if (columnSize == -1 && scale == -1)
        {
          return N.dateType;
        }
        // A missing size is filled from h, which gives 3, where u would throw.
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        if (dateType == null)
        {
          dateType = new RLP(type, columnSize, 0, scale);
        }
        if (dateType.M != columnSize || dateType.U != scale)
        {
          return new RLP(type, columnSize, 0, scale);
        }
        return dateType;
      case 6:
      {
        if (columnSize == -1 && scale == -1)
        {
          RLP defaultType = N.timestampType;
          // As in u, j above -1 forces N's size with scale j.
          if (this.j > -1)
          {
            columnSize = defaultType.M;
            scale = this.j;
          }
          else
          {
            return N.timestampType;
          }
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (timestampType == null)
        {
          timestampType = new RLP(type, columnSize, 0, scale);
        }
        if (timestampType.M != columnSize || timestampType.U != scale)
        {
          return new RLP(type, columnSize, 0, scale);
        }
        return timestampType;
      }
      case 16:
      {
        int keyLimit = o();
        // The unsized string rules match u's, including bhe priority and the keyLimit clamp.
        if (columnSize == -1)
        {
          if (bhe != -1)
          {
            columnSize = bhe;
            if (M != -1 && columnSize > M)
            {
              columnSize = M;
            }
            if (isKey)
            {
              if (columnSize > keyLimit)
              {
                if (N.keyStringType.M == keyLimit)
                {
                  return N.keyStringType;
                }
                return new RLP(type, keyLimit, 0, 0);
              }
              return new RLP(type, columnSize, 0, 0);
            }
            return new RLP(type, columnSize, 0, 0);
          }
          if (isKey)
          {
            columnSize = ((bhk == -1) ? N.keyStringType.M : bhk);
            if (M != -1 && columnSize > M)
            {
              columnSize = M;
            }
            if (columnSize == N.keyStringType.M)
            {
              return N.keyStringType;
            }
            return new RLP(type, columnSize, 0, 0);
          }
          if (M != -1 && N.stringType.M > M)
          {
            return new RLP(type, M, 0, 0);
          }
          return N.stringType;
        }
        // Explicit sizes are clamped to M and, for keys, to keyLimit, just as in u.
        if (M != -1 && M < columnSize)
        {
          columnSize = M;
        }
        if (isKey)
        {
          if (columnSize > keyLimit)
          {
            columnSize = keyLimit;
          }
          if (keyStringType == null)
          {
            keyStringType = new RLP(type, columnSize, 0, 0);
          }
          if (keyStringType.M == columnSize)
          {
            return keyStringType;
          }
          return new RLP(type, columnSize, 0, 0);
        }
        if (stringType == null)
        {
          stringType = new RLP(type, columnSize, 0, 0);
        }
        if (stringType.M == columnSize)
        {
          return stringType;
        }
        return new RLP(type, columnSize, 0, 0);
      }
      case 23:
      {
        int keyLimit = o();
        if (columnSize == -1)
        {
          if (bhe != -1)
          {
            columnSize = bhe;
            if (M != -1 && columnSize > M)
            {
              columnSize = M;
            }
            if (isKey)
            {
              if (columnSize > keyLimit)
              {
                if (N.keyWideStringType.M == keyLimit)
                {
                  return N.keyWideStringType;
                }
                return new RLP(type, keyLimit, 0, 0);
              }
              return new RLP(type, columnSize, 0, 0);
            }
            return new RLP(type, columnSize, 0, 0);
          }
          if (isKey)
          {
            columnSize = ((bhk == -1) ? N.keyStringType.M : bhk);
            if (M != -1 && columnSize > M)
            {
              columnSize = M;
            }
            if (columnSize == N.keyWideStringType.M)
            {
              return N.keyWideStringType;
            }
            return new RLP(type, columnSize, 0, 0);
          }
          if (M != -1 && N.wideStringType.M > M)
          {
            return new RLP(type, M, 0, 0);
          }
          return N.wideStringType;
        }
        if (M != -1 && M < columnSize)
        {
          columnSize = M;
        }
        if (isKey)
        {
          if (columnSize > keyLimit)
          {
            columnSize = keyLimit;
          }
          if (keyWideStringType == null)
          {
            keyWideStringType = new RLP(type, columnSize, 0, 0);
          }
          if (keyWideStringType.M == columnSize)
          {
            return keyWideStringType;
          }
          return new RLP(type, columnSize, 0, 0);
        }
        if (wideStringType == null)
        {
          wideStringType = new RLP(type, columnSize, 0, 0);
        }
        if (wideStringType.M == columnSize)
        {
          return wideStringType;
        }
        return new RLP(type, columnSize, 0, 0);
      }
      case 1:
        // Binary ignores P and bhf here. An unsized request gets N's default, and an explicit size
        // is not capped: 8000 stays 8000 even with bhf 4000.
        if (columnSize == -1)
        {
          return N.binaryType;
        }
        if (binaryType == null)
        {
          binaryType = new RLP(type, columnSize, 0, 0);
        }
        if (binaryType.M == columnSize)
        {
          return binaryType;
        }
        return new RLP(type, columnSize, 0, 0);
      case 9:
        if (mapGuidToString)
        {
          return new RLP(16, 32, 0, 0);
        }
        // Shares the fill-in path with the codes that have no case of their own.
        goto default;
      default:
        if (columnSize == -1)
        {
          columnSize = h(type);
        }
        if (precision == -1)
        {
          precision = by(type);
        }
        if (scale == -1)
        {
          scale = bJ(type);
        }
        return new RLP(type, columnSize, precision, scale);
      }
    }
    /// <summary>
    /// Maximum scale for a type: bhj for 7 (possibly -1), otherwise by(type). u and F use it to cap
    /// decimal and numeric scales.
    /// </summary>
    public int V(int type)
    {
      if (type != 7)
      {
        return by(type);
      }
      return bhj;
    }
    /// <summary>
    /// Default column size read from N's objects. Codes not listed, including 23 and 9, give 2000.
    /// </summary>
    public int C(int type)
    {
      switch (type)
      {
      case 14:
        return N.tinyIntType.M;
      case 18:
        return N.unsignedSmallIntType.M;
      case 20:
        return N.unsignedBigIntType.M;
      case 19:
        return N.unsignedIntType.M;
      case 10:
        return N.smallIntType.M;
      case 21:
        return N.numericType.M;
      case 7:
        return N.decimalType.M;
      case 1:
        return N.binaryType.M;
      case 11:
        return N.intType.M;
      case 12:
        return N.bigIntType.M;
      case 15:
        return N.realType.M;
      case 8:
        return N.doubleType.M;
      case 3:
        return N.booleanType.M;
      case 5:
        return N.dateType.M;
      case 17:
        return N.timeType.M;
      case 6:
        return N.timestampType.M;
      case 16:
        return N.stringType.M;
      case 2:
        return N.unsignedTinyIntType.M;
      default:
        return 2000;
      }
    }
    /// <summary>
    /// Default precision read from N's objects. Codes not listed give 0.
    /// </summary>
    public int R(int type)
    {
      switch (type)
      {
      case 14:
        return N.tinyIntType.P;
      case 19:
        return N.unsignedIntType.P;
      case 18:
        return N.unsignedSmallIntType.P;
      case 20:
        return N.unsignedBigIntType.P;
      case 11:
        return N.intType.P;
      case 10:
        return N.smallIntType.P;
      case 21:
        return N.numericType.P;
      case 7:
        return N.decimalType.P;
      case 1:
        return N.binaryType.P;
      case 12:
        return N.bigIntType.P;
      case 15:
        return N.realType.P;
      case 8:
        return N.doubleType.P;
      case 3:
        return N.booleanType.P;
      case 5:
        return N.dateType.P;
      case 17:
        return N.timeType.P;
      case 6:
        return N.timestampType.P;
      case 16:
        return N.stringType.P;
      case 2:
        return N.unsignedTinyIntType.P;
      default:
        return 0;
      }
    }
    /// <summary>
    /// Default scale read from N's objects; this overload is unrelated to the resolver u. Codes not
    /// listed give 0.
    /// </summary>
    public int u(int type)
    {
      switch (type)
      {
      case 14:
        return N.tinyIntType.U;
      case 18:
        return N.unsignedSmallIntType.U;
      case 20:
        return N.unsignedBigIntType.U;
      case 19:
        return N.unsignedIntType.U;
      case 10:
        return N.smallIntType.U;
      case 21:
        return N.numericType.U;
      case 7:
        return N.decimalType.U;
      case 1:
        return N.binaryType.U;
      case 11:
        return N.intType.U;
      case 12:
        return N.bigIntType.U;
      case 15:
        return N.realType.U;
      case 8:
        return N.doubleType.U;
      case 3:
        return N.booleanType.U;
      case 5:
        return N.dateType.U;
      case 17:
        return N.timeType.U;
      case 6:
        return N.timestampType.U;
      case 16:
        return N.stringType.U;
      case 2:
        return N.unsignedTinyIntType.U;
      default:
        return 0;
      }
    }
    /// <summary>
    /// Built-in default column size per type code. The values match the sizes the constructor gives
    /// N's objects, and anything unlisted gets 2000.
    /// </summary>
    protected internal int h(int type)
    {
      switch (type)
      {
      case 14:
      case 2:
        return 1;
      case 18:
      case 10:
        return 2;
      case 11:
      case 19:
        return 4;
      case 12:
      case 20:
        return 8;
      case 15:
        return 4;
      case 8:
        return 8;
      case 21:
      case 7:
        return 17;
      case 3:
        return 1;
      case 5:
        return 3;
      case 17:
        return 5;
      case 6:
        return 8;
      case 16:
      case 23:
        return 2000;
      default:
        return 2000;
      }
    }
    /// <summary>
    /// Key size limit: bhk when it is configured, otherwise 255.
    /// </summary>
    protected internal int o()
    {
      int keyLimit = ((bhk == -1) ? 255 : bhk);
      return keyLimit;
    }
    /// <summary>
    /// null gives -1 (not given), an int passes through, and short and byte widen. A string is
    /// parsed by sR.Rm with -1 as its fallback. Any other type, such as long or decimal, throws.
    /// </summary>
    private static int ToInt(object value)
    {
      if (value != null)
      {
        if (value is int)
        {
          return (int)value;
        }
        if (value is string)
        {
          int result = -1;
          try
          {
            result = sR.Rm((string)value, -1);
          }
          catch (Exception ex)
          {
            throw ErrorFactory.I("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.", ex);
          }
          return result;
        }
        if (value is short)
        {
          return (short)value;
        }
        if (value is byte)
        {
          return (byte)value;
        }
        throw ErrorFactory.j("DataTypeDescriptor", "The input columnSize, precison or scale can't be convert to Integer value.");
      }
      return -1;
    }
    /// <summary>
    /// Throws when the size is -1. RFv.D(type) supplies the type's name for the message.
    /// </summary>
    private static void RequireColumnSize(int columnSize, int type)
    {
      if (columnSize == -1)
      {
        throw ErrorFactory.j("", "The provider doesn't specify the columnsize value for type '{0}'", RFv.D(type));
      }
    }
    /// <summary>
    /// Throws when the precision is -1, with the same message format.
    /// </summary>
    private static void RequirePrecision(int precision, int type)
    {
      if (precision == -1)
      {
        throw ErrorFactory.j("", "The provider doesn't specify the precision value for type '{0}'", RFv.D(type));
      }
    }
    /// <summary>
    /// Throws when the scale is -1, with the same message format.
    /// </summary>
    private static void RequireScale(int scale, int type)
    {
      if (scale == -1)
      {
        throw ErrorFactory.j("", "The provider doesn't specify the scale value for type '{0}'", RFv.D(type));
      }
    }
    /// <summary>
    /// Precision is checked before scale, so when both are missing the precision error is the one
    /// raised.
    /// </summary>
    private static void RequirePrecisionAndScale(int precision, int scale, int type)
    {
      if (precision == -1)
      {
        throw ErrorFactory.j("", "The provider doesn't specify the precision value for type '{0}'", RFv.D(type));
      }
      if (scale == -1)
      {
        throw ErrorFactory.j("", "The provider doesn't specify the scale value for type '{0}'", RFv.D(type));
      }
    }
    /// <summary>
    /// Reads a named setting as an int. sR.Rm gets -1 as its fallback and any exception also gives
    /// -1, so callers treat -1 as absent.
    /// </summary>
    private int ReadSetting(HC settings, string name)
    {
      string text = settings.JJ(name);
      try
      {
        return sR.Rm(text, -1);
      }
      catch (Exception)
      {
        return -1;
      }
    }
    /// <summary>
    /// Like ReadSetting but with a caller-chosen fallback for sR.Rm. An exception still yields -1
    /// rather than defaultValue.
    /// </summary>
    private int ReadSettingOrDefault(HC settings, string name, int defaultValue)
    {
      string text = settings.JJ(name);
      try
      {
        return sR.Rm(text, defaultValue);
      }
      catch (Exception)
      {
        return -1;
      }
    }
  }
}
