/*
 * Writes entity values to an OData entity set. A single operation reads column metadata (Pi) and
 * turns each supplied input into either a property name/value/type entry or a navigation link in
 * h, then runs Qgu. A batch operation reads rows from a temporary table and builds a
 * multipart/mixed body with one PATCH per row inside one changeset. It sends the body through QgC
 * and records one LastResultInfo row per returned result. Both paths receive rows back through ld
 * into C. The field s caches navigation column metadata between calls to a.
 */
using System;
using System.Text;

namespace cx160C
{
  internal class QKi : QKb, PW, iE
  {
    /// <summary>
    /// Maps a navigation column name to its metadata row. a fills it and the single-operation path
    /// reads it right after. Nothing here clears it.
    /// </summary>
    internal QjF<string, QLj> s = new QjF<string, QLj>();

    public void lo(Qrr b)
    {
      this.r(b);
      this.X(b);
    }

    public void X(Qrr b)
    {
      QCZ language = (QCZ) b.mC("language.service");
      QLj connection = language.ot("_connection");
      QLj query = language.ot("_query");
      // useEtags decides two things: whether the etag column is skipped in the single path, and
      // whether batch parts get an If-Match header.
      bool useEtags = Qbb.p(connection.md("useetags"), true);
      if (KK.g(query) != KK.YQ.Batch)
      {
        this.h.AA("query:table", query.md("table"));
        this.h.AA("connectionobject", connection.md("connectionobject"));
        this.C.Clear();
        b.Kf((PW) new Pi(), this.h, (iE) this);
        for (int index = 0; index < this.C.u(); ++index)
        {
          QrF column = (QrF) this.C.W(index);
          // entityname and schemanamespace come from the first column only, and only when both are
          // set.
          if (index == 0 && !Qbb.Pt(column.q("entityname")) && !Qbb.Pt(column.q("schemanamespace")))
          {
            this.h.AA("entityname", column.q("entityname"));
            this.h.AA("schemanamespace", column.q("schemanamespace"));
          }
          string dataType = column.q("other:datasourcedatatype");
          if (Qbb.Pt(dataType))
            dataType = QKb.T(column.q("systemdatatype"));
          string propertyName = column.q("other:int_columnname");
          bool isCollection = false;
          if (!Qbb.Pt(column.q("other:iscollection")))
            isCollection = Qbb.p(column.q("other:iscollection"), false);
          // Collection columns are typed as "#Collection(T)", for example "#Collection(String)".
          if (isCollection)
            dataType = "#Collection(" + dataType + ")";
          string columnName = column.q("columnname");
          // Internal MelmeTro.* columns are never sent. The id and etag columns are skipped when
          // they are handled as the URL and the If-Match header.
          if (!Qbb.Pt(propertyName) && propertyName.StartsWith("MelmeTro."))
            continue;
          // Columns without an internal name fall back to the display name. id (when p) and etag
          // (when useEtags) are then skipped.
          if (Qbb.Pt(propertyName))
          {
            propertyName = columnName;
            if (propertyName.ToLower().Equals("id") && this.p || propertyName.ToLower().Equals("etag") && useEtags)
              continue;
          }
          // Only columns that have an input value are written.
          if (this.Q.oU(columnName) == null)
            continue;
          if (Qbb.p(column.q("other:isnavigation"), false))
          {
            KK tempTables = new KK(this.Q);
            string link = this.Q.oU(columnName);
            QLj[] linkedRows = new QLj[1];
            // A link containing "#temp" past position 0, or starting with '<', '[' or '{', is read
            // as linked rows by KK.r and then passed to H. Any other link needs p and becomes a
            // single row whose id is the link.
            if (link.ToLower().IndexOf("#temp") > 0 || link.IndexOf('<') == 0 || link.IndexOf('[') == 0 || link.IndexOf('{') == 0)
            {
              linkedRows = tempTables.r(link, columnName, propertyName, true, true);
              tempTables.H(link);
            }
            else if (this.p)
            {
              QLj linkedRow = this.Q.om();
              linkedRows[0] = linkedRow;
              // A relative link is resolved through the cached navigation metadata, the
              // connection's version and the navigation entity set.
              if (link.ToLower().IndexOf("http://") != 0 && link.ToLower().IndexOf("https://") != 0)
              {
                this.a(this.s, columnName, column.q("other:navigationentityset"), connection);
                QLj navigationColumn = this.s.i(columnName);
                link = this.q(navigationColumn.md("other:datasourcedatatype"), link, this.v(connection), column.q("other:navigationentityset"));
              }
              linkedRow.AA("id", link);
            }
            else
              throw new Qbj("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
            bool navIsCollection = Qbb.p(column.q("naviscollection"), false);
            string contentType = this.M(connection, this.v(connection));
            string linkXml = this.k(column.q("other:navigationentityset"), b, linkedRows, propertyName, navIsCollection, contentType, "  ");
            if (!Qbb.Pt(linkXml))
              this.h.AA("link#", linkXml);
          }
          else
          {
            this.h.AA("propertyname#", propertyName);
            this.h.AA("propertyvalue#", this.Q.oU(columnName));
            this.h.AA("propertytype#", dataType);
          }
        }
        this.h.AA("entityset", query.md("table"));
        this.h.AA("id", this.X(false, this.h));
        this.s(this.h);
        this.C.Clear();
        b.Kf((PW) new Qgu(), this.h, (iE) this);
        // When p is set and the first result has no id, Q.bt sets id to the input id.
        if (this.p && this.C.u() > 0)
        {
          QrF result = (QrF) this.C.W(0);
          if (Qbb.Pt(result.q("id")))
            this.Q.bt("id", this.Q.oU("id"));
        }
        this.H();
      }
      else
      {
        // Fresh GUIDs name the batch and changeset boundaries. Every line ends in CRLF, and both
        // boundaries are closed with "--" after the last row.
        System.Guid guid = System.Guid.NewGuid();
        string batchId = guid.ToString();
        Qud body = new Qud();
        body.mE("--batch_" + batchId + "\r\n");
        guid = System.Guid.NewGuid();
        string changesetId = guid.ToString();
        body.mE("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");
        string tempSelectTable = query.md("TempSelectTable");
        string tableName = query.md("Table");
        // The bulk path needs TempSelectTable; without it, this throws.
        if (tempSelectTable.Equals(""))
          throw QgL.r("Update", "Unable to determine the name of the temporary table used to perform the bulk operation.");
        this.h.AA("tablename", tableName);
        this.h.AA("connectionobject", QKd.O(b));
        this.C.Clear();
        b.Kf((PW) new PK(), this.h, (iE) this);
        if (this.C.u() == 0)
          throw QgL.r("Update", "Unable to find a table that matches {0}.", (object) b.oU("tablename"));
        string entityTable = ((QrF) this.C.W(0)).q("tablename");
        string tableHref = ((QrF) this.C.W(0)).q("tablehref");
        string host = Quj.u(tableHref, tableHref.IndexOf("://") + 3);
        if (host.IndexOf("/") > -1)
          host = Quj.Kz(host, 0, host.IndexOf("/"));
        Qja columns = new Qja();
        Qja keyColumns = new Qja();
        double version = this.v(connection);
        string contentType = this.M(connection, version);
        QKS serializer = new QKS();
        // q is given the empty columns and keyColumns; keyColumns is read afterwards as a map to
        // key column names.
        this.q(entityTable, b, columns, keyColumns, (object) serializer);
        KK tempTables = new KK(this.Q);
        QLj[] rows = tempTables.Y(tempSelectTable);
        Qjo sentKeys = new Qjo();
        if (rows.Length > 0)
        {
          // Column names come from the first row and are used for every row.
          string[] columnNames = rows[0].mt("*");
          for (int index = 0; index < rows.Length; ++index)
          {
            QLj row = rows[index];
            string etag = row.md("etag");
            string url = this.O(columns, (object) row, tableHref, version);
            body.mE("--changeset_" + changesetId + "\r\n");
            body.mE("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
            // Content-ID is the 1-based row position, so the first row is 1.
            body.mE("PATCH " + url + " HTTP/1.1\r\nHost: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (index + 1).ToString() + "\r\n");
            if (contentType.Equals("application/atom+xml"))
              body.mE("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
            else
              body.mE("accept: application/json\r\n");
            if (useEtags)
              body.mE(!Qbb.Pt(etag) ? "If-Match: " + etag + "\r\n" : "If-Match: *\r\n");
            body.mE("\r\n");
            // sentKeys records each row's identity in send order: Id set to the PATCH URL when p,
            // otherwise every key column's value. Results are later matched to these by position.
            if (this.p)
            {
              Qja keys = new Qja();
              keys.q("Id", url);
              sentKeys.Add((object) keys);
            }
            else
            {
              Qja keys = new Qja();
              Qjd names = keyColumns.r();
              while (names.oE())
              {
                string key = (string) names.of();
                string keyName = (string) keyColumns.Y(key);
                keys.q(keyName, row.md(keyName));
              }
              sentKeys.Add((object) keys);
            }
            string entry = this.N(rows[index], contentType, version, (object) serializer, columns, keyColumns, columnNames, "");
            // XML entries get an XML declaration in front.
            if (!Qbb.Pt(entry) && contentType.Contains("xml"))
              entry = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + entry;
            body.mE(entry + "\r\n\r\n");
          }
        }
        body.mE("--changeset_" + changesetId + "--\r\n\r\n");
        body.mE("--batch_" + batchId + "--\r\n");
        this.h.AA("batchid", batchId);
        this.h.AA("postdata", body.ToString());
        this.h.AA("continueonerror", connection.md("continueonerror"));
        this.s(this.h);
        this.C.Clear();
        b.Kf((PW) new QgC(), this.h, (iE) this);
        tempTables.s("LastResultInfo");
        // The result columns are Id as VARCHAR(2000) when p, otherwise one VARCHAR(255) per key
        // column. O returns the table's full column list.
        iZ[] resultColumns = null;
        if (this.p)
          resultColumns = new iZ[1]{ new iZ("Id", "VARCHAR", 2000) };
        else
        {
          resultColumns = new iZ[keyColumns.T()];
          Qjd names = keyColumns.r();
          int columnIndex = 0;
          while (names.oE())
          {
            string key = (string) names.of();
            resultColumns[columnIndex++] = new iZ((string) keyColumns.Y(key), "VARCHAR", 255);
          }
        }
        iZ[] resultTableColumns = tempTables.O(resultColumns);
        string[] sourceKeys = new string[resultTableColumns.Length];
        int successIndex = -1;
        int errorMessageIndex = -1;
        // Each result column is mapped to a source. Success, ErrorStatusCode, ErrorMessage and
        // ErrorDescription get an empty key, and the positions of Success and ErrorMessage are
        // kept. Id and key columns map to their sentKeys names.
        for (int index = 0; index < resultTableColumns.Length; ++index)
        {
          if (resultTableColumns[index].M().Equals("Success"))
          {
            sourceKeys[index] = "";
            successIndex = index;
          }
          else if (resultTableColumns[index].M().Equals("ErrorStatusCode"))
          {
            sourceKeys[index] = "";
          }
          else if (resultTableColumns[index].M().Equals("ErrorMessage"))
          {
            sourceKeys[index] = "";
            errorMessageIndex = index;
          }
          else if (resultTableColumns[index].M().Equals("ErrorDescription"))
          {
            sourceKeys[index] = "";
          }
          else if (this.p && resultTableColumns[index].M().Equals("Id"))
          {
            sourceKeys[index] = "Id";
          }
          else if (keyColumns.ContainsValue((object) resultTableColumns[index].M()))
          {
            Qjd names = keyColumns.r();
            while (names.oE())
            {
              string key = (string) names.of();
              string keyName = (string) keyColumns.Y(key);
              if (keyName.Equals(resultTableColumns[index].M()))
              {
                sourceKeys[index] = keyName;
                break;
              }
            }
          }
        }
        // Results and sent rows are paired by position up to the smaller count. For example, 3
        // rows sent and 2 results write 2 rows. Success is "True" only when error_message is
        // empty.
        int count = this.C.u() > sentKeys.u() ? sentKeys.u() : this.C.u();
        for (int resultIndex = 0; resultIndex < count; ++resultIndex)
        {
          Qja keys = (Qja) sentKeys.W(resultIndex);
          QrF result = (QrF) this.C.D(resultIndex);
          string[] values = new string[resultTableColumns.Length];
          for (int index = 0; index < sourceKeys.Length; ++index)
          {
            if (!Qbb.Pt(sourceKeys[index]))
              values[index] = (string) keys.Y(sourceKeys[index]);
          }
          string error = result.q("error_message");
          if (successIndex > -1)
            values[successIndex] = Qbb.Pt(error) ? "True" : "False";
          if (errorMessageIndex > -1)
            values[errorMessageIndex] = error;
          tempTables.r("LastResultInfo", resultTableColumns, values);
        }
        tempTables.s(tempSelectTable);
      }
    }

    /// <summary>
    /// Returns the same fixed descriptor block as the search class.
    /// </summary>
    public string AC()
    {
      Qud qud = new Qud();
      qud.mE("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      qud.mE("<input name='*'               desc='Inputs may vary for various operations.' />");
      qud.mE("<output name='id'             desc='Id of the returned entity.' />");
      qud.mE("<output name='*'              desc='Entities may be returned with many values.' />");
      qud.mE("</rsb:info>");
      return qud.ToString();
    }

    /// <summary>
    /// Appends each row returned through the iE callback to C.
    /// </summary>
    public void ld(QLj t)
    {
      QrF row = ((QLu) (object) t).N();
      this.C.Add((object) row);
    }
  }
}
