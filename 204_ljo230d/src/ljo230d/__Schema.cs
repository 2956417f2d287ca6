/*
 * Defines schema tables, each named through the CFB base constructor. Each table declares its
 * columns in kh() and produces its rows in CX from the connection and the schema options. Every
 * row follows the same pattern: an IIv buffer sized to O.Length is filled at the class's static
 * index constants, then wrapped in an ICl. Row sources differ per table: a catalog lookup, the
 * connection's last command, the uNv enum values, a hierarchy resource, or CN.Q values. Clt
 * separately holds a name and type and builds uNx column descriptors, passing names through vE.ol
 * when its connection info's U flag is set.
 */
using System;
using System.Resources;
using System.Data;
using System.Data.Common;
using EvdeFen.Dynamics365;

namespace ljo230d  {
  #region SYS_SCHEMA_FILES

  internal sealed class ClD : CFB {

    #region Field Indexes

    /// <summary>
    /// These index constants must match the slots filled in kh and the slots written in CX.
    /// </summary>
    static public readonly int G = 0;
    static public readonly int V = 1;
    static public readonly int K = 2;
    static public readonly int B = 3;
    static public readonly int a = 4;

    #endregion // Field Indexes


    public ClD()
      : base("sys_schema_files") {
    }

    public override void kh() {
      cct = 5;
      ccu = new Clt[0];

      // ccu is empty, so the array length equals cct; a new column needs cct raised as well as a
      // new index constant.
      O = new uNu[cct + ccu.Length];
      O[G] = this.o(G, "CatalogName", 255);
      O[V] = this.o(V, "SchemaName", 255);
      O[K] = this.o(K, "Name", 255);
      O[B] = this.o(B, "Type", 255);
      O[a] = this.o(a, "Location", 2000);

      // The base kh runs only after O is fully populated.
      base.kh();
    }

    public override Car<ICF> CX(PG connection, CoN schemaOptions, uCN resultOptions) {
      oC oCon = (oC)((CFx)connection).qp();
      string catalogName = c(schemaOptions, "CatalogName", resultOptions);
      string schemaName = c(schemaOptions, "SchemaName", resultOptions);
      string tableName = c(schemaOptions, "Name", resultOptions);

      Ko dAtts = new Ko();
      dAtts.O = oCon.Cf(uNv.s, true);
      dAtts.k = false;
      dAtts.w = true;
      dAtts.s = true;
      dAtts.X = IBI.O.c(uNv.I, true);

      uCl[] tables;
      try {
        tables = oCon.P(catalogName, schemaName, tableName, null, dAtts);
      } catch(Exception e) {
        // Any lookup exception is rethrown as Fa, keeping the original as the inner exception.
        throw new Fa("", vE.nc(e), e);
      }

      // A null lookup result yields an empty list rather than null.
      if(tables == null) {
        return new Car<ICF>();
      }

      Car<ICF> result = new Car<ICF>();
      for(int i = 0;i < tables.Length;i++) {
        uCl table = tables[i];

        // Not all schemas have a physical location. If this is null, just skip it. 
        string location = table.kb("Location");
        if(vE.qq(location)) {
          continue;
        }

        IIv rowBuffer = new IIv(O.Length);
        rowBuffer.P(O.Length);
        rowBuffer.e(ClD.G, table.L());
        rowBuffer.e(ClD.V, table.m());
        rowBuffer.e(ClD.K, table.N());
        rowBuffer.e(ClD.B, table.c());
        rowBuffer.e(ClD.a, location);

        ICF newRow = new ICl(new uzx("", new ICS(false, p, rowBuffer, null)), true);
        result.Add(newRow);
      }
      return result;
    }

  }

  #endregion // SYS_SCHEMA_FILES

  #region SYS_LASTRESULTINFO

  internal sealed class ClQ : CFB {

    public ClQ()
      : base("sys_lastresultinfo") {
    }

    public override void kh() {
    }

    /// <summary>
    /// Columns here come from the connection's tW() at call time, which is why kh() declares
    /// nothing.
    /// </summary>
    public override uNu[] lf(PG connection) {
      oC oCon = (oC)((CFx)connection).qp();
      Car<uNu> cols = oCon.tW().e();
      return cols.o();
    }

