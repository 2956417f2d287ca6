/*
 * Lists a directory's files and subdirectories as output rows, filtered by a mask and optionally
 * recursive. Execute decodes the path and reads the fileordir, mask and recurse inputs into
 * instance fields. It may also move a wildcard from the end of the path into the mask. listDir
 * then reads those fields while it walks the tree, and AddEntries writes each entry's properties
 * through the context that Execute saved. Because this state lives on the instance, Execute must
 * run before listDir and AddEntries.
 */
namespace App.CertificateSelection
{
	using System;

	internal class ListDirectory : ServiceOperation, IOperationHandler
	{
		/// <summary>
		/// Saved by Execute so AddEntries can push rows without taking the context as a parameter.
		/// </summary>
		private ExecutionContext context;

		public string GetDescriptor()
		{
			string result = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";

			return result;
		}

		public void Execute(ExecutionContext dataContext)
		{
			context = dataContext;
			IFileService fileService = (FileServiceImpl)dataContext.Ow("file.service");

			string dir;
			try
			{
				// Any exception from OJ or OperationUtil.H while decoding is rethrown as an
				// OperationException tagged file:listDir.
				dir = OperationUtil.H(dataContext.OJ(dataContext.Of("path")),"utf-8");
			}
			catch (Exception ex)
			{
				throw new OperationException("file:listDir", OperationUtil.e(ex));
			}

			string fileordir = dataContext.Of("fileordir");

			// A missing fileordir counts as 'all': neither comparison below matches, so both files
			// and dirs stay true.
			if (fileordir == null)
			{
				fileordir = "";
			}

			// 'files' turns off directories and 'dirs' turns off files; any other value, including
			// 'all', leaves both on.
			if (fileordir.Equals("files"))
			{
				dirs = false;
			}
			else if (fileordir.Equals("dirs"))
			{
				files = false;
			}

			mask = dataContext.Of("mask");

			recurse = BoolParser.F(dataContext.Of("recurse"));

			// A '*' or '?' in the decoded path means the mask is embedded there. This is accepted
			// only when the mask input is null or '*'; otherwise OperationUtil.C gets the 'cannot
			// be repeated' message.
			if (dir.IndexOf('*') != -1 || dir.IndexOf('?') != -1)
			{
				if (mask != null && !mask.Equals("*"))
				{
					OperationUtil.C("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
				else
				{
					string path = dataContext.Of("path");
					if (path.EndsWith(PathSeparator.H()))
					{
						path = path.Substring(0, (path.Length - 1) - (0));
					}
					int index = path.LastIndexOf(PathSeparator.H());
					if (index != -1)
					{
						dir = dataContext.OJ(path.Substring(0, (index) - (0)));
						mask = path.Substring(index + 1);
					}
					else
					{
						OperationUtil.C("Can't find parent path and mask");
					}
				}
			}
			try
			{
				// Only a path for which xm returns true and xu returns 'dir' passes; each failure
				// goes to OperationUtil.C with the path in the message.
				if (!fileService.xm(dir,""))
				{
					OperationUtil.C("The source path \"" + dir + "\" specified does not exist.");
				}
				else if (!fileService.xu(dir,"").Equals("dir"))
				{
					OperationUtil.C("The source path \"" + dir + "\" specified is not a valid directory.");
				}

				listDir(dir,fileService);
			}
			catch (System.IO.IOException ex)
			{
				// IOExceptions from the checks or from the recursive listing go to OperationUtil.F
				// with the directory in the message.
				OperationUtil.F(ex, "Unable to list directory \"" + dir + "\". Error: " + OperationUtil.e(ex) + ".");
			}
		}

		public void Accept(OperationParams stmt)
		{
		}

		/// <summary>
		/// Emits the files of one directory, then its subdirectories, so each level's rows come out
		/// files first. Recursion fetches subdirectories with mask '*' instead of the user mask. A
		/// subdirectory is therefore searched even when its own name does not match: with mask
		/// '*.log', 'archive' is still entered and its .log files are listed.
		/// </summary>
		private void listDir(string dir, IFileService fileService)
		{
			if (files)
			{
				AddEntries(fileService.Ti(dir,mask,"file"));
			}
			if (dirs)
			{
				AddEntries(fileService.Ti(dir,mask,"dir"));
			}
			if (recurse)
			{
				FileEntry[] dirEntries = fileService.Ti(dir,"*","dir");
				// A null array from Ti is skipped, just as AddEntries skips null.
				if (dirEntries != null)
				{
					for (int i = 0; i < dirEntries.Length; i++)
					{
						FileEntry dirEntry = dirEntries[i];
						listDir(dirEntry.v,fileService);
					}
				}
			}
		}

		/// <summary>
		/// For each entry, a group of PL fields is followed by one Py call keyed by the entry's
		/// full name.
		/// </summary>
		private void AddEntries(FileEntry[] entries)
		{
			if (entries == null)
			{
				return;
			}
			for (int i = 0; i < entries.Length; i++)
			{
				context.PL("name",entries[i].H);
				context.PL("fullname",entries[i].v);
				// str2 stays empty when the name has no '.'. Otherwise StringUtil.e receives the
				// index of the last '.', for example 5 for 'a.tar.gz'.
				string str2 = "";
				int lastIndex = entries[i].H.LastIndexOf('.');
				if (lastIndex >= 0)
				{
					str2 = StringUtil.e(entries[i].H, (lastIndex) - (0));
				}
				context.PL("extension",str2);

				context.PL("ctime",entries[i].q);
				context.PL("atime",entries[i].m);
				context.PL("mtime",entries[i].E);
				context.PL("attributes",entries[i].f);
				// Only entries whose kind is 'file' report their size; directories and any other
				// kind report "0".
				context.PL("size",(entries[i].c.Equals("file") ? Convert.ToString(entries[i].U) : "0"));
				context.PL("isdir",(entries[i].c.Equals("dir") ? "true" : "false"));

				context.PL("rss:guid",entries[i].v + "-" + entries[i].d);
				context.Py(entries[i].v,entries[i].H + (entries[i].c.Equals("dir") ? " (directory)" : " (file)"));
			}
		}

		/// <summary>
		/// Defaults for the filters. Execute may clear dirs or files and replace mask and recurse,
		/// and nothing resets them between calls on the same instance.
		/// </summary>
		internal bool dirs = true;
		internal bool files = true;
		internal string mask = "*";
		internal bool recurse = false;
	}
}
