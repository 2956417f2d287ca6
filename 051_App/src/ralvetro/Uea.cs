/*
 * Adjusts SQL generation and table handling for one target by overriding base members of Ueg. Nl
 * rewrites CREATE TEMP/TEMPORARY and certain ALTER ... ADD statements before falling back to the
 * base rendering, and jk supplies the fixed list of column type entries. lw keeps history in a
 * target table by running a MERGE that closes active rows and then, in most cases, an INSERT that
 * appends the source rows. jd stores its result in the shared dnx field, and jf later sets a flag
 * on that field.
 */
using System;
using System.Data.CData.Databases;
using System.Data.CData.Firem;
using System.Data.CData.Mole;
using System.Data.CData.Mole.Parser;
using System.Data.CData.Weak;
using System.Data.CData.Wheat;
using System.Data.CData.Whole;

namespace ralvetro 
{
  internal class Uea : Ueg
  {
    public Uea(Upa g) : base(g)
    {
    }

    /// <summary>
    /// Runs the base step first, then sets e on dnx, the object that jd assigns, so it changes the
    /// settings jd handed out.
    /// </summary>
    protected internal override void jf(bool g)
    {
      base.jf(g);
      dnx.e = true;
    }

    /// <summary>
    /// Takes the base settings, sets o on them and keeps them in dnx so that later calls such as jf
    /// change this same object.
    /// </summary>
    public override Ukh jd()
    {
      dnx = base.jd();
      dnx.o = true;
      Ukh settings = dnx;
      return settings;
    }

    /// <summary>
    /// The notCreate and notAlter flags are inverted tests: false means the statement matched and
    /// needs special handling.
    /// </summary>
    public override string Nl(fkk statement)
    {
      bool notCreate = !(statement is fSS);

      if (!notCreate)
      {
        fSS createStatement = (fSS) statement;
        string tableKind = createStatement.L();
        // notCreate becomes false only when UnV.pm matches the L() text against TEMP or TEMPORARY;
        // that value is then set to an empty string before the statement falls through to base.Nl.
        notCreate = !UnV.pm(tableKind, "TEMP") && !UnV.pm(tableKind, "TEMPORARY");
        if (!notCreate)
        {
          createStatement.O("");
        }
      }
      else
      {
        bool notAlter = !(statement is fkS);

        if (!notAlter)
        {
          fkS alterStatement = (fkS) statement;
          // Only alter statements whose F().O() equals the zero value of fkp are candidates for
          // the ADD rewrite.
          notAlter = !(alterStatement.F().O() == (fkp) 0);

          if (!notAlter)
          {
            string sql = alterStatement.ToString();
            string upperSql = sql.ToUpper();
            // A result of 0 or -1 means there is no rewrite, so text that begins with " ADD " is
            // left alone; the search uses the upper-cased copy but slicing uses the original, so
            // identifier casing is kept.
            notAlter = upperSql.IndexOf(" ADD ") <= 0;
            if (!notAlter)
            {
              // Offset addIndex + 5 skips the five characters of " ADD ": in "ALTER TABLE t ADD c
              // INT", " ADD " starts at 13, so the split is at 18, where "c" begins, and the tail
              // is wrapped as "COLUMN (c INT)".
              int addIndex = upperSql.IndexOf(" ADD ");
              string alteredSql = mXS.D(sql, 0, addIndex + 5) + "COLUMN (" + mXS.M(sql, addIndex + 5) + ")";
              return alteredSql;
            }
          }
        }
      }

      // Every statement not returned above, including cleared TEMP creates, is rendered by the
      // base class.
      string result = base.Nl(statement);
      return result;
    }

    public override fBk lx(fBk table, string column, fQU<string> keys)
    {
      // The temporary name is derived from all three parts of the table, while the new table
      // reuses the first two parts, so it is created beside the source table.
      string tempName = "t_temp_delete_" + U(table.U(), table.Y(), table.n());
      fBk tempTable = new fBk(table.U(), table.Y(), tempName);
      this.TQ(tempTable, true);
      // After TQ creates the table, yx adds the single column whose value the UPDATE in ym reads
      // back.
      yx(tempTable, column, null, false);
      fBk result = tempTable;
      return result;
    }

