using System;

namespace DataProvider
{
	/// <summary>
	/// Class for tracing of query processing, writes formatted XML data into the specified destination and
	/// provides thread safe log writing.
	/// </summary>
	internal class XmlTraceWriter : IDiagnosticsReporter
	{
		/// <summary>
		/// Tracing of a query execution.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		/// <param name="sId">description of operation</param>
		/// <param name="bIsNewQuery">newly constructed or otherwise formed</param>
		/// <param name="nSliceSize">size of result set slice to be fetched</param>
		public void ReportIssue(EvdeFenStatement aInstance, string sId, bool bIsNewQuery, int nSliceSize)
		{
			// The slice size is written under the attribute named "instance", next to the
			// new-query flag.
			string[] attrNames = {"instance", "new_query"};
			string[] attrValues = {StringUtil.vx(nSliceSize), StringUtil.vI(bIsNewQuery)};

			this.beginQueryTracing(aInstance, null, sId, attrNames, attrValues);
		}

		/// <summary>
		/// Tracing of a query execution.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		/// <param name="sId">description of operation</param>
		public void Execute(EvdeFenStatement aInstance, string sId)
		{
			this.beginQueryTracing(aInstance, null, sId);
		}

		/// <summary>
		/// Tracing of a query execution.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		/// <param name="sId">description of operation</param>
		/// <param name="nSliceSize">size of result set slice to be fetched</param>
		public void AddSlice(EvdeFenStatement aInstance, string sId, int nSliceSize)
		{
			string[] attrNames = {"slice"};
			string[] attrValues = {StringUtil.vx(nSliceSize)};

			this.beginQueryTracing(aInstance, null, sId, attrNames, attrValues);
		}

		/// <summary>
		/// Tracing of a query execution.
		/// </summary>
		/// <param name="aQuery">query tree to be logged</param>
		/// <param name="sId">description of operation</param>
		public void Execute(ColumnSchemaRow aQuery, string sId)
		{
			this.beginQueryTracing(null, aQuery, sId);
		}

		/// <summary>
		/// Generic tracing support.
		/// </summary>
		/// <param name="sId">description of operation</param>
		public void Note(string sId)
		{
			this.beginQueryTracing((EvdeFenStatement) null, (ColumnSchemaRow) null, sId);
		}

		/// <summary>
		/// End of tracing of a query execution or some generic operation.
		/// </summary>
		/// <param name="eThrowable">execution error or null</param>
		/// <param name="aResultSet">query result set or null</param>
		public void ReportException(Exception eThrowable, ResultSet aResultSet)
		{
			// Each call closes one "op" element opened by beginQueryTracing, so calls must pair
			// with the opening ones or the XML nesting breaks.
			int lNextTraceId;
			string sMessage;
			bool bHasLock = false;

			try
			{
				System.Threading.Monitor.Enter(XmlTraceWriter.LOCK, ref bHasLock);

				// With no open operation there is nothing to close, so an unmatched call is
				// ignored.
				if (this.currentQuery == null)
				{
					return;
				}

				if (aResultSet != null && eThrowable == null)
				{
					lNextTraceId = this.currentQuery.GetLevel();

					// Only the result set of the operation whose id equals resultSetQueryId is
					// written out.
					if (lNextTraceId == this.resultSetQueryId)
					{
						this.traceResultSet(aResultSet);
					}
				}
				else if (eThrowable != null)
				{
					sMessage = StringUtil.xB(eThrowable);

					// An exception element is written only when the exception yields message text.
					if (!StringUtil.vO(sMessage))
					{
						this.xmlWriter.U("exception", "");
						this.xmlWriter.d("type", "", eThrowable.ToString());
						this.xmlWriter.Y(sMessage);
						this.xmlWriter.m();
					}
				}

				// Closes the "op" element of the current operation.
				this.xmlWriter.m();
				this.currentQuery = this.currentQuery.Pop();

				// Once the outermost operation ends, later operations are marked as reading
				// results until ReportAll resets the flag.
				if (this.currentQuery == null)
				{
					this.readingResultSet = true;
				}
			}
			finally
			{
				if (bHasLock)
				{
					System.Threading.Monitor.Exit(XmlTraceWriter.LOCK);
				}
			}
		}

