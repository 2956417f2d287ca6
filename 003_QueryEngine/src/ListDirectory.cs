/*
 * Lists the entries under a directory path and emits one output record per entry. Execute decodes
 * the path, reads the fileordir, mask and recurse inputs into instance fields, and splits a
 * wildcard path into a parent path and a mask. It then checks that the path exists and is a
 * directory before calling the path overload of List. That overload lists matching files and
 * directories and, when recursion is on, calls itself for each subdirectory. The array overload
 * writes each entry's attributes into the shared settings context and calls AddText to emit it.
 * ApplyResult does nothing.
 */
using System;
using System.IO;

namespace QueryEngine
{
	///<summary>Lists the files and directories in the specified path.</summary>
    internal class ListDirectory : IValueReader, IResultHandler
	{
		/// <summary>
		/// Stored by Execute so that the array overload of List can write output without being
		/// passed the context.
		/// </summary>
		private IHostContext settings;

		public string GetDescription()
		{
			string method = "<rsb:info desc='Lists the files and directories in the specified path.'>" +
								"<ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/>" +
								"<input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/>" +
								"<input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/>" +
								"<input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/>" +
								"<input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/>" +

								"<output name='fullname' desc='The full path of the file or directory in the current entry.'/>" +
								"<output name='name' desc='The name of the file or directory in the current entry.'/>" +
								"<output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/>" +
								"<output name='ctime' desc='The time at which the file or directory in the current entry was created.'/>" +
								"<output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/>" +
								"<output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/>" +
								"<output name='extension' desc='The extension of the entry.'/>" +
								"<output name='size' desc='The size of the file in bytes.'/>" +
								"<output name='isdir' desc='Whether the entry is a file or directory.'/>" +
							"</rsb:info>";

			return method;
		}


		public void Execute(IHostContext settings)
		{
			this.settings = settings;
			IRemoteFileSystem fileService = (FileServiceProvider)settings.GetObject("file.service");

			string path;
			try
			{
				path = OperationHelpers.ByteArrayToString(settings.GetRaw(settings.GetText("path")), "utf-8");
			}
			catch (Exception e)
			{
				throw new MetadataException("file:listDir", OperationHelpers.ExceptionMessage(e));
			}

			// A missing value is treated as empty. Only "files" turns off directories and only
			// "dirs" turns off files; any other text keeps both kinds on.
			string fileordir = settings.GetText("fileordir");
			if (fileordir == null) fileordir = "";
			if (fileordir.Equals("files"))
			{
				dirs = false;
			} else if (fileordir.Equals("dirs"))
			{
				files = false;
			}

			// mask is null here when no mask input is given, and the wildcard check below treats
			// null the same as "*".
			mask = settings.GetText("mask");
			recurse = ValueParser.ParseBool(settings.GetText("recurse"));

			//A pattern in the path with the default mask is split into the parent path and the mask.
			if (path.IndexOf('*')!= -1 || path.IndexOf('?') != -1)
			{
				if (mask == null || mask.Equals("*"))
				{
					string full = settings.GetText("path");
					// A trailing separator is dropped first, so the last separator found is the
					// one between the parent and the pattern, not the one ending the string.
					if (full.EndsWith(LocationResolver.DirectorySeparator())) full = StringUtil2.Substring(full, 0, full.Length - 1);
					int separatorIndex = full.LastIndexOf(LocationResolver.DirectorySeparator());
					if (separatorIndex != -1) 
					{
						// The parent is cut from the text of the "path" input and passed through
						// GetRaw, while the mask keeps the rest of that text.
						path = settings.GetRaw(StringUtil2.Substring(full, 0, separatorIndex));
						mask = full.Substring(separatorIndex + 1);
					}
					else
					{
						OperationHelpers.Error("Can't find parent path and mask");
					}
				}
				else
				{
					OperationHelpers.Error("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}

			try
			{
				// The existence and directory checks sit inside the try, so an IOException from
				// the file service is reported with the path in the message.
				if (!fileService.Exists(path, ""))
				{
					OperationHelpers.Error("The source path \"" + path + "\" specified does not exist.");
				}
				else if (!fileService.GetLink(path, "").Equals("dir"))
				{
					OperationHelpers.Error("The source path \"" + path + "\" specified is not a valid directory.");
				}
				List(path, fileService);

			}
			catch (IOException e)
			{
				OperationHelpers.Error(e, "Unable to list directory \"" + path + "\". Error: " + OperationHelpers.ExceptionMessage(e) + ".");
			}
		}

		public void ApplyResult(IRequestParameters parameters)
		{
		}

		/// <summary>
		/// At each level, files are listed before directories. Recursion always lists
		/// subdirectories with "*", so the mask filters the output but not which directories are
		/// visited. With mask *.log and recurse on, every subdirectory is entered, but only its
		/// .log entries are emitted.
		/// </summary>
		private void List(String path, IRemoteFileSystem fileService)
		{
			if (files) List(fileService.ListFiles(path, mask, "file"));
			if (dirs) List(fileService.ListFiles(path, mask, "dir"));

			if (recurse)
			{
				FileEntry[] dirs = fileService.ListFiles(path, "*", "dir");

				// A null listing is skipped rather than treated as an error.
				if (dirs != null)
				{
					for (int fi = 0; fi < dirs.Length; fi++)
					{
						List(dirs[fi].path, fileService);
					}
				}
			}
		}

		/// <summary>
		/// Filter state read by both List overloads; Execute sets it from the inputs before any
		/// listing starts.
		/// </summary>
		private bool files = true;
		private bool dirs = true;
		private bool recurse = false;
		private string mask = "*";

		private void List(FileEntry[] entries)
		{

			if (entries == null) return;

			for (int fi = 0; fi < entries.Length; fi++)
			{
				settings.SetText("name", entries[fi].name);
				settings.SetText("fullname", entries[fi].path);

				string ext = "";
				// The extension is found from the last dot in the name. A name without a dot gets
				// an empty extension.
				int extPos = entries[fi].name.LastIndexOf('.');
				if (extPos >= 0)
				{
					ext = StringUtil2.Right(entries[fi].name, extPos);
				}

				settings.SetText("extension", ext);

				settings.SetText("ctime", entries[fi].create);
				settings.SetText("atime", entries[fi].access);
				settings.SetText("mtime", entries[fi].modified);
				settings.SetText("attributes", entries[fi].attributes);
				// Only entries of type "file" report their length; directories and any other type
				// report "0".
				settings.SetText("size", entries[fi].type.Equals("file") ? entries[fi].length + "" : "0");
				settings.SetText("isdir", entries[fi].type.Equals("dir") ? "true" : "false");
				// The guid joins the path and the entry's version with a hyphen, so the same path
				// gets a different guid once its version changes.
				settings.SetText("rss:guid", entries[fi].path + "-" + entries[fi].version);

				// Each AddText call emits one record keyed by the entry path, carrying the values
				// set just above.
				settings.AddText(entries[fi].path, entries[fi].name + (entries[fi].type.Equals("dir") ? " (directory)" : " (file)"));
			}
		}
	}
}