    public override string ym(fBk table, string column, string tempTableName, fQU<string> keys)
    {
      mXR keyList = new mXR();
      mXR joinCondition = new mXR();

      // For keys [id, region] this builds "id, region" and "D.id = S.id AND D.region = S.region";
      // the separators are only written before the second and later keys.
      for (int index = 0; index < keys.gc(); index++)
      {
        string key = keys.Ql(index);
        if (index > 0)
        {
          keyList.fV(", ");
          joinCondition.fV(" AND ");
        }

        keyList.fV(key);
        joinCondition.fV("D.").fV(key).fV(" = S.").fV(key);
      }

      // Updates every row of the target that has a matching key row in the temporary table,
      // setting the column to the expression produced by lH(true, 3, 0).
      string sql = (new mXR()).fV("UPDATE ").fV(table.p()).fV(" AS D SET ").fV(column).fV(" = ")
        .fV(lH(true, 3, 0)).fV(" WHERE EXISTS (SELECT ").fV(keyList.ToString())
        .fV(" FROM ").fV(tempTableName).fV(" AS S WHERE ").fV(joinCondition).fV(")").ToString();
      return sql;
    }

    public static bool e(string g)
    {
      // Returns true only when UnV.QF(g) is false and UnV.pJ matches g against either of the two
      // literal names.
      bool r = !UnV.QF(g) && (UnV.pJ(g, "databricks") || UnV.pJ(g, "System.Data.CData.Databricks"));
      return r;
    }

    public override void lw(fBk sourceTable, fBk targetTable, wmo options)
    {
      // Each name part of both tables goes through NN before any SQL is built from them.
      fBk target = new fBk(this.NN(targetTable.U()), this.NN(targetTable.Y()), this.NN(targetTable.n()));
      fBk source = new fBk(this.NN(sourceTable.U()), this.NN(sourceTable.Y()), this.NN(sourceTable.n()));
      string keyColumn = options.faq;
      string sql = "";
      // Three paths: when both L and ezz are set, it uses explicit column lists; when M(4) holds,
      // it runs only the MERGE; otherwise it runs the MERGE and then INSERT *.
      if (options.L && options.ezz)
      {
        // The MERGE must run before the INSERT: newly inserted rows with an active value of true
        // would otherwise match the same keys and be closed at once.
        sql = BuildHistoryStatementByColumns(target, source, keyColumn, false);
        this.a(new fzV(new fBf(sql, null, (fTh) 31), 1), null, 0);
        sql = BuildHistoryStatementByColumns(target, source, keyColumn, true);
        this.a(new fzV(new fBf(sql, null, (fTh) 31), 1), null, 0);
      }
      else if (options.M(4))
      {
        sql = BuildHistoryStatement(target, source, keyColumn, false);
        this.a(new fzV(new fBf(sql, null, (fTh) 31), 1), null, 0);
      }
      else
      {
        sql = BuildHistoryStatement(target, source, keyColumn, false);
        this.a(new fzV(new fBf(sql, null, (fTh) 31), 1), null, 0);
        sql = BuildHistoryStatement(target, source, keyColumn, true);
        this.a(new fzV(new fBf(sql, null, (fTh) 31), 1), null, 0);
      }
    }

