/*
 * Turns an OData entity description into column metadata rows, turns fetched entries into value
 * rows, and serialises rows back into JSON or Atom entity payloads with key URLs and navigation
 * links. v(host) has to run first: it stores the host Y, the request object cnn, the connection
 * settings cno, the base URL L and any date-format overrides, and later methods read them. e()
 * reads the first entry held in cnl and emits one metadata row per column through AddColumn. I()
 * emits one data row per entry through D(). Both record lowercased output names in cnm so repeated
 * names get numeric suffixes. Q(), W(), h(), y() and I(table, …) build request bodies, and w() and
 * e(…, table) produce key literals and entity URLs for them.
 */
using System;
using meltevik;


namespace meltevik {
  internal class XBz {
    /// <summary>
    /// Must be called before any other member, because every other method reads Y, cnn, cno or L.
    /// The request object from host.qa() is kept as cnn and is reused later as the request for
    /// every metadata lookup in m, x, U and o.
    /// </summary>
    protected internal void v(XHB host) {
      Y = host;
      cnn = host.qa();
      XDz.v(host.qE(), cnn, false);
      XBM.H(host, cnn);
      XfS languageService = (XfS)Y.ac("language.service");
      XUz connection = languageService.qJ("_connection");
      L = connection.GetAttr("url");
      Boolean flag = L.LastIndexOf("/") == L.Length - 1;

      if (flag == false) {
        L += "/";
      }

      // The same "_connection" settings are fetched again and kept in cno, which B() and y() read
      // later without going through the language service.
      cno = languageService.qJ("_connection");

      // E and cnk are static, so a DateTimeFormat or DateFormat set on this connection replaces
      // the pattern for every XBz instance, and w(), g() and FormatJsonProperty will all use it.
      flag = XDz.WB(cno.GetAttr("DateTimeFormat"));

      if (flag == false) {
        E = cno.GetAttr("DateTimeFormat");
      }

      flag = XDz.WB(cno.GetAttr("DateFormat"));

      if (flag == false) {
        cnk = cno.GetAttr("DateFormat");
      }

    }

    /// <summary>
    /// Runs the column lookup (QD) for the current query's table so that the OData version detected
    /// during that lookup is stored on cnn, while the caller's request still looks unchanged
    /// afterwards.
    /// </summary>
    protected internal void x(XUz request) {
      XfS languageService = (XfS)Y.ac("language.service");
      XUz query = languageService.qJ("_query");
      string table = request.GetAttr("query:table");
      string connectionObject = request.GetAttr("connectionobject");

      // The caller's table and connection object are saved above and overwritten here, so the
      // lookup sees the query table and this host's connection object instead.
      request.SetAttr("query:table", query.GetAttr("table"));
      request.SetAttr("connectionobject", XBM.H(Y));

      // cnl is emptied before the lookup, so e() only sees entities gathered after this point.
      cnl.Clear();
      XUz[] columns = Y.rM(new QD(), request);

      // Only the first returned column is consulted; when it carries other:detected_odata_version,
      // that value becomes cnn's odataversion for later lookups that use cnn as their request.
      if (columns.Length > 0) {
        if (XDz.WB(columns[0].GetAttr("other:detected_odata_version")) == false) {
          cnn.SetAttr("odataversion", columns[0].GetAttr("other:detected_odata_version"));
        }
      }

      // Restoring both attributes puts the request back the way the caller passed it in, so its
      // own table and connection object are used again.
      request.SetAttr("query:table", table);
      request.SetAttr("connectionobject", connectionObject);
    }

    /// <summary>
    /// Builds the column list from the first entity in cnl: optional Id and Etag columns first,
    /// then one column per property with a supported type, then one "Linked" column per navigation
    /// property, then pseudo-columns. Does nothing when cnl is empty. The order matters because
    /// each AddColumn records its name in cnm, and later duplicates are renamed against earlier
    /// ones.
    /// </summary>
    public void e() {
      XfS languageService = (XfS)Y.ac("language.service");
      XUz connection = languageService.qJ("_connection");
      String columnSize = connection.GetAttr("columnsize");
      String defaultColumnSize = connection.GetAttr("defaultcolumnsize");
      // Note the different second arguments to XDz.C: true for useidurl and false for useetags
      // here, whereas o() passes true for both.
      Boolean useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);
      Boolean useEtags = XDz.C(connection.GetAttr("useetags"), false);

