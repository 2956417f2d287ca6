/*
 * Wraps three remote function calls that list a query's fields, list the available queries and run
 * a query, and keeps the query name, user group, variant and results between calls. A caller sets
 * the query with AddQuery, and optionally the user group, variant, work space and DBACC value. It
 * then calls GetDynamicCatalogQueries to load the output fields and selection fields, may edit the
 * entries of a selected selection field, and then calls ExecuteQuery. ExecuteQuery sends the
 * selection entries as rows of SELECTION_TABLE, reads column descriptions from LISTDESC, and
 * parses the length-prefixed rows of LDATA into queryResult. Alert and publish calls are forwarded
 * to the owning connection when one was supplied.
 */
using System;

namespace rys250J
{
    class RemoteQueryWrapper : BapiWrapper
    {
        #region constants

        public static readonly int Q_CALL = 0;
        public static readonly int Q_CALL_GET_DATA = 1;
        public static readonly int Q_FIELDLIST = 2;
        public static readonly int Q_SKIP_SELSCREEN = 3;
        public static readonly int Q_DATA_TO_MEMORY = 4;
        public static readonly int Q_CATALOG = 5;
        public static readonly int Q_WORKSPACE = 6;
        public static readonly int Q_DBACC = 7;
        public static readonly int Q_QUERY = 8;
        public static readonly int Q_VARIANT = 9;
        public static readonly int Q_USERGROUP = 10;
        public static readonly int Q_USERNAME = 14;
        public static readonly int Q_GENERIC_QUERYNAME = 17;
        public static readonly int Q_LIST = 23;
        public static readonly int Q_NEWPAGE = 24;
        public static readonly int Q_GENERIC_USERGROUP = 28;
        public static readonly int Q_SELECTION_TABLE = 29;
        public static readonly int Q_GENERIC_FUNCAREA = 30;
        #endregion

        #region fields

        /// <summary>
        /// Set true only at the end of GetDynamicCatalogQueries and reset to false by Init and
        /// AddQuery. ExecuteQuery refuses to run while it is false, so the field list must be
        /// reloaded after every change of query name.
        /// </summary>
        private bool queryInfoCompleted;

        /// <summary>
        /// Non-null only when the constructor received a SAPERPConnection. While it is null, the
        /// four alert and publish overrides do nothing.
        /// </summary>
        private SAPERPConnection connection = null;

        /// <summary>
        /// Sent to the remote call as the text form of the number in the DBACC parameter.
        /// </summary>
        private int savedDbacc;
        /// <summary>
        /// Only 0 or 1, as enforced by SetWorkSpace. The value 1 adds WORKSPACE = "X" to every
        /// remote call.
        /// </summary>
        private int workSpace;
        /// <summary>
        /// Position in selectionIndexFields of the selection field the caller works on. The value
        /// -1 means none, and the field accessors throw error 432 in that state.
        /// </summary>
        private int selectionParmsIndex;
        /// <summary>
        /// Position of the current row in queryResult, where -1 means none.
        /// GetQuerySelectionFieldEntriesList reads the row at this position.
        /// </summary>
        private int queryResultIndex;

        /// <summary>
        /// These buffers are appended to rather than replaced, so repeated Add calls concatenate
        /// their text until Init or Reset clears them.
        /// </summary>
        private TextBuffer query = new TextBuffer();
        private TextBuffer userGroup = new TextBuffer();
        private TextBuffer variant = new TextBuffer();

        /// <summary>
        /// Selection fields loaded from the SEL_FIELDS table. ExecuteQuery turns their entries into
        /// rows of SELECTION_TABLE.
        /// </summary>
        private ItemList selectionIndexFields = new ItemList();
        /// <summary>
        /// Output column descriptions, filled from FIELDS by GetDynamicCatalogQueries and then
        /// replaced from LISTDESC by ExecuteQuery.
        /// </summary>
        private ItemList queryResultFields = new ItemList();
        /// <summary>
        /// Filled by GetDynamicCatalogAvailableQueries with one CatalogQuery per returned table
        /// row.
        /// </summary>
        private ItemList catalogQueries = new ItemList();

        /// <summary>
        /// Holds the column headers built from LISTDESC and the data rows parsed from LDATA.
        /// </summary>
        private QueryResult queryResult = new QueryResult();
        private TextBuffer queryStructure = new TextBuffer();
        #endregion

        #region AlertSubscription Methods
        public override void ReportAlert(int severity, String msgTxt)
        {
            if (connection != null)
                connection.OnAlert(severity, msgTxt);
        }

        public override void PublishBusinessObject(String objectName)
        {
            if (connection != null)
                connection.OnPublishBusinessObject(objectName);
        }

        public override void PublishEvent(String eventName)
        {
            if (connection != null)
                connection.PublishEvent(eventName);
        }

