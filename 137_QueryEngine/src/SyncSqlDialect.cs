/*
 * Generates the SQL dialect used when syncing into this database: type mappings, capability flags,
 * ADD COLUMN rewrites, and the statements that maintain row history. The history columns are an
 * active flag, a start value and an end value. UpdateSyncMarkers picks a statement builder from
 * the SyncOptions flags and runs one or two statements through O. When two run, a MERGE always
 * runs first to close the currently active target rows, then an INSERT adds the staged rows.
 * GetCapabilities and OnOpened both write through the shared drb field.
 */
namespace QueryEngine {
  using System;

  internal class SyncSqlDialect : SqlSchemaProvider {

    public SyncSqlDialect(IResultSource source) : base(source) { }

    /// <summary>
    /// Runs the base handling first, then sets duy on whatever object drb holds at that moment,
    /// which is the same object GetCapabilities last stored.
    /// </summary>
    protected internal override void OnOpened(bool opened) {
      base.OnOpened(opened);
      this.drb.duy = true;
    }

    public override ConnectionContext GetCapabilities() {
      // The base result is kept in drb as well as returned, so later changes through drb (as in
      // OnOpened) reach the caller's object.
      this.drb = base.GetCapabilities();
      this.drb.q = true;
      return this.drb;
    }

    public override string RewriteAddColumnSql(DbObject node) {
      string r;

      if (node is TableIdentifier) {
        TableIdentifier table = (TableIdentifier)node;
        string modifier = table.W();
        // Either spelling of the modifier, compared with StringUtil.Ay, leads to ca being called
        // with an empty string. The method then falls through to the base rewrite.
        if (StringUtil.Ay(modifier, "TEMP") || StringUtil.Ay(modifier, "TEMPORARY")) {
          table.ca("");
        }
      } else if (node is ColumnAlteration) {
        ColumnAlteration alteration = (ColumnAlteration)node;
        if (alteration.x().S() == ColumnCategory.ADD) {
          string sql = alteration.ToString();
          string upper = sql.ToUpper();
          // A match at index 0 or no match (-1) skips the rewrite. The search runs on an
          // upper-cased copy, so a lowercase "add" also matches.
          if (0 < upper.IndexOf(" ADD ")) {
            int position = upper.IndexOf(" ADD ");
            // The split offset is the index just past the first " ADD ". For "ALTER TABLE t ADD c
            // INT" the offset is 18, and the result reads "ALTER TABLE t ADD COLUMN (c INT)".
            r = LikeMatcher.R(sql, 0, position + " ADD ".Length) + "COLUMN (" + LikeMatcher.F(sql, position + " ADD ".Length) + ")";
            return r;
          }
        }
      }

      r = base.RewriteAddColumnSql(node);

      return r;
    }

    public override TableInfo BuildTempDeleteTable(TableInfo table, string column, ItemList<string> keys) {
      // The temp table keeps the source's first two name parts and only changes its final name.
      // That name is derived from all three parts of the source table.
      String tempName = "t_temp_delete_" + this.V(table.I(), table.V(), table.A());

      TableInfo r = new TableInfo(table.I(), table.V(), tempName);

      this.yG(r, true);
      this.EX(r, column, null, false);

      return r;
    }


    /// <summary>
    /// Sets column to the value from ConvertValue on every target row whose keys all appear in
    /// sourceTable. For keys [id, region], the subquery selects "id, region" with the condition
    /// "D.id = S.id AND D.region = S.region".
    /// </summary>
    public override string BuildUpdateStatement(TableInfo table, string column, string sourceTable, ItemList<string> keys) {
      SqlBuilder keyList = new SqlBuilder();
      SqlBuilder condition = new SqlBuilder();
      for (int i = 0; i < keys.CountItems(); i++) {
        String key = keys.GetAt(i);
        // The separators go in before every key except the first, so neither list has a leading or
        // trailing separator.
        if (0 < i) {
          keyList.Py(", ");
          condition.Py(" AND ");
        }
        keyList.Py(key);
        condition.Py("D.").Py(key).Py(" = S.").Py(key);
      }

      return new SqlBuilder().Py("UPDATE ").Py(table.g()).Py(" AS D ")
        .Py("SET ").Py(column).Py(" = ").Py(this.ConvertValue(true, 3, 0)).Py(" ")
        .Py("WHERE EXISTS (")
          .Py("SELECT ").Py(keyList.ToString()).Py(" ")
          .Py("FROM ").Py(sourceTable).Py(" AS S ")
          .Py("WHERE ").Py(condition)
        .Py(")").ToString();
    }

