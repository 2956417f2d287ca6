/*
 * Copies a file, or the files of a directory, to a destination through the file service. Xc
 * resolves source and destination and decides whether the source is a single file, a directory, or
 * a wildcard pattern that supplies the mask. It creates missing destination directories when force
 * is set, then calls CopyFile or CopyDirectory. The fields hold the per-call state both helpers
 * read, so Xc must set them first. Force serves twice: for creating missing directories and for
 * overwriting existing files.
 */
namespace rvp220H
{
	using System;
	using System.IO;

	internal class Inr : ell
	{
		internal string sourcePath = null;

		internal string mask = null;

		/// <summary>
		/// Reset to false at the start of each Xc call. It becomes true only for an existing source
		/// whose NU type is file.
		/// </summary>
		internal bool isFile = false;

		internal bool force = false;

		internal bool recurse = false;

		internal CWh context = null;

		internal Cub fileService = null;

		public string XL()
		{
			string info =
				"<rsb:info desc='Copies a file or directory to the path specified.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=source desc='The name of the file to be copied.' required=true/><input name=destination desc='The name of the file after copying.' required=true/><input name=mask desc='The pattern that will be used to select the entries to be copied.' default='*'/><input name=recurse desc='Recursively copy files and directories. In this case the destination is assumed to be a directory.' values='false,true' defaul='false'/><output name=source desc='The full path of the source file.'/><output name=destination desc='The full path of the destination file.'/></rsb:info>";
			return info;
		}

		public void Xc(CWh a)
		{
			this.context = a;
			this.isFile = false;
			this.force = PIM.D(a.jp("force"));
			this.recurse = PIM.D(a.jp("recurse"));
			string source;
			string destination;
			try {
				source = Int.g(a.jN(a.jp("source")), "utf-8");
				destination = Int.g(a.jN(a.jp("destination")), "utf-8");
			}
			catch (Exception ex) {
				throw new SFC("file:copy", Int.H(ex));
			}

			this.mask = a.jp("mask");
			Cub service = (Cuj)a.jw("file.service");
			this.fileService = service;
			// The comparison is on the resolved strings only, so two different spellings of one
			// path pass this check.
			if (source.Equals(destination)) {
				Int.e("The source path must be different from the destination.");
			}

			if (source.IndexOf('*') != -1 || source.IndexOf('?') != -1) {
				if (this.mask == null || this.mask.Equals("*")) {
					// With a wildcard source, sourcePath is the part before the last IeZ.K(), and
					// the mask comes from service.Rc applied to the whole source. If there is no
					// separator, sourcePath keeps the full text.
					this.sourcePath = source;
					string path = this.sourcePath;
					int separator = path.LastIndexOf(IeZ.K());
					if (separator != -1) {
						this.sourcePath = ICY.F(path, 0, separator);
					}

					try {
						this.mask = service.Rc(source);
					}
					catch (IOException) {
						throw new SFC("file:copy", "Could not get source mask");
					}
				}
				else {
					Int.e("Mask cannot be repeated both as part of the source path and as an input attribute.");
				}
			}
			else {
				this.sourcePath = source;
				try {
					if (service.NL(this.sourcePath, "")) {
						if (service.NU(this.sourcePath, "").Equals("file")) {
							this.isFile = true;
						}
					}
					else {
						// A missing source is raised as an IOException so that the catch below
						// reports it through Int.e, which throws. An existing entry that is not a
						// file leaves isFile false and goes to the directory branch.
						throw new IOException();
					}
				}
				catch (IOException) {
					Int.e("The source \"" + this.sourcePath + "\" specified in file copy does not exist.");
				}
			}

			if (this.isFile) {
				string targetDirectory = destination;
				// A destination with no separator has no parent to check, so the file is copied
				// straight to it.
				int separator = targetDirectory.LastIndexOf(IeZ.K());
				if (separator != -1) {
					targetDirectory = ICY.F(targetDirectory, 0, separator);
				}

				try {
					// A missing parent is created with the f flag only when force is set.
					// Otherwise Int.e throws before any copy.
					if (separator != -1 && !service.NL(targetDirectory, "")) {
						if (this.force) {
							service.Ni(targetDirectory, "f");
						}
						else {
							Int.e("The destination directory \"" + targetDirectory + "\" does not exist.");
						}
					}

					this.CopyFile(this.sourcePath, destination);
				}
				catch (IOException ex) {
					string[] parts = new string[]{"Unable to copy file \"", this.sourcePath, "\" to \"", destination, "\". Error: ", Int.H(ex), "."};
					Int.H(ex, string.Concat(parts));
				}
			}
			else {
				try {
					// A wildcard or directory source may expand to several files, so an existing
					// file as the destination is rejected.
					if (service.NU(destination, "").Equals("file") && service.NL(destination, "")) {
						Int.e("The source specfied can be one or more files which cannot be copied to a single file.");
					}

					if (!service.NL(destination, "")) {
						if (this.force) {
							service.Ni(destination, "f");
						}
						else {
							Int.e("The destination directory \"" + destination + "\" does not exist.");
						}
					}

					this.CopyDirectory(this.sourcePath, destination);
				}
				catch (IOException ex) {
					string[] parts = new string[]{"Unable to copy directory \"", this.sourcePath, "\" to \"", destination, "\". Error: ", Int.H(ex), "."};
					Int.H(ex, string.Concat(parts));
				}
			}
		}

		private void CopyFile(string source, string destination)
		{
			// An existing destination file is overwritten only with force. The throw lands in Xc's
			// IOException handler and becomes an SFC.
			if (this.fileService.NL(destination, "") && this.fileService.NU(destination, "").Equals("file") && !this.force) {
				throw new IOException("Cannot overwrite existing file " + destination);
			}
			else {
				this.fileService.tX(source, destination, "f");
				this.context.NM("source", source);
				this.context.NM("destination", destination);
				this.context.NG(source, "File \"" + source + "\" was copied to \"" + destination + "\" on " + Int.o() + ".");
			}
		}

		private void CopyDirectory(string source, string destination)
		{
			// Entries are listed with * and type all, so the mask filters only files:
			// subdirectories are created at the destination whatever their names.
			Cul[] entries = this.fileService.tY(source, "*", "all");
			foreach (Cul entry in entries) {
				string target = Ctt.Um(destination, entry.v);
				if (entry.L.Equals("dir")) {
					// Output for a directory is written only when the target was missing and has
					// just been created. Without recurse, such directories stay empty.
					if (!this.fileService.NL(target, "")) {
						this.fileService.Ni(target, "f");
						this.context.NM("source", entry.i);
						this.context.NM("destination", target);
						this.context.NG(entry.i, "Directory \"" + entry.i + "\" was copied to \"" + target + "\" on " + Int.o() + ".");
					}

					if (this.recurse) {
						this.CopyDirectory(entry.i, target);
					}
				}
				else if (entry.L.Equals("file") && (this.mask == null || Ctt.UJ(entry.v, this.mask))) {
					this.CopyFile(entry.i, target);
				}
			}
		}
	}
}
