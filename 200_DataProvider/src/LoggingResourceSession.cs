/*
 * Wraps another IPool and forwards every call to it with the same arguments and result. Before and
 * after each call it passes a message to ConnectionSettings4.m: the first names the operation and
 * the nodes involved, the second only the operation. If the wrapped call throws, the second
 * message is not written.
 */
namespace DataProvider
{
	internal class LoggingResourceSession : IPool, IResettable
	{
		private readonly IPool nestedProvider;
		private readonly string logPrefix;

		//----------------------------------------------------------------------
		public LoggingResourceSession(IPool nestedProvider, IPool loggingProvider) : base()
		{
			this.nestedProvider = nestedProvider;

			// Prefix for every message, taken from the second provider through StringUtil.xf.
			this.logPrefix = StringUtil.xf(loggingProvider);
		}

		//----------------------------------------------------------------------
		public void Download(RemoteItem node)
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("read", node));
			this.nestedProvider.Download(node);
			ConnectionSettings4.m("Finished executing " + this.FormatCall("read"));
		}

		//----------------------------------------------------------------------
		public FilteredNodeList List(RemoteItem node)
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("listResources", node));
			FilteredNodeList ret = this.nestedProvider.List(node);
			ConnectionSettings4.m("Finished executing " + this.FormatCall("listResources"));

			return ret;
		}

		//----------------------------------------------------------------------
		public void Flush()
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("interrupt"));
			this.nestedProvider.Flush();
			ConnectionSettings4.m("Finished executing " + this.FormatCall("interrupt"));
		}

		//----------------------------------------------------------------------
		public bool Exists(RemoteItem node)
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("delete", node));
			bool ret = this.nestedProvider.Exists(node);
			ConnectionSettings4.m("Finished executing " + this.FormatCall("delete"));

			return ret;
		}

		//----------------------------------------------------------------------
		public void Copy(RemoteItem src, RemoteItem dst)
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("copy", src, dst));
			this.nestedProvider.Copy(src, dst);
			ConnectionSettings4.m("Finished executing " + this.FormatCall("copy"));
		}

		//----------------------------------------------------------------------
		public void Move(RemoteItem src, RemoteItem dst)
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("move", src, dst));
			this.nestedProvider.Move(src, dst);
			ConnectionSettings4.m("Finished executing " + this.FormatCall("move"));
		}

		//----------------------------------------------------------------------
		public void Upload(RemoteItem src, DataStream input)
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("upload", src));
			this.nestedProvider.Upload(src, input);
			ConnectionSettings4.m("Finished executing " + this.FormatCall("upload"));
		}

		//----------------------------------------------------------------------
		public void ClearValue()
		{
			ConnectionSettings4.m("Executing " + this.FormatCall("close"));
			this.nestedProvider.ClearValue();
			ConnectionSettings4.m("Finished executing " + this.FormatCall("close"));
		}

		//----------------------------------------------------------------------
		private string FormatCall(string method, params RemoteItem[] nodes)
		{
			// Message format: the prefix, "#", the operation and ".", then for each node " Node#",
			// its file name, ": " and its path in quotes. Example: prefix P, a copy of a node
			// named a.txt at x/a.txt gives P#copy. Node#a.txt: '/x/a.txt' when StringUtil.tU does
			// not hold for that path.
			SqlBuilder sb = new SqlBuilder();

			sb.NM(this.logPrefix).NM("#").NM(method).NM(".");

			foreach (RemoteItem node in nodes)
			{
				string path = node.GetFullPath();

				// A "/" is put in front only when StringUtil.tU(path, "/", false) is false.
				if (!StringUtil.tU(path, "/", false))
				{
					path = "/" + path;
				}

				sb.NM(" ").NM("Node#").NM(node.GetFileName()).NM(": ").NM("'").NM(path).NM("'");
			}
			return sb.ToString();
		}
	}
}