    public static bool IsDatabricks(String value) {
      // Returns false for values that StringUtil.wF rejects; otherwise true if either marker
      // string is found by StringUtil.AC.
      return !StringUtil.wF(value) && (StringUtil.AC(value, "databricks") || StringUtil.AC(value, "System.Data.CData.Databricks"));
    }

    public override void UpdateSyncMarkers(TableInfo source, TableInfo target, SyncOptions options) {
      // Each name part of both tables is passed through A before any SQL is built, so the builders
      // receive the adjusted names.
      TableInfo targetTable = new TableInfo(this.A(target.I()), this.A(target.V()), this.A(target.A()));

      TableInfo sourceTable = new TableInfo(this.A(source.I()), this.A(source.V()), this.A(source.A()));

      String keyColumn = options.evu;

      String sql;

      // When both options flags are set, the latest-row builders run instead of the plain ones.
      // This applies the MERGE and INSERT to only the newest staged version of each key.
      if (options.evp && options.c) {

        sql = this.BuildLatestRowsSql(targetTable, sourceTable, keyColumn, false);

        // The MERGE must run before the INSERT: it only sees rows that were active before this
        // batch, so the rows inserted next keep their active flag.
        this.O(new DbRequest(new CommandParameter(sql, null, OperationType.Update), 1), null, 0);

        sql = this.BuildLatestRowsSql(targetTable, sourceTable, keyColumn, true);

        this.O(new DbRequest(new CommandParameter(sql, null, OperationType.Update), 1), null, 0);

      } else if (!options.A(4)) {

        sql = BuildUpsertSql(targetTable, sourceTable, keyColumn, false);

        this.O(new DbRequest(new CommandParameter(sql, null, OperationType.Update), 1), null, 0);

        sql = BuildUpsertSql(targetTable, sourceTable, keyColumn, true);

        this.O(new DbRequest(new CommandParameter(sql, null, OperationType.Update), 1), null, 0);
      } else {

        sql = BuildUpsertSql(targetTable, sourceTable, keyColumn, false);

        this.O(new DbRequest(new CommandParameter(sql, null, OperationType.Update), 1), null, 0);
      }
    }

