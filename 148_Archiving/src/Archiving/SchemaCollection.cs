/*
 * An indexed list of RoutineInfo entries, handled as catalog and schema pairs. Entries can be
 * found by position or by catalog and schema name, are ordered by catalog then schema, and are
 * keyed by schema name.
 */
using System;

namespace Archiving
{
	internal class SchemaCollection : IndexedList<RoutineInfo>
	{

    public SchemaCollection ( RoutineInfo[] schemas ) : base(schemas)
    {
    }

    public SchemaCollection ( ) : base(new RoutineInfo[0])
    {
    }

    public RoutineInfo GetSchemaAt ( int index )
    {
      RoutineInfo schema = GetItem(index);
      return schema;
    }

    public RoutineInfo[] GetAllSchemas ( )
    {
      RoutineInfo[] schemas = Items.ToArray();
      return schemas;
    }

    /// <summary>
    /// Returns the first position whose catalog and schema both pass StringUtil.ContainsItem, with
    /// the given names as the first argument, or -1 if none do. An exception while reading one
    /// entry skips only that entry, and the scan continues.
    /// </summary>
    public int FindSchemaIndex ( string catalogName, string schemaName )
    {
      int count = this.GetCount();
      for ( int j = 0; j < count; j++ )
      {
        try
        {
          RoutineInfo schema = this.GetSchemaAt(j);
          bool sameCatalog = StringUtil.ContainsItem(catalogName, schema.GetCatalogName());
          if ( sameCatalog )
          {
            bool otherSchema = !StringUtil.ContainsItem(schemaName, schema.GetSchemaName());
            if ( !otherSchema )
            {
              return j;
            }
          }
        }
        catch (Exception) { }
      }
      return -1;
    }

    /// <summary>
    /// The catalog name decides first and the schema name breaks ties. Null sorts before non-null,
    /// and two nulls are equal.
    /// </summary>
    public override int CompareSchemas ( RoutineInfo left, RoutineInfo right )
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
            result = CompareNames(left.GetSchemaName(), right.GetSchemaName());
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

    protected internal override string GetSchemaKey ( RoutineInfo schema )
    {
      string result = schema.GetSchemaName();
      return result;
    }

    /// <summary>
    /// Recognises only the CatalogName and SchemaName restrictions; any other restriction yields an
    /// empty string rather than a fallback name.
    /// </summary>
    protected internal override string GetSchemaValue ( RoutineInfo schema, string restriction )
    {
      string result;
      bool notMatched = !StringUtil.ContainsItem("CatalogName", restriction);
      if ( !notMatched )
      {
        result = schema.GetCatalogName();

      }
      else
      {
        notMatched = !StringUtil.ContainsItem("SchemaName", restriction);
        if ( !notMatched )
        {
          result = schema.GetSchemaName();

        }
        else
        {
          result = "";
        }
      }
      return result;
    }
  }
}