		/// <summary>
		/// Traces message.
		/// </summary>
		/// <param name="sMessage">message to be traced</param>
		/// <param name="aMsgType">type of trace message</param>
		public void ReportNamed(string sMessage, TraceLevel aMsgType)
		{
			this.traceMessage(sMessage, aMsgType, -1);
		}

		/// <summary>
		/// Traces message (special case, slice).
		/// </summary>
		/// <param name="nSliceOrdinal">ordinal of slice in result for iterative fetch</param>
		/// <param name="sMessage">message to be traced</param>
		public void AddMessage(int nSliceOrdinal, string sMessage)
		{
			this.traceMessage(sMessage, TraceLevel.bpO, nSliceOrdinal);
		}

		/// <summary>
		/// Traces push-down information.
		/// </summary>
		/// <param name="aQuery">query to trace</param>
		/// <param name="aSequence">ordering sequence</param>
		public void ReportSymbol(ICursorState aQuery, ArgumentKind aSequence)
		{
			// Written without taking the lock, unlike the other writers.
			this.xmlWriter.U("Evaluation_Result", "");
			this.xmlWriter.W("Pushing_Level", "", aSequence.ToString());
			string sElement = "Unsupported_Elements";
			ConnectionProperties<ArgumentKind, RecordList2<object>> aUnsupported = aQuery.GetReferences();

			// With no ranked map, the flat list is written as a single element; otherwise one
			// element per rank.
			if (aUnsupported == null)
			{
				RecordList2<object> aList = aQuery.GetObjects();

				if (aList != null)
				{
					this.xmlWriter.U(sElement, "");
					this.writeList(aList);
					this.xmlWriter.m();
				}
			}
			else
			{
				ConnectionStringEnumerator oKeys = aUnsupported.Y();

				while (oKeys.ie())
				{
					ArgumentKind aRank = (ArgumentKind) oKeys.ib();
					this.xmlWriter.U(sElement, "");
					this.xmlWriter.d("rank", "", aRank.ToString());
					this.writeList(aUnsupported.j(aRank));
					this.xmlWriter.m();
				}
			}

			this.xmlWriter.m();
		}

		/// <summary>
		/// Traces parameter values of query instance.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		public void ReportLocation(EvdeFenStatement aInstance)
		{
			// Nothing is written when the statement has no parameters, so no empty Parameters
			// element appears.
			object tracingLock = XmlTraceWriter.LOCK;
			TypedValueList pars = aInstance.wQ();
			TypedValue aPar;

			if (pars == null || pars.E() == 0)
			{
				return;
			}

			bool hasLock = false;

			try
			{
				System.Threading.Monitor.Enter(tracingLock, ref hasLock);
				this.xmlWriter.U("Parameters", "");

				// The nested finally blocks close each element even if reading a name or value
				// throws, keeping the XML balanced.
				try
				{
					ItemListEnumerator<TypedValue> it = pars.W();

					while (it.MoveNext())
					{
						aPar = it.Current;
						this.xmlWriter.U("Parameter", "");

						try
						{
							this.xmlWriter.W("Name", "", aPar.GetText());
							this.xmlWriter.W("Value", "", aPar.ToText());
						}
						finally
						{
							this.xmlWriter.m();
						}
					}
				}
				finally
				{
					this.xmlWriter.m();
				}
			}
			finally
			{
				if (hasLock)
				{
					System.Threading.Monitor.Exit(tracingLock);
				}
			}
		}

		/// <summary>
		/// Resets the result reading state.
		/// </summary>
		public void ReportAll()
		{
			this.readingResultSet = false;
		}

