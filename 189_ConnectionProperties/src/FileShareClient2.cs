/*
 * Passes each path to ParameterizedRequest.xJ with two fresh TextBuilders and treats them as the
 * share and name parts. It selects the share with base.SetShareName and then makes one base
 * FileShareClient call for each public method. CreateDirectory pages ListDirectory or ListShares
 * while V of the marker is above zero. isBusy is raised only inside FileExists, which treats a
 * DeleteFile call that returns without EdiException as meaning the file exists.
 */
namespace ConnectionProperties
{
	internal sealed class FileShareClient2 : FileShareClient
	{
		public bool isBusy;

		public FileShareClient2(object owner, object context) : base(owner, context)
		{
			isBusy = false;
		}

		/// <summary>
		/// An EdiException from DeleteFile yields false; exceptions of any other type propagate to
		/// the caller.
		/// </summary>
		private bool FileExists(string fileName)
		{
			bool exists = false;
			isBusy = true;
			try
			{
				DeleteFile(fileName);
				exists = true;
			}
			catch (EdiException)
			{
			}
			isBusy = false;
			bool result = exists;
			return result;
		}

		/// <summary>
		/// Calls base.SetShareName explicitly, because this class declares its own public
		/// SetShareName that takes a whole path.
		/// </summary>
		private void SelectShare(TextBuilder share)
		{
			bool specified = share.H() != 0;
			if (!specified)
			{
				throw new EdiException(604, "RemotePath must be specified.");
			}
			base.SetShareName(share.w());
		}

		public void CreateFolder(string path)
		{
			TextBuilder share = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, share, name, true);
			SelectShare(share);
			bool hasName = name.H() != 0;
			if (!hasName)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			// Once the share and name checks pass, the call made is GetFileProperties on the name.
			GetFileProperties(name.w());
		}

		public void CreateFile(string path)
		{
			TextBuilder share = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, share, name, true);
			SelectShare(share);
			bool hasName = name.H() != 0;
			if (!hasName)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			DownloadFile(name.w());
		}

		/// <summary>
		/// Unlike the other methods, a missing share is not an error here: it pages ListShares.
		/// With a share, it pages ListDirectory with the name part, which may be empty.
		/// </summary>
		public void CreateDirectory(string path)
		{
			TextBuilder share = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, share, name, true);
			bool check = share.H() == 0;
			if (!check)
			{
				base.SetShareName(share.w());
				do
				{
					ListDirectory(name.w());
					check = V(NextMarker()) > 0;
				}
				while (check);
				return;
			}
			do
			{
				ListShares();
				check = V(ListMarker()) > 0;
			}
			while (check);
		}

		/// <summary>
		/// Hides the base setter. With an empty name it calls CreateShare on the selected share;
		/// otherwise it calls base.CreateDirectory with the name.
		/// </summary>
		public void SetShareName(string path)
		{
			TextBuilder share = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, share, name, true);
			SelectShare(share);
			bool hasName = name.H() != 0;
			if (!hasName)
			{
				CreateShare();
				return;
			}
			base.CreateDirectory(name.w());
		}

		public void MoveItem(string path)
		{
			TextBuilder share = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, share, name, true);
			SelectShare(share);
			bool hasName = name.H() != 0;
			if (!hasName)
			{
				// An empty name makes the path refer to the share itself, so DeleteShare runs on
				// the share just selected.
				DeleteShare();
				return;
			}
			GetDirectoryProperties(name.w());
		}

		public void Upload(string path)
		{
			TextBuilder share = new TextBuilder();
			TextBuilder name = new TextBuilder();
			ParameterizedRequest.xJ(path, share, name, true);
			SelectShare(share);
			bool check = name.H() != 0;
			if (!check)
			{
				throw new EdiException(604, "Cannot upload files to the root of an AzureFile account.");
			}
			// When FileExists is true, eej decides the outcome: true calls GetFileProperties and
			// then continues to GetFileUrl, while false raises 608. A name that is not found goes
			// straight to GetFileUrl.
			check = FileExists(name.w());
			if (check)
			{
				check = eej;
				if (check)
				{
					GetFileProperties(name.w());
				}
				else
				{
					throw new EdiException(608, "Item with the same name already exists.");
				}
			}
			GetFileUrl(name.w());
		}

		public void CopyItem(string sourcePath, string destinationPath)
		{
			TextBuilder sourceShare = new TextBuilder();
			TextBuilder sourceName = new TextBuilder();
			TextBuilder destinationShare = new TextBuilder();
			TextBuilder destinationName = new TextBuilder();
			ParameterizedRequest.xJ(sourcePath, sourceShare, sourceName, true);
			ParameterizedRequest.xJ(destinationPath, destinationShare, destinationName, true);
			// The destination share is selected before the source, so the source share stays set
			// for CopyFile, which receives the destination share name explicitly.
			SelectShare(destinationShare);
			SelectShare(sourceShare);
			bool check = sourceName.H() != 0;
			if (!check)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			check = destinationName.H() != 0;
			if (!check)
			{
				throw new EdiException(604, "Invalid file name.");
			}
			CopyFile(sourceName.w(), destinationName.w(), destinationShare.w());
		}
	}
}
