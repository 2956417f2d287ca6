using dno150U;
using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using System.Xml.XPath;

namespace dno150U
{
  /// <summary>
  /// Provides some common methods that are used by the query executor when working with the NetSuite API.
  /// </summary>
  internal class Pgb
  {
    protected internal Pes i = new Pes();
    protected internal static int byr = 1000;
    protected internal static Pvb bys = new Pvb();

    protected internal PnY byt = null;
    protected internal PbT byu = null;
    protected internal PbT byv = null;
    protected internal int b = 2;
    protected internal string P = null;

    /// <summary>
    /// Initializes the query execution.
    /// </summary>
    /// <param name="model">The query execution model.</param>
    protected internal void d(PnY model)
    {
      byt = model;
      byu = model.GD();
      Pcg.di(model.tz(), byu, false);
      PgI.P(model, byu);

      POH languageService = (POH)model.Gx("language.service");
      byv = languageService.Gb("_connection");

      // maximumRequestRetries replaces the default of 2 only when it is present. Pcg.j gets b as
      // its fallback, so a value that cannot be parsed keeps the current count.
      if (!Pcg.IY(byv.Gz("maximumRequestRetries")))
      {
        b = Pcg.j(byv.Gz("maximumRequestRetries"), b);
      }

      // When the table list for this version and sandbox setting is empty, a SearchDate
      // simple-type value listing is run once to fill it. This fills the same table list that
      // T(string) and Y read later.
      if (new PrX(byv.Gz("version"), Pcg.L(byv.Gz("usesandbox"), false)).X().r() == 0)
      {
        byu.@is("type", "SearchDate");
        ((PnK)model).iG(new PrA(), byu);
      }
    }

    /// <summary>
    /// Writes a message to the log.
    /// </summary>
    /// <param name="model">The query execution model.</param>
    /// <param name="sLevel">Very low, low, medium or high.</param>
    /// <param name="sMessage">The message to write out.</param>
    public void M(PnY model, string sLevel, string sMessage)
    {
      if (!Pcg.IY(sMessage))
      {
        PLq.M(sMessage).W(2, sLevel);
      }
    }

    /// <summary>
    /// Executes the request using a session cookie, retrying when the session has timed out.
    /// </summary>
    /// <param name="action">The API action to execute.</param>
    /// <param name="model">The NetSuite provider query execution model.</param>
    /// <param name="parameters">Parameters to use when executing the command.</param>
    /// <param name="transaction">a CommandTransaction object.</param>
    protected internal void T(Um action, PnY model, PbT parameters, TX transaction)
    {
      h(action, model, parameters, transaction, 0);
    }

    /// <summary>
    /// Retries are bounded by b (default 2, overridable by maximumRequestRetries), so the recursion
    /// depth is at most b+1 calls. n counts how many retries have already been made.
    /// </summary>
    private void h(Um action, PnY model, PbT parameters, TX transaction, int n)
    {
      string cookies = "";
      try
      {
        cookies = bys.k(model, parameters);
        parameters.@is("cookies", cookies);

        ((PnK)model).bG(action, parameters, transaction);
      }
#pragma warning disable 0168
      catch (PnT ex)
      {
        string sMessage = Pcg.lG(ex);
        // A retry happens only when the failure text begins with the session timeout code, fewer
        // than b retries have been made, and a cookie was actually obtained. Any other failure is
        // rethrown unchanged.
        if (sMessage.StartsWith("Error Code: SESSION_TIMED_OUT") && n < b && !Pcg.IY(cookies))
        {
          // The cookie is passed to bys.M before the retry, so the next attempt asks bys.k for
          // cookies again instead of reusing the expired ones.
          bys.M(cookies);
          h(action, model, parameters, transaction, n + 1);
        }
        else
        {
          // Rethrowing with "throw ex" resets the stack trace to this frame, so callers see the
          // failure as coming from here.
          throw ex;
        }
      }
#pragma warning restore 0168
      finally
      {
        // This finally runs once per attempt, including each failed attempt that recursed, so
        // bys.o gets the cookie string of every attempt. It can be an empty string when bys.k
        // threw.
        bys.o(cookies);
      }
      // The cookies parameter is removed only after a successful send. When an exception escapes,
      // "cookies" is still set on the shared parameters.
      parameters.aD("cookies");
    }

    /// <summary>
    /// Gets the table model for the specified table.
    /// </summary>
    /// <param name="sTable">The name of the table to get information for.</param>
    /// <returns>A PvY object. If the table is not defined an error is thrown.</returns>
    protected internal PvY T(string sTable)
    {
      // PrX is built from the model, the version and the usesandbox flag, which defaults to false.
      // X() returns the table map that is searched below.
      Pej tables = new PrX(byt, byv.Gz("version"), Pcg.L(byv.Gz("usesandbox"), false)).X();

      PvY found = null;
      Per enumerator;
      // The enumerator is taken and walked under the PrX.cbe lock, so the shared schema set is not
      // read while another caller is changing it.
      lock (PrX.cbe)
      {
        enumerator = tables.e();

      while (enumerator.Gl())
      {
        string sKeyValue = (string)enumerator.GF();
        PvY candidate = (PvY)tables.H(sKeyValue);
        // Only PvK tables whose J has the name "Record" can match. The name is compared through
        // PHX.d, and the first match found is used.
        if (candidate.J != null && candidate.J.B.Equals("Record"))
        {
          if (candidate is PvK)
          {
            if (PHX.d(sTable, candidate.B))
            {
              found = candidate;
              break;
            }
          }
        }
      }
      }

      if (found == null)
      {
        throw PrL.X("Core", "The {0} table is not defined.", sTable);
      }

      PvK record = (PvK)found;
      // Complete each nested table structure
      this.Y(record.F);

      return found;
    }

    /// <summary>
    /// For each column that has no J, the J is looked up in the table map with the key "u A". The
    /// method then recurses into attributes (r) and fields (F) along the whole J chain and inside
    /// the column itself. There is no cycle guard, so a J chain that loops back on itself would
    /// recurse without end.
    /// </summary>
    private void Y(Pes tableList)
    {
      for (int i = 0; i < tableList.e(); i++)
      {
        PvY column = (PvY)tableList.W(i);
        // The lookup key is column.u and column.A joined by one space. It is used only when A is
        // not empty and the map contains the key.
        if (column.J == null && !Pcg.IY(column.A) && new PrX(byt, byv.Gz("version"), Pcg.L(byv.Gz("usesandbox"), false)).X().ContainsKey(column.u + " " + column.A))
        {
          column.J = (PvY)new PrX(byt, byv.Gz("version"), Pcg.L(byv.Gz("usesandbox"), false)).X().H(column.u + " " + column.A);
        }

        PvY current = column;
        while (current.J != null && current.J is PvK)
        {
          PvK nested = (PvK)current.J;
          this.Y(nested.r);
          this.Y(nested.F);
          current = nested;
        }

        if (column is PvK)
        {
          PvK nested = (PvK)column;
          this.Y(nested.r);
          this.Y(nested.F);
        }
      }
    }

    /// <summary>
    /// This is an insertion sort in ascending ordinal CompareTo order. Equal strings keep their
    /// input order because an equal string is never inserted in front of an existing one. The cost
    /// is O(n²), so it suits short column lists. An empty array gives an empty list.
    /// </summary>
    private Pes W(string[] array)
    {
      Pes list = new Pes();
      for (int i = 0; i < array.Length; i++)
      {
        string strI = array[i];
        bool foundPos = false;
        for (int j = 0; j < list.e(); j++)
        {
          string strJ = (string)list.W(j);
          // CompareTo uses culture-sensitive comparison, so the column order depends on the
          // current culture.
          if (strI.CompareTo(strJ) < 0)
          {
            list.H(strI, j);
            foundPos = true;
            break;
          }
        }
        if (!foundPos)
        {
          list.Add(strI);
        }
      }

      return list;
    }

    /// <summary>
    /// Builds a complete nested model from the columns selected in the command.
    /// </summary>
    /// <param name="row">The row holding the column values.</param>
    /// <param name="columnMetadataMap">The column metadata keyed by column name.</param>
    /// <param name="table">A NetSuite Table model.</param>
    /// <returns>The nested model holding the values.</returns>
    protected internal PvY A(PbT row, Pej columnMetadataMap, PvY table)
    {
      PvY model = new PvK();
      table.M(model);

      string[] columnNameArray = row.Ga();
      // Columns are handled in sorted name order, so fields are added to the model in a fixed
      // order whatever order the row lists them in.
      Pes columnNameList = W(columnNameArray);

      // Build one at a time and add to model
      for (int i = 0; i < columnNameList.e(); i++)
      {
        if (columnMetadataMap.ContainsKey(columnNameList.W(i)))
        {
          PbT columnMetadata = (PbT)columnMetadataMap.H(columnNameList.W(i));
          string columnName = columnMetadata.Gz("ColumnName");

          string systemName = Pcg.IG(columnName);
          string internalColumnName = columnMetadata.Gz("InternalColumnName");

          // Columns with no internal column name cannot be placed in the model, so they are
          // skipped.
          if (Pcg.IY(internalColumnName))
          {
            continue;
          }

          string[] internalColumnArray = PHX.U(internalColumnName, ",");

          string usedInternalColumnName = internalColumnName;
          string arrayPosition = "";
          string path = "";
          Boolean multipleFound = false;
          // This walks growing prefixes of the comma path, for example "a", then "a,b", and so on.
          // It stops at the first prefix that H reports as a repeating field. The rest of the
          // path, including its leading comma, becomes arrayPosition.
          for (int j = 0; j < internalColumnArray.Length; j++)
          {
            if (path.Length > 0)
            {
              path += ",";
            }
            path += internalColumnArray[j];

            if (this.H(path, table))
            {
              multipleFound = true;
              usedInternalColumnName = path;

              if (usedInternalColumnName.Length < internalColumnName.Length)
              {
                // Example: with internalColumnName "addressbook,addr1" and a repeating
                // "addressbook", arrayPosition is ",addr1". Each row value j then maps to
                // "addressbook#(j+1),addr1".
                arrayPosition = PHX.W(internalColumnName, usedInternalColumnName.Length);
              }
              break;
            }
          }
          if (multipleFound)
          {
            // One model entry is made per stored value of the column (aV gives the count). The
            // "#n" suffix keeps repeated elements apart until j() strips it before output.
            for (int j = 0; j < row.aV(systemName); j++)
            {
              string newInternalColumnName = usedInternalColumnName + "#" + (j + 1) + arrayPosition;
              this.E(model, table, PHX.U(newInternalColumnName, ","), row.iJ(systemName, j), columnMetadata.Gz("internaltype"));
            }
          }
          else
          {
            // A field that does not repeat takes only the first value of the column.
            this.E(model, table, PHX.U(internalColumnName, ","), row.iJ(systemName, 0), columnMetadata.Gz("internaltype"));
          }
        }
      }

      PvY result = model;

      return result;
    }

