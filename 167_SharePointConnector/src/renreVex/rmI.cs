/*
 * Writes a text parameter to a file through the file service found on the context, then outputs
 * the path and a timestamp. tV returns the parameter description and Ln does the work; failures
 * while resolving the path are rethrown as Ym with the file:write code.
 */
using rsswrap200b;
using rsswrap200t1;
using rsb200;

namespace renreVex {
	class rmI : ob {


		public string tV() {
			string info = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return info;
		}

		public void Ln(pQU context) {
			pKZ fileService = (pbn)context.io("file.service");
			string path;
			try {
				path = rmH.G(context.ip(context.iB("file")),"utf-8");
			}
			catch (System.Exception ex) {
				throw new Ym("file:write", rmH.AY(ex));
			}
			string fullPath;
			try {
				fullPath = fileService.jp(path);
			}
			catch (System.IO.IOException ex) {
				throw new Ym("file:write", rmH.AY(ex));
			}
			// A missing mode means truncate, but only the exact values truncate and append set
			// their flags, so any other value writes with neither flag set.
			string mode = context.iB("mode");
			if(mode == null) {
				mode = "truncate";
			}
			bool truncate = false;
			if(mode.Equals("truncate")) {
				truncate = true;
			}
			bool append = mode.Equals("append");
			bool force = rGs.a(context.iB("force"));
			string data = context.iB("data");
			string encoding = (context.iB("encoding") ?? "UTF-8").ToUpper();
			// The open mode is built from the flags: append with force gives w+f, and plain
			// truncate gives w.
			string openMode = "w";
			if(append) {
				openMode += "+";
			}
			if(force) {
				openMode += "f";
			}
			// Rejects a resolved path that is null, empty or "." before any bytes are written.
			if(fullPath == null || (fullPath.Equals("") || fullPath.Equals("."))) {
				rmH.AH("The file name specified \""+fullPath+"\" is not a valid file name.");
			}
			try {
				// Encoding.GetEncoding throws ArgumentException for an unknown encoding name, and
				// the IOException handler below does not catch it.
				byte[] bytes = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				pQs stream = (pQs)fileService.ug(path, openMode, truncate);
				stream.iE(bytes);
				stream.FA();
			}
			catch (System.IO.IOException ex) {
				rmH.J(ex, "Unable to write data to \""+path+"\". Error: "+rmH.AY(ex)+".");
			}
			// The output row carries the path as it was resolved from the input, not fullPath.
			context.Kc("file", path);
			context.Kc("cdate", rmH.T());
			pQU output = context;
			string title = "File write.";
			string[] parts = new string[5];
			parts[0] = "File \"";
			parts[1] = path;
			parts[2] = "\" was created on ";
			parts[3] = rmH.T();
			parts[4] = ".";
			output.Kp(title, string.Concat(parts));
		}
	}
}
