/*
 * Lists the files and directories under a path as output rows, one row per entry. Execute reads
 * the inputs into instance fields: the path, a file/directory filter, a mask and a recurse flag. A
 * wildcard in the path itself is split into a parent directory and a mask. After the source is
 * checked, ListDirectory walks the directory, recursing when asked, and AddEntries writes each
 * entry's name, paths, times, attributes, size and type to the context that Execute stored.
 */
using System;
namespace App.Records {
	internal class ListDirectoryCommand:ICommand, IConfigurable {
	
		/// <summary>
		/// Set by Execute and used by AddEntries to emit rows, so AddEntries depends on Execute
		/// having stored it first.
		/// </summary>
		private ExecutionContext context;
		public string GetDescription() {
			string v = "<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return v;
		}
		public void Execute(ExecutionContext ctx) {
			context = ctx;
			IFileService fileService = (FileService) ctx.KT("file.service");
			string srcDir;
			
			try {
				srcDir = IoHelper.U(ctx.Ko(ctx.Ks("path")), "utf-8");
			} catch (Exception e) {
				throw new FileOperationException("file:listDir", IoHelper.t(e));
			}
			string fileordir = ctx.Ks("fileordir");
			// A null filter becomes empty, so the comparisons below need no null check. Any value
			// other than "files" or "dirs" keeps both kinds of entry.
			if (fileordir == null)  {
				fileordir = "";
			}
			if (fileordir.Equals("files"))  {
				listDirs = false;
			} else if  (fileordir.Equals("dirs"))  {
				 listFiles = false;
			}
			mask = ctx.Ks("mask");
			 recurse = BoolConverter.t(ctx.Ks("recurse"));
			// A '*' or '?' in the resolved path means the mask was written into the path. This is
			// only accepted when no separate non-"*" mask was given.
			if (srcDir.IndexOf('*') != -1 ||  srcDir.IndexOf('?') != -1) {
				if (mask != null && ! mask.Equals("*")) {
					IoHelper.U("Mask cannot be repeated both as part of the source path and as an input attribute.");
				} else {
					string inputPath = ctx.Ks("path");
					// A trailing PathHelper.C() is removed first so that the last-separator search
					// lands before the final segment. For a path of the form parent + C() +
					// "*.txt", the parent becomes srcDir and "*.txt" becomes the mask.
					if (inputPath.EndsWith(PathHelper.C()))  {
						inputPath = OperationMatcher.I(inputPath,0,inputPath.Length-1);
					}
					// The split uses the raw "path" input, not the converted srcDir. The parent is
					// passed through ctx.Ko again, but the mask is taken as written.
					int sep = inputPath.LastIndexOf(PathHelper.C());
					if (sep != -1) {
						srcDir = ctx.Ko(OperationMatcher.I(inputPath,0,sep));
						mask = OperationMatcher.I(inputPath,sep+PathHelper.C().Length,inputPath.Length);
					} else {
						IoHelper.U("Can't find parent path and mask");
					}
				}
			}
			try {
				if (!fileService.Qu(srcDir,"")) {
					IoHelper.U("The source path \"" + srcDir + "\" specified does not exist.");
				} else if (! fileService.Qo(srcDir,"").Equals("dir")) {
					IoHelper.U("The source path \"" + srcDir + "\" specified is not a valid directory.");
				}
				ListDirectory (srcDir,fileService);
			} catch (System.IO.IOException ioe) {
				IoHelper.f(ioe,"Unable to list directory \"" + srcDir + "\". Error: " + IoHelper.t(ioe) + ".");
			}
		}
		public void Configure(IRecord connectionProps) {
		}
		/// <summary>
		/// These start as list files, list directories, no recursion and mask "*". Execute only
		/// ever clears the two list flags.
		/// </summary>
		private bool listFiles = true;
		private bool listDirs = true;
		private bool recurse = false;
		private string mask = "*";
		/// <summary>
		/// Within each directory the entry order is the files matching the mask, then the
		/// directories matching the mask, then the contents of each subdirectory, depth first.
		/// </summary>
		private void ListDirectory(string srcDir,IFileService fileService) {
			if (listFiles) {
				AddEntries (fileService.jj(srcDir,mask,"file"));
			}
			if (listDirs) {
				AddEntries (fileService.jj (srcDir,mask,"dir"));
			}
			// Subdirectories are found with "*", not with the mask, so recursion reaches
			// directories whose names do not match the mask.
			if (recurse) {
				FileEntry[] subDirs = fileService.jj(srcDir,"*","dir");
				if (subDirs != null) {
					for (int i=0;i<subDirs.Length;i ++) {
						ListDirectory (subDirs[i].x,fileService);
					}
				}
			}
		}
		/// <summary>
		/// A null list is ignored. Each entry produces one row through context.ve calls, followed
		/// by a context.vm call keyed by the entry's x value.
		/// </summary>
		private void AddEntries(FileEntry[] fileList) {
			if (fileList == null)  {
				return;
			}
			for (int i=0;i<fileList.Length;i ++) {
				context.ve("name",fileList[i].w);
				context.ve("fullname",fileList[i].x);
				string extension = "";
				// A dot anywhere in the name, including at position 0, gives a non-empty extension
				// through OperationMatcher.L from that dot. A name with no dot gets "".
				int sep = fileList[i].w.LastIndexOf('.');
				if (sep >= 0) {
					extension = OperationMatcher.L(fileList[i].w,sep);
				}
				context.ve("extension",extension);
				context.ve("ctime",fileList[i].h);
				context.ve("atime",fileList[i].C);
				context.ve("mtime",fileList[i].e);
				context.ve("attributes",fileList[i].s);
				// Only entries whose type is "file" report a byte count. Every other entry reports
				// "0".
				context.ve("size",fileList[i].l.Equals("file")?"" + fileList[i].bhb:"0");
				context.ve("isdir",fileList[i].l.Equals("dir")?"true":"false");
				// rss:guid joins the entry's x and N values with a hyphen.
				context.ve("rss:guid",fileList[i].x + "-" + fileList[i].N);
				context.vm(fileList[i].x,fileList[i].w + (fileList[i].l.Equals("dir") ? " (directory)" : " (file)"));
			}
		}
	}
}
