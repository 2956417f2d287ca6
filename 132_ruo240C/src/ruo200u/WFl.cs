/*
 * The delete operation first confirms the path with sk and reads its kind with sP. A file gets a
 * single sU call. A directory is first emptied bottom up by DeleteDirectoryContents, and then sU
 * runs on the directory itself. Every handled entry emits its own 'file' value and sm entry, so
 * the last of these belongs to the top path.
 */
namespace ruo200u
{
	internal class WFl : dg
	{
		public string Ug()
		{
			string json = "<rsb:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></rsb:info>";
			return json;
		}

		public void UU(Fia context)
		{
			this.currentContext = context;
			FbW iFileService = (FbY)context.fg("file.service");
			string fullName;
			try
			{
				fullName = WFC.K(context.fJ(context.fo("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new Ev("file:delete", WFC.M(ex));
			}
			string fileType = "";
			try
			{
				if (!iFileService.sk(fullName, ""))
				{
					WFC.H("The specified file or directory \"" + fullName + "\" could not be found.");
				}
				fileType = iFileService.sP(fullName, "");
			}
			catch (System.IO.IOException ex)
			{
				throw new Ev("file:delete", WFC.M(ex));
			}
			// Kinds other than 'file' and 'dir' match neither branch, so nothing is passed to sU
			// and nothing is reported.
			if (fileType.Equals("file"))
			{
				try
				{
					iFileService.sU(fullName, "");
					context.sr("file", fullName);
					context.sm("File delete.", "Deleted file \"" + fullName + "\".");
				}
				catch (System.IO.IOException)
				{
					WFC.H("The specified file \"" + fullName + "\" could not be deleted.");
				}
			}
			else
			{
				if (fileType.Equals("dir"))
				{
					DeleteDirectoryContents(fullName);
					try
					{
						iFileService.sU(fullName, "");
						context.sr("file", fullName);
						context.sm("Directory delete", "Deleted directory \"" + fullName + "\".");
					}
					catch (System.IO.IOException)
					{
						WFC.H("The specified directory \"" + fullName + "\" could not be deleted.");
					}
				}
			}
		}

		/// <summary>
		/// Files in the directory go first, then each subdirectory is emptied recursively, and only
		/// then are the subdirectories themselves passed to DeleteEntries. An IOException from this
		/// work is wrapped in an Ev tagged 'file:delete'.
		/// </summary>
		private void DeleteDirectoryContents(string directory)
		{
			FbW iFileService = (FbY)this.currentContext.fg("file.service");
			try
			{
				this.DeleteEntries(iFileService.Cs(directory, "*", "file"));
				FRQ[] subDirs = iFileService.Cs(directory, "*", "dir");
				for (int i = 0; i < subDirs.Length; i++)
				{
					FRQ intDir = subDirs[i];
					DeleteDirectoryContents(intDir.A);
				}
				this.DeleteEntries(iFileService.Cs(directory, "*", "dir"));
			}
			catch (System.IO.IOException ex)
			{
				throw new Ev("file:delete", WFC.M(ex));
			}
		}

		private void DeleteEntries(FRQ[] entries)
		{
			// The service is looked up from the stored context on each call, so UU must have set
			// currentContext before either helper runs.
			FbW iFileService = (FbY)this.currentContext.fg("file.service");
			for (int i = 0; i < entries.Length; i++)
			{
				FRQ fileEntry = entries[i];
				bool isDir = fileEntry.x.Equals("dir");
				try
				{
					iFileService.sU(fileEntry.A, "");
					this.currentContext.sr("file", fileEntry.A);
					this.currentContext.sm(fileEntry.A, "Deleted " + (isDir ? "directory " : "file \"") + fileEntry.A + "\".");
				}
				catch (System.IO.IOException)
				{
					WFC.H("The specified directory \"" + fileEntry.A + "\" could not be deleted.");
				}
			}
		}

		internal Fia currentContext;
		public WFl()
		{
		}
	}
}
