/*
 * Produces the single row of sys_information. DefineColumns lays out ten text columns at the
 * indexes in the static fields. GetRows fills one record by calling App.Events.n.O with each
 * column's name. The connection, filter and parameters passed to GetRows are not read, so every
 * query returns the same one row.
 */
using System;
using System.Data.Common;




namespace App.Events {
  internal sealed class InformationTable : JoA {
    public InformationTable() : base("sys_information") {
    }

    public override void DefineColumns() {
      // Widths differ: Version, NodeId and HelpURL take 2000, Location 4096, and the rest 255. The
      // length 10 must exceed the highest index, 9.
      this.bsw = new ColumnDescriptor[10];
      this.bsw[InformationTable.ProductColumn] = this.i(InformationTable.ProductColumn, "Product", 255);
      this.bsw[InformationTable.VersionColumn] = this.i(InformationTable.VersionColumn, "Version", 2000);
      this.bsw[InformationTable.DatasourceColumn] = this.i(InformationTable.DatasourceColumn, "Datasource", 255);
      this.bsw[InformationTable.NodeIdColumn] = this.i(InformationTable.NodeIdColumn, "NodeId", 2000);
      this.bsw[InformationTable.HelpUrlColumn] = this.i(InformationTable.HelpUrlColumn, "HelpURL", 2000);
      this.bsw[InformationTable.LicenseColumn] = this.i(InformationTable.LicenseColumn, "License", 255);
      this.bsw[InformationTable.LocationColumn] = this.i(InformationTable.LocationColumn, "Location", 4096);
      this.bsw[InformationTable.EnvironmentColumn] = this.i(InformationTable.EnvironmentColumn, "Environment", 255);
      this.bsw[InformationTable.DataSyncVersionColumn] = this.i(InformationTable.DataSyncVersionColumn, "DataSyncVersion", 255);
      this.bsw[InformationTable.DataSyncCategoryColumn] = this.i(InformationTable.DataSyncCategoryColumn, "DataSyncCategory", 255);
      base.DefineColumns();
    }

    public override RecordList<qyA> GetRows(ConnectionHandle intf, JZW filter, CommandParameterSet info) {
      RecordList<qyA> list = new RecordList<qyA>();

      ColumnDescriptor[] cols = r(bsw, null);
      UserInputStore sr = T(cols);

      // The record is sized to the cols from r(bsw, null), so each index written below must fall
      // inside that length.
      qeK rec = new qeK(cols.Length);
      rec.s(cols.Length);
      rec.n(InformationTable.ProductColumn, App.Events.n.O("Product"));
      rec.n(InformationTable.VersionColumn, App.Events.n.O("Version"));
      rec.n(InformationTable.DatasourceColumn, App.Events.n.O("Datasource"));
      rec.n(InformationTable.NodeIdColumn, App.Events.n.O("NodeId"));
      rec.n(InformationTable.HelpUrlColumn, App.Events.n.O("HelpURL"));
      rec.n(InformationTable.LicenseColumn, App.Events.n.O("License"));
      rec.n(InformationTable.LocationColumn, App.Events.n.O("Location"));
      rec.n(InformationTable.EnvironmentColumn, App.Events.n.O("Environment"));
      rec.n(InformationTable.DataSyncVersionColumn, App.Events.n.O("DataSyncVersion"));
      rec.n(InformationTable.DataSyncCategoryColumn, App.Events.n.O("DataSyncCategory"));
      list.Add(new qyt(new qoy("", new qyn(false, sr, rec, null)), true));

      return list;
    }

    /// <summary>
    /// These indexes fix both the position of each descriptor in bsw and the slot written in the
    /// record.
    /// </summary>
    public static readonly int ProductColumn = 0;
    public static readonly int VersionColumn = 1;
    public static readonly int DatasourceColumn = 2;
    public static readonly int NodeIdColumn = 3;
    public static readonly int HelpUrlColumn = 4;
    public static readonly int LicenseColumn = 5;
    public static readonly int LocationColumn = 6;
    public static readonly int EnvironmentColumn = 7;
    public static readonly int DataSyncVersionColumn = 8;
    public static readonly int DataSyncCategoryColumn = 9;
  }
}
