/*
 * Turns an update request into OData calls, by one of two paths chosen from the query by BT.c. On
 * the single-record path it loads the table's column descriptions, adds a property or a navigation
 * link to cfy for each column with a value, and runs MvE. On the batch path it writes one
 * multipart body with one PATCH part per record in the temp table and sends it through Mvo. It
 * then pairs each result with its record's keys by position and writes the outcome into a
 * LastResultInfo temp table. Every yk call passes this instance as the Rp handler, so IR adds each
 * result to x, and x is cleared before each call. The relationships cache keeps its entries across
 * columns and across calls on the same instance.
 */
using ixterex;
using System;

namespace ixterex
{
    /// <summary>
    /// The class is responsible for processing the results of executing the Update protocol
    /// </summary>
    class MBv : MBH, WJ, Rp
    {
        // internal variables
        internal MYQ<String, MIn> relationships = new MYQ<String, MIn>(); // stores the relationship based on the destination table

        #region Element and AttributeHandler interface methods

        /// <summary>
        /// Processes the MIn update query created in the xml to be converted in real time
        /// to a update query that will be returned to the protocol through httprunner 
        /// update element
        /// </summary>
        /// <param name="element">actually a MdA that represents the update element from the xml</param>
        public void IA(MdA element)
        {

            this.Y(element);
            this.t(element);
        }

