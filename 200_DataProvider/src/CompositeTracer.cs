using System;

namespace DataProvider
{
	/// <summary>
	/// Class for tracing of query processing, forwarding to a main and an optional secondary tracer.
	/// </summary>
	internal class CompositeTracer : IDiagnosticsReporter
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
			// The main tracer is called first and must be set; the secondary one is optional and
			// skipped when null.
			this.tracerWriter.ReportIssue(aInstance, sId, bIsNewQuery, nSliceSize);

			// Each method forwards the same call to the secondary tracer only if one exists, so
			// both logs keep the same order of events.
			if (this.tracerFile != null)
			{
				this.tracerFile.ReportIssue(aInstance, sId, bIsNewQuery, nSliceSize);
			}
		}

		/// <summary>
		/// Tracing of a query execution.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		/// <param name="sId">description of operation</param>
		public void Execute(EvdeFenStatement aInstance, string sId)
		{
			this.tracerWriter.Execute(aInstance, sId);

			if (this.tracerFile != null)
			{
				this.tracerFile.Execute(aInstance, sId);
			}
		}

		/// <summary>
		/// Tracing of a query execution.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		/// <param name="sId">description of operation</param>
		/// <param name="nSliceSize">size of result set slice to be fetched</param>
		public void AddSlice(EvdeFenStatement aInstance, string sId, int nSliceSize)
		{
			this.tracerWriter.AddSlice(aInstance, sId, nSliceSize);

			if (this.tracerFile != null)
			{
				this.tracerFile.AddSlice(aInstance, sId, nSliceSize);
			}
		}

		/// <summary>
		/// Tracing of a query execution.
		/// </summary>
		/// <param name="aQuery">query tree to be logged</param>
		/// <param name="sId">description of operation</param>
		public void Execute(ColumnSchemaRow aQuery, string sId)
		{
			this.tracerWriter.Execute(aQuery, sId);

			if (this.tracerFile != null)
			{
				this.tracerFile.Execute(aQuery, sId);
			}
		}

		/// <summary>
		/// Generic tracing support.
		/// </summary>
		/// <param name="sId">description of operation</param>
		public void Note(string sId)
		{
			this.tracerWriter.Note(sId);

			if (this.tracerFile != null)
			{
				this.tracerFile.Note(sId);
			}
		}

		/// <summary>
		/// End of tracing of a query execution or some generic operation.
		/// </summary>
		/// <param name="eThrowable">execution error or null</param>
		/// <param name="aResultSet">query result set or null</param>
		public void ReportException(Exception eThrowable, ResultSet aResultSet)
		{
			this.tracerWriter.ReportException(eThrowable, aResultSet);

			if (this.tracerFile != null)
			{
				this.tracerFile.ReportException(eThrowable, aResultSet);
			}
		}

		/// <summary>
		/// Traces message.
		/// </summary>
		/// <param name="sMessage">message to be traced</param>
		/// <param name="aMsgType">type of trace message</param>
		public void ReportNamed(string sMessage, TraceLevel aMsgType)
		{
			this.tracerWriter.ReportNamed(sMessage, aMsgType);

			if (this.tracerFile != null)
			{
				this.tracerFile.ReportNamed(sMessage, aMsgType);
			}
		}

		/// <summary>
		/// Traces message (special case, slice).
		/// </summary>
		/// <param name="nSliceOrdinal">ordinal of slice in result for iterative fetch</param>
		/// <param name="sMessage">message to be traced</param>
		public void AddMessage(int nSliceOrdinal, string sMessage)
		{
			this.tracerWriter.AddMessage(nSliceOrdinal, sMessage);

			if (this.tracerFile != null)
			{
				this.tracerFile.AddMessage(nSliceOrdinal, sMessage);
			}
		}

		/// <summary>
		/// Traces push-down information.
		/// </summary>
		/// <param name="aQuery">query to trace</param>
		/// <param name="aSequence">ordering sequence</param>
		public void ReportSymbol(ICursorState aQuery, ArgumentKind aSequence)
		{
			this.tracerWriter.ReportSymbol(aQuery, aSequence);

			if (this.tracerFile != null)
			{
				this.tracerFile.ReportSymbol(aQuery, aSequence);
			}
		}

		/// <summary>
		/// Traces parameter values of query instance.
		/// </summary>
		/// <param name="aInstance">query instance</param>
		public void ReportLocation(EvdeFenStatement aInstance)
		{
			this.tracerWriter.ReportLocation(aInstance);

			if (this.tracerFile != null)
			{
				this.tracerFile.ReportLocation(aInstance);
			}
		}

		/// <summary>
		/// Resets the reading state of the tracers.
		/// </summary>
		public void ReportAll()
		{
			this.tracerWriter.ReportAll();

			if (this.tracerFile != null)
			{
				this.tracerFile.ReportAll();
			}
		}

		/// <summary>
		/// Returns the report of the main tracer.
		/// </summary>
		/// <returns>report text of the main tracer.</returns>
		public string GetReportText()
		{
			string retVal = this.tracerWriter.GetReportText();
			return retVal;
		}

		/// <summary>
		/// Closes tracing.
		/// </summary>
		public void ClearReport()
		{
			this.tracerWriter.ClearReport();

			if (this.tracerFile != null)
			{
				this.tracerFile.ClearReport();
			}
		}

		/// <summary>
		/// Reference to the actual tracing process.
		/// </summary>
		private XmlTraceWriter tracerWriter;

		/// <summary>
		/// Secondary tracer, if any.
		/// </summary>
		private ConsoleTracer tracerFile;
	}
}