    public override Car<ICF> CX(PG connection, CoN schemaOptions, uCN resultOptions) {
      oC oCon = (oC)((CFx)connection).qp();
      CYl oCmd = oCon.tp();
      // Both a missing command and a command with no data give an empty list.
      Car<ICF> data = oCmd == null ? null : oCmd.m();
      if(data == null) {
        return new Car<ICF>();
      } else {
        return data; 
      }
    }

  }

  #endregion // SYS_LASTRESULTINFO

  #region SYS_WRITE_RESULTS

  internal sealed class ClG : CFB {

    #region Field Indexes

    static public readonly int e = 0;
    static public readonly int m = 1;
    static public readonly int q = 2;
    static public readonly int C = 3;

    #endregion // Field Indexes

    public ClG()
      : base("sys_identity") {
    }


    public override void kh() {
      cct = 4;
      ccu = new Clt[0];

      O = new uNu[cct + ccu.Length];
      O[e] = this.o(e, "Id", 255);
      O[m] = this.o(m, "Batch", 255);
      O[q] = this.o(q, "Operation", 255);
      O[C] = this.o(C, "Message", 255);

      base.kh();
    }

    // LastResultInfo: SCALAR(Success),SCALAR(ErrorStatusCode),SCALAR(ErrorMessage)

    static public string N(Col bld, Dv s) {
      String newValue = "";
      try {
        if (bld != null) {
          uNu[] cols = s.pW(bld.e(), bld.g(), bld.U());
          foreach (uNu col in cols) {
            if (col.hA()) {
              newValue = col.c();
              break;
            }
          }
        }
      } catch (Exception) {
      }
      return newValue;
    }

    public override Car<ICF> CX(PG connection, CoN schemaOptions, uCN resultOptions) {
      oC oCon = (oC)((CFx)connection).qp();
      CYl oCmd = oCon.tp();
      Car<ICF> newRows = new Car<ICF>();
      if (oCmd != null) {
        // id names the response column copied into Id; when vE.qq(id) holds, the column literally
        // named Id is read instead.
        string id = N(oCmd.Q(), oCon);
        Car<ICF> list = oCmd.P();
        string batch = oCmd.e();
        CxH filter = oCmd.i();
        // op stays UNKNOWN unless filter.r() equals one of the four CHN values below.
        string op = "UNKNOWN";
        if (filter != null) {
          if (filter.r() == CHN.u) {
            op = "INSERTED";
          } else if (filter.r() == CHN.w) {
            op = "UPDATED";
          } else if (filter.r() == CHN.t) {
            op = "DELETED";
          } else if (filter.r() == CHN.v) {
            op = "UPSERTED";
          }
        }
        // Rows come from the command's in-memory list when there is one; otherwise they are read
        // from the LastResultInfo table through the connection's tW().
        if (list != null) {
          IIx<ICF> responses = list.x();
          try {
            while (responses.MoveNext()) {
              ICF response = responses.get_Current();
              IIv newRow = new IIv(O.Length);
              newRow.P(O.Length);
              newRow.e(ClG.e, response.OC(vE.qq(id) ? "Id" : id));
              newRow.e(ClG.m, batch);
              newRow.e(ClG.q, op);
              // The Message column is set only for an unsuccessful response with a message. When
              // vE.qq(statusCode) holds the text is FAILED; otherwise status "400" and message
              // "Bad" give "400:Bad".
              bool success = vE.pl(response.OC("Success"), false);
              if (!success) {
                string message = response.OC("ErrorMessage");
                string statusCode = response.OC("ErrorStatusCode");
                if (!vE.qq(message)) {
                  String resultMsg = vE.qq(statusCode) ? "FAILED" : statusCode + ":" + message;
                  newRow.e(ClG.C, resultMsg);
                }
              }

              ICF newRowFinal = new ICl(new uzx("", new ICS(false, p, newRow, null)), true);
              newRows.Add(newRowFinal);
            }
          } finally {
            if (responses != null) {
              ((IDisposable)responses).Dispose();
            }
          }
        } else {
          Hz rs = oCon.tW();
          DK tableContext = null;
          GI cq = null;
          WW rld;
          try {
            Col bld = new Col("LastResultInfo");
            tableContext = rs.B(bld);
            PG torrc = rs.K(bld);
            cq = torrc.fX(tableContext, null, 0);
            rld = new WW(cq.EW());
          } catch (Exception) {
            if (cq != null) {
              cq.Ek();
            }
            if (tableContext != null) {
              tableContext.tG();
            }
            return newRows;
          }
          try {
            int success = rld.Y("Success", null); 
            int statusCode = rld.Y("ErrorStatusCode", null);
            int message = rld.Y("ErrorMessage", null);
            // -1 marks that no id column is read, so the Id slot stays unset.
            int idCol = vE.qq(id) ? -1 : rld.Y(id, null);
            while(cq.El()) {
              IIv newRow = new IIv(O.Length);
              newRow.P(O.Length);
              if (idCol > -1) {
                newRow.e(ClG.e, (String)cq.pA(idCol, 16));
              }
              newRow.e(ClG.m, batch);
              newRow.e(ClG.q, op);
              bool success2 = (bool)cq.pA(success, 3);
              if (!success2) {
                string message2 = (String)cq.pA(message, 16);
                string statusCode2 = (String)cq.pA(statusCode, 16);
                if (!vE.qq(message2)) {
                  String resultMsg = vE.qq(statusCode2) ? "FAILED" : statusCode2 + ":" + message2;
                  newRow.e(ClG.C, resultMsg);
                }
              }

              ICF newRowFinal = new ICl(new uzx("", new ICS(false, p, newRow, null)), true);
              newRows.Add(newRowFinal);
            }
          } finally {
            // An exception from Ek is swallowed so that tG still runs on the table context.
            try {
              if (cq != null) {
                cq.Ek();
              }
            } catch(Exception) {
            }
            if (tableContext != null) {
              tableContext.tG();
            }
          }
        }
      }
      return newRows;
    }

  }

