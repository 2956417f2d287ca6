using System;
using System.Diagnostics;
using System.Linq;

namespace dno150L {
  /// <summary>
  /// This class implements the functionality needed to query and update NetSuite data.
  /// </summary>
  internal class cdL {
    #region Initialization
    /// <summary>
    /// Static initialization for the class.
    /// </summary>
    static cdL() {
      cjo = new cTL();
    }

    /// <summary>
    /// Initialize NetSuite
    /// </summary>
    /// <param name="connection">A <see cref="cQc"/> to use to execute SQL statements.</param>
    protected internal void W(cQc connection) {
      cjq = connection;
      g = connection.qP();

      // Metadata setup runs before the connection properties are read, and the enum setup below
      // depends on it.
      cwv.N(connection.DZ(), g, false);
      cdX.Q(connection, g);
      
      cAu languageService = (cAu)connection.qj("language.service");
      X = languageService.qu("_connection");
      
      // A configured maximumRequestRetries overrides the default of 2; an empty setting keeps it.
      bool boolVal = cwv.cb(X.GetAttr("maximumRequestRetries"));
      if (boolVal == false) {
        cjr = cwv.Q(X.GetAttr("maximumRequestRetries"), cjr);
      }
      
      // An empty metadata set for this version and sandbox setting triggers a SearchDate type
      // listing to load the service metadata.
      boolVal = (new cuE(X.GetAttr("version"), cwv.T(X.GetAttr("usesandbox"), false))).m().l() == 0;
      if (boolVal == true) {
        // We haven't read the service metadata yet so ask NetSuite for it.
        g.SetAttr("type", "SearchDate");
        ((cQA)connection).tq(new cuh(), g);
      }
    } // W
    #endregion

    #region Initial Sync
    /// <summary>
    /// Gets the value of various NetSuite internal enums.
    /// </summary>
    /// <param name="connection">A <see cref="cQc"/> to use to execute SQL statements.</param>
    /// <param name="enumType">A <see cref="String"/> that contains the type of the enum.</param>
    /// <param name="parameter">A <see cref="String"/> that contains the parameter.</param>
    public void l(cQc connection, string enumType, string parameter) {
      // Does nothing when the parameter is empty.
      bool boolVal = cwv.cb(parameter);
      if (boolVal == false) {
        cGO.l(parameter).g(2, enumType);
      }
    } // l
    #endregion

    #region Connect/Disconnect
    /// <summary>
    /// Executes a request against NetSuite using a session cookie.
    /// </summary>
    /// <param name="provider">A <see cref="Lc"/> that executes the request.</param>
    /// <param name="connection">A <see cref="cQc"/> to use to execute statements.</param>
    /// <param name="request">A <see cref="cPv"/> to execute.</param>
    /// <param name="results">A <see cref="hd"/> to use to return results.</param>
    protected internal void h(Lc provider, cQc connection, cPv request, hd results) {
      ExecuteWithRetry(provider, connection, request, results, 0);
    } // h

    /// <summary>
    /// Retries only when the message starts with "Error Code: SESSION_TIMED_OUT", fewer than cjr
    /// retries have run and a cookie was obtained. With the default cjr of 2 a request is tried at
    /// most three times; any other error is rethrown unchanged.
    /// </summary>
    private void ExecuteWithRetry(Lc provider, cQc connection, cPv request, hd results, int attempt) {
      string cookies = "";

      try {
        cookies = cjo.Q(connection, request);
        request.SetAttr("cookies", cookies);

        ((cQA)connection).ue(provider, request, results);
      } catch (cQv ex) {
        string message = cwv.fx(ex);
        if (message.StartsWith("Error Code: SESSION_TIMED_OUT") && attempt < cjr && (cwv.cb(cookies) == false)) {
          // Session timeout. Reset the session and try to process again.
          cjo.N(cookies);
          ExecuteWithRetry(provider, connection, request, results, attempt + 1);
        } else {
          // Some other error
          throw ex;
        }
      } finally {
        // Runs on success, on the retry path and on a rethrow alike, so every cookie taken from
        // cjo.Q is passed back to cjo.s exactly once per attempt.
        cjo.s(cookies);
      }
      // Runs only when no exception escapes, so the "cookies" attribute is left on the request
      // when the call fails.
      request.ClearAttrs("cookies");
    } // ExecuteWithRetry
    #endregion

    #region Metadata
    /// <summary>
    /// Gets the metadata for a specific table.
    /// </summary>
    /// <param name="tableName">A <see cref="String"/> that contains the name of the table to process.</param>
    /// <returns>The metadata of the table.</returns>
    protected internal cuY p(string tableName) {
      // Get the column and reference collection for the table
      ckG metadata = (new cuE(cjq, X.GetAttr("version"), cwv.T(X.GetAttr("usesandbox"), false))).m();

      cuY table = null;

      ckk enumerator;
      // The lock covers getting the enumerator and the walk over the entries.
      lock (cuE.E) {
        enumerator = metadata.s();

      while (enumerator.qn()) {
        string key = (string)enumerator.qr();

        // Get the associated object from the column map
        cuY entry = (cuY)metadata.o(key);

        // Only records can be tables.
        if (((entry.N != null) && (entry.N.U.Equals("Record") == true)) && 
          (entry is cuc)) {
          // Found the table in question:
          if (ckz.J(tableName, entry.U) == true) {
            table = entry;
            break;
          }
        }
      }
      }
      if (table == null) {
        throw cuN.F("Core", "The {0} table is not defined.", tableName);
      }

      cuc record = (cuc)table;
      // References are loaded before the table is returned, so callers see base types filled in.
      LoadReferences(record.f);
      
      return table;
    } // p

    /// <summary>
    /// Loads column map references that are themself references.
    /// </summary>
    /// <param name="columns">A <see cref="ckQ"/> that contains the columns to process.</param>
    private void LoadReferences(ckQ columns) {
      for (int i = 0; i < columns.g(); i++) {
        cuY column = (cuY)columns.T(i);

        // A column without a base type is linked to the metadata entry keyed by its C and L joined
        // with a space, when such an entry exists.
        if ((column.N == null) && (cwv.cb(column.L) == false) && 
          (((new cuE(cjq, X.GetAttr("version"), cwv.T(X.GetAttr("usesandbox"), false))).m()).ContainsKey(column.C + " " + column.L))) {
          column.N = (cuY)(new cuE(cjq, X.GetAttr("version"), cwv.T(X.GetAttr("usesandbox"), false))).m().o(column.C + " " + column.L);
        }

        cuY current = column;
        // Follows the whole chain of base types, loading the attributes and elements of each.
        while ((current.N != null) && (current.N is cuc)) {
          cuc reference = (cuc)current.N;

          // Read attributes from referenced table
          LoadReferences(reference.X);

          // Then read its elements
          LoadReferences(reference.f);

          current = reference;
        }
        if (column is cuc) {
          // Recurse on complex column
          cuc complex = (cuc)column;
          LoadReferences(complex.X);
          LoadReferences(complex.f);
        }
      }
    } // LoadReferences
    #endregion

    #region Select
    /// <summary>
    /// Sorts the values of a string array.
    /// </summary>
    /// <param name="values">A <see cref="String"/>[] to process.</param>
    /// <returns>A <see cref="ckQ"/> that contains the results.</returns>
    private ckQ SortValues(string[] values) {
      // Insertion sort with a strict comparison, so equal strings keep their input order. It is
      // quadratic in the number of attributes and uses culture-sensitive string comparison.
      ckQ sorted = new ckQ();

      for (int i = 0; i < values.Length; i++) {
        string value = values[i];

        bool found = false;
        for (int j = 0; j < sorted.g(); j++) {
          string existing = (string)sorted.T(j);

          if (value.CompareTo(existing) < 0) {
            sorted.b(value, j);
            found = true;
            break;
          }
        }
        if (found == false) {
          sorted.Add(value);
        }
      }

      return sorted;
    } // SortValues

    /// <summary>
    /// Loads the result from the response.
    /// </summary>
    /// <param name="request">A <see cref="cPv"/> that contains the request result data.</param>
    /// <param name="columns">A <see cref="ckG"/> that specifies the columns being returned.</param>
    /// <param name="metadata">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <returns>This result data.</returns>
    protected internal cuY s(cPv request, ckG columns, cuY metadata) {
      cuY result = new cuc();
      metadata.p(result);

      string[] attributes = request.ListAttrs();

      // Attributes are processed in sorted order, so the element order in the built record does
      // not depend on the request's attribute order.
      ckQ sortedAttributes = SortValues(attributes);

      for (int i = 0; i < sortedAttributes.g(); i++) {
        if (columns.ContainsKey(sortedAttributes.T(i)) == true) {
          // Get the name for the column, and the proposed (reference) path for the column name.
          cPv column = (cPv)columns.o(sortedAttributes.T(i));
          string columnName = column.GetAttr("ColumnName");
          string attributeName = cwv.cx(columnName);

          string internalName = column.GetAttr("InternalColumnName");
          if (cwv.cb(internalName) == false) {
            // The metadata should provide the actual path to the column. Get the column.
            string[] parts = ckz.o(internalName, ",");
            // Finds the shortest leading run of comma-separated parts that x accepts. For
            // internalName "a,b,c", if x accepts "a,b", then basePath is "a,b" and remainder is
            // ",c".
            string basePath = internalName;
            string remainder = "";
            string path = "";

            bool found = false;
            for (int j = 0; j < parts.Length; j++) {
              if (path.Length > 0) {
                path += ",";
              }
              path += parts[j];
              if (x(path, metadata) == true) {
                found = true;
                basePath = path;
                if (basePath.Length < internalName.Length) {
                  remainder = ckz.a(internalName, basePath.Length);
                }
                break;
              }
            }
            if (found == true) {
              for (int instance = 0; instance < request.GetAttrCount(attributeName); instance++) {
                // Each returned instance gets a 1-based "#n" suffix on the last part of the base
                // path. The second value of "a,b,c" loads into "a,b#2,c", so repeated values
                // become separate elements instead of overwriting one.
                p(result, metadata, ckz.o(basePath + "#" + (instance + 1).ToString() + remainder, ","), request.GetAttr(attributeName, instance), column.GetAttr("internaltype"));
              }
            } else {
              // When no prefix is accepted, only the first value of the attribute is loaded, at
              // the unsuffixed path.
              p(result, metadata, ckz.o(internalName, ","), request.GetAttr(attributeName, 0), column.GetAttr("internaltype"));
            }
          }
        }
      }

      return result;
    } // s

    /// <summary>
    /// Loads the customFieldList aggregate field from the result.
    /// </summary>
    /// <param name="request">A <see cref="cPv"/> that contains the result.</param>
    /// <param name="values">A <see cref="ckv{String}"/> that contains the values to load.</param>
    /// <param name="columns">A <see cref="ckQ"/> that contains the columns being returned.</param>
    protected internal void p(cPv request, ckv<string> values, ckQ columns) {
      // All list entries go under the list name of the first column. Nothing is written if there
      // are no values or no columns.
      if ((values.qr() > 0) && (columns.g() > 0)) {
        cPv column = (cPv)columns.T(0);

        string listName = column.GetAttr("customFieldListName");

        for (int i = 0; i < values.qr(); i++) {
          // Entry i is stored as instance i of the list attribute, which s later expands into
          // repeated elements.
          request.SetAttr(listName, values.a(i), i);
        }
      }
    } // p

