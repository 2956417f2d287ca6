using System;
using System.Data;

namespace rvp220H
{
  internal class SKl : Shu
  {
    /// <summary>
    /// Stays null until the first ha call, then holds the first character of duy.cO(), or "" if
    /// that is blank. Later changes to that source are not picked up.
    /// </summary>
    private string parameterPrefix = null;

    public SKl(Sgu settings) : base(settings)
    {
    }

    /// <summary>
    /// Creates the SYa only on the first call and keeps it in the inherited field i, so every later
    /// call returns that same instance with any changes made to it.
    /// </summary>
    public override SYa NU()
    {
      SYa result;
      bool flag = this.i == null;
      if (flag)
      {
        this.i = new SYa();
        this.i.t = false;
        this.i.N = new string[]
        {
          "data source"
        };
        this.i.w = true;
        this.i.I = true;
      }
      result = this.i;
      return result;
    }

    /// <summary>
    /// Does not query the connection: the single catalog name matches the one cR gives for every
    /// row and the one cc accepts.
    /// </summary>
    public override CSS[] aE()
    {
      this.ME();
      this.C("Invoking getCatalogs()", Shu.dtz);
      this.C("Single Catalog:EvdeFen", Shu.dtz);
      CSS[] result;
      CSS[] catalogs = new CSS[]
      {
        new CSS("EvdeFen", null)
      };
      result = catalogs;
      return result;
    }

    public override System.Data.Common.DbCommand LL(etK table, CSe[] columns, int[] columnIndexes, out System.Data.DataTable parameterTable)
    {
      eYj dialect = this.dux;
      ICu columnList = new ICu();
      ICu valueList = new ICu();
      for (int i = 0; i < columnIndexes.Length; i++)
      {
        bool flag = columnIndexes[i] != -1;
        if (flag)
        {
          CSe column = columns[columnIndexes[i]];
          // A comma goes before each item after the first, and both lists grow together, so the
          // column and value lists always have the same count.
          if (columnList.A() > 0)
          {
            columnList.sw(",");
            valueList.sw(",");
          }
          columnList.sw(dialect.l(column.x()));
          valueList.sw(new euI("@p" + (i + 1)).e(dialect));
        }
      }
      // REPLACE INTO deletes any row that conflicts on a unique key and inserts the new one in its
      // place.
      string str = this.hN(table);
      string text =
          string.Concat(
            new string[]
            { "REPLACE INTO ", str, " (", columnList.ToString(), ") VALUES (", valueList.ToString(), ")"
            }
          );
      eYj parameterDialect = this.Nw();
      System.Data.Common.DbCommand dbCommand = this.MP().CreateCommand();
      dbCommand.CommandText = text;
      // UpdateRowSource.None stops the command's results from being written back into the source
      // row when an adapter runs it.
      dbCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;
      // Gets one object-typed column per added parameter, in parameter order, so the value arrays
      // passed to Uj must follow that order.
      parameterTable = new System.Data.DataTable();
      // This loop bounds i by columnIndexes.Length, as the first loop does. An entry of -1 skips
      // that position in both loops.
      for (int i = 0; i < columnIndexes.Length; i++)
      {
        bool flag = columnIndexes[i] != -1;
        if (flag)
        {
          CSe column = columns[columnIndexes[i]];
          System.Data.Common.DbParameter dbParameter = dbCommand.CreateParameter();
          dbParameter.SourceColumn = column.x();
          dbParameter.ParameterName = new euI("@p" + (i + 1)).e(parameterDialect);
          dbCommand.Parameters.Add(dbParameter);
          parameterTable.Columns.Add(new System.Data.DataColumn(column.x(), typeof(object)));
        }
      }
      System.Data.Common.DbCommand result = dbCommand;
      return result;
    }

    public override void Uj(System.Data.DataTable table, object[] values)
    {
      // values fill the row positionally, matching the columns that LL added to the table.
      table.Rows.Add(values);
    }

    public override Cee[] cc(string catalog)
    {
      this.ME();
      this.C(ShP.by("Invoking getSchemas({0})", new string[]
      {
        catalog
      }), Shu.dtz);
      // A null catalog, or the single catalog "EvdeFen", gives the one schema. Any other catalog
      // gives an empty array.
      bool flag = catalog == null || ShP.yW(catalog, "EvdeFen");
      Cee[] result;
      if (flag)
      {
        this.C(ShP.by("Single Schema. Catalog:{0}, Schema:{1}", new string[]
        {
          "EvdeFen",
          this.Na()
        }), Shu.dtz);
        // The schema name comes from Na(), which is the same value that cj reports for every
        // metadata row.
        Cee[] schemas = new Cee[]
        {
            new Cee("EvdeFen", this.Na(), null)
        };
        result = schemas;
      }
      else
      {
        result = new Cee[0];
      }
      return result;
    }

