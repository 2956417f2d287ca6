using System;

namespace QueryRewriting
{
	/// <summary>
	///  Runs SAP queries through the RSAQ_REMOTE_QUERY function modules and keeps
	///  the field list, the query catalog, the selection sets and the result rows.
	/// </summary>
	internal class RemoteQueryTable : RfcSoapConnection 
	{
		public static readonly int Code0 = 0;
		public static readonly int Code1 = 1;
		public static readonly int Code2 = 2;
		public static readonly int Code3 = 3;
		public static readonly int Code4 = 4;
		public static readonly int Code5 = 5;
		public static readonly int Code6 = 6;
		public static readonly int Code7 = 7;
		public static readonly int Code8 = 8;
		public static readonly int Code9 = 9;
		public static readonly int Code10 = 10;
		public static readonly int Code14 = 14;
		public static readonly int Code17 = 17;
		public static readonly int Code23 = 23;
		public static readonly int Code24 = 24;

		public static readonly int Code28 = 28;
		public static readonly int Code29 = 29;
		public static readonly int Code30 = 30;
		public static readonly int Mode0 = 0; 		
		public static readonly int Mode1 = 1; 		

		private int executionMode = 0;				// execution mode
		private int workspaceMode = 0;           // workspace mode
		private int selectionIndex = -1;          // selection set
		private int resultIndex = -1;          // query result set
		private bool queryInfoLoaded = false;			// whether GetQueryInfo was done successfully

		private TableParameterBuilder resultTable = new TableParameterBuilder();
		private Segment queryName = new Segment();   // query name
		private IRfcDataSink dataSink = null;
		private RowValues fields = new RowValues();	// field descriptors
		private RowValues catalogEntries = new RowValues();  // catalog entries
		private RowValues selections = new RowValues();	// selection sets

		private Segment extraText = new Segment();
		private Segment userGroup = new Segment();	// user/group
		private Segment variant = new Segment();	// variant

		/// <summary>
		///  Constructs a new instance.
		/// </summary>
		public RemoteQueryTable( object owner, object settings ) : base (owner, settings) 
		{
			if (owner is IRfcDataSink)
			{
				dataSink = (IRfcDataSink) owner;
			}
			this.ResetState();
		}
		
		#region Error reporting methods (overrides)
		/// <summary>Forwards a message to the data sink.</summary>
		/// <param name="code">Message code.</param>
		/// <param name="message">Message text.</param>
		public override void OnLogMessage( int code, string message )
        {
			if (dataSink!=null) dataSink.Kv(code,message);
		}

		/// <summary>Forwards a log line to the data sink.</summary>
		/// <param name="message">Log text.</param>
		public override void WriteLog( string message )
        {
			if (dataSink!=null) dataSink.djn(message);
		}

		/// <summary>Forwards the end of a table to the data sink.</summary>
		/// <param name="tableName">Table name.</param>
		public override void OnTableEnd( string tableName )
        {
			if (dataSink!=null) dataSink.zw(tableName);
		}

		/// <summary>Forwards function output to the data sink.</summary>
		public override void OnFunctionOutput( Byte[] data, string name, string value, string extra, bool[] flags )
        {
			if (dataSink!=null) dataSink.dz(data, name, value, extra, flags);
		}
		#endregion Error reporting methods

		#region Member functions for exported methods
		/// <summary> Intitial Process Object to allow reuse for iteration </summary>
		///
		/// <returns>nothing</returns>
		private void ResetState() 
		{
            executionMode = 0;
			// -1 marks "nothing selected", so the getters throw until SelectIndex or SelectRow2 is
			// called.
			selectionIndex = resultIndex = -1;
			workspaceMode = 0;
			queryInfoLoaded = false;
			queryName.W();
			fields.Clear();
			catalogEntries.Clear();

            resultTable.Reset();
			// The row cache is turned off again on every reset.
			resultTable.SetUseRowCache(false);

			extraText.W();
			userGroup.W();
			variant.W();

			selections.Clear();
		}

        /// <summary> Allow the Execution Mode to be set on a Query Controller object </summary>
		///
		/// <param name="mode">Execution mode</param>
		///
		/// <returns>nothing</returns>
		public void SetAccessMode( int mode ) 
		{
			executionMode = mode;
		}

