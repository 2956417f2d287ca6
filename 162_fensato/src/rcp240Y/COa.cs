/*
 * Reads schema metadata for the COF contract from the system_schema tables: tables and views with
 * their comments, columns with kind and position, user types, functions and their parameters. yy
 * builds its columns from the rows that yt returns instead of querying itself, and passes them to
 * V first. NZ reads from this.G when it is set and calls lt only on a Cqi it created. Each query
 * template wraps its values in quotes and receives them through EscapeLiteral.
 */
namespace rcp240Y
{
  using System;

  internal sealed class COa : COF
  {
    private static readonly string TablesQuery = "SELECT table_name, comment FROM system_schema.tables WHERE keyspace_name='{0}'";
    private static readonly string ViewsQuery = "SELECT view_name, comment FROM system_schema.views WHERE keyspace_name='{0}'";
    private static readonly string ColumnsQuery = "SELECT column_name, kind, type, table_name, position, keyspace_name FROM system_schema.columns WHERE keyspace_name='{0}' AND table_name = '{1}'";
    private static readonly string TypesQuery = "SELECT type_name, field_names, field_types FROM system_schema.types WHERE keyspace_name='{0}'";
    private static readonly string FunctionsQuery = "SELECT function_name FROM system_schema.functions WHERE keyspace_name='{0}'";
    private static readonly string FunctionParametersQuery = "SELECT function_name, argument_types, argument_names, body, called_on_null_input, return_type FROM system_schema.functions WHERE keyspace_name='{0}' and function_name='{1}'";

    public COa(CXb connection, string catalog, string keyspace) : base(connection, catalog, keyspace)
    {
      
    }