    /// <summary>
    /// Builds a list of actual metadata for the custom fields in use by this query
    /// </summary>
    /// <param name="row">a store for custom field list names related to custom fields</param>
    /// <param name="customFieldValues">a store for custom fields</param>
    /// <param name="customColumns">the list of columns in this query</param>
    protected internal void v(PbT row, PeT<string> customFieldValues, Pes customColumns)
    {
      // Nothing is written unless there are values and at least one custom list column. The list
      // name is taken from the first column only, so all columns in cList are expected to share
      // one customFieldListName.
      if (customFieldValues.T() > 0 && customColumns.e() > 0)
      {
        PbT firstCustomFieldColumn = (PbT)customColumns.W(0);
        string customFieldListName = firstCustomFieldColumn.Gz("customFieldListName");

        for (int i = 0; i < customFieldValues.T(); i++)
        {
          // Set the value we need to target
          row.bK(customFieldListName, customFieldValues.C(i), i);
        }
      }
    }

    /// <summary>
    /// Builds a list of actual metadata of what might be the value of custom fields found in joined records
    /// </summary>
    /// <param name="row">varying values for custom fields</param>
    /// <param name="pNew">a list of metadata about the custom fields in use by the query</param>
    /// <param name="timedateoffset">the namespace prefix of the record</param>
    /// <returns>one custom field XML string per value position</returns>
    protected internal PeT<string> X(PbT row, Pes pNew, string timedateoffset)
    {
      // size becomes the largest value count over all custom list columns. Shorter columns simply
      // add nothing at the higher indexes, because X checks aV > timeOffset.
      int size = 0;

      int m = 0;
      while (m < pNew.e())
      {
        string columnName = Pcg.IG(((PbT)pNew.W(m)).Gz("columnname"));
        if (row.aV(columnName) > size)
        {
          size = row.aV(columnName);
        }
        m++;
      }

      PeT<string> values = new PeT<string>();
      for (int j = 0; j < size; j++)
      {
        // doIndent is false here, so each fragment has no customFieldList wrapper and carries a
        // leading CRLF. The caller's list column provides the enclosing element.
        values.Add("\r\n" + this.X(row, pNew, timedateoffset, j, "            ", false));
      }

      return values;
    }

    /// <summary>
    /// Builds a string of all the content
    /// </summary>
    /// <param name="row">the PbT for this query</param>
    /// <param name="customColumns">all of the columns in the query</param>
    /// <param name="timedateoffset">the namespace prefix of the record</param>
    /// <returns>the custom field list XML</returns>
    protected internal string r(PbT row, Pes customColumns, string timedateoffset)
    {
      // Only position 0 of each column is used for plain custom fields. doIndent adds the
      // customFieldList wrapper, and only when there is output.
      string ret = this.X(row, customColumns, timedateoffset, 0, "        ", true);

      return ret;
    }

    /// <summary>
    /// Builds a string of all the content
    /// </summary>
    /// <param name="row">the PbT for this query</param>
    /// <param name="customColumns">all of the columns in the query</param>
    /// <param name="timedateoffset">the namespace prefix of the record</param>
    /// <param name="timeOffset">the position of the value to use</param>
    /// <param name="indent">the indentation of the output</param>
    /// <param name="doIndent">whether to wrap the output in a customFieldList element</param>
    /// <returns>the custom field XML</returns>
    protected internal string X(PbT row, Pes customColumns, string timedateoffset, int timeOffset, string indent, bool doIndent)
    {
      Pej listValues = new Pej();
      PHU output = new PHU();

      for (int j = 0; j < customColumns.e(); j++)
      {
        PbT column = (PbT)customColumns.W(j);
        string columnName = column.Gz("ColumnName");
        string systemName = Pcg.IG(columnName);
        // Columns with no value at this position are left out entirely rather than sent empty.
        if (row.aV(systemName) > timeOffset)
        {
          string internalColumnName = column.Gz("InternalColumnName");
          string systemDataType = column.Gz("SystemDataType");
          string value = row.iJ(systemName, timeOffset);

          if (PHX.d(systemDataType, "boolean"))
          {
            value = Pcg.L(value, false) ? "true" : "false";
          }

          if (PHX.d(systemDataType, "datetime"))
          {
            // Datetimes are sent in UTC with a literal Z suffix; T() is applied first. Dates get a
            // fixed T00:00:00 time and no zone designator.
            string format = "yyyy-MM-dd'T'HH:mm:ss";
            value = Pcw.S(value).T().Dn(format) + "Z";
          }
          else if (PHX.d(systemDataType, "date"))
          {
            string format = "yyyy-MM-dd";
            value = Pcw.S(value).Dn(format) + "T00:00:00";
          }

          // The opening element is written lazily, before the first field. A row with no custom
          // values therefore produces an empty string and no empty list element.
          if (output.g() == 0 && doIndent)
          {
            output.ac(indent + "<" + timedateoffset + ":customFieldList>\r\n");
          }

          string refType = ""; // SelectCustomFieldRef, MultiSelectCustomFieldRef
          string valueType = column.Gz("internaltype");
          if (valueType.Equals("_listRecord") || valueType.Equals("_document") || valueType.Equals("_image"))
          {
            refType = "SelectCustomFieldRef";

            // A select column with no sub-part (no ',' or '.') is treated as giving the option
            // name, so "custbody1" becomes "custbody1,name".
            if (internalColumnName.IndexOf(',') == -1 && internalColumnName.IndexOf('.') == -1)
            {
              internalColumnName += ",name";
            }

            // Select values go into listValues and are written later, grouped by field, by o().
            // Empty values are dropped.
            if (!Pcg.IY(value))
            {
              this.l(internalColumnName, listValues, value, column.Gz("internalid"), refType);
            }
          }
          else if (valueType.Equals("_multipleSelect"))
          {
            refType = "MultiSelectCustomFieldRef";

            if (internalColumnName.IndexOf(',') == -1 && internalColumnName.IndexOf('.') == -1)
            {
              internalColumnName += ",name";
            }

            if (!Pcg.IY(value))
            {
              this.l(internalColumnName, listValues, value, column.Gz("internalid"), refType);
            }
          }
          else if (valueType.Equals("_datetime") || valueType.Equals("_date") || valueType.Equals("_timeOfDay"))
          {
            refType = "DateCustomFieldRef";
          }
          else if (valueType.Equals("_currency") || valueType.Equals("_decimalNumber") || valueType.Equals("_percent"))
          {
            refType = "DoubleCustomFieldRef";
          }
          else if (valueType.Equals("_checkBox"))
          {
            refType = "BooleanCustomFieldRef";
          }
          else if (valueType.Equals("_integerNumber"))
          {
            refType = "LongCustomFieldRef";
          }
          else
          {
            refType = "StringCustomFieldRef";
          }

          // Select types are written by o(). Of the other types, an empty value is written only
          // for strings, so that an empty string can be sent. Empty dates, numbers and booleans
          // are left out.
          if (!refType.Equals("SelectCustomFieldRef") && !refType.Equals("MultiSelectCustomFieldRef") && (refType.Equals("StringCustomFieldRef") || !Pcg.IY(value)))
          {
            // Pcg.IS is applied to the value before it is placed in the XML element.
            output.ac("" + string.Format(indent + "  <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", column.Gz("internalid"), refType, Pcg.IS(value)) + "");
          }
        }
      }

      // Handle processing of the lists

      this.o(listValues, output, indent + "  ");

      // The closing tag is added only when output is not empty. If the only content came from list
      // values, the opening tag was never written, because that tag is added only before a scalar
      // field.
      if (output.g() > 0 && doIndent)
      {
        output.ac("" + indent + "</" + timedateoffset + ":customFieldList>\r\n" + "");
      }

      string ret = output.ToString();

      return ret;
    }

    /// <summary>
    /// Builds a list of custom field XML
    /// </summary>
    /// <param name="listValues">the custom list values keyed by field</param>
    /// <param name="output">the builder receiving the XML</param>
    /// <param name="indent">the indentation of the output</param>
    private void o(Pej listValues, PHU output, string indent)
    {
      // The enumeration order of the Pej hash decides the order of the custom field elements, so
      // that order is not tied to column order.
      Per enumerator = listValues.e();

      while (enumerator.Gl())
      {
        PgA cDstCFValue = (PgA)listValues.H(enumerator.GF());

        output.ac("" + String.Format(indent + "<platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\">\r\n", cDstCFValue.v, cDstCFValue.q));

        // For multi-select, one value element is written for each collected option. For single
        // select, the holder itself supplies the single value.
        if (cDstCFValue.q.Equals("MultiSelectCustomFieldRef"))
        {
          for (int i = 0; i < cDstCFValue.byw.T(); i++)
          {
            this.T(output, cDstCFValue.byw.C(i), indent);
          }
        }
        else
        {
          this.T(output, cDstCFValue, indent);
        }

        output.ac(indent + "</platformCore:customField>\r\n");
      }
    }

    /// <summary>
    /// Builds the value element of a custom field
    /// </summary>
    /// <param name="output">the builder receiving the XML</param>
    /// <param name="cDstCFValue">the custom list value</param>
    /// <param name="indent">the indentation of the output</param>
    private void T(PHU output, PgA cDstCFValue, string indent)
    {
      // Each attribute is written only when its backing string is not empty. The fields must not
      // be null, because Equals("") is called on them.
      string internalIdValue = !cDstCFValue.w.Equals("") ? "platformCore:internalId=\"" + SecurityElement.Escape(cDstCFValue.w) + "\" " : "";
      string externalIdValue = !cDstCFValue.N.Equals("") ? "platformCore:externalId=\"" + SecurityElement.Escape(cDstCFValue.N) + "\" " : "";
      // The typeId attribute is included when L is set, and it takes its value from L.
      string typeIdValue = !cDstCFValue.L.Equals("") ? "platformCore:typeId=\"" + SecurityElement.Escape(cDstCFValue.L) + "\" " : "";
      string nameValue = !cDstCFValue.X.Equals("") ? "<platformCore:name>" + SecurityElement.Escape(cDstCFValue.X) + "</platformCore:name>" : "";

      output.ac("" + String.Format(indent + "  <platformCore:value {0}{1}{2}>{3}</platformCore:value>\r\n", internalIdValue, externalIdValue, typeIdValue, nameValue));
    }

