/*
 * Says whether it supports a source and supplies header and footer writers.
 */
namespace QueryEngine {
	internal interface IReportSource {
		bool Supports(QueryEngine.IResultSource source);
		QueryEngine.IReportWriter GetHeaderWriter();
		QueryEngine.IReportWriter GetFooterWriter();
	}

}
