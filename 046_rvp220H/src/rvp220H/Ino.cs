/*
 * Deletes a file or a whole directory tree through the file service. Xc resolves the file input,
 * checks that it exists and reads its type with NU. A file is removed directly. A directory is
 * first emptied by DeleteContents, which recurses into subdirectories and removes their entries
 * through DeleteEntries. Each removed entry writes output to the context, with nested entries
 * coming before the top-level path.
 */
namespace rvp220H
{
	using System;
	using System.IO;

	internal class Ino : ell
	{
		/// <summary>
		/// Set in Xc. DeleteContents and DeleteEntries read the file service and write outputs
		/// through it, so Xc must run first.
		/// </summary>
		internal CWh context;

		public string XL()
		{
			string info = "<rsb:info desc='Deletes a file or directory.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=file desc='The name of the file or directory to be deleted.' required=true/><output name=file desc='The name of the file or directory that got deleted.'/></rsb:info>";
			return info;
		}

		public void Xc(CWh a)
		{
			this.context = a;
			Cub service = (Cuj)a.jw("file.service");
			string path;
			try {
				path = Int.g(a.jN(a.jp("file")), "utf-8");
			}
			catch (Exception ex) {
				throw new SFC("file:delete", Int.H(ex));
			}

			string entryType = "";
			try {
				if (!service.NL(path, "")) {
					Int.e("The specified file or directory \"" + path + "\" could not be found.");
				}

				entryType = service.NU(path, "");
			}
			catch (IOException ex) {
				throw new SFC("file:delte", Int.H(ex));
			}

			// Types other than file and dir fall through both branches, so nothing is deleted and
			// no output is written.
			if (entryType.Equals("file")) {
				try {
					service.Nv(path, "");
					a.NM("file", path);
					a.NG("File delete.", "Deleted file \"" + path + "\".");
				}
				catch (IOException) {
					Int.e("The specified file \"" + path + "\" could not be deleted.");
				}
			}
			else if (entryType.Equals("dir")) {
				this.DeleteContents(path);
				try {
					service.Nv(path, "");
					a.NM("file", path);
					a.NG("Directory delete", "Deleted directory \"" + path + "\".");
				}
				catch (IOException) {
					Int.e("The specified directory \"" + path + "\" could not be deleted.");
				}
			}
		}

		private void DeleteContents(string path)
		{
			Cub service = (Cuj)this.context.jw("file.service");
			try {
				// Order matters. Files go first, then each subdirectory is emptied recursively,
				// then the now-empty subdirectories are removed, so every directory is cleared
				// before Nv is called on it.
				this.DeleteEntries(service.tY(path, "*", "file"));
				Cul[] directories = service.tY(path, "*", "dir");
				foreach (Cul directory in directories) {
					this.DeleteContents(directory.i);
				}

				// The directory list is read again after the recursion, so it reflects the state
				// the recursion left behind.
				this.DeleteEntries(service.tY(path, "*", "dir"));
			}
			catch (IOException ex) {
				throw new SFC("file:delete", Int.H(ex));
			}
		}

		private void DeleteEntries(Cul[] entries)
		{
			Cub service = (Cuj)this.context.jw("file.service");
			foreach (Cul entry in entries) {
				bool isDirectory = entry.L.Equals("dir");
				try {
					service.Nv(entry.i, "");
					this.context.NM("file", entry.i);
					this.context.NG(entry.i, "Deleted " + (isDirectory ? "directory " : "file \"") + entry.i + "\".");
				}
				catch (IOException) {
					Int.e("The specified directory \"" + entry.i + "\" could not be deleted.");
				}
			}
		}
	}
}