		/// <summary>
		/// Returns the log file content or the written trace.
		/// </summary>
		/// <returns>trace text.</returns>
		public string GetReportText()
		{
			object tracingLock = XmlTraceWriter.LOCK;
			string retVal = "";
			bool hasLock = false;

			try
			{
				System.Threading.Monitor.Enter(tracingLock, ref hasLock);

				// No trace has been started or it was closed; an empty string is returned.
				if (this.xmlWriter == null)
				{
					return retVal;
				}

				// Closes the open element before reading, so the text below includes it.
				this.xmlWriter.m();

				// With a log file the file content is read back; a read failure yields an empty
				// string.
				if (!StringUtil.vO(this.blobFileSource))
				{
					try
					{
						retVal = StringUtil.n(this.blobFileSource);
					}
					catch (Exception)
					{
					}
				}
				else
				{
					retVal = this.xmlWriter.I();
				}
			}
			finally
			{
				if (hasLock)
				{
					System.Threading.Monitor.Exit(tracingLock);
				}
			}

			return retVal;
		}

		/// <summary>
		/// Closes tracing.
		/// </summary>
		public void ClearReport()
		{
			bool bHasLock = false;
			object tracingLock = XmlTraceWriter.LOCK;

			try
			{
				System.Threading.Monitor.Enter(tracingLock, ref bHasLock);
				// Throws if called when no writer exists.
				this.xmlWriter.Dispose();
				// Clearing the writer makes the next trace call create a new writer and root
				// element.
				this.xmlWriter = null;
			}
			finally
			{
				if (bHasLock)
				{
					System.Threading.Monitor.Exit(tracingLock);
				}
			}
		}

		/// <summary>
		/// Creates XML writer.
		/// </summary>
		private void createWriter()
		{
			// Without a file path the writer keeps the trace in memory and GetReportText reads it
			// from there.
			this.xmlWriter = new SslRenegotiationGuard();
			this.xmlWriter.s("IncludeXMLDeclaration=false");

			if (!StringUtil.vO(this.blobFileSource))
			{
				// The file is prepared before it is opened; CloseStream makes disposing the writer
				// also close the file.
				StringUtil.SH(this.blobFileSource);
				this.xmlWriter.s("CloseStream=true");
				this.xmlWriter.v((System.IO.Stream) (DataStream) new SafeFileStream(this.blobFileSource, true, System.IO.FileShare.ReadWrite));
			}
		}

		/// <summary>
		/// Writes a log item, representing nested query to be executed. Any
		/// child will be called from a context of an enclosing query.
		/// </summary>
		/// <param name="aDelayState">query affected</param>
		/// <param name="sQueryId">description of traced query operation</param>
		private void pushQuery(ColumnSchemaRow aDelayState, string sQueryId)
		{
			// The first operation becomes the stack root; later ones nest under the current one.
			if (this.currentQuery == null)
			{
				// The counter is raised before use, so ids start at 1 and are shared by all
				// operations of this writer.
				this.currentQuery = new TraceNode(aDelayState, sQueryId, this.queryCounter = this.queryCounter + 1);
			}
			else
			{
				this.currentQuery = this.currentQuery.CreateChild(aDelayState, sQueryId, this.queryCounter = this.queryCounter + 1);
			}
		}

		/// <summary>
		/// Gets a query used for the expression.
		/// </summary>
		/// <param name="aInstance">source expression</param>
		/// <returns>query used</returns>
		private static ColumnSchemaRow queryUsed(EvdeFenStatement aInstance)
		{
			// Each step returns null when nothing is found, so a statement without a parsed target
			// yields no query.
			NamedItem aContext = aInstance.ww();
			ParsedStatement aSource = (aContext == null) ? null : aContext.GetTarget();
			ColumnSchemaRow retVal = (aSource == null) ? null : aSource.GetNode();

			return retVal;
		}

		/// <summary>
		/// Writes query header to the log file.
		/// </summary>
		/// <param name="sQueryId">description of query operation</param>
		private void writeOperation(string sQueryId)
		{
			// Uses the counter just raised by pushQuery, so it equals the id of the pushed node.
			this.xmlWriter.d("id", "", StringUtil.vx(this.queryCounter));
			this.xmlWriter.d("desc", "", sQueryId);
			this.xmlWriter.d("api_context", "", this.readingResultSet ? "reading result" : "query execution");
		}

