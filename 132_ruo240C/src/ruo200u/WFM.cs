/*
 * Each entry that Cs returns for a directory becomes one output record, optionally filtered by
 * kind and a name mask, and optionally gathered from subdirectories as well. UU checks the inputs
 * and may move a wildcard from the path into the mask. It then checks the directory with sk and sP
 * and hands off to ListDirectory, which recurses and passes each batch to PushEntries. The
 * filters, the mask and the current context live in fields that UU sets and the helpers read.
 */
namespace ruo200u
{
	internal class WFM : dg, jb
	{
		public string Ug()
		{
			string json = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return json;
		}

		public void UU(Fia context)
		{
			this.currentContext = context;
			FbW iFileService = (FbY)context.fg("file.service");
			string path;
			try
			{
				path = WFC.K(context.fJ(context.fo("path")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw new Ev("file:listDir", WFC.M(ex));
			}
			string filtertype = context.fo("fileordir");
			if (filtertype == null)
			{
				filtertype = "";
			}
			// 'files' turns off directories and 'dirs' turns off files; any other value keeps
			// both.
			if (filtertype.Equals("files"))
			{
				this.listDirectories = false;
			}
			else
			{
				if (filtertype.Equals("dirs"))
				{
					listFiles = false;
				}
			}
			// The input replaces the field even when it is null, so the '*' initializer no longer
			// applies once UU runs.
			mask = context.fo("mask");
			recurse = Wnv.D(context.fo("recurse"));
			// A '*' or '?' in the path marks its last segment as a mask. This is refused when a
			// mask other than '*' was also given.
			if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
			{
				if (mask != null && !mask.Equals("*"))
				{
					WFC.H("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
				else
				{
					// The split works on the unconverted path input. One trailing separator is
					// dropped, then the mask comes from FCQ.v starting one past the last
					// separator, index 5 when that separator is at index 4. The part before it
					// goes through fJ only.
					string fxyPath = context.fo("path");
					if (fxyPath.EndsWith(FCW.c()))
					{
						fxyPath = FCQ.S(fxyPath, 0, fxyPath.Length - 1);
					}
					int fileStartIdx = fxyPath.LastIndexOf(FCW.c());
					if (fileStartIdx != -1)
					{
						path = context.fJ(FCQ.S(fxyPath, 0, fileStartIdx));
						mask = FCQ.v(fxyPath, fileStartIdx + 1);
					}
					else
					{
						WFC.H("Can't find parent path and mask");
					}
				}
			}
			try
			{
				if (!iFileService.sk(path, ""))
				{
					WFC.H("The source path \"" + path + "\" specified does not exist.");
				}
				else
				{
					if (!iFileService.sP(path, "").Equals("dir"))
					{
						WFC.H("The source path \"" + path + "\" specified is not a valid directory.");
					}
				}
				this.ListDirectory(path, iFileService);
			}
			catch (System.IO.IOException e)
			{
				WFC.N(e, "Unable to list directory \"" + path + "\". Error: " + WFC.M(e) + ".");
			}
		}

		public void sI(FnW value)
		{
		}

		private void ListDirectory(string directory, FbW fileService)
		{
			if (this.listFiles)
			{
				PushEntries(fileService.Cs(directory, mask, "file"));
			}
			if (this.listDirectories)
			{
				PushEntries(fileService.Cs(directory, mask, "dir"));
			}
			// Subdirectories are fetched with mask '*', so the walk descends into every
			// subdirectory even when only matching names are listed. Each directory emits its
			// files, then its directories, then the contents of each subdirectory.
			if (this.recurse)
			{
				FRQ[] dirs = null;
				dirs = fileService.Cs(directory, "*", "dir");
				if (dirs != null)
				{
					for (int i = 0; i < dirs.Length; i++)
					{
						FRQ dirStat = dirs[i];
						ListDirectory(dirStat.A, fileService);
					}
				}
			}
		}

		private void PushEntries(FRQ[] entries)
		{
			if (entries == null)
			{
				return;
			}
			for (int i = 0; i < entries.Length; i++)
			{
				this.currentContext.sr("name", entries[i].q);
				this.currentContext.sr("fullname", entries[i].A);
				string ext = "";
				// The extension starts at the last '.', dot included; a name without a dot gets an
				// empty extension.
				int extIndex = entries[i].q.LastIndexOf('.');
				if (extIndex >= 0)
				{
					ext = FCQ.v(entries[i].q, extIndex);
				}
				this.currentContext.sr("extension", ext);
				this.currentContext.sr("ctime", entries[i].H);
				this.currentContext.sr("atime", entries[i].N);
				this.currentContext.sr("mtime", entries[i].C);
				this.currentContext.sr("attributes", entries[i].p);
				// size is given only for files; directories and other kinds get '0'.
				this.currentContext.sr("size", entries[i].x.Equals("file") ? "" + entries[i].I : "0");
				this.currentContext.sr("isdir", entries[i].x.Equals("dir") ? "true" : "false");
				this.currentContext.sr("rss:guid", "" + entries[i].A + "-" + entries[i].b);
				this.currentContext.sm(entries[i].A, entries[i].q + (entries[i].x.Equals("dir") ? " (directory)" : " (file)"));
			}
		}

		private Fia currentContext;
		private bool listFiles = true;
		private bool listDirectories = true;
		private bool recurse = false;
		private string mask = "*";
		public WFM()
		{
		}
	}
}
