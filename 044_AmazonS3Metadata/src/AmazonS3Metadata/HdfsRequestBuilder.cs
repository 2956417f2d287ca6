/*
 * Gathers the HDFS operation settings from a context and turns them into a request URL. Initialize
 * must come first: it fixes the operation, starts a new query list and rereads every setting, so
 * reusing a builder drops earlier parameters and any SetBaseUrl or SetPath made before it.
 * AddQueryParams then adds op and the caller's pairs, and GetUrl joins base URL, path and query
 * through BuildUrl.
 */
using System;

namespace AmazonS3Metadata
{
	internal class HdfsRequestBuilder
	{
		internal OperationNames.fT operation;

		internal StringCollection<vHm> queryParams = new StringCollection<vHm>();

		private IContentStream stream;

		private IContentStream fileStream;

		private string baseUrl;

		private string blockSize;

		private string content;

		private string createParent;

		private string destination;

		private string encoding;

		private string filePath;

		private string group;

		private string newLength;

		private string oldSnapshotName;

		private string overwrite;

		private string owner;

		private string path;

		private string permission;

		private string recursive;

		private string snapshotName;

		private string sources;

		private string user;

		private string writeToFile;

		public void Initialize(IActionContext context, OperationNames.fT operationType)
		{
			this.operation = operationType;
			this.queryParams = new StringCollection<vHm>();
			this.baseUrl = context.pk("baseurl");
			this.blockSize = context.pk("BlockSize");
			this.content = context.pk("Content");
			this.createParent = context.pk("CreateParent");
			this.destination = context.pk("Destination");
			// Encoding alone goes through ke, with NONE as the second argument; OpenFileHandler
			// compares it to BASE64.
			this.encoding = ResponseDecoder.ke(context.pk("Encoding"), "NONE");
			this.filePath = context.pk("FilePath");
			// Both streams are cast from pr's result, so an object of another type throws
			// InvalidCastException here.
			this.fileStream = (IContentStream)context.pr("stream:FileStream");
			this.group = context.pk("Group");
			this.newLength = context.pk("NewLength");
			this.oldSnapshotName = context.pk("OldSnapshotName");
			this.overwrite = context.pk("Overwrite");
			this.owner = context.pk("Owner");
			this.path = context.pk("Path");
			this.permission = context.pk("Permission");
			this.recursive = context.pk("Recursive");
			this.snapshotName = context.pk("SnapshotName");
			this.sources = context.pk("Sources");
			this.stream = (IContentStream)context.pr("stream:Stream");
			// The context key is User; handlers send its value under the query name user.name.
			this.user = context.pk("User");
			this.writeToFile = context.pk("WriteToFile");
		}

		public HdfsRequestBuilder()
		{
		}

		public void SetBaseUrl(string url)
		{
			this.baseUrl = url;
		}

		public string GetUrl()
		{
			string result = BuildUrl(this.baseUrl, this.path, this.queryParams);
			return result;
		}

		/// <summary>
		/// When JJ holds for the path, the base URL is used alone. Otherwise the path goes through
		/// JX, each JX-processed slash is turned back into a plain slash, and one slash is added in
		/// front and at the end if missing: base B with path dir/a.txt gives B/dir/a.txt/, then
		/// vws.ei appends the query unless parameters is null or hO gives 0.
		/// </summary>
		public static string BuildUrl(string baseUrl, string path, StringCollection<vHm> parameters)
		{
			string text = baseUrl;
			if (!ResponseDecoder.JJ(path))
			{
				path = ResponseDecoder.JX(path).Replace(ResponseDecoder.JX("/"), "/");

				text = text + (path.StartsWith("/") ? "" : "/") + path + (path.EndsWith("/") ? "" : "/");
			}
			if (parameters != null && parameters.hO() != 0)
			{
				text += vws.ei(parameters, true);
			}
			string result = text;
			return result;
		}

		/// <summary>
		/// A pair is added only when JJ does not hold for its value, so settings for which JJ holds
		/// never appear in the query.
		/// </summary>
		public static void AddQueryParam(StringCollection<vHm> parameters, string name, string value)
		{
			if (!ResponseDecoder.JJ(value))
			{
				parameters.Add(new vHm(name, value));
			}
		}

		/// <summary>
		/// op goes in ahead of the caller's pairs, and names and values are matched by index: a
		/// values array shorter than names throws IndexOutOfRangeException. A second call without
		/// Initialize appends op and the pairs again.
		/// </summary>
		public void AddQueryParams(string[] names, string[] values)
		{
			AddQueryParam(this.queryParams, "op", OperationNames.GetOperationName(operation));
			for (int i = 0; i < names.Length; i++)
			{
				AddQueryParam(this.queryParams, names[i], values[i]);
			}
		}

		public IContentStream GetStream()
		{
			IContentStream result = stream;
			return result;
		}

		public IContentStream GetFileStream()
		{
			IContentStream result = fileStream;
			return result;
		}

		public string GetBlockSize()
		{
			string result = blockSize;
			return result;
		}

		public string GetContent()
		{
			string result = content;
			return result;
		}

		public string GetCreateParent()
		{
			string result = createParent;
			return result;
		}

		public string GetDestination()
		{
			string result = destination;
			return result;
		}

		public string GetEncoding()
		{
			string result = encoding;
			return result;
		}

		public string GetFilePath()
		{
			string result = filePath;
			return result;
		}

		public string GetGroup()
		{
			string result = group;
			return result;
		}

		public string GetNewLength()
		{
			string result = newLength;
			return result;
		}

		public string GetOldSnapshotName()
		{
			string result = oldSnapshotName;
			return result;
		}

		public string GetOverwrite()
		{
			string result = overwrite;
			return result;
		}

		public string GetOwner()
		{
			string result = owner;
			return result;
		}

		public void SetPath(string newPath)
		{
			this.path = newPath;
		}

		public string GetPermission()
		{
			string result = permission;
			return result;
		}

		public string GetRecursive()
		{
			string result = recursive;
			return result;
		}

		public string GetSnapshotName()
		{
			string result = snapshotName;
			return result;
		}

		public string GetSources()
		{
			string result = sources;
			return result;
		}

		public string GetUser()
		{
			string result = user;
			return result;
		}

		public string GetWriteToFile()
		{
			string result = writeToFile;
			return result;
		}
	}
}
