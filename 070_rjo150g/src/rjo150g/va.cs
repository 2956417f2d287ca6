/*
 * Static helpers that link XHy data items, Te connections and lF readers: finding an open
 * connection, building one from a connection string, collecting parameters, running a statement
 * through a WH executor and copying result rows into an output item. When hidden columns are used,
 * y adds key columns to the caller's Xms, and d later reads that same set to mark them.
 */
using System;
using System.Collections.Generic;
using rjo150g.lib.melmetro;
using melmetro;
using melmetro.lib;

namespace rjo150g {
  internal class va {
    // Helper methods
    internal static void g(Xaa source, Xaa target) {
      // A colon after the first character cuts the key to the part from the colon onward, colon
      // kept, so "a:b" is written to target as ":b". Keys with no colon or a leading colon pass
      // unchanged, and the value is always read with the full original key.
      string[] strs = source.Qo();
      string str = "";
      int num = -1;
      var strs1 = strs;
      for (int i = 0; i < strs1.Length; i++) {
        string text = strs1[i];
        str = text;
        num = text.IndexOf(':');
        if (num > 0)
        {
          str = str.Substring(num);
        }

        target.Wk(str, source.Qh(text));
      }
    }

    /// <summary>
    /// Gets the internal connection which should already be opened.
    /// </summary>
    /// <param name="data">Data item containing the connection to use.</param>
    /// <returns>Returns the connection from the specified DataItem.</returns>
    internal static Te P(XHy data) {
      // The chain is an Xyp under "language.service", its "_connection" entry, then that entry's
      // "_hashcode", which is the lookup key passed to Tv.a().b.
      object item = data.iN("language.service");
      Te connection = null;
      string hCode = "";
      if (item != null && item is Xyp) {
        Xyp service = (Xyp)item;
        Xaa info = service.iW("_connection");
        if (info != null) {
          hCode = info.Qh("_hashcode");
          connection = Tv.a().b(hCode);
        }
      }

      // Any broken link ends here; the message shows an empty code when the service or its
      // "_connection" entry was absent.
      if (connection == null) {
        throw WX.c("providercore", "Unable to open the connection [{0}].", hCode);
      }

      return connection;
    }

    /// <summary>
    /// Converts an ADO.Net Connection String to an MelmeTro Connection String.
    /// NormalizeSchema and NormalizeQuery default to true when they are not set.
    /// </summary>
    /// <param name="connectionString"></param>
    /// <returns></returns>
    internal static Te X(String connectionString) {
      Te connection = new Te();

      try {
        var builder = new System.Data.Common.DbConnectionStringBuilder();
        builder.ConnectionString = connectionString;
        foreach (string key in builder.Keys) {
          // Spaces are removed from each parsed key before it is stored, so a key written with
          // spaces lands under a name with none.
          var name = key.Replace(" ", "");
          connection.m(name, builder[key] as string);
        }

        // T runs after every parsed property is set and before the two defaults below are applied.
        connection.T();

        if (Xor.Xk(connection.w("Normalizeschema"))) {
          connection.m("NormalizeSchema", "true");
        }

        if (Xor.Xk(connection.w("NormalizeQuery"))) {
          connection.m("NormalizeQuery", "true");
        }
      }
      catch (Exception ex) {
        // Parse or setup failures surface as XHa tagged "getconnection", carrying only the
        // original message.
        throw new XHa("getconnection", ex.Message);
      }

      return connection;
    }

    public static XmT<li> l(XHy data) {
      var parameters = new XmT<li>();
      // Positional parameters pair "paramname" and "paramvalue" entries at the same index. The
      // type stays "string" unless typeCount is at least the index and the "paramtype" entry there
      // is non-empty.
      var nameCount = data.ie().QB("paramname");
      var typeCount = data.ie().QB("paramtype");
      for (var index = 0; index < nameCount; index++) {
        string name = data.DS("paramname", index);
        string value = data.DS("paramvalue", index);
        li parameter = new li(name, value);
        parameter.K = "string";

        if (typeCount >= index) {
          if (!Xor.Xk(data.DS("paramtype", index)))
            parameter.K = data.DS("paramtype", index);
        }

        parameters.Add(parameter);
      }

      // Attributes matching "param:*" add string-typed parameters after the positional ones, named
      // by the text after the prefix, so "param:id" yields "id".
      var attributes = data.ie().QN("param:*");
      if (attributes != null && attributes.Length > 0) {
        for (var index = 0; index < attributes.Length; index++) {
          var name = attributes[index].Substring("param:".Length);
          var value = data.iA(attributes[index]);
          var parameter = new li(name, value);
          parameter.K = "string";
          parameters.Add(parameter);
        }
      }

      return parameters;
    }

