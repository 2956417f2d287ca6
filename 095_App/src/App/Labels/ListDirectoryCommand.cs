/*
 * Lists a directory through the file service and writes name, path, time, size and type outputs
 * for each entry, optionally descending into subdirectories. Execute stores the context and sets
 * listFiles, listDirectories, mask and recurse from the inputs. ListEntries and WriteEntries read
 * those fields, so Execute must run first. A '*' or '?' in the path is split off as the mask when
 * no separate mask was given.
 */
using System;
namespace App.Labels
{
	internal class ListDirectoryCommand : ICommandDefinition, ICommandHandler
	{
		private ConnectorContext context;
		public string Describe()
		{
			string info = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return info;
		}
		public void Execute(ConnectorContext context)
		{
			this.context = context;
			IFileService fileService = (FileSystemService)context.sz("file.service");
			string path;
			try
			{
				path = ConnectorHelpers.T(context.sA(context.sr("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new ConnectorException("file:listDir", ConnectorHelpers.c(ex));
			}
			// "files" turns off directories and "dirs" turns off files. Any other value, including
			// a missing one, lists both.
			string fileOrDir = context.sr("fileordir");
			if (fileOrDir == null)
			{
				fileOrDir = "";
			}
			if (fileOrDir.Equals("files"))
			{
				listDirectories = false;
			}
			else if (fileOrDir.Equals("dirs"))
			{
				listFiles = false;
			}
			// The raw input replaces the "*" field default. The check below treats a null mask and
			// "*" alike.
			mask = context.sr("mask");
			recurse = ConversionHelpers.l(context.sr("recurse"));
			// The split uses the raw "path" input, and the new path goes through sA only. A
			// trailing separator is dropped first. The text before the last separator becomes the
			// path, and the text after it becomes the mask, e.g. "*.txt". A pattern in the path
			// combined with a non-default mask is reported through l.
			if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
			{
				if (mask == null || mask.Equals("*"))
				{
					string rawPath = context.sr("path");
					if (rawPath.EndsWith(PathSeparators.a()))
					{
						rawPath = StringHelper.T(rawPath, 0, rawPath.Length - 1);
					}
					int separatorIndex = rawPath.LastIndexOf(PathSeparators.a());
					if (separatorIndex != -1)
					{
						path = context.sA(StringHelper.T(rawPath, 0, separatorIndex));
						mask = StringHelper.T(rawPath, separatorIndex + PathSeparators.a().Length, rawPath.Length);
					}
					else
					{
						ConnectorHelpers.l("Can't find parent path and mask");
					}
				}
				else
				{
					ConnectorHelpers.l("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}
			try
			{
				// The path must pass FQ, and FD must report "dir". An IOException from these
				// checks or from the listing goes to ConnectorHelpers.R with the path and error
				// text.
				if (!fileService.FQ(path, ""))
				{
					ConnectorHelpers.l("The source path \"" + path + "\" specified does not exist.");
				}
				else if (!fileService.FD(path, "").Equals("dir"))
				{
					ConnectorHelpers.l("The source path \"" + path + "\" specified is not a valid directory.");
				}
				ListEntries(path, fileService);
			}
			catch (System.IO.IOException ex)
			{
				string[] message = new string[5];
				message[0] = "Unable to list directory \"";
				message[1] = path;
				message[2] = "\". Error: ";
				message[3] = ConnectorHelpers.c(ex);
				message[4] = ".";
				ConnectorHelpers.R(ex, string.Concat(message));
			}
		}
		public void ValidateResponse(AttributeBag response)
		{
		}
		/// <summary>
		/// At each level KY is called with the mask and "file", then with the mask and "dir". With
		/// recurse, a further KY call with "*" and "dir" supplies subdirectories. Each
		/// subdirectory's Y value, also output as fullname, is listed by the same steps, depth
		/// first.
		/// </summary>
		private void ListEntries(string directory, IFileService fileService)
		{
			if (listFiles)
			{
				WriteEntries(fileService.KY(directory, mask, "file"));
			}
			if (listDirectories)
			{
				WriteEntries(fileService.KY(directory, mask, "dir"));
			}
			if (recurse)
			{
				FileEntry[] subdirectories = fileService.KY(directory, "*", "dir");
				if (subdirectories != null)
				{
					for (int index = 0; index < subdirectories.Length; index++)
					{
						FileEntry subdirectory = subdirectories[index];
						ListEntries(subdirectory.Y, fileService);
					}
				}
			}
		}
		/// <summary>
		/// A null array writes nothing. The extension is taken from the last '.' in e through
		/// StringHelper.h and is empty when there is no dot. size is bhm only for "file" entries
		/// and "0" otherwise. rss:guid joins Y and bhn with "-".
		/// </summary>
		private void WriteEntries(FileEntry[] entries)
		{
			if (entries == null)
			{
				return;
			}
			for (int index = 0; index < entries.Length; index++)
			{
				FileEntry entry = entries[index];
				context.vs("name", entry.e);
				context.vs("fullname", entry.Y);
				string extension = "";
				int dotIndex = entry.e.LastIndexOf('.');
				if (dotIndex >= 0)
				{
					extension = StringHelper.h(entry.e, dotIndex);
				}
				context.vs("extension", extension);
				context.vs("ctime", entry.m);
				context.vs("atime", entry.W);
				context.vs("mtime", entry.S);
				context.vs("attributes", entry.n);
				context.vs("size", entry.Q.Equals("file") ? string.Concat((object) entry.bhm) : "0");
				context.vs("isdir", entry.Q.Equals("dir") ? "true" : "false");
				context.vs("rss:guid", string.Concat((object) entry.Y, (object) "-", (object) entry.bhn));
				context.vo(entry.Y, entry.e + (entry.Q.Equals("dir") ? " (directory)" : " (file)"));
			}
		}
		/// <summary>
		/// The defaults list both kinds, non-recursively, with mask "*". Execute overrides them
		/// from the inputs.
		/// </summary>
		private bool listFiles = true;
		private bool listDirectories = true;
		private bool recurse = false;
		private string mask = "*";
	}
}
