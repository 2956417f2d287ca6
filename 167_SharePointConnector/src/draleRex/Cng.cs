/*
 * Reads the items of a list in pages, within a row limit that spans calls. a() resolves the list's
 * internal name and template, sets the paging marker and page size, and groups the columns by
 * their lowercased internal name. It then sets the filter and field selection and runs Coz through
 * input.OG, which collects raw rows in base.H through ff. k() then rebuilds each raw row into a
 * positional value array: it decodes values by column type, fills the derived columns, and emits
 * the row through P.
 */
using System;

namespace draleRex {
  class Cng : CnE, Rt, EQ {
    /// <summary>
    /// This field is static, so every instance shares one count. It is reset only on a first page,
    /// where no rows@next marker exists, and it grows with each emitted row so that rowLimit holds
    /// across pages.
    /// </summary>
    private static int rowCount;

    private int rowLimit = -1;
    /// <summary>
    /// Both maps are keyed by lowercased internal column name and hold index-aligned lists: the nth
    /// display name in columnNames has the nth data-source type in columnTypes.
    /// </summary>
    private Roo columnNames = new Roo();
    private Roo columnTypes = new Roo();
    /// <summary>
    /// Set for lists whose template is "Events". For these lists, k() writes no rows@next marker
    /// and raises an error instead when a page is exactly full.
    /// </summary>
    internal bool ctn = false;

    public void a(RSM input) {
      this.J(input);

      tS table = q.q().IG();
      I.fM("tablename", input.cQ("table"));

      bool isExternalList = false;

      try {
        string tableName = input.cQ("table");

        nn lists = this.F.S(table.F(), table.o(), tableName);

        if (lists.F(tableName)) {
          I.fM("list", lists.OB(input.cQ("table"), "internaltablename"));
          I.fM("query:table", lists.OB(input.cQ("table"), "internaltablename"));

          string template = lists.OB(input.cQ("table"), "basetemplate");
          // A list with the "Events" template also gets expandrecurrence set to "True". A list
          // with the "ExternalList" template is only flagged here; the flag is used later when the
          // first-page marker is chosen.
          if (template.Equals("Events")) {
            I.fM("expandrecurrence", "True");
            this.ctn = true;
          }
          else if (template.Equals("ExternalList")) {
            isExternalList = true;
          }
        }
      }

      catch (Exception ex) {
        throw Cxt.d(
          "SharePoint Exception",
          CRg.J(ex));
      }

      // When no internal name was found, the raw table input read under "Table" is used for both
      // list keys.
      if (LE.yp(I.jj("list"))) {
        I.fM("list", input.cQ("Table"));
        I.fM("query:table", input.cQ("Table"));
      }

      if (!LE.yp(input.cQ("id"))) {
        I.fM("rec:id", input.cQ("id"));
      }

      if (q != null && q.l().o() != null) {
        this.rowLimit = q.l().N();
      }

      // A continuing call turns the rows@next marker into the itemmarker. On a first call,
      // external lists get "Paged=TRUE" instead, and the shared rowCount starts again at 0.
      if (!LE.yp(I.jj("rows@next"))) {
        I.fM("itemmarker", I.jj("rows@next"));
      }
      else {
        if (isExternalList) {
          I.fM("itemmarker", "Paged=TRUE");
        }

        rowCount = 0;
      }

      // Once the limit is reached, the call returns before querying, so no rows are emitted and
      // base.H is left as it is.
      if (this.rowLimit > -1 && rowCount >= this.rowLimit) {
        return;
      }

      try {
        zt[] columns = QQ.q(this.F, table.F(), table.o(),
          table.V());

        // Several columns can share one internal name. Each one appends its display name and type
        // to the same pair of lists, and each one also adds an internalname# entry, duplicates
        // included.
        foreach (zt column in columns) {
          string internalName = LE.S(column.IK("internalcolumnname"), column.r());

          RoJ names;
          RoJ types;

          if (this.columnNames.ContainsKey(internalName.ToLower())) {
            names = (RoJ) this.columnNames.F(internalName.ToLower());
            types = (RoJ) this.columnTypes.F(internalName.ToLower());

            names.Add(column.r());
            types.Add(column.IK("other:datasourcedatatype"));
          }
          else {
            names = new RoJ();
            types = new RoJ();

            names.Add(column.r());
            types.Add(column.IK("other:datasourcedatatype"));

            this.columnNames.b(internalName.ToLower(), names);
            this.columnTypes.b(internalName.ToLower(), types);
          }

          I.fM("internalname#", internalName);
        }
      }

      catch (Exception ex) {
        throw Cxt.d(
          "SharePoint Exception",
          CRg.J(ex));
      }

      try {
        JD selectedColumns = new JD(QQ.q(this.F, table.F(), table.o(),
          q.q().C(table.V())));
        bool ignoreViewFilter = LE.J(this.F.Lv("IgnoreViewFilter"), false);

        // An explicit CAMLQuery or SPSelectColumns input replaces the text ctj.t would build from
        // the query, the selected columns, the edition and the IgnoreViewFilter setting.
        if (!LE.yp(input.cQ("CAMLQuery"))) {
          I.fM("filter", input.cQ("CAMLQuery"));
        }
        else {
          I.fM("filter", ctj.t("CAMLQuery", q.l(), selectedColumns, I.jj("edition"), ignoreViewFilter));
        }

        if (!LE.yp(input.cQ("SPSelectColumns"))) {
          I.fM("fields", input.cQ("SPSelectColumns"));
        }
        else {
          I.fM("fields", ctj.t("SPSelectColumns", q.l(), selectedColumns, I.jj("edition"), ignoreViewFilter));
        }
      }

      catch (Exception ex) {
        throw Cxt.d(
          "SharePoint Exception",
          CRg.J(ex));
      }

      if (!LE.yp(input.cQ("QueryOptions"))) {
        I.fM("queryoptions", input.cQ("QueryOptions"));
      }

      if (!LE.yp(this.F.Lv("pagesize"))) {
        int pageSize = LE.C(this.F.Lv("pagesize"), -1);

        // The last page is trimmed to fit the limit. For example, with pagesize 100, rowLimit 250
        // and rowCount 200, 200 + 100 > 250, so maxresults becomes "50".
        if (this.rowLimit > -1 && rowCount + pageSize > this.rowLimit) {
          pageSize = this.rowLimit - rowCount;
        }

        I.fM("maxresults", pageSize + "");
      }

      base.H.Clear();
      input.OG(new Coz(), I, this);

      this.k();
    }