    protected internal override Ceb[] UU(string catalog, string schema, bool tables)
    {
      this.ME();
      this.C(ShP.by("Invoking getTables({0}, {1})", new string[]
      {
        catalog,
        schema
      }), Shu.dtz);
      System.Data.Common.DbConnection dbConnection = this.duz;
      // tables picks the "Tables" or "Views" collection. The one-element restriction array holds a
      // null, which leaves that restriction open.
      string collectionName = tables ? "Tables" : "Views";
      SYg schemaRows = new SYg(dbConnection.GetSchema(collectionName, new string[1]));
      Ceb[] result = this.S(schemaRows, catalog, schema, tables);
      return result;
    }

    public override CSe[] LO(string catalog, string schema, string table)
    {
      this.ME();
      this.C(ShP.by("Invoking getColumns({0}, {1}, {2})", new string[]
      {
        catalog,
        schema,
        table
      }), Shu.dtz);
      System.Data.Common.DbConnection dbConnection = this.duz;
      string collectionName = "Columns";
      string[] array = new string[1];
      // The first restriction is the table name as formatted by hN, so only that table's column
      // rows are returned.
      array[0] = this.hN(new etK(table));
      SYg schemaRows = new SYg(dbConnection.GetSchema(collectionName, array));
      CSe[] result = this.F(schemaRows, new eKe<string>(), catalog, schema, table);
      return result;
    }

    public override CSW[] LM(string catalog, string schema, string table)
    {
      this.ME();
      this.C(
        ShP.by("Invoking GetPrimaryKeys({0}, {1}, {2})",
        new string[]
        {
      catalog,
      schema,
      table
        }), Shu.dtz
      );
      // Only the table name is passed on; catalog and schema are used just for logging. The same
      // holds for id below.
      CSW[] result = this.io(table);
      return result;
    }

    public override CSM[] id(string catalog, string schema, string table, int keyKind)
    {
      this.ME();
      this.C(
        ShP.by("Invoking GetForeignKeys({0}, {1}, {2})",
        new string[]
        {
      catalog,
      schema,
      table
        }), Shu.dtz
      );
      CSM[] result = this.Qn(table, keyKind);
      return result;
    }
    public override CeI[] LB(string catalog, string schema, string procedure)
    {
      this.ME();
      this.C(
        ShP.by("Invoking getProcedures({0}, {1})",
        new string[]
        {
      catalog,
      schema
        }), Shu.dtz
        );
      // No procedures are listed for this provider; the request is only logged, and Ld likewise
      // returns no parameters.
      CeI[] result = new CeI[0];
      return result;
    }
    public override CeP[] Ld(string catalog, string schema, string procedure)
    {
      this.ME();
      this.C(
        ShP.by("Invoking getProcedureParameters({0}, {1}, {2})",
        new string[]
        {
      catalog,
      schema,
      procedure
        }), Shu.dtz
        );
      CeP[] result = new CeP[0];
      return result;
    }

    public override Can LQ(SdX statement, etK table, Cah changes)
    {
      Cah options = changes.A();
      // When options.y(1) holds, flags 32 and 16 are cleared and a warning is raised for each. For
      // example, s = 49 becomes 17 after & -33 and then 1 after & -17. The base class then sees
      // neither alteration.
      bool flag = options.y(1);
      if (flag)
      {
        flag = options.u(32);
        if (flag)
        {
          options.s &= -33;
          this.P(Shu.Y, "", "The column data type alteration is disabled.", null);
        }
        flag = options.u(16);
        if (flag)
        {
          options.s &= -17;
          this.P(Shu.Y, "", "The column size alteration is disabled.", null);
        }
      }
      Can result = base.LQ(statement, table, options);
      return result;
    }
    protected internal override void hv(bool reconnect)
    {
      base.hv(reconnect);
      // journal_mode OFF drops the rollback journal and synchronous OFF skips waiting for disk
      // flushes, which speeds up writes at the cost of durability after a crash.
      this.q(new CeX(new etC("PRAGMA journal_mode = OFF;", null, eub.All), 1), new Cel(), 0);
      this.q(new CeX(new etC("PRAGMA synchronous = OFF;", null, eub.All), 1), new Cel(), 0);
      // auto_vacuum only takes effect on a database that has no tables yet, or after a VACUUM.
      this.q(new CeX(new etC("PRAGMA auto_vacuum = 1;", null, eub.All), 1), new Cel(), 0);
      this.q(new CeX(new etC("PRAGMA count_changes = 0;", null, eub.All), 1), new Cel(), 0);
    }

