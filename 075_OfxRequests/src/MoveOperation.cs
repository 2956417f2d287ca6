/*
 * Moves a file or a whole directory tree through the file service. Run decodes source and
 * destination, rejects equal paths and sets sourceIsFile. For a file, it makes sure the
 * destination's parent exists, creating it only when force is set, and calls MoveFile. Otherwise
 * it checks or creates the destination and calls MoveDir, which rebuilds the tree entry by entry
 * and passes each emptied source directory to pD. The fields hold state set by Run that MoveFile
 * and MoveDir read, so Run must set them before either helper runs.
 */
using System;
using System.IO;

namespace OfxRequests
{
    /// <summary>
    /// Move.
    /// </summary>
	class MoveOperation: IProcedure
    {
        /// <summary>
        /// Root tag of MoveFileOrDir.
        /// </summary>
        /// <returns>The info.</returns>
        public virtual string DescribeXml()
		{
			string s = "<rsb:info desc='Moves a file or directory to the path specified.'>" +
					   "<ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/>" +
					   "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>" +
					   "<input name=source desc='The source path to be moved.' required=true/>" +
					   "<input name=destination desc='The destination to be moved to.' required=true/>" +
					   "<output name=source desc='The full path of the source file.'/>" +
					   "<output name=destination desc='The full path of the destination file.'/>" +
					   "</rsb:info>";

			return s;
		}

        internal string sourcePath = null;
		internal bool sourceIsFile = false;
		internal bool forceCreate = false;
        internal ProcedureContext context = null;
        internal IFileService fileService = null;

        /// <summary>
        /// For Move.
        /// </summary>
        public virtual void Run(ProcedureContext procedureContext)
		{
			this.context = procedureContext;

			// Reset on every Run so a reused instance does not keep an earlier classification.
			sourceIsFile = false;
			forceCreate = NumberUtil.R(procedureContext.JK("force"));

			string source;
			string dest;

			try
			{
				source = OperationHelper.H(procedureContext.Jb(procedureContext.JK("source")), "utf-8");
				dest = OperationHelper.H(procedureContext.Jb(procedureContext.JK("destination")), "utf-8");
			}
			catch (Exception e)
			{
				throw new OfxException("file:move", OperationHelper.j(e));
			}

			// A plain string comparison after decoding, so "a" and "a/" count as different paths.
			if (source.Equals(dest))
			{
				OperationHelper.c("The source path must be different from the destination.");
			}

			fileService = (FileServiceClient)procedureContext.JD("file.service");

			this.sourcePath = source;

			try
			{
				// A source that exists but whose kind is not "file" is handled as a directory.
				if (fileService.pG(this.sourcePath, ""))
				{
					if (fileService.pE(this.sourcePath, "").Equals("file"))
					{
						sourceIsFile = true;
					}
				}
				else
				{
					OperationHelper.c("The source \"" + this.sourcePath + "\" specified in file move does not exist.");
				}
			}
			catch (IOException e)
			{
				throw new OfxException("file:move", OperationHelper.j(e));
			}

			if (sourceIsFile)
			{
				// The parent is everything before the last separator. If dest has no separator, i
				// is -1 and the parent check is skipped.
				string destDir = dest;
				int i = destDir.LastIndexOf(PathUtility.T());
				if (i != -1)
				{
					destDir = destDir.Substring(0, i);
				}
				try
				{
					if (i != -1 && !fileService.pG(destDir, ""))
					{
						if (forceCreate)
						{
							fileService.pQ(destDir, "f");
						}
						else
						{
							OperationHelper.c("The destination directory \"" + destDir + "\" does not exist.");
						}
					}
					MoveFile(this.sourcePath, dest);
				}
				catch (IOException e)
				{
					OperationHelper.M(e, "Unable to move file \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelper.j(e) + ".");
				}
			}
			else
			{
				try
				{
					// A directory cannot be moved onto an existing single file.
					if (fileService.pE(dest, "").Equals("file") && fileService.pG(dest, ""))
					{
						OperationHelper.c("The source specfied can be one or more files which cannot be moved to a single file.");
					}
					if (!fileService.pG(dest, ""))
					{
						if (forceCreate)
						{
							fileService.pQ(dest, "f");
						}
						else
						{
							OperationHelper.c("The destination directory \"" + dest + "\" does not exist.");
						}
					}
					MoveDir(this.sourcePath, dest);
				}
				catch (Exception e)
				{
					OperationHelper.M(e, "Unable to move directory \"" + this.sourcePath + "\" to \"" + dest + "\". Error: " + OperationHelper.j(e) + ".");
				}
			}

		}

		private void MoveFile(string strSource, string dest) {
            // Passes "f" when forceCreate is set and "" otherwise. Each moved file adds one output
            // row.
            fileService.ra(strSource, dest, (forceCreate) ? "f" : "");

            context.hi("source", strSource);
			context.hi("destination", dest);

			context.ht(strSource, "File \"" + strSource + "\" was moved to \"" + dest + "\" on " + OperationHelper.M() + ".");
		}

		private void MoveDir(string strDir, string destDir) {
			// The target directory is always created with "f", whatever the force input, so nested
			// directories can be rebuilt.
			fileService.pQ(destDir, "f");
			FileEntry[] arEntries = fileService.rx(strDir, "*", "all");
			int c;
			for (c = 0; c < arEntries.Length; c++)
			{
				// Each child keeps its name under the new directory. Example: child "x.txt" under
				// destDir "d" becomes "d" + PathUtility.T() + "x.txt".
				string newDest = destDir + PathUtility.T() + arEntries[c].B;
				if (arEntries[c].s.Equals("dir"))
				{
					// The subdirectory is moved before its own row is pushed, so its files' rows
					// appear before the directory's row.
					MoveDir(arEntries[c].P, newDest);
					context.hi("source", arEntries[c].P);
					context.hi("destination", newDest);
					context.ht(arEntries[c].P, "Directory \"" + arEntries[c].P + "\" was moved to \"" + newDest + "\" on " + OperationHelper.M() + ".");
				}
				else if (arEntries[c].s.Equals("file"))
				{
					MoveFile(arEntries[c].P, newDest);
				}
			}
			// Reached only after every child has been handled.
			fileService.pD(strDir, "");
		}
    }
}
