/*
 * An indexed list of ProcedureInfo items, with getters by position and attribute lookups by
 * position or name. It also supplies the ordering, restriction, key, filter and error hooks of
 * IndexedList. Procedures are ordered by catalog, schema and name and keyed by procedure name.
 * Filter type 1001 keeps only procedures that are not system objects.
 */
namespace Archiving
{
	internal class ProcedureCollection : IndexedList<ProcedureInfo>
	{

    public ProcedureCollection ( ProcedureInfo[] procedures ) : base(procedures)
    {
    }

    public ProcedureCollection ( ) : base(new ProcedureInfo[0])
    {
    }

    /// <summary>
    /// This getter and the next two each read one name of the procedure at the given position.
    /// </summary>
    public string GetCatalogName ( int index )
    {
      string name = GetItem(index).GetCatalogName();
      return name;
    }

    public string GetSchemaName ( int index )
    {
      string name = GetItem(index).GetSchemaName();
      return name;
    }

    public string GetProcedureName ( int index )
    {
      string name = GetItem(index).GetProcedureName();
      return name;
    }

    public ProcedureInfo[] GetAllProcedures ( )
    {
      ProcedureInfo[] procedures = Items.ToArray();
      return procedures;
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
    /// Ignores symbolic_name and returns all attribute names of the procedure.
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
    /// Restriction names are tried in the order CatalogName, SchemaName, ProcedureName,
    /// ProcedureType. The first one StringUtil.ContainsItem finds selects the member, and any other
    /// restriction yields the procedure name.
    /// </summary>
    protected internal override string GetRestrictionValue ( ProcedureInfo procedure, string restriction )
    {
      string result;
      bool notMatched = !StringUtil.ContainsItem("CatalogName", restriction);
      if ( !notMatched )
      {
        result = procedure.GetCatalogName();

      }
      else
      {
        notMatched = !StringUtil.ContainsItem("SchemaName", restriction);
        if ( !notMatched )
        {
          result = procedure.GetSchemaName();

        }
        else
        {
          notMatched = !StringUtil.ContainsItem("ProcedureName", restriction);
          if ( !notMatched )
          {
            result = procedure.GetProcedureName();

          }
          else
          {
            notMatched = !StringUtil.ContainsItem("ProcedureType", restriction);
            if ( !notMatched )
            {
              result = procedure.GetProcedureType();

            }
            else
            {
              result = procedure.GetProcedureName();
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Compares catalog names, then schema names, then procedure names, moving on only on ties.
    /// Example: two procedures in the same catalog and schema are ordered by procedure name alone.
    /// Null sorts before non-null, and two nulls are equal.
    /// </summary>
    public override int CompareProcedures ( ProcedureInfo left, ProcedureInfo right )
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
              result = CompareNames(left.GetProcedureName(), right.GetProcedureName());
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
    /// The procedure name alone is the key, so same-named procedures in different schemas share a
    /// key.
    /// </summary>
    protected internal override string GetProcedureKey ( ProcedureInfo procedure )
    {
      string result = procedure.GetProcedureName();
      return result;
    }

    /// <summary>
    /// Both throw methods always throw an InvalidArgument error that shows only the bad index or
    /// name.
    /// </summary>
    protected internal override void ThrowInvalidProcedureIndex ( int index )
    {
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid procedure index [{0}].", new object[]
      {
        index
      });
    }

    protected internal override void ThrowInvalidProcedureName ( string name )
    {
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid procedure name '{0}'", new object[]
      {
        name
      });
    }

    /// <summary>
    /// Filter type 1001 rejects system objects; every other type is decided by the base
    /// implementation.
    /// </summary>
    protected internal override bool MatchesFilter ( ProcedureInfo procedure, int filterType, string value, string restriction )
    {
      bool result;
      bool isType = filterType == 1001;
      if ( isType )
      {
        result = !procedure.IsSystemObject();

      }
      else
      {
        result = base.MatchesFilter(procedure, filterType, value, restriction);
      }
      return result;
    }
  }
}
