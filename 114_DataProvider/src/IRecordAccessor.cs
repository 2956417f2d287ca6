/*
 * Request and response accessor attached to a RecordOwner. It reads request data such as headers,
 * query, form, cookies and body, and reads and writes response settings through Get and Set pairs.
 */
using System.IO;

namespace DataProvider
{
	internal interface IRecordAccessor
	{
		void Attach(RecordOwner owner);
		/// <summary>
		/// SetHeader and AddHeader take the same name and value arguments, and AppendHeader further
		/// down has this shape too.
		/// </summary>
		void SetHeader(string name, string value);
		void AddHeader(string name, string value);
		void SetCookie(string name, string value);
		string GetMethod();
		string GetHeader(string name);
		string GetPath();
		string GetQueryValue(string name);
		string GetQueryString();
		string GetFormValue(string name);
		string GetContentType();
		string GetCookie(string name);
		string GetHost();
		string GetServerVariable(string name);
		string MapPath(string path);
		void Clear();
		string GetProtocol();
		int GetContentLength();
		string GetRemoteAddress();
		string GetUserAgent();
		string GetUrl();
		/// <summary>
		/// The body is offered both as a byte array and, through GetInputStream, as a Stream.
		/// </summary>
		byte[] GetBody();
		Stream GetInputStream();
		/// <summary>
		/// Request headers and cookies come back as ColumnConverter, the same type the response
		/// header and cookie members get and set.
		/// </summary>
		ColumnConverter GetHeaders();
		ColumnConverter GetCookies();
		string GetUser();
		string GetBasePath();
		/// <summary>
		/// From here on most members are Get and Set pairs for response properties.
		/// </summary>
		string GetStatusDescription();
		void SetStatusDescription(string value);
		string GetCharset();
		void SetCharset(string value);
		ColumnConverter GetResponseHeaders();
		void SetResponseHeaders(ColumnConverter headers);
		string GetResponseContentType();
		void SetResponseContentType(string value);
		string GetRedirect();
		void SetRedirect(string value);
		string GetCacheControl();
		void SetCacheControl(string value);
		string GetExpires();
		void SetExpires(string value);
		/// <summary>
		/// The status code is an int pair, apart from the string status description above.
		/// </summary>
		int GetStatusCode();
		void SetStatusCode(int value);
		string GetETag();
		void SetETag(string value);
		string GetLocation();
		void SetLocation(string value);
		string GetLanguage();
		void SetLanguage(string value);
		string GetEncoding();
		void SetEncoding(string value);
		/// <summary>
		/// SetDisposition comes before GetDisposition, as SetSessionId and SetUserName do; the
		/// order of interface members has no effect on behavior.
		/// </summary>
		void SetDisposition(string value);
		string GetDisposition();
		string GetServer();
		void SetServer(string value);
		/// <summary>
		/// Timeout and buffer size are int values.
		/// </summary>
		int GetTimeout();
		void SetTimeout(int value);
		void SetSessionId(string value);
		string GetSessionId();
		void SetUserName(string value);
		string GetUserName();
		string GetTitle();
		void SetTitle(string value);
		ColumnConverter GetResponseCookies();
		void SetResponseCookies(ColumnConverter cookies);
		void AppendHeader(string name, string value);
		int GetBufferSize();
		void SetBufferSize(int value);
		string GetFileName();
		void SetFileName(string value);
		string GetMimeType();
		void SetMimeType(string value);
		string GetAuthScheme();
		void SetAuthScheme(string value);
		/// <summary>
		/// GetVersion has no setter, unlike its neighbours.
		/// </summary>
		string GetVersion();
		/// <summary>
		/// IsBuffered pairs with SetBuffered as a bool flag.
		/// </summary>
		bool IsBuffered();
		void SetBuffered(bool value);
		string GetOrigin();
		void SetOrigin(string value);
	}
}