		/// <summary>
		/// Opens a new operation element in the trace.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		/// <param name="aQueryUsed">query to be used</param>
		/// <param name="sQueryId">description of query operation</param>
		private void beginQueryTracing(EvdeFenStatement aInstance, ColumnSchemaRow aQueryUsed, string sQueryId)
		{
			this.beginQueryTracing(aInstance, aQueryUsed, sQueryId, new string[0], new string[0]);
		}

		/// <summary>
		/// Opens a new operation element in the trace, creating the writer and
		/// the root element when needed.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		/// <param name="aQueryUsed">query to be used</param>
		/// <param name="sQueryId">description of query operation</param>
		/// <param name="aAttrNames">additional attributes to be added for item</param>
		/// <param name="aAttrVals">values for attributes in aAttrNames</param>
		private void beginQueryTracing(EvdeFenStatement aInstance, ColumnSchemaRow aQueryUsed, string sQueryId, string[] aAttrNames, string[] aAttrVals)
		{
			// A query instance supplies the query only when no query tree was passed in directly.
			if (aQueryUsed == null && aInstance != null)
			{
				aQueryUsed = XmlTraceWriter.queryUsed(aInstance);
			}

			object tracingLock = XmlTraceWriter.LOCK;
			bool bHasLock = false;

			try
			{
				System.Threading.Monitor.Enter(tracingLock, ref bHasLock);

				// On first use, the writer, reading state and "tracing" root element are created
				// together.
				if (this.xmlWriter == null)
				{
					this.createWriter();
					this.ReportAll();
					this.xmlWriter.U("tracing", "");
				}

				// The node is pushed before the element is opened so writeOperation sees the new
				// id.
				this.pushQuery(aQueryUsed, sQueryId);
				this.xmlWriter.U("op", "");
				this.writeOperation(sQueryId);

				// The names and values arrays must have equal length; values are matched by index.
				for (int i = 0; i < aAttrNames.Length; i++)
				{
					this.xmlWriter.d(aAttrNames[i], "", aAttrVals[i]);
				}

				if (aQueryUsed != null)
				{
					this.xmlWriter.W("query", "", aQueryUsed.ToString());
				}
			}
			finally
			{
				if (bHasLock)
				{
					System.Threading.Monitor.Exit(tracingLock);
				}
			}
		}

		/// <summary>
		/// Writes a note to trace file, which describes an event.
		/// </summary>
		/// <param name="sMessage">message to trace</param>
		/// <param name="aMsgType">type of trace message</param>
		/// <param name="nSliceOrdinal">ordinal of slice in result for iterative fetch</param>
		private void traceMessage(string sMessage, TraceLevel aMsgType, int nSliceOrdinal)
		{
			// Empty messages are dropped before taking the lock.
			if (StringUtil.vO(sMessage))
			{
				return;
			}

			object tracingLock = XmlTraceWriter.LOCK;
			string sElement;
			bool bHasLock = false;

			try
			{
				System.Threading.Monitor.Enter(tracingLock, ref bHasLock);

				if (this.xmlWriter == null)
				{
					return;
				}

				// Slice messages get their own element with the slice ordinal; the other types map
				// to info, action or warning.
				if (aMsgType.Equals(TraceLevel.bpO))
				{
					this.xmlWriter.U("slice", "");
					this.xmlWriter.d("ordinal", "", StringUtil.vx(nSliceOrdinal));
					this.xmlWriter.Y(sMessage);
					this.xmlWriter.m();

					return;
				}
				else
				{
					sElement = null;

					if (aMsgType.Equals(TraceLevel.JE) || aMsgType.Equals(TraceLevel.bpQ))
					{
						sElement = "info";
					}
					else if (aMsgType.Equals(TraceLevel.bpP))
					{
						sElement = "action";
					}
					else if (aMsgType.Equals(TraceLevel.JH))
					{
						sElement = "warning";
					}
				}

				// Message types without a mapping are dropped.
				if (sElement != null)
				{
					this.xmlWriter.W(sElement, "", sMessage);
				}
			}
			finally
			{
				if (bHasLock)
				{
					System.Threading.Monitor.Exit(tracingLock);
				}
			}
		}

