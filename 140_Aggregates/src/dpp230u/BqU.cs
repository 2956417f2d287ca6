/*
 * Handles a select query in two phases that share the parameter set p and the fields below. La
 * resolves the table, paging column, criteria and field map, hands the list parameters to
 * request.eD with this instance, and then runs GetByCriteria, which switches readMode to ByKey and
 * issues one BnO request per collected key. uS handles each row by readMode: in list mode with
 * lookupIds set it only builds a key request string; otherwise it passes the row on, holding rows
 * that share the latest paging value in pendingRows. UseOData2LinksLogic releases held rows and
 * writes or clears their "rows@next" marker.
 */
namespace dpp230u
{
  using System;
  using System.Data;
  using System.Xml.Schema;

  partial class BqU : Bqd, ma, GVn
  {
    /// <summary>
    /// Only Select queries are accepted. gpObject is settled first because the criteria, the field
    /// map and the by-key element name all depend on it.
    /// </summary>
    public void La(dms request) {
      base.q = request;

      base.i(request);

      GTh query = (GTh) request.Nr("query");
      if(!(query.i() == GXz.Select)) {
        throw new an("The following query is not supported: " + query.p());
      }

      // gpObject starts as the query's table name and becomes the resolved table's F(). It is then
      // replaced by OTHER:PARENT unless YW.AW holds for that value.
      this.gpObject = query.J().H();
      dVr table = ha.i(request, this.gpObject, true);
      this.gpObject = table.F();
      if(YW.AW(table.DP("OTHER:PARENT"))) {
      } else {
        this.gpObject = table.DP("OTHER:PARENT");
      }

      // repeatCount caps successful by-key requests in GetByCriteria; 0 means no cap there.
      int repeatCount = 0;
      if(query.i() == GXz.Select) {
        repeatCount = query.d().T();
      }

      GzG[] navigationPropertyByEntity = ha.E(request, table.F());
      // An explicit "pagingcolumn" from the query condition wins, and its type is looked up only
      // if the table's columns contain it. Otherwise the first hY() property is used, and
      // pagingColumnType stays 16.
      this.pagingColumn = ha.m(base.P.J().oa(), "pagingcolumn");
      if(YW.AW(this.pagingColumn)) {
        this.pagingColumn = GetDefaultPagingColumn(navigationPropertyByEntity);
      } else {
        mJ columns = ha.k(request, table.F());
        if(columns.B(this.pagingColumn)) {
          this.pagingColumnType = columns.Pu(this.pagingColumn);
        }
      }

      BqB criteria = new BqB();
      criteria.E(this.gpObject);
      // The incoming "rows@next" value goes into the criteria together with the paging column.
      criteria.k(this.pagingColumn, request.NG("rows@next"));
      criteria.g(navigationPropertyByEntity);
      criteria.p(query.d());
      string criteriaText = criteria.R();

      bool ignoreLookupIds = dgn.Qh("IgnoreLookupIdErrors", true);
      // Lookups stay on only if both YW.Qb over OTHER:LISTISSUMMARY and dgn.Qh for "LookupIds"
      // return true. The else branch below forces them on regardless.
      this.lookupIds = YW.Qb(table.DP("OTHER:LISTISSUMMARY"), this.lookupIds) && dgn.Qh("LookupIds", false);
      this.fieldMap = GetFieldMap(navigationPropertyByEntity);

      this.p.yu("context", Bqd.l(dgn, this.gpObject));
      this.p.yu("criteria", criteriaText);
      this.p.yu("gpobject", this.gpObject);
      // Both branches build the key tree and run the list request before GetByCriteria, because
      // keyRequests is filled from list rows. Only the else branch passes an item path for the
      // by-key repeat path.
      string parent = table.DP("OTHER:PARENT");
      if(YW.AW(parent)) {
        CreateNestedRequestData(navigationPropertyByEntity, parent);
        this.p.yu("repeatpath", table.DP("other:listxpath"));

        request.eD(new BnF(), this.p, this);

        GetByCriteria(table.DP("other:getbykeyxpath"), "", ignoreLookupIds, repeatCount, navigationPropertyByEntity);
      } else {
        this.lookupIds = true;
        CreateNestedRequestData(navigationPropertyByEntity, parent);
        this.p.yu("repeatpath", table.DP("other:listxpath"));

        request.eD(new BnF(), this.p, this);

        GetByCriteria(table.DP("other:getbykeyxpath"), table.DP("other:itempath"), ignoreLookupIds, repeatCount, navigationPropertyByEntity);
      }

      // Held rows left after both phases are released here. If exactly 1000 rows share the last
      // paging value, they keep the marker. Otherwise, if fewer than 1000 rows were forwarded in
      // total, the marker is cleared. In any other case they stay in pendingRows.
      if(this.pendingRows.V() > 0) {
        if(this.pagingValueCount == 1000) {
          UseOData2LinksLogic(this.pendingRows.V(), false);
        }
        else if(this.rowCount < 1000) {
          UseOData2LinksLogic(this.pendingRows.V(), true);
        }
      }
    }

