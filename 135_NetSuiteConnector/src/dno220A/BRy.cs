/*
 * Builds the set of tables a connection exposes from several requests sent through it, then writes
 * one schema row per table. Yq drives every step: each request is given this object, gc appends
 * returned rows to the shared buffer dhu, and Yq clears dhu before each request and reads it
 * afterwards. Search types and deletable types are gathered into lookup maps before record types
 * are processed, because AddRecordTypes reads both. Custom records and custom lists are added
 * next, with AddRecordType keeping recordTypes sorted by lowercase name. AddTableSchemas runs last
 * and applies the tablename filter.
 */
using System;
using System.Collections.Generic;
using cWz.RW;

namespace dno220A
{
  internal class BRy : BMq, Wl, Gi
  {
    /// <summary>
    /// This holds the raw tablename connection property. AddTableSchemas emits only the entry
    /// matching it case-insensitively, unless ap.uW accepts it.
    /// </summary>
    private string tableName = "";
    /// <summary>
    /// AddRecordType keeps these in ascending order of each entry's lowercase name P.
    /// </summary>
    private UGl<TableInfo> recordTypes = new UGl<TableInfo>();

    /// <summary>
    /// Both maps key on the lowercase value and store the original spelling, giving
    /// case-insensitive lookups.
    /// </summary>
    private UEM<string, string> searchTypes = new UEM<string, string>();
    private UEM<string, string> deletedTypes = new UEM<string, string>();

    // Connection/command properties
    private string catalog = null;
    private string schema = null;
    private bool useScriptIds = false;

    public string gS()
    {
      string name = "";

      return name;
    }

