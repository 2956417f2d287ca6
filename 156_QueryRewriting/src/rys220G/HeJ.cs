/*
 * Three handler classes share one pattern: xy calls h(pyX), puts request values into dnn, hands
 * `this` to nP, and then reads state that its xi method has built up. HeJ collects field metadata
 * rows into a list indexed by row number and writes them out as an .rsd schema text, one attr
 * element per column. Hey runs a function in one of three ways: it resumes a stored iterator for
 * the next page, runs a rewritten select whose rows are cached and replayed by b(), or runs a
 * direct call through a new iterator that is stored for paging. Hes picks a handler from the
 * operation name and replays the rows it collected. In each class, xy must reset the per-call
 * collections before nP so that rows from an earlier call do not mix in.
 */
using System;
using System.Xml.XPath;

namespace rys220G
{
    /// <summary>
    /// Builds a schema file from column metadata. xi fills _columnMetaData one column per incoming
    /// row, and xy turns each entry into an attr line whose length, type and initial-value
    /// attributes come from that metadata.
    /// </summary>
    class HeJ : Hex, sv, KT
    {
        /// <summary>
        /// The same empty-string body appears in all three classes.
        /// </summary>
        public string dt()
        {
            string file = "";

            return file;
        }

        /// <summary>
        /// The Location check comes before the metadata call, so a missing folder fails before any
        /// request is made. The table name set in dnn here is also the name used in the script and
        /// the output messages.
        /// </summary>
        public void xy(Pyl pyX)
        {
            h(pyX);

            // Paired with the Tu.k call near the end. Both carry the "CreateSchema" tag and
            // bracket the metadata fetch and the text building.
            dnm.r(Tu.u, "CreateSchema");

            string collName = pyX.sz("table");
            // Both values must be in dnn before the nP call further down, which receives dnn.
            dnn.OO("param:tabname", collName);
            dnn.OO("Function", "DDIF_FIELDINFO_GET");

            // Must be a fresh list, because getOrCreateColumnMeta reuses any entry whose index
            // already exists, so leftovers from an earlier call would be overwritten in place
            // rather than replaced.
            _columnMetaData = new Pbo();

            // The folder only shapes the path reported back as schemafile. The text itself is
            // handed to bl.p with the bare file name.
            string strFileLoc = dnm.nW("Location");
            if (As.Uz(strFileLoc))
            {
                throw HeA.N("CreateQuerySchema", "The Location connection property must be specified. The Location is the folder where schema files are created.");
            }

            ((PyJ)pyX).nP(new HgK(), dnn, this);

            // An empty or missing TableDescription falls back to a generated phrase, and the
            // description attribute gets a trailing period either way.
            string strDesc = pyX.sz("TableDescription");
            if (strDesc == null || strDesc.Equals(""))
            {
                strDesc = "The SAP table " + collName;
            }

            // Appends the PbH.N() separator only when it is missing, so the file name joins as its
            // own path segment whether or not the user typed a trailing separator.
            if (!strFileLoc.EndsWith(PbH.N()))
            {
                strFileLoc += PbH.N();
            }

            // schName serves as both the file stem and the info title. A leading underscore
            // triggers PbT.U(schName, 1) before ".rsd" is added.
            string schName = As.PP(collName);
            if (schName.StartsWith("_"))
            {
                schName = PbT.U(schName, 1);
            }
            // rsdFile keeps only the bare name for bl.p, while strFileLoc grows into the full path
            // used in the result and message.
            string rsdFile = schName + ".rsd";
            strFileLoc += rsdFile;

            // Set only when ReadTableFunction is non-empty and differs from RFC_READ_TABLE. In
            // that case, lengths and zero-fill widths below use OUTPUTLEN (dnp) instead of LENG
            // (M).
            bool bIgnoreQuotas = false;
            if (!As.Uz(dnm.nW("ReadTableFunction")) && !dnm.nW("ReadTableFunction").Equals("RFC_READ_TABLE"))
            {
                bIgnoreQuotas = true;
            }
            
            // The info header holds the title, description and a fixed version attribute. The attr
            // lines are added between it and the closing tag written after the loop.
            PbZ strRSDData = new PbZ();
            strRSDData.vE("<api:script xmlns:api=\"http://apiscript.com/ns?v1\">\n\n");
            strRSDData.vE("  <api:info title=\"" + schName + "\" other:version=\"" + "20" + "\" description=\"" + As.Pd(strDesc) + ".\">\n\n");
            // bShowRsdMsg makes sure the editable-columns hint is written once, right before the
            // first non-key attr line.
            string colQ = "", columnData;
            bool bShowRsdMsg = false;
            // Visits columns in the order xi created them, which is the order of the incoming row
            // numbers.
            for (int j = 0; j < _columnMetaData.G(); j++)
            {
                columnData = "";
                Hex.IO columnMeta = (Hex.IO)_columnMetaData.p(j);
                string dbDataType = columnMeta.T();
                // The length starts as INTLEN (n). With the override flag set and INTTYPE not "s"
                // or "b", it becomes OUTPUTLEN. Otherwise, INTTYPE C or N switches it to LENG.
                // Example: INTTYPE C, INTLEN 20, LENG 10 and default read function gives length
                // 10.
                int length = columnMeta.n;

                if (bIgnoreQuotas && !columnMeta.V.Equals("s") && !columnMeta.V.Equals("b"))
                {
                    length = columnMeta.dnp;
                }
                else if (columnMeta.V.Equals("C") || columnMeta.V.Equals("N"))
                {
                    length = columnMeta.M;
                }

                // prec is read by index 0 to 2 in the branches below. The string branch uses only
                // [1] and [2] with the computed length.
                int[] prec = Fou.U(dnm, Fou.o(dbDataType), null, null, null, false);

                if (dbDataType.Equals("string"))
                {
                    colQ = ll.a(Fou.o(dbDataType), length, prec[1], prec[2]);
                }
                else if ("int".Equals(columnMeta.T()) || "double".Equals(columnMeta.T()) || "decimal".Equals(columnMeta.T()))
                {
                    // Numeric columns get the width as length + 2, the precision as length, and
                    // columnMeta.r() as the third value. For example, int with length 4 gives
                    // ll.a(type, 6, 4, r()).
                    colQ = ll.a(Fou.o(dbDataType), length + 2, length, columnMeta.r());
                }
                else
                {
                    colQ = ll.a(Fou.o(dbDataType), prec[0], prec[1], prec[2]);
                }

                // Key columns carry key="true" and never trigger the hint. Non-key columns have
                // columnData left empty.
                if (columnMeta.k)
                {
                    columnData = " key=\"true\"";
                }
                else if (!bShowRsdMsg)
                {
                    strRSDData.vE("    <!--You may add to or remove from the columns below.-->\n");
                    bShowRsdMsg = true;
                }

                // Key columns keep an empty initialvalue. Among the branches below, the first
                // match wins, and the DATATYPE tests come before the INTTYPE tests.
                string initValue = "";
                if (!columnMeta.k)
                {
                    // For these decimal-like DATATYPEs the value is "0" followed by "." and
                    // columnMeta.r() zeros. r() of 2 gives "0.00"; r() of 0 leaves "0".
                    if (columnMeta.p.Equals("QUAN") ||
                    columnMeta.p.Equals("DEC") ||
                    columnMeta.p.Equals("D34D") ||
                    columnMeta.p.Equals("D34R") ||
                    columnMeta.p.Equals("D34S") ||
                    columnMeta.p.Equals("D16D") ||
                    columnMeta.p.Equals("D16R") ||
                    columnMeta.p.Equals("D16S")
                    )
                    {
                        initValue = "0";

                        // The point is added only on the first pass, so no dot appears when the
                        // loop does not run.
                        for (int t = 0; t < columnMeta.r(); t++)
                        {
                            if (t == 0)
                            {
                                initValue += ".";
                            }

                            initValue += "0";
                        }
                    }
                    else if (columnMeta.T().Equals("int"))
                    {
                        initValue += "0";
                    }
                    else if (columnMeta.p.Equals("TIMS"))
                    {
                        initValue = "000000";
                    }
                    else if (columnMeta.p.Equals("DATS"))
                    {
                        initValue = "00000000";
                    }
                    else if (columnMeta.V.Equals("N") ||
                    columnMeta.V.Equals("P") ||
                    columnMeta.V.Equals("N") ||
                    columnMeta.V.Equals("X") ||
                    columnMeta.V.Equals("D") ||
                    columnMeta.V.Equals("T")
                    )
                    {
                        // The width rule matches the one used for length above, so the fill agrees
                        // with the declared column size.
                        int bitCount = columnMeta.M;
                        if (bIgnoreQuotas)
                        {
                            bitCount = columnMeta.dnp;
                        }

                        for (int t = 0; t < bitCount; t++)
                        {
                            initValue += "0";
                        }
                    }
                    else if (columnMeta.V.Equals("C"))
                    {
                        int bitCount = columnMeta.M;
                        if (bIgnoreQuotas)
                        {
                            bitCount = columnMeta.dnp;
                        }

                        for (int t = 0; t < bitCount; t++)
                        {
                            initValue += " ";
                        }
                    }
                    else if (columnMeta.V.Equals("F"))
                    {
                        //Many 0's after decimal
                        initValue = "0.000000000E+00";
                    }
                }

                // Starts with a closing quote because it is appended right after readonly="true,
                // so it finishes that attribute and then adds datatype, abaptype, leng, outputlen
                // and initialvalue.
                string output = "\" other:datatype=\"" + columnMeta.p +
                "\" other:abaptype=\"" + columnMeta.V +
                "\" other:leng=\"" + columnMeta.M +
                "\" other:outputlen=\"" +
                 columnMeta.dnp +
                 "\" other:initialvalue=\"" + initValue + "\"";

                // E is null when Hex.T returned the FIELDNAME unchanged in xi, so internalname
                // falls back to the display name w. An empty FIELDTEXT makes the description fall
                // back to w as well.
                if (columnMeta.E == null)
                {
                    strRSDData.vE("    <attr name=\"" + As.UP(columnMeta.w, false, true) + "\" xs:type=\"" + columnMeta.T() + "\" " + colQ + columnData +
                        " description=\"" + (columnMeta.A.Equals("") ? columnMeta.w : As.Pd(columnMeta.A)) +
                        "\" other:internalname=\"" + columnMeta.w + "\" readonly=\"true" + output + "\"/>\n");
                }
                else
                {
                    strRSDData.vE("    <attr name=\"" + As.UP(columnMeta.w, false, true) + "\" xs:type=\"" + columnMeta.T() + "\" " + colQ + columnData +
                        " description=\"" + (columnMeta.A.Equals("") ? columnMeta.w : As.Pd(columnMeta.A)) +
                        "\" other:internalname=\"" + columnMeta.E + "\" readonly=\"true" + output + "\"/>\n");
                }
            }

            // Closes the info block, then writes a GET script that sets the upper-cased table name
            // and calls sapadoRFCGetTable with a push. The final tag closes the outer script
            // element.
            strRSDData.vE("  </api:info>\n\n\n\n");

            strRSDData.vE("<api:script method=\"GET\">\n  <api:set attr=\"table\" value=\"" + collName.ToUpper() + "\"/>\n");
            strRSDData.vE("  <api:call op=\"sapadoRFCGetTable\">\n");
            strRSDData.vE("    <api:push/>\n");
            strRSDData.vE("  </api:call>\n");
            strRSDData.vE("\n</api:script>\n\n\n");

            strRSDData.vE("</api:script>");
            // Closes the "CreateSchema" bracket opened at the top, before bl.p is called.
            dnm.r(Tu.k, "CreateSchema");
            // Receives the finished text and rsdFile, not the full strFileLoc.
            bl.p(pyX, strRSDData.ToString(), rsdFile, 2, false);

            // columns reports the number of metadata entries, which equals the number of attr
            // lines written.
            pyX.dH("result", "success");
            pyX.dH("schemafile", strFileLoc);
            pyX.dH("columns", "" + _columnMetaData.G());
            
            pyX.dA("Schema: " + collName + ".rsd", "The schema " + strFileLoc + " was created.");
        }

