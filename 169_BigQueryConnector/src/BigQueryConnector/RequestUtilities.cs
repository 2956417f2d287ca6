namespace BigQueryConnector
{
	/// <summary>
	/// Base functionality for HTTP operations.
	/// </summary>
	internal abstract class RequestUtilities
	{
		/// <summary>
		/// Constructs a path-unified URL.
		/// </summary>
		public static string BuildUrl(string path, string file)
		{
			IndentBuilder builder = new IndentBuilder();
			if (StringUtils.IsNullOrEmpty(path))
			{
				path = "/";
			}
			if (path[0] == '/')
				builder.Append(path.Substring(1));
			else
				builder.Append(path);
			if (builder.Length() > 0 && builder.CharAt(builder.Length() - 1) != '/')
			{
				builder.Append("/");
			}
			builder.Append(file);
			string result = builder.ToString();
			return result;
		}

		/// <summary>
		/// Adds headers to an HTTP request.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <param name="headers">The string name-value pair header collection.</param>
		public static void CopyHeaders(WebRequestInfo request, ConnectionProperties headers)
		{
			bool hasHeaders = headers != null;
			if (hasHeaders)
			{
				DictionaryCursor cursor = headers.GetKeyCursor();
				while (cursor.Next())
				{
					string name = (string)cursor.GetKey();
					string value = (string)headers.Get(name);
					request.AddHeader(name, value);
				}
			}
		}
	}
}
