/*
 * Parses a report response into grouping trees and aggregate labels for the row handlers.
 * M(response) loads the JSON, caches the format and loads grouping column metadata keyed by
 * grouping level. n and Y walk groupingsDown and groupingsAcross into maps from each leaf key to
 * an xfI, whose list holds the leaf followed by its ancestors. M() returns aggregate labels in
 * report order. Every helper moves one shared JSON cursor, so each saves and restores its
 * position, and j releases the JSON.
 */
namespace rfo230H {

sealed class xfH {

  private readonly bool booleansAsStrings;

  private readonly bool currencyAsDouble;

  private readonly bool binaryType;

  private readonly AM json;

  /// <summary>
  /// Keyed by grouping level (djb) and filled by LoadGroupings; ParseGroupings looks up the entry
  /// for each tree depth.
  /// </summary>
  private readonly AcR<int, xfH.xk> downGroupings = new AcR<int, xfH.xk>();

  private readonly AcR<int, xfH.xk> acrossGroupings = new AcR<int, xfH.xk>();

  private xfu format = xfu.Unknown;

  public xfH(ft settings) {
    this.json = new AM();
    this.json.D(true);
    this.binaryType = settings.sv("ReportBinaryType", false);
    this.currencyAsDouble = settings.sv("CurrencyFieldsAsDouble", false);
    this.booleansAsStrings = settings.sv("DBAmpBooleansAsStrings", false);
  }

  public void M(string response) {
    this.json.C(response);
    this.format = this.u();
    this.LoadGroupings();
  }

  /// <summary>
  /// The group key is the leaf's key. The list runs leaf first up to the root: a leaf under one
  /// parent gives [leaf, parent].
  /// </summary>
  private xfI BuildGroup(xfH.xf node) {
    xfI group = new xfI();
    group.o = node.S().Q;
    group.H = new xxI<xfA>();
    group.H.Add(node.S());
    xfH.xf parent = node.Y();
    while (parent != null) {
      group.H.Add(parent.S());
      parent = parent.Y();
    }

    return group;
  }

  /// <summary>
  /// True only when the path exists and has at least one element; the cursor is restored either
  /// way.
  /// </summary>
  private bool HasChildren(string path) {
    if (!this.json.O(path)) {
      return false;
    }

    string current = this.json.e();
    this.json.S(path);
    bool result = this.json.L() > 0;
    this.json.S(current);
    return result;
  }

  public IcB<string> M() {
    IcB<string> labels = new IcB<string>();
    AcR<string, string> aggregateLabels = this.GetAggregateLabels();
    // With no aggregate column info an empty list is returned, and the aggregates list is never
    // read.
    if (aggregateLabels.Y() == 0) {
      return labels;
    }

    this.json.S("/json/reportMetadata/aggregates");
    for (int i = 0; i < this.json.L(); i++) {
      // Each name under reportMetadata/aggregates is mapped to its label from aggregateColumnInfo,
      // so label order follows the report's aggregate order.
      labels.Add(aggregateLabels.W(Ec.ek(this.json.M(i), true)));
    }

    return labels;
  }

  public AcR<string, xfI> n() {
    AcR<string, xfI> groups = new AcR<string, xfI>();
    this.ParseGroupings(this.downGroupings, groups, "/json/groupingsDown/groupings/", null, 0);
    return groups;
  }

  public AcR<string, xfI> Y() {
    AcR<string, xfI> groups = new AcR<string, xfI>();
    this.ParseGroupings(this.acrossGroupings, groups, "/json/groupingsAcross/groupings/", null, 0);
    return groups;
  }

