/*
 * Builds one table's read settings from an item's attributes, then lets a schema ini file override
 * some of them. Create is the only way to get an instance, because the constructor is private. It
 * reads every attribute with a fallback, decodes FMT and RowDelimiter through ParseFormat and
 * ParseRowDelimiter, and then consults the ini. The ini's format and fixed-length flag are taken
 * only when it loads and contains the table. Its scan-row, header and character-set values apply
 * whenever it reports them. GetColumnSizes later reads column widths back from the stored ini
 * reader.
 */
using System;
using MelmeTro;
using EvdeFen.DwoToyCommon;

namespace EvdeFen.DwoToyVendor.Read {
  /// <summary>
  /// Options for reading files, taken from the item attributes and the schema ini file.
  /// </summary>
  internal class ExtendedOptions {
    /// <summary>
    /// Set from the Charset attribute, with utf-8 when that is empty. A character set from the
    /// schema ini replaces it.
    /// </summary>
    public TextEncoding Encoding;
    /// <summary>
    /// Holds the field delimiter returned by ParseFormat, or the marker string FixedLength. A
    /// loaded schema ini overrides it.
    /// </summary>
    public string Format;
    public string RowDelimiter;
    public bool Header;
    public bool IncludeEmptyHeaders;
    public string Uri;
    public string LogFile;
    public int Verbosity;
    public int RowScanDepth;
    public int SkipTop;
    public bool SkipHeaderComments;
    public int Limit;
    public bool PushRowsNext;
    /// <summary>
    /// Set only when the ini loaded and contains the table, and null otherwise. GetColumnSizes
    /// reads its columns.
    /// </summary>
    public SchemaIniReader SchemaIni;
    public bool UseRowNumbers;
    public string SecondaryPath;
    public bool ColumnsFromRsd;
    public string Method;
    /// <summary>
    /// True only when the loaded ini marks the table as fixed length. GetColumnSizes relies on it
    /// to know SchemaIni is set.
    /// </summary>
    public bool HasColumnSizes;
    public string Data;
    public bool IncludeSubDirectories;
    public string IncludeFiles;
    public bool IncludeResourceColumns;
    public string MetadataDiscoveryUri;
    public bool AggregateFiles;
    /// <summary>
    /// Holds '\0' when the attribute is NONE, in any letter case.
    /// </summary>
    public char QuoteCharacter;
    public char QuoteEscapeCharacter;
    public bool PushEmptyValuesAsNull;
    public bool PushNullTextAsNull;
    public string NullValues;
    public bool IgnoreBlankRows;
    public int DirectoryRetrievalDepth;
    public bool ExcludeFileExtensions;
    public string PathSeparator;
    public bool IgnoreIncompleteRows;
    public int MaxCellLength;
    public bool TrimSpaces;
    public string BatchNamingConvention;
    public bool CreateBatchFolder;
    public bool UseSimpleColumnNames;

    /// <summary>
    /// Private, so instances only come from Create, which fills every setting.
    /// </summary>
    private ExtendedOptions() {
    }

    /// <summary>
    /// Takes the table name from the item's TableName attribute and delegates to the full overload.
    /// </summary>
    public static ExtendedOptions Create(RSBContext context, RSBItem item, TableSchema schema) {
      ExtendedOptions options = Create(context, item, item.GetAttr("TableName"), schema);
      return options;
    }

