using System.Data.Common;
using System.Security;

namespace ProviderSettings {
internal sealed class ResourceIndexCursor : SyncEntryBase
	{
		private IEntryStore store;

		/// <summary>
		/// Starts at -1, so Load treats the cursor as holding no index until GetResourceKey records
		/// one from the context.
		/// </summary>
		private int resourceIndex;
		public ResourceIndexCursor(object owner, object settings, IEntryStore entryStore) : base(owner, settings)
		{
			store = entryStore;
			resourceIndex = -1;
		}

		/// <summary>
		/// For the "OneDriveResourceIndex" key, when context.C() is true the stored index is
		/// returned as text (3 gives "3", and an unset cursor gives "-1"); otherwise context.K() is
		/// stored as the index and an empty key is returned. All other keys use the base lookup.
		/// </summary>
		protected internal override string GetResourceKey(SyncContext context)
		{
			string key;
if (context.s("OneDriveResourceIndex"))
			{
if (context.C())
				{
					key = resourceIndex+"";
				}
				else
				{
					resourceIndex = context.K();
					key = "";
				}	
			}
			else
			{
				key = base.GetResourceKey(context);
			}
			return key;
		}

		public void Reset(string path)
		{
			base.s(path);
			Mg();

		}

		public void Load(string path)
		{
			try {
SyncResult result = new SyncResult();
				// The entry at resourceIndex is reused only when MY() holds and 0 <= resourceIndex
				// < Dq(); otherwise a fresh result for path becomes the only entry in Mq().
				if (MY() && resourceIndex >= 0 && resourceIndex < Dq())
				{
					SyncResult current = L(resourceIndex);
					K(current.K());
					u(current.C());
				}
				else
				{
					B("", path, "", result);
					Mq().Clear();
					Mq().Add(result);
				}
			} finally{}
			try {
				base.s(path);
				Mz();
			} finally {
				K("");
				u("");
			}
		}
		public bool TryWrite(string path)
		{
			SyncResult result = new SyncResult();
			bool written;
			try
			{
				B("", path, "", result);
				written = true;
			}
			catch (NativeException)
			{
				written = false;
			}
			return written;
		}
		public void DrainQueue(string path)
		{
			base.s(path);
			int remaining;
			// DL() runs at least once and repeats until the count from n(Mu()) is zero or below.
			do
			{
				DL();
				remaining = ((ItemCounter)this).n(Mu());
			}
			while (remaining > 0);
		}
		public void ProcessWithValue(string path, string value)
		{
			base.s(path);
			n(value);
		}
		public void Refresh(string path)
		{
			Reset(path);
		}
		public void StoreItem(string path, string value)
		{
			SyncResult result = new SyncResult();
			B("", path, "", result);
			result.cA(value);
			// Clearing first leaves the new result as the only entry.
			Mq().Clear();
			Mq().Add(result);
			base.s(path);
			DX();
		}
		public void ApplyPending(string path, string value)
		{
			base.s(path);
			z(true);
			base.A(value);
		}
		public void ApplyParsedPath(string path, string fullPath)
		{
			SyncResult pathResult = new SyncResult();
			SyncResult parentResult = new SyncResult();
			PathParts parentPath = new PathParts();
			PathParts leafName = new PathParts();
			// The parent path gets its own result, and the leaf name goes to g with it.
			PathParser.f(fullPath, parentPath, leafName, true);
			B("", path, "", pathResult);
			B("", parentPath.A(), "", parentResult);
			base.s(path);
			u(pathResult.C());
			g(parentResult.C(), leafName.A());
		}
	}
}    
