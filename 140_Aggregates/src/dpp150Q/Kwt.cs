/*
 * Runs a select against GP and writes result rows out through d.jn, committing each with d.UO. It
 * rejects JOIN, GROUP BY and ORDER BY, then loads metadata for m into columnNames and columnTypes,
 * keyed by "gp:" plus the lower-cased gpitem. The request then goes one of three ways: summaries
 * use KNc with criteria, sales lines fetch the document by id with KNv and parse it through h, YX
 * and E, and single records fetch by id with KNv. Summaries and single records are read by
 * ReadRows, which reparses Lines-typed columns into nested XML through AppendLines. Callback
 * failures are kept in parseError.
 */
namespace dpp150Q
{
    using System;

    class Kwt : KwX, li, NQ, lQ
    {
        private KgX rows = new KgX();
        private Kgj columnNames = new Kgj();
        private Kgj columnTypes = new Kgj();
        private Kgj lineColumnNames = new Kgj();
        private Kgj lineColumnTypes = new Kgj();
        private Kgz linesXml = new Kgz();
        private bool readingLines = false;
        private string parseError = "";
        private string elementPath = "";
        private bool inRecord = false;
        private string subId = "";
        private string sequenceNumber = "";
        private la parser;
        private string recordElement;

        public void Ym(Kaf context) {
            I(context);
            bool summaryOnly = KbK.ll(X.GetAttr("summaryOnly"), false);
            bool isSummaries = KbK.ll(X.GetAttr("issummaries"), false);
            // Summary mode is dropped when a specific summary key is supplied. That key is
            // select_summary without a subkey and select_summary_subid with one.
            if (KbK.lB(context.XY("subkey")))
            {
                if (isSummaries && !KbK.lB(R.GetAttr("select_summary")))
                {
                    isSummaries = false;
                }
            }
            else
            {
                if (!KbK.lB(R.GetAttr("select_summary_subid")))
                {
                    isSummaries = false;
                }
            }
            bool isSalesLines = KbK.ll(X.GetAttr("issaleslines"), false);
            bool isJoin = KbK.ll(R.GetAttr("isJoin"), false);
            bool hasGroupBy = !KbK.lB(R.GetAttr("GroupBy"));
            bool hasOrderBy = !KbK.lB(R.GetAttr("OrderBy"));
            if (isJoin || hasGroupBy || hasOrderBy)
            {
                throw new KUm("GROUP BY, ORDER BY, and JOIN are not supported for Dynamics GP.");
            }
			
			rows.Clear();
			
			KjK[] columns = GetColumns(m);
			MapColumns(columns, columnNames, columnTypes);
			// Cleared again so that rows holds only what the following BS call delivers through
			// YO.
			rows.Clear();
            
			if (isSummaries || summaryOnly)
            {   
				// The criteria come from the R attribute named "criteria_" + criteriaorder; for
				// example, criteriaorder "2" reads criteria_2.
				string criteriaOrder = X.GetAttr("criteriaorder");
                X.SetAttr("criteria", R.GetAttr("criteria_" + criteriaOrder));
                context.BS(new KNc(), X, this);
                ReadRows();
            }
            else if (isSalesLines)
            {
                // Set so that h recognises each line element of the response as a record.
                recordElement = Kgw.r(m, 0, m.Length - 1);
                string documentId = R.GetAttr("select_id");
                if (KbK.lB(documentId))
                {
                    throw new KUm("The document Id must be supplied when querying line tables.");
                }
                if (!KbK.lB(context.XY("subkey")))
                {
                    // For lines subid is optional. When it is set, E commits only the line whose
                    // sequence number equals it.
                    subId = R.GetAttr("select_subid");
                }
                X.SetAttr("id", documentId);
                context.BS(new KNv(), X, this);
                ReadLines();
            }
            else
            {
                X.SetAttr("id", R.GetAttr("select_id"));
                if (!KbK.lB(context.XY("subkey")))
                {
                    subId = R.GetAttr("select_subid");
                    if (KbK.lB(subId))
                    {
                        throw new KUm("The column " + context.XY("subkey") + " must be specified.");
                    }
                    X.SetAttr("subid", subId);
                }
                context.BS(new KNv(), X, this);
                ReadRows();
            }
        }

        /// <summary>
        /// Parses the first row's gp:response with this object as handler. readingLines is false on
        /// this path, so values go straight to d.jn and E commits each line.
        /// </summary>
        private void ReadLines()
        {
            Kyj row = (Kyj)rows.H(0);
            string response = row.J("gp:response");
            if (KbK.lB(response))
            {
                throw new KUm("The response of the table " + m + " is empty or null.");
            }
            
			parser = new la(this);
            parser.a(false);
            parser.r(response);
            // Handler errors do not stop the parser, so the last one stored is thrown only after
            // parsing.
            if (!KbK.lB(parseError))
            {
                throw new KUm(parseError);
            }
        }

