/*
 * An indexed list of procedure parameters, readable by position or by parameter name. Comparison
 * follows a sort mode set through SetSortMode: by parameter name, or by procedure name and then
 * ordinal. FindParameterIndexByProcedure scans in order for the first matching parameter and
 * otherwise returns -1. The restriction, key and throw overrides serve the base IndexedList.
 */
using System;

namespace Archiving
{
	internal class ParameterCollection2 : IndexedList<ParameterInfo2>
	{
    /// <summary>
    /// Sort mode values for SetSortMode. Any value other than SortByProcedureOrdinal makes
    /// comparisons use the parameter name.
    /// </summary>
    public static readonly int SortByName = 1;
    public static readonly int SortByProcedureOrdinal = 2;

    /// <summary>
    /// Starts at SortByName and is read by CompareParameters on every call.
    /// </summary>
    private int sortMode = ParameterCollection2.SortByName;

    public ParameterCollection2 ( ) : base(new ParameterInfo2[0])
    {
    }

    public ParameterCollection2 ( ParameterInfo2[] parameters ) : base(parameters)
    {
    }

    /// <summary>
    /// This getter and those below each read one ParameterInfo2 member of the parameter at the
    /// given position.
    /// </summary>
    public ParameterInfo2 GetParameter ( int index )
    {
      ParameterInfo2 parameter = GetItem(index);
      return parameter;
    }

    public string GetDataType ( int index )
    {
      string value = GetItem(index).GetDataType();
      return value;
    }

    public string GetCatalogName ( int index )
    {
      string value = GetItem(index).GetCatalogName();
      return value;
    }

    public string GetSchemaName ( int index )
    {
      string value = GetItem(index).GetSchemaName();
      return value;
    }

    public string GetProcedureName ( int index )
    {
      string value = GetItem(index).GetProcedureName();
      return value;
    }

    public string GetParameterName ( int index )
    {
      string value = GetItem(index).GetParameterName();
      return value;
    }

    public int GetSize ( int index )
    {
      int value = GetItem(index).GetSize();
      return value;
    }

    public int GetPrecision ( int index )
    {
      int value = GetItem(index).GetPrecision();
      return value;
    }

    public int GetDirection ( int index )
    {
      int value = GetItem(index).GetDirection();
      return value;
    }

    public int GetOrdinal ( int index )
    {
      int value = GetItem(index).GetOrdinal();
      return value;
    }

