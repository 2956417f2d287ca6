/*
 * Holds column definitions as an indexed list and answers questions about them by position or by
 * name. Most getters read one ColumnDefinition member through GetItem or GetItemByName. The search
 * methods scan the list in order and return the first match or -1. FilterColumns and MatchesFilter
 * drop key columns and pseudo columns. CompareColumns, GetRestrictionValue, GetItemKey and the two
 * throw methods fill in hooks of IndexedList.
 */
using System;

namespace Archiving
{
	internal class ColumnCollection : IndexedList<ColumnDefinition>
	{

    public ColumnCollection ( ColumnDefinition[] columns ) : base(columns)
    {
    }

    /// <summary>
    /// Starts empty; FilterColumns builds its result on such an instance.
    /// </summary>
    public ColumnCollection() : base(new ColumnDefinition[0])
    {
    }

    public ColumnDefinition GetColumnAt ( int index )
    {
      ColumnDefinition column = base.GetItem(index);
      return column;
    }

    public ColumnDefinition GetColumnByName ( string name )
    {
      ColumnDefinition column = this.GetItemByName(name);
      return column;
    }

    /// <summary>
    /// Each index-based getter reads one member of the column at that position: this one returns
    /// Ordinal(), GetCatalogName returns Name(), GetSchemaName returns TypeName(), GetTableName
    /// returns TableName() and GetColumnName returns AliasName().
    /// </summary>
    public int GetDataType ( int index )
    {
      int value = base.GetItem(index).Ordinal();
      return value;
    }

    public string GetCatalogName ( int index )
    {
      string value = base.GetItem(index).Name();
      return value;
    }

    public string GetSchemaName ( int index )
    {
      string value = base.GetItem(index).TypeName();
      return value;
    }

    public string GetTableName ( int index )
    {
      string value = base.GetItem(index).TableName();
      return value;
    }

    public string GetColumnName ( int index )
    {
      string value = base.GetItem(index).AliasName();
      return value;
    }

    public string GetColumnNameByName ( string name )
    {
      string value = this.GetItemByName(name).AliasName();
      return value;
    }

    /// <summary>
    /// Reads DefaultExpression(), the same member SearchColumnIndex compares a display name
    /// against.
    /// </summary>
    public string GetDisplayName ( int index )
    {
      string result = base.GetItem(index).DefaultExpression();
      return result;
    }

    /// <summary>
    /// GetOrdinal and GetOrdinalByName both report Precision().
    /// </summary>
    public int GetOrdinal ( int index )
    {
      int result = base.GetItem(index).Precision();
      return result;
    }

    public int GetOrdinalByName ( string name )
    {
      int value = this.GetItemByName(name).Precision();
      return value;
    }

    /// <summary>
    /// The flags map as follows: IsAutoIncrement reads IsUnsigned(), IsReadOnly reads
    /// IsAutoIncrement(), IsPrimaryKey reads IsUnique(), IsComputed reads IsHidden() and IsUnique
    /// reads IsReadOnly(). The ByName variants read the same members.
    /// </summary>
    public bool IsAutoIncrement ( int index )
    {
      bool value = base.GetItem(index).IsUnsigned();
      return value;
    }

    public bool IsReadOnly ( int index )
    {
      bool value = base.GetItem(index).IsAutoIncrement();
      return value;
    }

    public bool IsPrimaryKey ( int index )
    {
      bool value = base.GetItem(index).IsUnique();
      return value;
    }

    public bool IsPrimaryKeyByName ( string name )
    {
      bool value = this.GetItemByName(name).IsUnique();
      return value;
    }

    public bool IsComputed ( int index )
    {
      bool value = base.GetItem(index).IsHidden();
      return value;
    }

    public bool IsComputedByName ( string name )
    {
      bool value = this.GetItemByName(name).IsHidden();
      return value;
    }

    public bool IsUnique ( int index )
    {
      bool value = base.GetItem(index).IsReadOnly();
      return value;
    }

    public bool IsUniqueByName ( string name )
    {
      bool value = this.GetItemByName(name).IsReadOnly();
      return value;
    }

    /// <summary>
    /// True when FindColumn locates a column, so it follows the same search rules as
    /// SearchColumnIndex.
    /// </summary>
    public bool ContainsColumn ( string columnName, string displayName )
    {
      bool value = this.FindColumn(columnName, displayName) != null;
      return value;
    }