    protected internal override JsonArray GetDataTypes() {
      // Each entry pairs a name with a DDL template (v) and a parameter description (b). Both
      // BINARY-named entries use the same template but differ in H, where one says VARBINARY.
      JsonArray champ1 = new JsonArray();

      TypeMapping m1 = new TypeMapping();
      m1.u = "VARCHAR";
      m1.A = 16;
      m1.L = int.MaxValue;
      m1.v = "VARCHAR";
      m1.b = "length";
      m1.H = "VARCHAR";
      m1.i = false;
      m1.dut = true;
      m1.r = null;
      m1.Y = null;

      champ1.Add(m1);

      TypeMapping m2 = new TypeMapping();
      m2.u = "STRING";
      // STRING is the only entry that sets G. It uses the CHAR template although its name differs.
      m2.G = 16;
      m2.A = 23;
      m2.L = int.MaxValue;
      m2.v = "CHAR";
      m2.b = "length";
      m2.H = "CHAR";
      m2.i = false;
      m2.dut = true;
      m2.r = null;
      m2.Y = null;

      champ1.Add(m2);

      TypeMapping m3 = new TypeMapping();
      m3.u = "BIT";
      m3.A = 3;
      m3.L = 1;
      m3.v = "BIT";
      m3.b = null;
      m3.H = "BIT";
      m3.i = true;
      m3.dut = true;
      m3.r = null;
      m3.Y = null;

      champ1.Add(m3);

      TypeMapping m4 = new TypeMapping();
      m4.u = "BINARY";
      m4.A = 1;
      m4.L = int.MaxValue;
      m4.v = "BINARY";
      m4.b = null;
      m4.H = "BINARY";
      m4.i = true;
      m4.dut = true;
      m4.r = null;
      m4.Y = null;

      champ1.Add(m4);

      TypeMapping div = new TypeMapping();
      div.u = "BINARY";
      div.A = 1;
      div.L = int.MaxValue;
      div.v = "BINARY";
      div.b = null;
      div.H = "VARBINARY";
      div.i = true;
      div.dut = true;
      div.r = null;
      div.Y = null;

      champ1.Add(div);

      TypeMapping m5 = new TypeMapping();
      m5.u = "BIGINT";
      m5.A = 12;
      m5.L = 19;
      m5.v = "BIGINT";
      m5.b = null;
      m5.H = "BIGINT";
      m5.i = true;
      m5.dut = true;
      m5.r = null;
      m5.Y = null;

      champ1.Add(m5);

      TypeMapping m6 = new TypeMapping();
      m6.u = "INTEGER";
      m6.A = 11;
      m6.L = 10;
      m6.v = "INTEGER";
      m6.b = null;
      m6.H = "INTEGER";
      m6.i = true;
      m6.dut = true;
      m6.r = null;
      m6.Y = null;

      champ1.Add(m6);

      TypeMapping m7 = new TypeMapping();
      m7.u = "SMALLINT";
      m7.A = 10;
      m7.L = 5;
      m7.v = "SMALLINT";
      m7.b = null;
      m7.H = "SMALLINT";
      m7.i = true;
      m7.dut = true;
      m7.r = null;
      m7.Y = null;

      champ1.Add(m7);

      TypeMapping m8 = new TypeMapping();
      m8.u = "FLOAT";
      m8.A = 15;
      m8.L = 24;
      m8.v = "FLOAT";
      m8.b = null;
      m8.H = "FLOAT";
      m8.i = true;
      m8.dut = true;
      m8.r = null;
      m8.Y = null;

      champ1.Add(m8);

      TypeMapping m9 = new TypeMapping();
      m9.u = "DOUBLE";
      m9.A = 8;
      m9.L = 53;
      m9.v = "DOUBLE";
      m9.b = null;
      m9.H = "DOUBLE";
      m9.i = true;
      m9.dut = true;
      m9.r = null;
      m9.Y = null;

      champ1.Add(m9);

      TypeMapping m10 = new TypeMapping();
      m10.u = "DECIMAL";
      m10.A = 7;
      m10.L = 38;
      // DECIMAL is the only template with two placeholders, matching "precision, scale". It is
      // also the only entry with dut false and with r ("38") and Y ("0") set.
      m10.v = "DECIMAL({0},{1})";
      m10.b = "precision, scale";
      m10.H = "DECIMAL";
      m10.i = true;
      m10.dut = false;
      m10.r = "38";
      m10.Y = "0";

      champ1.Add(m10);

      TypeMapping m11 = new TypeMapping();
      m11.u = "DATE";
      m11.A = 5;
      m11.L = 3;
      m11.v = "DATE";
      m11.b = null;
      m11.H = "DATE";
      m11.i = true;
      m11.dut = true;
      m11.r = null;
      m11.Y = null;

      champ1.Add(m11);

      TypeMapping m12 = new TypeMapping();
      m12.u = "TIME";
      m12.A = 17;
      m12.L = 5;
      m12.v = "TIME";
      m12.b = null;
      m12.H = "TIME";
      m12.i = true;
      m12.dut = true;
      m12.r = null;
      m12.Y = null;

      champ1.Add(m12);

      TypeMapping m13 = new TypeMapping();
      m13.u = "TIMESTAMP";
      m13.A = 6;
      m13.L = 8;
      m13.v = "TIMESTAMP";
      m13.b = null;
      m13.H = "TIMESTAMP";
      m13.i = true;
      m13.dut = true;
      m13.r = null;
      m13.Y = null;

      champ1.Add(m13);
      return champ1;
    }

    public override TableAlterResult PrepareSync(DataReader reader, TableInfo table, SyncOptions options) {

      // All later changes are made to opts, and opts is what gets passed to the base method.
      SyncOptions opts = options.U();

      // When opts.A(1) holds, bits 32 and 16 are cleared from opts.T one at a time. Each cleared
      // bit logs its own message through DatabaseMetaDataBase.dqv.
      if (opts.A(1)) {
        if (opts.M(32)) {
          opts.T &= ~32;

          this.A(DatabaseMetaDataBase.dqv, "[" + this.oJ() + "|Q-Id]" + '\t' + "[SQL |Cache ] ", "The column data type alteration is disabled.", null);
        }

        if (opts.M(16)) {
          opts.T &= ~16;

          this.A(DatabaseMetaDataBase.dqv, "[" + this.oJ() + "|Q-Id]" + '\t' + "[SQL |Cache ] ", "The column size alteration is disabled.", null);
        }
      }


      int count = 0;
      // Counts the columns whose Xy() is true. A null column array counts as zero.
      IColumnInfo[] columns = reader.GetColumns();
      if (columns != null) {
        foreach (IColumnInfo column in columns) {
          if (column.Xy()) {
            count++;
          }
        }
      }

      // If any such column exists, N is raised from 0 to 1. Any other nonzero N stays as it is.
      if (0 < count) {
        if (opts.N == 0) {
          opts.N = 1;
        }
      }

      return base.PrepareSync(reader, table, opts);
    }