    protected internal override string Na()
    {
      return "SQLite";
    }

    protected internal override ShW LR(string user, string password, Cdl<string, string> properties)
    {
      // user, password and properties are ignored; the connection type is resolved by its full
      // type name alone.
      return ShW.T("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
    }
    protected internal override SvZ NN()
    {
      return new SKl.Da(this, false, false);
    }
    protected internal override string cR(SYg row)
    {
      return "EvdeFen";
    }
    protected internal override string cj(SYg row)
    {
      return this.Na();
    }
    public static bool I(string name)
    {
      // A blank name gives false before either ShP.yK comparison runs.
      bool result = !ShP.wL(name)
                    && (ShP.yK(name, "sqlite")
                        || ShP.yK(name, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
      return result;
    }

    protected internal override string cE(Cdl<string, string> properties)
    {
      // "datasource" is consulted only when "database" is missing entirely. If database is "" and
      // datasource is "x.db", text is "" and the exception below is thrown.
      string text = properties.P("database");
      bool flag = text == null;
      if (flag)
      {
        text = properties.P("datasource");
      }
      flag = text != null && text.Length > 0;
      if (!flag)
      {
        throw new SFC("SQLite", "You must provide a value for the database to connect to.");
      }
      IeZ databaseFile = new IeZ(text);
      // The file must already exist, so this path never creates a new database file.
      flag = !databaseFile.F();
      if (flag)
      {
        throw new SFC("SQLite", string.Concat(
                                  new string[] { "The specified database could not be found: ", text, "." }
        )
        );
      }
      ICu builder = new ICu();
      // Produces a connection string of the form "Data Source=" followed by the given value, for
      // example "Data Source=x.db".
      builder.sw("Data Source=").sw(text);
      string result = builder.ToString();
      return result;
    }

    protected internal CSe[] F(
      SYg schemaRows, eKe<string> columnFilter, string catalog, string schema, string table)
    {
      eKe<CSe> columns = new eKe<CSe>();
      bool flag = schemaRows != null;
      if (flag)
      {
        // Each row gives one column. Only name, cid, notnull and pk are read from it; the type
        // code is fixed at 16 and the size at 4000, whatever type the column declares.
        while (schemaRows.T())
        {
          string catalogName = this.cR(schemaRows);
          string schemaName = this.cj(schemaRows);
          string columnName = schemaRows.F("name");
          int typeCode = 16;
          int columnSize = 4000;
          eKe<string> extendedProperties = new eKe<string>();
          extendedProperties.Add("SystemDataType");
          extendedProperties.Add(Shu.iK(typeCode));
          CSe column = new CSe(
            schemaRows.J("cid"),
            catalogName,
            schemaName,
            table,
            columnName,
            typeCode,
            0,
            columnSize,
            0,
            0,
            false,
            true,
            false,
            schemaRows.l("notnull"),
            false,
            schemaRows.l("pk"),
            false,
            null,
            null,
            extendedProperties
          );
          flag = column != null;
          if (flag)
          {
            this.C(ShP.by("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", new string[]
              {
                column.x(),
                column.P(),
                column.o().ToString()
              }), Shu.dtz
            );
            columns.Add(column);
          }
        }
        // The rows are closed after the loop. A null schemaRows skips this step and gives an empty
        // array.
        schemaRows.K();
      }
      this.C(
        "Success getColumns. columnCount:" + columns.Gs(), Shu.dtz);
      CSe[] result = columns.y(typeof(CSe));
      return result;
    }
    protected internal override System.Data.DbType cQ(System.Data.DbType dbType)
    {
      System.Data.DbType result;
      // Boolean parameters are sent as Int32, matching the 1/0 values that Lj produces. Every
      // other DbType passes through unchanged.
      switch (dbType)
      {
        case System.Data.DbType.Boolean:
          result = System.Data.DbType.Int32;
          return result;
        default:
          result = dbType;
          return result;
      }
    }
    protected internal override object Lj(object value, int typeCode, int size)
    {
      object result;
      // Checks run in order: null, then SFP, then typeCode 17, then typeCode 3 with a bool. For
      // example, true with typeCode 3 becomes 1, and true with typeCode 17 becomes "True".
      bool flag = value == null;
      if (flag)
      {
        result = null;
      }
      else
      {
        flag = value is SFP;
        if (flag)
        {
          result = Shu.Qw((SFP)value, this.due);
        }
        else
        {
          flag = typeCode == 17;
          if (flag)
          {
            result = value.ToString();
          }
          else
          {
            flag = (typeCode == 3) && (value is bool);
            if (flag)
            {
              result = ((bool)value) ? 1 : 0;
            }
            else
            {
              result = value;
            }
          }
        }
      }
      return result;
    }

    protected internal override object Uf(System.Data.IDataReader reader, int ordinal, int typeCode)
    {
      object result;
      // Only non-null values with typeCode 6 go through xN with due; nulls and every other code
      // use the base reader.
      bool flag = typeCode == 6 && !reader.IsDBNull(ordinal);
      if (flag)
      {
        result = xN(reader, ordinal, this.due);
      }
      else
      {
        result = base.Uf(reader, ordinal, typeCode);
      }
      return result;
    }
    protected internal override string ij(string column, string catalog, string schema, string table)
    {
      // The column text is inserted as given into both the MAX argument and the alias. Column id
      // and table t give "SELECT MAX(id) AS id FROM " followed by hN's form of t.
      string result = ShP.by("SELECT MAX({0}) AS {1} FROM {2}", new string[]
      {
        column,
        column,
        this.hN(new etK(catalog, schema, table))
      });
      return result;
    }

    protected internal override ShQ NY()
    {
      string text = this.dud.wL("Verbosity");
      int verbosity = Shu.v;
      if (!ShP.wL(text))
      {
        try
        {
          // If "Verbosity" cannot be parsed, the SFC is swallowed and the default Shu.v is kept.
          verbosity = ShP.yR(text, verbosity);
        }
        catch (SFC)
        {
        }
      }
      Svl logger = new Svl((Shu)this, this.dud.hN(), verbosity, 2);
      logger.u(false);
      return logger;
    }
    protected internal override string ha(string name)
    {
      bool flag = this.parameterPrefix == null;
      if (flag)
      {
        string text = this.duy.cO();
        flag = !ShP.wL(text);
        if (flag)
        {
          // Only the first character of duy.cO() is kept. ha("x") then returns that character
          // followed by x.
          this.parameterPrefix = text.Substring(0, 1);
        }
        else
        {
          this.parameterPrefix = "";
        }
      }
      string result = this.parameterPrefix + name;
      return result;
    }
    protected internal override eKe<CSQ> UZ(System.Data.IDataReader reader, eYK query)
    {
      System.Data.DataTable dataTable = reader.GetSchemaTable();
      int fieldCount = reader.FieldCount;
      eKe<CSQ> columns = new eKe<CSQ>();
      eYZ<eQI> selectItems = null;
      bool flag = query != null;
      if (flag)
      {
        // When a parsed query is given, its select items line up with reader ordinals. An ordinal
        // beyond their count falls back to the schema table.
        selectItems = query.Bf();
      }
      for (int ordinal = 0; ordinal < fieldCount; ordinal++)
      {
        eQI selectItem = null;
        flag = selectItems != null && selectItems.Count > ordinal;
        if (flag)
        {
          selectItem = selectItems.Gd(ordinal);
        }
        DataRow dataRow = dataTable.Rows[ordinal];
        Type type = (Type)dataRow["DataType"];
        string catalogName = dataRow["BaseCatalogName"] as string;
        string schemaName = dataRow["BaseSchemaName"] as string;
        string tableName = null;
        string tableAlias = null;
        string columnName = dataRow["ColumnName"] as string;
        string columnLabel = columnName;
        // An euX item keeps the reader's own column name. Any other item supplies the label and
        // name, and its table reference from Shu.QH comes from the query.
        flag = selectItem != null && !(selectItem is euX);
        if (flag)
        {
          columnLabel = selectItem.l();
          columnName = selectItem.F();
          etK tableRef = Shu.QH(query, ordinal);
          flag = tableRef != null;
          if (flag)
          {
            tableName = tableRef.D();
            tableAlias = tableRef.J();
          }
        }
        flag = tableName == null;
        if (flag)
        {
          // Without a query table reference, the schema table's TableName is used, and the alias
          // then defaults to that same name.
          tableName = (dataRow["TableName"] as string);
        }
        flag = tableAlias == null;
        if (flag)
        {
          tableAlias = tableName;
        }
        // Schema columns such as IsKey, Ordinal and ColumnSize are checked with IndexOf before
        // they are read, so a reader whose schema table lacks them still works and gets the
        // defaults.
        bool isKey = (dataTable.Columns.IndexOf("IsKey") > -1 && Shu.QD(dataRow["IsKey"], false));
        int typeCode = this.cZ(type);
        string typeName = eMv.K(typeCode);
        flag = reader is PIg;
        if (flag)
        {
          PIg sqliteReader = (PIg)reader;
          string dataTypeName = sqliteReader.GetDataTypeName(ordinal);
          // The declared type's size suffix is removed before the lookup; for example,
          // "VARCHAR(20)" becomes "VARCHAR" for Shu.@in.
          flag = (dataTypeName.IndexOf("(") >= 0);
          if (flag)
          {
            dataTypeName = dataTypeName.Substring(0, dataTypeName.IndexOf("("));
          }
          typeCode = Shu.@in(dataTypeName);
          typeName = eMv.K(typeCode);
        }
        eKe<string> extendedProperties = new eKe<string>();
        extendedProperties.Add("SystemDataType");
        extendedProperties.Add(typeName);
        columns.Add(new CSQ(
          (dataTable.Columns.IndexOf("Ordinal") > -1) ? Shu.QC(dataRow["Ordinal"], ordinal) : ordinal,
          catalogName,
          schemaName,
          tableName,
          tableAlias,
          columnName,
          columnLabel,
          typeCode,
          0,
          (dataTable.Columns.IndexOf("ColumnSize") > -1) ? Shu.QC(dataRow["ColumnSize"], 0) : 0,
          (dataTable.Columns.IndexOf("NumericPrecision") > -1) ? Shu.QC(dataRow["NumericPrecision"], 0) : 0,
          (dataTable.Columns.IndexOf("NumericScale") > -1) ? Shu.QC(dataRow["NumericScale"], 0) : 0,
          false,
          false,
          false,
          (dataTable.Columns.IndexOf("IsNullable") > -1) ? Shu.QD(dataRow["IsNullable"], !isKey) : (!isKey),
          (dataTable.Columns.IndexOf("IsReadOnly") > -1) ? Shu.QD(dataRow["IsReadOnly"], false) : false,
          isKey,
          (dataTable.Columns.IndexOf("IsAutoIncrement") > -1) ? Shu.QD(dataRow["IsAutoIncrement"], false) : false,
          null,
          null,
          extendedProperties
        ));
      }
      return columns;
    }

    protected internal override System.Data.Common.DbDataAdapter NO()
    {
      // The adapter comes from the PIF.A factory, not from the connection returned by MP.
      return PIF.A.CreateDataAdapter();
    }
    /// <summary>
    /// Converts expressions for SQLite. INDEXOF becomes INSTR(...) - 1 because INSTR is 1-based and
    /// returns 0 when nothing matches. For example, INSTR('abc','b') is 2, giving 1, and a missing
    /// value gives -1.
    /// </summary>
    public sealed class Da : SvZ
    {
      public Da(Shu provider, bool option1, bool option2) : base(provider, option1, option2)
      {
      }
      protected override eQC hG(eQC expression)
      {
        eQC result;
        bool flag = expression is eQW;
        if (flag)
        {
          eQW function = (eQW)expression;
          flag = ShP.yW(function.F(), "INDEXOF");
          if (flag)
          {
            // Only the function name changes; the arguments and other settings are passed
            // unchanged to INSTR.
            eQW instr = new eQW("INSTR", function.l(), function.I(), function.BG(), function.A());
            result = new erW(erZ.Subtract, instr, new euI(euP.Number, "1"));
            return result;
          }
        }
        result = base.hG(expression);
        return result;
      }

      protected override eQI hG(eQI expression)
      {
        eQI result;
        bool flag = expression is eQW;
        if (flag)
        {
          eQW function = (eQW)expression;
          flag = ShP.yW(function.F(), "INDEXOF");
          if (flag)
          {
            eQW instr = new eQW("INSTR", function.l(), function.I(), function.BG(), function.A());
            // Same rewrite as above, but wrapped in ero so the result fits where a select item is
            // expected.
            result = new ero(new erW(erZ.Subtract, instr, new euI(euP.Number, "1")));
            return result;
          }
        }
        result = base.hG(expression);
        return result;
      }
      /// <summary>
      /// When this.P.duh is false, a copy of the result of base.hG with collation NOCASE is
      /// returned instead.
      /// </summary>
      protected override eQP hG(eQP expression)
      {
        eQP converted = base.hG(expression);
        bool flag = !this.P.duh;
        eQP result;
        if (flag)
        {
          eQP copy = (eQP)converted.BL();
          copy.X = "NOCASE";
          result = copy;
        }
        else
        {
          result = converted;
        }
        return result;
      }
    }
  }
}
