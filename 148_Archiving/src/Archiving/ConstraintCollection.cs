/*
 * An indexed list of TableSchema items that supplies the ordering, restriction lookup and key
 * hooks of the base IndexedList. GetConstraintKey returns null for every item, so no item carries
 * a key of its own.
 */
namespace Archiving
{
	internal class ConstraintCollection : IndexedList<TableSchema>
	{

    public ConstraintCollection ( ) : base(new TableSchema[0])
    {
    }

    /// <summary>
    /// Returns the current items as an array taken from the base Items list.
    /// </summary>
    public TableSchema[] GetAllConstraints ( )
    {
      TableSchema[] constraints = Items.ToArray();
      return constraints;
    }

    /// <summary>
    /// Orders by GetSchemaName(), then GetTableName(), then GetViewName(), then GetRemarks(),
    /// falling through only on ties. Null items sort first, and two nulls are equal.
    /// </summary>
    public override int CompareConstraints ( TableSchema left, TableSchema right )
    {
      int result;
      if ( left != null )
      {
        if ( right != null )
        {
          int comparison = CompareNames(left.GetSchemaName(), right.GetSchemaName());
          bool differs = comparison != 0;
          if ( differs )
          {
            result = comparison;

          }
          else
          {
            comparison = CompareNames(left.GetTableName(), right.GetTableName());
            differs = comparison != 0;
            if ( differs )
            {
              result = comparison;

            }
            else
            {
              comparison = CompareNames(left.GetViewName(), right.GetViewName());
              differs = comparison != 0;
              if ( differs )
              {
                result = comparison;

              }
              else
              {
                result = CompareNames(left.GetRemarks(), right.GetRemarks());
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
    /// Maps restriction names to TableSchema members, with the first match in this order winning:
    /// CatalogName to GetSchemaName(), SchemaName to GetTableName(), TableName to GetViewName(),
    /// and ColumnName to GetRemarks(). Any other restriction returns GetViewName().
    /// </summary>
    protected internal override string GetConstraintValue ( TableSchema constraint, string restriction )
    {
      string result;
      bool notMatched = !StringUtil.ContainsItem("CatalogName", restriction);
      if ( !notMatched )
      {
        result = constraint.GetSchemaName();

      }
      else
      {
        notMatched = !StringUtil.ContainsItem("SchemaName", restriction);
        if ( !notMatched )
        {
          result = constraint.GetTableName();

        }
        else
        {
          notMatched = !StringUtil.ContainsItem("TableName", restriction);
          if ( !notMatched )
          {
            result = constraint.GetViewName();

          }
          else
          {
            notMatched = !StringUtil.ContainsItem("ColumnName", restriction);
            if ( !notMatched )
            {
              result = constraint.GetRemarks();
            }
            else
            {
              result = constraint.GetViewName();
            }
          }
        }
      }
      return result;
    }

    protected internal override string GetConstraintKey ( TableSchema constraint )
    {
      string result = null;
      return result;
    }
  }
}