      if (cnl.w() > 0) {
        XjU entity = (XjU)cnl.K(0);
        String entitySets = "";
        int index = 0;
        // Navigation data is indexed from 1 in D, hence index + 1. Entity sets "Orders" and
        // "Items" give "Orders,Items". The three comma lists built here are handed unchanged to
        // every column's U call.
        while (index < entity.O("navigationproperty_entityset")) {
          if (entitySets.Length > 0) {
            entitySets += ",";
          }
          entitySets += entity.D("navigationproperty_entityset", index + 1);
          index++;
        }
        String navigationNames = "";
        index = 0;
        while (index < entity.O("navigationproperty_name")) {
          if (navigationNames.Length > 0) {
            navigationNames += ",";
          }
          navigationNames += entity.D("navigationproperty_name", index + 1);
          index++;
        }
        String isCollections = "";
        index = 0;
        while (index < entity.O("navigationproperty_iscollection")) {
          if (isCollections.Length > 0) {
            isCollections += ",";
          }
          isCollections += entity.D("navigationproperty_iscollection", index + 1);
          index++;
        }
        // Referential constraints are read from the navigationproperty_* attributes unless
        // association_constraintreferencedproperties has entries, in which case both names switch
        // to the association_* pair.
        String constraintKey = "navigationproperty_constraintproperties";
        String referencedKey = "navigationproperty_constraintreferencedproperties";
        if (entity.O("association_constraintreferencedproperties") > 0) {
          constraintKey = "association_constraintproperties";
          referencedKey = "association_constraintreferencedproperties";
        }
        XOj references = new XOj();
        index = 0;
        while (index < entity.O(constraintKey)) {
          // An entry is skipped when either side is blank. Otherwise both comma lists are split
          // and paired by position, so "CustomerID,OrderNo" against "ID,No" maps CustomerID to ID
          // and OrderNo to No in references.
          if (!(XDz.WB(entity.D(constraintKey, index + 1)) || XDz.WB(entity.D(referencedKey, index + 1)))) {
            String[] properties = XDz.Wh(entity.D(constraintKey, index + 1), ",");
            String[] referencedProperties = XDz.Wh(entity.D(referencedKey, index + 1), ",");

            // Unequal list lengths cannot be paired, so metadata reading stops with an error
            // rather than guessing a mapping.
            if (properties.Length != referencedProperties.Length) {
              throw Xpv.D("ADO Core", "An error occurred while reading the metadata. There is a mismatch in the number of ReferentialConstraint properties for the table.");
            }

            int position = 0;
            while (position < referencedProperties.Length) {
              references.O(properties[position], referencedProperties[position]);
              position++;
            }
          }
          index++;
        }
        String version = entity.n("odataversion");

        // The connection's odataversion replaces the entity's detected version unless it reads
        // AUTO in any letter case; the result is stamped on every column as its detected version.
        if (XDz.WB(connection.GetAttr("odataversion")) == false && connection.GetAttr("odataversion").ToUpper().Equals("AUTO") == false) {
          version = connection.GetAttr("odataversion");
        }

        String entityName = entity.n("entityname");
        String schemaNamespace = entity.n("schemanamespace");

        // When ID URLs are used, a read-only, non-nullable string column named Id becomes the only
        // column marked IsKey (r = true). Property keys below then get r = false but keep their
        // real key flag in i.
        if (useIdUrl == true) {
          XcX column = new XcX();

          column.d = "MelmeTro.Id";
          column.cnr = false;
          column.cnq = "Id";
          column.r = true;
          column.k = "string";
          column.p = "Edm.String";
          column.G = true;
          column.M = "The Id of the Entity.";
          column.J = entityName;
          column.C = schemaNamespace;
          column.U(navigationNames, entitySets, isCollections);
          column.A = version;

          AddColumn(column);
        }

        // The Etag column is added only when useetags is on. It is read-only and is not marked as
        // a key.
        if (useEtags == true) {
          XcX column = new XcX();

          column.d = "MelmeTro.Etag";
          column.cnq = "Etag";
          column.k = "string";
          column.p = "Edm.String";
          column.G = true;
          column.M = "The Etag of the Entity.";
          column.J = entityName;
          column.C = schemaNamespace;
          column.U(navigationNames, entitySets, isCollections);
          column.A = version;

          AddColumn(column);
        }

        // Properties are indexed from 1 to the count inclusive. A property whose type cannot be
        // mapped to an Edm type is skipped by continue before AddColumn, so it uses up no name in
        // cnm.
        for (int propertyIndex = 1; propertyIndex < entity.O("property_name") + 1; propertyIndex++) {
          XcX column = new XcX();

          column.d = entity.D("property_name", propertyIndex);
          column.cnq = column.d;
          // Dots are not kept in the visible name: "Address.City" becomes "Address_City". The
          // original name stays in d and is written as other:int_ColumnName.
          column.cnq = XDz.t(column.cnq, ".", "_");
          // A property counts as nullable when property_nullable is blank or reads as true.
          column.cnr = XDz.WB(entity.D("property_nullable", propertyIndex)) || XDz.C(entity.D("property_nullable", propertyIndex), true);
          // If a column with this lowercased name already exists, a counter is appended: "Name"
          // becomes "Name2", or "Name3" if "name2" is also taken.
          column.cnq = GetUniqueColumnName(column.cnq);
          column.p = entity.D("property_type", propertyIndex);

          // Types not starting with "Edm." are kept only if they contain ".Edm."; in that case
          // everything from the "Edm." part onward is kept as the type. Any other non-Edm type
          // drops the property.
          if (column.p.StartsWith("Edm.") == false) {
            if (column.p.Contains(".Edm.") == false) {
              continue;
            }

            String fullType = column.p;
            column.p = XOv.v(fullType, column.p.IndexOf(".Edm.") + 1, column.p.Length);
          }

          // Maps Edm types to system types: Byte, SByte, Int16 and Int32 become int, Int64 long,
          // Single and Double double, Time and TimeOfDay time, DateTime and DateTimeOffset
          // datetime. Anything else, such as Edm.Guid or Edm.Date, falls through to string.
          if (column.p.Equals("Edm.Boolean") == true) {
            column.k = "boolean";
          }
          else if (column.p.Equals("Edm.DateTime") == true || column.p.Equals("Edm.DateTimeOffset") == true) {
            column.k = "datetime";
          }
          else if (column.p.Equals("Edm.Time") == true || column.p.Equals("Edm.TimeOfDay") == true) {
            column.k = "time";
          }
          else if (column.p.Equals("Edm.Double") == true || column.p.Equals("Edm.Single") == true) {
            column.k = "double";
          }
          else if (column.p.Equals("Edm.Decimal") == true) {
            column.k = "decimal";
          }
          else if (column.p.Equals("Edm.Byte") == true || column.p.Equals("Edm.SByte") == true || column.p.Equals("Edm.Int16") == true || column.p.Equals("Edm.Int32") == true) {
            column.k = "int";
          }
          else if (column.p.Equals("Edm.Int64") == true) {
            column.k = "long";
          }
          else {
            column.k = "string";
          }

          // i keeps the property's real key flag and is written as other:internalkey. e(…, table)
          // reads that attribute to build key URLs even when useIdUrl has cleared IsKey.
          column.i = XDz.C(entity.D("property_iskey", propertyIndex), false);

          if (useIdUrl == true) {
            column.r = false;
          }
          else {
            column.r = column.i;
          }

          column.M = "This field is dynamic and maps to the OData column with the same name.";
          column.cns = XDz.C(entity.D("property_required", propertyIndex), false);
          column.J = entity.n("entityname");
          column.C = entity.n("schemanamespace");
          column.W = XDz.C(entity.D("property_iscollection", propertyIndex), false);
          column.T = entity.D("property_members", propertyIndex);
          column.U(navigationNames, entitySets, isCollections);
          column.A = version;
          column.X = entity.D("property_otherattrnames", propertyIndex);
          column.y = entity.D("property_otherattrvalues", propertyIndex);

          // If the referential-constraint map built above lists this property, the referenced
          // property name is stored and written out as References.
          if (references.ContainsKey(entity.D("property_name", propertyIndex)) == true) {
            column.n = (String)references.S(entity.D("property_name", propertyIndex));
          }

          // Column size precedence: the connection's columnsize, then the property's maxlength,
          // then defaultcolumnsize, then fixed sizes for time types and Guid. Any other type keeps
          // E unset, and AddColumn writes it as "".
          if (columnSize != null && columnSize.Equals("") == false) {
            column.E = columnSize;
          }
          else if (XDz.WB(entity.D("property_maxlength", propertyIndex)) == false && XDz.WI(entity.D("property_maxlength", propertyIndex)) == true) {
            column.E = entity.D("property_maxlength", propertyIndex);
          }
          else if (defaultColumnSize != null && defaultColumnSize.Equals("") == false) {
            column.E = defaultColumnSize ?? "";
          }
          else if (column.p.Equals("Edm.Time") == true || column.p.Equals("Edm.TimeOfDay") == true) {
            column.E = "60";
          }
          else if (column.p.Equals("Edm.Guid") == true) {
            column.E = "36";
          }

          AddColumn(column);
        }

        // Loops over the entity-set count but reads name, type and iscollection at the same index,
        // so those lists are expected to line up one to one.
        int navigationIndex = 1;

        while (navigationIndex < entity.O("navigationproperty_entityset") + 1) {
          XcX column = new XcX();

          column.d = entity.D("navigationproperty_name", navigationIndex);
          column.cnq = column.d;
          // Navigation columns are exposed as "Linked" plus the name with dots replaced: "Orders"
          // becomes "LinkedOrders". They are marked as navigation (Y) and get a fixed size of
          // "10000".
          column.cnq = "Linked" + XDz.t(column.cnq, ".", "_");
          column.cnq = GetUniqueColumnName(column.cnq);
          column.p = entity.D("navigationproperty_type", navigationIndex);
          column.k = "string";
          column.M = "This field is dynamic and maps to the OData column with the same name.";
          column.J = entity.n("entityname");
          column.C = entity.n("schemanamespace");
          column.Y = true;
          column.A = version;
          column.E = "10000";
          column.g = entity.D("navigationproperty_entityset", navigationIndex);
          column.S = entity.D("navigationproperty_iscollection", navigationIndex);
          AddColumn(column);
          navigationIndex++;
        }

        // Pseudo-columns are added last, so they lose to real columns with the same lowercased
        // name: a taken name is skipped rather than suffixed.
        if (XDz.WB(connection.GetAttr("pseudocolumns")) == false) {
          // "*=*" adds the four predefined pseudo-columns (Filter, DirectURL, HTTPMethod,
          // URLType), each only when its lowercased name is not in cnm yet.
          if (connection.GetAttr("pseudocolumns").Equals("*=*") == true) {
            if (cnm.Contains("filter") == false) {
              XcX column = NewPseudoColumn("MelmeTro.Filter", entity.n("entityname"), entity.n("schemanamespace"), version, navigationNames, entitySets, isCollections);

              column.M = "An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.";

              AddColumn(column);
            }

            if (cnm.Contains("directurl") == false) {
              XcX column = NewPseudoColumn("MelmeTro.DirectURL", entity.n("entityname"), entity.n("schemanamespace"), version, navigationNames, entitySets, isCollections);

              column.M = "A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL during a SELECT.";

              AddColumn(column);
            }

            if (cnm.Contains("httpmethod") == false) {
              XcX column = NewPseudoColumn("HTTPMethod", entity.n("entityname"), entity.n("schemanamespace"), version, navigationNames, entitySets, isCollections);

              column.M = "The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.";

              AddColumn(column);
            }

            if (cnm.Contains("urltype") == false) {
              XcX column = NewPseudoColumn("URLType", entity.n("entityname"), entity.n("schemanamespace"), version, navigationNames, entitySets, isCollections);

              column.M = "The type of url being submitted when specifying the directurl. In general this should never be specified.";

              AddColumn(column);
            }
          }
          else {
            // Otherwise the setting is a comma list. "Foo,Bar" adds columns Foo and Bar with
            // internal names "MelmeTro.Foo" and "MelmeTro.Bar", unless a column with that
            // lowercased name already exists.
            String[] pseudoColumns = XDz.Wh(connection.GetAttr("pseudocolumns"), ",");
            int pseudoIndex = 0;

            while (pseudoIndex < pseudoColumns.Length) {
              if (cnm.Contains(pseudoColumns[pseudoIndex].ToLower()) == false) {
                XcX column = NewPseudoColumn(pseudoColumns[pseudoIndex], entity.n("entityname"), entity.n("schemanamespace"), version, navigationNames, entitySets, isCollections);

                column.M = "The pseudo-column " + pseudoColumns[pseudoIndex] + " available for inputs only.";

                AddColumn(column);
              }

              pseudoIndex++;
            }
          }
        }
      }
    }