    /// <summary>
    /// Does nothing unless CR.Gl accepts the connection. The order of the steps below matters,
    /// because dhu and the parameters in l are shared by every request.
    /// </summary>
    public void Yq(UJv connection)
    {
      if (CR.Gl(connection))
      {
        A(connection);

        // Set Connection properties that are sometimes used in table schema
        catalog = dhv.Bl();
        schema = dhv.Bx();
        useScriptIds = dhv.xk(Biy.jQ, false);

        // On a tablename filter, only get the record types for the desired table
        tableName = connection.Jt("tablename");
        // When ap.uW and ap.uy both reject the filter, trailing characters are removed for as long
        // as ap.uy accepts the last one. This means filter can end up shorter than tableName.
        string filter = tableName;

        if (!ap.uW(filter) && !ap.uy(filter))
        {
          while (ap.uy(UvU.C(filter, filter.Length - 1, filter.Length)))
            filter = UvU.C(filter, 0, filter.Length - 1);
        }

        l.tg("pushtableonly", "true");
        l.tg("tablename", filter);

        // Get all of the record types that can be queried via search
        dhu.Clear();
        ((UJZ)connection).Bx(new BRZ(), l, this);

        // The rows are copied out because the next two requests clear and refill dhu, while
        // AddRecordTypes runs only after both have finished.
        UHE[] recordRows = new UHE[dhu.E()];
        dhu.CopyTo(recordRows);

        l.tg("type", "GetAllRecordType");
        dhu.Clear();
        ((UJZ)connection).Bx(new Bov(), l, this);
        // The type parameter is blanked after each lookup so it does not carry into the next
        // request.
        l.tg("type", "");

        for (int index = 0; index < dhu.E(); index++)
        {
          UHE row = dhu.K(index);
          searchTypes.L(row.JD("value").ToLower(), row.JD("value"));
        }

        l.tg("type", "DeletedRecordType");
        dhu.Clear();
        ((UJZ)connection).Bx(new Bov(), l, this);
        l.tg("type", "");

        for (int index = 0; index < dhu.E(); index++)
        {
          UHE row = dhu.K(index);
          deletedTypes.L(row.JD("value").ToLower(), row.JD("value"));
        }

        // Process the returned record types
        AddRecordTypes(recordRows);

        // Try to get custom tables from the systemRuntime advanced search
        if (ap.uW(filter) || this.recordTypes.E() == 0 || !filter.Equals(tableName))
        {
          if (dhv.xk(Biy.U, true))
          {
            BNE searchRecord = null;
            // AddCustomRecords reads these two nodes and turns their children into the join column
            // and criteria lists.
            BND searchNode = BMq.C(
                "CustomRecordSearch", 
                BMq.ji(dhv), 
                false);

            if (searchNode is BNE)
              searchRecord = (BNE)searchNode;
            else
              searchRecord = (BNE)searchNode.P;

            BNE searchRow = (BNE)
                BMq.C("CustomRecordSearchRow", BMq.ji(dhv), false);

            l.tg("customizationtype", "customRecordType");
            l.tg("includeinactives", "false");

            dhu.Clear();
            X(new Boo(), connection, l, this);

            // This is true when at least one custom record took its script id as its name.
            bool namedByScriptId = AddCustomRecords(searchRecord, searchRow, useScriptIds);

            // Script ids were wanted but none came back with the records, so they are requested
            // separately for the custom record types.
            if (useScriptIds && !namedByScriptId)
            {
              l.Ja("basereftype");
              l.Ja("type");
              l.Ja("internalid");
              l.Ja("scriptid");

              // One #-suffixed parameter set is appended for each custom record type, in
              // recordTypes order, with an empty scriptid for the search to fill.
              for (int idx = 0; idx < this.recordTypes.E(); idx++)
              {
                TableInfo recordType = this.recordTypes.K(idx);

                if (recordType.M)
                {
                  l.tg("basereftype#", "CustomizationRef");
                  l.tg("type#", "customRecordType");
                  l.tg("internalid#", recordType.H);
                  l.tg("scriptid#", "");
                }
              }

              if (l.Jq("internalid") > 0)
              {
                // Setting the search params tells us which RTs are used, but not the scriptID => search!
                dhu.Clear();
                X(new BoC(), connection, l, this);

                // Returned rows are consumed from the front and paired with custom record types in
                // list order, so the i-th custom type receives the i-th row. The loop stops once
                // rows run out, and renamed entries keep their current list position.
                for (int idx = 0; idx < this.recordTypes.E() && dhu.E() > 0; idx++)
                {
                  TableInfo recordType = this.recordTypes.K(idx);

                  if (recordType.M)
                  {
                    recordType.s = ap.uz(dhu.K(0).JD("scriptid"));
                    recordType.J = dhu.K(0).JD("scriptid");
                    dhu.V(0);
                  }
                }
              }
            }
          }
          else
          {
            // With Biy.U off and tablename set, every record type not named tableName is removed.
            // idx is stepped back after each removal so the entry that shifts into that slot is
            // not skipped.
            if (!ap.uW(tableName))
            {
              l.Ja("basereftype");
              l.Ja("type");
              l.Ja("internalid");
              l.Ja("scriptid");

              for (int idx = 0; idx < this.recordTypes.E(); idx++)
              {
                TableInfo recordType = this.recordTypes.K(idx);

                if (ap.uW(tableName) || tableName.ToLower().Equals(recordType.s.ToLower()))
                {
                  l.tg("basereftype#", "CustomizationRef");
                  l.tg("type#", "customRecordType");
                  l.tg("internalid#", recordType.H);
                  l.tg("scriptid#", "");
                }
                else
                {
                  this.recordTypes.V(idx);
                  idx--;
                }
              }

              if (l.Jq("internalid") > 0)
              {
                // Setting the search params tells us which RTs are used, but not the scriptID => search!
                dhu.Clear();
                X(new BoC(), connection, l, this);

                // Only the first returned row is used, and its script id goes to the first
                // remaining record type.
                if (dhu.E() > 0)
                {
                  UHE row = dhu.K(0);
                  TableInfo recordType = this.recordTypes.K(0);

                  recordType.J = row.JD("scriptid");
                }
              }
            }
          }
        }

        // Add in custom lists
        if (dhv.xk(Biy.n, false))
        {
          l.Ja("customizationtype");
          l.tg("customizationtype", "customList");

          dhu.Clear();
          X(new Boo(), connection, l, this);

          AddCustomLists();
        }

        // Add table schemas to the set
        AddTableSchemas();
      }
    }

    /// <summary>
    /// Collects rows for Yq by appending each one to dhu in arrival order.
    /// </summary>
    public void gc(UHE row)
    {
      dhu.Add(row);
    }