    /// <summary>
    /// Picks the column member a schema restriction refers to. The tests run in the order
    /// CatalogName, SchemaName, TableName, ColumnName, and the first one StringUtil.ContainsItem
    /// finds in the restriction wins. An unrecognised restriction falls back to TableName().
    /// </summary>
    protected internal override string GetRestrictionValue ( ColumnDefinition column, string restriction )
    {
      string value;
      bool notMatched = !StringUtil.ContainsItem("CatalogName", restriction);
      if ( !notMatched )
      {
        value = column.Name();

      }
      else
      {
        notMatched = !StringUtil.ContainsItem("SchemaName", restriction);
        if ( !notMatched )
        {
          value = column.TypeName();

        }
        else
        {
          notMatched = !StringUtil.ContainsItem("TableName", restriction);
          if ( !notMatched )
          {
            value = column.TableName();

          }
          else
          {
            notMatched = !StringUtil.ContainsItem("ColumnName", restriction);
            if ( !notMatched )
            {
              value = column.AliasName();

            }
            else
            {
              value = column.TableName();
            }
          }
        }
      }
      return value;
    }

    /// <summary>
    /// Turns a -1 from FindColumnIndex into null. A LogException from GetItem also yields null
    /// instead of propagating.
    /// </summary>
    public ColumnDefinition FindColumn ( string columnName, string displayName )
    {
      int index = this.FindColumnIndex(columnName, displayName);
      ColumnDefinition result;
      try
      {
        ColumnDefinition column = (index > -1) ? base.GetItem(index) : null;
        result = column;
      }
      catch (LogException)
      {
          result = null;
      }
      return result;
    }

    /// <summary>
    /// Passes a null tableKey, so matching rests on the column and display names alone.
    /// </summary>
    public int FindColumnIndex ( string columnName, string displayName )
    {
      int index = this.FindColumnIndexForTable(null, columnName, displayName);
      return index;
    }

    /// <summary>
    /// Passes a null tableName, so when no usable tableKey is given, every column's table matches.
    /// </summary>
    public int FindColumnIndexForTable ( string tableKey, string columnName, string displayName )
    {
      int index = this.SearchColumnIndex(null, tableKey, columnName, displayName);
      return index;
    }

    /// <summary>
    /// A linear search that returns the index of the first column passing both a table test and a
    /// name test, or -1. The table test compares tableKey with DefaultValue() when tableKey is
    /// non-blank and differs from tableName. Otherwise it compares tableName with TableName(), and
    /// a null tableName matches every column. The name test likewise compares displayName with
    /// DefaultExpression() when it is non-blank and differs from columnName, and otherwise
    /// columnName with AliasName(). Example: (null, null, "id", null) returns the first column
    /// whose alias equals "id".
    /// </summary>
    public int SearchColumnIndex ( string tableName, string tableKey, string columnName, string displayName )
    {
      int result;
      try
      {
        bool useTableKey = !StringUtil.IsBlank(tableKey) && !StringHelper.AreEqual(tableKey, tableName);
        bool useDisplayName = !StringUtil.IsBlank(displayName) && !StringHelper.AreEqual(displayName, columnName);
        for ( int i = 0; i < this.GetCount(); i++ )
        {
          ColumnDefinition column = base.GetItem(i);
          bool matched;
          if ( useTableKey )
          {
            matched = StringHelper.AreEqual(tableKey, column.DefaultValue());
            if ( !matched )
            { 
              continue;
            }
          }
          else
          {
            matched = tableName == null || StringHelper.AreEqual(tableName, column.TableName());
            if ( !matched )
            {
              continue;
            }
          }
          bool mismatch;
          if ( useDisplayName )
          {
            mismatch = !StringHelper.AreEqual(displayName, column.DefaultExpression());
            if ( !mismatch )
            {
              result = i;
              return result;
            }
          }
          else
          {
            // A null columnName counts as a mismatch, so with no usable displayName the search
            // ends at -1.
            mismatch = columnName == null || !StringHelper.AreEqual(columnName, column.AliasName());
            if ( !mismatch )
            {
              result = i;
              return result;
            }
          }
        }
      }
      catch ( Exception )
      {
      }
      // Reached when no column matched or when an exception interrupted the scan; both cases give
      // -1.
      result = -1;
      return result;
    }

    public ColumnDefinition[] GetAllColumns()
    {
      ColumnDefinition[] columns = base.Items.ToArray();
      return columns;
    }

    /// <summary>
    /// Builds a new collection of the columns to keep. Key columns are dropped unless includeKeys
    /// is set. A column whose IsPseudoColumn value does not parse as true is kept without asking
    /// the filter. A pseudo column is kept only when filter.Matches accepts its table name and its
    /// AliasName, with tableName used when the column has no table name.
    /// </summary>
    public ColumnCollection FilterColumns ( string tableName, bool includeKeys, ColumnFilter filter )
    {
      ColumnCollection filtered = new ColumnCollection();
      for ( int i = 0; i < base.Items.GetSize(); i++ )
      {
        ColumnDefinition column = base.Items.GetAt(i);
        bool check = includeKeys || !column.IsKey();
        if ( check )
        {
          check = !StringUtil.ParseBool(column.LookupValue("IsPseudoColumn"), false);
          if ( !check )
          {
            string text = column.TableName();
            check = !( text == null );
            if ( !check )
            {
              text = tableName;
            }
            check = filter.Matches(text, column.AliasName());
            if ( !check )
            {
              continue;
            }
          }
          filtered.Add(column);
        }
      }
      return filtered;
    }

