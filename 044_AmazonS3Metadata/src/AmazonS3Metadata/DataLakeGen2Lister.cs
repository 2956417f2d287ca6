/*
 * Lists a Data Lake Gen2 file system by repeatedly requesting the path list, following the
 * continuation header until a response comes without one. Each JSON response is pushed through a
 * JsonStream with this object as the result handler. OnPathFound adds one entry per record to the
 * shared list, which ListPaths then returns.
 */
using System;

namespace AmazonS3Metadata
{
	internal sealed class DataLakeGen2Lister : IJsonResultHandler
	{
		private readonly RestClient client;

		private readonly ConnectionSettings settings;

		/// <summary>
		/// Rebuilt at the start of each ListPaths call and filled by OnPathFound during parsing.
		/// </summary>
		private EntryList entries;
		public DataLakeGen2Lister(RestClient client, ConnectionSettings settings)
		{
			this.client = client;
			this.settings = settings;
		}
		public EntryList ListPaths(string directory)
		{
			this.entries = ConnectionStringParser.CreateFilterFromSettings(this.settings);
			string continuation = null;
			string fileSystemPath = AzureUrlHelper.BuildPath(this.settings.GetRemoteValue("ADLGen2FileSystem"), "", false);
			string url;
			string response;
			do
			{
				// The file system path is built once, without a leading slash, and appended to the
				// domain; only the query changes between pages.
				url = this.settings.GetRemoteValue("ADLGen2Domain") + fileSystemPath + this.BuildQuery(directory, continuation, StringUtils.ParseBool(this.settings.GetProperty("IncludeSubDirectories"), false));
				response = this.client.Send(this.settings.GetProperties(), url, this.settings.GetRemoteValue("ADLGen2Account"), "GET", null);
				continuation = null;
				HeaderCollection headers = this.client.LastResponseHeaders();
				bool flag = headers == null || !headers.ContainsKey("x-ms-continuation");
				if (!flag)
				{
					// The continuation is reset before each check, so the loop ends on the first
					// response without the header.
					continuation = (string)headers.B("x-ms-continuation");
				}
				JsonStream jsonStream = new JsonStream(this.settings.GetContext());
				jsonStream.SetResultHandler(this);
				jsonStream.WriteNamedValue(response, "/json/paths/");
			}
			while (continuation != null);
			// Listing a file path returns just that file, and that case, matched
			// case-insensitively, yields an empty list instead.
			bool onlySelf = this.entries.GetCount() == 1 && !this.entries.GetItem(0).IsDirectory() && StringUtils.EqualsIgnoreCase(this.entries.GetItem(0).GetPath(), directory);
			EntryList result;
			if (onlySelf)
			{
				result = ConnectionStringParser.CreateFilterFromSettings(this.settings);
			}
			else
			{
				result = this.entries;
			}
			return result;
		}
		private string BuildQuery(string directory, string continuation, bool recursive)
		{
			// "/" means the root and sends no directory. When both a directory and a continuation
			// are present, both are added, so a later page for "logs/" sends the continuation plus
			// directory=logs.
			bool flag = !directory.Equals("/");
			if (!flag)
			{
				directory = "";
			}
			StringCollection<QueryParameter> parameters = new StringCollection<QueryParameter>();
			parameters.Add(new QueryParameter("recursive", StringUtils.BoolToString(recursive).ToLower()));
			parameters.Add(new QueryParameter("resource", "filesystem"));
			parameters.Add(new QueryParameter("timeout", "901"));
			flag = StringUtils.IsNullOrEmpty(directory) || StringUtils.IsNullOrEmpty(continuation);
			if (!flag)
			{
				parameters.Add(new QueryParameter("continuation", continuation));
				parameters.Add(new QueryParameter("directory", AzureUrlHelper.TrimTrailingSlash(directory)));
			}
			else
			{
				flag = StringUtils.IsNullOrEmpty(directory);
				if (!flag)
				{
					parameters.Add(new QueryParameter("directory", AzureUrlHelper.TrimTrailingSlash(directory)));
				}
				else
				{
					flag = StringUtils.IsNullOrEmpty(continuation);
					if (!flag)
					{
						parameters.Add(new QueryParameter("continuation", continuation));
					}
				}
			}
			string result = UrlUtils.BuildQueryString(parameters);
			return result;
		}

		public void OnPathFound(IJsonContext context)
		{
			IPropertyBag record = context.GetRecord();
			bool isDirectory = StringUtils.ParseBool(record.GetValue("isDirectory"), false);
			string name = record.GetValue("name");
			string[] parts = StringUtils.Split(name, true, new string[]
			{
				"/"
			});
			// The last segment of the name is the entry name: "a/b/c.csv" gives "c.csv".
			// Directories get a trailing slash on their path and false as the fourth argument, and
			// a missing lastmodified becomes -1.
			string fileName = parts[parts.Length - 1];
			long lastModified = (!StringUtils.IsNullOrEmpty(record.GetValue("lastmodified"))) ? DateParser.Parse(record.GetValue("lastmodified")).ToEpochMillis() : ((long)(-1));
			this.entries.Add(new ConnectionContext(ResultKind.AzureDataLakeGen2, name + (isDirectory ? "/" : ""), fileName, !isDirectory, lastModified));
		}
	}
}
