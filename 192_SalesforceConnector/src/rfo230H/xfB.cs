/*
 * Describes a report's columns for schema output. Pc saves the context, fetches the report's
 * "/describe" response and hands it to xfE with this object as listener. xfE calls QJ once per
 * column, and QJ writes one schema row into the saved context. The context must be stored before
 * the describer runs, because QJ reads it.
 */
using System;

namespace rfo230H {

class xfB : xfy, xfx {

  private AVM currentContext;

  private bool supportNativeDataType;

  public override void Pc(AVM l) {
    this.currentContext = l;
    base.QT(l);
    ARZ tableInfo = gI.W(l, this.w, true);
    string reportId = tableInfo.Ks("other:reportId");
    // When this setting is false, SystemDataType is written as null.
    this.supportNativeDataType = ((ft)dif).sv("SupportNativeDataType", false);
    xZ request = gI.dk((ft)dif);
    request.vl(xft.k(l, reportId) + "/describe");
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

    xfE describer = new xfE((ft)dif, this);
    try 
    {
      describer.j(response);
    }
    finally 
    {
      try 
      {
        // The describer's JSON is disposed even when parsing throws; an exception from the
        // disposal itself is ignored.
        describer.L();
      }
      catch (Exception)
      {
      }

    }

  }

  public void QJ(xfo l) {
    this.currentContext.HU("BaseCatalogName", dif.AU());
    this.currentContext.HU("BaseSchemaName", dif.Ao());
    this.currentContext.HU("TableName", this.w);
    this.currentContext.HU("IsKey", "false");
    // The column label passes through Ec.DE to become ColumnName; the raw column key goes to
    // internalcolumnname.
    this.currentContext.HU("ColumnName", Ec.DE(l.C));
    this.currentContext.HU("DataTypeName", l.d);
    this.currentContext.HU("SystemDataType", this.supportNativeDataType ? l.s : null);
    this.currentContext.HU("internalcolumnname", l.h);
    this.currentContext.HU("NumericScale", this.C(this.currentContext.iK()));
    this.currentContext.HU("NumericPrecision", this.M(this.currentContext.iK(), l.d));
    this.x(this.currentContext.iK());
    this.currentContext.iU();
  }
}

}