        public override void PublishBusinessObject(byte[] binaryObject, String objectName, String extension, String title, bool[] attributes)
        {
            if (connection != null)
                connection.PublishBusinessObject(binaryObject, objectName, extension, title, attributes);
        }
        #endregion

        public RemoteQueryWrapper(object initiatingConnection, object observer) : base(initiatingConnection, observer)
        {
            // Any other kind of initiating object leaves connection null, so the wrapper can still
            // be built without a SAPERPConnection, but its alerts go nowhere.
            bool usedForAlert = !(initiatingConnection is SAPERPConnection);
            if (usedForAlert == false)
            {
                this.connection = (SAPERPConnection)initiatingConnection;
            }
            // Init must run after the base constructor so that every index starts at -1 and every
            // buffer and list starts empty.
            Init();
        }

        #region methods
        private void Init()
        {
            savedDbacc = 0;
            // The value -1 marks "nothing selected" for both indices, so range checks fail until
            // SelectIndex or SetQueryResultIndex is called.
            selectionParmsIndex = -1;
            queryResultIndex = -1;
            workSpace = 0;
            queryInfoCompleted = false;
            query.Clear();
            queryResultFields.Clear();
            catalogQueries.Clear();
            queryResult.Clear();
            // An empty result is marked as having no further records. ExecuteQuery sets the flag
            // to true again through SetHasMoreRecords before its remote call.
            queryResult.SetHasMoreRecords(false);
            queryStructure.Clear();
            userGroup.Clear();
            variant.Clear();
            selectionIndexFields.Clear();
        }

        public void SetSavedDbacc(int savedDbacc)
        {
            this.savedDbacc = savedDbacc;
        }
        public void AddQuery(string queryName)
        {
            // A new query name invalidates any previously loaded field list, which forces
            // GetDynamicCatalogQueries before the next ExecuteQuery.
            queryInfoCompleted = false;
            this.query.Append(queryName);
        }
        public void AddUserGroup(string userGroup)
        {
            this.userGroup.Append(userGroup);
        }
        public void AddVariant(string variant)
        {
            this.variant.Append(variant);
        }
        public void SetWorkSpace(int workSpace)
        {
            // Any value other than 0 or 1 throws error 804 and leaves the stored work space
            // unchanged.
            bool invalid = workSpace != 0 && workSpace != 1;
            if (invalid == true)
                throw new ODBCMException(804, "Invalid WorkSpace."); 
            this.workSpace = workSpace;
        }

