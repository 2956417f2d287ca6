/*
 * Writes the data input to a file in the chosen encoding, truncating or appending, and outputs the
 * file path and a timestamp. The mode and force inputs become a flag string, which is passed
 * together with the truncate flag when the file handle is opened.
 */
using System;
using System.IO;
using System.Text;

namespace Records
{
	class WriteFileProcedure : IQueryHandler
	{
		public string GetSchema()
		{
			string _spec = "<rsb:info desc='Write encoded data to a file.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=file desc='The name of the file.' required=true/><input name=data desc='The data to be written to the file.' required=true/><input name=mode desc='The mode of writing.' values='truncate,append' default='truncate'/><input name=encoding desc='The encoding of the file. If none is specified the default encoding of the platform is used.' def='UTF-8'/><output name=file desc='The full path of the file written to.'/><output name=cdate desc='The modified date of the file.'/></rsb:info>";
			return _spec;
		}

		public void Execute(ExecutionContext connection)
		{
			IFileAccess service = (FileServiceImpl)connection.SB("file.service");
			string file;
			try
			{
				file = ProcedureHelpers.s(connection.SL(connection.ST("file")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new CryptoException("file:write", ProcedureHelpers.M(ex));
			}

			string _file;
			try
			{
				_file = service.Sd(file);
			}
			catch (IOException IOEx)
			{
				throw new CryptoException("file:write", ProcedureHelpers.M(IOEx));
			}

			string mode = connection.ST("mode");
			bool truncate, append, force;

			// A missing mode means truncate. Only exactly truncate or append sets a flag, so any
			// other value sets neither.
			if (mode == null)
			{
				mode = "truncate";
			}

			truncate = false;
			if (mode.Equals("truncate"))
			{
				truncate = true;
			}

			append = (mode.Equals("append")) ? true : false;
			force = BoolConverter.I(connection.ST("force"));

			string data = connection.ST("data");
			string encoding = (connection.ST("encoding") ?? "UTF-8").ToUpper();
			// Flags build up from "w": append adds "+" and force adds "f", e.g. append with force
			// gives "w+f".
			string extra = "w";
			if (append)
			{
				extra += '+';
			}

			if (force)
			{
				extra += 'f';
			}

			// Checks the Sd result for null, empty or "."; the open below uses file.
			if (_file == null || _file.Equals("") || _file.Equals("."))
			{
				ProcedureHelpers.s("The file name specified \"" + _file + "\" is not a valid file name.");
			}

			try
			{
				// The encoding name goes to Encoding.GetEncoding, so it must be a name .NET
				// recognises, such as UTF-8 or ISO-8859-1.
				byte[] _d = System.Text.Encoding.GetEncoding(encoding).GetBytes(data);
				FileHandle fos = (FileHandle)service.Z(file, extra, truncate);
				fos.Sx(_d);
				fos.RB();
			}
			catch (IOException IOEx)
			{
				ProcedureHelpers.M(IOEx, "Unable to write data to \"" + file + "\". Error: " + ProcedureHelpers.M(IOEx) + ".");
			}

			connection.@if("file", file);
			connection.@if("cdate", ProcedureHelpers.M() + "");
			connection.ij("File write.", "File \"" + file + "\" was created on " + ProcedureHelpers.M() + ".");
		}
	}
}