		/// <summary>Allow the Query Name to be set on a Query Controller object</summary>
		///  
		/// <param name="name">Query name</param>
		///
		/// <returns>nothing</returns>
		public void SetQueryName( string name ) 
		{
			// A new query name makes the loaded field and selection information stale.
			// ExecuteQuery then refuses to run until ExecuteFieldListQuery is called again.
			queryInfoLoaded = false;
			queryName.J(name);
		}

		/// <summary>Allow the Generic User Group to be set on a Query Controller object</summary>
		///  
		/// <param name="group">User group</param>
		///
		/// <returns>nothing</returns>
		public void SetUserGroup( string group ) 
		{
			userGroup.J(group);
		}

		/// <summary>Allow the Generic Variant to be set on a Query Controller object</summary>
		///
		/// <param name="name">Query variant</param>
		public void SetVariant( string name ) 
		{
			variant.J(name);
		}

		/// <summary>Allow the Workspace to be set on a Query Controller object</summary>
		///
		/// <param name="mode">Workspace required or not</param>
		///
		/// <returns>nothing</returns>
		public void SetWorkSpace( int mode ) 
		{
			// Only 0 and 1 are accepted. 1 sends WORKSPACE="X".
			if ( mode==0 || mode==1 ) 
				workspaceMode = mode;
			else
				throw new DataException(804, "Invalid WorkSpace.");
		}

		/// <summary>Set the selection index.</summary>
		///
		/// <param name="index">Selection position</param>
		///
		/// <returns>nothing</returns>
		public void SelectIndex( int index ) 
		{
			this.ValidateSelectionIndex(index);
			selectionIndex = index;
		}

		/// <summary> Get the selection index. </summary>
		///
		/// <returns>an integer value</returns>
		public int GetCharset() 
		{
			int index = selectionIndex;
			return index;
		}

		/// <summary> Verify that the selection index is valid. </summary>
		///
		/// <returns>0 when the index is valid</returns>
		public int GetTimeout() 
		{
			int result = this.ValidateSelectionIndex(selectionIndex);
			return result;
		}

		/// <summary> Check the value is a valid index. </summary>
		///
		/// <param name="index">Selection position</param>
		///
		/// <returns>0 when the index is valid</returns>
		public int ValidateSelectionIndex( int index ) 
		{
			int result;

			// Valid indexes are 0 to count-1. With no selection sets, every index throws 432.
			if ((index<0) || (index >= selections.p()))
				throw new DataException(432, "Invalid Selection Parameter Index (out of bounds).");
			
			result = 0;
			return result;
		}

		/// <summary> Verify that the query result index is valid. </summary>
		///
		/// <returns>0 when the index is valid</returns>
		public int GetSelectedRow() 
		{
			int result = this.ValidateRowIndex(resultIndex);
			return result;
		}

		/// <summary>Verify that the query result index is valid.</summary>
		/// <param name="index">the Query Index to check</param>
		/// <returns>0 when the index is valid</returns>
		public int ValidateRowIndex( int index ) 
		{
			int result;

			// Valid indexes are 0 to count-1 over the parsed result rows. Before ExecuteQuery
			// runs, every index throws.
			if ((index<0) || (index >= resultTable.GetRowCount()))
				throw new DataException(432, "Invalid Query Result Row Index (out of bounds).");

			result = 0;
			return result;
		}

		/// <summary>Get the list of fields.</summary>
		///
		/// <returns>a Collection of Field objects</returns>
		public RowValues GetParseTables() 
		{
			RowValues list = fields;
			return list;
		}

		/// <summary>Get the query description.</summary>
		///
		/// <returns>a Collection of Query objects</returns>
		public RowValues GetConnectionSettings() 
		{
			RowValues list = catalogEntries;
			return list;
		}

		/// <summary>Get the list data.</summary>
		///
		/// <returns>a Collection of List objects</returns>
		public RowValues GetIncludeTableRows() 
		{
			// Throws if no result row has been selected.
			GetSelectedRow();

			RowValues rows = resultTable.GetRow(resultIndex).GetRows();
			return rows;
		}


		/// <summary>Get the list of selection parameters for the current selection set.</summary>
		///
		/// <returns>a Collection of Selections objects</returns>
		public RowValues IsProcessLogged() 
		{
			RowValues ranges;

			// Unlike the other selection getters, this returns an empty list instead of throwing
			// when the index is out of range.
			if ((selectionIndex<0)||(selectionIndex>=selections.p())) 
			{
				ranges = new RowValues();
				return ranges;
			}

			SelectionItem selection = this.GetCurrentSelection();
			if (selection!=null)
				ranges = selection.A();
			else
				ranges = new RowValues();

			return ranges;
		}