    /// <summary>
    /// Converts the raw rows in base.H into rows laid out by column position. The default pageSize
    /// of 1000 is used only for the full-page check on Events lists.
    /// </summary>
    public void k() {
      int pageSize = 1000;
      bool done = false;

      bool multiLookupIds = LE.J(this.F.Lv("createmultilookupidcolumns"), true);
      bool idColumns = LE.J(this.F.Lv("createidcolumns"), true);

      if (!LE.yp(this.F.Lv("pagesize"))) {
        pageSize = LE.yO(this.F.Lv("pagesize"));
      }

      Roo positions = new Roo();
      int position = 0;
      Roa keys = this.columnNames.H();
      RoJ names;

      // Every display name receives the next position in key order. For example, names "A" and "B"
      // under separate keys get 0 and 1, rows@next gets 2, and AddSpecialColumns then adds
      // whichever derived names are still missing.
      while (keys.Mx()) {
        names = (RoJ) this.columnNames.F(keys.MD());

        for (int i = 0; i < names.H(); i++) {
          positions.b(LE.yc((string) names.g(i)), position++);
        }
      }

      int nextPosition = position++;

      positions.b("rows@next", nextPosition);
      positions = this.AddSpecialColumns(positions);

      for (int rowIndex = 0; rowIndex < base.H.H() && !done; rowIndex++) {
        RSn source = (RSn) base.H.g(rowIndex);
        RoJ attributes = source.m("");
        RoJ values = new RoJ();

        values.k(positions.t());

        P.jT().jx(positions);

        for (int i = 0; i < attributes.H(); i++) {
          string attribute = (string) attributes.N(i);
          // The key is taken from the attribute name starting at index 4 and must match a
          // columnNames key to be used.
          string key = RxL.o(attribute, 4);

          if (this.columnNames.ContainsKey(key)) {
            names = (RoJ) this.columnNames.F(key);
            RoJ types = (RoJ) this.columnTypes.F(key);

            string rawValue = source.k(attribute);

            // A null raw value leaves every position for that internal name unset.
            if (rawValue == null) {
              continue;
            }

            for (int j = 0; j < types.H(); j++) {
              string name = (string) names.g(j);

              string type = (string) types.g(j);
              type = type.ToLower();

              string value = rawValue;

              // For calculated and computed values, the type prefix is removed, so "float;#3.5"
              // becomes "3.5". A value starting with "error;#" ends the inner loop, which leaves
              // the remaining display names under this key unset.
              if (type.StartsWith("calculated") || type.StartsWith("computed")) {
                value = value.Replace("datetime;#", "");
                value = value.Replace("boolean;#", "");
                value = value.Replace("float;#", "");
                value = value.Replace("string;#", "");

                if (value.StartsWith("error;#")) {
                  break;
                }
              }
              else if (idColumns && multiLookupIds && type.Equals("lookupmulti")
                  || type.Equals("lookup")
                  || type.Equals("user")
                  || type.Equals("taxonomyfieldtype")) {
                if (value.IndexOf(";#") > 0) {
                  value = RxL.o(value, value.IndexOf(";#") + 2);
                }
              }
              else if (idColumns
                  && (type.Equals("user_id")
                  || type.Equals("lookup_id")
                  || type.Equals("taxonomyfieldtype_id")
                  || type.Equals("lookupmulti_id"))) {
                if (value.IndexOf(";#") > 0) {
                  value = RxL.i(value, 0, value.IndexOf(";#"));
                }
                else {
                  value = null;
                }
              }

              values.i((int) positions.F(LE.yc(name)), value);
              values = this.SetSpecialColumns(positions, values, name, value);
            }
          }
        }

        // done is checked before rowCount grows, so the row in this iteration is still emitted,
        // without a rows@next marker, and only later rows are skipped.
        if (this.rowLimit > -1 && rowCount >= this.rowLimit) {
          done = true;
        }

        if (!done) {
          if (!this.ctn) {
            values.i((int) positions.F("rows@next"), source.k("itemmarker"));
          }
          else {
            // For Events lists, a page that is exactly full raises an error unless the limit would
            // end the read there. For example, with pageSize 1000 and no limit, the row at
            // rowIndex 999 throws; with rowLimit 1000, 1000 < 1000 is false, so it does not.
            if (this.rowLimit <= 0 || rowIndex + 1 < this.rowLimit) {
              if (pageSize == rowIndex + 1) {
                throw Cxt.d(
                    "SharePoint Exception",
                    "There may be additional results to return that were" +
                    " missed by the query. Specify a higher page size to"
                    + " get all results.");
              }
            }
          }
        }

        rowCount++;

        P.jT().jR(values);
        P.ja();
      }
    }

