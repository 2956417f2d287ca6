/*
 * An indexed list of TableInfo items, readable by position or by table name, with lookup by
 * catalog, schema and table name. CompareTables orders by catalog, schema and table name and also
 * drives FindTableIndex. The restriction, key, filter and error hooks serve the base IndexedList.
 * Filtering on TableName also accepts a match on a table's InternalTableName attribute, and filter
 * type 1001 keeps only tables that are not system objects.
 */
using System;

namespace Archiving
{
	internal class TableCollection : IndexedList<TableInfo>
	{

    public TableCollection ( TableInfo[] tables ) : base(tables)
    {
    }

    public TableCollection ( ) : base(new TableInfo[0])
    {
    }

    public TableInfo GetTableAt ( int index )
    {
      TableInfo table = GetItem(index);
      return table;
    }

    public TableInfo GetTableByName ( string name )
    {
      TableInfo table = this.GetItemByName(name);
      return table;
    }

    public TableInfo[] GetAllTables ( )
    {
      TableInfo[] tables = Items.ToArray();
      return tables;
    }

    /// <summary>
    /// Returns the first position whose catalog, schema and table names compare equal to the given
    /// ones, or -1; other TableInfo fields play no part. An exception for one entry skips that
    /// entry, and the scan goes on.
    /// </summary>
    public int FindTableIndex ( string catalogName, string schemaName, string tableName )
    {
      int count = this.GetCount();
      // The probe carries only the three names, which are all CompareTables reads.
      TableInfo probe = new TableInfo(catalogName, schemaName, tableName, null, null, null, false, null);
      for ( int i = 0; i < count; i++ )
      {
        try
        {
          TableInfo table = this.GetTableAt(i);
          bool same = CompareTables(probe, table) == 0;
          if ( same )
          {
            return i;
          }
        }
        catch (Exception) { }
      }
      return -1;
    }

    public override string GetPropertyValue ( int index, string symbolic_name )
    {
      string result = GetItem(index).FindAttribute(symbolic_name);
      return result;
    }

    public override string GetPropertyValueByName ( string index, string symbolic_name )
    {
      string result = this.GetItemByName(index).FindAttribute(symbolic_name);
      return result;
    }

    /// <summary>
    /// Ignores symbolic_name and returns all attribute names of the table.
    /// </summary>
    public override string[] GetPropertyValues ( int index, string symbolic_name )
    {
      string[] result = GetItem(index).AttributeNames();
      return result;
    }

    public override string[] GetPropertyValuesByName ( string index )
    {
      string[] result = this.GetItemByName(index).AttributeNames();
      return result;
    }

    /// <summary>
    /// The catalog name decides first, then the schema, then the table name. Example: when catalogs
    /// and schemas are equal, the table names alone set the order. Null sorts before non-null, and
    /// two nulls are equal.
    /// </summary>
    public override int CompareTables ( TableInfo left, TableInfo right )
    {
      int result;
      if ( left != null )
      {
        if ( right != null )
        {
          int comparison = CompareNames(left.GetCatalogName(), right.GetCatalogName());
          bool differs = comparison != 0;
          if ( differs )
          {
            result = comparison;

          }
          else
          {
            comparison = CompareNames(left.GetSchemaName(), right.GetSchemaName());
            differs = comparison != 0;
            if ( differs )
            {
              result = comparison;

            }
            else
            {
              result = CompareNames(left.GetTableName(), right.GetTableName());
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
    /// The table name alone is the key, so same-named tables in different schemas share a key.
    /// </summary>
    protected internal override string GetTableKey ( TableInfo table )
    {
      string result = table.GetTableName();
      return result;
    }

    /// <summary>
    /// The first match in the order CatalogName, SchemaName, TableName, InternalTableName,
    /// TableType selects the member, and InternalTableName is read as an attribute. An unrecognised
    /// restriction yields the table name.
    /// </summary>
    protected internal override string GetRestrictionValue ( TableInfo table, string restriction )
    {
      string result;
      bool notMatched = !StringUtil.ContainsItem("CatalogName", restriction);
      if ( !notMatched )
      {
        result = table.GetCatalogName();

      }
      else
      {
        notMatched = !StringUtil.ContainsItem("SchemaName", restriction);
        if ( !notMatched )
        {
          result = table.GetSchemaName();

        }
        else
        {
          notMatched = !StringUtil.ContainsItem("TableName", restriction);
          if ( !notMatched )
          {
            result = table.GetTableName();

          }
          else
          {
            notMatched = !StringUtil.ContainsItem("InternalTableName", restriction);
            if ( !notMatched )
            {
              result = table.FindAttribute("InternalTableName");

            }
            else
            {
              notMatched = !StringUtil.ContainsItem("TableType", restriction);
              if ( !notMatched )
              {
                result = table.GetTableType();
              }
              else
              {
                result = table.GetTableName();
              }
            }
          }
        }
      }
      return result;
    }

    protected internal override bool MatchesFilter ( TableInfo table, int filterType, string value, string restriction )
    {
      bool result;
      bool isType = filterType == 1001;
      if ( isType )
      {
        result = !table.IsSystemObject();

      }
      else
      {
        // Only the exact restriction "TableName" gets the extra check. When the table has a
        // non-empty InternalTableName attribute, a base match on that attribute accepts the table
        // at once. Otherwise, or if that match fails, the base filter runs on the original
        // restriction, so either name can satisfy the filter.
        bool byTableName = ( restriction != null && restriction.Equals("TableName") );
        if ( byTableName )
        {
          string text = table.FindAttribute("InternalTableName");
          bool empty = text == null || text.Length <= 0;
          if ( !empty )
          {
            bool noMatch = !base.MatchesFilter(table, filterType, value, "InternalTableName");
            if ( !noMatch )
            {
              result = true;
              return result;
            }
          }
        }
        result = base.MatchesFilter(table, filterType, value, restriction);
      }
      return result;
    }

    /// <summary>
    /// Both throw methods always throw an InvalidArgument error that shows only the bad index or
    /// name.
    /// </summary>
    protected internal override void ThrowInvalidTableIndex ( int index )
    {
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid table index [{0}].", new object[]
      {
        index
      });
    }

    protected internal override void ThrowInvalidTableName ( string name )
    {
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid table name '{0}'", new object[]
      {
        name
      });
    }
  }
}