		/// <summary>Get the number of list objects.</summary>
		///
		/// <returns>the number of list objects</returns>
		public int GetCurrentRowCount()
		{
			int count = resultTable.GetRowCount();
			return count;
		}

		/// <summary>Set the select list index.</summary>
		///
		/// <returns>nothing</returns>
		public void SelectRow2( int index ) 
		{
			this.ValidateRowIndex(index);
			resultIndex = index;
		}

		/// <summary>Get the number of available selections sets.</summary>
		///
		/// <returns>the number of selection sets</returns>
		public int GetSelectionCount()
		{
			int count = selections.p();
			return count;
		}


		// Verify that the selection index is valid. 
		private SelectionItem GetCurrentSelection() 
		{
			SelectionItem selection;

			// GetTimeout either returns 0 or throws, so an invalid index throws and the null
			// branch is never reached.
			if (this.GetTimeout() == 0)
				selection = (SelectionItem)selections.U(selectionIndex);
			else
				selection = null;

			return selection;
		}


		/// <summary>Get the description of the current selection set.</summary>
		///
		/// <returns>the current selection description</returns>
		public string GetSystemInfo() 
		{
			SelectionItem selection = this.GetCurrentSelection();
			string result;
			
			if (selection!=null)
				result = selection.U();
			else
				result = "";

			return result;
		}


		/// <summary>Get the the current selection name.</summary>
		///
		/// <returns>the current select text</returns>
		public string GetCount() 
		{
			SelectionItem selection = this.GetCurrentSelection();
			string result;

			if (selection!=null)
				result = selection.X();
			else
				result = "";

			return result;
		}

		
		/// <summary>Get the the current selection key.</summary>
		///
		/// <returns>the current selection key</returns>
		public string GetCurrentTableName() 
		{
			SelectionItem selection = this.GetCurrentSelection();
			string result;

			if (selection!=null)
				result = selection.c();
			else
				result = "";

			return result;
		}


		/// <summary>Get the the current selection type.</summary>
		///
		/// <returns>the current selection type</returns>
		public int GetColumns() 
		{
			SelectionItem selection = this.GetCurrentSelection();
			int result;

			if (selection!=null)
				result = selection.J();
			else
				result = 0;

			return result;
		}

		/// <summary>Get the the current selection count.</summary>
		/// <returns>the current selection count</returns>
		public int GetSelectionLength()
		{
			SelectionItem selection = this.GetCurrentSelection();
			int result;

			if (selection!=null) 
				result = selection.q();
			else
				result = 0;

			return result;
		}
		#endregion Member functions for exported methods

		#region Exported methods
		/// <summary>Resets the query state and then the connection.</summary>
		///
		/// <returns>the result of the base reset</returns>
		public override int ResetAndDisconnect() 
		{
			// The local query state is cleared before the base connection is reset.
			this.ResetState();
			int result = base.ResetAndDisconnect();
			return result;
		}

