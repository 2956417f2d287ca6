/*
 * Moves a file or a whole directory tree through the file service taken from the result.
 * ExecuteWithLogging reads and decodes the source and destination inputs, rejects equal paths and
 * a missing source, then chooses a branch by the source's type. A file goes to MoveFile once its
 * destination folder exists or has been created; anything else goes to MoveDir. The fields result,
 * fileService, force and sourceFilePath are set in ExecuteWithLogging and read by both helpers, so
 * the helpers only work after that setup. Every moved item is reported with SetOutputParam
 * followed by SendResults.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace cpo160t
{
	class INB : IExecuteWithLogging
	{
		public string GetSchemaXML()
		{
			string schema = "<rsb:info desc='Moves a file or directory to the path specified.'>"
				+ "<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>"
				+ "<input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/>"
				+ "<input name=source desc='The source path to be moved.' required=true/>"
				+ "<input name=destination desc='The destination to be moved to.' required=true/>"
				+ "<output name=source desc='The full path of the source file.'/>"
				+ "<output name=destination desc='The full path of the destination file.'/>"
				+ "</rsb:info>";

			return schema;
		}

		internal string sourceFilePath = null;
		internal bool fileCopy = false;
		internal bool force = false;
		internal IRSBResult result = null;
		internal IBasicFileService fileService = null;

		public void ExecuteWithLogging(IRSBResult argResult)
		{
			result = argResult;
			// Reset on every call because fileCopy is an instance field and only the file branch
			// below sets it to true.
			fileCopy = false;
			force = ConvertUtils.ToBoolean(argResult.GetInputParam("force"));

			string sourcePath;
			string destinationPath;

			try
			{
				sourcePath = RSBUtils.DecodeValue(argResult.MapPath(argResult.GetInputParam("source")), "utf-8");
				destinationPath = RSBUtils.DecodeValue(argResult.MapPath(argResult.GetInputParam("destination")), "utf-8");
			}
			catch (System.Exception e)
			{
				throw new RSBException("file:move", RSBUtils.GetErrMsg(e));
			}

			// The comparison is an exact ordinal string match, so two spellings of the same
			// location, such as with and without a trailing separator, pass this check.
			if (sourcePath.Equals(destinationPath))
			{
				RSBUtils.ThrowException("The source path must be different from the destination.");
			}

			IBasicFileService mnFileService = (BasicFileService)argResult.GetService("file.service");
			fileService = mnFileService;
			sourceFilePath = sourcePath;

			try
			{
				if (mnFileService.Exists(sourceFilePath, ""))
				{
					// Any type other than "file", such as a directory, leaves fileCopy false and
					// sends the source to the directory branch.
					if (mnFileService.GetFileType(sourceFilePath, "").Equals("file"))
						fileCopy = true;
				}
				else // Throw error. Source not found.
				{
					RSBUtils.ThrowException("The source \"" + sourceFilePath + "\" specified in file move does not exist.");
				}
			}
			catch (System.IO.IOException e)
			{
				throw new RSBException("file:move", RSBUtils.GetErrMsg(e));
			}

			// Perform Move operation.
			if (fileCopy)
			{
				string dest = destinationPath;
				// Finds the destination's parent folder. For example, "out/sub/a.txt" with
				// separator "/" gives lastSepIndex 7 and dest "out/sub". A bare file name has no
				// separator and skips the parent check.
				int lastSepIndex = dest.LastIndexOf(FSUtils.GetPathSeparator());
				
				if (lastSepIndex != -1)
					dest = dest.Substring(0, lastSepIndex);

				try
				{
					if (lastSepIndex != -1 && !mnFileService.Exists(dest, ""))
					{
						if (force)
							mnFileService.CreateDir(dest, "f");
						else
							RSBUtils.ThrowException("The destination directory \"" + dest + "\" does not exist.");
					}

					MoveFile(sourceFilePath, destinationPath);
				}
				catch (System.IO.IOException e)
				{
					string msgStr = RSBUtils.GetErrMsg(e);

					RSBUtils.ThrowException(e, "Unable to move file \"" + sourceFilePath + "\" to \"" + destinationPath + "\". Error: " + msgStr + ".");
				}
			}
			else
			{
				try
				{
					// An existing file destination is rejected, since the contents of a directory
					// cannot be placed into one file.
					if (mnFileService.GetFileType(destinationPath, "").Equals("file") && mnFileService.Exists(destinationPath, ""))
					{
						RSBUtils.ThrowException("The source specfied can be one or more files which cannot be moved to a single file.");
					}

					// A missing destination directory is created only when force is set.
					if (!mnFileService.Exists(destinationPath, ""))
					{
						if (force)
							mnFileService.CreateDir(destinationPath, "f");
						else
							RSBUtils.ThrowException("The destination directory \"" + destinationPath + "\" does not exist.");
					}

					MoveDir(sourceFilePath, destinationPath);
				}
				catch (System.Exception e)
				{
					string msgStr = RSBUtils.GetErrMsg(e);
					RSBUtils.ThrowException(e, "Unable to move directory \"" + sourceFilePath + "\" to \"" + destinationPath + "\". Error: " + msgStr + ".");
				}
			}
		}

		/// <summary>
		/// Renames in "f" mode when force is set. It serves both the top-level file move and each
		/// file inside MoveDir, so every file produces its own result row.
		/// </summary>
		private void MoveFile(string startDir, string endDir)
		{
			fileService.RenameFile(startDir, endDir, force ? "f" : "");
			
			result.SetOutputParam("source", startDir);
			result.SetOutputParam("destination", endDir);

			result.SendResults(startDir, "File \"" + startDir + "\" was moved to \"" + endDir + "\" on " + RSBUtils.GetDateTime() + ".");
		}

		/// <summary>
		/// Rebuilds the tree under endDir depth first. It always creates endDir with "f", lists all
		/// entries, recurses into directories and moves files. It then deletes startDir, relying on
		/// the loop having emptied it. A subdirectory reports its row after its contents. The top
		/// directory itself gets no row.
		/// </summary>
		private void MoveDir(string startDir, string endDir)
		{
			fileService.CreateDir(endDir, "f");
			
			IBasicFS[] entries = fileService.ListFiles(startDir, "*", "all");

			for (int i = 0; i < entries.Length; i++)
			{
				IBasicFS entry = (IBasicFS)entries[i];

				// entry.Name is used as the source path and FName as the name appended under
				// endDir. Entries whose Ftype is neither "dir" nor "file" are not moved.
				string dest = endDir + FSUtils.GetPathSeparator()
				    + (entry.FName);

				if (entry.Ftype.Equals("dir"))
				{
					MoveDir(entry.Name, dest);
					result.SetOutputParam("source", (entry.Name));
					result.SetOutputParam("destination", (dest));
					result.SendResults((entry.Name), ("Directory \"" 
					  + (entry.Name) + "\" was moved to \"" + dest + "\" on " + RSBUtils.GetDateTime() + "."));
				}
				else if (entry.Ftype.Equals("file"))
				{
					MoveFile(entry.Name, dest);
				}
			}

			// Delete the empty directory.
			fileService.DeleteFile(startDir, "");
		}
	}
}
