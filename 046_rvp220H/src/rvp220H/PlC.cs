/*
 * Reads the version history of one list item over the SharePoint REST API and turns each returned
 * version object into an output row. Xc checks that a list name and item id are given, builds the
 * column-name-to-position map from the requested internalname values and issues a GET on the
 * item's Versions collection. ivc fills one row per object through SetColumnValue, which writes
 * strings directly and sends object values to AddObjectValue, chosen by their type name. Xc must
 * run before ivc, because ivc and GetColumnIndex read the columnIndexes map that Xc builds.
 */
using evdefen.api;
using evdefen.util;
using System;

namespace rvp220H {
  class PlC : ell, Ple {
    private CWh currentDataManager;
    /// <summary>
    /// Maps each normalized column name to its row position, plus "_id" keys for repeated names.
    /// GetColumnIndex is the only lookup into it.
    /// </summary>
    private ICb columnIndexes;

    public void Xc(CWh dataManager) {
      currentDataManager = dataManager;

      // Perform REST API Info Check
      PSn store = new PSn(this, false);
      PSv sor = new PSv(dataManager, store);
      sor.g();
      
      // Get target object to be operated on:
      string originalTableName = dataManager.jp("originaltablename");
      if (ShP.wL(originalTableName)) {
        throw PSC.J("SharePointException", "A list name must be specified.");
      }

      string itemId = dataManager.jp("itemid");
      if (ShP.wL(itemId)) {
        throw PSC.J("SharePointException", "A item id must be specified.");
      }

      // Example: internal names Title, Author, Author give Title→0, Author→1 and Author_id→2. The
      // second position is where AddObjectValue puts the id half of lookup, user and taxonomy
      // values.
      columnIndexes = new ICb();
      int columns = currentDataManager.jk("internalname");
      for (int c = 0; c < columns; c++) {
        string cname = ShP.hd(currentDataManager.NO("internalname", c));

        if (columnIndexes.ContainsKey(cname)) {
          columnIndexes.l(cname + "_id", c);
        }
        else {
          columnIndexes.l(cname, c);
        }
      }
      
      // Construct service portion of URL. 
      string service = sor.J() + "/lists/getbytitle('{0}')/Items({1})/Versions";
      // The list name and item id are passed through sor.S and then placed into {0} and {1}.
      string url = ShP.by(service, sor.S(originalTableName, itemId));

      sor.J(dataManager, url, "GET", null);
      if (store.F() != null) throw store.F();
    }

    public string XL() {
      string result = null;
      return result;
    }

    public void ivc(PSh root) {
      currentDataManager.sU().jZ(true);
      currentDataManager.sU().sv(columnIndexes);
      ICl row = new ICl();
      // The row is sized to the number of mapped columns, so each position from GetColumnIndex has
      // a slot.
      row.J(columnIndexes.e());

      // Assign values into the SharePoint table.
      int p = 0;
      // Keys and values are read as parallel lists at the same index p.
      while (p < root.c.l()) {
        string ch = PSd.S((string)root.c.I(p));
        object val = root.V.I(p);
        this.SetColumnValue(row, ch, val);
        p++;
      }
      currentDataManager.sU().si(row);
      currentDataManager.sk();
    }

    /// <summary>
    /// Names with no mapped column are dropped. When valObj.R is set, the element type comes from
    /// the parenthesized type name and each PSh element is appended to the same cell. Values of
    /// other types are ignored.
    /// </summary>
    private void SetColumnValue(ICl row, string ch, object val) {
      int io = this.GetColumnIndex(ch);
      if (io != -1) {
        if (val is string) {
          row.S(io, (string)val);
        } else if (val is PSh) {
          // Special parsing for Field with object values.
          var valObj = ((PSh)val);
          if (valObj.R) {
            string cf = this.ExtractTypeName(valObj.o);
            for (int v = 0; v < valObj.V.l(); v++) {
              if (valObj.V.I(v) is PSh) {
                this.AddObjectValue(row, io, ch, cf, (PSh)valObj.V.I(v));
              }
            }
          } else {
            this.AddObjectValue(row, io, ch, valObj.o, valObj);
          }
        }
      }
    }

    /// <summary>
    /// Returns the first string value whose key matches. A match with a non-string value does not
    /// end the search. Returns null when either list is null, the lengths differ, or nothing
    /// matches.
    /// </summary>
    private string FindStringValue(string key, ICl keys, ICl values) {
      if (keys != null && values != null && keys.l() == values.l()) {
        for (int a = 0; a < keys.l(); a++) {
          if (ShP.yW(key, (string)keys.I(a))) {
            object value = values.I(a);
            if (value is string) {
              string current = (string)value;
              return current;
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Returns the text between the first "(" and ")", for example "Collection(SP.FieldUserValue)"
    /// gives "SP.FieldUserValue". Without both marks, or with ")" first, the input is returned
    /// unchanged.
    /// </summary>
    private string ExtractTypeName(string p0) {
      int idxFrom = p0.IndexOf("(");
      int idxTo = p0.IndexOf(")");
      string res = idxFrom < 0 || idxTo < 0 || idxFrom >= idxTo ? p0 : ICY.F(p0, idxFrom + 1, idxTo);
      return res;
    }

    /// <summary>
    /// The OData_ prefix is removed and the name is normalized as in Xc, so "OData_Title" finds the
    /// Title entry. Returns -1 when the name is not mapped.
    /// </summary>
    private int GetColumnIndex(string ch) {
      int inRow = -1;

      string correctedChars = ch;
      if (correctedChars.StartsWith("OData_")) {
        correctedChars = ICY.F(correctedChars, "OData_".Length, correctedChars.Length);
      }
      correctedChars = ShP.hd(correctedChars);

      if (columnIndexes.ContainsKey(correctedChars)) {
        inRow = (int)(columnIndexes.A(correctedChars));
      }
      return inRow;
    }

    /// <summary>
    /// Several values in one cell are joined, so "A" and then "B" give "A;B".
    /// </summary>
    private void AppendValue(ICl row, int io, string newVal) {
      string holder = (string)row.I(io);
      if (holder == null) {
        row.S(io, newVal);
      }
      else {
        row.S(io, holder + ";" + newVal);
      }
    }

    /// <summary>
    /// The id goes into the name+"_id" column only when Xc mapped that column. Type names not
    /// listed here leave the row unchanged.
    /// </summary>
    private void AddObjectValue(ICl row, int io, string ch, string currentContentType, PSh valueObject) {
      int tid;

      if (ShP.yW("SP.ContentTypeId", currentContentType)) {
        this.AppendValue(row, io, this.FindStringValue("StringValue",valueObject.c, valueObject.V));
      } 
      else if (ShP.yW("SP.Taxonomy.TaxonomyFieldValue", currentContentType)) {
        this.AppendValue(row, io, this.FindStringValue("Label", valueObject.c, valueObject.V));
        tid = this.GetColumnIndex(ch + "_id");
        if (tid != -1) {
          this.AppendValue(row, tid, this.FindStringValue("WssId", valueObject.c, valueObject.V));
        }
      } 
      else if (ShP.yW("SP.FieldUserValue", currentContentType) || ShP.yW("SP.FieldLookupValue", currentContentType)) {
        this.AppendValue(row, io, this.FindStringValue("LookupValue", valueObject.c, valueObject.V));
        tid = this.GetColumnIndex(ch + "_id");
        if (tid != -1) {
          this.AppendValue(row, tid, this.FindStringValue("LookupId", valueObject.c, valueObject.V));
        }
      }
    }
  }
}