        public void SelectIndex(int index)
        {
            // Throws error 432 when the index is outside 0 to Size-1. The index is stored only
            // after that check succeeds.
            GetSelectionIndexRow(index); //Just check index validity
            this.selectionParmsIndex = index; 
        }
        public int GetSelectedIndex()
        {
            int selectedIndex = selectionParmsIndex;
            return selectedIndex;
        }
        /// <summary>
        /// Validates the stored selectionParmsIndex, so it throws error 432 while no index has been
        /// selected (-1).
        /// </summary>
        public int GetSelectionIndexRow()
        { 
            int row = GetSelectionIndexRow(selectionParmsIndex);
            return row;
        }
        /// <summary>
        /// Returns 0 for every index in range and throws for any other index.
        /// GetSelectedSelectionField relies on the 0 result to read the field at the stored index.
        /// </summary>
        public int GetSelectionIndexRow(int selectionParmsIndex)
        {
            // Example: with 3 loaded selection fields, indices 0, 1 and 2 pass, while -1 and 3
            // throw.
            bool invalidIndex = selectionParmsIndex < 0 || selectionParmsIndex >= selectionIndexFields.Size();
            if (invalidIndex == true)
                throw new ODBCMException(432, "Invalid Selection Parameter Index (out of bounds).");
            int result = 0; 
            return result; 
        }
        public int GetRecordIndexRow()
        { 
            int row = GetRecordIndexRow(queryResultIndex);
            return row;
        }
        /// <summary>
        /// Same contract as GetSelectionIndexRow, but checked against the number of rows in
        /// queryResult.
        /// </summary>
        public int GetRecordIndexRow(int queryResultIndex)
        { 
            bool invalidIndex = queryResultIndex < 0 || queryResultIndex >= queryResult.RecCount();
            if (invalidIndex == true)
                throw new ODBCMException(432, "Invalid Query Result Row Index (out of bounds).");
            int result = 0; 
            return result; 
        }
        public ItemList GetQueryResultFieldsList()
        {
            // Returns the list held in the field, which GetDynamicCatalogQueries and ExecuteQuery
            // clear and refill.
            ItemList qrlist = queryResultFields;
            return qrlist;
        }
        public ItemList GetAvailableQueriesList()
        {
            ItemList queryList = catalogQueries;
            return queryList;
        }
        public ItemList GetQuerySelectionFieldEntriesList()
        {
            // Throws error 432 unless SetQueryResultIndex has selected a valid row. The list
            // returned is the field array of that result row.
            GetRecordIndexRow(); //Just check index validity
            ItemList selList = queryResult.GetRow(queryResultIndex).GetFieldsArray();
            return selList;
        }
        public ItemList GetSelectionIndexFieldEntriesList()
        {
            // Unlike the accessors below, an unselected or out-of-range index yields an empty list
            // here instead of an exception. Callers add entries to the list returned, and
            // ExecuteQuery reads them back.
            if (selectionParmsIndex < 0 || selectionParmsIndex >= selectionIndexFields.Size())
                return new ItemList();
            SelectionField selList = GetSelectedSelectionField();
            if (selList != null)
            {
                return selList.GetList();
            }
            return new ItemList();
        }
        public int GetLastQueryCount()
        {
            int values = queryResult.RecCount();
            return values;
        }
        public void SetQueryResultIndex(int index)
        {
            GetRecordIndexRow(index); //Just check index validity
            this.queryResultIndex = index;
        }
        public int GetSelectionIndexCount()
        {
            int rows = selectionIndexFields.Size();
            return rows;
        }
        /// <summary>
        /// Reached only through GetSelectionIndexRow, which throws error 432 when
        /// selectionParmsIndex is out of range, so every GetSelectedField method throws in that
        /// state instead of returning its default.
        /// </summary>
        private SelectionField GetSelectedSelectionField()
        {
            SelectionField selected;
            if (GetSelectionIndexRow() == 0)
                selected = (SelectionField)selectionIndexFields.Get(selectionParmsIndex);
            else
                selected = null;
            return selected;
        }
        public string GetSelectedFieldText()
        {
            SelectionField selected = GetSelectedSelectionField();
            string text = (selected == null) ? "" : selected.GetText();
            return text;
        }
        public string GetSelectedFieldName()
        {
            SelectionField selected = GetSelectedSelectionField();
            string name = (selected == null) ? "" : selected.GetSelName();
            return name;
        }
        public string GetSelectedFieldSpName()
        {
            SelectionField selected = GetSelectedSelectionField();
            string spName = (selected == null) ? "" : selected.GetSpName();
            return spName;
        }
        public int GetSelectedFieldLength()
        {
            SelectionField selected = GetSelectedSelectionField();
            int length = (selected == null) ? 0 : selected.GetLength();
            return length;
        }
        public int GetSelectedFieldType()
        {
            SelectionField selected = GetSelectedSelectionField();
            int rfcType = (selected == null) ? 0 : selected.GetRfcType();
            return rfcType;
        }

        public override int Reset()
        {
            // Local state is cleared before the base reset runs, and the base result is passed on
            // unchanged.
            Init();
            int result = base.Reset();
            return result;
        }

