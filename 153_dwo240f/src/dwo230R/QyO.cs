/*
 * Handles a CREATE statement: after U(context), Exec reads the "connection" and "query" objects
 * from the context, rejects unsupported table types, parses the table through QKN.F and hands the
 * result to CreateTable. CreateTable builds a destination whose entity headers pair "other:uri"
 * with a ".csv" path. It then asks the generator from dtd.JU() to create a table from columns
 * built by GetOutputColumns, which optionally adds a RowNumber column.
 */
using System;
using MelmeTro;

namespace dwo230R {
internal class QyO:QGx, RSBOperation {
    public void Exec(RSBContext context) {
        U(context);

        sG connection = (sG) context.GetObject("connection");
        BRO query = (BRO) context.GetObject("query");

        Bey createStatement = query.H();

        String tableType = createStatement.Q();
        // Only a table type for which KK.aG holds is accepted; any other value is reported through
        // Qyx.I with the type in the message.
        if(!KK.aG(tableType)) {
            throw Qyx.I("The 'CREATE' statement with table type '{0}' is not supported.", tableType);
        }

        QKN tableParser;
        try {
            tableParser = QKN.F(context, l, createStatement.X(), connection.Js());
            CreateTable(createStatement.X(), createStatement.Y(), tableParser.R);
        } catch(Exception e) {
            throw new RSBException("", KK.BG(e));
        }
    }

    private void CreateTable(String tableName, BFU<BFW> columns, bool hasResourceColumn) {
      BZN[] outputColumns = GetOutputColumns(tableName, columns, dtd, hasResourceColumn);

      BmU<String> entityHeaders = new BmU<String>();

      entityHeaders.Add("other:uri");

      String destinationUri = l.GetAttr("URI");
      String localFileName = tableName;
      Nly destination;
      // When the IsDestination setting, read through KK.Rk with false, holds, KK.Bo is applied to
      // the table name with "/" and jBZ.N() before the name goes into the URI.
      bool isFile = !KK.Rk(dtd.OP("IsDestination"), false);
      if(!isFile) {
        localFileName = KK.Bo(localFileName, "/", jBZ.N());
      }

      // jBZ.N() is appended to the URI unless KK.mG accepts it as is; the file name and ".csv"
      // follow.
      entityHeaders.Add((KK.mG(destinationUri, jBZ.N(), false)? destinationUri : destinationUri + jBZ.N()) + localFileName + ".csv");

      destination = new Nly(dtd.Ou(), dtd.Os(), tableName, "TABLE", null, null, false, entityHeaders);

      Bls generator = dtd.JU();

      // Vj(destination) runs before OG, which builds its table reference from destination.o() and
      // destination.E().
      generator.Vj(destination);

      generator.OG(new Bsy(destination.o(), destination.E(), tableName), outputColumns);
    }

    private BZN[] GetOutputColumns(String tableName, BFU<BFW> column_defs, sG connection, bool includeResource) {
      // There is one slot per definition, plus one when includeResource is set; e.g. 3 definitions
      // with a resource column give 4 slots, with RowNumber at index 3.
      BZN[] retValue = new BZN[(column_defs.C() + (includeResource? 1 : 0))];

      for(int i = 0; i < column_defs.C(); i++) {
        BFW column_def = column_defs.R(i);

        // The size is 2000 when KK.aG holds for column_def.N; otherwise it is int.Parse of N,
        // which throws on non-numeric text.
        retValue[i] = new BZN(-1, connection.Ou(), connection.Os(), tableName, tableName, column_def.l, column_def.l, BdO.iO(column_def.G), KK.aG(column_def.N)? 2000 : int.Parse(column_def.N), 0, 0, false, false, false, true, false, false, false, null, null, null);
      }

      if(includeResource) retValue[column_defs.C()] = new BZN(-1, connection.Ou(), connection.Os(), tableName, tableName, "RowNumber", "RowNumber", 12, 2000, 0, 0, false, false, false, true, false, true, true, null, null, null);

      return retValue;
    }

    public string Info() {
        string data = null;
        return data;
    }
}
}
