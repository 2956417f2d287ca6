/*
 * Wraps a drive client with an index into its pending item list, which is read and set through the
 * property reader. Most methods set the remote path and then call one base operation. Load and
 * StoreRecord first make a single queried record the only pending item. Load can instead reuse a
 * pending entry's drive and remote ids when shared listing is on and the index is in range.
 */
using System.Data.SqlTypes;

namespace QueryRewriting
{
	internal sealed class ResourceCursor : DriveClient
	{
		public ResourceCursor(object connection, object settings, RequestHandler handler) : base(connection, settings)
		{
			this.handler = handler;
			// -1 means no resource is selected, so Load queries the path until an index is set.
			this.resourceIndex = -1;
		}

		protected internal override string ReadProperty(OptionReader reader)
		{
			string result;
			// One branch returns the current index as text; the other stores the reader's value
			// and returns an empty string.
			if (reader.D("OneDriveResourceIndex"))
			{
				if (reader.T())
				{
					result = this.resourceIndex.ToString();
				}
				else
				{
					this.resourceIndex = reader.S();
					result = "";
				}
			}
			else
			{
				result = base.ReadProperty(reader);
			}
			return result;
		}

		public void Rewind(string path)
		{
			this.SetRemotePath(path);
			this.DeleteItem();
		}

		public void Load(string path)
		{
			try
			{
				ResourceRecord record = new ResourceRecord();
				// The index must lie in [0, pending count). With 3 pending items, indexes 0 to 2
				// pick a record, while -1 or 3 trigger a fresh query that replaces the list with
				// one record.
				if (this.GetListSharedResources() && this.resourceIndex >= 0 && this.resourceIndex < this.GetPendingItemCount())
				{
					ResourceRecord pendingRecord = this.GetPendingItem(this.resourceIndex);
					this.SetDriveId(pendingRecord.O());
					this.SetRemoteId(pendingRecord.y());
				}
				else
				{
					this.QueryItems("", path, "", record);
					this.GetPendingItems().Clear();
					this.GetPendingItems().Add(record);
				}
			}
			finally
			{
			}
			try
			{
				this.SetRemotePath(path);
				this.DownloadItem();
			}
			finally
			{
				// The ids are cleared even if the download throws, so later calls do not reuse the
				// ids taken from a pending record.
				this.SetDriveId("");
				this.SetRemoteId("");
			}
		}

		public bool TryLoad(string path)
		{
			ResourceRecord record = new ResourceRecord();
			bool result;
			try
			{
				this.QueryItems("", path, "", record);
				result = true;
			}
			catch (InteropException)
			{
				// Only InteropException turns into false; other exceptions still propagate.
				result = false;
			}
			return result;
		}

		public void LoadAll(string path)
		{
			this.SetRemotePath(path);
			for (;;)
			{
				this.ListItems();
				// Listing repeats until this check on the parent id returns zero or less.
				if (((StringUtil)this).T(this.GetParentId()) <= 0)
				{
					break;
				}
			}
		}

		public void ResetWithFilter(string path, string folderName)
		{
			this.SetRemotePath(path);
			this.CreateFolder(folderName);
		}

		public void SetParentId(string path)
		{
			this.Rewind(path);
		}

		public void StoreRecord(string path, string value)
		{
			ResourceRecord record = new ResourceRecord();
			this.QueryItems("", path, "", record);
			// The value is set before the record becomes the sole pending item for the refresh
			// below.
			record.YV(value);
			this.GetPendingItems().Clear();
			this.GetPendingItems().Add(record);
			this.SetRemotePath(path);
			this.RefreshItem();
		}

		public void ReloadWith(string path, string fileName)
		{
			this.SetRemotePath(path);
			this.R(true);
			this.CreateFile(fileName);
		}

		public void ParseAndLoad(string path, string targetPath)
		{
			ResourceRecord sourceRecord = new ResourceRecord();
			ResourceRecord targetRecord = new ResourceRecord();
			TextBuffer folderPath = new TextBuffer();
			TextBuffer fileName = new TextBuffer();
			// Splits the target path into a folder and a file name: the folder is queried for the
			// id the copy goes into, and the file name becomes the copy's name.
			ChunkedUploadBase.K(targetPath, folderPath, fileName, true);
			this.QueryItems("", path, "", sourceRecord);
			this.QueryItems("", folderPath.L(), "", targetRecord);
			this.SetRemotePath(path);
			this.SetRemoteId(sourceRecord.y());
			this.CopyItem(targetRecord.y(), fileName.L());
		}

		private RequestHandler handler;

		private int resourceIndex;
	}
}