    /// <summary>
    /// Gets the fields to select from NetSuite.
    /// </summary>
    /// <param name="request">A <see cref="cPv"/> that contains the columns to use.</param>
    /// <param name="columns">A <see cref="ckQ"/> that contains the customField columns to use.</param>
    /// <param name="prefix">A <see cref="String"/> that contains the namespace prefix.</param>
    protected internal ckv<string> H(cPv request, ckQ columns, string prefix) {
      ckv<string> values = new ckv<string>();

      // Determine how many entries there are
      int count = 0;

      for (int i = 0; i < columns.g(); i++) {
        string attributeName = cwv.cx(((cPv)columns.T(i)).GetAttr("columnname"));

        // The number of list entries is the largest instance count over all columns. Columns with
        // fewer instances are simply left out of the higher entries.
        if (request.GetAttrCount(attributeName) > count) {
          count = request.GetAttrCount(attributeName);
        }
      }

      for (int i = 0; i < count; i++) {
        // Each entry is built for its own instance with a deeper indent, without the list tags,
        // and starts with a line break.
        values.Add("\r\n" + N(request, columns, prefix, i, "            ", false));
      }

      return values;
    } // H

    /// <summary>
    /// Generates the proper NetSuite structures for fields that are not specified as singular strings 
    /// on the entity.
    /// </summary>
    /// <param name="request">A <see cref="cPv"/> that contains the values.</param>
    /// <param name="columns">A <see cref="ckQ"/> that contains the customfield columns to use.</param>
    /// <param name="prefix">A <see cref="String"/> that contains the namespace prefix.</param>
    /// <returns>A <see cref="String"/> containing the information.</returns>
    protected internal string Q(cPv request, ckQ columns, string prefix) {
      // Only instance 0 is used here; the list tags and an 8-space indent are included.
      string result = N(request, columns, prefix, 0, "        ", true);

      return result;
    } // Q

    /// <summary>
    /// Generates the proper NetSuite structures for fields that are not specified as singular strings on the entity.
    /// </summary>
    /// <param name="request">A <see cref="cPv"/> that contains the values.</param>
    /// <param name="columns">A <see cref="ckQ"/> that contains the customfield columns to use.</param>
    /// <param name="prefix">A <see cref="String"/> that contains the namespace prefix.</param>
    /// <param name="instance">A <see cref="Int32"/> that contains the instance information.</param>
    /// <param name="indent">A <see cref="String"/> that contains the indentation to use.</param>
    /// <param name="includeListTags">A <see cref="Boolean"/> that specifies whether to write the customFieldList element.</param>
    /// <returns>A <see cref="String"/> containing the information.</returns>
    protected internal string N(cPv request, ckQ columns, string prefix, int instance, string indent, bool includeListTags) {
      ckG referenceFields = new ckG();
      cOi output = new cOi();

      // Check custom fields first.
      for (int i = 0; i < columns.g(); i++) {
        cPv column = (cPv)columns.T(i);
        string columnName = column.GetAttr("ColumnName");
        string attributeName = cwv.cx(columnName);

        if (request.GetAttrCount(attributeName) > instance) {
          string internalName = column.GetAttr("InternalColumnName");
          string dataType = column.GetAttr("SystemDataType");
          string value = request.GetAttr(attributeName, instance);

          // Parse the boolean.
          if (ckz.J(dataType, "boolean") == true) {
            // Any value cwv.T does not read as true, including an empty one, is sent as "false".
            value = cwv.T(value, false) ? "true" : "false";
          }

          // Parse the dateTime.
          if (ckz.J(dataType, "datetime") == true) {
            // "2004-04-12T13:20:00"
            string format = "yyyy-MM-dd'T'HH:mm:ss";

            // Run this through the normalizer so it converts to UTC and back to human local time.
            cGz date = cGz.Q(value).x();

            // Then just append "Z" so it converts back to UTC.
            value = date.d(format) + "Z";
          } else if (ckz.J(dataType, "date") == true) {
            string format = "yyyy-MM-dd";
            
            cGz date = cGz.Q(value);

            // A date keeps its calendar day and is sent with a midnight time, for example
            // "2004-04-12T00:00:00".
            value = date.d(format) + "T00:00:00";
          }
          // The list start tag is written just before the first field that has a value at this
          // instance. The end tag is written only if output is non-empty, so a record with no
          // custom values gets no empty list.
          if ((output.N() == 0) && (includeListTags == true)) {
            output.eG(indent + "<" + prefix + ":customFieldList>\r\n");
          }

          // Determine the correct type and insert the value.
          string fieldType = "";
          string internalType = column.GetAttr("internaltype");
          if ((internalType.Equals("_listRecord") == true) || (internalType.Equals("_document") == true) || (internalType.Equals("_image") == true)) {
            fieldType = "SelectCustomFieldRef";

            // Include a reference to the object.
            if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1)) {
              internalName += ",name";
            }

            if (cwv.cb(value) == false) {
              // Select and multi-select values are collected in referenceFields and written after
              // all plain fields by WriteCustomFields. Several columns for one field therefore
              // become one element.
              AddCustomFieldValue(internalName, referenceFields, value, column.GetAttr("internalid"), fieldType);
            }
          } else if (internalType.Equals("_multipleSelect") == true) {
            fieldType = "MultiSelectCustomFieldRef";

            // Include a reference to the object.
            if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1)) {
              internalName += ",name";
            }

            if (cwv.cb(value) == false) {
              AddCustomFieldValue(internalName, referenceFields, value, column.GetAttr("internalid"), fieldType);
            }
          } else {
            if ((internalType.Equals("_datetime") == true) || (internalType.Equals("_date") == true) || (internalType.Equals("_timeOfDay") == true)) {
              fieldType = "DateCustomFieldRef";
            } else if ((internalType.Equals("_currency") == true) || (internalType.Equals("_decimalNumber") == true) || (internalType.Equals("_percent") == true)) {
              fieldType = "DoubleCustomFieldRef";
            } else if (internalType.Equals("_checkBox") == true) {
              fieldType = "BooleanCustomFieldRef";
            } else if (internalType.Equals("_integerNumber") == true) {
              fieldType = "LongCustomFieldRef";
            } else {
              fieldType = "StringCustomFieldRef";
            }

            // Empty values are written only for string fields. For every other type an empty value
            // leaves the field out of the request.
            if (fieldType.Equals("StringCustomFieldRef") || (cwv.cb(value) == false)) {
              output.eG(String.Format(indent + "  <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.GetAttr("internalid"), fieldType, cwv.cN(value)));
            }
          }
        }
      }

      // Process the custom field streams 
      WriteCustomFields(referenceFields, output, indent + "  ");

      if ((output.N() > 0) && (includeListTags == true)) {
        output.eG(indent + "</" + prefix + ":customFieldList>\r\n");
      }

      string result = output.ToString();