  #endregion // SYS_WRITE_RESULTS

  #region SYS_OPTIONS

  internal sealed class Clr : CFB {

    #region Field Indexes

    static public readonly int O = 0;
    static public readonly int s = 1;

    #endregion // Field Indexes

    public Clr()
      : base("sys_options") {
    }

    public override void kh() {
      cct = 2;
      ccu = new Clt[0];
      // base.O must be written explicitly because this class's static index field O hides the
      // inherited column array.
      base.O = new uNu[cct + ccu.Length];

      base.O[O] = this.o(O, "Name", 255);
      base.O[s] = this.o(s, "Value", 2000);
      base.kh();
    }

    public override Car<ICF> CX(PG connection, CoN schemaOptions, uCN resultOptions) {
      Car<ICF> rs1 = GetOptionRows();

      // We're being asked to filter the results. We'll implement some reasonable filter capabilities. 
      // Implements filtering on simple predicates. 
      CQz w = schemaOptions.Wb();

      // Filtering applies only to a Ctu whose P() is a Ctt and whose J() and K() are non-null; any
      // other predicate returns every option row.
      if(w is Ctu) {
        Ctu p = (Ctu)w;
        if(p.P() is Ctt && p.J() != null && p.K() != null) {
          try {
            return FilterRows(p.N(), p.J(), p.K().Xy().N(null), rs1);
          } catch(Exception e) {
            throw new Fa("", Imz.K(e), e);
          }
        }
      }

      return rs1;
    }

