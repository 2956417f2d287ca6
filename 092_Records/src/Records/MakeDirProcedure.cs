/*
 * Creates a directory from the path input, passing mode "f" when force is true, and outputs the
 * path and a creation time.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Records
{
    class MakeDirProcedure : IQueryHandler
    {
		public string GetSchema()
		{
			string _spec = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.melmetro.com/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return _spec;
		}

		public void Execute(ExecutionContext connection)
		{
			IFileService service = (FileServiceImpl)connection.SB("file.service");
			string path;

			try
			{
				path = ProcedureHelpers.s(connection.SL(connection.ST("path")), "utf-8");
			}
			catch (Exception ex)
			{
				throw new CryptoException("file:MakeDir", ProcedureHelpers.M(ex));
			}

			bool force = BoolConverter.I(connection.ST("force"));
			string mode = "";
			// mode is "f" with force and empty otherwise.
			if (force)
			{
				mode += 'f';
			}

			if ((path == null) || path.Equals(""))
			{
				ProcedureHelpers.s("Directory could not be created because invalid path was specified.");
			}

			try
			{
				service.kT(path, mode);
			}
			catch (IOException IOEx)
			{
				string message = ProcedureHelpers.M(IOEx);
				ProcedureHelpers.s("Unable to create directory to \"" + path + "\". Error: " + message + ".");
			}

			connection.@if("path", path);
			// cdate and the message text each call ProcedureHelpers.M() separately, so the two
			// times are taken at different moments.
			connection.@if("cdate", ProcedureHelpers.M() + "");
			connection.ij("Directory creation.",
						   "Directory \"" + path + "\" was created on " + ProcedureHelpers.M() + ".");
		}
	} // class MakeDirProcedure
}