		/// <summary> Execute the Query-Call function module </summary> 
		/// 
		///<returns>nothing</returns>
		public void ExecuteQuery()
		{
			Segment accessMode;
			int index;
			SelectionItem selection;
			Segment selectionName, selectionKind;
			int rangeIndex;
			TraceLog range;
			Segment sign, option, high, low;
			int columnIndex, rowIndex;
			RfcParameter parameter;
			Segment columnName, internalName, newName, fieldType, fieldLength, fieldDecimals, fieldDescription;
			TextBuffer value;
			string charset;

			// Both checks must pass before the RFC call. ExecuteFieldListQuery must already have
			// filled the selections, because their ranges become SELECTION_TABLE rows.
			if (queryName.F() == 0)
				throw new DataException(-1, "QueryName not specified.");
			
			// queryInfoLoaded is set only at the end of ExecuteFieldListQuery. SetQueryName and
			// ResetState clear it.
			if (!queryInfoLoaded)
				throw new DataException(-1, "Missing query information. Call GetQueryInfo before attempting this operation.");
			
			accessMode = new Segment();
			// DBACC is sent as the text of the number executionMode. Its value is not checked
			// here.
			accessMode.O(executionMode);

			// Reset the RFC control
			SetCharset("RSAQ_REMOTE_QUERY_CALL");
			base.GetExportParameters();

			SetRequestParameter("QUERY", queryName.R());
			SetRequestParameter("USERGROUP", userGroup.R());
			SetRequestParameter("VARIANT", variant.R());

			// Skipping the selection screen and writing data to memory lets the function module
			// run without a dialog and return LDATA.
			SetRequestParameter("SKIP_SELSCREEN", "X");
			SetRequestParameter("DATA_TO_MEMORY", "X");
			SetRequestParameter("DBACC", accessMode.R());

			if (workspaceMode==1) 
				SetRequestParameter("WORKSPACE", "X");

			//
			// Set the Import table now
			//
			index = 0;
			// Finds SELECTION_TABLE and leaves it as the current table. The loop below writes rows
			// into whatever table is current, so this search must come first.
			while (index < GetTableCount()) 
			{
				SelectTable(index);

				if (c(base.GetCurrentTableName(), "SELECTION_TABLE")==0)
					break;

				++index;
			}

			for (index=0; index<selections.p(); index++) 
			{
				selection = (SelectionItem)selections.U(index);
				selectionName = new Segment();
				selectionKind = new Segment();

				selectionName.J(selection.X());
				SelectionItem.D(selection.O(), selectionKind);

				// One table row is written for each range of each selection set. A selection set
				// with no ranges adds no rows.
				for (rangeIndex=0; rangeIndex<selection.A().p(); rangeIndex++)
				{
					range = (TraceLog)selection.A().U(rangeIndex);
					sign = new Segment();
					option = new Segment();
					high = new Segment();
					low = new Segment();
					high.J(range.q());
					low.J(range.k());
					TraceLog.p(range.O(), sign);
					TraceLog.U(range.S(), option);

					// The table grows by one row, and the new last row is selected before its
					// columns are filled.
					rowIndex = base.GetCurrentRowCount();
					SetTableMode(rowIndex + 1);

					SelectRow(rowIndex);
					for (columnIndex=0; columnIndex<base.GetColumns().p() ;columnIndex++) 
					{
						columnName = new Segment();
						parameter = (RfcParameter)base.GetColumns().U(columnIndex);
						columnName.J(parameter.GetName());

						// Columns are matched by name, so their order in the table does not
						// matter. Columns with other names are left unset.
						if (c(columnName.R(), "SELNAME")==0)
							SetFieldValue(columnIndex, selectionName.R(), selectionName.F());
						else if (c(columnName.R(), "KIND")==0)
							SetFieldValue(columnIndex, selectionKind.R(), selectionKind.F());
						else if (c(columnName.R(), "SIGN")==0)
							SetFieldValue(columnIndex, sign.R(), sign.F());
						else if (c(columnName.R(), "OPTION")==0)
							SetFieldValue(columnIndex, option.R(), option.F());
						else if (c(columnName.R(), "LOW")==0)
							SetFieldValue(columnIndex, low.R(), low.F());
						else if (c(columnName.R(), "HIGH")==0)
							SetFieldValue(columnIndex, high.R(), high.F());
					}
				}
			}

			// Call the function module now
			this.SetIncludeColumnStrings(true);
			base.GetTransactionMode();

			//
			// Get the return parameters now
			//
			for (index=0; index<GetTableCount(); index++) 
			{
				SelectTable(index);
				if (c(base.GetCurrentTableName(), "LISTDESC")==0) break;
			}

			// If the loop ends without a match, the last table is still selected. So the name must
			// be checked again here.
			if (c(base.GetCurrentTableName(), "LISTDESC")!=0)
				throw new DataException(833, "Execute Query error, can't get LISTDESC table parameter.");

			// Set the query list descriptions 
			fields.Clear();
            resultTable.Reset();

			for (index=0; index<base.GetCurrentRowCount(); index++) 
			{
				SelectRow(index);
				FieldDescriptor field = new FieldDescriptor();
				internalName = new Segment(); newName = new Segment(); fieldType = new Segment(); fieldLength = new Segment(); fieldDecimals = new Segment(); fieldDescription = new Segment();
				
				for (columnIndex=0; columnIndex<base.GetColumns().p() ;columnIndex++) 
				{
					columnName = new Segment();
					value = new TextBuffer();
					parameter = (RfcParameter)base.GetColumns().U(columnIndex);
					columnName.J(parameter.GetName());
					value.WriteBlobOrReset(parameter.GetData());

					if (c(columnName.R(), "FNAMEINT")==0)
						internalName.J(value.ToText());
					else if (c(columnName.R(), "FNAMENEW")==0)
						newName.J(value.ToText());
					else if (c(columnName.R(), "FTYP")==0)
						fieldType.J(value.ToText());
					else if (c(columnName.R(), "FLEN")==0)
						fieldLength.J(value.ToText());
					else if (c(columnName.R(), "FDEC")==0)
						fieldDecimals.J(value.ToText());
					else if (c(columnName.R(), "FDESC")==0)
						fieldDescription.J(value.ToText());
				}
				field.O(internalName.R());
				field.D(fieldDecimals.m());
				field.l(fieldLength.m());
				field.J(fieldDescription.R());
				field.N(newName.R());
				// Only the first character of FTYP sets the type code.
				field.Y(TableParameterBuilder.CharToTypeCode(fieldType.NY(0)));

				fields.Add((object) field);
				resultTable.AddColumnDetails(field.X(), 0, field.O(), field.c(), field.l(), "", field.W());
			}

			// Set the query string data now
			for (index=0; index<GetTableCount(); index++) 
			{
				SelectTable(index);
				if (c(base.GetCurrentTableName(), "LDATA")==0) break;
			}

			if (c(base.GetCurrentTableName(), "LDATA")!=0)
				throw new DataException(833, "Execute Query Error (Table parameter LDATA not found).");

			charset = base.GetCharset();
			// UTF-8, and whatever charset the CZ check accepts, are parsed by characters. Every
			// other charset is parsed by encoded bytes, so byte-count prefixes still line up.
			if (StringUtil2.uQ(charset, "utf-8") || StringUtil2.CZ(charset))
				ParseListData();
			else
				ParseListDataEncoded(charset);
		}
		