        public void ExecuteQuery()
        {
            // Both checks run before any remote work starts: a query name must be set, and
            // GetDynamicCatalogQueries must have completed since the last AddQuery.
            if (query.Length() == 0)
                throw new ODBCMException(-1, "QueryName not specified.");

            if (queryInfoCompleted == false)
                throw new ODBCMException(-1, "Missing query information. Call GetQueryInfo before attempting this operation.");

            TextBuffer _dbacc = new TextBuffer();
            // The integer is converted to text because every function variable is passed as a
            // string.
            _dbacc.Append(savedDbacc);

            SetFunctionName("RSAQ_REMOTE_QUERY_CALL");
            FunctionStart();

            FunctionVar("QUERY", query.Text());
            FunctionVar("USERGROUP", userGroup.Text());
            FunctionVar("VARIANT", variant.Text());

            // SKIP_SELSCREEN and DATA_TO_MEMORY are always sent as "X". WORKSPACE is sent only for
            // work space 1.
            FunctionVar("SKIP_SELSCREEN","X");
            FunctionVar("DATA_TO_MEMORY","X");
            FunctionVar("DBACC",_dbacc.Text()); 
            if (workSpace == 1)
                FunctionVar("WORKSPACE","X");

            int selectionParameterSetsCount = 0;
            // Moves the current table parameter to the one named SELECTION_TABLE, so that the
            // ParameterT calls below add rows to that table. If no parameter has that name, the
            // last one examined stays current.
            while (selectionParameterSetsCount < ParameterXCount())
            {
                this.ParameterXSetIndex(selectionParameterSetsCount);
                if (CompareStrings(ParameterXName(), "SELECTION_TABLE") == 0)
                    break;
                selectionParameterSetsCount++;
            }

            // Writes one SELECTION_TABLE row per selection entry, not per field. Example: a field
            // with two entries and a field with one entry produce three rows, each repeating its
            // field's SELNAME and KIND.
            for(int x=0; x<GetSelectionIndexCount(); x++)
            {
                SelectionField selectionField = (SelectionField)selectionIndexFields.Get(x);
                TextBuffer SELiT = new TextBuffer();
                TextBuffer KINDiT = new TextBuffer();
                SELiT.Append(selectionField.GetSelName());
                // Converts the numeric kind into its text form, for example the 0 that
                // GetDynamicCatalogQueries stores for KIND "S".
                SelectionField.KindToText(selectionField.GetKind(), KINDiT);

                for(int h=0; h<selectionField.GetList().Size(); h++)
                {
                    SelectionEntry entry = (SelectionEntry)selectionField.GetList().Get(h);
                    TextBuffer SIGNiT = new TextBuffer();
                    TextBuffer OPTIONiT = new TextBuffer();
                    TextBuffer HIGHiT = new TextBuffer();
                    TextBuffer LOWiT = new TextBuffer();
                    HIGHiT.Append(entry.GetHigh());
                    LOWiT.Append(entry.GetLow());
                    SelectionEntry.SignToText(entry.GetSign(), SIGNiT);
                    SelectionEntry.OptionToText(entry.GetOption(), OPTIONiT);

                    // Grows the table by one row and makes that new row current. Example: with 2
                    // existing rows, the table grows to 3 and index 2 becomes current.
                    int XCount = ParameterTCount();
                    ParameterTAdd(XCount + 1);
                    ParameterSetT(XCount);

                    // Columns are matched by name, not by position, so the table's column order
                    // does not matter. Columns with other names are left unset.
                    for(int m=0; m<ParameterTFields().Size(); m++)
                    {
                        TextBuffer FIELDmD = new TextBuffer();
                        ParameterTValue activeParameterxt = (ParameterTValue)ParameterTFields().Get(m);
                        FIELDmD.Append(activeParameterxt.GetName());
                        if (CompareStrings(FIELDmD.Text(), "SELNAME") == 0)
                            _parameterAddInt(m, SELiT.Text(), SELiT.Length());
                        else if (CompareStrings(FIELDmD.Text(), "KIND") == 0)
                            _parameterAddInt(m, KINDiT.Text(), KINDiT.Length());
                        else if (CompareStrings(FIELDmD.Text(), "SIGN") == 0)
                            _parameterAddInt(m, SIGNiT.Text(), SIGNiT.Length());
                        else if (CompareStrings(FIELDmD.Text(), "OPTION") == 0)
                            _parameterAddInt(m, OPTIONiT.Text(), OPTIONiT.Length());
                        else if (CompareStrings(FIELDmD.Text(), "LOW") == 0)
                            _parameterAddInt(m, LOWiT.Text(), LOWiT.Length());
                        else if (CompareStrings(FIELDmD.Text(), "HIGH") == 0)
                            _parameterAddInt(m, HIGHiT.Text(), HIGHiT.Length());
                    }
                }
            }

            // The more-records flag is set before the call.
            SetHasMoreRecords(true);
            // After this call the table parameters hold the returned data, and each search below
            // reselects the parameter it needs by name.
            _doFunctional();

            int parameterIndex = 0;
            while (parameterIndex < ParameterXCount())
            {
                ParameterXSetIndex(parameterIndex);
                if (CompareStrings(ParameterXName(), "LISTDESC") == 0)
                    break;
                parameterIndex++;
            }

            // The search loop leaves the last parameter selected when the name is absent, so the
            // name is checked again here and a missing LISTDESC raises error 833.
            if (CompareStrings(ParameterXName(), "LISTDESC") != 0)
                throw new ODBCMException(833, "Execute Query error, can't get LISTDESC table parameter.");

            // Old field descriptions and rows are dropped here, after the remote call, so a failed
            // call leaves the previous results in place.
            queryResultFields.Clear();
            queryResult.Clear();

            // Each LISTDESC row describes one output column. Its columns are collected by name and
            // then turned into a QueryResultField and a matching header in queryResult.
            for(int t = 0; t < ParameterTCount(); t++)
            {
                ParameterSetT(t);
                QueryResultField lastQueryRecord = new QueryResultField();
                TextBuffer fNameint = new TextBuffer();
                TextBuffer fNamenew = new TextBuffer();
                TextBuffer fTyp = new TextBuffer();
                TextBuffer fLen = new TextBuffer();
                TextBuffer fDec = new TextBuffer();
                TextBuffer fDesc = new TextBuffer();
                for(int h=0; h<ParameterTFields().Size(); h++)
                {
                    TextBuffer entryType = new TextBuffer();
                    FieldValue fieldEntry = new FieldValue();
                    ParameterTValue useParameterT = (ParameterTValue)ParameterTFields().Get(h);
                    entryType.Append(useParameterT.GetName());
                    fieldEntry.SetData(useParameterT.GetData());

                    if (CompareStrings(entryType.Text(), "FNAMEINT") == 0) 
                        fNameint.Append(fieldEntry.GetText());
                    else if (CompareStrings(entryType.Text(), "FNAMENEW") == 0) 
                        fNamenew.Append(fieldEntry.GetText());
                    else if (CompareStrings(entryType.Text(), "FTYP") == 0) 
                        fTyp.Append(fieldEntry.GetText());
                    else if (CompareStrings(entryType.Text(), "FLEN") == 0) 
                        fLen.Append(fieldEntry.GetText());
                    else if (CompareStrings(entryType.Text(), "FDEC") == 0) 
                        fDec.Append(fieldEntry.GetText());
                    else if (CompareStrings(entryType.Text(), "FDESC") == 0) 
                        fDesc.Append(fieldEntry.GetText());
                }
                lastQueryRecord.SetName(fNameint.Text());
                lastQueryRecord.SetFDec(fDec.ToInt());
                lastQueryRecord.SetFLeng(fLen.ToInt());
                lastQueryRecord.SetTitle(fDesc.Text());
                lastQueryRecord.SetNewName(fNamenew.Text());
                // Only the first character of FTYP selects the RFC type.
                lastQueryRecord.SetRFCType(QueryResult.GetRfcType(fTyp.CharAt(0)));

                queryResultFields.Add(lastQueryRecord);
                // Header order follows LISTDESC row order, and the LDATA parsers fill values by
                // that same column position.
                queryResult.AddHeader(lastQueryRecord.GetName(), 0, lastQueryRecord.GetLeng(), lastQueryRecord.GetFDec(), lastQueryRecord.GetFLeng(), "", lastQueryRecord.GetRFCType());
            }

            parameterIndex = 0;
            while (parameterIndex < ParameterXCount())
            {
                ParameterXSetIndex(parameterIndex);
                if (CompareStrings(ParameterXName(), "LDATA") == 0)
                    break;
                parameterIndex++;
            }

            // As with LISTDESC, a missing LDATA table raises error 833.
            if (CompareStrings(ParameterXName(), "LDATA") != 0)
                throw new ODBCMException(833, "Execute Query Error (Table parameter LDATA not found).");

            // The connection's character mapping decides how value lengths in LDATA are counted:
            // in characters for UTF-8 or multibyte code pages, in encoded bytes otherwise.
            String charEncoding = GetMapping();

            // Each LDATA row carries its text in its first field. Every row is parsed separately
            // and appends whole records to queryResult, so a record must not span two rows.
            for(int k=0; k<ParameterTCount(); k++)
            {
                ParameterSetT(k);   
                ParameterTValue list = (ParameterTValue)ParameterTFields().Get(0);
                string lstVal = list.GetValue();
                if (Ext.StringEquals(charEncoding, "utf-8") || Ext.IsMultibyteCodepage(charEncoding))
                {
                    //parse the incoming string
                    getQueryResultUTF8(lstVal);
                }
                else
                {
                    getQueryResult(lstVal, charEncoding);
                }
            }
        }

