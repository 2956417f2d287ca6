/*
 * Lists tables from the schema map that BiK.K returns for the nsversion input. Each BNE whose P
 * has L equal to "Record" becomes a table, and each child of a record that IsListElement accepts
 * becomes a further table named record_child. Yq sorts the matching records, sets the table keys
 * on the context and calls Fx once per table. For that table, PushSearchInfo finds the search
 * types and join lists and, unless pushtableonly is set, PushColumns walks the record's attributes
 * and elements recursively. The listName field, split off the tablename input, is shared by Yq and
 * PushColumns.
 */
namespace dno220A {
  using System;

  internal class BRZ : BRN, Wl {
    public string gS() {
      string result = "";
      return result;
    }

    public void Yq(UJv context) {
      this.Y = context;
      this.i(context);
      // A tablename with an underscore after its first character names a list table. For
      // "salesOrder_itemList" the first '_' is at 10, so UvU.C gets 11 and 19 for listName, and
      // tableName is cut with 0 and 10. A leading '_' at index 0 leaves the name whole. A trailing
      // '_', as in "a_b_", still cuts tableName but leaves listName unset.
      string tableName = context.Jt("tablename");
      if (!ap.uW(tableName) && (tableName.IndexOf('_') > 0)) {
        if (tableName.LastIndexOf('_') < (tableName.Length - 1)) {
          this.listName = UvU.C(tableName, (tableName.IndexOf('_') + 1), tableName.Length);
        }

        tableName = UvU.C(tableName, 0, tableName.IndexOf('_'));
      }

      // records holds the Record-derived types in name order, while searchRecords and searchRows
      // index the search types by node.L for PushSearchInfo.
      UGl<BND> records = new UGl<BND>();
      UEM<string, BND> schema = BiK.K(context.Jt("nsversion"));
      UEM<string, BND> searchRecords = new UEM<string, BND>();
      UEM<string, BND> searchRows = new UEM<string, BND>();
      UGi keys = schema.d();
      while (keys.Fq()) {
        string key = (string) keys.FD();
        BND node = (BND) schema.E(key);
        // Nodes are grouped by their P's L. A node with no P goes into searchRows only when its
        // own L ends with SearchRowBasic. When tableName is set, only records that UvU.T matches
        // against it are kept.
        if ((node.P != null) && node.P.L.Equals("Record")) {
          if ((node is BNE) && (ap.uW(tableName) || UvU.T(tableName, node.L))) {
            this.InsertSorted(records, node);
          }
        }
        else if ((node.P != null) && (node.P.L.StartsWith("SearchRecord"))) {
          searchRecords.L(node.L, node);
        }
        else if (((node.P != null) && (node.P.L.StartsWith("SearchRowBasic"))) || (node.L.EndsWith("SearchRowBasic"))) {
          searchRows.L(node.L, node);
        }
      }

      // With no listName, each record yields one row. With no tableName or with a listName, the
      // record's list children yield rows too. So an empty tablename lists every record and every
      // list child, "salesOrder" lists only matching records, and "salesOrder_itemList" lists only
      // the list child that UvU.T matches to itemList.
      for (int recordIndex = 0; recordIndex < records.E(); recordIndex += 1) {
        BNE record = (BNE) records.K(recordIndex);
        if (ap.uW(this.listName)) {
          context.ne("tablename", record.L);
          context.ne("namespaceuri", record.dnq);
          context.ne("schemafile", record.c);
          context.ne("namespaceprefix", record.y);
          this.PushSearchInfo(record, searchRecords, searchRows, schema);
          context.Fx();
        }

        if (ap.uW(tableName) || !ap.uW(this.listName)) {
          for (int childIndex = 0; childIndex < record.R.E(); childIndex += 1) {
            BND child = record.R.K(childIndex);
            bool isList = this.IsListElement(child);
            if (isList) {
              if (UvU.T(this.listName, child.L) || ap.uW(tableName)) {
                // A list table's name joins record and child with '_', the same form the tablename
                // input is split on above.
                context.ne("tablename", (record.L + ("_" + child.L)));
                context.ne("namespaceuri", record.dnq);
                context.ne("schemafile", record.c);
                context.ne("namespaceprefix", record.y);
                context.ne("listname", child.L);
                this.PushSearchInfo(record, searchRecords, searchRows, schema);
                context.Fx();
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Elements whose L ends in Address never count as lists. Otherwise the method climbs the P
    /// chain looking for a t (the value written as maxoccurs) that is neither empty nor "1". At a
    /// BNE with no P, it steps into a lone child that has a t. A type with more than one child, or
    /// whose single child has an empty t, ends the walk with false.
    /// </summary>
    private bool IsListElement(BND element) {
      if (element.L.EndsWith("Address")) {
        return false;
      }

      bool isList = false;
      BND current = element;
      while (!isList) {
        if (!ap.uW(current.t) && !current.t.Equals("1")) {
          isList = true;
        }
        else if (current.P != null) {
          current = current.P;
        }
        else if (current is BNE) {
          BNE complexType = (BNE) current;
          if ((complexType.R.E() != 1) || ap.uW(complexType.R.K(0).t)) {
            break;
          }

          current = complexType.R.K(0);
        }
        else {
          break;
        }
      }

      return isList;
    }

    /// <summary>
    /// This is the walk in IsListElement without the Address rule, but the starting element's own t
    /// is skipped at depth 0. The first t of "1" met below it ends the walk with false. It thus
    /// reports whether the structure reached through P or a single-child wrapper repeats, not
    /// whether the column itself does.
    /// </summary>
    private bool ContainsList(BND element) {
      bool containsList = false;
      BND current = element;
      int depth = 0;
      while (!containsList) {
        if (((depth > 0) && !ap.uW(current.t)) && !current.t.Equals("1")) {
          containsList = true;
          break;
        }
        if (((depth > 0) && current.t.Equals("1"))) {
          containsList = false;
          break;
        }
        if (current.P != null) {
          current = current.P;
          depth++;
          continue;
        }
        if (current is BNE) {
          BNE complexType = (BNE) current;
          if ((complexType.R.E() != 1) || ap.uW(complexType.R.K(0).t)) {
            break;
          }

          current = complexType.R.K(0);
          depth++;
          continue;
        }
        break;
      }

      return containsList;
    }

    /// <summary>
    /// Sets searchname and either the join lists or the per-column keys for one record. The
    /// searchname input replaces record.L only when both the tablename and searchname values are
    /// set.
    /// </summary>
    private void PushSearchInfo(BNE record, UEM<string, BND> searchRecords, UEM<string, BND> searchRows, UEM<string, BND> schema) {
      UEM<string, BND> criteriaColumns = new UEM<string, BND>();
      UEM<string, BND> searchColumns = new UEM<string, BND>();
      string searchName = "";
      string searchSuffix = "";
      if (!ap.uW(this.Y.Jt("tablename")) && !ap.uW(this.Y.Jt("searchname"))) {
        searchName = this.Y.Jt("searchname");
      }

      if (searchName.Equals("")) {
        searchName = record.L;
      }

      // Suffixes are tried as SearchAdvanced, then Search, then SearchBasic. hasBasicSearch is
      // kept separately because the basic criteria are read below even when a richer suffix wins.
      bool hasBasicSearch = searchRecords.ContainsKey(searchName + "SearchBasic");
      BNE columnsType = null;
      BNE criteriaType = null;
      if (searchRecords.ContainsKey(searchName + "SearchAdvanced")) {
        searchSuffix = "SearchAdvanced";
      }
      else if (searchRecords.ContainsKey(searchName + "Search")) {
        searchSuffix = "Search";
      }
      else if (hasBasicSearch) {
        searchSuffix = "SearchBasic";
      }

      string advancedSearchName = "";
      // When no search type exists under the record's own name, records listed in Biy.Y fall back
      // to TransactionSearchAdvanced and those in Biy.C to ItemSearchAdvanced. searchSuffix stays
      // empty for these, so searchname is not written for them.
      if (ap.uW(searchSuffix)) {
        string[] transactionNames = Biy.Y;
        for (int transactionIndex = 0; transactionIndex < transactionNames.Length; transactionIndex += 1) {
          if (transactionNames[transactionIndex].Equals(record.L)) {
            advancedSearchName = "TransactionSearchAdvanced";
            break;
          }
        }

        if (advancedSearchName.Equals("")) {
          string[] itemNames = Biy.C;
          for (int itemIndex = 0; itemIndex < itemNames.Length; itemIndex += 1) {
            if (itemNames[itemIndex].Equals(record.L)) {
              advancedSearchName = "ItemSearchAdvanced";
              break;
            }
          }
        }
      }

      // Only advanced searches are scanned for columns and criteria children. Each child's type is
      // its P when set, otherwise the schema entry keyed by b, ':' and H.
      if (!ap.uW(advancedSearchName) || "SearchAdvanced".Equals(searchSuffix)) {
        string searchTypeName = advancedSearchName;
        if (ap.uW(searchTypeName)) {
          searchTypeName = searchName + searchSuffix;
        }

        BNE searchType = (BNE) searchRecords.E(searchTypeName);
        int fieldIndex = 0;
        while (fieldIndex < searchType.R.E()) {
          BND field = searchType.R.K(fieldIndex);
          if (field.L.Equals("columns")) {
            columnsType = field.P == null ? ((BNE) schema.E(field.b + (":" + field.H))) : ((BNE) field.P);
          }
          else if (field.L.Equals("criteria")) {
            criteriaType = field.P == null ? ((BNE) schema.E(field.b + (":" + field.H))) : ((BNE) field.P);
          }
          fieldIndex += 1;
        }
      }

      // The join lists are comma separated, skip the child named basic, and keep names and types
      // in step. For example, children basic, customerJoin and itemJoin give names
      // "customerJoin,itemJoin", with the two H values joined the same way.
      string joinColumnNames = "";
      string joinColumnTypes = "";
      string joinCriteriaNames = "";
      string joinCriteriaTypes = "";
      if (columnsType != null) {
        int columnIndex = 0;
        while (columnIndex < columnsType.R.E()) {
          BND column = columnsType.R.K(columnIndex);
          if (!column.L.Equals("basic")) {
            if (!ap.uW(joinColumnNames)) {
              joinColumnNames = joinColumnNames + ",";
              joinColumnTypes = joinColumnTypes + ",";
            }

            joinColumnNames = joinColumnNames + column.L;
            joinColumnTypes = joinColumnTypes + column.H;
          }

          columnIndex += 1;
        }
      }

      if (criteriaType != null) {
        int criteriaIndex = 0;
        while (criteriaIndex < criteriaType.R.E()) {
          BND criteria = criteriaType.R.K(criteriaIndex);
          if (!criteria.L.Equals("basic")) {
            if (!ap.uW(joinCriteriaNames)) {
              joinCriteriaNames = joinCriteriaNames + ",";
              joinCriteriaTypes = joinCriteriaTypes + ",";
            }

            joinCriteriaNames = joinCriteriaNames + criteria.L;
            joinCriteriaTypes = joinCriteriaTypes + criteria.H;
          }

          criteriaIndex += 1;
        }
      }

      if (!ap.uW(searchName) && !ap.uW(searchSuffix)) {
        this.Y.ne("searchname", searchName + searchSuffix);
      }

      // With pushtableonly set, only the join lists are written. Otherwise the basic criteria and
      // search-row fields are indexed by lowercased L so that FindSearchColumn can match columns,
      // and attributes are pushed before elements.
      bool pushTableOnly = ap.Ic(this.Y.Jt("pushtableonly"), false);
      if (pushTableOnly) {
        this.Y.ne("joinColumnNames", joinColumnNames);
        this.Y.ne("joinColumnTypes", joinColumnTypes);
        this.Y.ne("joinCriteriaNames", joinCriteriaNames);
        this.Y.ne("joinCriteriaTypes", joinCriteriaTypes);
      }
      else {
        if (hasBasicSearch) {
          BNE basicSearch = (BNE) searchRecords.E(searchName + "SearchBasic");
          int basicIndex = 0;
          while (basicIndex < basicSearch.R.E()) {
            BND basicField = basicSearch.R.K(basicIndex);
            criteriaColumns.L(basicField.L.ToLower(), basicField);
            basicIndex += 1;
          }

          if (searchRows.ContainsKey(searchName + "SearchRowBasic")) {
            BNE rowBasic = (BNE) searchRows.E(searchName + "SearchRowBasic");
            for (int rowIndex = 0; rowIndex < rowBasic.R.E(); rowIndex += 1) {
              BND rowField = rowBasic.R.K(rowIndex);
              searchColumns.L(rowField.L.ToLower(), rowField);
            }
          }
        }
        PushColumns(record.E, "attribute", "", false, criteriaColumns, searchColumns, "", "", "");
        PushColumns(record.R, "element", "", false, criteriaColumns, searchColumns, "", "", "");
      }
    }

    /// <summary>
    /// Sets the keys ending in '#' for each column, then recurses into the column's BNE P types
    /// and, for a BNE column, into its own members. Attribute members get prefix + name + '.', and
    /// element members get prefix + name + ','; for example, the element city under billingAddress
    /// is written as "billingAddress,city". A member with no criteria match of its own takes the
    /// values passed in from the column that holds it, and the same applies to search columns.
    /// </summary>
    private void PushColumns(UGl<BND> columns, string kind, string prefix, bool onList, UEM<string, BND> criteriaColumns, UEM<string, BND> searchColumns, string parentSearchColumn, string parentCriteriaType, string parentCriteriaColumn) {
      bool inheritedOnList = onList;
      for (int columnIndex = 0; columnIndex < columns.E(); columnIndex += 1) {
        // onList is reset on each pass so that a flag raised by one column does not carry over to
        // the next column at this level.
        onList = inheritedOnList;
        string criteriaType = "";
        string criteriaColumnName = "";
        string searchColumn = "";

        BND column = (BND) columns.K(columnIndex);
        this.Y.ne(kind + "#", prefix + column.L);
        // The type is written as G, ':' and O, or as O alone when G is empty.
        this.Y.ne(kind + "type#", (column.G.Equals("") ? "" : column.G + ":") + column.O);
        this.Y.ne(kind + "minoccurs#", column.q);
        this.Y.ne(kind + "maxoccurs#", column.t);
        BND criteria = this.FindSearchColumn(prefix, column, criteriaColumns);
        if (criteria != null) {
          criteriaType = criteria.O;
          criteriaColumnName = criteria.L;
          this.Y.ne(kind + "criteriatype#", criteriaType);
          this.Y.ne(kind + "criteriacolumnname#", criteriaColumnName);
        } else {
          this.Y.ne(kind + "criteriatype#", parentCriteriaType);
          this.Y.ne(kind + "criteriacolumnname#", parentCriteriaColumn);
        }

        BND searchField = this.FindSearchColumn(prefix, column, searchColumns);
        if (searchField != null) {
          searchColumn = searchField.L;
          this.Y.ne(kind + "searchcolumn#", searchColumn);
        }
        else {
          this.Y.ne(kind + "searchcolumn#", parentSearchColumn);
        }

        // A column is on a list when its maxOccurs is repeating, unless it is the requested list
        // or lies beneath it. Once set, onList passes to the column's members but not to the later
        // columns at this level.
        if (!(ap.uW(column.t) || column.t.Equals("1") || (!ap.uW(this.listName) && (UvU.T(this.listName, column.L) || prefix.EndsWith(this.listName + ","))))) {
          onList = true;
        }

        this.Y.ne(kind + "onlist#", "" + onList);
        // Enumeration values come from the column itself if it is a BNX and then from its P if
        // that is a BNX, joined with ", "; values a and b give "a, b".
        Uvf values = new Uvf();
        if (column is BNX) {
          BNX enumeration = (BNX) column;
          for (int valueIndex = 0; valueIndex < enumeration.P.E(); valueIndex += 1) {
            if (values.b() == 0) {
              values.cw((string) enumeration.P.K(valueIndex));
            }
            else {
              values.cw(", " + (string) enumeration.P.K(valueIndex));
            }
          }
        }

        if ((column.P != null) && (column.P is BNX)) {
          BNX typeEnumeration = (BNX) column.P;
          for (int valueIndex = 0; valueIndex < typeEnumeration.P.E(); valueIndex += 1) {
            if (values.b() == 0) {
              values.cw((string) typeEnumeration.P.K(valueIndex));
            } else {
              values.cw(", " + ((string) typeEnumeration.P.K(valueIndex)));
            }
          }
        }

        this.Y.ne(kind + "values#", values.ToString());
        bool containsList = this.ContainsList(column);
        this.Y.ne(kind + "containslist#", "" + containsList);
        // The method walks each BNE level up the P chain. Once any level has a repeating t,
        // parentOnList stays true for that level and every level above it. The search and criteria
        // values handed down are the ones found for this column, and they are empty when it had no
        // match of its own rather than the inherited ones.
        BND current = column;
        bool parentOnList = onList;
        while (current.P is BNE) {
          BNE parentType = (BNE) current.P;
          if (!ap.uW(parentType.t) && !parentType.t.Equals("1")) {
            parentOnList = true;
          }

          this.PushColumns(parentType.E, kind, prefix + column.L + ".", parentOnList, criteriaColumns, searchColumns, searchColumn, criteriaType, criteriaColumnName);
          this.PushColumns(parentType.R, kind, prefix + column.L + ",", parentOnList, criteriaColumns, searchColumns, searchColumn, criteriaType, criteriaColumnName);
          current = parentType;
        }

        // A BNE column also recurses into its own attributes and elements, passing the column's
        // onList.
        if (column is BNE) {
          BNE complexColumn = (BNE) column;
          this.PushColumns(complexColumn.E, kind, prefix + (complexColumn.L + "."), onList, criteriaColumns, searchColumns, searchColumn, criteriaType, criteriaColumnName);
          this.PushColumns(complexColumn.R, kind, prefix + (complexColumn.L + ","), onList, criteriaColumns, searchColumns, searchColumn, criteriaType, criteriaColumnName);
        }
      }
    }

    /// <summary>
    /// Looks up the lowercased prefix plus name, so "billingAddress,city" is tried as
    /// "billingaddress,city". Top-level columns have an empty prefix and match on the name alone. A
    /// column whose O is boolean and whose name starts with is gets a second try, with the name
    /// passed through UvU.K with 2.
    /// </summary>
    private BND FindSearchColumn(string prefix, BND column, UEM<string, BND> lookup) {
      BND found = null;
      string key = (prefix + column.L).ToLower();
      if (lookup.ContainsKey(key)) {
        found = (BND) lookup.E(key);
      } else if (column.O.Equals("boolean") && column.L.StartsWith("is")) {
        string columnName = column.L;
        key = (prefix + UvU.K(columnName, 2)).ToLower();
        if (lookup.ContainsKey(key)) {
          found = (BND) lookup.E(key);
        }
      }

      return found;
    }

    /// <summary>
    /// Inserts the node before the first entry whose lowercased L compares greater, so ties go
    /// after existing entries. For example, inserting Contact into [account, customer] gives
    /// [account, Contact, customer].
    /// </summary>
    private void InsertSorted(UGl<BND> list, BND node) {
      bool inserted = false;
      for (int index = 0; index < list.E(); index += 1) {
        BND existing = (BND) list.K(index);
        if (node.L.ToLower().CompareTo(existing.L.ToLower()) < 0) {
          list.i(node, index);
          inserted = true;
          break;
        }
      }

      if (!inserted) {
        list.Add(node);
      }
    }

    /// <summary>
    /// Yq sets this from the tablename text after the first '_', and PushColumns reads it to exempt
    /// the requested list from onList. It starts empty, and Yq sets it only when a suffix is
    /// present, never clearing it.
    /// </summary>
    private string listName = "";
  }
}
