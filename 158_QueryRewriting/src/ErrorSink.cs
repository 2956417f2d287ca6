/*
 * Declares a contract whose members take a query context, statement, category, severity or ordinal
 * and return nothing. GetTraceText is the only member that returns data, as a string.
 */
using System;

namespace QueryRewriting {
	internal interface ErrorSink
	{
		void WriteEntry(ISqlContext query, string text, bool bold, int level);

		void WriteCategory(ISqlContext query, TraceCategory category);

		/// <summary>
		/// Same as WriteCategory but with an explicit int level, like the level argument of
		/// WriteEntry.
		/// </summary>
		void WriteCategoryAt(ISqlContext query, TraceCategory category, int level);

		void WriteCategoryQuery(DbObject statement, TraceCategory category);

		void Notify(TraceCategory category);

		void Close(Exception error, DataReaderWrapper result);

		void WriteTraceMessage(TraceMessage message, TraceSeverity severity);

		void WriteOrdinal(int ordinal, string text, bool bold);

		void WriteEvaluation(EvaluationContext context, QueryItem item);

		void WriteParameters(ISqlContext query);

		void Reset();

		string GetTraceText();

		void Clear();
	}
}
