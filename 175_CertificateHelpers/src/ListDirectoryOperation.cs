/*
 * Lists the entries under a directory and writes one output row per entry to the request context.
 * Execute reads path, fileordir, mask and recurse into fields and moves a wildcard from the path
 * into the mask when needed. It then uses fileService.Wv and WJ to check that the path exists and
 * is a "dir" before calling ListEntries. ListEntries asks fileService.Ci for files and then for
 * directories matching the mask, and hands each array to WriteEntries. Execute must run first,
 * because the helpers read the context and filters it stores.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace CertificateHelpers
{
	internal class ListDirectoryOperation : ConnectorBase, IOperation
	{
		private RequestContext context;
		/// <summary>
		/// fileordir "files" clears includeDirs and "dirs" clears includeFiles. Any other value,
		/// including a missing one, leaves both flags true.
		/// </summary>
		private bool includeFiles = true;
		private bool includeDirs = true;
		private bool recurse = false;
		private string mask = "*";
		public string GetDescription()
		{
			string description = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://ns.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return description;
		}
		public void Execute(RequestContext context)
		{
			this.context = context;
			IFileService fileService = (FileService)context.pl("file.service");
			string path;
			try
			{
				path = OperationHelper.D(context.pf(context.pJ("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new MarketoException2("file:listDir", OperationHelper.e(ex));
			}
			string fileOrDir = context.pJ("fileordir");
			if (fileOrDir == null)
			{
				fileOrDir = "";
			}
			if (fileOrDir.Equals("files"))
			{
				this.includeDirs = false;
			}
			else
			{
				if (fileOrDir.Equals("dirs"))
				{
					this.includeFiles = false;
				}
			}
			// The mask is taken straight from the input and may be null here; the wildcard branch
			// below treats null the same as "*".
			this.mask = context.pJ("mask");
			this.recurse = ValueConverter.b(context.pJ("recurse"));
			if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1)
			{
				// If the path carries a pattern and the mask input is also set to anything other
				// than "*", the request is refused through OperationHelper.G.
				if (this.mask == null || this.mask.Equals("*"))
				{
					string rawPath = context.pJ("path");
					if (rawPath.EndsWith(PathHelper.u()))
					{
						rawPath = StringHelper.w(rawPath, 0, rawPath.Length - 1);
					}
					int separatorIndex = rawPath.LastIndexOf(PathHelper.u());
					if (separatorIndex != -1)
					{
						path = context.pf(StringHelper.w(rawPath, 0, separatorIndex));
						this.mask = StringHelper.w(rawPath, separatorIndex + PathHelper.u().Length, rawPath.Length);
					}
					else
					{
						OperationHelper.G("Can't find parent path and mask");
					}
				}
				else
				{
					OperationHelper.G("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}
			try
			{
				if (!fileService.Wv(path, ""))
				{
					OperationHelper.G("The source path \"" + path + "\" specified does not exist.");
				}
				else
				{
					if (!fileService.WJ(path, "").Equals("dir"))
					{
						OperationHelper.G("The source path \"" + path + "\" specified is not a valid directory.");
					}
				}
				this.ListEntries(path, fileService);
			}
			catch (IOException ex)
			{
				OperationHelper.b(ex, string.Concat(new string[]
				{
					"Unable to list directory \"",
					path,
					"\". Error: ",
					OperationHelper.e(ex),
					"."
				}));
			}
		}
		public void ProcessResponse(AttributeBag attributes)
		{
		}
		private void ListEntries(string path, IFileService fileService)
		{
			if (this.includeFiles)
			{
				this.WriteEntries(fileService.Ci(path, this.mask, "file"));
			}
			if (this.includeDirs)
			{
				this.WriteEntries(fileService.Ci(path, this.mask, "dir"));
			}
			if (this.recurse)
			{
				// Subdirectories for recursion are always fetched with "*", so the walk also
				// descends into directories that the mask leaves out of the output.
				FileEntry[] directories = fileService.Ci(path, "*", "dir");
				if (directories != null)
				{
					for (int i = 0; i < directories.Length; i++)
					{
						FileEntry directory = directories[i];
						// Each entry's B is passed as the next path; it is the same value written
						// as fullname.
						this.ListEntries(directory.B, fileService);
					}
				}
			}
		}
		private void WriteEntries(FileEntry[] entries)
		{
			// A null array from Ci writes no rows.
			if (entries == null)
			{
				return;
			}
			for (int i = 0; i < entries.Length; i++)
			{
				this.context.Sm("name", entries[i].U);
				this.context.Sm("fullname", entries[i].B);
				string extension = "";
				// extension is "" when the name has no dot. Otherwise StringHelper.j gets the
				// index of the last dot, e.g. 8 for "data.tar.gz".
				int dotIndex = entries[i].U.LastIndexOf('.');
				if (dotIndex >= 0)
				{
					extension = StringHelper.j(entries[i].U, dotIndex);
				}
				this.context.Sm("extension", extension);
				this.context.Sm("ctime", entries[i].P);
				this.context.Sm("atime", entries[i].T);
				this.context.Sm("mtime", entries[i].Y);
				this.context.Sm("attributes", entries[i].S);
				// size is the entry's A only when N is "file"; any other kind reports "0".
				this.context.Sm("size", entries[i].N.Equals("file") ? ("" + entries[i].A) : "0");
				this.context.Sm("isdir", entries[i].N.Equals("dir") ? "true" : "false");
				this.context.Sm("rss:guid", entries[i].B + "-" + entries[i].s);
				this.context.So(entries[i].B, entries[i].U + (entries[i].N.Equals("dir") ? " (directory)" : " (file)"));
			}
		}
	}
}
