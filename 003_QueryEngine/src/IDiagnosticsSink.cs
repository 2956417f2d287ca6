/*
 * Declares a getter returning hMM and a Report method taking a page context.
 */
namespace QueryEngine {
internal interface IDiagnosticsSink {
hMM GetDiagnostics();

void Report(PageContext context);
}
}