    /// <summary>
    /// Each table becomes a TABLE entry carrying the comment from the row's second column.
    /// </summary>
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
          string name = (string)reader.yi(0);
          string comment = (string)reader.yi(1);
          GFK table = new GFK(this.E, dfn, name, "TABLE", null, comment, false, null);
          tables.L(table);
        }
        GFK[] result = tables.E();
        return result;
      }
    }

    public override GFK[] NZ()
    {
      KJR views = new KJR();
      string query = ViewsQuery;
      string sql = HG.uz(query, new string[]
      {
        COH.EscapeLiteral(dfn)
      });
      CXX reader = null;
      if (this.G != null)
      {
        reader = this.G;
      } 
      else
      {
        reader = new Cqi(U, sql, false);
      }
      checked
      {
        while (reader.NJ())
        {
          string name = (string)reader.yi(0);
          string comment = (string)reader.yi(1);
          GFK view = new GFK(this.E, dfn, name, "VIEW", null, comment, false, null);
          views.L(view);
        }
        if (reader != this.G)
        {
          ((Cqi)reader).lt();
        }
        GFK[] result = views.E();
        return result;
      }
    }

    /// <summary>
    /// Column numbers come from each row's position in the yt array, so a row skipped for an empty
    /// name or an "empty" type leaves a gap. A kind of COF.dfl marks a key column; COF.dfm marks a
    /// clustering column that is also a key. Key columns are never nullable.
    /// </summary>
    public override GGw[] yy(string table)
    {
      ya columns = new ya();
      checked
      {
        ColumnDefinition[] columnRows = this.yt(table);
        if (columnRows != null && columnRows.Length != 0)
        {
          this.V(columnRows);
          for (int i = 0; i < columnRows.Length; i++)
          {
            string columnName = columnRows[i].o;
            if (!HG.WU(columnName))
            {
              string kind = columnRows[i].d;
              bool isKey = false;
              bool isClustering = false;
              bool isFlaggedType = false;
              if (COF.dfl.Equals(kind))
              {
                isKey = true;
              }
              else
              {
                if (COF.dfm.Equals(kind))
                {
                  isClustering = true;
                  isKey = true;
                }
              }
              string cqlTypeName = columnRows[i].H;
              if (!HG.FG("empty", cqlTypeName))
              {
                // A type text equal to COF.i adds a COF.X property naming itself, alongside the
                // COF.m clustering flag.
                if (COF.i.Equals(cqlTypeName))
                {
                  isFlaggedType = true;
                }
                int cqlType = COF.T(cqlTypeName);
                string systemType = COq.L(cqlType);
                int dataType = COq.I(cqlType);
                // Same type adjustments as the other schema readers: code 14 becomes 16 when
                // U.a().dev is set, sized from U.a().dep. Type 7 takes precision and size from deq
                // and scale from der.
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
                Cba properties = new Cba();
                if (isClustering)
                {
                  properties.d(COF.m, COF.m);
                }
                if (isFlaggedType)
                {
                  properties.d(COF.X, COF.X);
                }
                properties.d("SystemDataType", systemType);
                properties.d(COF.v, cqlTypeName);
                GGw column = new GCw(i, this.E, dfn, table, table, columnName, columnName, dataType, 0, size, precision, scale, false, false, false, nullable, false, isKey, false, null, null, GCb.L(null, properties));
                columns.L(column);
              }
            }
          }
          GGw[] result = columns.S();
          return result;
        }
        // When yt gives no rows, the result is an empty array, not null.
        GGw[] empty = new GGw[]{};
        return empty;
      }
    }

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
    /// Each row gives one parameter per argument name that has a type at the same position, with
    /// position r and marked COF.g. A RETURN_VALUE entry at position -1, marked COF.F and carrying
    /// the body, follows. Two names with one type therefore give the first argument and the return
    /// value. Each further row for the same name adds another such group.
    /// </summary>
    public override GCu[] yN(string function)
    {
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
          int r = 0;
          while (r < argumentNames.Length)
          {
            if (argumentTypes.Length > r)
            {
              GCu parameter = this.O(r, functionName, argumentTypes[r].ToString(), argumentNames[r].ToString(), COF.g, null, calledOnNullInput);
              parameters.L(parameter);
            }
            r++;
          }
          parameters.L(this.O(-1, functionName, returnType, "RETURN_VALUE", COF.F, body, false));
        }
        GCu[] result = parameters.a();
        return result;
      }
    }

    /// <summary>
    /// Each user type keeps its row's field_names and field_types as object arrays.
    /// </summary>
    public override UserType[] tD()
    {
      string query = TypesQuery;
      string sql = HG.uz(query, new string[]
      {
        COH.EscapeLiteral(dfn)
      });
      Cqi reader = new Cqi(U, sql, false);
      KJV<UserType> types = new KJV<UserType>();
      while (reader.NJ())
      {
        UserType type = new UserType();
        type.E = (string)reader.yi(0);
        type.R = (object[])reader.yi(1);
        type.O = (object[])reader.yi(2);
        types.Add(type);
      }
      reader.lt();
      UserType[] result = types.d();
      return result;
    }

    /// <summary>
    /// Reads the column rows that yy works from. The position column is cast straight to int;
    /// table_name and keyspace_name are selected but not stored.
    /// </summary>
    public override ColumnDefinition[] yt(string table)
    {
      checked
      {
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
        KJV<ColumnDefinition> columns = new KJV<ColumnDefinition>();
        while (reader.NJ())
        {
          ColumnDefinition column = new ColumnDefinition();
          column.o = (string)reader.yi(0);
          column.d = (string)reader.yi(1);
          column.H = (string)reader.yi(2);
          column.e = (int)reader.yi(4);
          columns.Add(column);
        }
        reader.lt();
        ColumnDefinition[] result = columns.j(typeof(ColumnDefinition));
        return result;
      }    
    }

    /// <summary>
    /// Returns only table names, from the same query Ns uses; comments are not read.
    /// </summary>
    public override string[] tp()
    {
      KJV<string> tables = new KJV<string>();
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
          string name = (string)reader.yi(0);
          tables.Add(name);
        }
        string[] result = tables.j(typeof(string));
        return result;
      }
    }
  }
}
