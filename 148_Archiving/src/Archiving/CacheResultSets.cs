/*
 * Wraps cached query results in decorating readers and defines the cache statements that produce
 * them. Each reader implements CacheReader around a source reader and forwards most calls to it,
 * changing only the column list or the values. Some readers rename columns, mask values, add
 * change-tracking or row-number columns, drop pseudo columns, or null out non-finite floats.
 * Readers that change the column layout build their column array and index map lazily in
 * GetColumns, so GetColumns must run before values are read by index. The statement classes check
 * permission flags in Validate, then compile and execute against the cache database in Build.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Transactions;
using System.Resources;
using System.Linq;
using System.Management;
namespace Archiving {
 /// <summary>
 /// Exposes a source reader under columns produced by an IQueryRewriter, translating each outer
 /// column index to a source index through mapping.
 /// </summary>
 internal sealed class MappedResultSet : CacheReader {
  public MappedResultSet(IQueryRewriter rewriter, SqlStatement statement, CacheReader source) {
   this.statement = statement;
   this.rewriter = rewriter;
   this.source = source;
   // The context is captured once here with the source columns, so the rewrite in GetColumns
   // always works from the source layout as it was at construction.
   context = new RewriteContext(this.statement, this.source.GetColumns());
   // Sized by the source column count, and every entry is 0 until GetColumns fills it, so GetValue
   // before GetColumns reads source column 0 for any index.
   mapping = new int[context.SourceColumns.Length];
  }
  public bool IsClosed() {
   bool closed = false;
   return closed;
  }
  public bool Read() {
   bool hasRow = source.Read();
   return hasRow;
  }
  public bool IsNull(int index) {
   bool isNull = false;
   return isNull;
  }
  public void Close() {
   source.Close();
  }
  /// <summary>
  /// Runs the rewriter only on the first call and caches the result; later calls return the same
  /// array without rewriting again.
  /// </summary>
  public ColumnDefinition[] GetColumns() {
   if (columns == null) {
    rewriter.Rewrite(context);
    // A null result means the rewriter chose not to rename anything, so the source layout is kept
    // and each index maps to itself.
    if (context.RewrittenColumns == null) {
     columns = source.GetColumns();
     for (int i = 0; i < context.SourceColumns.Length; i++) {
      mapping[i] = i;
     }
    } else {
     columns = context.RewrittenColumns;
     // Each rewritten column is matched to the first source column whose alias passes
     // StringUtil.ContainsItem; a column with no match keeps mapping 0.
     for (int i = 0; i < context.RewrittenColumns.Length; i++) {
      string alias = context.RewrittenColumns[i].AliasName();
      for (int j = 0; j < context.SourceColumns.Length; j++) {
       if (StringUtil.ContainsItem(alias, context.SourceColumns[j].AliasName())) {
        mapping[i] = j;
        break;
       }
      }
     }
    }
   }
   return columns;
  }
  public object GetValue(int index) {
   object value = source.GetValue(mapping[index]);
   return value;
  }
  public object GetValueAt(int index, int type) {
   object value = source.GetValueAt(mapping[index], type);
   return value;
  }
  /// <summary>
  /// Any exception from the lazy rewrite is reported as zero columns instead of being thrown.
  /// </summary>
  public int GetColumnCount() {
   try {
    return GetColumns().Length;
   } catch (System.Exception) {
    return 0;
   }
  }
  public int GetDepth() {
   int depth = source.GetDepth();
   return depth;
  }
  public void BindTo(CreateProvider provider) {}
  SqlStatement statement;
  IQueryRewriter rewriter;
  CacheReader source;
  ColumnDefinition[] columns;
  RewriteContext context;
  int[] mapping;
 }
 /// <summary>
 /// Chains two rewriters so the second sees the columns produced by the first.
 /// </summary>
 internal sealed class CompositeRewriter : IQueryRewriter {
  public CompositeRewriter(IQueryRewriter first, IQueryRewriter second) {
   rewriters = new ItemList2<IQueryRewriter>();
   rewriters.Add(first);
   rewriters.Add(second);
  }
  public void Rewrite(RewriteContext context) {
   if (rewriters == null) return;
   ColumnDefinition[] columns = null;
   // A fresh context per step keeps the caller's context untouched until the end and gives each
   // rewriter an empty RewrittenColumns slot.
   RewriteContext current = new RewriteContext(context.Statement, context.SourceColumns);
   foreach (IQueryRewriter rewriter in rewriters) {
    rewriter.Rewrite(current);
    // When a rewriter produces columns they become the next step's source; when it produces none,
    // the next step starts again from the previous source columns. If neither step produces
    // columns, the caller gets null.
    if (current.RewrittenColumns != null) {
     columns = current.RewrittenColumns;
     current = new RewriteContext(context.Statement, columns);
    } else {
     current = new RewriteContext(context.Statement, current.SourceColumns);
    }
   }
   context.RewrittenColumns = columns;
  }
  ItemList2<IQueryRewriter> rewriters;
 }
 /// <summary>
 /// Builds new column aliases by making them unique under a limit and/or keeping only characters
 /// allowed by a character-class pattern.
 /// </summary>
 internal sealed class PatternRewriter : IQueryRewriter {
  public PatternRewriter() {
   maxRows = 0;
   strict = false;
   pattern = null;
  }
  public void SetMaxRows(int value) {
   maxRows = value;
  }
  public void SetStrict(bool value) {
   strict = value;
  }
  public void SetPattern(string value) {
   pattern = value;
  }
  public void Rewrite(RewriteContext context) {
   // Uniqueness handling runs when maxRows is positive or strict is set; filtering runs when a
   // non-blank pattern is set. With neither, the source array itself is returned as the rewritten
   // columns.
   bool shorten = maxRows > 0 || strict;
   bool filter = !StringUtil.IsBlank(pattern);
   if (shorten || filter) {
    int count = context.SourceColumns.Length;
    context.RewrittenColumns = new ColumnDefinition[count];
    CharacterClassFilter characterFilter = null;
    KeyedStore<string, string> used = null;
    ObjectName prefix = null;
    for (int i = 0; i < count; i++) {
     ColumnDefinition column = context.SourceColumns[i];
     // The starting alias is the column's DefaultExpression when present, otherwise its AliasName.
     string alias = column.DefaultExpression() == null ? column.AliasName() : column.DefaultExpression();
     if (shorten) {
      // The used-alias store, the empty normalized prefix and the filter are created once on first
      // need and then shared by every column in this call, so later columns see aliases already
      // taken by earlier ones.
      if (used == null) used = new KeyedStore<string, string>();
      if (prefix == null) prefix = ObjectName.Parse("").Normalize();
      alias = ColumnAliasResolver.MakeUniqueAlias(used, prefix, alias, maxRows, strict);
      // Records the alias just produced under the key prefix + "[" + escaped alias + "]" so
      // MakeUniqueAlias can see it when the next column is processed.
      used.Put(prefix.GetPrefix() + "[" + StringUtil.EscapeBrackets(alias) + "]", alias);
     }
     if (filter) {
      if (characterFilter == null) characterFilter = new CharacterClassFilter(pattern);
      // Filtering happens after uniqueness, so the filtered alias can differ from the one stored
      // in the used-alias store.
      alias = characterFilter.Filter(alias);
     }
     // The new column keeps the source ordinal, table, default value and original alias, with the
     // processed alias passed as the new name.
     context.RewrittenColumns[i] = ColumnMetadata.WithAlias(column.Ordinal(), column.TableName(), column.DefaultValue(), column.AliasName(), alias, column);
    }
   } else {
    context.RewrittenColumns = context.SourceColumns;
   }
  }
  int maxRows;
  bool strict;
  string pattern;
 }
 /// <summary>
 /// Parses a pattern of bracketed character classes and an optional {n} or {min,max} length, then
 /// rewrites strings to use only allowed characters.
 /// </summary>
 internal sealed class CharacterClassFilter {
  public CharacterClassFilter(string pattern) {
   minLength = -1;
   maxLength = -1;
   int index = 0;
   // Example for "[a-z_]": at '[' the index moves to 'a', which opens a range with low 'a'; '-'
   // marks a range, 'z' sets high 'z' and closes it; '_' opens a single-character range; ']' ends
   // the class. Characters outside brackets and braces are skipped.
   while (index < pattern.Length) {
    char ch = pattern[index];
    if ('[' == ch) {
     index++;
     ch = pattern[index];
     bool negated = false;
     // A leading '^' makes every range in this class an exclusion range instead of an inclusion
     // range.
     if (ch == '^') {
      negated = true;
      index++;
     }
     CharacterRange range = null;
     bool inRange = false;
     while (index < pattern.Length) {
      ch = pattern[index];
      if (ch == ']') {
       break;
      } else if (ch == '-') {
       inRange = true;
      } else if (inRange) {
       if (range != null) {
        range.high = ch;
        range = null;
       }
       inRange = false;
      } else {
       range = AddRange(negated);
       range.low = ch;
       inRange = false;
      }
      index++;
     }
    } else if ('{' == ch) {
     // For "{3}" both bounds become 3; for "{2,5}" min is 2 and max is 5; a blank side leaves that
     // bound at -1, and a value ParseInt rejects also becomes -1.
     int end = pattern.IndexOf('}', index + 1);
     if (end > index) {
      string[] bounds = StringUtil.Split(StringHelper.Slice(pattern, index + 1, end), false, ',');
      if (bounds.Length == 1) {
       if (!StringUtil.IsBlank(bounds[0])) {
        minLength = StringUtil.ParseInt(bounds[0], -1);
        maxLength = minLength;
       }
      } else if (bounds.Length == 2) {
       if (!StringUtil.IsBlank(bounds[0])) {
        minLength = StringUtil.ParseInt(bounds[0], -1);
       }
       if (!StringUtil.IsBlank(bounds[1])) {
        maxLength = StringUtil.ParseInt(bounds[1], -1);
       }
      }
     }
    }
    index++;
   }
  }
  /// <summary>
  /// Keeps allowed characters and replaces each disallowed one with '_' when '_' itself is allowed,
  /// otherwise drops it. Stops once the output reaches maxLength. Example with pattern "[a-z_]{3}"
  /// and input "AbCd": 'A' becomes '_', 'b' is kept, 'C' becomes '_', the length hits 3 and the
  /// loop ends with "_b_".
  /// </summary>
  public string Filter(string value) {
   HtmlWriter builder = new HtmlWriter();
   char replacement = '\0';
   if (this.IsAllowed('_')) {
    replacement = '_';
   }
   int length = value.Length;
   for (int i = 0; i < length; i++) {
    char ch = value[i];
    if (this.IsAllowed(ch)) {
     builder.Append(ch);
    } else {
     if (replacement != '\0') {
      builder.Append(replacement);
     }
    }
    if (maxLength >= 0 && builder.GetLength() >= maxLength) {
     break;
    }
   }
   string result = builder.ToString();
   return result;
  }
  /// <summary>
  /// Exclusion ranges are checked first and always win. If any inclusion ranges exist the character
  /// must match one of them; with none, every character not excluded is allowed.
  /// </summary>
  bool IsAllowed(char ch) {
   bool allowed;
   if (this.includeRanges == null) {
    allowed = true;
   } else {
    allowed = false;
   }
   if (this.excludeRanges != null) {
    foreach (CharacterRange range in this.excludeRanges) {
     if (range.Contains(ch)) {
      return false;
     }
    }
   }
   if (this.includeRanges != null) {
    foreach (CharacterRange range in this.includeRanges) {
     if (range.Contains(ch)) {
      return true;
     }
    }
   }
   return allowed;
  }
  CharacterRange AddRange(bool negated) {
   CharacterRange range = new CharacterRange();
   if (negated) {
    if (this.excludeRanges == null) {
     this.excludeRanges = new ItemList2<CharacterRange>();
    }
    this.excludeRanges.Add(range);
   } else {
    if (this.includeRanges == null) {
     this.includeRanges = new ItemList2<CharacterRange>();
    }
    this.includeRanges.Add(range);
   }
   return range;
  }
  /// <summary>
  /// A range whose high is '\0' matches exactly its low character; otherwise it matches low through
  /// high inclusive.
  /// </summary>
  internal sealed class CharacterRange {
   public CharacterRange() {
    low = '\0';
    high = '\0';
   }
   public bool Contains(char ch) {
    if (high == '\0') {
     return ch == low;
    } else {
     return ch >= low && ch <= high;
    }
   }
   public char low;
   public char high;
  }
  int minLength;
  int maxLength;
  ItemList2<CharacterRange> includeRanges;
  ItemList2<CharacterRange> excludeRanges;
 }
 /// <summary>
 /// Masks string values once the free-row allowance is used up.
 /// </summary>
 internal sealed class TrialLimitedResultSet : FilterWrapper {
  public TrialLimitedResultSet(CacheReader source, int freeRows) : base(source) {
   remaining = freeRows;
  }
  /// <summary>
  /// The counter drops on every Read until it reaches 0. With freeRows = 2 the first row reads
  /// normally and the second is already masked, so freeRows - 1 rows are unmasked; with 0 every row
  /// is masked.
  /// </summary>
  public override bool Read() {
   if (remaining > 0) {
    remaining--;
   }
   bool hasRow = base.Read();
   return hasRow;
  }
  public override object GetValue(int index) {
   object value = base.GetValue(index);
   // Only string values in non-read-only columns within the column list are replaced. The
   // replacement is cut to the column's Length, so a column of length 3 gets "N/A".
   if (remaining == 0 && value is string) {
    ColumnDefinition[] columns = base.GetColumns();
    if (columns != null && index < columns.Length) {
     ColumnDefinition column = columns[index];
     if (!column.IsReadOnly()) {
      value = "N/A-Trial Version";
      if (column.Length() < "N/A-Trial Version".Length) {
       value = "N/A-Trial Version".Substring(0, column.Length());
      }
     }
    }
   }
   return value;
  }
  int remaining;
 }
 /// <summary>
 /// Appends change-tracking columns after the source columns and supplies their values itself while
 /// forwarding the other columns to the source.
 /// </summary>
 internal sealed class ChangeTrackingResultSet : CacheReader {
  public ChangeTrackingResultSet(CacheReader source, bool includeOperation, string startColumn, bool caseSensitive, bool incremental, bool operationLog) {
   this.source = source;
   activeIndex = -1;
   startIndex = -1;
   endIndex = -1;
   operationIndex = -1;
   this.versionIndex = -1;
   startSourceIndex = -1;
   this.includeOperation = includeOperation;
   this.incremental = incremental;
   this.operationLog = operationLog;
   // Finds the start column by DefaultExpression or alias; the index is -1 when no column matches.
   startSourceIndex = ChangeTrackingResultSet.FindColumn(this.source.GetColumns(), startColumn, caseSensitive);
  }
  public void SetVersion(string value) {
   version = value;
  }
  public bool IsClosed() {
   bool closed = source.IsClosed();
   return closed;
  }
  public bool Read() {
   bool hasRow = source.Read();
   return hasRow;
  }
  public bool IsNull(int index) {
   // Indices inside the source layout ask the source. Added columns count as null when their
   // computed value is null, which needs GetColumns to have run.
   bool isNull = index < source.GetColumns().Length ? source.IsNull(index) : GetValueAt(index, GetColumns()[index].Precision()) == null;
   return isNull;
  }
  public void Close() {
   source.Close();
   // Clearing the cached columns makes the next GetColumns rebuild the layout.
   columns = null;
  }
  /// <summary>
  /// Layout example with 4 source columns, includeOperation true and incremental false: 0-3 source,
  /// 4 _cdatasync_active, 5 _cdatasync_start, 6 _cdatasync_end, 7 _cdatasync_operation, 8
  /// _cdatasync_version. With operationLog the three added columns are operation, version and start
  /// instead, and the two extra columns are never added.
  /// </summary>
  public ColumnDefinition[] GetColumns() {
   if (columns == null) {
    ColumnDefinition[] sourceColumns = source.GetColumns();
    int size;
    int mapSize;
    if (operationLog) {
     size = sourceColumns.Length + 3;
     mapSize = sourceColumns.Length + 3;
    } else {
     if (includeOperation && !incremental) {
      size = sourceColumns.Length + 5;
      mapSize = sourceColumns.Length + 5;
     } else {
      size = sourceColumns.Length + 3;
      mapSize = sourceColumns.Length + 3;
     }
    }
    ColumnDefinition[] result = new ColumnDefinition[size];
    ordinalMap = new int[mapSize];
    int next = 0;
    for (int i = 0; i < sourceColumns.Length; i++) {
     // Read-only source columns are replaced by new metadata that keeps the alias, type and sizes
     // but has blank name and table fields and its position as the ordinal.
     if (sourceColumns[i].IsReadOnly()) {
      result[i] = new ColumnMetadata(next, "", "", "", "", sourceColumns[i].AliasName(), sourceColumns[i].AliasName(), sourceColumns[i].Precision(), sourceColumns[i].Scale(), sourceColumns[i].Length(), sourceColumns[i].Digits(), sourceColumns[i].Rank(), false, false, false, false, false, false, false, null, null, null);
      ordinalMap[i] = next;
      next++;
     } else {
      result[next] = sourceColumns[next];
      ordinalMap[i] = next;
      next++;
     }
    }
    if (!operationLog) {
     ColumnMetadata first = new ColumnMetadata(next, "", "", "", "", "_cdatasync_active", "_cdatasync_active", 3, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
     ColumnMetadata second = new ColumnMetadata(next + 1, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
     ColumnMetadata third = new ColumnMetadata(next + 2, "", "", "", "", "_cdatasync_end", "_cdatasync_end", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
     result[next] = first;
     activeIndex = next;
     // ordinalMap maps each added column to its own position; these entries are never used to
     // reach the source because GetValueAt handles these indices before the map lookup.
     ordinalMap[activeIndex] = next;
     result[next + 1] = second;
     startIndex = next + 1;
     ordinalMap[startIndex] = next + 1;
     result[next + 2] = third;
     this.endIndex = next + 2;
     ordinalMap[this.endIndex] = next + 2;
     columns = result;
    } else {
     if (operationLog) {
      ColumnMetadata first = new ColumnMetadata(next, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
      ColumnMetadata second = new ColumnMetadata(next + 1, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
      ColumnMetadata third = new ColumnMetadata(next + 2, "", "", "", "", "_cdatasync_start", "_cdatasync_start", 6, 0, 20, 0, 0, false, false, false, true, false, false, false, null, null, null);
      result[next] = first;
      operationIndex = next;
      ordinalMap[operationIndex] = next;
      result[next + 1] = second;
      versionIndex = next + 1;
      ordinalMap[versionIndex] = next + 1;
      result[next + 2] = third;
      startIndex = next + 2;
      ordinalMap[startIndex] = next + 2;
      columns = result;
     }
    }
    if (includeOperation && !incremental && !operationLog) {
     ColumnMetadata first = new ColumnMetadata(next + 3, "", "", "", "", "_cdatasync_operation", "_cdatasync_operation", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
     ColumnMetadata second = new ColumnMetadata(next + 4, "", "", "", "", "_cdatasync_version", "_cdatasync_version", 16, 0, 100, 0, 0, false, false, false, true, false, false, false, null, null, null);
     result[next + 3] = first;
     operationIndex = next + 3;
     ordinalMap[operationIndex] = next + 3;
     result[next + 4] = second;
     versionIndex = next + 4;
     ordinalMap[versionIndex] = next + 4;
     columns = result;
    }
   }
   return columns;
  }
  public object GetValue(int index) {
   object value;
   if (index == source.GetColumnCount()) {
    value = false;
   } else {
    value = GetValueAt(index, columns[index].Precision());
   }
   return value;
  }
  /// <summary>
  /// Added columns get fixed values: active is true, end is null, operation is "I", version is
  /// whatever SetVersion last set. Start is read from the source's start column when incremental,
  /// otherwise it is the current time. Index fields stay -1 until GetColumns runs, so all indices
  /// reach the source before then.
  /// </summary>
  public object GetValueAt(int index, int type) {
   object value;
   if (incremental) {
    if (index == activeIndex) value = true;
    else if (index == startIndex) value = source.GetValueAt(startSourceIndex, type);
    else if (index == endIndex) value = null;
    else if (index == operationIndex) value = "I";
    else if (index == this.versionIndex) value = version;
    else value = source.GetValueAt(ordinalMap[index], type);
   } else {
    if (index == activeIndex) value = true;
    else if (index == startIndex) value = DateTimeValue.Now();
    else if (index == endIndex) value = null;
    else if (index == operationIndex) value = "I";
    else if (index == this.versionIndex) value = version;
    else value = source.GetValueAt(ordinalMap[index], type);
   }
   return value;
  }
  /// <summary>
  /// Reports 0 until GetColumns has built the layout.
  /// </summary>
  public int GetColumnCount() {
   int count;
   if (columns != null) {
    count = columns.Length;
   } else {
    count = 0;
   }
   return count;
  }
  public int GetDepth() {
   int depth = source.GetDepth();
   return depth;
  }
  public void BindTo(CreateProvider provider) {
   source.BindTo(provider);
  }
  /// <summary>
  /// Case-sensitive comparison treats two nulls as equal; otherwise the comparison is delegated to
  /// StringUtil.ContainsItem.
  /// </summary>
  public static bool NamesEqual(string first, string second, bool caseSensitive) {
   bool equal;
   if (caseSensitive) {
    equal = first == null ? second == null : first.Equals(second);
   } else {
    equal = StringUtil.ContainsItem(first, second);
   }
   return equal;
  }
  /// <summary>
  /// Each column is matched on its DefaultExpression when it has one, and on its alias only when it
  /// does not. The first match wins.
  /// </summary>
  public static int FindColumn(ColumnDefinition[] columns, string name, bool caseSensitive) {
   int index = 0;
   foreach (ColumnDefinition column in columns) {
    if (column.DefaultExpression() != null) {
     if (NamesEqual(name, column.DefaultExpression(), caseSensitive)) {
      return index;
     }
    } else {
     if (NamesEqual(name, column.AliasName(), caseSensitive)) {
      return index;
     }
    }
    index++;
   }
   return -1;
  }
  CacheReader source;
  ColumnDefinition[] columns;
  int[] ordinalMap;
  int activeIndex;
  int startIndex;
  int endIndex;
  int operationIndex;
  int versionIndex;
  int startSourceIndex;
  bool includeOperation;
  bool operationLog;
  string version;
  bool incremental = false;
 }
 internal sealed class ConverterFactory {
  static ConverterFactory() {
   Default = new PassThroughConverter();
  }
  /// <summary>
  /// Only kind 1 with type 16 gets a hex converter; every other combination gets the shared Default
  /// instance.
  /// </summary>
  public static IValueConverter Create(int kind, int type, DataValue formatter) {
   IValueConverter converter;
   switch (kind) {
    case 1:
     if (type == 16) {
      converter = new BinaryToHexConverter(formatter);
     } else {
      converter = Default;
     }
     break;
    default:
     converter = Default;
     break;
   }
   return converter;
  }
  /// <summary>
  /// One pass-through instance created in the static constructor and shared by every caller that
  /// gets the default.
  /// </summary>
  public static IValueConverter Default;
 }
 /// <summary>
 /// Passes rows through unchanged except that boxed double or float values that are NaN or infinite
 /// are returned as null.
 /// </summary>
 internal sealed class FiniteValueResultSet : CacheReader {
  public FiniteValueResultSet(CacheReader source) {
   this.source = source;
  }
  public bool IsClosed() {
   bool closed = source.IsClosed();
   return closed;
  }
  public bool Read() {
   bool hasRow = source.Read();
   return hasRow;
  }
  public bool IsNull(int index) {
   // A column also reports null when its value is non-finite, so IsNull agrees with GetValue.
   bool isNull = source.IsNull(index) || this.Sanitize(source.GetValue(index)) == null;
   return isNull;
  }
  public void Close() {
   source.Close();
  }
  public ColumnDefinition[] GetColumns() {
   ColumnDefinition[] columns = source.GetColumns();
   return columns;
  }
  public object GetValue(int index) {
   object value = source.GetValue(index);
   object result = this.Sanitize(value);
   return result;
  }
  public object GetValueAt(int index, int type) {
   object value = source.GetValueAt(index, type);
   object result = this.Sanitize(value);
   return result;
  }
  public int GetColumnCount() {
   int count = source.GetColumnCount();
   return count;
  }
  public int GetDepth() {
   int depth = source.GetDepth();
   return depth;
  }
  public void BindTo(CreateProvider provider) {
   source.BindTo(provider);
  }
  /// <summary>
  /// Only exact boxed double and float are checked; other numeric types and strings are returned as
  /// they are.
  /// </summary>
  object Sanitize(object value) {
   if (value is double) {
    double number = (double)value;
    if (Double.IsInfinity(number) || Double.IsNaN(number)) {
     return null;
    }
   } else if (value is float) {
    float single = (float)value;
    if (Single.IsInfinity(single) || Single.IsNaN(single)) {
     return null;
    }
   }
   return value;
  }
  CacheReader source;
 }
 /// <summary>
 /// Removes columns the catalog marks as pseudo columns and exposes the rest through an index map
 /// back to the source.
 /// </summary>
 internal sealed class PseudoColumnFilter : CacheReader {
  public PseudoColumnFilter(CacheReader source, ColumnCollection catalog, string[] keptColumns, ConnectionLogger logger) {
   this.source = source;
   this.catalog = catalog;
   this.keptColumns = keptColumns;
   this.logger = logger;
  }
  public bool IsClosed() {
   bool closed = source.IsClosed();
   return closed;
  }
  public bool Read() {
   bool hasRow = source.Read();
   return hasRow;
  }
  /// <summary>
  /// IsNull, GetValue and GetValueAt all rely on ordinalMap, which exists only after GetColumns has
  /// run.
  /// </summary>
  public bool IsNull(int index) {
   int ordinal = ordinalMap[index];
   bool isNull = source.IsNull(ordinal);
   return isNull;
  }
  public void Close() {
   source.Close();
  }
  public ColumnDefinition[] GetColumns() {
   if (filtered == null) {
    ColumnDefinition[] sourceColumns = source.GetColumns();
    ItemList2<ColumnDefinition> kept = new ItemList2<ColumnDefinition>();
    ItemList2<int> ordinals = new ItemList2<int>();
    for (int i = 0; i < sourceColumns.Length; i++) {
     ColumnDefinition column = sourceColumns[i];
     // Read-only columns and columns named in keptColumns are always kept without asking the
     // catalog.
     if (column.IsReadOnly() || StringUtil.ArrayContains(keptColumns, column.AliasName())) {
      kept.Add(column);
      ordinals.Add(i);
     } else {
      bool isPseudo = false;
      try {
       ColumnDefinition info = catalog.GetColumnByName(column.AliasName());
       // A LogException from the lookup leaves isPseudo false, so the column is kept.
       isPseudo = StringUtil.ParseBool(info.LookupValue("IsPseudoColumn"), false);
      } catch (LogException) {}
      if (isPseudo) {
       if (logger != null) {
        logger.Write(TransactionHelper.Verbose, LogEntry.MetaCache, "Discard the pseudo column: " + column.AliasName(), new object[0]);
       }
      } else {
       if (column.IsHidden()) {
        // Hidden columns are copied with every attribute the same except the flag between IsUnique
        // and IsReadOnly, which is set to false.
        kept.Add(new ColumnMetadata(column.Ordinal(), column.Name(), column.TypeName(), column.TableName(), column.DefaultValue(), column.AliasName(), column.DefaultExpression(), column.Precision(), column.Scale(), column.Length(), column.Digits(), column.Rank(), column.IsUnsigned(), column.IsAutoIncrement(), column.IsKey(), column.IsUnique(), false, column.IsReadOnly(), column.IsExpression(), column.CollationName(), column.Remarks(), AttributeHelpers.PairsOf(column)));
        ordinals.Add(i);
       } else {
        kept.Add(column);
        ordinals.Add(i);
       }
      }
     }
    }
    // ordinals holds, for each kept column, its index in the source; for example, dropping source
    // column 1 of 4 gives the map [0, 2, 3].
    filtered = kept.ToTypedArray(typeof (ColumnDefinition));
    ordinalMap = new int[ordinals.GetLength()];
    for (int i = 0; i < ordinals.GetLength(); i++) {
     ordinalMap[i] = ordinals.GetItem(i);
    }
   }
   ColumnDefinition[] result = filtered;
   return result;
  }
  public object GetValue(int index) {
   int ordinal = ordinalMap[index];
   object value = source.GetValue(ordinal);
   return value;
  }
  public object GetValueAt(int index, int type) {
   int ordinal = ordinalMap[index];
   object value = source.GetValueAt(ordinal, type);
   return value;
  }
  public int GetColumnCount() {
   int count;
   if (filtered != null) {
    count = filtered.Length;
   } else {
    count = 0;
   }
   return count;
  }
  public int GetDepth() {
   int depth = source.GetDepth();
   return depth;
  }
  public void BindTo(CreateProvider provider) {
   source.BindTo(provider);
  }
  readonly CacheReader source;
  readonly ColumnCollection catalog;
  ConnectionLogger logger;
  ColumnDefinition[] filtered;
  int[] ordinalMap;
  readonly string[] keptColumns;
 }
 /// <summary>
 /// Stores one converter per row and type in a flat array of 20 slots per row.
 /// </summary>
 internal sealed class ConversionTable {
  public ConversionTable(int rows) {
   converters = new IValueConverter[rows * ConversionTable.SlotCount];
  }
  public IValueConverter Get(int row, int type) {
   // The slot is row * 20 + SlotOf(type); for row 2 and type 16 that is 2 * 20 + 14 = 54. Unset
   // entries are null.
   IValueConverter converter = converters[row * SlotCount + this.SlotOf(type)];
   return converter;
  }
  public void Set(int row, int type, IValueConverter converter) {
   converters[row * SlotCount + this.SlotOf(type)] = converter;
  }
  /// <summary>
  /// Slots 2 and 3 are never returned, and every unknown type shares one slot per row.
  /// </summary>
  int SlotOf(int type) {
   switch (type) {
    case 1:
     return 0;
    case 3:
     return 4;
    case 5:
     return 5;
    case 6:
     return 6;
    case 7:
     return 7;
    case 8:
     return 8;
    case 14:
     return 9;
    case 10:
     return 10;
    case 11:
     return 11;
    case 12:
     return 12;
    case 15:
     return 13;
    case 16:
     return 14;
    case 17:
     return 15;
    case 13:
     return 16;
    case 21:
     return 17;
    case 9:
     return 18;
    case -99:
     return 19;
   }
   // Unknown types fall into slot 1, which no known type uses.
   return 1;
  }
  IValueConverter[] converters;
  static readonly int SlotCount = 20;
 }
 internal sealed class PassThroughConverter : IValueConverter {
  public object Convert(object value, BatchOptions options) {
   object result = value;
   return result;
  }
 }
 internal sealed class BinaryToHexConverter : IValueConverter {
  public BinaryToHexConverter(DataValue formatter) {
   this.formatter = formatter;
  }
  /// <summary>
  /// Null becomes DBNull, a byte array becomes "0x" followed by its hex text, and any other type
  /// fails with an invalid-cast error. Failures inside ToHex are wrapped with the same error code.
  /// </summary>
  public object Convert(object value, BatchOptions options) {
   object result;
   if (value == null) {
    result = System.DBNull.Value;
   } else if (value is byte[]) {
    try {
     result = ("0x" + formatter.ToHex(value));
    } catch (System.Exception ex) {
     throw ExceptionFactory.WrapWithOption(ex, ErrorCode.InvalidCast);
    }
   } else {
    throw ErrorFactory3.CreateError(ErrorCode.InvalidCast, "Could not cast the value to string with \"" + value.GetType().Name + "\".", new object[0]);
   }
   return result;
  }
  readonly DataValue formatter;
 }
 /// <summary>
 /// Appends one column holding a running row count after the source columns.
 /// </summary>
 internal sealed class RowNumberResultSet : CacheReader {
  public RowNumberResultSet(CacheReader source, string columnName) {
   this.source = source;
   this.columnName = columnName;
  }
  public bool IsClosed() {
   bool closed = source.IsClosed();
   return closed;
  }
  public bool Read() {
   // The count rises on every Read call, including the last one that finds no row, so the first
   // row is numbered 1.
   rowNumber++;
   bool hasRow = source.Read();
   return hasRow;
  }
  public bool IsNull(int index) {
   // The row number column is never null; other indices go to the source unchanged because the
   // added column sits at the end.
   bool isNull = index == GetColumns().Length - 1 ? false : source.IsNull(index);
   return isNull;
  }
  public void Close() {
   source.Close();
  }
  public ColumnDefinition[] GetColumns() {
   if (columns == null) {
    ColumnDefinition[] sourceColumns = source.GetColumns();
    ColumnDefinition[] result;
    result = new ColumnMetadata[sourceColumns.Length + 1];
    // Needs at least one source column: the new column copies its name, type name and table from
    // column 0, and an empty source layout makes this index fail.
    int maxOrdinal = sourceColumns[0].Ordinal();
    for (int i = 0; i < sourceColumns.Length; i++) {
     result[i] = sourceColumns[i];
     maxOrdinal = sourceColumns[i].Ordinal() > maxOrdinal ? sourceColumns[i].Ordinal() : maxOrdinal;
    }
    // The new column's ordinal is one past the largest source ordinal, not the array position, so
    // gaps in source ordinals are kept.
    result[sourceColumns.Length] = new ColumnMetadata(maxOrdinal + 1, sourceColumns[0].Name(), sourceColumns[0].TypeName(), sourceColumns[0].TableName(), sourceColumns[0].TableName(), columnName, columnName, 11, 0, 10, 0, 0, false, false, false, false, true, true, true, "", null, null);
    columns = result;
   }
   return columns;
  }
  public object GetValue(int index) {
   object value;
   // Uses the cached columns field, so GetColumns must be called before values are read.
   if (index == columns.Length - 1) {
    value = rowNumber;
   } else {
    value = source.GetValue(index);
   }
   return value;
  }
  public object GetValueAt(int index, int type) {
   object value;
   if (index == columns.Length - 1) {
    value = rowNumber;
   } else {
    value = source.GetValueAt(index, type);
   }
   return value;
  }
  public int GetColumnCount() {
   int count = source.GetColumnCount() + 1;
   return count;
  }
  public int GetDepth() {
   int depth = source.GetDepth();
   return depth;
  }
  public void BindTo(CreateProvider provider) {
   source.BindTo(provider);
  }
  CacheReader source;
  ColumnDefinition[] columns;
  string columnName;
  int rowNumber = 0;
 }
 internal sealed class LoadMemoryStatement : CacheStatementBase {
  public override void Validate() {
   base.Validate();
   // Restricted connections need operation flag Bit7 to run this statement.
   if (restricted && !connection.HasOperationFlag(OperationFlags.Bit7)) {
    throw CreateNotAllowedError("LoadMemoryQueryStatement", "LOADMEMORY");
   }
  }
  public override CacheReader Build() {
   CacheReader result;
   // Without the secondary flag the statement yields an empty result with no columns.
   if (!connection.IsSecondaryFlagSet()) {
    result = new CommandResultBuilder(connection, null).WithResult(new ColumnDefinition[0], new ValueList<CookieCollection>()).Build();
   } else {
    // The query text is parsed again to get the target table and the source node, which are
    // wrapped in an alter-table statement and run by a new cache statement in mode 1.
    String name = query.AsGrant().GetQueryText();
    SqlStatement2 node = SqlStatement.Parse(name).GetNode();
    string tableName = node.GetTableName();
    var statement = new AlterTableStatement((StatementContext)null);
    statement.SetTableName(ObjectName.Parse(tableName).Normalize());
    statement.SetSource(node);
    var executor = new CacheStatement(false);
    executor.SetDataAccess(connection.CreateCacheDatabase(false));
    executor.SetConnection(connection);
    executor.ResetState(new SqlStatement(statement));
    executor.SetMode(1);
    executor.Initialize();
    result = executor.ExecuteQuery(parameters);
   }
   return result;
  }
 }
 internal sealed class MemoryQueryStatement : CacheStatementBase {
  public override void Validate() {
   base.Validate();
   if (restricted && !connection.HasOperationFlag(OperationFlags.Bit7)) {
    throw CreateNotAllowedError("MemoryQueryStatement", "MEMORYQUERY");
   }
  }
  public override CacheReader Build() {
   ConnectionCore core = connection.CreateCacheDatabase(false);
   // Compiles the query text as a plain query against a new cache database and executes it with a
   // row limit of 0.
   plan = core.Compile(new PlanOwner(new SqlStatement(query.AsGoto().GetQueryText(), (SqlStatement2)null, StatementKind.Query), 1));
   return core.Execute(plan, parameters, 0);
  }
 }
 internal class CacheTableStatement : CacheStatementBase {
  public override void Validate() {
   base.Validate();
   if (restricted && !connection.HasOperationFlag(OperationFlags.Bit7)) {
    throw CreateNotAllowedError("CacheTableStatement", "CACHE");
   }
  }
  public override void Prepare() {
   // Parameters are created before the compatibility check, because that check is constructed with
   // them.
   if (parameters == null) {
    parameters = new CommandParameterList();
   }
   SqliteCompatibility compatibility = new SqliteCompatibility(connection, parameters);
   // When the query needs rewriting it is translated by the Sqlite driver provider and parsed
   // again before the target table is resolved, so the table comes from the translated query.
   if (compatibility.RequiresRewrite(query)) {
    DriverProvider provider = DriverProvider.ForName("Sqlite");
    query = SqlStatement.Parse(provider.Translate(query.GetNode()));
   }
   targetTable = ResolveTargetTable();
   base.Prepare();
  }
  public override CacheReader Build() {
   ConnectionCore core = connection.CreateCacheDatabase(false);
   // Delete queries first make sure the target table's schema is in the cache before the plan is
   // compiled.
   if (query.AsDelete() != null) {
    EnsureSchemaCached(core, targetTable);
   }
   try {
    plan = core.Compile(new PlanOwner(query, planOptions, null, null));
    return core.Execute(plan, parameters, rowLimit);
   } catch (System.Exception ex) {
    connection.WriteLog(0, LogEntry.ExecOrigin, "Executed query: {0}. ", new object[] {query.GetSourceText()});
    connection.WriteLog(0, LogEntry.SqlCache, "Cache failed: {0}.", new object[] {StringUtil.GetExceptionMessage(ex)});
    throw;
   }
  }
  /// <summary>
  /// When the schema is missing, runs a schema-only cache statement for the table and discards its
  /// result; the finally block cleans up the executor even if the query fails.
  /// </summary>
  void EnsureSchemaCached(ConnectionCore core, ObjectName table) {
   if (SchemaCache.IsMissing(core, table)) {
    var sql = "CACHE SCHEMA ONLY SELECT * FROM [" + table.GetFullName() + "]";
    CacheReader cachedRecord = null;
    var executor = new ExecutionPlanner().CreateStatement(connection, 1, sql);
    try {
     cachedRecord = executor.ExecuteQuery(null);
     cachedRecord.Close();
    } finally {
     if (cachedRecord != null) {
      cachedRecord.Close();
     }
     if (executor != null) {
      executor.Cleanup();
     }
    }
   }
  }
 }
 internal sealed class CheckCacheStatement : CacheStatementBase {
  public override void Validate() {
   base.Validate();
   // Restricted connections need operation flag Bit6 to run this statement.
   if (restricted && !connection.HasOperationFlag(OperationFlags.Bit6)) {
    throw CreateNotAllowedError("CheckCacheStatement", "CACHECACHE");
   }
  }
  /// <summary>
  /// Delegates the check to a CacheChecker for the target name and the query's execute form and
  /// returns its reader.
  /// </summary>
  public override CacheReader Build() {
   CacheChecker checker = new CacheChecker(connection);
   CacheReader result = checker.Check(GetTargetName(), query.AsExecute());
   return result;
  }
 }
}