    /// <summary>
    /// Builds keyElements from the element that BnX.F().l returns for the Get&lt;gpObject&gt;ByKey
    /// name, then attaches each key property's internal path to the matching leaf. If no element is
    /// found, lookups are turned off and nothing is built.
    /// </summary>
    private void CreateNestedRequestData(GzG[] navigationProperties, string parent) {
      if(this.lookupIds) {
        Bnd getByKey = (Bnd) BnX.F().l("http://schemas.microsoft.com/dynamics/gp/2010/01:Get" + this.gpObject + "ByKey");

        if(getByKey == null) {
          this.lookupIds = false;
          return;
        }

        foreach(BnG current in getByKey.G) {
          this.AddElement(this.keyElements, current, false);
        }

        if(!YW.AW(parent)) {
          navigationProperties = ha.E(this.q, parent);
        }

        GzG[] array = navigationProperties;
        for(int i = 0; i < array.Length; i++) {
          GzG property = array[i];
          // Only hY() properties whose internal path yields more than one part are mapped.
          if(property.hY()) {
            string[] pathParts = YW.yP(YW.Qn(property.DP("OTHER:INTERNALPATH"), ""), "_");
            Gnn<string> path = new Gnn<string>();
            string[] parts = pathParts;
            for(int j = 0; j < parts.Length; j++) {
              string text = parts[j];
              path.Add(text);
            }

            if(path.oP() > 1) {
              // A first part ending in "key" in any case, or any first part when gpObject is
              // "HRRequisition", is passed to path.q as "key" at index 0.
              if(path.yy(0).ToLower().EndsWith("key") || this.gpObject.Equals("HRRequisition")) {
                path.q(0, "key");
              }

              // The whole internal path becomes the leaf's ValuePath, since BuildKeyRequest reads
              // row.Nw by that name.
              this.SetValuePath(this.keyElements, path, YW.Qn(property.DP("OTHER:INTERNALPATH"), ""));
            }
          }
        }
      }
    }

    /// <summary>
    /// Mirrors schema elements into KeyElement nodes. A non-sibling gets a new node from F and L. A
    /// sibling reached through N gets no node of its own, so its group members land under the last
    /// node in the list. Bnd groups recurse into G as children.
    /// </summary>
    private void AddElement(Gnn<BqU.KeyElement> elements, BnG element, bool isSibling) {
      BqU.KeyElement keyElement = null;
      if(!isSibling) {
        keyElement = new BqU.KeyElement();
        keyElement.Name = element.F;
        keyElement.Namespace = element.L;
        elements.Add(keyElement);
      } else {
        keyElement = elements.yy(elements.oP() - 1);
      }

      if(element is Bnd) {
        Bnd group = (Bnd) element;
        foreach(BnG current in group.G) {
          this.AddElement(keyElement.Children, current, false);
        }
      }

      if(element.N != null) {
        this.AddElement(elements, element.N, true);
      }
    }