    /// <summary>
    /// Keeps rows whose named column is non-null and matches the value. For LIKE, detected with
    /// ImN.r, the value goes through vP.P after vE.ob. For an exact "=", ImN.r is used. Any other
    /// operator matches no rows.
    /// </summary>
    private static Car<ICF> FilterRows(string columnName, string opName, string comparedToValue, Car<ICF> rs1) {
      Car<ICF> columns = new Car<ICF>();
      IIx<ICF> i3 = rs1.x();
      try {
      // Apply the supplied filter, based on the select operator type. 
      while(i3.MoveNext()) {
        ICF objectValue = i3.get_Current();
        string fieldValue = objectValue.OC(columnName);

        // For now, we're only supporting simple predicates that compare a field against a value.
        // Other comparators (functions, field-to-field) are not supported. This means that we'll match
        // literal field names, then literal attributes/datasources.
        if(fieldValue != null) {
          bool v = false;
          if(ImN.r(opName, "LIKE")) {
            v = vP.P(fieldValue, vE.ob(comparedToValue));
          } else if(opName.Equals("=")) {
            v = ImN.r(fieldValue, comparedToValue);
          }

          if(v) {
            columns.Add(objectValue);
          }
        }
      };
      } finally {
         if(i3 != null) {
          i3.Dispose();
         }
      }
      return columns;
    }

    private ICF CreateRow(string name, string value) {
      IIv rowBuffer = new IIv(base.O.Length);
      rowBuffer.P(base.O.Length);
      rowBuffer.e(Clr.O, name);
      rowBuffer.e(Clr.s, value);

      ICF newRow = new ICl(new uzx("", new ICS(false, p, rowBuffer, null)), true);
      return newRow;
    }

    private Car<ICF> GetOptionRows() {
      Car<ICF> columns = new Car<ICF>();

      // Produces one row per uNv value whose IBI.O.N result is non-null. Strings, bools and ints
      // are stored through ToString, a string array such as {"a","b"} becomes "a,b", and values of
      // any other type are left out.
      Array X = Enum.GetValues(typeof(uNv));
      if(X != null) {
        for(int p = 0;p<X.Length;p++) {
          uNv r = (uNv)X.GetValue(p);
          
          // Convert it into a string representation. 
          // Array values are flattened into a comma-delimited list of the values. The client must
          // then unflatten the value.
          object attValue = IBI.O.N(r);
          if(attValue != null) {
            if(attValue is string || attValue is bool || attValue is int) {
              columns.Add(CreateRow(Enum.GetName(typeof(uNv), r), attValue.ToString()));
            } else if(attValue is string[]) {
              Imm w = new Imm();
              string[] strvalues = (string[])attValue;
              for(int i = 0;i < strvalues.Length;i++) {
                if(i != 0) {
                  w.OG(",");
                }
                w.OG(strvalues[i]);
              }
              columns.Add(CreateRow(Enum.GetName(typeof(uNv), r), w.ToString()));
            }
          }
        }
      }

      return columns;
    }

  }

  #endregion // SYS_OPTIONS

  #region SYS_CONNECTION_HIERARCHY

  internal sealed class ClE : CFB {

    #region Field Indexes

    static public readonly int S = 0;
    static public readonly int L = 1;

    #endregion // Field Indexes

    /// <summary>
    /// Each entry becomes one row; its text without the first character names the resource to read.
    /// </summary>
    static public readonly string[] v = CN.nx;

    public ClE()
      : base("sys_connection_hierarchy") {
    }

    public override void kh() {
      cct = 2;
      ccu = new Clt[0];
      O = new uNu[cct + ccu.Length];

      O[S] = this.o(S, "Context", 255);
      O[L] = this.o(L, "Definition", 20000);

      base.kh();
    }


    public override Car<ICF> CX(PG connection, CoN schemaOptions, uCN resultOptions) {
      string context = c(schemaOptions, "Context", resultOptions);
      Car<ICF> rs = new Car<ICF>(); 
      for(int i = 0;i<ClE.v.Length;i++) {
        String ctx = ClE.v[i];
        // Bypass any rows that don't match the context, if one was specified. 
        if(context != null && !vE.pb(context, ctx)) {
          continue; 
        }
        // Drops the first character, so an entry "Xabc" reads the resource "abc".
        String hierarchy = ctx.Substring(1); 
        String definition; 
        try {
          definition = (String)vE.yk("HierarchyData", hierarchy);
        } catch(Exception e) {
          // A failed resource read is rethrown through CNC.P, naming the resource that failed.
          throw CNC.P("Core", "Error reading the resource file : '{0}'", e, hierarchy);
        }
        IIv rowBuffer = new IIv(O.Length);
        rowBuffer.P(O.Length);
        rowBuffer.e(ClE.S, ctx);
        rowBuffer.e(ClE.L, definition);
        ICF newRow = new ICl(new uzx("", new ICS(false, p, rowBuffer, null)), true);
        rs.Add(newRow);
      }
      return rs;
    }

  }