		/// <summary>Parse the result data from a function call response</summary>
		///
		/// <returns>nothing</returns>
		private void ParseListData() 
		{
			// Decodes LDATA as a state machine. State 3 starts a record or ends the list on '/';
			// state 1 reads a three-digit length; state 4 reads the delimiter after it; state 2
			// reads that many characters. Parsing starts in state 3 because the data begins at a
			// record boundary.
			int fieldIndex=0, parseLength=0;
			int state =3;
			RowSet row = null;
			bool more = true;	
			// Text left unread at the end of one LDATA line is put in front of the next line. This
			// lets a length prefix or a field value run across line breaks.
			string remainder = "";

			try 
			{
				for (int index=0; index<base.GetCurrentRowCount() && more; index++) 
				{
					SelectRow(index);
					RfcParameter line = base.GetColumns().U(0) as RfcParameter;
					// The carried remainder must come first so the split token is rebuilt in order
					// before parsing starts again.
					string currentRow = remainder + line.GetText();
					remainder = "";
					for (int position=0; position<currentRow.Length && more; ) 
					{
						int current = state;
						switch (current)
						{
							case 1 : // read delimiter flag
								// A length prefix needs all three characters. If fewer are left,
								// they wait for the next line. For example, "01" at the end of a
								// line joins with "2:" on the next line to give length 12.
								if ( position+3 > currentRow.Length ) 
								{
									remainder = StringHelper.N( currentRow, position );
									position = currentRow.Length;
								}
								else 
								{
									state = 4;
									// The three characters are read as a number with -1 as the
									// fallback. Any negative result means the prefix was not
									// numeric and the data cannot be parsed.
									parseLength  = StringUtil2.uB( StringHelper.Y( currentRow, position, 3 ), -1 );
									if (parseLength<0) 
										throw new DataException(StringUtil2.gs("There is an invalid prefix length '{0}' in LDATA line.", StringHelper.Y(currentRow, position, 3)));
									position+=3;
								}
								break;
							case 4 : // Get position delim
								char delimiter = currentRow[position];
								switch (delimiter)
								{
									// ':' means a value of parseLength characters follows. ';'
									// ends the record. ',' means another length prefix follows
									// without a value.
									case ':' :
										state=2;
										break;
									case ';' :
										state=3;
										break;
									case ',' :
										state=1;
										break;
									default :
										throw new DataException(StringUtil2.Bp("There is an unknown delimiter '{0}' in LDATA line.", false, new object[] { currentRow[position] }));
								}
								position++;
								break;
							case 2 : // read count bytes
								// A value split across lines is held back whole, so BindText only
								// ever gets complete values.
								if ( position+parseLength > currentRow.Length ) 
								{
									remainder = StringHelper.N( currentRow, position );
									position = currentRow.Length;
								}
								else 
								{
									// row is set only in state 3. The first record marker in the
									// data must come before any value, or row is still null here.
									row.BindText(fieldIndex, StringHelper.Y(currentRow, position, parseLength), true);
									state =4;
									position+=parseLength;
									fieldIndex++;
								}
								break;
							case 3 :	// read continue delim
								// '/' ends the list. The outer loop stops too, so any LDATA lines
								// after it are never read.
								if ( currentRow[position] == '/') 
								{
									more = false;
								} 
								else 
								{
									// Needs more than three characters after the marker position.
									// A shorter tail is carried to the next line, so a record
									// never starts with a cut prefix.
									if ( position+3 >= currentRow.Length ) 
									{
										remainder = StringHelper.N( currentRow, position );
										position = currentRow.Length;
									} 
									else 
									{
										state =1;
										fieldIndex = 0;
										// Each record gets a new row, and fieldIndex goes back to
										// 0. Values then bind to columns in the order
										// AddColumnDetails declared them from LISTDESC.
										resultTable.AddRow();
										row = resultTable.GetRow(resultTable.GetRowCount()-1);
									}
								}
								break;
						}
					}
				}
			}
			catch (System.Exception e) 
			{
				// Every parse failure, including the prefix and delimiter errors above, is wrapped
				// again as error 833.
				throw new DataException(833, StringUtil2.xq(e));
			}
		}
		
