/*
 * Runs Get, Post, Merge and Delete requests against Xero-named resources, and translates SQL WHERE
 * trees into the Where and ModifiedAfter query inputs. XeroOperation.so loads column metadata for
 * the table and classifies the columns. It resolves the key column and resource id and, for
 * writes, turns column values into XML request paths through BuildRequest. It then sets the
 * response paths and hands the input to engine.cU. sF works on each returned row using state that
 * so leaves in fields: paging counters, the requested sub-item index and the running sub-item
 * number. XeroQueryItemImpl moves UpdatedDateUTC conditions out of the WHERE tree into
 * ModifiedAfter and renders what remains with BuildFilter.
 */
using System;
using System.Web;
using System.Xml.Schema;

namespace dxo150V
{
  /// <summary>
  /// Set up by so and then handed rows through sF, so the fields below carry state from the request
  /// phase into row handling and must be set in that order.
  /// </summary>
  class XeroOperation : uA, Wz
  {

    protected internal EPu engine;
    protected internal string keyColumn = "";
    protected internal string resourceId = "";
    protected internal string resource = "";
    /// <summary>
    /// Sub-item number requested by the caller, taken from the part of an id before '|'; sF and
    /// BuildRequest use it to pick or place one sub item.
    /// </summary>
    protected internal string subItemIndex = "";
    protected internal string receiveOperation;
    protected internal string action;
    /// <summary>
    /// Running number of the current row among consecutive rows that share a parent key; sF resets
    /// it to 1 when the parent changes.
    /// </summary>
    protected internal int subItemNumber = 1;
    protected internal string currentParentId = "";
    protected internal uA receiver;
    protected internal string repeatElement;
    protected internal string subRepeatElement;
    /// <summary>
    /// Lower-cased names of list columns whose values are joined with ',' on read and split on ','
    /// on write; sub-list columns are kept apart in subListColumns.
    /// </summary>
    protected internal EmA<string> listColumns = new EmA<string>();
    protected internal EmA<string> subListColumns = new EmA<string>();
    protected internal EmA<string> requiredColumns = new EmA<string>();
    protected internal EBS[] columns;
    /// <summary>
    /// A negative value turns off the row limit, because every limit check in sF first requires
    /// maxItems &gt;= 0.
    /// </summary>
    protected internal int maxItems = -1;
    protected internal int offset = 0;
    /// <summary>
    /// Counts rows accepted by sF; it is seeded from the first part of a rows@next token so the
    /// limit check continues across pages.
    /// </summary>
    protected internal int rowCount = 0;
    public string Fc()
    {
      Emo info = new Emo();
      info.nv("<rsb:info                     desc='Performs the desired procedure, after first setting up the connection.'>");
      info.nv("<input name='*'               desc='Inputs may vary for various operations.' />");
      info.nv("<output name='AccountId'      desc='Id of the returned entity.' />");
      info.nv("<output name='*'              desc='Entities may be returned with many values.' />");
      info.nv("</rsb:info>");
      string result = info.ToString();
      return result;
    }
    /// <summary>
    /// Order matters here: the action and repeat elements must be read before ClassifyColumns, and
    /// the columns and key column must exist before the id and any request are built.
    /// </summary>
    public void so(EPu context)
    {
      engine = context;
      EBS input = engine.rr();
      input.CopyFrom(engine.re());
      string[] nextParts;
      EBS columnQuery;
      ElX language;
      EBS queryItem;
      EBS updateItem;
      int separator;
      EBS[] results;
      // A rows@next token has the form count|value that sF writes. Its first part restores
      // rowCount and its second part replaces page, or, on the other branch, offset, depending on
      // the Ul checks on those two attributes.
      bool b = EXS.Ul(input.GetAttr("rows@next"));
      if (!b)
      {
        nextParts = EXS.jW(input.GetAttr("rows@next"), "|");
        b = EXS.Ul(input.GetAttr("page"));
        if (!b)
        {
          rowCount = EXS.V(nextParts[0], 0);
          input.SetAttr("page", nextParts[1]);
        }
        else
        {
          b = EXS.Ul(input.GetAttr("offset"));
          if (!b)
          {
            rowCount = EXS.V(nextParts[0], 0);
            input.SetAttr("offset", nextParts[1]);
          }
        }
      }
      EoC.C(engine, input);
      action = input.GetAttr("Action");
      // Both repeat elements are XPath prefixes: relative column xPaths are resolved under
      // repeatElement, and paths under subRepeatElement mark sub-list columns.
      repeatElement = EXS.jj(input.GetAttr("RepeatElement"), "");
      subRepeatElement = EXS.jj(input.GetAttr("SubRepeatElement"), "");
      columnQuery = engine.rr();
      language = (ElX)engine.ry("language.service");
      queryItem = language.rr("_query");
      updateItem = language.rr("_update");
      // The table named by the language service's _query item selects which column metadata
      // engine.eA returns; all later path building is driven by those columns.
      columnQuery.SetAttr("query:table", EXS.jj(queryItem.GetAttr("Table"), ""));
      columnQuery.SetAttr("connectionobject", EXS.jj(input.GetAttr("connectionobject"), ""));
      columns = engine.eA(new um(), columnQuery);
      // Must follow the repeat element reads above, because ClassifyColumns prefixes relative
      // xPaths with repeatElement and compares them against subRepeatElement.
      ClassifyColumns();
      keyColumn = FindKeyColumn();
      resourceId = EXS.jj(input.GetAttr("Id"), "");
      b = !EXS.Ul(resourceId);
      if (!b)
      {
        resourceId = EXS.jj(input.GetAttr(keyColumn), "");
      }
      this.resource = EXS.jj(input.GetAttr("resource"), "");
      // For resources with sub items, sF writes ids as number|parentId. Such an id is divided at
      // its first '|'. For example, "2|X" gives subItemIndex "2" and resourceId "X".
      b = EXS.Ul(subRepeatElement) || EXS.Ul(resourceId);
      if (!b)
      {
        b = !resourceId.Contains("|");
        if (!b)
        {
          separator = resourceId.IndexOf("|");
          this.subItemIndex = Emi.X(resourceId, 0, separator);
          resourceId = Emi.S(resourceId, separator + 1);
        }
      }
      // Action names are compared with string.Equals, which is ordinal and case-sensitive, so
      // "get" falls through to the exception at the end.
      b = !action.Equals("Get");
      if (!b)
      {
        // Only a read without a resource id fills the four query inputs from the _query item; a
        // single-resource read instead sends ResourceId below.
        b = !EXS.Ul(resourceId);
        if (!b)
        {
          string[] queryInputs = new string[4];
          queryInputs[0] = "Order";
          queryInputs[1] = "ModifiedAfter";
          queryInputs[2] = "Where";
          queryInputs[3] = "Limit";
          Eoj.N(queryItem, input, queryInputs);
        }
        // These two values feed the window check in sF: rows up to offset are counted but not
        // passed on, and counting stops at offset + maxItems.
        b = EXS.Ul(input.GetAttr("OutputOffset"));
        if (!b)
        {
          offset = EXS.V(input.GetAttr("OutputOffset"), -1);
        }
        b = EXS.Ul(input.GetAttr("MaxOutputItems"));
        if (!b)
        {
          this.maxItems = EXS.V(input.GetAttr("MaxOutputItems"), -1);
        }
        this.SetResponsePaths(input);
        b = EXS.Ul(resourceId);
        if (!b)
        {
          input.SetAttr("ResourceId", resourceId);
        }
        receiveOperation = "xeroReceiveData";
        receiver = new EoR();
      }
      else
      {
        b = !action.Equals("Post");
        if (!b)
        {
          // BuildRequest runs while action is still "Post", so it builds an insert-style request
          // even when a key value turns this into an update. That means the /Response/resource
          // root, the null-value skip and the required-column check all apply.
          BuildRequest(updateItem, input);
          b = EXS.Ul(input.GetAttr(keyColumn));
          if (!b)
          {
            input.SetAttr("ResourceId", input.GetAttr(keyColumn));
            input.SetAttr("Operation", "UPDATE");
            action = "Merge";
          }
          else
          {
            input.SetAttr("Operation", "INSERT");
          }
          // Only the first result's responseXML is forwarded, for the response paths set next to
          // read against.
          results = engine.eA(new Eoi(), input);
          b = EXS.Ul(results[0].GetAttr("responseXML"));
          if (!b)
          {
            input.SetAttr("responseXML", results[0].GetAttr("responseXML"));
          }
          this.SetResponsePaths(input);
          receiveOperation = "xeroReceiveData";
          receiver = new EoR();
        }
        else
        {
          b = !action.Equals("Merge");
          if (!b)
          {
            // Unlike the Post branch, ResourceId is set before BuildRequest here; BuildRequest
            // reads the resourceId field, not this attribute.
            b = EXS.Ul(input.GetAttr(keyColumn));
            if (!b)
            {
              input.SetAttr("ResourceId", input.GetAttr(keyColumn));
            }
            BuildRequest(updateItem, input);
            input.SetAttr("Operation", "UPDATE");
            results = engine.eA(new Eoi(), input);
            b = EXS.Ul(results[0].GetAttr("responseXML"));
            if (!b)
            {
              input.SetAttr("responseXML", results[0].GetAttr("responseXML"));
            }
            this.SetResponsePaths(input);
            receiveOperation = "xeroReceiveData";
            receiver = new EoR();
          }
          else
          {
            b = !action.Equals("Delete");
            if (!b)
            {
              // Delete is carried out only for the Payments resource; every other resource gets
              // the exception below.
              b = !input.GetAttr("resource").Equals("Payments");
              if (!b)
              {
                b = EXS.Ul(input.GetAttr(keyColumn));
                if (!b)
                {
                  input.SetAttr("ResourceId", input.GetAttr(keyColumn));
                }
                input.SetAttr("Operation", "DELETE");
                BuildRequest(updateItem, input);
                results = engine.eA(new Eoi(), input);
                b = EXS.Ul(results[0].GetAttr("responseXML"));
                if (!b)
                {
                  input.SetAttr("responseXML", results[0].GetAttr("responseXML"));
                }
                this.SetResponsePaths(input);
                receiveOperation = "xeroReceiveData";
                receiver = new EoR();
              }
              else
              {
                throw new EPS("AdoXero", "Delete is not currently supported");
              }
            }
            else
            {
              throw new EXu("Only get, post, merge, and delete are valid actions.");
            }
          }
        }
      }
      // Every branch that does not throw sets receiver to a new EoR and sets the response paths,
      // so cU always gets both.
      engine.cU(receiver, input, this);
    }
    /// <summary>
    /// Processes each returned row. It applies the offset/limit window, writes the next-page token,
    /// numbers sub items per parent, filters to a requested sub item and joins list values before
    /// passing the row on.
    /// </summary>
    public void sF(EBS row)
    {
      string parentId;
      // The if-branch is empty, so only rows that take the else-branch of the Ul check on the key
      // column are handled; the rest are dropped silently.
      bool b = !EXS.Ul(row.GetAttr(keyColumn));
      if (!b)
      {
      }
      else
      {
        // With offset 10 and maxItems 5, rows are accepted while rowCount is below 15; the
        // sixteenth and later rows are ignored.
        b = this.maxItems >= 0 && !(rowCount < this.maxItems + offset);
        if (!b)
        {
          rowCount++;
          // A token is written only when the row has a nextPage value, the limit has not yet been
          // reached and no single resource was requested. Its count|nextPage form is what so reads
          // back from rows@next.
          b = EXS.Ul(row.GetAttr("nextPage")) || rowCount >= this.maxItems + offset && this.maxItems >= 0 || !EXS.Ul(resourceId);
          if (!b)
          {
            row.SetAttr("rows@next", rowCount + "|" + row.GetAttr("nextPage"));
          }
          // Numbering depends on rows with the same parent key arriving next to each other. For
          // example, keys A, A, B get ids 1|A, 2|A, 1|B, while A, B, A would restart A at 1.
          b = EXS.Ul(subRepeatElement);
          if (!b)
          {
            parentId = EXS.jj(row.GetAttr(keyColumn), "");
            b = !parentId.Equals(this.currentParentId);
            if (!b)
            {
              this.subItemNumber++;
            }
            else
            {
              this.subItemNumber = 1;
              this.currentParentId = parentId;
            }
            row.SetAttr("Id", this.subItemNumber + "|" + this.currentParentId);
            // A row that does not match a requested sub-item number returns here after rowCount
            // has already been increased, so skipped sub items still count toward the offset and
            // the limit.
            b = EXS.Ul(this.subItemIndex) || this.subItemIndex.Equals(EXS.UK(this.subItemNumber));
            if (!b)
            {
              return;
            }
          }
          b = !Emi.X(action, "Get") || EXS.Ul(this.subItemIndex) || EXS.V(this.subItemIndex, 1) == this.subItemNumber;
          if (!b)
          {
            return;
          }
          this.l(row);
          // The first offset counted rows are not passed to engine.rn; with offset 2, rows 1 and 2
          // are skipped and row 3 is the first passed on.
          b = rowCount <= offset;
          if (!b)
          {
            engine.rn();
          }
        }
      }
    }
    /// <summary>
    /// Registers one response path per column that has an xPath. Relative xPaths are placed under
    /// repeatElement, and list columns are registered as array paths so that all their values are
    /// collected.
    /// </summary>
    private void SetResponsePaths(EBS input)
    {
      EBS column;
      string columnName, xPath;
      for (int i = 0; i < columns.Length; i++)
      {
        column = columns[i];
        columnName = EXS.jj(column.GetAttr("columnName"), "");
        xPath = EXS.jj(column.GetAttr("other:xPath"), "");
        bool b = EXS.Ul(xPath);
        if (!b)
        {
          b = xPath.StartsWith("/");
          if (!b)
          {
            xPath = repeatElement + "/" + xPath;
          }
          // listColumns holds lower-cased names, so the column name is lower-cased before the
          // lookup.
          b = listColumns.Contains(columnName.ToLower());
          if (!b)
          {
            input.SetAttr("xmlResponsePath#", xPath);
            input.SetAttr("xmlResponseAttrName#", columnName);
          }
          else
          {
            input.SetAttr("xmlArrayResponsePath#", xPath);
            input.SetAttr("xmlArrayResponseAttrName#", columnName);
          }
        }
      }
    }
    /// <summary>
    /// A column flagged other:xeroId wins over any column flagged isKey, whatever their order in
    /// columns; with neither flag present, the key column name is "".
    /// </summary>
    private string FindKeyColumn()
    {
      EBS column;
      bool b;
      for (int i = 0; i < columns.Length; i++)
      {
        column = columns[i];
        b = !EXS.Y(column.GetAttr("other:xeroId"), false);
        if (!b)
        {
          return column.GetAttr("columnName");
        }
      }
      for (int i = 0; i < columns.Length; i++)
      {
        column = columns[i];
        b = !EXS.Y(column.GetAttr("isKey"), false);
        if (!b)
        {
          return column.GetAttr("columnName");
        }
      }
      return "";
    }
    /// <summary>
    /// Builds the request paths and values for a write. It first seeds the names and items lists
    /// with the existing record's values when a resource id is known. Then it overlays the caller's
    /// values, checks required columns, and turns each name into one or more
    /// xmlRequestPath#/xmlRequestPathValue# pairs.
    /// </summary>
    private void BuildRequest(EBS values, EBS input)
    {
      string rootPath = "/Response";
      string subPath = "";
      Eml<string, int> columnIndexes;
      EmA<string> names;
      EmA<string> items;
      EBS query;
      string subIndex;
      int index;
      string relativePath;
      // rootPath.Length is later used to cut this prefix off absolute paths, so Post paths are
      // taken relative to /Response/resource and other actions relative to /Response.
      bool b = !action.Equals("Post");
      if (!b)
      {
        rootPath = rootPath + "/" + this.resource;
      }
      columnIndexes = new Eml<string, int>();
      for (int i = 0; i < columns.Length; i++)
      {
        columnIndexes.K(columns[i].GetAttr("columnName").ToLower(), i);
      }
      names = new EmA<string>();
      items = new EmA<string>();
      // With a known id, the current record is selected so its values are sent again alongside the
      // changes. For resource Invoices, key InvoiceID and id a"b the query is SELECT * FROM
      // [Invoices] WHERE InvoiceID="a""b", with ] in the resource doubled and " in the id doubled.
      b = EXS.Ul(resourceId);
      if (!b)
      {
        subPath = EXS.Ul(subRepeatElement) ? "" : Emi.S(subRepeatElement, rootPath.Length);
        query = engine.rr();
        string[] sql = new string[7];
        sql[0] = "SELECT * FROM [";
        sql[1] = this.resource.Replace("]", "]]");
        sql[2] = "] WHERE ";
        sql[3] = keyColumn;
        sql[4] = "=\"";
        sql[5] = resourceId.Replace("\"", "\"\"");
        sql[6] = "\"";
        query.SetAttr("query", string.Concat(sql));
        query.SetAttr("connection", input.GetAttr("connectionobject"));
        EBS[] rows = engine.eA(new uH(), query);
        // subIndex ends up as the number before '|' in the last fetched row that has one, or "1"
        // if none does. Sub-list values from that row are named with a #subIndex suffix so they
        // land on that sub item.
        subIndex = "1";
        foreach (EBS row in rows)
        {
          string[] attrs = row.ListAttrs();
          string id = EXS.jj(row.GetAttr("Id"), "");
          b = !id.Contains("|");
          if (!b)
          {
            index = id.IndexOf("|");
            subIndex = Emi.X(id, 0, index);
          }
          foreach (string attr in attrs)
          {
            b = !columnIndexes.ContainsKey(attr.ToLower());
            if (!b)
            {
              index = columnIndexes.X(attr.ToLower());
              relativePath = GetRelativePath(index, rootPath);
              b = !subListColumns.Contains(attr.ToLower()) || !relativePath.StartsWith(subPath);
              if (!b)
              {
                names.Add(attr.ToLower() + "#" + subIndex);
              }
              else
              {
                names.Add(attr.ToLower());
              }
              items.Add(row.GetAttr(attr));
            }
          }
        }
        // A Post without an explicit sub-item index is placed after the existing sub items. If the
        // last fetched id was 2|X, subItemIndex becomes "3".
        b = !Emi.X(action, "Post") || !EXS.Ul(this.subItemIndex);
        if (!b)
        {
          this.subItemIndex = EXS.UK(EXS.V(subIndex, 1) + 1);
        }
      }
      string[] valueNames = values.ListAttrs();
      foreach (string valueName in valueNames)
      {
        // Attributes whose names start with "null:" are not sent as values.
        b = !valueName.StartsWith("null:");
        if (!b)
        {
          continue;
        }
        string name = valueName;
        // An attribute carrying more than one value is rejected; multiple sub items must instead
        // be given as separately numbered names such as Name#1 and Name#2.
        b = values.GetAttrCount(valueName) <= 1;
        if (!b)
        {
          throw new EPS("XeroADO", "If you wish to update multiple line items, you must use the hash notation; for example, LineItem_Description#1 or LineItem_Description#2.");
        }
        b = !columnIndexes.ContainsKey(name.ToLower());
        if (!b)
        {
          index = columnIndexes.X(name.ToLower());
          relativePath = GetRelativePath(index, rootPath);
          // A sub-list column named without a suffix gets #subItemIndex, or #1 when none is set,
          // so it aligns with the numbering used by the fetched values.
          b = !subListColumns.Contains(name.ToLower()) || !relativePath.StartsWith(subPath);
          if (!b)
          {
            name = name + "#" + EXS.jj(this.subItemIndex, "1");
          }
        }
        string value = values.GetAttr(valueName);
        // On Post a null value is dropped entirely, leaving any seeded value in place.
        b = value != null || !action.Equals("Post");
        if (!b)
        {
          continue;
        }
        // On Merge a null value for a column whose systemdatatype is string becomes "", which
        // sends an empty value. A null for any other matching column is dropped, and a null with
        // no matching column stays null and is sent as "" by the loop below.
        b = value != null || !action.Equals("Merge");
        if (!b)
        {
          bool keep = true;
          foreach (EBS column in columns)
          {
            b = !column.GetAttr("columnname").ToLower().Equals(valueName.ToLower());
            if (!b)
            {
              string systemType = column.GetAttr("systemdatatype");
              b = !systemType.ToLower().Equals("string");
              if (!b)
              {
                value = "";
              }
              else
              {
                keep = false;
              }
            }
          }
          b = keep;
          if (!b)
          {
            continue;
          }
        }
        // A name already seeded from the fetched record has its value replaced in place; otherwise
        // the name and value are appended at the same position in both lists.
        index = names.IndexOf(name.ToLower());
        b = index < 0;
        if (!b)
        {
          items.C(index, value);
        }
        else
        {
          names.Add(name.ToLower());
          items.Add(value);
        }
      }
      b = !Emi.X(action, "Post");
      if (!b)
      {
        // Only Post checks required columns, and a required column counts as present either under
        // its plain name or as name#1.
        using (Emm<string> required = requiredColumns.X())
        {
          while (required.MoveNext())
          {
            string columnName = required.Current;
            b = names.Contains(columnName.ToLower()) || names.Contains(columnName.ToLower() + "#" + 1);
            if (!b)
            {
              throw new EPS("XeroADO", "Missing required column: " + columnName);
            }
          }
        }
      }
      // The key column's path is paired with the resource id, so the request names the record
      // being changed.
      b = EXS.Ul(resourceId) || !columnIndexes.ContainsKey(keyColumn.ToLower());
      if (!b)
      {
        index = columnIndexes.X(keyColumn.ToLower());
        relativePath = GetRelativePath(index, rootPath);
        input.SetAttr("xmlRequestPath#", relativePath);
        input.SetAttr("xmlRequestPathValue#", resourceId);
      }
      using (Emm<string> entries = names.X())
      {
        while (entries.MoveNext())
        {
          string name = entries.Current;
          string columnName = name;
          // The value is found through the name's first position in names, which matches its own
          // position because names are added only when absent, except for names added by the fetch
          // loop.
          string value = items.j(names.IndexOf(name)) == null ? "" : items.j(names.IndexOf(name));
          int position = 0;
          // A suffix after '#' is the 1-based sub-item position. For example,
          // "lineitem_description#2" gives column lineitem_description at position 2.
          int hash = columnName.IndexOf("#");
          b = hash < 0;
          if (!b)
          {
            position = EXS.V(Emi.S(columnName, hash + 1), 0);
            columnName = Emi.X(columnName, 0, hash);
          }
          b = !columnIndexes.ContainsKey(columnName.ToLower());
          if (!b)
          {
            index = columnIndexes.X(columnName.ToLower());
            string dataType = columns[index].GetAttr("datatype");
            string readOnly = columns[index].GetAttr("isreadonly");
            // Read-only columns are never written, even when the caller supplied them.
            b = !EXS.Y(readOnly, false);
            if (!b)
            {
              continue;
            }
            relativePath = GetRelativePath(index, rootPath);
            // other:Category has the form name=value and adds a sibling element beside the column.
            // With relative path A/B/C and category Type=X, the pair A/B/Type = X is written
            // before the column's own value.
            string category = EXS.jj(columns[index].GetAttr("other:Category"), "");
            b = EXS.Ul(category);
            if (!b)
            {
              string categoryPath = Emi.X(relativePath, 0, relativePath.LastIndexOf("/"));
              int equals = category.LastIndexOf("=");
              string categoryValue = Emi.S(category, equals + 1);
              category = Emi.X(category, 0, equals);
              categoryPath = categoryPath + "/" + category;
              input.SetAttr("xmlRequestPath#", categoryPath);
              input.SetAttr("xmlRequestPathValue#", categoryValue);
            }
            // Positions are 1-based in names but 0-based in paths. With subRoot /S and relative
            // path /S/Item, position 2 writes /S[1]/Item. A positioned name whose path is not
            // under subRoot writes nothing.
            b = position <= 0;
            if (!b)
            {
              string subRoot = Emi.S(subRepeatElement, rootPath.Length);
              b = !relativePath.StartsWith(subRoot);
              if (!b)
              {
                string tail = Emi.S(relativePath, subRoot.Length + 1);
                string path = subRoot + "[" + (position - 1) + "]/" + tail;
                input.SetAttr("xmlRequestPath#", path);
                // Boolean values are lower-cased, and non-empty datetime values are reformatted to
                // yyyy-MM-dd'T'HH:mm:ss before being written.
                b = !Emi.X(dataType, "boolean");
                if (!b)
                {
                  input.SetAttr("xmlRequestPathValue#", value.ToLower());
                }
                else
                {
                  b = !Emi.X(dataType, "datetime") || value.Equals("");
                  if (!b)
                  {
                    string dateValue = EXi.V(value, false, true).w("yyyy-MM-dd'T'HH:mm:ss");
                    input.SetAttr("xmlRequestPathValue#", dateValue);
                  }
                  else
                  {
                    input.SetAttr("xmlRequestPathValue#", value);
                  }
                }
              }
            }
            else
            {
              // A list column's comma-joined value, the form produced by l, is spread over indexed
              // parents. For example, "a,b" at P/Q/leaf writes P/Q[0]/leaf = a and P/Q[1]/leaf =
              // b.
              b = !listColumns.Contains(name.ToLower());
              if (!b)
              {
                int slash = relativePath.LastIndexOf("/");
                string parentPath = Emi.X(relativePath, 0, slash);
                string leaf = Emi.S(relativePath, slash + 1);
                string[] parts = EXS.X(value, true, ",");
                for (int i = 0; i < parts.Length; i++)
                {
                  string path = parentPath + "[" + i + "]/" + leaf;
                  input.SetAttr("xmlRequestPath#", path);
                  input.SetAttr("xmlRequestPathValue#", parts[i]);
                }
              }
              else
              {
                input.SetAttr("xmlRequestPath#", relativePath);
                b = !Emi.X(dataType, "boolean");
                if (!b)
                {
                  input.SetAttr("xmlRequestPathValue#", value.ToLower());
                }
                else
                {
                  // An empty datetime is passed through unchanged rather than parsed, as in the
                  // positioned branch above.
                  b = !Emi.X(dataType, "datetime") || value.Equals("");
                  if (!b)
                  {
                    string dateValue = EXi.V(value, false, true).w("yyyy-MM-dd'T'HH:mm:ss");
                    input.SetAttr("xmlRequestPathValue#", dateValue);
                  }
                  else
                  {
                    input.SetAttr("xmlRequestPathValue#", value);
                  }
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Resolves a column to a path relative to rootPath. Without an xPath the path is
    /// repeatElement/columnName, an absolute xPath is used as given, and a relative xPath is placed
    /// under repeatElement. In each case the first rootPath.Length characters are dropped without
    /// checking, so repeatElement and absolute xPaths are expected to start with rootPath.
    /// </summary>
    private string GetRelativePath(int index, string rootPath)
    {
      string xPath = EXS.jj(columns[index].GetAttr("other:xPath"), "");
      string columnName = EXS.jj(columns[index].GetAttr("columnName"), "");
      string result;
      bool b = !EXS.Ul(xPath);
      if (!b)
      {
        // With repeatElement /Response/Invoices/Invoice and root /Response, column Total resolves
        // to /Invoices/Invoice/Total.
        xPath = Emi.S(repeatElement, rootPath.Length) + "/" + columnName;
      }
      else
      {
        b = !xPath.StartsWith("/");
        if (!b)
        {
          xPath = Emi.S(xPath, rootPath.Length);
        }
        else
        {
          xPath = Emi.S(repeatElement, rootPath.Length) + "/" + xPath;
        }
      }
      result = xPath;
      return result;
    }
    /// <summary>
    /// Required column names are kept in their own case, and BuildRequest lower-cases them when
    /// checking. A list column without an xPath is put in neither list set, so it is treated as a
    /// plain column everywhere.
    /// </summary>
    private void ClassifyColumns()
    {
      EBS column;
      bool isList, required;
      string columnName, xPath;
      for (int i = 0; i < columns.Length; i++)
      {
        column = columns[i];
        isList = EXS.Y(column.GetAttr("IsList"), false);
        required = EXS.Y(column.GetAttr("Required"), false);
        columnName = column.GetAttr("ColumnName");
        bool b = !required;
        if (!b)
        {
          requiredColumns.Add(columnName);
        }
        b = !isList;
        if (!b)
        {
          b = EXS.Ul(column.GetAttr("other:xPath"));
          if (!b)
          {
            xPath = EXS.jj(column.GetAttr("other:xPath"), "");
            b = xPath.StartsWith("/");
            if (!b)
            {
              xPath = repeatElement + "/" + xPath;
            }
            b = EXS.Ul(xPath) || EXS.Ul(subRepeatElement);
            if (!b)
            {
              // A list column whose resolved path starts with subRepeatElement belongs to the sub
              // items and goes only into subListColumns; the continue skips adding it to
              // listColumns.
              b = !xPath.StartsWith(subRepeatElement);
              if (!b)
              {
                subListColumns.Add(columnName.ToLower());
                continue;
              }
            }
            listColumns.Add(columnName.ToLower());
          }
        }
      }
    }
    /// <summary>
    /// Joins the values of each list column into one comma-separated value, the inverse of the
    /// split in BuildRequest. A row with values a and b gets "a,b", and a column with no values is
    /// left untouched.
    /// </summary>
    public void l(EBS row)
    {
      bool b;
      using (Emm<string> names = listColumns.X())
      {
        while (names.MoveNext())
        {
          string name = names.Current;
          string joined = "";
          for (int i = 0; i < row.GetAttrCount(name); i++)
          {
            b = joined.Length <= 0;
            if (!b)
            {
              joined = joined + ",";
            }
            joined = joined + row.GetAttr(name, i);
          }
          b = EXS.Ul(joined);
          if (!b)
          {
            row.SetAttr(name, joined);
          }
        }
      }
    }
  }
  /// <summary>
  /// Forwards both query-item calls to a single XeroQueryItemImpl held for the lifetime of this
  /// item.
  /// </summary>
  class XeroQueryItem : jP
  {

    private XeroQueryItemImpl impl = new XeroQueryItemImpl();

    public override EmA<string> FB()
    {
      EmA<string> names = impl.FB();
      return names;
    }
    public override string oF(string name, WV query)
    {
      string result = impl.oF(name, query);
      return result;
    }
  }
  class XeroQueryItemImpl : jD
  {

    public XeroQueryItemImpl()
    {
    }
    /// <summary>
    /// Adds the Where and ModifiedAfter items to the names the base class reports, so oF is asked
    /// for them.
    /// </summary>
    public override EmA<string> FB()
    {
      EmA<string> names = base.FB();
      names.Add(WhereItem);
      names.Add(ModifiedAfterItem);
      EmA<string> result = names;
      return result;
    }
    /// <summary>
    /// The base class answers whenever Translate gives null or "", which covers every name other
    /// than Where and ModifiedAfter, and a Where with no remaining conditions.
    /// </summary>
    public override string oF(string name, WV query)
    {
      string result = this.Translate(name, query);
      bool b = result != null && result.Length > 0;
      if (!b)
      {
        result = base.oF(name, query);
      }
      return result;
    }
    private string Translate(string name, WV query)
    {
      EmA<EBS> columns = query.n;
      Emo filter;
      Sz criteria;
      string text;
      Emo modifiedAfter;
      // For Where, UpdatedDateUTC conditions are removed first, with no collector, so they never
      // appear in the filter. The remaining tree is rendered and wrapped in parentheses.
      bool b = !Emi.X(name, WhereItem);
      if (!b)
      {
        filter = new Emo();
        b = query.S == null || query.S.K() == null || query.S.K().n == null;
        if (!b)
        {
          criteria = ExtractModifiedAfter(query.S.K().n, null, query.q);
          this.BuildFilter(criteria, filter, query.q, columns, query.H);
        }
        text = filter.ToString();
        b = EXS.Ul(text);
        if (!b)
        {
          return "(" + text + ")";
        }
      }
      else
      {
        // ModifiedAfter walks the same tree again, this time collecting the UpdatedDateUTC values;
        // an operator other than > or >= on that column throws in either walk.
        b = !Emi.X(name, ModifiedAfterItem);
        if (!b)
        {
          modifiedAfter = new Emo();
          b = query.S == null || query.S.K() == null || query.S.K().n == null;
          if (!b)
          {
            ExtractModifiedAfter(query.S.K().n, modifiedAfter, query.q);
          }
          return modifiedAfter.ToString();
        }
      }
      return "";
    }
    /// <summary>
    /// Renders a condition tree recursively. A pair becomes "(" left operator right ")" and a leaf
    /// becomes a null-guarded comparison on the column's dotted path.
    /// </summary>
    private void BuildFilter(Sz node, Emo filter, EmA<WH> parameters, EmA<EBS> columns, EmF options)
    {
      Yn pair;
      int length;
      YF item;
      string columnName, path, dataType;
      bool required;
      Emo condition;
      string op;
      bool b = !(node == null);
      if (!b)
      {
        return;
      }
      b = !(node is Yn);
      if (!b)
      {
        pair = (Yn)node;
        filter.nv("(");
        length = filter.j();
        this.BuildFilter(pair.G, filter, parameters, columns, options);
        // The operator is written only if the left side added text; the length is taken after "("
        // so an empty left side yields "(" + right + ")". Pair kinds other than And and Or write
        // no operator.
        b = length == filter.j();
        if (!b)
        {
          if (pair.H == YX.And)
          {
            filter.nv(" AND ");
          }
          else if (pair.H == YX.Or)
          {
            filter.nv(" OR ");
          }
        }
        this.BuildFilter(pair.N, filter, parameters, columns, options);
        filter.nv(")");
      }
      else
      {
        item = (YF)node;
        columnName = item.s.D;
        path = "";
        dataType = "string";
        required = false;
        using (Emm<EBS> entries = columns.X())
        {
          while (entries.MoveNext())
          {
            EBS column = entries.Current;
            string name = column.GetAttr("ColumnName");
            b = !Emi.X(name, columnName);
            if (!b)
            {
              // The column's xPath is used as the filter path, or the column name when the xPath
              // check fails. Paths inside line items or journal lines are rejected because they
              // cannot be filtered.
              path = EXS.jj(column.GetAttr("other:xPath"), "");
              b = !EXS.Ul(path);
              if (!b)
              {
                path = name;
              }
              else
              {
                b = !path.Contains("LineItems/") && !path.Contains("JournalLines/");
                if (!b)
                {
                  throw new EPS("XeroQueryItemImpl", "The Xero API does not support filtering results on line items or journal line items.");
                }
              }
              dataType = column.GetAttr("DataType").ToLower();
              required = EXS.Y(column.GetAttr("Required"), false);
              break;
            }
          }
        }
        // Underscores and slashes both become dots, so Contact/Name and Contact_Name both give
        // Contact.Name.
        path = EXS.u(path, "_", ".");
        path = EXS.u(path, "/", ".");
        condition = new Emo();
        op = item.G;
        // A column that is not required gets a null guard. Reference = 'abc' renders as
        // ((Reference!=null) AND (Reference=="abc")).
        b = required;
        if (!b)
        {
          condition.nv("(" + path + "!=null) AND (");
        }
        condition.nv(path);
        b = !dataType.Equals("string");
        if (!b)
        {
          if (Emi.X(op, "="))
          {
            condition.nv("==");
          }
          else if (Emi.X(op, "!=") || Emi.X(op, "<>"))
          {
            condition.nv("!=");
          }
          else if (!Emi.X(op, "LIKE"))
          {
            throw new EPS("XeroQueryItemImpl", "Invalid operator (" + op + ") for type String: " + columnName);
          }
          condition.nv(FormatString(item, parameters));
        }
        else
        {
          b = !dataType.Equals("datetime");
          if (!b)
          {
            if (Emi.X(op, "="))
            {
              condition.nv("==");
            }
            else if (Emi.X(op, "!=") || Emi.X(op, "<>"))
            {
              condition.nv("!=");
            }
            else if (Emi.X(op, ">"))
            {
              condition.nv(">");
            }
            else if (Emi.X(op, "<"))
            {
              condition.nv("<");
            }
            else if (Emi.X(op, ">="))
            {
              condition.nv(">=");
            }
            else if (Emi.X(op, "<="))
            {
              condition.nv("<=");
            }
            else
            {
              throw new EPS("XeroQueryItemImpl", "Invalid operator (" + op + ") for type Datetime: " + columnName);
            }
            condition.nv(FormatDateTime(item, parameters));
          }
          else
          {
            if (Emi.X(op, "="))
            {
              condition.nv("==");
            }
            else if (Emi.X(op, "!=") || Emi.X(op, "<>"))
            {
              condition.nv("!=");
            }
            else if (Emi.X(op, ">"))
            {
              condition.nv(">");
            }
            else if (Emi.X(op, "<"))
            {
              condition.nv("<");
            }
            else if (Emi.X(op, ">="))
            {
              condition.nv(">=");
            }
            else if (Emi.X(op, "<="))
            {
              condition.nv("<=");
            }
            else
            {
              throw new EPS("XeroQueryItemImpl", "Invalid operator (" + op + ") for type " + dataType + ": " + columnName);
            }
            condition.nv(GetValue(item, parameters));
          }
        }
        b = required;
        if (!b)
        {
          condition.nv(")");
        }
        filter.nv("(" + condition + ")");
      }
    }
    /// <summary>
    /// Returns the right-hand value of a condition. When the token passes item.H.j() and parameters
    /// are given, the bound parameter's value replaces it. One pair of matching single or double
    /// quotes is then stripped, so 'abc' becomes abc.
    /// </summary>
    private static string GetValue(YF item, EmA<WH> parameters)
    {
      Yo token = item.H;
      WH parameter;
      string value;
      bool b = !item.H.j() || parameters == null;
      if (!b)
      {
        parameter = WX.p(parameters, item.H.D);
        b = parameter == null || parameter.G == null;
        if (!b)
        {
          token = new Yo(parameter.G.ToString(), Gn.String);
        }
      }
      value = token.D;
      b = (!value.StartsWith("'") || !value.EndsWith("'")) && (!value.StartsWith("\"") || !value.EndsWith("\""));
      if (!b)
      {
        value = Emi.X(value, 1, value.Length - 1);
      }
      return value;
    }
    /// <summary>
    /// A LIKE pattern maps by its % marks: %abc% gives .contains("abc"), %abc gives
    /// .endsWith("abc"), abc% gives .startsWith("abc") and abc gives =="abc". Every % is removed,
    /// including ones inside the text.
    /// </summary>
    private static string FormatString(YF item, EmA<WH> parameters)
    {
      string value = GetValue(item, parameters);
      string op = item.G;
      bool b, startsWithWildcard, endsWithWildcard;
      b = !Emi.X(op, "LIKE");
      if (!b)
      {
        startsWithWildcard = value.StartsWith("%");
        endsWithWildcard = value.EndsWith("%");
        value = EXS.u(value, "%", "");
        b = !startsWithWildcard || !endsWithWildcard;
        if (!b)
        {
          value = ".contains(\"" + value + "\")";
        }
        else
        {
          b = !startsWithWildcard;
          if (!b)
          {
            value = ".endsWith(\"" + value + "\")";
          }
          else
          {
            b = !endsWithWildcard;
            if (!b)
            {
              value = ".startsWith(\"" + value + "\")";
            }
            else
            {
              value = "==\"" + value + "\"";
            }
          }
        }
      }
      else
      {
        value = "\"" + value + "\"";
      }
      return value;
    }
    /// <summary>
    /// A value that EXi.K rejects with EPS is reported as an invalid datetime. A valid one is
    /// written as DateTime(yyyy, MM, dd, HH, mm, ss).
    /// </summary>
    private static string FormatDateTime(YF item, EmA<WH> parameters)
    {
      string value = GetValue(item, parameters);
      EXi date = null;
      try
      {
        date = EXi.K(value);
      }
      catch (EPS)
      {
        throw new EPS("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + value + ")");
      }
      string result = "DateTime(" + date.w("yyyy, MM, dd, HH, mm, ss") + ")";
      return result;
    }
    /// <summary>
    /// Parses the same way as FormatDateTime but returns the date's ToString form for the
    /// ModifiedAfter input.
    /// </summary>
    private static string FormatModifiedAfter(YF item, EmA<WH> parameters)
    {
      string value = GetValue(item, parameters);
      EXi date = null;
      try
      {
        date = EXi.K(value);
      }
      catch (EPS)
      {
        throw new EPS("XeroQueryItemImpl", "Invalid Datetime format specified in WHERE clause (" + value + ")");
      }
      string result = date.ToString();
      return result;
    }
    /// <summary>
    /// Returns a copy of the tree without UpdatedDateUTC leaves, or null when nothing is left. If
    /// modifiedAfter is given, each removed value is appended to it with no separator.
    /// </summary>
    private Sz ExtractModifiedAfter(Sz node, Emo modifiedAfter, EmA<WH> parameters)
    {
      Yn pair;
      Sz left, right;
      YF item;
      string columnName, op;
      Sz result;
      bool b = !(node == null);
      if (!b)
      {
        result = null;
      }
      else
      {
        b = !(node is Yn);
        if (!b)
        {
          pair = (Yn)node;
          // An And or Or pair collapses to whichever side survives. For example, A OR
          // UpdatedDateUTC > x keeps only A, and the date moves to ModifiedAfter. Any other pair
          // kind is copied whole through FL without being searched.
          b = pair.H != YX.And && !(pair.H == YX.Or);
          if (!b)
          {
            left = ExtractModifiedAfter(pair.G, modifiedAfter, parameters);
            right = ExtractModifiedAfter(pair.N, modifiedAfter, parameters);
            b = !(left == null);
            if (!b)
            {
              result = right;
            }
            else
            {
              b = !(right == null);
              if (!b)
              {
                result = left;
              }
              else
              {
                result = new Yn(pair.H, left, right);
              }
            }
          }
          else
          {
            result = node.FL();
          }
        }
        else
        {
          item = (YF)node;
          columnName = item.s.D;
          b = !Emi.X(columnName, "UpdatedDateUTC");
          if (!b)
          {
            op = item.G;
            // Operators are compared with ordinal Equals, so only exactly ">=" or ">" pass.
            b = op.Equals(">=") || op.Equals(">");
            if (!b)
            {
              throw new EPS("XeroQueryItemImpl", "UpdatedDateUTC only allows searching for files that have been modified since the specified date.");
            }
            b = modifiedAfter == null;
            if (!b)
            {
              modifiedAfter.nv(FormatModifiedAfter(item, parameters));
            }
            result = null;
          }
          else
          {
            result = item.FL();
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Query item names that Translate matches against and that FB adds to the base list.
    /// </summary>
    private static string WhereItem = "Where";

    private static string ModifiedAfterItem = "ModifiedAfter";
  }
  /// <summary>
  /// Each Fv call returns a new XeroQueryItem, which has its own XeroQueryItemImpl.
  /// </summary>
  internal sealed class XeroQueryItemFactory : jz
  {
    public override jP Fv()
    {
      jP item = new XeroQueryItem();
      return item;
    }
  }
}
