/*
 * Reads schema metadata for the COF contract from the system.schema_* tables whose column rows
 * carry a type field. Tables come from schema_columnfamilies, columns from schema_columns, and
 * functions and their parameters from schema_functions. Table and column rows are read by column
 * name through reader.O rather than by position. Views, user types, column definitions and the
 * table-name list come back empty.
 */
namespace rcp240Y
{
  using System;

  internal sealed class COe : COF
  {
    private static readonly string TablesQuery = "SELECT columnfamily_name FROM system.schema_columnfamilies WHERE keyspace_name='{0}'";
    private static readonly string ColumnsQuery = "SELECT column_name, type, validator, columnfamily_name FROM system.schema_columns WHERE keyspace_name='{0}' AND columnfamily_name = '{1}'";
    private static readonly string FunctionsQuery = "SELECT function_name FROM system.schema_functions WHERE keyspace_name='{0}'";
    private static readonly string FunctionParametersQuery = "SELECT function_name, argument_types, argument_names, body, called_on_null_input, return_type FROM system.schema_functions WHERE keyspace_name='{0}' AND function_name='{1}'";

    public COe(CXb connection, string catalog, string keyspace) : base(connection, catalog, keyspace)
    {
      
    }

    public override GFK[] Ns()
    {
      KJR tables = new KJR();
      string query = TablesQuery;
      string sql = HG.uz(query, new string[]
      {
        COH.EscapeLiteral(dfn)
      });
      Cqi reader = new Cqi(U, sql, false);
      checked
      {
        while (reader.lN())
        {
          string name = reader.O("columnfamily_name").ToString();
          GFK table = new GFK(this.E, dfn, name, "TABLE", null, null, false, null);
          tables.L(table);
        }
        GFK[] result = tables.E();
        return result;
      }
    }

    /// <summary>
    /// No views are read from these tables.
    /// </summary>
    public override GFK[] NZ()
    {
      GFK[] views = new GFK[]
      {
      };
      return views;
    }

    /// <summary>
    /// The type column decides keys. COF.dfl marks a key column, which is not nullable. COF.dfm
    /// adds only the clustering property and leaves the column nullable and not a key. Rows for
    /// other tables, rows without a name and rows with an "empty" validator are skipped and take no
    /// number; numbering starts from columns.X().
    /// </summary>
    public override GGw[] yy(string table)
    {
      ya columns = new ya();
      if (!U.a().P)
      {
        table = HG.UD(table);
      }
      string keyspace = dfn;
      string sql = HG.uz(ColumnsQuery, new string[]
      {
        COH.EscapeLiteral(keyspace),
        COH.EscapeLiteral(table)
      });
      Cqi reader = new Cqi(U, sql, false);
      checked
      {
        int index = columns.X();
        while (reader.lN())
        {
          string rowTable = reader.O("columnfamily_name").ToString();
          if (HG.FG(table, rowTable))
          {
            string columnName = HG.Fs((string)reader.O("column_name"), "");
            if (!HG.WU(columnName))
            {
              string kind = (reader.O("type") != null) ? reader.O("type").ToString() : null;
              bool isKey = false;
              bool isClustering = false;
              if (COF.dfl.Equals(kind))
              {
                isKey = true;
              }
              else
              {
                if (COF.dfm.Equals(kind))
                {
                  isClustering = true;
                }
              }
              string validator = reader.O("validator").ToString();
              if (!HG.FG("empty", validator))
              {
                int cqlType = COF.T(validator);
                string systemType = COq.L(cqlType);
                int dataType = COq.I(cqlType);
                // Code 14 becomes data type 16 when U.a().dev is set, sized from U.a().dep. Data
                // type 7 overrides precision and size with deq and scale with der.
                if (cqlType == 14 && U.a().dev)
                {
                  dataType = 16;
                }
                bool nullable = isKey != true;
                Ksi typeSize = this.x.F(dataType, (dataType != 16) ? -1 : U.a().dep, -1, -1);
                int size = typeSize.n;
                int precision = typeSize.byy;
                int scale = typeSize.L;
                if (dataType == 7)
                {
                  precision = U.a().deq;
                  size = U.a().deq;
                  scale = U.a().der;
                }
                // COF.m is stored under its own name as the clustering flag; SystemDataType and
                // the raw validator under COF.v are always set.
                Cba properties = new Cba();
                if (isClustering) properties.d(COF.m, COF.m);
                properties.d("SystemDataType", systemType);
                properties.d(COF.v, validator);
                GGw column = new GGw(index++, E, dfn, table, table, columnName, columnName, dataType, size, precision, scale, false,
	                false, false, nullable, false, isKey, false, null, null, properties);
                columns.L(column);
              }
            }
          }
        }
        reader.lt();
        GGw[] result = columns.S();
        return result;
      }
    }

    /// <summary>
    /// Each row's function_name becomes a GCy with no further details.
    /// </summary>
    public override GCy[] tx()
    {
      Kby functions = new Kby();
      string query = FunctionsQuery;
      string sql = HG.uz(query, new string[]
      {
        COH.EscapeLiteral(dfn)
      });
      Cqi reader = new Cqi(U, sql, false);
      checked
      {
        while (reader.lN())
        {
          string name = (string)reader.yi(0);
          GCy function = new GCy(this.E, dfn, name, null, null, null);
          functions.L(function);
        }
        GCy[] result = functions.mB();
        return result;
      }
    }

    /// <summary>
    /// The query filters on both the keyspace and the function name; every overload of that function
    /// is returned.
    /// </summary>
    public override GCu[] yN(string function)
    {
      // Per row, each argument name with a type at the same position becomes a parameter numbered
      // from 0 and marked COF.g. The return type then becomes a RETURN_VALUE entry at -1, marked
      // COF.F, that carries the body.
      Kbz parameters = new Kbz();
      string query = FunctionParametersQuery;
      string sql = HG.uz(query, new string[]
      {
        COH.EscapeLiteral(dfn),
        COH.EscapeLiteral(function)
      });
      Cqi reader = new Cqi(U, sql, false);
      checked
      {
        while (reader.lN())
        {
          string functionName = (string)reader.yi(0);
          object[] argumentTypes = (object[])reader.yi(1);
          object[] argumentNames = (object[])reader.yi(2);
          string body = (string)reader.yi(3);
          bool calledOnNullInput = (bool)reader.yi(4);
          string returnType = (string)reader.yi(5);
          int p = 0;
          while (p < argumentNames.Length)
          {
            if (argumentTypes.Length > p)
            {
              GCu parameter = this.O(p, functionName, argumentTypes[p].ToString(), argumentNames[p].ToString(), COF.g, null, calledOnNullInput);
              parameters.L(parameter);
            }
            p++;
          }
          parameters.L(this.O(-1, functionName, returnType, "RETURN_VALUE", COF.F, body, false));
        }
        GCu[] result = parameters.a();
        return result;
      }
    }

    /// <summary>
    /// This reader offers no user types, column definitions or table-name list, so the methods from
    /// here on return empty arrays.
    /// </summary>
    public override UserType[] tD()
    {
      UserType[] types = new UserType[]{};
      return types;
    }

    public override ColumnDefinition[] yt(string table)
    {
      ColumnDefinition[] columns = new ColumnDefinition[]{};
      return columns;
    }

    public override string[] tp()
    {
      string[] tables = new string[]{};
      return tables;
    }
  }
}