        /// <summary>
        /// Parses one LDATA line as a state machine on string indices. State 3 starts a record, 1
        /// reads a three-character length, 4 reads a delimiter, and 2 reads a value of that length.
        /// Example: "003:abc,002:de;" gives one row with "abc" in column 0 and "de" in column 1. A
        /// colon leads to a value, a comma to the next length in the same row, and a semicolon to a
        /// new row.
        /// </summary>
        private void getQueryResultUTF8(String lData) 
        {
            int i = 0, j = 0, valLen = 0;
            const int prefixLength = 3;
            int delimeter = 3;
            QueryResultRow queryResultRow = null;
            bool moreRecords = true;

            try
            {
                // Parsing also stops when state 3 finds three or fewer characters left, so
                // trailing text that is too short to hold a length prefix is ignored.
                while (i < lData.Length && moreRecords) 
                {
                    //	Parse the beginning of this line, the value's length
                    switch (delimeter) 
                    {
                        case 1 :
                            delimeter = 4;
                            // An unparsable prefix yields -1 from ParseInt, which is rejected just
                            // below.
                            valLen = Ext.ParseInt(StrUtil.Substring(lData, i, i + prefixLength), -1);
                            if (valLen < 0) 
                            {
                                throw new ODBCMException(Ext.Format("There is an invalid prefix length '{0}' in LDATA line.", StrUtil.Substring(lData, i, i + prefixLength)));
                            }
                            i += prefixLength;
                            break;

                        case 4 :
                            switch (lData[i]) 
                            {
                                case ':' :
                                    delimeter = 2;
                                    break;
                                case ';' :
                                    delimeter = 3;
                                    break;
                                case ',' :
                                    delimeter = 1;
                                    break;
                                default :
                                    throw new ODBCMException(Ext.Format("There is an unknown delimiter '{0}' in LDATA line.", false, new object[] { lData[i] }));
                            }
                            i++;
                            break;

                        case 2 :
                            // The value must fit in the remaining text. Example: at index 10 with
                            // valLen 5, a line of 14 characters throws.
                            if (i + valLen > lData.Length) 
                            {
                                throw new ODBCMException(Ext.Format("Out of bounds in LDATA line. The end index of the value is '{0}, but the length of LDATA line is '{1}'.", false, new object[] { i + valLen, lData.Length }));
                            }
                            // Values go into successive columns of the current row. The column
                            // counter j is reset only when a new row starts.
                            queryResultRow.SetValues(j, StrUtil.Substring(lData, i, i + valLen), true);
                            delimeter = 4;
                            i += valLen;
                            j++;
                            break;

                        case 3 :
                            // State 3 does not consume any input. It either ends the loop or opens
                            // a new row and hands over to the length prefix.
                            if (i + prefixLength >= lData.Length) 
                            {
                                moreRecords = false;
                            } 
                            else 
                            {
                                delimeter = 1;
                                j = 0;
                                queryResult.AddRow();
                                queryResultRow = queryResult.GetRow(queryResult.RecCount()-1);
                            }
                            break;
                    }
                }
            } 
            catch (Exception e) 
            {
                // Every failure inside the loop, including the ODBCMException instances thrown
                // above, is rethrown as error 833 that keeps only the original message.
                throw new ODBCMException(833, Ext.ExceptionMessage(e));
            }
        }