    /// <summary>
    /// Runs in a fixed order: item attributes first, then schema ini overrides unless SkipSchemaIni
    /// is set, then the baseuri fallback for an empty URI. For example, HDR=false with an ini that
    /// reports a column-name header of true ends with Header true.
    /// </summary>
    public static ExtendedOptions Create(RSBContext context, RSBItem item, string tableName, TableSchema schema) {
      ExtendedOptions options = new ExtendedOptions();
      string charset = item.GetAttr("Charset");
      if (Utils.IsNullOrEmptyString(charset)) {
        charset = "utf-8";
      }
      options.Encoding = new TextEncoding(charset);
      options.LogFile = item.GetAttr("logFile");
      options.Uri = item.GetAttr("URI");
      options.IncludeEmptyHeaders = Utils.ToBoolean(item.GetAttr("IncludeEmptyHeaders"), false);
      options.PushRowsNext = Utils.ToBoolean(item.GetAttr("pushrowsnext"), false);
      options.Header = Utils.ToBoolean(item.GetAttr("HDR"), false);
      options.UseRowNumbers = Utils.ToBoolean(item.GetAttr("userownumbers"), false);
      options.RowScanDepth = Utils.ToInt(item.GetAttr("rowScanDepth"), 1000);
      options.Verbosity = Utils.ToInt(item.GetAttr("verbosity"), 3);
      options.Limit = Utils.ToInt(item.GetAttr("limit"), -1);
      options.SkipTop = Utils.ToInt(item.GetAttr("skipTop"), 0);
      options.SkipHeaderComments = Utils.ToBoolean(item.GetAttr("skipHeaderComments"), false);
      options.SecondaryPath = Utils.ValueOrDefault(item.GetAttr("secondarypath"), null);
      options.IncludeSubDirectories = Utils.ToBoolean(item.GetAttr("IncludeSubDirectories"), false);
      options.DirectoryRetrievalDepth = Utils.ToInt(item.GetAttr("DirectoryRetrievalDepth"), -1);
      options.ColumnsFromRsd = Utils.ToBoolean(item.GetAttr("ColumnsFromRSD"), false);
      options.Method = Utils.ValueOrDefault(item.GetAttr("Method"), "GET");
      options.Data = Utils.ValueOrDefault(item.GetAttr("Data"), "");
      options.IncludeFiles = Utils.ValueOrDefault(item.GetAttr("IncludeFiles"), "CSV,TXT,TAB");
      options.ExcludeFileExtensions = Utils.ToBoolean(item.GetAttr("ExcludeFileExtensions"), false);
      options.MetadataDiscoveryUri = Utils.ValueOrDefault(item.GetAttr("MetadataDiscoveryURI"), "");
      options.AggregateFiles = Utils.ToBoolean(item.GetAttr("AggregateFiles"), false);
      options.IncludeResourceColumns = Utils.ToBoolean(item.GetAttr("IncludeResourceColumns"), false);
      // Only the first character is kept. For example, NONE would give 'N' here until the check
      // below replaces it.
      options.QuoteCharacter = Utils.ValueOrDefault(item.GetAttr("QuoteCharacter"), "\"")[0];
      options.QuoteEscapeCharacter = Utils.ValueOrDefault(item.GetAttr("QuoteEscapeCharacter"), "\0")[0];
      options.PushEmptyValuesAsNull = Utils.ToBoolean(item.GetAttr("PushEmptyValuesAsNull"), false);
      options.PushNullTextAsNull = Utils.ToBoolean(item.GetAttr("PushNullTextAsNull"), false);
      options.NullValues = Utils.ValueOrDefault(item.GetAttr("NullValues"), "");
      options.IgnoreBlankRows = Utils.ToBoolean(item.GetAttr("IgnoreBlankRows"), false);
      options.IgnoreIncompleteRows = Utils.ToBoolean(item.GetAttr("IgnoreIncompleteRows"), false);
      options.PathSeparator = Utils.ValueOrDefault(item.GetAttr("PathSeparator"), "_");
      options.MaxCellLength = Utils.ToInt(item.GetAttr("MaxCellLength"), -1);
      options.TrimSpaces = Utils.ToBoolean(item.GetAttr("TrimSpaces"), false);
      options.BatchNamingConvention = Utils.ValueOrDefault(item.GetAttr("BatchNamingConvention"), "Timestamp_BatchNumber");
      options.CreateBatchFolder = Utils.ToBoolean(item.GetAttr("CreateBatchFolder"), true);
      options.UseSimpleColumnNames = Utils.ToBoolean(item.GetAttr("UseSimpleColumnNames"), true);
      // Reads the raw attribute again because the line above already cut it to one character. It
      // must run after that line so that NONE disables quoting.
      if (Utils.EqualsIgnoreCase(Utils.ValueOrDefault(item.GetAttr("QuoteCharacter"), "\""), "NONE")) {
        options.QuoteCharacter = '\0';
      }
      // For example, FMT=TabDelimited gives a tab, and an empty FMT gives a comma.
      options.Format = ParseFormat(item.GetAttr("FMT"));
      options.RowDelimiter = ParseRowDelimiter(item.GetAttr("RowDelimiter"));

      bool skipSchemaIni = Utils.ToBoolean(item.GetAttr("SkipSchemaIni"), false);
      if (!skipSchemaIni) {
        string schemaIniLocation = item.GetAttr("schemaIniLocation");
        string uri = options.Uri;
        ProviderConnection connection = (ProviderConnection)context.GetObject("connection");
        // The aggregate URI is used only to locate the ini. options.Uri itself is left unchanged.
        if (options.AggregateFiles) {
          uri = AggregateFileHelper.GetAggregateUri(connection, item);
        }
        SchemaIniReader schemaIni = new SchemaIniReader(uri, schemaIniLocation, tableName, schema, connection,
          options.AggregateFiles, options.IncludeFiles);
        // Format, fixed length and SchemaIni are taken only when both calls succeed.
        if (schemaIni.Load(context, item) && schemaIni.HasTable()) {
          options.Format = schemaIni.GetFormat();
          options.HasColumnSizes = schemaIni.IsFixedLength();
          options.SchemaIni = schemaIni;
        }
        // A value of -1 means the ini gave no MaxScanRows, so the rowScanDepth attribute, or its
        // fallback of 1000, stays.
        if (schemaIni.GetMaxScanRows() != -1) {
          options.RowScanDepth = schemaIni.GetMaxScanRows();
        }
        if (schemaIni.HasColumnNameHeader()) {
          options.Header = schemaIni.GetColumnNameHeader();
        }
        if (schemaIni.HasCharacterSet()) {
          options.Encoding = new TextEncoding(schemaIni.GetCharacterSet());
        }
      }

      // This runs after the ini lookup, so the ini search used the URI attribute as given, even
      // when it was empty.
      if (Utils.IsNullOrEmptyString(options.Uri)) {
        options.Uri = item.GetAttr("baseuri");
      }
      return options;
    }