		/// <summary>Parse the result data from a function call response</summary>
		///
		/// <returns>nothing</returns>
		private void ParseListDataEncoded(string charset) 
		{
			int fieldIndex=0, parseLength=0;
			int state =3;
			RowSet row = null;
			bool more = true;	
			string remainder = "";

			try 
			{
				// The delimiters are encoded in the same charset so they can be compared byte for
				// byte. Index 0 is ':', 1 is ';' and 2 is ','.
				byte[] delimiters = StringUtil2.gl(":;,", charset);
				for (int index=0; index<base.GetCurrentRowCount() && more; index++) 
				{
					SelectRow(index);
					RfcParameter line = base.GetColumns().U(0) as RfcParameter;
					string  currentRow = remainder + line.GetText();
					remainder = "";
					// Each line is encoded again after the remainder is joined, so positions
					// always refer to bytes of the joined text.
					byte[] bytes = StringUtil2.gl(currentRow, charset);
					for (int position=0; position<bytes.Length && more; ) 
					{
						int current = state;
						switch (current)
						{
							case 1 : // read delimiter flag
								if ( position+3 > bytes.Length ) 
								{
									// The remainder is turned back into a string so it can be
									// joined to the next line's text and encoded again.
									remainder = StringUtil2.Yu(bytes, position, bytes.Length-position, charset);
									position = bytes.Length;
								}
								else 
								{
									state = 4;
									// The three prefix bytes are decoded before they are read as a
									// number.
									parseLength  = StringUtil2.uB( StringUtil2.Yu(bytes, position, 3, charset), -1 );
									if (parseLength<0) 
										throw new DataException(StringUtil2.Bp("There is an unknown delimiter '{0}' in LDATA line.", false, new object[] { StringUtil2.Yu(bytes, position, 3, charset) }));
									position+=3;
								}
								break;
							case 4 : // Get position delim
								if ( bytes[position] == delimiters[0]  ) 
								{
									state=2;
								} 
								else if ( bytes[position] == delimiters[1] ) 
								{
									state=3;
								} 
								else if ( bytes[position] == delimiters[2] ) 
								{
									state=1;
								} 
								else 
								{
									throw new DataException(StringUtil2.Bp("There is an unknown delimiter '{0}' in LDATA line.", false, new object[] { bytes[position] }));
								}
								position++;
								break;
							case 2 : // read count bytes
								if ( position+parseLength > bytes.Length ) 
								{
									remainder = StringUtil2.Yu(bytes, position, bytes.Length-position, charset);
									position = bytes.Length;
								}
								else 
								{
									row.BindText(fieldIndex, StringUtil2.Yu(bytes, position, parseLength, charset), true);
									state =4;
									position+=parseLength;
									fieldIndex++;
								}
								break;
							case 3 :	// read continue delim
								// This compares a byte with the character '/' in its single-byte
								// form.
								if ( bytes[position] == '/') 
								{
									more = false;
								} 
								else 
								{
									if ( position+3 >= bytes.Length ) 
									{
										remainder = StringUtil2.Yu(bytes, position, bytes.Length-position, charset);
										position = bytes.Length;
									} 
									else 
									{
										state =1;
										fieldIndex = 0;
										resultTable.AddRow();
										row = resultTable.GetRow(resultTable.GetRowCount()-1);
									}
								}
								break;
						}
					}
				}
			}
			catch (System.Exception e) 
			{
				throw new DataException(833, StringUtil2.xq(e));
			}
		}