  #endregion // SYS_CONNECTION_HIERARCHY

  #region SYS_INFORMATION

  internal sealed class Cla : CFB {

    #region Field Indexes

    static public readonly int k = 0;
    static public readonly int X = 1;
    static public readonly int b = 2;
    static public readonly int D = 3;
    static public readonly int j = 4;
    static public readonly int f = 5;
    static public readonly int c = 6;
    static public readonly int i = 7;
    static public readonly int P = 8;
    static public readonly int g = 9;

    #endregion // Field Indexes

    public Cla()
      : base("sys_information") {
    }

    public override void kh() {
      cct = 10;
      ccu = new Clt[0];
      O = new uNu[cct + ccu.Length];

      O[k] = this.o(k, "Product", 255);
      O[X] = this.o(X, "Version", 2000);
      O[b] = this.o(b, "Datasource", 255);
      O[D] = this.o(D, "NodeId", 2000);
      O[j] = this.o(j, "HelpURL", 2000);
      O[f] = this.o(f, "License", 255);
      O[c] = this.o(c, "Location", 4096);
      O[i] = this.o(i, "Environment", 255);
      O[P] = this.o(P, "DataSyncVersion", 255);
      O[g] = this.o(g, "DataSyncCategory", 255);

      base.kh();
    }

    /// <summary>
    /// Always returns exactly one row, each slot read from CN.Q with its own column name.
    /// </summary>
    public override Car<ICF> CX(PG connection, CoN schemaOptions, uCN resultOptions) {
      Car<ICF> rs = new Car<ICF>();

      IIv rowBuffer = new IIv(O.Length);
      rowBuffer.P(O.Length);

      rowBuffer.e(Cla.k, CN.Q("Product"));
      rowBuffer.e(Cla.X, CN.Q("Version"));
      rowBuffer.e(Cla.b, CN.Q("Datasource"));
      rowBuffer.e(Cla.D, CN.Q("NodeId"));
      rowBuffer.e(Cla.j, CN.Q("HelpURL"));
      rowBuffer.e(Cla.f, CN.Q("License"));
      rowBuffer.e(Cla.c, CN.Q("Location"));
      rowBuffer.e(Cla.i, CN.Q("Environment"));
      rowBuffer.e(Cla.P, CN.Q("DataSyncVersion"));
      rowBuffer.e(Cla.g, CN.Q("DataSyncCategory"));

      ICF newRow = new ICl(new uzx("", new ICS(false, p, rowBuffer, null)), true);
      rs.Add(newRow);
      return rs;
    }

  }

  #endregion // SYS_INFORMATION

  #region Schema Table Base Class

  /// <summary>
  /// P(CFH) must be called before the column builder, because that builder reads T.U and T is
  /// otherwise null.
  /// </summary>
  internal class Clt {

    public readonly string x;  //Name
    public readonly string b;  //Type

    private CFH T;


    public Clt(string Name, string Type) {
      this.x = Name;
      this.b = Type;
    }

    public void P(CFH connectionInfo) {
      this.T = connectionInfo;
    }

	public uNu P(int idx, string objectName) {
	   // Object and table names each appear twice. When T.U is set, every name, including the two
	   // literal ones, is passed through vE.ol; otherwise the names are used as given.
	   uNu column = new uNx(idx, T.U ? vE.ol("EvdeFen"):"EvdeFen", T.U ? vE.ol("Dynamics365"):"Dynamics365", T.U ? vE.ol(objectName):objectName, T.U ? vE.ol(objectName):objectName, T.U ? vE.ol(this.x):this.x, T.U ? vE.ol(this.x):this.x, 16, 0, 255, 0, 0, false, false, false, true, false, false, false, null, null, null);
	   return column;
	}

  }

  #endregion

}