    protected internal override wzz jk()
    {
      // Each entry sets the same fields; w is the type text, using {0} and {1} placeholders for
      // BINARY and DECIMAL, and Q names those parameters as "length" or "precision, scale".
      wzz types = new wzz();
      UkU varcharType = new UkU();
      varcharType.E = "VARCHAR";
      varcharType.q = 16;
      varcharType.L = int.MaxValue;
      varcharType.w = "VARCHAR";
      varcharType.Q = "length";
      varcharType.d = "VARCHAR";
      varcharType.X = false;
      varcharType.U = true;
      varcharType.dsk = null;
      varcharType.dsl = null;
      types.Add(varcharType);
      UkU bitType = new UkU();
      bitType.E = "BIT";
      bitType.q = 3;
      bitType.L = 1;
      bitType.w = "BIT";
      bitType.Q = null;
      bitType.d = "BIT";
      bitType.X = true;
      bitType.U = true;
      bitType.dsk = null;
      bitType.dsl = null;
      types.Add(bitType);
      UkU binaryType = new UkU();
      binaryType.E = "BINARY";
      binaryType.q = 1;
      binaryType.L = int.MaxValue;
      binaryType.w = "BINARY({0})";
      binaryType.Q = "length";
      binaryType.d = "BINARY";
      binaryType.X = false;
      binaryType.U = true;
      binaryType.dsk = null;
      binaryType.dsl = null;
      types.Add(binaryType);
      UkU bigintType = new UkU();
      bigintType.E = "BIGINT";
      bigintType.q = 12;
      bigintType.L = 19;
      bigintType.w = "BIGINT";
      bigintType.Q = null;
      bigintType.d = "BIGINT";
      bigintType.X = true;
      bigintType.U = true;
      bigintType.dsk = null;
      bigintType.dsl = null;
      types.Add(bigintType);
      UkU integerType = new UkU();
      integerType.E = "INTEGER";
      integerType.q = 11;
      integerType.L = 10;
      integerType.w = "INTEGER";
      integerType.Q = null;
      integerType.d = "INTEGER";
      integerType.X = true;
      integerType.U = true;
      integerType.dsk = null;
      integerType.dsl = null;
      types.Add(integerType);
      UkU smallintType = new UkU();
      smallintType.E = "SMALLINT";
      smallintType.q = 10;
      smallintType.L = 5;
      smallintType.w = "SMALLINT";
      smallintType.Q = null;
      smallintType.d = "SMALLINT";
      smallintType.X = true;
      smallintType.U = true;
      smallintType.dsk = null;
      smallintType.dsl = null;
      types.Add(smallintType);
      UkU floatType = new UkU();
      floatType.E = "FLOAT";
      floatType.q = 15;
      floatType.L = 24;
      floatType.w = "FLOAT";
      floatType.Q = null;
      floatType.d = "FLOAT";
      floatType.X = true;
      floatType.U = true;
      floatType.dsk = null;
      floatType.dsl = null;
      types.Add(floatType);
      UkU doubleType = new UkU();
      doubleType.E = "DOUBLE";
      doubleType.q = 8;
      doubleType.L = 53;
      doubleType.w = "DOUBLE";
      doubleType.Q = null;
      doubleType.d = "DOUBLE";
      doubleType.X = true;
      doubleType.U = true;
      doubleType.dsk = null;
      doubleType.dsl = null;
      types.Add(doubleType);
      // DECIMAL is the only entry with U set to false and with dsk and dsl given, as "38" and "0".
      UkU decimalType = new UkU();
      decimalType.E = "DECIMAL";
      decimalType.q = 7;
      decimalType.L = 38;
      decimalType.w = "DECIMAL({0},{1})";
      decimalType.Q = "precision, scale";
      decimalType.d = "DECIMAL";
      decimalType.X = true;
      decimalType.U = false;
      decimalType.dsk = "38";
      decimalType.dsl = "0";
      types.Add(decimalType);
      UkU dateType = new UkU();
      dateType.E = "DATE";
      dateType.q = 5;
      dateType.L = 3;
      dateType.w = "DATE";
      dateType.Q = null;
      dateType.d = "DATE";
      dateType.X = true;
      dateType.U = true;
      dateType.dsk = null;
      dateType.dsl = null;
      types.Add(dateType);
      UkU timeType = new UkU();
      timeType.E = "TIME";
      timeType.q = 17;
      timeType.L = 5;
      timeType.w = "TIME";
      timeType.Q = null;
      timeType.d = "TIME";
      timeType.X = true;
      timeType.U = true;
      timeType.dsk = null;
      timeType.dsl = null;
      types.Add(timeType);
      UkU timestampType = new UkU();
      timestampType.E = "TIMESTAMP";
      timestampType.q = 6;
      timestampType.L = 8;
      timestampType.w = "TIMESTAMP";
      timestampType.Q = null;
      timestampType.d = "TIMESTAMP";
      timestampType.X = true;
      timestampType.U = true;
      timestampType.dsk = null;
      timestampType.dsl = null;
      types.Add(timestampType);
      wzz result = types;
      return result;
    }