    /// <summary>
    /// Pseudo-columns are read-only strings whose internal name carries the "MelmeTro." prefix.
    /// Later steps use that prefix to exclude them from keys and payloads.
    /// </summary>
    XcX NewPseudoColumn(String name, String entityName, String schemaNamespace, String version, String navigationNames, String entitySets, String isCollections) {
      XcX column = new XcX();
      column.d = "MelmeTro." + name;
      column.cnq = name;
      column.p = "String";
      column.k = "string";
      column.G = true;
      column.J = entityName;
      column.C = schemaNamespace;
      column.A = version;
      column.E = "";
      column.U(navigationNames, entitySets, isCollections);
      XcX result = column;
      return result;
    }

    /// <summary>
    /// Writes one metadata row: each column field goes to a named output attribute (cnq to
    /// ColumnName, d to other:int_ColumnName, p to other:DataSourceDataType, k to SystemDataType, r
    /// to IsKey, i to other:internalkey, and so on). U() and e(…, table) later read these same
    /// attribute names back.
    /// </summary>
    void AddColumn(XcX column) {
      Y.rJ("ColumnName", column.cnq);
      Y.rJ("other:int_ColumnName", column.d);
      Y.rJ("other:DataSourceDataType", column.p);
      Y.rJ("SystemDataType", column.k);
      Y.rJ("IsKey", Convert.ToString(column.r));
      Y.rJ("IsNullable", Convert.ToString(column.cnr));
      Y.rJ("other:internalkey", Convert.ToString(column.i));
      Y.rJ("other:isnavigation", Convert.ToString(column.Y));
      Y.rJ("other:navigationentityset", column.g ?? "");
      Y.rJ("IsReadOnly", Convert.ToString(column.G));
      Y.rJ("Description", column.M);
      Y.rJ("References", column.n ?? "");
      Y.rJ("Required", Convert.ToString(column.cns));
      Y.rJ("EntityName", column.J);
      Y.rJ("SchemaNamespace", column.C);
      Y.rJ("navtables", column.H);
      Y.rJ("navtargets", column.v);
      Y.rJ("naviscollection", column.S);
      Y.rJ("other:detected_odata_version", column.A);
      Y.rJ("values", column.T);
      Y.rJ("ColumnSize", column.E ?? "");

      // Extra attributes come as two comma lists paired by position: X = "a,b" with y = "1,2"
      // writes x:a = 1 and x:b = 2. The value list therefore needs at least as many items as the
      // name list.
      if (XDz.WB(column.X) == false) {
        String[] names = XDz.Wh(column.X, ",");
        String[] values = XDz.Wh(column.y, ",");
        int index = 0;

        while (index < names.Length) {
          Y.rJ("x:" + names[index], values[index]);
          index++;
        }

      }

      // The name is added to cnm only after Y.qp() is called for this column, so
      // GetUniqueColumnName sees it for every column added later in the same e() call.
      Y.qp();
      cnm.Add(column.cnq.ToLower());
    }

    /// <summary>
    /// Compares in lower case against cnm but returns the name in its own case with the suffix. It
    /// does not add the result to cnm; AddColumn does that.
    /// </summary>
    String GetUniqueColumnName(String name) {
      if (cnm.Contains(name.ToLower())) {
        int counter = 2;

        while (true) {
          if (cnm.Contains(name.ToLower() + counter) == false) {
            name = name + counter;
            break;
          }

          counter++;
        }
      }

      String result = name;

      return result;
    }

    /// <summary>
    /// Builds an entity URL from a single key value: the value is first turned into a literal by
    /// w(), then wrapped in parentheses after the table's tablehref. For an Edm.Int32 value "5" at
    /// version 4 and a tablehref of "Customers", the result is "Customers(5)".
    /// </summary>
    protected internal String B(String type, String value, Double version, String table) {
      value = w(type, value, version);
      // The table lookup uses cnn as its request and leaves tablename set on it. The lookup must
      // return at least one row, because tables[0] is read directly.
      XUz[] tables = m(cno, table, cnn);
      String tableHref = tables[0].GetAttr("tablehref");
      value = tableHref + "(" + value + ")";
      string result = value;

      return result;
    }

    /// <summary>
    /// Returns the key URL for one fetched entry: the entry's own id when ID URLs are on, otherwise
    /// tableHref followed by name=literal pairs for each column with r set.
    /// </summary>
    protected internal String l(XOj columns, Object entry, String tableHref, Double version) {
      XjU entryData = null;

      // Entries arrive either as an XjU directly or as an XkG, whose w() result is used instead.
      if (entry is XjU) {
        entryData = (XjU)entry;
      }
      else {
        entryData = ((XkG)entry).w();
      }

      String key = "";
      XfS languageService = (XfS)Y.ac("language.service");
      XUz connection = languageService.qJ("_connection");
      Boolean useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);

      if (useIdUrl == true) {
        key = entryData.n("id");
      }
      else {
        XOL iterator = columns.R();

        while (iterator.qh()) {
          XcX column = (XcX)iterator.qb();

          // Only columns with r set take part. With two key columns A and B the result has the
          // shape tableHref(A=literalA,B=literalB).
          if (column.r == true) {
            String name = column.R;

            if (XDz.WB(name) == true) {
              name = column.cnq;
            }

            String type = column.p;

            if (XDz.WB(type) == true) {
              // When no data-source type is known, the system type is turned back into an Edm type
              // by e(string), so "int" is formatted as Edm.Int32.
              type = e(column.k);
            }

            String value = entryData.n(name);

            // Pseudo-columns and blank values are left out of the key. If every key value is
            // blank, key stays "" and no closing parenthesis is added.
            if (name.StartsWith("MelmeTro.") == false && XDz.WB(value) == false) {
              value = w(type, value, version);

              if (key.Equals("") == true) {
                key = tableHref;
                key = key + "(" + XDz.Wr(name) + "=" + value;
              }
              else {
                key = key + "," + XDz.Wr(name) + "=" + value;
              }
            }
          }
        }

        if (XDz.WB(key) == false) {
          key += ")";
        }
      }

      String result = key;