		/// <summary>
		/// Helper method to write column data to the log file.
		/// </summary>
		/// <param name="aColumns">columns to output</param>
		private void columnDataToXML(ConnectionSettings5[] aColumns)
		{
			string[] attrNames = {"TableName", "TableAlias", "ColumnName", "ColumnAlias"};
			ConnectionSettings5 aColumn;
			string[] attrValues;

			try
			{
				this.xmlWriter.U("Schema", "");

				for (int i = 0; i < aColumns.Length; i++)
				{
					aColumn = aColumns[i];
					this.xmlWriter.U("Column", "");

					try
					{
						// The order of values must match attrNames by index.
						attrValues = new string[] { aColumn.GetUsername(), aColumn.GetDisplayName(), aColumn.GetPassword(), aColumn.GetUnitName() };

						for (int j = 0; j < attrNames.Length; j++)
						{
							this.xmlWriter.W(attrNames[j], "", attrValues[j]);
						}
					}
					finally
					{
						this.xmlWriter.m();
					}
				}
			}
			finally
			{
				this.xmlWriter.m();
			}
		}

		/// <summary>
		/// Writes a result set to the log file.
		/// </summary>
		/// <param name="aResultSet">result set to write to XML</param>
		private void traceResultSet(ResultSet aResultSet)
		{
			ConnectionSettings5[] aSchema = aResultSet.Rc();

			try
			{
				this.xmlWriter.U("ResultSet", "");
				this.columnDataToXML(aSchema);
			}
			catch (Exception exception)
			{
				// Any failure while writing the schema is rethrown with a tracing prefix; finally
				// still closes the ResultSet element.
				throw new Exception("[Tracing info] Getting result set while tracing has been interrupted by exception: " + StringUtil.xB(exception));
			}
			finally
			{
				this.xmlWriter.m();
			}
		}

		/// <summary>
		/// Writes list of given objects to this logger.
		/// </summary>
		/// <param name="aList">list of objects to write</param>
		private void writeList(RecordList2<object> aList)
		{
			IdentifierFormatter oRdbWriter = IdentifierFormatter.I();
			// The same object is written only once, however often it appears in the list.
			System.Collections.Generic.HashSet<object> visitedItems = new System.Collections.Generic.HashSet<object>();
			ItemEnumerator<object> it = aList.CreateEnumerator();
			object nextItem;
			string sql;

			while (it.MoveNext())
			{
				nextItem = it.Current;

				if (visitedItems.Contains(nextItem))
				{
					continue;
				}

				visitedItems.Add(nextItem);
				sql = null;

				if (nextItem is Expression)
				{
					sql = oRdbWriter.AO((Expression) nextItem);
				}
				else if (nextItem is QualifiedName)
				{
					sql = oRdbWriter.Al((QualifiedName) nextItem);
				}
				else if (nextItem == QueryTranslator.FailureSentinel)
				{
					sql = "WHERE (partial only)";
				}
				else if (nextItem == QueryTranslator.NullSentinel)
				{
					sql = "GROUP BY (partial)";
				}
				else if (nextItem is Projection)
				{
					sql = oRdbWriter.AO(((Projection) nextItem).j());
				}

				// Items of any other kind are skipped.
				if (sql != null)
				{
					this.xmlWriter.U("element", "");
					this.xmlWriter.W("SQL_Clause", "", sql);
					this.xmlWriter.W("Object", "", nextItem.ToString());
					this.xmlWriter.m();
				}
			}
		}

		/// <summary>
		/// Object used for concurrency protection
		/// </summary>
		private static readonly object LOCK = new object();

		/// <summary>
		/// XML writer to be used in order to save the log, or memory output
		/// stream.
		/// </summary>
		private SslRenegotiationGuard xmlWriter;

		/// <summary>
		/// Query stack to be used.
		/// </summary>
		private TraceNode currentQuery;

		/// <summary>
		/// ID of next query.
		/// </summary>
		private int queryCounter;

		/// <summary>
		/// ID of the query whose result set is written to the log.
		/// </summary>
		private readonly int resultSetQueryId;

		/// <summary>
		/// Indicates whether result reading is being traced.
		/// </summary>
		private bool readingResultSet;

		/// <summary>
		/// Log file path, if any.
		/// </summary>
		private readonly string blobFileSource;
	}
}