    public int GetScale ( int index )
    {
      int value = GetItem(index).GetScale();
      return value;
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
    /// Ignores symbolic_name and returns all attribute names of the parameter.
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
    /// In procedure-ordinal mode, compares procedure names and, on a tie, subtracts the ordinals.
    /// Ordinals 3 and 1 give 2, which places the first parameter after the second. In any other
    /// mode only the parameter names are compared. Null sorts before non-null, and two nulls are
    /// equal.
    /// </summary>
    public override int CompareParameters ( ParameterInfo2 left, ParameterInfo2 right )
    {
      int result;
      if ( left != null )
      {
        if ( right != null )
        {
          bool byProcedure = sortMode == ParameterCollection2.SortByProcedureOrdinal;
          if ( byProcedure )
          {
            int comparison = CompareNames(left.GetProcedureName(), right.GetProcedureName());
            bool same = comparison == 0;
            if ( same )
            {
              comparison = left.GetOrdinal() - right.GetOrdinal();

            }
            result = comparison;

          }
          else
          {
            result = CompareNames(left.GetParameterName(), right.GetParameterName());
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
    /// Maps a restriction name to a parameter member, with the first match winning in the order
    /// CatalogName, SchemaName, ProcedureName, ColumnName, Direction. An unrecognised restriction
    /// falls back to the procedure name.
    /// </summary>
    protected internal override string GetRestrictionValue ( ParameterInfo2 parameter, string restriction )
    {
      string result;
      bool notMatched = !StringUtil.ContainsItem("CatalogName", restriction);
      if ( !notMatched )
      {
        result = parameter.GetCatalogName();

      }
      else
      {
        notMatched = !StringUtil.ContainsItem("SchemaName", restriction);
        if ( !notMatched )
        {
          result = parameter.GetSchemaName();

        }
        else
        {
          notMatched = !StringUtil.ContainsItem("ProcedureName", restriction);
          if ( !notMatched )
          {
            result = parameter.GetProcedureName();

          }
          else
          {
            notMatched = !StringUtil.ContainsItem("ColumnName", restriction);
            if ( !notMatched )
            {
              result = parameter.GetParameterName();

            }
            else
            {
              notMatched = !StringUtil.ContainsItem("Direction", restriction);
              if ( !notMatched )
              {
                // Direction is an int, and string.Concat turns it into its decimal text; for
                // example, 2 becomes "2".
                result = string.Concat(parameter.GetDirection());

              }
              else
              {
                result = parameter.GetProcedureName();
              }
            }
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Searches across all procedures by passing a null procedure name.
    /// </summary>
    public int FindParameterIndex ( string parameterName )
    {
      int index = this.FindParameterIndexByProcedure(null, parameterName);
      return index;
    }

    /// <summary>
    /// A blank procedureName lets parameters of every procedure through. A null parameterName
    /// matches nothing, so the result is then -1. Any exception during the scan also ends it with
    /// -1.
    /// </summary>
    public int FindParameterIndexByProcedure ( string procedureName, string parameterName )
    {
      int result;
      try
      {
        for ( int i = 0; i < this.GetCount(); i++ )
        {
          ParameterInfo2 parameter = GetItem(i);
          bool hasProcedure = !StringUtil.IsBlank(procedureName);
          if ( hasProcedure )
          {
            bool sameProcedure = StringHelper.AreEqual(procedureName, parameter.GetProcedureName());
            if ( !sameProcedure )
            {
              continue;
            }
          }
          bool found = !( parameterName == null || !StringHelper.AreEqual(parameterName, parameter.GetParameterName()) );
          if ( found )
          {
            result = i;
            return result;
          }
        }
      }
      catch (Exception) { }
      result = -1;
      return result;
    }

    public ParameterInfo2[] GetAllParameters ( )
    {
      ParameterInfo2[] parameters = base.Items.ToArray();
      return parameters;
    }

		/// <summary>
		/// Only changes how later comparisons order parameters; the current items are not reordered
		/// here.
		/// </summary>
		public void SetSortMode ( int mode )
    {
      this.sortMode = mode;
    }

    /// <summary>
    /// Supplies the parameter name as the item key for the base list.
    /// </summary>
    protected internal override string GetParameterKey ( ParameterInfo2 parameter )
    {
      string result = parameter.GetParameterName();
      return result;
    }

    /// <summary>
    /// Always throws. When parameters exist, the message names the procedure of the first one.
    /// </summary>
    protected internal override void ThrowInvalidParameterIndex ( int index )
    {
      bool empty = this.GetCount() <= 0;
      if ( !empty )
      {
        throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid parameter index [{0}] for procedure '{1}'.", new object[]
        {
          index,
          this.GetProcedureName(0)
        });
      }
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid parameter index [{0}].", new object[]
      {
        index
      });
    }

    /// <summary>
    /// Same pattern as ThrowInvalidParameterIndex, for an unknown parameter name.
    /// </summary>
    protected internal override void ThrowInvalidParameterName ( string name )
    {
      bool empty = this.GetCount() <= 0;
      if ( !empty )
      {
        throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid parameter name '{0}' for procedure '{1}'", new object[]
        {
          name,
          this.GetProcedureName(0)
        });
      }
      throw ErrorFactory3.Create(ErrorCode.InvalidArgument, "Invalid parameter name '{0}'.", new object[]
      {
        name
      });
    }
  }
}