    /// <summary>
    /// Matches the first path part against node names with YW.QK (first match wins), removes it
    /// from the list and descends. The node reached when no parts remain receives valuePath. A part
    /// with no match throws. For example, parts ["key","Id"] reach the top-level "key" node and
    /// then its "Id" child.
    /// </summary>
    private void SetValuePath(Gnn<BqU.KeyElement> elements, Gnn<string> path, string valuePath) {
      BqU.KeyElement found = null;
      BdT<BqU.KeyElement> enumerator = elements.q();
      try {
        while(enumerator.MoveNext()) {
          BqU.KeyElement next = enumerator.get_Current();
          if(YW.QK(next.Name, path.yy(0))) {
            found = next;
            path.RemoveAt(0);
            break;
          }
        }
      } finally {
        if(enumerator != null) {
          ((IDisposable) enumerator).Dispose();
        }
      }

      if(found == null) {
        throw new an("A problem occurred while reading the metadata for " + this.gpObject + ".");
      }

      if(path.oP() > 0) {
        this.SetValuePath(found.Children, path, valuePath);
      } else {
        found.ValuePath = valuePath;
      }
    }

    /// <summary>
    /// Runs the by-key phase: each collected key goes into the "id" parameter for a BnO request,
    /// and readMode ByKey makes uS forward the resulting rows. It does nothing when there are no
    /// keys and YW.AW holds for getByKeyXPath.
    /// </summary>
    private void GetByCriteria(string getByKeyXPath, string itemXPath, bool ignoreLookupIds, int repeatCount, GzG[] navigationProperties) {
      if(this.keyRequests.oP() <= 0 && YW.AW(getByKeyXPath)) {
          return;
      }

      this.p.yu("repeatpath", getByKeyXPath);
      if (!YW.AW(itemXPath))
      {
          this.p.yu("subrepeatpath", getByKeyXPath + "/" + itemXPath);
      }

      this.p.Nx("criteria");
      this.readMode = BqU.fh.ByKey;

      if(this.keyRequests.oP() > 0) {
          ha.c(this.rowState, navigationProperties, "OTHER:INTERNALPATH", false, null);
      }

      // num counts successes only, so failures do not use up repeatCount. With repeatCount 2 and
      // three keys, where the first throws rB under ignoreLookupIds, the second and third succeed
      // and the loop stops at num 2.
      int num = 0;
      BdT<string> enumerator = this.keyRequests.q();
      try {
          while(enumerator.MoveNext()) {
              string text = enumerator.get_Current();
              this.p.yu("id", text);
              try {
                this.q.eD(new BnO(), this.p, this);
                num++;
              } catch(rB) {
                // Only rB is caught. The failing id is logged when dgn.eS() exists, and the
                // exception is rethrown unless ignoreLookupIds is set.
                if(this.dgn != null && this.dgn.eS() != null)
                {
                  this.dgn.eS().fb(1, "", "Request failed for Id: \r\n" + text);
                }
                if(!ignoreLookupIds) {
                  throw;
                }
              }
              if(num >= repeatCount && repeatCount > 0) {
                break;
              }
          }
      }
      finally {
          if(enumerator != null) {
              ((IDisposable) enumerator).Dispose();
          }
      }
    }

    /// <summary>
    /// Maps each lowercased internal path to the lowercased property name, skipping pairs YW.QK
    /// finds equal. uS applies it once, to the first list row.
    /// </summary>
    private static dna<string, string> GetFieldMap(GzG[] navigationProperties)
    {
      dna<string, string> fieldMap = new dna<string, string>();
      GzG[] array = navigationProperties;
      for(int i = 0; i < array.Length; i++) {
        GzG property = array[i];
        string text = YW.Qn(property.DP("OTHER:INTERNALPATH"), "");
        if(!YW.QK(property.i(), text)) {
          fieldMap.H(text.ToLower(), property.i().ToLower());
        }
      }

      return fieldMap;
    }


