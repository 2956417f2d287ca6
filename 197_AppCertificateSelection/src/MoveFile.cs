/*
 * Moves a file or a whole directory tree and emits one output row per moved item. Execute decodes
 * source and destination, rejects identical strings, and sets the fields that moveFile and
 * moveDirectory read. For a file source, the destination's parent directory is created when force
 * is set. A directory source is moved entry by entry into a destination directory, and xD is
 * called on each source directory after its entries are handled.
 */
namespace App.CertificateSelection
{
	using System;

	internal class MoveFile : ServiceOperation
	{
		public string GetDescriptor()
		{
			string result = "<rsb:info desc='Moves a file or directory to the path specified.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The source path to be moved.' required=true/><input name=destination desc='The destination to be moved to.' required=true/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";

			return result;
		}

		public void Execute(ExecutionContext ec)
		{
			context = ec;
			// Reset on every call, because only the file branch sets it and a value from an
			// earlier call would otherwise carry over.
			sourceIsFile = false;
			overwrite = BoolParser.F(ec.Of("force"));

			string source;
			string dest;
			try
			{
				source = OperationUtil.H(ec.OJ(ec.Of("source")),"utf-8");
				dest = OperationUtil.H(ec.OJ(ec.Of("destination")),"utf-8");
			}
			catch (Exception ex)
			{
				throw new OperationException("file:move", OperationUtil.e(ex));
			}

			// Compared as strings after decoding, so two different spellings of one location are
			// not caught here.
			if (source.Equals(dest))
			{
				OperationUtil.C("The source path must be different from the destination.");
			}

			IFileService fileService = (FileServiceImpl)ec.Ow("file.service");

			this.fileService = fileService;
			sourcePath = source;
			try
			{
				// xm checks existence and xu gives the kind. Only 'file' sets sourceIsFile; any
				// other kind goes down the directory branch.
				if (fileService.xm(sourcePath,""))
				{
					if (fileService.xu(sourcePath,"").Equals("file"))
					{
						sourceIsFile = true;
					}
				}
				else
				{
					OperationUtil.C("The source \"" + sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new OperationException("file:move", OperationUtil.e(ex));
			}

			if (sourceIsFile)
			{
				// The parent is the text before the last separator: with separator '/',
				// 'out/a.txt' gives 'out'. A destination with no separator skips the parent check.
				string destDir = dest;
				int lastIndex = destDir.LastIndexOf(PathSeparator.H());
				if (lastIndex != -1)
				{
					destDir = destDir.Substring(0, (lastIndex) - (0));
				}
				try
				{
					if (lastIndex != -1 && !fileService.xm(destDir,""))
					{
						if (overwrite)
						{
							fileService.xQ(destDir,"f");
						}
						else
						{
							OperationUtil.C("The destination directory \"" + destDir + "\" does not exist.");
						}
					}
					moveFile(sourcePath,dest);
				}
				catch (System.IO.IOException ex)
				{
					OperationUtil.F(ex, "Unable to move file \"" + sourcePath + "\" to \"" + dest + "\". Error: " + OperationUtil.e(ex) + ".");
				}
			}
			else
			{
				try
				{
					// A directory cannot be moved into an existing file. A missing destination
					// directory is created only when force is set.
					if (fileService.xu(dest,"").Equals("file") && fileService.xm(dest,""))
					{
						//The source is a directory and destination is a file.. can't do.
						OperationUtil.C("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					if (!fileService.xm(dest,""))
					{
						if (overwrite)
						{
							fileService.xQ(dest,"f");
						}
						else
						{
							OperationUtil.C("The destination directory \"" + dest + "\" does not exist.");
						}
					}

					moveDirectory(sourcePath,dest);
				}
				catch (Exception ex)
				{
					OperationUtil.F(ex, "Unable to move directory \"" + sourcePath + "\" to \"" + dest + "\". Error: " + OperationUtil.e(ex) + ".");
				}
			}
		}

		/// <summary>
		/// Passes 'f' to z when force was set, then pushes one row with the source and destination.
		/// </summary>
		private void moveFile(string src, string dest)
		{
			fileService.z(src,dest, overwrite ? "f" : "");
			context.PL("source",src);
			context.PL("destination",dest);
			context.Py(src,"File \"" + src + "\" was moved to \"" + dest + "\" on " + OperationUtil.H() + ".");
		}

		/// <summary>
		/// Moves a tree recursively. It calls xQ on dest with 'f', moves each file and subdirectory
		/// listed by Ti(src,'*','all'), then calls xD on src. A subdirectory's row is pushed after
		/// the rows of its contents, and the top-level directory gets no row. Entries whose kind is
		/// neither 'dir' nor 'file' are not moved.
		/// </summary>
		private void moveDirectory(string src, string dest)
		{
			fileService.xQ(dest,"f");
			FileEntry[] entries = fileService.Ti(src,"*","all");

			for (int i = 0; i < entries.Length; i++)
			{
				FileEntry entry = entries[i];
				string entryDest = dest + PathSeparator.H() + entry.H;
				if (entry.c.Equals("dir"))
				{
					moveDirectory(entry.v,entryDest);
					context.PL("source",entry.v);
					context.PL("destination",entryDest);
					context.Py(entry.v,"Directory \"" + entry.v + "\" was moved to \"" + entryDest + "\" on " + OperationUtil.H() + ".");
				}
				else if (entry.c.Equals("file"))
				{
					moveFile(entry.v,entryDest);
				}
			}
			fileService.xD(src,"");
		}

		/// <summary>
		/// Set by Execute and read by moveFile and moveDirectory, so each instance holds the state
		/// of one call at a time.
		/// </summary>
		internal string sourcePath = null;
		internal bool sourceIsFile = false;
		internal bool overwrite = false;
		internal ExecutionContext context = null;
		internal IFileService fileService = null;
	}
}