    public override string GetPropertyValue ( int index, string symbolic_name )
    {
      string result = base.GetItem(index).LookupValue(symbolic_name);
      return result;
    }

    public override string GetPropertyValueByName ( string index, string symbolic_name )
    {
      string result = this.GetItemByName(index).LookupValue(symbolic_name);
      return result;
    }

    /// <summary>
    /// Ignores symbolic_name and returns every property key of the column.
    /// </summary>
    public override string[] GetPropertyValues ( int index, string symbolic_name )
    {
      string[] result = base.GetItem(index).GetKeys();
      return result;
    }

    public override string[] GetPropertyValuesByName ( string index )
    {
      string[] result = this.GetItemByName(index).GetKeys();
      return result;
    }

    /// <summary>
    /// Orders columns by Name(), then TypeName(), then TableName(), then AliasName(), moving to the
    /// next member only on a tie. A null column sorts before any non-null one, and two nulls
    /// compare equal.
    /// </summary>
    public override int CompareColumns ( ColumnDefinition left, ColumnDefinition right )
    {
      int result;
      if ( left != null )
      {
        if ( right != null )
        {
          int comparison = CompareNames(left.Name(), right.Name());
          bool differs = comparison != 0;
          if ( differs )
          {
            result = comparison;

          }
          else
          {
            comparison = CompareNames(left.TypeName(), right.TypeName());
            differs = comparison != 0;
            if ( differs )
            {
              result = comparison;

            }
            else
            {
              comparison = CompareNames(left.TableName(), right.TableName());
              differs = comparison != 0;
              if ( differs )
              {
                result = comparison;

              }
              else
              {
                result = CompareNames(left.AliasName(), right.AliasName());
              }
            }
          }
        }
        else
        {
          result = 1;
        }
      }
      else
      {
        bool hasRight = right != null;
        if ( hasRight )
        {
          result = -1;
        }
        else
        {
          result = 0;
        }
      }
      return result;
    }

    /// <summary>
    /// Supplies AliasName() as the key that identifies a column to the base list.
    /// </summary>
    protected internal override string GetItemKey ( ColumnDefinition column )
    {
      string result = column.AliasName();
      return result;
    }

    /// <summary>
    /// Always throws. When the collection has columns, the message also names the table of the
    /// first column; otherwise it shows only the index.
    /// </summary>
    protected internal override void ThrowInvalidColumnIndex ( int index )
    {
      bool empty = this.GetCount() <= 0;
      if ( !empty )
      {
        throw ErrorFactory3.Create(ErrorCode.InvalidArgument,
            "Invalid column index [{0}] for table '{1}'.",
              new object[]
            {
                index,
                this.GetTableName(0)
            });
      }
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid column index [{0}]", new object[]
      {
        index
      });
    }

    /// <summary>
    /// Same pattern as ThrowInvalidColumnIndex, for an unknown column name.
    /// </summary>
    protected internal override void ThrowInvalidColumnName ( string name )
    {
      bool empty = this.GetCount() <= 0;
      if ( !empty )
      {
        throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid column name '{0}' for table '{1}'.", new object[]
        {
            name,
            this.GetTableName(0)
        });
      }
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid column name '{0}'.", new object[]
      {
        name
      });
    }

    /// <summary>
    /// Filter type 1001 rejects key columns. Filter type 1002 rejects columns whose IsPseudoColumn
    /// value parses as true, and also rejects a column if reading or parsing that value throws. Any
    /// other filter type is passed to the base implementation.
    /// </summary>
    protected internal override bool MatchesFilter ( ColumnDefinition column, int filterType, string value, string restriction )
    {
      bool result;
      bool isType = filterType == 1001;
      if ( isType )
      {
        result = !column.IsKey();

      }
      else
      {
        isType = ( filterType == 1002 );
        if ( isType )
        {
          try
          {
            result = !StringUtil.ParseBool(column.LookupValue("IsPseudoColumn"), false);
          }
          catch (Exception)
          {
            result = false;
          }
        }
        else
        {
          result = base.MatchesFilter(column, filterType, value, restriction);
        }
      }
      return result;
    }

  }
}