    /// <summary>
    /// Returns the name of the first hY() property, or "" if none.
    /// </summary>
    private static string GetDefaultPagingColumn(GzG[] navigationProperties) {
      string result = "";
      GzG[] array = navigationProperties;
      for(int i = 0; i < array.Length; i++) {
        GzG property = array[i];
        if(property.hY()) {
          result = property.i();
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// Returns "", hiding the base member through new.
    /// </summary>
    public new string ut() {
      string empty = "";
      return empty;
    }
    public void uS(BVp row) {
      // Rows are forwarded when reading by key, or in list mode without lookups. In list mode with
      // lookups, a row only adds a key request.
      if(this.readMode == BqU.fh.ByKey || (!this.lookupIds && this.readMode == BqU.fh.None)) {
        this.rowCount++;
        if(this.readMode == BqU.fh.ByKey) {
          // By-key rows merge into the shared rowState through ha.Y. List rows take rowState from
          // the first row, which also gets each field copied under its fieldMap name.
          ha.Y(row, this.q, this.rowState);
        }
        else {
          if(this.firstRow) {
            this.firstRow = false;
            this.rowState = (BdO) row.SN();
            BdI enumerator = this.fieldMap.F();
            while(enumerator.aK()) {
              string text = (string) enumerator.aQ();
              if(this.rowState.ContainsKey(text)) {
                this.rowState.V(this.fieldMap.l(text), this.rowState.i(text));
              }
            }
          }
        }
        this.q.SL().Mb(true);
        this.q.SL().Mf(this.rowState);
        bool kept = false;
        bool newValue = false;
        // An empty paging value means the row is not held. The first value opens a group. A value
        // with YW.ya(last, value) negative, or a strictly later date via lastDate.R for column
        // types 5 and 6, starts a new group at count 1. An equal value joins the group. Anything
        // else is not held. Example: "A", "A", "B" hold both "A" rows (count 2); "B" then resets
        // the count to 1 and releases the two "A" rows.
        string value = row.Nw(this.pagingColumn);
        if(!YW.AW(value)) {
          if(YW.AW(this.lastPagingValue)) {
            this.lastPagingValue = value;
            this.pendingRows.Add(row.SM());
            this.pagingValueCount++;
            kept = true;
          } else {
            if(this.pagingColumnType == 6 || this.pagingColumnType == 5) {
              // lastDate is parsed lazily and then kept in step with lastPagingValue.
              if(this.lastDate == null) {
                this.lastDate = DateParser.V(this.lastPagingValue, "yyyy-MM-dd'T'HH:mm:ss");
              }
              rW date = DateParser.V(value, "yyyy-MM-dd'T'HH:mm:ss");
              if(this.lastDate.R(date) == -1) {
                this.lastPagingValue = value;
                this.lastDate = date;
                this.pendingRows.Add(row.SM());
                this.pagingValueCount = 1;
                kept = true;
                newValue = true;
              }
            } else {
              if(YW.ya(this.lastPagingValue, value) < 0) {
                this.lastPagingValue = value;
                this.pendingRows.Add(row.SM());
                this.pagingValueCount = 1;
                kept = true;
                newValue = true;
              } else {
                if(YW.ya(this.lastPagingValue, value) == 0) {
                  this.pendingRows.Add(row.SM());
                  this.pagingValueCount++;
                  kept = true;
                }
              }
            }
          }
        }
        // The marker is written before the row is released or held.
        this.AppendPagingValue((Bda) row.SM());
        if(!kept) {
          this.q.Sy();
        }
        // A new group releases every held row except the one just added.
        if(newValue) {
          this.UseOData2LinksLogic(this.pendingRows.V() - 1, false);
        }
      } else if(this.lookupIds && this.readMode == BqU.fh.None) {
        // Four spaces start the key XML indentation.
        this.keyRequests.Add(BuildKeyRequest(new BBB(), this.keyElements, row, "    "));
      }
    }

    /// <summary>
    /// Works from index 0 of pendingRows at most count times, stopping once it empties. Each row
    /// has its marker appended or cleared, goes to q.SL().MQ and q.Sy(), and then T(0) is called.
    /// </summary>
    private void UseOData2LinksLogic(int count, bool lastRecords) {
      for(int i = 0; i < count && this.pendingRows.V() > 0; i++) {
        Bda pending = this.pendingRows.J(0);
        if(lastRecords) {
          this.ClearPagingValue(pending);
        } else {
          this.AppendPagingValue(pending);
        }
        this.q.SL().MQ(pending);
        this.q.Sy();
        this.pendingRows.T(0);
      }
    }

    /// <summary>
    /// The first call stores values.m() in rowState under "rows@next" as the marker slot and
    /// appends there. Later calls pad with "" until values.m() exceeds the slot, then write it with
    /// c. The marker is lastPagingValue, "|||", then "GreaterThan" at exactly 1000 rows or "From";
    /// for example, "B|||From".
    /// </summary>
    private void AppendPagingValue(Bda values) {
      if(!this.rowState.ContainsKey("rows@next")) {
        this.rowState.V("rows@next", (object) values.m());
        values.Add(this.lastPagingValue + "|||" + ((this.pagingValueCount == 1000) ? "GreaterThan" : "From"));
        return;
      }

      int num = (int) this.rowState.i("rows@next");
      while(values.m() <= num) {
        values.Add("");
      }
      values.c((object) (this.lastPagingValue + "|||" + ((this.pagingValueCount == 1000) ? "GreaterThan" : "From")), num);
    }

    /// <summary>
    /// Blanks the slot only if it is recorded and values.m() is at least that index.
    /// </summary>
    private void ClearPagingValue(Bda values) {
      if(this.rowState.ContainsKey("rows@next")) {
        int num = (int) this.rowState.i("rows@next");
        if(num <= values.m())
          values.c("", num);
      }
    }

    /// <summary>
    /// A node with ValuePath writes one element holding YW.AZ of row.Nw(ValuePath). A node without
    /// one wraps its children's text two spaces deeper, and is skipped when that text is empty.
    /// Nodes with neither write nothing.
    /// </summary>
    private string BuildKeyRequest(BBB builder, Gnn<BqU.KeyElement> elements, BVp row, string indent) {
      BdT<BqU.KeyElement> enumerator = elements.q();
      try {
        while(enumerator.MoveNext()) {
          BqU.KeyElement current = enumerator.get_Current();
          if(!YW.AW(current.ValuePath)) {
            builder.Mj(string.Format(indent + "<{0} xmlns=\"{1}\">{2}</{0}>\r\n", current.Name, current.Namespace, YW.AZ(row.Nw(current.ValuePath))));
          } else if(current.Children.oP() > 0) {
            string text = BuildKeyRequest(new BBB(), current.Children, row, indent + "  ");
            if(!YW.AW(text)) {
              builder.Mj(string.Format(indent + "<{0} xmlns=\"{1}\">\r\n{2}" + indent + "</{0}>\r\n", current.Name, current.Namespace, text));
            }
          }
        }
      } finally {
        if(enumerator != null) {
          ((IDisposable) enumerator).Dispose();
        }
      }
      string result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Shared by both phases: it holds first-row values, the "rows@next" slot and by-key merges,
    /// and every forwarded row passes it to q.SL().Mf.
    /// </summary>
    private BdO rowState = new BdO();

    private dna<string, string> fieldMap = null;

    /// <summary>
    /// One key request string per list row, consumed by GetByCriteria.
    /// </summary>
    private Gnn<string> keyRequests = new Gnn<string>();

    private Gnn<BqU.KeyElement> keyElements = new Gnn<BqU.KeyElement>();

    /// <summary>
    /// None while listing; GetByCriteria sets ByKey.
    /// </summary>
    private BqU.fh readMode = BqU.fh.None;

    private rW lastDate = null;

    private string lastPagingValue = "";

    private string pagingColumn = "";

    private string gpObject = "";

    private int pagingValueCount = 0;

    /// <summary>
    /// Rows waiting for a later paging value or the end of La.
    /// </summary>
    private BdY<Bda> pendingRows = new BdY<Bda>();

    private int rowCount = 0;

    private int pagingColumnType = 16;

    /// <summary>
    /// Cleared when no by-key element exists.
    /// </summary>
    private bool lookupIds = false;

    private bool firstRow = true;

    private static rW DateParser = new rW();

    /// <summary>
    /// Name and Namespace form the XML element, ValuePath marks a leaf filled from the row, and
    /// Children nest further elements.
    /// </summary>
    internal sealed class KeyElement
    {
      public string Name = "";

      public string ValuePath = "";

      public string Namespace = "";

      public Gnn<BqU.KeyElement> Children = new Gnn<BqU.KeyElement>();
    }
  }
}