    /// <summary>
    /// Returns null unless the ini marked the table fixed length. Otherwise it returns one width
    /// per ini column, in column order, read from each column's columnsize attribute.
    /// </summary>
    public int[] GetColumnSizes() {
      if (!HasColumnSizes) {
        return null;
      }
      ItemList<RSBItem> columns = SchemaIni.GetColumns();
      int[] sizes = new int[columns.Size()];
      for (int i = 0; i < columns.Size(); i++) {
        sizes[i] = Utils.ToInt(columns.Get(i).GetAttr("columnsize"), 0);
      }
      return sizes;
    }

    /// <summary>
    /// Maps a format name to a delimiter. Empty input gives a comma. CSVDelimited, TabDelimited and
    /// FixedLength are matched in any case. Delimited(x) or delimiter(x) gives the text inside the
    /// parentheses, a 0x prefix is hex-decoded, and any other text is used as the delimiter itself.
    /// </summary>
    public static string ParseFormat(string format) {
      string delimiter = ",";
      if (!Utils.IsNullOrEmptyString(format)) {
        string lowerFormat = format.ToLower();
        if (Utils.EqualsIgnoreCase(format, "CSVDelimited")) {
          delimiter = ",";
        } else if (Utils.EqualsIgnoreCase(format, "TabDelimited")) {
          delimiter = "\t";
        } else if (Utils.EqualsIgnoreCase(format, "FixedLength")) {
          delimiter = "FixedLength";
        } else if ((lowerFormat.StartsWith("delimiter(") || lowerFormat.StartsWith("delimited(")) && lowerFormat.EndsWith(")")) {
          int start = format.IndexOf("(") + 1;
          int end = format.Length - 1;
          if (start == end) {
            throw new RSBException("300", "Please pass the delimiter between the parenthesis. For eg. Delimited(|) or delimiter(|).");
          }
          delimiter = format.Substring(start, end - start);
        } else if (format.StartsWith("0x")) {
          delimiter = Utils.HexToString(format);
        } else {
          delimiter = format;
        }
      }
      return delimiter;
    }

    /// <summary>
    /// Returns the value unchanged, including null or empty, unless it starts with 0x. In that case
    /// it is hex-decoded.
    /// </summary>
    public static string ParseRowDelimiter(string value) {
      string delimiter = value;
      if (!Utils.IsNullOrEmptyString(value) && value.StartsWith("0x")) {
        delimiter = Utils.HexToString(value);
      }
      return delimiter;
    }
  }
}
