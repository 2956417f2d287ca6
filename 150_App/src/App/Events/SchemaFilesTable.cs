/*
 * Lists sys_schema_files rows for the CatalogName, SchemaName and Name values T yields from the
 * filter. GetRows prepares a CP from connection and DialectSetup options and passes it to the
 * connection's K to get DqC entries. Each entry with a usable Location becomes a five-column
 * record. A null result gives an empty table, and a failure in K is rethrown as a HiveException.
 */
using System;
using System.Data.Common;




namespace App.Events {
  internal sealed class SchemaFilesTable : JoA {
    public SchemaFilesTable() : base("sys_schema_files") {
    }

    public override void DefineColumns() {
      this.bsw = new ColumnDescriptor[5];
      this.bsw[SchemaFilesTable.CatalogNameColumn] = this.i(SchemaFilesTable.CatalogNameColumn, "CatalogName", 255);
      this.bsw[SchemaFilesTable.SchemaNameColumn] = this.i(SchemaFilesTable.SchemaNameColumn, "SchemaName", 255);
      this.bsw[SchemaFilesTable.NameColumn] = this.i(SchemaFilesTable.NameColumn, "Name", 255);
      this.bsw[SchemaFilesTable.TypeColumn] = this.i(SchemaFilesTable.TypeColumn, "Type", 255);
      this.bsw[SchemaFilesTable.LocationColumn] = this.i(SchemaFilesTable.LocationColumn, "Location", 2000);
      base.DefineColumns();
    }

    public override RecordList<qyA> GetRows(ConnectionHandle intf, JZW filter, CommandParameterSet info) {
      DataConnection sqlInterface = (DataConnection)((Jol)intf).WX();
      string catalog = T(filter, "CatalogName", info);
      string schema = T(filter, "SchemaName", info);
      string name = T(filter, "Name", info);

      // K receives this CP as its last argument, so all fields are set before the call. g and j
      // come from options m16 and m55, each read with true as second argument. M is false; Q and B
      // are true.
      CP thost = new CP();
      thost.g = sqlInterface.jS(OptionKey.m16, true);
      thost.M = false;
      thost.Q = true;
      thost.B = true;
      thost.j = DialectSetup.Options.b(OptionKey.m55, true);

      DqC[] files;
      try {
        files = sqlInterface.K(catalog, schema, name, null, thost);
      } catch (Exception e) {
        throw new HiveException("", KeywordValidator.pj(e), e);
      }

      if (files == null) {
        return new RecordList<qyA>();
      }

      RecordList<qyA> list = new RecordList<qyA>();

      ColumnDescriptor[] cols = r(bsw, null);
      UserInputStore sr = T(cols);

      for (int i = 0; i < files.Length; ++i) {
        DqC file = files[i];

        // Entries for which gx holds on Location are skipped, so the table can have fewer rows
        // than files.
        string location = file.pX("Location");
        if (KeywordValidator.gx(location))
          continue;

        qeK rec = new qeK(cols.Length);
        rec.s(cols.Length);
        rec.n(SchemaFilesTable.CatalogNameColumn, file.m());
        rec.n(SchemaFilesTable.SchemaNameColumn, file.Q());
        rec.n(SchemaFilesTable.NameColumn, file.w());
        rec.n(SchemaFilesTable.TypeColumn, file.D());
        rec.n(SchemaFilesTable.LocationColumn, location);
        qyA fields = new qyt(new qoy("", new qyn(false, sr, rec, null)), true);

        list.Add(fields);
      }

      return list;
    }
    public static readonly int CatalogNameColumn = 0;
    public static readonly int SchemaNameColumn = 1;
    public static readonly int NameColumn = 2;
    public static readonly int TypeColumn = 3;
    public static readonly int LocationColumn = 4;
  }
}