        /// <summary>
        /// Takes rows of the DFIES_TAB table. Each row holds parallel Name and Value lists plus a
        /// Row number that picks which column entry in _columnMetaData receives the values.
        /// </summary>
        public void xi(PuP arg)
        {
            // Rows from any other table are ignored entirely.
            if (!As.Uz(arg.RA("Table")) && "DFIES_TAB".Equals(arg.RA("Table")))
            {
                // The loop walks the Name list, and each matching name reads the Value at the same
                // index.
                for (int x = 0; x < arg.RB("Name"); x++)
                {
                    // Values are applied only while the row number equals rowCounter.
                    if (As.UM(arg.RA("Row")) == rowCounter)
                    {
                        if ("FIELDNAME".Equals(arg.Od("Name", x)))
                        {
                            // Hex.T yields the display name. E is kept only when it differs from
                            // the raw FIELDNAME, which is what the schema writer checks for null.
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            string strColumnInternalName = arg.Od("Value", x);
                            string strFriendly = Hex.T(strColumnInternalName);
                            string strEnum = null;
                            if (!strColumnInternalName.Equals(strFriendly))
                            {
                                strEnum = strColumnInternalName;
                            }

                            colData.w = strFriendly; //The actual column name to be used.
                            colData.E = strEnum;     //The internal column name (used by the API).
                        }
                        // Each field is an independent if with its own getOrCreateColumnMeta call,
                        // so fields can arrive in any order within a row, and names not listed
                        // here are skipped.
                        if ("INTLEN".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            colData.n = As.UM(arg.Od("Value", x));
                        }
                        if ("LENG".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            colData.M = As.UM(arg.Od("Value", x));
                        }
                        if ("OUTPUTLEN".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            colData.dnp = As.UM(arg.Od("Value", x));
                        }
                        if ("INTTYPE".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            colData.V = arg.Od("Value", x);
                        }
                        if ("DATATYPE".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            colData.p = arg.Od("Value", x);
                        }
                        if ("FIELDTEXT".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            colData.A = arg.Od("Value", x);
                        }
                        if ("DECIMALS".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            colData.t = arg.Od("Value", x);
                        }
                        // Only the exact value "X" marks a key column. Any other value, including
                        // empty, sets k to false.
                        if ("KEYFLAG".Equals(arg.Od("Name", x)))
                        {
                            Hex.IO colData = getOrCreateColumnMeta(rowCounter);
                            if (arg.Od("Value", x).Equals("X"))
                            {
                                colData.k = true;
                            }
                            else
                            {
                                colData.k = false;
                            }
                        }
                    }
                    else
                    {
                        // On a new row number, rowCounter moves to it and x is stepped back, so
                        // the loop's x++ revisits the same entry under the new row. Example:
                        // rowCounter 0 and Row "1" at x=0 give x=-1, then x=0 matches.
                        rowCounter = As.UM(arg.RA("Row"));
                        x--;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the entry at iColNum if the list already has it. Otherwise it appends a new one
        /// at the end, so row numbers must arrive as 0, 1, 2 and so on without gaps for index and
        /// row to stay aligned.
        /// </summary>
        private Hex.IO getOrCreateColumnMeta(int iColNum)
        {
            Hex.IO colData;
            if (_columnMetaData.G() > iColNum)
            {
                colData = (Hex.IO)_columnMetaData.p(iColNum);
            }
            else
            {
                colData = new Hex.IO();
                _columnMetaData.Add(colData);
            }
            return colData;
        }

        Pbo _columnMetaData = new Pbo();
        /// <summary>
        /// Starts at 0, so the first row numbered 0 is applied without going through the retry
        /// step.
        /// </summary>
        int rowCounter = 0;
    }

    /// <summary>
    /// Runs a function and emits its result rows. Depending on the query and paging state, rows are
    /// streamed straight out with type conversion, cached and replayed by b(), or read page by page
    /// from a stored iterator.
    /// </summary>
    class Hey : Hex, sv, KT
    {
        public string dt()
        {
            string file = "";

            return file;
        }

        /// <summary>
        /// The first branch resumes paging, the second handles a rewritten select with cached rows,
        /// and the last makes a direct call through a new iterator stored for later pages.
        /// </summary>
        public void xy(Pyl pyX)
        {
            h(pyX);

            FxJ query = (FxJ)pyX.Rl("query");
            // Read before any branch because convertValue consults it on every date conversion.
            _ignoreInvalidDates = dnm.JE("IgnoreInvalidDates", false);

            FuZ[] columns = null;
            // columns is filled only when query.S() is true. Its one later use, the final else
            // branch, runs only in that case, and any failure while reading the query is rethrown
            // as AP.
            if (query.S())
            {
                try
                {
                    FvN myquery = query.C();

                    if (query.N() == FvK.SELECT_FROM_COLUMNS)
                    {
                        columns = dnm.f("", "", myquery.o());
                    }
                    else if (query.N() == FvK.SELECT_FUNC_FROM_COLUMNS)
                    {
                        columns = dnm.f("", "", myquery.o());
                    }
                    else
                    {
                        columns = dnm.f("", "", myquery.o()); 
                    }

                }
                catch (System.Exception e)
                {
                    throw new AP(e);
                }

                // The four sets collect hashed output columns (inputs), their table names, plain
                // output columns, and the ReturnTables filter.
                Fgc<string> inputs = new Fgc<string>();
                Fgc<string> tableOut = new Fgc<string>();
                Fgc<string> tableOrTableParams = new Fgc<string>();
                Fgc<string> outParams = new Fgc<string>();

                string[] allSpecifiedTables = null;

                //Cache returned tables
                if (!As.Uz(pyX.sz("ReturnTables")))
                {
                    // Entries are upper-cased, so only upper-case tablename attributes can match
                    // them in the Contains check below.
                    allSpecifiedTables = As.Po(pyX.sz("ReturnTables"), true);
                    for (int i = 0; i < allSpecifiedTables.Length; i++)
                    {
                        outParams.Add(allSpecifiedTables[i].ToUpper());
                    }
                }

                // col.b() values 2 and 6 are handled together, 1 only adds an input type, and
                // other values are skipped.
                foreach (FuZ col in columns)
                {
                    if (col.b() == 2 || col.b() == 6)
                    {
                        // A column with an other:tablename attribute belongs to a returned table.
                        // A column without one is collected as a plain output parameter.
                        string colTableName = col.cv("other:tablename");

                        if (!As.Uz(colTableName))
                        {
                            // With a non-empty ReturnTables list, columns of tables not in it are
                            // left out of both inputs and tableOut.
                            if (!(outParams.Fi() == 0) && !outParams.Contains(colTableName))
                            {
                                //We do not need output data from some returned columns because they are in tables
                            }
                            else
                            {
                                if (!inputs.Contains(col.C()))
                                {
                                    inputs.Add(col.C());
                                }

                                if (!tableOut.Contains(colTableName))
                                {
                                    tableOut.Add(colTableName);
                                }
                            }

                            // A name added earlier as a plain parameter is dropped once it appears
                            // as some column's table name, so it is not requested both ways.
                            if (tableOrTableParams.Contains(colTableName))
                            {
                                tableOrTableParams.Remove(colTableName);
                            }
                        }
                        else
                        {
                            tableOrTableParams.Add(col.C());
                        }

                        // Output conversion types are keyed by lower-cased column name, and q() of
                        // 16 is excluded. These types drive convertValue for every emitted row.
                        if (col.b() == 6 && col.q() != 16)
                        {
                            _outputColumnTypes.L(col.C().ToLower(), col.q());
                        }

                        // b() values 2 and 1 record input types, which setInputParam uses to
                        // reformat date values.
                        if (col.b() == 2)
                        {
                            _inputColumnTypes.L(col.C().ToLower(), col.q());
                        }
                    }
                    else if (col.b() == 1)
                    {
                        _inputColumnTypes.L(col.C().ToLower(), col.q());
                    }
                }

                // setJoinedParam writes nothing for an empty set. OutputParams is the only one of
                // the three that gets an explicit fallback value.
                setJoinedParam(dnn, inputs, "OutputHashKeys");
                setJoinedParam(dnn, tableOut, "OutputTables");
                if (tableOrTableParams.Fi() > 0)
                {
                    setJoinedParam(dnn, tableOrTableParams, "OutputParams");
                }
                else
                {
                    dnn.OO("OutputParams", "PushNone");
                }
            }

            //Paging
            string pagableOperation = pyX.sz("rows@next");
            // The statestore entry "iterator" is written by the last branch of this method, which
            // is what lets a later call with rows@next resume.
            Fgl paging = (Fgl)pyX.Rl("statestore");
            FdT pageData = (FdT)paging.dR("iterator");

            // Both a stored iterator and a non-empty rows@next are needed to resume. For example,
            // a first page of 50000 rows marks rows@next "50000", and the next call continues from
            // that same iterator at offset 50000.
            if (pageData != null && !As.Uz(pagableOperation) )
            {
                sendData(pageData.Y, As.UM(pagableOperation), dnm.Jl("PageSize", 50000), pyX, _outputColumnTypes);
            }
            //End of Paging

            else if (!query.S())
            {
                //We've got a re-written select statement.
                _streamRows = false;

                // _streamRows is now false, so xi caches rows for b() instead of emitting them.
                FTu[] prunedColumns = Hex.I(pyX, query.Y().Fz().o());

                Pbi htcols = new Pbi();
                for (int colIdx = 0; colIdx < prunedColumns.Length; colIdx++)
                {
                    string colName = prunedColumns[colIdx].L();
                    string tableName = prunedColumns[colIdx].cv("other:fieldname");
                    string inputTableName = prunedColumns[colIdx].cv("other:tablename");
                    bool bIsPseudoCol = prunedColumns[colIdx].YB();

                    // Only columns with both a fieldname and a tablename attribute that are not
                    // pseudo columns go into htcols, keyed by column name. Note that tableName
                    // holds the other:fieldname value and inputTableName holds the tablename.
                    if (!As.Uz(tableName) && !As.Uz(inputTableName) && !bIsPseudoCol)
                    {
                        IO colAndTable = new IO();
                        colAndTable.E = tableName;
                        colAndTable.C = inputTableName;
                        htcols.h(colName, colAndTable);
                    }
                    else if (As.UB(prunedColumns[colIdx].cv("IsPseudoColumn"), false))
                    {
                        //This is a pseudo column.
                        if (!As.Uz(pyX.sz(colName)))
                        {
                            dnn.OO("param:" + colName, pyX.sz(colName));
                        }
                    }
                }

                // Prefixes are comma-separated. When none are given, "INPUT_" is the only prefix
                // used.
                string table = pyX.sz("input_tables");
                if (As.Uz(table))
                {
                    table = "INPUT_";
                }

                string[] tables = As.Pj(table, ',');
                foreach (string inputTable in tables)
                {
                    // Picks every input whose name starts with the prefix, using the trailing "*"
                    // pattern.
                    string[] allInputParms = pyX.Qn().Rs(inputTable + "*");

                    for (int prmIdx = 0; prmIdx < allInputParms.Length; prmIdx++)
                    {
                        _inputValues.h(allInputParms[prmIdx], pyX.dF(allInputParms[prmIdx], 0));

                        // The lookup upper-cases the input name, so htcols can match only column
                        // names that are upper case. Unmatched inputs become "param:" followed by
                        // the name with the prefix cut off, for example "INPUT_MATNR" becomes
                        // "param:MATNR".
                        if (!htcols.ContainsKey(allInputParms[prmIdx].ToUpper()))
                        {
                            dnn.OO("param:" + allInputParms[prmIdx].Substring(inputTable.Length), pyX.sz(allInputParms[prmIdx]));
                        }
                        else
                        {
                            // Matched inputs are multi-row. Each row sets InputTableName# and
                            // InputTableRow#, then a key built from table, field and row number
                            // joined by '_'.
                            IO colAndTable = (IO)htcols.D(allInputParms[prmIdx].ToUpper());
                            for (int row = 0; row < pyX.su(allInputParms[prmIdx]); row++)
                            {
                                dnn.OO("InputTableName#", colAndTable.C);
                                dnn.OO("InputTableRow#", "" + row);
                                dnn.OO(Hgy.r(new string[] { colAndTable.C, colAndTable.E, "" + row }, '_'), pyX.dF(allInputParms[prmIdx], row));
                            }
                        }
                    }
                }

                // The cache is cleared before nP runs so that b() replays only this call's rows,
                // and b() can throw once all rows are cached.
                dnn.OO("Function", pyX.sz("function"));
                _cachedRows.Clear();

                ((PyJ)pyX).nP(new HgK(), dnn, this);

                b();
            }
            else
            {
                // Values come straight from the query's own column list, each passed through
                // setInputParam and any read failure rethrown as AP.
                if (query.N() == FvK.SELECT_FROM_COLUMNS)
                {
                    Fqq<FqJ> qsc = query.QS().Hy();
                    for (int colIdx = 0; colIdx < qsc.b(); colIdx++)
                    {
                        FqJ col = qsc.r(colIdx);
                        string colVal = "";
                        try
                        {
                            colVal = col.Hc().Hd().C("");
                        }
                        catch (System.Exception e)
                        {
                            throw new AP(e);
                        }

                        setInputParam(col.b(), colVal);
                    }
                }
                else
                {
                    // Only columns with b() of 2 or 1 that have a non-empty value in pyX are sent
                    // as inputs.
                    foreach (FuZ col in columns)
                    {
                        if (col.b() == 2 || col.b() == 1)
                        {
                            if (!As.Uz(pyX.sz(col.C())))
                            {
                                setInputParam(col.C(), pyX.sz(col.C()));
                            }
                        }
                    }
                }

                //Functions don't use a query! Manually set the function name so we can read in the correct schema
                string strFunction = pyX.sz("function");
                // When no function input is given, the query's o() value, upper-cased, is used as
                // the function name.
                if (As.Uz(strFunction))
                {
                    try
                    {
                        //Get the function name.
                        FvN myquery = query.C();

                        if (myquery != null)
                        {
                            strFunction = myquery.o().ToUpper();
                        }
                    }
                    catch (System.Exception e)
                    {
                        throw new AP(e);
                    }
                }

                dnn.OO("Function", strFunction);
                dnn.OO("PushType", "FunctionModule");
                _cachedRows.Clear();

                dnn.OO("PushType", "Iterate");
                // The timeout defaults to 60 and the page size to 50000. Ru receives five times
                // the page size, so 250000 by default.
                Puo iter = pyX.dQ(new HgK(), dnn);
                iter.vy(dnm.Jl("Timeout", 60));

                int pgQ = dnm.Jl("PageSize", 50000);

                iter.Ru(pgQ * 5);
                iter.Rz(1);

                // The iterator is stored under "iterator" so that a later call carrying rows@next
                // can resume at the offset sendData marked, and the first page starts at index 0.
                pageData = new FdT();
                pageData.Y = iter;
                paging.nP("iterator", pageData);
                sendData(iter, 0, pgQ, pyX, _outputColumnTypes);
            }
        }

        /// <summary>
        /// Joins the set's values with commas in enumeration order and stores the result under
        /// pName. An empty set writes nothing, so that parameter stays absent.
        /// </summary>
        private static void setJoinedParam(PuP pyX, Fgc<string> col, string pName)
        {
            if (!(col.Fi() <= 0))
            {
                PbZ coldata = new PbZ();
                Pbc<string> eList = col.T();
                try
                {
                    while (eList.MoveNext())
                    {
                        string colINvalue = eList.Current;
                        coldata.vE((coldata.o() > 0 ? "," : "") + colINvalue);
                    }
                }
                finally
                {
                    // The enumerator is disposed in finally, so it is released even if appending a
                    // value throws.
                    if (eList != null)
                    {
                        ((IDisposable)eList).Dispose();
                    }
                }
                pyX.OO(pName, coldata.ToString());
            }
        }

        /// <summary>
        /// Emits at most pageSize rows from iter, each converted by V into pyX before iter.Rk(pyX).
        /// </summary>
        private void sendData(Puo iter, int currentIndex, int pageSize, Pyl pyX, Pdb<string, int> cache)
        {
            int i = 0;
            while (iter.Qv() && (i < pageSize))
            {
                i++;

                PuP pyY = iter.QW();
                V(pyY, pyX);

                // Only the row that fills the page gets the marker, holding currentIndex plus the
                // count. currentIndex 50000 and pageSize 50000 give "100000". A shorter final page
                // has no marker, which ends the paging.
                if (i == pageSize)
                {
                    //This means we're paging!
                    pyY.OO("rows@next", "" + (i + currentIndex));
                }

                iter.Rk(pyX);
            }
        }

        /// <summary>
        /// Sends one input value. Names starting with '@' go through PbT.U(name, 1). Empty values
        /// are never sent.
        /// </summary>
        private void setInputParam(string paramName, string paramValue)
        {
            if (paramName.IndexOf('@') == 0)
            {
                paramName = PbT.U(paramName, 1);
            }

            if (!As.Uz(paramValue))
            {
                
                // Treated as table data when "#TEMP" first occurs at the very end, as in
                // "Items#TEMP", or when the value starts with '<', '[' or '{'. A name like
                // "A#TEMPB#TEMP" fails the first test because IndexOf finds the earlier match.
                if ((paramValue.ToUpper().IndexOf("#TEMP") > -1 && paramValue.ToUpper().IndexOf("#TEMP") == paramValue.Length - 5) || 
                    (paramValue.IndexOf('<') == 0 || paramValue.IndexOf('[') == 0 || paramValue.IndexOf('{') == 0))
                {
                    // Every row from FPZ.q is expanded like the multi-row inputs above, with table
                    // name, row number and a key per column built from parameter, column and row.
                    // Any failure is rethrown as AP.
                    JR cacheData = dnm.lt();
                    PuP[] pyXs = new PuP[0];
                    try
                    {
                        pyXs = FPZ.q(cacheData, paramValue, paramName, "", true, true);
                    }
                    catch (System.Exception e)
                    {
                        throw new AP(e);
                    }
                    
                    for (int row = 0; row < pyXs.Length; row++)
                    {
                        dnn.OO("InputTableName#", paramName);
                        dnn.OO("InputTableRow#", "" + row);
                        string[] cols = pyXs[row].QA();

                        for (int colIdx = 0; colIdx < cols.Length; colIdx++)
                        {
                            string aCol = cols[colIdx];

                            dnn.OO(Hgy.r(new string[] { paramName, aCol, "" + row }, '_'), pyXs[row].RA(aCol));
                        }
                    }
                }
                else
                {
                    // Input types are keyed by lower-cased names, matching how xy stored them.
                    if (_inputColumnTypes.ContainsKey(paramName.ToLower()))
                    {
                        int dataType = _inputColumnTypes.f(paramName.ToLower());
                        try
                        {
                            // Types 5 and 6 are rewritten through NT.w and tP with pattern
                            // yyyyMMdd, and type 17 with an empty pattern. Any exception leaves
                            // the original text unchanged.
                            if (dataType == 5 || dataType == 6)
                            {
                                NT parsedDate = NT.w(paramValue);
                                paramValue = parsedDate.tP("yyyyMMdd");
                            }
                            else if (dataType == 17)
                            {
                                NT parsedDate = NT.w(paramValue);
                                paramValue = parsedDate.tP("");
                            }
                        }
                        catch (System.Exception)
                        {
                            //Nothing, do nothing.
                        }
                    }
                    // Scalars go under "param:" plus the name, after any removal of a leading '@'.
                    dnn.OO("param:" + paramName, paramValue);
                }
            }
        }

        /// <summary>
        /// Replays rows cached during a rewritten select. Each row gets a running id starting at 1,
        /// then each Name value is written twice: prefixed with its table name, and bare.
        /// </summary>
        public void b()
        {
            int tempIndex = 1;
            for (int i = 0; i < _cachedRows.G(); i++)
            {
                PuP cachedRow = (PuP)_cachedRows.N(i);

                dno.dH("id", "" + (tempIndex++));

                // The prefixed pass skips names beyond the Value list's length.
                for (int j = 0; j < cachedRow.RB("Name"); j++)
                {
                    if (j < cachedRow.RB("Value"))
                    {
                        dno.dH(cachedRow.RA("Table") + "_" + cachedRow.Od("Name", j), cachedRow.Od("Value", j));
                    }
                }

                for (int j = 0; j < cachedRow.RB("Name"); j++)
                {
                    string varName = cachedRow.Od("Name", j);
                    dno.dH(varName, cachedRow.Od("Value", j));
                }
                // dno.Qd() is called once per cached row, so an error row detected below has
                // already been written, along with all rows before it.
                dno.Qd();

                // For RETURN rows, TYPE "E" marks failure, and the first non-empty MESSAGE field
                // builds the text thrown as AP after the loop.
                if ("RETURN".Equals(cachedRow.RA("Table")))
                {
                    bool hasFailure = false;
                    string sFailureMessage = "";

                    for (int j = 0; j < cachedRow.RB("Name"); j++)
                    {
                        if (j < cachedRow.RB("Value"))
                        {
                            // Both TYPE and MESSAGE fields are checked only while a Value exists
                            // at the same index.
                            if (cachedRow.Od("Name", j).Equals("TYPE") && cachedRow.Od("Value", j).Equals("E"))
                            {
                                //The return table is an error message.
                                hasFailure = true;
                            }
                            else  if (cachedRow.Od("Name", j).StartsWith("MESSAGE") && !As.Uz(cachedRow.Od("Value", j)))
                            {
                                //The return table is an error message.
                                if (sFailureMessage.Length > 0)
                                {
                                    sFailureMessage += " | ";
                                }
                                else
                                {
                                    sFailureMessage = HeA.j("Error returned from SAP when retrieving data from {0}. {1} = {2}", dno.sz("function"), cachedRow.Od("Name", j), cachedRow.Od("Value", j));
                                }
                            }
                        }
                    }

                    if (hasFailure)
                    {
                        throw new AP(sFailureMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Called for each result row. Rows are cached when _streamRows is false (the
        /// rewritten-select path) and written straight to dno otherwise.
        /// </summary>
        public void xi(PuP row)
        {
            if (!_streamRows)
            {
                _cachedRows.Add(row);
            }
            else
            {
                // Each Name/Value pair is written, and values whose lower-cased name has an output
                // type are first run through convertValue.
                int colCount = row.RB("Name");

                for (int i = 0; i < colCount; i++)
                {
                    string colName = row.Od("Name", i);
                    string colVal = row.Od("Value", i);

                    if (_outputColumnTypes.ContainsKey(colName.ToLower()))
                    {
                        colVal = convertValue(colVal, _outputColumnTypes.f(colName.ToLower()));
                    }

                    dno.dH(colName, colVal);
                }

                dno.Ry("Name");
                dno.Ry("Value");

                // A second pass reads each typed column by its lower-case key from the row and
                // writes the converted value again when it is non-empty.
                PbR keys = _outputColumnTypes.w();

                while (keys.Wt())
                {
                    string key = (string)keys.Wy();

                    string colVal = row.RA(key);
                    if (!As.Uz(colVal))
                    {
                        colVal = convertValue(colVal, _outputColumnTypes.f(key));
                        dno.dH(key, colVal);
                    }
                }

                dno.Qd();
            }
        }

        /// <summary>
        /// Works like the streaming branch of xi but writes into pyX. The second pass also writes
        /// converted values back into row under upper-case keys, because _outputColumnTypes keys
        /// are lower case.
        /// </summary>
        public void V(PuP row, Pyl pyX)
        {
            int colCount = row.RB("Name");

            for (int i = 0; i < colCount; i++)
            {
                string colName = row.Od("Name", i);
                string colVal = row.Od("Value", i);

                if (_outputColumnTypes.ContainsKey(colName.ToLower()))
                {
                    colVal = convertValue(colVal, _outputColumnTypes.f(colName.ToLower()));
                }

                pyX.dH(colName, colVal);
            }

            pyX.Ry("Name");
            pyX.Ry("Value");

            PbR keys = _outputColumnTypes.w();

            while (keys.Wt())
            {
                string key = (string)keys.Wy();
                string keyU = key.ToUpper();

                string colVal = row.RA(keyU);
                if (!As.Uz(colVal))
                {
                    colVal = convertValue(colVal, _outputColumnTypes.f(key));
                    row.OO(keyU, colVal);
                }
            }
        }

        /// <summary>
        /// Types 8, 11 and 7 go through Hex.G. Date types 5 and 17 are reworked only when Hex.I
        /// accepts the value, and every other value is returned unchanged.
        /// </summary>
        private string convertValue(string value, int dataType)
        {
            string result;

            if (dataType == 8 || dataType == 11 || dataType == 7)
            {
                value = Hex.G(value);
            }
            else if (Hex.I(value))
            {
                // Type 5 needs at least 8 characters and type 17 at least 6. A shorter value
                // becomes null only when _ignoreInvalidDates is set; otherwise it passes through
                // unchanged.
                if (dataType == 5 && value.Length >= 8)
                {
                    value = p(value, 0, 0);
                }
                else if (dataType == 17 && value.Length >= 6)
                {
                    value = Hex.S(value);
                }
                else if (((dataType == 5 || dataType == 17) && _ignoreInvalidDates))
                {
                    value = null;
                }
            }
            else if (((dataType == 5 || dataType == 17) && _ignoreInvalidDates))
            {
                // Values rejected by Hex.I follow the same rule: null for date types with the flag
                // set, unchanged otherwise.
                value = null;
            }

            result = value;
            return result;
        }

        /// <summary>
        /// Rows cached during a rewritten select, replayed by b().
        /// </summary>
        Pbo _cachedRows = new Pbo();
        Pbi _inputValues = new Pbi();
        /// <summary>
        /// Keys are lower-cased column names, filled from columns whose b() is 6.
        /// </summary>
        Pdb<string, int> _outputColumnTypes = new Pdb<string, int>();
        Pdb<string, int> _inputColumnTypes = new Pdb<string, int>();
        /// <summary>
        /// Starts true, so rows stream out unless the rewritten-select branch turns this off.
        /// </summary>
        bool _streamRows = true;
        bool _ignoreInvalidDates = false;
    }

    /// <summary>
    /// Picks a handler from the operationname value, collects the rows returned while it runs, and
    /// writes each one out afterwards.
    /// </summary>
    class Hes : Hex, sv, KT
    {
        public string dt()
        {
            string file = "";

            return file;
        }

        public void xy(Pyl pyX)
        {
            h(pyX);

            sv handler = null;
            // Exactly three names are matched. For any other name, handler stays null when passed
            // on.
            string operationName = pyX.sz("operationname");

            if (operationName.Equals("sapFunctionSearch"))
            {
                handler = new HgZ();
            }
            else if (operationName.Equals("sapListQueries"))
            {
                handler = new HeW();
            }
            else if (operationName.Equals("sapTestSapConnection"))
            {
                handler = new Hee();
            }

            // Cleared before the run so that w() writes only this call's rows.
            _results.Clear();

            ((PyJ)pyX).nP(handler, dnn, this);

            w();
        }

        /// <summary>
        /// For each stored result, takes a row from dno.QE(), fills it through
        /// outRow.D(result.j()), and then calls dno.Qd() once per result.
        /// </summary>
        public void w()
        {
            for (int i = 0; i < _results.G(); i++)
            {
                Psc result = (Psc)_results.N(i);
                Psc outRow = ((PuH)dno.QE()).D();

                outRow.D(result.j());

                dno.Qd();
            }
        }

        public void xi(PuP row)
        {
            // What is stored is the Psc from ((PuH)row).D(), not row itself.
            Psc copy = ((PuH)row).D();

            _results.Add(copy);
        }

        Pbo _results = new Pbo();
    }
}
