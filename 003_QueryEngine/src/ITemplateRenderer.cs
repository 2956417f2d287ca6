/*
 * Declares rendering parameters and arguments, and access to the template used.
 */
namespace QueryEngine {
internal interface ITemplateRenderer {
string Render(IRequestParameters parameters, string[] arguments);

string GetTemplate();
}
}
