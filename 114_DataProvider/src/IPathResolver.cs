/*
 * Read-only view of a request: method, headers, path, query, form, cookies, body, client and
 * server details. SetBasePath is its only setter.
 */
namespace DataProvider
{
	internal interface IPathResolver
	{
		bool IsSecure();
		bool HasHeader(string name);
		string GetMethod();
		string[] GetHeaderNames();
		/// <summary>
		/// GetHeader returns one string per name, while GetHeaderValues returns an array.
		/// </summary>
		string GetHeader(string name);
		string GetPath();
		string[] GetQueryNames();
		string GetQueryValue(string name);
		string GetQueryString();
		string GetContentType();
		string GetHost();
		string GetCookie(string name);
		string[] GetCookieNames();
		/// <summary>
		/// Content length is an int here, where IFileStore.GetLength returns long.
		/// </summary>
		int GetContentLength();
		string GetRemoteAddress();
		string GetUserAgent();
		string GetProtocol();
		string GetBasePath();
		/// <summary>
		/// GetBody returns a ColumnValue rather than bytes or a stream.
		/// </summary>
		ColumnValue GetBody();
		string GetFormValue(string name);
		string[] GetFormNames();
		string[] GetHeaderValues(string name);
		string GetServerVariable(string name);
		string MapPath(string path);
		string[] GetFileNames();
		string[] GetPathSegments();
		string GetUser();
		string GetUrl();
		void SetBasePath(string path);
	}
}