    protected internal String BuildUpsertSql(TableInfo target, TableInfo source, string keyColumn, bool insert) {
      string sql;

      string targetName = this.bX(DatabaseMetaDataBase.Wu(target, this.dri));
      String sourceName = this.bX(DatabaseMetaDataBase.Wu(source, this.dri));

      if (insert) {
        // SELECT * has no column list, so the source columns must line up with the target columns
        // by position.
        sql = "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
      } else {
        // Closes each active target row whose key has a staged row. The target row's end value is
        // set to the staged row's start value.
        sql = "MERGE INTO " + targetName + " AS A USING " + sourceName + " AS B ON (A." + this.e(keyColumn) + " = B." + this.e(keyColumn) + " AND A." + this.e("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET A." + this.e("_cdatasync_active") + " = False, A." + this.e("_cdatasync_end") + " = B." + this.e("_cdatasync_start") + ";";
      }

      return sql;
    }

    protected internal String BuildLatestRowsSql(TableInfo target, TableInfo source, string keyColumn, bool insert) {
      // The target's column list is used on both sides of the INSERT, so the source must have
      // columns with the same names.
      IColumnInfo[] o = this.GetColumns(target.I(), target.V(), target.A(), null);

      string m = this.bX(DatabaseMetaDataBase.Wu(target, this.dri));
      string n = this.bX(DatabaseMetaDataBase.Wu(source, this.dri));

      SqlBuilder sb = new SqlBuilder();

      if (insert) {
        sb.Py("INSERT INTO " + m + " (");

        for (int i = 0; i < o.Length; i++) {
          sb.Py(this.e(o[i].mf()));

          if (i != o.Length - 1) {
            sb.Py(", ");
          } else {
            sb.Py(")");
          }
        }

        sb.Py(" SELECT ");

        for (int i = 0; i < o.Length; i++) {
          sb.Py("`A`.");
          sb.Py(this.e(o[i].mf()));

          if (i != o.Length - 1) {
            sb.Py(", ");
          }
        }

        sb.Py(" FROM " + n + " AS `A` ");

        // The grouped subquery keeps, for each key, the largest start value. For key 7 staged with
        // starts 10 and 20, only the row with start 20 passes the WHERE. Rows that tie on the
        // maximum all pass.
        sb.Py("INNER JOIN (SELECT " + this.e(keyColumn) + ", max(" + this.e("_cdatasync_start") + ") AS `T` FROM " + n + " GROUP BY " + this.e(keyColumn) + ") AS `B` ");

        sb.Py("ON `A`." + this.e(keyColumn) + " = `B`." + this.e(keyColumn));

        // The insert also requires the staged row to be active (= 1). The MERGE subquery below has
        // no such filter.
        sb.Py(" WHERE `A`." + this.e("_cdatasync_start") + " = `B`.`T` AND `A`." + this.e("_cdatasync_active") + " = 1;");

        return sb.ToString();
      } else {
        sb.Py("MERGE INTO " + m + " AS A USING (SELECT ");

        for (int i = 0; i < o.Length; i++) {
          sb.Py("`A`.");
          sb.Py(this.e(o[i].mf()));

          if (i != o.Length - 1) {
            sb.Py(", ");
          }
        }

        sb.Py(" FROM " + n + " AS `A` INNER JOIN (SELECT " + this.e(keyColumn) + ", MAX(`_cdatasync_start`) AS `T` FROM ");

        sb.Py(n + " GROUP BY " + this.e(keyColumn) + ") AS `B` ON `A`." + this.e(keyColumn) + " = `B`." + this.e(keyColumn));

        sb.Py(" WHERE `A`.`_cdatasync_start` = `B`.`T`)");

        // Only target rows still marked active are matched. Their end value is set to the start of
        // the newest staged version for that key.
        sb.Py(" AS `C` ON (`A`." + this.e(keyColumn) + " = `C`." + this.e(keyColumn) + " AND `A`." + this.e("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET `A`." + this.e("_cdatasync_active") + " = False, `A`." + this.e("_cdatasync_end") + " = `C`." + this.e("_cdatasync_start") + ";");

        return sb.ToString();
      }
    }
  }
}
