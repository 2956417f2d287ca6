/*
 * Maps numeric type codes to column sizes, default precisions and default scales for a descriptor
 * factory, and declares string constants for metadata collection names and provider information
 * keys. StateTable overrides three base lookups, each a separate switch on the type code, so
 * adding a code means editing each table on its own. The static constructor stores one instance,
 * built with a null context, in Default. The other classes hold only static string fields whose
 * values match their field names, plus an empty options class.
 */
namespace DataProvider
{
  internal class StateTable : TypeDescriptorFactory
  {

    /// <summary>
    /// Runs once before the type is first used and puts an instance with a null context into
    /// Default.
    /// </summary>
    static StateTable()
    {
      Default = new StateTable(null);
    }

    /// <summary>
    /// Passes the context straight to the base constructor with no checks of its own.
    /// </summary>
    public StateTable(ConnectionContext context)
      : base(context)
    {
    }

    /// <summary>
    /// Most numeric codes get a fixed width. Codes 5, 17 and 6 use a configured size or a fallback.
    /// Codes 1, 16 and 23 start from the requested length and may clamp it. isKey only affects
    /// codes 16 and 23.
    /// </summary>
    public override int CreateDescriptor(int dataType, int length, bool isKey)
    {
      int size;
      int maxKeySize;
      int result;
      int typeCode = dataType;
      bool flag;
      switch (typeCode)
      {
        case 2:
        {
          result = 3;
          break;
        }
        case 14:
        {
          result = 4;
          break;
        }
        case 18:
        {
          result = 5;
          break;
        }
        case 10:
        {
          result = 6;
          break;
        }
        case 19:
        {
          result = 10;
          break;
        }
        case 11:
        {
          result = 11;
          break;
        }
        case 12:
        // Codes 12 and 20 share a size of 20 here, but GetDefaultPrecision gives them 19 and 20.
        case 20:
        {
          result = 20;
          break;
        }
        case 15:
        {
          result = 13;
          break;
        }
        case 8:
        {
          result = 22;
          break;
        }
        case 7:
        case 21:
        {
          result = 30;
          break;
        }
        // Code 3 reuses the width 5 that code 18 also gets.
        case 3:
        {
          result = 5;
          break;
        }
        case 5:
        {
          // Any negative DateColumnSize, not only -1, counts as unset and falls back to 10. Zero
          // or a positive value is returned as is, so 8 gives 8.
          flag = DateColumnSize <= -1;
          if (!flag)
          {
            result = DateColumnSize;
            break;
          }
          else
          {
            result = 10;
            break;
          }
        }
        case 17:
        {
          // Same rule as the date case: a negative TimeColumnSize falls back to 16.
          flag = this.TimeColumnSize <= -1;
          if (!flag)
          {
            result = this.TimeColumnSize;
            break;
          }
          else
          {
            result = 16;
            break;
          }
        }
        case 6:
        {
          // A negative DateTimeColumnSize falls back to 33; otherwise the configured value wins.
          flag = DateTimeColumnSize <= -1;
          if (!flag)
          {
            result = DateTimeColumnSize;
            break;
          }
          else
          {
            result = 33;
            break;
          }
        }
        case 1:
        {
          size = length;
          // Only a length of exactly -1 means no length was given. It then takes
          // DefaultBinarySize, or 2000 when that is also -1.
          flag = !(size == -1);
          if (!flag)
          {
            flag = DefaultBinarySize == -1;
            if (!flag)
            {
              size = DefaultBinarySize;
            }
            else
            {
              size = 2000;
            }
          }
          // A MaxBinarySize of -1 turns the cap off. The cap runs after the default is filled in,
          // so the default is capped too: length -1, DefaultBinarySize -1 and MaxBinarySize 1000
          // give 2000, then 1000.
          flag = MaxBinarySize == -1 || !(size > MaxBinarySize);
          if (!flag)
          {
            size = MaxBinarySize;
          }
          result = size;
          break;
        }
        case 16:
        case 23:
        {
          size = length;
          flag = !(size == -1);
          if (!flag)
          {
            // A length of -1 becomes 2000 here; there is no configurable default as in the code 1
            // case.
            size = 2000;
          }
          // The key limit is fetched for every column of these codes, but it only clamps key
          // columns. For a key column, length -1 with a key size of 900 becomes 2000 and then 900,
          // while a non-key column keeps 2000.
          maxKeySize = this.GetKeyColumnSize();
          flag = !isKey || !(size > maxKeySize);
          if (!flag)
          {
            size = maxKeySize;
          }
          result = size;
          break;
        }
        default:
        {
          // Codes not listed return the caller's length unchanged, including -1.
          result = length;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Codes not listed get 255. Codes 5, 6 and 17, which CreateDescriptor sizes from the date and
    /// time settings, get 0.
    /// </summary>
    protected internal override int GetDefaultPrecision(int dataType)
    {
      int result;
      int typeCode = dataType;
      switch (typeCode)
      {
        case 2:
        case 14:
        {
          result = 3;
          break;
        }
        case 10:
        case 18:
        {
          result = 5;
          break;
        }
        case 11:
        case 19:
        {
          result = 10;
          break;
        }
        case 12:
        {
          result = 19;
          break;
        }
        case 20:
        {
          result = 20;
          break;
        }
        case 15:
        {
          result = 7;
          break;
        }
        case 8:
        {
          result = 15;
          break;
        }
        case 7:
        case 21:
        {
          result = 28;
          break;
        }
        case 3:
        {
          result = 1;
          break;
        }
        case 5:
        case 6:
        case 17:
        {
          result = 0;
          break;
        }
        // Code 23 shares its size rule with 16 in CreateDescriptor, but it is not listed here, so
        // it falls to the default of 255.
        case 16:
        {
          result = 2000;
          break;
        }
        default:
        {
          result = 255;
          break;
        }
      }
      return result;
    }

    /// <summary>
    /// Only codes 7 and 21 (scale 6) and codes 6 and 17 (scale 7) have a non-zero scale. The listed
    /// zero cases and the default both give 0, so dropping a zero case changes nothing.
    /// </summary>
    protected internal override int GetDefaultScale(int dataType)
    {
      int result;
      int typeCode = dataType;
      switch (typeCode)
      {
        case 3:
        case 5:
        case 10:
        case 11:
        case 12:
        case 14:
        {
          result = 0;
          break;
        }
        case 7:
        case 21:
        {
          result = 6;
          break;
        }
        case 6:
        case 17:
        {
          result = 7;
          break;
        }
        default:
        {
          result = 0;
          break;
        }
      }
      return result;
    }

  }

}


namespace DataProvider
{

  /// <summary>
  /// Instances carry no state; callers use the static fields, whose strings spell their own field
  /// names.
  /// </summary>
  internal class MetaDataCollectionNames
  {

    public MetaDataCollectionNames()
    {
    }

    public static readonly string DataSourceInformation = "DataSourceInformation";

    public static readonly string Databases = "Databases";

    public static readonly string DataTypes = "DataTypes";

    public static readonly string MetaDataCollections = "MetaDataCollections";

    public static readonly string ReservedWords = "ReservedWords";

    public static readonly string Restrictions = "Restrictions";

    public static readonly string ConnectionProperties = "ConnectionProperties";

    public static readonly string Tables = "Tables";

    public static readonly string Columns = "Columns";

    public static readonly string Views = "Views";

    public static readonly string ViewColumns = "ViewColumns";

    public static readonly string Procedures = "Procedures";

    public static readonly string ProcedureParameters = "ProcedureParameters";

    public static readonly string Indexes = "Indexes";

    public static readonly string IndexColumns = "IndexColumns";

    public static readonly string ForeignKeys = "ForeignKeys";

    public static readonly string Users = "Users";

  }

}


namespace DataProvider
{

  /// <summary>
  /// Sealed holder of internal key names for provider information, visible only inside this
  /// assembly. Each value spells its field name, so a renamed field should keep the two in step.
  /// </summary>
  internal sealed class ProviderInfoKeys
  {

    public ProviderInfoKeys()
    {
    }

    internal static readonly string CompositeIdentifierSeparatorPattern = "CompositeIdentifierSeparatorPattern";

    internal static readonly string DataSourceProductName = "DataSourceProductName";

    internal static readonly string DataSourceProductVersion = "DataSourceProductVersion";

    internal static readonly string DataSourceProductVersionNormalized = "DataSourceProductVersionNormalized";

    internal static readonly string GroupByBehavior = "GroupByBehavior";

    internal static readonly string IdentifierPattern = "IdentifierPattern";

    internal static readonly string IdentifierCase = "IdentifierCase";

    internal static readonly string OrderByColumnsInSelect = "OrderByColumnsInSelect";

    internal static readonly string ParameterMarkerFormat = "ParameterMarkerFormat";

    internal static readonly string ParameterMarkerPattern = "ParameterMarkerPattern";

    internal static readonly string ParameterNameMaxLength = "ParameterNameMaxLength";

    internal static readonly string ParameterNamePattern = "ParameterNamePattern";

    internal static readonly string QuotedIdentifierPattern = "QuotedIdentifierPattern";

    internal static readonly string QuotedIdentifierCase = "QuotedIdentifierCase";

    internal static readonly string StatementSeparatorPattern = "StatementSeparatorPattern";

    internal static readonly string StringLiteralPattern = "StringLiteralPattern";

    internal static readonly string SupportedJoinOperators = "SupportedJoinOperators";

    internal static readonly string IdentifierCloseQuote = "IdentifierCloseQuote";

    internal static readonly string IdentifierOpenQuote = "IdentifierOpenQuote";

    internal static readonly string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";

    internal static readonly string SupportsAnsi92Sql = "SupportsAnsi92Sql";

    internal static readonly string ParameterPrefix = "ParameterPrefix";

    internal static readonly string ParameterPrefixInName = "ParameterPrefixInName";

    internal static readonly string SupportsVerifySQL = "SupportsVerifySQL";

    internal static readonly string TableSupported = "TableSupported";

    internal static readonly string ViewSupported = "ViewSupported";

    internal static readonly string UserSupported = "UserSupported";

    internal static readonly string SchemaSupported = "SchemaSupported";

    internal static readonly string CatalogSupported = "CatalogSupported";

    internal static readonly string QuotedIdentifierPartsStorageCase = "QuotedIdentifierPartsStorageCase";

    internal static readonly string CatalogSupportedInDml = "CatalogSupportedInDml";

    internal static readonly string IdentifierPartsCaseSensitive = "IdentifierPartsCaseSensitive";

    internal static readonly string QuotedIdentifierPartsCaseSensitive = "QuotedIdentifierPartsCaseSensitive";

    internal static readonly string SchemaSupportedInDml = "SchemaSupportedInDml";

    internal static readonly string DataSourceProduct = "DataSourceProduct";

    internal static readonly string DataSourceVersion = "DataSourceVersion";

  }

}


namespace DataProvider
{

  /// <summary>
  /// Has no fields or behaviour; its public constructor does nothing.
  /// </summary>
  internal class DefaultOptions
  {

    public DefaultOptions()
    {
    }

  }

}