    /// <summary>
    /// Builds TableInfo entries from the rows, dropping any row for which no search route is found.
    /// </summary>
    private void AddRecordTypes(UHE[] rows)
    {
      for (int h = 0; h < rows.Length; h++)
      {
        UHE row = rows[h];
        TableInfo recordType = new TableInfo();

        recordType.s = row.JD("tablename");

        // Custom record, inventory detail and custom field list tables are skipped here; custom
        // records are added later by AddCustomRecords.
        if (recordType.s.Equals("CustomRecord") || 
            recordType.s.StartsWith("CustomRecord_") || 
            recordType.s.Equals("InventoryDetail") || 
            recordType.s.StartsWith("InventoryDetail_") || 
            recordType.s.EndsWith("_customFieldList"))
          continue;

        recordType.L = row.JD("schemafile");
        recordType.o = row.JD("namespaceuri");

        if (!ap.uW(row.JD("listname")))
        {
          recordType.Y = row.JD("listname");
          recordType.j = !dhv.xk(Biy.i, false);
        }

        recordType.M = false;
        recordType.k = row.JD("searchname");

        // Without a searchname, the part of tablename before an underscore at index 1 or later
        // picks the route. For example, "Abc_Def" is looked up as "Abc", first in Biy.Y for a
        // transaction search and then in Biy.C for an item search, reading the parallel arrays at
        // the matching index.
        if (ap.uW(recordType.k))
        {
          for (int index = 0; index < Biy.Y.Length; index++)
          {
            string name = row.JD("tablename");

            if (name.IndexOf('_') > 0)
              name = UvU.C(name, 0, name.IndexOf('_'));

            if (Biy.Y[index].Equals(name))
            {
              recordType.g = Biy.S[index];
              recordType.k = "TransactionSearchAdvanced";

              break;
            }
          }

          if (ap.uW(recordType.k))
          {
            for (int index = 0; index < Biy.C.Length; index++)
            {
              string name = row.JD("tablename");

              if (name.IndexOf('_') > 0)
                name = UvU.C(name, 0, name.IndexOf('_'));

              if (Biy.C[index].Equals(name))
              {
                recordType.g = Biy.X[index];
                recordType.T = Biy.q[index];
                recordType.W = Biy.m[index];
                recordType.k = "ItemSearchAdvanced";

                break;
              }
            }
          }

          // When neither list matched, the GetAll route is used if searchTypes knows the name;
          // otherwise the row is dropped.
          if (recordType.g.Equals(""))
          {
            if (!ap.uW(GetSearchType(recordType.s)))
            {
              recordType.g = GetSearchType(recordType.s);
              recordType.k = "GetAll";
            }
            else
              continue;
          }
        }

        recordType.b = row.JD("joincolumnnames");
        recordType.i = row.JD("joincolumntypes");
        recordType.V = row.JD("joincriterianames");
        recordType.Q = row.JD("joincriteriatypes");

        string baseName = recordType.s;

        // The "_" plus listname suffix is cut off before the deleted-type lookup. For example, s
        // "Abc_Items" with listname "Items" looks up "abc".
        if (!ap.uW(recordType.Y) && baseName.IndexOf("_" + recordType.Y) > -1)
          baseName = UvU.C(baseName, 0, baseName.IndexOf("_" + recordType.Y));

        recordType.F = this.deletedTypes.ContainsKey(baseName.ToLower());

        this.AddRecordType(recordType);
      }
    }

    // Converts names into valid search names
    private string GetSearchType(string name)
    {
      // The name is shortened with UvU.K, starting just past an underscore at index 1 or later,
      // before the case-insensitive lookup. An unknown name returns an empty string.
      if (name.IndexOf('_') > 0)
        name = UvU.K(name, name.IndexOf('_') + 1);

      string searchType = "";

      if (this.searchTypes.ContainsKey(name.ToLower()))
        searchType = searchTypes.E(name.ToLower());

      return searchType;
    }

    // Get custom tables returned from querying the systemRuntime WS
    private bool AddCustomRecords(BNE searchRecord, BNE searchRow, bool preferScriptIds)
    {
      bool altNaming = false;
      altNaming = dhv.xk(Biy.jb, altNaming);

      string columnNames = "";
      string columnTypes = "";
      string criteriaNames = "";
      string criteriaTypes = "";

      // Every child of searchRow except "basic" appends its L and H to the comma-separated column
      // lists, so children basic, x and y give "x,y". searchRecord feeds the criteria lists in the
      // same way.
      if (searchRow != null)
      {
        for (int index = 0; index < searchRow.R.E(); index++)
        {
          BND node = searchRow.R.K(index);

          if (!node.L.Equals("basic"))
          {
            if (!ap.uW(columnNames))
            {
              columnNames += ",";
              columnTypes += ",";
            }

            columnNames += node.L;
            columnTypes += node.H;
          }
        }
      }

      if (searchRecord != null)
      {
        for (int index = 0; index < searchRecord.R.E(); index++)
        {
          BND node = searchRecord.R.K(index);

          if (!node.L.Equals("basic"))
          {
            if (!ap.uW(criteriaNames))
            {
              criteriaNames += ",";
              criteriaTypes += ",";
            }

            criteriaNames += node.L;
            criteriaTypes += node.H;
          }
        }
      }

      bool usedScriptId = false;

      // Each row from the customization search becomes a custom table. All of these tables share
      // the same join lists and have F set to true.
      for (int index = 0; index < dhu.E(); index++)
      {
        UHE row = dhu.K(index);
        TableInfo recordType = new TableInfo();

        if (altNaming)
          recordType.s = ap.VP(row.JD("name"));
        else
          recordType.s = ap.Vu(row.JD("name"));

        recordType.H = row.JD("customizationref_internalid");
        recordType.J = row.JD("customizationref_scriptid");

        // A non-empty script id replaces the display name when script ids are preferred.
        if (preferScriptIds && !ap.uW(recordType.J))
        {
          recordType.s = recordType.J;
          usedScriptId = true;
        }

        recordType.M = true;
        recordType.k = "CustomRecordSearchAdvanced";
        recordType.o = string.Format(
            "urn:customization_{0}.setup.webservices.netsuite.com", 
            dhv.mc(Biy.jd));

        recordType.k = "CustomRecordSearchAdvanced";

        recordType.b = columnNames;
        recordType.i = columnTypes;
        recordType.V = criteriaNames;
        recordType.Q = criteriaTypes;
        recordType.F = true;

        this.AddRecordType(recordType);
      }

      return usedScriptId;
    }