    /// <summary>
    /// Copies selected values into the derived columns. editor fills modifiedby and author fills
    /// createdby, both through l(); author's value is also sent with P.KG. Moderation codes "0",
    /// "1" and "2" become Approved, Rejected and Pending, and any other code leaves the column
    /// unset.
    /// </summary>
    private RoJ SetSpecialColumns(Roo positions, RoJ values, string name, string value) {
      string lowerName = name.ToLower();

      if (lowerName.Equals("editor")) {
        values.t((int) positions.F("modifiedby"), this.l(value));
      }
      else if (lowerName.Equals("author")) {
        values.t((int) positions.F("createdby"), this.l(value));
        P.KG("createdby", this.l(value));
      }
      else if (lowerName.Equals("_uiversionstring")) {
        values.t((int) positions.F("version"), value);
      }
      else if (lowerName.Equals("encodedabsurl")) {
        values.t((int) positions.F("absurl"), value);
      }
      else if (lowerName.Equals("_moderationstatus")) {
        if (value.Equals("0")) {
          values.t((int) positions.F("moderationstatus"), "Approved");
        }
        else if (value.Equals("1")) {
          values.t((int) positions.F("moderationstatus"), "Rejected");
        }
        else if (value.Equals("2")) {
          values.t((int) positions.F("moderationstatus"), "Pending");
        }
      }

      return values;
    }

    /// <summary>
    /// Each derived column is added only when its name is missing, so a list column that already
    /// has one of these names shares its position with the derived value.
    /// </summary>
    private Roo AddSpecialColumns(Roo positions) {
      int next = positions.t();

      if (!positions.ContainsKey("modifiedby")) {
        positions.b("modifiedby", next++);
      }

      if (!positions.ContainsKey("createdby")) {
        positions.b("createdby", next++);
      }

      if (!positions.ContainsKey("version")) {
        positions.b("version", next++);
      }

      if (!positions.ContainsKey("absurl")) {
        positions.b("absurl", next++);
      }

      if (!positions.ContainsKey("moderationstatus")) {
        positions.b("moderationstatus", next++);
      }

      return positions;
    }

    public string y() {
      RxP info = new RxP();

      info.MO("<rsb:info                     " +
        "desc='Executes a stored procedure.'>");
      info.MO("<input name='*'               " +
        "desc='Inputs may vary for various operations.' />");
      info.MO("<output name='id'             " +
        "desc='Id of the returned entity.' />");
      info.MO("<output name='*'              " +
        "desc='Entities may be returned with many values.' />");
      info.MO("</rsb:info>");

      string text = info.ToString();
      return text;
    }

    public void ff(RnJ result) {
      RSn row = result.N();
      base.H.Add(row);
    }
  }
}