      return result;
    }

    /// <summary>
    /// Returns the current row's entity id. System tables (names starting with "sys_") and a
    /// missing query give "". The null check on query comes first so GetAttr is never called on a
    /// missing query.
    /// </summary>
    protected internal String S(Boolean fromProperties, XUz row) {
      string id = "";
      XfS languageService = (XfS)Y.ac("language.service");
      XUz connection = languageService.qJ("_connection");
      XUz query = languageService.qJ("_query");

      if (query != null && query.GetAttr("table").StartsWith("sys_") == false) {
        string table = query.GetAttr("table");
        Boolean useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);

        // With ID URLs and fromProperties false, the id comes from the host's "id" value.
        // Otherwise the id is built from key columns by e(…, table).
        if (useIdUrl == true && fromProperties == false) {
          id = Y.qL("id");
        }
        else if (XDz.WB(table) == false) {
          id = e(fromProperties, row, table);
        }
      }

      string result = id;

      return result;
    }

    /// <summary>
    /// Builds an entity URL for a row from metadata rows rather than XcX objects. The first
    /// metadata row supplies the version, the column flagged other:internalkey marks key parts, and
    /// values come from the row's plain attributes or, when fromProperties is true, from its
    /// "properties:" attributes.
    /// </summary>
    protected internal String e(Boolean fromProperties, XUz row, String table) {
      String id = "";
      Double version = 3;
      XfS languageService = (XfS)Y.ac("language.service");
      XUz connection = languageService.qJ("_connection");
      Boolean useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);

      if (useIdUrl == true && fromProperties == false) {
        id = row.GetAttr("id");
      }
      else {
        String tableHref = "";
        // tablehref from the table lookup is preferred. When it is blank, the base URL L plus
        // TableName is used, which relies on v() having appended the trailing slash to L.
        XUz[] tables = m(connection, table, cnn);

        if (tables.Length > 0) {
          XUz meta = tables[0];
          tableHref = meta.GetAttr("tablehref");

          if (XDz.WB(tableHref) == true) {
            tableHref = L + meta.GetAttr("TableName");
          }
        }

        // Both lookups use cnn as their request, so its query:table and tablename are left
        // pointing at this table afterwards.
        XUz[] columns = x(connection, table, cnn);
        int index = 0;

        while (index < columns.Length) {
          XUz meta = columns[index];

          if (index == 0) {
            // version starts at 3 and is replaced once, from the first metadata row's
            // other:detected_odata_version; w() then formats every key part with that version.
            version = XDz.m(meta.GetAttr("other:detected_odata_version"), 3);
          }

          // other:internalkey is read instead of IsKey, because AddColumn clears IsKey on real key
          // properties when ID URLs are on.
          Boolean isKey = XDz.C(meta.GetAttr("other:internalkey"), false);
          string name = meta.GetAttr("other:int_ColumnName");

          if (XDz.WB(name) == true) {
            name = meta.GetAttr("columnname");
          }

          string type = meta.GetAttr("other:DataSourceDataType");

          if (XDz.WB(type) == true) {
            type = e(meta.GetAttr("systemdatatype"));
          }

          string value = row.GetAttr(name);

          // With fromProperties the plain attribute read just above is replaced by the
          // "properties:"-prefixed one, so a value is never taken from both.
          if (fromProperties == true) {
            value = row.GetAttr("properties:" + name);
          }

          if (isKey == true && XDz.WB(value) == false) {
            value = w(type, value, version);

            if (id.Equals("") == true) {
              id = tableHref;
              id = id + "(" + XDz.Wr(name) + "=" + value;
            }
            else {
              id = id + "," + XDz.Wr(name) + "=" + value;
            }
          }

          index++;
        }

        if (XDz.WB(id) == false) {
          id += ")";
        }
      }

      string result = id;

      return result;
    }

    /// <summary>
    /// Formats a key value as a URL literal. From version 4, dates and times are only reformatted
    /// binary or duration get typed prefixes and strings are quoted. Older versions wrap or
    /// suffix most types.
    /// Unrecognised types pass through unchanged. Type names are compared in lower case.
    /// </summary>
    protected internal String w(String type, String value, Double version) {
      string result;
      type = type.ToLower();

      // Version 4 example: Edm.Int32 "7" matches no branch and stays "7", and Edm.String "abc"
      // becomes 'abc'. Edm.DateTime has no version 4 branch, so it also passes through unchanged.
      if (version >= 4) {
        if (type.Equals("edm.date") == true) {
          if (XDz.WB(value) == false) {
            value = dateConverter.S(value).rt(cnk);
          }
        }
        else if (type.Equals("edm.datetimeoffset") == true) {
          if (XDz.WB(value) == false) {
            value = dateConverter.S(value).rt(E);
          }
        }
        else if (type.Equals("edm.timeofday") == true) {
          if (XDz.WB(value) == false) {
            value = dateConverter.S(value).rt(X);
          }
        }
        else if (type.Equals("edm.binary") == true) {
          value = "binary'" + value + "'";
        }
        else if (type.Equals("edm.duration") == true) {
          value = "duration'" + value + "'";
        }
        else if (type.Equals("edm.string") == true) {
          value = "'" + XDz.Wr(value) + "'";
        }
      }
      else {
        // Version 3 examples: Edm.Int64 "42" becomes "42l", Edm.Decimal "1.5" becomes "1.5m", and
        // Edm.Guid "g" becomes "guid'g'".
        if (type.Equals("edm.datetime") == true) {
          if (XDz.WB(value) == false) {
            value = "datetime'" + dateConverter.S(value).rt(E) + "'";
          }
        }
        else if (type.Equals("edm.datetimeoffset") == true) {
          if (XDz.WB(value) == false) {
            value = "datetimeoffset'" + dateConverter.S(value).rt(E) + "'";
          }
        }
        else if (type.Equals("edm.time") == true) {
          if (XDz.WB(value) == false) {
            value = "time'" + dateConverter.S(value).rt(X) + "'";
          }
        }
        else if (type.Equals("edm.guid") == true) {
          value = "guid'" + value + "'";
        }
        else if (type.Equals("edm.int64") == true) {
          value += "l";
        }
        else if (type.Equals("edm.decimal") == true) {
          value += "m";
        }
        else if (type.Equals("edm.double") == true) {
          value += "d";
        }
        else if (type.Equals("edm.single") == true || type.Equals("edm.float") == true) {
          value += "f";
        }
        else if (type.Equals("edm.binary") == true) {
          value = "X'" + XDz.Wr(value) + "'";
        }
        else if (type.StartsWith("edm.geography") == true) {
          value = "geography'" + XDz.Wr(value) + "'";
        }
        else if (type.Equals("edm.string") == true) {
          value = "'" + XDz.Wr(value) + "'";
        }

      }

      result = value;
      return result;
    }

    /// <summary>
    /// Emits every entry without a row limit: a maxRows of 0 is treated as unlimited by I().
    /// </summary>
    public void w() {
      I(0, 0);
    }

    /// <summary>
    /// Emits one output row per entry in cnl. Name prefixes such as "properties:" are stripped, and
    /// D() writes each value so that repeated names get suffixes. rowCount carries on from the
    /// caller's count, which lets paging continue numbering across calls.
    /// </summary>
    public void I(int rowCount, int maxRows) {
      XfS languageService = (XfS)Y.ac("language.service");
      XUz connection = languageService.qJ("_connection");

      int entryIndex = 0;

      while (entryIndex < cnl.w()) {
        XjU entry = (XjU)cnl.K(entryIndex);
        XIM names = entry.x("entry:*");
        int nameIndex = 0;

        while (nameIndex < names.w()) {
          string name = (String)names.R(nameIndex);

          if (name.StartsWith("entry:") == true) {
            // entry:id is emitted only when ID URLs are on, and entry:inline* attributes are
            // always emitted. Stripping "entry:" turns "entry:id" into "id".
            if ((XDz.C(connection.GetAttr("useidurl"), true) == true && name.Equals("entry:id")) || name.StartsWith("entry:inline") == true) {
              string columnName = XDz.t(name, "entry:", "");
              D(columnName, entry.D(name, 1));
            }
            else if (name.Equals("entry:entry_etag") == true) {
              // Only entry:entry_etag is taken from the remaining entry attributes, and it is
              // emitted as "etag".
              string columnName = XDz.t(name, "entry:entry_", "");
              D(columnName, entry.D(name, 1));
            }
          }

          nameIndex++;
        }

        // Property values follow the entry-level values. "properties:Name" becomes "Name", and if
        // "name" is already in cnm for this row it becomes "Name2".
        names = entry.x("properties:*");
        nameIndex = 0;

        while (nameIndex < names.w()) {
          string name = (String)names.R(nameIndex);

          if (name.StartsWith("properties:") == true) {
            string columnName = XDz.t(name, "properties:", "");
            D(columnName, entry.D(name, 1));
          }

          nameIndex++;
        }

        // odata:, x: and oauth: attributes are copied with their prefix removed and no further
        // filtering.
        names = entry.x("odata:*");
        nameIndex = 0;

        while (nameIndex < names.w()) {
          string name = (String)names.R(nameIndex);
          string columnName = XDz.t(name, "odata:", "");
          D(columnName, entry.D(name, 1));
          nameIndex++;
        }

        names = entry.x("x:*");
        nameIndex = 0;

        while (nameIndex < names.w()) {
          string name = (String)names.R(nameIndex);
          string columnName = XDz.t(name, "x:", "");
          D(columnName, entry.D(name, 1));
          nameIndex++;
        }

        XIM oauthNames = entry.x("oauth:*");
        nameIndex = 0;

        while (nameIndex < oauthNames.w()) {
          string name = (String)oauthNames.R(nameIndex);
          string columnName = XDz.t(name, "oauth:", "");
          D(columnName, entry.D(name, 1));
          nameIndex++;
        }

        string count = entry.n("odata:count");

        if (XDz.WB(count) == false) {
          D("count", count);
        }

        rowCount++;

        // A next-page link is emitted only while more rows are allowed. With maxRows 2, the second
        // entry reaches rowCount 2 and 2 < 2 fails, so no link is written for it. When a is true
        // the value becomes "2|" followed by the link.
        if (XDz.WB(entry.D("meta:nextpage", 1)) == false && (rowCount < maxRows || maxRows <= 0)) {
          D("rows@next", (a == true) ? rowCount + "|" + entry.D("meta:nextpage", 1) : entry.D("meta:nextpage", 1));
        }

        // The row is committed and cnm cleared only while rowCount stays within maxRows (or there
        // is no limit). Clearing lets the next row reuse the same column names without suffixes.
        if (rowCount <= maxRows || maxRows <= 0) {
          Y.qp();
          cnm.Clear();
        }

        entryIndex++;
      }
    }

    /// <summary>
    /// A non-blank prefix is joined with an underscore: prefix "addr" and name "city" emit
    /// "addr_city".
    /// </summary>
    protected internal void v(String prefix, String name, String value) {
      if (XDz.WB(prefix) == false) {
        D(prefix + "_" + name, value);
      }
      else {
        D(name, value);
      }
    }

    /// <summary>
    /// Writes one value under a name unique within the current row, matching case-insensitively.
    /// "Name" written twice gives "Name" then "Name2". Unlike GetUniqueColumnName, it records the
    /// chosen name in cnm itself.
    /// </summary>
    protected internal void D(String name, String value) {
      if (cnm.Contains(name.ToLower()) == true) {
        int counter = 2;

        while (true) {
          if (cnm.Contains(name.ToLower() + counter) == false) {
            name = name + counter;
            break;
          }

          counter++;
        }
      }

      cnm.Add(name.ToLower());
      Y.rJ(name, value);
    }

    /// <summary>
    /// Returns a new list holding the same elements as source in the same order, so adding to or
    /// removing from the result does not change source.
    /// </summary>
    public XIM j(XIM source) {
      XIM copy = new XIM();
      int index = 0;

      while (index < source.w()) {
        copy.Add(source.R(index));
        index++;
      }

      XIM result = copy;
      return result;
    }

    /// <summary>
    /// Reverse of the type mapping in e(): system type names are matched in lower case, "date" and
    /// "datetime" both give Edm.DateTime, and any unknown name gives Edm.String. Because "int" maps
    /// back only to Edm.Int32, a column that started as Edm.Byte or Edm.Int16 comes back as
    /// Edm.Int32.
    /// </summary>
    public static String e(String type) {
      if (XDz.WB(type) == false) {
        type = type.ToLower();

        if (type.Equals("double") == true) {
          type = "Edm.Double";
        }
        else if (type.Equals("decimal") == true) {
          type = "Edm.Decimal";
        }
        else if (type.Equals("boolean") == true) {
          type = "Edm.Boolean";
        }
        else if (type.Equals("time") == true) {
          type = "Edm.Time";
        }
        else if (type.Equals("datetime") == true || type.Equals("date") == true) {
          type = "Edm.DateTime";
        }
        else if (type.Equals("integer") == true || type.Equals("int") == true) {
          type = "Edm.Int32";
        }
        else if (type.Equals("long") == true) {
          type = "Edm.Int64";
        }
        else {
          type = "Edm.String";
        }
      }

      string result = type;

      return result;
    }

    protected internal String W(XIM columns, XOj complexTypes, Double version, String schemaNamespace, String entityName, String id, String indent) {
      XOa builder = new XOa();
      builder.ah(indent + "  \"@odata.type\": " + XDz.WD("#" + schemaNamespace + "." + entityName));
      
      // @odata.id is written only when an id was built. For inserts, f() passes "" and it is
      // omitted.
      if (XDz.WB(id) == false) {
        builder.ah(",\r\n" + indent + "  \"@odata.id\": " + XDz.WD(id));
      }

      XIM links = new XIM();
      int index = 0;
      XcX column;
      String text;

      while (index < columns.w()) {
        column = (XcX)columns.R(index);

        // Navigation columns without a value produce nothing; a navigation column with a value is
        // written later as a link, not as a property.
        if (column.Y == true) {
          if (XDz.WB(column.O) == false) {
            links.Add(column);
          }
        }
        else if (column.W == true) {
          // Collection columns (W) write their stored value after the name as it is, so it must
          // already be valid JSON.
          builder.ah(",\r\n  " + indent + "\"" + column.cnq + "\": " + column.O);
        }
        else {
          text = FormatJsonProperty(column, "  ");
          builder.ah(",\r\n" + indent + text);
        }

        index++;
      }

      // Complex types with members become nested objects, with members separated by ",\r\n". A
      // complex entry without members writes its stored value as it is, like a collection.
      XOL complexNames = complexTypes.C();

      while (complexNames.qh()) {
        String complexName = (String)complexNames.qb();
        XcX complex = (XcX)complexTypes.S(complexName);

        if (complex.cnt.v() > 0) {
          XOL members = complex.cnt.C();
          builder.ah(",\r\n  " + indent + "\"" + complex.cnq + "\": {\r\n");
          int memberCount = 1;

          while (members.qh()) {
            if (memberCount > 1) {
              builder.ah(",\r\n" + indent);
            }

            string memberName = (String)members.qb();
            column = (XcX)complex.cnt.S(memberName);
            // FormatJsonProperty names a property after R, so each member's R is set to its short
            // name cnq first; otherwise the full internal name would appear inside the nested
            // object.
            column.R = column.cnq;
            text = FormatJsonProperty(column, indent + "    ");
            builder.ah(text);
            memberCount++;
          }

          builder.ah("\r\n" + indent + "  }\r\n");
        }
        else {
          column = (XcX)complexTypes.S(complexName);
          builder.ah(",\r\n  " + indent + "\"" + column.cnq + "\": " + column.O + "\r\n");
        }
      }

      // Link text is added only when y() returned something, which keeps a trailing comma out of
      // the object.
      string linksText = y(links, "json", "  ");
      String result = indent + "{\r\n" + builder.ToString() + ((XDz.WB(linksText) == false) ? ",\r\n" + linksText : "") + "\r\n" + indent + "}";

      return result;
    }

    /// <summary>
    /// Writes one Atom entry: simple and complex properties go inside m:properties, and navigation
    /// links are placed before the content element. The version picks the data-services namespace
    /// and whether complex type names get a "#" prefix.
    /// </summary>
    protected internal String h(XIM columns, XOj complexTypes, Double version, String schemaNamespace, String entityName, String id, String indent) {
      XOa builder = new XOa();
      XIM links = new XIM();
      int index = 0;
      XcX column;
      String text;

      while (index < columns.w()) {
        column = (XcX)columns.R(index);

        if (column.Y == true) {
          if (XDz.WB(column.O) == false) {
            links.Add(column);
          }
        }
        else if (column.W == true) {
          builder.ah(column.O + "\r\n");
        }
        else {
          text = FormatAtomProperty(column, indent + "      ");
          builder.ah(text);
        }

        index++;
      }

      XOL complexNames = complexTypes.C();

      while (complexNames.qh()) {
        String complexName = (String)complexNames.qb();
        XcX complex = (XcX)complexTypes.S(complexName);

        if (complex.cnt.v() > 0) {
          XOL members = complex.cnt.C();
          // At version 4 the complex type name gets a leading "#", so "NS.Address" is written as
          // m:type="#NS.Address"; older versions write it without one.
          builder.ah(indent + "      <d:" + complex.cnq + " m:type=\"" + ((version >= 4) ? "#" : "") + complex.p + "\">\r\n");

          while (members.qh()) {
            string memberName = (String)members.qb();
            column = (XcX)complex.cnt.S(memberName);
            column.R = column.cnq;
            text = FormatAtomProperty(column, "        ");
            builder.ah(text);
          }

          builder.ah(indent + "      </d:" + complex.cnq + ">\r\n");
        }
        else {
          column = (XcX)complexTypes.S(complexName);
          builder.ah(indent + "      <d:" + column.cnq + " m:type=\"" + ((version >= 4) ? "#" : "") + column.p + "\">");
          builder.ah(column.O);
          builder.ah(indent + "</d:" + column.cnq + ">\r\n");
        }
      }

      // r is the namespace for version 4 and above and F for older versions. The metadata
      // namespace is the same value with "metadata" appended.
      string namespaceUri = r;

      if (version < 4) {
        namespaceUri = F;
      }

      string linksText = y(links, "application/atom+xml", "  ");
      // The id element is omitted when id is blank. The category term is the schema namespace and
      // entity name joined by a dot.
      string entry = indent + "<entry xmlns:d=\"" + namespaceUri + "\"\r\n" +
                    indent + "  xmlns:m=\"" + namespaceUri + "metadata\"\r\n" +
                    indent + "  xmlns=\"http://www.w3.org/2005/Atom\">\r\n" +
                    ((XDz.WB(id) == true) ? "" : indent + "  <id>" + id + "</id>\r\n") +
                    indent + "  <category scheme=\"" + namespaceUri + "scheme\" term=\"" + XDz.WQ(schemaNamespace + "." + entityName) + "\"/>\r\n" +
                    linksText +
                    indent + "  <content type=\"application/xml\">\r\n" +
                    indent + "    <m:properties>\r\n" +
                    builder + indent + "    </m:properties>\r\n" +
                    indent + "  </content>\r\n" +
                    indent + "</entry>";

      String result = entry.ToString();
      return result;
    }

    /// <summary>
    /// Renders each navigation column's value as link markup. A value that looks like inline data
    /// is parsed into rows. Any other value is treated as a reference to an existing record, which
    /// needs useidurl on cno, and is turned into a full URL first when it is not already one.
    /// </summary>
    protected internal String y(XIM links, String format, String indent) {
      XOa builder = new XOa();
      int index = 0;

      while (index < links.w()) {
        XcX link = (XcX)links.R(index);
        cr reader = new cr(Y);
        XUz[] rows = new XUz[1];

        // Inline data is recognised by "#temp" somewhere after the first character, or by a
        // leading '<', '[' or '{'.
        if (link.O.ToLower().IndexOf("#temp") > 0 || link.O.IndexOf('<') == 0 || link.O.IndexOf('[') == 0 || link.O.IndexOf('{') == 0) {
          rows = reader.i(link.O, link.cnq, link.R, true, true);
          reader.U(link.O);
        }
        else {
          // Unlike v() and e(), this check passes false as the second argument of XDz.C, so the
          // setting has to be present and true for linking by reference.
          if (XDz.C(cno.GetAttr("useidurl"), false) == true) {
            XUz row = Y.qa();
            rows[0] = row;

            // A value that is not an absolute http or https URL is taken as a key value: "5" for
            // entity set Customers becomes that set's tablehref plus "(5)", formatted with the
            // link's stored version (3 if none).
            if (link.O.ToLower().IndexOf("http://") != 0 && link.O.ToLower().IndexOf("https://") != 0) {
              link.O = B(link.p, link.O, XDz.m(link.A, 3), link.g);
            }

            row.SetAttr("id", link.O);
          }
          else {
            throw new XDB("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
          }
        }

        // I() receives the rows (inline or id-only) and produces one block of link text per
        // navigation column.
        string linkText = I(link.g, Y, rows, link.R, XDz.C(link.S, false), format, indent);

        // JSON blocks are joined by ",\r\n". XML blocks instead get a trailing "\r\n" each.
        if (builder.qo() > 0 && format.Contains("json") == true) {
          builder.ah(",\r\n");
        }

        builder.ah(linkText + ((format.Contains("xml") == true) ? "\r\n" : ""));
        index++;
      }

      string result = builder.ToString();

      return result;
    }

    /// <summary>
    /// Sorts a row's attributes into plain columns and complex types for W() and h(). Attributes
    /// with a null value, or whose lowercased name is not a key of columns (keyed by lowercased
    /// column name in U()), are skipped. Each kept attribute gets a new XcX filled from its
    /// template plus the row value.
    /// </summary>
    protected internal void O(XIM simpleColumns, XOj complexTypes, XUz row, XOj columns, String[] attrs) {
      for (int attrIndex = 0; attrIndex < attrs.Length; attrIndex++) {
        string attr = attrs[attrIndex];
        string value = row.GetAttr(attr, 0);

        if (value == null) {
          continue;
        }

        if (columns.ContainsKey(attr.ToLower()) == false) {
          continue;
        }

        XcX template = (XcX)columns.S(attr.ToLower());
        XcX column = new XcX();
        // The row value is set on the new object, not on the template looked up in columns.
        template.j(column);
        column.O = value;
        String type = column.p;
        String internalName = column.R;

        // Collection columns are always treated as plain, whatever their type.
        if (column.W == true) {
          simpleColumns.Add(column);
        }
        else if (type.IndexOf("Edm.") != 0 && internalName.IndexOf(".") > 0) {
          String prefix = XOv.v(type, 0, type.IndexOf("Edm."));
          XcX complex = new XcX();

          if (internalName.StartsWith(prefix) == true) {
            String rest = XOv.l(internalName, prefix.Length);
            column.cnq = XOv.l(rest, rest.IndexOf(".") + 1);
            complex.cnq = XOv.v(rest, 0, rest.IndexOf("."));
          }
          else {
            column.cnq = XOv.l(internalName, internalName.IndexOf(".") + 1);
            complex.cnq = XOv.v(internalName, 0, internalName.IndexOf("."));
          }

          column.p = XOv.l(type, type.IndexOf("Edm."));

          // A second member with the same name in the same complex type aborts with an error
          // instead of replacing the first.
          if (complexTypes.ContainsKey(complex.cnq) == true) {
            if (((XcX)complexTypes.S(complex.cnq)).cnt.ContainsKey(column.cnq) == true) {
              throw Xpv.D("ADO Core", "The Complex Type is invalid.");
            }

            ((XcX)complexTypes.S(complex.cnq)).cnt.O(column.cnq, column);
          }
          else {
            complex.p = XOv.v(type, 0, type.IndexOf("Edm.") - 1);
            complex.cnt.O(column.cnq, column);
            complexTypes.O(complex.cnq, complex);
          }
        }
        else if (type.IndexOf("Edm.") > 0) {
          column.cnq = internalName;
          column.p = XOv.v(type, 0, type.IndexOf(".Edm."));
          complexTypes.O(column.cnq, column);
        }
        else {
          simpleColumns.Add(column);
        }
      }
    }

    /// <summary>
    /// Builds one JSON name/value pair named after R. An empty value becomes null. DateTime and
    /// DateTimeOffset values are reformatted with pattern E through g(). Any type not listed,
    /// including Edm.Time, throws.
    /// </summary>
    String FormatJsonProperty(XcX column, String indent) {
      XOa builder = new XOa();

      if (column.O.Equals("") == true) {
        builder.ah(indent + XDz.WD(column.R) + ": null");
      }
      else if (column.p.Equals("Edm.DateTime") == true || column.p.Equals("Edm.DateTimeOffset") == true) {
        builder.ah(indent + XDz.WD(column.R) + ": " + XDz.WD(g(column.O)));
      }
      else if (column.p.Equals("Edm.String") == true || column.p.Equals("Edm.Binary") == true || column.p.Equals("Edm.Duration") == true  || column.p.Equals("") == true || column.p.Equals("Edm.Decimal") == true || column.p.Equals("Edm.Double") == true || column.p.Equals("Edm.Single") == true || column.p.Equals("Edm.Guid") == true || column.p.Equals("Edm.Int16") == true || column.p.Equals("Edm.Int32") == true || column.p.Equals("Edm.Int64") == true || column.p.Equals("Edm.SByte") == true || column.p.Equals("Edm.Byte") == true || column.p.Equals("Edm.Boolean") == true || column.p.Equals("Edm.Date") == true || column.p.Equals("Edm.TimeOfDay") == true) {
        // The quote flag is false for Boolean and numeric Edm types, so "5" stays a bare number,
        // except for NaN, INF and -INF, which stay quoted. Strings, untyped values, Guid, Date,
        // TimeOfDay, Binary and Duration are quoted.
        Boolean quote = !(column.p.Equals("Edm.Boolean") == true || column.p.Equals("Edm.Byte") == true || column.p.Equals("Edm.SByte") == true || column.p.Equals("Edm.Int16") == true || column.p.Equals("Edm.Int32") == true || column.p.Equals("Edm.Int64") == true || column.p.Equals("Edm.Single") == true || column.p.Equals("Edm.Double") == true || column.p.Equals("Edm.Decimal") == true) || (column.O.Equals("NaN") == true || column.O.Equals("INF") == true || column.O.Equals("-INF") == true);

        builder.ah(indent + XDz.WD(column.R) + ": " + XDz.WW(column.O, quote));
      }
      else {
        throw Xpv.D("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[1] {
          column.p
        });
      }

      String result = builder.ToString();
      return result;
    }

    /// <summary>
    /// Builds one Atom property element named after R. The branch order matters: Edm.String and
    /// untyped columns are checked before the empty-value test, so an empty string gives an empty
    /// element rather than m:null.
    /// </summary>
    String FormatAtomProperty(XcX column, String indent) {
      string text = "";

      if (column.p.Equals("Edm.String") == true || column.p.Equals("") == true) {
        text = indent + "<d:" + column.R + ">" + XDz.WQ(column.O) + "</d:" + column.R + ">\r\n";
      }
      else if (column.O.Equals("") == true) {
        text = indent + "<d:" + column.R + " m:null=\"true\"/>\r\n";
      }
      else if (column.p.Equals("Edm.Boolean") == true) {
        // Boolean text is lowercased, so "True" is written as "true".
        text = indent + "<d:" + column.R + " m:type=\"Edm.Boolean\">" + XDz.WQ(column.O.ToLower()) + "</d:" + column.R + ">\r\n";
      }
      else if (column.p.Equals("Edm.DateTime") == true || column.p.Equals("Edm.DateTimeOffset") == true) {
        // DateTimeOffset values are written with m:type Edm.DateTime and reformatted with pattern
        // E.
        text = indent + "<d:" + column.R + " m:type=\"Edm.DateTime\">" + XDz.WQ(g(column.O)) + "</d:" + column.R + ">\r\n";
      }
      else if (column.p.Equals("Edm.Binary") == true || column.p.Equals("Edm.Duration") == true || column.p.Equals("") == true || column.p.Equals("Edm.Decimal") == true || column.p.Equals("Edm.Double") == true || column.p.Equals("Edm.Single") == true || column.p.Equals("Edm.Guid") == true || column.p.Equals("Edm.Int16") == true || column.p.Equals("Edm.Int32") == true || column.p.Equals("Edm.Int64") == true || column.p.Equals("Edm.SByte") == true || column.p.Equals("Edm.Byte") == true || column.p.Equals("Edm.Time") == true || column.p.Equals("Edm.Date") == true || column.p.Equals("Edm.TimeOfDay") == true) {
        text = indent + "<d:" + column.R + " m:type=\"" + column.p + "\">" + XDz.WQ(column.O) + "</d:" + column.R + ">\r\n";
      }
      else {
        throw Xpv.D("ADO Core", "The type {0} is not a recognized type. Available types are listed on http://docs.oasis-open.org/odata/odata/v4.0/errata02/os/complete/part3-csdl/odata-v4.0-errata02-os-part3-csdl-complete.html#_Toc406397943", new object[1] {
          column.p
        });
      }

      string result = text;
      return result;
    }

    /// <summary>
    /// Formats a date value with the full date-time pattern E, which includes the UTC offset.
    /// </summary>
    protected internal String g(String value) {
      string result = dateConverter.S(value).rt(E);
      return result;
    }

    /// <summary>
    /// Runs the table lookup (QE) for one table. The passed request keeps the tablename and
    /// connectionobject set here afterwards, and callers usually pass the shared cnn.
    /// </summary>
    protected internal XUz[] m(XUz connection, String table, XUz request) {
      request.SetAttr("tablename", table);
      request.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
      XUz[] result = Y.rM(new QE(), request);
      return result;
    }

    /// <summary>
    /// Runs the column lookup (QD) for one table and leaves query:table and connectionobject set on
    /// the passed request.
    /// </summary>
    protected internal XUz[] x(XUz connection, String table, XUz request) {
      request.SetAttr("query:table", table);
      request.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
      XUz[] result = Y.rM(new QD(), request);
      return result;
    }

    /// <summary>
    /// Loads the column metadata (QW lookup) for a table into columns, keyed by lowercased column
    /// name, and into keys, mapping internal name to column name for each key column. It also
    /// copies the schema namespace and entity name from the first metadata row into entityInfo, so
    /// the lookup must return at least one row.
    /// </summary>
    protected internal void U(String table, XHB host, XOj columns, XOj keys, Object entityInfo) {
      cnn.SetAttr("query:table", table);
      cnn.SetAttr("connectionobject", XBM.H(host));
      XUz[] metadata = host.rM(new QW(), cnn);
      ((XcG)entityInfo).N = metadata[0].GetAttr("schemanamespace");
      ((XcG)entityInfo).L = metadata[0].GetAttr("entityname");
      int index = 0;

      while (index < metadata.Length) {
        XUz meta = metadata[index];
        XcX column = new XcX();
        column.cnq = meta.GetAttr("columnname");
        column.R = meta.GetAttr("other:int_ColumnName");

        // Pseudo-columns, whose internal names start with "MelmeTro.", never reach columns or
        // keys, so they are never serialised into a payload.
        if (column.R.StartsWith("MelmeTro.") == false) {
          column.k = meta.GetAttr("SystemDataType");
          column.p = meta.GetAttr("other:DataSourceDataType");
          column.C = meta.GetAttr("SchemaNamespace");

          if (XDz.WB(meta.GetAttr("other:iscollection")) == false) {
            column.W = XDz.C(meta.GetAttr("other:iscollection"), false);
          }

          column.r = XDz.C(meta.GetAttr("iskey"), false);

          // A column OrderID marked IsKey with internal name OrderID adds OrderID to OrderID in
          // keys and is stored in columns under "orderid".
          if (column.r == true) {
            keys.O(column.R, column.cnq);
          }

          column.Y = XDz.C(meta.GetAttr("other:isnavigation"), false);

          if (column.Y == true) {
            column.g = meta.GetAttr("other:navigationentityset");
            column.S = meta.GetAttr("naviscollection");
          }

          // Keys are lowercased here, which is why O() looks attributes up in lower case.
          columns.O(column.cnq.ToLower(), column);
        }

        index++;
      }
    }

    protected internal String I(String table, XHB host, XUz[] rows, String linkName, Boolean isCollection, String format, String indent) {
      XfS languageService = (XfS)host.ac("language.service");
      XUz connection = languageService.qJ("_connection");
      // The setting is read as "useIdUrl" with false as the second argument, unlike the true
      // passed in v() and e().
      Boolean useIdUrl = XDz.C(connection.GetAttr("useIdUrl"), false);
      Double version = U(connection);
      XOa builder = new XOa();
      XcG entityInfo = new XcG();
      XOj columns = new XOj();
      XOj keys = new XOj();
      U(table, host, columns, keys, entityInfo);
      XIz<string> ids = new XIz<string>();
      string namespaceUri = r;

      if (version < 4) {
        namespaceUri = F;
      }

      int rowIndex = 0;

      while (rowIndex < rows.Length) {
        // Only rows with a non-blank id are collected as references. Rows without one are
        // serialised inline, using a key URL built by e(false, …).
        if (useIdUrl == true && XDz.WB(rows[rowIndex].GetAttr("id", 0)) == false) {
          ids.Add(rows[rowIndex].GetAttr("id", 0));
        }
        else {
          string[] attrs = rows[rowIndex].ListAttrs();
          string id = e(false, rows[rowIndex], table);
          // Atom entries are indented six extra spaces because they sit inside link, m:inline and
          // feed. JSON entries get two.
          string entry = Q(rows[rowIndex], format, version, entityInfo, columns, keys, attrs, id, ((format.Equals("application/atom+xml") == true)) ? indent + "      " : indent + "  ");

          if (builder.qo() > 0 && XDz.WB(entry) == false) {
            if (format.Contains("json") == true) {
              builder.ah(",\r\n");
            }
            else {
              builder.ah("\r\n");
            }
          }

          builder.ah(entry);
        }
        rowIndex++;
      }

      var hasInline = false;

      // The inline wrapper is added only when at least one inline entry was rendered; hasInline
      // then tells the reference part whether it needs a leading separator.
      if (XDz.WB(builder.ToString()) == false) {
        hasInline = true;

        if (format.Equals("application/atom+xml") == true) {
          builder.t(0, indent + "<link rel=\"" + namespaceUri + "related/" + linkName + "\" type=\"application/atom+xml;type=" + ((isCollection == true) ? "feed" : "entry") + "\" title=\"" + linkName + "\">\r\n" +
                  indent + "  <m:inline>\r\n" +
                  indent + "    <feed>\r\n");

          builder.ah("\r\n" +
                  indent + "    </feed>\r\n" +
                  indent + "  </m:inline>\r\n" +
                  indent + "</link>");
        }
        else {
          builder.t(0, indent + "\"" + linkName + "\": " + ((isCollection == true) ? "[" : "") + "\r\n");
          builder.ah((isCollection == true) ? "\r\n" + indent + "]" : "");
        }
      }

      int idIndex = 0;

      // In JSON the @odata.bind header is written before the first id. With isCollection and ids a
      // and b the output is the header and "[", then "a", ",\r\n", "b", and finally a closing "]".
      while (idIndex < ids.t()) {
        if (format.Equals("application/atom+xml") == true) {
          if ((idIndex == 0 && hasInline == true) || idIndex > 0) {
            builder.ah("\r\n");
          }

          builder.ah(indent + "<link rel=\"" + namespaceUri + "related/" + linkName + "\" type=\"application/atom+xml;type=entry\" href=\"" + ids.n(idIndex) + "\" title=\"" + linkName + "\"/>");
        }
        else {
          if (idIndex == 0) {
            if (hasInline == true) {
              builder.ah(",\r\n");
            }

            builder.ah(indent + "\"" + linkName + "@odata.bind\": " + ((isCollection == true) ? "[" : "") + "\r\n");
          }
          else {
            builder.ah(",\r\n");
          }

          builder.ah(indent + "  \"" + ids.n(idIndex) + "\"");

          if (idIndex == ids.t() - 1 && isCollection == true) {
            builder.ah("\r\n  ]");
          }
        }
        idIndex++;
      }

      string result = builder.ToString();

      return result;
    }

    protected internal string f(XUz row, string format, Double version, Object entityInfo, XOj columns, XOj keys, string[] attrs, string indent) {
      string result = Q(row, format, version, entityInfo, columns, keys, attrs, "", indent);
      return result;
    }

    /// <summary>
    /// Splits the row into plain columns and complex types with O(), then picks the Atom writer h()
    /// or the JSON writer W() by exact format string. entityInfo must be an XcG already filled by
    /// U().
    /// </summary>
    protected internal string Q(XUz row, String format, Double version, Object entityInfo, XOj columns, XOj keys, String[] attrs, String id, String indent) {
      string text = "";
      XIM simpleColumns = new XIM();
      XOj complexTypes = new XOj();
      O(simpleColumns, complexTypes, row, columns, attrs);

      if (format.Equals("application/atom+xml") == true) {
        text = h(simpleColumns, complexTypes, version, ((XcG)entityInfo).N, ((XcG)entityInfo).L, id, indent);
      }
      else {
        text = W(simpleColumns, complexTypes, version, ((XcG)entityInfo).N, ((XcG)entityInfo).L, id, indent);
      }

      string result = text;
      return result;
    }

    /// <summary>
    /// The version defaults to 3 and is taken from the connection's odataversion only when that
    /// setting passes both checks.
    /// </summary>
    protected internal Double U(XUz connection) {
      double version = 3;

      if (XDz.WB(connection.GetAttr("odataversion")) == false && XDz.WI(connection.GetAttr("odataversion")) == true) {
        version = XDz.m(connection.GetAttr("odataversion"), 3);
      }

      double result = version;
      return result;
    }

    /// <summary>
    /// JSON is chosen only when dataformat reads JSON in any case and the version is at least 4.
    /// JSON at version 3 falls back to Atom.
    /// </summary>
    protected internal String O(XUz connection, Double version) {
      string format = "application/atom+xml";

      if (XDz.WB(connection.GetAttr("dataformat")) == false && connection.GetAttr("dataformat").ToUpper().Equals("JSON") == true && version >= 4) {
        format = "application/json";
      }

      String result = format;
      return result;
    }

    /// <summary>
    /// Finds and caches the single key column of table under columnName; an entry already cached
    /// returns at once. When the lookup returns no columns nothing is cached and nothing is thrown.
    /// </summary>
    protected internal void o(XOU<string, XUz> keyColumns, string columnName, string table, XUz connection) {
      if (keyColumns.Contains(columnName) == true) {
        return;
      }

      cnn.SetAttr("query:table", table);
      cnn.SetAttr("connectionobject", connection.GetAttr("connectionobject"));

      XUz keyColumn = null;
      XUz[] columns = x(connection, table, cnn);
      Boolean useIdUrl = XDz.C(connection.GetAttr("useidurl"), true);
      // Both flags pass true as the second argument here, which differs from the false used for
      // useetags in e().
      Boolean useEtags = XDz.C(connection.GetAttr("useetags"), true);
      var keyCount = 0;

      foreach (XUz column in columns) {
        var name = column.GetAttr("other:int_columnname");

        // Columns named id or etag, in any case, are skipped when the matching setting is on, so
        // they do not count as keys.
        if (name.ToLower().Equals("id") == true && useIdUrl == true) {
          continue;
        }

        if (name.ToLower().Equals("etag") == true && useEtags == true) {
          continue;
        }

        var isKey = XDz.C(column.GetAttr("ISKEY"), false);

        if (isKey == true) {
          keyCount++;

          // A second key column throws, because a single value cannot address a compound key.
          if (keyCount > 1) {
            throw new XDB("You must use ID Urls and specify the ID Url if you want to reference an entity with multiple primary keys.");
          }

          keyColumn = column;
        }
      }

      // When the table has columns but none is a key, an error is thrown instead of caching
      // nothing.
      if (columns.Length > 0) {
        if (keyColumn == null) {
          throw new XDB("Unable to resolve a primary key for the column " + columnName + ". There may be a problem with the definition of the " + table + " table.");
        }

        keyColumns.H(columnName, keyColumn);
      }
    }
    /// <summary>
    /// Entities whose metadata e() turns into columns and whose values I() turns into rows; x()
    /// empties it.
    /// </summary>
    protected internal XIM cnl = new XIM();
    /// <summary>
    /// Lowercased output names already used: across all columns during e(), and within the current
    /// row during I(), which clears it after each committed row.
    /// </summary>
    protected internal XIM cnm = new XIM();
    /// <summary>
    /// Host set by v(); every lookup, language-service request and row write goes through it.
    /// </summary>
    protected internal XHB Y = null;
    /// <summary>
    /// Request object from the host, reused as the request for metadata lookups; m() and x()
    /// overwrite its table attributes on each call.
    /// </summary>
    protected internal XUz cnn = null;
    /// <summary>
    /// Connection settings saved by v() for B() and y().
    /// </summary>
    protected internal XUz cno = null;
    /// <summary>
    /// Base service URL, given a trailing slash by v() unless empty.
    /// </summary>
    protected internal String L = "";
    /// <summary>
    /// When true, rows@next values get the current row count and "|" before the link.
    /// </summary>
    protected internal Boolean a = false;
    /// <summary>
    /// Date pattern for Edm.Date literals; v() may replace it from DateFormat, which affects all
    /// instances.
    /// </summary>
    public static String cnk = "yyyy-MM-dd";
    /// <summary>
    /// Date-time pattern with UTC offset, used for DateTime and DateTimeOffset literals and
    /// payloads; v() may replace it from DateTimeFormat, which affects all instances.
    /// </summary>
    public static String E = "yyyy-MM-dd'T'HH:mm:sszzz";
    public static String X = "HH:mm:ss";
    /// <summary>
    /// Data-services namespace written at version 4 and above; F below is the one written for older
    /// versions.
    /// </summary>
    public static String r = "http://docs.oasis-open.org/odata/ns/";
    public static String F = "http://schemas.microsoft.com/ado/2007/08/dataservices/";
    private XDv dateConverter = new XDv();
  }
}