        /// <summary>
        /// Processes the MIn update query created in the xml to be converted in real time
        /// to a update query that will be returned to the protocol through httprunner 
        /// update element. Batch updates are sent as one multipart request.
        /// </summary>
        /// <param name="element">actually a MdA that represents the update element from the xml</param>
        public void t(MdA element)
        {

            // get xml elements
            MoX service = (MoX)element.Qy("language.service");
            MIn connection = service.AT("_connection");
            MIn query = service.AT("_query");
            // MX gets true as its second argument, so ETags are used unless the connection's
            // useetags value gives something else; this decides both whether etag columns are
            // skipped and whether If-Match headers are written.
            bool useEtags = MTH.MX(connection.GetAttr("useetags"), true);

            // process batch
            BT.IN operation = BT.c(query);
            // Any operation other than BT.IN.y takes the single-record path; BT.IN.y builds the
            // batch request in the else branch.
            if (operation != BT.IN.y)
            {
                cfy.SetAttr("query:table", query.GetAttr("table"));
                cfy.SetAttr("connectionobject", connection.GetAttr("connectionobject"));
                this.x.Clear();
                // WY fills x with one column description per column of the table; the loop below
                // reads them in order.
                element.yk(new WY(), cfy, this);
                for (int i = 0; i < x.d(); i++)
                {
                    MdQ column = (MdQ)x.U(i);
                    // Entity name and schema namespace come only from the first column, and only
                    // when both are present there.
                    if (i == 0 && !MTH.Mj(column.J("entityname")) && !MTH.Mj(column.J("schemanamespace")))
                    {
                        cfy.SetAttr("entityname", column.J("entityname"));
                        cfy.SetAttr("schemanamespace", column.J("schemanamespace"));
                    }
                    String dataType = column.J("other:datasourcedatatype");
                    if (MTH.Mj(dataType))
                    {
                        dataType = J(column.J("systemdatatype"));
                    }
                    String propertyName = column.J("other:int_columnname");
                    bool isCollection = false;
                    if (!MTH.Mj(column.J("other:iscollection")))
                    {
                        isCollection = MTH.MX(column.J("other:iscollection"), false);
                    }
                    if (isCollection)
                    {
                        // A collection column keeps its element type inside the marker, so a type
                        // T becomes "#Collection(T)".
                        dataType = "#Collection(" + dataType + ")";
                    }
                    String columnName = column.J("columnname");
                    // Properties whose internal name starts with "MelmeTro." are internal and are
                    // never sent; the id and etag checks below apply only when the column has no
                    // internal name and its column name is used instead.
                    if (!MTH.Mj(propertyName) && propertyName.StartsWith("MelmeTro."))
                    {
                        // internal columns are not sent
                        continue;
                    }
                    else if (MTH.Mj(propertyName))
                    {
                        propertyName = columnName;
                        // With n set the id goes in the entity URL rather than the body, and with
                        // ETags on the etag goes in the If-Match header, so neither is sent as a
                        // property.
                        if (propertyName.ToLower().Equals("id") && this.n)
                        {
                            // ignore this column
                            continue;
                        }
                        else if (propertyName.ToLower().Equals("etag") && useEtags)
                        {
                            // ignore this column
                            continue;
                        }
                    }

                    // Get the value
                    if ((B.AG(columnName) == null))
                    {
                        // do nothing if no value in column
                        continue;
                    }

                    // check to see if we are working on a navigation association
                    bool isNavigation = MTH.MX(column.J("other:isnavigation"), false);
                    if (isNavigation)
                    {
                        BT tables = new BT(B);
                        String linkValue = B.AG(columnName);
                        MIn[] links = new MIn[1];
                        // A value that contains "#temp" after its first character, or that starts
                        // with '<', '[' or '{', is read as a set of links through BT.k; any other
                        // value is a single link.
                        if (linkValue.ToLower().IndexOf("#temp") > 0 || linkValue.IndexOf('<') == 0 || linkValue.IndexOf('[') == 0 || linkValue.IndexOf('{') == 0)
                        {
                            links = tables.k(linkValue, columnName, propertyName, true, true);
                            tables.i(linkValue);

                        }
                        else if (this.n)
                        {
                            // A single link needs n; a value that is not already an http or https
                            // URL is turned into a full entity URL through the relationship for
                            // this column.
                            MIn link = B.AQ();
                            links[0] = link;
                            if (!(linkValue.ToLower().IndexOf("http://") == 0 || linkValue.ToLower().IndexOf("https://") == 0))
                            {
                                // build the entity url from the relationship
                                this.J(relationships, columnName, column.J("other:navigationentityset"), connection);
                                // J stores the relationship for columnName in the relationships
                                // cache and it is then read back from there, so a later column or
                                // call can reuse it.
                                MIn relationship = relationships.S(columnName);
                                linkValue = O(relationship.GetAttr("other:datasourcedatatype"), linkValue, a(connection), column.J("other:navigationentityset"));
                            }
                            link.SetAttr("id", linkValue);
                        }
                        else
                        {
                            // Without n a plain value can't be turned into an entity URL, so
                            // linking to an existing record fails here.
                            throw new MTn("UseIdUrl must be set to true in order to link to an existing record on insert or update.");
                        }

                        bool navigationIsCollection = MTH.MX(column.J("naviscollection"), false);
                        String contentType = q(connection, a(connection));
                        // e turns the links into link text for the navigation property in the
                        // connection's content type; empty text adds no link.
                        String linkText = e(column.J("other:navigationentityset"), element, links, propertyName, navigationIsCollection, contentType, "  ");
                        if (!MTH.Mj(linkText))
                        {
                            cfy.SetAttr("link#", linkText);
                        }
                    }
                    else
                    {
                        // Name, value and type are set together for each column so that the three
                        // entries stay aligned.
                        cfy.SetAttr("propertyname#", propertyName);
                        cfy.SetAttr("propertyvalue#", B.AG(column.J("columnname")));
                        cfy.SetAttr("propertytype#", dataType);
                    }
                }
                cfy.SetAttr("entityset", query.GetAttr("table"));
                // The entity id is worked out only after all properties and links are on cfy.
                cfy.SetAttr("id", this.h(false, cfy));


                // put the data into the transform as variables
                this.h(cfy);

                // now execute odata query and add the rows to the result doc
                this.x.Clear();
                // MvE runs the update, and its results reach x through IR.
                element.yk(new MvE(), cfy, this);

                // keep the input id when the result returned none
                if (this.n)
                {
                    // With n set, if the first result has an empty id, the id from the input is
                    // written to the output so the caller still gets one.
                    if (x.d() > 0)
                    {
                        MdQ result = (MdQ)x.U(0);
                        if (MTH.Mj(result.J("id")))
                        {
                            this.B.HT("id", this.B.AG("id"));
                        }
                    }
                }

                this.t();
            }
            else
            {
                // create batch body content
                Guid guid = Guid.NewGuid();
                // Fresh GUIDs give the batch boundary and the changeset boundary; every PATCH goes
                // into this single changeset.
                String batchId = guid.ToString();
                MnT body = new MnT();
                body.Qk("--batch_" + batchId + "\r\n");
                guid = Guid.NewGuid();
                String changesetId = guid.ToString();
                body.Qk("Content-Type: multipart/mixed; boundary=changeset_" + changesetId + "\r\n\r\n");

                // load the table to get updated
                String tempTable = query.GetAttr("TempSelectTable");
                String table = query.GetAttr("Table");
                // The bulk path reads its records from this temp table, so an empty name stops the
                // operation before anything is sent.
                if (tempTable.Equals(""))
                {
                    throw MvJ.d("Update", "Unable to determine the name of the temporary table used to perform the bulk operation.");
                }
                cfy.SetAttr("tablename", table);
                cfy.SetAttr("connectionobject", MBT.i(element));
                x.Clear();
                // WE looks up the table; if no match comes back the update throws, and otherwise
                // the table name is taken from the match.
                element.yk(new WE(), cfy, this);
                if (x.d() == 0)
                {
                    throw MvJ.d("Update", "Unable to find a table that matches {0}.", element.AG("tablename"));
                }
                table = ((MdQ)x.U(0)).J("tablename");

                // find out the base uri
                string tableHref = ((MdQ)x.U(0)).J("tablehref");
                string host = Mnn.J(tableHref, tableHref.IndexOf("://") + 3);
                if (host.IndexOf("/") > -1)
                {
                    host = Mnn.N(host, 0, host.IndexOf("/"));
                }

                // load the column descriptions to get the type of column
                MYF columnTypes = new MYF();
                MYF keyColumns = new MYF();
                double odataVersion = this.a(connection);
                String contentType = this.q(connection, odataVersion);
                    
                MBS columnInfo = new MBS();
                // S fills columnTypes, keyColumns and columnInfo for the table; the URL, the body
                // and the key matching below all read them.
                this.S(table, element, columnTypes, keyColumns, columnInfo);

                BT tables = new BT(B);
                MIn[] records = tables.a(tempTable);
                MYY recordKeys = new MYY();
                if (records.Length > 0)
                {
                    // The attribute names of the first record are used when writing the body of
                    // every record.
                    String[] attributeNames = records[0].ListAttrs("*");

                    // build the ODATA requests
                    
                    for (int i = 0; i < records.Length; i++)
                    {
                        MIn record = records[i];
                        String etag = record.GetAttr("etag");

                        // get the url to patch
                        String url = this.a(columnTypes, record, tableHref, odataVersion);

                        // Each record becomes one part: changeset boundary, part headers, then the
                        // PATCH line and its headers. Content-ID counts from 1, so the third
                        // record gets Content-ID 3.
                        body.Qk("--changeset_" + changesetId + "\r\n");
                        body.Qk("Content-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
                        body.Qk("PATCH " + url + " HTTP/1.1\r\n" +
                            "Host: " + host + "\r\nAccept-Encoding: gzip, deflate\r\nContent-Type: " + contentType + "\r\nContent-ID: " + (i + 1) + "\r\n");

                        if (contentType.Equals("application/atom+xml"))
                        {
                            body.Qk("accept: application/atom+xml,application/atomsvc+xml,application/xml\r\n");
                        }
                        else
                        {
                            body.Qk("accept: application/json\r\n");
                        }

                        if (useEtags)
                        {
                            // When the record has no etag, "If-Match: *" is sent.
                            body.Qk(MTH.Mj(etag) ? "If-Match: *\r\n" : "If-Match: " + etag + "\r\n");
                        }

                        // The blank line ends the headers of the inner request; its body follows.
                        body.Qk("\r\n");

                        // keep the keys of the record to match it with its result
                        if (this.n)
                        {
                            // The keys are stored in request order so each result can later be
                            // matched to its record by position. With n set the PATCH URL is
                            // stored as Id; otherwise the record's value for each key column is
                            // stored.
                            MYF keys = new MYF();
                            keys.J("Id", url);
                            recordKeys.Add(keys);
                        }
                        else
                        {
                            MYF keys = new MYF();
                            MYT keyEnum = keyColumns.S();
                            while (keyEnum.Ak())
                            {
                                String key = (String)keyEnum.AC();
                                String keyName = (String)keyColumns.a(key);
                                keys.J(keyName, record.GetAttr(keyName));
                            }
                            recordKeys.Add(keys);
                        }

                        // now get the right data to write out
                        String data = this.h(records[i], contentType, odataVersion, columnInfo, columnTypes, keyColumns, attributeNames, "");
                        // The XML declaration is added only to a non-empty body with an XML
                        // content type.
                        if (!MTH.Mj(data) && contentType.Contains("xml"))
                        {
                            data = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + data;
                        }
                        body.Qk(data + "\r\n\r\n");
                    }

                }

                // Closing boundaries end with "--", changeset first and then batch, as multipart
                // bodies require.
                body.Qk("--changeset_" + changesetId + "--\r\n\r\n");
                body.Qk("--batch_" + batchId + "--\r\n");
                this.cfy.SetAttr("batchid", batchId);
                this.cfy.SetAttr("postdata", body.ToString());
                this.cfy.SetAttr("continueonerror", connection.GetAttr("continueonerror"));

                // now execute odata query and add the rows to the result doc
                this.h(this.cfy);
                this.x.Clear();
                // Mvo sends the batch, and IR puts one result per returned part into x.
                element.yk(new Mvo(), this.cfy, this);


                // create temp table
                tables.b("LastResultInfo");
                RF[] resultColumns = null;
                // The result rows are keyed by Id (up to 2000 characters) when n is set, or by one
                // VARCHAR(255) column for each key column otherwise.
                if (this.n)
                {
                    resultColumns = new RF[1];
                    resultColumns[0] = new RF("Id", "VARCHAR", 2000);
                }
                else
                {
                    resultColumns = new RF[keyColumns.c()];
                    MYT keyEnum = keyColumns.S();
                    int index = 0;
                    while (keyEnum.Ak())
                    {
                        String key = (String)keyEnum.AC();
                        resultColumns[index++] = new RF((String)keyColumns.a(key), "VARCHAR", 255);
                    }
                }
                RF[] tableColumns = tables.t(resultColumns);

                // get the index of the Success, ErrorStatusCode, ErrorMessage, and ErrorDescription columns and
                // update them with the right value
                String[] valueKeys = new String[tableColumns.Length];
                // valueKeys gives, for each table column, the key name whose value goes in it;
                // status columns get "" so no key value is copied into them. The loop also finds
                // where Success and ErrorMessage are.
                int successIndex = -1, errorMessageIndex = -1;
                for (int index = 0; index < tableColumns.Length; index++)
                {
                    if (tableColumns[index].p().Equals("Success"))
                    {
                        valueKeys[index] = "";
                        successIndex = index;
                    }
                    else if (tableColumns[index].p().Equals("ErrorStatusCode"))
                    {
                        valueKeys[index] = "";
                    }
                    else if (tableColumns[index].p().Equals("ErrorMessage"))
                    {
                        valueKeys[index] = "";
                        errorMessageIndex = index;
                    }
                    else if (tableColumns[index].p().Equals("ErrorDescription"))
                    {
                        valueKeys[index] = "";
                    }
                    else if (this.n && tableColumns[index].p().Equals("Id"))
                    {
                        valueKeys[index] = "Id";
                    }
                    else if (keyColumns.ContainsValue(tableColumns[index].p()))
                    {
                        // The matching key name is looked up by value, and the first match is
                        // used.
                        MYT keyEnum = keyColumns.S();
                        while (keyEnum.Ak())
                        {
                            String key = (String)keyEnum.AC();
                            String keyName = (String)keyColumns.a(key);
                            if (keyName.Equals(tableColumns[index].p()))
                            {
                                valueKeys[index] = keyName;
                                break;
                            }
                        }
                    }
                }

                // insert the errors into the temp table resultset by iterating through the both result sets
                int resultCount = x.d() > recordKeys.d() ? recordKeys.d() : x.d();
                // Only as many rows as the shorter of the two lists are written; 5 records with 4
                // results give 4 rows, matched by index.
                for (int r = 0; r < resultCount; r++)
                {
                    MYF keys = (MYF)recordKeys.U(r);
                    MdQ result = (MdQ)x.q(r);
                    String[] values = new String[tableColumns.Length];
                    for (int i = 0; i < valueKeys.Length; i++)
                    {
                        if (!MTH.Mj(valueKeys[i]))
                        {
                            values[i] = (String)keys.a(valueKeys[i]);
                        }
                    }
                    String errorMessage = result.J("error_message");
                    if (successIndex > -1)
                    {
                        // A result with an empty error_message counts as a success, "True"; any
                        // message gives "False" and is copied into ErrorMessage.
                        values[successIndex] = MTH.Mj(errorMessage) ? "True" : "False";
                    }
                    if (errorMessageIndex > -1)
                    {
                        values[errorMessageIndex] = errorMessage;
                    }
                    tables.i("LastResultInfo", tableColumns, values);
                }


                // output the result
                tables.b(tempTable);
            }
        }

        /// <summary>
        /// Returns the description of the inputs and outputs of the operation
        /// </summary>
        /// <returns>the info description</returns>
        public string xu()
        {
            MnT info = new MnT();
            // The description is built from fixed text, so every call returns the same string.
            info.Qk("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
            info.Qk("<input name='*'               desc='Inputs may vary for various operations.' />");
            info.Qk("<output name='id'             desc='Id of the returned entity.' />");
            info.Qk("<output name='*'              desc='Entities may be returned with many values.' />");
            info.Qk("</rsb:info>");
            return info.ToString();
        }

        #endregion

        public void IR(MIn item)
        {
            // Each item must be an MIE; its h() result is added to x, which is how yk results
            // reach the loops above.
            MdQ result = ((MIE)item).h();
            x.Add(result);
        }
    }
}