    /// <summary>
    /// Writes the column information and all rows of a reader to the output.
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="output"></param>
    /// <param name="hiddenColumns"></param>
    internal static void d(lF reader, XHy output, Xms hiddenColumns) {
      int rowCount = 0;
      Xaa info = output.iL();
      var columnNames = "";
      // The schema table has one row per column. Names are kept in schema-row order, and that list
      // position is also the index used to read each value below.
      var dataTable = reader.We();
      var names = new List<string>();
      foreach (System.Data.DataRow dataRow in dataTable.Rows) {
        var name = Xor.Xv((string)dataRow["ColumnName"]);
        var type = lv.b((Type)dataRow["DataType"]);
        var baseTable = dataRow["BaseTableName"];
        int ordinal = (int)dataRow["ColumnOrdinal"];
        bool isKey = (bool)dataRow["IsKey"];
        // Hidden only marks the column in the metadata; its values are still written for every
        // row.
        bool hidden = hiddenColumns != null && hiddenColumns.Contains(name);
        names.Add(name);
        if (columnNames.Length > 0) {
          columnNames = columnNames + ",";
        }

        columnNames = columnNames + name;
        info.Wk("prov:" + name + "@type", type);
        info.Wk("prov:" + name + "@iskey", isKey.ToString());
        info.Wk("prov:" + name + "@hidden", hidden.ToString());
        info.Wk("prov:" + name + "@ordinal", ordinal.ToString());
        info.Wk("prov:" + name + "@basetable",
          baseTable == DBNull.Value ? "" : baseTable.ToString());
      }

      // With columns id and name, "prov:columnnames" becomes "id,name".
      info.Wk("prov:columnnames", columnNames);
      while (reader.WL()) {
        for (int i = 0; i < names.Count; i++) {
          object value = reader.xY(i);
          output.Do(names[i], value == null ? null : Xor.Xt(value));
        }

        rowCount++;
        output.iW();
      }

      // The count is written only after the reader is exhausted, so it is absent if a read throws.
      info.Wk("prov:count", rowCount + "");
    }

    /// <summary>
    /// Lighter variant of d: names come from reader.Dz(), values use ToString, and no metadata or
    /// count is written.
    /// </summary>
    internal static void q(lF reader, XHy output) {
      List<string> names = new List<string>();

      foreach (Xaa column in reader.Dz()) {
        names.Add(column.Qh("ColumnName"));
      }

      while (reader.WL()) {
        for (int i = 0; i < names.Count; i++) {
          object value = reader.xY(i);
          output.Do(names[i], value == null ? null : value.ToString());
        }

        output.iW();
      }
    }

    internal static lF C(Te connection, string statement, XmT<li> parameters, int mode) {
      lF result = va.y(connection, statement, parameters, mode, null);
      return result;
    }

    internal static lF y(Te connection, string statement, XmT<li> parameters, int mode, Xms hiddenColumns) {
      try {
        WH executor = new WH();

        // The lZ is bound to the connection before parameters and mode are set; mode 4 is also
        // passed to it through O.
        executor.d = new lZ();
        executor.azl = connection;
        executor.d.y(connection);

        executor.xW(parameters);
        executor.a = mode;
        executor.u = 0;

        iZ query = null;

        if (mode == 4)
        {
          executor.d.O(4);
        }
        query = iZ.w(statement);

        // This runs only when a set is passed and vk.q on the parsed query is false. Each key
        // column of the bdd.e table that is not already selected is added to hiddenColumns.
        if ((hiddenColumns != null) && !vk.q(query.q()))
        {
          XmT<Xaa> columns = connection.mE(query.bdd.e);
          foreach (var column in columns.g()) {
            if (XvZ.a(column.Qh("IsKey"))) {
              string columnName = column.Qh("ColumnName");
              bool found = false;
              foreach (iH selected in query.bdd.bcq.g()) {
                if (Xry.K(selected.c, columnName)) {
                  found = true;
                  break;
                }
              }

              if (!found) {
                hiddenColumns.Add(columnName);
              }
            }
          }
          // Every name in the set, including ones the caller passed in, is appended to the
          // selection. The caller's set keeps the added key columns for d to read.
          for (int i = 0; i < hiddenColumns.f(); i++) {
            string name = (string)hiddenColumns.K(i);
            query.bdd.bcq.Add(new iH(name, name));
          }
        }

        return executor.xx(query);
      }
      catch (Exception ex) {
        throw new XHa("executequery", ex.Message);
      }
    }
  }
}