		private int SetFieldValue( int columnIndex, string text, int length )
		{
			RfcParameter parameter = (RfcParameter)base.GetColumns().U(columnIndex);

			// When process logging is on, the full text is also set. After that, the value is
			// always stored cut to the given length.
			if (base.IsProcessLogged())
				parameter.SetText(text);
			int result = parameter.SetStringLimited(text, length);

			return result;
		}


		/// <summary>Execute the Query-Field-List function module </summary> 
		///
		/// <returns>nothing</returns>
		public void ExecuteFieldListQuery() 
		{
			if (queryName.F() == 0)
				throw new DataException(-1, "QueryName not specified.");
			
			// Reset the RFC control
			SetCharset("RSAQ_REMOTE_QUERY_FIELDLIST");
			base.GetExportParameters();

			// Clear out the results
			fields.Clear();
            resultTable.Reset();
			selections.Clear();

			SetRequestParameter("QUERY", queryName.R());
			SetRequestParameter("USERGROUP", userGroup.R());
			if (workspaceMode==1) 
				SetRequestParameter("WORKSPACE", "X");

			base.GetTransactionMode();

			for (int tableIndex=0; tableIndex<GetTableCount(); tableIndex++) 
			{
				SelectTable(tableIndex);

				if (c(base.GetCurrentTableName(), "FIELDS")==0) 
				{
					for (int rowIndex=0; rowIndex<base.GetCurrentRowCount(); rowIndex++) 
					{
						SelectRow(rowIndex);
					
						FieldDescriptor field = new FieldDescriptor();
						Segment lid = new Segment();
						Segment line = new Segment();
						Segment position = new Segment();
						Segment name = new Segment();
						Segment outputLength = new Segment();
						Segment decimals = new Segment();
						Segment currency = new Segment();
						Segment type = new Segment();

						for (int columnIndex=0; columnIndex<base.GetColumns().p() ;columnIndex++) 
						{
							Segment columnName = new Segment();
							TextBuffer value = new TextBuffer();
							RfcParameter parameter = (RfcParameter)base.GetColumns().U(columnIndex);
							columnName.J(parameter.GetName());
							value.WriteBlobOrReset(parameter.GetData());
							if (c(columnName.R(), "LID")==0)
								lid.J(value.ToText());
							else if (c(columnName.R(), "LINE")==0)
								line.J(value.ToText());
							else if (c(columnName.R(), "POS")==0)
								position.J(value.ToText());
							else if (c(columnName.R(), "NAME")==0)
								name.J(value.ToText());
							else if (c(columnName.R(), "OLENG")==0)
								outputLength.J(value.ToText());
							else if (c(columnName.R(), "DECIMALS")==0)
								decimals.J(value.ToText());
							else if (c(columnName.R(), "CURRY")==0)
								currency.J(value.ToText());
							else if (c(columnName.R(), "TYPE")==0)
								type.J(value.ToText());
						}
						field.O(name.R());
						field.l(outputLength.m());

						field.D(decimals.m());
						field.Y(TableParameterBuilder.CharToTypeCode(type.NY(0)));

						fields.Add((object) field);
					}
				} 
				else if (c(base.GetCurrentTableName(), "SEL_FIELDS")==0) 
				{
					for (int rowIndex=0; rowIndex<base.GetCurrentRowCount(); rowIndex++) 
					{
						SelectRow(rowIndex);

						SelectionItem selection = new SelectionItem();
						Segment spName = new Segment();
						Segment fieldText = new Segment();
						Segment fieldName = new Segment();
						Segment length = new Segment();
						Segment kind = new Segment();
						Segment type = new Segment();

						for (int columnIndex=0; columnIndex<base.GetColumns().p() ;columnIndex++) 
						{
							Segment columnName = new Segment();
							TextBuffer value = new TextBuffer();
							RfcParameter parameter = (RfcParameter)base.GetColumns().U(columnIndex);
							columnName.J(parameter.GetName());
							value.WriteBlobOrReset(parameter.GetData());

							if (c(columnName.R(), "KIND")==0)
								kind.J(value.ToText());
							else if (c(columnName.R(), "SPNAME")==0)
								spName.J(value.ToText());
							else if (c(columnName.R(), "FTEXT")==0)
								fieldText.J(value.ToText());
							else if (c(columnName.R(), "FNAME")==0)
								fieldName.J(value.ToText());
							else if (c(columnName.R(), "LENGTH")==0)
								length.J(value.ToText());
							else if (c(columnName.R(), "TYPE")==0)
								type.J(value.ToText());
						}

						// Selection parameters whose SPNAME contains '%' are left out.
						if (!spName.F("%")) 
						{
							
							selection.A(TableParameterBuilder.CharToTypeCode(type.NY(0)));
							selection.D(fieldText.R());
							selection.Y(spName.R());
							selection.I(fieldName.R());
							selection.b(length.m());

							// KIND "S" is stored as 0, and anything else as 1.
							if (kind.t("S"))
								selection.U(0);
							else
								selection.U(1);

							selections.Add((object) selection);
						}
					}
				}
			}

			// Set only after both tables are read, so ExecuteQuery never runs with partial
			// selection information.
			queryInfoLoaded = true;	// good here
		}



