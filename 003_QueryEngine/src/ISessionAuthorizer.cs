/*
 * Declares setting a token, authorizing a page context and reading its authorization.
 */
namespace QueryEngine {
internal interface ISessionAuthorizer {
void SetToken(string token);

void Authorize(PageContext context, bool force);

OperationInfo GetAuthorization(PageContext context);
}
}