      return result;
    } // N

    /// <summary>
    /// Handles processing custom fields.
    /// </summary>
    /// <param name="fields">A <see cref="ckG"/> that contains the custom field type information.</param>
    /// <param name="output">A <see cref="cOi"/> to use to store the result.</param>
    /// <param name="indent">A <see cref="String"/> that contains the indentation to use.</param>
    private void WriteCustomFields(ckG fields, cOi output, string indent) {
      ckk enumerator = fields.s();

      while (enumerator.qn()) {
        cdh field = (cdh)fields.o(enumerator.qr());
        output.eG(String.Format(indent + "<platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\">\r\n", field.K, field.B));

        // A multi-select field writes one value element per selected entry, while a select field
        // writes its own properties as a single value.
        if (field.B.Equals("MultiSelectCustomFieldRef") == true) {
          for (int i = 0; i < field.a.qr(); i++) {
            WriteCustomFieldValue(output, field.a.a(i), indent);
          }
        } else {
          WriteCustomFieldValue(output, field, indent);
        }

        output.eG(indent + "</platformCore:customField>\r\n");
      }
    } // WriteCustomFields

    /// <summary>
    /// Inserts the element data for a NetSuite custom field.
    /// </summary>
    /// <param name="output">A <see cref="cOi"/> to use to store the result.</param>
    /// <param name="field">A <see cref="cdh"/> that contains the field value.</param>
    /// <param name="indent">A <see cref="String"/> that contains the indentation to use.</param>
    private void WriteCustomFieldValue(cOi output, cdh field, string indent) {
      // Each id attribute and the name element are written only when non-empty. An entry with
      // nothing set becomes an empty value element.
      string internalIdAttribute = !field.R.Equals("") ? "platformCore:internalId=\"" + cwv.cN(field.R) + "\" " : "";
      string externalIdAttribute = !field.G.Equals("") ? "platformCore:externalId=\"" + cwv.cN(field.G) + "\" " : "";
      string typeIdAttribute = !field.M.Equals("") ? "platformCore:typeId=\"" + cwv.cN(field.M) + "\" " : "";
      string nameElement = !field.i.Equals("") ? "<platformCore:name>" + cwv.cN(field.i) + "</platformCore:name>" : "";

      output.eG(String.Format(indent + "  <platformCore:value {0}{1}{2}>{3}</platformCore:value>\r\n", internalIdAttribute, externalIdAttribute, typeIdAttribute, nameElement));
    } // WriteCustomFieldValue
    #endregion

    #region Insert
    /// <summary>
    /// Creates the native objects for a specific index in a list of objects to insert.
    /// </summary>
    /// <param name="columns">A <see cref="ckQ"/> that contains the columns.</param>
    /// <param name="table">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <param name="requests">A <see cref="ckQ"/> that contains the requests to process.</param>
    /// <param name="typeNamespace">A <see cref="String"/> that contains the namespace of the record type.</param>
    /// <param name="internalId">A <see cref="String"/> that contains the internal id to use if none is set.</param>
    /// <returns>A <see cref="ckQ"/> containing the created objects.</returns>
    protected internal ckQ h(ckQ columns, cuY table, ckQ requests, string typeNamespace, string internalId) {
      ckQ records = new ckQ();
      ckQ recordMetadata = new ckQ();
      ckQ customFieldXml = new ckQ();
      ckQ customFields = new ckQ();

      ckQ customFieldListColumns = new ckQ();
      ckG nativeColumns = new ckG();

      // Get the type for each column.
      for (int i = 0; i < columns.g(); i++) {
        cPv column = (cPv)columns.T(i);

        if (cwv.T(column.GetAttr("iscustom"), false) == true) {
          if (cwv.cb(column.GetAttr("customfieldlistname")) == false) {
            customFieldListColumns.Add(column);
          } else {
            customFields.Add(column);
          }
        } else {
          nativeColumns.N(column.GetAttr("columnname").ToLower(), column);
        }
      }

      for (int i = 0; i < requests.g(); i++) {
        // Do custom field processing.
        cPv request = (cPv)requests.T(i);
        // H and p must run before s, because p writes the list values onto the request that s then
        // reads as native columns.
        ckv<string> listValues = H(request, customFieldListColumns, table.y);
        p(request, listValues, customFieldListColumns);

        cuY record = s(request, nativeColumns, table);
        string customXml = Q(request, customFields, record.y);
        
        // The "#n" suffixes added while loading instances are stripped only after the whole tree
        // is built, so all siblings stayed distinct until this point.
        R(record);

        recordMetadata.Add(record);
        customFieldXml.Add(customXml);
      }

      ckG namespaces = new ckG();
      namespaces.N("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));
      namespaces.N("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));
      namespaces.N("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));

      for (int i = 0; i < recordMetadata.g(); i++) {
        cOi fields = new cOi();
        cuY record = (cuY)recordMetadata.T(i);
        string customXml = (string)customFieldXml.T(i);

        // The record's prefix is added to the shared namespace map once per record. Later records
        // with the same prefix replace the entry.
        namespaces.N(record.y, record.Q);

        string attributes = "";
        if (record is cuc) {
          cuc complex = (cuc)record;

          for (int j = 0; j < complex.f.g(); j++) {
            fields.eG(BuildElement((cuY)complex.f.T(j), "        ", namespaces, true));
          }

          for (int j = 0; j < complex.X.g(); j++) {
            cuY attribute = (cuY)complex.X.T(j);
            if (cwv.cb(attribute.R) == false) {
              // Attributes of the record itself are written with the platformCore prefix whatever
              // their own prefix is.
              attributes += " platformCore:" + attribute.U + "=\"" + attribute.R + "\"";
            }
          }
        }

        // An internalid set on the connection takes precedence over the internalId argument. The
        // argument is used only when the connection has none.
        string idAttribute = !cwv.cb(cjq.qy("internalid")) ? "internalId=\"" + cjq.qy("internalid") + "\"" : "";
        if (idAttribute.Equals("") && !cwv.cb(internalId)) {
          idAttribute = "internalId=\"" + internalId + "\"";
        }

        string recordXml = "";

        recordXml = String.Format("      <platformMsgs:record {0} xsi:type=\"{1}:{2}\" xmlns:{3}=\"{4}\"{5}>\r\n{6}{7}      </platformMsgs:record>\r\n", idAttribute, record.y, table.U, record.y, typeNamespace, attributes, fields.ToString(), customXml.ToString());

        records.Add(recordXml);
      }

      return records;
    } // h

    /// <summary>
    /// Creates a NetSuite field element.
    /// </summary>
    /// <param name="element">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <param name="indent">A <see cref="String"/> that contains the indentation to use.</param>
    /// <param name="namespaces">A <see cref="ckG"/> that contains the namespaces to include.</param>
    /// <param name="writeTags">A <see cref="Boolean"/> that specifies if the element tags should be written.</param>
    /// <returns>A <see cref="String"/> containing the NetSuite element.</returns>
    private string BuildElement(cuY element, string indent, ckG namespaces, bool writeTags) {
      // Get the type of the element.
      ckQ addedPrefixes = new ckQ();
      cOi output = new cOi();

      string prefix = element.y;

      // A numeric, boolean or dateTime element with no value is left out completely, because an
      // empty tag would not be a valid value of that type.
      if (((element.n.Equals("double") || element.n.Equals("int") || element.n.Equals("boolean") || element.n.Equals("long") || element.n.Equals("dateTime"))) && (element.R.Length == 0)) {
        writeTags = false;
      }

      if (writeTags == true) {
        string namespaceDeclaration = GetNamespaceDeclaration(element, namespaces);
        if (namespaceDeclaration.Length > 0) {
          // The prefix is declared on this element only. It is removed from the map after the
          // element is written, so siblings declare it again.
          addedPrefixes.Add(prefix);
        }

        string typeAttribute = "";
        // An xsi:type is written only when the type's prefix is known and is not "xsd"; built-in
        // schema types go without it.
        if (!cwv.cb(element.n) && !cwv.cb(element.e) && !element.e.Equals("xsd")) {
          typeAttribute += " xsi:type=\"" + element.e + ":" + element.n + "\"";
        }

        output.eG(indent + "<" + prefix + ":" + element.U + namespaceDeclaration + typeAttribute);
        output.eG(BuildAttributes(element, namespaces, addedPrefixes));
        output.eG(">");
      }

      if (element.R.Length > 0) {
        // Values marked as raw XML (O) are written unescaped. All other values are escaped through
        // cwv.cN.
        if (element.O == false) {
          output.eG(cwv.cN(element.R));
        } else {
          output.eG(element.R + indent);
        }
      } else {
        bool hasChildren = false;
        if (element is cuc) {
          cuc complex = (cuc)element;
          for (int i = 0; i < complex.f.g(); i++) {
            if (i == 0) {
              output.eG("\r\n");
            }
            output.eG(BuildElement((cuY)complex.f.T(i), "  " + indent, namespaces, true));
            hasChildren = true;
          }
        }

        // A complex base type contributes its children after the element's own children, so base
        // fields follow derived ones.
        if ((element.N != null) && (element.N is cuc)) {
          cuc complex = (cuc)element.N;
          for (int i = 0; i < complex.f.g(); i++) {
            if (i == 0) {
              output.eG("\r\n");
            }
            output.eG(BuildElement((cuY)complex.f.T(i), "  " + indent, namespaces, true));
            hasChildren = true;
          }
        }

        // The closing tag is indented only after child elements, so a value stays on the same line
        // as its tags.
        if ((writeTags == true) && (hasChildren == true)) {
          output.eG(indent);
        }
      }

      if (writeTags == true) {
        output.eG("</" + prefix + ":" + element.U + ">\r\n");
      }

      // Removes the prefixes declared inside this element from the map, so the declarations stay
      // scoped to the element.
      for (int i = 0; i < addedPrefixes.g(); i++) {
        namespaces.H(addedPrefixes.T(i));
      }

      string result = output.ToString();

      return result;
    } // BuildElement

    /// <summary>
    /// Creates the associated attributes for a field.
    /// </summary>
    /// <param name="element">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <param name="namespaces">A <see cref="ckG"/> that contains the namespaces to use.</param>
    /// <param name="addedPrefixes">A <see cref="ckQ"/> that contains the namespaces added.</param>
    /// <returns>A <see cref="String"/> that contains the attributes.</returns>
    private string BuildAttributes(cuY element, ckG namespaces, ckQ addedPrefixes) {
      cOi output = new cOi();

      // Attributes of the base type are written before the element's own attributes.
      if (element.N != null) {
        output.eG(BuildAttributes(element.N, namespaces, addedPrefixes));
      }

      if (element is cuc) {
        cuc complex = (cuc)element;

        for (int i = 0; i < complex.X.g(); i++) {
          cuY attribute = (cuY)complex.X.T(i);

          if (cwv.cb(attribute.R) == false) {
            // The attribute's prefix is declared and queued for removal only when it is not yet
            // mapped.
            if (namespaces.ContainsKey(attribute.y) == false) {
              output.eG(GetNamespaceDeclaration(attribute, namespaces));
              addedPrefixes.Add(attribute.y);
            }

            output.eG(" " + attribute.y + ":" + attribute.U + "=\"" + attribute.R + "\"");
          }
        }
      }

      string result = output.ToString();

      return result;
    } // BuildAttributes

    /// <summary>
    /// Gets the namespace declaration to include for an element.
    /// </summary>
    /// <param name="element">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <param name="namespaces">A <see cref="ckG"/> that contains the namespaces to use.</param>
    /// <returns>A <see cref="String"/> that contains the namespace declaration, or an empty string if it is already declared.</returns>
    private string GetNamespaceDeclaration(cuY element, ckG namespaces) {
      // Get namespace.
      string namespaceUri = element.Q;
      string prefix = element.y;

      string declaration = "";
      // Registers the prefix as a side effect. Callers have to remove what they add, or later
      // elements will skip their own declaration.
      if (namespaces.ContainsKey(prefix) == false) {
        namespaces.N(prefix, namespaceUri);
        declaration = " xmlns:" + prefix + "=\"" + namespaceUri + "\"";
      }

      return declaration;
    } // GetNamespaceDeclaration

    /// <summary>
    /// Removes the instance suffix from the names in the metadata tree.
    /// </summary>
    /// <param name="element">A <see cref="cuY"/> to update.</param>
    protected internal void R(cuY element) {
      // Uses "> 0", so a '#' at position 0 is kept. "item#2" becomes "item".
      if (element.U.IndexOf('#') > 0) {
        string name = element.U;
        element.U = ckz.c(name, 0, name.IndexOf('#'));
      }

      if (element is cuc) {
        cuc complex = (cuc)element;

        for (int i = 0; i < complex.X.g(); i++) {
          R((cuY)complex.X.T(i));
        }
        for (int i = 0; i < complex.f.g(); i++) {
          R((cuY)complex.f.T(i));
        }
      }
      // Base types are cleaned too, since BuildElement writes their children.
      if (element.N != null) {
        R(element.N);
      }
    } // R
    #endregion

    #region Update
    /// <summary>
    /// Creates the request for updating NetSuite.
    /// </summary>
    /// <param name="columns">A <see cref="ckQ"/> that contains the columns and custom field columns to process.</param>
    /// <param name="typeName">A <see cref="String"/> that contains the record type.</param>
    /// <param name="typeNamespace">A <see cref="String"/> that contains the namespace of the record type.</param>
    /// <param name="recordTypeName">A <see cref="String"/> that contains the name of the custom record type.</param>
    /// <param name="recordTypeId">A <see cref="String"/> that contains the internal id of the custom record type.</param>
    /// <param name="requests">A <see cref="cPv"/>[] to process.</param>
    /// <returns>A <see cref="ckQ"/> containing the updated records.</returns>
    protected internal ckQ M(ckQ columns, string typeName, string typeNamespace, string recordTypeName, string recordTypeId, cPv[] requests) {
      ckQ records = new ckQ();

      for (int i = 0; i < requests.Length; i++) {
        ckG referenceFields = new ckG();
        ckG customReferenceFields = new ckG();
        cOi fields = new cOi();
        cOi customFields = new cOi();

        cPv request = requests[i];
        // Only requests with a non-empty internalid get an internalId attribute.
        string idAttribute = !cwv.cb(request.GetAttr("internalid")) ? "internalId=\"" + request.GetAttr("internalid") + "\"" : "";
        for (int j = 0; j < columns.g(); j++) {
          cPv column = (cPv)columns.T(j);
          string columnName = column.GetAttr("ColumnName");

          // Columns whose attribute is missing from the request are skipped, so only supplied
          // fields are sent.
          if (request.GetAttr(cwv.cx(columnName)) != null) {
            string value = request.GetAttr(cwv.cx(columnName));
            string dataType = column.GetAttr("SystemDataType");
            string internalName = column.GetAttr("InternalColumnName");

            if (ckz.J(dataType, "boolean") == true) {
              value = cwv.T(value, false) ? "true" : "false";
            }

            if (ckz.J(dataType, "datetime") == true) {
              // "2004-04-12T13:20:00"
              string format = "yyyy-MM-dd'T'HH:mm:ss";

              // Run this through the normalizer so it converts to UTC and back to human local time.
              cGz date = cGz.Q(value).x();
              value = date.d(format) + "Z";

            } else if (ckz.J(dataType, "date") == true) {
              string format = "yyyy-MM-dd";
              cGz date = cGz.Q(value);
              value = date.d(format) + "T00:00:00";
            }

            if (cwv.T(column.GetAttr("iscustom"), false) == false) {
              // Native columns with a plain name are written as simple elements. Names holding
              // '_', '.' or ',' are treated as references to another record and collected in
              // referenceFields.
              if ((internalName.IndexOf('_') == -1) && (internalName.IndexOf('.') == -1) && (internalName.IndexOf(',') == -1)) {
                fields.eG(String.Format("        <platformInsert:{0}>{1}</platformInsert:{0}>\r\n", internalName, cwv.cN(value)));
              } else {
                AddCustomFieldValue(internalName, referenceFields, value, "", "");
              }
            } else {
              // The list start tag is opened by the first custom column whose attribute is present
              // on the request, even if its value is then skipped.
              if (customFields.N() == 0) {
                customFields.eG("        <platformInsert:customFieldList>\r\n");
              }

              string fieldType = "";
              string internalType = column.GetAttr("internaltype");
              if ((internalType.Equals("_listRecord") == true) || (internalType.Equals("_document") == true) || (internalType.Equals("_image") == true)) {
                fieldType = "SelectCustomFieldRef";

                // Include a reference to the object.
                if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1)) {
                  internalName += ",name";
                }

                if (cwv.cb(value) == false) {
                  AddCustomFieldValue(internalName, customReferenceFields, value, column.GetAttr("internalid"), fieldType);
                }
              } else if (internalType.Equals("_multipleSelect") == true) {
                fieldType = "MultiSelectCustomFieldRef";

                // Include a reference to the object.
                if ((internalName.IndexOf(',') == -1) && (internalName.IndexOf('.') == -1)) {
                  internalName += ",name";
                }

                if (cwv.cb(value) == false) {
                  AddCustomFieldValue(internalName, customReferenceFields, value, column.GetAttr("internalid"), fieldType);
                }
              } else {
                if ((internalType.Equals("_datetime") == true) || (internalType.Equals("_date") == true) || (internalType.Equals("_timeOfDay") == true)) {
                  fieldType = "DateCustomFieldRef";
                } else if ((internalType.Equals("_currency") == true) || (internalType.Equals("_decimalNumber") == true) || (internalType.Equals("_percent") == true)) {
                  fieldType = "DoubleCustomFieldRef";
                } else if (internalType.Equals("_checkBox") == true) {
                  fieldType = "BooleanCustomFieldRef";
                } else if (internalType.Equals("_integerNumber") == true) {
                  fieldType = "LongCustomFieldRef";
                } else {
                  fieldType = "StringCustomFieldRef";
                }

                if (fieldType.Equals("StringCustomFieldRef") || (cwv.cb(value) == false)) {
                  customFields.eG(String.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.GetAttr("internalid"), fieldType, cwv.cN(value)));
                }
              }
            }
          }
        }

        // Process the custom field streams
        WriteCustomFields(customReferenceFields, customFields, "          ");

        // The end tag is written only if a start tag or field was written.
        if (customFields.N() > 0) {
          customFields.eG("        </platformInsert:customFieldList>\r\n");
        }

        // Inject reference fields.
        ckk enumerator = referenceFields.s();
        while (enumerator.qn()) {
          cdh field = (cdh)referenceFields.o(enumerator.qr());

          string internalIdAttribute = !field.R.Equals("") ? "platformCore:internalId=\"" + field.R + "\" " : "";
          string externalIdAttribute = !field.G.Equals("") ? "platformCore:externalId=\"" + field.G + "\" " : "";
          // The reference is written as an element named after the field, carrying its internal
          // id, external id, type and name.
          string typeAttribute = !field.M.Equals("") ? "platformCore:type=\"" + field.M + "\" " : "";
          string nameElement = !field.i.Equals("") ? "<platformCore:name>" + field.i + "</platformCore:name>" : "";

          fields.eG(string.Format("        <platformInsert:{0} {1}{2}{3}>{4}</platformInsert:{0}>\r\n", field.q, internalIdAttribute, externalIdAttribute, typeAttribute, nameElement));
        }

        // Build the record.
        string recordXml = "";
        // Custom records also need the recType element with the custom record type's id and name.
        if (typeName.Equals("CustomRecord") == false) {
          recordXml = String.Format("      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n{3}{4}      </platformMsgs:record>\r\n", idAttribute, typeName, typeNamespace, fields.ToString(), customFields.ToString());
        } else {
          recordXml = String.Format("      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n        <platformInsert:recType internalId=\"{3}\"><platformCore:name>{4}</platformCore:name></platformInsert:recType>\r\n{5}{6}      </platformMsgs:record>\r\n", idAttribute, typeName, typeNamespace, recordTypeId, recordTypeName, fields.ToString(), customFields.ToString());
        }

        records.Add(recordXml);
      }

      return records;
    } // M

    /// <summary>
    /// Associates a custom field.
    /// </summary>
    /// <param name="path">A <see cref="String"/> that contains the custom field metadata name.</param>
    /// <param name="fields">A <see cref="ckG"/> that contains the custom fields.</param>
    /// <param name="value">A <see cref="String"/> that contains the value to set.</param>
    /// <param name="internalId">A <see cref="String"/> that contains the internal NetSuite id.</param>
    /// <param name="fieldType">A <see cref="String"/> that contains the custom type to use.</param>
    private void AddCustomFieldValue(string path, ckG fields, string value, string internalId, string fieldType) {
      // A path may hold at most one '.' and at most one ',', and not both. "entity.internalid" and
      // "custfield,name" are accepted; "a.b.c", "a,b,c" and "a.b,c" throw.
      if (path.IndexOf('.') != -1 && path.IndexOf('.') != path.LastIndexOf('.')) {
        throw cuN.F("Core", "Error when reading information about the columns.");
      }
      if (path.IndexOf(',') != -1 && path.IndexOf(',') != path.LastIndexOf(',')) {
        throw cuN.F("Core", "Error when reading information about the columns.");
      }
      if (path.IndexOf(',') > -1 && path.IndexOf('.') > -1) {
        throw cuN.F("Core", "Error when reading information about the columns.");
      }

      // Parse the name
      string property = path;
      string fieldName = path;
      // "entity.internalid" gives field "entity" with property "internalid". "custfield,name"
      // gives field "custfield" with property "name".
      if (path.IndexOf('.') > -1) {
        fieldName = ckz.c(path, 0, path.IndexOf('.'));
        property = ckz.a(path, path.IndexOf('.') + 1);
      } else if (path.IndexOf(',') > -1) {
        fieldName = ckz.c(fieldName, 0, fieldName.LastIndexOf(','));
        property = ckz.a(path, path.LastIndexOf(',') + 1);
      }

      cdh field = null;
      // Several columns that address the same field, such as its name and its internalid, merge
      // into one cdh. Internal id and type are taken from the first column that creates the entry.
      if (fields.ContainsKey(fieldName) == true) {
        field = (cdh)fields.o(fieldName);
      } else {
        field = new cdh();
        field.q = fieldName;
        field.K = internalId;
        field.B = fieldType;
        fields.N(fieldName, field);
      }

      // Check which property to set.
      bool isName = ckz.J(property, "name");
      // "type" and "typeid" both set the type property; any other property name throws for
      // single-value fields.
      bool isType = ckz.J(property, "type") || ckz.J(property, "typeid");
      bool isExternalId = ckz.J(property, "externalid");
      bool isInternalId = ckz.J(property, "internalid");

      if (field.B.Equals("MultiSelectCustomFieldRef") == true) {
        // Handle values.
        cNN parser = new cNN(value, ",", "\r\n", false);
        ckQ rows = parser.d();

        if (rows.g() > 0) {
          rows = (ckQ)rows.T(0);

          // The entry list is sized by the first column that reaches this field. Later columns
          // fill only as many entries as both lists share, so extra values from later columns are
          // dropped.
          if (field.a.qr() == 0) {
            for (int i = 0; i < rows.g(); i++) {
              field.a.Add(new cdh());
            }
          }

          int count = (field.a.qr() < rows.g()) ? field.a.qr() : rows.g();

          for (int i = 0; i < count; i++) {
            if (isName == true) {
              field.a.a(i).i = (string)rows.T(i);
            } else if (isType == true) {
              field.a.a(i).M = (string)rows.T(i);
            } else if (isExternalId == true) {
              field.a.a(i).G = (string)rows.T(i);
            } else if (isInternalId == true) {
              field.a.a(i).R = (string)rows.T(i);
            }
          }
        }
      } else {
        // Handle values.
        if (isName == true) {
          field.i = value;
        } else if (isType == true) {
          field.M = value;
        } else if (isExternalId == true) {
          field.G = value;
        } else if (isInternalId == true) {
          field.R = value;
        } else {
          throw cuN.F("Core", "Error when reading information about the columns.");
        }
      }
    } // AddCustomFieldValue

    /// <summary>
    /// Loads a NetSuite value into the metadata tree of the record to update.
    /// </summary>
    /// <param name="target">A <see cref="cuY"/> that contains the record being built.</param>
    /// <param name="metadata">A <see cref="cuY"/> that contains the table metadata.</param>
    /// <param name="path">A <see cref="String"/>[] that contains the path of the column.</param>
    /// <param name="value">A <see cref="String"/> that contains the value to set.</param>
    /// <param name="type">A <see cref="String"/> that contains the internal type of the column.</param>
    protected internal void p(cuY target, cuY metadata, string[] path, string value, string type) {
      cuY element = new cuY();
      bool isAttribute = false;

      // A path whose first part is internalid or externalid is resolved against attribute metadata
      // (X) instead of child elements (f).
      if ((path[0].ToLower().Equals("internalid") == true) || (path[0].ToLower().Equals("externalid") == true)) {
        isAttribute = true;
      }

      for (int i = 0; i < path.Length; i++) {
        string name = path[i];
        if (name.IndexOf('#') > 0) {
          name = ckz.c(name, 0, name.IndexOf('#'));
        }

        // Check if this is an internalid or externalid.
        if ((metadata is cuc) && (isAttribute == true)) {
          cuc complex = (cuc)metadata;

          bool found = false;
          for (int j = 0; j < complex.X.g(); j++) {
            cuY candidate = (cuY)complex.X.T(j);
            if (candidate.U.Equals(name) == true) {
              metadata = candidate;
              found = true;
              break;
            }
          }

          if (found == false) {
            if (complex.N != null && complex.N is cuc) {
              // If the name is not found at this level, the lookup moves to the complex base type
              // N. The target moves the same way, creating and initialising an empty base node if
              // there is none. The same part is retried through i--.
              metadata = complex.N;

              // Move up to parent.
              if (target.N != null) {
                target = target.N;
              } else {
                target.N = new cuc();
                complex.N.p(target.N);
                target = target.N;
              }
              i--;
              continue;
            }
            // Reached only when neither this level nor any base type has the attribute.
            throw cuN.F("Core", "Error when reading the table metadata.");
          }
        } else if (metadata is cuc) {
          // Get the name.
          if (name.IndexOf('.') > 0) {
            name = ckz.c(name, 0, name.IndexOf('.'));
          }

          cuc complex = (cuc)metadata;
          bool found = false;
          for (int j = 0; j < complex.f.g(); j++) {
            cuY candidate = (cuY)complex.f.T(j);

            if (candidate.U.Equals(name) == true) {
              metadata = candidate;
              found = true;
              break;
            }
          }

          if (found == false) {
            if (complex.N != null && complex.N is cuc) {
              metadata = complex.N;

              // Move up to parent.
              if (target.N != null) {
                target = target.N;
              } else {
                target.N = new cuc();
                complex.N.p(target.N);
                target = target.N;
              }
              i--;
              continue;
            }
            throw new cQv("500", "Error when reading the table metadata.");
          }
        }

        // Check if this is an aggregate reference or customfieldlist.
        cuc parent = null;
        if (target is cuc) {
          parent = (cuc)target;
        } else if ((target.N != null) && (target.N is cuc)) {
          parent = (cuc)target.N;
        }

        // Elements are placed only under a complex target, or under the complex base of a simple
        // target. Otherwise element keeps the node from the previous step or the fresh cuY created
        // above.
        if (parent != null) {
          element = new cuY();
          string elementName = path[i];
          if (elementName.IndexOf('.') > 0) {
            elementName = ckz.c(elementName, 0, elementName.IndexOf('.'));

            if (path[i].IndexOf('#') > 0) {
              elementName += path[i].Substring(path[i].IndexOf('#'));
            }
          }

          for (int j = 0; j < parent.f.g(); j++) {
            if (elementName.Equals(((cuY)parent.f.T(j)).U)) {
              element = (cuY)parent.f.T(j);
              break;
            }
          }

          // An empty name means no sibling matched, so a node of the same kind as the metadata is
          // created. It is initialised from that metadata and added to attributes or children as
          // the path requires.
          if (cwv.cb(element.U) == true) {
            // It was not found, so create it.
            if (metadata is cuc) {
              element = new cuc();
            } else if (metadata is cNc) {
              element = new cNc();
            } else {
              element = new cuY();
            }
            metadata.p(element);

            // Parts without a dot keep their "#n" instance suffix as the element name, so repeated
            // instances stay separate siblings. R strips the suffix again before serialisation.
            if (path[i].IndexOf('.') == -1) {
              element.U = path[i];
            } else {
              element.U = name;
            }

            if (isAttribute == true) {
              parent.X.Add(element);
            } else {
              parent.f.Add(element);
            }
          }
        }

        // A simple element with a complex base type descends into that base for the next part,
        // keeping metadata and target aligned.
        if (!((element is cuc)) && (element.N != null) && (element.N is cuc)) {
          metadata = metadata.N;
          target = element.N;
        } else {
          target = element;
        }

        // "entity.internalId" is rewritten in place to "internalId" and processed again as an
        // attribute of the element just placed. This changes the caller's array.
        if (path[i].IndexOf('.') > 0) {
          isAttribute = true;
          path[i] = path[i].Substring(path[i].IndexOf('.') + 1);
          i--;
        }
      }

      // Values are normalised by the resolved target type. A boolean becomes "true" or "false". A
      // datetime becomes "yyyy-MM-ddTHH:mm:ssZ" after conversion through x(). A date becomes, for
      // example, "2004-04-12T00:00:00".
      if (target.n.ToLower().Equals("boolean") == true) {
        value = cwv.T(value, false) ? "true" : "false";
      }

      if (target.n.ToLower().Equals("datetime") == true) {
        string format = "yyyy-MM-dd'T'HH:mm:ss";
        cGz date = cGz.Q(value).x();
        value = date.d(format) + "Z";
      } else if (target.n.ToLower().Equals("date") == true) {
        // Append time to the date.
        string format = "yyyy-MM-dd";
        cGz date = cGz.Q(value);

        value = date.d(format) + "T00:00:00";
      }

      // Set the value.
      if (type.Equals("aggregate") == true) {
        // Aggregate values are marked as raw XML. BuildElement then writes them unescaped instead
        // of through cwv.cN.
        element.O = true;
      }

      element.R = value;
    } // p

    /// <summary>
    /// Resolves a column path against the metadata of a table.
    /// </summary>
    /// <param name="path">A <see cref="String"/> that contains the path to check.</param>
    /// <param name="metadata">A <see cref="cuY"/> that contains the metadata object.</param>
    /// <returns>A <see cref="Boolean"/> that is set when the last part of the path resolves to a column whose flag is set and not "1".</returns>
    protected internal bool x(string path, cuY metadata) {
      // The result reflects only the last part, because found is reset at the start of every part.
      // "a,b" is accepted when "b" has a non-empty flag other than "1", whatever "a" holds.
      string[] parts = ckz.o(path, ",");
      bool found = false;

      for (int j = 0; j < parts.Length; j++) {
        found = false;

        string part = parts[j];

        // Check if the part refers to an attribute.
        bool isAttribute = false;
        if (parts[j].IndexOf('.') > 0) {
          isAttribute = true;
        }

        if (metadata is cuc) {
          cuc complex = (cuc)metadata;

          if (isAttribute == false) {
            for (int i = 0; i < complex.f.g(); i++) {
              cuY column = (cuY)complex.f.T(i);
              if (column.U.Equals(part)) {
                // A column counts as found only when its clm flag is set and is not "1". An empty
                // flag or "1" leaves found false, but the walk still descends into the column.
                if (!cwv.cb(column.clm) && !column.clm.Equals("1")) {
                  found = true;
                }

                if (column is cuc) {
                  // Descent prefers the column itself when it is complex, then its complex base
                  // type N, else the simple column, which can only be the last part.
                  metadata = column;
                } else if (column.N != null && column.N is cuc) {
                  metadata = column.N;
                } else {
                  metadata = column;
                }
                break;
              }
            }
          } else {
            // "entity.internalId" splits into element "entity" and attribute "internalId". The
            // element step is skipped when the current node already carries that name.
            string elementName = ckz.c(part, 0, part.IndexOf('.'));

            if (!metadata.U.Equals(elementName)) {
              for (int i = 0; i < complex.f.g(); i++) {
                cuY column = (cuY)complex.f.T(i);
                if (column.U.Equals(elementName)) {
                  metadata = column;

                  if (metadata is cuc) {
                    complex = (cuc)metadata;
                  } else if (metadata.N != null && metadata.N is cuc) {
                    complex = (cuc)metadata.N;
                  }

                  if (!cwv.cb(column.clm) && !column.clm.Equals("1")) {
                    found = true;
                  }
                }
              }
            }

            string attributeName = ckz.c(part, part.IndexOf('.') + 1, part.Length);

            for (int i = 0; i < complex.X.g(); i++) {
              cuY attribute = (cuY)complex.X.T(i);
              if (attribute.U.Equals(attributeName) == true) {
                metadata = attribute;
                break;
              }
            }
          }
        } else if (!metadata.U.Equals(part) || (!(j == parts.Length - 1))) {
          throw cuN.F("Core", "A valid path could not be determined given the table model.");
        }
      }

      return found;
    } // x

    /// <summary>
    /// Checks whether a column is to be selected, based on its path in the metadata.
    /// </summary>
    /// <param name="column">A <see cref="cPv"/> that contains the column.</param>
    /// <param name="metadata">A <see cref="cuY"/> that contains the metadata object.</param>
    /// <returns>A <see cref="Boolean"/> indicating whether the column is selected.</returns>
    protected internal bool a(cPv column, cuY metadata) {
      bool selectable = false;

      if (cwv.T(column.GetAttr("iscustom"), false) == true && !(cwv.cb(column.GetAttr("customfieldlistname")))) {
        // This is a customFieldListAggregate so we know it is right.
        selectable = true;
      }

      // Get the path
      string path = column.GetAttr("internalcolumnname");

      // Check if a match can be found in the metadata columns.
      string[] parts = ckz.o(path, ",");

      // The walk stops at the first part that makes the column selectable, so later parts are
      // never checked or validated in that case.
      for (int j = 0; (j < parts.Length) && (selectable == false); j++) {
        string part = parts[j];

        // Check if the part refers to an attribute.
        bool isAttribute = false;
        if (parts[j].IndexOf('.') > 0) {
          isAttribute = true;
        }

        if (metadata is cuc) {
          cuc complex = (cuc)metadata;
          if (isAttribute == false) {
            for (int i = 0; i < complex.f.g(); i++) {
              cuY child = (cuY)complex.f.T(i);
              if (child.U.Equals(part)) {
                if (!cwv.cb(child.clm) && !child.clm.Equals("1")) {
                  selectable = true;
                  break;
                }

                if (child is cuc) {
                  metadata = child;
                } else if (child.N != null && child.N is cuc) {
                  metadata = child.N;
                } else {
                  metadata = child;
                }
                break;
              }
            }
          } else {
            // The substring here starts at the dot itself, so the part compared against attribute
            // names keeps its leading '.'.
            part = ckz.c(part, part.IndexOf('.'), part.Length);

            for (int i = 0; i < complex.X.g(); i++) {
              cuY attribute = (cuY)complex.X.T(i);
              if (attribute.U.Equals(part)) {
                metadata = attribute;
                break;
              }
            }
          }
        } else if (!metadata.U.Equals(part) || (!(j == parts.Length - 1))) {
          throw cuN.F("Core", "A valid path could not be determined given the table model.");
        }
      }
      
      return selectable;
    } // a
    #endregion

    #region QueryMore
    /// <summary>
    /// Expands the aggregate values of the records.
    /// </summary>
    /// <param name="aggregates">A <see cref="ckG"/> that maps aggregate columns to their paths.</param>
    /// <param name="records">A <see cref="cPv"/>[] to process.</param>
    /// <param name="table">A <see cref="cuY"/> that contains the record type.</param>
    /// <param name="customPrefix">A <see cref="String"/> that contains the prefix of custom field list aggregates.</param>
    /// <returns>A <see cref="ckQ"/> containing the processed records.</returns>
    protected internal ckQ p(ckG aggregates, cPv[] records, cuY table, string customPrefix) {
      ckQ results = new ckQ();

      ckG namespaces = new ckG();
      namespaces.N("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));
      namespaces.N("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));
      namespaces.N("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));

      for (int i = 0; i < records.Length; i++) {
        cPv record = records[i];
        // Aggregates are expanded one attribute at a time on each record. Columns added by one
        // expansion can share names with later aggregates.
        for (ckk enumerator = aggregates.s(); enumerator.qn();) {
          bool clearValue = true;
          string attributeName = (string)enumerator.qr();

          for (int j = 0; j < record.GetAttrCount(attributeName); j++) {
            XT xml = new XT();
            xml.x("ResolveXPathOnSet=false");
            try {
              string value = record.GetAttr(attributeName, j);

              if (cwv.cb(value) == false) {
                // Attributes starting with the custom prefix are custom field lists. Their path
                // joins levels with '_', for example "a_b_c", and is resolved step by step from
                // the table through p(metadata, name).
                if ((cwv.cb(customPrefix) == false) && (attributeName.ToLower().StartsWith(customPrefix.ToLower()))) {
                  // This attribute represents an aggregates custom field list.
                  xml.II(value);
                  xml.J("/[1]");

                  // Walk the parts of the aggregate path to find its metadata.
                  string aggregatePath = (string)aggregates.o(attributeName);
                  string remaining = aggregatePath;
                  cuY metadata = table;
                  while (remaining.IndexOf('_') > -1) {
                    string segment = ckz.c(remaining, 0, remaining.IndexOf('_'));
                    metadata = p(metadata, segment);

                    remaining = ckz.a(remaining, remaining.IndexOf('_') + 1);
                  }
                  // If any step fails to resolve, metadata is null and the value is cleared below.
                  metadata = p(metadata, remaining);

                  if (metadata != null) {
                    string output = w(metadata, "            ", xml, false, namespaces, true);
                    record.SetAttr(attributeName, output, j);
                    clearValue = false;
                  }
                } else {
                  if (value.StartsWith("<Row>") == true) {
                    // Some columns, for example sublists, are returned as a list of <Row> elements
                    // that is not valid XML by itself, so wrap it in a single root element.
                    value = "<Top>\r\n" + value + "\r\n</Top>";
                  }
                  xml.II(value);
                  xml.J("/[1]");

                  // Get the super tag.
                  string superTag = "";
                  // The root tag name after the first '_' names the aggregate column. "x_items"
                  // gives "items".
                  if (xml.K().IndexOf('_') > -1) {
                    superTag = xml.K().Substring(xml.K().IndexOf('_') + 1);
                  } else {
                    superTag = xml.K();
                  }

                  // Get the metadata to use.
                  cuY metadata = p(table, superTag);

                  // Check if there are multiple rows in the super tag. If so, handle all rows.
                  if ((xml.W() > 0) && ("row".Equals(xml.U(0).ToLower())) && (metadata != null)) {
                    // A container with exactly one child (itself, or through its base type) is
                    // replaced by that child, so each Row is matched against the row type.
                    if (metadata is cuc && ((cuc)metadata).f.g() == 1) {
                      metadata = (cuY)((cuc)metadata).f.T(0);
                    } else if (metadata.N != null && metadata.N is cuc && ((cuc)metadata.N).f.g() == 1) {
                      metadata = (cuY)((cuc)metadata.N).f.T(0);
                    }

                    for (int row = 0; row < xml.W(); row++) {
                      // Row n of the aggregate becomes instance n of the record's attributes, so
                      // one record gains one value per row.
                      xml.J("/[1]/[" + (row + 1) + "]");

                      for (int k = 0; k < xml.W(); k++) {
                        string elementName = xml.U(k);

                        xml.J("/[1]/[" + (row + 1) + "]/" + elementName);

                        // Support multiple levels by only handling when we have a simple value.
                        if (xml.W() == 0) {
                          // Remove the super tag.
                          string columnName = superTag;
                          if (elementName.IndexOf('_') > 0) {
                            columnName = superTag + '_' + ckz.a(elementName, elementName.IndexOf('_') + 1);
                          }

                          // Insert the element.
                          string output = xml.U();
                          record.SetAttr(columnName, cwv.cz(output), row);

                          // The original attribute is kept only if a row rewrote it under the same
                          // lower-case name. Otherwise it is cleared after the loop.
                          if (columnName.ToLower().Equals(attributeName) == true) {
                            clearValue = false;
                          }
                        } else {
                          // Remove the aggregate postfix from the element name.
                          if ((cwv.cb(F()) == false) && (elementName.EndsWith(F()))) {
                            elementName = ckz.c(elementName, 0, elementName.Length - F().Length);
                          }

                          string output = w(p(metadata, elementName), "            ", xml, false, namespaces, false);
                          record.SetAttr(superTag + "_" + elementName + F(), output, row);
                          if ((superTag + "_" + elementName + F()).ToLower().Equals(attributeName) == true) {
                            clearValue = false;
                          }
                        }
                        xml.J("/[1]/[" + (row + 1) + "]");
                      }
                      xml.J("/[1]");
                    }
                  } else if (attributeName.Equals("customfieldlistaggregate") == true) {
                    metadata = p(table, "CustomFieldList");

                    if (metadata != null) {
                      string output = w(metadata, "            ", xml, false, namespaces, false);
                      record.SetAttr(attributeName, output, 0);
                      clearValue = false;
                    }
                  }
                }
              }
            } catch (System.Exception) {
              // Any failure while parsing or expanding one value, not only a parse error, is
              // reported as invalid XML.
              throw cuN.F("Core", "The aggregate is not valid XML.");
            }
          }

          if (clearValue == true) {
            // Clear the value.
            record.SetAttr(attributeName, (string)null);
          }
        }

        // Keeps only the first internalid, so a record expanded into many rows still has a single
        // id.
        if (record.GetAttrCount("internalid") > 0) {
          record.SetAttr("internalid", record.GetAttr("internalid", 0));
        }
        results.Add(record);
      }
      return results;
    } // p

    /// <summary>
    /// Writes nested XML.
    /// </summary>
    /// <param name="metadata">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <param name="indent">A <see cref="String"/> that contains the indentation to use.</param>
    /// <param name="xml">A <see cref="XT"/> positioned on the element to write.</param>
    /// <param name="writeTags">A <see cref="Boolean"/> that specifies whether to write the element tags.</param>
    /// <param name="namespaces">A <see cref="ckG"/> to use to store namespaces.</param>
    /// <param name="escapeValues">A <see cref="Boolean"/> that specifies whether to escape values.</param>
    /// <returns>A <see cref="String"/> containing the XML.</returns>
    protected internal string w(cuY metadata, string indent, XT xml, bool writeTags, ckG namespaces, bool escapeValues) {
      cOi output = new cOi();
      ckQ addedPrefixes = new ckQ();

      bool hasContent = false;

      if (writeTags == true) {
        string typeAttribute = "";

        // A type attribute from the source XML wins; the metadata type is used only when none was
        // given and its prefix is not "xsd".
        for (int i = 0; i < xml.c(); i++) {
          string attributeName = xml.d(i).ToLower();
          if (attributeName.Equals("type") == true) {
            typeAttribute += " xsi:type=\"" + xml.H(i) + "\"";
          }
        }

        if (typeAttribute.Equals("") && !(cwv.cb(metadata.n)) && !(cwv.cb(metadata.e)) && !(metadata.e.Equals("xsd"))) {
          typeAttribute += " xsi:type=\"" + metadata.e + ":" + metadata.n + "\"";
        }

        string namespaceDeclaration = GetNamespaceDeclaration(metadata, namespaces);
        if (namespaceDeclaration.Length > 0) {
          addedPrefixes.Add(metadata.y);
        }
        output.eG(indent + "<" + metadata.y + ":" + metadata.U + typeAttribute);

        WriteAttributes(metadata, xml, output, namespaces, addedPrefixes);
      }

      if (metadata is cuc) {
        // Write child elements.
        if (writeTags == true) {
          output.eG(">\r\n");
        }

        // Unknown children are dropped, except "value" elements, which are copied with their type
        // and id attributes as platformCore values.
        for (int i = 0; i < xml.W(); i++) {
          hasContent = true;
          cuY child = p(metadata, xml.U(i));

          string currentPath = xml.V();
          if (child != null) {
            // The reader is moved into the child and restored to the saved path afterwards, so the
            // loop index stays valid.
            xml.J(xml.V() + "/[" + (i + 1) + "]");
            output.eG(w(child, "  " + indent, xml, true, namespaces, escapeValues) + "\r\n");
            xml.J(currentPath);
          } else if (xml.U(i).ToLower().Equals("value") == true) {
            xml.J(xml.V() + "/[" + (i + 1) + "]");
            string valueAttributes = "";

            for (int j = 0; j < xml.c(); j++) {
              string attributeName = xml.d(j).ToLower();
              if (attributeName.Equals("type") == true) {
                valueAttributes += " xsi:type=\"" + xml.H(j) + "\"";
              } else if (attributeName.Equals("internalid") == true) {
                valueAttributes += " platformCore:internalId=\"" + xml.H(j) + "\"";
              } else if (attributeName.Equals("typeid") == true) {
                valueAttributes += " platformCore:typeId=\"" + xml.H(j) + "\"";
              } else if (attributeName.Equals("scriptid") == true) {
                valueAttributes += " platformCore:scriptId=\"" + xml.H(j) + "\"";
              } else if (attributeName.Equals("externalid") == true) {
                valueAttributes += " platformCore:externalId=\"" + xml.H(j) + "\"";
              }
            }

            string text = escapeValues ? cwv.cN(xml.U()) : xml.U();
            output.eG(indent + "  <platformCore:value" + valueAttributes + ">" + text + "</platformCore:value>\r\n");
            xml.J(currentPath);
          }
        }
      } else {
        // Simple values are written only with tags. The nested call for a base type passes
        // writeTags false, so simple base types add no text.
        if (writeTags == true) {
          output.eG(">");

          // This is a simpleType.
          string value = xml.U();

          // Normalize the value to a format NetSuite accepts.
          if (metadata.n.ToLower().Equals("boolean") == true) {
            value = cwv.T(value, false) ? "true" : "false";
          }

          if (metadata.n.ToLower().Equals("datetime") == true) {
            string format = "yyyy-MM-dd'T'HH:mm:ss";

            // Run this through the normalizer so it converts to UTC and back to human local time.
            cGz date = cGz.Q(value).x();
            value = date.d(format) + "Z";

          } else if (metadata.n.ToLower().Equals("date") == true) {
            string format = "yyyy-MM-dd";
            cGz date = cGz.Q(value);

            value = date.d(format) + "T00:00:00";
          }

          output.eG(value);
        }
      }
      // Base-type content is appended after the element's own content and counts as content for
      // the closing indent.
      if (metadata.N != null) {
        // Then append data from the base type.
        string inherited = w(metadata.N, indent, xml, false, namespaces, escapeValues);
        if (inherited.Length > 0) {
          output.eG("\r\n" + inherited);
          hasContent = true;
        }
      }
      if (writeTags == true) {
        if (hasContent == true) {
          output.eG(indent);
        }
        output.eG("</" + metadata.y + ":" + metadata.U + ">");
      } // if

      for (int i = 0; i < addedPrefixes.g(); i++) {
        namespaces.H(addedPrefixes.T(i));
      }

      string result = output.ToString();

      return result;
    } // w

    /// <summary>
    /// Writes the attributes of an element.
    /// </summary>
    /// <param name="metadata">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <param name="xml">A <see cref="XT"/> positioned on the element.</param>
    /// <param name="output">A <see cref="cOi"/> to store the element.</param>
    /// <param name="namespaces">A <see cref="ckG"/> that contains the declared namespaces.</param>
    /// <param name="addedPrefixes">A <see cref="ckQ"/> to use to store the namespaces added.</param>
    private void WriteAttributes(cuY metadata, XT xml, cOi output, ckG namespaces, ckQ addedPrefixes) {
      if (metadata is cuc) {
        for (int i = 0; i < xml.c(); i++) {
          // Only source attributes known to the metadata or its base types are copied; others are
          // dropped.
          cuY attribute = p(metadata, xml.d(i));

          if (attribute != null) {
            output.eG(" " + attribute.y + ":" + attribute.U + "=\"" + xml.H(i) + "\"");

            string namespaceDeclaration = GetNamespaceDeclaration(attribute, namespaces);
            if (namespaceDeclaration.Length > 0) {
              output.eG(namespaceDeclaration);
              addedPrefixes.Add(attribute.y);
            }
          }
        }
      }
      if (metadata.N != null) {
        WriteAttributes(metadata.N, xml, output, namespaces, addedPrefixes);
      }
    } // WriteAttributes

    /// <summary>
    /// Loads the columns of aggregates that were not returned natively by NetSuite.
    /// </summary>
    /// <param name="aggregates">A <see cref="ckG"/> that maps aggregate columns to their paths.</param>
    /// <param name="tableName">A <see cref="String"/> that contains the parent table.</param>
    /// <param name="results">A <see cref="hd"/> to use to return results.</param>
    /// <param name="columnNames">A <see cref="ckQ"/> that contains the names of the return columns.</param>
    /// <param name="columns">A <see cref="ckQ"/> that contains the return columns.</param>
    /// <param name="records">A <see cref="ckQ"/> that contains the NetSuite records to process.</param>
    /// <param name="moreRecords">A <see cref="ckQ"/> that contains further NetSuite records to process.</param>
    protected internal void s(ckG aggregates, string tableName, hd results, ckQ columnNames, ckQ columns, ckQ records, ckQ moreRecords) {
      string mode = X.GetAttr("AggregateColumnMode");
      // The "ignore" mode skips every defined aggregate, leaving only aggregates returned
      // natively.
      if (!cwv.cb(mode) && mode.ToLower().Equals("ignore")) {
        // We are supposed to eliminate all defined aggregates, use only native aggregates.
        return;
      }

      ckk enumerator = aggregates.s();

      while (enumerator.qn()) {
        string attributeName = (string)enumerator.qr();
        // Nested aggregates (names holding '_') and custom field lists are skipped here.
        if ((attributeName.IndexOf('_') > 0) || attributeName.ToLower().EndsWith("customfieldlistaggregate")) {
          // Skip nested aggregates and custom field lists.
          continue;
        }

        string aggregateName = (string)aggregates.o(attributeName);
        string pattern = aggregateName + "_*";

        // Check if all the rows were returned natively by NetSuite.
        bool returned = false;
        // If any record in either batch already has columns matching "name_*", the aggregate
        // counts as returned and no extra column query runs.
        if (records != null) {
          for (int i = 0; (i < records.g()) && (returned == false); i++) {
            cPv record = (cPv)records.T(i);

            if (record.ListAttrs(pattern).Length > 0) {
              returned = true;
            }
          }
        }
        if (moreRecords != null) {
          for (int i = 0; (i < moreRecords.g()) && (returned == false); i++) {
            cPv record = (cPv)moreRecords.T(i);

            if (record.ListAttrs(pattern).Length > 0) {
              returned = true;
            }
          }
        }
        if (returned == true) {
          continue;
        }

        // Proceed with the queryMore.
        string aggregateTable = tableName + "_" + aggregateName;
        g.SetAttr("query:table", aggregateTable);

        cjp.Clear();
        try {
          ((cQA)cjq).ue(new Li(), g, results);

          // Process into the main streams.
          for (int i = 0; i < cjp.g(); i++) {
            cPv column = (cPv)cjp.T(i);

            // New columns are added only once by name, so repeated aggregates do not duplicate
            // result columns.
            if ((columnNames.Contains(column.GetAttr("columnname")) == false)) {
              columns.Add(cjp.T(i));
              columnNames.Add(column.GetAttr("columnname"));
            }
          }
        } catch (System.Exception) {
        }
      }
    } // s

    /// <summary>
    /// Gets the columns of a table and collects its aggregates.
    /// </summary>
    /// <param name="columns">A <see cref="ckQ"/> to store the columns.</param>
    /// <param name="columnNames">A <see cref="ckQ"/> to store the column names.</param>
    /// <param name="aggregates">A <see cref="ckG"/> to store the aggregate mappings.</param>
    /// <param name="results">A <see cref="hd"/> to use to return results.</param>
    /// <param name="tableName">A <see cref="String"/> that contains the table to use.</param>
    protected internal void b(ckQ columns, ckQ columnNames, ckG aggregates, hd results, string tableName) {
      g.SetAttr("query:table", tableName);

      cjp.Clear();
      ((cQA)cjq).ue(new Li(), g, results);

      // Process nested aggregates.
      for (int i = 0; i < cjp.g(); i++) {
        cPv column = (cPv)cjp.T(i);

        columns.Add(cjp.T(i));
        columnNames.Add(column.GetAttr("columnname"));
        if (column.GetAttr("internaltype").Equals("aggregate") == true) {
          // Aggregates are keyed by the lower-cased column name, matching the lower-cased names
          // that the QueryMore expansion looks up.
          aggregates.N(cwv.cx(column.GetAttr("ColumnName")).ToLower(), cwv.cx(column.GetAttr("InternalColumnName")));
        }
      }
    } // b
    #endregion

    #region Search
    /// <summary>
    /// Selects the records with the given ids.
    /// </summary>
    /// <param name="columns">A <see cref="ckQ"/> that contains the columns to process.</param>
    /// <param name="table">A <see cref="cuY"/> that contains the metadata to use.</param>
    /// <param name="tableName">A <see cref="String"/> that contains the table to select from.</param>
    /// <param name="ids">A <see cref="ckQ"/> that contains the internal ids to select.</param>
    /// <param name="selectedColumns">A <see cref="ckQ"/> to store the selected column names.</param>
    /// <param name="results">A <see cref="hd"/> to use to return results.</param>
    /// <param name="aggregatePrefix">A <see cref="String"/> that contains the prefix of native aggregates.</param>
    /// <param name="isCustomList">A <see cref="Boolean"/> specifying whether a custom list is selected.</param>
    protected internal ckG s(ckQ columns, cuY table, string tableName, ckQ ids, ckQ selectedColumns, hd results, string aggregatePrefix, bool isCustomList) {
      cOi selection = new cOi();

      ckG rows = new ckG();

      // Custom lists always return the same fixed columns instead of the table's columns.
      if (isCustomList == true) {
        // Add unique identifiers.
        selection.eG("valueId, value, isInactive");
        selectedColumns.Add("valueid");
        selectedColumns.Add("value");
        selectedColumns.Add("isinactive");
        selectedColumns.Add("abbreviation");
      } else {
        // Select internal id.
        selection.eG("[internalid]");

        // Select columns.
        for (int i = 0; i < columns.g(); i++) {
          cPv column = (cPv)columns.T(i);

          // Don't include hidden columns, they can't be returned anyway.
          bool hidden = cwv.T(column.GetAttr("ishidden"), false);
          if (hidden == false) {
            // Selectable columns are recorded, but only native aggregates (names with the given
            // prefix) are added to the SELECT list. Custom columns that are not selectable are
            // selected explicitly.
            if (a(column, table) == true) {
              string columnName = column.GetAttr("columnname");
              selectedColumns.Add(cwv.cx(columnName).ToLower());
              if (columnName.ToLower().StartsWith(aggregatePrefix.ToLower())) {
                // Select native aggregates.
                selection.eG(",[" + columnName + "]");
              }
            } else if (cwv.T(column.GetAttr("iscustom"), false) == true) {
              selection.eG(",[" + column.GetAttr("columnname") + "]");
            }
          }
        }
      }

      // Build WHERE clause.
      cPv row = null;
      cOi criteria = new cOi();

      for (int i = 0; i < ids.g(); i++) {
        if (criteria.N() > 0) {
          criteria.eG(" OR ");
        } else {
          criteria.eG(" WHERE ");
        }
        // Single quotes are doubled so an id cannot end the string literal. Ids are combined with
        // OR, for example " WHERE internalid='1' OR internalid='2'".
        criteria.eG("internalid='" + Convert.ToString(ids.T(i)).Replace("'", "''") + "'");
      }

      // The aggregate flag is always added, after the id conditions or as the only condition.
      if (criteria.N() > 0) {
        criteria.eG(" AND PushExactNetSuiteAggregates='true'");
      } else {
        criteria.eG(" WHERE PushExactNetSuiteAggregates='true'");
      }

      cPv query = cjq.qP();
      query.SetAttr("query", "SELECT " + selection.ToString() + " FROM [" + tableName + "]" + criteria.ToString());
      query.SetAttr("connection", "");
      
      // Select search records.
      cPv[] records = ((cQA)cjq).tq(new Lk(), query);

      // Process results.
      for (int i = 0; i < records.Length; i++) {
        cPv record = records[i];

        if (isCustomList == true) {
          // Add unique identifiers.
          if (rows.l() == 0) {
            row = cjq.qP();
            rows.N("customList", row);
          }

          row.SetAttr("valueid#", record.GetAttr("valueid"));
          row.SetAttr("value#", record.GetAttr("value"));
          row.SetAttr("isinactive#", record.GetAttr("isinactive"));
          row.SetAttr("abbreviation#", record.GetAttr("abbreviation"));
        } else {
          // Search rows sharing an internalid are merged into the first one. Later values are
          // appended as extra instances through the '#' suffix.
          if (rows.ContainsKey(record.GetAttr("internalid")) == true) {
            // Add the values to the existing row.
            row = (cPv)rows.o(record.GetAttr("internalid"));

            string[] attributes = record.ListAttrs("*");
            for (int k = 0; k < attributes.Length; k++) {
              if (selectedColumns.Contains(attributes[k].ToLower())) {
                row.SetAttr(attributes[k] + "#", record.GetAttr(attributes[k]));
              }
            }
          } else {
            // Add row.
            ((cPP)record).g(true);
            rows.N(record.GetAttr("internalid"), record);
          }
        }
      }

      return rows;
    } // s
    #endregion

    #region Bulk Operation
    /// <summary>
    /// Gets the records from a temporary bulk table.
    /// </summary>
    /// <param name="tempTable">A <see cref="String"/> that contains the temporary table.</param>
    /// <returns>A <see cref="cPv"/>[] containing the records.</returns>
    public cPv[] V(string tempTable) {
      // An empty temporary table name is rejected before any table access.
      if (cwv.cb(tempTable)) {
        throw cuN.F("NetSuiteProviderQueryValidation", "The name of the temporary table used to perform the bulk operation could not be determined.");
      }

      uQ tables = new uQ(cjq);
      cPv[] records = tables.T(tempTable);
      
      for (int i = 0; i < records.Length; i++) {
        ((cPP)records[i]).g(true);
      }

      return records;
    } // V

    /// <summary>
    /// Gets the provider to execute the command against.
    /// </summary>
    /// <param name="operation">A <see cref="String"/> allowing the desired provider to be selected.</param>
    /// <returns>A <see cref="Lc"/> representing the provider.</returns>
    public Lc K(string operation) {
      Lc provider = null;
      // Returns null for an unknown operation name.
      if (operation.Equals("netsuiteAddList")) {
        provider = new cTN();
      } else if (operation.Equals("netsuiteAddListAsync")) {
        provider = new cTf();
      } else if (operation.Equals("netsuiteAttach")) {
        provider = new cTE();
      } else if (operation.Equals("netsuiteCheckAsyncStatus")) {
        provider = new cTz();
      } else if (operation.Equals("netsuiteDeleteList")) {
        provider = new cui();
      } else if (operation.Equals("netsuiteDeleteListAsync")) {
        provider = new cuQ();
      } else if (operation.Equals("netsuiteDescribeNativeLists")) {
        provider = new cuv();
      } else if (operation.Equals("netsuiteExecuteSoapRequest")) {
        provider = new cuM();
      } else if (operation.Equals("netsuiteGetAll")) {
        provider = new cuk();
      } else if (operation.Equals("netsuiteGetAllCustomizations")) {
        provider = new cuO();
      } else if (operation.Equals("netsuiteGetAsyncResults")) {
        provider = new cus();
      } else if (operation.Equals("netsuiteGetCustomizationBasicInformation")) {
        provider = new cuG();
      } else if (operation.Equals("netsuiteGetDataCenterUrls")) {
        provider = new cuw();
      } else if (operation.Equals("netsuiteGetDeleted")) {
        provider = new cuJ();
      } else if (operation.Equals("netsuiteGetList")) {
        provider = new cuR();
      } else if (operation.Equals("netsuiteGetRoles")) {
        provider = new cuB();
      } else if (operation.Equals("netsuiteGetSavedSearch")) {
        provider = new cuX();
      } else if (operation.Equals("netsuiteGetServerTime")) {
        provider = new cuL();
      } else if (operation.Equals("netsuiteListSimpleTypeValues")) {
        provider = new cuh();
      } else if (operation.Equals("netsuiteLogin")) {
        provider = new cud();
      } else if (operation.Equals("netsuiteLogout")) {
        provider = new cuT();
      } else if (operation.Equals("netsuiteSearch")) {
        provider = new cuz();
      } else if (operation.Equals("netsuiteSearchMoreWithId")) {
        provider = new cNY();
      } else if (operation.Equals("netsuiteUpdateList")) {
        provider = new cNi();
      } else if (operation.Equals("netsuiteUpdateListAsync")) {
        provider = new cNQ();
      } else if (operation.Equals("netsuiteUpsertList")) {
        provider = new cNv();
      } else if (operation.Equals("netsuiteUpsertListAsync")) {
        provider = new cNP();
      }

      return provider;
    } // K
    #endregion

    #region Bulk Imports
    /// <summary>
    /// Submits the records of a bulk operation in batches and stores the results.
    /// </summary>
    /// <param name="tableName">A <see cref="String"/> that contains the table to process.</param>
    /// <param name="provider">A <see cref="Lc"/> that executes the operation.</param>
    /// <param name="records">A <see cref="ckQ"/> that contains the records to submit.</param>
    /// <param name="results">A <see cref="hd"/> to use to return results.</param>
    /// <param name="removeList">A <see cref="Boolean"/> that specifies whether to drop the job info table first.</param>
    protected internal void x(string tableName, Lc provider, ckQ records, hd results, bool removeList) {
      // Insert into object model.
      bool useAsync = false;

      if (cwv.cb(X.GetAttr("useasyncservices")) == false) {
        useAsync = cwv.T(X.GetAttr("useasyncservices"), false);
      }

      // With async services on, add, delete, update and upsert providers are swapped for their
      // async versions. Their responses are job records, not per-record results.
      if (useAsync == true) {
        if (provider is cTN) {
          provider = new cTf();
        } else if (provider is cui) {
          provider = new cuQ();
        } else if (provider is cNi) {
          provider = new cNQ();
        } else if (provider is cNv) {
          provider = new cNP();
        }
      }

      cAu languageService = ((cAu)cjq.qj("language.service"));
      cPv query = languageService.qu("_query");

      // The default batch is O (1000) records. A configured batch size below 1 sends all records
      // in one request.
      int batchSize = cdL.O;
      if (cwv.cb(X.GetAttr("batchsize")) == false) {
        // Use a custom batchsize.
        batchSize = cwv.cA(X.GetAttr("batchsize"));

        if (batchSize < 1) {
          batchSize = records.g();
        }
      }

      ckQ responses = new ckQ();
      int pending = 0;
      g.SetAttr("pusherrors", "true");
      g.ClearAttrs("record");

      for (int i = 0; i < records.g(); i++) {
        // Each record is appended as another instance of the "record" attribute. The request is
        // sent when the count reaches the batch size.
        g.SetAttr("record#", (string)records.T(i));
        pending++;

        // Submit if the batchsize is reached.
        if (pending == batchSize) {
          // Insert the record(s).
          cjp.Clear();
          // Batches go through h, which adds the session cookie and the retry on timeout.
          this.h(provider, cjq, g, results);

          for (int j = 0; j < cjp.g(); j++) {
            responses.Add(cjp.T(j));
          }

          pending = 0;
          g.ClearAttrs("record");
        }
      }

      // Handle leftovers.
      if (pending != 0) {
        cjp.Clear();
        this.h(provider, cjq, g, results);

        for (int j = 0; j < cjp.g(); j++) {
          responses.Add(cjp.T(j));
        }
      }
      uQ tables = new uQ(cjq);

      if (useAsync == true) {
        // We have a jobId.
        H(tableName, removeList);
      } else {
        tables.N("LastResultInfo");

        // Get the ordinal positions of the columns 'ErrorMessage', 'Success', 'InternalId' and 'ExternalId'.
        dM[] resultColumns = tables.Q(new dM[] { new dM("InternalId", "VARCHAR", 255), new dM("ExternalId", "VARCHAR", 255) });

        int errorIndex = -1;
        int successIndex = -1;
        int internalIdIndex = -1;
        int externalIdIndex = -1;

        for (int i = 0; i < resultColumns.Length; i++) {
          if (resultColumns[i].g().Equals("ErrorMessage")) {
            errorIndex = i;
          } else if (resultColumns[i].g().Equals("Success")) {
            successIndex = i;
          } else if (resultColumns[i].g().Equals("InternalId")) {
            internalIdIndex = i;
          } else if (resultColumns[i].g().Equals("ExternalId")) {
            externalIdIndex = i;
          }
        }

        for (int i = 0; i < responses.g(); i++) {
          cPv response = (cPv)responses.T(i);

          string[] values = new string[resultColumns.Length];
          // Process the result.
          string error = response.GetAttr("errormessage");

          if (internalIdIndex > -1) {
            values[internalIdIndex] = response.GetAttr("baseref_internalid");
          }
          if (externalIdIndex > -1) {
            values[externalIdIndex] = response.GetAttr("baseref_externalid");
          }
          if (errorIndex > -1) {
            values[errorIndex] = error;
          }
          if (successIndex > -1) {
            // Success is "True" exactly when the response has no error message.
            values[successIndex] = cwv.cb(error) ? "True" : "False";
          }
          tables.R("LastResultInfo", resultColumns, values);
        }
      }
      tables.N(query.GetAttr("TempSelectTable"));
      cjp.Clear();
    } // x
    #endregion

    #region Algorithms
    /// <summary>
    /// Gets the proper Table schema information for a specific parameter name.
    /// </summary>
    /// <param name="metadata">A <see cref="cuY"/> to process.</param>
    /// <param name="name">A <see cref="String"/> that contains the name reference.</param>
    /// <returns>A <see cref="cuY"/> with the schema to use.</returns>
    protected internal cuY p(cuY metadata, string name) {
      cuY result = null;

      // The base type is searched first, so a base member shadows a derived member with the same
      // name. Attributes are then checked before child elements.
      if (metadata.N != null) {
        result = p(metadata.N, name);
      }
      if ((result == null) && (metadata is cuc)) {
        cuc complex = (cuc)metadata;
        for (int i = 0; i < complex.X.g(); i++) {
          cuY attribute = (cuY)complex.X.T(i);

          if (ckz.J(name, attribute.U) == true) {
            result = attribute;
            break;
          }
        }

        if (result == null) {
          for (int i = 0; i < complex.f.g(); i++) {
            cuY child = (cuY)complex.f.T(i);

            if (ckz.J(name, child.U) == true) {
              result = child;
              break;
            }
          }
        }
      }
      return result;
    } // p
    #endregion

    #region Cleanup
    /// <summary>
    /// Stores the job information of an asynchronous operation.
    /// </summary>
    /// <param name="tableName">A <see cref="String"/> that contains the table being processed.</param>
    /// <param name="removeList">A <see cref="Boolean"/> that specifies whether to drop the job info table first.</param>
    protected internal void H(string tableName, bool removeList) {
      // The job info table is dropped first only when asked. Otherwise the new job is added to
      // existing entries.
      uQ tables = new uQ(cjq);

      if (removeList) {
        tables.N("Info#TEMP");
      }

      if (cjp.g() > 0) {
        dM[] infoColumns = new dM[] { new dM("JobId", "VARCHAR", 30), new dM("Status", "VARCHAR", 30), new dM("TableName", "VARCHAR", 255) };
        tables.i("Info#TEMP", infoColumns);

        // Only the first response is stored; one async submission gives one job id and status.
        cPv job = (cPv)cjp.T(0);
        tables.R("Info#TEMP", infoColumns, new string[] { job.GetAttr("netsuite:jobid"), job.GetAttr("netsuite:status"), tableName });

        cjp.Clear();
      }
    } // H
    #endregion

    #region Boilerplate
    /// <summary>
    /// Calculates the proper aggregate postfix.
    /// </summary>
    /// <returns>A <see cref="String"/> that contains the proper aggregate postfix.</returns>
    protected internal string F() {
      // Computed once and cached. The postfix "Aggregate" is on unless useaggregatepostfix is set
      // to false.
      if (cjs == null) {
        bool usePostfix = true;
        if (!cwv.cb(X.GetAttr("useaggregatepostfix"))) {
          usePostfix = cwv.T(X.GetAttr("useaggregatepostfix"), usePostfix);
        }

        if (usePostfix == true) {
          cjs = "Aggregate";
        } else {
          cjs = "";
        }
      }

      return cjs;
    } // F

    /// <summary>
    /// Gets the current version.
    /// </summary>
    /// <returns>A <see cref="Double"/> that contains the current version.</returns>
    public double E() {
      string versionText = "2013_1";
      if (X != null && !cwv.cb(X.GetAttr("version"))) {
        versionText = X.GetAttr("version");
      }

      double version = -1;
      // A version like "2013_1" has '_' at index 4 and becomes 2013.1. Other text is parsed as it
      // is; text that does not parse gives -1.
      if (versionText.Length > 5 && versionText.IndexOf('_') == 4) {
        version = cwv.c(versionText.Replace('_', '.'), version);
      } else {
        version = cwv.c(versionText, version);
      }

      return version;
    } // E
    #endregion

    #region Fields
    /// <summary>
    /// A <see cref="ckQ"/> that contains the results.
    /// </summary>
    protected internal ckQ cjp = new ckQ();

    /// <summary>
    /// A <see cref="cQc"/> to use to execute SQL.
    /// </summary>
    protected internal cQc cjq = null;

    /// <summary>
    /// A <see cref="cPv"/> to use to represent the current request.
    /// </summary>
    protected internal cPv g = null;

    /// <summary>
    /// A <see cref="cPv"/> to use to represent the connection properties.
    /// </summary>
    protected internal cPv X = null;

    /// <summary>
    /// An <see cref="Int32"/> that contains the session retry limit.
    /// </summary>
    protected internal int cjr = 2;

    /// <summary>
    /// A <see cref="String"/> that contains the aggregate postfix to use.
    /// </summary>
    protected internal string cjs;
    #endregion

    /// <summary>
    /// Default number of records per bulk request.
    /// </summary>
    protected internal static int O = 1000;
    protected internal static cTL cjo;
  }
}