		/// <summary>Execute the List-Query and then the List-Get-Query function modules </summary> 
		/// <returns>nothing</returns>
		public void ExecuteCatalogQuery() 
		{
			if (queryName.F() == 0)
				throw new DataException(-1, "QueryName not specified.");
			
			// Reset the RFC control
			SetCharset("RSAQ_REMOTE_QUERY_CALL_CATALOG");
			base.GetExportParameters();

			SetRequestParameter("GENERIC_FUNCAREA","*");
			if (workspaceMode==1) 
				SetRequestParameter("WORKSPACE", "X");

			// An empty user group or query name is sent as the wildcard "*".
			if (userGroup.F()!=0) 
				SetRequestParameter("GENERIC_USERGROUP", userGroup.R());
			else
				SetRequestParameter("GENERIC_USERGROUP", "*");

			if (queryName.F()!=0) 
				SetRequestParameter("GENERIC_QUERYNAME", queryName.R());
			else
				SetRequestParameter("GENERIC_QUERYNAME", "*");

			//
			// Call the function module now
			//
			base.GetTransactionMode();

			// 
			// Process the return parameters now
			//
			catalogEntries.Clear();
			// The catalog is read from the first table parameter, not looked up by name.
			SelectTable(0);

			for (int rowIndex=0; rowIndex<base.GetCurrentRowCount(); rowIndex++) 
			{
				SelectRow(rowIndex);
				
				CatalogEntry entry = new CatalogEntry();

				for (int columnIndex=0; columnIndex<base.GetColumns().p() ;columnIndex++) 
				{
					Segment columnName = new Segment();
					TextBuffer value = new TextBuffer();
					RfcParameter parameter = (RfcParameter)base.GetColumns().U(columnIndex);
					columnName.J(parameter.GetName());
					value.WriteBlobOrReset(parameter.GetData());

					if (c(columnName.R(), "NUM")==0) 
						entry.p(value.ToText());
					else if (c(columnName.R(), "QUERY")==0) 
						entry.A(value.ToText());
					else if (c(columnName.R(), "VARIANT")==0) 
						entry.R(value.ToText());
				}
				catalogEntries.Add((object) entry);
			}
		}


		/// <summary> Get the corresponding original field name of a query field. </summary>
		///
		/// <param name="attribute">Query Field</param>
		///
		/// <returns> Field name </returns>
		protected internal override string GetConfigValue( AttributeExpression attribute )
        {
			string result;

			if (attribute.NameEquals("QueryFieldsOriginalName"))
			{
				int index = attribute.GetIndex();

				// An index out of range gives an empty string, not an error.
				if ((index<0)||(index>=fields.p()))
					return "";

				FieldDescriptor field = (FieldDescriptor)fields.U(index);
				// Only the bare attribute form returns the description. Qualified forms return an
				// empty string.
				if (attribute.IsBare())
					result = field.J();
				else
					result = "";
			}
			else
			{
				result = base.GetConfigValue(attribute);
			}
			return result;
		}
		#endregion Exported Methods
	}
}
