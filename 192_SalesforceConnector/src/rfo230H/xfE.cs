/*
 * Reads a report describe response and reports each column to the listener, one xfo per column.
 * The format is read once. Tabular reports list detailColumnInfo; other formats list
 * aggregateColumnInfo and then groupingColumnInfo. All reads share one JSON cursor, so ReadValue
 * restores the cursor position after every lookup.
 */
namespace rfo230H {

sealed class xfE {

  private readonly bool binaryType;

  private readonly bool currencyAsDouble;

  private readonly bool booleansAsStrings;

  private readonly AM json;

  private readonly xfx listener;

  private xfu format = xfu.Unknown;

  public xfE(ft settings, xfx listener) {
    this.json = new AM();
    // The three flags read below feed xft.S when a raw type is mapped to a column type.
    this.json.D(true);
    this.listener = listener;
    this.binaryType = settings.sv("ReportBinaryType", false);
    this.currencyAsDouble = settings.sv("CurrencyFieldsAsDouble", false);
    this.booleansAsStrings = settings.sv("DBAmpBooleansAsStrings", false);
  }

  public void j(string response) {
    this.json.C(response);
    this.format = this.GetReportFormat();
    this.ReadColumns();
  }

  private void ReadColumns() {
    if (this.format == xfu.Tabular) {
      this.ReadColumnInfo("/json/reportExtendedMetadata/detailColumnInfo/");
    } else {
      this.ReadColumnInfo("/json/reportExtendedMetadata/aggregateColumnInfo/");
      this.ReadColumnInfo("/json/reportExtendedMetadata/groupingColumnInfo/");
    }

  }

  private xfu GetReportFormat() {
    // The cached format is returned once it is known; in j the first call still reads it from
    // reportMetadata.
    if (this.format != xfu.Unknown) {
      return this.format;
    }

    this.json.S("/json/reportMetadata/reportFormat/");
    return xft.O(Ec.ek(this.json.J(), true));
  }

  public void L() {
    this.json.Dispose();
  }

  /// <summary>
  /// Keys under the path are read by index. ReadValue puts the cursor back on the path each time,
  /// so L() and k(i) keep counting the same node.
  /// </summary>
  private void ReadColumnInfo(string path) {
    this.json.S(path);
    string labelPath = path + "{0}/label";
    string typePath = path + "{0}/dataType";
    for (int i = 0; i < this.json.L(); i++) {
      xfo column = new xfo();
      column.h = this.json.k(i);
      column.C = this.ReadValue(Ec.fW(labelPath, column.h));
      column.s = this.ReadValue(Ec.fW(typePath, column.h));
      // The mapped type depends on the raw dataType and the currency, boolean and binary settings.
      column.d = xft.S(column.s, this.currencyAsDouble, this.booleansAsStrings, this.binaryType);
      this.listener.QJ(column);
    }

  }

  /// <summary>
  /// Returns null when the path is absent, and restores the previous cursor position otherwise.
  /// </summary>
  private string ReadValue(string path) {
    if (!this.json.O(path)) {
      return null;
    }

    string current = this.json.e();
    this.json.S(path);
    string value = Ec.ek(this.json.J(), true);
    this.json.S(current);
    return value;
  }
}

}
