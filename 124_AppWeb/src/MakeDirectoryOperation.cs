using System;
using System.IO;
namespace App.Web
{
	internal class MakeDirectoryOperation : IOperation
	{
		/// <summary>
		/// Api description</summary>
		public string GetDescription()
		{
			string description = @"<rsb:info desc='Creates the directory specified by the path.'><ns prefix='file' name='http://www.fileops.example/ns?FileOps/2.0'/><input name=force desc='If force is set to true, the operation will create missing directories.' values='true,false' def='true'/><input name=path desc='The path of the directory to be created.' required=true/><output name=path desc='The directory created.'/><output name=cdate desc='The create date of the directory.'/></rsb:info>";
			return description;
		}

		/// <summary>
		/// file:MakeDir
		/// This procedure will create a directory at the path specified. If an error occurs while creating the directory (e.g. permission error, no path, cannot write file)
		/// an error will be returned.
		/// </summary>
		public void Execute(IOperationContext context)
		{
			IFileSystem sys = (FileService)context.Ls("file.service");
			
			//get parameters
			string fileName;
			try
			{
				fileName = OperationHelpers.o(context.LO(context.LR("path")), "utf-8");
			}
			catch(System.Exception e)
			{
				throw new ConnectorException("file:MakeDir", OperationHelpers.W(e));
			}
			string flags = "";
			bool force = BooleanParser.y(context.LR("force"));
			bool check = !force;
			if(!check)
			{
				flags = flags + "f";
			}
			check = fileName == null || fileName.Equals("");
			if(check)
			{
				OperationHelpers.b("Directory could not be created because invalid path was specified.");
			}
			try
			{
				sys.wX(fileName, flags);
			}
			catch(System.IO.IOException ioe)
			{
				string s = OperationHelpers.W(ioe);
				OperationHelpers.b("Unable to create directory to \"" + fileName + "\". Error: " + s + ".");
			}
			context.Uc("path", fileName);
			context.Uc("cdate", OperationHelpers.J());
			context.UL("Directory creation.", "Directory \"" + fileName + "\" was created on " + OperationHelpers.J() + ".");
		}
	}
}
