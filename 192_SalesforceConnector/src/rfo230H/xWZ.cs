/*
 * Fetches a report with details left out and turns each of its grouped fact entries into one
 * output row. xfH parses the response and builds three things from it: the down-grouping map, the
 * across-grouping map and the aggregate labels. Matrix reports get an xb handler and Summary
 * reports get an xc handler. BP then walks the raw response under the factMap path and passes each
 * entry to the handler's NQ. Other formats produce no rows. parser.M must run before n, Y and M
 * are called, because it loads the grouping metadata those calls read.
 */
using System;

namespace rfo230H {

class xWZ : xWV, VI {

  public void Pc(AVM context) {
    this.QT(context);
    string table = context.yE("table");
    ARZ tableInfo = gI.W(context, table, true);
    xZ request = gI.dk((ft)dif);
    // The report URL is the report id path with "?includeDetails=false" appended, so the response
    // carries groupings and aggregates but no detail rows.
    request.vl(xft.k(context, tableInfo.Ks("other:reportId") + "?includeDetails=false"));
    request.S("Bearer " + xWV.G(dic));
    rfo230H.xE connection = new rfo230H.xE(request);
    xg reader = new xg();
    connection.p(reader);
    string response;
    try 
    {
      // The connection is closed in the finally block even when the read throws.
      response = reader.C(connection, "GET");
    }
    finally 
    {
      connection.G();
    }

    xfH parser = new xfH((ft)dif);
    parser.M(response);
    xfu format = parser.u();
    // Tabular and other formats fall through here and write nothing.
    if (format == xfu.Matrix || format == xfu.Summary) {
      BA handler;
      if (format == xfu.Matrix) {
        handler = new xWZ.xb(parser.n(), parser.Y(), parser.M());
      } else {
        handler = new xWZ.xc(parser.n(), parser.M());
      }

      try 
      {
        // The parser's JSON is released once the handler holds the grouping maps; the later row
        // pass reads the raw response string instead.
        parser.j();
      }
      catch (Exception)
      {
      }

      BP rows = new BP(context);
      rows.q(handler);
      rows.F(true);
      // Each element under the factMap path reaches the handler with its path in the row's
      // "_repeatpath" field, and that path is where the group keys come from.
      rows.a(response, "/json/factMap/*/");
      try 
      {
        rows.Nd();
      }
      catch (Exception)
      {
      }

    }

  }

  public string gy() {
    string str = null;
    return str;
  }

  /// <summary>
  /// Summary-report row handler. For each factMap entry it writes the down-group values and then
  /// the aggregates, and emits a row only when the entry's down key names a known group.
  /// </summary>
  internal class xc : BA {

    public virtual void NQ(AVM context) {
      xRV row = context.iK();
      if (!this.WriteDownGrouping(context, row.wK("_repeatpath"))) {
        return;
      }

      this.WriteAggregates(context);
      context.iU();
    }

    protected void WriteAggregates(AVM context) {
      // The count comes from the row's "aggregates.label" entries. The i-th "aggregates.value" is
      // written under the i-th label of aggregateLabels, so the two must line up by position.
      int count = context.iK().wb("aggregates.label");
      int index = 0;
      while (index < count) {
        context.HU(this.aggregateLabels.lZ(index), context.iK().lX("aggregates.value", index));
        index++;
      }

    }

    /// <summary>
    /// Returns false without writing anything when the key is missing or unknown, and callers then
    /// skip the entry.
    /// </summary>
    protected bool WriteDownGrouping(AVM context, string repeatPath) {
      string key = this.GetDownKey(repeatPath);
      if (key != null && this.downGroups.ContainsKey(key)) {
        foreach (xfA value in this.downGroups.W(key).H) {
          // The group's list holds the leaf value and then each ancestor, so one column is written
          // per grouping level. For type 16 the label is written, or null when the raw value is
          // null; other types write the raw value.
          context.HU(value.M, value.j == 16 ? (value.e == null ? null : value.i) : value.e);
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Takes the text between "/json/factMap/" and "!". For example, "/json/factMap/0_1!2/" gives
    /// "0_1". Paths outside factMap give null.
    /// </summary>
    private string GetDownKey(string repeatPath) {
      if (repeatPath != null && repeatPath.StartsWith("/json/factMap/")) {
        return xxQ.V(repeatPath, "/json/factMap/".Length, repeatPath.IndexOf("!"));
      }

      return null;
    }


    private readonly AcR<string, xfI> downGroups;
    private readonly IcB<string> aggregateLabels;

    public xc(AcR<string, xfI> downGroups, IcB<string> aggregateLabels) {
      this.aggregateLabels = aggregateLabels;
      this.downGroups = downGroups;
    }
  }

  /// <summary>
  /// Matrix-report row handler. A row is emitted only when both the down key and the across key
  /// name known groups; if the across group is unknown, down values may already be written but iU
  /// is not called.
  /// </summary>
  internal sealed class xb : xWZ.xc {

    public override void NQ(AVM context) {
      xRV row = context.iK();
      string repeatPath = row.wK("_repeatpath");
      if (!this.WriteDownGrouping(context, repeatPath)) {
        return;
      }

      string key = this.GetAcrossKey(repeatPath);
      if (key != null && this.acrossGroups.ContainsKey(key)) {
        foreach (xfA value in this.acrossGroups.W(key).H) {
          context.HU(value.M, value.j == 16 ? (value.e == null ? null : value.i) : value.e);
        }

        this.WriteAggregates(context);
        context.iU();
      }

    }

    private string GetAcrossKey(string repeatPath) {
      if (repeatPath != null && repeatPath.StartsWith("/json/factMap/")) {
        // Takes the text after "!" without a trailing slash. For example, "/json/factMap/0_1!2/" gives "2".
        int end = repeatPath.EndsWith("/") ? repeatPath.Length - 1 : repeatPath.Length;
        return xxQ.V(repeatPath, repeatPath.IndexOf("!") + 1, end);
      }

      return null;
    }


    private readonly AcR<string, xfI> acrossGroups;

    public xb(AcR<string, xfI> downGroups, AcR<string, xfI> acrossGroups, IcB<string> aggregateLabels) : base(downGroups, aggregateLabels) {
      this.acrossGroups = acrossGroups;
    }
  }

}

}
