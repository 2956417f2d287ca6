/*
 * Reads records and turns them into output rows through one of three request paths. First, the
 * table's column metadata is queried and mapped, so each gp:-prefixed, lowercased GP item name
 * leads to a column name and a GP type. Summary requests use GetRecordListOperation, and key
 * lookups use GetRecordByKeyOperation. Both collect responses that EmitRows hands value by value
 * to l.yv, calling l.Lj once per response. Line tables instead parse one response's XML with this
 * object as the XmlNavigator target. There, the start, text and end callbacks share inRow,
 * elementPath and inLines to flatten nested elements into underscore-joined keys. Callback
 * failures are held in parseError.
 */
namespace App.Lookups
{
	internal class SelectCommand : CommandBase, IOperation, IResponseSink, IXmlTarget
	{
		private XmlNavigator parser;
		private string rowElement;
		internal static int[] cachedOffsets;
		public void Execute(IExecutionContext context)
		{
			S(context);
			bool summaryOnly = CodecHelper.h(ccf.gj("summaryOnly"), false);
			bool isSummaries = CodecHelper.h(ccf.gj("issummaries"), false);
			// A non-empty select_summary (without a subkey) or select_summary_subid (with one)
			// turns isSummaries off, so a key lookup runs unless summaryOnly is set.
			if (CodecHelper.pe(context.gB("subkey")))
			{
				if (isSummaries && !CodecHelper.pe(A.gj("select_summary")))
				{
					isSummaries = false;
				}
			}
			else if (!CodecHelper.pe(A.gj("select_summary_subid")))
			{
				isSummaries = false;
			}
			bool isSalesLines = CodecHelper.h(ccf.gj("issaleslines"), false);
			bool isJoin = CodecHelper.h(A.gj("isJoin"), false);
			bool hasGroupBy = !CodecHelper.pe(A.gj("GroupBy"));
			bool hasOrderBy = !CodecHelper.pe(A.gj("OrderBy"));
			if (isJoin || hasGroupBy || hasOrderBy)
			{
				throw new GpException("GROUP BY, ORDER BY, and JOIN are not supported for Dynamics GP.");
			}
			// Clearing responses again after the mapping leaves it holding only what the data
			// request below adds.
			this.responses.Clear();
			ConnectionOptions[] columns = QueryColumns(cch);
			this.MapColumns(columns, columnNames, columnTypes);
			this.responses.Clear();
			if (isSummaries || summaryOnly)
			{
				// The criteria parameter is chosen by criteriaorder; for example, criteriaorder 2
				// reads criteria_2.
				string criteriaOrder = ccf.gj("criteriaorder");
				ccf.FB("criteria", A.gj("criteria_" + criteriaOrder));
				((IDataConnection)context).Mg((IOperation)new GetRecordListOperation(), ccf, (IResponseSink)this);
				EmitRows();
			}
			else if (isSalesLines)
			{
				rowElement = TextUtil.Y(cch, 0, cch.Length - 1);
				string documentId = A.gj("select_id");
				if (CodecHelper.pe(documentId))
				{
					throw new GpException("The document Id must be supplied when querying line tables.");
				}
				// With a subkey, select_subid becomes the filter compared with each line's
				// sequence number when the line closes; an empty value lets every line through.
				if (!CodecHelper.pe(context.gB("subkey")))
				{
					this.subId = A.gj("select_subid");
				}
				ccf.FB("id", documentId);
				((IDataConnection)context).Mg((IOperation)new GetRecordByKeyOperation(), ccf, (IResponseSink)this);
				ParseLinesResponse();
			}
			else
			{
				ccf.FB("id", A.gj("select_id"));
				// For a subkey table, the subkey value is required and is sent as subid alongside
				// the id.
				if (!CodecHelper.pe(context.gB("subkey")))
				{
					this.subId = A.gj("select_subid");
					if (CodecHelper.pe(this.subId))
					{
						throw new GpException("The column " + context.gB("subkey") + " must be specified.");
					}
					ccf.FB("subid", this.subId);
				}
				((IDataConnection)context).Mg((IOperation)new GetRecordByKeyOperation(), ccf, (IResponseSink)this);
				EmitRows();
			}
		}
		/// <summary>
		/// Parses the first response's gp:response text; rows are produced by the callbacks during
		/// parsing, so parseError is checked only once parsing has finished.
		/// </summary>
		private void ParseLinesResponse()
		{
			IDataRow row = (IDataRow)responses.m(0);
			string response = row.R("gp:response");
			if (CodecHelper.pe(response))
			{
				throw new GpException("The response of the table " + cch + " is empty or null.");
			}
			parser = new XmlNavigator((IXmlTarget)this);
			parser.N(false);
			parser.Pa(response);
			if (!CodecHelper.pe(parseError))
			{
				throw new GpException(parseError);
			}
		}
		private void EmitRows()
		{
			// For each response, each gp:* value whose name is in columnNames is passed on under
			// its column name; a Lines-typed value is expanded into nested XML first.
			for (int rowIndex = 0; rowIndex < responses.b(); rowIndex++)
			{
				IDataRow row = (IDataRow)responses.m(rowIndex);
				DigestCollection names = row.U("gp:*");
				for (int nameIndex = 0; nameIndex < names.b(); nameIndex++)
				{
					string name = names.m(nameIndex).ToString();
					if (columnNames.ContainsKey((object)name))
					{
						string value = row.R(name);
						string column = columnNames.o(name).ToString();
						string type = columnTypes.o(name).ToString();
						if (type.Equals("Lines"))
						{
							AppendLines(column, value);
						}
						else if (TextUtil.E(column, "CreditLimitType") && value.Equals("CreditLimitSpecialAmount"))
						{
							value = row.R("gp:creditlimit_item");
							l.yv(column, value);
						}
						else if (TextUtil.E(column, "MaximumWriteoffType") && value.Equals("MaximumWriteoffSpecialAmount"))
						{
							value = row.R("gp:maximumwriteoff_item");
							l.yv(column, value);
						}
						else
						{
							l.yv(column, value);
						}
					}
				}
				// l.Lj is called once per response, after all its values.
				l.Lj();
			}
		}
		/// <summary>
		/// Turns a nested lines value into XML wrapped in a cch + Lines element, with one Row per
		/// line, using the lines table's own column map, and hands it to l.yv as the parent
		/// column's value. Setting inLines and rowElement to cch + Line makes the callbacks write
		/// into linesXml; for example, cch Order gives OrderLines and OrderLine.
		/// </summary>
		private void AppendLines(string column, string linesResponse)
		{
			string linesTable = cch + "Lines";
			linesXml = new TextBuilder();
			rowElement = cch + "Line";
			inLines = true;
			ConnectionOptions[] lineColumns = QueryColumns(linesTable);
			this.MapColumns(lineColumns, lineColumnNames, lineColumnTypes);
			linesXml.sK("<").sK(linesTable).sK(">");
			parser = new XmlNavigator((IXmlTarget)this);
			parser.N(false);
			parser.Pa(linesResponse);
			linesXml.sK("</").sK(linesTable).sK(">");
			l.yv(column, linesXml.ToString());
		}
		/// <summary>
		/// Runs a TableQueryRequest for the named table and returns its results directly, without
		/// the response sink.
		/// </summary>
		private ConnectionOptions[] QueryColumns(string table)
		{
			ConnectionOptions query = l.LI();
			query.FB("connectionobject", ConnectionStringBuilder.p(l));
			query.FB("query:table", table);
			ConnectionOptions[] columns = ((IDataConnection)l).yI((IOperation)new TableQueryRequest(), query);
			return columns;
		}
		public void AddRow(ConnectionOptions options)
		{
			IDataRow row = ((IRowAdapter)options).k();
			responses.Add(row);
		}
		public string GetTag()
		{
			string tag = "";
			return tag;
		}
		/// <summary>
		/// Each key is gp: plus the lowercased other:gpitem, or the column name when gpitem is
		/// empty. For example, column City with gpitem Address_City is stored under
		/// gp:address_city. An empty gptype is replaced by an empty string before storing.
		/// </summary>
		private void MapColumns(ConnectionOptions[] columns, ColumnMap names, ColumnMap types)
		{
			for (int index = 0; index < columns.Length; index++)
			{
				IDataRow column = ((IRowAdapter)columns[index]).k();
				string columnName = column.R("columnname");
				string gpItem = column.R("other:gpitem");
				string gpType = column.R("other:gptype");
				if (CodecHelper.pe(gpItem))
				{
					gpItem = columnName;
				}
				if (CodecHelper.pe(gpType))
				{
					gpType = "";
				}
				gpItem = gpItem.ToLower();
				names.C("gp:" + gpItem, columnName);
				types.C("gp:" + gpItem, gpType);
			}
		}
		/// <summary>
		/// Text inside a row is keyed by gp: plus the lowercased elementPath. In lines mode, a
		/// mapped value becomes a column-named element in linesXml. Otherwise it goes to l.yv, and
		/// a key ending in sequencenumber is also kept for the subId check at row end.
		/// </summary>
		public void ReceiveData(byte[] data)
		{
			try
			{
				if (inRow)
				{
					string text = CodecHelper.pF(CodecHelper.Qp(data, "utf-8"));
					string key = "gp:" + elementPath.ToLower();
					if (inLines)
					{
						if (lineColumnNames.ContainsKey((object)key))
						{
							string column = lineColumnNames.o(key).ToString();
							linesXml.sK("<").sK(column).sK(">");
							linesXml.sK(text);
							linesXml.sK("</").sK(column).sK(">");
						}
					}
					else if (columnNames.ContainsKey((object)key))
					{
						if (key.EndsWith("sequencenumber"))
						{
							sequenceNumber = text;
						}
						string column = columnNames.o(key).ToString();
						l.yv(column, text);
					}
				}
			}
			catch (System.Exception ex)
			{
				parseError = CodecHelper.Ae(ex);
			}
		}
		public void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			try
			{
				// Self-closing elements are skipped here and in OnEndElement alike, which keeps
				// elementPath balanced.
				if (isEmpty)
				{
					return;
				}
				if (localName.Equals(rowElement))
				{
					inRow = true;
					if (inLines)
					{
						string rowTag = "<Row>";
						linesXml.sK(rowTag);
					}
				}
				else if (inRow)
				{
					// Nested elements extend the path with underscores; for example, Address then
					// City inside a row gives Address_City and the key gp:address_city.
					if (elementPath.Equals(""))
					{
						elementPath = localName;
					}
					else
					{
						elementPath = elementPath + "_" + localName;
					}
					int attributeCount = parser.U();
					for (int index = 0; index < attributeCount; index++)
					{
						string attributeName = parser.b(index);
						string attributeValue = parser.k(index);
						// A value containing a colon is reduced by TextUtil.w starting after that
						// first colon, and each attribute is keyed as path, underscore, attribute
						// name.
						int colon = attributeValue.IndexOf(":");
						if (colon != -1)
						{
							attributeValue = TextUtil.w(attributeValue, colon + 1);
						}
						string key = "gp:" + (elementPath + "_" + attributeName).ToLower();
						if (inLines)
						{
							if (lineColumnNames.ContainsKey((object)key))
							{
								string column = lineColumnNames.o(key).ToString();
								linesXml.sK("<").sK(column).sK(">");
								linesXml.sK(attributeValue);
								linesXml.sK("</").sK(column).sK(">");
							}
						}
						else if (columnNames.ContainsKey((object)key))
						{
							string column = columnNames.o(key).ToString();
							l.yv(column, attributeValue);
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				parseError = CodecHelper.Ae(ex);
			}
		}
		public void OnEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (!isEmpty)
			{
				try
				{
					if (inRow)
					{
						// Closing the row element either closes the Row tag in lines mode, or
						// calls l.Lj when no subId is set or the last sequence number equals it;
						// otherwise l.Le().ga("*") runs.
						if (localName.Equals(rowElement))
						{
							inRow = false;
							if (inLines)
							{
								linesXml.sK("</Row>");
							}
							else if (CodecHelper.pe(this.subId))
							{
								l.Lj();
							}
							else if (this.subId.Equals(sequenceNumber))
							{
								l.Lj();
							}
							else
							{
								l.Le().ga("*");
							}
						}
						else if (elementPath.Equals(localName))
						{
							elementPath = "";
						}
						else if (elementPath.EndsWith("_" + localName, System.StringComparison.Ordinal))
						{
							// Takes the closed element's name off the end of the path when the path
							// has more than one part.
							elementPath = elementPath.Substring(0, elementPath.Length - localName.Length - 1);
						}
					}
				}
				catch (System.Exception ex)
				{
					parseError = CodecHelper.Ae(ex);
				}
			}
		}
		public void OnWhitespace(string text)
		{
		}
		public void OnAttribute(string name, string value)
		{
		}
		public void OnEvdefen(string text)
		{
		}
		public void OnError(int code, string message)
		{
		}
		public void OnEntity(string name, string[] values)
		{
		}
		public void OnComment(string text)
		{
		}
		public void OnDocType(string text)
		{
		}
		public void OnEndDocument(string text)
		{
		}
		public void OnNamespace(string prefix, string uri)
		{
		}

		private DigestCollection responses = new DigestCollection();
		private ColumnMap columnNames = new ColumnMap();
		private ColumnMap columnTypes = new ColumnMap();
		private ColumnMap lineColumnNames = new ColumnMap();
		private ColumnMap lineColumnTypes = new ColumnMap();
		private TextBuilder linesXml = new TextBuilder();
		/// <summary>
		/// Once set by AppendLines, it routes callback output into linesXml.
		/// </summary>
		private bool inLines = false;
		private string parseError = "";
		private string elementPath = "";
		private bool inRow = false;
		/// <summary>
		/// Empty means no line filter when a row closes.
		/// </summary>
		private string subId = "";
		/// <summary>
		/// Last value seen under a key ending in sequencenumber in the current row.
		/// </summary>
		private string sequenceNumber = "";
	}
}
