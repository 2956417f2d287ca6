/*
 * Handles a delete request for one path. Execute decodes the "file" input, checks that the path
 * exists and asks the file service whether it is a file or a directory. A file goes straight to
 * Rename. A directory is first emptied by RecursivelyDelete, which walks subdirectories depth
 * first and calls Delete on each level's files and then on its subdirectories. Each removed entry
 * is reported through SetText and AddText on the host context, which Execute stores in the context
 * field before any helper runs.
 */
using System;
using System.IO;

namespace QueryEngine
{
    ///<summary>Deletes a file or directory, including the contents of a directory.</summary>
	internal class DeleteFile : IValueReader
	{
		/// <summary>
		/// Set by Execute. RecursivelyDelete and Delete read the file service and write their
		/// output through it, so they depend on Execute having run first.
		/// </summary>
		internal IHostContext context;

		public string GetDescription()
		{
			string method = 	"<rsb:info desc='Deletes a file or directory.'>" + 
								"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
								"<input name=file desc='The name of the file or directory to be deleted.' required=true/>" +
								"<output name=file desc='The name of the file or directory that got deleted.'/>" +
							"</rsb:info>";

			return method;
		}

		public void Execute(IHostContext settings)
		{
			this.context = settings;
			IRemoteFileSystem fileService = (FileServiceProvider)settings.GetObject("file.service");

			string file;
			try
			{
				// The raw value is looked up by the text of the "file" input and decoded as UTF-8;
				// any failure here is rethrown as a MetadataException.
				file = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("file")), "utf-8");
			}
			catch (Exception e)
			{
				throw new MetadataException("file:delete", OperationHelpers.ExceptionMessage(e));
			}

			string type = "";
			try
			{
				if (!fileService.Exists(file, "")) OperationHelpers.Error("The specified file or directory \"" + file + "\" could not be found.");

				// GetLink gives the kind of entry. Only "file" and "dir" are acted on, so any
				// other value deletes nothing and produces no output.
				type = fileService.GetLink(file, "");
			}
			catch (IOException e)
			{
				throw new MetadataException("file:delte", OperationHelpers.ExceptionMessage(e));
			}

			if (type.Equals("file"))
			{
				try
				{
					fileService.Rename(file, "");
					settings.SetText("file", file);
					settings.AddText("File delete.", "Deleted file \"" + file + "\".");
				}
				catch (IOException)
				{
					OperationHelpers.Error("The specified file \"" + file + "\" could not be deleted.");
				}
			}
			else if (type.Equals("dir"))
			{
				// The directory's contents are handled before the directory itself is passed to
				// Rename below.
				RecursivelyDelete(file);

				try
				{
					fileService.Rename(file, "");
					settings.SetText("file", file);
					settings.AddText("Directory delete", "Deleted directory \"" + file + "\".");
				}
				catch (IOException)
				{
					OperationHelpers.Error("The specified directory \"" + file + "\" could not be deleted.");
				}
			}
		}

		private void RecursivelyDelete(string dir)
		{
			IRemoteFileSystem fileService = (FileServiceProvider)context.GetObject("file.service");

			try
			{

				// Files at this level go first, then each subdirectory is emptied by recursion,
				// then the subdirectories themselves are removed. For a tree a/b/c.txt, the call
				// on a removes no files at the top level, recurses into a/b to remove c.txt, and
				// then removes b.
				Delete(fileService.ListFiles(dir, "*", "file"));

				FileEntry[] dirs = fileService.ListFiles(dir, "*", "dir");
				for (int fi = 0; fi < dirs.Length; fi++)
				{
					RecursivelyDelete(dirs[fi].path);
				}

				// The subdirectory list is fetched again after the recursion rather than reusing
				// the earlier dirs array.
				Delete(fileService.ListFiles(dir, "*", "dir"));

			}
			catch (IOException e)
			{
				throw new MetadataException("file:delete", OperationHelpers.ExceptionMessage(e));
			}
		}


		private void Delete(FileEntry[] files)
		{
			IRemoteFileSystem fileService = (FileServiceProvider)context.GetObject("file.service");

			for (int fi = 0; fi < files.Length; fi++)
			{
				FileEntry file = files[fi];
				// isDir only changes the message text; files and directories go through the same
				// Rename call.
				bool isDir = file.type.Equals("dir");
				try
				{
					fileService.Rename(file.path, "");
					context.SetText("file", file.path);
					context.AddText(file.path, "Deleted " + (isDir ? "directory " : "file \"") + file.path + "\".");
				}
				catch (IOException)
				{
					OperationHelpers.Error("The specified directory \"" + file.path + "\" could not be deleted.");
				}
			}
		}

	}
}
