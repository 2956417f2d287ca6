/*
 * Lists files and directories below a resolved path and emits one output item per entry. Xc reads
 * the inputs into instance fields: the file and directory filters, the mask and recurse. It may
 * split a wildcard path into a parent and a mask, then checks that the path is an existing
 * directory. ListDirectory then walks the tree and hands each batch to AddEntries. Errors are
 * raised as SFC through Int, including IOExceptions from the file service.
 */
namespace rvp220H
{
	using System;
	using System.IO;

	internal class InW : ell, eCP
	{
		/// <summary>
		/// Set at the start of Xc. AddEntries writes every entry's values to it.
		/// </summary>
		private CWh context;

		/// <summary>
		/// A fileordir value other than files or dirs, including a missing one, leaves both this
		/// flag and includeDirectories true.
		/// </summary>
		private bool includeFiles = true;

		private bool includeDirectories = true;

		private bool recurse = false;

		private string mask = "*";

		public string XL()
		{
			string info =
				"<rsb:info desc='Lists the files and directories in the specified path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name='path' desc='The path whose directories and files will be listed.' default='.' required=true/><input name='mask' desc='The pattern that will be used for filtering the result entries.' default='*'/><input name='recurse' desc='To list entries recursively.' default='false' values='false,true'/><input name='fileordir' desc='To list only files or directories.' default='all' values='all,files,dirs'/><output name='fullname' desc='The full path of the file or directory in the current entry.'/><output name='name' desc='The name of the file or directory in the current entry.'/><output name='mtime' desc='The time at which the file or directory in the current entry was written to.'/><output name='ctime' desc='The time at which the file or directory in the current entry was created.'/><output name='atime' desc='The time at which the file or directory in the current entry was last read from or written to.'/><output name='attributes' desc='A list of attributes of the file or directory in the current entry.'/><output name='extension' desc='The extension of the entry.'/><output name='size' desc='The size of the file in bytes.'/><output name='isdir' desc='Whether the entry is a file or directory.'/></rsb:info>";
			return info;
		}

		public void Xc(CWh a)
		{
			this.context = a;
			Cub service = (Cuj)a.jw("file.service");
			string path;
			try {
				// The path input goes through jN and then a UTF-8 round trip in Int.g. Any failure
				// there becomes an SFC with code file:listDir.
				path = Int.g(a.jN(a.jp("path")), "utf-8");
			}
			catch (Exception ex) {
				throw new SFC("file:listDir", Int.H(ex));
			}

			string listMode = a.jp("fileordir");
			if (listMode == null) {
				listMode = "";
			}

			if (listMode.Equals("files")) {
				this.includeDirectories = false;
			}
			else if (listMode.Equals("dirs")) {
				this.includeFiles = false;
			}

			this.mask = a.jp("mask");
			this.recurse = PIM.D(a.jp("recurse"));
			// A wildcard in the resolved path is accepted only when mask is absent or *, because
			// the path then supplies the mask. Giving both is an error.
			if (path.IndexOf('*') != -1 || path.IndexOf('?') != -1) {
				if (this.mask == null || this.mask.Equals("*")) {
					string rawPath = a.jp("path");
					if (rawPath.EndsWith(IeZ.K())) {
						// A trailing IeZ.K() is cut off first, so the last occurrence found below
						// separates the final segment instead of ending the string.
						rawPath = ICY.F(rawPath, 0, rawPath.Length - 1);
					}

					int separator = rawPath.LastIndexOf(IeZ.K());
					if (separator != -1) {
						// The text before the separator is resolved again through jN as the
						// directory. The text after it, skipping the separator's own length,
						// becomes the mask. With no separator at all, Int.e throws.
						path = a.jN(ICY.F(rawPath, 0, separator));
						this.mask = ICY.F(rawPath, separator + IeZ.K().Length, rawPath.Length);
					}
					else {
						Int.e("Can't find parent path and mask");
					}
				}
				else {
					Int.e("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}

			try {
				// Int.e throws, so a missing path, or one whose NU type is not dir, never reaches
				// ListDirectory.
				if (!service.NL(path, "")) {
					Int.e("The source path \"" + path + "\" specified does not exist.");
				}
				else if (!service.NU(path, "").Equals("dir")) {
					Int.e("The source path \"" + path + "\" specified is not a valid directory.");
				}

				this.ListDirectory(path, service);
			}
			catch (IOException ex) {
				string[] parts = new string[]{"Unable to list directory \"", path, "\". Error: ", Int.H(ex), "."};
				Int.H(ex, string.Concat(parts));
			}
		}

		public void Of(IlW a)
		{
		}

		private void ListDirectory(string path, Cub service)
		{
			// Files of this directory are emitted before its directories, and both before anything
			// from its subdirectories, which gives a depth-first order.
			if (this.includeFiles) {
				this.AddEntries(service.tY(path, this.mask, "file"));
			}

			if (this.includeDirectories) {
				this.AddEntries(service.tY(path, this.mask, "dir"));
			}

			if (this.recurse) {
				// Subdirectories are enumerated with * instead of the mask, so recursion still
				// descends into directories whose names the mask excludes.
				Cul[] directories = service.tY(path, "*", "dir");
				if (directories != null) {
					foreach (Cul directory in directories) {
						this.ListDirectory(directory.i, service);
					}
				}
			}
		}

		private void AddEntries(Cul[] entries)
		{
			if (entries != null) {
				foreach (Cul entry in entries) {
					this.context.NM("name", entry.v);
					this.context.NM("fullname", entry.i);
					string extension = "";
					// LastIndexOf picks the final dot, so ICY.J gets index 5 for a.tar.gz. A name
					// with no dot keeps the empty extension.
					int dot = entry.v.LastIndexOf('.');
					if (dot >= 0) {
						extension = ICY.J(entry.v, dot);
					}

					this.context.NM("extension", extension);
					this.context.NM("ctime", entry.U);
					this.context.NM("atime", entry.f);
					this.context.NM("mtime", entry.fmh);
					this.context.NM("attributes", entry.k);
					// Directories always report size 0. A file reports entry.t as text.
					this.context.NM("size", entry.L.Equals("file") ? "" + entry.t : "0");
					this.context.NM("isdir", entry.L.Equals("dir") ? "true" : "false");
					// rss:guid joins entry.i and entry.w with a hyphen.
					this.context.NM("rss:guid", entry.i + "-" + entry.w);
					this.context.NG(entry.i, entry.v + (entry.L.Equals("dir") ? " (directory)" : " (file)"));
				}
			}
		}
	}
}
