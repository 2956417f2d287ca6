/*
 * Diagnostic sink with one method per kind of message: info, warning, notice, coded error,
 * formatted error with arguments, fatal, abort, debug, state, trace, and two forms carrying
 * source, category and an importance flag.
 */
namespace QueryEngine {
	internal interface IDiagnosticSink {
		void OnInfo(string message);
		void OnWarning(string message);
		void OnMessage(string message, string source, string category, bool important);
		void OnNotice(string reason);
		void OnError(int code, string message);
		void OnFormattedError(string code, string[] arguments);
		void OnFatal(string message);
		void OnAbort(string message);
		void OnDebug(string message);
		void OnState(string code, string message);
		void OnDetail(string message, string source, string category, bool important);
		void OnTrace(string name, string message);
	}

}