        /// <summary>
        /// For each row, every gp:* key found in columnNames writes its value to the mapped column,
        /// and d.UO commits the row. Keys without metadata are skipped.
        /// </summary>
        private void ReadRows()
        {
            for (int rowIndex = 0; rowIndex < rows.g(); rowIndex++)
            {
                Kyj row = (Kyj)rows.H(rowIndex);
                KgX keys = row.Z("gp:*");
                for (int keyIndex = 0; keyIndex < keys.g(); keyIndex++)
                {
                    string key = keys.H(keyIndex).ToString();
                    if (columnNames.ContainsKey(key))
                    {
                        string value = row.J(key);
                        string column = columnNames.J(key).ToString();
                        string type = columnTypes.J(key).ToString();
                        // Lines-typed values are XML and are stored as nested row XML.
                        if (type.Equals("Lines"))
                        {
                            AppendLines(column, value);
                        }
                        else if (Kgw.o(column, "CreditLimitType") && value.Equals("CreditLimitSpecialAmount"))
                        {
                            value = row.J("gp:creditlimit_item");
                            d.jn(column, value);
                        }
                        else if (Kgw.o(column, "MaximumWriteoffType") && value.Equals("MaximumWriteoffSpecialAmount"))
                        {
                            value = row.J("gp:maximumwriteoff_item");
                            d.jn(column, value);
                        }
                        else
                        {
                            d.jn(column, value);
                        }
                    }
                }
                d.UO();
            }
        }

        /// <summary>
        /// Switches the handlers into lines mode with record element m + "Line" and loads metadata
        /// for the m + "Lines" table. The parsed rows are wrapped in an element named after that
        /// table; for m "SalesOrder" the value is shaped like
        /// &lt;SalesOrderLines&gt;&lt;Row&gt;&lt;Col&gt;v&lt;/Col&gt;&lt;/Row&gt;&lt;/SalesOrderLines&gt;.
        /// </summary>
        private void AppendLines(string column, string xml)
        {
            string linesTable = m + "Lines";
            recordElement = m + "Line";
            readingLines = true;
            KjK[] columns = GetColumns(linesTable);
            MapColumns(columns, lineColumnNames, lineColumnTypes);
            linesXml = new Kgz();
            linesXml.SA("<").SA(linesTable).SA(">");
            parser = new la(this);
            parser.a(false);
            parser.r(xml);
            linesXml.SA("</").SA(linesTable).SA(">");
            d.jn(column, linesXml.ToString());
        }

        private KjK[] GetColumns(string table)
        {
            KjK query = d.UP();
            query.SetAttr("connectionobject", KNz.p(d));
            query.SetAttr("query:table", table);
            KjK[] columns = ((Kam)(object)d).jP(new lU(), query);
            return columns;
        }

        public void YO(KjK row)
        {
            Kyj item = ((KjR)row).p();
            rows.Add(item);
        }

        public string qW()
        {
            string result = "";
            return result;
        }

        /// <summary>
        /// Each column gets the key "gp:" + lower-cased gpitem, or columnname when gpitem is empty.
        /// For gpitem "Address_City" with columnname "City", "gp:address_city" maps to "City". A
        /// missing gptype is stored as "".
        /// </summary>
        private void MapColumns(KjK[] columns, Kgj names, Kgj types)
        {
            for (int index = 0; index < columns.Length; index++)
            {
                Kyj column = ((KjR)columns[index]).p();
                string columnName = column.J("columnname");
                string gpItem = column.J("other:gpitem");
                string gpType = column.J("other:gptype");
                if (KbK.lB(gpItem))
                {
                    gpItem = columnName;
                }
                if (KbK.lB(gpType))
                {
                    gpType = "";
                }
                gpItem = gpItem.ToLower();
                names.w("gp:" + gpItem, columnName);
                types.w("gp:" + gpItem, gpType);
            }
        }

