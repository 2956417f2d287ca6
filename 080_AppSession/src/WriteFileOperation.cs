/*
 * Writes a text value to a file in truncate or append mode, then reports the file name and a
 * timestamp. Execute converts the name and gets its canonical form from Kf for the validity check.
 * It builds a mode string from the mode and force inputs, encodes the data, and then opens, writes
 * and closes the stream inside a single try block.
 */
using System;
using System.Data;
using System.Text;
namespace App.Session
{
	class WriteFileOperation : IPrimaryConnector
	{
		public string Describe()
		{
			string _metadata = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
				return _metadata;
		}

		public void Execute(CommandContext request) {
			FileSystemProvider myService = (ServiceCastTarget)request.Hl("file.service");
			string fname;
			try {
				fname = OperationHelpers.S(request.HI(request.HJ("file")), "utf-8");
			}
            catch (System.Exception ex)
            {
				throw new ConnectorException("file:write", OperationHelpers.N(ex));
			}
			string fnameCanon;
			try {
				fnameCanon = myService.Kf(fname);
			}
            catch (System.IO.IOException ex)
            {
				throw new ConnectorException("file:write", OperationHelpers.N(ex));
			}
			string fmode = request.HJ("mode");
			// A missing mode means truncate; any value other than "truncate" or "append" leaves
			// both flags false, which gives plain "w" with truncate false.
			if (fmode == null) { fmode = "truncate"; }
			bool truncate = false;
			if (fmode.Equals("truncate")) { 
				truncate = true;
			}
			bool append = fmode.Equals("append");
			bool force = ParseUtil.j(request.HJ("force"));
			string fdata = request.HJ("data");
			string fencoding = (request.HJ("encoding") ?? "UTF-8").ToUpper();
			// E.g. append with force gives "w+f" and truncate without force gives "w"; truncate
			// itself is not in the string but travels as the third argument to s.
			string mode = "w";
			if (append) { 
				mode += "+";
			}
			if (force) { 
				mode += "f";
			}
			// The check uses the canonical name, so a name that Kf resolves to "" or "." is sent
			// to i with that value in quotes.
			if (fnameCanon == null || fnameCanon.Equals("") || fnameCanon.Equals(".")) {
				OperationHelpers.i("The file name specified \"" + fnameCanon + "\" is not a valid file name.");
			}
			try {
				// The encoding name is upper-cased and defaults to UTF-8; GetEncoding throws
				// ArgumentException for an unknown name, and the IOException catch below does not
				// handle that.
				byte[] bytes = System.Text.Encoding.GetEncoding(fencoding).GetBytes(fdata);
				RequestStream stream = (RequestStream)myService.s(fname, mode, truncate);
				stream.Hg(bytes);
				stream.Ks();
			}
            catch (System.IO.IOException ex)
            {
				// I/O errors go to d, quoting the name as given rather than its canonical form.
				OperationHelpers.d(ex, "Unable to write data to \"" + fname + "\". Error: " + OperationHelpers.N(ex) + ".");
			}
			request.ee("file", fname);
			request.ee("cdate", OperationHelpers.v());
			request.er("File write.", "File \"" + fname + "\" was created on " + OperationHelpers.v() + ".");
		}
}
}