    // Add custom lists as tables
    private void AddCustomLists()
    {
      // Each dhu row becomes a GetList table, which unlike custom records gets no join lists and
      // keeps F false. When useScriptIds is set, the script id is used as the name even if it is
      // empty.
      bool altNaming = false;
      altNaming = dhv.xk(Biy.jb, false);

      for (int index = 0; index < dhu.E(); index++)
      {
        UHE row = dhu.K(index);
        TableInfo recordType = new TableInfo();

        if (useScriptIds)
          recordType.s = row.JD("customizationref_scriptid");
        else if (altNaming)
          recordType.s = ap.VP(row.JD("name"));
        else
          recordType.s = ap.Vu(row.JD("name"));

        recordType.H = row.JD("customizationref_internalid");
        recordType.M = true;
        recordType.o = string.Format(
            "urn:customization_{0}.setup.webservices.netsuite.com", 
            dhv.mc(Biy.jd));

        recordType.k = "GetList";

        this.AddRecordType(recordType);
      }
    }

    // Sorting list of record types (for duplicate table names)
    private void AddRecordType(TableInfo recordType)
    {
      // The new entry is inserted before the first existing entry whose lowercase name sorts after
      // it, or appended if there is none.
      bool inserted = false;

      string name = recordType.s;
      recordType.P = name.ToLower();

      int suffix = 2;

      for (int index = 0; index < this.recordTypes.E(); index++)
      {
        TableInfo existing = this.recordTypes.K(index);
        bool duplicate = ap.IO(existing.P, recordType.P);
        int order = existing.P.CompareTo(recordType.P);

        // When a name is already present, the new entry gets a numeric suffix and index is stepped
        // back. This compares the same entry again against the new name, and suffix keeps growing
        // for further clashes.
        if (duplicate)
        {
          recordType.s = name + suffix++;
          recordType.P = (name.ToLower() + suffix++);

          index--;
        }
        else if (order > 0)
        {
          this.recordTypes.i(recordType, index);
          inserted = true;

          break;
        }
      }

      if (!inserted)
        this.recordTypes.Add(recordType);
    }

    // Import the record types into the table schema
    private void AddTableSchemas()
    {
      // Each table's properties are set through q.ne and then committed as one row by q.Fx.
      for (int index = 0; index < this.recordTypes.E(); index++)
      {
        TableInfo recordType = this.recordTypes.K(index);

        if (!ap.uW(tableName) && !tableName.ToLower().Equals(recordType.s.ToLower()))
          continue;

        this.q.ne("BaseSchemaName", schema);
        this.q.ne("BaseCatalogName", catalog);
        this.q.ne("TableType", "TABLE");
        this.q.ne("tablename", recordType.s);
        this.q.ne("other:internalid", recordType.H);
        this.q.ne("other:scriptid", recordType.J);
        this.q.ne("other:iscustomtable", "" + recordType.M);
        this.q.ne("other:schemafile", recordType.L);
        this.q.ne("other:namespaceuri", recordType.o);
        this.q.ne("other:searchtype", recordType.g);
        this.q.ne("other:searchname", recordType.k);
        this.q.ne("other:listname", recordType.Y);
        this.q.ne("other:subtype", recordType.T);
        this.q.ne("other:costingmethod", recordType.W);
        // Booleans are written with bool.ToString, which gives "True" or "False".
        this.q.ne("ishidden", "" + recordType.j);
        // Null join strings are written out as empty strings.
        this.q.ne("other:joincolumnnames", recordType.b == null ? "" : recordType.b);
        this.q.ne("other:joincolumntypes", recordType.i == null ? "" : recordType.i);
        this.q.ne("other:joincriterianames", recordType.V == null ? "" : recordType.V);
        this.q.ne("other:joincriteriatypes", recordType.Q == null ? "" : recordType.Q);
        this.q.ne("supportgetdeleted", "" + recordType.F);
        this.q.Fx();
      }
    }
  }
}