    public override wme lo(UoD connection, fBk table, wmo options)
    {
      // All flag changes are made on the result of options.W(), and that object, not options, is
      // passed to base.lo.
      wmo copy = options.W();
      // The two flags are only cleared when M(1) holds; otherwise the copy goes to the base
      // unchanged.
      bool skip = !copy.M(1);
      wme result;
      if (!skip)
      {
        skip = !copy.n(32);
        if (!skip)
        {
          // Masking with -33, which equals ~32, clears bit 32 and keeps the others; -17 below
          // clears bit 16 in the same way.
          copy.Q &= -33;
          this.n(Una.m, "[" + this.jj() + "|Q-Id]\t[SQL |Cache ] ", "The column data type alteration is disabled.", null);
        }

        skip = !copy.n(16);
        if (!skip)
        {
          copy.Q &= -17;
          this.n(Una.m, "[" + this.jj() + "|Q-Id]\t[SQL |Cache ] ", "The column size alteration is disabled.", null);
        }
      }

      result = base.lo(connection, table, copy);
      return result;
    }

    protected internal string BuildHistoryStatement(fBk target, fBk source, string keyColumn, bool insert)
    {
      string targetName = this.NP(Una.Dm(target, this.k));
      string sourceName = this.NP(Una.Dm(source, this.k));
      string sql;
      if (insert)
      {
        // SELECT * depends on the source having the same columns in the same order as the target.
        sql = "INSERT INTO " + targetName + " SELECT * FROM " + sourceName;
      }
      else
      {
        // Closes the open versions: a target row whose key matches the source row and is still
        // active gets active = False and end = the source start, so key 7 starting at time T ends
        // the old key-7 row at T.
        sql = "MERGE INTO " + targetName + " AS A USING " + sourceName + " AS B ON (A." + this.NG(keyColumn) + " = B." + this.NG(keyColumn) + " AND A." + this.NG("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET A." + this.NG("_cdatasync_active") + " = False, A." + this.NG("_cdatasync_end") + " = B." + this.NG("_cdatasync_start") + ";";
      }

      return sql;
    }

    protected internal string BuildHistoryStatementByColumns(fBk target, fBk source, string keyColumn, bool insert)
    {
      // The column list comes from the target table, so the source must have columns with the same
      // names for both lists to resolve.
      fYU[] columns = this.lj(target.U(), target.Y(), target.n());
      string targetName = this.NP(Una.Dm(target, this.k));
      string sourceName = this.NP(Una.Dm(source, this.k));
      mXR builder = new mXR();
      if (insert)
      {
        builder.fV("INSERT INTO " + targetName + " (");

        int index;
        for (index = 0; index < columns.Length; index++)
        {
          builder.fV(this.NG(columns[index].p()));
          if (index != columns.Length - 1)
          {
            builder.fV(", ");
          }
          else
          {
            builder.fV(")");
          }
        }

        builder.fV(" SELECT ");

        for (index = 0; index < columns.Length; index++)
        {
          builder.fV(this.NG(columns[index].p()));
          if (index != columns.Length - 1)
          {
            builder.fV(", ");
          }
        }

        // Unlike the SELECT * form, only source rows whose active column is 1 are copied.
        builder.fV(" FROM " + sourceName + " WHERE " + sourceName + "." + this.NG("_cdatasync_active") + " = 1;");
        string insertSql = builder.ToString();
        return insertSql;
      }
      // The MERGE text is the same as in BuildHistoryStatement, so both paths close active rows in
      // the same way.
      builder.fV("MERGE INTO " + targetName + " AS A USING " + sourceName + " AS B ON (A." + this.NG(keyColumn) + " = B." + this.NG(keyColumn) + " AND A." + this.NG("_cdatasync_active") + " = true) WHEN MATCHED THEN UPDATE SET A." + this.NG("_cdatasync_active") + " = False, A." + this.NG("_cdatasync_end") + " = B." + this.NG("_cdatasync_start") + ";");
      string text = builder.ToString();
      return text;
    }
  }
}