  private void ParseGroupings(AcR<int, xfH.xk> groupings, AcR<string, xfI> result, string path, xfH.xf parent, int level) {
    // Returns at once when this direction has no grouping metadata; for Summary reports Y
    // therefore yields an empty map.
    if (groupings.Y() == 0) {
      return;
    }

    this.json.S(path);
    // Throws when the cursor's current node is not named "groupings".
    if (!this.json.D().Equals("groupings")) {
      throw new os("", "This method should be used to parse the groupings tree.");
    }

    string keyPath = path + "[{0}]/key";
    string valuePath = path + "[{0}]/value";
    string labelPath = path + "[{0}]/label";
    string childPath = path + "[{0}]/groupings/";
    // Bracket indexes run from 1 to the element count.
    for (int i = 1; i <= this.json.L(); i++) {
      string index = Ec.Di(i);
      xfH.xf node = new xfH.xf(new xfA());
      node.j(level);
      node.O(parent);
      node.x(this.ReadValue(Ec.fW(valuePath, index)));
      node.t(this.ReadValue(Ec.fW(keyPath, index)));
      node.a(this.ReadValue(Ec.fW(labelPath, index)));
      // Column name and type come from the grouping metadata at the same depth, with the root
      // level at 0.
      node.L(groupings.W(level).u);
      node.n(Ius.B(groupings.W(level).w));
      // Nodes without child groupings become groups in the result. Nodes with children recurse one
      // level deeper and carry the node as parent.
      if (!this.HasChildren(Ec.fW(childPath, index))) {
        xfI group = this.BuildGroup(node);
        result.Pi(group.o, group);
      } else {
        this.ParseGroupings(groupings, result, Ec.fW(childPath, index), node, level + 1);
        // The recursion moves the cursor, so it is reset to this path before the loop condition
        // calls L() again.
        this.json.S(path);
      }
    }

  }

  public xfu u() {
    if (this.format != xfu.Unknown) {
      return this.format;
    }

    this.json.S("/json/reportMetadata/reportFormat/");
    return xft.O(Ec.ek(this.json.J(), true));
  }

  public void j() {
    this.json.Dispose();
  }

  /// <summary>
  /// Returns null when the path is absent or the node kind is 5. For kind 1 the elements are joined
  /// with ";", so elements a, b, c give "a;b;c", and no elements give null. Any other kind returns
  /// the node's text. The cursor is restored on every path.
  /// </summary>
  private string ReadValue(string path) {
    if (!this.json.O(path)) {
      return null;
    }

    string current = this.json.e();
    this.json.S(path);
    int kind = this.json.i();
    if (kind == 5) {
      this.json.S(current);
      return null;
    }

    xxg builder = new xxg();
    if (kind != 1) {
      builder.im(Ec.ek(this.json.J(), true));
    } else {
      int count = this.json.L();
      if (count == 0) {
        this.json.S(current);
        return null;
      }

      for (int i = 0; i < count; i++) {
        builder.im(Ec.ek(this.json.M(i), true));
        if (i < count - 1) {
          builder.im(";");
        }
      }

    }

    this.json.S(current);
    return builder.ToString();
  }

  private AcR<string, string> GetAggregateLabels() {
    AcR<string, string> labels = new AcR<string, string>();
    this.json.S("/json/reportExtendedMetadata/aggregateColumnInfo/");
    string labelPath = "/json/reportExtendedMetadata/aggregateColumnInfo/{0}/label";
    for (int i = 0; i < this.json.L(); i++) {
      // Entries are keyed by the aggregate column key and hold its label.
      labels.Pi(this.json.k(i), this.ReadValue(Ec.fW(labelPath, this.json.k(i))));
    }

    return labels;
  }