        /// <summary>
        /// Same state machine as getQueryResultUTF8, but it runs over the line encoded in the given
        /// code page, so lengths and positions count bytes. Delimiters are compared against the
        /// encoded bytes of ':', ';' and ','.
        /// </summary>
        private void getQueryResult(String lData, String charEncoding) 
        {
            int recColumn = 0, valLen = 0, i = 0;
            int delimeter = 3;
            const int prefixLength = 3;
            QueryResultRow queryResultRow = null;
            bool moreRecords = true;
            try 
            {
                // Index 0 is the value marker, 1 is the record end and 2 is the next-length
                // marker, as used in state 4.
                byte[]  allowedDelimeters = Ext.GetBytes(":;,", charEncoding);
                byte[]  data = Ext.GetBytes(lData, charEncoding);

                while (i < data.Length && moreRecords) 
                {
                    //	Parse the beginning of this line, the value's length
                    switch (delimeter) 
                    {
                        case 1 :
                            delimeter = 4;
                            // The three prefix bytes are decoded back to text before being parsed
                            // as a number.
                            valLen = Ext.ParseInt(Ext.FromBytes(data, i, prefixLength, charEncoding), -1);
                            if (valLen < 0) 
                            {
                                throw new ODBCMException(Ext.Format("There is an unknown delimiter '{0}' in LDATA line.", false, new object[] { Ext.FromBytes(data, i, prefixLength, charEncoding) }));
                            }
                            i += prefixLength;
                            break;

                        case 4 :
                            if (data[i] == allowedDelimeters[0]) 
                            {
                                delimeter = 2;
                            }
                            else if (data[i] == allowedDelimeters[1]) 
                            {
                                delimeter = 3;
                            }
                            else if (data[i] == allowedDelimeters[2]) 
                            {
                                delimeter = 1;
                            }
                            else
                            {
                                throw new ODBCMException(Ext.Format("There is an unknown delimiter '{0}' in LDATA line.", false, new object[] { data[i] }));
                            }
                            i++;
                            break;

                        case 2 :
                            // got a value; get its value
                            if (i + valLen > data.Length) 
                            {
                                throw new ODBCMException(Ext.Format("Out of bounds in LDATA line. The end index of the value is '{0}, but the length of LDATA line is '{1}'.", false, new object[] { i + valLen, data.Length }));
                            }
                            // Exactly valLen bytes are decoded, so a multibyte character in this
                            // code page counts as several bytes.
                            queryResultRow.SetValues(recColumn, Ext.FromBytes(data, i, valLen, charEncoding), true);

                            delimeter = 4;
                            i += valLen;
                            recColumn++;
                            break;

                        case 3 :
                            // get a new delimeter
                            if (i + prefixLength >= data.Length) 
                            {
                                moreRecords = false;
                            } 
                            else 
                            {
                                recColumn = 0;
                                delimeter = 1;
                                this.queryResult.AddRow();
                                queryResultRow = this.queryResult.GetRow(this.queryResult.RecCount()-1);
                            }
                            break;
                    }
                }
            } 
            catch (Exception e) 
            {
                // As in the UTF-8 parser, any failure becomes error 833 with the inner message.
                throw new ODBCMException(833, Ext.ExceptionMessage(e));
            }
        }