        /// <summary>
        /// Text inside a record is keyed by the current elementPath. In lines mode it becomes a
        /// column element in linesXml; otherwise it goes to d.jn. A caught error replaces
        /// parseError, so only the last one is kept.
        /// </summary>
        public void YX(byte[] data)
        {
            try
            {
                if (inRecord)
                {
                    string text = KbK.lN(KbK.lh(data, "utf-8"));
                    string key = "gp:" + elementPath.ToLower();
                    if (readingLines)
                    {
                        if (lineColumnNames.ContainsKey(key))
                        {
                            string column = lineColumnNames.J(key).ToString();
                            linesXml.SA("<").SA(column).SA(">");
                            linesXml.SA(text);
                            linesXml.SA("</").SA(column).SA(">");
                        }
                    }
                    else
                    {
                        if (columnNames.ContainsKey(key))
                        {
                            // Any key ending in "sequencenumber" is remembered for the subId check
                            // in E.
                            if (key.EndsWith("sequencenumber"))
                            {
                                sequenceNumber = text;
                            }
                            string column = columnNames.J(key).ToString();
                            d.jn(column, text);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                parseError = KbK.RB(ex);
            }
        }

        /// <summary>
        /// The record element opens a record, and in lines mode it also opens a Row. Nested
        /// elements extend elementPath with "_", so &lt;a:Key&gt;&lt;a:Id&gt; gives "Key_Id". Each
        /// attribute becomes elementPath + "_" + name, and only the text after the first colon of
        /// its value is kept, so "a:Open" becomes "Open".
        /// </summary>
        public void h(string namespaceUri, string localName, string qualifiedName, bool skip)
        {
            try
            {
                if (!skip)
                {
                    if (localName.Equals(recordElement))
                    {
                        inRecord = true;
                        if (readingLines)
                        {
                            linesXml.SA("<Row>");
                        }
                    }
                    else if (inRecord)
                    {
                        if (elementPath.Equals(""))
                        {
                            elementPath = localName;
                        }
                        else
                        {
                            elementPath = elementPath + "_" + localName;
                        }
                        int attributeCount = parser.F();
                        for (int index = 0; index < attributeCount; index++)
                        {
                            string attributeName = parser.c(index);
                            string attributeValue = parser.H(index);
                            int colon = attributeValue.IndexOf(":");
                            if (colon != -1)
                            {
                                attributeValue = Kgw.J(attributeValue, colon + 1);
                            }
                            string key = "gp:" + (elementPath + "_" + attributeName).ToLower();
                            if (readingLines)
                            {
                                if (lineColumnNames.ContainsKey(key))
                                {
                                    string column = lineColumnNames.J(key).ToString();
                                    linesXml.SA("<").SA(column).SA(">");
                                    linesXml.SA(attributeValue);
                                    linesXml.SA("</").SA(column).SA(">");
                                }
                            }
                            else
                            {
                                if (columnNames.ContainsKey(key))
                                {
                                    string column = columnNames.J(key).ToString();
                                    d.jn(column, attributeValue);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                parseError = KbK.RB(ex);
            }
        }

        /// <summary>
        /// At the record end, lines mode closes the Row. Otherwise the record is committed when
        /// there is no subId or when its sequence number equals subId, and cleared when it does not
        /// match.
        /// </summary>
        public void E(string namespaceUri, string localName, string qualifiedName, bool skip)
        {
            if (!skip)
            {
                try
                {
                    if (inRecord)
                    {
                        if (localName.Equals(recordElement))
                        {
                            inRecord = false;
                            if (readingLines)
                            {
                                linesXml.SA("</Row>");
                            }
                            else
                            {
                                if (KbK.lB(subId))
                                {
                                    d.UO();
                                }
                                else if (subId.Equals(sequenceNumber))
                                {
                                    d.UO();
                                }
                                else
                                {
									d.Uf().ClearAttrs("*");
                                }
                            }
                        }
                        else if (elementPath.Equals(localName))
                        {
                            // Leaving an element drops its segment from the path, so "Key_Id"
                            // becomes "Key" and "Key" becomes "".
                            elementPath = "";
                        }
                        else if (elementPath.EndsWith("_" + localName, System.StringComparison.Ordinal))
                        {
                            // Removes the last path part.
                            elementPath = elementPath.Substring(0, elementPath.Length - localName.Length - 1);
                        }
                    }
                }
                catch (Exception ex)
                {
                    parseError = KbK.RB(ex);
                }
            }
        }

        /// <summary>
        /// The remaining handler callbacks are deliberately empty.
        /// </summary>
        public void YS(string value)
        {
        }

        public void Bz(string name, string value)
        {
        }

        public void YW(string value)
        {
        }

        public void BC(int code, string value)
        {
        }

        public void Bk(string name, string[] values)
        {
        }

        public void Yl(string value)
        {
        }

        public void Yn(string value)
        {
        }

        public void Yf(string value)
        {
        }

        public void BD(string name, string value)
        {
        }
	}
}