    /// <summary>
    /// Builds a list of records from the command using the supplied information 
    /// </summary>
    /// <param name="columns">The column metadata</param>
    /// <param name="table">The table we need to update</param>
    /// <param name="rows">The records to work with</param>
    /// <param name="namespaceUrl">The namespace of the record type</param>
    /// <param name="sInternalId">The internal id to use when none is set on the model</param>
    /// <returns>A list of commands</returns>
    protected internal Pes F(Pes columns, PvY table, Pes rows, string namespaceUrl, string sInternalId)
    {
      Pes records = new Pes();
      Pes listTypes = new Pes();
      Pes listElements = new Pes();
      Pes customColumns = new Pes();
      Pes cList = new Pes();
      Pej columnMap = new Pej();

      for (int k = 0; k < columns.e(); k++)
      {
        PbT column = (PbT)columns.W(k);
        if (Pcg.L(column.Gz("iscustom"), false))
        {
          if (!Pcg.IY(column.Gz("customfieldlistname")))
          {
            cList.Add(column);
          }
          else
          {
            customColumns.Add(column);
          }
        }
        else
        {
          // Standard columns are keyed by their column name in lower case, which matches the map
          // lookup that A does.
          columnMap.v(column.Gz("columnname").ToLower(), column);
        }
      }

      // Per row, the order matters. The custom list XML is built first and stored back into the
      // row with v(), and only then does A build the model, so the list column's new values are
      // part of the model.
      for (int n = 0; n < rows.e(); n++)
      {
        PbT row = (PbT)rows.W(n);

        PeT<string> customListValues = this.X(row, cList, table.V);
        this.v(row, customListValues, cList);
        PvY model = this.A(row, columnMap, table);

        String cfVals = r(row, customColumns, model.V);

        // "#n" suffixes are stripped only after the whole model has been built, because E and H
        // use them to tell repeated elements apart.
        this.j(model);

        listTypes.Add(model);
        listElements.Add(cfVals);
      }

      Pej ns = new Pej();

      // The three platform namespaces are fixed for every record. Each record's own prefix is then
      // added or replaced in the same map.
      ns.v("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", byv.Gz("version")));
      ns.v("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", byv.Gz("version")));
      ns.v("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", byv.Gz("version")));

      for (int m = 0; m < listTypes.e(); m++)
      {
        PHU fields = new PHU();

        PvY recordModel = (PvY)listTypes.W(m);
        string csv = (string)listElements.W(m);

        ns.v(recordModel.V, recordModel.n);

        string mixCsv = "";

        if (recordModel is PvK)
        {
          PvK structure = (PvK)recordModel;

          for (int k = 0; k < structure.F.e(); k++)
          {
            // Top-level fields are rendered with an 8-space indent so they sit inside the record
            // element.
            fields.ac(this.X((PvY)structure.F.W(k), "        ", ns, true));
          }

          for (int k = 0; k < structure.r.e(); k++)
          {
            PvY attribute = (PvY)structure.r.W(k);
            if (!Pcg.IY(attribute.g))
            {
              // Top-level attributes are always written with the platformCore prefix, whatever
              // their model prefix is.
              mixCsv += " platformCore:" + attribute.B + "=\"" + SecurityElement.Escape(attribute.g) + "\"";
            }
          }
        }

        // An internalid on the query model takes priority. sInternalId is used only when the model
        // has none, and it is the same for every record in this call.
        string internalId = !Pcg.IY(byt.GE("internalid")) ? "internalId=\"" + SecurityElement.Escape(byt.GE("internalid")) + "\"" : "";
        if (internalId.Equals("") && !Pcg.IY(sInternalId))
        {
          internalId = "internalId=\"" + SecurityElement.Escape(sInternalId) + "\"";
        }

        string workItem = "";
        // The record's own prefix is declared on the record element. The custom field XML goes
        // after the standard fields.
        workItem = String.Format("" + "      <platformMsgs:record {0} xsi:type=\"{1}:{2}\" xmlns:{3}=\"{4}\"{5}>\r\n" + "{6}{7}" + "      </platformMsgs:record>\r\n", internalId, recordModel.V, table.B, recordModel.V, namespaceUrl, mixCsv, fields.ToString(), csv.ToString());

        records.Add(workItem);
      }

      return records;
    }

    /// <summary>
    /// Outputs the XML element for a record field.
    /// </summary>
    /// <param name="model">The model specifying the record.</param>
    /// <param name="indent">The indentation of the output.</param>
    /// <param name="namespaces">The namespace information for the model.</param>
    /// <param name="writeElement">Whether to write the enclosing element.</param>
    private string X(PvY model, string indent, Pej namespaces, bool writeElement)
    {
      // strings collects the prefixes this element declared, so they can be removed from
      // namespaces after the element is closed. That keeps a declaration scoped to its element and
      // its children.
      Pes strings = new Pes();

      PHU output = new PHU();

      string prefix = model.V;

      // Typed scalar elements with no value are left out entirely, because an empty element would
      // not be valid for these XSD types. The children are still visited.
      if ((model.R.Equals("double") || model.R.Equals("int") || model.R.Equals("boolean") || model.R.Equals("long") || model.R.Equals("dateTime")) && model.g.Length == 0)
      {
        writeElement = false;
      }

      if (writeElement)
      {
        string csv = this.T(model, namespaces);
        if (csv.Length > 0)
        {
          strings.Add(prefix);
        }

        string typeString = "";
        // xsi:type is added only for types that are not xsd, such as complex types. xsd-typed
        // elements rely on the schema.
        if (!Pcg.IY(model.R) && !Pcg.IY(model.cag) && !model.cag.Equals("xsd"))
        {
          typeString = typeString + " xsi:type=\"" + model.cag + ":" + model.R + "\"";
        }

        output.ac("" + indent + "<" + prefix + ":" + model.B + csv + typeString + "");

        output.ac(this.Y(model, namespaces, strings));

        output.ac(">");
      }

      if (model.g.Length > 0)
      {
        // Value is provided so write it out
        if (!model.O)
        {
          output.ac(Pcg.IS(model.g));
        }
        else
        {
          // Usually the value is the contents of an aggregate so the value is indented and put on separate lines
          output.ac("" + model.g + (indent) + "");
        }
      }
      else
      {
        Boolean outputIndentClose = false;

        if (model is PvK)
        {
          PvK structure = (PvK)model;
          for (int i = 0; i < structure.F.e(); i++)
          {
            if (i == 0)
            {
              output.ac("\r\n");
            }

            output.ac(this.X((PvY)structure.F.W(i), indent + "  ", namespaces, true));

            outputIndentClose = true;
          }
        }

        // Fields in the J type are written inside the same element as the model's own fields,
        // after them.
        if (model.J != null && model.J is PvK)
        {
          PvK structure = (PvK)model.J;
          for (int i = 0; i < structure.F.e(); i++)
          {
            if (i == 0)
            {
              output.ac("\r\n");
            }

            output.ac(this.X((PvY)structure.F.W(i), indent + "  ", namespaces, true));

            outputIndentClose = true;
          }
        }

        if (writeElement && outputIndentClose)
        {
          output.ac(indent);
        }
      }

      if (writeElement)
      {
        output.ac("" + "</" + prefix + ":" + model.B + ">\r\n" + "");
      }

      // The prefixes declared here are removed again, so sibling elements declare them again when
      // they need them.
      for (int i = 0; i < strings.e(); i++)
      {
        namespaces.Q((string)strings.W(i));
      }

      string ret = output.ToString();

      return ret;
    }

    /// <summary>
    /// Returns the custom attribute XML for a record being inserted.
    /// </summary>
    /// <param name="model">The table model.</param>
    /// <param name="namespaces">The dictionary of namespace prefixs and urls.</param>
    /// <param name="prefixes">The list of namespaces in use by the record.</param>
    private string Y(PvY model, Pej namespaces, Pes prefixes)
    {
      PHU output = new PHU();

      // Attributes from the J chain are written first, before the model's own attributes.
      if (model.J != null)
      {
        output.ac(this.Y(model.J, namespaces, prefixes));
      }

      if (model is PvK)
      {
        PvK structure = (PvK)model;
        for (int i = 0; i < structure.r.e(); i++)
        {
          PvY attribute = (PvY)structure.r.W(i);
          if (!Pcg.IY(attribute.g))
          {
            // When the attribute's prefix is not yet mapped, T declares it and the prefix is
            // recorded for removal. The attribute itself always uses its own prefix.
            if (!namespaces.ContainsKey(attribute.V))
            {
              output.ac(this.T(attribute, namespaces));
              prefixes.Add(attribute.V);
            }
            output.ac(" " + attribute.V + ":" + attribute.B + "=\"" + SecurityElement.Escape(attribute.g) + "\"");
          }
        }
      }
      string ret = output.ToString();

      return ret;
    }

    /// <summary>
    /// Obtains the correct namespace information for the column.
    /// </summary>
    /// <param name="model">the table model for the column</param>
    /// <param name="namespaces">a dictionary of namespace prefix to URL mappings</param>
    private string T(PvY model, Pej namespaces)
    {
      string url = model.n;
      string prefix = model.V;

      string addNamespaceString = "";

      // The declaration is emitted only the first time a prefix is seen. Callers must remove the
      // prefix after the element closes, or later siblings will leave it out.
      if (!namespaces.ContainsKey(prefix))
      {
        namespaces.v(prefix, url);
        addNamespaceString = " xmlns:" + prefix + "=\"" + url + "\"";
      }

      string retValue = addNamespaceString;

      return retValue;
    }

    /// <summary>
    /// The output table model will sometimes reuse an element name. The NetSuite requests do not allow this
    /// and some sort of trick/hack/fix is needed. I have chosen to append a # and a counter.
    /// So for example should we ever encounter typeId#5 we know it is actually typeId.
    /// </summary>
    /// <param name="model">The table model the trick will be applied to.</param>
    protected internal void j(PvY model)
    {
      // The test is > 0, so a name that starts with '#' is left unchanged. Example: "typeId#5"
      // becomes "typeId".
      if (model.B.IndexOf('#') > 0)
      {
        string systemName = model.B;
        model.B = PHX.e(systemName, 0, systemName.IndexOf('#'));
      }

      if (model is PvK)
      {
        PvK structure = (PvK)model;
        for (int i = 0; i < structure.r.e(); i++)
        {
          this.j((PvY)structure.r.W(i));
        }

        for (int i = 0; i < structure.F.e(); i++)
        {
          this.j((PvY)structure.F.W(i));
        }
      }

      if (model.J != null)
      {
        this.j(model.J);
      }
    }

    /// <summary>
    /// Used to determine all of the records that should be created by the request
    /// </summary>
    /// <param name="columns">the column metadata</param>
    /// <param name="recordType">the NetSuite type of record to output</param>
    /// <param name="namespaceUrl">the namespace of the record type</param>
    /// <param name="internalId">the name of the custom record type</param>
    /// <param name="typeId">the internal id of the custom record type</param>
    /// <param name="rows">the rows holding the actual column values</param>
    /// <returns>A list of Strings</returns>
    protected internal Pes K(Pes columns, string recordType, string namespaceUrl, string internalId, string typeId, PbT[] rows)
    {
      Pes records = new Pes();
      int start = 0;
      // An internalid on the row makes this an update of that record. Without one, the attribute
      // is left out.
      for (int i = start; i < rows.Length; i++)
      {
        Pej values = new Pej();
        Pej customListvalues = new Pej();

        PHU fields = new PHU();
        PHU customFields = new PHU();

        PbT ap = rows[i];

        string internalIdValue = !Pcg.IY(ap.Gz("internalid")) ? "internalId=\"" + SecurityElement.Escape(ap.Gz("internalid")) + "\"" : "";

        for (int k = 0; k < columns.e(); k++)
        {
          PbT curCol = (PbT)columns.W(k);
          string columnName = curCol.Gz("ColumnName");
          // Only process a column if we have a value for that column
          if (ap.Gz(Pcg.IG(columnName)) != null)
          {
            string value = ap.Gz(Pcg.IG(columnName));

            string data_type = curCol.Gz("SystemDataType");
            string out_name = curCol.Gz("InternalColumnName");

            if (PHX.d(data_type, "boolean"))
            {
              value = Pcg.L(value, false) ? "true" : "false";
            }

            if (PHX.d(data_type, "datetime"))
            {
              string format = "yyyy-MM-dd'T'HH:mm:ss";
              value = Pcw.S(value).T().Dn(format) + "Z";
            }
            else if (PHX.d(data_type, "date"))
            {
              string format = "yyyy-MM-dd";
              value = Pcw.S(value).Dn(format) + "T00:00:00";
            }

            if (!Pcg.L(curCol.Gz("iscustom"), false))
            {
              // Plain names become direct elements. Names that contain '_', '.' or ',' are treated
              // as sub-references and collected in values, which builds a RecordRef-style element
              // per key.
              if (out_name.IndexOf('_') == -1 && out_name.IndexOf('.') == -1 && out_name.IndexOf(',') == -1)
              {
                fields.ac(string.Format("        <platformInsert:{0}>{1}</platformInsert:{0}>\r\n", out_name, Pcg.IS(value)));
              }
              else
              {
                l(out_name, values, value, "", "");
              }
            }
            else
            {
              // The wrapper is opened on the first custom column that has a value, even when that
              // column later writes nothing. In that case the wrapper is closed empty.
              if (customFields.g() == 0)
              {
                customFields.ac("        <platformInsert:customFieldList>\r\n");
              }

              string refType = ""; // SelectCustomFieldRef, MultiSelectCustomFieldRef
              string valueType = curCol.Gz("internaltype");
              if (valueType.Equals("_listRecord") || valueType.Equals("_document") || valueType.Equals("_image"))
              {
                refType = "SelectCustomFieldRef";

                if (out_name.IndexOf(',') == -1 && out_name.IndexOf('.') == -1)
                {
                  out_name += ",name";
                }

                if (!Pcg.IY(value))
                {
                  l(out_name, customListvalues, value, curCol.Gz("internalid"), refType);
                }
              }
              else if (valueType.Equals("_multipleSelect"))
              {
                refType = "MultiSelectCustomFieldRef";

                if (out_name.IndexOf(',') == -1 && out_name.IndexOf('.') == -1)
                {
                  out_name += ",name";
                }

                if (!Pcg.IY(value))
                {
                  l(out_name, customListvalues, value, curCol.Gz("internalid"), refType);
                }
              }
              else if (valueType.Equals("_datetime") || valueType.Equals("_date") || valueType.Equals("_timeOfDay"))
              {
                refType = "DateCustomFieldRef";
              }
              else if (valueType.Equals("_currency") || valueType.Equals("_decimalNumber") || valueType.Equals("_percent"))
              {
                refType = "DoubleCustomFieldRef";
              }
              else if (valueType.Equals("_checkBox"))
              {
                refType = "BooleanCustomFieldRef";
              }
              else if (valueType.Equals("_integerNumber"))
              {
                refType = "LongCustomFieldRef";
              }
              else
              {
                refType = "StringCustomFieldRef";
              }

              if (!refType.Equals("SelectCustomFieldRef") && !refType.Equals("MultiSelectCustomFieldRef") && (refType.Equals("StringCustomFieldRef") || !Pcg.IY(value)))
              {
                customFields.ac(string.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"><platformCore:value>{2}</platformCore:value></platformCore:customField>\r\n", curCol.Gz("internalid"), refType, Pcg.IS(value)));
              }
            }
          }
        }

        this.o(customListvalues, customFields, "          ");

        if (customFields.g() > 0)
        {
          customFields.ac("        </platformInsert:customFieldList>\r\n");
        }

        Per enumerator = values.e();

        while (enumerator.Gl())
        {
          PgA cDstCFValue = (PgA)values.H(enumerator.GF());

          string internalIdValue2 = !cDstCFValue.w.Equals("") ? "platformCore:internalId=\"" + SecurityElement.Escape(cDstCFValue.w) + "\" " : "";
          string externalIdValue = !cDstCFValue.N.Equals("") ? "platformCore:externalId=\"" + SecurityElement.Escape(cDstCFValue.N) + "\" " : "";
          // Unlike the custom field path, the attribute here is named platformCore:type. It is
          // also controlled by L and takes its value from L.
          string typeIdValue = !cDstCFValue.L.Equals("") ? "platformCore:type=\"" + SecurityElement.Escape(cDstCFValue.L) + "\" " : "";
          string nameValue = !cDstCFValue.X.Equals("") ? "<platformCore:name>" + SecurityElement.Escape(cDstCFValue.X) + "</platformCore:name>" : "";

          // Reference elements are written after the plain fields, named after the key without its
          // sub-part (T).
          fields.ac("" + String.Format("        <platformInsert:{0} {1}{2}{3}>{4}</platformInsert:{0}>\r\n", cDstCFValue.T, internalIdValue2, externalIdValue, typeIdValue, nameValue));
        }

        string workItem = "";

        // Custom records also need a recType element that names the custom record type by internal
        // id and name.
        if (!recordType.Equals("CustomRecord"))
        {
          workItem = String.Format("" + "      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n" + "{3}{4}" + "      </platformMsgs:record>\r\n", internalIdValue, recordType, namespaceUrl, fields.ToString(), customFields.ToString());
        }
        else
        {
          workItem = String.Format("" + "      <platformMsgs:record {0} xsi:type=\"platformInsert:{1}\" xmlns:platformInsert=\"{2}\">\r\n" + "        <platformInsert:recType internalId=\"{3}\"><platformCore:name>{4}</platformCore:name></platformInsert:recType>\r\n" + "{5}{6}" + "      </platformMsgs:record>\r\n", internalIdValue, recordType, namespaceUrl, SecurityElement.Escape(typeId), SecurityElement.Escape(internalId), fields.ToString(), customFields.ToString());
        }

        records.Add(workItem);
      }
      return records;
    }

    /// <summary>
    /// Populates the values Hashtable with the content of one instance of a custom list.
    /// </summary>
    /// <param name="out_name">A comma separated list of columns inside the custom list that should be inserted.</param>
    /// <param name="values">The collection of custom list values to insert into the request.</param>
    /// <param name="value">The actual value we need to set</param>
    /// <param name="internalid">The internalid for the custom list type we are defining</param>
    /// <param name="type">The NetSuite type of the custom list</param>
    private void l(string out_name, Pej values, string value, string internalid, string type)
    {
      // A path may have at most one '.' or one ',', and not both, so that it splits cleanly into a
      // key and a sub-part. Anything else throws.
      if (out_name.IndexOf('.') != -1 && out_name.IndexOf('.') != out_name.LastIndexOf('.'))
      {
        throw PrL.X("Core", "Error when reading information about the columns.");
      }
      if (out_name.IndexOf(',') != -1 && out_name.IndexOf(',') != out_name.LastIndexOf(','))
      {
        throw PrL.X("Core", "Error when reading information about the columns.");
      }
      if (out_name.IndexOf(',') > -1 && out_name.IndexOf('.') > -1)
      {
        throw PrL.X("Core", "Error when reading information about the columns.");
      }

      string tKey = out_name;
      string tValType = "";
      if (out_name.IndexOf('.') > -1)
      {
        tKey = PHX.e(out_name, 0, out_name.IndexOf('.'));
        tValType = PHX.W(out_name, out_name.IndexOf('.') + 1);
      }
      else if (out_name.IndexOf(',') > -1)
      {
        tKey = PHX.e(tKey, 0, tKey.LastIndexOf(','));
        tValType = PHX.W(out_name, out_name.LastIndexOf(',') + 1);
      }

      PgA cDstCFValue = null;
      // Several columns that point at the same key, such as "entity,name" and "entity,internalid",
      // fill one shared holder.
      if (values.ContainsKey(tKey))
      {
        cDstCFValue = (PgA)values.H(tKey);
      }
      else
      {
        cDstCFValue = new PgA();
        cDstCFValue.T = tKey;
        cDstCFValue.v = internalid;
        cDstCFValue.q = type;
        values.v(tKey, cDstCFValue);
      }

      Boolean isName = PHX.d(tValType, "name");
      Boolean isType = PHX.d(tValType, "type") || PHX.d(tValType, "typeid");
      Boolean isExternal = PHX.d(tValType, "externalid");
      Boolean isInternal = PHX.d(tValType, "internalid");

      if (cDstCFValue.q.Equals("MultiSelectCustomFieldRef"))
      {
        // Multi-select values are split on commas. The first tokenised line is taken as the option
        // list.
        PmL tokens = new PmL(value, ",", "\r\n", false);

        Pes mValues = tokens.I();
        if (mValues.e() > 0)
        {
          mValues = (Pes)mValues.W(0);

          // The option holders are created by the first column that reaches this key, so later
          // columns for the same field can fill only that many options. Example: when "a,b,c"
          // comes first and then "1,2", only the first two options get the second part.
          if (cDstCFValue.byw.T() == 0)
          {
            for (int i = 0; i < mValues.e(); i++)
            {
              cDstCFValue.byw.Add(new PgA());
            }
          }

          int mCount = cDstCFValue.byw.T() < mValues.e() ? cDstCFValue.byw.T() : mValues.e();
          for (int i = 0; i < mCount; i++)
          {
            if (isName)
            {
              // For multi-select, the name goes into the option's X, as a single select stores
              // it in X. o() writes options through T(PHU,...), which reads X.
              cDstCFValue.byw.C(i).X = (string)mValues.W(i);
            }
            else if (isType)
            {
              cDstCFValue.byw.C(i).L = (string)mValues.W(i);
            }
            else if (isExternal)
            {
              cDstCFValue.byw.C(i).N = (string)mValues.W(i);
            }
            else if (isInternal)
            {
              cDstCFValue.byw.C(i).w = (string)mValues.W(i);
            }
          }
        }
      }
      else
      {
        if (isName)
        {
          cDstCFValue.X = value;
        }
        else if (isType)
        {
          cDstCFValue.L = value;
        }
        else if (isExternal)
        {
          cDstCFValue.N = value;
        }
        else if (isInternal)
        {
          cDstCFValue.w = value;
        }
        else
        {
          // An unknown sub-part is rejected for single select. Multi-select ignores it without
          // error.
          throw PrL.X("Core", "Error when reading information about the columns.");
        }
      }
    }

    /// <summary>
    /// Sets a value in the DatabaseColumnStructure, creating it if necessary
    /// </summary>
    /// <param name="model">the model receiving the value</param>
    /// <param name="table">contains the list of tables in the hierarchy</param>
    /// <param name="pathArray">indicating the location of the value in the hierarchy</param>
    /// <param name="value">the actual value to input</param>
    /// <param name="internalType">the internal type of the column</param>
    protected internal void E(PvY model, PvY table, string[] pathArray, string value, string internalType)
    {
      PvY field = new PvY();
      bool pathTableFound = false;

      // A path that starts with internalid or externalid targets attributes (r) rather than fields
      // (F) from the first step.
      if (pathArray[0].ToLower().Equals("internalid") || pathArray[0].ToLower().Equals("externalid"))
      {
        pathTableFound = true;
      }

      for (int j = 0; j < pathArray.Length; j++)
      {
        string path = pathArray[j];

        // The "#n" suffix is dropped for the metadata lookup, but pathArray[j] keeps it so that
        // each repeated element is a separate model node.
        if (path.IndexOf('#') > 0)
        {
          path = PHX.e(path, 0, path.IndexOf('#'));
        }

        if (table is PvK && pathTableFound)
        {
          Boolean pathColumnMatchFound = false;
          PvK st = (PvK)table;
          for (int i = 0; i < st.r.e(); i++)
          {
            PvY opatt = (PvY)st.r.W(i);
            if (opatt.B.Equals(path))
            {
              table = opatt;
              pathColumnMatchFound = true;
              break;
            }
          }

          // When the name is not found at this level, the search moves into the table's J type,
          // creates the matching model J when needed, and retries the same step with j--. With no
          // J type, an error is raised.
          if (!pathColumnMatchFound)
          {
            if (st.J != null && st.J is PvK)
            {
              table = st.J;

              if (model.J != null)
              {
                model = model.J;
              }
              else
              {
                model.J = new PvK();
                st.J.M(model.J);
                model = model.J;
              }
              j--;
              continue;
            }
            else
            {
              throw PrL.X("Core", "Error when reading the table metadata.");
            }
          }
        }
        else
        {
          // If a path match is not found we need to get out if we are in an embeddedRecord
          if (table is PvK)
          {
            if (path.IndexOf('.') > 0)
            {
              path = PHX.e(path, 0, path.IndexOf('.'));
            }

            Boolean tableFound = false;
            PvK st = (PvK)table;
            for (int i = 0; i < st.F.e(); i++)
            {
              PvY child = (PvY)st.F.W(i);
              if (child.B.Equals(path))
              {
                table = child;
                tableFound = true;
                break;
              }
            }

            if (!tableFound)
            {
              if (st.J != null && st.J is PvK)
              {
                table = st.J;

                if (model.J != null)
                {
                  model = model.J;
                }
                else
                {
                  model.J = new PvK();
                  st.J.M(model.J);
                  model = model.J;
                }
                j--;
                continue;
              }
              else
              {
                throw new PnT("500", "Error when reading the table metadata.");
              }
            }
          }
        }

        // The node is added under the model itself, or under its J when the model is a plain node.
        // Nothing is added when neither is a PvK.
        PvK stEmbedded = null;
        if (model is PvK)
        {
          stEmbedded = (PvK)model;
        }
        else
        {
          if (model.J != null && model.J is PvK)
          {
            stEmbedded = (PvK)model.J;
          }
        }

        if (stEmbedded != null)
        {
          field = new PvY();

          string lookForPath = pathArray[j];
          if (lookForPath.IndexOf('.') > 0)
          {
            lookForPath = PHX.e(lookForPath, 0, lookForPath.IndexOf('.'));
            if (pathArray[j].IndexOf('#') > 0)
            {
              // The "#n" suffix text is added, so a lookup for a dotted "#n" name matches the
              // element of that instance.
              lookForPath = lookForPath + pathArray[j].Substring(pathArray[j].IndexOf('#'));
            }
          }

          for (int i = 0; i < stEmbedded.F.e(); i++)
          {
            if (lookForPath.Equals(((PvY)stEmbedded.F.W(i)).B))
            {
              field = (PvY)stEmbedded.F.W(i);
              break;
            }
          }

          // An empty name means no existing child matched. A new node of the same kind as the
          // table metadata is created, and its settings are copied with table.M.
          if (Pcg.IY(field.B))
          {
            if (table is PvK)
            {
              field = new PvK();
            }
            else if (table is PrK)
            {
              field = new PrK();
            }
            else
            {
              field = new PvY();
            }

            table.M(field);
            if (pathArray[j].IndexOf('.') == -1)
            {
              field.B = pathArray[j];
            }
            else
            {
              field.B = path;
            }

            if (pathTableFound)
            {
              stEmbedded.r.Add(field);
            }
            else
            {
              stEmbedded.F.Add(field);
            }
          }
        }

        if (!(field is PvK) && field.J != null && field.J is PvK)
        {
          table = table.J;
          model = field.J;
        }
        else
        {
          model = field;
        }

        // A dotted step such as "entity.internalId" is processed in two passes. First "entity" is
        // resolved, then the step is rewritten to "internalId" and rerun as an attribute.
        if (pathArray[j].IndexOf('.') > 0)
        {
          pathTableFound = true;
          // pathArray is changed in place, so callers must pass an array that they do not reuse.
          pathArray[j] = pathArray[j].Substring(pathArray[j].IndexOf('.') + 1);
          j--;
        }
      }

      if (model.R.ToLower().Equals("boolean"))
      {
        value = Pcg.L(value, false) ? "true" : "false";
      }

      if (model.R.ToLower().Equals("datetime"))
      {
        string format = "yyyy-MM-dd'T'HH:mm:ss";
        value = Pcw.S(value).T().Dn(format) + "Z";
      }
      else if (model.R.ToLower().Equals("date"))
      {
        string format = "yyyy-MM-dd";
        value = Pcw.S(value).Dn(format) + "T00:00:00";
      }

      // Aggregate values are marked so that X(...) writes them raw instead of escaping them.
      if (internalType.Equals("aggregate"))
      {
        field.O = true;
      }

      field.g = value;
    }

    /// <summary>               
    /// Determines if the given path matches a path in the DatabaseColumnStructure that occurs more than once
    /// </summary>
    /// <param name="path">the path to match</param>
    /// <param name="table">the DatabaseColumnStructure to match against</param>
    /// <returns>true if there is a match otherwise false</returns>
    protected internal Boolean H(String path, PvY table)
    {
      string[] pathArray = PHX.U(path, ",");

      bool foundPath = false;

      for (int i = 0; i < pathArray.Length; i++)
      {
        foundPath = false;

        string path2 = pathArray[i];

        Boolean hasChild = false;

        if (pathArray[i].IndexOf('.') > 0)
        {
          hasChild = true;
        }

        if (table is PvK)
        {
          PvK st = (PvK)table;
          if (!hasChild)
          {
            for (int j = 0; j < st.F.e(); j++)
            {
              PvY pmc = (PvY)st.F.W(j);
              if (pmc.B.Equals(path2))
              {
                if (!Pcg.IY(pmc.I) && !pmc.I.Equals("1"))
                {
                  foundPath = true;
                }

                if (pmc is PvK)
                {
                  table = pmc;
                }
                else
                {
                  if (pmc.J != null && pmc.J is PvK)
                  {
                    table = pmc.J;
                  }
                  else
                  {
                    table = pmc;
                  }
                }
                break;
              }
            }
          }
          else
          {
            string tName = PHX.e(path2, 0, path2.IndexOf('.'));
            if (!table.B.Equals(tName))
            {
              for (int j = 0; j < st.F.e(); j++)
              {
                PvY pmc = (PvY)st.F.W(j);
                if (pmc.B.Equals(tName))
                {
                  table = pmc;
                  if (table is PvK)
                  {
                    st = (PvK)table;
                  }
                  else
                  {
                    if (table.J != null && table.J is PvK)
                    {
                      st = (PvK)table.J;
                    }
                  }

                  if (!Pcg.IY(pmc.I) && !pmc.I.Equals("1"))
                  {
                    foundPath = true;
                  }
                }
              }
            }

            tName = PHX.e(path2, path2.IndexOf('.') + 1, path2.Length);
            for (int j = 0; j < st.r.e(); j++)
            {
              PvY pmc = (PvY)st.r.W(j);
              if (pmc.B.Equals(tName))
              {
                table = pmc;
                break;
              }
            }
          }
        }
        else
        {
          // A non-structured table may appear only as the last step, and only under its own name.
          // Any other case is an invalid path.
          if (!table.B.Equals(path2) || (i != pathArray.Length - 1))
          {
            throw PrL.X("Core", "A valid path could not be determined given the table model.");
          }
        }
      }

      return foundPath;
    }

    /// <summary>
    /// Determines if the specified column is a custom list field or a field that occurs more than once in the provided table
    /// </summary>
    /// <param name="metadata">the column metadata</param>
    /// <param name="table">the table metadata</param>
    /// <returns>true if the column matches otherwise false</returns>
    protected internal Boolean e(PbT metadata, PvY table)
    {
      bool foundPath = false;
      if (Pcg.L(metadata.Gz("iscustom"), false) && !Pcg.IY(metadata.Gz("customfieldlistname")))
      {
        foundPath = true;
      }

      string internalColumnName = metadata.Gz("internalcolumnname");
      string[] pathArray = PHX.U(internalColumnName, ",");

      for (int i = 0; i < pathArray.Length && !foundPath; i++)
      {
        string path = pathArray[i];

        Boolean hasChild = false;

        if (pathArray[i].IndexOf('.') > 0)
        {
          hasChild = true;
        }

        if (table is PvK)
        {
          PvK st = (PvK)table;
          if (!hasChild)
          {
            for (int j = 0; j < st.F.e(); j++)
            {
              PvY pmc = (PvY)st.F.W(j);
              if (pmc.B.Equals(path))
              {
                if (!Pcg.IY(pmc.I) && !pmc.I.Equals("1"))
                {
                  foundPath = true;
                  break;
                }

                if (pmc is PvK)
                {
                  table = pmc;
                }
                else
                {
                  if (pmc.J != null && pmc.J is PvK)
                  {
                    table = pmc.J;
                  }
                  else
                  {
                    table = pmc;
                  }
                }
                break;
              }
            }
          }
          else
          {
            // Unlike H, the start index here keeps the '.' in the attribute name, so "x.y" looks
            // up ".y".
            path = PHX.e(path, path.IndexOf('.'), path.Length);
            for (int j = 0; j < st.r.e(); j++)
            {
              PvY pmc = (PvY)st.r.W(j);
              if (pmc.B.Equals(path))
              {
                table = pmc;
                break;
              }
            }
          }
        }
        else
        {
          if (!table.B.Equals(path) || (i != pathArray.Length - 1))
          {
            throw PrL.X("Core", "A valid path could not be determined given the table model.");
          }
        }
      }
      return foundPath;
    }

    /// <summary>
    /// Outputs the contents of a record (the fields).
    /// </summary>
    /// <param name="aggregateColumns">The aggregate columns mapped to their paths.</param>
    /// <param name="rows">An array of PbT with each column we need to output.</param>
    /// <param name="table">The table model used to determine where in the record the field should go.</param>
    /// <param name="internalid">The column prefix whose values are converted directly.</param>
    /// <returns>the list of converted rows</returns>
    protected internal Pes L(Pej aggregateColumns, PbT[] rows, PvY table, string internalid)
    {
      Pes records = new Pes();

      Pej namespaces = new Pej();
      namespaces.v("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", byv.Gz("version")));
      namespaces.v("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", byv.Gz("version")));
      namespaces.v("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", byv.Gz("version")));

      Per enumerator = aggregateColumns.e();

      for (int j = 0; j < rows.Length; j++)
      {
        PbT ap = rows[j];

        // A fresh enumerator is created for each row, because the one from the row before is used
        // up.
        enumerator = aggregateColumns.e();

        while (enumerator.Gl())
        {
          bool first = true;
          string header = (string)enumerator.GF();

          for (int k = 0; k < ap.aV(header); k++)
          {
            UK xpath = new UK();
            // ResolveXPathOnSet=false is set before every parse, since a new UK is made per value.
            xpath.BB("ResolveXPathOnSet=false");

            string row;

            try
            {
              row = ap.iJ(header, k);

              // Don't output a field if we don't have a value for it
              if (Pcg.IY(row))
              {
                continue;
              }

              // Handle updating internal ids
              if (!Pcg.IY(internalid) && header.ToLower().StartsWith(internalid.ToLower()))
              {
                xpath.Br(row);
                xpath.BY("/[1]");

                string path = (string)aggregateColumns.H(header);
                string pathType = path;
                PvY field = table;
                while (pathType.IndexOf('_') > -1)
                {
                  string subPath = PHX.e(pathType, 0, pathType.IndexOf('_'));
                  // r returns null when a level is missing, and the next call on null would throw.
                  // The catch turns that into the invalid-XML error.
                  field = this.r(field, subPath);

                  pathType = PHX.W(pathType, pathType.IndexOf('_') + 1);
                }

                field = this.r(field, pathType);

                if (field != null)
                {
                  string value = H(field, "            ", xpath, false, namespaces, true);
                  ap.bK(header, value, k);
                  first = false;
                }
              }
              else
              {
                if (row.StartsWith("<Row>"))
                {
                  // A value that starts with a bare <Row> is wrapped in <Top> so the document has
                  // a single root, even when there are several rows.
                  row = "<Top>\r\n" + row + "\r\n</Top>";
                }

                xpath.Br(row);
                xpath.BY("/[1]");

                string rowType = "";
                if (xpath.S().IndexOf('_') > -1)
                {
                  // The row type is the part of the root element name after its first '_'.
                  // Example: "Invoice_ItemList" gives "ItemList".
                  rowType = xpath.S().Substring(xpath.S().IndexOf('_') + 1);
                }
                else
                {
                  rowType = xpath.S();
                }

                PvY field = this.r(table, rowType);

                if (xpath.H() > 0 && "row".Equals(xpath.U(0).ToLower()) && field != null)
                {
                  // A single-field list wrapper is skipped, so each Row child matches the element
                  // type that repeats.
                  if (field is PvK && ((PvK)field).F.e() == 1)
                  {
                    field = (PvY)((PvK)field).F.W(0);
                  }
                  else if (field.J != null && field.J is PvK && ((PvK)field.J).F.e() == 1)
                  {
                    field = (PvY)((PvK)field.J).F.W(0);
                  }

                  for (int m = 0; m < xpath.H(); m++)
                  {
                    xpath.BY("/[1]/[" + (m + 1) + "]");

                    for (int i = 0; i < xpath.H(); i++)
                    {
                      string childNode = xpath.U(i);
                      xpath.BY("/[1]/[" + (m + 1) + "]/" + (string)childNode + "");

                      if (xpath.H() == 0)
                      {
                        string key = rowType;
                        if (childNode.IndexOf('_') > 0)
                        {
                          key = rowType + "_" + PHX.W(childNode, childNode.IndexOf('_') + 1);
                        }
                        string value = xpath.Y();
                        // Values for child elements are spread into separate row columns by row
                        // index m, so each Row becomes one position of that column.
                        ap.bK(key, Pcg.In(value), m);
                        if (key.ToLower().Equals(header))
                        {
                          first = false;
                        }
                      }
                      else
                      {
                        // The configured postfix, which defaults to "Aggregate", is removed before
                        // the child element is looked up, and added again to the column name.
                        if (!Pcg.IY(this.T()) && (childNode.EndsWith(this.T())))
                        {
                          childNode = PHX.e(childNode, 0, childNode.Length - this.T().Length);
                        }

                        string value = H(this.r(field, childNode), "            ", xpath, false, namespaces, false);
                        ap.bK(rowType + "_" + childNode + this.T(), value, m);
                        if ((rowType + "_" + childNode + this.T()).ToLower().Equals(header))
                        {
                          first = false;
                        }
                      }

                      xpath.BY("/[1]/[" + (m + 1) + "]");
                    }

                    xpath.BY("/[1]");
                  }
                }
                else if (header.Equals("customfieldlistaggregate"))
                {
                  field = this.r(table, "CustomFieldList");
                  if (field != null)
                  {
                    string value = H(field, "            ", xpath, false, namespaces, false);
                    ap.bK(header, value, 0);
                    first = false;
                  }
                }
              }
            }
            catch (System.Exception)
            {
              // Any failure here, including lookup failures and not only parse errors, is reported
              // as invalid aggregate XML.
              throw PrL.X("Core", "The aggregate is not valid XML.");
            }
          }

          // When the header was never rebuilt into its own column, it is cleared, so that raw
          // aggregate XML is not sent.
          if (first)
          {
            ap.@is(header, null);
          }
        }

        if (ap.aV("internalid") > 0)
        {
          // Only the first internalid value is kept, so repeated values do not break the record
          // id.
          ap.@is("internalid", ap.iJ("internalid", 0));
        }

        records.Add(ap);
      }

      return records;
    }

    /// <summary>
    /// Creates the XML for the fields held in the xpath based on the table model
    /// </summary>
    /// <param name="model">the table model holding the metadata about the fields</param>
    /// <param name="indent">the indentation of the output</param>
    /// <param name="xpath">holds the XML for the fields and is used to get values</param>
    /// <param name="addXsiType">determines whether the enclosing element with its xsi:type is written</param>
    /// <param name="namespaces">the namespace prefixes in use</param>
    /// <param name="useExactAggregates">whether values are escaped</param>
    /// <returns>the XML of the fields</returns>
    protected internal string H(PvY model, string indent, UK xpath, bool addXsiType, Pej namespaces, bool useExactAggregates)
    {
      PHU sb = new PHU();
      Pes elTypes = new Pes();
      bool writeIndent = false;
      if (addXsiType)
      {
        string typeString = "";
        // An explicit type attribute in the source XML takes priority over the type derived from
        // the model.
        for (int i = 0; i < xpath.e(); i++)
        {
          string key = xpath.C(i).ToLower();
          if (key.Equals("type"))
          {
            typeString = typeString + " xsi:type=\"" + xpath.S(i) + "\"";
          }
        }

        if (typeString.Equals("") && !Pcg.IY(model.R) && !Pcg.IY(model.cag) && !model.cag.Equals("xsd"))
        {
          typeString = typeString + " xsi:type=\"" + model.cag + ":" + model.R + "\"";
        }

        string csv = this.T(model, namespaces);
        if (csv.Length > 0)
        {
          elTypes.Add(model.V);
        }

        sb.ac(indent + "<" + model.V + ":" + model.B + typeString + "");
        this.R(model, xpath, sb, namespaces, elTypes);
      }

      if (model is PvK)
      {
        if (addXsiType)
        {
          sb.ac(">\r\n");
        }

        for (int i = 0; i < xpath.H(); i++)
        {
          writeIndent = true;

          PvY field = r(model, xpath.U(i));
          string card = xpath.X();
          if (field != null)
          {
            // Nested elements are visited by changing the xpath position and then going back to
            // the saved position (card) afterwards.
            xpath.BY("" + xpath.X() + "/[" + (i + 1) + "]" + "");
            sb.ac(H(field, indent + "  ", xpath, true, namespaces, useExactAggregates) + "\r\n");
            xpath.BY("" + card + "");
          }
          else if (xpath.U(i).ToLower().Equals("value"))
          {
            xpath.BY("" + xpath.X() + "/[" + (i + 1) + "]" + "");

            string typeString = "";
            for (int m = 0; m < xpath.e(); m++)
            {
              string key = xpath.C(m).ToLower();
              if (key.Equals("type"))
              {
                typeString = typeString + " xsi:type=\"" + xpath.S(m) + "\"";
              }
              else if (key.Equals("internalid"))
              {
                typeString = typeString + " platformCore:internalId=\"" + xpath.S(m) + "\"";
              }
              else if (key.Equals("typeid"))
              {
                typeString = typeString + " platformCore:typeId=\"" + xpath.S(m) + "\"";
              }
              else if (key.Equals("scriptid"))
              {
                typeString = typeString + " platformCore:scriptId=\"" + xpath.S(m) + "\"";
              }
              else if (key.Equals("externalid"))
              {
                typeString = typeString + " platformCore:externalId=\"" + xpath.S(m) + "\"";
              }
            }

            // When useExactAggregates is set, the value is passed through Pcg.IS. Otherwise it is
            // copied as it stands.
            string value = useExactAggregates ? Pcg.IS(xpath.Y()) : xpath.Y();

            sb.ac("" + indent + "  <platformCore:value" + typeString + ">" + value + "</platformCore:value>\r\n" + "");
            xpath.BY("" + card + "");
          }
        }
      }
      else
      {
        if (addXsiType)
        {
          sb.ac(">");

          string value = xpath.Y();

          if (model.R.ToLower().Equals("boolean"))
          {
            value = Pcg.L(value, false) ? "true" : "false";
          }

          if (model.R.ToLower().Equals("datetime"))
          {
            string format = "yyyy-MM-dd'T'HH:mm:ss";
            value = Pcw.S(value).T().Dn(format) + "Z";
          }
          else if (model.R.ToLower().Equals("date"))
          {
            string format = "yyyy-MM-dd";
            value = Pcw.S(value).Dn(format) + "T00:00:00";
          }

          sb.ac(value);
        }
      }

      if (model.J != null)
      {
        string subFieldXML = H(model.J, indent, xpath, false, namespaces, useExactAggregates);

        if (subFieldXML.Length > 0)
        {
          sb.ac("\r\n" + subFieldXML);
          writeIndent = true;
        }
      }

      if (addXsiType)
      {
        if (writeIndent)
        {
          sb.ac(indent);
        }
        sb.ac("</" + model.V + ":" + model.B + ">");
      }

      // Prefixes declared for this element are removed, so they do not leak into sibling elements.
      for (int i = 0; i < elTypes.e(); i++)
      {
        namespaces.Q(elTypes.W(i));
      }

      string ret = sb.ToString();

      return ret;
    }

    /// <summary>
    /// Writes the attributes of the current xpath element that are defined by the table model.
    /// </summary>
    /// <param name="model">the table model</param>
    /// <param name="xpath">the XML holding the attributes</param>
    /// <param name="sb">the builder receiving the XML</param>
    /// <param name="namespaces">the namespace prefixes in use</param>
    /// <param name="elTypes">the namespace prefixes added for the element</param>
    private void R(PvY model, UK xpath, PHU sb, Pej namespaces, Pes elTypes)
    {
      if (model is PvK)
      {
        for (int i = 0; i < xpath.e(); i++)
        {
          string key = xpath.C(i);
          PvY f = r(model, key);
          if (f != null)
          {
            sb.ac(" " + f.V + ":" + f.B + "=\"" + xpath.S(i) + "\"");

            string csv = this.T(f, namespaces);
            if (csv.Length > 0)
            {
              sb.ac(csv);
              elTypes.Add(f.V);
            }
          }
        }
      }

      if (model.J != null)
      {
        R(model.J, xpath, sb, namespaces, elTypes);
      }
    }

    /// <summary>
    /// Handle columns that aren't available as filters in the NetSuite API.
    /// For some tables the API simply don't allow us to filter on a value in the table and for these cases we will use an aggregate if
    /// it defines the column we need a value for.
    /// </summary>
    /// <param name="aggregateColumns">the aggregate columns of the table</param>
    /// <param name="qStr">the table name</param>
    /// <param name="transaction">the command transaction</param>
    /// <param name="columnNames">list of column names in use</param>
    /// <param name="columns">list of column metadata in use</param>
    /// <param name="rows">rows whose values are checked for the aggregate</param>
    /// <param name="otherRows">further rows whose values are checked for the aggregate</param>
    protected internal void V(Pej aggregateColumns, string qStr, TX transaction, Pes columnNames, Pes columns, Pes rows, Pes otherRows)
    {
      string ag = byv.Gz("AggregateColumnMode");

      // This does nothing when AggregateColumnMode is "ignore". Any other setting, or no setting
      // at all, enables it.
      if (Pcg.IY(ag) || !ag.ToLower().Equals("ignore"))
      {
        Per enumerator = aggregateColumns.e();

        while (enumerator.Gl())
        {
          string key = (string)enumerator.GF();
          // Only top-level aggregates are considered. Sub-aggregates, whose keys contain '_', and
          // the custom field list aggregate are skipped.
          if (key.IndexOf('_') > 0 || key.ToLower().EndsWith("customfieldlistaggregate"))
          {
            continue;
          }

          string aggregate = (string)aggregateColumns.H(key);

          string pattern = aggregate + "_*";

          Boolean foundMatch = false;
          if (rows != null)
          {
            for (int index = 0; index < rows.e() && !foundMatch; index++)
            {
              PbT row = (PbT)rows.W(index);
              if (row.ab(pattern).Length > 0)
              {
                foundMatch = true;
              }
            }
          }

          if (otherRows != null)
          {
            for (int index = 0; index < otherRows.e() && !foundMatch; index++)
            {
              PbT row = (PbT)otherRows.W(index);
              if (row.ab(pattern).Length > 0)
              {
                foundMatch = true;
              }
            }
          }

          // The aggregate table is queried only when some row actually has columns that match
          // "aggregate_*".
          if (!foundMatch)
          {
            continue;
          }

          string aggregateTable = qStr + "_" + aggregate;
          byu.@is("query:table", aggregateTable);

          i.Clear();
          try
          {
            ((PnK)byt).bG(new Uj(), byu, transaction);

            // Columns are added only once. columnNames is used to filter out duplicates.
            for (int index = 0; index < i.e(); index++)
            {
              PbT column = (PbT)i.W(index);
              if (!columnNames.Contains(column.Gz("columnname")))
              {
                columns.Add(i.W(index));
                columnNames.Add(column.Gz("columnname"));
              }
            }
          }
          catch (System.Exception)
          {
          }
        }
      }
    }

    /// <summary>
    /// Populates all the fields needed to return aggregate results
    /// </summary>
    /// <param name="columns">a list of metadata about the columns</param>
    /// <param name="columnNames">a List of the column names in the database</param>
    /// <param name="aggregateColumns">a map of database field names to the API's name for that field</param>
    /// <param name="transaction">the command transaction</param>
    /// <param name="qStr">the name of the NetSuite table to query for field information</param>
    protected internal void m(Pes columns, Pes columnNames, Pej aggregateColumns, TX transaction, string qStr)
    {
      byu.@is("query:table", qStr);
      i.Clear();
      ((PnK)byt).bG(new Uj(), byu, transaction);

      for (int index = 0; index < i.e(); index++)
      {
        PbT column = (PbT)i.W(index);
        columns.Add(i.W(index));
        columnNames.Add(column.Gz("columnname"));

        if (column.Gz("internaltype").Equals("aggregate"))
        {
          aggregateColumns.v(Pcg.IG(column.Gz("ColumnName")).ToLower(), Pcg.IG(column.Gz("InternalColumnName")));
        }
      }
    }

    /// <summary>
    /// Queries the specified NetSuite table for the specified fields against the list of internal ids
    /// </summary>
    /// <param name="columns">a list of field metadata</param>
    /// <param name="table">the table model</param>
    /// <param name="tableName">the table to query</param>
    /// <param name="internalIds">the internalids to lookup</param>
    /// <param name="columnNames">receives the names of the columns queried</param>
    /// <param name="transaction">the command transaction</param>
    /// <param name="prefix">the column name prefix to select</param>
    /// <param name="keyFix">whether the table is a custom list</param>
    /// <returns>a map of table data</returns>
    protected internal Pej S(Pes columns, PvY table, string tableName, Pes internalIds, Pes columnNames, TX transaction, string prefix, bool keyFix)
    {
      PHU select = new PHU();
      Pej result = new Pej();

      if (keyFix)
      {
        select.ac("valueId, value, isInactive");
        columnNames.Add("valueid");
        columnNames.Add("value");
        columnNames.Add("isinactive");
        // abbreviation is added to the column names even though it is not selected. It is read
        // from the rows below anyway.
        columnNames.Add("abbreviation");
      }
      else
      {
        select.ac("[internalid]");
        for (int i = 0; i < columns.e(); i++)
        {
          PbT column = (PbT)columns.W(i);

          Boolean isHidden = Pcg.L(column.Gz("ishidden"), false);
          if (!isHidden)
          {
            if (this.e(column, table))
            {
              string columnName = column.Gz("columnname");

              columnNames.Add(Pcg.IG(columnName).ToLower());

              // Columns that repeat are selected only when their names start with the prefix.
              // Other repeating columns are still recorded in columnNames.
              if (columnName.ToLower().StartsWith(prefix.ToLower()))
              {
                select.ac(",[" + columnName + "]");
              }
            }
            else if (Pcg.L(column.Gz("iscustom"), false))
            {
              select.ac(",[" + column.Gz("columnname") + "]");
            }
          }
        }
      }

      PbT current = null;

      PHU where = new PHU();
      for (int i = 0; i < internalIds.e(); i++)
      {
        if (where.g() > 0)
        {
          where.ac(" OR ");
        }
        else
        {
          where.ac(" WHERE ");
        }

        where.ac("internalid='" + Convert.ToString(internalIds.W(i)).Replace("'", "''") + "'");
      }

      if (where.g() > 0)
      {
        where.ac(" AND PushExactNetSuiteAggregates='true'");
      }
      else
      {
        where.ac(" WHERE PushExactNetSuiteAggregates='true'");
      }

      PbT query = byt.GD();
      query.@is("query", "SELECT " + select.ToString() + " FROM [" + tableName + "]" + where.ToString());
      query.@is("connection", "");
      PbT[] rows = ((PnK)byt).iG(new sn(), query);

      for (int i = 0; i < rows.Length; i++)
      {
        PbT row = rows[i];
        if (keyFix)
        {
          // For custom lists, all rows are merged into one "customList" entry, with each column
          // stored as a multi-value column ("name#").
          if (result.r() == 0)
          {
            current = byt.GD();
            result.v("customList", current);
          }

          current.@is("valueid#", row.Gz("valueid"));
          current.@is("value#", row.Gz("value"));
          current.@is("isinactive#", row.Gz("isinactive"));
          current.@is("abbreviation#", row.Gz("abbreviation"));
        }
        else
        {
          // Later rows with the same internalid add their repeating columns as extra values on the
          // first row for that id.
          if (result.ContainsKey(row.Gz("internalid")))
          {
            current = (PbT)result.H(row.Gz("internalid"));

            string[] rowColumnNames = row.ab("*");
            for (int j = 0; j < rowColumnNames.Length; j++)
            {
              if (columnNames.Contains(rowColumnNames[j].ToLower()))
              {
                current.@is(rowColumnNames[j] + "#", row.Gz(rowColumnNames[j]));
              }
            }
          }
          else
          {
            ((Pbg)row).o(true);
            result.v(row.Gz("internalid"), row);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Reads the rows of the temporary table used by a bulk operation
    /// </summary>
    /// <param name="tempTable">the name of the temporary table</param>
    /// <returns>an array of PbT with the return values</returns>
    public PbT[] Q(string tempTable)
    {
      if (Pcg.IY(tempTable))
      {
        throw PrL.X("NetSuiteProviderQueryValidation", "The name of the temporary table used to perform the bulk operation could not be determined.");
      }

      vq query = new vq(byt);

      PbT[] rows = query.Q(tempTable);

      for (int i = 0; i < rows.Length; i++)
      {
        ((Pbg)rows[i]).o(true);
      }

      PbT[] qryQuery = rows;

      return qryQuery;
    }

    /// <summary>
    /// Creates convenience objects for the specified NetSuite API call
    /// </summary>
    /// <param name="soapAction">the NetSuite explicit action header name</param>
    /// <returns>An Um object, or null if the action is unknown</returns>
    public Um g(string soapAction)
    {
      Um s = null;

      if (soapAction.Equals("netsuiteAddList"))
      {
        s = new PvL();
      }
      else if (soapAction.Equals("netsuiteAddListAsync"))
      {
        s = new Pvc();
      }
      else if (soapAction.Equals("netsuiteAttach"))
      {
        s = new PvX();
      }
      else if (soapAction.Equals("netsuiteCheckAsyncStatus"))
      {
        s = new Pvw();
      }
      else if (soapAction.Equals("netsuiteDeleteList"))
      {
        s = new Pvs();
      }
      else if (soapAction.Equals("netsuiteDeleteListAsync"))
      {
        s = new PvT();
      }
      else if (soapAction.Equals("netsuiteDescribeNativeLists"))
      {
        s = new Pvg();
      }
      else if (soapAction.Equals("netsuiteExecuteSoapRequest"))
      {
        s = new Pvr();
      }
      else if (soapAction.Equals("netsuiteGetAll"))
      {
        s = new Pvm();
      }
      else if (soapAction.Equals("netsuiteGetAllCustomizations"))
      {
        s = new Pvq();
      }
      else if (soapAction.Equals("netsuiteGetAsyncResults"))
      {
        s = new Pvj();
      }
      else if (soapAction.Equals("netsuiteGetCustomizationBasicInformation"))
      {
        s = new PvZ();
      }
      else if (soapAction.Equals("netsuiteGetDataCenterUrls"))
      {
        s = new PrD();
      }
      else if (soapAction.Equals("netsuiteGetDeleted"))
      {
        s = new PrP();
      }
      else if (soapAction.Equals("netsuiteGetList"))
      {
        s = new PrO();
      }
      else if (soapAction.Equals("netsuiteGetRoles"))
      {
        s = new Prn();
      }
      else if (soapAction.Equals("netsuiteGetSavedSearch"))
      {
        s = new PrI();
      }
      else if (soapAction.Equals("netsuiteGetServerTime"))
      {
        s = new Prb();
      }
      else if (soapAction.Equals("netsuiteListSimpleTypeValues"))
      {
        s = new PrA();
      }
      else if (soapAction.Equals("netsuiteLogin"))
      {
        s = new Pre();
      }
      else if (soapAction.Equals("netsuiteLogout"))
      {
        s = new PrH();
      }
      else if (soapAction.Equals("netsuiteSearch"))
      {
        s = new Prw();
      }
      else if (soapAction.Equals("netsuiteSearchMoreWithId"))
      {
        s = new PrY();
      }
      else if (soapAction.Equals("netsuiteUpdateList"))
      {
        s = new Prs();
      }
      else if (soapAction.Equals("netsuiteUpdateListAsync"))
      {
        s = new PrT();
      }
      else if (soapAction.Equals("netsuiteUpsertList"))
      {
        s = new Prg();
      }
      else if (soapAction.Equals("netsuiteUpsertListAsync"))
      {
        s = new Prv();
      }

      return s;
    }

    /// <summary>
    /// Sends the records in batches, replacing non-async actions with their async counterpart when configured
    /// </summary>
    /// <param name="sExecMode">the name recorded for async jobs</param>
    /// <param name="action">an Um using any of the non-async actions</param>
    /// <param name="records">a List of record XML strings</param>
    /// <param name="transaction">a CommandTransaction</param>
    /// <param name="single">whether the async job table is reset first</param>
    protected internal void w(string sExecMode, Um action, Pes records, TX transaction, bool single)
    {
      Boolean useAsync = false;

      // useasyncservices is read only when it is set. Unparseable values default to false.
      string tRequestMaxItems = Pcg.IY(byv.Gz("useasyncservices")) ? null : byv.Gz("useasyncservices");
      if (!Pcg.IY(tRequestMaxItems))
      {
        useAsync = Pcg.L(byv.Gz("useasyncservices"), false);
      }

      if (useAsync)
      {
        if (action is PvL)
          action = new Pvc();
        else if (action is Pvs)
          action = new PvT();
        else if (action is Prs)
          action = new PrT();
        else if (action is Prg)
          action = new Prv();
      }

      POH languageService = (POH)byt.Gx("language.service");
      PbT queryParameters = languageService.Gb("_query");

      int max = byr; // Max for Async
      if (!Pcg.IY(byv.Gz("batchsize")))
      {
        // A batchsize of 0 or less means everything is sent in one batch. Without the setting, byr
        // (1000) is used.
        max = Pcg.Ij(byv.Gz("batchsize"));
        if (max < 1) //unlimited
        {
          max = records.e();
        }
      }

      Pes results = new Pes();
      int count = 0;

      // The previous record list is cleared before the batch values are added with "record#".
      byu.@is("pusherrors", "true");

      byu.aD("record");

      for (int index = 0; index < records.e(); index++)
      {
        // "record#" adds one more value to record, so byu builds up the records of one batch until
        // the request is sent. record is cleared after each batch.
        byu.@is("record#", (string)records.W(index));
        count++;

        if (count == max)
        {
          i.Clear();
          // Full batches go through the session retry, and so does the last partial batch.
          this.T(action, byt, byu, transaction);

          for (int j = 0; j < i.e(); j++)
          {
            results.Add(i.W(j));
          }
          count = 0;
          byu.aD("record");
        }
      }

      if (count > 0)
      {
        i.Clear();
        this.T(action, byt, byu, transaction);

        for (int j = 0; j < i.e(); j++)
        {
          results.Add(i.W(j));
        }
      }

      vq qry = new vq(byt);
      if (useAsync)
      {
        X(sExecMode, single);
      }
      else
      {
        // LastResultInfo is rebuilt from nothing for every call, with one row per result and in
        // result order.
        qry.k("LastResultInfo");
        gD[] columns = qry.P(new gD[] { new gD("InternalId", "VARCHAR", 255), new gD("ExternalId", "VARCHAR", 255) });

        int errorMessageIndex = -1;
        int windexIndex = -1;
        int internalidIndex = -1;
        int externalidIndex = -1;

        for (int j = 0; j < columns.Length; j++)
        {
          if (columns[j].H().Equals("ErrorMessage"))
          {
            errorMessageIndex = j;
          }
          else if (columns[j].H().Equals("Success"))
          {
            windexIndex = j;
          }
          else if (columns[j].H().Equals("InternalId"))
          {
            internalidIndex = j;
          }
          else if (columns[j].H().Equals("ExternalId"))
          {
            externalidIndex = j;
          }
        }

        for (int index = 0; index < results.e(); index++)
        {
          PbT ets = (PbT)results.W(index);

          var values = new string[columns.Length];
          var errorMessage = ets.Gz("errormessage");

          if (internalidIndex > -1)
          {
            values[internalidIndex] = ets.Gz("baseref_internalid");
          }
          if (externalidIndex > -1)
          {
            values[externalidIndex] = ets.Gz("baseref_externalid");
          }
          if (errorMessageIndex > -1)
          {
            values[errorMessageIndex] = errorMessage;
          }
          if (windexIndex > -1)
          {
            // Success is derived only from whether an error message is present.
            values[windexIndex] = Pcg.IY(errorMessage) ? "True" : "False";
          }
          qry.n("LastResultInfo", columns, values);
        }
      }

      // The temporary select table is dropped whether the requests failed or not, but only when
      // this point is reached without an exception.
      qry.k(queryParameters.Gz("TempSelectTable"));
      i.Clear();
    }

    /// <summary>
    /// Attempts to locate a PvY recursively
    /// </summary>
    /// <param name="model">the table model to search</param>
    /// <param name="s">the name to look for</param>
    /// <returns>the matching model or null</returns>
    protected internal PvY r(PvY model, string s)
    {
      PvY ret = null;

      // The J chain is searched first, so inherited members are found before the model's own.
      // Attributes are checked before fields, and the match through PHX.d is the same as
      // elsewhere.
      if (model.J != null)
      {
        ret = this.r(model.J, s);
      }

      if (ret == null && model is PvK)
      {
        PvK st = (PvK)model;

        for (int i = 0; i < st.r.e(); i++)
        {
          PvY child = (PvY)st.r.W(i);
          if (PHX.d(s, child.B))
          {
            ret = child;
            break;
          }
        }

        if (ret == null)
        {
          for (int i = 0; i < st.F.e(); i++)
          {
            PvY child = (PvY)st.F.W(i);
            if (PHX.d(s, child.B))
            {
              ret = child;
              break;
            }
          }
        }
      }

      PvY retValue = ret;

      return retValue;
    }

    /// <summary>
    /// Records the job id and status of an async request.
    /// </summary>
    /// <param name="sExecMode">the name of the table to record</param>
    /// <param name="single">whether the Info#TEMP table is dropped first</param>
    protected internal void X(string sExecMode, bool single)
    {
      vq query = new vq(byt);

      if (single)
      {
        query.k("Info#TEMP");
      }

      // Only the first async status entry is recorded. Any others in i are thrown away by Clear.
      if (i.e() > 0)
      {
        gD[] columns = new gD[3]{
                    new gD("JobId","VARCHAR", 30), 
                    new gD("Status","VARCHAR", 30),
                    new gD("TableName","VARCHAR", 255)};

        query.H("Info#TEMP", columns);

        PbT status = (PbT)i.W(0);

        string[] values = new string[3];
        values[0] = status.Gz("netsuite:jobid");
        values[1] = status.Gz("netsuite:status");
        values[2] = sExecMode;

        query.n("Info#TEMP", columns, values);

        i.Clear();
      }
    }

    /// <summary>
    /// Gets the default postfix for aggregate table names
    /// </summary>
    /// <returns>the postfix</returns>
    protected internal String T()
    {
      // The postfix is computed once and cached in P for the rest of this instance.
      if (P == null)
      {
        Boolean defaultaggreate = true;
        if (!Pcg.IY(byv.Gz("useaggregatepostfix")))
        {
          defaultaggreate = Pcg.L(byv.Gz("useaggregatepostfix"), defaultaggreate);
        }

        if (defaultaggreate)
        {
          P = "Aggregate";
        }
        else
        {
          P = "";
        }
      }

      string postfix = P;
      return postfix;
    }

    /// <summary>
    /// Determines the API version from the connection, defaulting to 2013.1.
    /// </summary>
    /// <returns>the version as a number, or -1 if it cannot be read</returns>
    public double v()
    {
      string tVersion = "2013_1";
      if (byv != null && !Pcg.IY(byv.Gz("version")))
      {
        tVersion = byv.Gz("version");
      }
      double ret = -1;
      // "2019_2" becomes 2019.2. Strings such as "2019" are parsed as they are, and parse failures
      // return -1.
      if (tVersion.Length > 5 && tVersion.IndexOf('_') == 4)
      {
        ret = Pcg.r(tVersion.Replace('_', '.'), ret);
      }
      else
      {
        ret = Pcg.r(tVersion, ret);
      }
      double version = ret;

      return version;
    }
  }
}
