/*
 * Lists a remote directory through a ListStatus request and registers itself as the row sink, so
 * each returned FileStatus element arrives in Track and becomes a RemoteItem. ListDirectory sets
 * the path and entries fields before the request runs, and Track reads them. A listing started
 * while another is running would overwrite both fields.
 */
using System;

namespace DataProvider
{
	internal class FileStatusParser : IEventSink
	{
		private FilteredNodeList entries;

		private string path;

		public FilteredNodeList ListDirectory(ConnectionSettings4 settings, string directory, string baseUrl)
		{
			path = directory;
			entries = StorageHelper.U(settings);
			AttributeCollection2 attributes = settings.bC();
			attributes.XP("baseurl", baseUrl);
			// The request gets "/" when the directory is empty. The stored path gets a trailing
			// slash unless StringUtil.vO holds for it, so that path + name in Track forms each
			// child's full path.
			attributes.XP("Path", path.Length == 0 ? "/" : path);
			attributes.XP("repeatelementxpath", "/json/FileStatuses/FileStatus");
			if (!StringUtil.vO(path) && !path.EndsWith("/"))
			{
				path += "/";
			}
			settings.bq().Rf(new SimpleGetOperation(OperationNames.WebHdfsOperation.ListStatus), attributes, this);
			return entries;
		}

		public void Track(AttributeCollection2 row)
		{
			string name = row.Lf("pathSuffix");
			bool isFile = StringUtil.tA(row.Lf("type"), "FILE");
			bool skip = isFile && StringUtil.vO(name);
			if (!skip)
			{
				entries.Add(new RemoteItem(EntryKind.WEBHDFS, path + name, name, isFile, StringUtil.tH(row.Lf("modificationtime"), -1L)));
			}
		}
	}
}
