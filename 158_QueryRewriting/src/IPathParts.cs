/*
 * Getter-only accessors for the parts of a request: scheme, host, port, path, query, fragment,
 * user and password, method, headers, cookies, form and query values, and body. Single-value
 * getters take a name, and the matching plural forms return arrays.
 */
namespace QueryRewriting {
	internal interface IPathParts
	{
		bool IsSecure();

		bool HasSegment(string name);

		string GetScheme();

		string[] GetSegments();

		string GetQueryValue(string name);

		string GetHost();

		string[] GetQueryNames();

		string GetHeader(string name);

		string GetPath();

		string GetQuery();

		string GetFragment();

		string GetFormValue(string name);

		string[] GetFormNames();

		int GetPort();

		string GetUser();

		string GetPassword();

		string GetMethod();

		string[] GetQueryValues(string name);

		string GetUrl();

		StreamWrapper GetBody();

		string GetCookie(string name);

		string[] GetCookieNames();

		string[] GetFormValues(string name);

		string GetParameter(string name);

		string GetPathValue(string name);

		string[] GetHeaderNames();

		string[] GetParameterNames();

		string GetContentType();

		string GetVersion();

		string GetBaseUrl();
	}
}
