/*
 * Writes the data input as a text file through the file service. Xc resolves the file input,
 * validates the name with service.Rc and builds a flag string from mode and force. It then encodes
 * the data in the chosen encoding and writes it through the stream returned by th. Output lists
 * the file path and a creation timestamp.
 */
namespace rvp220H
{
	using System;
	using System.IO;
	using System.Text;

	internal class Inu : ell
	{
		private bool force = false;

		public string XL()
		{
			string info =
				"<rsb:info desc='Creates a text file, and optionally writes to it.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file to be created.' required=true/><input name=data desc='The data to be written in the file.' default=''/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file.' default='UTF-8' /><output name=file desc='The full path of the file created.'/><output name=cdate desc='The creation date of the file.'/></rsb:info>";
			return info;
		}

		public void Xc(CWh a)
		{
			string file;
			try {
				file = Int.g(a.jN(a.jp("file")), "utf-8");
			}
			catch (Exception ex) {
				throw new SFC("file:create", Int.H(ex));
			}

			Cua service = (Cuj)a.jw("file.service");
			string fileName;
			try {
				fileName = service.Rc(file);
			}
			catch (IOException ex) {
				throw new SFC("file:create", Int.H(ex));
			}

			this.force = PIM.D(a.jp("force"));
			// A name from Rc that is null, empty or . is rejected with Int.e.
			if (fileName != null && !fileName.Equals("") && !fileName.Equals(".")) {
				// A missing data input writes zero bytes.
				string data = a.jp("data") ?? "";
				string mode = a.jp("mode");
				// The encoding input falls back to the declared UTF-8 default.
				string encodingName = (a.jp("encoding") ?? "UTF-8").ToUpper();
				if (mode == null) {
					mode = "truncate";
				}

				bool truncate = false;
				// Only "truncate" (also the default) sets the truncate flag. Any other mode writes
				// without it.
				if (mode.Equals("truncate")) {
					truncate = true;
				}

				bool append = mode.Equals("append");
				// Flags start as w, then gain + for append and f for force. Append with force
				// gives w+f with truncate false. The default truncate mode without force gives w
				// with truncate true.
				string flags = "w";
				if (append) {
					flags += "+";
				}

				if (this.force) {
					flags += "f";
				}

				try {
					// The data is encoded before the stream is opened. An unknown encoding name
					// therefore fails in GetEncoding with an ArgumentException, which the
					// IOException handler below does not catch.
					byte[] bytes = Encoding.GetEncoding(encodingName).GetBytes(data);
					CoY stream = (CoY)service.th(file, flags, truncate);
					stream.ji(bytes);
					stream.sv();
				}
				catch (IOException ex) {
					string error = Int.H(ex);
					string[] parts = new string[]{"Unable to write data to \"", file, "\". Error: ", error, "."};
					Int.e(string.Concat(parts));
				}

				// The output file value is the resolved input path, not the name returned by Rc.
				a.NM("file", file);
				a.NM("cdate", Int.o());
				a.NG("File creation.", "File \"" + file + "\" was created on " + Int.o() + ".");
			}
			else {
				Int.e("The file name specified \"" + fileName + "\" is not a valid file name.");
			}
		}
	}
}
