/*
 * Writes to one NetSuite table: looks up the table's metadata, builds request records from the
 * query's rows and sends them through a synchronous or asynchronous service. Rows from the
 * metadata lookup and from push requests reach cjp through LZ, and LO clears cjp before each call
 * that fills it. For list tables, row values are merged into resources keyed by internal id before
 * the requests are built. Push mode sends only the first request and applies the returned records
 * to the connection; other modes hand every request to x.
 */
namespace dno150L
{
    internal class cTd : cdL, Lc, hd
	{
		/// <summary>
		/// Kept so UpdateRecords can write back to the same connection.
		/// </summary>
		private cQc connection;

        /// <summary>
        /// Always returns "".
        /// </summary>
        public string tO()
        {
            string result = "";
            return result;
        }

        public void LO(cQc c)
        {
            this.connection = c;
            W(c);

            string tableName = c.qy("table");
            string listName = "";

            g.SetAttr("tablename", tableName);
            g.SetAttr("connectionobject", cdX.F(c));

            // LZ appends each returned table description to cjp, so earlier results are cleared
            // first.
            cjp.Clear();
            ((cQA)(object)c).ue(new Lv(), g, this);

            // No match and more than one match both abort, so the entry read at index 0 below is
            // the only one.
            if (cjp.g() == 0)
            {
                throw new cwc("Unable to find a table that matches " + c.qy("tablename") + ".");
            }

            if (cjp.g() > 1)
            {
                throw new cwc("Only one table was requested yet information for multiple tables was returned when looking for " + c.qy("tablename") + ".");
            }

            // The name from the metadata replaces the one taken from the connection.
            cPv tableInfo = (cPv)cjp.T(0);
            tableName = tableInfo.GetAttr("tablename");

            // A hidden table stops the write before any request is built.
            if (cwv.T(tableInfo.GetAttr("ishidden"), true))
            {
                throw new cwc("The table [" + tableName + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True.");
            }

            // For custom tables the internal id is passed on to M and h below.
            bool isCustomTable = cwv.T(tableInfo.GetAttr("iscustomtable"), false);
            string customTableId = "";
            if (isCustomTable)
            {
                customTableId = ((cPv)cjp.T(0)).GetAttr("internalid");
            }

            cAu languageService = (cAu)c.qj("language.service");
            cPv query = languageService.qu("_query");
            g.SetAttr("limit", query.GetAttr("limit"));
            ckQ requests = new ckQ();
            ckQ fields = new ckQ();
            ckQ columns = new ckQ();
            ckG lists = new ckG();
            if (!cwv.cb(tableInfo.GetAttr("listname")))
            {
                listName = tableInfo.GetAttr("listname");
            }
            else if (isCustomTable && tableInfo.GetAttr("searchname").Equals("GetList"))
            {
                // A custom table without a listname but with a GetList search is treated as the
                // list customValueList.
                listName = "customValueList";
            }

            // Both branches call b alike; a custom table then takes the name CustomRecord, so
            // later code reads the real name from tableInfo.
            if (isCustomTable)
            {
                b(fields, columns, lists, this, tableName);
                tableName = "CustomRecord";
            }
            else
            {
                b(fields, columns, lists, this, tableName);
            }

            string namespaceUri = tableInfo.GetAttr("namespaceuri");
            uQ.hl mode = uQ.b(query);
            cPv[] rows = new cPv[1];
            cPv emptyRow = cjq.qP();
            cwv.N(cjq.DZ(), emptyRow, false);
            // Batch reads every source row from TempSelectTable; other modes use one row filled
            // from cjq.
            if (mode == uQ.hl.Batch)
            {
                rows = V(query.GetAttr("TempSelectTable"));
            }
            else
            {
                rows[0] = emptyRow;
            }

            // Picks the namespace node; for list tables it is the text before the first
            // underscore, e.g. item_pricing gives item.
            string baseName = tableName;

            // A custom record without a list is built straight from the rows by M.
            if (isCustomTable && listName.Equals(""))
            {
                requests = M(fields, "CustomRecord", namespaceUri, tableInfo.GetAttr("tablename"), customTableId, rows);
            }
            else
            {
                if (!cwv.cb(listName))
                {
                    g.SetAttr("listnames", listName);
                    if (tableName.IndexOf('_') > -1)
                    {
                        baseName = tableName.Substring(0, tableName.IndexOf('_'));
                    }
                }

                cuY nsNode = null;
                if (isCustomTable)
                {
                    nsNode = p("customList");
                }
                else
                {
                    nsNode = p(baseName);
                }

                ckG resources = new ckG();
                ckk enumerator = null;
                ckQ values = new ckQ();
                // Each distinct internalid enters ids once, in first-seen order; s builds
                // resources from them and MergeCustomFields copies row values in by internalid.
                if (!cwv.cb(listName))
                {
                    ckQ elems = new ckQ();
                    ckQ ids = new ckQ();
                    for (int i = 0; i < rows.Length; i++)
                    {
                        if (ids.Contains(rows[i].GetAttr("internalid")))
                        {
                            continue;
                        }

                        ids.Add(rows[i].GetAttr("internalid"));
                    }

                    resources = this.s(fields, nsNode, tableInfo.GetAttr("tablename"), ids, elems, this, listName, isCustomTable);
                    MergeCustomFields(resources, rows, elems, lists, nsNode, isCustomTable);
                }
                else
                {
                    // Without a list name no resources exist, so the loop below adds nothing.
                    values = p(lists, rows, nsNode, listName);
                }

                if (listName.Equals(""))
                {
                    this.s(lists, tableName, this, columns, fields, values, null);
                }

                // List resources are appended after any values built above, in the order
                // resources.s() yields their keys.
                enumerator = resources.s();
                while (enumerator.qn())
                {
                    string key = (string)enumerator.qr();
                    values.Add(resources.o(key));
                }

                requests = this.h(fields, nsNode, values, namespaceUri, isCustomTable ? tableInfo.GetAttr("internalid") : "");
            }

            Lc service = null;
            bool useAsync = false;
            // cNQ is used only when useasyncservices reads as true; otherwise, including when it
            // is absent, cNi is used.
            if (!cwv.cb(X.GetAttr("useasyncservices")))
            {
                useAsync = cwv.T(X.GetAttr("useasyncservices"), false);
            }

            if (useAsync)
            {
                service = new cNQ();
            }
            else
            {
                service = new cNi();
            }

            // Only the first request is sent, as record#; cjp is cleared because LZ, which h
            // reaches through this, refills it.
            if (mode == uQ.hl.Push)
            {
                g.SetAttr("record#", (string)requests.T(0));
                cjp.Clear();
                this.h(service, c, g, this);
                // Async results go to H; sync results in cjp are applied by UpdateRecords.
                if (useAsync)
                {
                    H(tableName, true);
                }
                else
                {
                    UpdateRecords();
                }
            }
            else
            {
                x(tableName, service, requests, this, true);
            }
        }

        /// <summary>
        /// Copies each row's attributes onto the resource with the same key, customList for custom
        /// lists and the row's internalid otherwise, skipping rows that have no resource. List
        /// attributes are rendered as XML under their path node, indexed attributes go to position
        /// listid - 1 or to the entry whose valueid matches, and the rest are set plainly.
        /// </summary>
        private void MergeCustomFields(ckG resources, cPv[] customFields, ckQ elems, ckG lists, cuY nsNode, bool isCustomList)
        {
            for (int i = 0; i < customFields.Length; i++)
            {
                cPv field = customFields[i];
                string key = isCustomList ? "customList" : field.GetAttr("internalid");
                string listId = field.GetAttr("listid");
                string valueId = field.GetAttr("valueid");
                if (!resources.ContainsKey(key))
                {
                    continue;
                }

                cPv resource = (cPv)resources.o(key);
                string[] attrs = field.ListAttrs();
                // Reset for each row; caches the index of the entry whose valueid equals this
                // row's, so later attributes reuse it.
                int valueIndex = -1;
                for (int j = 0; j < attrs.Length; j++)
                {
                    // lists maps a lowercase attribute name to an underscore-separated node path.
                    if (lists.ContainsKey(attrs[j].ToLower()))
                    {
                        string path = (string)lists.o(attrs[j].ToLower());
                        cuY node = nsNode;
                        // Walks from nsNode one segment at a time: addressbook_addr1 steps to
                        // p(nsNode, addressbook), then p(that node, addr1). A path starting with
                        // an underscore is taken whole, since only an underscore past position 0
                        // splits it.
                        while (path.Length > 0)
                        {
                            string part = "";
                            if (path.IndexOf('_') > 0)
                            {
                                part = path.Substring(0, path.IndexOf('_'));
                            }
                            else
                            {
                                part = path;
                            }

                            node = p(node, part);
                            if (path.IndexOf('_') > 0)
                            {
                                path = path.Substring(part.Length + 1);
                            }
                            else
                            {
                                path = path.Substring(part.Length);
                            }
                        }

                        XT xml = new XT();
                        xml.x("ResolveXPathOnSet=false");
                        xml.II(field.GetAttr(attrs[j], 0));
                        ckG namespaces = new ckG();
                        // The three platform prefixes are bound to namespaces built from the
                        // version attribute of X.
                        namespaces.N("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));
                        namespaces.N("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));
                        namespaces.N("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", X.GetAttr("version")));
                        xml.J("/[1]");
                        string value = this.w(node, "            ", xml, false, namespaces, false);
                        // listid is 1-based: listid 2 writes to index 1.
                        int index = cwv.cA(listId);
                        resource.SetAttr(attrs[j], value, index - 1);
                    }
                    else if (elems.Contains(attrs[j].ToLower()) && !cwv.cb(listId))
                    {
                        int index = cwv.cA(listId);
                        resource.SetAttr(attrs[j], field.GetAttr(attrs[j], 0), index - 1);
                    }
                    else if (elems.Contains(attrs[j].ToLower()) && !cwv.cb(valueId))
                    {
                        if (valueIndex > -1)
                        {
                            resource.SetAttr(attrs[j], field.GetAttr(attrs[j], 0), valueIndex);
                        }
                        else
                        {
                            // Every matching valueid entry gets the value and valueIndex ends at
                            // the last match; with no match the attribute is not set.
                            for (int k = 0; k < resource.GetAttrCount("valueid"); k++)
                            {
                                if (valueId.Equals(resource.GetAttr("valueid", k)))
                                {
                                    valueIndex = k;
                                    resource.SetAttr(attrs[j], field.GetAttr(attrs[j], 0), valueIndex);
                                }
                            }
                        }
                    }
                    else
                    {
                        resource.SetAttr(attrs[j], field.GetAttr(attrs[j], 0));
                    }
                }
            }
        }

        /// <summary>
        /// Applies the records in cjp in order: each record's XML goes to E on the XML of cjq.qS(),
        /// a non-empty baseref_internalid is set as netsuite:internalid, and qt is called once per
        /// record.
        /// </summary>
        private void UpdateRecords()
        {
            for (int i = 0; i < cjp.g(); i++)
            {
                cPv record = (cPv)cjp.T(i);
                cQw recordXml = ((cPP)(object)record).W();
                cQw targetXml = ((cPP)(object)cjq.qS()).W();
                targetXml.E(recordXml.J());
                if (!cwv.cb(record.GetAttr("baseref_internalid")))
                {
                    this.connection.tt("netsuite:internalid", record.GetAttr("baseref_internalid"));
                }

                this.connection.qt();
            }
        }

        /// <summary>
        /// Appends each row passed in to cjp, where LO counts and reads them.
        /// </summary>
        public void LZ(cPv c)
        {
            cjp.Add(c);
        }
    }
}
