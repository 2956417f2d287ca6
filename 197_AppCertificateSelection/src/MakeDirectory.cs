/*
 * Creates a directory from the decoded path input and reports it as one output row holding the
 * path and cdate. The force input adds the 'f' option that goes with the path to fileService.xQ.
 * Exceptions while decoding become an OperationException tagged file:MakeDir, and IOExceptions
 * from creation are reported through OperationUtil.C.
 */
namespace App.CertificateSelection
{
	using System;

	internal class MakeDirectory : ServiceOperation
	{
		public string GetDescriptor()
		{
			string result = "<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.ns.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";

			return result;
		}

		public void Execute(ExecutionContext dataContext)
		{

			IFileService fileService = (FileServiceImpl)dataContext.Ow("file.service");

			string dir;
			try
			{
				dir = OperationUtil.H(dataContext.OJ(dataContext.Of("path")),"utf-8");
			}
			catch (Exception ex)
			{
				throw new OperationException("file:MakeDir", OperationUtil.e(ex));
			}

			// Options stay empty unless BoolParser.F returns true for force; force='true' that
			// passes gives "f".
			string options = "";
			if (BoolParser.F(dataContext.Of("force")))
			{
				options += "f";
			}

			// A null or empty decoded path is rejected before the file service is called.
			if (dir == null || dir.Equals(""))
			{
				OperationUtil.C("Directory could not be created because invalid path was specified.");
			}

			try
			{
				fileService.xQ(dir,options);
			}
			catch (System.IO.IOException ex)
			{
				OperationUtil.C("Unable to create directory to \"" + dir + "\". Error: " + OperationUtil.e(ex) + ".");
			}

			dataContext.PL("path",dir);
			dataContext.PL("cdate",OperationUtil.H());

			dataContext.Py("Directory creation.","Directory \"" + dir + "\" was created on " + OperationUtil.H() + ".");
		}
	}
}
