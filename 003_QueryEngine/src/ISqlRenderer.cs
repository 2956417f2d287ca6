/*
 * Declares rendering of statements and parameters, plus dialect and version getters.
 */
namespace QueryEngine {
internal interface ISqlRenderer {
string RenderStatement(IRequestParameters parameters, string[] arguments);

string RenderParameters(IRequestParameters parameters);

string GetDialect();

string GetVersion();
}
}
