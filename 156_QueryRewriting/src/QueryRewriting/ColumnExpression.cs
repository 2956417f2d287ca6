using System;

namespace QueryRewriting {
  internal class ColumnExpression : Si {
    /// <summary>
    /// The database column.
    /// </summary>
    protected internal readonly Expression2 columnRef;

    /// <summary>
    /// Stores the index of the column in the ResultSet.
    /// </summary>
    private int columnIndex;

    /// <summary>
    /// Stores the TypeDescriptor object representing the table column type.
    /// </summary>
    protected internal TypeDescriptor cachedType;

    /// <summary>
    /// The cached name in lowercase.
    /// </summary>
    private String lowerName;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="column">Represents the table column.</param>
    public ColumnExpression(Expression2 column) {
      this.columnRef=column;
      // -1 means the index has not been looked up yet; FindIndex sets it on first use.
      this.columnIndex=-1;
    }

    /// <summary>
    /// Returns the value of the column for the current row.
    /// </summary>
    /// <param name="context">Cache. A new instance should be created for
    /// every select statement.</param>
    /// <param name="row">The ResultSet to read the specific row from.</param>
    public override object Evaluate(ContextBase context,IItemCollection row) {
      object value;

      // The index is resolved against the first row's columns and then reused for every later row.
      value=row.GetItemAt(FindIndex(row.GetAllItems()));

      return value;
    }

    /// <summary>
    /// Returns the type of the column.
    /// </summary>
    public override TypeDescriptor ResolveType(ContextBase context) {
      ColumnInfo2 column;
      bool isUnsigned;
      int typeCode,widenedTypeCode;
      MetadataReaderBase reader;
      IConnectionHost host;
      TypeDescriptor type;

      if (this.cachedType==null) {
        column=context.FindFunction(this.columnRef);
        if (column==null)
          throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError, "The column '{0}' was not found.", new object[] { this.columnRef.A() ? this.columnRef.F() : this.columnRef.t() });

        // A column with no IsUnsigned flag is treated as signed.
        isUnsigned=StringUtil2.uN(column.ResolveText("IsUnsigned"),false);

        if (isUnsigned) {
          typeCode=column.m();
          // An unsigned column whose type widens to another code reports the wider type. Example:
          // an unsigned value that would overflow its signed type is reported with the larger
          // code.
          widenedTypeCode=global::TypeMapper.D(typeCode);
          if (widenedTypeCode!=typeCode) {
            reader=SP.W;
            host=context.GetHost();
            if (host is Connection) {
              reader=((Connection)host).GetConnectionCache();
            }
            // The widened type is returned without being cached, so it is looked up again on every
            // call.
            type=reader.QueryRowsByIndex(widenedTypeCode,-1,-1,-1);
            return type;
          }
        }

        // Only the plain column type is cached.
        cachedType=new TypeDescriptor(column.m(),column.l(),column.H(),column.U());
      }

      return this.cachedType;
    }

    /// <summary>
    /// Returns the name of the column in lowercase.
    /// </summary>
    public String NormalizedName() {
      if (this.lowerName==null) this.lowerName=this.columnRef.F().ToLower();
      return this.lowerName;
    }

    /// <summary>
    /// Returns the index of the column in the ResultSet.
    /// </summary>
    /// <param name="columns">The ResultSet columns.</param>
    private int FindIndex(ColumnInfo2[] columns) {
      SelectQuery query;
      String columnName;
      int index;
      ColumnInfo2 column;
      String alias;

      if (columnIndex==-1) {
        if (columns!=null) {
          query=this.columnRef.TB();
          columnName=this.columnRef.t();
          for (index=0;index < columns.Length;++index) {
            column=columns[index];

            // When the column reference has a table alias, columns from other tables are skipped;
            // columns without a table name always remain candidates.
            if (query!=null && (alias=query.GetAlias())!=null && column.GetTypeName()!=null && !StringUtil2.uQ(alias,column.GetTypeName()))
              continue;
            // Names are matched with StringUtil2.uQ, and the first match wins.
            if (StringUtil2.uQ(columnName,column.GetDisplayName())) {
              columnIndex=index;
              break;
            }
          }
        }

        // A missing column throws on every call, because the index stays at -1.
        if (columnIndex==-1) {
          throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.QueryError, "Unable to find the '{0}' column in the ResultSet.", new object[] { this.columnRef.A() ? this.columnRef.t() : this.columnRef.F() });
        }
      }
      return columnIndex;
    }
  }
}