        /// <summary>
        /// Writes the value into the column at location of the current table row. When connected,
        /// the data is also set through SetDataB, before SetValue stores it with the given size.
        /// Returns SetValue's result.
        /// </summary>
        private int _parameterAddInt(int location, string value, int size) 
        {
            ParameterTValue parameterTValue = (ParameterTValue)ParameterTFields().Get(location);
            int retValue;
            if (IsConnected() == true)
                parameterTValue.SetDataB(value);
            retValue = parameterTValue.SetValue(value, size);
            return retValue;
        }

        public void GetDynamicCatalogQueries()
        {
            // Requires a query name. This method is the one that makes ExecuteQuery possible by
            // setting queryInfoCompleted.
            if (query.Length() == 0)
                throw new ODBCMException(-1, "QueryName not specified.");

            SetFunctionName("RSAQ_REMOTE_QUERY_FIELDLIST");
            FunctionStart();

            // All three lists are cleared before the call, so even a failed call leaves no stale
            // fields or selections.
            queryResultFields.Clear();
            queryResult.Clear();
            selectionIndexFields.Clear();
            FunctionVar("QUERY", query.Text());
            FunctionVar("USERGROUP", userGroup.Text());
            if (workSpace == 1)
                FunctionVar("WORKSPACE","X");

            _doFunctional();

            // Every returned parameter is checked by name, and only FIELDS and SEL_FIELDS are
            // read. The others are skipped.
            for (int p = 0; p < ParameterXCount(); p++)
            {
                ParameterXSetIndex(p);
                if (CompareStrings(ParameterXName(), "FIELDS") == 0) 
                {
                    for(int x=0;x<ParameterTCount();x++)
                    {
                        ParameterSetT(x);
                        QueryResultField lastQueryRecord = new QueryResultField();
                        TextBuffer LIDiT = new TextBuffer();
                        TextBuffer LINEiT = new TextBuffer();
                        TextBuffer PosiT = new TextBuffer();
                        TextBuffer NAMEiT = new TextBuffer();
                        TextBuffer OLENGiT = new TextBuffer();
                        TextBuffer DECimaLSiT = new TextBuffer();
                        TextBuffer CURRYiT = new TextBuffer();
                        TextBuffer TYPEiT = new TextBuffer();
                        for(int i=0; i<ParameterTFields().Size(); i++)
                        {
                            TextBuffer FIELDiT = new TextBuffer();
                            FieldValue fieldValue = new FieldValue();
                            ParameterTValue parameterTValue = (ParameterTValue)ParameterTFields().Get(i);
                            FIELDiT.Append(parameterTValue.GetName());
                            fieldValue.SetData(parameterTValue.GetData());
                            if (CompareStrings(FIELDiT.Text(), "LID") == 0)
                                LIDiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "LINE") == 0)
                                LINEiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "POS") == 0)
                                PosiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "NAME") == 0)
                                NAMEiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "OLENG") == 0)
                                OLENGiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "DECIMALS") == 0)
                                DECimaLSiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "CURRY") == 0)
                                CURRYiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "TYPE") == 0)
                                TYPEiT.Append(fieldValue.GetText());
                        }
                        // Of the collected columns, only NAME, OLENG, DECIMALS and the first
                        // character of TYPE are stored.
                        lastQueryRecord.SetName(NAMEiT.Text());
                        lastQueryRecord.SetFLeng(OLENGiT.ToInt());
                        lastQueryRecord.SetFDec(DECimaLSiT.ToInt());
                        lastQueryRecord.SetRFCType(QueryResult.GetRfcType(TYPEiT.CharAt(0)));
                        queryResultFields.Add(lastQueryRecord);
                    }
                }
                else if (CompareStrings(ParameterXName(), "SEL_FIELDS") == 0)
                {
                    for(int x=0; x<ParameterTCount(); x++)
                    {
                        ParameterSetT(x);
                        SelectionField selectionField = new SelectionField();
                        TextBuffer SPNAMEiT = new TextBuffer();
                        TextBuffer FNAMEiT = new TextBuffer();
                        TextBuffer FTEXTiT = new TextBuffer();
                        TextBuffer LENGiT = new TextBuffer();
                        TextBuffer KINDiT = new TextBuffer();
                        TextBuffer TYPEiT = new TextBuffer();
                        for(int i=0; i<ParameterTFields().Size(); i++)
                        {
                            TextBuffer FIELDiT = new TextBuffer();
                            FieldValue fieldValue = new FieldValue();
                            ParameterTValue parameterTValue = (ParameterTValue)ParameterTFields().Get(i);
                            FIELDiT.Append(parameterTValue.GetName());
                            fieldValue.SetData(parameterTValue.GetData());
                            if (CompareStrings(FIELDiT.Text(), "KIND") == 0)
                                KINDiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "SPNAME") == 0)
                                SPNAMEiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "FTEXT") == 0)
                                FTEXTiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "FNAME") == 0)
                                FNAMEiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "LENGTH") == 0)
                                LENGiT.Append(fieldValue.GetText());
                            else if (CompareStrings(FIELDiT.Text(), "TYPE") == 0)
                                TYPEiT.Append(fieldValue.GetText());
                        }
                        // Rows whose SPNAME contains '%' are skipped, so positions in
                        // selectionIndexFields count only the kept rows.
                        if (!SPNAMEiT.Contains("%"))
                        {
                            selectionField.SetRfcType(QueryResult.GetRfcType(TYPEiT.CharAt(0)));
                            selectionField.SetText(FTEXTiT.Text());
                            selectionField.SetSpName(SPNAMEiT.Text());
                            selectionField.SetSelName(FNAMEiT.Text());
                            selectionField.SetLength(LENGiT.ToInt());
                            // KIND "S" maps to kind 0 and any other text to kind 1.
                            if (KINDiT.IsEqual("S"))
                                selectionField.SetKind(0);
                            else
                                selectionField.SetKind(1);
                            selectionIndexFields.Add(selectionField);
                        }
                    }
                }
            }
            // Reached only if every step above completed without throwing.
            queryInfoCompleted = true;
        }
        public void GetDynamicCatalogAvailableQueries()
        {
            // A query name is required here as well, and it is sent as the generic query name
            // pattern.
            if (query.Length() == 0)
                throw new ODBCMException(-1, "QueryName not specified.");

            SetFunctionName("RSAQ_REMOTE_QUERY_CALL_CATALOG");
            FunctionStart();

            FunctionVar("GENERIC_FUNCAREA","*"); //FuncArea is always *
            if (workSpace == 1)
                FunctionVar("WORKSPACE","X");
            // An empty user group is replaced by the "*" pattern.
            if (userGroup.Length() > 0)
                FunctionVar("GENERIC_USERGROUP", userGroup.Text());
            else
                FunctionVar("GENERIC_USERGROUP","*"); 
            if (query.Length() > 0)
                FunctionVar("GENERIC_QUERYNAME", query.Text()); 
            else FunctionVar("GENERIC_QUERYNAME","*");

            _doFunctional();

            catalogQueries.Clear();

            // The result is read from the first parameter, whatever its name.
            ParameterXSetIndex(0);

            for(int x=0; x<ParameterTCount(); x++)
            {
                ParameterSetT(x);
                CatalogQuery catalogQuery = new CatalogQuery();
                // Only the NUM, QUERY and VARIANT columns are copied into each CatalogQuery. Other
                // columns are ignored.
                for(int i=0; i<ParameterTFields().Size(); i++)
                {
                    TextBuffer FIELDiT = new TextBuffer();
                    FieldValue fieldValue = new FieldValue();
                    ParameterTValue activeParameterT = (ParameterTValue)ParameterTFields().Get(i);
                    FIELDiT.Append(activeParameterT.GetName());
                    fieldValue.SetData(activeParameterT.GetData());
                    if (CompareStrings(FIELDiT.Text(), "NUM") == 0)
                        catalogQuery.SetNumber(fieldValue.GetText());
                    else if (CompareStrings(FIELDiT.Text(), "QUERY") == 0)
                        catalogQuery.SetQueryCode(fieldValue.GetText());
                    else if (CompareStrings(FIELDiT.Text(), "VARIANT") == 0)
                        catalogQuery.SetVariant(fieldValue.GetText());
                }
                catalogQueries.Add(catalogQuery);
            }
        }

        protected internal override string GetColumnOriginalName(ODBCMetaData qmd)
        {
            string result1;
            // Only metadata carrying "QueryFieldsOriginalName" is resolved here. All other
            // metadata is passed to the base implementation.
            if (qmd.hasMetaName("QueryFieldsOriginalName") == true)
            {
                int posi = qmd.GetMapIndex();
                // The map index selects a position in queryResultFields. An index out of range, or
                // a column that is not mapped, yields an empty name.
                if (posi < 0 || posi >= queryResultFields.Size())
                {
                    result1 = "";
                }
                else
                {
                    QueryResultField rqs = (QueryResultField)queryResultFields.Get(posi);
                    if (qmd.IsMapped())
                    {
                        // The title comes from FDESC in LISTDESC, so it is available only after
                        // ExecuteQuery. Fields loaded only by GetDynamicCatalogQueries have no
                        // title set.
                        result1 = rqs.GetTitle();
                    }
                    else
                    {
                        result1 = "";
                    }
                }
            }
            else
            {
                result1 = base.GetColumnOriginalName(qmd);
            }
            return result1; 
        }

        public static readonly int MT_FORM_QUERY = 0;

        public static readonly int MT_USER_GROUP = 1;
        #endregion
    }
}