  /// <summary>
  /// In a Summary report every grouping is a down ("Rows") grouping keyed by level. In other
  /// formats the groupings are collected by name, and then the report's down and across name lists
  /// decide which map each one joins.
  /// </summary>
  private void LoadGroupings() {
    bool isSummary = this.format == xfu.Summary;
    AcR<string, xfH.xk> byName = null;
    if (!isSummary) {
      byName = new AcR<string, xfH.xk>();
    }

    this.json.S("/json/reportExtendedMetadata/groupingColumnInfo/");
    string labelPath = "/json/reportExtendedMetadata/groupingColumnInfo/{0}/label";
    string typePath = "/json/reportExtendedMetadata/groupingColumnInfo/{0}/dataType";
    string levelPath = "/json/reportExtendedMetadata/groupingColumnInfo/{0}/groupingLevel";
    for (int i = 0; i < this.json.L(); i++) {
      xfH.xk grouping = new xfH.xk();
      grouping.C = this.json.k(i);
      grouping.u = this.ReadValue(Ec.fW(labelPath, grouping.C));
      grouping.w = xft.S(this.ReadValue(Ec.fW(typePath, grouping.C)), this.currencyAsDouble, this.booleansAsStrings, this.binaryType);
      // The groupingLevel text is parsed into the level key.
      grouping.djb = Ec.ic(this.ReadValue(Ec.fW(levelPath, grouping.C)));
      if (isSummary) {
        grouping.j = "Rows";
        this.downGroupings.Pi(grouping.djb, grouping);
      } else {
        byName.Pi(grouping.C, grouping);
      }
    }

    if (!isSummary) {
      this.MapDownGroupings(byName);
      this.MapAcrossGroupings(byName);
    }

  }

  /// <summary>
  /// Each across name must match a grouping column, or a "500" error is thrown. Down and across
  /// keep separate maps, so both may use the same levels.
  /// </summary>
  private void MapAcrossGroupings(AcR<string, xfH.xk> byName) {
    this.json.S("/json/reportMetadata/groupingsAcross/");
    string namePath = "/json/reportMetadata/groupingsAcross/[{0}]/name";
    for (int i = 1; i <= this.json.L(); i++) {
      string name = this.ReadValue(Ec.fW(namePath, Ec.Di(i)));
      if (byName.ContainsKey(name)) {
        xfH.xk grouping = byName.W(name);
        grouping.j = "Columns";
        this.acrossGroupings.Pi(grouping.djb, grouping);
      } else {
        throw xgA.B("500", "The report grouping information could not be found for field: {0}", new object[] {
          name
        });
      }
    }

  }

  /// <summary>
  /// Same as MapAcrossGroupings, but names are marked "Rows" and added to the down map.
  /// </summary>
  private void MapDownGroupings(AcR<string, xfH.xk> byName) {
    this.json.S("/json/reportMetadata/groupingsDown/");
    string namePath = "/json/reportMetadata/groupingsDown/[{0}]/name";
    for (int i = 1; i <= this.json.L(); i++) {
      string name = this.ReadValue(Ec.fW(namePath, Ec.Di(i)));
      if (byName.ContainsKey(name)) {
        xfH.xk grouping = byName.W(name);
        grouping.j = "Rows";
        this.downGroupings.Pi(grouping.djb, grouping);
      } else {
        throw xgA.B("500", "The report grouping information could not be found for field: {0}", new object[] {
          name
        });
      }
    }

  }

  /// <summary>
  /// Tree node used while parsing groupings. Its setters write into the wrapped xfA, and the parent
  /// link lets BuildGroup walk up to the root.
  /// </summary>
  internal sealed class xf {
    
    private readonly xfA value;
    
    private xfH.xf parent;
    
    private int level;
    
    private readonly IcB<xfH.xf> children;
    public xf(xfA value) {
      this.children = new IcB<xfH.xf>();
      this.value = value;
    }

    public xfA S() {
      xfA result = this.value;
      return result;
    }

    public xfH.xf Y() {
      xfH.xf result = this.parent;
      return result;
    }

    public void x(string v) {
      this.value.e = v;
    }

    public void t(string v) {
      this.value.Q = v;
    }

    public void n(int v) {
      this.value.j = v;
    }

    public void L(string v) {
      this.value.M = v;
    }

    public void a(string v) {
      this.value.i = v;
    }

    public void O(xfH.xf v) {
      this.parent = v;
    }

    public void j(int v) {
      this.level = v;
    }
  }

  /// <summary>
  /// Grouping column metadata: label u, mapped type w, column key C, direction j ("Rows" or
  /// "Columns") and level djb.
  /// </summary>
  internal sealed class xk {
    
    public string u;
    
    public string w;
    
    public string C;
    
    public string j;
    
    public int djb;
  }
}

}
