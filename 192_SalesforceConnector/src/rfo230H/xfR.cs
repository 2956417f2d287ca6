/*
 * Reads a tabular report's detail rows. The first pass goes over detailColumns: xs matches each
 * column's position to the schema column with the same internal name. The second pass goes over
 * the factMap "T!T" rows: xQ writes each row's data cells in that position map's order. The first
 * pass must finish before xQ is built, because xQ takes the map xs filled.
 */
using System;

namespace rfo230H {

class xfR : xWV, VI {

  public void Pc(AVM context) {
    this.QT(context);
    string table = context.yE("table");
    ARZ tableInfo = gI.W(context, table, true);
    xZ request = gI.dk((ft)dif);
    request.vl(xft.k(context, tableInfo.Ks("other:reportId")));
    request.S("Bearer " + xWV.G(dic));
    rfo230H.xE connection = new rfo230H.xE(request);
    xg reader = new xg();
    connection.p(reader);
    string response;
    try 
    {
      response = reader.C(connection, "GET");
    }
    finally 
    {
      connection.G();
    }

    Bf bf = new Bf(context);
    xfR.xs columns = new xfR.xs(gI.Uf(dif, table));
    bf.q(columns);
    bf.a(response, "/json/reportMetadata/detailColumns");
    try 
    {
      bf.Nd();
    }
    catch (Exception)
    {
      throw;
    }

    Bf bf0 = new Bf(context);
    bf0.q(new xfR.xQ(columns.k()));
    bf0.p(BP.aku);
    bf0.D(";");
    bf0.a(response, "/json/factMap/T!T/rows");
    try 
    {
      bf0.Nd();
    }
    catch (Exception)
    {
      throw;
    }

  }

  public string gy() {
    string str = null;
    return str;
  }

  internal sealed class xQ : BA {

    public void NQ(AVM context) {
      xRV row = context.iK();
      int found = 0;
      // The loop walks positions upward until it has found as many as the map holds, skipping
      // unmatched positions. With columns at 0 and 2 it visits 0, 1 and 2.
      for (int j = 0; found < this.columns.Y(); j++) {
        if (this.columns.ContainsKey(j)) {
          found++;
          IZf column = this.columns.W(j);
          int type = column.F();
          string value = row.wK("datacells." + j + ".value");
          // Type 16 writes the cell's label when a value exists. Types accepted by Ius.k use
          // value.amount, falling back to the plain value.
          if (type == 16) {
            if (value != null) {
              value = row.wK("datacells." + j + ".label");
            }
          } else if (Ius.k(type)) {
            value = Ec.IV(row.wK("datacells." + j + ".value.amount"), value);
          }

          context.HU(column.p(), value);
        }
      }

      context.iU();
    }


    private readonly AcR<int, IZf> columns;

    public xQ(AcR<int, IZf> columns) {
      this.columns = columns;
    }
  }

  internal sealed class xs : BA {

    public AcR<int, IZf> k() {
      AcR<int, IZf> result = this.columnsByIndex;
      return result;
    }

    /// <summary>
    /// The index advances for every detail column, matched or not, so positions stay aligned with
    /// the data-cell order.
    /// </summary>
    public void NQ(AVM context) {
      string name = context.iK().wK("detailcolumns");
      if (this.columnsByName.ContainsKey(name)) {
        this.columnsByIndex.Pi(this.index, this.columnsByName.W(name));
      }

      this.index++;
    }


    private readonly AcR<string, IZf> columnsByName;
    
    private readonly AcR<int, IZf> columnsByIndex;
    
    private int index;

    /// <summary>
    /// The schema columns are indexed by "internalcolumnname", which is the key the report's detail
    /// column names are matched against.
    /// </summary>
    public xs(VQ schema) {
      this.index = 0;
      this.columnsByName = new AcR<string, IZf>();
      this.columnsByIndex = new AcR<int, IZf>();
      IZf[] columns = schema.k();
      for (int i = 0; i < columns.Length; i++) {
        IZf column = columns[i];
        this.columnsByName.Pi(column.Ks("internalcolumnname"), column);
      }

    }
  }

}

}
