/*
 * Makes Download and List archive-aware. Each creates a new SingleFileTransfer or
 * DirectoryArchiveTransfer over the inner provider with the shared settings and state, so a path
 * that runs through an archive file is served from the archive's contents. Every other call passes
 * straight to the inner provider, which sees archive paths as plain paths.
 */
namespace DataProvider
{
	internal class RoutingResourceSession : IPool, IResettable
	{
		private readonly IPool innerProvider;
		private readonly ConnectionSettings4 settings;
		private readonly ConnectionHandler2 state;

		//----------------------------------------------------------------------
		public RoutingResourceSession(IPool text, ConnectionSettings4 configuration, ConnectionHandler2 attributes)
        {
			innerProvider = text;
			settings = configuration;
			state = attributes;
        }

		//----------------------------------------------------------------------
		public void Download(RemoteItem node)
		{
			// A new transfer per call, so no transfer state carries over between requests.
			SingleFileTransfer you = new SingleFileTransfer(innerProvider, settings, state);
			you.ProcessRequest(node);
		}

		//----------------------------------------------------------------------
		public FilteredNodeList List(RemoteItem node)
		{
			DirectoryArchiveTransfer lister = new DirectoryArchiveTransfer(innerProvider, settings, state);
			lister.ProcessRequest(node);

			// Read after ProcessRequest, once the listing or archive contents have been collected.
			FilteredNodeList ret = lister.GetEntries();

			return ret;
		}

		//----------------------------------------------------------------------
		public void Flush()
		{
			innerProvider.Flush();
		}

		//----------------------------------------------------------------------
		public bool Exists(RemoteItem node)
		{
			bool ret = innerProvider.Exists(node);

			return ret;
		}

		//----------------------------------------------------------------------
		public void Copy(RemoteItem src, RemoteItem dst)
		{
			innerProvider.Copy(src, dst);
		}

		//----------------------------------------------------------------------
		public void Move(RemoteItem src, RemoteItem dst)
		{
			innerProvider.Move(src, dst);
		}

		//----------------------------------------------------------------------
		public void Upload(RemoteItem src, DataStream input)
		{
			innerProvider.Upload(src, input);
		}

		//----------------------------------------------------------------------
		public void ClearValue()
		{
			innerProvider.ClearValue();
		}
	}
}
