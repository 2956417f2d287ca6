/*
 * Creates a directory through the file service from the path input and emits the path and a
 * timestamp as output.
 */
namespace rvp220H
{
	using System;
	using System.IO;

	internal class InZ : ell
	{
		public string XL()
		{
			string info =
				"<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return info;
		}

		public void Xc(CWh a)
		{
			Cub service = (Cuj)a.jw("file.service");
			string path;
			try {
				path = Int.g(a.jN(a.jp("path")), "utf-8");
			}
			catch (Exception ex) {
				throw new SFC("file:MakeDir", Int.H(ex));
			}

			string flags = "";
			// force adds the f flag passed to Ni. With force false, flags stays empty.
			bool force = PIM.D(a.jp("force"));
			if (force) {
				flags += "f";
			}

			// An empty path fails with Int.e and never reaches Ni.
			if (path != null && !path.Equals("")) {
				try {
					service.Ni(path, flags);
				}
				catch (IOException ex) {
					string error = Int.H(ex);
					string[] parts = new string[]{"Unable to create directory to \"", path, "\". Error: ", error, "."};
					Int.e(string.Concat(parts));
				}

				a.NM("path", path);
				a.NM("cdate", Int.o());
				a.NG("Directory creation.", "Directory \"" + path + "\" was created on " + Int.o() + ".");
			}
			else {
				Int.e("Directory could not be created because invalid path was specified.");
			}
		}
	}
}
