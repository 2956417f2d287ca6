/*
 * Deletes a file, or a whole directory tree, named by the file input. ApplyKey confirms the path
 * exists and asks the service for its kind. A file is deleted directly; a directory is first
 * emptied through DeleteContents and then deleted. DeleteContents and DeleteEntries walk the tree
 * depth first and report each removed entry through the shared Context field, which ApplyKey sets
 * first.
 */
using System;
using System.IO;
using EvdeFen.Sql;
namespace QueryRewriting
{
	internal class DeleteOperation : IKeyProvider2  // FilecsDelete
	{
		internal RequestContext Context = null;
		public string GetKeyText()
		{
			return "<rsb:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></rsb:info>";
		}
		public void ApplyKey(RequestContext context)
		{
			this.Context = context;
			IFileService fileService = (FileServiceProvider)context.Bd("file.service");
			string file;
			try
			{
				file = FileHelper.NormalizeEncoding(context.aM(context.aa("file")), "utf-8");
			}
			catch (System.Exception ex)
			{
				throw ExceptionConverter.ConvertToBase(ex);
			}
			string kind = "";
			try
			{
				if (!fileService.rg(file, ""))
				{
					FileHelper.ThrowError("The specified file or directory \"" + file + "\" could not be found.");
				}
				// Reached only when rg succeeded, because ThrowError above always throws.
				kind = fileService.rQ(file, "");
			}
			catch (System.IO.IOException ex)
			{
				throw ExceptionConverter.ConvertToBase(ex);
			}
			// A kind other than "file" or "dir" matches neither branch, so nothing is deleted and
			// no error is raised.
			if (kind.Equals("file"))
			{
				try
				{
					fileService.ry(file, "");
					context.rw("file", file);
					context.ra("File delete.", "Deleted file \"" + file + "\".");
				}
				catch (System.IO.IOException)
				{
					FileHelper.ThrowError("The specified file \"" + file + "\" could not be deleted.");
				}
			}
			else
			{
				if (kind.Equals("dir"))
				{
					// The directory is emptied first, so the final ry call runs on a directory
					// with no entries left.
					this.DeleteContents(file);
					try
					{
						fileService.ry(file, "");
						context.rw("file", file);
						context.ra("Directory delete", "Deleted directory \"" + file + "\".");
					}
					catch (System.IO.IOException)
					{
						FileHelper.ThrowError("The specified directory \"" + file + "\" could not be deleted.");
					}
				}
			}
		}
		/// <summary>
		/// Within each directory, its files go first, then each subdirectory's contents
		/// recursively, then a fresh listing of the now-empty subdirectories. Example: for a/x.txt
		/// and a/b/y.txt, x.txt is deleted, then y.txt, then b, and ApplyKey finally deletes a.
		/// </summary>
		private void DeleteContents(string directory)
		{
			IFileService fileService = (FileServiceProvider)this.Context.Bd("file.service");
			try
			{
				this.DeleteEntries(fileService.oe(directory, "*", "file"));
				DirectoryEntry[] subdirectories = fileService.oe(directory, "*", "dir");
				for (int i = 0; i < subdirectories.Length; i++)
				{
					DirectoryEntry entry = subdirectories[i];
					this.DeleteContents(entry.Y);
				}
				this.DeleteEntries(fileService.oe(directory, "*", "dir"));
			}
			catch (System.IO.IOException ex)
			{
				throw ExceptionConverter.ConvertToBase(ex);
			}
		}
		private void DeleteEntries(DirectoryEntry[] entries)
		{
			IFileService fileService = (FileServiceProvider)this.Context.Bd("file.service");
			// Each deleted entry gets its own rw and ra calls, so a deep tree reports every file
			// and subdirectory separately.
			for (int i = 0; i < entries.Length; i++)
			{
				DirectoryEntry entry = entries[i];
				bool isDirectory = entry.k.Equals("dir");
				try
				{
					fileService.ry(entry.Y, "");
					this.Context.rw("file", entry.Y);
					this.Context.ra(entry.Y, "Deleted " + (isDirectory ? "directory \"" : "file \"") + entry.Y + "\".");
				}
				catch (System.IO.IOException)
				{
					FileHelper.ThrowError("The specified directory \"" + entry.Y + "\" could not be deleted.");
				}
			}
		}
	}
}
