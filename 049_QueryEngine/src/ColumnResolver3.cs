/*
 * Builds a ColumnCollection2 of column descriptors one column at a time. AddColumn works out a
 * schema name and a native name for each column, and fills in default metadata when auto-detect is
 * on and none was given. For ColumnProjection columns it drops nullable ones and pseudo columns
 * that are not input pseudo columns. CreateDescriptor turns the metadata into an
 * ExtendedDescriptor shaped by the extended flag, and IsInputPseudoColumn looks pseudo columns up
 * through a per-schema cache. Callers read the collection back through GetResults and the last
 * caught exception through GetLastError.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;

namespace QueryEngine {
  internal sealed class ColumnResolver3 : ResolverBase {
    /// <summary>
    /// Holds only the most recent exception caught in AddColumn; a later successful call does not
    /// clear it.
    /// </summary>
    private System.Exception lastError;

    private ColumnCollection2 results;
    /// <summary>
    /// Created on first use by IsInputPseudoColumn; maps an upper-cased schema name to the pseudo
    /// column list found for it.
    /// </summary>
    private SynchronizedTable<string, TypedList<MetaRecord>> pseudoColumnCache;

    /// <summary>
    /// Passed to SchemaHelper.FilterPseudoColumns on cache misses; lists already cached are not
    /// rebuilt when it changes, so set it before the first AddColumn.
    /// </summary>
    private string defaultSchema;
    /// <summary>
    /// When true, CreateDescriptor reports every column as unique, not hidden and not computed
    /// instead of copying those three flags from the metadata.
    /// </summary>
    private bool extended = false;
    /// <summary>
    /// When true, AddColumn builds default metadata for columns given without any, and
    /// MarkMissingColumn may set the caller's flag.
    /// </summary>
    private bool autoDetect = false;

    public ColumnResolver3(bool b) {
      results = new ColumnCollection2();

      autoDetect = b;
    }


    public void SetExtended(bool b) {
      extended = b;
    }


    public void SetDefaultSchema(string b) {
      defaultSchema = b;
    }


    //
    // AddColumn
    // 
    public void AddColumn(ColumnResolver4 b, QueryField c, ColumnBase d, ColumnMetadata e) {
      string columnName, nativeName, schemaName;
      bool skip, isPseudo;

      /*
       * If the caller hasn't provided the column settings, then we need to initialize the
       * column with the default values based on the information provided in the ColumnBase.
       */
      if (autoDetect) {
        // This nativeName is used only to build the default metadata; it is overwritten from the
        // metadata a few lines below.
        columnName = (c == null ? "" : c.GetColumnName());
        nativeName = d.h();

        if (e == null) {
          // Initialize ColumnSettings with default information
          e = new ColumnMetadata(-1, "", "", columnName, nativeName, 16, 0, 2000, 0, 0,
                      false, false, false, true, true, false, false, null, null, null);
        }
      }

      // Metadata supplies the starting names; when a QueryField is present its alias then takes
      // the schema slot, even if that alias is null.
      schemaName = e.GetSchemaName();

      nativeName = e.GetDisplayName();

      if (c != null) {
        schemaName = c.GetAlias();
      }

      skip = false;

      // Non-projection columns take their native name from the column itself and are never
      // skipped; only projections go through the filters below.
      if (!(d is ColumnProjection)) {
        nativeName = d.n();
      } else {
        try {
          isPseudo = StringUtil.QX((String) e.GetFacetValue("IsPseudoColumn"), false);
          // Pseudo columns that are not input pseudo columns are dropped outright; every other
          // projection column is dropped when its metadata says it is nullable.
          if ((isPseudo != false) && (IsInputPseudoColumn(schemaName, nativeName) == false)) {
            skip = true;
          } else {
            if (e.IsNullable() ==true) {
              skip = true;
            }
          }
        }
        catch (System.Exception exception) {
          // Saved for GetLastError.
          lastError = exception;
        }
      }

      // skip is set to true only as the last step of a branch, so an exception during filtering
      // leaves it false and the column is still added after the error is recorded.
      if (skip == false) {
        // The ordinal is whatever results.B() returns before this column is added.
        results.M((ColumnMetadata) CreateDescriptor(results.B(), e, schemaName, nativeName));
      }
    }

    public void MarkMissingColumn(ColumnResolver4 b, QueryField c, ColumnBase d, SinkException e, bool[] f) {
      if (autoDetect == true) {
        // Only the COLUMN_NOT_FOUND code sets the caller's flag, and nothing here resets it to
        // false; f needs at least one element.
        if (StringUtil.Qn(e.GetCode(), "COLUMN_NOT_FOUND") == true) {
          f[0] = true;
        }
      }
    }

    public ColumnCollection2 GetResults() {
      return results;
    }

    public System.Exception GetLastError() {
      return lastError;
    }

    /// <summary>
    /// Both branches pass nativeName twice and the caller's schemaName after the metadata's own
    /// schema name; they differ only in the unique, hidden and computed flags.
    /// </summary>
    private ExtendedDescriptor CreateDescriptor(int ordinal, ColumnMetadata settings, string schemaName, string nativeName) {
      ExtendedDescriptor descriptor;

      if (extended == true) {
        descriptor = new ExtendedDescriptor(ordinal, settings.GetName(), settings.GetQualifier(), settings.GetSchemaName(), schemaName, nativeName,
                         nativeName,
                         settings.GetPrecision(), settings.GetScale(), settings.GetMaxLength(),
                         settings.GetFieldSize(), settings.GetStoreIndex(), settings.IsAutoIncrement(), settings.IsReadOnly(),
                         settings.IsNullable(), true,
                         settings.IsIndexed(), false,
                         false,
                         settings.GetStoreTypeName(),
                         settings.GetCollationName(),
                         NameValueHelper.FlattenDescriptor(settings));
      }
      else {
        descriptor = new ExtendedDescriptor(ordinal, settings.GetName(), settings.GetQualifier(), settings.GetSchemaName(), schemaName, nativeName,
                         nativeName,
                         settings.GetPrecision(), settings.GetScale(), settings.GetMaxLength(),
                         settings.GetFieldSize(), settings.GetStoreIndex(), settings.IsAutoIncrement(), settings.IsReadOnly(),
                         settings.IsNullable(), settings.IsUnique(),
                         settings.IsIndexed(), settings.IsHidden(), settings.IsComputed(),
                         settings.GetStoreTypeName(),
                         settings.GetCollationName(),
                         NameValueHelper.FlattenDescriptor(settings));
      }
      return descriptor;
    }

    private bool IsInputPseudoColumn(string schema, string nativeName) {
      TypedList<MetaRecord> pseudoColumns;
      string cacheKey;

      if (pseudoColumnCache == null) {
        pseudoColumnCache = new SynchronizedTable<string, TypedList<MetaRecord>>();
      }

      // Keys are upper-cased, so schema names that differ only in case share one entry, filtered
      // with whichever spelling was seen first; a null schema uses the empty key.
      cacheKey = (schema == null ? "" : schema.ToUpper());
      if (pseudoColumnCache.ContainsKey(cacheKey) == true) {
        pseudoColumns = pseudoColumnCache.GetItem(cacheKey);
      }
      else {
        // On a miss the list comes from SchemaHelper and is stored, so later lookups under the
        // same key reuse it.
        pseudoColumns = SchemaHelper.FilterPseudoColumns(defaultSchema, schema);
        pseudoColumnCache.Swap(cacheKey, pseudoColumns);
      }
      
      if (SchemaHelper.HasInputPseudoColumn(pseudoColumns, nativeName) == true) {
        return true;
      }
      return false;
    }

  }
}
