/*
 * Declares callbacks for a page-context event and for a code builder.
 */
namespace QueryEngine {
internal interface IEventSink {
void OnEvent(PageContext context);

void OnFile(CodeBuilder builder);
}
}
